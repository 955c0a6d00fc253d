namespace nsoftware.GardeLia
{
    using System;
    using System.Threading;
    using System.Runtime.InteropServices;
    using System.Net.Sockets;
    using System.ComponentModel;
    using System.Security.Cryptography.X509Certificates;
    using FtpClient;
    [System.ComponentModel.DefaultEventAttribute("OnUserList")]
    [System.ComponentModel.LicenseProviderAttribute(typeof(LdapExtraValues))]
    public class Ldap : System.ComponentModel.Component, FtpClient.IComponentEventSink, FtpClient.IComponentControl
    {
        private LdapSession obj;

        /// <summary>
        /// Returns null whenever no context can be obtained. Any exception is turned into null so
        /// the constructor falls through to plain LicenseManager validation.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Always returns null, so GetHttpContext depends only on httpCtx.
        /// </summary>
        private static object GetHttpContextBase() {
        
            return null;
        }
        #region Public Constructors
      
        public Ldap() : this((System.ComponentModel.IContainer)null)
        {
        }

        
        public Ldap(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
        }

        public Ldap(System.ComponentModel.IContainer container) : this(container, null)
        {
        }

        bool rtk_pass = false;
        /// <summary>
        /// Every other constructor ends up here. It registers the component with its container,
        /// applies the session defaults, and then runs the licence check. Which check runs depends
        /// on whether a runtime key was passed in.
        /// </summary>
        public Ldap(System.ComponentModel.IContainer container, string rtk)
        {
            if (container != null)
                container.Add(this);
            // Session defaults: simple authentication, an empty base DN, paging off, no size or
            // time limit, attribute values returned, whole-subtree scope, no alias dereferencing,
            // an empty sort spec, automatic SSL provider and start mode, and a 60-second timeout.
            // An EngineException2 thrown while these are applied is swallowed, so construction
            // still goes on to the licence check.
            try {
                this.syncObj = new object();
                
                this.obj = new LdapSession(this, syncObj);
                this.obj.SetProductName("GardeLia");
                this.obj.SetBuildNumber("8648");
                this.obj.SetAuthMechanism(0);
                this.obj.SetBaseDn("");
                this.obj.SetPageSize(0);
                this.obj.SetSizeLimit(0);
                this.obj.SetReturnAllAttributes(true);
                this.obj.SetSearchScope(2);
                this.obj.SetDerefPolicy(0);
                this.obj.SetTimeLimit(0);
                this.obj.SetAuthenticationName("");
              this.obj.SetRawControlSpec("");
                this.obj.SetSslProvider(0);
                this.obj.SetSslStartMode(0);
                    this.obj.SetTimeout(60);
                        } 
            catch (EngineException2 e) {

            }
            // An explicit runtime key takes priority and is checked right away. The result is
            // cached through rtk_pass.
            if (rtk != null) {
                this.rtk = rtk;
                this.RTKCheck();
            }
            else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                // The lock on the LicenseManager type serialises the swap of the process-wide
                // CurrentContext between threads that construct components at the same time.
                lock (typeof(System.ComponentModel.LicenseManager)) {
                    System.ComponentModel.LicenseContext licenseContextSave = System.ComponentModel.LicenseManager.CurrentContext;
                    try {
                        System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.Validate(typeof(Ldap), this);
                    }
                    catch (System.Exception e) {
                    }
                    finally {
                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.CurrentContext = licenseContextSave;
                    }
                }
            }
            else
                this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Ldap), this);
        }

        #endregion

        #region Public Properties
        [ParenthesizePropertyName(true),DescriptionAttribute("Information about the component. Click to visit the product web page."),DefaultValueAttribute("GardeLia 2022 - www.nsoftware.com"),EditorAttribute("nsoftware.GardeLia.AboutLdapTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
                public string About {
            get {
                // A fixed string. The setter ignores any value so that designer serialisation can
                // assign it without effect.
                return "GardeLia 2022 [Build 8648]";
            }
            set {  }
        }

        [Description("Runtime license key (derived automatically from the development license)."),DefaultValueAttribute(""),Category("LDAP"),Browsable(false),
   DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]   
        public string RuntimeLicense {
            // Returns the stored key if there is one. Otherwise it tries to derive a key from the
            // installed licence and caches the result in rtk. It never returns null; when no key
            // is available it returns an empty string.
            get {
                if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
                try {
                    int c1 = 0;
                    this.rtk = LicenseHelper2.GetRuntimeLicense(33, typeof(Ldap), ref c1);
                } catch (System.Exception e) {
                    //Ignore parsing license exceptions at runtime.
                }
                return this.rtk != null ? this.rtk : "";
            }
            // Null and empty values are ignored, so they cannot clear the key. Only the literal
            // "-" resets it to null.
            set {
                if (value != null && value.Length > 0) {
                    this.rtk = value;
                }
                if (value == "-") this.rtk = null;
            }
        }

        /// <summary>
        /// Checks the runtime key only once per instance. After the first check passes, every later
        /// wrapper call skips it. A failing check throws before rtk_pass is set, so the next call
        /// checks again.
        /// </summary>
        private void RTKCheck() {
            if (!rtk_pass) {
                LicenseHelper2.CheckRuntimeLicense(33, typeof(Ldap), rtk);

                rtk_pass = true;
            }
        }

        /// <summary>
        /// Releases the License obtained in the constructor and then the session. lob is set to
        /// null so that a second Dispose does not release it twice.
        /// </summary>
        private void MyDispose()
        {
            if (this.lob != null) {
            this.lob.Dispose();
            this.lob = null;
            }
     
		if (obj != null) obj.Dispose();
            
        }

        /// <summary>
        /// base.Dispose runs in finally, so container removal and the Disposed event still happen
        /// if session cleanup throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try {
                this.MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }
        #endregion

        
        #region Events

            
        #region OnComputerList

        /// <summary>This event is fired for each computer entry returned.</summary>
        [DescriptionAttribute("This event is fired for each computer entry returned.")]
        public event OnComputerListHandler OnComputerList;
        public delegate void OnComputerListHandler(object sender, LdapComputerListEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireComputerList (string name, string operatingSystem, string lastLogon, int logonCount, string dn) {
            if (OnComputerList != null)
            {
            LdapComputerListEventArgs e = new LdapComputerListEventArgs();
            // Every args object carries the session's current encoding, so the string members are
            // read with the charset the session is using.
            e.Charset = this.obj.GetEncoding();
            e._name = name;
            e._operatingSystem = operatingSystem;
            e._lastLogon = lastLogon;
            e._logonCount = logonCount;
            e._dn = dn;
            try {
                // The event is marshalled only when InvokeThrough is set and the current context
                // is a different one. When this code is already on that context it calls the
                // handler directly, which avoids posting and then waiting on its own thread.
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnComputerList, e);
                }
                else OnComputerList(this, e);
            }
            catch (System.Exception ex)
            {
            // A handler exception never reaches the caller from here. It is wrapped with code -1,
            // reported through OnError and stored on the session with SetEventError.
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "ComputerList" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnConnected

        /// <summary>This event is fired immediately after a connection completes (or fails).</summary>
        [DescriptionAttribute("This event is fired immediately after a connection completes (or fails).")]
        public event OnConnectedHandler OnConnected;
        public delegate void OnConnectedHandler(object sender, LdapConnectedEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireConnected (int statusCode, string description) {
            if (OnConnected != null)
            {
            LdapConnectedEventArgs e = new LdapConnectedEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._StatusCode = statusCode;
            e._Description = description;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnConnected, e);
                }
                else OnConnected(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "Connected" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnConnectionStatus

        /// <summary>This event is fired to indicate changes in the connection state.</summary>
        [DescriptionAttribute("This event is fired to indicate changes in the connection state.")]
        public event OnConnectionStatusHandler OnConnectionStatus;
        public delegate void OnConnectionStatusHandler(object sender, LdapConnectionStatusEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireConnectionStatus (string connectionEvent, int statusCode, string description) {
            if (OnConnectionStatus != null)
            {
            LdapConnectionStatusEventArgs e = new LdapConnectionStatusEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._ConnectionEvent = connectionEvent;
            e._StatusCode = statusCode;
            e._Description = description;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnConnectionStatus, e);
                }
                else OnConnectionStatus(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "ConnectionStatus" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnDisconnected

        /// <summary>This event is fired when a connection is closed.</summary>
        [DescriptionAttribute("This event is fired when a connection is closed.")]
        public event OnDisconnectedHandler OnDisconnected;
        public delegate void OnDisconnectedHandler(object sender, LdapDisconnectedEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireDisconnected (int statusCode, string description) {
            if (OnDisconnected != null)
            {
            LdapDisconnectedEventArgs e = new LdapDisconnectedEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._StatusCode = statusCode;
            e._Description = description;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnDisconnected, e);
                }
                else OnDisconnected(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "Disconnected" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnError

        /// <summary>Information about errors during data delivery.</summary>
        [DescriptionAttribute("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, LdapErrorEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireError (int errorCode, string description) {
            if (OnError != null)
            {
            LdapErrorEventArgs e = new LdapErrorEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._ErrorCode = errorCode;
            e._Description = description;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnError, e);
                }
                else OnError(this, e);
            }
            catch (System.Exception ex)
            {
            // Unlike the other events, an exception thrown by the Error handler is not passed to
            // ReportEventError. That would call the same Error handler again and could loop.
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "Error" + " event handler: " + ex.Message)
;
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnExtendedResponse

        /// <summary>This event is fired for Lightweight Directory Access Protocol (LDAP) V3 extended responses.</summary>
        [DescriptionAttribute("This event is fired for Lightweight Directory Access Protocol (LDAP) V3 extended responses.")]
        public event OnExtendedResponseHandler OnExtendedResponse;
        public delegate void OnExtendedResponseHandler(object sender, LdapExtendedResponseEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireExtendedResponse (int messageId, string DN, int resultCode, string resultDescription, string responseName, byte[] responseValue) {
            if (OnExtendedResponse != null)
            {
            LdapExtendedResponseEventArgs e = new LdapExtendedResponseEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._MessageId = messageId;
            e._DN = DN;
            e._ResultCode = resultCode;
            e._ResultDescription = resultDescription;
            e._ResponseName = responseName;
            e._ResponseValueB = responseValue;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnExtendedResponse, e);
                }
                else OnExtendedResponse(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "ExtendedResponse" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnGroupList

        /// <summary>This event is fired for each group entry returned.</summary>
        [DescriptionAttribute("This event is fired for each group entry returned.")]
        public event OnGroupListHandler OnGroupList;
        public delegate void OnGroupListHandler(object sender, LdapGroupListEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireGroupList (string name, string description, string dn) {
            if (OnGroupList != null)
            {
            LdapGroupListEventArgs e = new LdapGroupListEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._name = name;
            e._description = description;
            e._dn = dn;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnGroupList, e);
                }
                else OnGroupList(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "GroupList" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnPITrail

        /// <summary>This event provides detailed information about the interaction with the server.</summary>
        [DescriptionAttribute("This event provides detailed information about the interaction with the server.")]
        public event OnPITrailHandler OnPITrail;
        public delegate void OnPITrailHandler(object sender, LdapPITrailEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FirePITrail (int direction, string description, string message) {
            if (OnPITrail != null)
            {
            LdapPITrailEventArgs e = new LdapPITrailEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._Direction = direction;
            e._Description = description;
            e._Message = message;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnPITrail, e);
                }
                else OnPITrail(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "PITrail" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnResult

        /// <summary>This event is fired for every server response, except for search responses.</summary>
        [DescriptionAttribute("This event is fired for every server response, except for search responses.")]
        public event OnResultHandler OnResult;
        public delegate void OnResultHandler(object sender, LdapResultEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireResult (int messageId, string DN, int resultCode, string resultDescription) {
            if (OnResult != null)
            {
            LdapResultEventArgs e = new LdapResultEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._MessageId = messageId;
            e._DN = DN;
            e._ResultCode = resultCode;
            e._ResultDescription = resultDescription;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnResult, e);
                }
                else OnResult(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "Result" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnSearchComplete

        /// <summary>This event is fired upon completion of a search operation.</summary>
        [DescriptionAttribute("This event is fired upon completion of a search operation.")]
        public event OnSearchCompleteHandler OnSearchComplete;
        public delegate void OnSearchCompleteHandler(object sender, LdapSearchCompleteEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireSearchComplete (int messageId, string DN, int resultCode, string resultDescription) {
            if (OnSearchComplete != null)
            {
            LdapSearchCompleteEventArgs e = new LdapSearchCompleteEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._MessageId = messageId;
            e._DN = DN;
            e._ResultCode = resultCode;
            e._ResultDescription = resultDescription;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnSearchComplete, e);
                }
                else OnSearchComplete(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "SearchComplete" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnSearchPage

        /// <summary>This event is fired for every page returned from a search operation.</summary>
        [DescriptionAttribute("This event is fired for every page returned from a search operation.")]
        public event OnSearchPageHandler OnSearchPage;
        public delegate void OnSearchPageHandler(object sender, LdapSearchPageEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireSearchPage (int messageId, string DN, int resultCode, string resultDescription, bool[] cancelSearch) {
            if (OnSearchPage != null)
            {
            LdapSearchPageEventArgs e = new LdapSearchPageEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._MessageId = messageId;
            e._DN = DN;
            e._ResultCode = resultCode;
            e._ResultDescription = resultDescription;
            // Seeds the args with the session's current cancel flag, so a handler that leaves it
            // alone keeps that value.
            e._CancelSearch = cancelSearch[0];
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnSearchPage, e);
                }
                else OnSearchPage(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "SearchPage" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            // Copies the handler's decision back into the one-element array, which works as an out
            // parameter to the session. The copy runs even when the handler threw, so a flag set
            // before the exception is still returned.
            cancelSearch[0] = e._CancelSearch;
            
            }
        }
        #endregion

            
        #region OnSearchResult

        /// <summary>This event is fired for every entry returned from a search operation.</summary>
        [DescriptionAttribute("This event is fired for every entry returned from a search operation.")]
        public event OnSearchResultHandler OnSearchResult;
        public delegate void OnSearchResultHandler(object sender, LdapSearchResultEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireSearchResult (int messageId, string DN) {
            if (OnSearchResult != null)
            {
            LdapSearchResultEventArgs e = new LdapSearchResultEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._MessageId = messageId;
            e._DN = DN;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnSearchResult, e);
                }
                else OnSearchResult(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "SearchResult" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnSearchResultReference

        /// <summary>This event is fired for every result reference returned from a search operation.</summary>
        [DescriptionAttribute("This event is fired for every result reference returned from a search operation.")]
        public event OnSearchResultReferenceHandler OnSearchResultReference;
        public delegate void OnSearchResultReferenceHandler(object sender, LdapSearchResultReferenceEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireSearchResultReference (int messageId, string ldapUrl) {
            if (OnSearchResultReference != null)
            {
            LdapSearchResultReferenceEventArgs e = new LdapSearchResultReferenceEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._MessageId = messageId;
            e._LdapUrl = ldapUrl;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnSearchResultReference, e);
                }
                else OnSearchResultReference(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "SearchResultReference" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnSSLServerAuthentication

        /// <summary>Fired after the server presents its certificate to the client.</summary>
        [DescriptionAttribute("Fired after the server presents its certificate to the client.")]
        public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
        public delegate void OnSSLServerAuthenticationHandler(object sender, LdapSSLServerAuthenticationEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication (byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (OnSSLServerAuthentication != null)
            {
            LdapSSLServerAuthenticationEventArgs e = new LdapSSLServerAuthenticationEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._CertEncodedB = certEncoded;
            e._CertSubject = certSubject;
            e._CertIssuer = certIssuer;
            e._Status = status;
            // Seeds the args with the session's current verdict, so a handler that does not touch
            // Accept leaves the outcome unchanged.
            e._Accept = accept[0];
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnSSLServerAuthentication, e);
                }
                else OnSSLServerAuthentication(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "SSLServerAuthentication" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            // Passes the handler's accept or reject choice for the server certificate back through
            // the shared array. If the handler threw, the value it held at that point is kept.
            accept[0] = e._Accept;
            
            }
        }
        #endregion

            
        #region OnSSLStatus

        /// <summary>Shows the progress of the secure connection.</summary>
        [DescriptionAttribute("Shows the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus;
        public delegate void OnSSLStatusHandler(object sender, LdapSSLStatusEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireSSLStatus (string message) {
            if (OnSSLStatus != null)
            {
            LdapSSLStatusEventArgs e = new LdapSSLStatusEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._Message = message;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnSSLStatus, e);
                }
                else OnSSLStatus(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "SSLStatus" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

            
        #region OnUserList

        /// <summary>This event is fired once for each user entry returned.</summary>
        [DescriptionAttribute("This event is fired once for each user entry returned.")]
        public event OnUserListHandler OnUserList;
        public delegate void OnUserListHandler(object sender, LdapUserListEventArgs e);

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void FireUserList (string name, string description, string lastLogon, string memberOf, string dn) {
            if (OnUserList != null)
            {
            LdapUserListEventArgs e = new LdapUserListEventArgs();
            e.Charset = this.obj.GetEncoding();
            e._name = name;
            e._description = description;
            e._lastLogon = lastLogon;
            e._memberOf = memberOf;
            e._dn = dn;
            try {
                if (invoker != null && !(System.Threading.SynchronizationContext.Current == invoker)) {
                    InvokeEvent(OnUserList, e);
                }
                else OnUserList(this, e);
            }
            catch (System.Exception ex)
            {
            EngineException2 e2 = new EngineException2(ex, -1, "An unhandled error occurred in the " + "UserList" + " event handler: " + ex.Message)
;
            this.ReportEventError(e2);
            this.obj.SetEventError(e2);
            }
            
            }
        }
        #endregion

        

        
        /// <summary>
        /// Raises OnError for an exception thrown inside another event handler. It calls the
        /// handler directly on the current thread and does not go through InvokeThrough. It does
        /// nothing when no Error handler is attached.
        /// </summary>
        private void ReportEventError(EngineException2 ce) {
            if (this.OnError != null)
            {
                LdapErrorEventArgs errArgs = new LdapErrorEventArgs();
                errArgs._ErrorCode = ce.GetCode();
                errArgs._Description = ce.GetDescription();
                this.OnError(this, errArgs);
            }
        }

        private SynchronizationContext invoker;

        /// <summary> If set to a valid Control, all event calls are synchronized through it.</summary>
        [DefaultValue((string)null), Description("If set to a valid Control, all event calls are synchronized through it.")]
        [System.ComponentModel.Browsable(true)]
        public System.Threading.SynchronizationContext InvokeThrough {
            get { return this.invoker; }
            set { this.invoker = value; }
        }

        /// <summary>
        /// Runs a handler on the InvokeThrough context and blocks the calling thread until it has
        /// run, so that values the handler writes back into the event args (CancelSearch, Accept)
        /// can be read right after. The flag is set in a finally block, so the wait also ends when
        /// the handler throws. It is polled every 10 ms while holding syncObj.
        /// </summary>
        private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
            lock(syncObj) {
                bool finished = false;
                // The anonymous delegate's own obj parameter hides the session field inside the
                // callback. The state passed to it is null and is not used.
                System.Exception handlerError = null;
                invoker.Post (delegate(object obj) {
                    try {
                        onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
                    } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
                        finished = true;
                    }
                }, null);

                // The wait loop has no timeout. If the posted callback never runs, for example
                // because the target context is blocked waiting on this thread, this call never
                // returns.
                while(!finished)
                {
                    ThreadWaiter2.Wait(syncObj, 10);
                }
                if (handlerError != null) throw handlerError;
            }
        }

        #endregion

    
          #region Exposed WRAPPER Properties
          
          private string rtk;

        object syncObj;

        System.ComponentModel.License lob;

        
        /// <summary>
          /// Object that can be used to synchronize access to this component.
        /// </summary>
        [Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot
        {
            // The getter reads through the ISyncRootProvider interface of the session, while the
            // setter calls the session directly.
            get { return ((ISyncRootProvider)this.obj).GetSyncRoot(); }
            set { this.obj.SetSyncRoot(value); }
        }

        
        /// <summary>
          /// If True, the component will receive incoming data. Otherwise, data is ignored.
        /// </summary>
        [DefaultValue(true), Description("This property enables or disables data reception from the server."), Category("LDAP"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool AcceptData
        {
            get {
                try {
                    return this.obj.GetAsyncMode();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetAsyncMode(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the attributes for the current entry.
        /// When a Lightweight Directory Access Protocol (LDAP) request is issued, this property is populated
        /// with the attributes for the matched entries.
        /// Adding, replacing, and removing attributes is supported through the
        /// Add, Modify, and Delete methodss, respectively.
        /// </summary>
        [Category("LDAP"), Description("This property includes the attributes for the current entry."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
        public LDAPAttributeList Attributes
        {
            get {
                try {
                    // Wraps the session's attribute store on every read, so each access returns a
                    // new wrapper over the same underlying data.
                    return new LDAPAttributeList(this.obj.GetAttributes(), false);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property is the authentication mechanism to be used when connecting to the Lightweight Directory Access Protocol (LDAP) server.
        /// </summary>
        [DefaultValue(LdapAuthMechanisms.lamSimple), Description("This property is the authentication mechanism to be used when connecting to the Lightweight Directory Access Protocol (LDAP) server."), Category("LDAP"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true)]
        public LdapAuthMechanisms AuthMechanism
        {
            get {
                try {
                    return (LdapAuthMechanisms) this.obj.GetAuthMechanism();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetAuthMechanism((int) value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This indicates if the component is connected to the LDAP server.
        /// </summary>
        [Description("This shows whether the component is connected."), Category("LDAP"), Browsable(false), DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Connected
        {
            get {
                try {
                    return this.obj.IsConnected();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetConnected(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property controls whether the old RDN (Relative Distinguished Name) should be deleted.
        /// </summary>
        [Category("LDAP"), Description("This property controls whether the old RDN (Relative Distinguished Name) should be deleted."), Browsable(false), DefaultValue(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DeleteOldRDN
        {
            get {
                try {
                    return this.obj.GetDeleteOldRdn();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetDeleteOldRdn(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// The distinguished name to use as the base of the operation.
        /// This property must be set before calling one of the LDAP methods (Add, Bind, etc.). It may be set automatically when these methods are called.
        /// </summary>
        [Category("LDAP"), Description("This property includes the distinguished name used as the base for Lightweight Directory Access Protocol (LDAP) operations."), DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string DN
        {
            get {
                try {
                    return this.obj.GetBaseDn();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetBaseDn(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// A set of properties related to firewall access.
        /// </summary>
        [Category("LDAP"), Description("A set of properties related to firewall access."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true)]
        public Firewall Firewall
        {
            get {
                try {
                    FirewallSettings settings = this.obj.GetFirewall();
                    // Returns null when the session holds no firewall settings. Otherwise it
                    // returns a new wrapper each time it is read.
                    return settings != null ? new Firewall(settings) : null;
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set
            {
                try {
                    // Stores the unwrapped settings, or null to clear them.
                    this.obj.SetFirewall(value != null ? value.Unwrap() : null);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeFirewall() {
          return this.Firewall != null;
        }
        
        /// <summary>
          /// Whether the component is ready for data transfer.
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The current status of the component."), DefaultValue(true), Category("LDAP"), ReadOnly(true)]
        public bool Idle
        {
            get {
                try {
                    return this.obj.IsIdle();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property is the version of the Lightweight Directory Access Protocol.
        /// This can be set to 2 or 3, with 3 being the default.
        /// </summary>
        [Description("The version of the Lightweight Directory Access Protocol (LDAP) used."), Category("LDAP"), Browsable(false), DefaultValue(3), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int LDAPVersion
        {
            get {
                try {
                    return this.obj.GetProtocolVersion();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetProtocolVersion(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the name of the local host or IP interface through which connections are initiated or accepted.
        /// </summary>
        [Category("LDAP"), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), Browsable(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LocalHost
        {
            get {
                try {
                    return this.obj.GetLocalHost();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetLocalHost(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the message identifier for the next Lightweight Directory Access Protocol (LDAP) request.
        /// </summary>
        [Description("This property includes the message identifier for the next Lightweight Directory Access Protocol (LDAP) request."), Category("LDAP"), Browsable(false), DefaultValue(1), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int MessageId
        {
            get {
                try {
                    return this.obj.GetNextMessageId();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetNextMessageId(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the maximum number of results per page for the Search method.
        /// </summary>
        [Description("This property includes the maximum number of results per page for the Search method."), Browsable(true), DefaultValue(0), Category("LDAP"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int PageSize
        {
            get {
                try {
                    return this.obj.GetPageSize();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetPageSize(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the password used to authenticate to the Lightweight Directory Access Protocol (LDAP) server.
        /// </summary>
        [DefaultValue(""), Description("This property includes the password used to authenticate to the Lightweight Directory Access Protocol (LDAP) server."), Browsable(false), Category("LDAP"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Password
        {
            get {
                try {
                    return this.obj.GetBindDn();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetBindDn(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes a collection of references returned from the server.
        /// A reference is a LDAP URL similar to this: 'ldap://server.domain.com/dc=domain,dc=com??sub'.
        /// Each such URL includes a LDAP URL and options related to search.
        /// /note/Note: It is possible for a search to result in both entries and references.
        /// In such a case, the search will return both.
        /// </summary>
        [Category("LDAP"), Description("This property includes a collection of references returned from the server."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public LDAPReferenceList References
        {
            get {
                try {
                    // Each read returns a new list wrapper over the session's search entries.
                    return new LDAPReferenceList(this.obj.GetSearchEntries(), true);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the result code returned in the last server response.
        /// </summary>
        [Description("This property includes the result code returned in the last server response."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Category("LDAP"), Browsable(true), DefaultValue(0)]
        public int ResultCode
        {
            get {
                try {
                    return this.obj.GetResultCode();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the descriptive text returned in the last server response (if any).
        /// </summary>
        [Description("This property includes the descriptive text returned in the last server response (if any)."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), Category("LDAP"), Browsable(true), DefaultValue("")]
        public string ResultDescription
        {
            get {
                try {
                    return this.obj.GetResultDiagnostic();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the distinguished name returned in the last server response (if any).
        /// </summary>
        [Description("This property includes the distinguished name returned in the last server response (if any)."), ReadOnly(true), Category("LDAP"), Browsable(true), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ResultDN
        {
            get {
                try {
                    return this.obj.GetResultMatchedDn();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property controls alias dereferencing during searching.
        /// Possible values are:
        /// <ul><li>0 - Never (do not dereference any aliases) (default)</li><li>1 - InSearching (dereference aliases in subordinates ad-hoc searches)</li><li>2 - FindingBaseObject (dereference aliases in searching for the base object only)</li><li>3 - Always (dereference aliases in searching for the base object and subordinates)</li></ul>
        /// </summary>
        [Category("Search"), Description("This property controls alias dereferencing during searching."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), DefaultValue(LdapSearchDerefAliases.sdaNever)]
        public LdapSearchDerefAliases SearchDerefAliases
        {
            get {
                try {
                    return (LdapSearchDerefAliases) this.obj.GetDerefPolicy();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetDerefPolicy((int) value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property controls whether the search operation returns values of  attributes or only types.
        /// Default is True, meaning return values. Set to False to return types only.
        /// </summary>
        [Category("Search"), Description("This property controls whether the search operation returns values of  attributes or only types."), DefaultValue(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true)]
        public bool SearchReturnValues
        {
            get {
                try {
                    return this.obj.GetReturnAllAttributes();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetReturnAllAttributes(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property controls the scope of Lightweight Directory Access Protocol (LDAP) search operations.
        /// Possible values are:
        /// <ul><li>0 - BaseObject (single entry search operation)</li><li>1 - SingleLevel (entries immediately subordinate to a specified object)</li><li>2 - WholeSubtree (entry at the base of a subtree search operation and all its subordinates) (default)</li></ul>
        /// </summary>
        [Category("Search"), Description("This property controls the scope of Lightweight Directory Access Protocol (LDAP) search operations."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), DefaultValue(LdapSearchScopes.ssWholeSubtree)]
        public LdapSearchScopes SearchScope
        {
            get {
                try {
                    return (LdapSearchScopes) this.obj.GetSearchScope();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetSearchScope((int) value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the maximum number of entries that can be returned by the next search  operation.
        /// The default value (0) indicates no limit.
        /// </summary>
        [Category("Search"), Description("This property includes the maximum number of entries that can be returned by the next search  operation."), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(0)]
        public int SearchSizeLimit
        {
            get {
                try {
                    return this.obj.GetSizeLimit();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetSizeLimit(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes a time limit for the next search operation (in seconds).
        /// The default value (0) indicates no limit.
        /// </summary>
        [DefaultValue(0), Description("This property includes a time limit for the next search operation (in seconds)."), Category("Search"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int SearchTimeLimit
        {
            get {
                try {
                    return this.obj.GetTimeLimit();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetTimeLimit(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the name or address of the Lightweight Directory Access Protocol (LDAP) server.
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("LDAP"), Description("This property includes the name or address of the Lightweight Directory Access Protocol (LDAP) server."), DefaultValue("")]
        public string ServerName
        {
            get {
                try {
                    return this.obj.GetAuthenticationName();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetAuthenticationName(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes the server port for the Lightweight Directory Access Protocol (LDAP) connection (the default is 389).
        /// </summary>
        [Category("LDAP"), Description("This property includes the server port for the Lightweight Directory Access Protocol (LDAP) connection (the default is 389)."), DefaultValue(389), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public int ServerPort
        {
            get {
                try {
                    return this.obj.GetPort();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetPort(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// This property includes a string of attribute names to sort on with optional relative matching rules.
        /// Each attribute name may be specified with an optional relative matching rule, for example: ":case-insensitive-ordering-match", and multiple attributes are delimited with a comma, for example: "fullname:case-insensitive-ordering-match,age".
        /// </summary>
        [Category("LDAP"), Browsable(true), DefaultValue(""), Description("This property includes a string of attribute names to sort on with optional relative matching rules."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string SortAttributes
        {
            get {
                try {
                    return this.obj.GetRawControlSpec();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetRawControlSpec(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
        /// </summary>
        [Category("LDAP"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
        public Certificate SSLAcceptServerCert
        {
            get {
                try {
                    // A null handle means no certificate is set, and the property then returns
                    // null.
                    CertificateHandle handle = this.obj.GetSslAcceptServerCert();
                    return handle != null ? new Certificate(handle) : null;
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set
            {
                try {
                    // Setting null clears the accepted-certificate override.
                    this.obj.SetSslAcceptServerCert(value != null ? value.Unwrap() : null);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLAcceptServerCert() {
           return SSLAcceptServerCert != null;
        }

        
        /// <summary>
          /// The 509 certificate.
        /// </summary>
        [Category("LDAP"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), Description("The certificate to be used during SSL negotiation.")]
        public Certificate SSLCert
        {
            get {
                try {
                    CertificateHandle handle = this.obj.GetSslCert();
                    return handle != null ? new Certificate(handle) : null;
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set
            {
                try {
                    // Setting null removes the client certificate.
                    this.obj.SetSslCert(value != null ? value.Unwrap() : null);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() {
           return SSLCert != null;
        }

        
        /// <summary>
          /// This is the SSL implementation to use.
        /// </summary>
        [DefaultValue(LdapSSLProviders.sslpAutomatic), Category("LDAP"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("This specifies the SSL/TLS implementation to use."), Browsable(true)]
        public LdapSSLProviders SSLProvider
        {
            get {
                try {
                    return (LdapSSLProviders) this.obj.GetSslProvider();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetSslProvider((int) value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// The server certificate for the last established connection.
        /// </summary>
        [Browsable(true), ReadOnly(true), Category("LDAP"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("The server certificate for the last established connection.")]
        public Certificate SSLServerCert
        {
            get {
                try {
                    CertificateHandle handle = this.obj.GetSslServerCert();
                    return handle != null ? new Certificate(handle) : null;
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }
        /// <summary>
        /// The server certificate only exists after a connection, so the designer never serialises
        /// it.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLServerCert() {
           return false;
        }

    

        
        /// <summary>
          /// This specifies how the component should start the SSL negotiation.
        /// 
        /// Possible Values are:
        /// <ul><li>0 - (sslAutomatic) - default The component will implicitly invoke SSL when it needs to</li><li>1 - (sslImplicit) - The component will use SSL exclusively. If the server does not support SSL on the port being connected, the connection will fail.</li><li>2 - (sslStartTLS) - The component will start an unencrypted connection and invoke StartTLS to establish an encrypted channel.</li><li>3 - (sslStartTLSIfAvailable) - The component will use TLS if StartTLS is supported by the server (determined at runtime). Otherwise, the connection remains unencrypted.</li></ul>
        /// </summary>
        [Description("Determines how the component starts the SSL negotiation."), Browsable(true), DefaultValue(LdapSSLStartModes.sslAutomatic), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("LDAP")]
        public LdapSSLStartModes SSLStartMode
        {
            get {
                try {
                    return (LdapSSLStartModes) this.obj.GetSslStartMode();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetSslStartMode((int) value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        
        /// <summary>
          /// A timeout for the component.
        /// </summary>
        [Description("A timeout for the component."), DefaultValue(60), Category("LDAP"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true)]
        public int Timeout
        {
            // The getter reads through ITimeoutControl, while the setter calls the session
            // directly.
            get {
                try {
                    return ((ITimeoutControl)this.obj).GetTimeout();
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
            set {
                try {
                    this.obj.SetTimeout(value);
                } catch (EngineException2 e) {
                    throw new GardeLiaLdapException(e);
                }
            }
        }

        #endregion

		#region Exposed WRAPPER Methods

        
        /// <summary>
          /// This method is used with LDAPv2 servers to abandon a connection (may not applicable for LDAPv3).
        /// The Abandon method sends an abandon request to the LDAP server for the messageId. Note that once an ABANDON is sent
        /// the LDAP servers should not send a response, hence the user should only call Abandon to terminate an existing connection.
        /// </summary>
        public void Abandon(int messageId)
          {
            // Each public operation runs the licence check before it reaches the session, and
            // turns EngineException2 into GardeLiaLdapException.
            this.RTKCheck();
            try {
              this.obj.Abandon(messageId);
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method adds a new entry to the LDAP server.
        /// The Add method adds a new entry to the LDAP server for the distinguished name indicated by the DN property. The new
        /// entry will have the attributes indicated by the Attributes collection. This is a synchronous method, and will not return
        /// until a response has been received. The LDAP standards do not include partial operations.
        /// </summary>
        public void Add()
          {
            this.RTKCheck();
            try {
              this.obj.AddRequest();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method returns the (first) text attribute for the Key attribute type.
        /// 
        /// This is a utility method and does not send anything to the server. All available
        /// text attributes are stored in the component, this method is a convenience. More
        /// specifically, this method returns the first attribute matching the specified key
        /// that does not reference a BER encoded file.
        /// </summary>
        public string Attr(string attrType)
          {
            this.RTKCheck();
            try {
              return this.obj.GetAttributeValue(attrType);
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method establishes the authentication status. Call this method after calling the Connect method.
        /// Any subsequent LDAP (Lightweight Directory Access Protocol) operations performed will execute with the access rights held by the user account that is being attached. Not all LDAP servers support LDAP version 3, and in such cases the Bind method automatically uses version 2 of the protocol.
        /// </summary>
        public void Bind()
          {
            this.RTKCheck();
            try {
              this.obj.BindRequest();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method requests that the server change the password for the specified user.
        /// This is a synchronous method, and will not return until a response has been sent by the server.
        /// </summary>
        public void ChangePassword(string user, string oldPassword, string newPassword)
          {
            this.RTKCheck();
            try {
              this.obj.SetPassword(user, oldPassword, newPassword);
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method compares an entry for an attribute and value pair.
        /// The Compare method is used to compare an entry (including attributes) referenced by the DN property. Compare checks to see if an attribute, determined by the first item in the Attributes collection, exists with the indicated second value and returns the result as the ResultCode.
        /// </summary>
        public void Compare()
          {
            this.RTKCheck();
            try {
              this.obj.CompareRequest();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        /// <summary>
        /// The four reserved names NodeID, BuildInfo, MajorVersion and LicenseInfo are answered
        /// locally, without a licence check and without going to the session. Everything else is
        /// checked against the licence and passed to the session.
        /// </summary>
        public string Config(string configurationString)
        {
          if (configurationString == "NodeID")
            return NodeIdentity.GetNodeId();
          else if (configurationString == "BuildInfo")
            return "22.0.8648";
          else if (configurationString == "MajorVersion")
            return "22";
          else if (configurationString == "LicenseInfo")
            return LicenseHelper2.GetLicenseInfo(33, typeof(Ldap), this.rtk, "");
          else {
            // A UseFIPSCompliantAPI setting that contains an assignment (an '=' after the first
            // character) also turns on FIPS mode in the licence helper. This happens before the
            // session applies the setting. Leading whitespace and letter case are ignored when
            // matching the name.
            if (configurationString != null && configurationString.TrimStart(new char[0]).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
              LicenseHelper2.EnableFips(this.rtk);
            }
            this.RTKCheck();
          try {
            return this.obj.Config(configurationString);
          }
          catch(EngineException2 e) {
            throw new GardeLiaLdapException(e);
          }
          }
        }

        
        /// <summary>
          /// This method establishes a connection to the LDAP server.
        /// </summary>
        public void Connect()
          {
            this.RTKCheck();
            try {
              this.obj.Connect();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method deletes the indicated entry.
        /// The Delete method deletes the entry indicated by the DN property. (This is a synchronous method, and does not return until a response has been received.)
        /// </summary>
        public void Delete()
          {
            this.RTKCheck();
            try {
              this.obj.DeleteRequest();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method processes events from the stack.
        /// </summary>
        public void DoEvents()
          {
            this.RTKCheck();
            try {
              ((ITimeoutControl) this.obj).DoEvents();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method sends a LDAPv3 extended request.
        /// </summary>
        public void ExtendedRequest(string requestName, byte[] requestValue)
          {
            this.RTKCheck();
            try {
              this.obj.SetExtendedRequest(requestName, requestValue);
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method interrupts the current action.
        /// </summary>
        public void Interrupt()
          {
            this.RTKCheck();
            try {
              this.obj.Interrupt();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method lists the computers given a correct BaseDN.
        /// This convenience method lists the computers in the current container (as indicated by the DN property), returning properties about the computers. Some servers limit the number of entries returned in a particular search operation. When this is the case, performing a list in one operation may result in an error. The PageSize property can be used to set the maximum number of results that should be returned per page.
        ///
        /// Once the search has completed, use the ResultCode to ensure the search completed without error before accessing
        /// computer properties. During search operations the OnComputerList event is fired once for each computer returned by the search.
        /// </summary>
        public void ListComputers()
          {
            this.RTKCheck();
            try {
              this.obj.ListComputers();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method lists all members of a given group.
        /// This convenience method returns the members of a group. The member information of interest contains: the Name, Description and DN.
        /// </summary>
        public void ListGroupMembers(string group)
          {
            this.RTKCheck();
            try {
              this.obj.ListGroupMembers(group);
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method lists all of the groups in the target DN.
        /// This convenience method lists the groups in the current container (as indicated by the DN property), returning properties about the groups. Some servers limit the number of entries returned in a particular search operation. When this is the case, performing a list in one operation may result in an error. The PageSize property can be used to set the maximum number of results that should be returned per page.
        ///
        /// Once the search has completed, use the ResultCode to ensure the search completed without error before accessing group properties. During search operations the OnGroupList event is fired once for each group returned by the search.
        /// </summary>
        public void ListGroups()
          {
            this.RTKCheck();
            try {
              this.obj.ListGroups();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method lists all groups the given user belongs to.
        /// This convenience method returns the groups the user is a member of from the target DN.
        ///
        /// The group information of interest contains: the Name, Description and DN.
        /// </summary>
        public void ListUserGroups(string user)
          {
            this.RTKCheck();
            try {
              this.obj.GetUserGroups(user);
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method modifies an entry.
        /// Modify modifies the entries distinguished name (DN), according to the modifications in the attribute list Attributes. This is a synchronous method, and will not return until a response has been received.
        ///
        /// Attributes are added by adding an item to the Attributes collection, or setting the existing attribute's value to
        /// a new value. Attributes can be deleted by adding an item with the appropriate ModType value and setting the Attribute's
        /// value to an empty string.
        /// </summary>
        public void Modify()
          {
            this.RTKCheck();
            try {
              this.obj.ModifyRequest();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method changes the Relative Distinguished Name (RDN) of an entry.
        ///
        /// The ModifyRDN method changes the last relative distinguished name (RDN) of an entry.
        /// For LDAP V3 servers, the DN specified in NewRdn will be the last RDN of an entry, even if it is intended to contain more than one RDN.
        /// </summary>
        public void ModifyRDN(string newRDN)
          {
            this.RTKCheck();
            try {
              this.obj.ModifyRdn(newRDN);
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method is used to change the location of an entry in the Directory Information Tree.
        ///
        /// The MoveToDN method changes the location of an entry in the directory information tree. It leaves the RDN components unchanged.
        /// </summary>
        public void MoveToDN(string newSuperior)
          {
            this.RTKCheck();
            try {
              // The new superior is passed on as the target location for the entry.
              this.obj.ModifyRdnWithSuperior(newSuperior);
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// Pauses the transmission of responses from the server.
        /// </summary>
        public void PauseData()
          {
            this.RTKCheck();
            try {
              this.obj.PauseData();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// Process LDAP responses manually.
        /// This method is used to start receiving responses after setting AcceptData to False. Once such a call is made,
        /// responses will be processed until the return of the operation, with events firing as usual.
        /// </summary>
        public void ProcessData()
          {
            this.RTKCheck();
            try {
              this.obj.ProcessData();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method resets the component to its initial state.
        /// </summary>
        public void Reset()
          {
            this.RTKCheck();
            try {
              this.obj.Reinitialize();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method requests a search operation.
        /// This is a non-Blocking method, and will return immediately. The method SearchComplete event will fire when search operation is completed.
        /// </summary>
        public void Search(string searchFilter)
          {
            this.RTKCheck();
            try {
              // The filter is handed to the session, which issues the search. Results arrive
              // through SearchResult, SearchPage and SearchComplete.
              this.obj.SetSearchFilter(searchFilter);
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        
        /// <summary>
          /// This method closes the authenticated connection.
        /// </summary>
        public void Unbind()
          {
            this.RTKCheck();
            try {
              this.obj.Unbind();
            
            } catch (EngineException2 e) {
              throw new GardeLiaLdapException(e);
            }
          }

        #endregion

        /// <summary>
        /// A shared token across all instances, so LockContext and UnlockContext are always called
        /// with the same object.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        /// <summary>
        /// Never assigned in the code shown, so GetHttpContext always returns null and the HTTP
        /// licensing path in the constructor is not taken.
        /// </summary>
        private static object httpCtx = null;
    }
}
