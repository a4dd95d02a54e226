/*
 * Turns the ZebraPrintMediaControlPrintSpeed response back into the display form used by the
 * request processor: the device values "10" to "14" become "10 IPS" to "14 IPS" on Set operations.
 * A "McoNotSupported" value is handled first, for any operation type. It clears the value, marks
 * the item not supported and stops there. Any exception, such as a missing item or null value, is
 * logged at debug level and reported as false.
 */
using MelteRo;
using EapNetworkLib;
using McoCommonLib;
using System;
using System.Linq;
using McoTranslation.Message;
using McoCommonLib.MCObjectModel;


namespace McoTranslation.CustomProcessors.ZebraPrintMediaControlSpeed
{
    /// <summary>
    /// Responsible for Processing for zebra media speed.
    /// </summary>
    public class ZebraPrintMediaControlSpeedResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static readonly IEapLogger Log = EapLog.McoTranslationLog;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZebraPrintMediaControlSpeedResponseProcessor"/> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">Type of the operation.</param>
        public ZebraPrintMediaControlSpeedResponseProcessor(McoDeviceResponse mcoResponse,
            RequestOperationType operationType) : base( mcoResponse, operationType)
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
                Mco findingResponseMco;
                // This looks up the fixed item name and not mcoName. If the item is missing, the
                // next line throws and the catch returns false.
                findingResponseMco = mcoResponse.McoResponses.Keys.FirstOrDefault(mco => mco.Name == "ZebraPrintMediaControlPrintSpeed");
                if (findingResponseMco.Value.ToString().Equals("McoNotSupported"))
                {
                    // The value is cleared so the placeholder text is not passed on as a speed;
                    // the result code carries the not-supported state instead.
                    findingResponseMco.Value = null;
                    mcoResponse.UpdateMcoResponse(findingResponseMco, new McoResponseResult()
                    {
                        ResultCode = McoResultCode.McoNotSupported,
                        ResultReason = McoResultReason.None
                    });
                    return true;
                }

                // Get responses keep the raw device value and get no result update from this
                // method.
                if (operationType == RequestOperationType.Set)
                {
                    string mcoValue = findingResponseMco.Value.ToString();
                    // A value outside "10" to "14" is left unchanged but is still marked
                    // successful below.
                    switch (mcoValue)
                    {
                        case "10":
                            findingResponseMco.Value = "10 IPS";
                            break;
                        case "11":
                            findingResponseMco.Value = "11 IPS";
                            break;
                        case "12":
                            findingResponseMco.Value = "12 IPS";
                            break;
                        case "13":
                            findingResponseMco.Value = "13 IPS";
                            break;
                        case "14":
                            findingResponseMco.Value = "14 IPS";
                            break;
                    }

                    mcoResponse.UpdateMcoResponse(findingResponseMco, new McoResponseResult()
                    {
                        ResultCode = McoResultCode.Success,
                        ResultReason = McoResultReason.None
                    });
                }
                
            }
            catch (Exception)
            {
                // Every failure produces the same debug message, whatever the exception was.
                Log.Debug("Could not find  Mco in request object");
                return false;
            }

            return true;
        }
    }
}
