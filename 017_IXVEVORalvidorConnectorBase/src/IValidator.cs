namespace IXVEVO.Ralvidor.Connector.Base
{
    /// <summary>
    /// VALIDATOR VALIDATES STUFF - validation object
    /// </summary>
    public interface IValidator
    {
        /// <summary>
        /// Method to validate the network connection, which method is called from within the proxy
        /// </summary>
        /// <returns>The result of the network validation</returns>
        ValidationResult ValidateNetwork();

        /// <summary>
        /// Method to validate the RALVIDOR being communicated with
        /// </summary>
        /// <param name="ralvidorUrl">The URL of the RALVIDOR being communicated with to validate</param>
        /// <returns>The result of the RALVIDOR server validation</returns>
        ValidationResult ValidateRalvidorServer(string ralvidorUrl);
    }
}
