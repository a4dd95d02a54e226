/*
 * Checks one Mco and reports the outcome as an McoResponseResult.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.Validator
{
    interface IValidator
    {
         McoResponseResult Validate(Mco mco);
    }
}
