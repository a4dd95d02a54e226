/*
 * Tells whether a device result status is terminal.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    public static class PolicyDeviceResultStatusExtension
    {
        /// <summary>
        /// True for Success, Failed, PartialSupport, NotSupported and Canceled, so a partial result
        /// also ends processing. Any other status returns false.
        /// </summary>
        public static bool IsFinalState(this DeviceResultStatus status)
        {
            if (status == DeviceResultStatus.Success
            || status == DeviceResultStatus.Failed
            || status == DeviceResultStatus.PartialSupport
            || status == DeviceResultStatus.NotSupported
            || status == DeviceResultStatus.Canceled)
            {
                return true;
            }

            return false;
        }
    }
}
