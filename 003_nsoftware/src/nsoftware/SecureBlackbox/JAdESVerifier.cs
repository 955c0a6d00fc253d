/*
 * Exposes a core JAdES verification object through a component-style .NET API. The constructor
 * creates the core, seeds its default settings and settles licensing. Properties pass reads and
 * writes straight to core accessors. Methods such as Open, Verify, Revalidate, SelectInfo, Unsign,
 * Close, Config and DoAction call the core after a runtime license check that passes once per
 * instance. While the core works, it calls back into the public Fire methods, which wrap the
 * arguments in event args, raise the matching event and copy handler changes back through
 * one-element arrays. Core exceptions are rethrown as wrapper exception types, and each Async
 * method runs its synchronous counterpart inside a task, with at most one async call pending per
 * instance.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Security;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;

	using Neo;

    /// <summary>
    /// The core object receives this instance when it is built, and the Fire methods turn its
    /// callback arguments into typed event args. The Fire methods are public but hidden from editor
    /// browsing by EditorBrowsable(Never). State lives almost entirely in obj. The wrapper itself
    /// keeps only the license key, the license-passed flag and the name of the pending async call.
    /// </summary>
    public class JAdESVerifier : IDisposable, Core.IComponentBase, Core.IXmlObjectEvents, Core.ISignatureValidationEvents2, Core.ISupercoreEvents
    {
    /// <summary>
    /// The core object behind every property, method and Fire callback in this class. It is created
    /// once in the constructor and disposed by MyDispose. Any Core.SecureBlackboxException2 it
    /// throws is rethrown as a wrapper exception type by the member that called it.
    /// </summary>
    private Core.JAdESVerifier2 obj;
    /// <summary>
    /// Created in the constructor and handed to the core object's constructor together with this
    /// instance; this file reads it nowhere else.
    /// </summary>
    private object syncObj;
		
    /// <summary>
    /// Cached runtime license key. It stays null until the constructor argument, the RuntimeLicense
    /// setter or a successful store lookup in the RuntimeLicense getter fills it. The "-" setter
    /// value clears it again.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Becomes true once LicenseChecker reports support or a CheckRuntimeLicense call returns.
    /// Every public method tests it first, so after one success the check does not run again.
    /// </summary>
    private bool rtk_pass = false;

        /// <summary>
        /// Disposed and set back to null by MyDispose whenever it holds an object, so a second
        /// disposal skips it.
        /// </summary>
        private System.ComponentModel.License lob = null;

        /// <summary>
        /// Returns null unconditionally, so GetHttpContext can only ever yield the static httpCtx
        /// value or null.
        /// </summary>
        private static object GetHttpContextBase()
        {
		return null;
        }

        /// <summary>
        /// Resolves an HTTP context: the static httpCtx when it is non-null, otherwise
        /// GetHttpContextBase. Any exception on the way is swallowed and turned into null, so
        /// callers must handle a null result.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }
        

        /// <summary>
        /// Creates a new instance of JAdESVerifier.
        /// </summary>
        public JAdESVerifier() : this(null, null)
        {
        }

        /// <summary>
        /// Creates a new instance of JAdESVerifier using a runtime license key.
        /// </summary>
        public JAdESVerifier(string rtk) : this(null, rtk)
        {
        }

        /// <summary>
        /// Creates a new instance of JAdESVerifier with a parent component.
        /// </summary>
        public JAdESVerifier(System.ComponentModel.IContainer container) : this (container, null)
        {
        }

        /// <summary>
        /// Name of the async method whose task is still running, or empty when none is. Each Async
        /// method refuses to start while it is non-empty and clears it in the task's finally block.
        /// This gives at most one pending async operation per instance, whichever kind it is.
        /// </summary>
        private string asyncMethodName = "";
        
        /// <summary>
        /// All three shorter constructors chain here with null for whichever argument they lack.
        /// Construction runs in a fixed order: container registration, connection to the supercore
        /// endpoint, core creation with defaults, and then licensing. Licensing can end early
        /// through either of two return paths.
        /// </summary>
        public JAdESVerifier(System.ComponentModel.IContainer container, string rtk)
        {

            // Adding a handle to a container lets the container dispose this object along with its
            // other components.
            if (container != null) { container.Add(new ContainerHandle(this)); }
            
            // Runs before the core object exists, so the endpoint is connected by the time the
            // core is constructed and its setters are called.
            Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
            // Only Core.SecureBlackboxException2 is caught. If one of the setters below throws it,
            // the remaining defaults are skipped and construction continues. Any other exception
            // type escapes the constructor.
            try
            {
                
				syncObj = new object();
				// The core gets this instance and the shared sync object, so it can route its
				// callbacks back through the Fire methods below.
				obj = new Core.JAdESVerifier2(this, syncObj);

				// The seeded values match the DefaultValue attributes of the public properties
				// backed by these setters. SetIsClosing(true) backs AutoValidateSignatures
				// (default true), SetFlattened(true) backs FlattenedSignature (default true),
				// SetDirty(false) backs FIPSMode, SetServerAddress("") backs InputFile,
				// SetProxyHost("") backs OutputFile, and SetCertificateFilter("") backs Profile.
				obj.SetIsClosing(true);
				obj.SetTrustedListCheck(false);
				obj.SetCompactFormat(false);
				obj.SetInputFileName("");
				obj.SetDetached(false);
				obj.SetExtractPayload(false);
				obj.SetDirty(false);
				// FlattenedSignature reads this value, so a new instance reports true until the
				// caller changes it.
				obj.SetFlattened(true);
				obj.SetIgnoreValidationErrors(false);
				obj.SetServerAddress("");
				// Backs OfflineMode, which therefore starts as false.
				obj.SetAllowIncompleteChain(false);
				obj.SetProxyHost("");
				obj.SetCertificateFilter("");
				// RevocationCheck casts this raw int to JAdESVerifierRevocationChecks on read, so
				// a fresh instance reports whatever enum member has the value 1.
				obj.SetRevocationCheckOption(1);
				// An empty string here is what ValidationMoment returns on a new instance.
				obj.SetValidationTime("");

            }
            catch (Core.SecureBlackboxException2)
            {
                // Do nothing
            }
            
            // When the license checker reports support, the instance is marked as licensed at once
            // and the rtk argument is neither stored nor checked on this path.
            if (Core.LicenseChecker.IsSupported())
            {
                rtk_pass = true;
                return;
            }

            // With an explicit key, the check runs immediately. The key is stored and forwarded to
            // the endpoint only after CheckRuntimeLicense returns. If neither branch applies,
            // rtk_pass stays false and the check is deferred to the first method call.
            if (rtk != null)
            {
                this.rtk = rtk;
                // The same three arguments appear in the deferred checks in every public method,
                // so a key supplied here and a key supplied later are checked the same way.
                Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk);
                rtk_pass = true;
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                return;
            }

        }


        /// <summary>
        /// Releases lob and the core object. obj is disposed but the field keeps its reference, so
        /// members called after disposal still reach the disposed core.
        /// </summary>
        private void MyDispose()
        {

            if (lob != null) { lob.Dispose(); lob = null; }
            if (obj != null) { obj.Dispose(); }
        }
        	
        /// <summary>
        /// Static, so one instance is shared by every JAdESVerifier in the process.
        /// </summary>
        private readonly static Object licenseManagerLock = new Object();
        /// <summary>
        /// Static and shared by all instances. GetHttpContext returns it whenever it is non-null.
        /// </summary>
        private static object httpCtx = null;

	///<summary>
	///<p>Runtime license key (derived automatically from the development license).
	///</summary>
    [Browsable(false)]
    [Category("JAdESVerifier")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
				// Resolves the key lazily: it returns a cached non-empty key, and otherwise asks
				// the license store. For example, with rtk null and a store that returns "K", the
				// getter stores "K", forwards it to the endpoint and returns "K". If the store
				// throws, the getter returns "".
				get
				{
					
					// A non-empty cached key returns at once, without touching the store or the
					// endpoint.
					if (rtk != null && rtk.Length > 0)
					{
						return rtk;
					}
					
					// Any exception from the store lookup is swallowed, leaving rtk as it was
					// before the call.
					try {
						// Receives the store's ref output; the getter reads nothing back from it.
						int pid = 0;
						rtk = Core.RuntimeLicenseStore.GetRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), ref pid);
					} catch (Exception){}
					
					// Only a non-empty key is forwarded, so a failed or empty lookup leaves the
					// endpoint's key unchanged.
					if (!string.IsNullOrEmpty(rtk))
					{
						Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
					}
					
					// Callers never see null: an empty string stands in for a key the store could
					// not supply.
					if (rtk != null) return rtk;
					return "";
				
				}
				// The setter has three outcomes. "-" clears the key, null or "" changes nothing,
				// and any other value replaces the cached key and is forwarded to the endpoint. It
				// never runs a license check, so the check happens at the next public method call
				// while rtk_pass is still false.
				set 
				{
					// "-" is the reset marker: the cached key becomes null and the endpoint
					// receives an empty key. The next getter call will then query the store again.
					if (value == "-")
					{
						this.rtk = null;
						Neo.NeoOuterLayerEndpoint.SetRtk("");
						return;
					}
					
					
					// Null and empty input are ignored, so assigning "" cannot erase a stored key;
					// only "-" does that.
					if (value != null && value.Length > 0)
					{
						rtk = value;
						Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
					}
				}
		}


        /// <summary>
        /// Standard dispose pattern. With disposing false, nothing is released, because obj and lob
        /// are managed objects that may already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.MyDispose();
                
            }
        }
        
		/// <summary>
		/// Disposes the managed resources and tells the runtime not to call a finalizer for this
		/// instance. Calling it twice disposes obj twice, because MyDispose does not clear that
		/// field.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}


            /// <summary>
            /// Events raised while the core works, each through a matching Fire method. An event
            /// with no subscriber costs only a null check, and its by-reference arguments keep the
            /// values the core passed in.
            /// </summary>
            [Description("Fires when there is a need to download a chain element from an online source.")]
            public event OnChainElementDownloadHandler OnChainElementDownload;
            [Description("Fires when an element required to validate the chain was not located.")]
            public event OnChainElementNeededHandler OnChainElementNeeded;
            [Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
            public event OnChainElementStoreHandler OnChainElementStore;
            [Description("Reports the completion of a certificate chain validation.")]
            public event OnChainValidatedHandler OnChainValidated;
            [Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
            public event OnChainValidationProgressHandler OnChainValidationProgress;
            [Description("Information about errors during signing.")]
            public event OnErrorHandler OnError;
            [Description("This event is fired when HTTP header field value is required.")]
            public event OnHTTPHeaderFieldNeededHandler OnHTTPHeaderFieldNeeded;
            [Description("This event is fired when the JSON has been loaded into memory.")]
            public event OnLoadedHandler OnLoaded;
            [Description("This event notifies the application about an underlying control flow event.")]
            public event OnNotificationHandler OnNotification;
            [Description("This event is fired when object is required.")]
            public event OnObjectNeededHandler OnObjectNeeded;
            [Description("This event is fired when object should be verified by user.")]
            public event OnObjectValidateHandler OnObjectValidate;
            [Description("Signifies the start of signature validation.")]
            public event OnSignatureFoundHandler OnSignatureFound;
            [Description("Marks the completion of the signature validation routine.")]
            public event OnSignatureValidatedHandler OnSignatureValidated;
            [Description("Allows to work with underlying SBB component.")]
            public event OnSupercoreInterceptHandler OnSupercoreIntercept;
            [Description("Fires when a remote TLS party requests a client certificate.")]
            public event OnTLSCertNeededHandler OnTLSCertNeeded;
            [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
            public event OnTLSCertValidateHandler OnTLSCertValidate;
            [Description("Fires when a TLS handshake with Host successfully completes.")]
            public event OnTLSEstablishedHandler OnTLSEstablished;
            [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
            public event OnTLSHandshakeHandler OnTLSHandshake;
            [Description("Reports the graceful closure of a TLS connection.")]
            public event OnTLSShutdownHandler OnTLSShutdown;
            [Description("Signifies the start of a timestamp validation routine.")]
            public event OnTimestampFoundHandler OnTimestampFound;
            [Description("Reports the completion of the timestamp validation routine.")]
            public event OnTimestampValidatedHandler OnTimestampValidated;
            /// <summary>
            /// Completion events for the Async methods. Subscribing one changes how that method
            /// reports failure: the error code and description arrive in the event args, and the
            /// task is not faulted by the core exception.
            /// </summary>
            public event OnCloseCompletedHandler CloseCompleted;
            public event OnOpenCompletedHandler OpenCompleted;
            public event OnRevalidateCompletedHandler RevalidateCompleted;
            public event OnSelectInfoCompletedHandler SelectInfoCompleted;
            public event OnUnsignCompletedHandler UnsignCompleted;
            public event OnVerifyCompletedHandler VerifyCompleted;
        /// <summary>
        /// Delegate types for the events above. All five async completion delegates share
        /// JAdESVerifierAsyncCompletedEventArgs.
        /// </summary>
        public delegate void OnChainElementDownloadHandler(object sender, JAdESVerifierChainElementDownloadEventArgs e);
        public delegate void OnChainElementNeededHandler(object sender, JAdESVerifierChainElementNeededEventArgs e);
        public delegate void OnChainElementStoreHandler(object sender, JAdESVerifierChainElementStoreEventArgs e);
        public delegate void OnChainValidatedHandler(object sender, JAdESVerifierChainValidatedEventArgs e);
        public delegate void OnChainValidationProgressHandler(object sender, JAdESVerifierChainValidationProgressEventArgs e);
        public delegate void OnCloseCompletedHandler(object sender, JAdESVerifierAsyncCompletedEventArgs e);
        public delegate void OnErrorHandler(object sender, JAdESVerifierErrorEventArgs e);
        public delegate void OnHTTPHeaderFieldNeededHandler(object sender, JAdESVerifierHTTPHeaderFieldNeededEventArgs e);
        public delegate void OnLoadedHandler(object sender, JAdESVerifierLoadedEventArgs e);
        public delegate void OnNotificationHandler(object sender, JAdESVerifierNotificationEventArgs e);
        public delegate void OnObjectNeededHandler(object sender, JAdESVerifierObjectNeededEventArgs e);
        public delegate void OnObjectValidateHandler(object sender, JAdESVerifierObjectValidateEventArgs e);
        public delegate void OnOpenCompletedHandler(object sender, JAdESVerifierAsyncCompletedEventArgs e);
        public delegate void OnRevalidateCompletedHandler(object sender, JAdESVerifierAsyncCompletedEventArgs e);
        public delegate void OnSelectInfoCompletedHandler(object sender, JAdESVerifierAsyncCompletedEventArgs e);
        public delegate void OnSignatureFoundHandler(object sender, JAdESVerifierSignatureFoundEventArgs e);
        public delegate void OnSignatureValidatedHandler(object sender, JAdESVerifierSignatureValidatedEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, JAdESVerifierSupercoreInterceptEventArgs e);
        public delegate void OnTLSCertNeededHandler(object sender, JAdESVerifierTLSCertNeededEventArgs e);
        public delegate void OnTLSCertValidateHandler(object sender, JAdESVerifierTLSCertValidateEventArgs e);
        public delegate void OnTLSEstablishedHandler(object sender, JAdESVerifierTLSEstablishedEventArgs e);
        public delegate void OnTLSHandshakeHandler(object sender, JAdESVerifierTLSHandshakeEventArgs e);
        public delegate void OnTLSShutdownHandler(object sender, JAdESVerifierTLSShutdownEventArgs e);
        public delegate void OnTimestampFoundHandler(object sender, JAdESVerifierTimestampFoundEventArgs e);
        public delegate void OnTimestampValidatedHandler(object sender, JAdESVerifierTimestampValidatedEventArgs e);
        public delegate void OnUnsignCompletedHandler(object sender, JAdESVerifierAsyncCompletedEventArgs e);
        public delegate void OnVerifyCompletedHandler(object sender, JAdESVerifierAsyncCompletedEventArgs e);

        /// <summary>
        /// Lets a subscriber see an internal core operation, passing the operation id, an id string
        /// and the underlying object through unchanged. The method has no by-reference arguments,
        /// so nothing is copied back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
          if (OnSupercoreIntercept != null) {
            JAdESVerifierSupercoreInterceptEventArgs e = new JAdESVerifierSupercoreInterceptEventArgs();
            // Every Fire method fills Charset from obj.GetName() before raising its event. The
            // error args built in the catch blocks do not get this value.
            e.Charset = obj.GetName();
            e._opId = opId;
            e._id = id;
            e._obj = sbbObj;
            // Each Fire method follows this pattern. An exception from the subscriber is wrapped
            // with error code -1 and a message naming the event. OnError is raised with that code
            // and description, and the wrapped exception is then handed to the core through
            // SetError instead of being thrown back into the core's call stack.
            try
            {
            OnSupercoreIntercept(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
              // OnError is raised only if subscribed; obj.SetError runs either way, so the core
              // always learns of the handler failure.
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
          }
        }

        /// <summary>
        /// The int array carries Action in and out. The core's value is copied into the args, the
        /// handler may change it, and index 0 receives the result afterwards. For example, if the
        /// core passes {2} and the handler sets Action to 0, the core reads 0 back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
          if (OnChainElementDownload != null) {
            JAdESVerifierChainElementDownloadEventArgs e = new JAdESVerifierChainElementDownloadEventArgs();
            e.Charset = obj.GetName();
            e._Kind = kind;
            e._CertRDN = certRDN;
            e._CACertRDN = CACertRDN;
            e._Location = location;
            // Index 0 must exist. An empty or null array throws before the handler runs, and that
            // exception is not caught here.
            e._Action = action[0];
            try
            {
            OnChainElementDownload(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the ChainElementDownload event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            // The write-back sits after the try/catch, so it also runs when the handler threw,
            // returning whatever Action held at that moment.
            action[0] = e._Action;
          }
        }

        /// <summary>
        /// Reports a missing chain element by kind and by the subject and issuer RDNs. The method
        /// has no by-reference argument, so the handler's response must travel through state
        /// outside these args.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
          if (OnChainElementNeeded != null) {
            JAdESVerifierChainElementNeededEventArgs e = new JAdESVerifierChainElementNeededEventArgs();
            e.Charset = obj.GetName();
            e._Kind = kind;
            e._CertRDN = certRDN;
            e._CACertRDN = CACertRDN;
            try
            {
            OnChainElementNeeded(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the ChainElementNeeded event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
          }
        }

        /// <summary>
        /// The body bytes go to the handler as they are. The URI string travels through a
        /// one-element array, so the handler can replace URI[0] and the core reads the new value
        /// back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainElementStore(int kind, byte[] body, string[] URI) {
          if (OnChainElementStore != null) {
            JAdESVerifierChainElementStoreEventArgs e = new JAdESVerifierChainElementStoreEventArgs();
            e.Charset = obj.GetName();
            e._Kind = kind;
            e._Body = body;
            e._URI = URI[0];
            try
            {
            OnChainElementStore(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the ChainElementStore event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            // Runs after the try/catch, so a URI the handler set before throwing still reaches the
            // core.
            URI[0] = e._URI;
          }
        }

        /// <summary>
        /// Cancel is copied from cancel[0] and back, so a handler that sets Cancel to true hands
        /// that flag to the core after the event. validationResult and validationDetails are plain
        /// ints passed through without interpretation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel) {
          if (OnChainValidated != null) {
            JAdESVerifierChainValidatedEventArgs e = new JAdESVerifierChainValidatedEventArgs();
            e.Charset = obj.GetName();
            e._Index = index;
            e._EntityLabel = entityLabel;
            e._SubjectRDN = subjectRDN;
            e._ValidationResult = validationResult;
            e._ValidationDetails = validationDetails;
            e._Cancel = cancel[0];
            try
            {
            OnChainValidated(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            // Copied back after the try/catch, including when the handler threw.
            cancel[0] = e._Cancel;
          }
        }

        /// <summary>
        /// EventKind arrives as a string. Action is copied from action[0] into the args and back,
        /// letting the handler change what the core receives.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
          if (OnChainValidationProgress != null) {
            JAdESVerifierChainValidationProgressEventArgs e = new JAdESVerifierChainValidationProgressEventArgs();
            e.Charset = obj.GetName();
            e._EventKind = eventKind;
            e._CertRDN = certRDN;
            e._CACertRDN = CACertRDN;
            e._Action = action[0];
            try
            {
            OnChainValidationProgress(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the ChainValidationProgress event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            action[0] = e._Action;
          }
        }

        /// <summary>
        /// Unlike the other Fire methods, this one does not route a handler exception to OnError.
        /// Doing so would call the handler that just failed. The failure goes only to obj.SetError.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
          if (OnError != null) {
            JAdESVerifierErrorEventArgs e = new JAdESVerifierErrorEventArgs();
            e.Charset = obj.GetName();
            e._ErrorCode = errorCode;
            e._Description = description;
            try
            {
            OnError(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the Error event handler: " + ex.Message);
              obj.SetError(ex2);
            }
          }
        }

        /// <summary>
        /// fieldValues is a one-element array. Index 0 holds a single string seeded from the core
        /// and replaced with the handler's FieldValues afterwards.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireHTTPHeaderFieldNeeded(string fieldName, string[] fieldValues) {
          if (OnHTTPHeaderFieldNeeded != null) {
            JAdESVerifierHTTPHeaderFieldNeededEventArgs e = new JAdESVerifierHTTPHeaderFieldNeededEventArgs();
            e.Charset = obj.GetName();
            e._FieldName = fieldName;
            e._FieldValues = fieldValues[0];
            try
            {
            OnHTTPHeaderFieldNeeded(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the HTTPHeaderFieldNeeded event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            // Even without a handler change, index 0 is rewritten with the value that was copied
            // in, so the core reads back its own string.
            fieldValues[0] = e._FieldValues;
          }
        }

        /// <summary>
        /// The only argument is a Cancel flag in cancel[0]; the handler can set it, and the core
        /// reads the result back after the event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireLoaded(bool[] cancel) {
          if (OnLoaded != null) {
            JAdESVerifierLoadedEventArgs e = new JAdESVerifierLoadedEventArgs();
            e.Charset = obj.GetName();
            e._Cancel = cancel[0];
            try
            {
            OnLoaded(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the Loaded event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            cancel[0] = e._Cancel;
          }
        }

        /// <summary>
        /// Both parameters are plain strings and nothing is copied back, so this event only informs
        /// the subscriber.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
          if (OnNotification != null) {
            JAdESVerifierNotificationEventArgs e = new JAdESVerifierNotificationEventArgs();
            e.Charset = obj.GetName();
            e._EventID = eventID;
            e._EventParam = eventParam;
            try
            {
            OnNotification(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the Notification event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
          }
        }

        /// <summary>
        /// URI and content type are inputs only. The Base64 flag is copied from base64[0] and back,
        /// so the handler can change it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireObjectNeeded(string URI, string contentType, bool[] base64) {
          if (OnObjectNeeded != null) {
            JAdESVerifierObjectNeededEventArgs e = new JAdESVerifierObjectNeededEventArgs();
            e.Charset = obj.GetName();
            e._URI = URI;
            e._ContentType = contentType;
            e._Base64 = base64[0];
            try
            {
            OnObjectNeeded(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the ObjectNeeded event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            base64[0] = e._Base64;
          }
        }

        /// <summary>
        /// The handler receives the content type, the hash algorithm name, the hash bytes and the
        /// Base64 flag, and decides Valid. Valid starts from valid[0], so a handler that leaves it
        /// alone returns the core's own value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireObjectValidate(string URI, string contentType, string hashAlgorithm, byte[] hash, bool base64, bool[] valid) {
          if (OnObjectValidate != null) {
            JAdESVerifierObjectValidateEventArgs e = new JAdESVerifierObjectValidateEventArgs();
            e.Charset = obj.GetName();
            e._URI = URI;
            e._ContentType = contentType;
            e._HashAlgorithm = hashAlgorithm;
            e._Hash = hash;
            e._Base64 = base64;
            e._Valid = valid[0];
            try
            {
            OnObjectValidate(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the ObjectValidate event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            // Runs after the try/catch, so a handler that threw after setting Valid still has its
            // value returned to the core.
            valid[0] = e._Valid;
          }
        }

        /// <summary>
        /// Two flags come back from the handler: ValidateSignature and ValidateChain, each in its
        /// own one-element array. certFound and the identity arguments are inputs only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
          if (OnSignatureFound != null) {
            JAdESVerifierSignatureFoundEventArgs e = new JAdESVerifierSignatureFoundEventArgs();
            e.Charset = obj.GetName();
            e._Index = index;
            e._EntityLabel = entityLabel;
            e._IssuerRDN = issuerRDN;
            e._SerialNumber = serialNumber;
            e._SubjectKeyID = subjectKeyID;
            e._CertFound = certFound;
            e._ValidateSignature = validateSignature[0];
            e._ValidateChain = validateChain[0];
            try
            {
            OnSignatureFound(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            // Both write-backs run in this order after any handler exception has been routed to
            // OnError and SetError.
            validateSignature[0] = e._ValidateSignature;
            validateChain[0] = e._ValidateChain;
          }
        }

        /// <summary>
        /// Only Cancel is returned; the validation result and the signer identity arguments go to
        /// the handler as inputs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel) {
          if (OnSignatureValidated != null) {
            JAdESVerifierSignatureValidatedEventArgs e = new JAdESVerifierSignatureValidatedEventArgs();
            e.Charset = obj.GetName();
            e._Index = index;
            e._EntityLabel = entityLabel;
            e._IssuerRDN = issuerRDN;
            e._SerialNumber = serialNumber;
            e._SubjectKeyID = subjectKeyID;
            e._ValidationResult = validationResult;
            e._Cancel = cancel[0];
            try
            {
            OnSignatureValidated(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            cancel[0] = e._Cancel;
          }
        }

        /// <summary>
        /// Mirrors FireSignatureFound for timestamps: ValidateTimestamp and ValidateChain are
        /// seeded from the arrays and written back after the handler.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
          if (OnTimestampFound != null) {
            JAdESVerifierTimestampFoundEventArgs e = new JAdESVerifierTimestampFoundEventArgs();
            e.Charset = obj.GetName();
            e._Index = index;
            e._EntityLabel = entityLabel;
            e._IssuerRDN = issuerRDN;
            e._SerialNumber = serialNumber;
            e._SubjectKeyID = subjectKeyID;
            e._CertFound = certFound;
            e._ValidateTimestamp = validateTimestamp[0];
            e._ValidateChain = validateChain[0];
            try
            {
            OnTimestampFound(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            validateTimestamp[0] = e._ValidateTimestamp;
            validateChain[0] = e._ValidateChain;
          }
        }

        /// <summary>
        /// The timestamp's time string and three validation integers go to the handler unchanged.
        /// Only Cancel is copied back to the core through cancel[0].
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel) {
          if (OnTimestampValidated != null) {
            JAdESVerifierTimestampValidatedEventArgs e = new JAdESVerifierTimestampValidatedEventArgs();
            e.Charset = obj.GetName();
            e._Index = index;
            e._EntityLabel = entityLabel;
            e._IssuerRDN = issuerRDN;
            e._SerialNumber = serialNumber;
            e._SubjectKeyID = subjectKeyID;
            e._Time = time;
            e._ValidationResult = validationResult;
            e._ChainValidationResult = chainValidationResult;
            e._ChainValidationDetails = chainValidationDetails;
            e._Cancel = cancel[0];
            try
            {
            OnTimestampValidated(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            cancel[0] = e._Cancel;
          }
        }

        /// <summary>
        /// Passes the host and the CANames string; nothing is copied back, so a client certificate
        /// chosen in the handler must reach the core some other way, such as TLSClientChain.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertNeeded(string host, string CANames) {
          if (OnTLSCertNeeded != null) {
            JAdESVerifierTLSCertNeededEventArgs e = new JAdESVerifierTLSCertNeededEventArgs();
            e.Charset = obj.GetName();
            e._Host = host;
            e._CANames = CANames;
            try
            {
            OnTLSCertNeeded(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
          }
        }

        /// <summary>
        /// Accept starts from accept[0], so a handler that does nothing keeps the core's own
        /// decision, and any change is written back to index 0.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
          if (OnTLSCertValidate != null) {
            JAdESVerifierTLSCertValidateEventArgs e = new JAdESVerifierTLSCertValidateEventArgs();
            e.Charset = obj.GetName();
            e._ServerHost = serverHost;
            e._ServerIP = serverIP;
            e._Accept = accept[0];
            try
            {
            OnTLSCertValidate(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            accept[0] = e._Accept;
          }
        }

        /// <summary>
        /// Abort is the only value returned. Host, version, ciphersuite and connection id are
        /// inputs only.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
          if (OnTLSEstablished != null) {
            JAdESVerifierTLSEstablishedEventArgs e = new JAdESVerifierTLSEstablishedEventArgs();
            e.Charset = obj.GetName();
            e._Host = host;
            e._Version = version;
            e._Ciphersuite = ciphersuite;
            e._ConnectionId = connectionId;
            e._Abort = abort[0];
            try
            {
            OnTLSEstablished(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            abort[0] = e._Abort;
          }
        }

        /// <summary>
        /// A handler can abort before the handshake by setting Abort, which is written back to
        /// abort[0].
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSHandshake(string host, bool[] abort) {
          if (OnTLSHandshake != null) {
            JAdESVerifierTLSHandshakeEventArgs e = new JAdESVerifierTLSHandshakeEventArgs();
            e.Charset = obj.GetName();
            e._Host = host;
            e._Abort = abort[0];
            try
            {
            OnTLSHandshake(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
            abort[0] = e._Abort;
          }
        }

        /// <summary>
        /// Informational only: the host string goes in and nothing comes back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(string host) {
          if (OnTLSShutdown != null) {
            JAdESVerifierTLSShutdownEventArgs e = new JAdESVerifierTLSShutdownEventArgs();
            e.Charset = obj.GetName();
            e._Host = host;
            try
            {
            OnTLSShutdown(this, e);
            }
            catch (Exception ex)
            {
              // trap exceptions that may be thrown in the client code
              Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1,
                  "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
              if (OnError != null) {
                JAdESVerifierErrorEventArgs error_args = new JAdESVerifierErrorEventArgs();
                error_args._ErrorCode = ex2.GetErrorCode();
                error_args._Description = ex2.GetDescription();
                OnError(this, error_args);
              }
              obj.SetError(ex2);
            }
          }
        }



            
    /// <summary>
    /// Reads and writes the core's context object rather than the syncObj field, so assigning a
    /// value here changes what later reads return.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			get { return obj.GetContext(); }
			set { obj.SetContext(value); }
		}
	

	///<summary>
	///<p>Returns all trust anchors that must not be used during chain validation.
	///</summary>
    [Description("The certificates that must be rejected as trust anchors.")]
    [Browsable(false)]
    [Category("JAdESVerifier")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates
		{
				// Settable certificate collections such as this one wrap the core list with false
				// as the second constructor argument. The read-only collections Certificates,
				// OCSPs, Signatures, Timestamps and TLSServerChain pass true.
				get {
					try
					{
		  		Core.CertificateList2 retVal  = obj.GetBlockedCertificates();
					// A null core list gives a null property value instead of an empty wrapper.
					return retVal == null ? null : new CertificateList(retVal, false, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
                set {
                    try
                    {
                        // Assigning null passes null to the core. Any other value is unwrapped
                        // with GetUnderlyingObject and cast to the core list type, so the list
                        // must wrap a Core.CertificateList2.
                        obj.SetBlockedCertificates((value == null ? null : (Core.CertificateList2)value.GetUnderlyingObject()));
                    }
                    catch(Core.SecureBlackboxException2 _ex)
                    {
                        throw new SecureBlackboxException(_ex);
                    }
                }
		}
		
	///<summary>
	///<p>Returns the certificates embedded into the current signature.
	///</summary>
    [Description("A collection of certificates included in the electronic signature.")]
    [Browsable(false)]
    [Category("JAdESVerifier")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		public CertificateList Certificates
		{
				// Read-only: it wraps the core's certificate set with true as the second argument,
				// so it differs from the settable lists above.
				get {
					try
					{
		  		Core.CertificateList2 retVal  = obj.GetCertificateSet();
					return retVal == null ? null : new CertificateList(retVal, true, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
		}
		
	///<summary>
	///<p>Returns the CRLs embedded into the current signature.
	///</summary>
    [Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
    [Browsable(false)]
    [Category("JAdESVerifier")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		public CRLList CRLs
		{
				get {
					try
					{
		  		// Wraps the core's CRL set with true as the second argument; no setter exists.
		  		Core.CrlList retVal  = obj.GetCrlSet();
					return retVal == null ? null : new CRLList(retVal, true, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
		}
		
	///<summary>
	///<p>A collection of additional certificates to be used for chain discovery and validation.
	///</summary>
    [Browsable(false)]
    [Category("JAdESVerifier")]
    [Description("Additional certificates for chain validation.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates
		{
				get {
					try
					{
		  		// Getter and setter follow the same shape as BlockedCertificates, against the
		  		// core's known-certificate list.
		  		Core.CertificateList2 retVal  = obj.GetKnownCertificates();
					return retVal == null ? null : new CertificateList(retVal, false, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
                set {
                    try
                    {
                        obj.SetKnownCertificates((value == null ? null : (Core.CertificateList2)value.GetUnderlyingObject()));
                    }
                    catch(Core.SecureBlackboxException2 _ex)
                    {
                        throw new SecureBlackboxException(_ex);
                    }
                }
		}
		
	///<summary>
	///<p>A collection of additional CRLs for certificate chain validation.
	///</summary>
    [Category("JAdESVerifier")]
    [Description("Additional CRLs for chain validation.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
		public CRLList KnownCRLs
		{
				get {
					try
					{
		  		// The settable CRL list uses false, like the other settable collections.
		  		Core.CrlList retVal  = obj.GetKnownCrls();
					return retVal == null ? null : new CRLList(retVal, false, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
                set {
                    try
                    {
                        // The value must wrap a Core.CrlList for this cast to succeed; null clears
                        // the core's list.
                        obj.SetKnownCrls((value == null ? null : (Core.CrlList)value.GetUnderlyingObject()));
                    }
                    catch(Core.SecureBlackboxException2 _ex)
                    {
                        throw new SecureBlackboxException(_ex);
                    }
                }
		}
		
	///<summary>
	///<p>Contains a collection of additional OCSP responses to be used for chain validation.
	///</summary>
    [Category("JAdESVerifier")]
    [Description("Additional OCSP responses for chain validation.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
		public OCSPResponseList KnownOCSPs
		{
				get {
					try
					{
		  		// Same get and set pattern as KnownCRLs, for the core's known OCSP responses.
		  		Core.OcspResponseList retVal  = obj.GetKnownOcsps();
					return retVal == null ? null : new OCSPResponseList(retVal, false, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
                set {
                    try
                    {
                        obj.SetKnownOcsps((value == null ? null : (Core.OcspResponseList)value.GetUnderlyingObject()));
                    }
                    catch(Core.SecureBlackboxException2 _ex)
                    {
                        throw new SecureBlackboxException(_ex);
                    }
                }
		}
		
	///<summary>
	///<p>Contains a collection of OCSP responses embedded into the current signature.
	///</summary>
    [Description("A collection of OCSP responses embedded into the signature.")]
    [Category("JAdESVerifier")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
		public OCSPResponseList OCSPs
		{
				get {
					try
					{
		  		// Read-only wrapper over the core's OCSP set, created with true.
		  		Core.OcspResponseList retVal  = obj.GetOcspSet();
					return retVal == null ? null : new OCSPResponseList(retVal, true, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
		}
		
	///<summary>
	///<p>Provides access to the proxy settings.
	///</summary>
    [Category("JAdESVerifier")]
    [Browsable(true)]
    [Description("The proxy server settings.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
		public ProxySettings Proxy
		{
				// Returns a new ProxySettings wrapper over the core's session settings on every
				// read. Core errors surface as SecureBlackboxJAdESVerifierException, not the
				// SecureBlackboxException used by the list properties.
				get {
					try
					{
		  		Core.ProxyOptions retVal  = obj.GetSessionSettings();
					return retVal == null ? null : new ProxySettings(retVal);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
		}
		
		/// <summary>
		/// Returning false tells the designer serializer to leave Proxy out of generated code, even
		/// though the property is browsable.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{ return false; }

    [Description("Provides details of all signatures found in the JWS/JAdES signature.")]
    [Category("JAdESVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		public JAdESSignatureList Signatures
		{
				get {
					try
					{
		  		// Read-only list of the signatures the core holds, wrapped with true; a null core
		  		// list gives null.
		  		Core.JAdESSignatureCoreList retVal  = obj.GetSignatures();
					return retVal == null ? null : new JAdESSignatureList(retVal, true, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
		}
		
	///<summary>
	///<p>Provides access to the network connection settings.
	///</summary>
    [Category("JAdESVerifier")]
    [Browsable(true)]
    [Description("Manages network connection settings.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
		public SocketSettings SocketSettings
		{
				get {
					try
					{
		  		// Built from the core's GetTlsSettings result; a new wrapper is returned on each
		  		// read.
		  		Core.SocketSettingsStore retVal  = obj.GetTlsSettings();
					return retVal == null ? null : new SocketSettings(retVal);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
		}
		
		/// <summary>
		/// Keeps SocketSettings out of designer-generated code, as with Proxy.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{ return false; }

    [Category("JAdESVerifier")]
    [Browsable(false)]
    [Description("Contains a collection of timestamps for the processed document.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		public TimestampInfoList Timestamps
		{
				get {
					try
					{
		  		// Backed by the core's GetActiveTimestamps collection.
		  		Core.TimestampInfoCollection retVal  = obj.GetActiveTimestamps();
					return retVal == null ? null : new TimestampInfoList(retVal, true, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
		}
		
	///<summary>
	///<p>Contains a set of client SSL certificates prepared for the next connection.
	///</summary>
    [Category("JAdESVerifier")]
    [Browsable(false)]
    [Description("The TLS client certificate chain.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public CertificateList TLSClientChain
		{
				get {
					try
					{
		  		// Settable like the other certificate lists. The value must wrap a
		  		// Core.CertificateList2.
		  		Core.CertificateList2 retVal  = obj.GetTlsClientChain();
					return retVal == null ? null : new CertificateList(retVal, false, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
                set {
                    try
                    {
                        obj.SetTlsClientChain((value == null ? null : (Core.CertificateList2)value.GetUnderlyingObject()));
                    }
                    catch(Core.SecureBlackboxException2 _ex)
                    {
                        throw new SecureBlackboxException(_ex);
                    }
                }
		}
		
	///<summary>
	///<p>Provides access to the list of certificates received from the remote TLS party during the most recent handshake.
	///</summary>
    [Category("JAdESVerifier")]
    [Description("The TLS server's certificate chain.")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		public CertificateList TLSServerChain
		{
				get {
					try
					{
		  		// Read-only and backed by the core's GetValidationCertificates list, wrapped with
		  		// true.
		  		Core.CertificateList2 retVal  = obj.GetValidationCertificates();
					return retVal == null ? null : new CertificateList(retVal, true, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
		}
		
	///<summary>
	///<p>Provides access to the TLS settings.
	///</summary>
    [Category("JAdESVerifier")]
    [Browsable(true)]
    [Description("Manages TLS layer settings.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
		public TLSSettings TLSSettings
		{
				get {
					try
					{
		  		// Backed by the core's GetValidatorSettings data and wrapped in a new TLSSettings
		  		// object on each read.
		  		Core.TlsSettingsData retVal  = obj.GetValidatorSettings();
					return retVal == null ? null : new TLSSettings(retVal);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
		}
		
		/// <summary>
		/// Keeps TLSSettings out of designer-generated code, like Proxy and SocketSettings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{ return false; }

    [Description("A list of trusted certificates for chain validation.")]
    [Category("JAdESVerifier")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates
		{
				get {
					try
					{
		  		// Read and write go through the core's trusted-certificate list, with the same
		  		// null handling as KnownCertificates.
		  		Core.CertificateList2 retVal  = obj.GetTrustedCertificates();
					return retVal == null ? null : new CertificateList(retVal, false, 0);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxException(_ex);
					}
				}
                set {
                    try
                    {
                        obj.SetTrustedCertificates((value == null ? null : (Core.CertificateList2)value.GetUnderlyingObject()));
                    }
                    catch(Core.SecureBlackboxException2 _ex)
                    {
                        throw new SecureBlackboxException(_ex);
                    }
                }
		}
		
	///<summary>
	///<p>Shows the validity of the signature (that is, whether all signatures are valid).
	///</summary>
    [Browsable(false)]
    [Category("JAdESVerifier")]
    [Description("The cumulative validity of all signatures.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue(false)]
		public bool AllSignaturesValid
		{
				get {
					try
					{
		  		// The value comes directly from the core's GetClientAuthRequested accessor; there
		  		// is no setter, and nothing in this class computes it.
		  		return obj.GetClientAuthRequested();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
		}
		
	///<summary>
	///<p>Specifies whether component should validate any present signatures when the JWS/JAdES signature is opened.
	///</summary>
    [Category("JAdESVerifier")]
    [Browsable(true)]
    [Description("Specifies whether component should validate any present signatures when the JWS/JAdES signature is opened.")]
    [DefaultValue(true)]
		public bool AutoValidateSignatures
		{
				get {
					try
					{
		  		// Backed by the core's IsClosing flag, which the constructor sets to true to match
		  		// DefaultValue(true).
		  		return obj.GetIsClosing();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetIsClosing(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Specifies whether the component should attempt to validate chain trust via a known Trusted List.
	///</summary>
    [Browsable(true)]
    [Category("JAdESVerifier")]
    [Description("Specifies whether the component should attempt to validate chain trust via a known Trusted List.")]
    [DefaultValue(false)]
		public bool CheckTrustedLists
		{
				get {
					try
					{
		  		// Uses the core's TrustedListCheck flag, which the constructor sets to false.
		  		return obj.GetTrustedListCheck();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetTrustedListCheck(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Specifies if the JWS compact serialization to be used.
	///</summary>
    [Category("JAdESVerifier")]
    [Browsable(true)]
    [Description("Specifies if the JWS compact serialization to be used.")]
    [DefaultValue(false)]
		public bool CompactForm
		{
				get {
					try
					{
		  		// Uses the core's CompactFormat flag; the constructor sets it to false.
		  		return obj.GetCompactFormat();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetCompactFormat(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Specifies payload content type.
	///</summary>
    [Category("JAdESVerifier")]
    [Browsable(false)]
    [Description("Specifies payload content type.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [DefaultValue("")]
		public string ContentType
		{
				get {
					try
					{
		  		// Read-only view of the core's GetLabel value.
		  		return obj.GetLabel();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
		}
		
	///<summary>
	///<p>Allows to pass an object byte array to the component.
	///</summary>
    [Category("JAdESVerifier")]
    [Browsable(false)]
    [Description("Use this property to pass a payload or an object data to component in the byte array form.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public byte[] DataBytes
		{
				get {
					try
					{
		  		// Returns the core's input data array directly.
		  		return obj.GetInputData();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		// The setter stores a clone, so changes the caller makes to its array after
		  		// assignment do not reach the core; null is passed through as null.
		  		obj.SetInputData((value == null ? null : (byte[]) value.Clone()));
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Defines the path to the file containing the object.
	///</summary>
    [Category("JAdESVerifier")]
    [Browsable(true)]
    [Description("A path to a file containing a payload or an object data.")]
    [DefaultValue("")]
		public string DataFile
		{
				get {
					try
					{
		  		// Backed by the core's InputFileName, which the constructor sets to "".
		  		return obj.GetInputFileName();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetInputFileName(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>A stream containing a payload or an object data.  Can be used to load the data programmatically.  If this property is set to a stream, the stream content is used instead of DataFile.
	///</summary>
    [Category("JAdESVerifier")]
    [Browsable(false)]
    [Description("A stream containing a payload or an object data.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
		public Stream DataStream
		{
				get {
					try
					{
		  		// Uses the core's second input-stream slot (InputStream2); OutputStream uses the
		  		// first.
		  		return obj.GetInputStream2();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetInputStream2(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Allows to pass an object string to the component.
	///</summary>
    [DefaultValue("")]
    [Category("JAdESVerifier")]
    [Browsable(false)]
    [Description("Use this property to pass a payload or an object data to component in the string form.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public string DataString
		{
				get {
					try
					{
		  		// Reads through GetDataTextFromBytes and writes through SetDataTextToBytes, so
		  		// DataString is a text view of the same data DataBytes reads, with the core doing
		  		// the conversion.
		  		return obj.GetDataTextFromBytes();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetDataTextToBytes(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Specifies whether a detached signature should be produced or verified.
	///</summary>
    [DefaultValue(false)]
    [Category("JAdESVerifier")]
    [Browsable(true)]
    [Description("Specifies whether a detached signature should be produced or verified.")]
		public bool Detached
		{
				get {
					try
					{
		  		// Backed by the core's Detached flag; the constructor sets it to false.
		  		return obj.GetDetached();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetDetached(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Specifies whether a payload should be extracted.
	///</summary>
    [DefaultValue(false)]
    [Description("Specifies whether a payload should be extracted.")]
    [Category("JAdESVerifier")]
    [Browsable(true)]
		public bool ExtractPayload
		{
				get {
					try
					{
		  		// Core ExtractPayload flag, false on a new instance.
		  		return obj.GetExtractPayload();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetExtractPayload(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Reserved.
	///</summary>
    [DefaultValue(false)]
    [Browsable(true)]
    [Description("Reserved.")]
    [Category("JAdESVerifier")]
		public bool FIPSMode
		{
				get {
					try
					{
		  		// Backed by the core's Dirty flag, which the constructor sets to false.
		  		return obj.GetDirty();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetDirty(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Specifies if the flattened signature to be used.
	///</summary>
    [Browsable(true)]
    [Description("Specifies if the flattened signature to be used.")]
    [DefaultValue(true)]
    [Category("JAdESVerifier")]
		public bool FlattenedSignature
		{
				get {
					try
					{
		  		// Backed by the core's Flattened flag, which the constructor sets to true.
		  		return obj.GetFlattened();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetFlattened(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Makes the component tolerant to chain validation errors.
	///</summary>
    [Browsable(true)]
    [Description("Makes the component tolerant to chain validation errors.")]
    [DefaultValue(false)]
    [Category("JAdESVerifier")]
		public bool IgnoreChainValidationErrors
		{
				get {
					try
					{
		  		// Backed by the core's IgnoreValidationErrors flag; false on a new instance.
		  		return obj.GetIgnoreValidationErrors();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetIgnoreValidationErrors(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Allows to pass an input byte array to the component to load the input from.
	///</summary>
    [Category("JAdESVerifier")]
    [Description("Use this property to pass the input to component in byte array form.")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes
		{
				get {
					try
					{
		  		// Stored through the core's RawCertificate accessors; the setter clones the array
		  		// like DataBytes does.
		  		return obj.GetRawCertificate();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetRawCertificate((value == null ? null : (byte[]) value.Clone()));
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Defines the path to the file to be signed.
	///</summary>
    [Category("JAdESVerifier")]
    [Description("The file to be signed.")]
    [Browsable(true)]
    [DefaultValue("")]
		public string InputFile
		{
				get {
					try
					{
		  		// Backed by the core's ServerAddress value, which the constructor sets to "".
		  		return obj.GetServerAddress();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetServerAddress(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Allows to pass a stream containing the JWS/JAdES signature.
	///</summary>
    [Browsable(false)]
    [Description("Stream containing the JWS/JAdES signature.")]
    [DefaultValue(null)]
    [Category("JAdESVerifier")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public Stream InputStream
		{
				get {
					try
					{
		  		// Reads and writes the core's CertificateStream slot.
		  		return obj.GetCertificateStream();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetCertificateStream(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Allows to pass an input string to the component. 
	///</summary>
    [Category("JAdESVerifier")]
    [Description("Use this property to pass the input to component in the string form.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public string InputString
		{
				get {
					try
					{
		  		// Backed by the core's InputText accessors.
		  		return obj.GetInputText();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetInputText(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Enables the offline operation mode.
	///</summary>
    [Category("JAdESVerifier")]
    [Description("Switches the component to offline mode.")]
    [DefaultValue(false)]
    [Browsable(true)]
		public bool OfflineMode
		{
				get {
					try
					{
		  		// Backed by the core's AllowIncompleteChain flag, false on a new instance.
		  		return obj.GetAllowIncompleteChain();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetAllowIncompleteChain(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Allows to access component's output as a byte array.
	///</summary>
    [Browsable(false)]
    [Description("Use this property to read the output the component object has produced.")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Category("JAdESVerifier")]
    [ReadOnly(true)]
		public byte[] OutputBytes
		{
				get {
					try
					{
		  		// Read-only; it returns the core's GetSigningData result.
		  		return obj.GetSigningData();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
		}
		
	///<summary>
	///<p>Defines where to save the signature.
	///</summary>
    [DefaultValue("")]
    [Category("JAdESVerifier")]
    [Description("Defines where to save the signature.")]
    [Browsable(true)]
		public string OutputFile
		{
				get {
					try
					{
		  		// Backed by the core's ProxyHost value, which the constructor sets to "".
		  		return obj.GetProxyHost();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetProxyHost(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Allows to pass a stream to the component where JAdES signature should be stored.
	///</summary>
    [Description("The stream where the signature would be saved.")]
    [Category("JAdESVerifier")]
    [DefaultValue(null)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
		public Stream OutputStream
		{
				get {
					try
					{
		  		// Uses the core's first input-stream slot (InputStream), separate from the
		  		// InputStream2 slot behind DataStream.
		  		return obj.GetInputStream();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetInputStream(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Allows to access component's output as a string.
	///</summary>
    [Description("Use this property to read the output the component object has produced.")]
    [Category("JAdESVerifier")]
    [DefaultValue("")]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
		public string OutputString
		{
				get {
					try
					{
		  		// Read-only; the value comes from the core's GetDataText.
		  		return obj.GetDataText();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
		}
		
	///<summary>
	///<p>Specifies a pre-defined profile to apply when creating the signature.
	///</summary>
    [DefaultValue("")]
    [Category("JAdESVerifier")]
    [Description("Specifies a pre-defined profile to apply when creating the signature.")]
    [Browsable(true)]
		public string Profile
		{
				get {
					try
					{
		  		// Backed by the core's CertificateFilter value, which starts as "".
		  		return obj.GetCertificateFilter();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetCertificateFilter(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Specifies the kind(s) of revocation check to perform for all chain certificates.
	///</summary>
    [DefaultValue(JAdESVerifierRevocationChecks.crcAuto)]
    [Category("JAdESVerifier")]
    [Browsable(true)]
    [Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
		public JAdESVerifierRevocationChecks RevocationCheck
		{
				get {
					try
					{
		  		// The core stores a plain int. The getter casts it to the enum without range
		  		// checking, so an int with no named member still comes back as an enum value.
		  		return (JAdESVerifierRevocationChecks) obj.GetRevocationCheckOption();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		// The setter casts the enum to its int value, so an enum value outside the named
		  		// members is passed on to the core as its raw number.
		  		obj.SetRevocationCheckOption((int)(value));
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	///<summary>
	///<p>Defines the point in time at which to verify signature validity.
	///</summary>
    [Category("JAdESVerifier")]
    [Description("The time point at which signature validity is to be established.")]
    [Browsable(true)]
    [DefaultValue("")]
		public string ValidationMoment
		{
				get {
					try
					{
		  		// Stored as a string in the core's ValidationTime; "" on a new instance.
		  		return obj.GetValidationTime();
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
				}
                set {
					try 
					{
		  		obj.SetValidationTime(value);
					}
					catch(Core.SecureBlackboxException2 _ex)
					{
						throw new SecureBlackboxJAdESVerifierException(_ex);
					}
                }
		}
		
	
	///<summary>
	///<p>Finalizes the class instance and resets its state.  Any unsaved changes will be persisted before exiting.
	///@param saveChanges Whether or not to apply any changes before exiting.
	///</summary>
		public void Close(bool saveChanges)
		{
			// Deferred license check shared by every public method. If the constructor did not
			// pass, this check runs with the current rtk, which may be null when no key was given.
			// If the check throws, rtk_pass stays false and the next call tries again.
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			try
			{
	   		// Core failures come back as SecureBlackboxJAdESVerifierException; the original
	   		// exception is passed to its constructor.
	   		obj.Close(saveChanges);
			}
			catch(Core.SecureBlackboxException2 _ex)
			{
				throw new SecureBlackboxJAdESVerifierException(_ex);
			}
		}
	
	///<summary>
	///<p>Finalizes the class instance and resets its state.  Any unsaved changes will be persisted before exiting. The asynchronous version. </p>
	///</summary>
		public Task CloseAsync(bool saveChanges) {
			// The license check runs on the caller's thread, before the busy test and the task, so
			// a license failure throws directly instead of faulting a task.
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			
			// Only one async operation may be pending per instance, whatever its kind. For
			// example, calling VerifyAsync while OpenAsync still runs throws
			// InvalidOperationException naming "OpenAsync".
			if (!(String.IsNullOrEmpty(asyncMethodName))) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// Set before the task starts, so a second async call made right after this one returns
			// already sees the name.
			asyncMethodName = "CloseAsync";
			
			// The task body runs the synchronous core call. Failure is reported in one of two
			// ways, depending on whether CloseCompleted has a subscriber at the moment the core
			// call fails.
			return Task.Factory.StartNew(delegate() {
				Core.SecureBlackboxException2 ex = null;
				try
				{
					obj.Close(saveChanges);
					
				}
				catch(Core.SecureBlackboxException2 _ex)
				{
					// With a CloseCompleted subscriber, the core exception is kept for the event
					// args and the task completes normally. Without one, it is rethrown wrapped,
					// and the returned task faults.
					ex = _ex;
					if (CloseCompleted == null) throw new SecureBlackboxJAdESVerifierException(_ex);
				}
				finally {
					// The name is cleared before the completion event is raised, so a
					// CloseCompleted handler may itself start another async call.
					asyncMethodName = "";
			
			// The event fires on success too, with error fields left unset. A non-null ex is the
			// only case that fills in the code and description.
			if (CloseCompleted != null) {
							JAdESVerifierAsyncCompletedEventArgs e = new JAdESVerifierAsyncCompletedEventArgs();
							if (ex != null) {
								e._ErrorCode = ex.GetErrorCode();
								e._Description = ex.GetDescription();
							}
							// An exception thrown by this handler escapes the finally block and
							// faults the task; asyncMethodName has already been cleared.
							CloseCompleted(this, e);
						}
				
				}
			});
		}


	///<summary>
	///<p>Sets or retrieves component configuration settings.  
	///@param configurationString A semicolon-separated list of component configurations.
	///</summary>
	public string Config(string configurationString)
	{
		// Even a query like "NodeID" needs the license check to pass first.
		if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
		// An exact, case-sensitive match on "NodeID" is answered locally from
		// NodeInfo.NodeIdentityProvider and never reaches the core.
		if (configurationString == "NodeID") return NodeInfo.NodeIdentityProvider.GetNodeId();
		
		try
		{
				// Any other string, including one that only differs from "NodeID" in case, goes to
				// the core's HandleConfig, and its return value is returned to the caller.
				return obj.HandleConfig(configurationString);
		}
		catch(Core.SecureBlackboxException2 _ex)
		{
			throw new SecureBlackboxJAdESVerifierException(_ex);
		}
	}

	///<summary>
	///<p>Overloaded.  Runs a component action in the same way as calling a method.  The actions available are dependent on the component.
	///@param actionID The ID of the action to run.
	///@param actionParams The parameters to the action (required).
	///</summary>
	public string DoAction(string actionID, string actionParams)
	{
		if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
		
		try
		{
  		// The action id and parameters are passed to the core as they are, and its string result
  		// is returned unchanged.
  		return obj.DoAction(actionID, actionParams);
		}
		catch(Core.SecureBlackboxException2 _ex)
		{
			throw new SecureBlackboxJAdESVerifierException(_ex);
		}
	}

	///<summary>
	///<p>Parses and read the input.</p>
	///<p>
	///<p>This method will parse and read the input given in the InputFile (or InputStream) properties and build the list of signatures and timestamps. If the AutoValidateSignatures enabled it will also validate each signature.</p>
	///
	///</summary>
		public void Open()
		{
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			try
			{
	   		// Open calls into the core synchronously, so the Fire methods above can raise their
	   		// events on this thread before Open returns.
	   		obj.Open();
			}
			catch(Core.SecureBlackboxException2 _ex)
			{
				throw new SecureBlackboxJAdESVerifierException(_ex);
			}
		}
	
	///<summary>
	///<p>Parses and read the input. The asynchronous version. </p>
	///</summary>
		public Task OpenAsync() {
			// Same sequence as CloseAsync: the license check and busy test run on the caller's
			// thread, and the name is recorded before the task starts.
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			
			if (!(String.IsNullOrEmpty(asyncMethodName))) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "OpenAsync";
			
			return Task.Factory.StartNew(delegate() {
				Core.SecureBlackboxException2 ex = null;
				try
				{
					obj.Open();
					
				}
				catch(Core.SecureBlackboxException2 _ex)
				{
					ex = _ex;
					// The task faults with the wrapped exception only when OpenCompleted has no
					// subscriber; otherwise the error is reported in the event args.
					if (OpenCompleted == null) throw new SecureBlackboxJAdESVerifierException(_ex);
				}
				finally {
					// Cleared before OpenCompleted is raised, so the handler may start the next
					// async call, for example VerifyAsync.
					asyncMethodName = "";
			
			if (OpenCompleted != null) {
							JAdESVerifierAsyncCompletedEventArgs e = new JAdESVerifierAsyncCompletedEventArgs();
							if (ex != null) {
								e._ErrorCode = ex.GetErrorCode();
								e._Description = ex.GetDescription();
							}
							// Raised inside the task body, not on the thread that called
							// OpenAsync.
							OpenCompleted(this, e);
						}
				
				}
			});
		}

	///<summary>
	///<p>Resets the component to its initial state.</p>
	///<p>
	///<p>This method clears all the component properties and restores them to their default values.</p>
	///
	///</summary>
		public void Reset()
		{
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			try
			{
	   		// Core exceptions are wrapped; the class does not reset its own license or
	   		// async-tracking fields here.
	   		obj.Reset();
			}
			catch(Core.SecureBlackboxException2 _ex)
			{
				throw new SecureBlackboxJAdESVerifierException(_ex);
			}
		}

	///<summary>
	///<p>Re-validates a currently selected signature with an updated validation moment.</p>
	///<p>
	///<p>This method re-validates a signature selected with the SelectInfo method using the time point specified in the ValidationMoment property.  Use this method to check the status of a signature in time.</p>
	///@param sigLabel The label of the signature to revalidate.
	///
	///</summary>
		public void Revalidate(string sigLabel)
		{
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			try
			{
	   		// The label goes to the core unchanged; errors such as an unknown label come back as
	   		// wrapped core exceptions.
	   		obj.Revalidate(sigLabel);
			}
			catch(Core.SecureBlackboxException2 _ex)
			{
				throw new SecureBlackboxJAdESVerifierException(_ex);
			}
		}
	
	///<summary>
	///<p>Re-validates a currently selected signature with an updated validation moment. The asynchronous version. </p>
	///</summary>
		public Task RevalidateAsync(string sigLabel) {
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			
			if (!(String.IsNullOrEmpty(asyncMethodName))) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// Shares asyncMethodName with the other Async methods, so RevalidateAsync cannot
			// overlap a pending OpenAsync or VerifyAsync.
			asyncMethodName = "RevalidateAsync";
			
			return Task.Factory.StartNew(delegate() {
				Core.SecureBlackboxException2 ex = null;
				try
				{
					obj.Revalidate(sigLabel);
					
				}
				catch(Core.SecureBlackboxException2 _ex)
				{
					ex = _ex;
					// As in the other Async methods, a subscribed RevalidateCompleted turns a core
					// failure into event data and the task completes normally.
					if (RevalidateCompleted == null) throw new SecureBlackboxJAdESVerifierException(_ex);
				}
				finally {
					// The finally block runs after the catch, including when the catch rethrows,
					// so the busy marker is cleared on every path.
					asyncMethodName = "";
			
			if (RevalidateCompleted != null) {
							JAdESVerifierAsyncCompletedEventArgs e = new JAdESVerifierAsyncCompletedEventArgs();
							if (ex != null) {
								e._ErrorCode = ex.GetErrorCode();
								e._Description = ex.GetDescription();
							}
							RevalidateCompleted(this, e);
						}
				
				}
			});
		}

	///<summary>
	///<p>Selects the specified element and marks it to be revalidated if needed.</p>
	///<p>
	///<p>Use this method to select a signature or sequence marker from the list of such entities discovered in the Verify command and query its properties.  EntityLabel is a signature label received via the EntityLabel event parameter during the Verify process.</p>
	///@param entityLabel The label of the entity to select.
	///@param infoType Indicates the kind of entity to select.
	///@param clearSelection Removes the current selection.
	///
	///</summary>
		public void SelectInfo(string entityLabel, int infoType, bool clearSelection)
		{
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			try
			{
	   		// The synchronous public name is SelectInfo, but the call goes to the core's
	   		// RunSelectInfo, passing all three arguments unchanged.
	   		obj.RunSelectInfo(entityLabel, infoType, clearSelection);
			}
			catch(Core.SecureBlackboxException2 _ex)
			{
				throw new SecureBlackboxJAdESVerifierException(_ex);
			}
		}
	
	///<summary>
	///<p>Selects the specified element and marks it to be revalidated if needed. The asynchronous version. </p>
	///</summary>
		public Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection) {
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			
			if (!(String.IsNullOrEmpty(asyncMethodName))) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// Claims the single async slot for this instance until the task's finally block clears
			// it.
			asyncMethodName = "SelectInfoAsync";
			
			return Task.Factory.StartNew(delegate() {
				Core.SecureBlackboxException2 ex = null;
				try
				{
					obj.RunSelectInfo(entityLabel, infoType, clearSelection);
					
				}
				catch(Core.SecureBlackboxException2 _ex)
				{
					ex = _ex;
					// Without a SelectInfoCompleted subscriber, the wrapped exception faults the
					// returned task.
					if (SelectInfoCompleted == null) throw new SecureBlackboxJAdESVerifierException(_ex);
				}
				finally {
					asyncMethodName = "";
			
			if (SelectInfoCompleted != null) {
							JAdESVerifierAsyncCompletedEventArgs e = new JAdESVerifierAsyncCompletedEventArgs();
							if (ex != null) {
								e._ErrorCode = ex.GetErrorCode();
								e._Description = ex.GetDescription();
							}
							SelectInfoCompleted(this, e);
						}
				
				}
			});
		}

	///<summary>
	///<p>Invalidates a currently selected signature.</p>
	///<p>
	///<p>Use this method to invalidate a signature selected with the SelectInfo method.</p>
	///@param sigLabel The label of the signature to unsign.
	///
	///</summary>
		public void Unsign(string sigLabel)
		{
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			try
			{
	   		// Passes the label straight to the core; this wrapper checks nothing else first.
	   		obj.Unsign(sigLabel);
			}
			catch(Core.SecureBlackboxException2 _ex)
			{
				throw new SecureBlackboxJAdESVerifierException(_ex);
			}
		}
	
	///<summary>
	///<p>Invalidates a currently selected signature. The asynchronous version. </p>
	///</summary>
		public Task UnsignAsync(string sigLabel) {
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			
			if (!(String.IsNullOrEmpty(asyncMethodName))) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// The slot name lets a conflicting call report which operation is still running.
			asyncMethodName = "UnsignAsync";
			
			return Task.Factory.StartNew(delegate() {
				Core.SecureBlackboxException2 ex = null;
				try
				{
					obj.Unsign(sigLabel);
					
				}
				catch(Core.SecureBlackboxException2 _ex)
				{
					ex = _ex;
					// As with the other Async methods, a subscribed UnsignCompleted receives the
					// error code and description instead of a faulted task.
					if (UnsignCompleted == null) throw new SecureBlackboxJAdESVerifierException(_ex);
				}
				finally {
					asyncMethodName = "";
			
			if (UnsignCompleted != null) {
							JAdESVerifierAsyncCompletedEventArgs e = new JAdESVerifierAsyncCompletedEventArgs();
							if (ex != null) {
								e._ErrorCode = ex.GetErrorCode();
								e._Description = ex.GetDescription();
							}
							UnsignCompleted(this, e);
						}
				
				}
			});
		}

	///<summary>
	///<p>Verifies the signature against the currently set validation time and using the current settings. </p>
	///<p>
	///<p>Call this method to validate all signatures (and timestamps) in the document, after an input file has been parsed.  The validation is performed against a point in time identified by the ValidationMoment property and using the current validation context configuration.</p>
	///
	///</summary>
		public void Verify()
		{
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			try
			{
	   		// Verify runs synchronously in the core, so signature, timestamp and chain events are
	   		// raised through the Fire methods before it returns.
	   		obj.Verify();
			}
			catch(Core.SecureBlackboxException2 _ex)
			{
				throw new SecureBlackboxJAdESVerifierException(_ex);
			}
		}
	
	///<summary>
	///<p>Verifies the signature against the currently set validation time and using the current settings.  The asynchronous version. </p>
	///</summary>
		public Task VerifyAsync() {
			if(!rtk_pass) { Core.RuntimeLicenseStore.CheckRuntimeLicense(832, typeof(nsoftware.SecureBlackbox.JAdESVerifier), rtk); rtk_pass = true; }
			
			if (!(String.IsNullOrEmpty(asyncMethodName))) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// Marks the instance busy; a concurrent call to any Async method now throws until this
			// task's finally block runs.
			asyncMethodName = "VerifyAsync";
			
			return Task.Factory.StartNew(delegate() {
				Core.SecureBlackboxException2 ex = null;
				try
				{
					obj.Verify();
					
				}
				catch(Core.SecureBlackboxException2 _ex)
				{
					ex = _ex;
					// Only a Core.SecureBlackboxException2 is caught. An exception of another type
					// skips this catch and faults the task, while the finally block still clears
					// the name and, with a subscriber, raises VerifyCompleted with ex still null.
					if (VerifyCompleted == null) throw new SecureBlackboxJAdESVerifierException(_ex);
				}
				finally {
					asyncMethodName = "";
			
			// VerifyCompleted receives an args object with no error fields set on success, so a
			// handler must read the error code to tell success from failure.
			if (VerifyCompleted != null) {
							JAdESVerifierAsyncCompletedEventArgs e = new JAdESVerifierAsyncCompletedEventArgs();
							if (ex != null) {
								e._ErrorCode = ex.GetErrorCode();
								e._Description = ex.GetDescription();
							}
							VerifyCompleted(this, e);
						}
				
				}
			});
		}




	}
}
