/*
 * Writes device results to a file from a config file and returns them.
 */
using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public interface IDeviceResultManager
    {
        IEnumerable<DeviceResult> WriteResultsToFileFromConfigFile();
    }
}
