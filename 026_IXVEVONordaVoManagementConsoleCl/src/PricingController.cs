/*
 * Declares a public controller whose only member is an empty parameterless constructor.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Microsoft.Practices.Prism.Events;
using System.Windows;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class PricingController
    {
        #region Constructor


        public PricingController()
        {

        }

        #endregion



    }
}
