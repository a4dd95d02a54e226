using System;
using System.Xml;

namespace IXVEVO.Imaging.Wjp.Moabdevice.Client
{
#region Utility Device ID class

    /// <summary>
    /// This class is used to identify the Device and Connection Guid for a given device.  The limit
    /// DMClient has to return 2 GUIDS instead of a class which encapsulates both GUIDS is that
    /// the CGI implementation was/is very problematic.  Since this is only used on the client side
    /// but was built using the Service Contract OrcsDevManaged.dll. 
    /// It makes sense in a C# sense to implement this class and have better control
    /// of the main API's.
    /// </summary>
    [Serializable]
    public class DeviceID : Sdk.Core.Framework.MuiID
    {
        private Guid deviceGUID;
        private Guid connectionGUID;

        public Guid DeviceGUID
        {
            get { return deviceGUID; }
        }

        public Guid ConnectionGUID
        {
            get { return connectionGUID; }
        }

        /// <summary>
        /// A new ID gets a fresh device GUID and no connection, so HasDeviceGUIDOnly is true.
        /// </summary>
        public DeviceID()
        {
            deviceGUID = Guid.NewGuid();
            connectionGUID = Guid.Empty;
        }

        /// <summary>
        /// When the argument is not a DeviceID (or is null) both GUIDs stay Guid.Empty.
        /// </summary>
        public DeviceID(Sdk.Core.Framework.MuiID muiID)
        {
            DeviceID tempDeviceID = muiID as DeviceID;
            if (tempDeviceID != null)
            {
                this.deviceGUID = tempDeviceID.deviceGUID;
                this.connectionGUID = tempDeviceID.connectionGUID; ;
            }
        }
        public DeviceID(Guid deviceGuid)
        {
            deviceGUID = deviceGuid;
            connectionGUID = Guid.Empty;
        }
        public DeviceID(Guid deviceGuid, Guid connectionGuid)
        {
            deviceGUID = deviceGuid;
            connectionGUID = connectionGuid;
        }
        /// <summary>
        /// Throws NullReferenceException for a null argument.
        /// </summary>
        public DeviceID(DeviceID idToCopy)
        {
            deviceGUID = idToCopy.deviceGUID;
            connectionGUID = idToCopy.connectionGUID;
        }
        /// <summary>
        /// A null connection string means no connection; an invalid GUID string makes the Guid
        /// constructor throw.
        /// </summary>
        public DeviceID(string deviceGuidString, string connectionGuidString)
        {
            deviceGUID = new Guid(deviceGuidString);
            connectionGUID = (connectionGuidString == null ? Guid.Empty : new Guid(connectionGuidString));
        }
        /// <summary>
        /// This constructor takes the ToString version of the device id.  The client will very rarely
        /// have use for this constructor because the service will send the class not a serialized
        /// version of the same.
        /// </summary>
        /// <param name="deviceIDString"></param>
        public DeviceID(string deviceIDString)
        {
            if (deviceIDString == null || deviceIDString.Length == 0)
            {
                // The message text is passed as the parameter name of ArgumentNullException.
                throw new ArgumentNullException("Input string cannot be null or empty");
            }
            int prefixLength = deviceIDString.IndexOf(",");
            if (prefixLength > -1)
            {
                deviceIDString = deviceIDString.Substring(prefixLength + 1);
            }

            // Split the string into component parts.
            string[] deviceIdParts = deviceIDString.Split(new char[] { ';' });
            // Create the GUID's 
            deviceGUID = new Guid(deviceIdParts[0]);
            if (deviceIdParts.Length > 1)
            {
                connectionGUID = new Guid(deviceIdParts[1]);
            }
            else connectionGUID = Guid.Empty;
        }
#region Utility Methods
        /// <summary>
        /// Equality is delegated to the base with the argument cast, so a non-DeviceID reaches the
        /// base as null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return base.Equals(obj as DeviceID);
        }
        public override int GetHashCode()
        {
            // The hash uses the upper-cased ToString, so IDs whose text differs only in letter
            // case hash alike.
            return ToString().ToUpper().GetHashCode();
        }
        /// <summary>
        /// This utility method is used to determine if any 2 devices are the same.  This is very handy when
        /// trying to determine if an instance of a device (DeviceID) is the same device, but a different connection.
        /// </summary>
        /// <param name="tempDevID">The other device to compare to.</param>
        /// <returns>True if they are the same (deviceGuid) device, false if not.</returns>
        public bool isSameDevice(DeviceID tempDevID)
        {
            // Only device GUIDs are compared, so two connections to one device match. Throws on a
            // null argument.
            return (this.DeviceGUID.Equals(tempDevID.DeviceGUID));
        }
        /// <summary>
        /// Some convention as to what a DeviceID without a ConnectionGUID is.
        /// </summary>
        public void ClearConnection()
        {
            connectionGUID=Guid.Empty;
        }

        /// <summary>
        /// True for a device-only ID, including one whose connection was cleared.
        /// </summary>
        public bool HasDeviceGUIDOnly { get { return (this.connectionGUID == Guid.Empty); } }

#endregion
        #region Abstract Property Implementation
        /// <summary>
        /// This is where most of the magic of the class is.  Used for Serialization/deserialization, the setter
        /// should always have at least one guid in it.  The getter will always be exactly 2 guids.
        /// </summary>
        public override Guid[] ManagedUnitIDArray
        {
            // The getter always returns two entries; an absent connection appears as Guid.Empty.
            get { return new Guid[] { deviceGUID, connectionGUID }; }
            set
            {
                // A null array throws NullReferenceException here rather than ArgumentException.
                if (value.Length == 0)
                {
                    throw new ArgumentException("Must provide at least one GUID");
                }
                deviceGUID = value[0];
                if (value.Length > 1) connectionGUID = value[1];
                else connectionGUID = Guid.Empty;
            }
        }
        public string TraceString
        {
            get
            {
                // Uses the first six characters of each GUID, e.g. "DeviceID:1a2b3c;000000" for an
                // ID with no connection.
                return (this.GetType().Name) + ":" + this.deviceGUID.ToString().Substring(0, 6) + ";" +
                       this.connectionGUID.ToString().Substring(0, 6);

            }
        }
        #endregion


    }
#endregion


    /// <summary>
    /// This is the device node class that encapsulates the fields found in the OrcsDevManaged.DMSchemaDevices.pkIdentifierDevice class.  The players
    /// in this whole thing are the Data Model, CGI, and the Device Manager API.
    /// 
    /// Fortunately, in .NET this is just a class, not some magic like it was in Pascal....
    /// </summary>
    [Serializable]
    public class DeviceNode : Discovery.Client.NetworkNode
    {
        private string bitronicsId;

        //////////////////////////////////////////////////////
        // These fields exist in the class as returned by the 
        // device manger.
        //////////////////////////////////////////////////////

        // The ipPrintPort field tells us which port we can access LPD or PML on.

        private int deviceId= -1;
        /// <summary>
        /// The -1 defaults on the integer fields mean "not yet known"; the resolver tests Port
        /// against -1 before filling it.
        /// </summary>
        private int ipPrintPort = -1;
        // The port field tells us which port we can access device status via SNMP on.
        private int port = -1;
        // The snmpState field is an indicator of one of 4 states of the SNMP comm as detailed under the method GetSNMPCommError.  This is accessed in EventDiscoveryDeviceResolved.
        private int snmpPort = -1;
        private int snmpState = -1;
        private int downloadImageState = -1;

        //////////////////////////////////////////////////////
        // End of fields that exist in the class as returned
        // by the device manager.
        //////////////////////////////////////////////////////

        // The snmpCredential field tells us which SNMPv3 credential & context pair we successfully communicated with on the device.
        // snmpCredential is accessed in EventDiscoveryResolver.DeviceNameEngine to configure SNMP requests after a device is resolved.
        private Sdk.Core.Framework.Credential snmpCredential;
        private string deviceClass;
        private string deviceModel;
        private string deviceType;
        private string deviceManufacturer;
        private string gdStatusId;
        private bool httpSupported;
        private string moeNameLastDiscoverTime;
        private string nicModel;
        private string nicVersion;
        private string nicManufacturer;
        private string npNpiPaeClass;
        private string npNpiPaeId;
        private int numPorts;
        private string printerFirmwareVersion;
        private string resMibId;
        private string scannerScnModel;
        private string modelNum;
        private string serialNum;
        private string standardPrinterId;
        private bool stdPrinterMib;
        private string sysDesc;
        private string sysName;
        private string sysUpTime;

        private bool? isLPDWWSupport;

        /// <summary>
        /// The XML documents are not serialized, so they are null after deserialization.
        /// </summary>
        [NonSerialized]
        private XmlDocument wsTransferGet;
   
        [NonSerialized]
        private XmlDocument probeMatch;

        [NonSerialized]
        private XmlDocument adaptedProbeMatch;

        private string uuid;

        /// <summary>
        /// Copied by reference in the copy constructor and Copy, so both nodes share one
        /// dictionary.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> resolvedOids;

        /// <summary>
        /// Field-by-field copy; XML documents, the credential and the OID dictionary are shared by
        /// reference, not cloned.
        /// </summary>
        public DeviceNode(DeviceNode deviceNode)
            :base(deviceNode)
        {
            bitronicsId = deviceNode.BitronicsId;
            snmpCredential = deviceNode.SnmpCredential;
            deviceClass = deviceNode.DeviceClass;
            deviceModel = deviceNode.DeviceModel;
            deviceId=deviceNode.DeviceId;
            deviceType = deviceNode.DeviceType;
            deviceManufacturer = deviceNode.DeviceManufacturer;
            gdStatusId = deviceNode.GdStatusId;
            httpSupported = deviceNode.HttpSupported;
            ipPrintPort = deviceNode.IpPrintPort;
            moeNameLastDiscoverTime = deviceNode.MoeNameLastDiscoverTime;
            nicModel = deviceNode.NicModel;
            nicVersion = deviceNode.NicVersion;
            nicManufacturer = deviceNode.NicManufacturer;
            npNpiPaeClass = deviceNode.NpNpiPaeClass;
            npNpiPaeId = deviceNode.NpNpiPaeId;
            numPorts = deviceNode.NumPorts;
            printerFirmwareVersion = deviceNode.PrinterFirmwareVersion;
             port = deviceNode.Port;
            resMibId = deviceNode.ResMibId;
            scannerScnModel = deviceNode.ScannerScnModel;
            modelNum = deviceNode.ModellNum;
            serialNum = deviceNode.SerialNum;
            snmpPort = deviceNode.SnmpPort;
            snmpState = deviceNode.SnmpState;
            standardPrinterId = deviceNode.StandardPrinterId;
            stdPrinterMib = deviceNode.StdPrinterMib;
            sysDesc = deviceNode.SysDesc;
            sysName = deviceNode.SysName;
            sysUpTime = deviceNode.SysUpTime;
            downloadImageState = deviceNode.DownloadImageState;

            // Private fields are read directly here because the public property for probeMatch is
            // named WSProbeMatch.
            wsTransferGet = deviceNode.wsTransferGet;
            probeMatch = deviceNode.probeMatch;
            adaptedProbeMatch = deviceNode.adaptedProbeMatch;

            uuid = deviceNode.uuid;
            isLPDWWSupport = deviceNode.IsLPDWWSupport;

            resolvedOids = deviceNode.ResolvedOids;
        }

        public DeviceNode(Discovery.Client.NetworkNode node)
            : base(node)
        { }

        public DeviceNode()
        { }
        #region Property Implementation
        /// <summary>
        /// This property is a unique identifier for a WiFi device.
        /// </summary>
        public string BitronicsId
        {
            get { return bitronicsId; }
            set { bitronicsId = value; }
        }
        /// <summary>
        /// The snmpCredential field tells us which SNMPv3 credential & context pair we successfully communicated with on the device.
        /// snmpCredential is accessed in EventDiscoveryResolver.DeviceNameEngine to configure SNMP requests after a device is resolved.
        /// </summary>
        public Sdk.Core.Framework.Credential SnmpCredential
        {
            get { return snmpCredential; }
            set { snmpCredential = value; }
        }
        /// <summary>
        /// The device class field tells us what class of device is being managed.
        /// </summary>
        public string DeviceClass
        {
            get { return deviceClass; }
            set { deviceClass = value; }
        }
        /// <summary>
        /// The model name of the device.
        /// </summary>
        public string DeviceModel
        {
            get { return deviceModel; }
            set { deviceModel = value; }
        }
        /// <summary>
        /// The container ID of the device.
        /// </summary>
        public int DeviceId
        {
            get { return deviceId; }
            set { deviceId = value; }
        }
        /// <summary>
        /// The device type of the device.
        /// </summary>
        public string DeviceType
        {
            get { return deviceType; }
            set { deviceType = value; }
        }

        public string DeviceManufacturer
        {
            get
            {
                return deviceManufacturer;
            }
            set
            {
                deviceManufacturer = value;
            }
        }

        /// <summary>
        /// The Group Discovery Status Identifier of the device.
        /// </summary>
        public string GdStatusId
        {
            get { return gdStatusId; }
            set { gdStatusId = value; }
        }
        /// <summary>
        /// A bool flag telling us if the device responds to HTTP.
        /// </summary>
        public bool HttpSupported
        {
            get { return httpSupported; }
            set { httpSupported = value; }
        }
        /// <summary>
        /// The ipPrintPort field tells us which port we can access LPD or PML on.
        /// </summary>
        public int IpPrintPort
        {
            get { return ipPrintPort; }
            set { ipPrintPort = value; }
        }
        public string MoeNameLastDiscoverTime
        {
            get { return moeNameLastDiscoverTime; }
            set { moeNameLastDiscoverTime = value; }
        }
        public string NicModel
        {
            get { return nicModel; }
            set { nicModel = value; }
        }
        public string NicVersion
        {
            get { return nicVersion; }
            set { nicVersion = value; }
        }

        public string NicManufacturer
        {
            get { return nicManufacturer; }
            set { nicManufacturer = value; }
        }

        public string NpNpiPaeClass
        {
            get { return npNpiPaeClass; }
            set { npNpiPaeClass = value; }
        }
        public string NpNpiPaeId
        {
            get { return npNpiPaeId; }
            set { npNpiPaeId = value; }
        }
        /// <summary>
        /// How many ports the device represents, if any.
        /// </summary>
        public int NumPorts
        {
            get { return numPorts; }
            set { numPorts = value; }
        }
        /// <summary>
        /// The firmware version of the device.
        /// </summary>
        public string PrinterFirmwareVersion
        {
            get { return printerFirmwareVersion; }
            set { printerFirmwareVersion = value; }
        }
        /// <summary>
        /// The port field tells us which port we can access device status via SNMP on.
        /// </summary>
        public int Port
        {
            get { return port; }
            set { port = value; }
        }
        public string ResMibId
        {
            get { return resMibId; }
            set { resMibId = value; }
        }
        public string ScannerScnModel
        {
            get { return scannerScnModel; }
            set { scannerScnModel = value; }
        }
        /// <summary>
        /// The "Printer Name" of the device, a human readable string.
        /// </summary>
        public string ModellNum
        {
            get { return modelNum; }
            set { modelNum = value; }
        }

        public bool? IsLPDWWSupport
        {
            get { return isLPDWWSupport; }
            set { isLPDWWSupport = value; }
        }

        /// <summary>
        /// The "serial number" of the device, a human readable string.
        /// </summary>
        public string SerialNum
        {
            get { return serialNum; }
            set { serialNum = value; }
        }
        /// <summary>
        /// The snmpPort field tells us what port we can send SNMPv3 requests to.
        /// </summary>
        public int SnmpPort
        {
            get { return snmpPort; }
            set { snmpPort = value; }



        }
        /// <summary>
        /// The snmpState field is an indicator of one of 4 states of the SNMP comm as detailed under the method GetSNMPCommError.
        /// </summary>
        public int SnmpState
        {
            get { return snmpState; }
            set { snmpState = value; }
        }
        public string StandardPrinterId
        {
            get { return standardPrinterId; }
            set { standardPrinterId = value; }
        }
        /// <summary>
        /// A bool flag telling us if the device supports standard printer MIB
        /// </summary>
        public bool StdPrinterMib
        {
            get { return stdPrinterMib; }
            set { stdPrinterMib = value; }
        }
        public string SysDesc
        {
            get { return sysDesc; }
            set { sysDesc = value; }
        }
        public string SysName
        {
            get { return sysName; }
            set { sysName = value; }
        }
        public string SysUpTime
        {
            get { return sysUpTime; }
            set { sysUpTime = value; }
        }
        public int DownloadImageState 
        {
            get { return downloadImageState; }
            set { downloadImageState = value; }
        }

        public XmlDocument WSTransferGet
        {
            get { return wsTransferGet; }
            set { wsTransferGet = value; }
        }

        public XmlDocument WSProbeMatch
        {
            get { return probeMatch; }
            set { probeMatch = value; }
        }

        public XmlDocument AdaptedProbeMatch
        {
            get { return adaptedProbeMatch; }
            set { adaptedProbeMatch = value; }
        }

        public string Uuid
        {
            get { return uuid; }
            set { uuid = value; }
        }

        /// <summary>
        /// Oids resolved that pertain to the device
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> ResolvedOids
        {
            get { return resolvedOids; }
            set { resolvedOids = value; }
        }


        #endregion
        public override string ToString()
        {
            return "Device Model: " + (deviceModel == null ? "" : deviceModel) + "\n" +
                    "Device Port: " + port + "\n" +
                    "Device Class: " + (deviceClass == null ? "" : deviceClass) + "\n" +
                    "Device Type: " + (deviceType == null ? "" : deviceType) + "\n" +
                    "Device Manufacturer: " + (deviceManufacturer == null ? "" : deviceManufacturer) + "\n" +
                    "Printer Firmware Version: " + (printerFirmwareVersion == null ? "" : printerFirmwareVersion) + "\n" +
                    "NIC Model: " + (nicModel == null ? "" : nicModel) + "\n" +
                    "NIC Manufacturer: " + (nicManufacturer == null ? "" : nicManufacturer) + "\n" +
                    "NIC Version: " + (nicVersion == null ? "" : nicVersion) + "\n" +
                    "Serial Number: " + (serialNum == null ? "" : serialNum) + "\n" +
                    "Model Number: " + (modelNum == null ? "" : modelNum) + "\n" +
                    "Number of Ports: " + numPorts + "\n" +
                    "Standard MIB Compliant: " + stdPrinterMib + "\n" +
                    "MoeNameLastDiscoverTime: " + moeNameLastDiscoverTime + "\n" +
                    "WSTransferGet: " + (wsTransferGet == null ? "null" : wsTransferGet.ToString()) + "\n" +
                    "WSProbeMatch: " + (probeMatch == null ? "null" : probeMatch.ToString()) + "\n" +
                    "AdaptedProbeMatch: " + (adaptedProbeMatch == null ? "null" : adaptedProbeMatch.ToString()) + "\n"+
                    "Uuid: "+(uuid == null ? "" : uuid) +"\n"+
                    base.ToString();
        }
        /// <summary>
        /// Copies every field this class declares, then lets the base copy its own, so the base
        /// runs last.
        /// </summary>
        public void Copy(DeviceNode deviceNode)
        {
            bitronicsId = deviceNode.BitronicsId;
            snmpCredential = deviceNode.SnmpCredential;
            deviceClass = deviceNode.DeviceClass;
            deviceModel = deviceNode.DeviceModel;
            deviceId=deviceNode.DeviceId;
            deviceType = deviceNode.DeviceType;
            deviceManufacturer = deviceNode.DeviceManufacturer;
            gdStatusId = deviceNode.GdStatusId;
            httpSupported = deviceNode.HttpSupported;
            ipPrintPort = deviceNode.IpPrintPort;
            moeNameLastDiscoverTime = deviceNode.MoeNameLastDiscoverTime;
            nicModel = deviceNode.NicModel;
            nicVersion = deviceNode.NicVersion;
            nicManufacturer = deviceNode.NicManufacturer;
            npNpiPaeClass = deviceNode.NpNpiPaeClass;
            npNpiPaeId = deviceNode.NpNpiPaeId;
            numPorts = deviceNode.NumPorts;
            printerFirmwareVersion = deviceNode.PrinterFirmwareVersion;
             port = deviceNode.Port;
            resMibId = deviceNode.ResMibId;
            scannerScnModel = deviceNode.ScannerScnModel;
            modelNum = deviceNode.ModellNum;
            serialNum = deviceNode.SerialNum;
            snmpPort = deviceNode.SnmpPort;
            snmpState = deviceNode.SnmpState;
            standardPrinterId = deviceNode.StandardPrinterId;
            stdPrinterMib = deviceNode.StdPrinterMib;
            sysDesc = deviceNode.SysDesc;
            sysName = deviceNode.SysName;
            sysUpTime = deviceNode.SysUpTime;
            downloadImageState = deviceNode.DownloadImageState;

            wsTransferGet = deviceNode.wsTransferGet;
            probeMatch = deviceNode.probeMatch;
            adaptedProbeMatch = deviceNode.adaptedProbeMatch;

            uuid = deviceNode.uuid;
            isLPDWWSupport = deviceNode.IsLPDWWSupport;

            resolvedOids = deviceNode.ResolvedOids;

            base.Copy(deviceNode);
        }


        /// <summary>
        /// Compares every field and then the base; the XML documents and dictionaries compare by
        /// reference. Throws on a null argument. This overload does not replace Equals(object).
        /// </summary>
        public bool Equals(DeviceNode deviceNode)
        {
            bool identical = false;
            if(
                Equals(bitronicsId, deviceNode.BitronicsId) &&
                Equals(snmpCredential, deviceNode.SnmpCredential) &&
                Equals(deviceClass, deviceNode.DeviceClass) &&
                Equals(deviceModel, deviceNode.DeviceModel) &&
                deviceId.Equals(deviceNode.DeviceId) &&
                Equals(deviceType, deviceNode.DeviceType)&&
                Equals(deviceManufacturer, deviceNode.DeviceManufacturer)&&
                Equals(gdStatusId, deviceNode.GdStatusId)&&
                httpSupported.Equals(deviceNode.HttpSupported)&&
                ipPrintPort.Equals(deviceNode.IpPrintPort)&&
                Equals(moeNameLastDiscoverTime, deviceNode.MoeNameLastDiscoverTime)&&
                Equals(nicModel, deviceNode.NicModel)&&
                Equals(nicVersion, deviceNode.NicVersion)&&
                Equals(nicManufacturer, deviceNode.NicManufacturer)&&
                Equals(npNpiPaeClass, deviceNode.NpNpiPaeClass)&&
                Equals(npNpiPaeId, deviceNode.NpNpiPaeId)&&
                numPorts.Equals(deviceNode.NumPorts)&&
                Equals(printerFirmwareVersion, deviceNode.PrinterFirmwareVersion)&&
                port.Equals(deviceNode.Port)&&
                Equals(resMibId, deviceNode.ResMibId)&&
                Equals(scannerScnModel, deviceNode.ScannerScnModel)&&
                Equals(modelNum, deviceNode.ModellNum)&&
                Equals(serialNum, deviceNode.SerialNum)&&
                snmpPort.Equals(deviceNode.SnmpPort)&&
                snmpState.Equals(deviceNode.SnmpState)&&
                Equals(standardPrinterId, deviceNode.StandardPrinterId)&&
                stdPrinterMib.Equals(deviceNode.StdPrinterMib)&&
                Equals(sysDesc, deviceNode.SysDesc)&&
                Equals(sysName, deviceNode.SysName)&&
                Equals(sysUpTime, deviceNode.SysUpTime)&&
                downloadImageState.Equals(deviceNode.DownloadImageState)&&
                Equals(resolvedOids, deviceNode.ResolvedOids)&&
                Equals(wsTransferGet, deviceNode.wsTransferGet)&&
                Equals(probeMatch, deviceNode.probeMatch)&&
                Equals(adaptedProbeMatch,deviceNode.adaptedProbeMatch)&&
                isLPDWWSupport.Equals(deviceNode.IsLPDWWSupport)&&
                uuid == deviceNode.uuid
                )
            identical = true;
            else
                identical = false;
            // Skips the base comparison once a field of this class differs.
            if(!identical) return identical;

            identical = base.Equals(deviceNode);
            return identical;
        }
        /// <summary>
        /// Two null credentials count as equal; one null and one set do not.
        /// </summary>
        protected bool Equals(Sdk.Core.Framework.Credential cred1, Sdk.Core.Framework.Credential cred2)
        {
            if (cred1 == null || cred2 == null)
            {
                if (cred1 == null && cred2 == null) return true;
                return false;
            }
            return cred1.Equals(cred2);
        }
    }
}
