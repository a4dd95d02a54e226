namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", ConfigurationName="ServiceReference.NordaVoInstanceManagerService")]
    public interface NordaVoInstanceManagerService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetCustomerInstanceList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetCustomerInstanceListRes" +
            "ponse")]
        InstanceList[] GetCustomerInstanceList(int customerId, bool isJamCustomerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetCustomerInstanceList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetCustomerInstanceListRes" +
            "ponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.InstanceList[]> GetCustomerInstanceListAsync(int customerId, bool isJamCustomerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetUserInstanceList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetUserInstanceListResp" +
            "onse")]
        InstanceList[] GetUserInstanceList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetUserInstanceList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetUserInstanceListResp" +
            "onse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.InstanceList[]> GetUserInstanceListAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceDetail", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceDetailRes" +
            "ponse")]
        NordaVoInstanceDetail GetInstanceDetail(int instanceId, bool isConnectorId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceDetail", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceDetailRes" +
            "ponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoInstanceDetail> GetInstanceDetailAsync(int instanceId, bool isConnectorId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetServerType", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetServerTypeResp" +
            "onse")]
        StringKeyValueDataContract[] GetServerType(int instanceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetServerType", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetServerTypeResp" +
            "onse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.StringKeyValueDataContract[]> GetServerTypeAsync(int instanceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UpdateInstance", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UpdateInstanceResp" +
            "onse")]
        InstanceStatus UpdateInstance(NordaVoInstanceDetail instanceDetail);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UpdateInstance", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UpdateInstanceResp" +
            "onse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.InstanceStatus> UpdateInstanceAsync(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoInstanceDetail instanceDetail);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/DeleteInstanceRequestById", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/DeleteInstanceReque" +
            "stByIdResponse")]
        bool DeleteInstanceRequestById(int instanceId, string notes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/DeleteInstanceRequestById", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/DeleteInstanceReque" +
            "stByIdResponse")]
        System.Threading.Tasks.Task<bool> DeleteInstanceRequestByIdAsync(int instanceId, string notes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UnRegisterInstance", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UnRegisterInstanc" +
            "eResponse")]
        bool UnRegisterInstance(int instanceId, string notes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UnRegisterInstance", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UnRegisterInstanc" +
            "eResponse")]
        System.Threading.Tasks.Task<bool> UnRegisterInstanceAsync(int instanceId, string notes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetTargetedReleaseList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetTargetedRelease" +
            "ListResponse")]
        TargetedRelease[] GetTargetedReleaseList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetTargetedReleaseList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetTargetedRelease" +
            "ListResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.TargetedRelease[]> GetTargetedReleaseListAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UpdateTargetedReleaseList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UpdateTargetedReleas" +
            "eListResponse")]
        bool UpdateTargetedReleaseList(TargetedRelease[] targetedRelease);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UpdateTargetedReleaseList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/UpdateTargetedReleas" +
            "eListResponse")]
        System.Threading.Tasks.Task<bool> UpdateTargetedReleaseListAsync(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.TargetedRelease[] targetedRelease);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetDuplexExternalCommandList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetDuplexExterna" +
            "lCommandListResponse")]
        NordaVoInstanceDuplexExternalCommand[] GetDuplexExternalCommandList(int instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetDuplexExternalCommandList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetDuplexExterna" +
            "lCommandListResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoInstanceDuplexExternalCommand[]> GetDuplexExternalCommandListAsync(int instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/CreateExternalCommand", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/CreateExternalComma" +
            "ndResponse")]
        ExternalCommandStatus CreateExternalCommand(NordaVoInstanceDuplexExternalCommand nordaVoInstanceDuplexExternalCommand, int instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/CreateExternalCommand", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/CreateExternalComma" +
            "ndResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.ExternalCommandStatus> CreateExternalCommandAsync(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoInstanceDuplexExternalCommand nordaVoInstanceDuplexExternalCommand, int instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetCommandStatus", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetCommandStatusResp" +
            "onse")]
        NordaVoInstanceDuplexCommandStatus[] GetCommandStatus(int instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetCommandStatus", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetCommandStatusResp" +
            "onse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoInstanceDuplexCommandStatus[]> GetCommandStatusAsync(int instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetDiagnosisResults", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetDiagnosisResultsR" +
            "esponse")]
        StringValueDataContract GetDiagnosisResults(int instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetDiagnosisResults", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetDiagnosisResultsR" +
            "esponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.StringValueDataContract> GetDiagnosisResultsAsync(int instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllVersions", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllVersionsResp" +
            "onse")]
        ReleaseVersion[] GetAllVersions();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllVersions", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllVersionsResp" +
            "onse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.ReleaseVersion[]> GetAllVersionsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetJAMConnectorDetails", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetJAMConnectorD" +
            "etailsResponse")]
        JAMConnectorDetails GetJAMConnectorDetails(int instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetJAMConnectorDetails", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetJAMConnectorD" +
            "etailsResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.JAMConnectorDetails> GetJAMConnectorDetailsAsync(int instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/DeleteJAMConnector", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/DeleteJAMConnecto" +
            "rResponse")]
        bool DeleteJAMConnector(string notes, string instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/DeleteJAMConnector", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/DeleteJAMConnecto" +
            "rResponse")]
        System.Threading.Tasks.Task<bool> DeleteJAMConnectorAsync(string notes, string instanceId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllJAMConfigProperty", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllJAMConfigP" +
            "ropertyResponse")]
        JAMConfigNodeInfo[] GetAllJAMConfigProperty();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllJAMConfigProperty", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllJAMConfigP" +
            "ropertyResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.JAMConfigNodeInfo[]> GetAllJAMConfigPropertyAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllBundlesandDocuments", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllBundlesand" +
            "DocumentsResponse")]
        BundleList[] GetAllBundlesandDocuments(string versionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllBundlesandDocuments", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetAllBundlesand" +
            "DocumentsResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.BundleList[]> GetAllBundlesandDocumentsAsync(string versionId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetParticularBundleandDocument", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetParticularBundl" +
            "eandDocumentResponse")]
        System.IO.Stream GetParticularBundleandDocument(string release, string type, string filename);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetParticularBundleandDocument", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetParticularBundl" +
            "eandDocumentResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> GetParticularBundleandDocumentAsync(string release, string type, string filename);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetConnectorStatusDetails", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetConnectorStatus" +
            "DetailsResponse")]
        ConnectorDetails[] GetConnectorStatusDetails(JamConnectorList[] jamConnectorList, int roleId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetConnectorStatusDetails", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetConnectorStatus" +
            "DetailsResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.ConnectorDetails[]> GetConnectorStatusDetailsAsync(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.JamConnectorList[] jamConnectorList, int roleId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceId", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceIdResp" +
            "onse")]
        int GetInstanceId(string connectorId, int roleId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceId", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceIdResp" +
            "onse")]
        System.Threading.Tasks.Task<int> GetInstanceIdAsync(string connectorId, int roleId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceCommandStatus", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceComma" +
            "ndStatusResponse")]
        NordaVoInstanceDuplexCommandStatus GetInstanceCommandStatus(int InstanceCommandId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceCommandStatus", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetInstanceComma" +
            "ndStatusResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.NordaVoInstanceDuplexCommandStatus> GetInstanceCommandStatusAsync(int InstanceCommandId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetJamConfigPropertyDetails", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetJamConfigPropertyDe" +
            "tailsResponse")]
        JamConfigPropertyInfo GetJamConfigPropertyDetails(int instanceId, string jamConfigName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetJamConfigPropertyDetails", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetJamConfigPropertyDe" +
            "tailsResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.JamConfigPropertyInfo> GetJamConfigPropertyDetailsAsync(int instanceId, string jamConfigName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetFleetInstanceList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetFleetInstanceListRe" +
            "sponse")]
        FleetInstanceList[] GetFleetInstanceList(int DCFleetId, bool isJamCustomerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetFleetInstanceList", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetFleetInstanceListRe" +
            "sponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.FleetInstanceList[]> GetFleetInstanceListAsync(int DCFleetId, bool isJamCustomerId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetListConnectorStatusDetails", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetListConnectorStatus" +
            "DetailsResponse")]
        ConnectorDetailsList[] GetListConnectorStatusDetails(JamConnectorList[] JamConnectorList);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetListConnectorStatusDetails", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/GetListConnectorStatus" +
            "DetailsResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.ConnectorDetailsList[]> GetListConnectorStatusDetailsAsync(IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.JamConnectorList[] JamConnectorList);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/InstanceDetail", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/InstanceDetailRespon" +
            "se")]
        InstanceDetail InstanceDetail(int instanceId, bool isConnectorId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/InstanceDetail", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoInstanceManagerService/InstanceDetailRespon" +
            "se")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.InstanceDetail> InstanceDetailAsync(int instanceId, bool isConnectorId);
    }
}

namespace IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://IXVEVO.NordaVo/ManagementConsole", ConfigurationName="ServiceReference.NordaVoReportService")]
    public interface NordaVoReportService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetRegionWiseCustomerReportData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetRegionWiseCustomerRe" +
            "portDataResponse")]
        StringKeyValueDataContract[] GetRegionWiseCustomerReportData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetRegionWiseCustomerReportData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetRegionWiseCustomerRe" +
            "portDataResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.StringKeyValueDataContract[]> GetRegionWiseCustomerReportDataAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetAutoUpdateStatusReportData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetAutoUpdateStatusRepor" +
            "tDataResponse")]
        StringKeyValueDataContract[] GetAutoUpdateStatusReportData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetAutoUpdateStatusReportData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetAutoUpdateStatusRepor" +
            "tDataResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.StringKeyValueDataContract[]> GetAutoUpdateStatusReportDataAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetImplementationModelReportData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetImplementationModelRe" +
            "portDataResponse")]
        StringKeyValueDataContract[] GetImplementationModelReportData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetImplementationModelReportData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetImplementationModelRe" +
            "portDataResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.StringKeyValueDataContract[]> GetImplementationModelReportDataAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetCustomerIndustryReportData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetCustomerIndustryRepor" +
            "tDataResponse")]
        StringKeyValueDataContract[] GetCustomerIndustryReportData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetCustomerIndustryReportData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetCustomerIndustryRepor" +
            "tDataResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.StringKeyValueDataContract[]> GetCustomerIndustryReportDataAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetRegionWiseInstanceReportData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetRegionWiseInstanceRe" +
            "portDataResponse")]
        StringKeyValueDataContract[] GetRegionWiseInstanceReportData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetRegionWiseInstanceReportData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetRegionWiseInstanceRe" +
            "portDataResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.StringKeyValueDataContract[]> GetRegionWiseInstanceReportDataAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetToolsEnabledForCustomerData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetToolsEnabledForCus" +
            "tomerDataResponse")]
        StringKeyValueDataContract[] GetToolsEnabledForCustomerData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetToolsEnabledForCustomerData", ReplyAction="http://IXVEVO.NordaVo/ManagementConsole/NordaVoReportService/GetToolsEnabledForCus" +
            "tomerDataResponse")]
        System.Threading.Tasks.Task<IXVEVO.NordaVo.ManagementConsole.Client.Controller.ServiceReference.StringKeyValueDataContract[]> GetToolsEnabledForCustomerDataAsync();
    }
}
