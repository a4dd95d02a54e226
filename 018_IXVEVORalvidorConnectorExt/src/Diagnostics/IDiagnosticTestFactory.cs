/*
 * A test factory: CanCreate says whether it handles a test name, and Create builds that test.
 */
namespace IXVEVO.Ralvidor.Connector.Ext.Diagnostics
{
    public interface IDiagnosticTestFactory
    {
        bool CanCreate(string name);
        DeviceDiagnosticTest Create();
    }
}
