namespace McoTranslation.CustomProcessors.ControlPanelLock
{
    using System;
    using System.Linq;
    using MelteRo;
    using EapNetworkLib;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;

    /// <summary>
    /// Request Processor for ControlPanelLock for DI
    /// </summary>
    public class ControlPanelRequestProcessorDI : McoRequestProcessor
    {
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlPanelRequestProcessorDI"/> class
        /// </summary>
        /// <param name="mcoRequest">retrieves the mco list from the request object</param>
        /// <param name="operationType">request operation type</param>
        public ControlPanelRequestProcessorDI(McoDeviceRequest mcoRequest, RequestOperationType operationType)
            : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// update the result values to supported or unsupported
        /// </summary>
        /// <param name="mcoName">mco name</param>
        /// <returns>return true to mark as success</returns>
        public override bool Process(string mcoName)
        {
            // This reads the request's own RequestOperationType, not the operationType passed to
            // the constructor.
            if (mcoRequest.RequestOperationType == RequestOperationType.Set)
            {
                // The lookup always uses "ControlPanelLock", whatever mcoName was passed.
                try
                {
                    // get mco with specific name
                    var result = mcoRequest.Mcos.FirstOrDefault(a => a.Name.Equals("ControlPanelLock"));

                    // reject the lock levels that the device does not support
                    var value = result.Value.ToString();
                    // A missing item or null Value throws before this check. The catch logs it and
                    // the method still returns true.
                    if (value != null)
                    {
                        // Case-sensitive substring match, using the same words as
                        // ControlPanelResponseProcessorDI.
                        if (value.Contains("MINIMUM") || value.Contains("MODERATE") || value.Contains("INTERMEDIATE"))
                        {
                            Log.Debug($"The value {value} is not supported by the device");
                            result.AddParameter("ValueNotSupported", value);
                            // The rejected value is recorded as a ValueNotSupported parameter
                            // before false is returned. This is the only false outcome.
                            return false;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are only logged and fall through to true, so a failure here never
                    // stops the request.
                    Log.Error($"Error Occured in ControlPanelLock request Processor: exceptionType= {e.GetType().Name}, exceptionMessage= {e.Message}");
                }
            }

            return true;
        }
    }
}
