/*
 * Numbers device classes 0 to 11 with explicit values, so stored numbers keep their meaning if
 * members are reordered.
 */
namespace IXVEVO.Imaging.Wjp.Moab.Resolver
{
    public enum DeviceClass
    {
        /// <summary>
        /// Being 0, this is the value a default-initialized DeviceClass holds.
        /// </summary>
        PTR_CLASS_UNDEF       = 0,
        PTR_CLASS_PRINTER     = 1,
        PTR_CLASS_PLOTTER     = 2,
        PTR_CLASS_INSTRUMENT  = 3,
        PTR_CLASS_SCANNER     = 4,
        PTR_CLASS_COPIER      = 5,
        PTR_CLASS_CDROM       = 6,
        PTR_CLASS_HUB         = 7,
        PTR_CLASS_BRIDGE      = 8,
        PTR_CLASS_WKSTN       = 9,
        PTR_CLASS_HP_PROJECTOR = 10, // not a full enumeration
        PTR_CLASS_APPLIANCE = 11,
    }
}
