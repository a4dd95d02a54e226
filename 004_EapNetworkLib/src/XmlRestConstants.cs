namespace EapNetworkLib
{
    public static class XmlRestConstants
	{
		/// <summary>
		/// The separator in dotted setting paths.
		/// </summary>
		public const char DotSeperator = '.';
		/// <summary>
		/// Separates the items of a list value.
		/// </summary>
		public const char ListSeparator = '|';
	}

    public enum XmlRestOperationType
    {
		HttpHead,
		HttpGet,
		HttpPost,
		HttpPut,
        HttpPatch,
        HttpDelete,
        HttpOptions,
		/// <summary>
		/// No HTTP operation; not valid for a Set.
		/// </summary>
		HttpNull,
		/// <summary>
		/// Used for the WS Transfer put overload of SetRawData that takes multipart content.
		/// </summary>
		SpecialWsTransferPut
	}
}
