/*
 * Carries the device-level result of a request alongside the response-level codes and per-Mco
 * results kept by McoResponse. A plain instance starts as a successful, supported response with
 * empty detail objects. The two factory methods turn that into a canceled or failed response in
 * which each given Mco receives the same result.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using MelteRo;
using MCObjectModel = McoCommonLib.MCObjectModel;

namespace McoTranslation.Message
{
    #region McoDeviceResponse
    public class McoDeviceResponse : McoResponse
    {
        #region public constructors
        /// <summary>
        /// These initializers keep the detail properties non-null, so callers can add to or read
        /// them without a null check.
        /// </summary>
        public NameValueCollection DeviceResultDetails { get; internal set; } = new NameValueCollection();

        public ResolvedDeviceInformation ResolvedDeviceInformation { get; internal set; } = new ResolvedDeviceInformation();

        public DeviceAuthenticationResponse DeviceAuthenticationResponse { get; internal set; } = new DeviceAuthenticationResponse();

        /// <summary>
        /// An empty MCInfo has the default Type and Level enum values and a null Version until a
        /// parsed one replaces it.
        /// </summary>
        public MCInfo MCInfo { get; internal set; } = new MCInfo();

        /// <summary>
        /// Constructor for exceptional/corner cases
        /// </summary>
        public McoDeviceResponse()
        {
            this.DeviceResultCode = DeviceResultCode.DeviceSupported;
            this.DeviceResultReason = DeviceResultReason.None;
            // The response-level codes are McoResponse fields set directly here, unlike the two
            // device-level properties that are set through their setters.
            this.responseResultCode = ResponseResultCode.Success;
            this.responseResultReason = ResponseResultReason.None;
        }

        #endregion

        #region public Properties

        /// <summary>
        /// Gets CorrelationData
        /// </summary>
        public string CorrelationData { get; set; }

        /// <summary>
        /// Gets the response code for the operation performed by the device
        /// </summary>
        public DeviceResultCode DeviceResultCode { get; internal set; }

        /// <summary>
        /// Gets the response reason for the operation performed by the device
        /// </summary>
        public DeviceResultReason DeviceResultReason { get; internal set; }

        #endregion

        #region public Methods

        internal static McoDeviceResponse CreateCanceledMcoDeviceResponseResponse(IEnumerable<MCObjectModel.Mco> mcos)
        {
            McoDeviceResponse response = new McoDeviceResponse
            {
                DeviceResultCode = DeviceResultCode.Canceled,
                DeviceResultReason = DeviceResultReason.None,
                responseResultCode = ResponseResultCode.Canceled,
                responseResultReason = ResponseResultReason.None
            };

            // Each Mco is paired with its own Canceled result object. A null mcos throws
            // ArgumentNullException from Select, and an empty one adds nothing.
            response.AddMcoResponses(mcos.Select(mco => new KeyValuePair<MCObjectModel.Mco, McoResponseResult>(mco, new McoResponseResult { ResultCode = McoResultCode.Canceled, ResultReason = McoResultReason.None })));
            return response;
        }

        internal static McoDeviceResponse CreateExceptionMcoDeviceResponseResponse(IEnumerable<MCObjectModel.Mco> mcos)
        {
            McoDeviceResponse response = new McoDeviceResponse
            {
                DeviceResultCode = DeviceResultCode.UnknownException,
                DeviceResultReason = DeviceResultReason.None,
                responseResultCode = ResponseResultCode.Failed,
                responseResultReason = ResponseResultReason.Unknown
            };

            // Follows the same pattern as the canceled factory, but every Mco is marked Failed
            // with reason Unknown to match the UnknownException device code.
            response.AddMcoResponses(mcos.Select(mco => new KeyValuePair<MCObjectModel.Mco, McoResponseResult>(mco, new McoResponseResult { ResultCode = McoResultCode.Failed, ResultReason = McoResultReason.Unknown })));
            return response;
        }
        #endregion
    }
    #endregion
}
