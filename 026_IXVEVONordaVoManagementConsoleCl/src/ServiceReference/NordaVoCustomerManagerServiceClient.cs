namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NordaVoCustomerManagerServiceClient : System.ServiceModel.ClientBase<NordaVoCustomerManagerService>, NordaVoCustomerManagerService {
        
        public NordaVoCustomerManagerServiceClient() {

        }
        
        public NordaVoCustomerManagerServiceClient(string endpointConfigurationName) : 

                base(endpointConfigurationName) {

        }
        
        public NordaVoCustomerManagerServiceClient(string endpointConfigurationName, string remoteAddress) : 

                base(endpointConfigurationName, remoteAddress) {

        }
        
        public NordaVoCustomerManagerServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 

                base(endpointConfigurationName, remoteAddress) {

        }
        
        public NordaVoCustomerManagerServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 

                base(binding, remoteAddress) {

        }
        
        public CustomerList[] GetAllCustomers(int roleId, bool isJAMEnabled, string custName) {

            return base.Channel.GetAllCustomers(roleId, isJAMEnabled, custName);
        }
        
        public System.Threading.Tasks.Task<CustomerList[]> GetAllCustomersAsync(int roleId, bool isJAMEnabled, string custName) {

            return base.Channel.GetAllCustomersAsync(roleId, isJAMEnabled, custName);
        }
        
        public NordaVoCustomerDetails GetCustomerById(string customerId) {

            return base.Channel.GetCustomerById(customerId);
        }
        
        public System.Threading.Tasks.Task<NordaVoCustomerDetails> GetCustomerByIdAsync(string customerId) {

            return base.Channel.GetCustomerByIdAsync(customerId);
        }
        
        public AllCustomers[] GetAllCustomerNames() {

            return base.Channel.GetAllCustomerNames();
        }
        
        public System.Threading.Tasks.Task<AllCustomers[]> GetAllCustomerNamesAsync() {

            return base.Channel.GetAllCustomerNamesAsync();
        }
        
        public FleetPreferences GetFleetPreferencesForCustomer(string K2CustomerId) {

            return base.Channel.GetFleetPreferencesForCustomer(K2CustomerId);
        }
        
        public System.Threading.Tasks.Task<FleetPreferences> GetFleetPreferencesForCustomerAsync(string K2CustomerId) {
            return base.Channel.GetFleetPreferencesForCustomerAsync(K2CustomerId);
        }

        public bool DeleteCustomerRequestById(int customerId, string notes) {

            return base.Channel.DeleteCustomerRequestById(customerId, notes);
        }
        
        public System.Threading.Tasks.Task<bool> DeleteCustomerRequestByIdAsync(int customerId, string notes) {
            return base.Channel.DeleteCustomerRequestByIdAsync(customerId, notes);
        }

        
        public CustomerResponse AddCustomer(NordaVoCustomerDetails customerDetails, string userId, int roleId) {

            return base.Channel.AddCustomer(customerDetails, userId, roleId);
        }
        
        public System.Threading.Tasks.Task<CustomerResponse> AddCustomerAsync(NordaVoCustomerDetails customerDetails, string userId, int roleId) {

            return base.Channel.AddCustomerAsync(customerDetails, userId, roleId);
        }
        
        public CustomerFleetPreferences[] GetCustomerFleetPreferences() {

            return base.Channel.GetCustomerFleetPreferences();
        }
        
        public System.Threading.Tasks.Task<CustomerFleetPreferences[]> GetCustomerFleetPreferencesAsync() {
            return base.Channel.GetCustomerFleetPreferencesAsync();
        }
        
        public bool SaveCustomer(System.IO.Stream stream) {

            return base.Channel.SaveCustomer(stream);
        }
        
        public System.Threading.Tasks.Task<bool> SaveCustomerAsync(System.IO.Stream stream) {

            return base.Channel.SaveCustomerAsync(stream);
        }
        
        public string[] GetCustomerAttachments(int customerId) {

            return base.Channel.GetCustomerAttachments(customerId);
        }
        
        public System.Threading.Tasks.Task<string[]> GetCustomerAttachmentsAsync(int customerId) {

            return base.Channel.GetCustomerAttachmentsAsync(customerId);
        }
        
        public System.IO.Stream DownloadCustomerDocument(int customerId, string filename) {

            return base.Channel.DownloadCustomerDocument(customerId, filename);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> DownloadCustomerDocumentAsync(int customerId, string filename) {

            return base.Channel.DownloadCustomerDocumentAsync(customerId, filename);
        }
        
        public JAMConnectorDetails[] GetAllConnectorsDetailforCustomer(long customerId) {

            return base.Channel.GetAllConnectorsDetailforCustomer(customerId);
        }
        
        public System.Threading.Tasks.Task<JAMConnectorDetails[]> GetAllConnectorsDetailforCustomerAsync(long customerId) {

            return base.Channel.GetAllConnectorsDetailforCustomerAsync(customerId);
        }
        
        public UpgradeConnectorVersion[] GetConnectorUpgradeVersions() {

            return base.Channel.GetConnectorUpgradeVersions();
        }
        
        public System.Threading.Tasks.Task<UpgradeConnectorVersion[]> GetConnectorUpgradeVersionsAsync() {

            return base.Channel.GetConnectorUpgradeVersionsAsync();
        }


        public CustomerListByFleetName[] GetAllCustomersByFleetPreferenceName(string preferenceName, string preferenceValue) {
            return base.Channel.GetAllCustomersByFleetPreferenceName(preferenceName, preferenceValue);
        }

        public System.Threading.Tasks.Task<CustomerListByFleetName[]> GetAllCustomersByFleetPreferenceNameAsync(string preferenceName, string preferenceValue) {
            return base.Channel.GetAllCustomersByFleetPreferenceNameAsync(preferenceName, preferenceValue);
        }


        public int SaveFleetPreferences(CustomerList[] customerList, CustomerFleetPreferences[] customerFleetPreferencesList, CustomerCapabilities CustomerCapabilities) {
            return base.Channel.SaveFleetPreferences(customerList, customerFleetPreferencesList, CustomerCapabilities);
        }

        public System.Threading.Tasks.Task<int> SaveFleetPreferencesAsync(CustomerList[] customerList, CustomerFleetPreferences[] customerFleetPreferencesList, CustomerCapabilities CustomerCapabilities) {
            return base.Channel.SaveFleetPreferencesAsync(customerList, customerFleetPreferencesList, CustomerCapabilities);
        }

        public int GetJAMCustomerId(string customerId) {
            return base.Channel.GetJAMCustomerId(customerId);
        }

        public System.Threading.Tasks.Task<int> GetJAMCustomerIdAsync(string customerId) {
            return base.Channel.GetJAMCustomerIdAsync(customerId);
        }

        public CustomerEngTypeStatus SetCustomerEngagementType(int customerId, int customerEngagementTypeId, int userUniqueId, int roleId) {
            return base.Channel.SetCustomerEngagementType(customerId, customerEngagementTypeId, userUniqueId, roleId);
        }

        public System.Threading.Tasks.Task<CustomerEngTypeStatus> SetCustomerEngagementTypeAsync(int customerId, int customerEngagementTypeId, int userUniqueId, int roleId) {
            return base.Channel.SetCustomerEngagementTypeAsync(customerId, customerEngagementTypeId, userUniqueId, roleId);
        }

        public FleetPreferences GetCustomerFleetPreferencesDetails(string K2customerId) {
            return base.Channel.GetCustomerFleetPreferencesDetails(K2customerId);
        }

        public System.Threading.Tasks.Task<FleetPreferences> GetCustomerFleetPreferencesDetailsAsync(string K2customerId) {
            return base.Channel.GetCustomerFleetPreferencesDetailsAsync(K2customerId);
        }

        public StringKeyValueDataContract[] GetNotificationTypes() {
            return base.Channel.GetNotificationTypes();
        }

        public System.Threading.Tasks.Task<StringKeyValueDataContract[]> GetNotificationTypesAsync() {
            return base.Channel.GetNotificationTypesAsync();
        }

        public StringKeyValueDataContract[] GetOperationTypes() {
            return base.Channel.GetOperationTypes();
        }

        public System.Threading.Tasks.Task<StringKeyValueDataContract[]> GetOperationTypesAsync() {
            return base.Channel.GetOperationTypesAsync();
        }

        public CustomerList[] GetAllJAMEnbleCustomers(bool isJAMEnabled) {
            return base.Channel.GetAllJAMEnbleCustomers(isJAMEnabled);
        }

        public System.Threading.Tasks.Task<CustomerList[]> GetAllJAMEnbleCustomersAsync(bool isJAMEnabled) {
            return base.Channel.GetAllJAMEnbleCustomersAsync(isJAMEnabled);
        }
    }
}
