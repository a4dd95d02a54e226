/*
 * The operation a check applies to: Get, Set, Save or GetMetadata.
 */
namespace McoTranslation.Message
{
    public enum ValidationType
    {
        Get,
        Set,
        Save,
        GetMetadata
    }
}
