namespace IXVEVO.Ralvidor.Common.Api.Proxy
{
    /// <summary>
    /// The SNMP v1/v2 read-write community of a device.
    /// </summary>
    public class SnmpV1V2ReadWrite
    {
        public string Password { get; set; }
    }
}
