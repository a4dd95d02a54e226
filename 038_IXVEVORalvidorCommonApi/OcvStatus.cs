namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The state of the configuration check of a device.
    /// </summary>
    public enum OcvStatus
    {
        Undefined,
        Unknown,
        Undetermined,
        NotApplicable,
        NotPresent,
        NotInventoryDevice,
        Untouched,
        Enabled,
        EnabledWithModifications,
        EnabledUntilPowerBounce,
        Request,
        StatusesAtDAT
    }
}
