/*
 * Forwards environment-variable access and the local application data folder lookup to
 * System.Environment through IEnvironment.
 */
namespace IXVEVO.Ralvidor.Common.Utility {
    using System;

    public class EnvironmentWrapper : IEnvironment {
        public string GetEnvironmentVariable(string key, EnvironmentVariableTarget target) {
            return Environment.GetEnvironmentVariable(key, target);
        }

        public void SetEnvironmentVariable(string key, string value, EnvironmentVariableTarget target) {
            Environment.SetEnvironmentVariable(key, value, target);
        }

        public string GetLocalApplicationDataFolder() {
            // With SpecialFolderOption.Create, the folder is created if it is missing before its
            // path is returned.
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
        }
    }
}
