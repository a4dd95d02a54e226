/*
 * Exception whose message is read as a code followed by text; Code and Verbage split it at the
 * first space.
 */
using System;

namespace MPSBilling
{
	[Serializable]
	public class UnsupportedDeviceException:System.Exception
	{
		public virtual string Code
		{
			get
			{
				// Example: the message "E12 Not supported" gives code "E12" and verbage "Not
				// supported". A message without a space gives null for both properties.
				string localizedMsgShortYn = Message;
				string code = null;
				int indexDelimiter = localizedMsgShortYn.IndexOf(' ');
				if (indexDelimiter != - 1)
				{
					code = localizedMsgShortYn.Substring(0, (indexDelimiter) - (0));
				}
				return code;
			}
		}
		
		public virtual string Verbage
		{
			get
			{
				string localizedMsgShortYn = Message;
				string verbage = null;
				int indexDelimiter = localizedMsgShortYn.IndexOf(' ');
				if (indexDelimiter != - 1)
				{
					verbage = localizedMsgShortYn.Substring(indexDelimiter + 1);
				}
				return verbage;
			}
		}
		private const long serialVersionUID = 4050482309474039097L;
		
		public UnsupportedDeviceException()
		{
		}
		
		public UnsupportedDeviceException(string msg):base(msg)
		{

		}
	}
}
