namespace MelteRo.Steps
{
    #region using
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using log4net;
    #endregion

    /// <summary>
    /// The step uses to read whether the Admin password is set from the Admin/CDM AccountPolicy details
    /// </summary>
    internal class PipelineStepAdminPasswordGetCdm : PipelineStep
    {

        #region Override
        /// <summary>
        /// It helps to invoke the step to read whether the Admin password is set
        /// </summary>
        /// <param name="stepResult">
        /// The <c>string</c> value that tells whether the password is set on the device
        /// </param>
        /// <returns>
        /// The <c>bool</c> value that helps to verify the step execution passed or failed
        /// </returns>
        protected override bool Execute(out object stepResult)
        {
            // Getting admin Account policy response in JObject format
            try
            {
                // A missing passwordSet token gives null, which is reported as "SET"; only the
                // exact string "false" gives NOT_SET.
                var passwordSetResponse = JObject.Parse(this.Pipeline.LastResult.ToString()).SelectToken("passwordSet")?.ToString();
                if (passwordSetResponse == "false")
                {
                    stepResult = "NOT_SET";
                }
                else
                {
                    stepResult = "SET";
                }
                
            }
            catch (JsonReaderException jsonexception)
            {
                // Thrown when an error occurs while reading Json text.
                Log.Info("Exception occured while parsing the Json: " + jsonexception.Message);
                // On malformed JSON the raw LastResult is passed back as the step result, and the
                // step fails.
                stepResult = this.Pipeline.LastResult;
                this.AddResultDetails("The json was not in proper format");
                return false;
            }
            catch (Exception ex)
            {
                string errorMessage = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                errorMessage = ex.InnerException == null ? errorMessage : errorMessage + " InnerException= " + ex.InnerException.Message;
                Log.Error("The details of the error occured for " + nameof(PipelineStepAdminPasswordGetCdm) + " : exception type=" + ex.GetType().Name + ", exception message=" + ex.Message);
                this.AddResultDetails(errorMessage);
                throw;
            }

            return true;
        }
        #endregion
    }
}
