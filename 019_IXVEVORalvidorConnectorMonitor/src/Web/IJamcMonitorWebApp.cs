/*
 * Starts and stops the monitor web app.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    internal interface IJamcMonitorWebApp
    {
        void Start();

        void Stop();
    }
}
