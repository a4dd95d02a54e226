namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NordaVoUserManagerServiceClient : System.ServiceModel.ClientBase<NordaVoUserManagerService>, NordaVoUserManagerService {
        
        public NordaVoUserManagerServiceClient() {
        }
        
        public NordaVoUserManagerServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NordaVoUserManagerServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public NordaVoUserManagerServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NordaVoUserManagerServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public User[] GetOpsAndAdminUsers() {
            return base.Channel.GetOpsAndAdminUsers();
        }
        
        public System.Threading.Tasks.Task<User[]> GetOpsAndAdminUsersAsync() {
            return base.Channel.GetOpsAndAdminUsersAsync();
        }
        
        public User[] GetAllUserOtherthanAdmins() {
            return base.Channel.GetAllUserOtherthanAdmins();
        }
        
        public System.Threading.Tasks.Task<User[]> GetAllUserOtherthanAdminsAsync() {
            return base.Channel.GetAllUserOtherthanAdminsAsync();
        }
        
        public User[] GetAllUsers() {
            return base.Channel.GetAllUsers();
        }
        
        public System.Threading.Tasks.Task<User[]> GetAllUsersAsync() {
            return base.Channel.GetAllUsersAsync();
        }

        public User GetUsersByUserId(int userId) {
            return base.Channel.GetUsersByUserId(userId);
        }
        
        public System.Threading.Tasks.Task<User> GetUsersByUserIdAsync(int userId) {
            return base.Channel.GetUsersByUserIdAsync(userId);
        }
        
        public User[] GetAllCAofCustomer(int customerId) {
            return base.Channel.GetAllCAofCustomer(customerId);
        }
        
        public System.Threading.Tasks.Task<User[]> GetAllCAofCustomerAsync(int customerId) {
            return base.Channel.GetAllCAofCustomerAsync(customerId);
        }
        
        public User[] GetAllCOofCustomer(int customerId) {
            return base.Channel.GetAllCOofCustomer(customerId);
        }
        
        public System.Threading.Tasks.Task<User[]> GetAllCOofCustomerAsync(int customerId) {
            return base.Channel.GetAllCOofCustomerAsync(customerId);
        }
        
        public bool AddUser(User user) {
            return base.Channel.AddUser(user);
        }
        
        public System.Threading.Tasks.Task<bool> AddUserAsync(User user) {
            return base.Channel.AddUserAsync(user);
        }
        
        public CurrentUser ValidateUser(string emailId, string empId) {
            return base.Channel.ValidateUser(emailId, empId);
        }
        
        public System.Threading.Tasks.Task<CurrentUser> ValidateUserAsync(string emailId, string empId) {
            return base.Channel.ValidateUserAsync(emailId, empId);
        }
        
        public CurrentUser ValidateAppUser(string appUser, string appPwd, string emailId, string empId, bool refresh) {
            return base.Channel.ValidateAppUser(appUser, appPwd, emailId, empId, refresh);
        }
        
        public System.Threading.Tasks.Task<CurrentUser> ValidateAppUserAsync(string appUser, string appPwd, string emailId, string empId, bool refresh) {
            return base.Channel.ValidateAppUserAsync(appUser, appPwd, emailId, empId, refresh);
        }
        
        public string ValidateApp(string appUser, string appPwd) {
            return base.Channel.ValidateApp(appUser, appPwd);
        }
        
        public System.Threading.Tasks.Task<string> ValidateAppAsync(string appUser, string appPwd) {
            return base.Channel.ValidateAppAsync(appUser, appPwd);
        }
        
        public CurrentUser ValidateDCUser(bool refresh) {
            return base.Channel.ValidateDCUser(refresh);
        }
        
        public System.Threading.Tasks.Task<CurrentUser> ValidateDCUserAsync(bool refresh) {
            return base.Channel.ValidateDCUserAsync(refresh);
        }
        
        public CurrentUser UserAuthentication(string appUser, string appPwd, string emailId, string empId, bool refresh) {
            return base.Channel.UserAuthentication(appUser, appPwd, emailId, empId, refresh);
        }
        
        public System.Threading.Tasks.Task<CurrentUser> UserAuthenticationAsync(string appUser, string appPwd, string emailId, string empId, bool refresh) {
            return base.Channel.UserAuthenticationAsync(appUser, appPwd, emailId, empId, refresh);
        }
        
        public UserDetails UserValidation(string appUser, string appPwd, string emailId, string empId, bool refresh) {
            return base.Channel.UserValidation(appUser, appPwd, emailId, empId, refresh);
        }
        
        public System.Threading.Tasks.Task<UserDetails> UserValidationAsync(string appUser, string appPwd, string emailId, string empId, bool refresh) {
            return base.Channel.UserValidationAsync(appUser, appPwd, emailId, empId, refresh);
        }

        public AccountUsers DelegateAccountUsers(AccountUsersRequest request) {
            return base.Channel.DelegateAccountUsers(request);
        }
        
        public System.Threading.Tasks.Task<AccountUsers> DelegateAccountUsersAsync(AccountUsersRequest request) {
            return base.Channel.DelegateAccountUsersAsync(request);
        }
        
        public StratusResponse DeleteDelegateAccountUsers(string fleetId, string userResourceId) {
            return base.Channel.DeleteDelegateAccountUsers(fleetId, userResourceId);
        }
        
        public System.Threading.Tasks.Task<StratusResponse> DeleteDelegateAccountUsersAsync(string fleetId, string userResourceId) {
            return base.Channel.DeleteDelegateAccountUsersAsync(fleetId, userResourceId);
        }
        
        public StratusResponse AddDelegateAccountUsers(string fleetId, string userEmailid) {
            return base.Channel.AddDelegateAccountUsers(fleetId, userEmailid);
        }
        
        public System.Threading.Tasks.Task<StratusResponse> AddDelegateAccountUsersAsync(string fleetId, string userEmailid) {
            return base.Channel.AddDelegateAccountUsersAsync(fleetId, userEmailid);
        }
    }
}
