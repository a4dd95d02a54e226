using System;
using IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication
{
    /// <summary>
    /// Uses SNMP to read a device's power state and to wake a device that is sitting in the 1 Watt
    /// state.
    /// </summary>
    public class OneWattHelper
    {
        #region One Watt Members

        // Constants for OneWatt states
        internal enum PowerStates
        {
            ePowerStateUnknown = 0,
            ePowerStateAwake,
            ePowerStatePowerSave,
            ePowerStateSleep,
            ePowerStateOff,
            ePowerStateTransitioningToAwake,
            ePowerStateTransitioningToPowerSave,
            ePowerStateTransitioningToSleep,
            ePowerStateTransitioningToOff,
            ePowerStateReboot,
            ePowerStateAutoOff,
            /// <summary>
            /// Probe maps the device's integer straight onto this enum, so the values must match
            /// what the device reports. The explicit 11 follows AutoOff = 10.
            /// </summary>
            ePowerState1Watt = 11
        };

        // OID's to test and wake devices
        public static string oneWattWake = "1.3.6.1.2.1.1.1.0";
        public static string oneWattProbe = "1.3.6.1.4.1.11.2.3.9.4.2.1.1.1.65.0";

        IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.ISnmp _snmpComponent = null;

        private IXVEVO.Imaging.Wjp.Sdk.Core.Framework.ITracer tracer = InstrumentationFactory.CreateTracer(typeof(OneWattHelper).FullName);

        #endregion

        #region Constructor
        public OneWattHelper(IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.ISnmp snmp)
        {
            _snmpComponent = snmp;
        }

        #endregion

        #region OneWatt Methods

		internal IXVEVO.Imaging.Wjp.Communication.Protocol.Snmp.ISnmp SnmpComponent
		{
			get 
			{ 
				return _snmpComponent; 
			} 
            set
            {
                _snmpComponent = value;
            }
		}

        /// <summary>
        /// Wake one watt device at given IP address
        /// </summary>
        /// <param name="ip">IP Address to wake up</param>
        /// <returns>One Watt</returns>
		internal bool Wake(IPV4Address ip)
		{
            try
            {
                // Create the SNMP Request on the OID
                Snmpv1Args oArgument1 = new Snmpv1Args();
                oArgument1.Port = 161;
                // AR register lev - since netwrok drop - rechAbility issue - increase retries from 3 to 15
                oArgument1.Retries = 15;
                // Corporate mode 500T PD AR - increased timeout from 1000 to 3000 ms
                oArgument1.Timeout = 3000;
                oArgument1.Type = SnmpRequestType.Get;
                oArgument1.Address = ip;
                oArgument1.Add(new SnmpVar(oneWattWake));

                // perform the actual request - Response and error saved on result object
                SnmpResults oTestResultSet = SnmpComponent != null ? SnmpComponent.SnmpRequest(oArgument1) : null;
                // A null SnmpComponent gives no results, and Wake then reports false without
                // throwing.
                if (oTestResultSet != null)
                {
                    SnmpVar oTest = oTestResultSet[oneWattWake];
                    if (oTest != null && oTest.Error == SnmpErrorType.NoError)
                    {
                        // Success means the device returned sysDescr as a string. Any other type
                        // or an SNMP error counts as not woken.
                        if (oTest.Type == SnmpValueType.OctetString)
                            return true;   // Wake up successfully
                    }
                }
            }
            catch (Exception ex)
            {
                tracer.Warning("Wake() - Caught exception", ex);

                return false;
            }
            return false;
        }

        /// <summary>
        /// One Watt Probe of device - Device state..
        /// </summary>
        internal PowerStates Probe(IPV4Address ip)
        {
            // Every failure yields ePowerStateUnknown: no component, an SNMP error, a wrong type
            // or an exception. Unknown therefore also means "no usable answer".
            PowerStates psret = PowerStates.ePowerStateUnknown;
            // Create the SNMP Request on the OID            
            try
            {
                Snmpv1Args oArgument1 = new Snmpv1Args();
                oArgument1.Port = 161;
                oArgument1.Retries = 3;
                oArgument1.Timeout = 1000;
                oArgument1.Type = SnmpRequestType.Get;
                oArgument1.Address = ip;
                oArgument1.Add(new SnmpVar(oneWattProbe));

                // perform the actual request - Response and error saved on result object
                SnmpResults oTestResultSet = SnmpComponent != null ? SnmpComponent.SnmpRequest(oArgument1) : null;
                if (oTestResultSet != null)
                {
                    SnmpVar oTest = oTestResultSet[oneWattProbe];

                    if (oTest != null && oTest.Error == SnmpErrorType.NoError)
                    {
                        // Only an integer reply is mapped. Enum.Parse accepts any numeric string,
                        // so a number such as 42 becomes an unnamed PowerStates value rather than
                        // Unknown.
                        if (oTest.Type == SnmpValueType.Integer)
                        {
                            try
                            {
                                psret = (PowerStates)Enum.Parse(typeof(PowerStates), oTest.Value.ToString());
                            }
                            catch (Exception)
                            {
                                psret = PowerStates.ePowerStateUnknown;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                tracer.Warning("Probe() - Caught exception", ex);

                psret = PowerStates.ePowerStateUnknown;
            }
            return psret;
        }

        /// <summary>
        /// Detect One watt device of . Wake the devices if it is One Watt State.
        /// </summary>
        /// <param name="ip"> IPV4Address</param>
        /// <param name="wakeOnNoResponse">Wake up - Possible value of wake up if is Device is Off or 
        /// Power off and No response. It Depends of wake up device back ground.</param>
        /// <returns></returns>
        public bool ProbeAndWake(IPV4Address ip, bool wakeOnNoResponse)
        {
            bool bWake = false;
            PowerStates psret = PowerStates.ePowerStateUnknown;
            try
            {
                psret = Probe(ip);
                
                // 1 Watt state then wake up
                if ((psret == PowerStates.ePowerState1Watt) ||
                    // wake the deivce if device off
                    (wakeOnNoResponse && psret == PowerStates.ePowerStateUnknown))
                {
                    bWake = Wake(ip);
                }
            }
            catch (Exception ex)
            {
                tracer.Warning("ProbeAndWake() - Caught exception", ex);

                psret = PowerStates.ePowerStateUnknown;
            }
            // Reports whether the wake succeeded, not the probed state. False also covers devices
            // that needed no wake.
            return bWake;
        }

        #endregion
    }   
}
