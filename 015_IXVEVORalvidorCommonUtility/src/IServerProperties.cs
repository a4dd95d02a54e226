namespace IXVEVO.Ralvidor.Common.Utility
{
    /// <summary>
    /// Provides class-instance-level abstraction for other classes found under the services/common level.
    /// Primarily used for monitor-related classes.
    /// </summary>
    public interface IServerProperties
    {
        /// <summary>
        /// Server version (same version as the build).
        /// </summary>
        string ServerVersion { get; }
    }
}
