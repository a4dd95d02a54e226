using System.Collections.Generic;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    /// <summary>
    /// Read-only: nothing here changes the set of supported models.
    /// </summary>
    public interface IEapBindingManager
    {
        /// <summary>
        /// Models supported by dat files
        /// </summary>
        IEnumerable<string> SupportedModels { get; }
    }
}
