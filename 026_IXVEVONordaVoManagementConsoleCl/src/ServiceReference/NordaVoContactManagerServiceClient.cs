namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NordaVoContactManagerServiceClient : System.ServiceModel.ClientBase<NordaVoContactManagerService>, NordaVoContactManagerService {
        
        public NordaVoContactManagerServiceClient() {
        }
        
        public NordaVoContactManagerServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NordaVoContactManagerServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public NordaVoContactManagerServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NordaVoContactManagerServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public Contact[] GetAllContacts() {
            return base.Channel.GetAllContacts();
        }
        
        public System.Threading.Tasks.Task<Contact[]> GetAllContactsAsync() {
            return base.Channel.GetAllContactsAsync();
        }

        public bool AddContact(Contact contact) {
            return base.Channel.AddContact(contact);
        }
        
        public System.Threading.Tasks.Task<bool> AddContactAsync(Contact contact) {
            return base.Channel.AddContactAsync(contact);
        }

        public Contact GetContactsByContactId(int contactId) {
            return base.Channel.GetContactsByContactId(contactId);
        }
        
        public System.Threading.Tasks.Task<Contact> GetContactsByContactIdAsync(int contactId) {
            return base.Channel.GetContactsByContactIdAsync(contactId);
        }
    }
}
