using System;

namespace IXVEVO.JamServices.Libraries.Wpp
{
	/// <summary>
	/// Pairs an item's type name with its address; both may be left unset by the default
	/// constructor.
	/// </summary>
	class WppEntity
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public WppEntity()
		{
		}


		/// <summary>
		/// Constructor providing type and uri
		/// </summary>
		/// <param name="entityType">Entity type</param>
		/// <param name="entityUri">Entity URI</param>
		public WppEntity(string entityType, Uri entityUri)
		{
			EntityType = entityType;
			EntityUri = entityUri;
		}


		/// <summary>
		/// Constructor providing type and uri string
		/// </summary>
		/// <param name="entityType">Entity type</param>
		/// <param name="entityUri">Entity URI string</param>
		public WppEntity(string entityType, string entityUri)
		{
			EntityType = entityType;
			// Throws if the string is null or not an absolute URI, so bad input fails at
			// construction.
			EntityUri = new Uri(entityUri);
		}


		/// <summary>
		/// Get or set the entity type
		/// </summary>
		public string EntityType { get; set; }


		/// <summary>
		/// Get or set the entity URI
		/// </summary>
		public Uri EntityUri { get; set; }
	}
}
