/*
 * Supplies another Key string that KeyGen finds by reflection and folds into the AES key.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Security.Key2
{
    class Key2
    {
        public string Key => "<KEY_PART_2_PLACEHOLDER>";
    }

}
