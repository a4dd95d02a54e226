/*
 * Plain data carriers for certificate signing request traffic, serialized with Newtonsoft.Json;
 * CsrData and MonitorData map their properties to camelCase JSON names.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Certificates
{
    using Newtonsoft.Json;

    public class CsrData
    {
        [JsonProperty(PropertyName = "correlationId")]

        public string CorrelationId { get; set; }
        [JsonProperty(PropertyName = "csr")]

        public string Csr { get; set; }
    }

    public class MonitorData
    {
        [JsonProperty(PropertyName = "correlationId")]

        public string CorrelationId { get; set; }
    }
    /// <summary>
    /// Without JsonProperty attributes these properties serialize under their C# names, such as
    /// "Status".
    /// </summary>
    public class CertificateData
    {
        public string Certificate { get; set; }
        public string CorrelationId { get; set; }
        public string Status { get; set; }

    }

}
