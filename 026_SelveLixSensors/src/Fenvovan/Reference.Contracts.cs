#pragma warning disable 1591

// The other half of the generated Reference.cs: the data contracts, the Get/Submit messages and the report client.
namespace SelveLix.Sensors.Fenvovan {
    using System.Runtime.Serialization;

    [System.Runtime.Serialization.DataContractAttribute(Name="QueryMessage", Namespace="http://schemas.datacontract.org/2004/07/Fenvovan")]
    public class QueryMessage {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal DeviceID { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string APIKey { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public SelveLix.Sensors.Fenvovan.QueryParameters Parameters { get; set; }
    }

    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="QueryParameters", Namespace="http://schemas.datacontract.org/2004/07/Fenvovan", ItemName="Parameter", KeyName="Name", ValueName="Value")]
    public class QueryParameters : System.Collections.Generic.Dictionary<string, string> {
    }

    [System.Runtime.Serialization.DataContractAttribute(Name="DeviceStatus", Namespace="http://schemas.datacontract.org/2004/07/Fenvovan")]
    public class DeviceStatus {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DateChecked { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string State { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Value { get; set; }
    }

    [System.Runtime.Serialization.DataContractAttribute(Name="Identifier", Namespace="http://schemas.datacontract.org/2004/07/Fenvovan")]
    public class Identifier {
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string APIKey { get; set; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetStatus", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetStatusRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public SelveLix.Sensors.Fenvovan.QueryMessage message;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetStatusResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetStatusResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public SelveLix.Sensors.Fenvovan.DeviceStatus GetStatusResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetReadingsSince", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetReadingsSinceRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public SelveLix.Sensors.Fenvovan.QueryMessage message;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetReadingsSinceResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetReadingsSinceResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Collections.Generic.Dictionary<System.DateTime, SelveLix.Sensors.Fenvovan.DeviceStatus> GetReadingsSinceResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="Submit", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class SubmitRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public SelveLix.Sensors.Fenvovan.QueryMessage message;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="SubmitResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class SubmitResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public SelveLix.Sensors.Fenvovan.DeviceStatus SubmitResult;
    }

    public class Fenvovan_ReportClient : System.ServiceModel.ClientBase<SelveLix.Sensors.Fenvovan.IFenvovan_Report>, SelveLix.Sensors.Fenvovan.IFenvovan_Report {

        public Fenvovan_ReportClient() {
        }

        public Fenvovan_ReportClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public SelveLix.Sensors.Fenvovan.SubmitResponse Submit(SelveLix.Sensors.Fenvovan.SubmitRequest request) {
            return base.Channel.Submit(request);
        }

        public System.IAsyncResult BeginSubmit(SelveLix.Sensors.Fenvovan.SubmitRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginSubmit(request, callback, asyncState);
        }

        public SelveLix.Sensors.Fenvovan.SubmitResponse EndSubmit(System.IAsyncResult result) {
            return base.Channel.EndSubmit(result);
        }
    }
}

#pragma warning restore 1591
