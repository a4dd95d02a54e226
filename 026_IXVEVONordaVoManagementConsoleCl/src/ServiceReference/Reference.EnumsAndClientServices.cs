namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Enums.ClientModuleName", Namespace="http://schemas.datacontract.org/2004/07/IXVEVO.NordaVo.ManagementConsole.Contract")]
    public enum EnumsClientModuleName : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Common = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CommunicationManager = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CommunicationManagerContract = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ConfigManager = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Controller = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Downloader = 5,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Executer = 6,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Interpreter = 7,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LicenseManager = 8,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotificationManager = 9,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RegistrationManager = 10,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Scheduler = 11,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VersionManager = 12,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ClientService = 13,
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Enums.NotificationErrorType", Namespace="http://schemas.datacontract.org/2004/07/IXVEVO.NordaVo.ManagementConsole.Contract")]
    public enum EnumsNotificationErrorType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoError = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EmptyUrl = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidUrl = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BackupFailed = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InstallationFailed = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RestoreFailed = 5,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VersionNotFound = 6,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RestoreCompleted = 7,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ChecksumFailed = 8,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TransientError = 9,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InstallationTimeout = 10,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InvalidSignature = 11,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SuspendedError = 12,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdateLimitCrossed = 13,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FileNotFound = 14,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AccessDenied = 15,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        JAMCRegisterationFailure = 16,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FileExtractFailed = 17,
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Enums.NotificationEventType", Namespace="http://schemas.datacontract.org/2004/07/IXVEVO.NordaVo.ManagementConsole.Contract")]
    public enum EnumsNotificationEventType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Information = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Warning = 2,
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Enums.NotificationInformationType", Namespace="http://schemas.datacontract.org/2004/07/IXVEVO.NordaVo.ManagementConsole.Contract")]
    public enum EnumsNotificationInformationType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoInformation = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdatesNotRequired = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdatesAvailable = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UpdateLimitCrossed = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VersionNotFound = 4,
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", ConfigurationName="ServiceReference.NordaVoClientService")]
    public interface NordaVoClientService {
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/Heartbeat", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/HeartbeatResponse")]
        HeartbeatResponse Heartbeat(HeartbeatRequest request);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/Heartbeat", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/HeartbeatResponse")]
        System.Threading.Tasks.Task<HeartbeatResponse> HeartbeatAsync(HeartbeatRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/GetTaskConfig", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/GetTaskConfigResponse")]
        TaskConfig GetTaskConfig(string registrationKey, ClientHostServer clientHostServerInstance, JAMConfigNodeInfo[] jamconfigInfo, DiscoveryConfigInfo discoveryconfigInfo);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/GetTaskConfig", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/GetTaskConfigResponse")]
        System.Threading.Tasks.Task<TaskConfig> GetTaskConfigAsync(string registrationKey, ClientHostServer clientHostServerInstance, JAMConfigNodeInfo[] jamconfigInfo, DiscoveryConfigInfo discoveryconfigInfo);

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/RegisterClient", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/RegisterClientResponse")]
        RegistrationStatus RegisterClient(string registrationKey, int customerId, string currentVersion, int installTypeSWOnlyMode, string userid);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/RegisterClient", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/RegisterClientResponse")]
        System.Threading.Tasks.Task<RegistrationStatus> RegisterClientAsync(string registrationKey, int customerId, string currentVersion, int installTypeSWOnlyMode, string userid);

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/JAMRegisterClient", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/JAMRegisterClientResponse")]
        bool JAMRegisterClient(string jamregistrationKey, string jamFirstName, string jamLastName, string jamEmailId, string jamPhone, string jamNote, string connectorId, string connectorGUID);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/JAMRegisterClient", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/JAMRegisterClientResponse")]
        System.Threading.Tasks.Task<bool> JAMRegisterClientAsync(string jamregistrationKey, string jamFirstName, string jamLastName, string jamEmailId, string jamPhone, string jamNote, string connectorId, string connectorGUID);

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/NotifyInfoOrError", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/NotifyInfoOrErrorResponse")]
        void NotifyInfoOrError(TaskInfoContract taskInfoContract, string userid);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/NotifyInfoOrError", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/NotifyInfoOrErrorResponse")]
        System.Threading.Tasks.Task NotifyInfoOrErrorAsync(TaskInfoContract taskInfoContract, string userid);

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/UpdateCommandStatus", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/UpdateCommandStatusResponse")]
        void UpdateCommandStatus(string commandXML, string commandResults, string userid);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/UpdateCommandStatus", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/UpdateCommandStatusResponse")]
        System.Threading.Tasks.Task UpdateCommandStatusAsync(string commandXML, string commandResults, string userid);

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/GetJAMRegistrationKeyforClient", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/GetJAMRegistrationKeyforClientResponse")]
        string GetJAMRegistrationKeyforClient(int customerId);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/GetJAMRegistrationKeyforClient", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/GetJAMRegistrationKeyforClientResponse")]
        System.Threading.Tasks.Task<string> GetJAMRegistrationKeyforClientAsync(int customerId);

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/RegisterClientInstance", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/RegisterClientInstanceResponse")]
        RegistrationStatus RegisterClientInstance(ClientRegistrationInfo clientRegistrationInfo, string userid);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/RegisterClientInstance", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoClientService/RegisterClientInstanceResponse")]
        System.Threading.Tasks.Task<RegistrationStatus> RegisterClientInstanceAsync(ClientRegistrationInfo clientRegistrationInfo, string userid);
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", ConfigurationName="ServiceReference.NordaVoCommonService")]
    public interface NordaVoCommonService {
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllGeoRegionList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllGeoRegionListResponse")]
        GeoRegion[] GetAllGeoRegionList();
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllGeoRegionList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllGeoRegionListResponse")]
        System.Threading.Tasks.Task<GeoRegion[]> GetAllGeoRegionListAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllServiceProviderList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllServiceProviderListResponse")]
        ServiceProvider[] GetAllServiceProviderList();
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllServiceProviderList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllServiceProviderListResponse")]
        System.Threading.Tasks.Task<ServiceProvider[]> GetAllServiceProviderListAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllCountryListForGeoRegion", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllCountryListForGeoRegionResponse")]
        Country[] GetAllCountryListForGeoRegion(int geoRegionId);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllCountryListForGeoRegion", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllCountryListForGeoRegionResponse")]
        System.Threading.Tasks.Task<Country[]> GetAllCountryListForGeoRegionAsync(int geoRegionId);

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllRegionListForCountry", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllRegionListForCountryResponse")]
        Region[] GetAllRegionListForCountry(int countryId);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllRegionListForCountry", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoCommonService/GetAllRegionListForCountryResponse")]
        System.Threading.Tasks.Task<Region[]> GetAllRegionListForCountryAsync(int countryId);
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", ConfigurationName="ServiceReference.NordaVoContactManagerService")]
    public interface NordaVoContactManagerService {
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/GetAllContacts", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/GetAllContactsResponse")]
        Contact[] GetAllContacts();
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/GetAllContacts", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/GetAllContactsResponse")]
        System.Threading.Tasks.Task<Contact[]> GetAllContactsAsync();

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/AddContact", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/AddContactResponse")]
        bool AddContact(Contact contact);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/AddContact", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/AddContactResponse")]
        System.Threading.Tasks.Task<bool> AddContactAsync(Contact contact);

        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/GetContactsByContactId", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/GetContactsByContactIdResponse")]
        Contact GetContactsByContactId(int contactId);
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/GetContactsByContactId", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoContactManagerService/GetContactsByContactIdResponse")]
        System.Threading.Tasks.Task<Contact> GetContactsByContactIdAsync(int contactId);
    }
}
