namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    
    
    /// <summary>
    /// Data contract of the client service's calls: what a registration sends.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ClientRegistrationInfo", Namespace="http://schemas.datacontract.org/2004/07/IXVEVO.NordaVo.ManagementConsole.Contract")]
    public partial class ClientRegistrationInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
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
        public string RegistrationKey { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string InstanceName { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ServerTypeId { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Contact { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Contact2 { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrentVersion { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int InstallTypeSWOnlyMode { get; set; }
    }
}
