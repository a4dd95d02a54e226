/*
 * Exposes the start and end strings copied from a definition-layer MCVersion, and they cannot be
 * changed after construction.
 */
using McoCommonLib.MCObjectModel;

namespace McoCommonLib.MCObjectModel
{
    public class MCVersion
    {
        public string Start { get; private set; }

        public string End { get; private set; }

        internal MCVersion(global::McoCommonLib.MCVersion mcDefMCVersion)
        {
            this.Start = mcDefMCVersion.Start;
            this.End = mcDefMCVersion.End;
        }
    }
}
