/*
 * Gathers the identities found for one physical device, at most one per DeviceType, and reduces
 * them to a single support result and a set of reported properties. Identities are added through
 * AddInstanceIdentity, which keeps a type-keyed dictionary and an insertion-ordered list in step.
 * SetInstanceSupportStatus must then be called, because until it runs SupportStatus stays
 * InProcess and IsSupported is false. The getters take values from the printer, sender and scanner
 * identities or from the network identity, so the type each identity is registered under decides
 * what is reported.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using EapNetworkLib;
using EapXmlRepository;

namespace MelteRo.Binding
{
    public class DeviceInstance
    {
        /// <summary>
        /// InProcess marks a result not yet computed; SetInstanceSupportStatus can also leave it
        /// there when the list options neither enable nor reject the firmware.
        /// </summary>
        private DeviceResultCode supportedStatus = DeviceResultCode.InProcess;
		private DeviceResultReason supportedReason;

		public DeviceInstance()
        {
        }

        public NameValueCollection Details { get; internal set; } = new NameValueCollection();

        /// <summary>
        /// Returns false when an identity of the same type is already present. The dictionary add
        /// runs first and throws, so the list is not touched and the two collections stay in step.
        /// </summary>
        public bool AddInstanceIdentity(DeviceType devType, DeviceInstanceIdentity devIden)
        {
            try
            {
                indexedDeviceIdentities.Add(devType, devIden);
                deviceIdentities.Add(devIden);
                return true;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
           
        }

		/// <summary>
		/// Determines whether [device instance supports] [the specified spec].
		/// </summary>
		/// <param name="spec">The spec.</param>
		/// <param name="supportedId">The supported identifier.</param>
		/// <returns><c>true</c> if [device instance supports] [the specified spec]; otherwise, <c>false</c>.</returns>
		public bool Supports(DeviceClassSpecification spec, out string supportedId)
        {
            bool ret = false;
			supportedId = string.Empty;
			// Identities are tried in insertion order, and the first whose resolved reference
			// supports the spec wins; supportedId is its Model, or empty when none matches and
			// false is returned.
			foreach (var identity in DeviceIdentities)
			{
				if (identity.Supports(spec))
				{
					supportedId = identity.Model;
					ret = true;
                    break;
				}
			}
			return ret;
        }

        /// <summary>
        /// Starts from DeviceSupported with SupportedModelFw and walks the identities in insertion
        /// order, stopping at the first one that settles the result. With no identities, or only
        /// supported ones, that starting value is the result.
        /// </summary>
        public void SetInstanceSupportStatus(RequestOptions options)
        {
            bool setStatus = false;
            supportedStatus = DeviceResultCode.DeviceSupported;
            supportedReason = DeviceResultReason.SupportedModelFw;
			foreach (var identity in deviceIdentities)
			{
				switch (identity.SupportStatus)
				{
					// An unreachable or unknown identity overrides any earlier judgement and ends
					// the loop.
					case DeviceSupportStatus.DeviceNotReachable:
						supportedStatus = DeviceResultCode.DeviceNotReachable;
						supportedReason = DeviceResultReason.None;
						setStatus = true;
						break;
					case DeviceSupportStatus.DeviceUnknown:
						supportedStatus = DeviceResultCode.DeviceNotSupported; 
						supportedReason = DeviceResultReason.None;
						setStatus = true;
						break;
					case DeviceSupportStatus.DeviceFwNotSupported:
						// Firmware cases are judged only while the status is not InProcess.
						// Example: a network identity with unknown firmware and a white-list
						// setting that is neither enable value gives InProcess with
						// UnsupportedNetworkFw. A following printer identity with unsupported
						// firmware then changes nothing, and the loop ends with InProcess.
						if (supportedStatus != DeviceResultCode.InProcess)
						{
							// Unsupported firmware is judged by the black-list setting.
							setStatus = SetStatusBasedOnOptions(options.BlackListSetting, identity);
						}
						break;
					case DeviceSupportStatus.DeviceFwUnknown:
						if (supportedStatus != DeviceResultCode.InProcess)
						{
							// Unknown firmware is judged by the white-list setting.
							setStatus = SetStatusBasedOnOptions(options.WhiteListSetting, identity);
						}
						break;
					case DeviceSupportStatus.DeviceSupported:
						break;
					// Any other status value gives UnknownException and stops the loop.
					default:
						supportedStatus = DeviceResultCode.UnknownException;
						supportedReason = DeviceResultReason.None;
						setStatus = true;
						break;
				}
				if (setStatus)
				{
					break;
				}
			}
        }

		/// <summary>
		/// Sets the reason from the type of the identity's reference, network firmware or device
		/// firmware, for either firmware status. EnableOnSet then reports supported and
		/// EnableOnGetSet reports not supported, and both end the loop. Any other setting resets
		/// the status to InProcess and returns false, so the loop continues.
		/// </summary>
		private bool SetStatusBasedOnOptions(ListEnableType optionSetting, DeviceInstanceIdentity did)
		{
			bool setStatus = false;
			if (did.SupportStatus == DeviceSupportStatus.DeviceFwNotSupported)
			{
				supportedReason = (did.DeviceReference.DeviceType == DeviceType.Network) ? DeviceResultReason.UnsupportedNetworkFw : DeviceResultReason.UnsupportedDeviceFw;
			}
			else
			{ 
				supportedReason = (did.DeviceReference.DeviceType == DeviceType.Network) ? DeviceResultReason.UnsupportedNetworkFw : DeviceResultReason.UnsupportedDeviceFw;
			}
			switch (optionSetting)
			{
				case ListEnableType.EnableOnSet:
					supportedStatus = DeviceResultCode.DeviceSupported;
					setStatus = true;
					break;
				case ListEnableType.EnableOnGetSet:
					supportedStatus = DeviceResultCode.DeviceNotSupported;
					setStatus = true;
					break;
				default:
					supportedStatus = DeviceResultCode.InProcess;
					break;
			}

			return setStatus;
		}

		public bool IsDeviceSnmpReadOnly { get; set; }  = false;
        
        public string SnmpVersionSupport { get; set; }

        /// <summary>
        /// A read-only view over the live list, rebuilt on each call, in insertion order.
        /// </summary>
        public ReadOnlyCollection<DeviceInstanceIdentity> DeviceIdentities
        {
            get { return new ReadOnlyCollection<DeviceInstanceIdentity>(deviceIdentities); }
        }
        
        public DeviceResultCode SupportStatus 
        {
            get { return supportedStatus; }
            set { supportedStatus = value; }
        }

		public DeviceResultReason SupportReason
		{
			get { return supportedReason; }
			set { supportedReason = value; }
		}

        /// <summary>
        /// Only DeviceSupported counts; InProcess, whether left before or after
        /// SetInstanceSupportStatus, reads as unsupported.
        /// </summary>
        public  bool IsSupported 
        {
            get { return supportedStatus == DeviceResultCode.DeviceSupported; }
        }

        public  bool HasFamily
        {
            get { return deviceIdentities.Any<DeviceInstanceIdentity>((ids) => ids.HasFamily);}
        }

        /// <summary>
        /// Uses only the identity registered under Printer; "admin" is returned when there is no
        /// such identity or it has no resolved reference.
        /// </summary>
        public string DefaultAdminUserName
        {
            get 
            {
                if (indexedDeviceIdentities.TryGetValue(DeviceType.Printer, out DeviceInstanceIdentity did))
                {
                    if (null == did.DeviceReference)
                    {
                        return "admin";
                    }
                    else
                    {
                        return did.DeviceReference.DefaultAdmin;
                    }
                }
                return "admin";  
            }
        }

        public string DeviceModel
        {
            get 
            {
                string devModel = String.Empty;
                // Takes the first non-empty model among identities keyed Unknown, Printer,
                // DigitalSender or Scanner, in the dictionary's enumeration order. A Network
                // identity is never used, and the result is empty when nothing matches. The
                // firmware and raw-model getters below follow the same rule.
                foreach (var kvIndexedIdentity in indexedDeviceIdentities)
                {
                    DeviceType iKey = kvIndexedIdentity.Key;
                    switch (iKey)
                    {
                        case DeviceType.Unknown:
                        case DeviceType.Printer:
                        case DeviceType.DigitalSender:
                        case DeviceType.Scanner:
                            devModel = kvIndexedIdentity.Value.Model;
                            break;
                        default:
                            break;
                    }
					if (!string.IsNullOrEmpty(devModel))
					{
						break;
					}
				}

                return devModel; 
            }
        }

        public string DeviceFirmwareVersion
        {
            get 
            {
                string devFw = string.Empty;
                foreach (var kvIndexedIdentity in indexedDeviceIdentities)
                {
                    DeviceType iKey = kvIndexedIdentity.Key;
                    switch (iKey)
                    {
                        case DeviceType.Unknown:
                        case DeviceType.Printer:
                        case DeviceType.DigitalSender:
                        case DeviceType.Scanner:
                            devFw = kvIndexedIdentity.Value.FwVersion;
                            break;
                        default:
                            break;
                    }
					if (!string.IsNullOrEmpty(devFw))
					{
						break;
					}
				}

                return devFw; 
            }
        }

        public string DeviceModelRaw
        {
            get 
            {
                string devModelRaw = String.Empty;
                foreach (var kvIndexedIdentity in indexedDeviceIdentities)
                {
                    DeviceType iKey = kvIndexedIdentity.Key;
                    switch (iKey)
                    {
                        case DeviceType.Unknown:
                        case DeviceType.Printer:
                        case DeviceType.DigitalSender:
                        case DeviceType.Scanner:
                            devModelRaw = kvIndexedIdentity.Value.ModelRaw;
                            break;
                        default:
                            break;
                    }
                    if (!string.IsNullOrEmpty(devModelRaw))
					{
						break;
					}
				}

                return devModelRaw; 
            }
        }

        public string SerialNumber
        {
            get 
            {
                string devSn = String.Empty;
                // Unlike the model and firmware getters, this getter and Mcid skip an identity
                // keyed Unknown.
                foreach (var kvIndexedIdentity in indexedDeviceIdentities)
                {
                    DeviceType iKey = kvIndexedIdentity.Key;
                    switch (iKey)
                    {
                        case DeviceType.DigitalSender:
                        case DeviceType.Printer:
                        case DeviceType.Scanner:
                            devSn = kvIndexedIdentity.Value.SerialNumber;
                            break;
                        default:
                            break;
                    }
					if (!string.IsNullOrEmpty(devSn))
					{
						break;
					}
				}

                return devSn; 
            }
        }

        public string Mcid
        {
            get
            {
                string mcId = String.Empty;
                foreach (var kvIndexedIdentity in indexedDeviceIdentities)
                {
                    DeviceType iKey = kvIndexedIdentity.Key;
                    switch (iKey)
                    {
                        case DeviceType.DigitalSender:
                        case DeviceType.Printer:
                        case DeviceType.Scanner:
                            mcId = kvIndexedIdentity.Value.Mcid;
                            break;
                        default:
                            break;
                    }
                    if (!string.IsNullOrEmpty(mcId))
                    {
                        break;
                    }                    
                }

                return mcId;
            }
        }

        public string NetworkModel
        {
            get
            {
                // Reads only the identity registered under Network; the result is empty when there
                // is none.
                this.indexedDeviceIdentities.TryGetValue(DeviceType.Network, out DeviceInstanceIdentity did);
                if (null != did) return did.Model;
                return string.Empty;
            }
        }


        public string NetworkFirmwareVersion
        {
            get
            {
                this.indexedDeviceIdentities.TryGetValue(DeviceType.Network, out DeviceInstanceIdentity did);
                if (null != did) return did.FwVersion;
                return string.Empty;
            }
        }

        public string MacAddress
        {
            get
            {
                // Filters on InstanceType, which comes from the resolved reference rather than
                // from the key given to AddInstanceIdentity, so an identity without a reference
                // counts as Unknown and both queries skip it. SingleOrDefault throws
                // InvalidOperationException if more than one identity resolves to Network.
                var netIdentity = DeviceIdentities.SingleOrDefault(p => p.InstanceType == DeviceType.Network);
                {
                    if (netIdentity != null)
                    {
                        return netIdentity.MacAddress;
                    }
                }

                // The first printer, sender or scanner identity in insertion order supplies the address.
                var p2 = DeviceIdentities.FirstOrDefault(p => p.InstanceType == DeviceType.Printer || p.InstanceType == DeviceType.DigitalSender || p.InstanceType == DeviceType.Scanner);
                {
                    if (p2 == null)
                    {
                        return string.Empty;
                    }
                    return p2.MacAddress;
                }
            }
        }
        /// <summary>
        /// Keyed by the type passed to AddInstanceIdentity, which allows at most one identity per
        /// type; the getters look up by this key.
        /// </summary>
        private readonly Dictionary<DeviceType, DeviceInstanceIdentity> indexedDeviceIdentities = new Dictionary<DeviceType, DeviceInstanceIdentity>();
        /// <summary>
        /// The same identities in insertion order; Supports, SetInstanceSupportStatus and
        /// MacAddress depend on this order.
        /// </summary>
        private readonly List<DeviceInstanceIdentity> deviceIdentities = new List<DeviceInstanceIdentity>();
    }
}
