/*
 * Three outcomes of a certificate check: absent, invalid or valid.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Certificate
{
    public enum CertificateState
    {
        DoesNotExist,
        Invalid,
        Valid,
    }
}
