namespace IXVEVO.Ralvidor.Connector.Ext.Persist
{
	/// <summary>
	/// Entropy entity
	/// </summary>
	public class DSEntropy
	{
		/// <summary>
		/// LiteDB keys the document on this Id.
		/// </summary>
		public int Id { get; set; }

		public string Entropy { get; set; }
	}
}
