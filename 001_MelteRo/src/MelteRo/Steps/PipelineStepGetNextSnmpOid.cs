namespace MelteRo.Steps
{
    using System;
    using System.Linq;
    using EapNetworkLib;
    using EapXmlRepository;
    using McoTranslation.Message;

    /// <summary>
    /// The Get Next SNMP Pipeline Step retrieves a value from an SNMP OID.
    /// The Get Next SNMP Step does NOT reset the cache flag for the current pipeline execution.
    /// The cache object that was queried is available for future Cached Value pipeline steps, without causing another device query until the cache is expired.
    /// The Get Next SNMP Step is used when the pipeline step needs to retrieve the name of the SNMP OID to be queried.
    /// </summary>
    internal class PipelineStepGetNextSnmpOid : PipelineStep
    {
        /// <summary>
        /// Gets the name of the next OID name to query.
        /// </summary>
        /// <param name="stepResult">Not Used.</param>
        /// <returns>Returns true if the step succeeded, else returns false.</returns>
        protected override bool Execute(out object stepResult)
        {
            object oidObject;
            Pipeline.Parameters.TryGetValue("oid", out oidObject);

            object oidTypeObject;
            if (!Pipeline.Parameters.TryGetValue("oidtype", out oidTypeObject))
            {
                oidTypeObject = "OctetString";
            }

            var oid = (string)oidObject;
            var oidType = (string)oidTypeObject;

            // To cut the log size, we will log only the last 6 values in the dotted stirng.
            var arr = oid?.Split(new char[] { '.' });
            // Keeps only the last six dotted parts for logging, in the same way as the Get SNMP
            // step.
            var shortenedOid = arr?.Count() > 6 ? string.Join(".", arr, arr.Length - 6, 6) : oid;

            try
            {
                string value = NetworkManager.GetNextSnmpOid(Pipeline, oid, oidType);
                Pipeline.ConditionCode = false;
                stepResult = value;
                PipelineStep.Log.Debug("  PipelineStep #" + Pipeline.ExecuteNextOrderNumber + " GetNextSnmpOid raw: " + oid + " = " + value);
                return true;
            }
            catch (SnmpSettingException se)
            {
                // With IgnoreExceptions set, the failure becomes an empty successful result and no
                // result details are added.
                if (IgnoreExceptions)
                {
                    stepResult = string.Empty;
                    Pipeline.ConditionCode = true;
                    PipelineStep.Log.Debug(string.Format("  PipelineStep #{0} GetNextSnmpOid raw ignored exception due to IgnoreExceptions=true. Ignored exception: {1}", Pipeline.ExecuteNextOrderNumber, se.Message));
                    return true;
                }

                this.AddResultDetails("src= GetNextSnmpOid , " +
                    (se.InnerException != null ? " with inner exception message=" + se.InnerException.Message : (se.Message != null ? " with exception message = " + se.Message : string.Empty)) +
                    " and exception oid ends with " +
                    shortenedOid);

                Pipeline.ConditionCode = false;
                // NoSuch errors surface as an unsupported item; every other setting error makes
                // the step return false with the message as its result.
                if (se.NoSuchNameToItemNotSupported())
                {
                    PipelineStep.Log.Debug("message=Converted NoSuch to ItemNotSupported for oid" + oid);
                    stepResult = string.Empty;
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    string errorMessage = "SNMP GetNextSnmpOid failed: " + se.Message;
                    stepResult = errorMessage;
                    PipelineStep.Log.Warn(errorMessage);

                    return false;
                }
            }
        }
    }
}
