// Stand-in for Enterprise Library's log writer contract.
namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public interface ILogWriter
    {
        void Write(LogEntry log);
    }
}
