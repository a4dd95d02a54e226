namespace IXVEVO.Ralvidor.Common.Api.Proxy.Firmware
{
    /// <summary>
    /// The kind of a firmware image.
    /// </summary>
    public enum FirmwareType
    {
        Software
    }
}
