/*
 * Reads the McoDefinitions for a single MC family.
 */
using McoCommonLib;
using McoCommonLib.MCObjectModel;

namespace McoTranslation.Utility
{
    interface IReadMcoDefinition
    {
        McoDefinitions Read(MCFamily mcFamily);
    }
}
