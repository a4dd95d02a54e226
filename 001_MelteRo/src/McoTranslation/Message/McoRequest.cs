/*
 * Holds the MCOs a request is about. Outside code reads them through Mcos and fills them through
 * AddMco or AddMcos, and subclasses supply GetResponse.
 */
using McoCommonLib.MCObjectModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace McoTranslation.Message
{
    /// <summary>
    /// Message to request a list of MCOs.
    /// </summary>
    public abstract class McoRequest : IMcoRequest, IRequest
    {
        internal Collection <Mco> mcos;
        public IReadOnlyCollection<Mco> Mcos { get { return mcos; } }

        public abstract IResponse GetResponse();

        public McoRequest()
        {
            mcos = new Collection<Mco>();
        }

        public void AddMco(Mco mco)
        {
            // Contains uses Mco equality. An equal entry is removed and the new instance is added
            // at the end, so the collection never holds duplicates.
            if (mcos.Contains(mco))
            {
                mcos.Remove(mco);
            }
            mcos.Add(mco);
        }

        public void AddMcos(IEnumerable<Mco> mcos)
        {
            foreach (var mco in mcos)
            {
                AddMco(mco);
            }
        }

    }
}
