namespace MelteRo.Binding
{
    /// <summary>
    /// One identity (printer, scanner, network card and so on) of a device instance. It resolves
    /// its reference device from the model and tracks the support status.
    /// </summary>
    public class DeviceInstanceIdentity
    {
        private OzDevice devRef;
        private string model = string.Empty;
        private string fwVersion = string.Empty;
        private string mcid = string.Empty;

        /// <summary>
        /// Determines if a device instance supports a device class specification.
        /// </summary>
        /// <param name="spec">spec to compare.</param>
        /// <returns>true if the device reference supports the spec.</returns>
        public bool Supports(DeviceClassSpecification spec)
        {
            // Returns false when no reference was resolved, because devRef is null then.
            return null != devRef && devRef.Supports(spec); 
        }

        public bool SupportsAttribute(string att)
        {
            if (null != devRef && devRef.DeviceClassSpec.SupportsAttribute(att))
            {
                return true;
            }

            return false;
        }
        
      
        /// <summary>
        /// Gets or sets the device model.
        /// </summary>
        /// <value>The model.</value>
        public string Model 
        { 
             get { return model; }
             set 
             { 
                model = value;
                // A failed lookup marks the identity unknown. A successful one leaves the previous
                // status unchanged, so an earlier DeviceUnknown stays in place.
                if (!DeviceManager.Instance.GetDeviceReference(model, out devRef))
                {
                    SupportStatus = DeviceSupportStatus.DeviceUnknown;
                }
             }
        }
         /// <summary>
        /// Gets or sets the raw device model.
        /// </summary>
        /// <value>The raw model.</value>
        public string ModelRaw { get; set; } = string.Empty;
        /// <summary>
        /// Gets or sets the device mac address.
        /// </summary>
        /// <value>The mac address.</value>
        public string MacAddress { get; set; } = string.Empty;
        /// <summary>
        /// Gets or sets the device serial number.
        /// </summary>
        /// <value>The serial number.</value>
        public string SerialNumber { get; set; } = string.Empty;
        /// <summary>
        /// Gets or sets the device management contract id.
        /// </summary>
        /// <value>The management contract id.</value>
        public string Mcid
        {
            get { return mcid; }
            set
            {
                mcid = value;
                // The lookup uses the model, not the new mcid, so the model should be set before
                // this property.
                if (!DeviceManager.Instance.GetDeviceReference(model, out devRef))
                {
                    SupportStatus = DeviceSupportStatus.DeviceUnknown;
                }
            }
        }
        /// <summary>
        /// Gets or sets the device firmware version.
        /// </summary>
        /// <value>The fw version.</value>
        public string FwVersion
        {
            get { return fwVersion; }
            set
            {
                fwVersion = value;
                // Set FwVersion after Model. While the status is unknown the firmware is stored
                // but not evaluated, and that also avoids a null devRef.
                if (SupportStatus != DeviceSupportStatus.DeviceUnknown)
                {
                    SupportStatus = devRef.GetFwSupportStatus(fwVersion);
                }
            }
        }
		
       /// <summary>
       /// Gets the device family.
       /// </summary>
       /// <value>The family.</value>
        public string Family 
        { 
            get
            {
                if (null == devRef)
                {
                    return string.Empty;
                }
                return devRef.Family;
            } 
        }
		
        /// <summary>
        /// Determines whether this instance has family.
        /// </summary>
        /// <returns><c>true</c> if this instance has family; otherwise, <c>false</c>.</returns>
        public bool HasFamily
        {
            get
            {
                if (null == devRef)
                {
                    return false;
                }
                return devRef.Family.Length > 0;
            }
        }

        /// <summary>
        /// Gets the type of the instance.
        /// </summary>
        /// <value>The type of the instance.</value>
        public DeviceType InstanceType 
        {
            get
            {
                if (null == devRef)
                {
                    return DeviceType.Unknown;
                }
                return devRef.DeviceType;
            }
        }
		
        /// <summary>
        /// Gets the device reference.
        /// </summary>
        /// <value>The device reference.</value>
        public OzDevice DeviceReference 
        { 
            get { return devRef; } 
            set { devRef = value; }
        }

     
        /// <summary>
        /// Gets or sets the status of the support.
        /// </summary>
        /// <value>The status of the support.</value>
        public DeviceSupportStatus SupportStatus { get; set; }
    }
}
