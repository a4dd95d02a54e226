/*
 * Gets the MCO definitions for an MC family, either as cached Mco objects or as a McoDefinitions
 * result.
 */
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using System.Collections.Generic;

namespace McoTranslation.Utility
{
    internal interface ILoadMcoDefinition
    {
        ICollection<Mco> FromCache(MCFamily mcFamily);
        McoDefinitions LoadMcoDefinitions(MCFamily mcFamily);
    }
}
