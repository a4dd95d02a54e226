namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	#region Documentation

	/// <summary>
	/// Describes the type of a file
	/// </summary>
	#endregion
    public enum FileType
    {
		/// <summary>
		/// The file type is a firmware upgrade file
		/// </summary>
        FirmwareUpgrade = 0,

		/// <summary>
		/// The file type is a chailet file
		/// </summary>
        Chailet = 1,

		/// <summary>
		/// The file type is a PP.INF file
		/// </summary>
        PPInf = 2,

		/// <summary>
		/// The file type is a PP.DRV file
		/// </summary>
        PPDrv = 3,

		/// <summary>
		/// The files type is a PP.PCF file
		/// </summary>
        PPPcf = 4,

		/// <summary>
		/// The file type is a device list export file
		/// </summary>
        DeviceListExport = 5,

		/// <summary>
		/// The file type is a group icon file
		/// </summary>
        GroupIcon = 6,

		/// <summary>
		/// The file type is a MOE Value File
		/// </summary>
        MoeValueFile = 7,

		/// <summary>
		/// The file type is a .NET Solution file
		/// </summary>
		dotNetSolution = 8,

		/// <summary>
		/// The file type is a Component Location Content Manifest file
		/// </summary>
		ILCManifest = 9,
		
		/// <summary>
		/// The file type is a file store
		/// </summary>
		FileStore = 10,
		
		/// <summary>
		/// The file type is a device storage manager file
		/// </summary>
		DeviceStorageManager = 11,

		/// <summary>
		/// The file type is a PJL (EPI) file
		/// </summary>
		PJLFile = 12,
		
		/// <summary>
		/// The file type is a accessory record file
		/// </summary>
		AccessoryRecord = 13,
		
		/// <summary>
		/// Certificate file
		/// </summary>
		Certificate = 14,
		
		/// <summary>
		/// DeviceFuctionFile
		/// </summary>
		DeviceFunction = 15
    }
}
