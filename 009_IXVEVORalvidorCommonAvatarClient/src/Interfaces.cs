namespace IXVEVO.Ralvidor.Common.AvatarClient
{
	using System;
	using System.Net.Http;
	using System.Threading;
	using System.Threading.Tasks;
	using IXVEVO.Ralvidor.Common.AvatarClient.Clients;
	using IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Connectivity;

	/// <summary>
	/// Supplies the signal and connectivity-config clients used by the signal loop, so callers
	/// choose how those clients are built.
	/// </summary>
	public interface ISignalCheckerClientFactory
	{
		ISignalClient CreateSignalClient();

		IConnectivityConfigClient CreateConnectivityConfigClient();
	}

	public interface ISignalChecker : IDisposable
	{
		/// <summary>
		/// Registers a named service task that the signal loop can run.
		/// </summary>
		void AddServiceFunc(string serviceName, Func<Task> serviceFunc);

		/// <summary>
		/// Runs until the cancellation token is cancelled; persistedConfig is passed in and
		/// persistConfigCallback receives a ConnectivityConfig.
		/// </summary>
		Task CheckSignalLoopAsync(
				string cloudId,
				Uri configurationLocation,
				Action<ConnectivityConfig> persistConfigCallback,
				string entityKey,
				ISignalCheckerClientFactory clientFactory,
				ConnectivityConfig persistedConfig,
				CancellationToken cancellationToken);

		void ResetSignals();
	}
}
