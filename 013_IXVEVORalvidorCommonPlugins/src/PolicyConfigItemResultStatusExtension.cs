/*
 * Tells whether a configuration item result status is terminal.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    public static class PolicyConfigItemResultStatusExtension
    {    
        /// <summary>
        /// True only for NotSupported, Failed, Success and Canceled. Every other status counts as
        /// still open.
        /// </summary>
        public static bool IsFinalState(this ConfigItemResultStatus status)
        {
            if (status == ConfigItemResultStatus.NotSupported
                || status == ConfigItemResultStatus.Failed
                || status == ConfigItemResultStatus.Success
                || status == ConfigItemResultStatus.Canceled)
            {
                return true;
            }

            return false;
        }
    }
}
