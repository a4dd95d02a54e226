namespace IXVEVO.Ralvidor.Common.AvatarClient.Clients
{
	using System;
	using System.Net.Http;
	using System.Threading.Tasks;
	using IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Signaling;

	/// <summary>
	/// Interface to a client that can send/receive signals to a JAMC inside clor
	/// </summary>
	public interface ISignalClient : IDisposable
	{
		/// <summary>
		/// Timeout for the requests this client sends.
		/// </summary>
		TimeSpan Timeout { get; set; }

		/// <summary>
		/// Sends a set of signals as a PATCH and returns the raw response to the caller.
		/// </summary>
		Task<HttpResponseMessage> PatchAsync(Uri signalEndpoint, SignalSet signalRequest, string key);
		/// <summary>
		/// Fetches signals from the given URI using the signature key.
		/// </summary>
		Task<SignalResponse> GetSignalAsync(Uri signalUri, string signatureKey);
		Task<SignalResponse> PostSignalAsync(Uri signalUri, SignalRequest payload);
	}
}
