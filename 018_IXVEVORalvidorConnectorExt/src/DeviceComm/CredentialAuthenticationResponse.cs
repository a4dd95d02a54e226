/*
 * Outcomes of trying device credentials, including inconclusive, timed out and not tried.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public enum CredentialAuthenticationResponse
    {
        None,
        Success,
        Failed,
        Inconclusive,
        TimedOut,
        NotTried
    }
}
