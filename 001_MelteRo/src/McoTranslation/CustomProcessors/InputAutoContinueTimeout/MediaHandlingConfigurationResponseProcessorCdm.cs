/*
 * Gives failed InputAutoContinueTimeout and ManualFeedMode Set responses on a CDM device a
 * specific result reason. This applies to those two names only, and only when the pipeline
 * reported ItemRequestProcessorFailed. A ValueNotSupported parameter on the MCO becomes
 * ValueNotSupported, and a leading FailedReason parameter of HttpAuthFailed becomes
 * HttpAuthorizationFailed. Unlike the InputAutoContinueMode processor, it edits the stored result
 * in place, keeping its result code and adding a ResultReason detail.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Collections.Generic;
using System.Linq;
using McoTranslation.Utility;
using EapNetworkLib;
using MelteRo;

namespace McoTranslation.CustomProcessors.InputAutoContinueTimeout
{
    /// <summary>
    /// This processor updates the result reason of failed InputAutoContinueTimeout and ManualFeedMode set responses. This is specific to CDM.
    /// </summary>
    internal class MediaHandlingConfigurationResponseProcessorCdm : McoResponseProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaHandlingConfigurationResponseProcessorCdm" /> class.
        /// </summary>
        /// <param name="mcoResponse">McoResponse received from device.</param>
        /// <param name="operationType">Operation type</param>
        public MediaHandlingConfigurationResponseProcessorCdm(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        #region Public Methods

        /// <summary>
        /// Method to process response for setting InputAutoContinueTimeout and ManualFeedMode on CDM device.
        /// </summary>
        /// <param name="mcoName">MCO Name</param>
        /// <returns>TRUE, if processing is successful.</returns>
        public override bool Process(string mcoName)
        {

            if (operationType.Equals(RequestOperationType.Set))
            {
                try
                {
                    // McoResponseResult is a reference type, since its properties are assigned
                    // through the pair's Value, so the changes below reach the stored result.
                    KeyValuePair<Mco, McoResponseResult> mcoResponses = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals(mcoName));

                    // Any other name falls through and returns true unchanged.
                    if (mcoName.Equals("InputAutoContinueTimeout") || mcoName.Equals("ManualFeedMode"))
                    {
                        if(mcoResponses.Key != null)
                        {
                            if (mcoResponses.Value.ResultReason.Equals(McoResultReason.ItemRequestProcessorFailed))
                            {
                                // Searches all parameter keys, so ValueNotSupported is found
                                // wherever it sits.
                                if (mcoResponses.Key.ParametersDictionary.Keys.Contains("ValueNotSupported"))
                                {
                                    mcoResponses.Value.ResultReason = McoResultReason.ValueNotSupported;
                                    // The detail quotes the MCO's value; for example, a value of
                                    // 30 gives "30 Value is NotSupported by the device".
                                    mcoResponses.Value.ResultDetails.Add("ResultReason", string.Format("{0} Value is NotSupported by the device", mcoResponses.Key.Value));
                                    Log.Debug("Updating response to ValueNotSupported as it is not present in capabilities of the device");
                                }
                                else if (mcoResponses.Key.ParametersDictionary.FirstOrDefault().Key.Equals("FailedReason"))
                                {
                                    // This check looks only at the first parameter, and runs only
                                    // when ValueNotSupported is absent.
                                    if (mcoResponses.Key.ParametersDictionary.FirstOrDefault().Value.Equals("HttpAuthFailed"))
                                    {
                                        mcoResponses.Value.ResultReason = McoResultReason.HttpAuthorizationFailed;
                                        mcoResponses.Value.ResultDetails.Add("ResultReason", "HttpAuthorizationFailed as EapUnauthorizedAccessException is caught");
                                        Log.Debug("Updating response to HttpAuthorizationFailed as EapUnauthorizedAccessException is caught");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged and then become a false return.
                    Log.Error(String.Format("Exception caught in MediaHandlingConfigurationResponseProcessorCdm, type is {0} and message is {1}", e.GetType(), e.Message));
                    return false;
                }
            }

            return true;
        }
        #endregion Public Methods
    }
}
