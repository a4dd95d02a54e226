/*
 * Two steps for a device administrator password, driven by the reply body of a raw HTTP call. The
 * get step fetches url and returns "SET_Match" when the body contains "success". Any other body,
 * and any error, sets AdminPasswordVerificationFailed, marks the admin authentication response
 * Failed and returns "SET_NoMatch". The set step posts a form made from the admin user name and
 * the new password taken from LastResult. On success it returns that password, and otherwise it
 * fails with HttpAuthorizationFailed.
 */
using System;
using EapNetworkLib;





namespace MelteRo.Steps
{
    class PipelineStepGetAdminPasswordSamsung : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object url;
            string AdminPasswordSamsung = null;
            Pipeline.Parameters.TryGetValue("url", out url);
            string strUrl = url.ToString();

            if (url == null)
            {
                throw new NullReferenceException();
            }
            try
            {
                // The test is a case-sensitive substring match anywhere in the body.
                if (NetworkManager.GetRawData(Pipeline, strUrl).Content.Contains("success"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
                    AdminPasswordSamsung = "SET_Match";
                }
                else
                {
                    // Thrown into this method's own catch, so a non-success body is reported
                    // exactly like a network failure.
                    throw new EapItemNotSupportedException();
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.AdminPasswordVerificationFailed;
                Pipeline.DeviceResponse.AuthenticationResponses.AdminResponse = CredentialAuthenticationResponse.Failed;
                PipelineStep.Log.Error(msg);
                AdminPasswordSamsung = "SET_NoMatch";
            }

            stepResult = AdminPasswordSamsung;
            // Returns true even after a failed verification; the outcome is carried by the
            // returned marker and by Pipeline.Result.
            return true;
        }
    }
    class PipelineStepSetAdminPasswordSamsung : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object url;
            object scheme;
            string AdminPasswordSamsung = null;

            Pipeline.Parameters.TryGetValue("url", out url);
            string strUrl = url.ToString();
            Pipeline.Parameters.TryGetValue("scheme", out scheme);
            string str1 = scheme.ToString();
            // LastResult supplies the new password that is posted as adminPW.
            string adminPassword = Pipeline.LastResult.ToString();
            string userName = Pipeline.Access.Credentials.AdminUserName;
            string password = Pipeline.Access.Credentials.AdminPassword;
            // The values are URL encoded before they are concatenated into the form fields.
            string postdata = "adminID=" + Uri.EscapeDataString(userName ?? string.Empty) + "&adminPW=" + Uri.EscapeDataString(adminPassword);


            if (url == null || scheme == null)
            {
                throw new NullReferenceException();
            }
            try
            {
                // Success is judged by the same substring test as the get step.
                if (NetworkManager.SetRawData(Pipeline, strUrl, postdata).Content.Contains("success"))
                {
                    Pipeline.Result = McoTranslation.Message.McoResultCode.Success;
                    Pipeline.ResultReason = McoTranslation.Message.McoResultReason.None;
                    AdminPasswordSamsung = Pipeline.LastResult.ToString();
                }
                else
                {
                    throw new EapItemNotSupportedException();
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                Pipeline.Result = McoTranslation.Message.McoResultCode.Failed;
                Pipeline.ResultReason = McoTranslation.Message.McoResultReason.HttpAuthorizationFailed;
                PipelineStep.Log.Error(msg);
                // On failure the attempted password is still handed on as stepResult, along with
                // the step number and the error in the details.
                stepResult = Pipeline.LastResult.ToString();
                AddResultDetails(string.Format("PipelineStep {0} : {1}", Pipeline.ExecuteNextOrderNumber, (ex.InnerException != null ? ex.InnerException.Message : ex.Message)));
                return false;
            }
            stepResult = AdminPasswordSamsung;
            return true;
        }
    }
}
