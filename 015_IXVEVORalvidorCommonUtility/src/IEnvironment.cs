using System;

namespace IXVEVO.Ralvidor.Common.Utility
{
    /// <summary>
    /// Provides individual abstraction for Environment functionality previously provided through the static 
    /// System.Environment class
    /// </summary>
    public interface IEnvironment
    {
        /// <summary>
        /// target chooses the process, user or machine scope, as in System.Environment.
        /// </summary>
        string GetEnvironmentVariable(string key, EnvironmentVariableTarget target);

        /// <summary>
        /// Writing to the user or machine scope can need more rights than the process scope.
        /// </summary>
        void SetEnvironmentVariable(string key, string value, EnvironmentVariableTarget target);

        string GetLocalApplicationDataFolder();
    }
}
