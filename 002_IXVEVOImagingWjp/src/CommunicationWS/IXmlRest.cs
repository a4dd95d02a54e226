/*
 * Declares one call that posts a request body string to an endpoint and returns a string.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CommunicationWS
{
    public interface IXmlRest
    {
        string PostXmlRest(string requestBody, string requestEndPoint);
    }
}
