namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NordaVoInstanceManagerServiceClient : System.ServiceModel.ClientBase<NordaVoInstanceManagerService>, NordaVoInstanceManagerService {
        
        public NordaVoInstanceManagerServiceClient() {
        }
        
        public NordaVoInstanceManagerServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NordaVoInstanceManagerServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public NordaVoInstanceManagerServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NordaVoInstanceManagerServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public InstanceList[] GetCustomerInstanceList(int customerId, bool isJamCustomerId) {
            return base.Channel.GetCustomerInstanceList(customerId, isJamCustomerId);
        }
        
        public System.Threading.Tasks.Task<InstanceList[]> GetCustomerInstanceListAsync(int customerId, bool isJamCustomerId) {
            return base.Channel.GetCustomerInstanceListAsync(customerId, isJamCustomerId);
        }
        
        public InstanceList[] GetUserInstanceList() {
            return base.Channel.GetUserInstanceList();
        }
        
        public System.Threading.Tasks.Task<InstanceList[]> GetUserInstanceListAsync() {
            return base.Channel.GetUserInstanceListAsync();
        }
        
        public NordaVoInstanceDetail GetInstanceDetail(int instanceId, bool isConnectorId) {
            return base.Channel.GetInstanceDetail(instanceId, isConnectorId);
        }
        
        public System.Threading.Tasks.Task<NordaVoInstanceDetail> GetInstanceDetailAsync(int instanceId, bool isConnectorId) {
            return base.Channel.GetInstanceDetailAsync(instanceId, isConnectorId);
        }
        
        public StringKeyValueDataContract[] GetServerType(int instanceid) {
            return base.Channel.GetServerType(instanceid);
        }
        
        public System.Threading.Tasks.Task<StringKeyValueDataContract[]> GetServerTypeAsync(int instanceid) {
            return base.Channel.GetServerTypeAsync(instanceid);
        }
        
        public InstanceStatus UpdateInstance(NordaVoInstanceDetail instanceDetail) {
            return base.Channel.UpdateInstance(instanceDetail);
        }
        
        public System.Threading.Tasks.Task<InstanceStatus> UpdateInstanceAsync(NordaVoInstanceDetail instanceDetail) {
            return base.Channel.UpdateInstanceAsync(instanceDetail);
        }
        
        public bool DeleteInstanceRequestById(int instanceId, string notes) {
            return base.Channel.DeleteInstanceRequestById(instanceId, notes);
        }
        
        public System.Threading.Tasks.Task<bool> DeleteInstanceRequestByIdAsync(int instanceId, string notes) {
            return base.Channel.DeleteInstanceRequestByIdAsync(instanceId, notes);
        }
        
        public bool UnRegisterInstance(int instanceId, string notes) {
            return base.Channel.UnRegisterInstance(instanceId, notes);
        }
        
        public System.Threading.Tasks.Task<bool> UnRegisterInstanceAsync(int instanceId, string notes) {
            return base.Channel.UnRegisterInstanceAsync(instanceId, notes);
        }
        
        public TargetedRelease[] GetTargetedReleaseList() {
            return base.Channel.GetTargetedReleaseList();
        }
        
        public System.Threading.Tasks.Task<TargetedRelease[]> GetTargetedReleaseListAsync() {
            return base.Channel.GetTargetedReleaseListAsync();
        }
        
        public bool UpdateTargetedReleaseList(TargetedRelease[] targetedRelease) {
            return base.Channel.UpdateTargetedReleaseList(targetedRelease);
        }
        
        public System.Threading.Tasks.Task<bool> UpdateTargetedReleaseListAsync(TargetedRelease[] targetedRelease) {
            return base.Channel.UpdateTargetedReleaseListAsync(targetedRelease);
        }
        
        public NordaVoInstanceDuplexExternalCommand[] GetDuplexExternalCommandList(int instanceId) {
            return base.Channel.GetDuplexExternalCommandList(instanceId);
        }
        
        public System.Threading.Tasks.Task<NordaVoInstanceDuplexExternalCommand[]> GetDuplexExternalCommandListAsync(int instanceId) {
            return base.Channel.GetDuplexExternalCommandListAsync(instanceId);
        }
        
        public ExternalCommandStatus CreateExternalCommand(NordaVoInstanceDuplexExternalCommand nordaVoInstanceDuplexExternalCommand, int instanceId) {
            return base.Channel.CreateExternalCommand(nordaVoInstanceDuplexExternalCommand, instanceId);
        }
        
        public System.Threading.Tasks.Task<ExternalCommandStatus> CreateExternalCommandAsync(NordaVoInstanceDuplexExternalCommand nordaVoInstanceDuplexExternalCommand, int instanceId) {
            return base.Channel.CreateExternalCommandAsync(nordaVoInstanceDuplexExternalCommand, instanceId);
        }

        public NordaVoInstanceDuplexCommandStatus[] GetCommandStatus(int instanceId) {
            return base.Channel.GetCommandStatus(instanceId);
        }
        
        public System.Threading.Tasks.Task<NordaVoInstanceDuplexCommandStatus[]> GetCommandStatusAsync(int instanceId) {
            return base.Channel.GetCommandStatusAsync(instanceId);
        }

        public StringValueDataContract GetDiagnosisResults(int instanceId) {
            return base.Channel.GetDiagnosisResults(instanceId);
        }
        
        public System.Threading.Tasks.Task<StringValueDataContract> GetDiagnosisResultsAsync(int instanceId) {
            return base.Channel.GetDiagnosisResultsAsync(instanceId);
        }
        
        public ReleaseVersion[] GetAllVersions() {
            return base.Channel.GetAllVersions();
        }
        
        public System.Threading.Tasks.Task<ReleaseVersion[]> GetAllVersionsAsync() {
            return base.Channel.GetAllVersionsAsync();
        }
        
        public JAMConnectorDetails GetJAMConnectorDetails(int instanceId) {
            return base.Channel.GetJAMConnectorDetails(instanceId);
        }
        
        public System.Threading.Tasks.Task<JAMConnectorDetails> GetJAMConnectorDetailsAsync(int instanceId) {
            return base.Channel.GetJAMConnectorDetailsAsync(instanceId);
        }

        public bool DeleteJAMConnector(string notes, string instanceId) {
            return base.Channel.DeleteJAMConnector(notes, instanceId);
        }
        
        public System.Threading.Tasks.Task<bool> DeleteJAMConnectorAsync(string notes, string instanceId) {
            return base.Channel.DeleteJAMConnectorAsync(notes, instanceId);
        }
        
        public JAMConfigNodeInfo[] GetAllJAMConfigProperty() {
            return base.Channel.GetAllJAMConfigProperty();
        }
        
        public System.Threading.Tasks.Task<JAMConfigNodeInfo[]> GetAllJAMConfigPropertyAsync() {
            return base.Channel.GetAllJAMConfigPropertyAsync();
        }
        
        public BundleList[] GetAllBundlesandDocuments(string versionId) {
            return base.Channel.GetAllBundlesandDocuments(versionId);
        }
        
        public System.Threading.Tasks.Task<BundleList[]> GetAllBundlesandDocumentsAsync(string versionId) {
            return base.Channel.GetAllBundlesandDocumentsAsync(versionId);
        }
        
        public System.IO.Stream GetParticularBundleandDocument(string release, string type, string filename) {
            return base.Channel.GetParticularBundleandDocument(release, type, filename);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> GetParticularBundleandDocumentAsync(string release, string type, string filename) {
            return base.Channel.GetParticularBundleandDocumentAsync(release, type, filename);
        }
        
        public ConnectorDetails[] GetConnectorStatusDetails(JamConnectorList[] jamConnectorList, int roleId) {
            return base.Channel.GetConnectorStatusDetails(jamConnectorList, roleId);
        }
        
        public System.Threading.Tasks.Task<ConnectorDetails[]> GetConnectorStatusDetailsAsync(JamConnectorList[] jamConnectorList, int roleId) {
            return base.Channel.GetConnectorStatusDetailsAsync(jamConnectorList, roleId);
        }

        public int GetInstanceId(string connectorId, int roleId) {
            return base.Channel.GetInstanceId(connectorId, roleId);
        }
        
        public System.Threading.Tasks.Task<int> GetInstanceIdAsync(string connectorId, int roleId) {
            return base.Channel.GetInstanceIdAsync(connectorId, roleId);
        }

        public NordaVoInstanceDuplexCommandStatus GetInstanceCommandStatus(int InstanceCommandId) {
            return base.Channel.GetInstanceCommandStatus(InstanceCommandId);
        }

        public System.Threading.Tasks.Task<NordaVoInstanceDuplexCommandStatus> GetInstanceCommandStatusAsync(int InstanceCommandId) {
            return base.Channel.GetInstanceCommandStatusAsync(InstanceCommandId);
        }


        public JamConfigPropertyInfo GetJamConfigPropertyDetails(int instanceId, string jamConfigName) {
            return base.Channel.GetJamConfigPropertyDetails(instanceId, jamConfigName);
        }        

        public System.Threading.Tasks.Task<JamConfigPropertyInfo> GetJamConfigPropertyDetailsAsync(int instanceId, string jamConfigName) {
            return base.Channel.GetJamConfigPropertyDetailsAsync(instanceId, jamConfigName);
        }


        public FleetInstanceList[] GetFleetInstanceList(int DCFleetId, bool isJamCustomerId) {
            return base.Channel.GetFleetInstanceList(DCFleetId, isJamCustomerId);
        }

        public System.Threading.Tasks.Task<FleetInstanceList[]> GetFleetInstanceListAsync(int DCFleetId, bool isJamCustomerId) {
            return base.Channel.GetFleetInstanceListAsync(DCFleetId, isJamCustomerId);
        }


        public ConnectorDetailsList[] GetListConnectorStatusDetails(JamConnectorList[] JamConnectorList) {
            return base.Channel.GetListConnectorStatusDetails(JamConnectorList);
        }

        public System.Threading.Tasks.Task<ConnectorDetailsList[]> GetListConnectorStatusDetailsAsync(JamConnectorList[] JamConnectorList) {
            return base.Channel.GetListConnectorStatusDetailsAsync(JamConnectorList);
        }

        public InstanceDetail InstanceDetail(int instanceId, bool isConnectorId) {
            return base.Channel.InstanceDetail(instanceId, isConnectorId);
        }
        
        public System.Threading.Tasks.Task<InstanceDetail> InstanceDetailAsync(int instanceId, bool isConnectorId) {
            return base.Channel.InstanceDetailAsync(instanceId, isConnectorId);
        }        
    }
}
