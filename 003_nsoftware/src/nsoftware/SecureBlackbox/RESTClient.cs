/*
 * Wraps a core HTTP request client in a component that forwards every property, verb method and
 * configuration call to it, and turns core errors into the component's public exception types. The
 * class implements the core's callback interfaces, so the core reports cookies, progress,
 * redirects, TLS steps and signing requests by calling the Fire methods here. Each Fire method
 * builds an event-args object, calls the subscribed handler, and copies any out values back into
 * the arrays the core passed in. Every public method first runs a one-time license check guarded
 * by rtk_pass. Each Async method runs the matching blocking call on a task, and the shared
 * asyncMethodName field allows only one pending async call per instance.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;
namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// The four core interfaces let the core client call back into this instance, which is why the
  /// instance passes itself to the core constructor in Init. The instance owns that core object and
  /// releases it in Dispose.
  /// </summary>
  public class RESTClient : IDisposable, Core.IRestSessionCore, Core.IDynamicDataEvents, Core.IHttpClientEvents, Core.ISupercoreEvents
  {
    #region License and Disposal
    static private readonly object licenseManagerLock = new object();
    /// <summary>
    /// This id is passed to every ValidateLicense call and to GetRuntimeLicense in this class, so
    /// the license check and the key lookup always refer to the same entry.
    /// </summary>
    private const int RuntimeLicenseId = 677;
    /// <summary>
    /// The core client that does the work. Init creates it, every property and method forwards to
    /// it, and MyDispose releases it.
    /// </summary>
    private Core.RestRequestClient obj;
    /// <summary>
    /// A fresh object is created for each instance and handed to the core client at construction.
    /// SyncRoot does not return this field; it reads and writes the core's context instead.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// The cached runtime key. It is set from a constructor argument, from the RuntimeLicense
    /// setter, or filled in lazily by the RuntimeLicense getter. A null value is passed on as it
    /// stands to ValidateLicense when a method performs the deferred check.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Once true, no method calls ValidateLicense again. Init sets it when FeatureFlags reports
    /// support or when a constructor key validates. Otherwise the first public method sets it after
    /// its own validation call returns.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// MyDispose disposes this object and sets it to null when it is present.
    /// </summary>
    private License lob;

    /// <summary>
    /// Static, so every instance sees the same value. GetHttpContext returns it whenever it is not
    /// null.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Returns null, so GetHttpContext yields null unless httpCtx has been set.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Any exception raised during the lookup is swallowed, and the method returns null instead of
    /// letting it reach the caller.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      } catch { return null; }
    }

	  /// <summary>
	  /// No container and no key, so licensing rests on FeatureFlags or on the deferred check in
	  /// the first method called.
	  /// </summary>
	  public RESTClient() : base() 
    { 
      this.Init((IContainer)null, (String)null);
    }

    /// <summary>
    /// A non-null key is validated during construction, unless FeatureFlags reports support, in
    /// which case the key is neither stored nor validated.
    /// </summary>
    public RESTClient(String rtk) : base() 
    { 
      this.Init(null, rtk);
    }

    /// <summary>
    /// Registers the instance with the designer container and leaves licensing to FeatureFlags or
    /// to the deferred check.
    /// </summary>
    public RESTClient(IContainer container) 
    { 
      this.Init(container, (String)null);
    }

    /// <summary>
    /// Holds the name of the pending Async method, and the empty string while none is pending. Each
    /// Async method checks it, sets it before starting its task, and the task clears it in its
    /// finally block, so a single value covers all the verbs.
    /// </summary>
    private string asyncMethodName = "";

    /// <summary>
    /// Combines container registration with an up-front key check, in the same order Init uses for
    /// the other constructors.
    /// </summary>
    public RESTClient(IContainer container, String rtk) 
    { 
      this.Init(container, rtk);
    }

    /// <summary>
    /// The steps run in a fixed order: container registration, endpoint connection, core
    /// construction with defaults, and only then licensing. A core error thrown while building or
    /// configuring the core is swallowed here. With a null key and no FeatureFlags support,
    /// rtk_pass stays false and validation is deferred to the first method call.
    /// </summary>
    private void Init(IContainer container, String rtk) {
      if (container != null) {
        // A ContainerHandle wrapping this instance is added, so the container holds the component
        // through that handle.
        container.Add(new ContainerHandle(this));
      }

      // This runs on every construction, before the core client exists and before any license
      // step.
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

      try
      {
        // The same object is given to the core constructor on the next line, so it must exist
        // before that call.
        syncObj = new System.Object();
        obj = new Core.RestRequestClient(this, syncObj);
        // Zero auth flags matches the DefaultValue(0) on AuthTypes.
        obj.SetAuthFlags(0);
        // The false value here matches the DefaultValue(false) on FIPSMode, whose accessors use
        // this pair of calls.
        obj.SetDirty(false);
        // The core stores 0 here. KeepAlivePolicy casts that value back to its enum on read.
        obj.SetKeepAlivePolicy(0);
        // An empty path matches the DefaultValue("") on OutputFile.
        obj.SetOutputFilePath("");
      }
      catch (Core.SecureBlackboxErrorBase) {}

      // When this check passes, the constructor key is ignored: it is not stored, not validated,
      // and not sent to the endpoint. Methods then skip validation entirely because rtk_pass is
      // already true.
      if(Core.FeatureFlags.IsSupported())
      {
        rtk_pass = true;
        return;
      }
      if (rtk != null) {
        this.rtk = rtk;
        // If this call throws, the exception leaves the constructor before rtk_pass is set. The
        // key was already cached on the line above.
        Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk);
        rtk_pass = true;
        // The endpoint receives the key only after validation has returned without throwing.
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        return;
      }
    }

    /// <summary>
    /// The license object is disposed and cleared first, then the core client is disposed. obj
    /// itself is not set to null here.
    /// </summary>
    private void MyDispose() {
      if (lob != null) { lob.Dispose(); lob = null; } 
      if (obj != null) {obj.Dispose();}
    }

    /// <summary>
    /// The getter prefers the cached key, then asks the key store, and it never returns null. The
    /// setter treats "-" as a request to clear the key, and it ignores null or empty input. Neither
    /// accessor touches rtk_pass or validates anything.
    /// </summary>
    [Category("RESTClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			get { 
				// A cached non-empty key returns at once, without contacting the key store or the
				// endpoint.
				if ((rtk != null) && (rtk.Length > 0)) { return rtk; }

        try
				{
					// Passed by reference to the key store. Its value is not read after the call.
					int rc_rtk = 0;
					// Any exception from the store is swallowed below, so a failed lookup leaves
					// rtk as it was before, which may be null or empty.
					rtk = Core.RuntimeKeyStore.GetRuntimeLicense(RuntimeLicenseId, typeof(RESTClient), ref rc_rtk);
				}
				catch (System.Exception)
				{
				}

        // Only a non-empty key obtained from the store is pushed to the endpoint.
        if (!string.IsNullOrEmpty(rtk))
        {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }

        // Null becomes the empty string. For example, if the store returns null the caller gets
        // "", and the next get queries the store again.
        if (rtk != null) { return rtk; }
        return "";
			}
			set {
        // "-" is a sentinel. It clears the cache and sends an empty key to the endpoint, so a
        // later get falls back to the key store.
        if (value == "-") {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
          return;
        }
        // Null or "" leaves the previous key in place. Any other value replaces the cache and is
        // sent to the endpoint, without being validated here.
        if (!(value == null) && (value.Length > 0)) {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
			}
    }

    /// <summary>
    /// Only the disposing path releases anything; a call with false does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        MyDispose();
      }
    }

    public void Dispose()
    {
      // Resources are released first, then finalization is suppressed for this instance.
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    #endregion

    #region Events

    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    [Description("Fired to report a received cookie.")]
    public event OnCookieHandler OnCookie;

    [Description("Marks the start of the incoming HTML document or file.")]
    public event OnDocumentBeginHandler OnDocumentBegin;

    [Description("Marks the successful receipt of the incoming HTML document or file.")]
    public event OnDocumentEndHandler OnDocumentEnd;

    /// <summary>
    /// The handler receives BytesNeeded from FireDynamicDataNeeded. The DynamicData property sets
    /// the core's request bytes.
    /// </summary>
    [Description("Requests a portion of data to be uploaded from the application.")]
    public event OnDynamicDataNeededHandler OnDynamicDataNeeded;

    /// <summary>
    /// Besides errors reported by the core, this event also receives failures thrown by the
    /// handlers of the other events, each wrapped with error code -1.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;


    [Description("Fires when the request headers have been formed and are about to be sent to the server.")]
    public event OnHeadersPreparedHandler OnHeadersPrepared;

    [Description("Fires when the HTTP response headers have just been received from the server.")]
    public event OnHeadersReceivedHandler OnHeadersReceived;

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    [Description("Fires periodically during the data transfer.")]
    public event OnProgressHandler OnProgress;

    [Description("Fires when the server suggests a redirect.")]
    public event OnRedirectionHandler OnRedirection;

    [Description("Fires when a remote TLS party requests a client certificate.")]
    public event OnTLSCertNeededHandler OnTLSCertNeeded;

    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;

    [Description("Fires when a TLS handshake with Host successfully completes.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
    public event OnTLSHandshakeHandler OnTLSHandshake;

    [Description("Notifies the application about the PSK key exchange.")]
    public event OnTLSPSKHandler OnTLSPSK;

    [Description("Reports the graceful closure of a TLS connection.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

    /// <summary>
    /// Each Completed event is raised from the worker task of its matching Async method. When no
    /// handler is attached, a core error faults the returned Task instead of being reported here.
    /// </summary>
    public event OnDeleteCompletedHandler DeleteCompleted;
    public event OnGetCompletedHandler GetCompleted;
    public event OnHeadCompletedHandler HeadCompleted;
    public event OnOptionsCompletedHandler OptionsCompleted;
    public event OnPostCompletedHandler PostCompleted;
    public event OnPostBytesCompletedHandler PostBytesCompleted;
    public event OnPostFileCompletedHandler PostFileCompleted;
    public event OnPostJSONCompletedHandler PostJSONCompleted;
    public event OnPostStreamCompletedHandler PostStreamCompleted;
    public event OnPostWebFormCompletedHandler PostWebFormCompleted;
    public event OnPostXMLCompletedHandler PostXMLCompleted;
    public event OnPutCompletedHandler PutCompleted;
    public event OnPutBytesCompletedHandler PutBytesCompleted;
    public event OnPutFileCompletedHandler PutFileCompleted;
    public event OnPutJSONCompletedHandler PutJSONCompleted;
    public event OnPutStreamCompletedHandler PutStreamCompleted;
    public event OnPutXMLCompletedHandler PutXMLCompleted;
    public event OnTraceCompletedHandler TraceCompleted;



    /// <summary>
    /// Every Fire method follows the same pattern: it does nothing without a subscriber, fills the
    /// event args, and calls the handler. It turns a handler exception into an error with code -1,
    /// reports that through OnError, and then records it on the core with SetError, without
    /// rethrowing. This one also passes along the core's operation id, a string id and the raw core
    /// object.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj)
    {
      if (OnSupercoreIntercept != null) {
        RESTClientSupercoreInterceptEventArgs e = new RESTClientSupercoreInterceptEventArgs();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        // Every event args object in this class gets its Charset from obj.GetName(), so obj must
        // be non-null whenever the core raises an event.
        e.Charset = obj.GetName();
        try {
          OnSupercoreIntercept(this, e);
        } catch (System.Exception ex) {
          // Code -1 marks failures raised inside application handlers, as distinct from codes
          // supplied by the core. The handler's message is appended to the fixed text.
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          // The error is recorded on the core only after OnError has run, so the core learns of
          // the failure even when no one listens to OnError.
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCookie(string cookieText)
    {
      // The cookie text is passed through as received, and nothing is copied back to the core.
      if (OnCookie != null) {
        RESTClientCookieEventArgs e = new RESTClientCookieEventArgs();
        e._CookieText = cookieText;
        e.Charset = obj.GetName();
        try {
          OnCookie(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Cookie event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDocumentBegin()
    {
      // No data travels with this event beyond Charset.
      if (OnDocumentBegin != null) {
        RESTClientDocumentBeginEventArgs e = new RESTClientDocumentBeginEventArgs();
        e.Charset = obj.GetName();
        try {
          OnDocumentBegin(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DocumentBegin event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDocumentEnd()
    {
      // Mirrors FireDocumentBegin and carries only Charset.
      if (OnDocumentEnd != null) {
        RESTClientDocumentEndEventArgs e = new RESTClientDocumentEndEventArgs();
        e.Charset = obj.GetName();
        try {
          OnDocumentEnd(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DocumentEnd event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDynamicDataNeeded(int bytesNeeded)
    {
      // bytesNeeded tells the handler how much data the core is asking for. The handler's reply
      // goes through the DynamicData property, not through these args.
      if (OnDynamicDataNeeded != null) {
        RESTClientDynamicDataNeededEventArgs e = new RESTClientDynamicDataNeededEventArgs();
        e._BytesNeeded = bytesNeeded;
        e.Charset = obj.GetName();
        try {
          OnDynamicDataNeeded(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DynamicDataNeeded event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      // A handler exception here is not sent back to OnError, which would call the same failing
      // handler again. It is only recorded on the core.
      if (OnError != null) {
        RESTClientErrorEventArgs e = new RESTClientErrorEventArgs();
        e._ErrorCode = errorCode;
        e._Description = description;
        e.Charset = obj.GetName();
        try {
          OnError(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
    {
      // signedData is a one-element in/out array. Element 0 seeds the args, and the handler's
      // result is written back even if the handler threw. For example, if the core passes {""} and
      // the handler sets the signed data to "AB12", the core then reads "AB12" from signedData[0].
      if (OnExternalSign != null) {
        RESTClientExternalSignEventArgs e = new RESTClientExternalSignEventArgs();
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        e._SignedData = signedData[0];
        e.Charset = obj.GetName();
        try {
          OnExternalSign(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
        // Runs after the catch block, so whatever the handler assigned before failing still
        // reaches the core.
        signedData[0] = e._SignedData;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeadersPrepared()
    {
      // Raised before the request is sent. It carries only Charset, and the headers are read
      // through RequestHeaders.
      if (OnHeadersPrepared != null) {
        RESTClientHeadersPreparedEventArgs e = new RESTClientHeadersPreparedEventArgs();
        e.Charset = obj.GetName();
        try {
          OnHeadersPrepared(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the HeadersPrepared event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeadersReceived()
    {
      // Headers are not passed in the args. A handler reads them through ResponseHeaders, along
      // with StatusCode and ReasonPhrase.
      if (OnHeadersReceived != null) {
        RESTClientHeadersReceivedEventArgs e = new RESTClientHeadersReceivedEventArgs();
        e.Charset = obj.GetName();
        try {
          OnHeadersReceived(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the HeadersReceived event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam)
    {
      // The core's event id and parameter string are passed through unchanged, and nothing is
      // returned to the core.
      if (OnNotification != null) {
        RESTClientNotificationEventArgs e = new RESTClientNotificationEventArgs();
        e._EventID = eventID;
        e._EventParam = eventParam;
        e.Charset = obj.GetName();
        try {
          OnNotification(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProgress(long total, long current, bool[] cancel)
    {
      // cancel is a one-element in/out array. For example, if the core passes {false} and the
      // handler sets Cancel to true, cancel[0] becomes true once the handler returns. With no
      // subscriber the array is left untouched.
      if (OnProgress != null) {
        RESTClientProgressEventArgs e = new RESTClientProgressEventArgs();
        e._Total = total;
        e._Current = current;
        e._Cancel = cancel[0];
        e.Charset = obj.GetName();
        try {
          OnProgress(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
        // Copied back after the try and catch blocks, so it still runs when the handler threw.
        cancel[0] = e._Cancel;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRedirection(string oldURL, string[] newURL, bool[] allowRedirection)
    {
      // Both newURL and allowRedirection are one-element in/out arrays, so a handler can rewrite
      // the target, veto the redirect, or both. For example, the core passes newURL {"/a"} with
      // allow {true}, the handler sets NewURL to "/b", and the core reads "/b" and true.
      if (OnRedirection != null) {
        RESTClientRedirectionEventArgs e = new RESTClientRedirectionEventArgs();
        e._OldURL = oldURL;
        e._NewURL = newURL[0];
        e._AllowRedirection = allowRedirection[0];
        e.Charset = obj.GetName();
        try {
          OnRedirection(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Redirection event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
        // Both values are written back even if the handler threw, including any changes it made
        // before failing.
        newURL[0] = e._NewURL;
        allowRedirection[0] = e._AllowRedirection;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames)
    {
      // host and the CA names string are passed through unchanged, and nothing flows back through
      // this method. A handler works through other members such as TLSClientChain.
      if (OnTLSCertNeeded != null) {
        RESTClientTLSCertNeededEventArgs e = new RESTClientTLSCertNeededEventArgs();
        e._Host = host;
        e._CANames = CANames;
        e.Charset = obj.GetName();
        try {
          OnTLSCertNeeded(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
    {
      // accept is an in/out array. The args start with the core's value in element 0, and the
      // handler's decision is copied back. With no subscriber the core's value stays as it was.
      if (OnTLSCertValidate != null) {
        RESTClientTLSCertValidateEventArgs e = new RESTClientTLSCertValidateEventArgs();
        e._ServerHost = serverHost;
        e._ServerIP = serverIP;
        e._Accept = accept[0];
        e.Charset = obj.GetName();
        try {
          OnTLSCertValidate(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
        // The decision is written back after the catch block, so a handler that sets Accept and
        // then throws still has its value applied.
        accept[0] = e._Accept;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
    {
      // The connection id bytes are handed to the handler as they are. abort works as an in/out
      // flag, just like cancel in FireProgress.
      if (OnTLSEstablished != null) {
        RESTClientTLSEstablishedEventArgs e = new RESTClientTLSEstablishedEventArgs();
        e._Host = host;
        e._Version = version;
        e._Ciphersuite = ciphersuite;
        e._ConnectionId = connectionId;
        e._Abort = abort[0];
        e.Charset = obj.GetName();
        try {
          OnTLSEstablished(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
        // A handler that set Abort before throwing still has that value passed back to the core.
        abort[0] = e._Abort;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort)
    {
      // Fired before the handshake begins. The handler can return an abort request through
      // abort[0].
      if (OnTLSHandshake != null) {
        RESTClientTLSHandshakeEventArgs e = new RESTClientTLSHandshakeEventArgs();
        e._Host = host;
        e._Abort = abort[0];
        e.Charset = obj.GetName();
        try {
          OnTLSHandshake(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
        abort[0] = e._Abort;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(string host, string hint)
    {
      // Passes the host and the server's hint. Nothing is copied back into parameters, because
      // FireTLSPSK has no array parameter.
      if (OnTLSPSK != null) {
        RESTClientTLSPSKEventArgs e = new RESTClientTLSPSKEventArgs();
        e._Host = host;
        e._Hint = hint;
        e.Charset = obj.GetName();
        try {
          OnTLSPSK(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host)
    {
      // Carries only the host, and nothing flows back to the core.
      if (OnTLSShutdown != null) {
        RESTClientTLSShutdownEventArgs e = new RESTClientTLSShutdownEventArgs();
        e._Host = host;
        e.Charset = obj.GetName();
        try {
          OnTLSShutdown(this, e);
        } catch (System.Exception ex) {
          Core.SecureBlackboxErrorBase _ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          RESTClientErrorEventArgs ee = new RESTClientErrorEventArgs();
          ee._ErrorCode = _ex.GetErrorCode();
          ee._Description = _ex.GetDescription();
          if (OnError != null)
            OnError(this, ee);
          obj.SetError(_ex);
        }
      }
    }

    #endregion


    #region Properties

    /// <summary>
    /// Forwards to the core's context value, which is separate from the syncObj field handed to the
    /// core in Init.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get { return obj.GetContext(); }
      set { obj.SetContext(value); }
    }

    /// <summary>
    /// Each get builds a new CertificateList around the core list, passing false and 0. The setter
    /// passes the wrapped core list, or null. Core errors here become the general exception type,
    /// not the RESTClient-specific one used by most other members.
    /// </summary>
    [Description("The certificates that must be rejected as trust anchors.")]
    [Category("RESTClient")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList BlockedCertificates {
      get { try { Core.CertificateList2 ret5609 = obj.GetBlockedCertificates(); return ret5609 != null ? new CertificateList(ret5609, false, 0) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      set { try { obj.SetBlockedCertificates(value != null ? (Core.CertificateList2) value.GetUnderlyingObject() : null); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
    }




    /// <summary>
    /// There is no setter. Each get wraps the core's handshake info in a new TLSConnectionInfo, or
    /// returns null when the core has none.
    /// </summary>
    [Category("RESTClient")]
    [Description("Returns the details of the underlying network connection.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TLSConnectionInfo ConnectionInfo {
      get { try { Core.ConnectionInfoCore retI = obj.GetHandshakeInfo(); return retI != null ? new TLSConnectionInfo(retI) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

		/// <summary>	Generated to support designer.	 </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeConnectionInfo() {
      // Returning false keeps the designer from serializing this read-only value.
      return false;
    }

    /// <summary>
    /// Read-only. Settings are changed through the members of the returned wrapper, which is
    /// created anew on each get.
    /// </summary>
    [Description("Provides access to external signing and DC parameters.")]
    [Category("RESTClient")]
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExternalCrypto ExternalCrypto {
      get { try { Core.ExternalCryptoSettings retI = obj.GetSigningPolicy(); return retI != null ? new ExternalCrypto(retI) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

		/// <summary>	Generated to support designer.	 </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      // False keeps the designer from serializing the value, so any external crypto settings must
      // be made in code.
      return false;
    }


    /// <summary>
    /// Same wrap and unwrap pattern as BlockedCertificates, backed by the core's known certificate
    /// list.
    /// </summary>
    [Description("Additional certificates for chain validation.")]
    [Category("RESTClient")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList KnownCertificates {
      get { try { Core.CertificateList2 ret5609 = obj.GetKnownCertificates(); return ret5609 != null ? new CertificateList(ret5609, false, 0) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      set { try { obj.SetKnownCertificates(value != null ? (Core.CertificateList2) value.GetUnderlyingObject() : null); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
    }




    /// <summary>
    /// Wraps the core CRL list with false and 0. Assigning null passes null through to the core.
    /// </summary>
    [Description("Additional CRLs for chain validation.")]
    [Category("RESTClient")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CRLList KnownCRLs {
      get { try { Core.CrlList ret5602 = obj.GetKnownCrls(); return ret5602 != null ? new CRLList(ret5602, false, 0) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      set { try { obj.SetKnownCrls(value != null ? (Core.CrlList) value.GetUnderlyingObject() : null); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
    }

    

    /// <summary>
    /// Same pattern for OCSP responses. Core errors are raised as the general exception type.
    /// </summary>
    [Description("Additional OCSP responses for chain validation.")]
    [Category("RESTClient")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public OCSPResponseList KnownOCSPs {
      get { try { Core.OcspResponseList ret5602 = obj.GetKnownOcsps(); return ret5602 != null ? new OCSPResponseList(ret5602, false, 0) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      set { try { obj.SetKnownOcsps(value != null ? (Core.OcspResponseList) value.GetUnderlyingObject() : null); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
    }

    /// <summary>
    /// Read-only. Proxy settings are changed through members of the returned wrapper, which is
    /// built over the core's settings object on each get.
    /// </summary>
    [Category("RESTClient")]
    [Description("The proxy server settings.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ProxySettings Proxy {
      get { try { Core.ProxyOptions retI = obj.GetProtocolSettings(); return retI != null ? new ProxySettings(retI) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

		/// <summary>	Generated to support designer.	 </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      // The designer skips this value; proxy settings are configured at run time.
      return false;
    }

    /// <summary>
    /// No setter. Headers are changed through the returned list, which wraps the core's header
    /// collection with the flag false.
    /// </summary>
    [Description("Contains HTTP request headers.")]
    [Category("RESTClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public StringNameValuePairList RequestHeaders {
      get { try { Core.StringNameValuePairCollection ret5615 = obj.GetPreparedHeaders(); return ret5615 != null ? new StringNameValuePairList(ret5615, false, 0) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
    }

    
		/// <summary>
		/// Unlike the other settings objects, this one has a setter, which hands the core the
		/// unwrapped store, or null.
		/// </summary>
		[Category("RESTClient")]
    [Description("Provides access to common HTTP request properties.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public HTTPRequestParameters RequestParameters {
      get { try { Core.RequestParameterStore retI = obj.GetRequestHolder(); return retI != null ? new HTTPRequestParameters(retI) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
      set { try { obj.SetRequestHolder(value != null ? value.Unwrap() : null); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

		/// <summary>	Generated to support designer.	 </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeRequestParameters() {
      // This calls the getter, which queries the core. The value is serialized whenever the core
      // returns a non-null store.
      return RequestParameters != null;
    }


    [Description("Contains the HTTP server's response headers.")]
    [Category("RESTClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(false)]
    public StringNameValuePairList ResponseHeaders {
      // Wraps the received headers with the flag true, where RequestHeaders uses false.
      get { try { Core.StringNameValuePairCollection ret5615 = obj.GetReceivedHeaders(); return ret5615 != null ? new StringNameValuePairList(ret5615, true, 0) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("Contains the HTTP server's response parameters.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public HTTPResponseParameters ResponseParameters {
      // Read-only and rebuilt from the core's response adapter on each get. The values belong to
      // the most recent response the core received.
      get { try { Core.HttpResponseAdapter retI = obj.GetConnectionHolder(); return retI != null ? new HTTPResponseParameters(retI) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

		/// <summary>	Generated to support designer.	 </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeResponseParameters() {
      return false;
    }

    /// <summary>
    /// Read-only. Network settings are changed through the returned wrapper.
    /// </summary>
    [Description("Manages network connection settings.")]
    [Category("RESTClient")]
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public SocketSettings SocketSettings {
      get { try { Core.SocketSettingsStore retI = obj.GetSocketSettings(); return retI != null ? new SocketSettings(retI) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

		/// <summary>	Generated to support designer.	 </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }


    /// <summary>
    /// The chain offered when a server asks for a client certificate. Null may be assigned.
    /// </summary>
    [Description("The TLS client certificate chain.")]
    [Category("RESTClient")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList TLSClientChain {
      get { try { Core.CertificateList2 ret5609 = obj.GetClientChain(); return ret5609 != null ? new CertificateList(ret5609, false, 0) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      set { try { obj.SetClientChain(value != null ? (Core.CertificateList2) value.GetUnderlyingObject() : null); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
    }




    [Description("The TLS server's certificate chain.")]
    [Category("RESTClient")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList TLSServerChain {
      // Read-only and wrapped with the flag true, like ResponseHeaders. It holds the certificates
      // the core received from the server.
      get { try { Core.CertificateList2 ret5610 = obj.GetReceivedCertificates(); return ret5610 != null ? new CertificateList(ret5610, true, 0) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
    }

    
    [Category("RESTClient")]
    [Description("Manages TLS layer settings.")]
    [ReadOnly(true)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public TLSSettings TLSSettings {
      // Read-only. TLS options are changed through the returned wrapper, which is rebuilt on each
      // get.
      get { try { Core.TlsSettingsData retI = obj.GetSessionSettings(); return retI != null ? new TLSSettings(retI) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

		/// <summary>	Generated to support designer.	 </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() {
      return false;
    }

    [Description("A list of trusted certificates for chain validation.")]
    [Category("RESTClient")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList TrustedCertificates {
      // Same wrap and unwrap pattern as the other certificate lists, backed by the core's trusted
      // list.
      get { try { Core.CertificateList2 ret5610 = obj.GetTrustedCertificates(); return ret5610 != null ? new CertificateList(ret5610, false, 0) : null; } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      set { try { obj.SetTrustedCertificates(value != null ? (Core.CertificateList2) value.GetUnderlyingObject() : null); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("Defines allowed HTTP authentication types.")]
    [Browsable(true)]
    [DefaultValue(0)]
    public int AuthTypes {
      // The raw integer flags are passed to the core without being checked. Init sets 0, which
      // matches the DefaultValue.
      get { try { return obj.GetAuthFlags(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
      set { try { obj.SetAuthFlags(value); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("Specifies a custom request verb.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string CustomRequest {
      // The string goes to the core unchanged; no check is made here.
      get { try { return obj.GetCustomMethod(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
      set { try { obj.SetCustomMethod(value); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("Takes a piece of data to be sent to the server within a dynamic POST or PUT request.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] DynamicData {
      // Returns whatever array the core holds.
      get { try { return obj.GetRequestBytes(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
      // The caller's array is cloned before it reaches the core, so later changes to the caller's
      // array do not alter the data the core holds. Null is passed on as null.
      set { try { obj.SetRequestBytes(value != null ? (byte[]) value.Clone() : null); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("Reserved.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool FIPSMode {
      // Reads and writes the core's GetDirty/SetDirty pair, which Init sets to false.
      get { try { return obj.GetDirty(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
      set { try { obj.SetDirty(value); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("Defines the keep-alive handling policy.")]
    [Browsable(true)]
    [DefaultValue(RESTClientKeepAlivePolicies.ckapStandardDefined)]
    public RESTClientKeepAlivePolicies KeepAlivePolicy {
      // Casts between the enum and the int the core stores. Init stores 0.
      get { try { return (RESTClientKeepAlivePolicies) obj.GetKeepAlivePolicy(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
      set { try { obj.SetKeepAlivePolicy((int) value); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("Contains the response content.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] OutputBytes {
      // Read-only. Returns the core's response bytes from the last completed request.
      get { try { return obj.GetResponseBytes(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("A path to the output file.")]
    [Browsable(true)]
    [DefaultValue("")]
    public string OutputFile {
      get { try { return obj.GetOutputFilePath(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
      // The path goes to the core unchanged. Init sets it to "".
      set { try { obj.SetOutputFilePath(value); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("A stream where the response content should be written.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(null)]
    public Stream OutputStream {
      // The stream object itself is stored and returned; this class does not open, copy or dispose
      // it.
      get { try { return obj.GetOutputStream(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
      set { try { obj.SetOutputStream(value); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("Contains the response content.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string OutputString {
      // The text form of the response content, as provided by the core.
      get { try { return obj.GetResponseText(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("Contains the Reason Phrase element of the server's response.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string ReasonPhrase {
      // Read-only. Holds the reason phrase of the most recent response.
      get { try { return obj.GetReasonPhrase(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    
		[Category("RESTClient")]
    [Description("Contains the Status Code element of the server's response.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(0)]
    public int StatusCode {
      // Read-only, taken from the core. The DefaultValue is 0.
      get { try { return obj.GetStatusCode(); } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); } }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Runs the license check, then handles one key locally: the exact, case-sensitive string
    /// "NodeID" returns the node identity without involving the core. Any other string goes to the
    /// core's configuration handler.
    /// </summary>
    public string Config(string configurationString)
    {
      // Deferred license check, repeated in every public method. The first call validates the
      // cached rtk, which may be null, and sets rtk_pass only if validation returns. If validation
      // throws, the flag stays false and the next call retries.
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (configurationString == "NodeID") { return NodeInfo.NodeIdentity.GetNodeId(); }
      try {
        return obj.HandleConfig(configurationString);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }

    /// <summary>
    /// A blocking call: it returns once the core finishes, and any core error is rethrown as the
    /// RESTClient exception.
    /// </summary>
    public void Delete(string url)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpDelete(url);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Runs the blocking delete on a task. If a core error occurs and DeleteCompleted has a
    /// handler, the Task completes normally and the error appears only in the event args. With no
    /// handler, the Task faults with the wrapped error.
    /// </summary>
    public Task DeleteAsync(string url)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      // One pending async call per instance across all verbs. For example, while GetAsync runs, a
      // call to DeleteAsync throws InvalidOperationException naming 'GetAsync'. The license check
      // runs before this guard.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      // Set on the calling thread before the task starts, so an immediate second Async call from
      // the same thread sees it.
      asyncMethodName = "DeleteAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpDelete(url);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                // A throw inside catch still runs finally first, so asyncMethodName is cleared
                // before the Task faults.
                if (DeleteCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              // Cleared before the Completed event fires, so a handler can start another async
              // call right away.
              asyncMethodName = "";
              if (DeleteCompleted != null)
              {
                // The error code and description are filled in only when a core error was caught.
                // On success the args keep their defaults.
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                // Runs on the worker thread, not on the caller's thread, so handlers that touch UI
                // must marshal the call themselves.
                DeleteCompleted(this, e);
              }
            }
          });
    }

    



    /// <summary>
    /// Both strings go straight to the core, which supplies the returned string.
    /// </summary>
    public string DoAction(string actionID, string actionParams)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        return obj.DoAction(actionID, actionParams);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }

    /// <summary>
    /// A blocking GET; the response then becomes available through the Output properties and
    /// ResponseParameters.
    /// </summary>
    public void Get(string url)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpGet(url);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// The same task, guard and Completed pattern as DeleteAsync, raising GetCompleted.
    /// </summary>
    public Task GetAsync(string url)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "GetAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpGet(url);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                // When no GetCompleted handler is attached, the only way to see the error is to
                // observe the returned Task.
                if (GetCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (GetCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                GetCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// A blocking HEAD request, with the same license check and error wrapping as Get.
    /// </summary>
    public void Head(string url)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpHead(url);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Uses the shared guard, so it cannot overlap any other Async call on this instance.
    /// </summary>
    public Task HeadAsync(string url)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "HeadAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpHead(url);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (HeadCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (HeadCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                // Error details are in the args only when a core error was caught.
                HeadCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// A blocking OPTIONS request, wrapped like the other verbs.
    /// </summary>
    public void Options(string url)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpOptions(url);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Follows the DeleteAsync pattern and signals completion through OptionsCompleted.
    /// </summary>
    public Task OptionsAsync(string url)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "OptionsAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpOptions(url);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (OptionsCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (OptionsCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                OptionsCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// Sends a string body. The url and content reach the core unchanged.
    /// </summary>
    public void Post(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpPost(url, content);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// The url and content are captured by the task's lambda, so they are the values that existed
    /// when this method was called.
    /// </summary>
    public Task PostAsync(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PostAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpPost(url, content);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PostCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PostCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PostCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// The byte array is passed to the core as it is, without the clone that DynamicData makes.
    /// </summary>
    public void PostBytes(string url, byte[] contentBytes)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpPostBytes(url, contentBytes);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// contentBytes is captured by reference, so changing the array before the task runs changes
    /// what is sent.
    /// </summary>
    public Task PostBytesAsync(string url, byte[] contentBytes)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PostBytesAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpPostBytes(url, contentBytes);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PostBytesCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PostBytesCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PostBytesCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// Passes the file name to the core; this class does not open the file itself.
    /// </summary>
    public void PostFile(string url, string fileName)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpPostFile(url, fileName);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Follows the DeleteAsync pattern and raises PostFileCompleted.
    /// </summary>
    public Task PostFileAsync(string url, string fileName)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PostFileAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpPostFile(url, fileName);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PostFileCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PostFileCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PostFileCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// Passes the JSON text to the core, with the same license check and error wrapping as Post.
    /// </summary>
    public void PostJSON(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.PutJson(url, content);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// The task reports through PostJSONCompleted and uses the shared asyncMethodName guard.
    /// </summary>
    public Task PostJSONAsync(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PostJSONAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.PutJson(url, content);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PostJSONCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PostJSONCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PostJSONCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// The caller keeps ownership of inputStream; this class neither rewinds nor closes it.
    /// </summary>
    public void PostStream(string url, Stream inputStream)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpPostStream(url, inputStream);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// The stream is read on the worker thread, so the caller must not use it until the Task
    /// completes.
    /// </summary>
    public Task PostStreamAsync(string url, Stream inputStream)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PostStreamAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpPostStream(url, inputStream);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PostStreamCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PostStreamCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PostStreamCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// All five strings are forwarded to the core unchanged; none are checked here.
    /// </summary>
    public void PostWebForm(string url, string fields, string fileField, string fileName, string contentType)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpPostWebForm(url, fields, fileField, fileName, contentType);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Follows the DeleteAsync pattern, and the five arguments are captured for the task.
    /// </summary>
    public Task PostWebFormAsync(string url, string fields, string fileField, string fileName, string contentType)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PostWebFormAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpPostWebForm(url, fields, fileField, fileName, contentType);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PostWebFormCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PostWebFormCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PostWebFormCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// Passes the XML text to the core, with the same license check and error wrapping as Post.
    /// </summary>
    public void PostXML(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.PutXml(url, content);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Raises PostXMLCompleted from the worker thread when done.
    /// </summary>
    public Task PostXMLAsync(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PostXMLAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.PutXml(url, content);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PostXMLCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PostXMLCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PostXMLCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// A blocking PUT with a string body.
    /// </summary>
    public void Put(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpPut(url, content);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Uses the shared guard, so a pending PostAsync blocks it, and the reverse.
    /// </summary>
    public Task PutAsync(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PutAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpPut(url, content);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PutCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PutCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PutCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// The array is passed as it is, like PostBytes.
    /// </summary>
    public void PutBytes(string url, byte[] contentBytes)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpPutBytes(url, contentBytes);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// The completion event is PutBytesCompleted. With no handler, errors surface through the Task.
    /// </summary>
    public Task PutBytesAsync(string url, byte[] contentBytes)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PutBytesAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpPutBytes(url, contentBytes);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PutBytesCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PutBytesCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PutBytesCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// The file name is forwarded; file access happens in the core.
    /// </summary>
    public void PutFile(string url, string fileName)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpPutFile(url, fileName);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Follows the DeleteAsync pattern and raises PutFileCompleted.
    /// </summary>
    public Task PutFileAsync(string url, string fileName)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PutFileAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpPutFile(url, fileName);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PutFileCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PutFileCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PutFileCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// Sends the JSON text, with the same license check and error wrapping as Put.
    /// </summary>
    public void PutJSON(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.PostJson(url, content);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Raises PutJSONCompleted, with error details only when a core error occurred.
    /// </summary>
    public Task PutJSONAsync(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PutJSONAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.PostJson(url, content);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PutJSONCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PutJSONCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PutJSONCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// As with PostStream, the stream is used without being rewound or closed here.
    /// </summary>
    public void PutStream(string url, Stream inputStream)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpPutStream(url, inputStream);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// The stream is consumed on the worker thread after this method returns.
    /// </summary>
    public Task PutStreamAsync(string url, Stream inputStream)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PutStreamAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpPutStream(url, inputStream);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PutStreamCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PutStreamCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PutStreamCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// Passes the XML text to the core, with the same license check and error wrapping as Put.
    /// </summary>
    public void PutXML(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.PostXml(url, content);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Follows the DeleteAsync pattern and raises PutXMLCompleted.
    /// </summary>
    public Task PutXMLAsync(string url, string content)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "PutXMLAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.PostXml(url, content);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (PutXMLCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (PutXMLCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                PutXMLCompleted(this, e);
              }
            }
          });
    }

    /// <summary>
    /// Has no async variant and does not touch asyncMethodName, so a pending async call keeps its
    /// guard.
    /// </summary>
    public void Reset()
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.Reset();
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }

    /// <summary>
    /// A blocking TRACE request, wrapped like the other verbs.
    /// </summary>
    public void Trace(string url)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      try {
        obj.HttpTrace(url);
      } catch (Core.SecureBlackboxErrorBase ex) { throw new SecureBlackboxRESTClientException(ex); }
    }
    /// <summary>
    /// Follows the DeleteAsync pattern. Once the task's finally block clears asyncMethodName, the
    /// next Async call on this instance may start.
    /// </summary>
    public Task TraceAsync(string url)
    {
      if (!rtk_pass) { Core.RuntimeKeyStore.ValidateLicense(RuntimeLicenseId, typeof(RESTClient), rtk); rtk_pass = true; }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }

      asyncMethodName = "TraceAsync";
      return Task.Factory.StartNew(() => {
            Core.SecureBlackboxErrorBase ex = null;
            try
            {
                obj.HttpTrace(url);
            }
            catch (Core.SecureBlackboxErrorBase _ex)
            {
                ex = _ex;
                if (TraceCompleted == null) throw new SecureBlackboxRESTClientException(_ex);
            }
            finally
            {
              asyncMethodName = "";
              if (TraceCompleted != null)
              {
                RESTClientAsyncCompletedEventArgs e = new RESTClientAsyncCompletedEventArgs();
                if (ex != null)
                {
                  e._ErrorCode = ex.GetErrorCode();
                  e._Description = ex.GetDescription();
                }
                TraceCompleted(this, e);
              }
            }
          });
    }

    #endregion

    #region Delegates

    /// <summary>
    /// Each delegate takes the sender, which is always this component, and an args class specific
    /// to its event. All Completed delegates share RESTClientAsyncCompletedEventArgs, which carries
    /// the error code and description from a failed core call.
    /// </summary>
    public delegate void OnCookieHandler(object sender, RESTClientCookieEventArgs e);
    public delegate void OnDeleteCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnDocumentBeginHandler(object sender, RESTClientDocumentBeginEventArgs e);
    public delegate void OnDocumentEndHandler(object sender, RESTClientDocumentEndEventArgs e);
    public delegate void OnDynamicDataNeededHandler(object sender, RESTClientDynamicDataNeededEventArgs e);
    public delegate void OnErrorHandler(object sender, RESTClientErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, RESTClientExternalSignEventArgs e);
    public delegate void OnGetCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnHeadCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnHeadersPreparedHandler(object sender, RESTClientHeadersPreparedEventArgs e);
    public delegate void OnHeadersReceivedHandler(object sender, RESTClientHeadersReceivedEventArgs e);
    public delegate void OnNotificationHandler(object sender, RESTClientNotificationEventArgs e);
    public delegate void OnOptionsCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPostBytesCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPostCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPostFileCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPostJSONCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPostStreamCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPostWebFormCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPostXMLCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnProgressHandler(object sender, RESTClientProgressEventArgs e);
    public delegate void OnPutBytesCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPutCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPutFileCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPutJSONCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPutStreamCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnPutXMLCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);
    public delegate void OnRedirectionHandler(object sender, RESTClientRedirectionEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, RESTClientSupercoreInterceptEventArgs e);
    public delegate void OnTLSCertNeededHandler(object sender, RESTClientTLSCertNeededEventArgs e);
    public delegate void OnTLSCertValidateHandler(object sender, RESTClientTLSCertValidateEventArgs e);
    public delegate void OnTLSEstablishedHandler(object sender, RESTClientTLSEstablishedEventArgs e);
    public delegate void OnTLSHandshakeHandler(object sender, RESTClientTLSHandshakeEventArgs e);
    public delegate void OnTLSPSKHandler(object sender, RESTClientTLSPSKEventArgs e);
    public delegate void OnTLSShutdownHandler(object sender, RESTClientTLSShutdownEventArgs e);
    public delegate void OnTraceCompletedHandler(object sender, RESTClientAsyncCompletedEventArgs e);

    #endregion
  }
}
