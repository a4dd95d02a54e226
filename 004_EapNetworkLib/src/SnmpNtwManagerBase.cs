using NetToolWorks.Snmp.Management;
using NetToolWorks.Snmp;
using System;

namespace EapNetworkLib
{
    /// <summary>
    /// Base Snmp manager implementation.  This class uses the 3rd party NetToolWorks Snmp Manager DLL to perform
    /// the marshalling of the SNMP request.
    /// </summary>
    public abstract class SnmpNtwManagerBase
    {
        protected IManager Manager;
        /// <summary>
        /// One library factory is shared by every NetToolWorks-based manager in the process.
        /// </summary>
        protected static ManagerFactory Factory = new ManagerFactory();

        /// <summary>
        /// Gets the value of the object identifier.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="oid">If the device is an MFP, valid options are:
        /// MibObjects.Device.MachineObjectIdentifier
        /// or MibObjects.Network.HostNameObjectIdentifier
        /// or MibObjects.Network.IPAddressObjectIdentifier
        /// or MibObjects.Printer.CartridgeMarkerSuppliesSerialNumberObjectIdentifeir</param>
        /// <returns>The value of the requested object identifier</returns>
        public virtual SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            return Manager.Get(snmpCommunicationOptions.DeviceAddress.HostAddress, oid, snmpCommunicationOptions.Timeout);
        }

        /// <summary>
        /// Get values from specified object identifiers.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="oids">Array of the object identifiers.</param>
        /// <returns>Collection of the object identifier values.</returns>
        public virtual SnmpVariableCollection Get(SnmpCommunicationOptions snmpCommunicationOptions, string[] oids)
        {
            return Manager.Get(snmpCommunicationOptions.DeviceAddress.HostAddress, oids, snmpCommunicationOptions.Timeout);
        }

        /// <summary>
        /// Gets the next object identifier from the device, and the value of the object identifier.
        /// NOTE:  This method performs a snmp getnext...you will want to process the OID received in the SnmpVariable...NOT
        /// the OID specified in the parameter passed to this GetNext method.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="oid">Describes the MIB object identifier from which this method shall get the next value from.  Note
        /// that the SNMP Agent will return the OID of the object that follows the OID specified in this parameter.</param>
        /// <returns>Collection of the next object identifier values.</returns>
        public virtual SnmpVariableCollection GetNext(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            return Manager.GetNext(snmpCommunicationOptions.DeviceAddress.HostAddress, oid, snmpCommunicationOptions.Timeout);
        }

        /// <summary>
        /// Tries to put a value into the specified location.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="variables">Array of the oids and new values to set.</param>
        /// <returns>Collection of the result response.</returns>
        public virtual SnmpVariableCollection Set(SnmpCommunicationOptions snmpCommunicationOptions, SnmpVariableCollection variables)
        {
            return Manager.Set(snmpCommunicationOptions.DeviceAddress.HostAddress, variables, snmpCommunicationOptions.Timeout);
        }

        /// <summary>
        /// Performs an Snmp walk for the given root oid.
        /// </summary>
        /// <param name="snmpCommunicationOptions">Describes the communication attempt characteristics.</param>
        /// <param name="oid">Root oid on which the walk will begin.  This walk will dig deeper into the OID tree, but will
        /// stay within the hierarchy limits in which this root OID defines.</param>
        /// <returns>Collection of the next object identifier values found by the walk.</returns>
        public virtual SnmpVariableCollection Walk(SnmpCommunicationOptions snmpCommunicationOptions, string oid)
        {
            // Read before the try so the catch can log the device and the timeout actually used.
            var deviceAddress = snmpCommunicationOptions.DeviceAddress.HostAddress;
            var timeoutInMillis = snmpCommunicationOptions.Timeout;
            try
            {
                var variableCollection = new SnmpVariableCollection();

                // Use 2x the SNMP timeout period, capped at 6 seconds.
                timeoutInMillis = 2 * timeoutInMillis;
                // Example: a 2500 ms timeout gives 5000 ms per step, while a 4000 ms timeout gives
                // 8000 ms, which is capped to 6000 ms.
                if (timeoutInMillis > 6000) timeoutInMillis = 6000;

                var variables = Manager.GetNext(deviceAddress, oid, timeoutInMillis);
                EapLog.EapNetworkLibLog.Verbose(this.Manager?.ToString() + ".Walk device address=" + deviceAddress + " rootoid=" + oid + " timeout=" + timeoutInMillis.ToString());

                // Matches whole arcs only, so a root like "1.3.6.1.2" does not match
                // "1.3.6.1.20..." outside its subtree. The walk ends at the first identifier
                // outside the prefix, and an agent that returns no variable makes variables[0]
                // throw.
                while ((variables[0].ObjectIdentifier + ".").StartsWith(oid + "."))
                {
                    variableCollection.Add(variables[0]);

                    // Grabs the next variable or throws SnmpException if it times out.  We need to wait the
                    // maximum period of time.
                    variables = Manager.GetNext(deviceAddress, variables[0].ObjectIdentifier, timeoutInMillis);
                }
                return variableCollection;
            }
            catch (Exception exp)
            {
                EapLog.EapNetworkLibLog.Warn(this.Manager?.ToString() + ".Walk exception with message=" + exp.Message + " thrown for the device address=" + deviceAddress + " rootoid=" + oid + " timeout=" + timeoutInMillis.ToString());
                // Rethrows after logging, so the values gathered before the failure are lost to
                // the caller.
                throw;
            }
        }

        public void Dispose()
        {
            Manager.Dispose();
        }
    }
}
