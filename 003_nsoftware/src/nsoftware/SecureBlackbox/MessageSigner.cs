using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Neo;

namespace nsoftware.SecureBlackbox {
  /// <summary>The MessageSigner control is a component that provides basic PKCS#7/CMS functionality.</summary>
  public class MessageSigner
      : System.IDisposable, Core.ITlsSignEvents, Core.ISupercoreEvents {

	/// <summary>
	/// All property, method and event work is forwarded to this wrapped object; the public members
	/// add licence checks and turn Core.SecureBlackboxErrorBase into the component's own exception
	/// types.
	/// </summary>
	private Core.SignerComponent obj;
  /// <summary>
  /// Created once in the constructor and handed to the wrapped object, so that both share the same
  /// lock object.
  /// </summary>
  private object syncObj;

        private static readonly object licenseManagerLock = new object();
        private static object httpCtx = null;

        private static object GetHttpContextBase() {
          return null;
        }

	    private static object GetHttpContext() {
		    try 
		    {
			    return (httpCtx != null)
				    ? (httpCtx)
				    : (GetHttpContextBase());
		    } 
		    catch 
		    {
			    return null;
		    }
	    }

	private string rtk;
	private bool rtk_pass;

  private System.ComponentModel.License lob;

  /// <summary>Creates a new MessageSigner object.</summary>
  public MessageSigner() : this((System.ComponentModel.IContainer)null, (string)null) {}

  /// <summary>Creates a new MessageSigner object.</summary>
  /// <param name='rtk'>Your run-time license key (if not in licenses.licx).</param>
  public MessageSigner(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}

  /// <summary>Creates a new MessageSigner object within the given container.</summary>
  /// <param name='container'>A container holding this control instance. Containers typically define a logical boundary around a group of controls. Clients are represented by the ISite interface.</param>
  public MessageSigner(System.ComponentModel.IContainer container) : this(container, (string)null) {}

    private string asyncMethodName = "";

  /// <summary>Creates a new MessageSigner object within the given container.</summary>
  /// <param name='container'>A container holding this control instance. Containers typically define a logical boundary around a group of controls. Clients are represented by the ISite interface.</param>
  /// <param name='rtk'>Your run-time license key (if not in licenses.licx).</param>
  public MessageSigner(System.ComponentModel.IContainer container, string rtk) {
	   if (container != null) container.Add(new ContainerHandle(this));
        Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

	
	 	try 
		{
		    
            syncObj = new object();
            // The wrapped object is given this instance as its event sink, so the Fire* methods
            // below are called back from inside obj during an operation.
            obj = new Core.SignerComponent(this, syncObj);
            // These setters run before any licence check, so they set the defaults the
            // DefaultValue attributes on the public properties declare: empty time and paths,
            // false for FIPSMode, SHA256 for both hash and MAC.
            obj.SetSigningTime("");
            obj.SetDirty(false);
            obj.SetHashAlgorithm("SHA256");
            obj.SetInputFile("");
            obj.SetMacAlgorithm("SHA256");
            obj.SetOutputFile("");
            // 2 is the raw value taken as the default signature type; the SignatureType property
            // casts between this int and MessageSignerSignatureTypes in both directions.
            obj.SetSignatureType((int)(2));
            obj.SetTspServer("");
        }
        catch (Core.SecureBlackboxErrorBase) {
        }


      // When the feature flag reports support, the licence check is skipped entirely and every
      // later method sees rtk_pass as already set.
      if (Core.FeatureFlags.IsSupported()) {
          rtk_pass = true;
          return;
      }
      // With no key passed in, rtk_pass stays false, so the licence is checked lazily by the first
      // public method call instead of here.
      if (rtk != null) {
	      this.rtk = rtk;
		    // This throws if the key does not pass; rtk_pass is set only after it returns, so a
		    // rejected key leaves the object unlicensed.
		    Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
		    rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
	      return;
      }
    }



  protected virtual void Dispose(bool disposing) {
    // Cleanup runs only on an explicit Dispose; with disposing false nothing is released.
    if (disposing) MyDispose();
  }

    public void Dispose() {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }


  private void MyDispose() {

        // lob is released and cleared first so that a second Dispose call does not release it
        // twice; obj is not cleared, so it is disposed again on a repeated call.
        if (lob != null) {
            lob.Dispose();
            lob = null;
        }
			  if (obj != null) obj.Dispose();
		}

  /// <value>Your run-time license key.</value>
  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("MessageSigner")]
  [Browsable(false)]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    get {
      // An explicitly set key always wins over the global default lookup.
      if (rtk != null && rtk.Length > 0) return rtk;
	    // Try to get RTK from global defaults
	    try {
		    // _dml is required by the lookup signature; its returned value is ignored here.
		    int _dml = 0;
		    rtk = Core.RuntimeKeyStore.GetRuntimeLicense(277, typeof(MessageSigner), ref _dml);
	    }
	    catch (Exception) {
		    //	ignore any exception here
	    }
	    // The found key is cached in rtk, so later reads return it directly without another
	    // lookup.
	    if (!String.IsNullOrEmpty(rtk)) {
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }
      if (rtk != null) return rtk;
	    // Never returns null; an absent key is reported as an empty string.
	    return "";
    }
    set {

    // "-" is a sentinel that clears the stored key, and the endpoint receives an empty key instead
    // of null.
    if (value == "-") {
      rtk = null;
        Neo.NeoOuterLayerEndpoint.SetRtk("");
      return;
    }

    // Null or empty assignments are ignored and keep the current key; only "-" clears it.
    if (value != null && value.Length > 0) {
      rtk = value;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
    }
    }
  }


#region Events
  /// <value>Allows to work with underlying SBB component.</value>
  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;

  /// <value>Information about errors during PKCS#7 message signing.</value>
  [Description("Information about errors during PKCS#7 message signing.")]
  public event OnErrorHandler OnError;

  /// <value>Handles remote or external signing initiated by the SignExternal method or other source.</value>
  [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
  public event OnExternalSignHandler OnExternalSign;

  /// <value>This event notifies the application about an underlying control flow event.</value>
  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;

  /// <value>Fires when the component is ready to request a timestamp from an external TSA.</value>
  [Description("Fires when the component is ready to request a timestamp from an external TSA.")]
  public event OnTimestampRequestHandler OnTimestampRequest;

  /// <value>Fires when a remote TLS party requests a client certificate.</value>
  [Description("Fires when a remote TLS party requests a client certificate.")]
  public event OnTLSCertNeededHandler OnTLSCertNeeded;

  /// <value>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</value>
  [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
  public event OnTLSCertValidateHandler OnTLSCertValidate;

  /// <value>Fires when a TLS handshake with Host successfully completes.</value>
  [Description("Fires when a TLS handshake with Host successfully completes.")]
  public event OnTLSEstablishedHandler OnTLSEstablished;

  /// <value>Fires when a new TLS handshake is initiated, before the handshake commences.</value>
  [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
  public event OnTLSHandshakeHandler OnTLSHandshake;

  /// <value>Reports the graceful closure of a TLS connection.</value>
  [Description("Reports the graceful closure of a TLS connection.")]
  public event OnTLSShutdownHandler OnTLSShutdown;

  /// <summary>
  /// The three Completed events are raised only by the *Async methods, on the task's thread, after
  /// asyncMethodName has been cleared.
  /// </summary>
  public event OnCountersignCompletedHandler CountersignCompleted;

  public event OnSignCompletedHandler SignCompleted;

  public event OnTimestampCompletedHandler TimestampCompleted;

  /// <value>An object that can be used to synchronize access to this component.</value>
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public object SyncRoot {
    get {
      // SyncRoot is not stored here; get and set pass straight through to the wrapped object's
      // context.
      return obj.GetContext();
    }
    set {
      obj.SetContext(value);
    }
  }

  /// <summary>Fires when interception is turned on and supercore is triggered in blackbox component internals.</summary>
  /// <param name="opId">Internal RTTI tag identifying component.</param>
  /// <param name="id">Request ID string.</param>
  /// <param name="sbbObj">Unsafe pointer to object (for development use).</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    // Every Fire* method follows one pattern: do nothing without subscribers, copy the arguments
    // into event args, call the handler, and if it throws, report the failure through OnError and
    // record it on obj instead of letting it escape into the wrapped object.
    if (OnSupercoreIntercept != null) {
      MessageSignerSupercoreInterceptEventArgs e = new MessageSignerSupercoreInterceptEventArgs();
      {
      // Charset is filled from obj.GetName() in every event args object.
      e.Charset = obj.GetName();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;
      }
      try {
        OnSupercoreIntercept(this, e);
      }
      catch (Exception ex) {
          // Handler exceptions of any type are wrapped with code -1 so they can be reported
          // through the same error path as component errors.
          Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
          MessageSignerErrorEventArgs e2 = new MessageSignerErrorEventArgs();
          e2._ErrorCode = exc.GetErrorCode();
            e2._Description = exc.GetDescription();
            OnError(this, e2);
      }
      // The recorded error is kept on obj even when no OnError handler is attached.
      obj.SetError(exc);
      }
    }
  }

  /// <summary>Information about errors during invocation of internal events.</summary>
  /// <param name="errorCode">Error code.</param>
  /// <param name="description">Error description.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      MessageSignerErrorEventArgs e = new MessageSignerErrorEventArgs();
      {
      e.Charset = obj.GetName();
      e._ErrorCode = errorCode;
      e._Description = description;
      }
      try {
        OnError(this, e);
      }
      catch (Exception ex) {
          // Unlike the other events, a failing OnError handler is not reported back to OnError,
          // which avoids recursing into the handler that just failed.
          Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
      obj.SetError(exc);
      }
    }
  }

  /// <summary>Fires when the component needs to be signed externally.</summary>
  /// <param name="operationId">An identifier of the operation that is being Performed.</param>
  /// <param name="hashAlgorithm">The hash algorithm that should be used as an input for the signing operation.</param>
  /// <param name="pars">The signature parameters.</param>
  /// <param name="data">The input data, depending on the OperationID.</param>
  /// <param name="signedData">Returns a signed value corresponding to the given InputString.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
    if (OnExternalSign != null) {
      MessageSignerExternalSignEventArgs e = new MessageSignerExternalSignEventArgs();
      {
      e.Charset = obj.GetName();
      e._OperationId = operationId;
      e._HashAlgorithm = hashAlgorithm;
      e._Pars = pars;
      e._Data = data;
        // Output parameters arrive as one-element arrays: element 0 carries the value in and,
        // after the handler, back out to the caller.
        e._SignedData = signedData[0];
      }
      try {
        OnExternalSign(this, e);
      }
      catch (Exception ex) {
          Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
          MessageSignerErrorEventArgs e2 = new MessageSignerErrorEventArgs();
          e2._ErrorCode = exc.GetErrorCode();
            e2._Description = exc.GetDescription();
            OnError(this, e2);
      }
      obj.SetError(exc);
      }
        // Written back even when the handler threw, so any value it set before failing is still
        // returned.
        signedData[0] = e._SignedData;
    }
  }

  /// <summary>Notifies the application about an underlying control flow event.</summary>
  /// <param name="eventID">ID of the notification.</param>
  /// <param name="eventParam">Notification parameter.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) {
    if (OnNotification != null) {
      MessageSignerNotificationEventArgs e = new MessageSignerNotificationEventArgs();
      {
      e.Charset = obj.GetName();
      e._EventID = eventID;
      e._EventParam = eventParam;
      }
      try {
        OnNotification(this, e);
      }
      catch (Exception ex) {
          Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
          MessageSignerErrorEventArgs e2 = new MessageSignerErrorEventArgs();
          e2._ErrorCode = exc.GetErrorCode();
            e2._Description = exc.GetDescription();
            OnError(this, e2);
      }
      obj.SetError(exc);
      }
    }
  }

  /// <summary>Fires when the component is ready to request a timestamp from an external TSA.</summary>
  /// <param name="TSA">The TSA (Timestamping Authority) the request is to be sent to. This value is provided "as is".</param>
  /// <param name="timestampRequest">The timestamp request generated by the component.</param>
  /// <param name="timestampResponse">The TSA's response to the timestamp request.</param>
  /// <param name="suppressDefault">Set to True to prevent the component from sending the request to the TSA itself.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
    if (OnTimestampRequest != null) {
      MessageSignerTimestampRequestEventArgs e = new MessageSignerTimestampRequestEventArgs();
      {
      e.Charset = obj.GetName();
      e._TSA = TSA;
      e._TimestampRequest = timestampRequest;
        // Both in-out values start with what the caller supplied, so a handler that leaves them
        // untouched returns them unchanged.
        e._TimestampResponse = timestampResponse[0];
        e._SuppressDefault = suppressDefault[0];
      }
      try {
        OnTimestampRequest(this, e);
      }
      catch (Exception ex) {
          Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + ex.Message);
          if (OnError != null) {
          MessageSignerErrorEventArgs e2 = new MessageSignerErrorEventArgs();
          e2._ErrorCode = exc.GetErrorCode();
            e2._Description = exc.GetDescription();
            OnError(this, e2);
      }
      obj.SetError(exc);
      }
        // The response and suppress flag are copied back even after a handler exception.
        timestampResponse[0] = e._TimestampResponse;
        suppressDefault[0] = e._SuppressDefault;
    }
  }

  /// <summary>Fires when a remote TLS party requests a client certificate.</summary>
  /// <param name="host">The party that requests the certificate.</param>
  /// <param name="CANames">A sequence of distinguished names of acceptable certificate issuers.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertNeeded(string host, string CANames) {
    if (OnTLSCertNeeded != null) {
      MessageSignerTLSCertNeededEventArgs e = new MessageSignerTLSCertNeededEventArgs();
      {
      e.Charset = obj.GetName();
      e._Host = host;
      e._CANames = CANames;
      }
      try {
        OnTLSCertNeeded(this, e);
      }
      catch (Exception ex) {
          Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
          if (OnError != null) {
          MessageSignerErrorEventArgs e2 = new MessageSignerErrorEventArgs();
          e2._ErrorCode = exc.GetErrorCode();
            e2._Description = exc.GetDescription();
            OnError(this, e2);
      }
      obj.SetError(exc);
      }
    }
  }

  /// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
  /// <param name="serverHost">The host name of the server.</param>
  /// <param name="serverIP">Server IP.</param>
  /// <param name="accept">Whether to continue connecting to the server.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
    if (OnTLSCertValidate != null) {
      MessageSignerTLSCertValidateEventArgs e = new MessageSignerTLSCertValidateEventArgs();
      {
      e.Charset = obj.GetName();
      e._ServerHost = serverHost;
      e._ServerIP = serverIP;
        // The handler sees the caller's initial accept decision and may override it.
        e._Accept = accept[0];
      }
      try {
        OnTLSCertValidate(this, e);
      }
      catch (Exception ex) {
          Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
          if (OnError != null) {
          MessageSignerErrorEventArgs e2 = new MessageSignerErrorEventArgs();
          e2._ErrorCode = exc.GetErrorCode();
            e2._Description = exc.GetDescription();
            OnError(this, e2);
      }
      obj.SetError(exc);
      }
        // Copied back after the handler, including when it threw.
        accept[0] = e._Accept;
    }
  }

  /// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
  /// <param name="host">The host the component has completed a TLS handshake with.</param>
  /// <param name="version">The protocol version that has been negotiated.</param>
  /// <param name="ciphersuite">The ciphersuite that has been negotiated (TLS 1.2 and below only).</param>
  /// <param name="connectionId">The connection ID (TLS 1.3 and above only).</param>
  /// <param name="abort">Set this parameter to close the connection without sending/receiving data (e.g., if you are not satisfied with the connection parameters).</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
    if (OnTLSEstablished != null) {
      MessageSignerTLSEstablishedEventArgs e = new MessageSignerTLSEstablishedEventArgs();
      {
      e.Charset = obj.GetName();
      e._Host = host;
      e._Version = version;
      e._Ciphersuite = ciphersuite;
      e._ConnectionId = connectionId;
        e._Abort = abort[0];
      }
      try {
        OnTLSEstablished(this, e);
      }
      catch (Exception ex) {
          Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          if (OnError != null) {
          MessageSignerErrorEventArgs e2 = new MessageSignerErrorEventArgs();
          e2._ErrorCode = exc.GetErrorCode();
            e2._Description = exc.GetDescription();
            OnError(this, e2);
      }
      obj.SetError(exc);
      }
        // A true abort value returned here is left for the caller to act on.
        abort[0] = e._Abort;
    }
  }

  /// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
  /// <param name="host">The host the component is initiating a TLS handshake with.</param>
  /// <param name="abort">Set this parameter to True to cancel the handshake.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSHandshake(string host, bool[] abort) {
    if (OnTLSHandshake != null) {
      MessageSignerTLSHandshakeEventArgs e = new MessageSignerTLSHandshakeEventArgs();
      {
      e.Charset = obj.GetName();
      e._Host = host;
        e._Abort = abort[0];
      }
      try {
        OnTLSHandshake(this, e);
      }
      catch (Exception ex) {
          Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
          if (OnError != null) {
          MessageSignerErrorEventArgs e2 = new MessageSignerErrorEventArgs();
          e2._ErrorCode = exc.GetErrorCode();
            e2._Description = exc.GetDescription();
            OnError(this, e2);
      }
      obj.SetError(exc);
      }
        // Written back regardless of whether the handler completed normally.
        abort[0] = e._Abort;
    }
  }

  /// <summary>Reports the graceful closure of a TLS connection.</summary>
  /// <param name="host">The host that has closed the connection.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSShutdown(string host) {
    if (OnTLSShutdown != null) {
      MessageSignerTLSShutdownEventArgs e = new MessageSignerTLSShutdownEventArgs();
      {
      e.Charset = obj.GetName();
      e._Host = host;
      }
      try {
        OnTLSShutdown(this, e);
      }
      catch (Exception ex) {
          Core.SecureBlackboxErrorBase exc = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          if (OnError != null) {
          MessageSignerErrorEventArgs e2 = new MessageSignerErrorEventArgs();
          e2._ErrorCode = exc.GetErrorCode();
            e2._Description = exc.GetDescription();
            OnError(this, e2);
      }
      obj.SetError(exc);
      }
    }
  }

#endregion

#region Methods


  /// <summary>Appends a custom attribute to signer's signed or unsigned attribute collection.</summary>
  /// <param name="OID">The OID of the attribute to add.</param>
  /// <param name="value">The value of the attribute to add.</param>
  /// <param name="signedAttribute">Specifies whether to add the attribute to the signed or unsigned attribute collection.</param>
  public int AddAttribute(string OID, byte[] value, bool signedAttribute) {
      // The licence is checked on first use only; once rtk_pass is set, later calls skip the
      // check. With a null key this is where an unlicensed use first throws.
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    try {
    return obj.AddAttribute(OID, value, signedAttribute);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      // Only Core.SecureBlackboxErrorBase is translated; any other exception from obj passes
      // through unchanged.
      throw new SecureBlackboxMessageSignerException(ex);
    }  }

  /// <summary>Provides access to the SBB engine's configuration.</summary>
  /// <param name="configurationString">The configuration command. This is either empty string (meaning no-op), or SetValue command, or a command with pre-defined name.</param>
  public string Config(string configurationString) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    // "NodeID" is answered here and never reaches the wrapped object's config handling.
    if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId();
    

    try {
    return obj.HandleConfig(configurationString);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxMessageSignerException(ex);
    }  }

  /// <summary>Appends a countersignature to an existing signature.</summary>
  public void Countersign() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    try {
      obj.Countersign();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxMessageSignerException(ex);
    }  }

  /// <summary>
  /// Async variants run the same operation on a task, but allow only one pending async call per
  /// instance.
  /// </summary>
  public Task CountersignAsync() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    // asyncMethodName is the single busy marker shared by CountersignAsync, SignAsync and
    // TimestampAsync, so any of them blocks the others until it finishes.
    if (!String.IsNullOrEmpty(asyncMethodName)) {
      // The licence check above has already run, so a rejected call still leaves rtk_pass set.
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    } else {
      asyncMethodName = "CountersignAsync";
    }

    return Task.Factory.StartNew( () => {
      Core.SecureBlackboxErrorBase exception__ = null;
      try {
        obj.Countersign();
      }
      
      catch (Core.SecureBlackboxErrorBase ex__) {
        // With a Completed handler attached the error is captured instead of rethrown, so the
        // returned task completes normally and the failure reaches the caller through the event's
        // error code and description. With none it is rethrown and faults the task.
        exception__ = ex__;
        if (CountersignCompleted == null) throw new SecureBlackboxMessageSignerException(ex__);

      }
      finally {
        // Cleared before the Completed event is raised, so a handler may start the next async
        // call.
        asyncMethodName = "";

        if (CountersignCompleted != null) {
          MessageSignerAsyncCompletedEventArgs e = new MessageSignerAsyncCompletedEventArgs();
          // Without an error the args keep their default error fields, and that is how success is
          // told apart.
          if (exception__ != null) {
            e._ErrorCode = exception__.GetErrorCode();
            e._Description = exception__.GetDescription();

          }
          CountersignCompleted(this, e);

        }

      }
    });

  }


  /// <summary>This method allows performing an internal component action and returns its results.</summary>
  /// <param name="actionID">Contains the ID of the action to be performed.</param>
  /// <param name="actionParams">Contains the parameters of the action encoded as title/value pairs separated with tabs.</param>
  public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    try {
    return obj.DoAction(actionID, actionParams);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxMessageSignerException(ex);
    }  }

  /// <summary>Retrieves data from an async callback.</summary>
  /// <param name="asyncReply">Input argument.</param>
  public string ExtractAsyncData(string asyncReply) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    try {
    return obj.ExtractAsyncData(asyncReply);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxMessageSignerException(ex);
    }  }

  /// <summary>Resets the property values to their defaults.</summary>
  public void Reset() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    try {
      obj.Reset();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxMessageSignerException(ex);
    }  }

  /// <summary>Signs the file or stream.</summary>
  public void Sign() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    try {
      obj.Sign();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxMessageSignerException(ex);
    }  }

  /// <summary>
  /// Same single-pending rule and error capture as CountersignAsync.
  /// </summary>
  public Task SignAsync() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    } else {
      asyncMethodName = "SignAsync";
    }

    return Task.Factory.StartNew( () => {
      Core.SecureBlackboxErrorBase exception__ = null;
      try {
        obj.Sign();
      }
      
      catch (Core.SecureBlackboxErrorBase ex__) {
        exception__ = ex__;
        if (SignCompleted == null) throw new SecureBlackboxMessageSignerException(ex__);

      }
      finally {
        asyncMethodName = "";

        if (SignCompleted != null) {
          MessageSignerAsyncCompletedEventArgs e = new MessageSignerAsyncCompletedEventArgs();
          if (exception__ != null) {
            e._ErrorCode = exception__.GetErrorCode();
            e._Description = exception__.GetDescription();

          }
          SignCompleted(this, e);

        }

      }
    });

  }


  /// <summary>Signs the file or stream (asynchronously, begin).</summary>
  public string SignAsyncBegin() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    try {
    // The begin/end pair is separate from SignAsync and does not touch asyncMethodName, so it is
    // not blocked by a pending task-based call.
    return obj.SignAsyncBegin();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxMessageSignerException(ex);
    }  }



  /// <summary>Signs the file or stream (asynchronously, end).</summary>
  /// <param name="asyncReply">Contains the serialized async reply received from the component.</param>
  public void SignAsyncEnd(string asyncReply) {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    try {
      obj.SignAsyncEnd(asyncReply);
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxMessageSignerException(ex);
    }  }



  /// <summary>Timestamps a signature.</summary>
  public void Timestamp() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    try {
      obj.Timestamp();
    }
    catch (Core.SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxMessageSignerException(ex);
    }  }

  /// <summary>
  /// Same single-pending rule and error capture as CountersignAsync.
  /// </summary>
  public Task TimestampAsync() {
      if (!rtk_pass) {
        Core.RuntimeKeyStore.CheckLicense(277, typeof(MessageSigner), rtk);
	      rtk_pass = true;
      }

    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    } else {
      asyncMethodName = "TimestampAsync";
    }

    return Task.Factory.StartNew( () => {
      Core.SecureBlackboxErrorBase exception__ = null;
      try {
        obj.Timestamp();
      }
      
      catch (Core.SecureBlackboxErrorBase ex__) {
        exception__ = ex__;
        if (TimestampCompleted == null) throw new SecureBlackboxMessageSignerException(ex__);

      }
      finally {
        asyncMethodName = "";

        if (TimestampCompleted != null) {
          MessageSignerAsyncCompletedEventArgs e = new MessageSignerAsyncCompletedEventArgs();
          if (exception__ != null) {
            e._ErrorCode = exception__.GetErrorCode();
            e._Description = exception__.GetDescription();

          }
          TimestampCompleted(this, e);

        }

      }
    });

  }


#endregion

#region Properties
  /// <value>Provides access to external signing and DC parameters.</value>
  [Description("Provides access to external signing and DC parameters.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [ReadOnly(true)]
    public ExternalCrypto ExternalCrypto {
    get {
      try {
        Core.ExternalCryptoSettings retval_ = obj.GetAsyncSettings();
        // A new wrapper is made on every get, so two reads return different objects over the same
        // settings.
        return (retval_ == null) ? null : new ExternalCrypto(retval_);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }
  /// <summary>
  /// The serializer is told never to persist this settings object.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeExternalCrypto() { return false; }

  /// <value>The proxy server settings.</value>
  [Description("The proxy server settings.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [ReadOnly(true)]
    public ProxySettings Proxy {
    get {
      try {
        Core.ProxyOptions retval_ = obj.GetHttpSettings();
        return (retval_ == null) ? null : new ProxySettings(retval_);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() { return false; }

  /// <value>The recipient certificate for HMAC-based signing.</value>
  [Description("The recipient certificate for HMAC-based signing.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
    public Certificate RecipientCertificate {
    get {
      try {
        Core.CertificateEntry retval_ = obj.GetRecipientCertificate();
        return (retval_ == null) ? null : new Certificate(retval_);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        // Null clears the certificate; otherwise the wrapped entry is passed to obj.
        obj.SetRecipientCertificate(value == null ? (null) : (Core.CertificateEntry)value.Unwrap());
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeRecipientCertificate() { return RecipientCertificate != null; }

  /// <value>Custom signature attributes to be covered by the electronic signature.</value>
  [Description("Custom signature attributes to be covered by the electronic signature.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(false)]
    public SignatureAttributeList SignedAttributes {
    get {
      try {
        Core.RawAttributeList retval_ = obj.GetAuthenticatedAttributes();
        // Unlike most properties, list getters here wrap failures in SecureBlackboxException
        // rather than the MessageSigner-specific exception.
        return (retval_ == null) ? null : new SignatureAttributeList(retval_, false, 0);

      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  /// <value>The certificate to be used for signing.</value>
  [Description("The certificate to be used for signing.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
    public Certificate SigningCertificate {
    get {
      try {
        Core.CertificateEntry retval_ = obj.GetSignerCertificate();
        return (retval_ == null) ? null : new Certificate(retval_);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetSignerCertificate(value == null ? (null) : (Core.CertificateEntry)value.Unwrap());
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }

  /// <value>The signing certificate chain.</value>
  [Description("The signing certificate chain.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
    public CertificateList SigningChain {
    get {
      try {
        Core.CertificateList2 retval_ = obj.GetExtraCertificates();
        return (retval_ == null) ? null : new CertificateList(retval_, false, 0);

      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        // Null clears the chain; otherwise the list's underlying object is handed over.
        obj.SetExtraCertificates(value == null ? (null) : (Core.CertificateList2)value.GetUnderlyingObject());
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  /// <value>Manages network connection settings.</value>
  [Description("Manages network connection settings.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [ReadOnly(true)]
    public SocketSettings SocketSettings {
    get {
      try {
        Core.SocketSettingsStore retval_ = obj.GetCookieCache();
        return (retval_ == null) ? null : new SocketSettings(retval_);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSocketSettings() { return false; }

  /// <value>The TLS client certificate chain.</value>
  [Description("The TLS client certificate chain.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
    public CertificateList TLSClientChain {
    get {
      try {
        Core.CertificateList2 retval_ = obj.GetNativeExtraCertificates();
        return (retval_ == null) ? null : new CertificateList(retval_, false, 0);

      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
      }
    }
    set {
      try {
        obj.SetNativeExtraCertificates(value == null ? (null) : (Core.CertificateList2)value.GetUnderlyingObject());
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  /// <value>The TLS server's certificate chain.</value>
  [Description("The TLS server's certificate chain.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(false)]
    public CertificateList TLSServerChain {
    get {
      try {
        Core.CertificateList2 retval_ = obj.GetCollectedCertificates();
        // Built with true as the second argument, unlike the other lists, which pass false.
        return (retval_ == null) ? null : new CertificateList(retval_, true, 0);

      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  /// <value>Manages TLS layer settings.</value>
  [Description("Manages TLS layer settings.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [ReadOnly(true)]
    public TLSSettings TLSSettings {
    get {
      try {
        Core.TlsSettingsData retval_ = obj.GetValidationSettings();
        return (retval_ == null) ? null : new TLSSettings(retval_);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTLSSettings() { return false; }

  /// <value>Custom unsigned attributes to be included in the electronic signature.</value>
  [Description("Custom unsigned attributes to be included in the electronic signature.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(false)]
    public SignatureAttributeList UnsignedAttributes {
    get {
      try {
        Core.RawAttributeList retval_ = obj.GetUbribemexatedAttributes();
        return (retval_ == null) ? null : new SignatureAttributeList(retval_, false, 0);

      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxException(ex);
      }
    }
  }

  /// <value>The signing time from the signer's computer.</value>
  [Description("The signing time from the signer's computer.")]
  [Category("MessageSigner")]
  [DefaultValue("")]
  [Browsable(true)]
    public string ClaimedSigningTime {
    get {
      try {
        return obj.GetSigningTime();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetSigningTime(value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>Reserved.</value>
  [Description("Reserved.")]
  [Category("MessageSigner")]
  [DefaultValue(false)]
  [Browsable(true)]
    public bool FIPSMode {
    get {
      try {
        // FIPSMode maps onto the wrapped object's dirty flag.
        return obj.GetDirty();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetDirty(value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>Specifies the hash algorithm to be used.</value>
  [Description("Specifies the hash algorithm to be used.")]
  [Category("MessageSigner")]
  [DefaultValue("SHA256")]
  [Browsable(true)]
    public string HashAlgorithm {
    get {
      try {
        return obj.GetHashAlgorithm();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetHashAlgorithm(value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>Use this property to pass the input to component in byte array form.</value>
  [Description("Use this property to pass the input to component in byte array form.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
    public byte[] InputBytes {
    get {
      try {
        return obj.GetInputBytes();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        // The array is cloned before it is stored, so later changes to the caller's array do not
        // alter the input.
        obj.SetInputBytes((value == null) ? null : (byte[])value.Clone());
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>A path to the source file.</value>
  [Description("A path to the source file.")]
  [Category("MessageSigner")]
  [DefaultValue("")]
  [Browsable(true)]
    public string InputFile {
    get {
      try {
        return obj.GetInputFile();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetInputFile(value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>Specifies whether the input source contains the hash of the data or the actual data.</value>
  [Description("Specifies whether the input source contains the hash of the data or the actual data.")]
  [Category("MessageSigner")]
  [DefaultValue(false)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool InputIsHash {
    get {
      try {
        return obj.GetInputIsHash();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetInputIsHash(value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>A stream containing the data to be signed.</value>
  [Description("A stream containing the data to be signed.")]
  [Category("MessageSigner")]
    [DefaultValue(null)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.IO.Stream InputStream {
    get {
      try {
        return (System.IO.Stream)obj.GetInputStream();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetInputStream(value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>Specifies the keyed MAC algorithm to use.</value>
  [Description("Specifies the keyed MAC algorithm to use.")]
  [Category("MessageSigner")]
  [DefaultValue("SHA256")]
  [Browsable(true)]
    public string MACAlgorithm {
    get {
      try {
        return obj.GetMacAlgorithm();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetMacAlgorithm(value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>Use this property to read the output the component object has produced.</value>
  [Description("Use this property to read the output the component object has produced.")]
  [Category("MessageSigner")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [ReadOnly(true)]
    public byte[] OutputBytes {
    get {
      try {
        // The array is returned as obj provides it, with no copy made.
        return obj.GetOutputBytes();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>A path to the output file.</value>
  [Description("A path to the output file.")]
  [Category("MessageSigner")]
  [DefaultValue("")]
  [Browsable(true)]
    public string OutputFile {
    get {
      try {
        return obj.GetOutputFile();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetOutputFile(value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>A stream where the signed data should be written.</value>
  [Description("A stream where the signed data should be written.")]
  [Category("MessageSigner")]
    [DefaultValue(null)]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public System.IO.Stream OutputStream {
    get {
      try {
        return (System.IO.Stream)obj.GetOutputStream();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetOutputStream(value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>Specifies the kind of signature to create.</value>
  [Description("Specifies the kind of signature to create.")]
  [Category("MessageSigner")]
  [DefaultValue(MessageSignerSignatureTypes.stPKCS7Detached)]
  [Browsable(true)]
    public MessageSignerSignatureTypes SignatureType {
    get {
      try {
        // The stored int is cast to the enum without a range check, so a value outside the enum is
        // returned as is.
        return (MessageSignerSignatureTypes) obj.GetSignatureType();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetSignatureType((int)value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }

  /// <value>The address of the timestamping server.</value>
  [Description("The address of the timestamping server.")]
  [Category("MessageSigner")]
  [DefaultValue("")]
  [Browsable(true)]
    public string TimestampServer {
    get {
      try {
        return obj.GetTspServer();
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
    set {
      try {
        obj.SetTspServer(value);
      }
      catch (Core.SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxMessageSignerException(ex);
      }
    }
  }
#endregion

    public delegate void OnSupercoreInterceptHandler (object sender, MessageSignerSupercoreInterceptEventArgs e);
    public delegate void OnErrorHandler (object sender, MessageSignerErrorEventArgs e);
    public delegate void OnExternalSignHandler (object sender, MessageSignerExternalSignEventArgs e);
    public delegate void OnNotificationHandler (object sender, MessageSignerNotificationEventArgs e);
    public delegate void OnTimestampRequestHandler (object sender, MessageSignerTimestampRequestEventArgs e);
    public delegate void OnTLSCertNeededHandler (object sender, MessageSignerTLSCertNeededEventArgs e);
    public delegate void OnTLSCertValidateHandler (object sender, MessageSignerTLSCertValidateEventArgs e);
    public delegate void OnTLSEstablishedHandler (object sender, MessageSignerTLSEstablishedEventArgs e);
    public delegate void OnTLSHandshakeHandler (object sender, MessageSignerTLSHandshakeEventArgs e);
    public delegate void OnTLSShutdownHandler (object sender, MessageSignerTLSShutdownEventArgs e);
    public delegate void OnCountersignCompletedHandler (object sender, MessageSignerAsyncCompletedEventArgs e);
    public delegate void OnSignCompletedHandler (object sender, MessageSignerAsyncCompletedEventArgs e);
    public delegate void OnTimestampCompletedHandler (object sender, MessageSignerAsyncCompletedEventArgs e);
  } // class MessageSigner


  
}
