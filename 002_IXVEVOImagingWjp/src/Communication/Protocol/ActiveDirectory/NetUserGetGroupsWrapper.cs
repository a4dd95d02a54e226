using System;
using System.Runtime.InteropServices;
using System.Collections.Specialized;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    // Wrapper for Windows NetUserGetGroups API
    // Returns a collection of global names that the user is an immediate member of

    internal class NetUserGetGroupsWrapper
    {
        /// <summary>
        /// This function retrieves a list of global groups in which a user is a member.
        /// </summary>
        /// <param name="servername">Name of remote server to execute the function.</param>
        /// <param name="username">Name of one or more users from whom to retrieve group information.</param>
        /// <returns>StringCollection holding global names</returns>
        public static StringCollection GetUserGroups(string servername, string username)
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
            try
            {
                // Level 0 returns only group names. Preferred length -1 (MAX_PREFERRED_LENGTH) lets
                // the API allocate a buffer large enough for all entries.
                if (NetUserGetGroupsWrapper.NativeMethods.NetUserGetGroups(servername, username, 0,
                out pBuf, -1, out dwEntriesRead, out dwTotalEntries) != 0)
                {
                    return userGroups;
                }

                if (dwEntriesRead > 0)
                {
                    NativeMethods.GROUP_USERS_INFO_0[] GInfos = new NativeMethods.GROUP_USERS_INFO_0[dwEntriesRead];
                    IntPtr pTmpBuf = pBuf;

                    for (int i = 0; i < dwEntriesRead; i++)
                    {
                        GInfos[i] = (NativeMethods.GROUP_USERS_INFO_0)
                            Marshal.PtrToStructure(pTmpBuf, typeof(NativeMethods.GROUP_USERS_INFO_0));
                        // Steps the pointer one struct at a time; ToInt64 keeps the arithmetic
                        // correct on 64-bit processes.
                        pTmpBuf = new IntPtr(pTmpBuf.ToInt64() +
                                 Marshal.SizeOf(typeof(NativeMethods.GROUP_USERS_INFO_0)));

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
            internal static extern int NetUserGetGroups([MarshalAs(UnmanagedType.LPWStr)] string servername,
                [MarshalAs(UnmanagedType.LPWStr)] string username,
                int level,
                out IntPtr bufptr,
                int prefmaxlen,
                out int entriesread,
                out int totalentries);

            [DllImport("Netapi32.dll", SetLastError = true)]
            internal static extern int NetApiBufferFree(IntPtr Buffer);

            // Structure for GROUP_USERS_INFO_0
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            internal struct GROUP_USERS_INFO_0
            {
                /// <summary>
                /// A single LPWSTR field, matching the level 0 layout, marshalled as Unicode.
                /// </summary>
                public string groupname;
            }
        }
    }
}
