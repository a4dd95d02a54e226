/*
 * Lists the HTTP methods a JSON REST operation can use.
 */
namespace EapNetworkLib
{
    public enum JsonRestOperationType
    {
        HttpHead,
        HttpGet,
        HttpPost,
        HttpPut,
        HttpPatch,
        HttpDelete,
        HttpOptions
    }
}
