/*
 * Per-MCO result codes. None is 0, so an unset code reads as None, not Unknown.
 */
namespace McoTranslation.Message
{
    public enum McoResultCode
    {
        None,
        Canceled,
        Failed,
        McoNotSupported,
        McoNotFound,
        Success,
        TransformNotSupported,
        Unknown
    }
}
