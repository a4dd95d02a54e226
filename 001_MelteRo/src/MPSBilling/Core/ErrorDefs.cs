using System.Text;

namespace MPSBilling.Core
{
	public class ErrorDefs
	{
		//MINOR ERRORS are always GENERAL, with exceptions from legacy:
		//	Appliance.Common.Appliance-Minor-Error-Usage-Collection[jetdirect port is not a number]
		//  Appliance.Common.Appliance-Minor-Error-SNMP[Failed Query]


		//error numbering
		//  SEVERITY.Major Error.Minor Error.Local Error
		//    SEVERITY  1  (info)
		//              2  (warn)
		//              3            device off, not installed, no snmp access
		//              4            appliance error
		//              5            Outlaw specific NEW
		//              6            consumeable NEW
		//              7            breakfix NEW
		//    MAJOR     1  XSP
		//              2  Appliance
		//              3  Local Device
		//              4  MPP
		//              5  OUTLAW (NEW)
		//    MINOR     1  Usage Collection
		//              2  Appliance
		//              3  Request
		//              4  Device Query
		//              5  SNMP
		//              6  Stored Data
		//  LOCAL ERROR unique to appliance
		//    1          Unknown_Exception
		//    2          Creating Document
		//
		//    errors for MAJOR ERROR="3", "Bad_JetDirect_Port", are in section below

		/*********************************************
		    Error Types which EACH MPP must implement
		  ********************************************/
		public const string KErrorDelimiter = ".";
        public const string KErrorWildcard = "*";

        public const string KMajorErrorXsp = "1";
		public const string KMajorErrorApp = "2";
		public const string KMajorErrorFd = "3";
		public const string KMajorErrorMpp = "4";
		public const string KMajorErrorOutlaw = "5";
		public const string KMajorErrorConsumable = "6";
		public const string KMajorErrorBreakfix = "7";
        public const string KMajorErrorDcws = "8";

		/// <summary>
		/// Matches the four dotted parts built by BuildErrorStr.
		/// </summary>
		public const int KNumErrorElements = 4;

		public const string KSeverityInfo = "1";
		public const string KSeverityWarn = "2";
		public const string KSeverityError = "3";
		public const string KSeverityFatal = "4";
		
		public const string KSeverityConsumableLow = "5";
		public const string KSeverityConsumableOut = "6";

		public static string BuildErrorStr(string severity, string major, string minor, string local)
		{
			StringBuilder sb = new StringBuilder ();
			sb.Append(severity).Append(KErrorDelimiter);
			sb.Append(major).Append(KErrorDelimiter);
			sb.Append(minor).Append(KErrorDelimiter);
			sb.Append(local);
			return sb.ToString();
		}
	}
}
