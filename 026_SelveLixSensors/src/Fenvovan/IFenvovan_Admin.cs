namespace SelveLix.Sensors.Fenvovan {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Fenvovan.IFenvovan_Admin")]
    public interface IFenvovan_Admin {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFenvovan_Admin/IsRegistered", ReplyAction="http://tempuri.org/IFenvovan_Admin/IsRegisteredResponse")]
        SelveLix.Sensors.Fenvovan.IsRegisteredResponse IsRegistered(SelveLix.Sensors.Fenvovan.IsRegisteredRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFenvovan_Admin/IsRegistered", ReplyAction="http://tempuri.org/IFenvovan_Admin/IsRegisteredResponse")]
        System.IAsyncResult BeginIsRegistered(SelveLix.Sensors.Fenvovan.IsRegisteredRequest request, System.AsyncCallback callback, object asyncState);
        
        SelveLix.Sensors.Fenvovan.IsRegisteredResponse EndIsRegistered(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFenvovan_Admin/RetrieveAPIKey", ReplyAction="http://tempuri.org/IFenvovan_Admin/RetrieveAPIKeyResponse")]
        SelveLix.Sensors.Fenvovan.RetrieveAPIKeyResponse RetrieveAPIKey(SelveLix.Sensors.Fenvovan.RetrieveAPIKeyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFenvovan_Admin/RetrieveAPIKey", ReplyAction="http://tempuri.org/IFenvovan_Admin/RetrieveAPIKeyResponse")]
        System.IAsyncResult BeginRetrieveAPIKey(SelveLix.Sensors.Fenvovan.RetrieveAPIKeyRequest request, System.AsyncCallback callback, object asyncState);
        
        SelveLix.Sensors.Fenvovan.RetrieveAPIKeyResponse EndRetrieveAPIKey(System.IAsyncResult result);
    }
}
