/*
 * Path helpers that combine two or three path parts and expose the directory separator.
 */
namespace IXVEVO.Ralvidor.Connector.Monitor.File
{
    internal interface IPath
    {
        string Combine(string path1, string path2);

        string Combine(string path1, string path2, string path3);

        char DirectorySeparatorChar { get; }
    }
}
