/*
 * Checks that the authPassword and privacyPassword pipeline parameters are each between 8 and 32
 * characters long. If either is out of range, the response reason is set to InvalidPasswordLength
 * and the step fails. Otherwise the previous result passes through unchanged.
 */
using System;

namespace MelteRo.Steps
{
    class PipelineStepValidateRangeforSnmpV3PasswordSamsung : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            try
            {
                object authPassword;
                object privacyPassword;
                Pipeline.Parameters.TryGetValue("authPassword", out authPassword);
                Pipeline.Parameters.TryGetValue("privacyPassword", out privacyPassword);
              
                String val1 = ValidateStringLength(authPassword);
                String val2 = ValidateStringLength(privacyPassword);

                if (val1.Equals("ERROR") || val2.Equals("ERROR"))
                {
                    // The message shows the previous result, not the passwords.
                    var msg = string.Format("Invalid Password Length {0}", Pipeline.LastResult);
                    PipelineStep.Log.WarnFormat(msg);
                    AddResultDetails(msg);
                    stepResult = Pipeline.LastResult;
                    Pipeline.ConfigItemResponse.ResultReason = McoTranslation.Message.McoResultReason.InvalidPasswordLength;
                    return false;
                }
                stepResult = Pipeline.LastResult;
                return true;
            }
           
            catch(Exception ex)
            {
                // Exceptions, for example from a missing parameter whose null value cannot be
                // converted, are logged but still end the step with true and the previous result.
                PipelineStep.Log.Error("Pipeline step ValidateRangeforSnmpV3PasswordSamsung threw an exception: exceptionType= " + ex.GetType().Name + ", exceptionMessage= " + ex.Message);
                stepResult = Pipeline.LastResult;
                return true;
            }      
        }
        private string ValidateStringLength(object password)
        {
            var finalresult = "Success";
            int len = password.ToString().Length;
            // Both bounds are inclusive: 7 or 33 characters give "ERROR", while 8 and 32 give
            // "Success". Length is measured on ToString, so a non-string parameter is judged by
            // its text form.
            if (len <8 || len >32)
            {
                finalresult = "ERROR";
            }
            return finalresult;
        }

    }

    }
