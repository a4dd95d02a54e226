namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// Which credential of a device a request is about.
    /// </summary>
    public enum CredentialType
    {
        Admin,
        AdminCredentials,
        SnmpV1V2Read,
        SnmpV1V2ReadWrite,
        SnmpV3,
        WHP
    }
}
