/*
 * Declares the WPF application class for the tray client; its startup override has an empty body.
 */
using System.Windows;
using IXVEVO.NordaVo.ManagementConsole;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using System.Windows.Threading;

namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    public partial class App : Application
    {
	   protected override void OnStartup(StartupEventArgs e)
        {
        }
    }
}
