namespace EapNetworkLib
{
    using Html;

    /// <summary>
	/// The HtmlDucuemnt Builder.
	/// </summary>
	public interface IHtmlDocumentBuilder
	{
		/// <summary>
		/// Get the HtmlDocument based on a byte[]
		/// </summary>
		/// <param name="data">The byte[] data of Html.</param>
		/// <returns>The HtmlDocument</returns>
		IHtmlDocument GetHtmlDocument(byte[] data);

		/// <summary>
		/// Get the HtmlDocument based on a string
		/// </summary>
		/// <param name="data">The string data of Html.</param>
		/// <returns>The HtmlDocument</returns>
		IHtmlDocument GetHtmlDocument(string data);
	}
}
