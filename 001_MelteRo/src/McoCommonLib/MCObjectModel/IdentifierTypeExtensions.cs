using System;

namespace McoCommonLib.MCObjectModel
{
    /// <summary>
    /// Reads the type part of an absolute MCO identifier ("type:ticket:id").
    /// </summary>
    public static class IdentifierTypeExtensions
    {
        /// <summary>
        /// The identifier type named by the text, in any case and with or without hyphens ("cdm-path" is CdmPath);
        /// throws for a name that is no IdentifierType.
        /// </summary>
        public static IdentifierType ToIdentifierType(this string identifierType)
        {
            return (IdentifierType)Enum.Parse(typeof(IdentifierType), identifierType.Trim().Replace("-", string.Empty), true);
        }
    }
}
