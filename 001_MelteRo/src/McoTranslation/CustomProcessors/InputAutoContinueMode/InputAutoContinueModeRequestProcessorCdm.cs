/*
 * Checks, before a Set, that the requested InputAutoContinueMode value is one the CDM device
 * reports as supported. The value is first mapped to the device's vocabulary, then compared with
 * the autoContinueActionSupported array fetched from the mediaHandling capabilities URL. On a
 * mismatch or an authorization failure, it records a parameter on the MCO and returns false.
 * InputAutoContinueModeResponseProcessorCdm later reads that parameter to choose the result
 * reason.
 */
using System;
using EapNetworkLib;
using MelteRo;
using McoCommonLib.MCObjectModel;
using McoTranslation.CustomProcessors.GetCdmUrl;
using McoTranslation.Message;
using McoTranslation.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace McoTranslation.CustomProcessors.InputAutoContinueMode
{
    public class InputAutoContinueModeRequestProcessorCdm : McoRequestProcessor
    {
        #region Private Members

        /// <summary>
        /// Capability path handed to GetCdmUrl to locate the mediaHandling capabilities resource.
        /// </summary>
        internal const string serviceUrlPathmediaHandlingCapability = "mediaHandling.capabilities";

        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="InputAutoContinueModeRequestProcessorCdm" /> class.
        /// </summary>
        /// <param name="mcoRequest">McoRequest received for translation</param>
        /// <param name="operationType">Operation type</param>
        public InputAutoContinueModeRequestProcessorCdm(McoDeviceRequest mcoRequest, RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        #region Public Methods

        /// <summary>
        /// Method to check the InputAutoContinueMode value to be set against the capabilities of the CDM device
        /// </summary>
        /// <param name="mcoName">MCO Name</param>
        /// <returns>TRUE, if processing is successful.</returns>
        public override bool Process(string mcoName)
        {
            // Fetched by the fixed name InputAutoContinueMode rather than by mcoName.
            var mco = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("InputAutoContinueMode"));
            try
            {
                if (operationType == RequestOperationType.Set)
                {
                    // Only this local copy is mapped; the MCO's own value stays unchanged and is
                    // what gets logged and stored below.
                    object Value = mco.Value;
                    // Values outside these four cases are compared as given. For example,
                    // autoMediaSizeOverride becomes overrideMediaSize before the capability check.
                    switch (Value as string)
                    {
                        case "cancelJob":
                            Value = "cancel";
                            break;
                        case "autoMediaSizeAndNameOverride":
                            Value = "overrideSizeAndType";
                            break;
                        case "autoMediaSizeOverride":
                            Value = "overrideMediaSize";
                            break;
                        case "autoMediaNameOverride":
                            Value = "overrideMediaType";
                            break;
                    }
                    // Passes when any supported action is a substring of the mapped value, not
                    // only when one matches it exactly. For example, cancelJob maps to cancel and
                    // passes if the device lists cancel.
                    if (!JObject.Parse(GetCdmUrlRequestProcessor.GetValuesFromDevice(GetCdmUrlRequestProcessor.GetCdmUrl(mcoRequest, serviceUrlPathmediaHandlingCapability), mcoRequest)).SelectTokens("autoContinueActionSupported[*]").ToList().Any(s => Value.ToString().Contains(s.ToString())))
                    {
                        Log.Debug($"The value {mco.Value} is not supported by the device");
                        // The original, unmapped value is stored under ValueNotSupported for the
                        // response processor.
                        mco.AddParameter("ValueNotSupported",mco.Value);
                        return false;
                    }

                }

                return true;
            }
            catch (EapUnauthorizedAccessException ex)
            {
                String errMsg = "exception type=" + ex.GetType().Name + ", message=" + ex.Message;
                errMsg = (ex.InnerException != null) ? (errMsg + " InnerException= " + ex.InnerException.Message) : errMsg;

                Log.Error("The details of the error occured for InputAutoContinueModeRequestProcessorCdm : " + errMsg);

                // Marker that the response processor reads to report HttpAuthorizationFailed.
                mco.AddParameter("FailedReason", "HttpAuthFailed");
                return false;
            }
            catch (Exception e)
            {
                // Any other failure returns false without adding a parameter to the MCO.
                Log.Error(string.Format("Caught exception in CapabilityCheckRequestProcessorCdm, type is {0} and message is {1}", e.GetType(), e.Message));
                return false;
            }
        }
        #endregion Public Methods
    }
}
