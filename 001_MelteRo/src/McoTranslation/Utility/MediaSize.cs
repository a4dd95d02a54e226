/*
 * Two media sizes: Small (0, the default) and Large.
 */
namespace McoTranslation.Utility
{
    public enum MediaSize
    {
        Small,
        Large
    }
}
