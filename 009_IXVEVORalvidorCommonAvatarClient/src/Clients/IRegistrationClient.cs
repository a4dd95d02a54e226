namespace IXVEVO.Ralvidor.Common.AvatarClient.Clients
{
	using System;
	using System.Net.Http;
	using System.Threading.Tasks;
	using IXVEVO.Ralvidor.Common.AvatarClient.RestEntities.Registration;
	using IXVEVO.Ralvidor.Common.PostcardClient;

	/// <summary>
	/// Interface to a client that can connect to a JAMC avatar server inside clor
	/// </summary>
	public interface IRegistrationClient : IDisposable
	{
		/// <summary>
		/// Registers the entity with the server, sending the given version string and postcard.
		/// </summary>
		Task<EntityResponse> PostAsync(RegistrationEntity regEntity, IPostcard postcard, string jamcVersion);

		/// <summary>
		/// Refreshes the secret of an already registered entity at the given URI.
		/// </summary>
		Task RefreshSecretAsync(string entityId, Uri refreshUri, IPostcard postcard);

		/// <summary>
		/// Maps a culture name to a country code.
		/// </summary>
		string GetAvatarCountry(string cultureInfoName);

		/// <summary>
		/// Maps a culture name to a language code.
		/// </summary>
		string GetAvatarLanguage(string cultureInfoName);
	}
}
