namespace SelveLix.Sensors.Fenvovan {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Fenvovan.IFenvovan_Query")]
    public interface IFenvovan_Query {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFenvovan_Query/GetStatus", ReplyAction="http://tempuri.org/IFenvovan_Query/GetStatusResponse")]
        SelveLix.Sensors.Fenvovan.GetStatusResponse GetStatus(SelveLix.Sensors.Fenvovan.GetStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFenvovan_Query/GetStatus", ReplyAction="http://tempuri.org/IFenvovan_Query/GetStatusResponse")]
        System.IAsyncResult BeginGetStatus(SelveLix.Sensors.Fenvovan.GetStatusRequest request, System.AsyncCallback callback, object asyncState);
        
        SelveLix.Sensors.Fenvovan.GetStatusResponse EndGetStatus(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFenvovan_Query/GetReadingsSince", ReplyAction="http://tempuri.org/IFenvovan_Query/GetReadingsSinceResponse")]
        SelveLix.Sensors.Fenvovan.GetReadingsSinceResponse GetReadingsSince(SelveLix.Sensors.Fenvovan.GetReadingsSinceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFenvovan_Query/GetReadingsSince", ReplyAction="http://tempuri.org/IFenvovan_Query/GetReadingsSinceResponse")]
        System.IAsyncResult BeginGetReadingsSince(SelveLix.Sensors.Fenvovan.GetReadingsSinceRequest request, System.AsyncCallback callback, object asyncState);
        
        SelveLix.Sensors.Fenvovan.GetReadingsSinceResponse EndGetReadingsSince(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFenvovan_Query/GetReadingsInRange", ReplyAction="http://tempuri.org/IFenvovan_Query/GetReadingsInRangeResponse")]
        SelveLix.Sensors.Fenvovan.GetReadingsInRangeResponse GetReadingsInRange(SelveLix.Sensors.Fenvovan.GetReadingsInRangeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFenvovan_Query/GetReadingsInRange", ReplyAction="http://tempuri.org/IFenvovan_Query/GetReadingsInRangeResponse")]
        System.IAsyncResult BeginGetReadingsInRange(SelveLix.Sensors.Fenvovan.GetReadingsInRangeRequest request, System.AsyncCallback callback, object asyncState);
        
        SelveLix.Sensors.Fenvovan.GetReadingsInRangeResponse EndGetReadingsInRange(System.IAsyncResult result);
    }
}
