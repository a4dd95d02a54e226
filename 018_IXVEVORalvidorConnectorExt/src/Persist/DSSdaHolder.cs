/*
 * Holds a device announcement together with a string identifier.
 */
using IXVEVO.Ralvidor.Connector.Ext.Web.SDA.Models;

namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
	public class DSSdaHolder
	{
		public string SdaId
		{
			get; set;
		}
		
		public DeviceAnnouncement AnnouncementData
		{
			get; set;
		}
	}
}
