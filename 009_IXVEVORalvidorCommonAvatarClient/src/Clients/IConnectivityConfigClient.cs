namespace IXVEVO.Ralvidor.Common.AvatarClient.Clients
{
	using System;
	using System.Threading.Tasks;
	using IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Connectivity;

	/// <summary>
	/// Interface to a client that can connect ot a JAMC avatar server inside clor
	/// </summary>
	public interface IConnectivityConfigClient : IDisposable
	{
		/// <summary>
		/// Tell the JAMC what we can/can't support
		/// </summary>
		/// <param name="authHeaderValue">Who are you</param>
		/// <param name="connectivityUri">Where do I put the results</param>
		/// <param name="configurationRequest">What do you support</param>
		/// <returns>What to do next</returns>
		Task<ConnectivityConfig> PostAsync(string authHeaderValue, Uri connectivityUri, ConnectivityProfile configurationRequest);

		/// <summary>
		/// Gets the status of a JAMC connection request
		/// </summary>
		/// <param name="authHeaderValue"> Who are you </param>
		/// <param name="configGetLocation"> Where do I put the results</param>
		/// <param name="descriptor"> Waiting time </param>
		/// <returns> What to do next </returns>
		Task<ConnectivityConfig> GetAsync(string authHeaderValue, Uri configGetLocation, int descriptor);
	}
}
