namespace SelveLix.Sensors.Fenvovan {
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class Fenvovan_AdminClient : System.ServiceModel.ClientBase<IFenvovan_Admin>, IFenvovan_Admin {
        
        private System.ServiceModel.ClientBase<IFenvovan_Admin>.BeginOperationDelegate onBeginIsRegisteredDelegate;
        
        private System.ServiceModel.ClientBase<IFenvovan_Admin>.EndOperationDelegate onEndIsRegisteredDelegate;
        
        private System.Threading.SendOrPostCallback onIsRegisteredCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IFenvovan_Admin>.BeginOperationDelegate onBeginRetrieveAPIKeyDelegate;
        
        private System.ServiceModel.ClientBase<IFenvovan_Admin>.EndOperationDelegate onEndRetrieveAPIKeyDelegate;
        
        private System.Threading.SendOrPostCallback onRetrieveAPIKeyCompletedDelegate;

        public Fenvovan_AdminClient() {
        }

        public Fenvovan_AdminClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public Fenvovan_AdminClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public Fenvovan_AdminClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public Fenvovan_AdminClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public event System.EventHandler<IsRegisteredCompletedEventArgs> IsRegisteredCompleted;
        
        /// <remarks/>
        public event System.EventHandler<RetrieveAPIKeyCompletedEventArgs> RetrieveAPIKeyCompleted;
        
        public IsRegisteredResponse IsRegistered(IsRegisteredRequest request) {
            return base.Channel.IsRegistered(request);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginIsRegistered(IsRegisteredRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIsRegistered(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public IsRegisteredResponse EndIsRegistered(System.IAsyncResult result) {
            return base.Channel.EndIsRegistered(result);
        }
        
        private System.IAsyncResult OnBeginIsRegistered(object[] inValues, System.AsyncCallback callback, object asyncState) {
            IsRegisteredRequest request = ((IsRegisteredRequest)(inValues[0]));
            return this.BeginIsRegistered(request, callback, asyncState);
        }
        
        private object[] OnEndIsRegistered(System.IAsyncResult result) {
            IsRegisteredResponse retVal = this.EndIsRegistered(result);
            return new object[] {
                    retVal};
        }
        
        private void OnIsRegisteredCompleted(object state) {
            if ((this.IsRegisteredCompleted != null)) {
                System.ServiceModel.ClientBase<IFenvovan_Admin>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IFenvovan_Admin>.InvokeAsyncCompletedEventArgs)(state));
                this.IsRegisteredCompleted(this, new IsRegisteredCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void IsRegisteredAsync(IsRegisteredRequest request) {
            this.IsRegisteredAsync(request, null);
        }
        
        /// <remarks/>
        public void IsRegisteredAsync(IsRegisteredRequest request, object userState) {
            if ((this.onBeginIsRegisteredDelegate == null)) {
                this.onBeginIsRegisteredDelegate = new System.ServiceModel.ClientBase<IFenvovan_Admin>.BeginOperationDelegate(this.OnBeginIsRegistered);
            }
            if ((this.onEndIsRegisteredDelegate == null)) {
                this.onEndIsRegisteredDelegate = new System.ServiceModel.ClientBase<IFenvovan_Admin>.EndOperationDelegate(this.OnEndIsRegistered);
            }
            if ((this.onIsRegisteredCompletedDelegate == null)) {
                this.onIsRegisteredCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIsRegisteredCompleted);
            }
            base.InvokeAsync(this.onBeginIsRegisteredDelegate, new object[] {
                        request}, this.onEndIsRegisteredDelegate, this.onIsRegisteredCompletedDelegate, userState);
        }
        
        public RetrieveAPIKeyResponse RetrieveAPIKey(RetrieveAPIKeyRequest request) {
            return base.Channel.RetrieveAPIKey(request);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginRetrieveAPIKey(RetrieveAPIKeyRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRetrieveAPIKey(request, callback, asyncState);
        }
        
        /// <remarks/>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public RetrieveAPIKeyResponse EndRetrieveAPIKey(System.IAsyncResult result) {
            return base.Channel.EndRetrieveAPIKey(result);
        }
        
        private System.IAsyncResult OnBeginRetrieveAPIKey(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RetrieveAPIKeyRequest request = ((RetrieveAPIKeyRequest)(inValues[0]));
            return this.BeginRetrieveAPIKey(request, callback, asyncState);
        }
        
        private object[] OnEndRetrieveAPIKey(System.IAsyncResult result) {
            RetrieveAPIKeyResponse retVal = this.EndRetrieveAPIKey(result);
            return new object[] {
                    retVal};
        }
        
        private void OnRetrieveAPIKeyCompleted(object state) {
            if ((this.RetrieveAPIKeyCompleted != null)) {
                System.ServiceModel.ClientBase<IFenvovan_Admin>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IFenvovan_Admin>.InvokeAsyncCompletedEventArgs)(state));
                this.RetrieveAPIKeyCompleted(this, new RetrieveAPIKeyCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <remarks/>
        public void RetrieveAPIKeyAsync(RetrieveAPIKeyRequest request) {
            this.RetrieveAPIKeyAsync(request, null);
        }
        
        /// <remarks/>
        public void RetrieveAPIKeyAsync(RetrieveAPIKeyRequest request, object userState) {
            if ((this.onBeginRetrieveAPIKeyDelegate == null)) {
                this.onBeginRetrieveAPIKeyDelegate = new System.ServiceModel.ClientBase<IFenvovan_Admin>.BeginOperationDelegate(this.OnBeginRetrieveAPIKey);
            }
            if ((this.onEndRetrieveAPIKeyDelegate == null)) {
                this.onEndRetrieveAPIKeyDelegate = new System.ServiceModel.ClientBase<IFenvovan_Admin>.EndOperationDelegate(this.OnEndRetrieveAPIKey);
            }
            if ((this.onRetrieveAPIKeyCompletedDelegate == null)) {
                this.onRetrieveAPIKeyCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRetrieveAPIKeyCompleted);
            }
            base.InvokeAsync(this.onBeginRetrieveAPIKeyDelegate, new object[] {
                        request}, this.onEndRetrieveAPIKeyDelegate, this.onRetrieveAPIKeyCompletedDelegate, userState);
        }
    }
}
