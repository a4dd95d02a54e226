using Microsoft.Win32;
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Monitor.Upgrade
{
    public class TaskSchedulerCleaner : ITaskSchedulerCleaner
    {
        /// <summary>
        /// Uses the 64-bit registry view on a 64-bit OS, so a 32-bit process sees the same
        /// TaskCache keys. The cast throws InvalidCastException if Id is not a string value.
        /// </summary>
        public string RetrieveLocalMachineRegistryTaskGuid(string path)
        {
            using (var localMachineBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                using (var localMachineTask = localMachineBaseKey.OpenSubKey(path, false))
                {
                    if (localMachineTask != null)
                    {
                        string localId = (string)localMachineTask.GetValue("Id");
                        return localId;
                    }
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Does nothing when the parent key or the named subkey is missing. Opening the key for
        /// writing under HKLM needs administrative rights.
        /// </summary>
        public void DeleteLocalMachineRegistryTask(string path, string taskName)
        {
            using (var localMachineBaseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, System.Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                using (var localMachineTask = localMachineBaseKey.OpenSubKey(path, true))
                {
                    if (localMachineTask != null)
                    {
                        var subkeyList = new List<string>(localMachineTask.GetSubKeyNames());
                        if (subkeyList.Contains(taskName))
                        {
                            localMachineTask.DeleteSubKeyTree(taskName);
                        }
                    }
                }
            }
        }
    }
}
