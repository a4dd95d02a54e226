/*
 * After a Set, marks a credential validation failure on the response entry named mcoName as
 * ValueNotSupported and stores a specific reason text. Get and other operations pass through
 * unchanged. Any exception is logged at debug level and Process returns false; otherwise it
 * returns true.
 */
using System;
using System.Linq;
using MelteRo;
using EapNetworkLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;

namespace McoTranslation.CustomProcessors.DigitalSend
{
    class EmailDeviceUserCredentialsDigitalSendResponseProcessor:McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;
        public EmailDeviceUserCredentialsDigitalSendResponseProcessor(McoDeviceResponse mcoResponse,
            RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        public override bool Process(string mcoName)
        {
            try
            {
                if (operationType == RequestOperationType.Set)
                {
                    var emailValidateResponse = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals(mcoName));
                    var failureDetails = emailValidateResponse.Value.ResultDetails?["FailureDetails"];
                    // This is a substring test, so any FailureDetails text that contains
                    // validateError qualifies.
                    if (failureDetails != null && failureDetails.Contains("validateError"))
                    {
                        emailValidateResponse.Value.ResultReason = McoResultReason.ValueNotSupported;
                        // ResultDetails is known to be present here, because FailureDetails was
                        // read from it.
                        emailValidateResponse.Value.ResultDetails["ResultReason"] =
                            "InvalidEmailDeviceUserCredentialsValue";
                        Log.Debug("The reason of InvalidInput or validateError: the supplied credentials are not supported");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Debug($"Exception caught in EmailDeviceUserCredentials response processor: exception {e}");
                return false;
            }

            return true;
        }
    }
}
