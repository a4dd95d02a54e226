/*
 * A request holds a read-only collection of MCOs, filled through AddMco or AddMcos.
 */
using System.Collections.Generic;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.Message
{
    public interface IMcoRequest : IRequest
    {
        IReadOnlyCollection<Mco> Mcos { get; }
        void AddMco(Mco mco);
        void AddMcos(IEnumerable<Mco> mcos);
    }
}
