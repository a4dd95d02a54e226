/*
 * Rewrites the result of a failed InputAutoContinueMode Set on a CDM device with a more specific
 * reason. It reads the parameter the request processor attached to the MCO. ValueNotSupported
 * yields ValueNotSupported, and FailedReason with HttpAuthFailed yields HttpAuthorizationFailed.
 * Both rewrites apply only when the pipeline reported ItemRequestProcessorFailed, and each goes
 * through UpdateMcoResponse. Exceptions are logged and turn into a false return; other operations
 * return true untouched.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Linq;
using McoTranslation.Utility;
using EapNetworkLib;
using MelteRo;

namespace McoTranslation.CustomProcessors.InputAutoContinueMode
{
    /// <summary>
    /// This processor updates the result of failed InputAutoContinueMode set responses. This is specific to CDM.
    /// </summary>
    internal class InputAutoContinueModeResponseProcessorCdm : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputAutoContinueModeResponseProcessorCdm" /> class.
        /// </summary>
        /// <param name="mcoResponse">McoResponse received from device.</param>
        /// <param name="operationType">Operation type</param>
        public InputAutoContinueModeResponseProcessorCdm(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        #region Public Methods

        /// <summary>
        /// Method to process response for setting InputAutoContinueMode on CDM device.
        /// </summary>
        /// <param name="mcoName">MCO Name</param>
        /// <returns>TRUE, if processing is successful.</returns>
        public override bool Process(string mcoName)
        {

            if (operationType.Equals(RequestOperationType.Set))
            {
                try
                {
                    // The entry to update is found by the fixed name InputAutoContinueMode, while
                    // the checks below use the entry for mcoName.
                    Mco InputAutoContinueModeResponse = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "InputAutoContinueMode");

                    if (mcoResponse.McoResponses != null)
                    {
                        // A missing entry gives a default pair whose null Key skips both blocks
                        // below.
                        var mcoResponses = mcoResponse.McoResponses.FirstOrDefault(kvp => kvp.Key.Name.Equals(mcoName));
                        if (mcoResponses.Key != null)
                        {
                            if (mcoResponses.Value.ResultReason.Equals(McoResultReason.ItemRequestProcessorFailed))
                            {
                                // Only the first parameter is inspected, so the marker is
                                // recognised only when it was the first one added.
                                if (mcoResponses.Key.ParametersDictionary.FirstOrDefault().Key.Equals("ValueNotSupported"))
                                {
                                    Log.Debug("Updating response to ValueNotSupported as it is not present in capabilities of the device");
                                    // The new result sets only code and reason; no result details
                                    // are supplied.
                                    mcoResponse.UpdateMcoResponse(InputAutoContinueModeResponse, new McoResponseResult()
                                    {
                                        ResultCode = McoResultCode.Failed,
                                        ResultReason = McoResultReason.ValueNotSupported
                                    });
                                }
                            }


                        }

                        // The two blocks test different first keys, so at most one rewrite applies
                        // per call.
                        if (mcoResponses.Key != null)
                        {
                            if (mcoResponses.Value.ResultReason.Equals(McoResultReason.ItemRequestProcessorFailed))
                            {
                                if (mcoResponses.Key.ParametersDictionary.FirstOrDefault().Key.Equals("FailedReason"))
                                {
                                    // The value must equal HttpAuthFailed; any other FailedReason
                                    // leaves the result as reported.
                                    if (mcoResponses.Key.ParametersDictionary.FirstOrDefault().Value.Equals("HttpAuthFailed"))
                                    {
                                        Log.Debug("Updating response to HttpAuthorizationFailed as EapUnauthorizedAccessException is caught");
                                        mcoResponse.UpdateMcoResponse(InputAutoContinueModeResponse, new McoResponseResult()
                                        {
                                            ResultCode = McoResultCode.Failed,
                                            ResultReason = McoResultReason.HttpAuthorizationFailed
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any exception raised during these lookups is logged and reported as a false
                    // return.
                    Log.Error(String.Format("Exception caught in InputAutoContinueModeResponseProcessorCdm, type is {0} and message is {1}", e.GetType(), e.Message));
                    return false;
                }
            }

            return true;
        }
        #endregion Public Methods
    }
}
