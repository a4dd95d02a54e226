using IXVEVO.Ralvidor.CommunicationLibrary.Snmp;

namespace IXVEVO.Ralvidor.Connector.Ext.SDA.Converters
{
    /// <summary>
    /// One variable of an SNMP answer built from an SDA result, and whether it stands for an error.
    /// </summary>
    public class SnmpSdaResult
    {
        public bool HasError { get; set; }

        public ISnmpVariable SnmpVariable { get; set; }

        /// <summary>
        /// The error status of the whole answer. V1 reports noSuchName at the first failing
        /// variable; V2C reports the failures in the variables themselves (noSuchObject), so its
        /// status stays noError.
        /// </summary>
        public static ISnmpError CreateError(SnmpVersion version, int errorIndex)
        {
            return version == SnmpVersion.Version1
                ? Resources.MessageClient.ErrorFactory.Create(errorIndex, SnmpErrorStatus.NoSuchName)
                : Resources.MessageClient.ErrorFactory.Create(0, SnmpErrorStatus.NoError);
        }
    }
}
