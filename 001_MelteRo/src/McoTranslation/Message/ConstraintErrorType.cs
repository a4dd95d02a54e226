/*
 * Constraint failures: McoNotFound (0, the default) or McoValueMismatch.
 */
namespace McoTranslation.Message
{
    public enum ConstraintErrorType
    {
        McoNotFound,
        McoValueMismatch
    }
}
