/*
 * Wraps a DtlsClientComponent in a public component that exposes its settings as properties, its
 * operations as blocking and task-based methods, and its callbacks as .NET events. The constructor
 * creates the component with a private lock object and may register a runtime key; every operation
 * method then makes sure a key has been registered once for the instance before delegating to the
 * component. Component errors are rethrown as public exception types, while exceptions escaping
 * user event handlers are caught, reported through OnError and stored on the component with
 * SetError. Only one task-based operation may be outstanding at a time, tracked by the
 * asyncMethodName field.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Core;
namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Implements ITlsEvents2 and ISupercoreEvents so the wrapped component can call back into the
  /// Fire* methods below, which turn each callback into a .NET event with its own event-args
  /// object.
  /// </summary>
  public class DTLSClient : IDisposable, ITlsEvents2, ISupercoreEvents {
    /// <summary>
    /// The wrapped component that does all the work; nearly every property and method here forwards
    /// to it, so it must exist before any of them is used.
    /// </summary>
    private DtlsClientComponent obj;
    /// <summary>
    /// Lock object created in the constructor and handed to the component at creation; SyncRoot
    /// reads and replaces the component's context rather than this field.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key as given to the constructor or the RuntimeLicense setter, or as read back from
    /// RuntimeKeyStore by the getter; it may stay null.
    /// </summary>
    private String rtk;
    /// <summary>
    /// Set once a key has been registered (or the feature check passed); while false, the next
    /// operation method registers rtk with RuntimeKeyStore and sets it, so registration happens at
    /// most once per instance on that path.
    /// </summary>
    private bool rtk_pass;
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;
    /// <summary>
    /// Disposed and cleared by MyDispose; it is not assigned anywhere in the code shown.
    /// </summary>
    private License lob;

    private static object GetHttpContextBase() { return null; }
    /// <summary>
    /// Returns the cached httpCtx when it is set, otherwise GetHttpContextBase's result, which is
    /// null; any exception on the way also yields null, so callers only need a null check.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch (Exception)
      {
        return null;
      }
    }
    /// <summary>
    /// Chains to the two-argument constructor with no container and no runtime key, so rtk_pass
    /// stays false unless the feature check succeeds.
    /// </summary>
    public DTLSClient() : this(null, null) {

    }

    /// <summary>
    /// Chains to the two-argument constructor with no container, so the key is registered
    /// immediately instead of on the first method call.
    /// </summary>
    public DTLSClient(string rtk) : this(null, rtk) {

    }

    /// <summary>
    /// Chains to the two-argument constructor without a key; the container receives a handle to
    /// this instance.
    /// </summary>
    public DTLSClient(IContainer container) : this(container, null) {

    }

    #region ObjMgmt.cs.vsl
    /// <summary>
    /// Name of the task-based method currently running, or empty when none is; each *Async method
    /// refuses to start while it is non-empty and clears it in its task's finally block.
    /// </summary>
    private string asyncMethodName = "";
    public DTLSClient(IContainer container, string rtk) {

      // Registers a ContainerHandle wrapping this instance with the designer container, when one
      // is supplied.
      if (container != null)
        container.Add(new ContainerHandle(this));

      // Runs before the component is created, so the connection to the endpoint exists by the time
      // the component starts raising callbacks.
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

      try {
        syncObj = new object();
        // The component receives this instance as its event sink and shares syncObj, which is why
        // the Fire* methods can be called from the component.
        obj = new DtlsClientComponent(this, syncObj);
        // Starts the component with its dirty flag cleared, which is what the FIPSMode property
        // reads back as false.
        obj.SetDirty(false);

      }
      catch (SecureBlackboxErrorBase)
      {
      }
      // When the feature check passes, the instance is marked as licensed and no key is stored,
      // even if one was passed in.
      if (FeatureFlags.IsSupported()) {
        this.rtk_pass = true;
        return;
      }
      // With a key, it is stored in the field, in RuntimeKeyStore and at the endpoint, and
      // rtk_pass is set so operation methods skip registration; with null, nothing happens here
      // and the first operation method registers a null key.
      if (rtk != null) {
        this.rtk = rtk;
        RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
        this.rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        return;
      }
    }
    
    #endregion

    /// <summary>
    /// Releases lob first and clears it so a repeated call skips it, then disposes the wrapped
    /// component.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null)
        obj.Dispose();

    }
    #region PropDT.cs.vsl
    [Category("DTLSClient")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public String RuntimeLicense {
      get {
        // A key already held in the field is returned without consulting the store.
        if (this.rtk != null && this.rtk.Length > 0)
          return this.rtk;
        try {
          int i = 0;
          // Looks the key up in RuntimeKeyStore for this type; the ref index starts at 0 and its
          // updated value is not used. Any exception from the lookup is swallowed, leaving rtk as
          // it was.
          this.rtk = RuntimeKeyStore.GetRuntimeKey(860, typeof(DTLSClient), ref i);
        }
        catch (Exception) {
        }
        // A key found in the store is also pushed to the endpoint so both hold the same value.
        if (!String.IsNullOrEmpty(this.rtk))
          Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
        // Returns the key, or an empty string when none was found, so the getter never returns
        // null.
        if (this.rtk != null)
          return this.rtk;
        return "";
      }
      set { 
        // The value "-" clears the stored key and passes an empty string to the endpoint. For
        // example, setting "-" after "abc" leaves rtk null, so the next get consults
        // RuntimeKeyStore again.
        if ( value == "-" )
        {
          this.rtk = null; 
          Neo.NeoOuterLayerEndpoint.SetRtk("");
        }
        else if ( value != null && value.Length > 0 )  {
          this.rtk = value; 
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }
    #endregion

    /// <summary>
    /// This method does the cleanup when disposing of the component.
    ///  This extra step is needed in case a license was set 
    ///  at design time so that the license context can be disposed of.
    /// <param name="disposing">The method is being called from the destructor or Dispose is being called by the user code. </param>
    /// </summary> 
    protected virtual void Dispose(bool disposing) {
      // Only the disposing path releases resources; a call with false does nothing here.
      if (disposing) {
        MyDispose();
      }
    }

    /// <summary>
    /// This method gets called by the user to dispose of this component.
    /// </summary> 
    public void Dispose() {
      // Suppressing finalization after Dispose(true) stops any finalizer from running cleanup a
      // second time.
      Dispose(true);
      GC.SuppressFinalize(this); 
    }

    // Events

    #region EventHandlersDecl.cs.vsl
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    /// <summary>
    /// Raised by FireError and also by the other Fire* methods when their own handler throws; in
    /// that case only ErrorCode and Description are filled in.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    /// <summary>
    /// The *Completed events below are raised only by the matching *Async methods, from the worker
    /// task, once the component call returns or fails.
    /// </summary>
    public event OnConnectCompletedHandler ConnectCompleted;
    public event OnDisconnectCompletedHandler DisconnectCompleted;
    public event OnExportKeyMaterialCompletedHandler ExportKeyMaterialCompleted;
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
    public event OnProcessPlainDataCompletedHandler ProcessPlainDataCompleted;
    public event OnReceiveAllDataCompletedHandler ReceiveAllDataCompleted;
    public event OnReceivePlainDataCompletedHandler ReceivePlainDataCompleted;
    public event OnSendDataCompletedHandler SendDataCompleted;
    public event OnSendPlainDataCompletedHandler SendPlainDataCompleted;
    public event OnSendTextCompletedHandler SendTextCompleted;
    public event OnStartTLSCompletedHandler StartTLSCompleted;
    public event OnStopTLSCompletedHandler StopTLSCompleted;
    #endregion

    // Properties

    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public object SyncRoot {
      // Reads and writes the component's context object, which is separate from the syncObj field
      // set at construction.
      get {
        return obj.GetContext();
      }
      set {
        obj.SetContext(value);
      }
    }
    // Thunks for events

    #region Events.cs.vsl
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      // Every Fire* method first checks for a subscriber, so with no handler no event-args object
      // is built and nothing is reported.
      if (OnSupercoreIntercept != null) {
        DTLSClientSupercoreInterceptEventArgs supercoreinterceptEventArgs = new DTLSClientSupercoreInterceptEventArgs();
        // Each Fire* method stores the component's GetName() result in the event args' Charset
        // property.
        supercoreinterceptEventArgs.Charset = this.obj.GetName();
        supercoreinterceptEventArgs._opId = opId;
        supercoreinterceptEventArgs._id = id;
        supercoreinterceptEventArgs._obj = sbbObj;
        try {
          this.OnSupercoreIntercept(this, supercoreinterceptEventArgs);
        }
        catch (Exception ex)
        {
          // A handler exception is wrapped with error code -1 and a message naming the event, so
          // it can be reported without leaving this method.
          SecureBlackboxErrorBase internalSBEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          // The failure is passed to OnError when someone listens, then stored on the component
          // with SetError; the original exception is not rethrown to the component.
          if (OnError != null) {
            DTLSClientErrorEventArgs errorEventArgs = new DTLSClientErrorEventArgs();
            errorEventArgs._ErrorCode = internalSBEx.GetErrorCode();
            errorEventArgs._Description = internalSBEx.GetDescription();
            this.OnError(this, errorEventArgs);
          }
          obj.SetError(internalSBEx);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, bool fatal, bool remote, string description) {
      // Unlike the other Fire* methods, a failing OnError handler is not reported through OnError
      // again, which would re-enter the same handler; the wrapped error is only stored with
      // SetError.
      if (OnError != null) {
        DTLSClientErrorEventArgs errorEventArgs = new DTLSClientErrorEventArgs();
        errorEventArgs.Charset = this.obj.GetName();
        errorEventArgs._ErrorCode = errorCode;
        errorEventArgs._Fatal = fatal;
        errorEventArgs._Remote = remote;
        errorEventArgs._Description = description;
        try {
          this.OnError(this, errorEventArgs);
        }
        catch (Exception ex)
        {
          SecureBlackboxErrorBase internalSBEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetError(internalSBEx);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        DTLSClientExternalSignEventArgs externalsignEventArgs = new DTLSClientExternalSignEventArgs();
        externalsignEventArgs.Charset = this.obj.GetName();
        externalsignEventArgs._OperationId = operationId;
        externalsignEventArgs._HashAlgorithm = hashAlgorithm;
        externalsignEventArgs._Pars = pars;
        externalsignEventArgs._Data = data;
        // signedData is a one-element array used as an in/out slot: its first element seeds the
        // event args and receives the handler's value afterwards.
        externalsignEventArgs._SignedData = signedData[0];
        try {
          this.OnExternalSign(this, externalsignEventArgs);
        }
        catch (Exception ex)
        {
          SecureBlackboxErrorBase internalSBEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
            DTLSClientErrorEventArgs errorEventArgs = new DTLSClientErrorEventArgs();
            errorEventArgs._ErrorCode = internalSBEx.GetErrorCode();
            errorEventArgs._Description = internalSBEx.GetDescription();
            this.OnError(this, errorEventArgs);
          }
          obj.SetError(internalSBEx);
        }
        // The write-back happens after the try/catch, so whatever the handler set before throwing
        // still reaches the component.
        signedData[0] = externalsignEventArgs._SignedData;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        DTLSClientNotificationEventArgs notificationEventArgs = new DTLSClientNotificationEventArgs();
        notificationEventArgs.Charset = this.obj.GetName();
        notificationEventArgs._EventID = eventID;
        notificationEventArgs._EventParam = eventParam;
        try {
          this.OnNotification(this, notificationEventArgs);
        }
        catch (Exception ex)
        {
          SecureBlackboxErrorBase internalSBEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            DTLSClientErrorEventArgs errorEventArgs = new DTLSClientErrorEventArgs();
            errorEventArgs._ErrorCode = internalSBEx.GetErrorCode();
            errorEventArgs._Description = internalSBEx.GetDescription();
            this.OnError(this, errorEventArgs);
          }
          obj.SetError(internalSBEx);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames) {
      if (OnTLSCertNeeded != null) {
        DTLSClientTLSCertNeededEventArgs tlscertneededEventArgs = new DTLSClientTLSCertNeededEventArgs();
        tlscertneededEventArgs.Charset = this.obj.GetName();
        tlscertneededEventArgs._Host = host;
        tlscertneededEventArgs._CANames = CANames;
        try {
          this.OnTLSCertNeeded(this, tlscertneededEventArgs);
        }
        catch (Exception ex)
        {
          SecureBlackboxErrorBase internalSBEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
          if (OnError != null) {
            DTLSClientErrorEventArgs errorEventArgs = new DTLSClientErrorEventArgs();
            errorEventArgs._ErrorCode = internalSBEx.GetErrorCode();
            errorEventArgs._Description = internalSBEx.GetDescription();
            this.OnError(this, errorEventArgs);
          }
          obj.SetError(internalSBEx);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
      if (OnTLSCertValidate != null) {
        DTLSClientTLSCertValidateEventArgs tlscertvalidateEventArgs = new DTLSClientTLSCertValidateEventArgs();
        tlscertvalidateEventArgs.Charset = this.obj.GetName();
        tlscertvalidateEventArgs._ServerHost = serverHost;
        tlscertvalidateEventArgs._ServerIP = serverIP;
        // accept[0] carries the component's current decision into the handler and the handler's
        // decision back out.
        tlscertvalidateEventArgs._Accept = accept[0];
        try {
          this.OnTLSCertValidate(this, tlscertvalidateEventArgs);
        }
        catch (Exception ex)
        {
          SecureBlackboxErrorBase internalSBEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
          if (OnError != null) {
            DTLSClientErrorEventArgs errorEventArgs = new DTLSClientErrorEventArgs();
            errorEventArgs._ErrorCode = internalSBEx.GetErrorCode();
            errorEventArgs._Description = internalSBEx.GetDescription();
            this.OnError(this, errorEventArgs);
          }
          obj.SetError(internalSBEx);
        }
        // Copied back after any handler failure as well. For example, with accept[0] false and a
        // handler that sets Accept to true, accept[0] becomes true when this method returns.
        accept[0] = tlscertvalidateEventArgs._Accept;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
      if (OnTLSEstablished != null) {
        DTLSClientTLSEstablishedEventArgs tlsestablishedEventArgs = new DTLSClientTLSEstablishedEventArgs();
        tlsestablishedEventArgs.Charset = this.obj.GetName();
        tlsestablishedEventArgs._Host = host;
        tlsestablishedEventArgs._Version = version;
        tlsestablishedEventArgs._Ciphersuite = ciphersuite;
        tlsestablishedEventArgs._ConnectionId = connectionId;
        // abort[0] works as an in/out flag: the handler sees its current value and may change it.
        tlsestablishedEventArgs._Abort = abort[0];
        try {
          this.OnTLSEstablished(this, tlsestablishedEventArgs);
        }
        catch (Exception ex)
        {
          SecureBlackboxErrorBase internalSBEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          if (OnError != null) {
            DTLSClientErrorEventArgs errorEventArgs = new DTLSClientErrorEventArgs();
            errorEventArgs._ErrorCode = internalSBEx.GetErrorCode();
            errorEventArgs._Description = internalSBEx.GetDescription();
            this.OnError(this, errorEventArgs);
          }
          obj.SetError(internalSBEx);
        }
        // The handler's Abort value is copied back to the component's slot, also when the handler
        // threw.
        abort[0] = tlsestablishedEventArgs._Abort;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort) {
      if (OnTLSHandshake != null) {
        DTLSClientTLSHandshakeEventArgs tlshandshakeEventArgs = new DTLSClientTLSHandshakeEventArgs();
        tlshandshakeEventArgs.Charset = this.obj.GetName();
        tlshandshakeEventArgs._Host = host;
        // Same in/out pattern as FireTLSEstablished: abort[0] is seeded into the args and written
        // back after the handler.
        tlshandshakeEventArgs._Abort = abort[0];
        try {
          this.OnTLSHandshake(this, tlshandshakeEventArgs);
        }
        catch (Exception ex)
        {
          SecureBlackboxErrorBase internalSBEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
          if (OnError != null) {
            DTLSClientErrorEventArgs errorEventArgs = new DTLSClientErrorEventArgs();
            errorEventArgs._ErrorCode = internalSBEx.GetErrorCode();
            errorEventArgs._Description = internalSBEx.GetDescription();
            this.OnError(this, errorEventArgs);
          }
          obj.SetError(internalSBEx);
        }
        // Written back even after a handler exception, so a handler that sets Abort and then
        // throws still aborts.
        abort[0] = tlshandshakeEventArgs._Abort;
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(string host, string hint) {
      if (OnTLSPSK != null) {
        DTLSClientTLSPSKEventArgs tlspskEventArgs = new DTLSClientTLSPSKEventArgs();
        tlspskEventArgs.Charset = this.obj.GetName();
        tlspskEventArgs._Host = host;
        tlspskEventArgs._Hint = hint;
        try {
          this.OnTLSPSK(this, tlspskEventArgs);
        }
        catch (Exception ex)
        {
          SecureBlackboxErrorBase internalSBEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
          if (OnError != null) {
            DTLSClientErrorEventArgs errorEventArgs = new DTLSClientErrorEventArgs();
            errorEventArgs._ErrorCode = internalSBEx.GetErrorCode();
            errorEventArgs._Description = internalSBEx.GetDescription();
            this.OnError(this, errorEventArgs);
          }
          obj.SetError(internalSBEx);
        }
      }
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host) {
      if (OnTLSShutdown != null) {
        DTLSClientTLSShutdownEventArgs tlsshutdownEventArgs = new DTLSClientTLSShutdownEventArgs();
        tlsshutdownEventArgs.Charset = this.obj.GetName();
        tlsshutdownEventArgs._Host = host;
        try {
          this.OnTLSShutdown(this, tlsshutdownEventArgs);
        }
        catch (Exception ex)
        {
          SecureBlackboxErrorBase internalSBEx = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          if (OnError != null) {
            DTLSClientErrorEventArgs errorEventArgs = new DTLSClientErrorEventArgs();
            errorEventArgs._ErrorCode = internalSBEx.GetErrorCode();
            errorEventArgs._Description = internalSBEx.GetDescription();
            this.OnError(this, errorEventArgs);
          }
          obj.SetError(internalSBEx);
        }
      }
    }

    /// <summary>
    /// Each handler takes the sender and an event-specific args type; all *Completed handlers share
    /// DTLSClientAsyncCompletedEventArgs.
    /// </summary>
    public delegate void OnExternalSignHandler(object sender, DTLSClientExternalSignEventArgs e);
    public delegate void OnTLSCertNeededHandler(object sender, DTLSClientTLSCertNeededEventArgs e);
    public delegate void OnTLSCertValidateHandler(object sender, DTLSClientTLSCertValidateEventArgs e);
    public delegate void OnTLSEstablishedHandler(object sender, DTLSClientTLSEstablishedEventArgs e);
    public delegate void OnTLSHandshakeHandler(object sender, DTLSClientTLSHandshakeEventArgs e);
    public delegate void OnTLSPSKHandler(object sender, DTLSClientTLSPSKEventArgs e);
    public delegate void OnTLSShutdownHandler(object sender, DTLSClientTLSShutdownEventArgs e);
    public delegate void OnConnectCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnDisconnectCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnExportKeyMaterialCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnProcessPlainDataCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnReceiveAllDataCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnReceivePlainDataCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnSendDataCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnSendPlainDataCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnSendTextCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnStartTLSCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnStopTLSCompletedHandler(object sender, DTLSClientAsyncCompletedEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, DTLSClientSupercoreInterceptEventArgs e);
    public delegate void OnErrorHandler(object sender, DTLSClientErrorEventArgs e);
    public delegate void OnNotificationHandler(object sender, DTLSClientNotificationEventArgs e);
    #endregion

    /// <summary>
    /// Get and set wrap the component's list: the getter builds a new CertificateList around the
    /// underlying list with false and 0, and the setter passes the wrapped underlying list or null.
    /// </summary>
    [Category("DTLSClient")]
    [Description("The certificates that must be rejected as trust anchors.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList BlockedCertificates {
      get {
        try {
          CertificateList2 certs = obj.GetBlockedCertificates();
          return (certs != null) ? new CertificateList(certs, false, 0) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // A null value is forwarded as null; otherwise the CertificateList must wrap a
          // CertificateList2, or the cast throws InvalidCastException, which is not converted.
          obj.SetBlockedCertificates((value != null) ? (CertificateList2)value.GetUnderlyingObject() : null);
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Category("DTLSClient")]
    [Description("Returns the details of the underlying network connection.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TLSConnectionInfo ConnectionInfo {
      // Each get builds a new TLSConnectionInfo around the component's handshake info, or returns
      // null when the component has none; component errors become
      // SecureBlackboxDTLSClientException here rather than SecureBlackboxException.
      get {
        try {
          ConnectionInfoCore info = obj.GetHandshakeInfo();
          return (info != null) ? new TLSConnectionInfo(info) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxDTLSClientException(ex);
        }
      }
    }
    /// <summary>
    /// Returning false keeps the designer from serializing this read-only, runtime-only value; the
    /// other ShouldSerialize* methods below do the same for their properties.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeConnectionInfo() {
      return false;
    }

    [Category("DTLSClient")]
    [Description("Provides access to external signing and DC parameters.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExternalCrypto ExternalCrypto {
      get {
        try {
          // Wraps the component's signing policy in a new ExternalCrypto on every read; a null
          // policy yields null.
          ExternalCryptoSettings crypto = obj.GetSigningPolicy();
          return (crypto != null) ? new ExternalCrypto(crypto) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxDTLSClientException(ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }
    /// <summary>
    /// Same wrapping as BlockedCertificates, over the component's known-certificates list.
    /// </summary>
    [Category("DTLSClient")]
    [Description("Additional certificates for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList KnownCertificates {
      get {
        try {
          CertificateList2 certs = obj.GetKnownCertificates();
          return (certs != null) ? new CertificateList(certs, false, 0) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetKnownCertificates((value != null) ? (CertificateList2)value.GetUnderlyingObject() : null);
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// Each read wraps the component's CRL list in a new CRLList with false and 0; a set unwraps
    /// the value to a CrlList or passes null.
    /// </summary>
    [Category("DTLSClient")]
    [Description("Additional CRLs for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CRLList KnownCRLs {
      get {
        try {
          CrlList crls = obj.GetKnownCrls();
          return (crls != null) ? new CRLList(crls, false, 0) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetKnownCrls((value != null) ? (CrlList)value.GetUnderlyingObject() : null);
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    /// <summary>
    /// Each read wraps the component's OCSP response list in a new OCSPResponseList; a set unwraps
    /// the value to an OcspResponseList or passes null.
    /// </summary>
    [Category("DTLSClient")]
    [Description("Additional OCSP responses for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public OCSPResponseList KnownOCSPs {
      get {
        try {
          OcspResponseList ocsps = obj.GetKnownOcsps();
          return (ocsps != null) ? new OCSPResponseList(ocsps, false, 0) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetKnownOcsps((value != null) ? (OcspResponseList)value.GetUnderlyingObject() : null);
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    /// <summary>
    /// Read-only property; each read wraps the component's socket settings store in a new
    /// SocketSettings object.
    /// </summary>
    [Category("DTLSClient")]
    [Description("Manages network connection settings.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public SocketSettings SocketSettings {
      get {
        try {
          SocketSettingsStore settings = obj.GetSocketSettings();
          return (settings != null) ? new SocketSettings(settings) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxDTLSClientException(ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }
    /// <summary>
    /// Get and set wrap the component's client chain in the same way as the other certificate list
    /// properties.
    /// </summary>
    [Category("DTLSClient")]
    [Description("The TLS client certificate chain.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList TLSClientChain {
      get {
        try {
          CertificateList2 certs = obj.GetClientChain();
          return (certs != null) ? new CertificateList(certs, false, 0) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetClientChain((value != null) ? (CertificateList2)value.GetUnderlyingObject() : null);
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// Read-only view of the certificates received from the server, wrapped with true as the second
    /// argument where the other lists pass false.
    /// </summary>
    [Category("DTLSClient")]
    [Description("The TLS server's certificate chain.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CertificateList TLSServerChain {
      get {
        try {
          CertificateList2 certs = obj.GetReceivedCertificates();
          return (certs != null) ? new CertificateList(certs, true, 0) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// Each read wraps the component's session settings in a new TLSSettings object; a null result
    /// from the component yields null.
    /// </summary>
    [Category("DTLSClient")]
    [Description("Manages TLS layer settings.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public TLSSettings TLSSettings {
      get {
        try {
          TlsSettingsData settings = obj.GetSessionSettings();
          return (settings != null) ? new TLSSettings(settings) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxDTLSClientException(ex);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() {
      return false;
    }
    /// <summary>
    /// Same wrapping as the other certificate lists, over the component's trusted certificates.
    /// </summary>
    [Category("DTLSClient")]
    [Description("A list of trusted certificates for chain validation.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public CertificateList TrustedCertificates {
      get {
        try {
          CertificateList2 certs = obj.GetTrustedCertificates();
          return (certs != null) ? new CertificateList(certs, false, 0) : null;
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetTrustedCertificates((value != null) ? (CertificateList2)value.GetUnderlyingObject() : null);
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// Asks the component on every read; component errors surface as
    /// SecureBlackboxDTLSClientException.
    /// </summary>
    [Category("DTLSClient")]
    [Description("Indicates whether the connection is active.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
    public bool Connected {
      get {
        try {
          return obj.IsConnected();
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxDTLSClientException(ex);
        }
      }
    }

    /// <summary>
    /// Reads and writes the component's dirty flag, which the constructor initialises to false.
    /// </summary>
    [Category("DTLSClient")]
    [Description("Reserved.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool FIPSMode {
      get {
        try {
          return obj.GetDirty();
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxDTLSClientException(ex);
        }
      }
      set {
        try {
          obj.SetDirty(value);
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxDTLSClientException(ex);
        }
      }
    }

    /// <summary>
    /// Returns what the component's GetReceivedBytes gives back at the time of the read.
    /// </summary>
    [Category("DTLSClient")]
    [Description("A memory buffer where the incoming data is collected.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] OutputBytes {
      get {
        try {
          return obj.GetReceivedBytes();
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxDTLSClientException(ex);
        }
      }
    }

    /// <summary>
    /// Returns the component's GetReceivedString result at the time of the read.
    /// </summary>
    [Category("DTLSClient")]
    [Description("A string where the incoming data is collected.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string OutputString {
      get {
        try {
          return obj.GetReceivedString();
        }
        catch (SecureBlackboxErrorBase ex)
        {
          throw new SecureBlackboxDTLSClientException(ex);
        }
      }
    }    // MethodsDecl.cs.vsl

  /// <summary>
  /// Like every operation method below, first registers rtk with RuntimeKeyStore if that has not
  /// happened yet and marks the instance so later calls skip it; rtk may still be null at that
  /// point.
  /// </summary>
  public string Config(string configurationString) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    // The exact string "NodeID" is answered from NodeInfo without consulting the component; any
    // other string goes to the component's HandleConfig.
    if(configurationString == "NodeID"){
      return NodeInfo.NodeIdentity.GetNodeId();}

    try {
      return this.obj.HandleConfig(configurationString);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Blocks until the component's Connect returns; component errors surface as
  /// SecureBlackboxDTLSClientException.
  /// </summary>
  public void Connect(string address, int port) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.Connect(address, port);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Runs Connect on a task and reports the outcome through ConnectCompleted; the other *Async
  /// methods follow the same pattern with their own event.
  /// </summary>
  public Task ConnectAsync(string address, int port) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    // Only one task-based call may be outstanding per instance; a second call before the first
    // task's finally block runs throws InvalidOperationException naming the running method.
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    // Set before the task starts, so the guard takes effect as soon as this method returns.
    asyncMethodName = "ConnectAsync";
    // The lambda captures the arguments and this instance, and runs on a thread-pool thread.
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.Connect(address, port);
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        // Without a ConnectCompleted subscriber the error is rethrown and faults the returned
        // task; with one, the error is only reported in the event args and the task completes
        // normally.
        if (ConnectCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        // Cleared in finally so the next task-based call is allowed after both success and
        // failure, and before the completed event fires.
        asyncMethodName = "";
        // The event fires on success with no error fields set and on failure with the component's
        // error code and description.
        if (ConnectCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          ConnectCompleted(this, args);
        }
      }
    });
  }

  /// <summary>
  /// Calls the component's CloseConnection and blocks until it returns.
  /// </summary>
  public void Disconnect() {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.CloseConnection();
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Task-based CloseConnection; the outcome goes to DisconnectCompleted, or faults the task when
  /// no handler is attached.
  /// </summary>
  public Task DisconnectAsync() {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "DisconnectAsync";
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.CloseConnection();
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        if (DisconnectCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        asyncMethodName = "";
        if (DisconnectCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          DisconnectCompleted(this, args);
        }
      }
    });
  }

  /// <summary>
  /// Passes the action ID and parameters to the component's DoAction and returns its string result;
  /// no task-based variant exists.
  /// </summary>
  public string DoAction(string actionID, string actionParams) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      return this.obj.DoAction(actionID, actionParams);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Forwards the label, context bytes and requested length to the component's ExportKeyingMaterial
  /// and blocks until it returns.
  /// </summary>
  public void ExportKeyMaterial(string lbl, byte[] context, int len) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.ExportKeyingMaterial(lbl, context, len);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Task-based ExportKeyingMaterial; the outcome goes to ExportKeyMaterialCompleted, or faults the
  /// task when no handler is attached.
  /// </summary>
  public Task ExportKeyMaterialAsync(string lbl, byte[] context, int len) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "ExportKeyMaterialAsync";
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.ExportKeyingMaterial(lbl, context, len);
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        if (ExportKeyMaterialCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        asyncMethodName = "";
        if (ExportKeyMaterialCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          ExportKeyMaterialCompleted(this, args);
        }
      }
    });
  }

  /// <summary>
  /// Hands the buffer to the component's ProcessPendingInput; component errors surface as
  /// SecureBlackboxDTLSClientException.
  /// </summary>
  public void ProcessPlainData(byte[] buffer) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.ProcessPendingInput(buffer);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Task-based ProcessPendingInput; the buffer is captured by reference, so changing it before the
  /// task runs changes what is processed.
  /// </summary>
  public Task ProcessPlainDataAsync(byte[] buffer) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "ProcessPlainDataAsync";
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.ProcessPendingInput(buffer);
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        if (ProcessPlainDataCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        asyncMethodName = "";
        if (ProcessPlainDataCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          ProcessPlainDataCompleted(this, args);
        }
      }
    });
  }

  /// <summary>
  /// Forwards size to the component's ReceiveAll and blocks until it returns.
  /// </summary>
  public void ReceiveAllData(int size) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.ReceiveAll(size);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Task-based ReceiveAll; the outcome goes to ReceiveAllDataCompleted, or faults the task when no
  /// handler is attached.
  /// </summary>
  public Task ReceiveAllDataAsync(int size) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "ReceiveAllDataAsync";
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.ReceiveAll(size);
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        if (ReceiveAllDataCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        asyncMethodName = "";
        if (ReceiveAllDataCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          ReceiveAllDataCompleted(this, args);
        }
      }
    });
  }

  /// <summary>
  /// Forwards size to the component's ReceiveAvailable; unlike ReceiveAllData it has no task-based
  /// variant.
  /// </summary>
  public void ReceiveData(int size) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.ReceiveAvailable(size);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Forwards size and the receiveAll flag to the component's ReceiveBuffered.
  /// </summary>
  public void ReceivePlainData(int size, bool receiveAll) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.ReceiveBuffered(size, receiveAll);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Task-based ReceiveBuffered; the outcome goes to ReceivePlainDataCompleted, or faults the task
  /// when no handler is attached.
  /// </summary>
  public Task ReceivePlainDataAsync(int size, bool receiveAll) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "ReceivePlainDataAsync";
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.ReceiveBuffered(size, receiveAll);
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        if (ReceivePlainDataCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        asyncMethodName = "";
        if (ReceivePlainDataCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          ReceivePlainDataCompleted(this, args);
        }
      }
    });
  }

  /// <summary>
  /// Calls the component's Reset; it does not touch rtk, rtk_pass or asyncMethodName.
  /// </summary>
  public void Reset() {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.Reset();
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Hands the buffer to the component's SendBytes and blocks until it returns.
  /// </summary>
  public void SendData(byte[] buffer) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.SendBytes(buffer);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Task-based SendBytes; the outcome goes to SendDataCompleted, or faults the task when no
  /// handler is attached.
  /// </summary>
  public Task SendDataAsync(byte[] buffer) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "SendDataAsync";
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.SendBytes(buffer);
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        if (SendDataCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        asyncMethodName = "";
        if (SendDataCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          SendDataCompleted(this, args);
        }
      }
    });
  }

  /// <summary>
  /// Calls the component's SendKeepAlive; there is no task-based variant.
  /// </summary>
  public void SendKeepAlive() {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.SendKeepAlive();
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Hands the buffer to the component's SendPlainBytes and blocks until it returns.
  /// </summary>
  public void SendPlainData(byte[] buffer) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.SendPlainBytes(buffer);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Task-based SendPlainBytes; the outcome goes to SendPlainDataCompleted, or faults the task when
  /// no handler is attached.
  /// </summary>
  public Task SendPlainDataAsync(byte[] buffer) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "SendPlainDataAsync";
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.SendPlainBytes(buffer);
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        if (SendPlainDataCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        asyncMethodName = "";
        if (SendPlainDataCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          SendPlainDataCompleted(this, args);
        }
      }
    });
  }

  /// <summary>
  /// Hands the text to the component's SendString and blocks until it returns.
  /// </summary>
  public void SendText(string text) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.SendString(text);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Task-based SendString; the outcome goes to SendTextCompleted, or faults the task when no
  /// handler is attached.
  /// </summary>
  public Task SendTextAsync(string text) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "SendTextAsync";
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.SendString(text);
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        if (SendTextCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        asyncMethodName = "";
        if (SendTextCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          SendTextCompleted(this, args);
        }
      }
    });
  }

  /// <summary>
  /// Calls the component's Reconnect and blocks until it returns.
  /// </summary>
  public void StartTLS() {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.Reconnect();
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Task-based Reconnect; the outcome goes to StartTLSCompleted, or faults the task when no
  /// handler is attached.
  /// </summary>
  public Task StartTLSAsync() {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "StartTLSAsync";
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.Reconnect();
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        if (StartTLSCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        asyncMethodName = "";
        if (StartTLSCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          StartTLSCompleted(this, args);
        }
      }
    });
  }

  /// <summary>
  /// Calls the component's Disconnect with the quiet flag; this is separate from Disconnect above,
  /// which calls CloseConnection.
  /// </summary>
  public void StopTLS(bool quiet) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    try {
      this.obj.Disconnect(quiet);
    } catch(SecureBlackboxErrorBase ex) {
      throw new SecureBlackboxDTLSClientException(ex);
    }
  }

  /// <summary>
  /// Task-based Disconnect(quiet); the outcome goes to StopTLSCompleted, or faults the task when no
  /// handler is attached.
  /// </summary>
  public Task StopTLSAsync(bool quiet) {
    if (!this.rtk_pass) {
      RuntimeKeyStore.SetRuntimeKey(860, typeof(DTLSClient), rtk);
      this.rtk_pass = true;
    }
    if (!String.IsNullOrEmpty(asyncMethodName))
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    asyncMethodName = "StopTLSAsync";
    return Task.Factory.StartNew(() => {
      SecureBlackboxErrorBase error = null;
      try {
        this.obj.Disconnect(quiet);
      } catch (SecureBlackboxErrorBase ex) {
        error = ex;
        if (StopTLSCompleted == null) throw new SecureBlackboxDTLSClientException(ex);
      } finally {
        // Cleared before StopTLSCompleted fires, so a handler may start another task-based call
        // without hitting the outstanding-call check.
        asyncMethodName = "";
        if (StopTLSCompleted != null) {
          DTLSClientAsyncCompletedEventArgs args = new DTLSClientAsyncCompletedEventArgs();
          if (error != null) {
            args._ErrorCode = error.GetErrorCode();
            args._Description = error.GetDescription();
          }
          StopTLSCompleted(this, args);
        }
      }
    });
  }
  }
}
