namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// How each kind of credential fared against the device in one request, in the connector's
    /// own terms.
    /// </summary>
    public class DeviceAuthenticationResponse
    {
        public CredentialAuthenticationResponse AdminResponse { get; set; }

        public CredentialAuthenticationResponse SnmpV1ReadResponse { get; set; }

        public CredentialAuthenticationResponse SnmpV1ReadWriteReadResponse { get; set; }

        public CredentialAuthenticationResponse SnmpV1ReadWriteWriteResponse { get; set; }

        public CredentialAuthenticationResponse SnmpV3Response { get; set; }

        /// <summary>
        /// The library leaves a credential it did not try at None; a disabled protocol counts as
        /// failed.
        /// </summary>
        public static CredentialAuthenticationResponse ToCredentialAuthenticationResponse(MelteRo.CredentialAuthenticationResponse response)
        {
            switch (response)
            {
                case MelteRo.CredentialAuthenticationResponse.Success:
                    return CredentialAuthenticationResponse.Success;
                case MelteRo.CredentialAuthenticationResponse.Failed:
                case MelteRo.CredentialAuthenticationResponse.Disabled:
                    return CredentialAuthenticationResponse.Failed;
                case MelteRo.CredentialAuthenticationResponse.Inconclusive:
                    return CredentialAuthenticationResponse.Inconclusive;
                case MelteRo.CredentialAuthenticationResponse.TimedOut:
                    return CredentialAuthenticationResponse.TimedOut;
                default:
                    return CredentialAuthenticationResponse.NotTried;
            }
        }
    }
}
