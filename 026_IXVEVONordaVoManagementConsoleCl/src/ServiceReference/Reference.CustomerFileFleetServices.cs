using System.CodeDom.Compiler;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference
{
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://IXVEVO.NordaVo/ManagementConsole", ConfigurationName = "ServiceReference.NordaVoCustomerManagerService")]
    public interface NordaVoCustomerManagerService
    {
        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomers", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomersResponse")]
        CustomerList[] GetAllCustomers(int roleId, bool isJAMEnabled, string custName);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomers", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomersResponse")]
        Task<CustomerList[]> GetAllCustomersAsync(int roleId, bool isJAMEnabled, string custName);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerById", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerByIdResponse")]
        NordaVoCustomerDetails GetCustomerById(string customerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerById", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerByIdResponse")]
        Task<NordaVoCustomerDetails> GetCustomerByIdAsync(string customerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomerNames", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomerNamesResponse")]
        AllCustomers[] GetAllCustomerNames();

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomerNames", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomerNamesResponse")]
        Task<AllCustomers[]> GetAllCustomerNamesAsync();

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetFleetPreferencesForCustomer", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetFleetPreferencesForCustomerResponse")]
        FleetPreferences GetFleetPreferencesForCustomer(string K2CustomerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetFleetPreferencesForCustomer", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetFleetPreferencesForCustomerResponse")]
        Task<FleetPreferences> GetFleetPreferencesForCustomerAsync(string K2CustomerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/DeleteCustomerRequestById", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/DeleteCustomerRequestByIdResponse")]
        bool DeleteCustomerRequestById(int customerId, string notes);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/DeleteCustomerRequestById", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/DeleteCustomerRequestByIdResponse")]
        Task<bool> DeleteCustomerRequestByIdAsync(int customerId, string notes);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/AddCustomer", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/AddCustomerResponse")]
        CustomerResponse AddCustomer(NordaVoCustomerDetails customerDetails, string userId, int roleId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/AddCustomer", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/AddCustomerResponse")]
        Task<CustomerResponse> AddCustomerAsync(NordaVoCustomerDetails customerDetails, string userId, int roleId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerFleetPreferences", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerFleetPreferencesResponse")]
        CustomerFleetPreferences[] GetCustomerFleetPreferences();

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerFleetPreferences", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerFleetPreferencesResponse")]
        Task<CustomerFleetPreferences[]> GetCustomerFleetPreferencesAsync();

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SaveCustomer", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SaveCustomerResponse")]
        bool SaveCustomer(Stream stream);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SaveCustomer", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SaveCustomerResponse")]
        Task<bool> SaveCustomerAsync(Stream stream);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerAttachments", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerAttachmentsResponse")]
        string[] GetCustomerAttachments(int customerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerAttachments", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerAttachmentsResponse")]
        Task<string[]> GetCustomerAttachmentsAsync(int customerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/DownloadCustomerDocument", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/DownloadCustomerDocumentResponse")]
        Stream DownloadCustomerDocument(int customerId, string filename);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/DownloadCustomerDocument", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/DownloadCustomerDocumentResponse")]
        Task<Stream> DownloadCustomerDocumentAsync(int customerId, string filename);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllConnectorsDetailforCustomer", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllConnectorsDetailforCustomerResponse")]
        JAMConnectorDetails[] GetAllConnectorsDetailforCustomer(long customerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllConnectorsDetailforCustomer", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllConnectorsDetailforCustomerResponse")]
        Task<JAMConnectorDetails[]> GetAllConnectorsDetailforCustomerAsync(long customerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetConnectorUpgradeVersions", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetConnectorUpgradeVersionsResponse")]
        UpgradeConnectorVersion[] GetConnectorUpgradeVersions();

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetConnectorUpgradeVersions", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetConnectorUpgradeVersionsResponse")]
        Task<UpgradeConnectorVersion[]> GetConnectorUpgradeVersionsAsync();

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomersByFleetPreferenceName", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomersByFleetPreferenceNameResponse")]
        CustomerListByFleetName[] GetAllCustomersByFleetPreferenceName(string preferenceName, string preferenceValue);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomersByFleetPreferenceName", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllCustomersByFleetPreferenceNameResponse")]
        Task<CustomerListByFleetName[]> GetAllCustomersByFleetPreferenceNameAsync(string preferenceName, string preferenceValue);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SaveFleetPreferences", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SaveFleetPreferencesResponse")]
        int SaveFleetPreferences(CustomerList[] customerList, CustomerFleetPreferences[] customerFleetPreferencesList, CustomerCapabilities CustomerCapabilities);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SaveFleetPreferences", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SaveFleetPreferencesResponse")]
        Task<int> SaveFleetPreferencesAsync(CustomerList[] customerList, CustomerFleetPreferences[] customerFleetPreferencesList, CustomerCapabilities CustomerCapabilities);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetJAMCustomerId", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetJAMCustomerIdResponse")]
        int GetJAMCustomerId(string customerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetJAMCustomerId", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetJAMCustomerIdResponse")]
        Task<int> GetJAMCustomerIdAsync(string customerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SetCustomerEngagementType", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SetCustomerEngagementTypeResponse")]
        CustomerEngTypeStatus SetCustomerEngagementType(int customerId, int customerEngagementTypeId, int userUniqueId, int roleId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SetCustomerEngagementType", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/SetCustomerEngagementTypeResponse")]
        Task<CustomerEngTypeStatus> SetCustomerEngagementTypeAsync(int customerId, int customerEngagementTypeId, int userUniqueId, int roleId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerFleetPreferencesDetails", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerFleetPreferencesDetailsResponse")]
        FleetPreferences GetCustomerFleetPreferencesDetails(string K2customerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerFleetPreferencesDetails", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetCustomerFleetPreferencesDetailsResponse")]
        Task<FleetPreferences> GetCustomerFleetPreferencesDetailsAsync(string K2customerId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetNotificationTypes", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetNotificationTypesResponse")]
        StringKeyValueDataContract[] GetNotificationTypes();

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetNotificationTypes", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetNotificationTypesResponse")]
        Task<StringKeyValueDataContract[]> GetNotificationTypesAsync();

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetOperationTypes", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetOperationTypesResponse")]
        StringKeyValueDataContract[] GetOperationTypes();

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetOperationTypes", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetOperationTypesResponse")]
        Task<StringKeyValueDataContract[]> GetOperationTypesAsync();

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllJAMEnbleCustomers", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllJAMEnbleCustomersResponse")]
        CustomerList[] GetAllJAMEnbleCustomers(bool isJAMEnabled);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllJAMEnbleCustomers", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoCustomerManagerService/GetAllJAMEnbleCustomersResponse")]
        Task<CustomerList[]> GetAllJAMEnbleCustomersAsync(bool isJAMEnabled);
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://IXVEVO.NordaVo/ManagementConsole", ConfigurationName = "ServiceReference.NordaVoFileTransferService")]
    public interface NordaVoFileTransferService
    {
        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFileTransferService/UploadFile", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFileTransferService/UploadFileResponse")]
        UploadFileResponse UploadFile(RemoteFileInfo request);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFileTransferService/UploadFile", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFileTransferService/UploadFileResponse")]
        Task<UploadFileResponse> UploadFileAsync(RemoteFileInfo request);
    }

    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://IXVEVO.NordaVo/ManagementConsole", ConfigurationName = "ServiceReference.NordaVoFleetManagerService")]
    public interface NordaVoFleetManagerService
    {
        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/AddFleet", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/AddFleetResponse")]
        FleetResponse AddFleet(NordaVoFleetDetails FleetDetails);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/AddFleet", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/AddFleetResponse")]
        Task<FleetResponse> AddFleetAsync(NordaVoFleetDetails FleetDetails);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/SetFleetEngagementType", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/SetFleetEngagementTypeResponse")]
        FleetEngTypeStatus SetFleetEngagementType(int DCFleetId, int fleetEngagementTypeId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/SetFleetEngagementType", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/SetFleetEngagementTypeResponse")]
        Task<FleetEngTypeStatus> SetFleetEngagementTypeAsync(int DCFleetId, int fleetEngagementTypeId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/FleetPreferencesDetails", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/FleetPreferencesDetailsResponse")]
        NordaVoFleetPreferences FleetPreferencesDetails(string fleetId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/FleetPreferencesDetails", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/FleetPreferencesDetailsResponse")]
        Task<NordaVoFleetPreferences> FleetPreferencesDetailsAsync(string fleetId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/SaveBulkFleetPreferences", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/SaveBulkFleetPreferencesResponse")]
        int SaveBulkFleetPreferences(FleetList[] FleetList, CustomerFleetPreferences[] FleetPreferencesList, FleetCapabilities FleetCapabilities);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/SaveBulkFleetPreferences", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/SaveBulkFleetPreferencesResponse")]
        Task<int> SaveBulkFleetPreferencesAsync(FleetList[] FleetList, CustomerFleetPreferences[] FleetPreferencesList, FleetCapabilities FleetCapabilities);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllFleetsByPreferenceName", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllFleetsByPreferenceNameResponse")]
        FleetListByPreferenceName[] GetAllFleetsByPreferenceName(string preferenceName, string preferenceValue);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllFleetsByPreferenceName", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllFleetsByPreferenceNameResponse")]
        Task<FleetListByPreferenceName[]> GetAllFleetsByPreferenceNameAsync(string preferenceName, string preferenceValue);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllJAMEnbleFleets", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllJAMEnbleFleetsResponse")]
        FleetList[] GetAllJAMEnbleFleets(bool isJAMEnabled);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllJAMEnbleFleets", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllJAMEnbleFleetsResponse")]
        Task<FleetList[]> GetAllJAMEnbleFleetsAsync(bool isJAMEnabled);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetFleetById", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetFleetByIdResponse")]
        NordaVoFleetDetails GetFleetById(string fleetId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetFleetById", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetFleetByIdResponse")]
        Task<NordaVoFleetDetails> GetFleetByIdAsync(string fleetId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/FleetInfo", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/FleetInfoResponse")]
        FleetInfoResponse[] FleetInfo(string opportunityId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/FleetInfo", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/FleetInfoResponse")]
        Task<FleetInfoResponse[]> FleetInfoAsync(string opportunityId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetJAMCustomer", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetJAMCustomerResponse")]
        int GetJAMCustomer(string DCFleetId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetJAMCustomer", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetJAMCustomerResponse")]
        Task<int> GetJAMCustomerAsync(string DCFleetId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllConnectorsDetailforFleet", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllConnectorsDetailforFleetResponse")]
        MgtSJAMConnectorDetails[] GetAllConnectorsDetailforFleet(long DCFleetId);

        [OperationContract(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllConnectorsDetailforFleet", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoFleetManagerService/GetAllConnectorsDetailforFleetResponse")]
        Task<MgtSJAMConnectorDetails[]> GetAllConnectorsDetailforFleetAsync(long DCFleetId);
    }
}
