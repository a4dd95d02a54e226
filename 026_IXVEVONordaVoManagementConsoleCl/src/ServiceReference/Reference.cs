namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="FleetListByPreferenceName", Namespace="http://schemas.datacontract.org/2004/07/IXVEVO.NordaVo.ManagementConsole.Contract")]
    public partial class FleetListByPreferenceName : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<bool> ActiveField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DCFleetIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DiscoveryDevicesPrefValueField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FleetIdField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FleetNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> JAMCustomerIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ModifiedByField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<int> ServiceProviderIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UsageandSupplyProcessValueField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<bool> Active {
            get {
                return this.ActiveField;
            }
            set {
                if ((this.ActiveField.Equals(value) != true)) {
                    this.ActiveField = value;
                    this.RaisePropertyChanged("Active");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DCFleetId {
            get {
                return this.DCFleetIdField;
            }
            set {
                if ((this.DCFleetIdField.Equals(value) != true)) {
                    this.DCFleetIdField = value;
                    this.RaisePropertyChanged("DCFleetId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DiscoveryDevicesPrefValue {
            get {
                return this.DiscoveryDevicesPrefValueField;
            }
            set {
                if ((object.ReferenceEquals(this.DiscoveryDevicesPrefValueField, value) != true)) {
                    this.DiscoveryDevicesPrefValueField = value;
                    this.RaisePropertyChanged("DiscoveryDevicesPrefValue");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FleetId {
            get {
                return this.FleetIdField;
            }
            set {
                if ((object.ReferenceEquals(this.FleetIdField, value) != true)) {
                    this.FleetIdField = value;
                    this.RaisePropertyChanged("FleetId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FleetName {
            get {
                return this.FleetNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FleetNameField, value) != true)) {
                    this.FleetNameField = value;
                    this.RaisePropertyChanged("FleetName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> JAMCustomerId {
            get {
                return this.JAMCustomerIdField;
            }
            set {
                if ((this.JAMCustomerIdField.Equals(value) != true)) {
                    this.JAMCustomerIdField = value;
                    this.RaisePropertyChanged("JAMCustomerId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ModifiedBy {
            get {
                return this.ModifiedByField;
            }
            set {
                if ((object.ReferenceEquals(this.ModifiedByField, value) != true)) {
                    this.ModifiedByField = value;
                    this.RaisePropertyChanged("ModifiedBy");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ServiceProviderId {
            get {
                return this.ServiceProviderIdField;
            }
            set {
                if ((this.ServiceProviderIdField.Equals(value) != true)) {
                    this.ServiceProviderIdField = value;
                    this.RaisePropertyChanged("ServiceProviderId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UsageandSupplyProcessValue {
            get {
                return this.UsageandSupplyProcessValueField;
            }
            set {
                if ((object.ReferenceEquals(this.UsageandSupplyProcessValueField, value) != true)) {
                    this.UsageandSupplyProcessValueField = value;
                    this.RaisePropertyChanged("UsageandSupplyProcessValue");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="FleetInfoResponse", Namespace="http://schemas.datacontract.org/2004/07/IXVEVO.NordaVo.ManagementConsole.Contract")]
    public partial class FleetInfoResponse : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int DCFleetIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FleetEngagementTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FleetIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FleetNameField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FleetTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OpportunityIdField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DCFleetId {
            get {
                return this.DCFleetIdField;
            }
            set {
                if ((this.DCFleetIdField.Equals(value) != true)) {
                    this.DCFleetIdField = value;
                    this.RaisePropertyChanged("DCFleetId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FleetEngagementType {
            get {
                return this.FleetEngagementTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.FleetEngagementTypeField, value) != true)) {
                    this.FleetEngagementTypeField = value;
                    this.RaisePropertyChanged("FleetEngagementType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FleetId {
            get {
                return this.FleetIdField;
            }
            set {
                if ((object.ReferenceEquals(this.FleetIdField, value) != true)) {
                    this.FleetIdField = value;
                    this.RaisePropertyChanged("FleetId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FleetName {
            get {
                return this.FleetNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FleetNameField, value) != true)) {
                    this.FleetNameField = value;
                    this.RaisePropertyChanged("FleetName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FleetType {
            get {
                return this.FleetTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.FleetTypeField, value) != true)) {
                    this.FleetTypeField = value;
                    this.RaisePropertyChanged("FleetType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OpportunityId {
            get {
                return this.OpportunityIdField;
            }
            set {
                if ((object.ReferenceEquals(this.OpportunityIdField, value) != true)) {
                    this.OpportunityIdField = value;
                    this.RaisePropertyChanged("OpportunityId");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="MgtSJAMConnectorDetails", Namespace="http://schemas.datacontract.org/2004/07/IXVEVO.NordaVo.ManagementConsole.Contract")]
    public partial class MgtSJAMConnectorDetails : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CommunicationGroupField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ConnectorIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ContactEmailIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ContactPhoneField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FirstNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] IPAddressesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string InstalledComputerField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string JAMStatusField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string JamCustomerIdField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LastContactTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LastNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NotesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string VersionDetailField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CommunicationGroup {
            get {
                return this.CommunicationGroupField;
            }
            set {
                if ((object.ReferenceEquals(this.CommunicationGroupField, value) != true)) {
                    this.CommunicationGroupField = value;
                    this.RaisePropertyChanged("CommunicationGroup");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ConnectorId {
            get {
                return this.ConnectorIdField;
            }
            set {
                if ((object.ReferenceEquals(this.ConnectorIdField, value) != true)) {
                    this.ConnectorIdField = value;
                    this.RaisePropertyChanged("ConnectorId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactEmailId {
            get {
                return this.ContactEmailIdField;
            }
            set {
                if ((object.ReferenceEquals(this.ContactEmailIdField, value) != true)) {
                    this.ContactEmailIdField = value;
                    this.RaisePropertyChanged("ContactEmailId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ContactPhone {
            get {
                return this.ContactPhoneField;
            }
            set {
                if ((object.ReferenceEquals(this.ContactPhoneField, value) != true)) {
                    this.ContactPhoneField = value;
                    this.RaisePropertyChanged("ContactPhone");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FirstName {
            get {
                return this.FirstNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FirstNameField, value) != true)) {
                    this.FirstNameField = value;
                    this.RaisePropertyChanged("FirstName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] IPAddresses {
            get {
                return this.IPAddressesField;
            }
            set {
                if ((object.ReferenceEquals(this.IPAddressesField, value) != true)) {
                    this.IPAddressesField = value;
                    this.RaisePropertyChanged("IPAddresses");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InstalledComputer {
            get {
                return this.InstalledComputerField;
            }
            set {
                if ((object.ReferenceEquals(this.InstalledComputerField, value) != true)) {
                    this.InstalledComputerField = value;
                    this.RaisePropertyChanged("InstalledComputer");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string JAMStatus {
            get {
                return this.JAMStatusField;
            }
            set {
                if ((object.ReferenceEquals(this.JAMStatusField, value) != true)) {
                    this.JAMStatusField = value;
                    this.RaisePropertyChanged("JAMStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string JamCustomerId {
            get {
                return this.JamCustomerIdField;
            }
            set {
                if ((object.ReferenceEquals(this.JamCustomerIdField, value) != true)) {
                    this.JamCustomerIdField = value;
                    this.RaisePropertyChanged("JamCustomerId");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LastContactTime {
            get {
                return this.LastContactTimeField;
            }
            set {
                if ((object.ReferenceEquals(this.LastContactTimeField, value) != true)) {
                    this.LastContactTimeField = value;
                    this.RaisePropertyChanged("LastContactTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LastName {
            get {
                return this.LastNameField;
            }
            set {
                if ((object.ReferenceEquals(this.LastNameField, value) != true)) {
                    this.LastNameField = value;
                    this.RaisePropertyChanged("LastName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Notes {
            get {
                return this.NotesField;
            }
            set {
                if ((object.ReferenceEquals(this.NotesField, value) != true)) {
                    this.NotesField = value;
                    this.RaisePropertyChanged("Notes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VersionDetail {
            get {
                return this.VersionDetailField;
            }
            set {
                if ((object.ReferenceEquals(this.VersionDetailField, value) != true)) {
                    this.VersionDetailField = value;
                    this.RaisePropertyChanged("VersionDetail");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RemoteFileInfo", WrapperNamespace="http://IXVEVO.NordaVo/ManagementConsole", IsWrapped=true)]
    public partial class RemoteFileInfo {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole")]
        public string FileName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole")]
        public int InstanceId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole")]
        public long Length;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole")]
        public string UserId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=0)]
        public System.IO.Stream FileByteStream;
        
        public RemoteFileInfo() {
        }
        
        public RemoteFileInfo(string FileName, int InstanceId, long Length, string UserId, System.IO.Stream FileByteStream) {
            this.FileName = FileName;
            this.InstanceId = InstanceId;
            this.Length = Length;
            this.UserId = UserId;
            this.FileByteStream = FileByteStream;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UploadFileResponse {
        
        public UploadFileResponse() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class NordaVoFileTransferServiceClient : System.ServiceModel.ClientBase<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoFileTransferService>, IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoFileTransferService {
        
        public NordaVoFileTransferServiceClient() {
        }
        
        public NordaVoFileTransferServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NordaVoFileTransferServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NordaVoFileTransferServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NordaVoFileTransferServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.UploadFileResponse IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoFileTransferService.UploadFile(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.RemoteFileInfo request) {
            return base.Channel.UploadFile(request);
        }
        
        public void UploadFile(string FileName, int InstanceId, long Length, string UserId, System.IO.Stream FileByteStream) {
            IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.RemoteFileInfo inValue = new IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.RemoteFileInfo();
            inValue.FileName = FileName;
            inValue.InstanceId = InstanceId;
            inValue.Length = Length;
            inValue.UserId = UserId;
            inValue.FileByteStream = FileByteStream;
            IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.UploadFileResponse retVal = ((IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoFileTransferService)(this)).UploadFile(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.UploadFileResponse> IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoFileTransferService.UploadFileAsync(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.RemoteFileInfo request) {
            return base.Channel.UploadFileAsync(request);
        }
        
        public System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.UploadFileResponse> UploadFileAsync(string FileName, int InstanceId, long Length, string UserId, System.IO.Stream FileByteStream) {
            IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.RemoteFileInfo inValue = new IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.RemoteFileInfo();
            inValue.FileName = FileName;
            inValue.InstanceId = InstanceId;
            inValue.Length = Length;
            inValue.UserId = UserId;
            inValue.FileByteStream = FileByteStream;
            return ((IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoFileTransferService)(this)).UploadFileAsync(inValue);
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="Heartbeat", WrapperNamespace="http://IXVEVO.NordaVo/ManagementConsole", IsWrapped=true)]
    public partial class HeartbeatRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=0)]
        public string registrationKey;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=1)]
        public string currentVersionNumber;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=2)]
        public int installTypeSWOnlyMode;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=3)]
        public string userid;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=4)]
        public string jamcVersion;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=5)]
        public string commandXml;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=6)]
        public IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartBeatStatus heartBeatStatus;
        
        public HeartbeatRequest() {
        }
        
        public HeartbeatRequest(string registrationKey, string currentVersionNumber, int installTypeSWOnlyMode, string userid, string jamcVersion, string commandXml, IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartBeatStatus heartBeatStatus) {
            this.registrationKey = registrationKey;
            this.currentVersionNumber = currentVersionNumber;
            this.installTypeSWOnlyMode = installTypeSWOnlyMode;
            this.userid = userid;
            this.jamcVersion = jamcVersion;
            this.commandXml = commandXml;
            this.heartBeatStatus = heartBeatStatus;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="HeartbeatResponse", WrapperNamespace="http://IXVEVO.NordaVo/ManagementConsole", IsWrapped=true)]
    public partial class HeartbeatResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=0)]
        public int HeartbeatResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=1)]
        public string commandXml;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", Order=2)]
        public IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartBeatStatus heartBeatStatus;
        
        public HeartbeatResponse() {
        }
        
        public HeartbeatResponse(int HeartbeatResult, string commandXml, IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartBeatStatus heartBeatStatus) {
            this.HeartbeatResult = HeartbeatResult;
            this.commandXml = commandXml;
            this.heartBeatStatus = heartBeatStatus;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class NordaVoClientServiceClient : System.ServiceModel.ClientBase<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoClientService>, IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoClientService {
        
        public NordaVoClientServiceClient() {
        }
        
        public NordaVoClientServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NordaVoClientServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NordaVoClientServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NordaVoClientServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartbeatResponse IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoClientService.Heartbeat(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartbeatRequest request) {
            return base.Channel.Heartbeat(request);
        }
        
        public int Heartbeat(string registrationKey, string currentVersionNumber, int installTypeSWOnlyMode, string userid, string jamcVersion, ref string commandXml, ref IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartBeatStatus heartBeatStatus) {
            IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartbeatRequest inValue = new IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartbeatRequest();
            inValue.registrationKey = registrationKey;
            inValue.currentVersionNumber = currentVersionNumber;
            inValue.installTypeSWOnlyMode = installTypeSWOnlyMode;
            inValue.userid = userid;
            inValue.jamcVersion = jamcVersion;
            inValue.commandXml = commandXml;
            inValue.heartBeatStatus = heartBeatStatus;
            IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartbeatResponse retVal = ((IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoClientService)(this)).Heartbeat(inValue);
            commandXml = retVal.commandXml;
            heartBeatStatus = retVal.heartBeatStatus;
            return retVal.HeartbeatResult;
        }

        public System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartbeatResponse> HeartbeatAsync(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.HeartbeatRequest request) {
            return base.Channel.HeartbeatAsync(request);
        }
        
        public IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.TaskConfig GetTaskConfig(string registrationKey, IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.ClientHostServer clientHostServerInstance, IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.JAMConfigNodeInfo[] jamconfigInfo, IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.DiscoveryConfigInfo discoveryconfigInfo) {
            return base.Channel.GetTaskConfig(registrationKey, clientHostServerInstance, jamconfigInfo, discoveryconfigInfo);
        }

        public System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.TaskConfig> GetTaskConfigAsync(string registrationKey, IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.ClientHostServer clientHostServerInstance, IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.JAMConfigNodeInfo[] jamconfigInfo, IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.DiscoveryConfigInfo discoveryconfigInfo) {
            return base.Channel.GetTaskConfigAsync(registrationKey, clientHostServerInstance, jamconfigInfo, discoveryconfigInfo);
        }
        
        public IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.RegistrationStatus RegisterClient(string registrationKey, int customerId, string currentVersion, int installTypeSWOnlyMode, string userid) {
            return base.Channel.RegisterClient(registrationKey, customerId, currentVersion, installTypeSWOnlyMode, userid);
        }
        
        public System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.RegistrationStatus> RegisterClientAsync(string registrationKey, int customerId, string currentVersion, int installTypeSWOnlyMode, string userid) {
            return base.Channel.RegisterClientAsync(registrationKey, customerId, currentVersion, installTypeSWOnlyMode, userid);
        }

        public bool JAMRegisterClient(string jamregistrationKey, string jamFirstName, string jamLastName, string jamEmailId, string jamPhone, string jamNote, string connectorId, string connectorGUID) {
            return base.Channel.JAMRegisterClient(jamregistrationKey, jamFirstName, jamLastName, jamEmailId, jamPhone, jamNote, connectorId, connectorGUID);
        }

        public System.Threading.Tasks.Task<bool> JAMRegisterClientAsync(string jamregistrationKey, string jamFirstName, string jamLastName, string jamEmailId, string jamPhone, string jamNote, string connectorId, string connectorGUID) {
            return base.Channel.JAMRegisterClientAsync(jamregistrationKey, jamFirstName, jamLastName, jamEmailId, jamPhone, jamNote, connectorId, connectorGUID);
        }
        
        public void NotifyInfoOrError(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.TaskInfoContract taskInfoContract, string userid) {
            base.Channel.NotifyInfoOrError(taskInfoContract, userid);
        }
        
        public System.Threading.Tasks.Task NotifyInfoOrErrorAsync(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.TaskInfoContract taskInfoContract, string userid) {
            return base.Channel.NotifyInfoOrErrorAsync(taskInfoContract, userid);
        }
        
        public void UpdateCommandStatus(string commandXML, string commandResults, string userid) {
            base.Channel.UpdateCommandStatus(commandXML, commandResults, userid);
        }
        
        public System.Threading.Tasks.Task UpdateCommandStatusAsync(string commandXML, string commandResults, string userid) {
            return base.Channel.UpdateCommandStatusAsync(commandXML, commandResults, userid);
        }
        
        public string GetJAMRegistrationKeyforClient(int customerId) {
            return base.Channel.GetJAMRegistrationKeyforClient(customerId);
        }
        
        public System.Threading.Tasks.Task<string> GetJAMRegistrationKeyforClientAsync(int customerId) {
            return base.Channel.GetJAMRegistrationKeyforClientAsync(customerId);
        }
        
        public IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.RegistrationStatus RegisterClientInstance(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.ClientRegistrationInfo clientRegistrationInfo, string userid) {
            return base.Channel.RegisterClientInstance(clientRegistrationInfo, userid);
        }
        
        public System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.RegistrationStatus> RegisterClientInstanceAsync(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.ClientRegistrationInfo clientRegistrationInfo, string userid) {
            return base.Channel.RegisterClientInstanceAsync(clientRegistrationInfo, userid);
        }
    }
}
