/*
 * Works out what kind of device sits behind a DeviceAccess and returns it as a DeviceInstance made
 * of one or more identities. GetDiscoveryInfo picks exactly one route: smart device resolver,
 * cloud address, WPP address, PC-connected CDM, or the default SNMP/LEDM route in
 * DiscoverTheSnmpWay. Each step of a route runs a named internal pipeline built by the shared
 * PipelineBuilder and exceptionHandler, then reads the string result. The SNMP/LEDM route runs in
 * a fixed order: pipeline names, optional prefetch, raw model as the gate, model, management
 * contract, then device attributes, firmware and serial. It finishes by resolving a network card
 * (NIC) identity. A device that gains no identity is marked unrecognizable.
 */
using System;
using System.Linq;
using EapNetworkLib;
using MelteRo.Binding;

namespace MelteRo.Binding
{
    /// <summary>
    /// A discovery factory builds a DeviceInstance.
    /// This factory model was created for readability.
    /// Currently this is the singleton factory, use the Instance property to build a DeviceInstance.
    /// </summary>
    ///
    public sealed class DiscoveryFactory
    {
        /// <summary>
        /// Backing field for PipelineBuilder; it stays null until the first read or an explicit
        /// set.
        /// </summary>
        private MelteRo.Pipes.IPipelineFactory pipelineBuilder;
        /// <summary>
        /// Attribute name that AddPCConnectedAttributes puts on the device class.
        /// </summary>
        private const string PCConnected = "PCConnected";
        internal MelteRo.Pipes.IPipelineFactory PipelineBuilder
        {
            // On first read it falls back to PipelineFactory.Instance and keeps it. Setting a
            // value changes every pipeline built afterwards, and setting null brings the default
            // back on the next read.
            get { return pipelineBuilder ?? (pipelineBuilder = MelteRo.Pipes.PipelineFactory.Instance); }
            set { pipelineBuilder = value; }
        }

        /// <summary>
        /// One handler instance is passed to every pipeline this factory builds, whatever the
        /// route.
        /// </summary>
        private readonly MelteRo.Pipes.IPipelineExceptionHandler exceptionHandler = new DiscoveryFactoryPipelineExceptionHandler();

        /// <summary>
        /// Static logger shared by all routes and helpers.
        /// </summary>
        private static readonly EapNetworkLib.IEapLogger Log = EapLog.PipelineLog;

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static DiscoveryFactory Instance { get; } = new DiscoveryFactory();

        /// <summary>
        /// Private so that Instance stays the only object; all state below lives on that single
        /// object.
        /// </summary>
        private DiscoveryFactory() { }

        /// <summary>
        /// True only when access is non-null, PC connected and set to LEDM discovery.
        /// DiscoverTheSnmpWay uses it to skip the network model query.
        /// </summary>
        private static bool UsingLedmDiscoveryWithPcConnectedDevice(DeviceAccess access)
        {
            return access != null && access.IsPcConnected && access.UseLedmDiscovery;
        }

        /// <summary>
        /// Discover built the configured device.
        /// </summary>
        /// <param name="access">DeviceAccess access object.</param>
        /// <param name="options">Options for discovery.</param>
        /// <returns>The configured device, or an empty, unconfigured device if discovery was not successful.</returns>
        public DeviceInstance GetDiscoveryInfo(DeviceAccess access, RequestOptions options)
        {
            // Starts with no identities. A route that adds nothing leaves it empty, and the check
            // near the end then marks it unrecognizable.
            DeviceInstance info = new DeviceInstance();
            // Main device identity that the cloud, WPP and SNMP/LEDM routes fill in and add to
            // info.
            DeviceInstanceIdentity devIdentity = new DeviceInstanceIdentity();
            // Network identity contains only device attributes not present on device identity
            DeviceInstanceIdentity netIdentity = new DeviceInstanceIdentity();

            // The branches below are mutually exclusive and checked in order: smart, cloud, WPP,
            // PC connected, then default. For example, a PC-connected access whose MCID has no
            // CDMDIS tag never reaches the SNMP route.
            var f = new Resolution.SmartDevice.SmartDeviceResolverFactory();
                
            // Smart Devices use different Jedi interfaces.
            if (f.CanResolve(access))
            {
                // Replaces info completely; devIdentity and netIdentity are not used on this
                // route.
                info = f.Create().ResolveDevice(access, options);
            }
            // Shared cloud-connected devices don't support all standard MFP/SFP Jedi resolution requests.
            else if (DeviceAddress.IsCloudConnected(access.Address))
            {
                // Fixed model string for every cloud device, since no model query is sent.
                devIdentity.Model = "CLOUDCONNECTEDMODEL";
                // For a cloud address GetManagementContract builds a fixed contract locally and
                // runs no pipeline.
                DeviceClassManagementContract mc = GetManagementContract(access, options);
                devIdentity.Mcid = mc?.McidRaw;
                // Cloud devices are never given the Color attribute here.
                bool clrIs = false;
                OzDevice mcDevice;
                // Only the side effects on devIdentity (support status and DeviceReference) are
                // used; the return value and mcDevice are ignored.
                GetDeviceByMcid(devIdentity, mc, clrIs, out mcDevice);
                // Stored under the device type of the reference that GetDeviceByMcid just set.
                info.AddInstanceIdentity(devIdentity.DeviceReference.DeviceType, devIdentity);
                Log.Debug("Added new device instance with class " + devIdentity.DeviceReference.DeviceClassSpec.DeviceType.ToString() + " and attributes " + string.Join(", ", devIdentity.DeviceReference.DeviceClassSpec.SupportedAttributes.ToArray()));
            }
            //  Bitronics check need to be done as close as possible to makeup the
            //  the unknown device.  It is assumed always using SNMP, as it can
            //  not be done using LEDM.
            else if (DeviceAddress.IsWppDevice(access.Address))
            {
                // If the SNMP-over-WPP probe does not report itself unsupported, the WPP address
                // is handled like an ordinary SNMP device.
                if (SupportsSnmpOverWppDiscovery(access, options))
                {
                    Log.Debug($"SnmpOverWppDiscovery is supported{access.Address}");
                    DiscoverTheSnmpWay(access, options, info, devIdentity, netIdentity);
                }
                else
                {
                    // Otherwise the IPP query must return a non-empty string, or info stays empty.
                    if (TryGetBitronicsViaIPP(access, options, out var bitronics))
                    {
                        Log.Debug($"Bitronics discovered via IPP {bitronics}");

                        // Only strings containing "cdmdis" in any letter case go on to CDM
                        // discovery; any other bitronics string adds no identity.
                        if (RequiresCdmOverWppDiscovery(bitronics))
                        {
                            Log.Debug("CdmOverWppDiscovery is required");

                            // A new discovery object per call, given the same builder and handler
                            // as the rest of this factory.
                            var discovery = new CdmOverWppDiscovery(Log, access, options, PipelineBuilder, exceptionHandler);
                            discovery.Discover(bitronics, info, devIdentity);
                        }
                    }
                }
            }
            else if(access.IsPcConnected)            
            {
                // A null MCID skips CDM discovery, so the device ends up unrecognizable.
                string mcid = access.PcConnectedAccess.MCID;
                // The match is case sensitive and may occur anywhere in the MCID. For example,
                // "X;CDMDIS:abc;" matches, while "cdmdis:abc" does not.
                if (mcid != null && System.Text.RegularExpressions.Regex.Match(mcid, "CDMDIS:([^;]*)").Success)
                {
                    // HACK Enable OAuth support for initial discovery of OAuth-enabled devices.
                    access.ManageOAuth = true;
                    
                    var discovery = new CdmOverPCConnectedDiscovery(Log, access, options, PipelineBuilder, exceptionHandler);
                    discovery.Discover(info, devIdentity);
                    
                }
            }
            else
            {
                // Default route for any address that no earlier branch claimed.
                DiscoverTheSnmpWay(access, options, info, devIdentity, netIdentity);
            }

            // Only the empty case is overridden. Otherwise the status stays whatever the chosen
            // route left on info.
            if (info.DeviceIdentities.Count == 0)
            {
                info.SupportStatus = DeviceResultCode.UnrecognizableDevice;
                info.SupportReason = DeviceResultReason.None;
            }

            return info;
        }
        private bool RequiresCdmOverWppDiscovery(String bitronics)
        {
            // Case-insensitive substring test; for example, "MFG:x;CDMDIS:y" returns true.
            return bitronics.ToLowerInvariant().Contains("cdmdis");
        }
        /// <summary>
        /// bitronics stays null unless the pipeline returns a non-empty string. The result also
        /// depends on the pipeline's reported outcome.
        /// </summary>
        private bool TryGetBitronicsViaIPP(DeviceAccess access, RequestOptions options, out String bitronics)
        {
            bitronics = null;
            {
                // Any exception is logged and gives false, so the WPP route then adds no identity.
                try
                {
                    var pipeline = PipelineBuilder.BuildInternalPipeline(
                        "GetBitronicsIpp",
                        access,
                        options,
                        null,
                        exceptionHandler);

                    // A non-string result makes the cast throw InvalidCastException, which the
                    // catch below turns into false.
                    String mcid = (string)pipeline.Execute();
                    if (!String.IsNullOrEmpty(mcid))
                    {
                        bitronics = mcid;
                    }
                    // True only when the pipeline reports success and mcid is non-empty.
                    return DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(pipeline, mcid);

                }
                catch (Exception e)
                {
                    Log.Error("method=TryGetBitronicsViaIPP, an Exception encountered while trying to get bitronics via IPP, " +
                        $"ExceptionMessage={e.Message}");
                    return false;
                }
            }
        }
        /// <summary>
        /// A probe judged only by exceptions. It returns false only for
        /// EapSnmpOverWppNotSupportedException. Any other exception is logged but still returns
        /// true, and the pipeline's own result is never checked.
        /// </summary>
        private bool SupportsSnmpOverWppDiscovery(DeviceAccess access, RequestOptions options)
        {
            try
            {
                var pipeline = PipelineBuilder.BuildInternalPipeline(
                    "GetDeviceBitronicsSnmp",
                    access,
                    options,
                    null,
                    exceptionHandler);

                // The value is discarded; only whether Execute throws matters.
                _ = (string)pipeline.Execute();
            }
            catch (Exception e)
            {
                Log.Error("method=SupportsSnmpOverWppDiscovery, an Exception encountered while trying to check SNMP support over Wpp, " +
                        $"ExceptionMessage={e.Message}");

                if (e is EapNetworkLib.EapSnmpOverWppNotSupportedException)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs for both SNMP and LEDM modes, because InitializePipelineNames chooses which
        /// pipelines run. It fills devIdentity and netIdentity and adds them to info. It throws on
        /// network errors when reading the raw model.
        /// </summary>
        private void DiscoverTheSnmpWay(
            DeviceAccess access,
            RequestOptions options, 
            DeviceInstance info, 
            DeviceInstanceIdentity devIdentity,
            DeviceInstanceIdentity netIdentity)
        {
            // Set only when a management contract was resolved; it gates the MCID-based NIC
            // resolution further down.
            bool isMcDevice = false;

            // In LEDM mode NetworkModelNumberRaw, DeviceMcid and ColorSupport stay null.
            DiscoveryPipelineNames discoveryPipelineNames = InitializePipelineNames(access);
            // Prefetch runs only for plain SNMP to an address that is neither smart nor WPP.
            if (TryMultivarbindSnmpRequest(access))
            {
                //Optional, failure is non-fatal
                var prefetchPipeline =
                    PipelineBuilder.BuildInternalPipeline("DiscoveryGetPreCacheSnmp", access, options, null, exceptionHandler);

                // Its outcome only changes what is logged; the later queries run either way.
                prefetchPipeline.Execute();

                if (prefetchPipeline.Result != McoTranslation.Message.McoResultCode.Success)
                {
                    Log.Info($"Model resolution failed to prefetch model resolution OIDs via multivarbind.  Expect separate requests to occur.");
                }
                else
                {
                    Log.Verbose($"Model resolution successfully retrieved resolution OIDs via multivarbind.");
                }
            }

            // The raw model read is the gate. If it fails, no identity is added and the else
            // branch at the end decides whether to throw.
            var pipeline = PipelineBuilder.BuildInternalPipeline(
                discoveryPipelineNames.PrinterModelRaw,
                access,
                options,
                null,
                exceptionHandler);

            // A non-string result makes this cast throw, and that exception leaves
            // GetDiscoveryInfo.
            string rawModel = (string)pipeline.Execute();
            if (DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(pipeline, rawModel))
            {
                // Raw model is stored before the model query, because GetDeviceByMcid passes both
                // to OzDevice.
                devIdentity.ModelRaw = rawModel;

                pipeline = PipelineBuilder.BuildInternalPipeline(
                    discoveryPipelineNames.PrinterModel,
                    access,
                    options,
                    null,
                    exceptionHandler);

                // The model result is stored without a success check, so it may be null.
                devIdentity.Model = (string)pipeline.Execute();

                // May be null when no MCID source answers; GetDeviceByMcid then leaves the
                // identity unknown.
                DeviceClassManagementContract mcid = GetManagementContract(access, options);
                devIdentity.Mcid = mcid?.McidRaw;

                // This block runs only while the support status is still unknown; it is the only
                // place this route classifies the device.
                if (devIdentity.SupportStatus == DeviceSupportStatus.DeviceUnknown)
                {
                    bool colorSupport = false;

                    // do not send if PC connected with Proxy set to WS
                    if (!access.IsPcConnected || (access.PcConnectedAccess != null && !access.PcConnectedAccess.IsLedmProxy))
                    {
                        pipeline = PipelineBuilder.BuildInternalPipeline(
                            discoveryPipelineNames.ColorSupport,
                            access,
                            options,
                            null,
                            exceptionHandler);

                        // Convert.ToBoolean maps null to false and parses strings such as "True";
                        // any other string throws FormatException.
                        colorSupport = Convert.ToBoolean(pipeline.Execute());
                    }

                    OzDevice mcDevice;
                    // True only when a contract exists. In that case devIdentity becomes supported
                    // and gets mcDevice as its DeviceReference.
                    isMcDevice = GetDeviceByMcid(devIdentity, mcid, colorSupport, out mcDevice);
                    if (access.IsPcConnected && access.PcConnectedAccess != null)
                    {
                        // Adds "PCConnected" and the proxy setting's name as two attributes on
                        // mcDevice.
                        AddPCConnectedAttributes(mcDevice, access.PcConnectedAccess.ProxySetting.ToString());
                    }
                }

                //Optional, failure is non-fatal
                //Only if the SupportStatus is known
                if (devIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown)
                {
                    // Firmware is optional: on failure or an empty result it becomes string.Empty.
                    pipeline = PipelineBuilder.BuildInternalPipeline(
                        discoveryPipelineNames.DeviceFirmwareVersion,
                        access,
                        options,
                        null,
                        exceptionHandler);

                    // Uses ExecutePipelineForOptionalValue, so a failed read never throws and
                    // never stops discovery.
                    devIdentity.FwVersion = ExecutePipelineForOptionalValue(pipeline);

                    if (access.UseLedmDiscovery)
                    {
                        //Optional, failure is non-fatal
                        pipeline = PipelineBuilder.BuildInternalPipeline(
                                "GetPrinterSerialNumberLedm",
                                access,
                                options,
                                null,
                                exceptionHandler);
                    }
                    else
                    {
                        // The serial pipeline name is chosen here by mode instead of being taken
                        // from discoveryPipelineNames.
                        pipeline = PipelineBuilder.BuildInternalPipeline(
                            "DiscoveryGetPrinterSerialNumber",
                            access,
                            options,
                            null,
                            exceptionHandler);
                    }
                    // An empty string when the serial cannot be read.
                    devIdentity.SerialNumber = ExecutePipelineForOptionalValue(pipeline);

                    // The main identity is keyed by its device class type, and the class
                    // attributes are logged.
                    info.AddInstanceIdentity(devIdentity.DeviceReference.DeviceType, devIdentity);
                    Log.Debug("Added new device instance with class " + devIdentity.DeviceReference.DeviceClassSpec.DeviceType.ToString() + " and attributes " + string.Join(", ", devIdentity.DeviceReference.DeviceClassSpec.SupportedAttributes.ToArray()));
                }
                else
                {
                    // An unresolved model is still recorded, under InstanceType, with a detail
                    // entry keyed by the raw model. This keeps info non-empty, so the
                    // unrecognizable status is not applied.
                    info.AddInstanceIdentity(devIdentity.InstanceType, devIdentity);
                    info.Details.Add(devIdentity.ModelRaw, "Supported device model not found");
                    Log.Info("src=DiscoveryFactory, method=GetDiscoveryInfo, message=No supported device model found for raw model=" + devIdentity.ModelRaw);
                }

                // NIC resolution needs a resolved, supported device, and is skipped for LEDM
                // discovery over a PC connection.
                if (devIdentity.DeviceReference != null &&
                    devIdentity.SupportStatus != DeviceSupportStatus.DeviceUnknown && !UsingLedmDiscoveryWithPcConnectedDevice(access))
                {
                    pipeline = PipelineBuilder.BuildInternalPipeline(
                        discoveryPipelineNames.NetworkModelNumber,
                        access,
                        options,
                        null,
                        exceptionHandler);
                    // Failure gives string.Empty, so the next check fails and no NIC identity is
                    // added.
                    rawModel = ExecutePipelineForOptionalValue(pipeline);

                    if (DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(pipeline, rawModel))
                    {
                        netIdentity.Model = rawModel;
                        // The NIC strategies are tried in order while the status is still unknown:
                        // MCID-based (EN devices only), then embedded, then the default.
                        if (netIdentity.SupportStatus == DeviceSupportStatus.DeviceUnknown)
                        {
                            if (isMcDevice)
                            {
                                // Needs isMcDevice; otherwise this strategy is skipped even when
                                // the model query succeeded.
                                if (TryResolveMcidNic(access, options, discoveryPipelineNames, devIdentity, netIdentity))
                                {
                                    netIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;
                                }
                            }
                        }
                        if (netIdentity.SupportStatus == DeviceSupportStatus.DeviceUnknown)
                        {
                            // The embedded check runs only if the MCID strategy left the NIC
                            // unresolved.
                            if (TryResolveEmbeddedNic(access, options, netIdentity))
                            {
                                netIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;
                            }
                        }
                        if (netIdentity.SupportStatus == DeviceSupportStatus.DeviceUnknown)
                        {
                            // FW 2008 Embedded or 2008 External on OG5 non-Wave1 device
                            ResolveDefaultNic(devIdentity, netIdentity, info);
                            // The default NIC is added (or not) without firmware, and the method
                            // ends here.
                            return;
                        }
                        //Optional, failure is non-fatal
                        if (TryAddFirmwareVersionToNic(access, options, discoveryPipelineNames, netIdentity, devIdentity))
                        {
                            netIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;
                            // Keyed by the NIC reference's type, which the successful strategy set
                            // to Network.
                            info.AddInstanceIdentity(netIdentity.DeviceReference.DeviceType, netIdentity);
                            Log.Debug($"DiscoveryFactory.GetDiscoveryInfo() added new NIC instance with class={netIdentity.DeviceReference.DeviceClassSpec.DeviceType.ToString()}" +
                                $"{(netIdentity.DeviceReference.DeviceClassSpec.SupportedAttributes.Count > 0 ? " and attributes=" + string.Join(", ", netIdentity.DeviceReference.DeviceClassSpec.SupportedAttributes.ToArray()) : "")}");
                        }
                    }
                }
            }
            else
            {
                // A timeout reading the raw model becomes EapNetworkTimeoutException. Nothing here
                // catches it, so it leaves GetDiscoveryInfo.
                if (pipeline.ResultReason == McoTranslation.Message.McoResultReason.NetworkTimeout)
                {
                    throw new EapNetworkTimeoutException(
                        DiscoveryPipelineResultChecker.GetMessageForNetworkError(pipeline));
                }
                // Other network-class failures become EapConnectionException and also leave
                // GetDiscoveryInfo.
                if (DiscoveryPipelineResultChecker.IsNetworkError(pipeline.ResultReason))
                {
                    throw new EapConnectionException(DiscoveryPipelineResultChecker.GetMessageForNetworkError(pipeline));
                }
                // Non-network failures only record details; info keeps no identity and is later
                // marked unrecognizable.
                info.Details.Add(pipeline.ConfigItemResponse.ResultDetails);
                Log.WarnFormat($"src=DiscoveryFactory, method=GetDiscoveryInfo, address={access.Address}, transform={discoveryPipelineNames.PrinterModelRaw}, " +
                    $"result={pipeline.Result}, " +
                    $"reason={pipeline.ResultReason}, " +
                    "message=Failed to resolve a device model at the supplied address.");
            }
        }

        private static bool TryMultivarbindSnmpRequest(DeviceAccess access)
        {
            // Prefetch only for non-LEDM, non-smart and non-WPP addresses; for example, a WPP
            // address skips it even in SNMP mode.
            return !access.UseLedmDiscovery && !DeviceAddress.IsSmartDevice(access.Address) && !DeviceAddress.IsWppDevice(access.Address);
        }

        /// <summary>
        /// Turns any failure, null, non-string or empty result into string.Empty; "as string"
        /// yields null for non-strings instead of throwing.
        /// </summary>
        private static string ExecutePipelineForOptionalValue(MelteRo.Pipes.IPipeline pipeline)
        {
            string optionalValue = pipeline.Execute() as string;

            if (!DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(pipeline, optionalValue))
            {
                return string.Empty;
            }

            return optionalValue;
        }

        /// <summary>
        /// Sets up the NIC identity for management-contract devices. The raw NIC model only decides
        /// between the Embedded and External attributes.
        /// </summary>
        private bool TryResolveMcidNic(
            DeviceAccess access,
            RequestOptions options, 
            DiscoveryPipelineNames discoveryPipelineNames, 
            DeviceInstanceIdentity devIdentity,
            DeviceInstanceIdentity netIdentity)
        {
            var pipeline = PipelineBuilder.BuildInternalPipeline(
                discoveryPipelineNames.NetworkModelNumberRaw,
                access,
                options,
                null,
                exceptionHandler);

            string rawNicModel = (string)pipeline.Execute();
            // netIdentity.Model was already set by the caller from the network model query.
            return GetNetworkIdentityForMcDevice(devIdentity, netIdentity, netIdentity.Model, rawNicModel);
        }

        /// <summary>
        /// Stores the NIC firmware only when the read succeeds. It returns whether netIdentity now
        /// has a firmware version; any exception is logged as a warning and gives false.
        /// </summary>
        private bool TryAddFirmwareVersionToNic(DeviceAccess access, RequestOptions options,
            DiscoveryPipelineNames discoveryPipelineNames, DeviceInstanceIdentity netIdentity, DeviceInstanceIdentity devIdentity)
        {
            try
            {
                var pipeline = PipelineBuilder.BuildInternalPipeline(
                    discoveryPipelineNames.NetworkFirmwareVersion,
                    access,
                    options,
                    null,
                    exceptionHandler);
                string nicFw = (string)pipeline.Execute();
                if (DiscoveryPipelineResultChecker.HasNonEmptySuccessfulResult(pipeline, nicFw))
                {
                    netIdentity.FwVersion = nicFw;
                }
                // Runs even when the firmware read failed. Once the pipeline executes without
                // throwing, the main device class loses its "Network" attribute.
                devIdentity.DeviceReference.DeviceClassSpec.RemoveAttribute("Network");
                return !string.IsNullOrEmpty(netIdentity.FwVersion);
            }
            catch (Exception e)
            {
                Log.Warn($"et=DEVRES, msg=Failed to retrieve optional resolution value NIC firmware version., exception={e.GetType().Name}, eMsg={e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Adds a Network identity named after the NIC model, but only when the main device class
        /// lacks "Network". Otherwise nothing is added and netIdentity is dropped.
        /// </summary>
        private static void ResolveDefaultNic(DeviceInstanceIdentity devIdentity, DeviceInstanceIdentity netIdentity,
            DeviceInstance info)
        {
            if (!devIdentity.DeviceReference.DeviceClassSpec.SupportsAttribute("Network"))
            {
                // The card model serves as both model and raw model; netIdentity.Model is
                // passed as the raw model.
                OzDevice mcDevice2k8embwave1 = new OzDevice(DeviceType.Network, netIdentity.Model, netIdentity.Model);
                // The reference must be set before adding, because AddInstanceIdentity is keyed by
                // type and stores netIdentity as is.
                netIdentity.DeviceReference = mcDevice2k8embwave1;
                info.AddInstanceIdentity(DeviceType.Network, netIdentity);
            }
        }

        /// <summary>
        /// Returns true only when the device says its NIC is embedded and also reports a non-blank
        /// embedded model.
        /// </summary>
        private bool TryResolveEmbeddedNic(DeviceAccess access, RequestOptions options, DeviceInstanceIdentity netIdentity)
        {
            bool embeddedNic;
            var pipeline = PipelineBuilder.BuildInternalPipeline(
                "GetIsNetworkEmbedded",
                access,
                options,
                null,
                exceptionHandler);

            // bool.TryParse accepts "True" or "true". Null, failures and any other text leave
            // embeddedNic false, so the model query is skipped.
            bool.TryParse((string)pipeline.Execute(), out embeddedNic);

            if (embeddedNic)
            {
                pipeline = PipelineBuilder.BuildInternalPipeline(
                    "GetEmbeddedNetworkModel",
                    access,
                    options,
                    null,
                    exceptionHandler);
                string embeddedModel = (string)pipeline.Execute();
                // A blank model turns the answer back to false, so the default NIC strategy runs
                // instead.
                if (!string.IsNullOrWhiteSpace(embeddedModel))
                {
                    netIdentity.Model = embeddedModel;
                    OzDevice mcDeviceEmbedded = new OzDevice(DeviceType.Network, embeddedModel, embeddedModel);
                    // Embedded NICs always get the Locksmith and Embedded attributes on a new
                    // Network device class.
                    mcDeviceEmbedded.DeviceClassSpec.AddDeviceAttribute("Locksmith");
                    mcDeviceEmbedded.DeviceClassSpec.AddDeviceAttribute("Embedded");
                    netIdentity.DeviceReference = mcDeviceEmbedded;
                }
                else
                {
                    embeddedNic = false;
                }
            }

            return embeddedNic;
        }

        /// <summary>
        /// Builds the management contract from one of three sources. A PC-connected LEDM proxy
        /// supplies its MCID directly; a cloud address gets a fixed string; everything else queries
        /// the device. The result is null when no source yields text.
        /// </summary>
        private DeviceClassManagementContract GetManagementContract(DeviceAccess access, RequestOptions options)
        {
            string mcidRaw;
            // Assumes PcConnectedAccess is set whenever IsPcConnected is true.
            if (access.IsPcConnected && access.PcConnectedAccess.IsLedmProxy)
            {
                mcidRaw = access.PcConnectedAccess.MCID;
            }
            else if (DeviceAddress.IsCloudConnected(access.Address))
            {
                mcidRaw = "MCType:PR|MCLevel:CCD|MCVersion:0.0";
            }
            else
            {
                // The CDM bitronics query is tried first. A non-empty answer makes the contract a
                // local MF/CDM one instead of the device's SNMP MCID.
                var pipeline = PipelineBuilder.BuildInternalPipeline(
                    "GetBitronicsCdm",
                    access,
                    options,
                    null,
                    exceptionHandler);

                String mcid = (string)pipeline.Execute();
                if (mcid != null && mcid != string.Empty)
                {
                    if (!DeviceAddress.IsWppDevice(access.Address))
                    {
                        pipeline.Access.ManageOAuth = true; //HACK Enable OAuth support for initial discovery of OAuth-enabled devices.
                    }

                    // Default version used when the firmware query fails or returns empty.
                    string version = "0.0";
                    try
                    {
                        string cdmFw = (string)PipelineBuilder.BuildInternalPipeline(
                            "GetFirmwareReleaseCdm",
                            access,
                            options,
                            null,
                            exceptionHandler).Execute();
                    
                        //# MF contracts only support x.x not x.x.x
                        if (!String.IsNullOrEmpty(cdmFw))
                        {
                            string[] verTokens = cdmFw.Split('.');
                            version = cdmFw.Split('.').Count() > 2 ? verTokens[0] + "." + verTokens[1] : cdmFw;
                        }
                        mcidRaw = "MCType:MF|MCLevel:CDM|MCVersion:" + version;
                    }
                    catch (Exception)
                    {
                        // A failed firmware query still yields an MF/CDM contract with the default
                        // "0.0" version.
                        mcidRaw = "MCType:MF|MCLevel:CDM|MCVersion:" + version;
                    }
                }
                else
                {
                    // SNMP MCID query. Its result may be null or empty, which makes the method
                    // return null.
                    mcidRaw = (string)PipelineBuilder.BuildInternalPipeline(
                        "GetDeviceMCIDSnmp",
                        access,
                        options,
                        null,
                        exceptionHandler).Execute();
                }
            }
            // Null or empty text gives null and never calls Create.
            return string.IsNullOrEmpty(mcidRaw) ? null : DeviceClassManagementContract.Create(mcidRaw);
        }

        private void AddPCConnectedAttributes(OzDevice device, string connectionProxy)
        {
            // Two attributes: the fixed PCConnected name and the proxy setting's text.
            device.DeviceClassSpec.AddDeviceAttribute(PCConnected);
            device.DeviceClassSpec.AddDeviceAttribute(connectionProxy);
        }

        /// <summary>
        /// Builds an OzDevice from the contract. Only when mc is non-null does it set devIdentity
        /// to supported, attach the device and return true. Otherwise it returns false with an
        /// Unknown device and leaves devIdentity untouched.
        /// </summary>
        internal static bool GetDeviceByMcid(DeviceInstanceIdentity devIdentity, DeviceClassManagementContract mc,
            bool colorSupport, out OzDevice mcDevice)
        {
            if (mc != null)
            {
                // MF gives a multifunction printer, SC a digital sender, and any other type a
                // single-function printer.
                switch (mc.ManagementContractType)
                {
                    case ManagementContractType.MF:
                        mcDevice = new OzDevice(DeviceType.Printer, devIdentity.Model, devIdentity.ModelRaw);
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("MultiFunction");
                        break;
                    case ManagementContractType.SC:
                        mcDevice = new OzDevice(DeviceType.DigitalSender, devIdentity.Model, devIdentity.ModelRaw);
                        break;
                    default:
                        mcDevice = new OzDevice(DeviceType.Printer, devIdentity.Model, devIdentity.ModelRaw);
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("SingleFunction");
                        break;
                }

                devIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;
                // The level's name is always added, then the level-specific attributes. For
                // example, MF with level CDM ends up with MultiFunction, CDM, Cdm and Locksmith.
                mcDevice.DeviceClassSpec.AddDeviceAttribute(mc.ManagementContractLevel.ToString());

                switch (mc.ManagementContractLevel)
                {
                    case ManagementContractLevel.FL:
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("FL");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Network");
                        break;
                    case ManagementContractLevel.DI:
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Network");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("OfficeJet");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Ledm");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Color");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Embedded");
                        //If DW contract create class with Pentane attribute
                        if (mc.Version == 1.1m)
                        {
                            mcDevice.DeviceClassSpec.AddDeviceAttribute("Pentane");
                        }
                        break;
                    case ManagementContractLevel.DL:
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Network");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Tps");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Ledm");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Embedded");
                        break;
                    case ManagementContractLevel.DJA:
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Network");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Atlas");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Ledm");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Embedded");
                        break;
                    case ManagementContractLevel.DJS:
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Network");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Sirius");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Ledm");
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Embedded");
                        break;
                    case ManagementContractLevel.EN:
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Jedi");
                        break;
                    case ManagementContractLevel.CDM:
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Cdm");
                        break;
                    case ManagementContractLevel.CCD:
                        mcDevice.DeviceClassSpec.AddDeviceAttribute("Cloud");
                        break;
                    default:
                        break;
                }
                // Color comes only from the caller's flag. Otherwise a model containing "DW" in
                // any case, such as "abc dw", gets Wireless.
                if (colorSupport)
                {
                    mcDevice.DeviceClassSpec.AddDeviceAttribute("Color");
                }
                else if (devIdentity.Model.ToUpperInvariant().Contains("DW"))
                {
                    // Duke Wharf is DeskJet 3520 and OJ 4620, need a way to identify these devices.
                    mcDevice.DeviceClassSpec.AddDeviceAttribute("Wireless");
                }
                // Every contract-based device gets Locksmith, regardless of level.
                mcDevice.DeviceClassSpec.AddDeviceAttribute("Locksmith");
                // Only the FL, DI, DL, DJA and DJS levels add "Network", so only those turn on
                // HTTP keep-alives; EN, CDM and CCD do not.
                if (mcDevice.DeviceClassSpec.SupportedAttributes.Contains("Network"))
                {
                    mcDevice.UseHttpKeepAlives = true;
                }
                // The contract is rebuilt through Create from mc's level, type, version and raw
                // text.
                mcDevice.DeviceClassSpec.ManagementContract = DeviceClassManagementContract.Create(mc.ManagementContractLevel, mc.ManagementContractType, mc.Version, mc.McidRaw);

                // Setting the reference is what later lets callers add devIdentity keyed by its
                // device type.
                devIdentity.DeviceReference = mcDevice;

                return true;
            }

            // ELSE
            mcDevice = new OzDevice(DeviceType.Unknown, devIdentity.Model,
                devIdentity.ModelRaw);
            return false;
        }

        /// <summary>
        /// Resolves a NIC only for devices whose class carries the EN level attribute. The return
        /// value is that same condition, so non-EN devices leave netIdentity unchanged.
        /// </summary>
        private bool GetNetworkIdentityForMcDevice(DeviceInstanceIdentity devIdentity,
            DeviceInstanceIdentity netIdentity, string networkModelNumber, string rawNetworkModelNumber)
        {
            if (devIdentity.SupportsAttribute(ManagementContractLevel.EN.ToString()))
            {
                netIdentity.Model = networkModelNumber;
                netIdentity.SupportStatus = DeviceSupportStatus.DeviceSupported;
                OzDevice mcDevice = new OzDevice(DeviceType.Network, networkModelNumber, networkModelNumber);
                mcDevice.DeviceClassSpec.AddDeviceAttribute("Locksmith");
                // A raw model ending in "E" or "e", such as "ABC1E", gives Embedded; null or any
                // other ending gives External.
                if (rawNetworkModelNumber != null &&
                    rawNetworkModelNumber.EndsWith("E", StringComparison.InvariantCultureIgnoreCase))
                {
                    mcDevice.DeviceClassSpec.AddDeviceAttribute("Embedded");
                }
                else
                {
                    mcDevice.DeviceClassSpec.AddDeviceAttribute("External");
                }
                netIdentity.DeviceReference = mcDevice;
            }

            return devIdentity.SupportsAttribute(ManagementContractLevel.EN.ToString());
        }

        private DiscoveryPipelineNames InitializePipelineNames(DeviceAccess access)
        {
            // Fields that the chosen mode does not set stay null.
            var names = new DiscoveryPipelineNames();

            // LEDM mode sets six names; SNMP mode sets all nine fields.
            if (access.UseLedmDiscovery)
            {
                names.PrinterModel = "DiscoveryGetPrinterModelLedm";
                names.PrinterModelRaw = "DiscoveryGetPrinterModelRawLedm";
                names.DeviceFirmwareVersion = "GetDeviceFirmwareVersionLedm";
                names.NetworkModelNumber = "DiscoveryGetNetworkModelNumberLedm";
                names.NetworkFirmwareVersion = "GetNetworkFirmwareVersionLedm";
                names.DeviceSerialNumber = "GetPrinterSerialNumberLedm";

                Log.Debug("Discovery mode: LEDM");
            }
            else
            {
                names.PrinterModel = "DiscoveryGetPrinterModelSnmp";
                names.PrinterModelRaw = "GetPrinterModelRawSnmp";
                names.DeviceFirmwareVersion = "DiscoveryGetDeviceFirmwareVersionSnmp";
                names.NetworkModelNumber = "DiscoveryGetNetworkModelNumberSnmp";
                names.NetworkModelNumberRaw = "GetNetworkModelNumberSnmp";
                names.NetworkFirmwareVersion = "GetNetworkFirmwareVersionSnmp";
                names.DeviceMcid = "GetDeviceMCIDSnmp";
                names.ColorSupport = "GetColorSupportSnmp";
                names.DeviceSerialNumber = "DiscoveryGetPrinterSerialNumber";

                Log.Debug("Discovery mode: SNMP");
            }
            return names;
        }
    }

    /// <summary>
    /// Plain holder for the pipeline names that InitializePipelineNames picks for LEDM or SNMP
    /// mode. DiscoverTheSnmpWay and TryResolveMcidNic read from it.
    /// </summary>
    internal class DiscoveryPipelineNames
    {
        internal string PrinterModel;
        internal string PrinterModelRaw;
        internal string DeviceFirmwareVersion;
        internal string NetworkModelNumber;
        internal string NetworkModelNumberRaw;
        internal string NetworkFirmwareVersion;
        internal string DeviceMcid;
        internal string ColorSupport;
        internal string DeviceSerialNumber;
    }
}
