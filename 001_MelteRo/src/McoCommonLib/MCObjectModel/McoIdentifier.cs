/*
 * Parses a definition identifier into a type, a Ticket and an Id. Relative identifiers keep their
 * whole text as Id and leave Type and Ticket unset.
 */
using System.Linq;
using McoCommonLib.MCObjectModel;

namespace McoCommonLib.MCObjectModel
{
    public class McoIdentifier
    {
        public IdentifierType Type { get; private set; }

        public string Ticket { get; private set; }

        public string Id { get; private set; }

        public bool Relative { get; private set; }

        internal McoIdentifier(Identifier mcDefIdentifier)
        {
            this.Relative = mcDefIdentifier.relative;
            if (this.Relative)
            {
                this.Id = mcDefIdentifier.Value;
            }
            else
            {
                // The text needs at least two colon-separated tokens. For "x:t1:p:q", Type comes
                // from "x", Ticket is "t1", and the rest is rejoined, so Id is "p:q".
                var tokens = mcDefIdentifier.Value.Split(':');
                this.Type = tokens[0].ToIdentifierType();
                this.Ticket = tokens[1];
                this.Id = string.Join(":", tokens.Skip(2).Take(tokens.Length - 2).ToArray());
            }
        }
    }
}
