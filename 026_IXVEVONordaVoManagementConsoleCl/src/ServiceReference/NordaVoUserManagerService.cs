namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", ConfigurationName="ServiceReference.NordaVoUserManagerService")]
    public interface NordaVoUserManagerService
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetOpsAndAdminUsers", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetOpsAndAdminUsersRespo" +
            "nse")]
        User[] GetOpsAndAdminUsers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetOpsAndAdminUsers", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetOpsAndAdminUsersRespo" +
            "nse")]
        System.Threading.Tasks.Task<User[]> GetOpsAndAdminUsersAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllUserOtherthanAdmin" +
            "s", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllUserOtherthanAdminsRespon" +
            "se")]
        User[] GetAllUserOtherthanAdmins();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllUserOtherthanAdmin" +
            "s", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllUserOtherthanAdminsRespon" +
            "se")]
        System.Threading.Tasks.Task<User[]> GetAllUserOtherthanAdminsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllUsers", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllUsersResponse")]
        User[] GetAllUsers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllUsers", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllUsersResponse")]
        System.Threading.Tasks.Task<User[]> GetAllUsersAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetUsersByUserId", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetUsersByUserIdResp" +
            "onse")]
        User GetUsersByUserId(int userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetUsersByUserId", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetUsersByUserIdResp" +
            "onse")]
        System.Threading.Tasks.Task<User> GetUsersByUserIdAsync(int userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllCAofCustomer", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllCAofCustomerResp" +
            "onse")]
        User[] GetAllCAofCustomer(int customerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllCAofCustomer", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllCAofCustomerResp" +
            "onse")]
        System.Threading.Tasks.Task<User[]> GetAllCAofCustomerAsync(int customerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllCOofCustomer", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllCOofCustomerResp" +
            "onse")]
        User[] GetAllCOofCustomer(int customerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllCOofCustomer", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/GetAllCOofCustomerResp" +
            "onse")]
        System.Threading.Tasks.Task<User[]> GetAllCOofCustomerAsync(int customerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/AddUser", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/AddUserResponse")]
        bool AddUser(User user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/AddUser", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/AddUserResponse")]
        System.Threading.Tasks.Task<bool> AddUserAsync(User user);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateUser", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateUserResponse")]
        CurrentUser ValidateUser(string emailId, string empId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateUser", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateUserResponse")]
        System.Threading.Tasks.Task<CurrentUser> ValidateUserAsync(string emailId, string empId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateAppUser", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateAppUserRespo" +
            "nse")]
        CurrentUser ValidateAppUser(string appUser, string appPwd, string emailId, string empId, bool refresh);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateAppUser", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateAppUserRespo" +
            "nse")]
        System.Threading.Tasks.Task<CurrentUser> ValidateAppUserAsync(string appUser, string appPwd, string emailId, string empId, bool refresh);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateApp", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateAppResponse")]
        string ValidateApp(string appUser, string appPwd);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateApp", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateAppResponse")]
        System.Threading.Tasks.Task<string> ValidateAppAsync(string appUser, string appPwd);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateDCUser", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateDCUserRespo" +
            "nse")]
        CurrentUser ValidateDCUser(bool refresh);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateDCUser", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/ValidateDCUserRespo" +
            "nse")]
        System.Threading.Tasks.Task<CurrentUser> ValidateDCUserAsync(bool refresh);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/UserAuthentication", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/UserAuthenticationR" +
            "esponse")]
        CurrentUser UserAuthentication(string appUser, string appPwd, string emailId, string empId, bool refresh);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/UserAuthentication", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/UserAuthenticationR" +
            "esponse")]
        System.Threading.Tasks.Task<CurrentUser> UserAuthenticationAsync(string appUser, string appPwd, string emailId, string empId, bool refresh);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/UserValidation", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/UserValidationRespon" +
            "se")]
        UserDetails UserValidation(string appUser, string appPwd, string emailId, string empId, bool refresh);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/UserValidation", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/UserValidationRespon" +
            "se")]
        System.Threading.Tasks.Task<UserDetails> UserValidationAsync(string appUser, string appPwd, string emailId, string empId, bool refresh);

        [System.ServiceModel.OperationContractAttribute(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/DelegateAccountUsers", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/DelegateAccountUsersResponse")]
        AccountUsers DelegateAccountUsers(AccountUsersRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/DelegateAccountUsers", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/DelegateAccountUsersResponse")]
        System.Threading.Tasks.Task<AccountUsers> DelegateAccountUsersAsync(AccountUsersRequest request);

        [System.ServiceModel.OperationContractAttribute(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/DeleteDelegateAccountUsers", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/DeleteDelegateAccountUsersResponse")]
        StratusResponse DeleteDelegateAccountUsers(string fleetId, string userResourceId);

        [System.ServiceModel.OperationContractAttribute(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/DeleteDelegateAccountUsers", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/DeleteDelegateAccountUsersResponse")]
        System.Threading.Tasks.Task<StratusResponse> DeleteDelegateAccountUsersAsync(string fleetId, string userResourceId);

        [System.ServiceModel.OperationContractAttribute(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/AddDelegateAccountUsers", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/AddDelegateAccountUsersResponse")]
        StratusResponse AddDelegateAccountUsers(string fleetId, string userEmailid);

        [System.ServiceModel.OperationContractAttribute(Action = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/AddDelegateAccountUsers", ReplyAction = "http://IXVEVO.NordaVo/ManagementConsole/NordaVoUserManagerService/AddDelegateAccountUsersResponse")]
        System.Threading.Tasks.Task<StratusResponse> AddDelegateAccountUsersAsync(string fleetId, string userEmailid);
    }
}
