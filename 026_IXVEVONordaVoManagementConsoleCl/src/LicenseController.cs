/*
 * Declares a public controller type with no fields, methods or constructor.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using Microsoft.Practices.Prism.Events;
using System.Data.SqlClient;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
   public class LicenseController
    {

    }
}
