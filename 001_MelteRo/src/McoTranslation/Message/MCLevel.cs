/*
 * MC levels, from Fleet (0, the default) through Ccd (8).
 */
namespace McoTranslation.Message
{
    public enum MCLevel
    {
        Fleet,
        DistributedInkJet,
        DistributedLaserJet,
        Enterprise,
        DesignjetAtlas,
        DesignjetSirius,
        Zebra,
        Cdm,
        Ccd
    }
}
