/*
 * Declares a metadata response that adds nothing to McoResponse's per-MCO results.
 */
namespace McoTranslation.Message
{
    public class McoGetMetadataResponse : McoResponse
    {
        public McoGetMetadataResponse()
        {
        }
    }
}
