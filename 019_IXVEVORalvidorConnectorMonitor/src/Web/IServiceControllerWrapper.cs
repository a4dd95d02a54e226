/*
 * Restarts a service through one parameterless call.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    public interface IServiceControllerWrapper
    {
        void RestartService();
    }
}
