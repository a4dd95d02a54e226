/*
 * Bundles a device's connection details and a set of Mcos into one request and runs it through a
 * McoDeviceRequestHandler. The constructor copies the device into its own DeviceInformation, gives
 * the request a new Guid and adds the Mcos. Only then does it build the handler around itself, so
 * the handler receives a fully populated request. The device-facing properties read and write that
 * DeviceInformation copy. Every response method first calls CreateCallContext, which builds a log
 * id once and stores it in the logical call context, and then delegates to the handler.
 */
using MelteRo;
using System;
using System.Collections.Generic;
using MCObjectModel = McoCommonLib.MCObjectModel;
using McoTranslation.RequestHandler;
using System.Threading.Tasks;
using System.Threading;

namespace McoTranslation.Message
{
    #region McoDeviceRequest
    public class McoDeviceRequest : McoRequest, IMcoDeviceRequest, IRequestAsync, IDeviceInfo
    {
        #region Constructor

        [ObsoleteAttribute("Use McoDeviceRequest(IDeviceInfo device, IEnumerable<Mco> mcos) instead.")]
        public McoDeviceRequest(string deviceAddress, DeviceCredentials credentials, RequestOperationType operationType = RequestOperationType.Get, string modelName = null)
            : this(new DeviceInformation { DeviceAddress = deviceAddress, DeviceCredentials = credentials, ModelName = modelName, RequestOperationType = operationType }, new List<MCObjectModel.Mco>())
        {
        }

        public McoDeviceRequest(IDeviceInfo device, IEnumerable<MCObjectModel.Mco> mcos, bool evaluteMcoConstraint = false)
        {
            // Because the device is copied, reassigning properties on the caller's object later
            // does not change this request. A null device yields an empty DeviceInformation, not a
            // null one.
            DeviceInformation = new DeviceInformation(device);
            EvaluateMcoConstraint = evaluteMcoConstraint;
            this.Id = Guid.NewGuid();
            AddMcos(mcos);
            DeviceRequestHandler = new McoDeviceRequestHandler(this);
        }

        #endregion

        #region public Properties

        /// <summary>
        /// Gets CorrelationData
        /// </summary>
        public string CorrelationData { get; set; }

        /// <summary>
        /// Gets Device Information.
        /// </summary>
        public DeviceInformation DeviceInformation { get; }

        /// <summary>
        /// Gets device address
        /// </summary>
        public string DeviceAddress { get { return this.DeviceInformation.DeviceAddress; } set { DeviceInformation.DeviceAddress = value; } }

        /// <summary>
        /// Gets device credentials
        /// </summary>
        public DeviceCredentials DeviceCredentials { get { return this.DeviceInformation.DeviceCredentials; } set { DeviceInformation.DeviceCredentials = value; } }

        /// <summary>
        /// Message Operation Type.
        /// </summary>
        public RequestOperationType RequestOperationType { get { return this.DeviceInformation.RequestOperationType; } set { this.DeviceInformation.RequestOperationType = value; } }

        /// <summary>
        /// Gets ModelName
        /// </summary>
        public string ModelName { get { return this.DeviceInformation.ModelName; } set { this.DeviceInformation.ModelName = value; } }

        /// <summary>
        /// Gets SerialNumber
        /// </summary>
        public string SerialNumber { get { return this.DeviceInformation.SerialNumber; } set { this.DeviceInformation.SerialNumber = value; } }

        /// <summary>
        /// Gets MacAddress
        /// </summary>
        public string MacAddress { get { return this.DeviceInformation.MacAddress; } set { this.DeviceInformation.MacAddress = value; } }

        /// <summary>
        /// Is PC to Connected or not.
        /// </summary>
        public PCConnectedAccess PcConnectedAccess { get { return this.DeviceInformation.PcConnectedAccess; } set { this.DeviceInformation.PcConnectedAccess = value; } }

        
        /// <summary>
        /// Set from the constructor's evaluteMcoConstraint argument, which defaults to false.
        /// </summary>
        public bool EvaluateMcoConstraint { get; set; }


        /// <summary>
        /// Gets Options
        /// </summary>
        public RequestOptions Options { get; set; }

        /// <summary>
        /// get, set MCInfo
        /// </summary>
        public MCInfo MCInfo { get; internal set; }

        /// <summary>
        /// Gets the MCO communication unique request identifier.
        /// </summary>
        /// <value>
        /// The MCO communication unique request identifier.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        /// Unique string to identify session to print LogID
        /// </summary>
        public string UniqueLogId { get; set; }

        /// <summary>
        /// Replacing this after construction sends all four response methods to the new handler.
        /// </summary>
        public IMcoDeviceRequestHandler DeviceRequestHandler { get; set; }
        #endregion

        #region public Methods
        /// <summary>
        /// Gets the response.
        /// </summary>
        /// <returns></returns>
        public override IResponse GetResponse()
        {
            CreateCallContext();            
            return DeviceRequestHandler.GetResponse();
        }

        public async Task GetResponseAsync(CancellationToken cancellationToken)
        {
            CreateCallContext();
            await DeviceRequestHandler.GetResponseAsync(cancellationToken).ConfigureAwait(false);
        }


        public async Task GetResponseAsync()
        {
            CreateCallContext();
            // A new CancellationToken() is the same as CancellationToken.None, so this overload
            // can never be canceled.
            await DeviceRequestHandler.GetResponseAsync(new CancellationToken()).ConfigureAwait(false);
        }

        public McoDeviceResponse GetRequestedMcoDeviceResponse()
        {
            CreateCallContext();
            return DeviceRequestHandler.GetRequestedMcoDeviceResponse(Id);
        }

        public bool UseLedmDiscovery { get; set; }

        /// <summary>
        /// CreateUniqueID
        /// </summary>
        /// <param name="UseNewId"></param>
        /// <returns>String UniqueID</returns>
        public string CreateUniqueID(bool UseNewId)
        {
            string val = string.Empty;
            // A new Guid is used when Id is empty or the caller asks for one. Otherwise the text
            // comes from Id, so repeated calls with false return the same result.
            if (this.Id == Guid.Empty | UseNewId)
            {
                val = Guid.NewGuid().ToString();
            }
            else
            {
                val = Id.ToString();
            }

            // Guid.ToString() gives 36 characters in 8-4-4-4-12 form, so Substring(24) keeps the
            // last 12 hex digits: "0f8fad5b-d9cb-469f-a165-70867728950e" yields "70867728950e".
            return val.Substring(24);
        }

        /// <summary>
        /// CreateUniqueLogID
        /// </summary>
        /// <param name="uniqueID"></param>
        public void CreateUniqueLogID(string uniqueID = null)
        {
            if (string.IsNullOrEmpty(uniqueID))
            {
                uniqueID = CreateUniqueID(false);
            }

            // With CorrelationData "job7", the id above and DeviceAddress "printer01", this gives
            // "uid=job7_70867728950e_printer01". A null CorrelationData or DeviceAddress leaves
            // its slot empty.
            this.UniqueLogId = string.Format("uid={0}_{1}_{2}", CorrelationData, uniqueID, DeviceAddress); ;
        }
        /// <summary>
        /// CreateCallContext
        /// </summary>
        public void CreateCallContext()
        {
            // The log id is built only on first use, so every later call on the same request
            // reuses it unless UniqueLogId is reset.
            if (string.IsNullOrEmpty(this.UniqueLogId))
            {
                this.CreateUniqueLogID();
            }

            // Logical call context data flows into code run under this call, including async
            // continuations, which can read the id under the key "LogID".
            System.Runtime.Remoting.Messaging.CallContext.LogicalSetData("LogID", UniqueLogId);
        }
        #endregion
    }
    #endregion
}
