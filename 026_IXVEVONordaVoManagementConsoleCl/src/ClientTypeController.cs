/*
 * Declares a public controller with an empty parameterless constructor and an empty region
 * labelled for fleet operations, and it has no methods.
 */
using System.Web.Http;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using System.Net.Http;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class ClientTypeController
    {
        #region Constructor


        public ClientTypeController()
        {

        }

        #endregion


        #region NordaVo Fleet RSC related operations


        #endregion 


    }
}
