/*
 * Builds SNMP v1 and v2c request and response messages, either empty for a chosen version or
 * parsed from raw bytes.
 */
namespace IXVEVO.Ralvidor.CommunicationLibrary.Snmp
{
    public interface IV1V2CMessageFactory
    {
        V1V2CRequestMessage CreateRequest(byte[] requestMessage);
        V1V2CResponseMessage CreateResponse(byte[] responseMessage);
        V1V2CRequestMessage CreateV1Request();
        V1V2CResponseMessage CreateV1Response();
        V1V2CRequestMessage CreateV2CRequest();
        V1V2CResponseMessage CreateV2CResponse();
    }
}
