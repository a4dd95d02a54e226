/*
 * Overall response codes. default(ResponseResultCode) is None, not Success.
 */
namespace McoTranslation.Message
{
    public enum ResponseResultCode
    {
        None, 
        Success,
        Failed,
        Canceled
    }
}
