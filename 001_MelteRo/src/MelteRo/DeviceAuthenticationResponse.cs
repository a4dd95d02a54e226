/*
 * Holds the outcome of each credential check made against one device (ping, admin, OAuth, SNMPv1
 * read and read-write, SNMPv3) and flags recording which fallbacks or modes applied.
 */
namespace MelteRo
{
	public class DeviceAuthenticationResponse
	{
		public CredentialAuthenticationResponse PingResponse { get; set; }
		public CredentialAuthenticationResponse AdminConnectionResponse { get; set; }
		public CredentialAuthenticationResponse AdminResponse { get; set; }
		public CredentialAuthenticationResponse OAuthResponse { get; set; }
		public bool HttpAdminFallbackOccurred { get; set; }
		public CredentialAuthenticationResponse SnmpV1ReadResponse { get; set; }
		/// <summary>
		/// Read-write credentials are recorded as two responses, one for the read test and one for
		/// the write test.
		/// </summary>
		public CredentialAuthenticationResponse SnmpV1ReadWriteReadResponse { get; set; }
		public CredentialAuthenticationResponse SnmpV1ReadWriteWriteResponse { get; set; }
		public bool SnmpV1ReadOnlyMode { get; set; }
		public bool SnmpV1ReadFallbackOccurred { get; set; }
		public bool SnmpV1ReadWriteFallbackOccurred { get; set; }
		public bool SnmpV3Enabled { get; set; }
		public CredentialAuthenticationResponse SnmpV3Response { get; set; }
	}
}
