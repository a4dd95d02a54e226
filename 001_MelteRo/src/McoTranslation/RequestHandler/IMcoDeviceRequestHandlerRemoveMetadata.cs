/*
 * A device request handler that can also remove metadata from one Mco's response.
 */
using McoCommonLib.MCObjectModel;

namespace McoTranslation.RequestHandler
{
    public interface IMcoDeviceRequestHandlerRemoveMetadata : IMcoDeviceRequestHandler
    {
        void RemoveMetadataFromResponse(Mco mco);
    }
}
