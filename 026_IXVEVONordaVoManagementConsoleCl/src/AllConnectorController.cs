/*
 * Declares a public controller whose only member is a parameterless constructor that does no work.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Microsoft.Practices.Prism.Events;
using System.Windows;


namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class AllConnectorController
    {

        #region Constructor

        public AllConnectorController()
        {

        }

        #endregion

    }
}
