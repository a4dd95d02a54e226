/*
 * Lists the product names of devices supported by the MelteRo binding DeviceManager, upper-cased
 * with the invariant culture.
 */
using MelteRo.Binding;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    public class EapBindingManager : IEapBindingManager
    {
        public IEnumerable<string> SupportedModels
        {
            get
            {
                // Select is deferred, so the shared DeviceManager instance is read again on every
                // enumeration.
                return MelteRo.Binding.DeviceManager.Instance.SupportedDevices.Select(x => x.ProductName.ToUpperInvariant());
            }
        }
    }
}
