/*
 * Constants marking a value as set or not set, and a set value as matching, not matching or of
 * unknown match.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.AssessAndRemediate
{
    internal static class Strings
    {
        public const string NotSet = "NOT_SET";
        public const string Set = "SET";

        public const string SetMatch = "SET_MATCH";
        public const string SetNoMatch = "SET_NOMATCH";
        public const string SetUnknownMatch = "SET_UNKNOWNMATCH";
    }
}
