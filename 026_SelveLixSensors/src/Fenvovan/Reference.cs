#pragma warning disable 1591

namespace SelveLix.Sensors.Fenvovan {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetReadingsInRange", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetReadingsInRangeRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public SelveLix.Sensors.Fenvovan.QueryMessage message;

        public GetReadingsInRangeRequest() {
        }

        public GetReadingsInRangeRequest(SelveLix.Sensors.Fenvovan.QueryMessage message) {
            this.message = message;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetReadingsInRangeResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class GetReadingsInRangeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public System.Collections.Generic.Dictionary<System.DateTime, SelveLix.Sensors.Fenvovan.DeviceStatus> GetReadingsInRangeResult;
        
        public GetReadingsInRangeResponse() {
        }
        
        public GetReadingsInRangeResponse(System.Collections.Generic.Dictionary<System.DateTime, SelveLix.Sensors.Fenvovan.DeviceStatus> GetReadingsInRangeResult) {
            this.GetReadingsInRangeResult = GetReadingsInRangeResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GetStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SelveLix.Sensors.Fenvovan.GetStatusResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SelveLix.Sensors.Fenvovan.GetStatusResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GetReadingsSinceCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetReadingsSinceCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SelveLix.Sensors.Fenvovan.GetReadingsSinceResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SelveLix.Sensors.Fenvovan.GetReadingsSinceResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GetReadingsInRangeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetReadingsInRangeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SelveLix.Sensors.Fenvovan.GetReadingsInRangeResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SelveLix.Sensors.Fenvovan.GetReadingsInRangeResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Fenvovan_QueryClient : System.ServiceModel.ClientBase<SelveLix.Sensors.Fenvovan.IFenvovan_Query>, SelveLix.Sensors.Fenvovan.IFenvovan_Query {
        
        private BeginOperationDelegate onBeginGetStatusDelegate;
        
        private EndOperationDelegate onEndGetStatusDelegate;
        
        private System.Threading.SendOrPostCallback onGetStatusCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetReadingsSinceDelegate;
        
        private EndOperationDelegate onEndGetReadingsSinceDelegate;
        
        private System.Threading.SendOrPostCallback onGetReadingsSinceCompletedDelegate;
        
        private BeginOperationDelegate onBeginGetReadingsInRangeDelegate;
        
        private EndOperationDelegate onEndGetReadingsInRangeDelegate;
        
        private System.Threading.SendOrPostCallback onGetReadingsInRangeCompletedDelegate;
        
        public Fenvovan_QueryClient() {
        }
        
        public Fenvovan_QueryClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public Fenvovan_QueryClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Fenvovan_QueryClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public Fenvovan_QueryClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<SelveLix.Sensors.Fenvovan.GetStatusCompletedEventArgs> GetStatusCompleted;
        
        public event System.EventHandler<SelveLix.Sensors.Fenvovan.GetReadingsSinceCompletedEventArgs> GetReadingsSinceCompleted;
        
        public event System.EventHandler<SelveLix.Sensors.Fenvovan.GetReadingsInRangeCompletedEventArgs> GetReadingsInRangeCompleted;
        
        public SelveLix.Sensors.Fenvovan.GetStatusResponse GetStatus(SelveLix.Sensors.Fenvovan.GetStatusRequest request) {
            return base.Channel.GetStatus(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetStatus(SelveLix.Sensors.Fenvovan.GetStatusRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetStatus(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SelveLix.Sensors.Fenvovan.GetStatusResponse EndGetStatus(System.IAsyncResult result) {
            return base.Channel.EndGetStatus(result);
        }
        
        private System.IAsyncResult OnBeginGetStatus(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SelveLix.Sensors.Fenvovan.GetStatusRequest request = ((SelveLix.Sensors.Fenvovan.GetStatusRequest)(inValues[0]));
            return this.BeginGetStatus(request, callback, asyncState);
        }
        
        private object[] OnEndGetStatus(System.IAsyncResult result) {
            SelveLix.Sensors.Fenvovan.GetStatusResponse retVal = this.EndGetStatus(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetStatusCompleted(object state) {
            if ((this.GetStatusCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetStatusCompleted(this, new GetStatusCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetStatusAsync(SelveLix.Sensors.Fenvovan.GetStatusRequest request) {
            this.GetStatusAsync(request, null);
        }
        
        public void GetStatusAsync(SelveLix.Sensors.Fenvovan.GetStatusRequest request, object userState) {
            if ((this.onBeginGetStatusDelegate == null)) {
                this.onBeginGetStatusDelegate = new BeginOperationDelegate(this.OnBeginGetStatus);
            }
            if ((this.onEndGetStatusDelegate == null)) {
                this.onEndGetStatusDelegate = new EndOperationDelegate(this.OnEndGetStatus);
            }
            if ((this.onGetStatusCompletedDelegate == null)) {
                this.onGetStatusCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetStatusCompleted);
            }
            base.InvokeAsync(this.onBeginGetStatusDelegate, new object[] {
                        request}, this.onEndGetStatusDelegate, this.onGetStatusCompletedDelegate, userState);
        }
        
        public SelveLix.Sensors.Fenvovan.GetReadingsSinceResponse GetReadingsSince(SelveLix.Sensors.Fenvovan.GetReadingsSinceRequest request) {
            return base.Channel.GetReadingsSince(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetReadingsSince(SelveLix.Sensors.Fenvovan.GetReadingsSinceRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReadingsSince(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SelveLix.Sensors.Fenvovan.GetReadingsSinceResponse EndGetReadingsSince(System.IAsyncResult result) {
            return base.Channel.EndGetReadingsSince(result);
        }
        
        private System.IAsyncResult OnBeginGetReadingsSince(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SelveLix.Sensors.Fenvovan.GetReadingsSinceRequest request = ((SelveLix.Sensors.Fenvovan.GetReadingsSinceRequest)(inValues[0]));
            return this.BeginGetReadingsSince(request, callback, asyncState);
        }
        
        private object[] OnEndGetReadingsSince(System.IAsyncResult result) {
            SelveLix.Sensors.Fenvovan.GetReadingsSinceResponse retVal = this.EndGetReadingsSince(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReadingsSinceCompleted(object state) {
            if ((this.GetReadingsSinceCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetReadingsSinceCompleted(this, new GetReadingsSinceCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReadingsSinceAsync(SelveLix.Sensors.Fenvovan.GetReadingsSinceRequest request) {
            this.GetReadingsSinceAsync(request, null);
        }
        
        public void GetReadingsSinceAsync(SelveLix.Sensors.Fenvovan.GetReadingsSinceRequest request, object userState) {
            if ((this.onBeginGetReadingsSinceDelegate == null)) {
                this.onBeginGetReadingsSinceDelegate = new BeginOperationDelegate(this.OnBeginGetReadingsSince);
            }
            if ((this.onEndGetReadingsSinceDelegate == null)) {
                this.onEndGetReadingsSinceDelegate = new EndOperationDelegate(this.OnEndGetReadingsSince);
            }
            if ((this.onGetReadingsSinceCompletedDelegate == null)) {
                this.onGetReadingsSinceCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReadingsSinceCompleted);
            }
            base.InvokeAsync(this.onBeginGetReadingsSinceDelegate, new object[] {
                        request}, this.onEndGetReadingsSinceDelegate, this.onGetReadingsSinceCompletedDelegate, userState);
        }
        
        public SelveLix.Sensors.Fenvovan.GetReadingsInRangeResponse GetReadingsInRange(SelveLix.Sensors.Fenvovan.GetReadingsInRangeRequest request) {
            return base.Channel.GetReadingsInRange(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetReadingsInRange(SelveLix.Sensors.Fenvovan.GetReadingsInRangeRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetReadingsInRange(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public SelveLix.Sensors.Fenvovan.GetReadingsInRangeResponse EndGetReadingsInRange(System.IAsyncResult result) {
            return base.Channel.EndGetReadingsInRange(result);
        }
        
        private System.IAsyncResult OnBeginGetReadingsInRange(object[] inValues, System.AsyncCallback callback, object asyncState) {
            SelveLix.Sensors.Fenvovan.GetReadingsInRangeRequest request = ((SelveLix.Sensors.Fenvovan.GetReadingsInRangeRequest)(inValues[0]));
            return this.BeginGetReadingsInRange(request, callback, asyncState);
        }
        
        private object[] OnEndGetReadingsInRange(System.IAsyncResult result) {
            SelveLix.Sensors.Fenvovan.GetReadingsInRangeResponse retVal = this.EndGetReadingsInRange(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetReadingsInRangeCompleted(object state) {
            if ((this.GetReadingsInRangeCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetReadingsInRangeCompleted(this, new GetReadingsInRangeCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetReadingsInRangeAsync(SelveLix.Sensors.Fenvovan.GetReadingsInRangeRequest request) {
            this.GetReadingsInRangeAsync(request, null);
        }
        
        public void GetReadingsInRangeAsync(SelveLix.Sensors.Fenvovan.GetReadingsInRangeRequest request, object userState) {
            if ((this.onBeginGetReadingsInRangeDelegate == null)) {
                this.onBeginGetReadingsInRangeDelegate = new BeginOperationDelegate(this.OnBeginGetReadingsInRange);
            }
            if ((this.onEndGetReadingsInRangeDelegate == null)) {
                this.onEndGetReadingsInRangeDelegate = new EndOperationDelegate(this.OnEndGetReadingsInRange);
            }
            if ((this.onGetReadingsInRangeCompletedDelegate == null)) {
                this.onGetReadingsInRangeCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetReadingsInRangeCompleted);
            }
            base.InvokeAsync(this.onBeginGetReadingsInRangeDelegate, new object[] {
                        request}, this.onEndGetReadingsInRangeDelegate, this.onGetReadingsInRangeCompletedDelegate, userState);
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IsRegistered", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class IsRegisteredRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string password;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public decimal deviceID;
        
        public IsRegisteredRequest() {
        }
        
        public IsRegisteredRequest(string username, string password, decimal deviceID) {
            this.username = username;
            this.password = password;
            this.deviceID = deviceID;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IsRegisteredResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class IsRegisteredResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool IsRegisteredResult;
        
        public IsRegisteredResponse() {
        }
        
        public IsRegisteredResponse(bool IsRegisteredResult) {
            this.IsRegisteredResult = IsRegisteredResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RetrieveAPIKey", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class RetrieveAPIKeyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string username;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string password;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public decimal deviceID;
        
        public RetrieveAPIKeyRequest() {
        }
        
        public RetrieveAPIKeyRequest(string username, string password, decimal deviceID) {
            this.username = username;
            this.password = password;
            this.deviceID = deviceID;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RetrieveAPIKeyResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class RetrieveAPIKeyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public SelveLix.Sensors.Fenvovan.Identifier RetrieveAPIKeyResult;
        
        public RetrieveAPIKeyResponse() {
        }
        
        public RetrieveAPIKeyResponse(SelveLix.Sensors.Fenvovan.Identifier RetrieveAPIKeyResult) {
            this.RetrieveAPIKeyResult = RetrieveAPIKeyResult;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class IsRegisteredCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public IsRegisteredCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SelveLix.Sensors.Fenvovan.IsRegisteredResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SelveLix.Sensors.Fenvovan.IsRegisteredResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class RetrieveAPIKeyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public RetrieveAPIKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public SelveLix.Sensors.Fenvovan.RetrieveAPIKeyResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((SelveLix.Sensors.Fenvovan.RetrieveAPIKeyResponse)(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
