using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Linq;

namespace McoTranslation.CustomProcessors.WecomeMessageBorderColor
{
    /// <summary>
    /// Responsible for Processing for Welcome Message Border Color.
    /// </summary>
    public class WelcomeMessageBorderColorRequestProcessor : McoRequestProcessor
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomeMessageBorderColorRequestProcessor"/> class.
        /// </summary>
        /// <param name="mcoRequest">The MCO request.</param>
        /// <param name="operationType">Type of the operation.</param>
        public WelcomeMessageBorderColorRequestProcessor(McoDeviceRequest mcoRequest,
            RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }

        /// <summary>
        /// Beginnings the contract translate for Welcome Message Border Color
        /// </summary>
        /// <param name="mcoName">The name of the Mco</param>
        /// <returns>
        /// true or false indicating success or failure
        /// </returns>
        public override bool Process(string mcoName)
        {
            // Only Set requests are checked. Other operations always pass.
            if (mcoRequest.RequestOperationType == RequestOperationType.Set)
            {
                try
                {
                    var deviceAddress = mcoRequest.DeviceAddress;
                    string mcoVersion = mcoRequest.MCInfo.Version.ToString();
                    // A missing item or null value throws. The catch logs it and returns false.
                    var mco = McoRequest.mcos.FirstOrDefault(x => x.Name.Equals(mcoName));
                    string mcoValue = mco.Value.ToString();
                    var wmBoderColorFunction = new System.Version("4.0");
                    System.Version.TryParse(mcoVersion, out var tempMcoVersion);
                    // Below version 4.0 only "Red", "Green" and "Blue" are accepted. Any other
                    // colour is rejected.
                    if (tempMcoVersion < wmBoderColorFunction && mcoValue != "Red" && mcoValue != "Green" && mcoValue != "Blue")
                    {
                        // This parameter is what WelcomeMessageBorderColorResponseProcessor checks
                        // to report ValueNotSupported.
                        mco.AddParameter("NotSupported", "ValueNotSupported");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug(string.Format("Error occured in WelcomeMessageBorderColor request processor: exception= {0}", ex));
                    return false;
                }
            }
            return true;
        }
    }
}
