/*
 * Severity levels; a larger value means more detailed, less severe output.
 */
namespace IXVEVO.Ralvidor.Common.Diagnostic
{
    public enum Level
    {
        None = 0,
        Fatal = 10,
        Critical = 20, 
        Error = 30,
        Warning = 40,
        Info = 50,
        Debug = 60,
        Verbose = 70
    }
}
