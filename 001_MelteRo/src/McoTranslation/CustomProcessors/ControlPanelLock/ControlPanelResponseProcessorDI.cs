namespace McoTranslation.CustomProcessors.ControlPanelLock
{
    using System.Linq;
    using MelteRo;
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using ValueType = McoCommonLib.MCObjectModel.ValueType;

    /// <summary>
    /// response processor for ControlPanelLock mco
    /// </summary>
    internal class ControlPanelResponseProcessorDI : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlPanelResponseProcessorDI"/> class
        /// </summary>
        /// <param name="mcoResponse">mco device response</param>
        /// <param name="operationType">request operation type</param>
        public ControlPanelResponseProcessorDI(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Update the result for the Control Panel Lock Mcos
        /// </summary>
        /// <param name="mcoName">Mco name</param>
        /// <returns>fixed result</returns>
        public override bool Process(string mcoName)
        {
            try
            {
                // Only Set responses are changed; every other operation returns true untouched.
                if (this.operationType == RequestOperationType.Set)
                {
                    // With no matching key, FirstOrDefault on the dictionary yields a default pair
                    // whose Key is null. The next line then throws and the catch returns false.
                    var mcoResult = mcoResponse.McoResponses.FirstOrDefault(a => a.Key.Name.Equals(mcoName));

                    var value = mcoResult.Key.Value?.ToString();
                    // The match is case-sensitive and by substring, so any value containing one of
                    // these words is flagged. The word list matches
                    // ControlPanelRequestProcessorDI; keep them in step.
                    if (value != null && (value.Contains("MINIMUM") || value.Contains("MODERATE") || value.Contains("INTERMEDIATE")))
                    {
                        // ResultCode is left as it was; only the reason and the ResultDetails
                        // entry change.
                        mcoResult.Value.ResultReason = McoResultReason.ValueNotSupported;
                        mcoResult.Value.ResultDetails["ResultReason"] = "ValueNotSupported";
                        Log.Debug($"The reason of ValueNotSupported: {value} is not supported");
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Debug($"Exception caught in {nameof(ControlPanelResponseProcessorDI)} response processor: exception {e}");
                return false;
            }

            return true;
        }
    }
}
