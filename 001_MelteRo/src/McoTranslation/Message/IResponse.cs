/*
 * The overall outcome of a response, given as a result code plus a reason.
 */
namespace McoTranslation.Message
{
    public interface IResponse
    {
        ResponseResultCode ResponseResultCode { get; }
        ResponseResultReason ResponseResultReason { get; }
    }
}
