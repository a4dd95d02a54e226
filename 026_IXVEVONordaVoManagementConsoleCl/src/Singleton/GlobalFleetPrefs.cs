
/*
 * Keeps one shared instance, created on the first read of Instance, that carries a settable
 * case-creation settings value for the rest of the client.
 */
namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.Singleton
{
    public class GlobalFleetPrefs
    {
        #region Singleton

        private static GlobalFleetPrefs _instance;

        private GlobalFleetPrefs()
        {
           
        }

        public static GlobalFleetPrefs Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GlobalFleetPrefs();                  
                }
                return _instance;
            }
        }
        #endregion

        #region public GlobalPrefs()
        /// <summary>
        /// Stays null until a caller assigns it, and every caller reaches the same value through
        /// Instance.
        /// </summary>
        public CaseCreationSettings GlobalCaseCreation { get; set; }


        #endregion
    }
}
