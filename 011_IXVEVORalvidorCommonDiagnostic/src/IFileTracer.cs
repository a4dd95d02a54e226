/*
 * Reports the directory that holds the log files a tracer writes.
 */
namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    public interface IFileTracer
    {
        string FileDirectoryPath { get; }
    }
}
