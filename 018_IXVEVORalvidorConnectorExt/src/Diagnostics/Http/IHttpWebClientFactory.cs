/*
 * Creates IHttpWebClient instances for sending HTTP requests to devices.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics.Http
{
    public interface IHttpWebClientFactory
    {
        IHttpWebClient Create();
    }
}
