/*
 * Exception carrying a message that Code and Verbage split at its first space, into the text
 * before it and the text after it.
 */
using System;

namespace MPSBilling
{
	[Serializable]
	public class UsageCollectionException:Exception
	{
		public virtual string Code
		{
			get
			{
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
					// For "A1 B C", Verbage is "B C" and Code is "A1"; with no space, both
					// properties are null.
					verbage = localizedMsgShortYn.Substring(indexDelimiter + 1);
				}
				return verbage;
			}
		}
		
		
		
		public UsageCollectionException()
		{
		}
		
		public UsageCollectionException(string msg):base(msg)
		{

		}
	}
}
