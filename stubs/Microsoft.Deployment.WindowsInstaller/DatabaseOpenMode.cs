// Stand-in for DTF's DatabaseOpenMode: how an installer database is opened; this stand-in only reads.
namespace Microsoft.Deployment.WindowsInstaller
{
    public enum DatabaseOpenMode
    {
        ReadOnly
    }
}
