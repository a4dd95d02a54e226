/*
 * Declares a public controller type with no members, so instances carry no state.
 */
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using System.IO.Packaging;

using Microsoft.Practices.Prism.Events;
using System.Net.Http;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller
{
    public class DataTransferController
    {

    }
}
