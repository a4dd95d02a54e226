using System;
using System.Runtime.InteropServices;
using System.Collections.Specialized;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    // Wrapper for Windows NetUserGetLocalGroups API
    // Returns a collection of group names, that the user is an immediate member of (either directly or indirectly)
    internal class NetUserGetLocalGroupsWrapper
    {
        /// <summary>
        /// This function retrieves a list of the local groups to which a specified user belongs.
        /// </summary>
        /// <param name="servername">Name of remote server to execute the function.</param>
        /// <param name="username">Name of one or more users from whom to retrieve group information.</param>
        /// <param name="flags">Specifies the characteristics of the indirect group membership to be included.</param>
        /// <returns>StringCollection holding local group names</returns>
        public static StringCollection GetUserLocalGroups(string servername, string username, int flags)
        {
            // Returns null, not an empty collection, when the username is null, the call fails or
            // no groups are found.
            StringCollection userGroups = null;
            if (username == null)
            {
                return userGroups;
            }

            int dwEntriesRead, dwTotalEntries;
            IntPtr pBuf = IntPtr.Zero;

            // Any flags value above ENABLED is replaced by DISABLED, so indirect membership is
            // only included when ENABLED is passed exactly.
            if (flags > (int)LG_INCLUDE_INDIRECT.ENABLED)
            {
                flags = (int)LG_INCLUDE_INDIRECT.DISABLED;
            }
            try
            {
                // Level 0 returns only group names. Preferred length -1 (MAX_PREFERRED_LENGTH) lets
                // the API allocate a buffer large enough for all entries.
                if (NetUserGetLocalGroupsWrapper.NativeMethods.NetUserGetLocalGroups(servername, username, 0, flags,
                    out pBuf, -1, out dwEntriesRead, out dwTotalEntries) != 0)
                {
                    return userGroups;
                }

                if (dwEntriesRead > 0)
                {
                    NativeMethods.LOCALGROUP_USERS_INFO_0[] GInfos = new NativeMethods.LOCALGROUP_USERS_INFO_0[dwEntriesRead];
                    IntPtr pTmpBuf = pBuf;

                    for (int i = 0; i < dwEntriesRead; i++)
                    {
                        GInfos[i] = (NativeMethods.LOCALGROUP_USERS_INFO_0)
                            Marshal.PtrToStructure(pTmpBuf, typeof(NativeMethods.LOCALGROUP_USERS_INFO_0));
                        // Steps the pointer one struct at a time; ToInt64 keeps the arithmetic
                        // correct on 64-bit processes.
                        pTmpBuf = new IntPtr(pTmpBuf.ToInt64() +
                                 Marshal.SizeOf(typeof(NativeMethods.LOCALGROUP_USERS_INFO_0)));

                        if (userGroups == null)
                        {
                            userGroups = new StringCollection();
                        }
                        userGroups.Add(GInfos[i].groupname);
                    }

                    // Freed here and zeroed so the finally block doesn't free it a second time.
                    NativeMethods.NetApiBufferFree(pBuf);
                    pBuf = IntPtr.Zero;
                }

            }
            catch (ExternalException)
            {
            }
            finally
            {
                // Covers the early-return and exception paths where the buffer was filled but not
                // yet released.
                if (pBuf != IntPtr.Zero)
                {
                    NativeMethods.NetApiBufferFree(pBuf);
                }
            }
            return userGroups;
        }

        // Windows native methods
        internal static class NativeMethods
        {
            [DllImport("netapi32.dll")]
            internal static extern int NetUserGetLocalGroups([MarshalAs(UnmanagedType.LPWStr)] string servername,
                [MarshalAs(UnmanagedType.LPWStr)] string username,
                int level,
                int flags,
                out IntPtr bufptr,
                int prefmaxlen,
                out int entriesread,
                out int totalentries);

            [DllImport("Netapi32.dll", SetLastError = true)]
            internal static extern int NetApiBufferFree(IntPtr Buffer);

            // Structure for LOCALGROUP_USERS_INFO
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            internal struct LOCALGROUP_USERS_INFO_0
            {
                public string groupname;
            }
        }
    }
}
