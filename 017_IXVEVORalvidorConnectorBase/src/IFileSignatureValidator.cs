namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// Defines the signature validation interface to validate a digital signature on connector files.
    /// </summary>
    public interface IFileSignatureValidator
    {
        /// <summary>
        /// Validates a file we know we signed.
        /// </summary>
        /// <param name="pathAndFile">The path and file to validate</param>
        /// <returns>returns the validation status.</returns>
        CertificateValidationStatus ValidateFileDigitalSignature(string pathAndFile);
    }
}
