/*
 * Keeps one process-wide tray notification balloon, hosted in a WPF Popup. The first Show call
 * builds a NotificationBalloon, passing it this instance, and a Popup pinned at an absolute point
 * near the taskbar corner that GetTrayLocation works out. Later Show calls reuse both: they close
 * the current balloon, refill it and reopen it. Exceptions in the show and close paths are passed
 * to NordaVoExceptionAndLogger and are not thrown to callers.
 */
using System;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    public sealed class PopupUtil
    {
        private static object syncRootForPopupUtilInstance = new object();

        /// <summary>
        /// Marked volatile so a thread that passes the unlocked null check sees a fully constructed
        /// instance, as double-checked locking requires.
        /// </summary>
        private static volatile PopupUtil instance;
        
        private PopupUtil() { }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static PopupUtil PopupUtilInstance
        {
            get
            {

                // The outer check skips the lock once the instance exists. The inner check stops
                // two threads that both passed the outer check from each creating an instance.
                if (instance == null)
                {
                    lock (syncRootForPopupUtilInstance)
                    {
                        if (instance == null)
                        {
                            instance = new PopupUtil();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Created lazily by the first Show call. Nothing here sets it back to null, so every later
        /// Show reuses the same Popup and balloon.
        /// </summary>
        private Popup balloonPopup;

        /// <summary>
        /// Assigned only alongside balloonPopup, so it stays null until the first Show call.
        /// </summary>
        private NotificationBalloon balloon;

        /// <summary>
        /// Gets the get balloon object.
        /// </summary>
        /// <value>
        /// The get balloon object.
        /// </value>
        public NotificationBalloon GetBalloonObject
        {
            get
            {
                return balloon;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is popup open.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is popup open; otherwise, <c>false</c>.
        /// </value>
        public bool IsPopupOpen
        {
            get
            {
                // Returns false before the first Show call, because the popup does not exist yet.
                return (balloonPopup != null && balloonPopup.IsOpen == true);
            }
            set
            {
                // Before the first Show call there is no popup, so the assignment is silently
                // ignored.
                if (balloonPopup != null)
                    balloonPopup.IsOpen = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is user closed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is user closed; otherwise, <c>false</c>.
        /// </value>
        public bool IsUserClosed { get; set; }

        /// <summary>
        /// Shows the notification.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="type">The type.</param>
        /// <param name="setpanelvisible">if set to <c>true</c> [setpanelvisible].</param>
        /// <param name="rebootrequired">if set to <c>true</c> [rebootrequired].</param>
        /// <param name="hideCloseButton">if set to <c>true</c> [hide close button].</param>
        public void ShowNotification(string message, NotificationType type, bool setpanelvisible, bool rebootrequired, bool hideCloseButton)
        {
            try
            {
                // Creation happens only on the first call. The message is set here and is passed
                // to the balloon again further down.
                if (balloonPopup == null)
                {
                    balloon = new NotificationBalloon(this);
                    balloon.SetMessage(message, type);
                    balloonPopup = new Popup();
                    balloonPopup.AllowsTransparency = true;
                    balloonPopup.PopupAnimation = PopupAnimation.Slide;
                    balloonPopup.Child = balloon;
                    balloonPopup.Placement = PlacementMode.AbsolutePoint;
                    balloonPopup.StaysOpen = true;
                    var point = GetTrayLocation();

                    // Shifts the popup one pixel up and left of the chosen corner. For example,
                    // with a bottom taskbar and a rectangle whose right is 1920 and bottom is
                    // 1040, the offsets are 1919 and 1039.
                    balloonPopup.HorizontalOffset = point.X - 1;
                    balloonPopup.VerticalOffset = point.Y - 1;
                }
                else
                    CloseNotification();

                // Both branches reach this point, so every call fills the balloon and opens the
                // popup.
                balloon.SetMainPanelVisibleTrueFalse(message, type, setpanelvisible, rebootrequired, hideCloseButton);
                balloonPopup.IsOpen = true;

            }
            catch (Exception ex)
            {
                // Failures are logged through the entry policy and not rethrown, so callers get no
                // sign that the notification failed.
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ExceptionPolicyEntry);
            }

        }

        /// <summary>
        /// Shows the ok cancel notification.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="notificationType">Type of the notification.</param>
        /// <param name="commandguid">The commandguid.</param>
        /// <param name="hideCloseButton">if set to <c>true</c> [hide close button].</param>
        public void ShowOkCancelNotification(string message, NotificationType notificationType, string commandguid, bool hideCloseButton)
        {
            try
            {
                // The setup matches ShowNotification. Only the balloon method called below
                // differs.
                if (balloonPopup == null)
                {
                    balloon = new NotificationBalloon(this);
                    balloon.SetMessage(message, notificationType);
                    balloonPopup = new Popup();
                    balloonPopup.AllowsTransparency = true;
                    balloonPopup.PopupAnimation = PopupAnimation.Slide;
                    balloonPopup.Child = balloon;
                    balloonPopup.Placement = PlacementMode.AbsolutePoint;
                    balloonPopup.StaysOpen = true;
                    var point = GetTrayLocation();

                    balloonPopup.HorizontalOffset = point.X - 1;
                    balloonPopup.VerticalOffset = point.Y - 1;
                }
                else
                    CloseNotification();

                balloon.ShowOkCancelNotification(message, notificationType, commandguid, hideCloseButton);
                balloonPopup.IsOpen = true;
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ExceptionPolicyEntry);
            }
        }
        /// <summary>
        /// A plain pair of integer screen coordinates. It is separate from System.Windows.Point.
        /// </summary>
        public struct Point
        {
            public int X;
            public int Y;
        }
        /// <summary>
        /// Gets the tray location.
        /// </summary>
        /// <returns></returns>
        public Point GetTrayLocation()
        {
            // Asks AppBarInfo for the taskbar edge and a rectangle, and uses these to choose a
            // corner.
            AppBarInfo appBarInfo = new AppBarInfo();
            appBarInfo.GetSystemTaskBarPosition();
            System.Drawing.Rectangle screenSize = appBarInfo.WorkArea;

            int desiredX = 0, desiredY = 0;

            // A left taskbar gives the bottom-left corner, 2 pixels in. A bottom or right taskbar
            // gives the bottom-right corner, and a top taskbar gives the top-right corner. Any
            // other edge value leaves the point at (0,0).
            if (appBarInfo.Edge == AppBarInfo.ScreenEdge.Left)
            {
                desiredX = (screenSize.Left + 2);
                desiredY = (screenSize.Bottom);
            }
            else if (appBarInfo.Edge == AppBarInfo.ScreenEdge.Bottom)
            {
                desiredX = (screenSize.Right);
                desiredY = (screenSize.Bottom);
            }
            else if (appBarInfo.Edge == AppBarInfo.ScreenEdge.Top)
            {
                desiredX = (screenSize.Right);
                desiredY = (screenSize.Top);
            }
            else if (appBarInfo.Edge == AppBarInfo.ScreenEdge.Right)
            {
                desiredX = (screenSize.Right);
                desiredY = (screenSize.Bottom);
            }
            return new Point { X = desiredX, Y = desiredY };
        }

        /// <summary>
        /// Closes the notification.
        /// </summary>
        public void CloseNotification()
        {
            try
            {
                if (balloonPopup != null)
                {
                    balloon.CleanAllPanels();
                    balloonPopup.IsOpen = false;
                    // The comparison is an exact string match. This class sets IsUserClosed only
                    // to true and never back. Because the Show methods also call
                    // CloseNotification, replacing that message with a new one sets the flag too.
                    if (GetBalloonObject != null && GetBalloonObject.GetMessage == "Setup is In-Progress")
                    {
                        IsUserClosed = true;
                    }
                }

            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.ExceptionPolicyEntry);
            }
        }

        /// <summary>
        /// Reopens the existing popup without changing its content. It does nothing before the
        /// first Show call and swallows every exception without logging it.
        /// </summary>
        private void ShowNotificationPopup(string message)
        {
            try
            {
                if (balloonPopup != null)
                    balloonPopup.IsOpen = true;
            }
            catch { }
        }
    }
}
