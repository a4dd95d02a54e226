/*
 * Holds XML REST hint keys whose values match JsonRestHintNames, including SelectorVerifyValue
 * reading SelectorGetValue.
 */
namespace EapNetworkLib
{
    public static class XmlRestHintNames
    {
        public const string ToHeader = "ToHeader";
        public const string SelectorName = "SelectorName";
        public const string SelectorValue = "SelectorValue";
        public const string SelectorVerifyValue = "SelectorGetValue";
    }
}
