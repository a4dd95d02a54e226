/*
 * A connector module that synchronizes polling settings, optionally resetting state and tagged
 * with a source string. SynchronizeReason holds three source values: event, startup and server
 * request.
 */
using IXVEVO.Ralvidor.Connector.Base;
using System;
using System.Threading.Tasks;

namespace IXVEVO.Ralvidor.Connector.Ext.Poller
{
    public interface IPollingSettingsSynchronizer : IConnectorModule, System.IDisposable
    {
        Task SynchronizePollingSettingsAsync(bool doResetState, string source);
    }

    static class SynchronizeReason
    {
        public const string EventSource = "event";

        public const string StartupSource = "startup";

        public const string ServerRequestSource = "serverRequest";
    }
}
