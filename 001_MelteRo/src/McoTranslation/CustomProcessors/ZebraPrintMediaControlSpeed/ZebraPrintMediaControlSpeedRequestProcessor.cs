using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using McoTranslation.Message;
using System;
using System.Linq;


namespace McoTranslation.CustomProcessors.ZebraPrintMediaControlSpeed
{
    /// <summary>
    /// Responsible for Processing for zebra media speed.
    /// </summary>
    public class ZebraPrintMediaControlSpeedRequestProcessor : McoRequestProcessor
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZebraPrintMediaControlSpeedRequestProcessor"/> class.
        /// </summary>
        /// <param name="mcoRequest">The MCO request.</param>
        /// <param name="operationType">Type of the operation.</param>
        public ZebraPrintMediaControlSpeedRequestProcessor(McoDeviceRequest mcoRequest,
            RequestOperationType operationType) : base(mcoRequest, operationType)
        {
        }
        /// <summary>
        /// Beginnings the contract translate for zebra media speed
        /// </summary>
        /// <param name="mcoName">The name of the Mco</param>
        /// <returns>
        /// true or false indicating success or failure
        /// </returns>
        public override bool Process(string mcoName)
        {
            try
            {
                // Only Set requests are changed. "10 IPS" to "14 IPS" become the bare number, and
                // any other value is sent unchanged.
                if (mcoRequest.RequestOperationType == RequestOperationType.Set)
                {
                    // A missing item or null value throws here. The catch logs it and returns
                    // false.
                    var requestMcos = mcoRequest.Mcos.FirstOrDefault(i => i.Name.Equals("ZebraPrintMediaControlPrintSpeed"));
                    string mcoValue = requestMcos.Value.ToString();
                    switch (mcoValue)
                    {
                        case "10 IPS":
                            requestMcos.Value = "10";
                            break;
                        case "11 IPS":
                            requestMcos.Value = "11";
                            break;
                        case "12 IPS":
                            requestMcos.Value = "12";
                            break;
                        case "13 IPS":
                            requestMcos.Value = "13";
                            break;
                        case "14 IPS":
                            requestMcos.Value = "14";
                            break; 
                    }
                    // Passes the translated item back to the request.
                    mcoRequest.AddMco(requestMcos);
                }
            }
            catch (Exception)
            {
                Log.Debug("Could not find  Mco in request object");
                return false;
            }

            return true;
        }
    }
}
