namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The capabilities a connector offers.
    /// </summary>
    public class CapabilityInfo
    {
        public Capability[] Capability { get; set; }
    }
}
