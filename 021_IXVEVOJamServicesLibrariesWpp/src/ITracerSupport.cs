namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// The host's log destination for the Wpp client's trace output.
    /// </summary>
    public interface ITracerSupport
    {
        TracerLevel Level { get; }

        string HostName { get; }

        void WriteLine(string msg);
    }
}
