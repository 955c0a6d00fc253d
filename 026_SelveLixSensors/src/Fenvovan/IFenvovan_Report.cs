namespace SelveLix.Sensors.Fenvovan {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Fenvovan.IFenvovan_Report")]
    public interface IFenvovan_Report {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFenvovan_Report/Submit", ReplyAction="http://tempuri.org/IFenvovan_Report/SubmitResponse")]
        SelveLix.Sensors.Fenvovan.SubmitResponse Submit(SelveLix.Sensors.Fenvovan.SubmitRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFenvovan_Report/Submit", ReplyAction="http://tempuri.org/IFenvovan_Report/SubmitResponse")]
        System.IAsyncResult BeginSubmit(SelveLix.Sensors.Fenvovan.SubmitRequest request, System.AsyncCallback callback, object asyncState);
        
        SelveLix.Sensors.Fenvovan.SubmitResponse EndSubmit(System.IAsyncResult result);
    }
}
