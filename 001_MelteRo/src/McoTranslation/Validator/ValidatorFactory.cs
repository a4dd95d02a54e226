/*
 * Chooses the validator for an Mco value type, returning a new instance on each call.
 */
using MCObjectModel = McoCommonLib.MCObjectModel;

namespace McoTranslation.Validator
{
    internal static class ValidatorFactory
    {
        internal static IValidator GetValidator(MCObjectModel.ValueType valueType)
        {
            IValidator validator = null;
            // Value types not named in any case leave validator null, so callers must check for
            // null before validating.
            switch (valueType)
            {
                case MCObjectModel.ValueType.Integer:
                    validator = new IntegerValueValidator();
                    break;
                case MCObjectModel.ValueType.String:
                    validator = new StringValueValidator();
                    break;
                // Enumeration uses PossibleValueValidator, which can rewrite the Mco's value when
                // snapping applies.
                case MCObjectModel.ValueType.Enumeration:
                    validator = new PossibleValueValidator();
                    break;
                // McoCollection and McoSet both use McoListValueValidator, which accepts either a
                // List or a Collection of child Mcos.
                case MCObjectModel.ValueType.McoCollection:
                case MCObjectModel.ValueType.McoSet:
                    validator = new McoListValueValidator();
                    break;
                // McoCollectionSet has its own validator type, separate from the list validator
                // used by the two cases above.
                case MCObjectModel.ValueType.McoCollectionSet:
                    validator = new McoCollectionSetValueValidator();
                    break;
                case MCObjectModel.ValueType.Double:
                    validator = new DoubleValueValidator();
                    break;
                case MCObjectModel.ValueType.IPAddress:
                    validator = new IPAddressValueValidator();
                    break;
                // These thirteen types share DefaultValidator and get no type-specific validator
                // from this factory.
                case MCObjectModel.ValueType.Bool:
                case MCObjectModel.ValueType.Date:
                case MCObjectModel.ValueType.EmailAddress:
                case MCObjectModel.ValueType.Hex:
                case MCObjectModel.ValueType.Hexstring:
                case MCObjectModel.ValueType.Password:
                case MCObjectModel.ValueType.Pin:
                case MCObjectModel.ValueType.Port:
                case MCObjectModel.ValueType.Server:
                case MCObjectModel.ValueType.Uri:
                case MCObjectModel.ValueType.X509Certificate:
                case MCObjectModel.ValueType.X509CertificateCer:
                case MCObjectModel.ValueType.X509CertificatePfx:
                    validator = new DefaultValidator();
                    break;
            }

            return validator;
        }
    }
}
