/*
 * Supplies one Key string that KeyGen finds by reflection and folds into the AES key.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Security.Key1
{
    class Key1
    {
        public string Key => "<KEY_PART_1_PLACEHOLDER>";
    }
}
