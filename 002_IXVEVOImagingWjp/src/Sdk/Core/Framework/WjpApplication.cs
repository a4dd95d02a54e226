/*
 * Supplies a process-wide application identifier. It is read lazily from a /AppId= or -AppId=
 * command-line argument and then cached.
 */
using System;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	public static class WjpApplication
	{		
		/// <summary>
		/// Gets and sets the app ID.
		/// </summary>
		public static string AppID
		{
			get 
			{
				if (appID == null)
				{
					foreach (string arg in Environment.GetCommandLineArgs())
					{
						if (arg.StartsWith ("/") || arg.StartsWith("-") )
						{
							// The match ignores case, so "-appid=Foo" yields "Foo"; a later
							// matching argument overwrites an earlier one.
							if (arg.Substring(1).StartsWith(APPID_OPTION, StringComparison.InvariantCultureIgnoreCase))
							{
								appID = arg.Substring(APPID_OPTION.Length + 1);
							}
						}					
					}
					if (appID == null)
					{
						// This is the default when no argument matches; assigning null through the
						// setter makes the next read scan the arguments again.
						appID = "WjaService";
					}
				}
				return appID;
			}

			set	{ appID = value; }
		}
	
		private const string APPID_OPTION = "AppId=";
		private static string appID = null;		
	}
}
