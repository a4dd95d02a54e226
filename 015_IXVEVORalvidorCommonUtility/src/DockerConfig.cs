namespace IXVEVO.Ralvidor.Common.Utility
{
    using System;

    /// <summary>
    /// Configuration settings specific to a Docker image.
    /// |
    /// During build any ENV values from the Dockerfile will be baked INTO the container image.
    /// To configure these values (at the Machine level) use any of the following:
    ///     Container level ENV arg, eg.. "docker run -d -e DOCKER_AVAHI_NO_FORK=0 ..."
    ///     DOCKER_FOO_BAR user environment var "cmd: set DOCKER_FOO_BAR=foo"
    ///     "docker_foo_bar" machine environment var
    ///     |
    /// Reading Configuration Sections sample:
    ///     var myVal = DockerConfig.Get("FOO_BAR");
    ///     |
    /// Note: An environment variable should be set at the scope of the entire application
    ///     "Setting a system-level environment variable that contains the period (.) character in the variable name 
    ///     prevents processes from detecting and using the variable. Use an environment variable name 
    ///     that does not contain a period (.)." (http://msdn.microsoft.com/en-us/library/system.configuration.configurationmanager.appsettings)
    /// </summary>
    public static class DockerConfig
    {
        /// <summary>
        /// Get an environment setting (Docker specific)
        /// </summary>
        /// <param name="key">eg.. "container_build_id"</param>
        /// <returns>The value of "DOCKER_CONTAINER_BUILD_ID" if exists, else null</returns>
        public static string Get(string key)
        {
            try
            {
                // Blank keys return null instead of reading a variable named just "DOCKER_".
                if (string.IsNullOrWhiteSpace(key))
                {
                    return null;
                }

                // The key is upper-cased and prefixed: "container_build_id" reads
                // "DOCKER_CONTAINER_BUILD_ID".
                var result = Environment.GetEnvironmentVariable("DOCKER_" + key.ToUpperInvariant());
                if (!string.IsNullOrWhiteSpace(result))
                {
                    return result;
                }

                // Machine scope is checked only when the process value is blank, so process and
                // container settings take priority.
                result = Environment.GetEnvironmentVariable("DOCKER_" + key.ToUpperInvariant(), EnvironmentVariableTarget.Machine);
                if (!string.IsNullOrWhiteSpace(result))
                {
                    return result;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
