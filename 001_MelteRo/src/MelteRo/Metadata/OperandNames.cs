/*
 * Holds seven internal operand-name strings, four starting with ReturnAs and three with
 * RetrieveFrom, each value identical to its field name and visible only inside this assembly.
 */
namespace MelteRo.Metadata
{
    internal static class OperandNames
    {
        public const string ReturnAsString = "ReturnAsString";
        public const string ReturnAsXml = "ReturnAsXml";
        public const string ReturnAsObject = "ReturnAsObject";
        public const string ReturnAsJson = "ReturnAsJson";
        public const string RetrieveFromString = "RetrieveFromString";
        public const string RetrieveFromObject = "RetrieveFromObject";
        public const string RetrieveFromCommaSeparatedString = "RetrieveFromCommaSeparatedString";
    }
}
