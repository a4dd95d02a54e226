namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NordaVoReportServiceClient : System.ServiceModel.ClientBase<NordaVoReportService>, NordaVoReportService {
        
        public NordaVoReportServiceClient() {
        }
        
        public NordaVoReportServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NordaVoReportServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NordaVoReportServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NordaVoReportServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public StringKeyValueDataContract[] GetRegionWiseCustomerReportData() {
            return base.Channel.GetRegionWiseCustomerReportData();
        }
        
        public System.Threading.Tasks.Task<StringKeyValueDataContract[]> GetRegionWiseCustomerReportDataAsync() {
            return base.Channel.GetRegionWiseCustomerReportDataAsync();
        }
        
        public StringKeyValueDataContract[] GetAutoUpdateStatusReportData() {
            return base.Channel.GetAutoUpdateStatusReportData();
        }
        
        public System.Threading.Tasks.Task<StringKeyValueDataContract[]> GetAutoUpdateStatusReportDataAsync() {
            return base.Channel.GetAutoUpdateStatusReportDataAsync();
        }
        
        public StringKeyValueDataContract[] GetImplementationModelReportData() {
            return base.Channel.GetImplementationModelReportData();
        }
        
        public System.Threading.Tasks.Task<StringKeyValueDataContract[]> GetImplementationModelReportDataAsync() {
            return base.Channel.GetImplementationModelReportDataAsync();
        }
        
        public StringKeyValueDataContract[] GetCustomerIndustryReportData() {
            return base.Channel.GetCustomerIndustryReportData();
        }
        
        public System.Threading.Tasks.Task<StringKeyValueDataContract[]> GetCustomerIndustryReportDataAsync() {
            return base.Channel.GetCustomerIndustryReportDataAsync();
        }
        
        public StringKeyValueDataContract[] GetRegionWiseInstanceReportData() {
            return base.Channel.GetRegionWiseInstanceReportData();
        }
        
        public System.Threading.Tasks.Task<StringKeyValueDataContract[]> GetRegionWiseInstanceReportDataAsync() {
            return base.Channel.GetRegionWiseInstanceReportDataAsync();
        }
        
        public StringKeyValueDataContract[] GetToolsEnabledForCustomerData() {
            return base.Channel.GetToolsEnabledForCustomerData();
        }
        
        public System.Threading.Tasks.Task<StringKeyValueDataContract[]> GetToolsEnabledForCustomerDataAsync() {
            return base.Channel.GetToolsEnabledForCustomerDataAsync();
        }
    }
}
