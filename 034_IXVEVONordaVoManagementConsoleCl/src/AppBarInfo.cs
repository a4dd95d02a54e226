using System;
using System.Runtime.InteropServices;

namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    /// <summary>
    /// The Windows taskbar as the shell reports it: the screen edge it sits on, and the work area
    /// beside it, so a balloon can be placed next to the tray.
    /// </summary>
    public class AppBarInfo
    {
        /// <summary>
        /// Screen edges, numbered as the shell numbers them (ABE_LEFT to ABE_BOTTOM).
        /// </summary>
        public enum ScreenEdge
        {
            Undefined = -1,
            Left = 0,
            Top = 1,
            Right = 2,
            Bottom = 3
        }

        private const int ABM_GETTASKBARPOS = 5;

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left, top, right, bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        private ScreenEdge edge = ScreenEdge.Undefined;

        /// <summary>
        /// The edge read by GetSystemTaskBarPosition; Undefined until then, or when the shell has no taskbar.
        /// </summary>
        public ScreenEdge Edge
        {
            get { return edge; }
        }

        /// <summary>
        /// The primary screen without the taskbar, in pixels.
        /// </summary>
        public System.Drawing.Rectangle WorkArea
        {
            get { return System.Windows.Forms.Screen.PrimaryScreen.WorkingArea; }
        }

        /// <summary>
        /// Asks the shell on which edge the taskbar sits.
        /// </summary>
        public void GetSystemTaskBarPosition()
        {
            APPBARDATA data = new APPBARDATA();
            data.cbSize = Marshal.SizeOf(typeof(APPBARDATA));
            if (SHAppBarMessage(ABM_GETTASKBARPOS, ref data) != IntPtr.Zero)
            {
                edge = (ScreenEdge)data.uEdge;
            }
        }
    }
}
