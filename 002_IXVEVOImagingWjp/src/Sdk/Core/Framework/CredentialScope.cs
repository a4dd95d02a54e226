namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	#region Documentation

	/// <summary>
	/// Describes the scope of the credential.  Standard associates the 
	/// credential with the current device, temporary credentials are
	/// discarded when the SDK exits (or when the device goes away), and
	/// global credentials are remembered and may be used with any device.
	/// </summary>
	#endregion
    public enum CredentialScope : int
    {
		/// <summary>
		/// When the crednetial is standard
		/// </summary>
		/// <remarks>
		/// A standard credential is associated with the device that it is
		/// created on, so if multiple devices are being worked on with
		/// credentials, only the device that the credential was entered
		/// for would receive the specified credential.
		/// </remarks>
        Standard = 0,

		/// <summary>
		/// When the credential is temporary
		/// </summary>
		/// <remarks>
		/// Temporary credentials are discarded when the SDK is exited, and
		/// are discared when devices are lost (normally).  Permanent 
		/// devices (such as when the device has been manually added to the
		/// device collection) will not lose credentials.
		/// </remarks>
        Temporary = 1,

		/// <summary>
		/// When the credential is global
		/// </summary>
		/// <remarks>
		/// When the credential is global, the credential is applied to all
		/// devices, and if the SDK knows how to support to the type of 
		/// credential, it will be stored on the user's system between SDK
		/// sessions.
		/// </remarks>
        Global = 2

    }
}
