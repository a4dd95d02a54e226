/*
 * Turns the step's operand and the pipeline's 'uncpath' parameter into a JSON request body for a
 * full backup, and hands that body on as the step result. Execute checks both inputs first, then
 * fills the nested BackupCdm DTO and serializes it with Json.NET. The JsonProperty attributes fix
 * the camel-case keys of the output.
 */
using System;
using Newtonsoft.Json;

namespace MelteRo.Steps
{
    /// <summary>
    /// Represents the CreateBackupCdm pipeline step.
    /// </summary>
    /// 
    internal class PipelineStepCreateBackupCdm : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object dataResult = null;
            try
            {
                object pathValue;
                Pipeline.Parameters.TryGetValue("uncpath", out pathValue);

                // A missing operand fails the step but leaves Pipeline.Result untouched. A missing
                // path, checked next, also marks the pipeline Failed with InvalidInput.
                if (null == Operand)
                {
                    stepResult = "ERROR_NULL_OPERAND";
                    string message = string.Format("PipelineStep CreateBackupCdm operand is null. Input Validation failed.");
                    Log.Error(message);
                    AddResultDetails(message);
                    return false;
                }
                else if (null == pathValue)
                {
                    stepResult = "ERROR_NULL_INPUT";
                    string message = string.Format("PipelineStep CreateBackupCdm parameter 'uncpath' is null. Input Validation failed.");
                    Log.Error(message);
                    AddResultDetails(message);
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.InvalidInput;
                    return false;
                }
                BackupCdm backupCdmObj = new BackupCdm();
                backupCdmObj.Categories = "fullBackup";
                // Example: Operand "Backup" and uncpath "P" give
                // {"categories":"fullBackup","operationType":"backup","dataPath":"P"}. The operand
                // is lower-cased and the category is fixed.
                backupCdmObj.OperationType = this.Operand.ToLower();
                // Convert.ToString accepts whatever object type the parameter holds, not only a
                // string.
                backupCdmObj.DataPath = Convert.ToString(pathValue);
                //convert all the request to one linear string object
                dataResult = JsonConvert.SerializeObject(backupCdmObj);
                stepResult = dataResult;
                return true;
            }
            catch (JsonSerializationException e)
            {
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.DeviceError;

                var errorMsg = string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber,
                    e.InnerException != null ? e.InnerException.Message : e.Message);

                Log.Debug(errorMsg);
                // If serialization failed, dataResult is still null here, so the step result is
                // null.
                stepResult = dataResult;
                AddResultDetails("Handling JsonSerializationException for PipelineStepCreateBackupCdm");
                return false;
            }
        }
        /// <summary>
        /// Represents the DTO of BackupCdm request
        /// </summary>
        internal class BackupCdm
        {
            [JsonPropertyAttribute(PropertyName = "categories")]
            public string Categories { get; set; }

            [JsonPropertyAttribute(PropertyName = "operationType")]
            public string OperationType { get; set; }

            [JsonPropertyAttribute(PropertyName = "dataPath")]
            public string DataPath { get; set; }
        }

    }

}
