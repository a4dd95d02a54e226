// Stand-in for Enterprise Library's Logging.Formatters.ILogFormatter.
namespace Microsoft.Practices.EnterpriseLibrary.Logging.Formatters
{
    public interface ILogFormatter
    {
        string Format(LogEntry log);
    }
}
