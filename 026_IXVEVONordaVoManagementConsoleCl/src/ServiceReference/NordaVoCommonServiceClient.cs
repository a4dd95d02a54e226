namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NordaVoCommonServiceClient : System.ServiceModel.ClientBase<NordaVoCommonService>, NordaVoCommonService {
        
        public NordaVoCommonServiceClient() {
        }
        
        public NordaVoCommonServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NordaVoCommonServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public NordaVoCommonServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NordaVoCommonServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public GeoRegion[] GetAllGeoRegionList() {
            return base.Channel.GetAllGeoRegionList();
        }
        
        public System.Threading.Tasks.Task<GeoRegion[]> GetAllGeoRegionListAsync() {
            return base.Channel.GetAllGeoRegionListAsync();
        }
        
        public ServiceProvider[] GetAllServiceProviderList() {
            return base.Channel.GetAllServiceProviderList();
        }
        
        public System.Threading.Tasks.Task<ServiceProvider[]> GetAllServiceProviderListAsync() {
            return base.Channel.GetAllServiceProviderListAsync();
        }
        
        public Country[] GetAllCountryListForGeoRegion(int geoRegionId) {
            return base.Channel.GetAllCountryListForGeoRegion(geoRegionId);
        }
        
        public System.Threading.Tasks.Task<Country[]> GetAllCountryListForGeoRegionAsync(int geoRegionId) {
            return base.Channel.GetAllCountryListForGeoRegionAsync(geoRegionId);
        }
        
        public Region[] GetAllRegionListForCountry(int countryId) {
            return base.Channel.GetAllRegionListForCountry(countryId);
        }
        
        public System.Threading.Tasks.Task<Region[]> GetAllRegionListForCountryAsync(int countryId) {
            return base.Channel.GetAllRegionListForCountryAsync(countryId);
        }
    }
}
