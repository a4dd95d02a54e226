/*
 * Reason for a response's result. None is 0 and the default, and Unknown is a separate member.
 */
namespace McoTranslation.Message
{
    public enum ResponseResultReason
    {
        None, 
        Unknown,
        UnknownMCFamilyAndEmptyOrNullDeviceModelName,
        InternalError,
        MCFamilyMismatch,
        NotMCSupportedDevice,
        DeviceError,
        AtLeastOneItemFailed
    }
}
