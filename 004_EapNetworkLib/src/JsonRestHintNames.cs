/*
 * Holds string keys used as JSON REST hint names.
 */
namespace EapNetworkLib
{
    public static class JsonRestHintNames
    {
		public const string ToHeader = "ToHeader";
        public const string SelectorName = "SelectorName";
        public const string SelectorValue = "SelectorValue";
		/// <summary>
		/// The key text reads SelectorGetValue rather than the member name.
		/// </summary>
		public const string SelectorVerifyValue = "SelectorGetValue";
    }
}
