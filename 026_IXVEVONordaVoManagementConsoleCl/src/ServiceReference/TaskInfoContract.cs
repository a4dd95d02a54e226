namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    
    
    /// <summary>
    /// Data contract of NotifyInfoOrError: a client notification (NotificationInfo) with its enums
    /// translated to the contract's (Translator). Members the service sends beyond these are kept
    /// in ExtensionData.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="TaskInfoContract", Namespace="http://schemas.datacontract.org/2004/07/IXVEVO.NordaVo.ManagementConsole.Contract")]
    public partial class TaskInfoContract : object, System.Runtime.Serialization.IExtensibleDataObject {
        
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
        public EnumsClientModuleName ModuleName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EnumsNotificationErrorType ErrorInfo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EnumsNotificationEventType NotificationEventType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EnumsNotificationInformationType NotificationInfoType { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string VersionNumber { get; set; }
    }
}
