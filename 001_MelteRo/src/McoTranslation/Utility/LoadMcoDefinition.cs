/*
 * Loads MCO definitions for a family through the cached reader, either as the raw definitions or
 * as model Mco objects built from each definition.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using McoCommonLib;

namespace McoTranslation.Utility
{
    using McoCommonLib.MCObjectModel;

    class LoadMcoDefinition : ILoadMcoDefinition
    {
        private IReadMcoDefinition _mcoReader;

        public ICollection<Mco> FromCache(MCFamily mcFamily)
        {
            // Each call points the reader at the shared ReadMcoFromCache instance before reading.
            this._mcoReader = ReadMcoFromCache.Instance;
            var defs = this._mcoReader.Read(mcFamily);
            return BuildMcos(defs);
        }

        public McoDefinitions LoadMcoDefinitions(MCFamily mcFamily)
        {
            this._mcoReader = ReadMcoFromCache.Instance;
            return this._mcoReader.Read(mcFamily);           
        }

        private static ICollection<Mco> BuildMcos(McoDefinitions mcoDefinitions)
        {
            ICollection<Mco> result = new Collection<Mco>();
            // Null definitions give an empty collection, not null.
            if (mcoDefinitions != null)
            {
                foreach (var mcoDefinition in mcoDefinitions.McoDefinition)
                {
                    // Each Mco receives both its own definition and the whole definitions set.
                    result.Add(new Mco(mcoDefinition,mcoDefinitions));
                }
            }
            return result;
        }
    }
}
