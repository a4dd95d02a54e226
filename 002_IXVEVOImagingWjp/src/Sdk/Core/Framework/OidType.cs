namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    #region Documentation
    
	/// <summary>
	/// These are the oids that we use to discover devices.  They are categorized
	/// by device type.  HP only, Multivendor etc, to support the OID semantics
	/// an OID Filter can be used to determine if a priority should be used
	/// for a specifci device.  So in other words if it has an HP string, 
	/// prioritize the response above others.
	/// </summary>
	#endregion
    public enum OidType : int
    {
		/// <summary>
		/// The OID does HP specific hasharitcs
		/// </summary>
        HP = 0,

		/// <summary>
		/// The OID does multi-vendor hasharitcs
		/// </summary>
        MultiVendor = 1,

		/// <summary>
		/// The OID filter is used to determine if the oid is common to
		/// HP and multi-vendor devices
		/// </summary>
        Common = 2,
        /// <summary>
        /// This member has no explicit value and takes 3 from following Common = 2. Give it an
        /// explicit value before inserting any member above it.
        /// </summary>
        MuitiVendorHex = 3,

        /// <summary>
        /// The OID was given no type; it is queried with the common ones
        /// </summary>
        NotSet = 4
    }
}
