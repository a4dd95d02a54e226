namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    /// <summary>
    /// Returns a new SslValidator on each call.
    /// </summary>
    public class SslStreamValidatorFactory : ISslStreamValidatorFactory
    {
        public ISslValidation Create()
        {
            return new SslValidator();
        }
    }
}
