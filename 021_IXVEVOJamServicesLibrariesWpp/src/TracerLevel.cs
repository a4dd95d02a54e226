namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Trace levels, from nothing to everything.
    /// </summary>
    public enum TracerLevel
    {
        OFF,
        FATAL,
        ERROR,
        WARN,
        INFO,
        DEBUG,
        VERBOSE,
        ALL,

        /// <summary>
        /// The name the hosts' tracer supports give DEBUG.
        /// </summary>
        Debug = DEBUG
    }
}
