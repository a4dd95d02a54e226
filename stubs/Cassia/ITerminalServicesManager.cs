// Stand-in for Cassia.ITerminalServicesManager.
namespace Cassia
{
    public interface ITerminalServicesManager
    {
        ITerminalServicesSession CurrentSession { get; }

        ITerminalServer GetLocalServer();
    }
}
