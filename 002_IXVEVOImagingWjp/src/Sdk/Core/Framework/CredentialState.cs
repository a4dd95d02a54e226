namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    #region Documentation

	/// <summary>
	/// Desribes the state of a credential
	/// </summary>
	#endregion
    public enum CredentialState : int
    {
        #region Public Instance Members
        /// <summary>Credential has not been tried yet</summary>
	    Untried = 0,

	    /// <summary>Credential is known to have worked</summary>
	    Worked = 1,

	    /// <summary>Credential has been tried and known to have failed</summary>
	    Failed = 2,

	    /// <summary>Credential requires a prompt for more information</summary>
	    Prompt = 3,
        #endregion
    }
}
