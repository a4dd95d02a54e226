namespace IXVEVO.Ralvidor.Connector.Ext.DeviceComm
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using MelteRo;
    using MelteRo.Binding;

    using global::McoCommonLib.MCObjectModel;

    using IXVEVO.Ralvidor.Common.Api.Proxy;
    using IXVEVO.Ralvidor.Common.Diagnostic;
    using IXVEVO.Ralvidor.Common.Utility;
    using IXVEVO.Ralvidor.Connector.Ext.Snmp;

    using McoTranslation.Message;

    using Newtonsoft.Json.Linq;
    using DeviceRequest = IXVEVO.Ralvidor.Common.Api.Proxy.DeviceRequest;
    using ConfigItem = IXVEVO.Ralvidor.Common.Api.Proxy.ConfigItem;
    using ConfigItemType = IXVEVO.Ralvidor.Common.Api.Proxy.ConfigItemType;

    /// <summary>
    ///     The mco request builder factory.
    /// </summary>
    public class McoRequestBuilder : IMcoRequestBuilder
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(McoRequestBuilder));

        private readonly IEapDeviceUtility eapDeviceUtility;

        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the <see cref="McoRequestBuilder"/> class.
        /// </summary>
        /// <param name="eapDeviceUtility">
        /// The eap device utility.
        /// </param>
        public McoRequestBuilder(IEapDeviceUtility eapDeviceUtility)
        {
            Guard.ArgumentNotNull(
                eapDeviceUtility,
                "eapDeviceUtility");

            this.eapDeviceUtility = eapDeviceUtility;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// set the retry and timeout in config items
        /// </summary>
        /// <param name="mcoDeviceRequest"></param>
        private static void SetRetryAndTimeout(McoDeviceRequest mcoDeviceRequest)
        {
            mcoDeviceRequest.Options.SnmpTimeout.TimeoutMillis = Utility.GetNumberOfTimeout();

            mcoDeviceRequest.Options.RetryLimit = Utility.GetNumberOfRetries();
        }

        /// <summary>
        /// create device access
        /// </summary>
        /// <param name="deviceRequest"></param>
        /// <returns></returns>
        public DeviceAccess BuildDeviceAccess(DeviceRequest deviceRequest)
        {
            Guard.ArgumentNotNull(
                deviceRequest,
                "deviceRequest");

            //determine DeviceAccess
            var deviceAccess = deviceRequest.DeviceIdentifier.DeviceCredentials != null
                                   ?
                                       this.eapDeviceUtility.CreateDeviceAccess(
                                           deviceRequest, deviceRequest.DeviceIdentifier.DeviceCredentials)
                                   : this.eapDeviceUtility.CreateDeviceAccess(deviceRequest);

            return deviceAccess;
        }

        /// <summary>
        /// Builds the mco device request.
        /// </summary>
        /// <param name="deviceRequest"></param>
        /// <returns>
        /// The EAP device request.
        /// </returns>
        public McoDeviceRequest BuildMcoDeviceRequest(DeviceRequest deviceRequest, bool doDeviceVerification)
        {
            Guard.ArgumentNotNull(
                deviceRequest,
                "deviceRequest");

            if (deviceRequest.ConfigItems == null || !deviceRequest.ConfigItems.Any())
            {
                Tracer.InfoMsg("BuildMcoDeviceRequest, config items is null or empty, returning null");
                return null;
            }

            var deviceAccess = this.BuildDeviceAccess(deviceRequest);

            if (deviceAccess == null)
            {
                return null;
            }

            var deviceInformation = new DeviceInformation
                                        {
                                            DeviceAddress = deviceAccess.Address,
                                            DeviceCredentials = deviceAccess.Credentials,
                                            PcConnectedAccess = deviceAccess.PcConnectedAccess
                                        };

            McoDeviceRequest mcoDeviceRequest = null;
            string deviceId = null;
            // Leaves CorrelationData null when there is no identity.
            if (deviceRequest?.DeviceIdentifier?.DeviceIdentity != null)
            {
                deviceId = deviceRequest.DeviceIdentifier.DeviceIdentity.DeviceId.ToString();
            }

            mcoDeviceRequest = new McoDeviceRequest(
                deviceInformation,
                // HACK convert config items, val could be list if McoCollectionSet type, but will be converted.
                ConvertToMcos(deviceRequest.ConfigItems.ToList()),
                false)
                                   {
                                           Options =
                                               new RequestOptions
                                                   {
                                                       WhiteListSetting = ListEnableType.Disable,
                                                       EnablePrePing =
                                                           Utility.GetUsePingToCheckRouteToDevice(
                                                               deviceRequest.DeviceIdentifier?.Addressing?.HostName),
                                                       RetryLimit = 2,
                                                       NetworkTimeoutSleepDelay = 0,
                                                       VerifyIdentity = doDeviceVerification,
                                                       VerifyReadAccess = true,
                                                   },
                                           CorrelationData = deviceId,
                                       };

            // USB-connected devices have no network route, so the ping and read-access checks are
            // turned off. This runs after the initializer so that it overrides it.
            if (IsUsbConnected(deviceRequest))
            {
                mcoDeviceRequest.Options.VerifyReadAccess = false;
                mcoDeviceRequest.Options.EnablePrePing = false;
            }

            if (doDeviceVerification)
            {
                // The model and serial number are only sent when verification is requested; they
                // let the device identity be checked against the expected device.
                mcoDeviceRequest.ModelName = deviceRequest.DeviceIdentifier?.DeviceIdentity?.ModelName;
                mcoDeviceRequest.SerialNumber = deviceRequest.DeviceIdentifier?.DeviceIdentity?.SerialNumber;
            }
            
            // This must run after the initializer, or the configured timeout and retry limit would
            // be replaced by the literal values there.
            SetRetryAndTimeout(mcoDeviceRequest);

            // The whole request takes its operation type from the first item only. Any operation
            // other than Get or Read is treated as Set.
            var firstConfigItem = deviceRequest.ConfigItems.FirstOrDefault();
            if (firstConfigItem != null)
            {
                mcoDeviceRequest.RequestOperationType =
                    firstConfigItem.Operation == DeviceItemOperation.Get || firstConfigItem.Operation == DeviceItemOperation.Read
                        ? RequestOperationType.Get
                        : RequestOperationType.Set;
            }

            return mcoDeviceRequest;
        }

        /// <summary>
        /// create EAp device request
        /// </summary>
        /// <param name="request"></param>
        /// <param name="performDeviceVerification">re-select the right device when device address changes</param>
        public McoDeviceRequest BuildMcoDeviceRequest(InternalDeviceRequest request, bool performDeviceVerification)
        {
            if (request == null)
            {
                return null;
            }

            return this.BuildMcoDeviceRequest(request.DeviceRequest, performDeviceVerification);
        }

        /// <summary>
        /// Converts config items into MCOs, recursing into collection values. A collection value
        /// must be a JSON container (JContainer), or the cast throws. A null Parameters collection
        /// would throw in the loop below.
        /// </summary>
        private static IEnumerable<Mco> ConvertToMcos(IList<ConfigItem> configItems)
        {
            Tracer.VerboseMsg("Converting DeviceRequest with " + configItems.Count + " config objects.");

            var mcos = new List<Mco>();
            foreach (var configItem in configItems)
            {
                object configItemValue;
                if (ConvertToMcoType(configItem.ConfigItemType) == McoType.Complex && configItem.Value != null)
                {
                    // HACK - using string value instead of an ENUM for the ValueType in order to match existing RALVIDOR code that does similarly (as of 11/2/17)
                    if (configItem.ValueType == "McoCollectionSet")
                    {
                        var list = new Collection<List<Mco>>();
                        var configList =
                            ((JContainer)configItem.Value).ToObject<List<List<ConfigItem>>>();
                        foreach (var item in configList)
                        {
                            // The as-cast depends on ConvertToMcos returning a List<Mco>.
                            var convertedItem = ConvertToMcos(item) as List<Mco>;
                            list.Add(convertedItem);
                        }

                        configItemValue = list;
                    }
                    else if (configItem.ValueType == "McoSet")
                    {
                        var list = new List<Mco>();
                        var configList = ((JContainer)configItem.Value).ToObject<List<ConfigItem>>();
                        foreach (var item in configList)
                        {
                            var itemList = new List<ConfigItem> { item };
                            // Each member is converted alone, and only its single resulting MCO is
                            // kept, so the result is a flat list rather than a list of lists.
                            var convertedItem = ConvertToMcos(itemList) as List<Mco>;
                            if (convertedItem != null)
                            {
                                list.Add(convertedItem.First());
                            }
                        }

                        configItemValue = list;
                    }
                    else
                    {
                        var list = (((JContainer)configItem.Value).ToObject<List<ConfigItem>>());
                        configItemValue = ConvertToMcos(list);
                    }
                }
                else
                {
                    configItemValue = configItem.Value;
                }

                var mco = new Mco(configItem.Name, configItemValue, ConvertToMcoType(configItem.ConfigItemType));

                mco.PermitSnap = configItem.PermitSnap;

                foreach (var parameter in configItem.Parameters)
                {
                    mco.AddParameter(parameter.Key, parameter.Value);
                }

                mcos.Add(mco);
            }

            return mcos;
        }

        /// <summary>
        /// convert config item type to mco type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static McoType ConvertToMcoType(string type)
        {
            // A null, blank, unknown or non-Collection type gives Simple; the parse ignores case.
            var mcoType = McoType.Simple;

            // HACK - using string value instead of an ENUM for the ConfigItemType in order to match existing RALVIDOR code that does similarly (as of 11/2/17)
            // there is an enum available in the products library as well named IXVEVO.Ralvidor.Common.Api.Proxy.ConfigItemType
            if (!string.IsNullOrWhiteSpace(type))
            {
                if (Enum.TryParse(type, true, out ConfigItemType configItemType))
                {
                    if (configItemType == ConfigItemType.Collection)
                    {
                        mcoType = McoType.Complex;
                    }
                }
            }

            return mcoType;
        }

        private static bool IsUsbConnected(DeviceRequest deviceRequest)
        {
            // This assumes Addressing is not null whenever DeviceIdentifier is present.
            return deviceRequest.DeviceIdentifier != null && deviceRequest.DeviceIdentifier.Addressing.IsUsbConnectedDevice();
        }
        #endregion
    }
}
