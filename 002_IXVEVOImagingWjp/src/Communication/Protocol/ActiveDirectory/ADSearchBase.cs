using System;
using System.DirectoryServices;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    /// <summary>
    /// Summary description for ADSearchBase.
    /// </summary>
    public abstract class ADSearchBase
    {
		 //LDAP prefix for doing the search
		internal const string LDAP_PROVIDER = "LDAP:";

		//connectionless search
		internal const string GC_PROVIDER = "GC:";

		//connection based search via NT tokens
		internal const string NT_PROVIDER = "WinNT:";

		//Root container
		internal const string ROOT_DSE = "rootDSE";
		
		/// <summary>
		/// Win32 and directory error codes compared against exception error codes; ERROR_BITMASK
		/// keeps the low 16 bits of an HRESULT so it can be matched against these plain Win32
		/// values.
		/// </summary>
		internal const int	ERROR_LOGON_FAILURE  =	1326;
		internal const int	ERROR_DS_SERVER_DOWN = 8250;
        internal const int  ERROR_DS_OPERATIONS_ERROR = 8224;
		internal const int	ERROR_NO_NET_OR_BAD_PATH  =	1203;   // Error Win32Exception
		internal const int	ERROR_BITMASK			  =	0xffff;
		/// <summary>
		/// SEC_E_LOGON_DENIED has the high bit set, so unchecked is needed to fit it into a signed
		/// int.
		/// </summary>
		internal const int	SEC_E_LOGON_DENIED          =  unchecked((int)0x8009030C);
		
        /// <summary>
        /// Protected so that only derived search classes can be created.
        /// </summary>
        protected ADSearchBase() { }
    }
}
