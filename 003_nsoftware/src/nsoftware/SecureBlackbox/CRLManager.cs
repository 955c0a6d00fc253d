/*
 * Wraps one Core.CrlManager instance (obj) in a public component that builds, loads, signs,
 * exports and checks certificate revocation lists. Properties and methods forward to obj and turn
 * Core.SecureBlackboxErrorBase failures into public exceptions. The Fire* methods are callbacks
 * from the core object; they raise the public events and copy any answer a handler writes back
 * into the caller's one-element arrays. Every public method first runs a one-time runtime-license
 * check driven by rtk and rtk_pass. The *Async methods share the asyncMethodName field, so only
 * one asynchronous call can be in flight per instance.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Neo;
namespace nsoftware.SecureBlackbox {

/// <summary>
///   Lets you create, parse, validate, and generate CRLs.
/// </summary>
/// <remarks>
///   <para>The CRL Manager component implements parsing, generating, and manipulating of
/// CRLs (Certificate Revocation Lists).</para>
/// </remarks>
public class CRLManager : IDisposable, Core.ITlsServerEvents, Core.ISupercoreEvents {
  /// <summary>
  /// The core object that does the actual work; nearly every member of the wrapper dereferences it.
  /// </summary>
  private Core.CrlManager obj;
  /// <summary>
  /// Lock object created alongside the core object and handed to its constructor; the wrapper
  /// itself never locks on it.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Runtime license key, either passed to the constructor, set through RuntimeLicense, or fetched
  /// lazily by the RuntimeLicense getter; null means no key is known yet.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Becomes true once the license check has passed or is not needed. Methods call CheckLicense
  /// only while it is false, so after the first success every later call skips the check.
  /// </summary>
  private bool rtk_pass;
  /// <summary>
  /// Released and cleared in MyDispose when it is non-null.
  /// </summary>
  private License lob;
  /// <summary>
  /// Name of the async method currently running, or empty when none is. The *Async methods test it
  /// before starting and clear it in their finally blocks.
  /// </summary>
  private string asyncMethodName = "";

  //Default constructor.
  public CRLManager() : this((IContainer)null, (string)null)
 {
  }
  //with runtime license
  public CRLManager(string rtk) : this((IContainer)null, rtk)
 {
  }

  /// <summary>
  /// Designer-style constructor with no runtime key; licensing is then settled by the feature-flag
  /// check or deferred to the first member call.
  /// </summary>
  public CRLManager(IContainer container) : this(container, (string)null)
 {
  }

  /// <summary>
  /// All constructors end here. Order: register with the container, connect the outer layer, build
  /// the core object, then settle licensing. With neither a supported feature flag nor a key,
  /// rtk_pass stays false and the check runs on the first method call instead.
  /// </summary>
  public CRLManager(IContainer container, string rtk)
 {
    if (container != null) {
      // A handle is registered with the designer container first, so the container later disposes
      // this object.
      container.Add(new ContainerHandle(this));
    }

    // Runs on every construction, before the core object is created.
    Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

    // A SecureBlackboxErrorBase thrown while building the core object is swallowed here, so
    // construction goes on to the license steps regardless.
    try {
      syncObj = new object();
      obj = new Core.CrlManager(this, syncObj);
      // SetDirty is the same setter the FIPSMode property uses, so each new instance starts with
      // FIPSMode false, matching that property's DefaultValue(false).
      obj.SetDirty(false);
    } catch (Core.SecureBlackboxErrorBase) {
      
    }
    
    // When the feature flag reports support, no key is stored or checked, even if rtk was passed,
    // and later calls skip the license step.
    if (Core.FeatureFlags.IsSupported()) {
      this.rtk_pass = true;
      return;
    }

    // rtk_pass is assigned only after CheckLicense returns, so if the check throws, the exception
    // leaves the constructor and the flag stays false.
    if (rtk != null) {
      this.rtk = rtk;
      Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
      this.rtk_pass = true;  
      // The accepted key is also pushed to the outer-layer endpoint so it sees the same key as
      // this instance.
      Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      return;
    }
  }
  /// <summary>
  /// Shared release step for Dispose. lob is nulled so a second call skips it. obj is disposed, but
  /// the field keeps its reference.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }

    if (obj != null) {
        obj.Dispose();
    }
  }
  
  /// <summary>
  /// The runtime license key.
  /// </summary>
  [DefaultValue("")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("CRLManager")]
  [Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
    // Returns the cached key when one is already stored. Otherwise it asks the key store once,
    // caches the answer in rtk and forwards it to the endpoint. It never returns null: a missing
    // key becomes "".
    get {
      if (this.rtk != null && this.rtk.Length > 0) {
        return this.rtk;
      }

      //get runtime key regardless what license is in use
      try {
        // rc is only a by-ref argument for GetRuntimeKey; its value is not read afterward.
        int rc = 0;
        // Any exception from the key store is swallowed, leaving rtk as it was (null on this
        // path). The getter then falls through to return "".
        rtk = Core.RuntimeKeyStore.GetRuntimeKey(266, typeof(CRLManager), ref rc);
      } catch (Exception) {
      }

      // Only a non-empty key is forwarded; an empty result leaves the endpoint's key untouched.
      if (!string.IsNullOrEmpty(rtk)) {
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }

      if (rtk != null) {
        return rtk;
      }

      return "";
    }
    // "-" is a reset value: it drops the stored key and sends an empty key to the endpoint. A null
    // or empty value is ignored, so the previous key stays in effect. Setting a key does not
    // change rtk_pass; a key set after a passed check is not re-verified.
    set {
      if (value == "-") {
        this.rtk = null;
        Neo.NeoOuterLayerEndpoint.SetRtk("");
        return;
      }

      if (value != null && value.Length > 0) {
          this.rtk = value; 
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }
    }
  }

  /// <summary>
  /// Only the disposing path releases anything. No finalizer is declared in the shown class, so a
  /// call with false does nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      MyDispose();
    }
  }

  /// <summary>
  /// Releases the core object and then suppresses finalization, following the standard IDisposable
  /// pattern.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Fires to allow raw access to the underlying SDK functionality.
  /// </summary>
  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;
  /// <summary>
  /// Information about errors during CRL management.
  /// </summary>
  [Description("Information about errors during CRL management.")]
  public event OnErrorHandler OnError;
  /// <summary>
  /// Handles remote or external signing initiated by the SignExternal method or other source.
  /// </summary>
  [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
  public event OnExternalSignHandler OnExternalSign;
  /// <summary>
  /// This event notifies the application about an underlying control flow event.
  /// </summary>
  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;
  /// <summary>
  /// Fires when a remote TLS party requests a client certificate.
  /// </summary>
  [Description("Fires when a remote TLS party requests a client certificate.")]
  public event OnTLSCertNeededHandler OnTLSCertNeeded;
  /// <summary>
  /// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
  /// </summary>
  [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
  public event OnTLSCertValidateHandler OnTLSCertValidate;
  /// <summary>
  /// Fires when a TLS handshake with Host successfully completes.
  /// </summary>
  [Description("Fires when a TLS handshake with Host successfully completes.")]
  public event OnTLSEstablishedHandler OnTLSEstablished;
  /// <summary>
  /// Fires when a new TLS handshake is initiated, before the handshake commences.
  /// </summary>
  [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
  public event OnTLSHandshakeHandler OnTLSHandshake;
  /// <summary>
  /// Notifies the application about the PSK key exchange.
  /// </summary>
  [Description("Notifies the application about the PSK key exchange.")]
  public event OnTLSPSKHandler OnTLSPSK;
  /// <summary>
  /// Reports the graceful closure of a TLS connection.
  /// </summary>
  [Description("Reports the graceful closure of a TLS connection.")]
  public event OnTLSShutdownHandler OnTLSShutdown;
  /// <summary>
  /// Each *Completed event is raised from the finally block of its *Async method, on the task's
  /// thread. Whether a handler is attached also decides how a failure surfaces: with a handler, the
  /// error code and description go into the event arguments; without one, the task faults.
  /// </summary>
  public event OnCreateNewCompletedHandler CreateNewCompleted;
  public event OnDownloadCompletedHandler DownloadCompleted;
  public event OnExportBytesCompletedHandler ExportBytesCompleted;
  public event OnExportToFileCompletedHandler ExportToFileCompleted;
  public event OnExportToStreamCompletedHandler ExportToStreamCompleted;
  public event OnGenerateCompletedHandler GenerateCompleted;
  public event OnGetStatusCompletedHandler GetStatusCompleted;
  public event OnImportBytesCompletedHandler ImportBytesCompleted;
  public event OnImportFromFileCompletedHandler ImportFromFileCompleted;
  public event OnImportFromStreamCompletedHandler ImportFromStreamCompleted;
  public event OnSelectEntryCompletedHandler SelectEntryCompleted;
  public event OnValidateCompletedHandler ValidateCompleted;

  /// <summary>
  /// Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    // The value is held by the core object through GetContext/SetContext, not in the syncObj
    // field. Reading it returns whatever the core currently stores.
    get {
      return obj.GetContext();
    }
    set {
      obj.SetContext(value);
    }
  }

  /// <summary>
  /// Called by the core object. It does nothing when no handler is attached. An exception from the
  /// handler is wrapped with error code -1, reported through OnError, and recorded with
  /// obj.SetError instead of being rethrown into the core.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
    if (OnSupercoreIntercept != null) {
      CRLManagerSupercoreInterceptEventArgs e = new CRLManagerSupercoreInterceptEventArgs();
      e.Charset = obj.GetName();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;

      try {
        OnSupercoreIntercept(this, e);
      } catch (Exception e2) {
        Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(e2, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e2.Message);
        if (OnError != null) {
          CRLManagerErrorEventArgs e3 = new CRLManagerErrorEventArgs();
          e3._ErrorCode = ex2.GetErrorCode();
          e3._Description = ex2.GetDescription();
          OnError(this, e3);
        }
        // The handler failure is stored on the core object after OnError has run. The exception
        // does not propagate, so the core call that raised the event continues.
        obj.SetError(ex2);
      }
    }
  }
  /// <summary>
  /// Raises OnError for errors reported by the core. If the Error handler itself throws, the
  /// failure is only recorded with SetError. OnError is not raised again, since it is the handler
  /// that just failed.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      CRLManagerErrorEventArgs e = new CRLManagerErrorEventArgs();
      e.Charset = obj.GetName();
      e._ErrorCode = errorCode;
      e._Description = description;

      try {
        OnError(this, e);
      } catch (Exception e2) {
        Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(e2, -1, "An unhandled error occurred in the Error event handler: " + e2.Message);
        obj.SetError(ex2);
      }
    }
  }
  /// <summary>
  /// signedData is an in/out parameter: only element 0 is read and written. The array must have at
  /// least one element, or indexing it throws before the handler runs.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
    if (OnExternalSign != null) {
      CRLManagerExternalSignEventArgs e = new CRLManagerExternalSignEventArgs();
      e.Charset = obj.GetName();
      e._OperationId = operationId;
      e._HashAlgorithm = hashAlgorithm;
      e._Pars = pars;
      e._Data = data;
      // The handler sees the caller's current value and may overwrite e.SignedData with its
      // result.
      e._SignedData = signedData[0];

      try {
        OnExternalSign(this, e);
      } catch (Exception e2) {
        Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(e2, -1, "An unhandled error occurred in the ExternalSign event handler: " + e2.Message);
        if (OnError != null) {
          CRLManagerErrorEventArgs e3 = new CRLManagerErrorEventArgs();
          e3._ErrorCode = ex2.GetErrorCode();
          e3._Description = ex2.GetDescription();
          OnError(this, e3);
        }
        obj.SetError(ex2);
      }
      // Runs after the catch as well, so whatever SignedData the handler set before throwing still
      // reaches the core. If the handler changed nothing, the original value is written back.
      signedData[0] = e._SignedData;
    }
  }
  /// <summary>
  /// Forwards core notifications as event ID and parameter strings. Handler exceptions follow the
  /// same report-then-SetError path as the other events.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) {
    if (OnNotification != null) {
      CRLManagerNotificationEventArgs e = new CRLManagerNotificationEventArgs();
      e.Charset = obj.GetName();
      e._EventID = eventID;
      e._EventParam = eventParam;

      try {
        OnNotification(this, e);
      } catch (Exception e2) {
        Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(e2, -1, "An unhandled error occurred in the Notification event handler: " + e2.Message);
        if (OnError != null) {
          CRLManagerErrorEventArgs e3 = new CRLManagerErrorEventArgs();
          e3._ErrorCode = ex2.GetErrorCode();
          e3._Description = ex2.GetDescription();
          OnError(this, e3);
        }
        obj.SetError(ex2);
      }
    }
  }
  /// <summary>
  /// Raised when the remote side asks for a client certificate. The wrapper passes host and CA
  /// names through and reads nothing back from the arguments.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertNeeded(string host, string CANames) {
    if (OnTLSCertNeeded != null) {
      CRLManagerTLSCertNeededEventArgs e = new CRLManagerTLSCertNeededEventArgs();
      e.Charset = obj.GetName();
      e._Host = host;
      e._CANames = CANames;

      try {
        OnTLSCertNeeded(this, e);
      } catch (Exception e2) {
        Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(e2, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + e2.Message);
        if (OnError != null) {
          CRLManagerErrorEventArgs e3 = new CRLManagerErrorEventArgs();
          e3._ErrorCode = ex2.GetErrorCode();
          e3._Description = ex2.GetDescription();
          OnError(this, e3);
        }
        obj.SetError(ex2);
      }
    }
  }
  /// <summary>
  /// accept is an in/out flag held in element 0. Example: the core passes accept[0] = false, the
  /// handler sets e.Accept = true, and the copy-back makes accept[0] true for the core.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
    if (OnTLSCertValidate != null) {
      CRLManagerTLSCertValidateEventArgs e = new CRLManagerTLSCertValidateEventArgs();
      e.Charset = obj.GetName();
      e._ServerHost = serverHost;
      e._ServerIP = serverIP;
      e._Accept = accept[0];

      try {
        OnTLSCertValidate(this, e);
      } catch (Exception e2) {
        Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(e2, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + e2.Message);
        if (OnError != null) {
          CRLManagerErrorEventArgs e3 = new CRLManagerErrorEventArgs();
          e3._ErrorCode = ex2.GetErrorCode();
          e3._Description = ex2.GetDescription();
          OnError(this, e3);
        }
        obj.SetError(ex2);
      }
      // The copy-back also runs after a handler exception, carrying whatever Accept value the
      // handler set before it threw.
      accept[0] = e._Accept;
    }
  }
  /// <summary>
  /// abort[0] carries the initial abort flag into the event, and the handler's decision is copied
  /// back into it after the handler returns or throws.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
    if (OnTLSEstablished != null) {
      CRLManagerTLSEstablishedEventArgs e = new CRLManagerTLSEstablishedEventArgs();
      e.Charset = obj.GetName();
      e._Host = host;
      e._Version = version;
      e._Ciphersuite = ciphersuite;
      e._ConnectionId = connectionId;
      e._Abort = abort[0];

      try {
        OnTLSEstablished(this, e);
      } catch (Exception e2) {
        Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(e2, -1, "An unhandled error occurred in the TLSEstablished event handler: " + e2.Message);
        if (OnError != null) {
          CRLManagerErrorEventArgs e3 = new CRLManagerErrorEventArgs();
          e3._ErrorCode = ex2.GetErrorCode();
          e3._Description = ex2.GetDescription();
          OnError(this, e3);
        }
        obj.SetError(ex2);
      }
      abort[0] = e._Abort;
    }
  }
  /// <summary>
  /// Same in/out handling of abort[0] as TLSEstablished, before the handshake begins.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSHandshake(string host, bool[] abort) {
    if (OnTLSHandshake != null) {
      CRLManagerTLSHandshakeEventArgs e = new CRLManagerTLSHandshakeEventArgs();
      e.Charset = obj.GetName();
      e._Host = host;
      e._Abort = abort[0];

      try {
        OnTLSHandshake(this, e);
      } catch (Exception e2) {
        Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(e2, -1, "An unhandled error occurred in the TLSHandshake event handler: " + e2.Message);
        if (OnError != null) {
          CRLManagerErrorEventArgs e3 = new CRLManagerErrorEventArgs();
          e3._ErrorCode = ex2.GetErrorCode();
          e3._Description = ex2.GetDescription();
          OnError(this, e3);
        }
        obj.SetError(ex2);
      }
      abort[0] = e._Abort;
    }
  }
  /// <summary>
  /// Passes host and PSK hint to the handler. Nothing is copied back from the arguments afterward.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSPSK(string host, string hint) {
    if (OnTLSPSK != null) {
      CRLManagerTLSPSKEventArgs e = new CRLManagerTLSPSKEventArgs();
      e.Charset = obj.GetName();
      e._Host = host;
      e._Hint = hint;

      try {
        OnTLSPSK(this, e);
      } catch (Exception e2) {
        Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(e2, -1, "An unhandled error occurred in the TLSPSK event handler: " + e2.Message);
        if (OnError != null) {
          CRLManagerErrorEventArgs e3 = new CRLManagerErrorEventArgs();
          e3._ErrorCode = ex2.GetErrorCode();
          e3._Description = ex2.GetDescription();
          OnError(this, e3);
        }
        obj.SetError(ex2);
      }
    }
  }
  /// <summary>
  /// Raised on graceful TLS closure with the host name only.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSShutdown(string host) {
    if (OnTLSShutdown != null) {
      CRLManagerTLSShutdownEventArgs e = new CRLManagerTLSShutdownEventArgs();
      e.Charset = obj.GetName();
      e._Host = host;

      try {
        OnTLSShutdown(this, e);
      } catch (Exception e2) {
        Core.SecureBlackboxErrorBase ex2 = new Core.SecureBlackboxErrorBase(e2, -1, "An unhandled error occurred in the TLSShutdown event handler: " + e2.Message);
        if (OnError != null) {
          CRLManagerErrorEventArgs e3 = new CRLManagerErrorEventArgs();
          e3._ErrorCode = ex2.GetErrorCode();
          e3._Description = ex2.GetDescription();
          OnError(this, e3);
        }
        obj.SetError(ex2);
      }
    }
  }

  /// <summary>
  /// The certificates that must be rejected as trust anchors.
  /// </summary>
  [Browsable(false)]
  [Category("CRLManager")]
  [Description("The certificates that must be rejected as trust anchors.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public CertificateList BlockedCertificates {
    // Each read wraps the core list in a new CertificateList, so two reads give two wrapper
    // objects. A null from the core yields null. Errors here surface as SecureBlackboxException,
    // not SecureBlackboxCRLManagerException.
    get {
      try {
        Core.CertificateList2 retVal = obj.GetBlockedCertificates();
        return null != retVal ? new CertificateList(retVal, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    // The setter hands the core the list object underlying the wrapper. A null value is passed
    // through as null.
    set {
      try {
        obj.SetBlockedCertificates((null != value) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// The CA certificate that issues this CRL.
  /// </summary>
  [Browsable(false)]
  [Category("CRLManager")]
  [Description("The CA certificate that issues this CRL.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public Certificate CACertificate {
    // Backed by the core's primary certificate slot; the getter wraps it in a new Certificate each
    // time it is read.
    get {
      try {
        Core.CertificateEntry retVal = obj.GetPrimary();
        return null != retVal ? new Certificate(retVal) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
    set {
      try {
        // value.Unwrap() gives the core its own entry type. Assigning null passes null straight
        // through.
        obj.SetPrimary((null != value) ? value.Unwrap() : null);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }
  /// <summary>
  /// Lets the designer serialize the property only when a certificate is set. Each call reads the
  /// property, which goes to the core.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCACertificate() {
    return CACertificate != null;
  }
  /// <summary>
  /// The certificate a status for which needs to be checked.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("CRLManager")]
  [Description("The certificate a status for which needs to be checked.")]
  [Browsable(false)]
  public Certificate Certificate {
    // Backed by the core's secondary certificate slot, separate from the primary slot behind
    // CACertificate.
    get {
      try {
        Core.CertificateEntry retVal = obj.GetSecondary();
        return null != retVal ? new Certificate(retVal) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
    set {
      try {
        obj.SetSecondary((null != value) ? value.Unwrap() : null);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }
  /// <summary>
  /// Serialize only when a certificate is set, mirroring ShouldSerializeCACertificate.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCertificate() {
    return this.Certificate != null;
  }
  /// <summary>
  /// Returns the details of the underlying network connection.
  /// </summary>
  [Category("CRLManager")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [Description("Returns the details of the underlying network connection.")]
  [ReadOnly(true)]
  public TLSConnectionInfo ConnectionInfo {
    // Read-only view of the core's handshake information, wrapped fresh on each read; null when
    // the core has none.
    get {
      try {
        Core.ConnectionInfoCore retVal = obj.GetHandshakeInfo();
        return null != retVal ? new TLSConnectionInfo(retVal) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }
  /// <summary>
  /// Returns false, so the designer never serializes this runtime-only value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeConnectionInfo() {
    return false;
  }

  /// <summary>
  /// Provides access to general properties of the CRL.
  /// </summary>
  [Category("CRLManager")]
  [Description("Provides access to general properties of the CRL.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  public CRL CRL {
    // Gets and sets the whole CRL held by the core. The setter passes the unwrapped holder, or
    // null.
    get {
      try {
        Core.CrlHolder retVal = obj.GetCrl();
        return null != retVal ? new CRL(retVal) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
    set {
      try {
        obj.SetCrl((null != value) ? value.Unwrap() : null);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }
  /// <summary>
  /// CRL is serialized only when the core currently holds one.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCRL() {
    return this.CRL != null;
  }
  /// <summary>
  /// Revocation details of the selected certificate status entry.
  /// </summary>
  [Browsable(false)]
  [Category("CRLManager")]
  [Description("Revocation details of the selected certificate status entry.")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public CRLEntryInfo EntryInfo {
    // Wraps the core's current entry. SelectEntry and SelectEntryAsync also take an index and call
    // the core, and this getter reports whatever entry the core currently considers current.
    get {
      try {
        Core.CrlEntryInfo retVal = obj.GetCurrentEntry();
        return null != retVal ? new CRLEntryInfo(retVal) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeEntryInfo() {
    return false;
  }

  /// <summary>
  /// Provides access to external signing and DC parameters.
  /// </summary>
  [Category("CRLManager")]
  [Browsable(true)]
  [Description("Provides access to external signing and DC parameters.")]
  [ReadOnly(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public ExternalCrypto ExternalCrypto {
    // Read-only in the designer. A new ExternalCrypto wrapper is built around the core settings on
    // every read.
    get {
      try {
        Core.ExternalCryptoSettings retVal = obj.GetSettings();
        return null != retVal ? new ExternalCrypto(retVal) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeExternalCrypto() {
    return false;
  }

  /// <summary>
  /// Additional certificates for chain validation.
  /// </summary>
  [Description("Additional certificates for chain validation.")]
  [Category("CRLManager")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  public CertificateList KnownCertificates {
    // Same wrapping and null rules as BlockedCertificates, backed by the core's known-certificates
    // list.
    get {
      try {
        Core.CertificateList2 retVal = obj.GetKnownCertificates();
        return null != retVal ? new CertificateList(retVal, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetKnownCertificates((null != value) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Additional CRLs for chain validation.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("Additional CRLs for chain validation.")]
  [Category("CRLManager")]
  [Browsable(false)]
  public CRLList KnownCRLs {
    // Wraps the core's known CRL list in a new CRLList on each read. The setter passes the
    // underlying list object, or null.
    get {
      try {
        Core.CrlList retVal = obj.GetKnownCrls();
        return null != retVal ? new CRLList(retVal, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetKnownCrls((null != value) ? (Core.CrlList)value.GetUnderlyingObject() : null);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// Additional OCSP responses for chain validation.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  [Description("Additional OCSP responses for chain validation.")]
  [Category("CRLManager")]
  public OCSPResponseList KnownOCSPs {
    // Known OCSP responses follow the same get/set pattern as the other lists, with
    // SecureBlackboxException on failure.
    get {
      try {
        Core.OcspResponseList retVal = obj.GetKnownOcsps();
        return null != retVal ? new OCSPResponseList(retVal, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetKnownOcsps((null != value) ? (Core.OcspResponseList)value.GetUnderlyingObject() : null);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// The proxy server settings.
  /// </summary>
  [Description("The proxy server settings.")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [ReadOnly(true)]
  [Category("CRLManager")]
  public ProxySettings Proxy {
    // Proxy options read from the core's protocol settings; there is no setter, so changes go
    // through the returned object.
    get {
      try {
        Core.ProxyOptions retVal = obj.GetProtocolSettings();
        return null != retVal ? new ProxySettings(retVal) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() {
    return false;
  }

  /// <summary>
  /// Manages network connection settings.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("CRLManager")]
  [Description("Manages network connection settings.")]
  [ReadOnly(true)]
  [Browsable(true)]
  public SocketSettings SocketSettings {
    // Socket settings come from the core store and are wrapped fresh on every read.
    get {
      try {
        Core.SocketSettingsStore retVal = obj.GetSocketSettings();
        return null != retVal ? new SocketSettings(retVal) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSocketSettings() {
    return false;
  }

  /// <summary>
  /// The TLS client certificate chain.
  /// </summary>
  [Description("The TLS client certificate chain.")]
  [Browsable(false)]
  [Category("CRLManager")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public CertificateList TLSClientChain {
    // Client chain used for TLS. Same list wrapping and null pass-through as the other certificate
    // lists.
    get {
      try {
        Core.CertificateList2 retVal = obj.GetClientChain();
        return null != retVal ? new CertificateList(retVal, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetClientChain((null != value) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// The TLS server's certificate chain.
  /// </summary>
  [Description("The TLS server's certificate chain.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("CRLManager")]
  public CertificateList TLSServerChain {
    // Unlike the other lists, the core list is wrapped with true as the second argument, and the
    // property has no setter.
    get {
      try {
        Core.CertificateList2 retVal = obj.GetReceivedCertificates();
        return null != retVal ? new CertificateList(retVal, true, 0) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }

  /// <summary>
  /// Manages TLS layer settings.
  /// </summary>
  [Category("CRLManager")]
  [ReadOnly(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("Manages TLS layer settings.")]
  public TLSSettings TLSSettings {
    // TLS session settings from the core, wrapped on each read; read-only at the property level.
    get {
      try {
        Core.TlsSettingsData retVal = obj.GetSessionSettings();
        return null != retVal ? new TLSSettings(retVal) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTLSSettings() {
    return false;
  }

  /// <summary>
  /// A list of trusted certificates for chain validation.
  /// </summary>
  [Category("CRLManager")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("A list of trusted certificates for chain validation.")]
  public CertificateList TrustedCertificates {
    // Trusted certificates for chain validation, stored in and read back from the core like the
    // other lists.
    get {
      try {
        Core.CertificateList2 retVal = obj.GetTrustedCertificates();
        return null != retVal ? new CertificateList(retVal, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
    set {
      try {
        obj.SetTrustedCertificates((null != value) ? (Core.CertificateList2)value.GetUnderlyingObject() : null);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxException(e);
      }
    }
  }
  /// <summary>
  /// The number of items in the CRL.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(true)]
  [DefaultValue(0)]
  [ReadOnly(true)]
  [Category("CRLManager")]
  [Description("The number of items in the CRL.")]
  public int EntryCount {
    // Read-only count taken from the core each time it is read; the designer default is 0.
    get {
      try {
        return obj.GetEntryCount();
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }

  /// <summary>
  /// Reserved.
  /// </summary>
  [Category("CRLManager")]
  [Description("Reserved.")]
  [Browsable(true)]
  [DefaultValue(false)]
  public bool FIPSMode {
    // Reads and writes the core flag through GetDirty/SetDirty, the same flag the constructor sets
    // to false.
    get {
      try {
        return obj.GetDirty();
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
    set {
      try {
        obj.SetDirty(value);
      } catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxCRLManagerException(e);
      }
    }
  }

  /// <summary>
  /// Appends a certificate serial number to the CRL.
  /// </summary>
  public int Add(byte[] serialNumber, string revocationDate, int revocationReason)  {
    // Lazy license check shared by every public method. While rtk_pass is false, CheckLicense runs
    // with the current rtk, which may be null. Only after it returns is the flag set, so a
    // throwing check is retried on the next call.
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The serial number bytes, the date string and the reason code go to the core unchanged. Any
      // parsing or range checking happens there, and the core's integer result is returned as is.
      return obj.AddEntry(serialNumber, revocationDate, revocationReason);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Appends the configured certificate to the CRL.
  /// </summary>
  public int AddCertificate(string revocationDate, int revocationReason)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // Takes no serial number. AddEntryForCertificate works from state already held by the core
      // object.
      return obj.AddEntryForCertificate(revocationDate, revocationReason);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Clears the CRL.
  /// </summary>
  public void Clear()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // Forwards to the core's ClearEntries, turning core failures into
      // SecureBlackboxCRLManagerException.
      obj.ClearEntries();
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Processes the configuration string against the underlying SBB component.
  /// </summary>
  /// <param name="configurationString">Config string identificator.</param>
  public string Config(string configurationString)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    // Exact, case-sensitive match: "NodeID" is answered by NodeInfo without touching the core. Any
    // other string, including "nodeid", goes to HandleConfig.
    if (configurationString == "NodeID") {
      return NodeInfo.NodeIdentity.GetNodeId();
    }
    try {
      return obj.HandleConfig(configurationString);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Creates a new CRL.
  /// </summary>
  public void CreateNew()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // Forwards to CreateEmptyCrl; no async guard applies to this synchronous form.
      obj.CreateEmptyCrl();
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Creates a new CRL (async version).
  /// </summary>
  public Task CreateNewAsync()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    // A non-empty asyncMethodName means another async call has not finished. Example: while
    // DownloadAsync runs, calling CreateNewAsync throws "The previous call to 'DownloadAsync' has
    // not yet completed.". Synchronous methods do not consult this field.
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    // Set before the task is started, so an immediate second async call already sees it.
    asyncMethodName = "CreateNewAsync";
    // Errors of type SecureBlackboxErrorBase are caught here. With a CreateNewCompleted handler the
    // task completes normally even when the call fails and the event reports the error; with none
    // the task faults.
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase ex = null;
      try {
        obj.CreateEmptyCrl();
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        // Throwing from the catch block still runs the finally, so asyncMethodName is cleared
        // before the task faults.
        if (CreateNewCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        // Cleared before the Completed event fires, so a handler can start another async call from
        // inside the event.
        asyncMethodName = "";
        if (CreateNewCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          // Invoked on the task's thread, not the caller's. Arguments with no error set mean the
          // call succeeded.
          CreateNewCompleted(this, e);
        }
      }
    });
  }

  /// <summary>
  /// Performs an action defined by the parameters.
  /// </summary>
  /// <param name="actionID">ID of the action to perform.</param>
  /// <param name="actionParams">Action parameters.</param>
  public string DoAction(string actionID, string actionParams)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // Action ID and parameters go straight to the core, and its string result is returned
      // unchanged.
      return obj.DoAction(actionID, actionParams);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Downloads a signed CRL from a remote source.
  /// </summary>
  public void Download(string URL)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The URL is handed to the core as given; any network access and TLS events (and so the
      // Fire* callbacks) come from inside this call.
      obj.DownloadCrl(URL);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Downloads a signed CRL from a remote source (async version).
  /// </summary>
  public Task DownloadAsync(string URL)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "DownloadAsync";
    // Runs DownloadCrl on a StartNew task. The URL is captured by the lambda, and the busy guard
    // and Completed handling are the same as in CreateNewAsync.
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase ex = null;
      try {
        obj.DownloadCrl(URL);
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (DownloadCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (DownloadCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          DownloadCompleted(this, e);
        }
      }
    });
  }

  /// <summary>
  /// Exports the CRL to a byte array.
  /// </summary>
  /// <param name="format">Export format.</param>
  public byte[] ExportBytes(int format)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // format is an integer passed through to the core, which decides the encoding and returns
      // the bytes.
      return obj.GetCrlBytes(format);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Exports the CRL to a byte array (async version).
  /// </summary>
  /// <param name="format">Export format.</param>
  public Task<byte[]> ExportBytesAsync(int format)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "ExportBytesAsync";
    // ExportBytesAsync returns null when the export throws and ExportBytesCompleted is attached;
    // the error details reach callers through that event. With no handler the task faults.
    return Task.Factory.StartNew<byte[]>(() => {
      Core.SecureBlackboxErrorBase ex = null;
      byte[] result = null;
      try {
        // result stays at its null default unless GetCrlBytes returns.
        result = obj.GetCrlBytes(format);
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (ExportBytesCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (ExportBytesCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          ExportBytesCompleted(this, e);
        }
      }
      return result;
    });
  }

  /// <summary>
  /// Exports the CRL to a file.
  /// </summary>
  /// <param name="fileName">Export file name.</param>
  /// <param name="format">Export format.</param>
  public void ExportToFile(string fileName, int format)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The file name and format go to the core, which writes the file.
      obj.SaveCrlToFile(fileName, format);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Exports the CRL to a file (async version).
  /// </summary>
  /// <param name="fileName">Export file name.</param>
  /// <param name="format">Export format.</param>
  public Task ExportToFileAsync(string fileName, int format)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "ExportToFileAsync";
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase ex = null;
      try {
        // The file name and format are captured by the lambda, so the values used are the ones
        // passed when the method was called.
        obj.SaveCrlToFile(fileName, format);
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (ExportToFileCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (ExportToFileCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          ExportToFileCompleted(this, e);
        }
      }
    });
  }

  /// <summary>
  /// Exports the CRL to a stream.
  /// </summary>
  /// <param name="stream">Export stream.</param>
  /// <param name="format">Export format.</param>
  public void ExportToStream(Stream stream, int format)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The wrapper does not open, rewind or close the stream; the caller keeps ownership of it.
      obj.SaveCrlToStream(stream, format);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Exports the CRL to a stream (async version).
  /// </summary>
  /// <param name="stream">Export stream.</param>
  /// <param name="format">Export format.</param>
  public Task ExportToStreamAsync(Stream stream, int format)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "ExportToStreamAsync";
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase ex = null;
      try {
        // The stream is captured by the lambda and used on the task's thread. The caller must keep
        // it open and avoid using it until the task finishes.
        obj.SaveCrlToStream(stream, format);
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (ExportToStreamCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (ExportToStreamCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          ExportToStreamCompleted(this, e);
        }
      }
    });
  }

  /// <summary>
  /// Creates a new signed CRL instance.
  /// </summary>
  public void Generate()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // Forwards to SignCrl; core failures surface as SecureBlackboxCRLManagerException.
      obj.SignCrl();
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Creates a new signed CRL instance (async version).
  /// </summary>
  public Task GenerateAsync()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "GenerateAsync";
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase ex = null;
      try {
        // Signing may raise ExternalSign on the task's thread through FireExternalSign.
        obj.SignCrl();
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (GenerateCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (GenerateCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          GenerateCompleted(this, e);
        }
      }
    });
  }

  /// <summary>
  /// Returns the index of the CRL entry for the given certificate serial number.
  /// </summary>
  /// <param name="serialNumber">Certificate serial number.</param>
  public int GetCertEntryIndex(byte[] serialNumber)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The serial bytes go to FindSerialIndex, and the index it returns is passed back unchanged.
      return obj.FindSerialIndex(serialNumber);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Retrieves general properties of the CRL extension.
  /// </summary>
  /// <param name="OID">The unique identifier of the extension.</param>
  public byte[] GetExtensionData(string OID)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The OID string is passed to GetRawCrl, and its byte result is returned without conversion.
      return obj.GetRawCrl(OID);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Returns an extension's state.
  /// </summary>
  /// <param name="OID">The unique identifier of the extension.</param>
  public int GetExtensionState(string OID)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The core's GetEntryIndex result for the OID is returned as the extension state.
      return obj.GetEntryIndex(OID);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Returns the status of the configured certificate.
  /// </summary>
  public int GetStatus()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The integer from CheckCertificateRevoked is returned raw; the wrapper does not map or
      // interpret it.
      return obj.CheckCertificateRevoked();
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Returns the status of the configured certificate (async version).
  /// </summary>
  public Task<int> GetStatusAsync()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "GetStatusAsync";
    // GetStatusAsync returns 0 when the status check throws and GetStatusCompleted is attached.
    // Callers must read the error from its arguments; with no handler the task faults.
    return Task.Factory.StartNew<int>(() => {
      Core.SecureBlackboxErrorBase ex = null;
      int result = 0;
      try {
        // result keeps its 0 default unless the check returns.
        result = obj.CheckCertificateRevoked();
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (GetStatusCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (GetStatusCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          GetStatusCompleted(this, e);
        }
      }
      return result;
    });
  }

  /// <summary>
  /// Imports CRL from a byte array.
  /// </summary>
  /// <param name="bytes">Input CRL.</param>
  public void ImportBytes(byte[] bytes)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The byte array goes to LoadCrlFromBytes as is; the wrapper neither copies nor checks it.
      obj.LoadCrlFromBytes(bytes);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Imports CRL from a byte array (async version).
  /// </summary>
  /// <param name="bytes">Input CRL.</param>
  public Task ImportBytesAsync(byte[] bytes)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "ImportBytesAsync";
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase ex = null;
      try {
        // The lambda captures the array reference, not a copy, so changes the caller makes to the
        // array before the task reads it are seen by the core.
        obj.LoadCrlFromBytes(bytes);
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (ImportBytesCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (ImportBytesCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          ImportBytesCompleted(this, e);
        }
      }
    });
  }

  /// <summary>
  /// Imports CRL from a file.
  /// </summary>
  /// <param name="path">Path to the input file.</param>
  public void ImportFromFile(string path)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The path goes to LoadCrlFromFile unchanged; file errors surface as the core reports them.
      obj.LoadCrlFromFile(path);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Imports CRL from a file (async version).
  /// </summary>
  /// <param name="path">Path to the input file.</param>
  public Task ImportFromFileAsync(string path)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "ImportFromFileAsync";
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase ex = null;
      try {
        // The path is captured and read on the task's thread.
        obj.LoadCrlFromFile(path);
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (ImportFromFileCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (ImportFromFileCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          ImportFromFileCompleted(this, e);
        }
      }
    });
  }

  /// <summary>
  /// Imports CRL from a stream.
  /// </summary>
  /// <param name="stream">Input stream.</param>
  public void ImportFromStream(Stream stream)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // Reads the CRL from the caller's stream, which is left open by the wrapper.
      obj.LoadCrlFromStream(stream);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Imports CRL from a stream (async version).
  /// </summary>
  /// <param name="stream">Input stream.</param>
  public Task ImportFromStreamAsync(Stream stream)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "ImportFromStreamAsync";
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase ex = null;
      try {
        // The stream must stay usable until the task finishes, since the core reads it on another
        // thread.
        obj.LoadCrlFromStream(stream);
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (ImportFromStreamCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (ImportFromStreamCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          ImportFromStreamCompleted(this, e);
        }
      }
    });
  }

  /// <summary>
  /// Lists known CRL extensions.
  /// </summary>
  public string ListExtensions()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // Returns the core's GetDescription string as the extension list.
      return obj.GetDescription();
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Removes the specified revoked certificate entry from the CRL.
  /// </summary>
  /// <param name="index">Index of entry to remove.</param>
  public void Remove(int index)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The index is passed through to the core, which checks its range.
      obj.RemoveEntry(index);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Goes through the same license step and error wrapping as the other methods, then calls the
  /// core's Reset.
  /// </summary>
  public void Reset()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      obj.Reset();
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Selects the entry by index.
  /// </summary>
  /// <param name="index">The entry to select.</param>
  public void SelectEntry(int index)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // Passes the index to the core's SelectEntry; EntryInfo then reads the core's current entry.
      obj.SelectEntry(index);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Selects the entry by index (async version).
  /// </summary>
  /// <param name="index">The entry to select.</param>
  public Task SelectEntryAsync(int index)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "SelectEntryAsync";
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase ex = null;
      try {
        // Same busy guard and Completed handling as CreateNewAsync; the index is captured by
        // value.
        obj.SelectEntry(index);
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (SelectEntryCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (SelectEntryCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          SelectEntryCompleted(this, e);
        }
      }
    });
  }

  /// <summary>
  /// Sets the general properties of the CRL extension.
  /// </summary>
  /// <param name="OID">The unique identifier of the extension.</param>
  /// <param name="value">The value of the extension.</param>
  public void SetExtensionData(string OID, byte[] value)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The OID and value bytes go to StoreBytes unchanged.
      obj.StoreBytes(OID, value);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Sets an extension's state.
  /// </summary>
  /// <param name="OID">The unique identifier of the extension.</param>
  /// <param name="state">The extension state.</param>
  public void SetExtensionState(string OID, int state)  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // The state integer is passed to SetIntValue under the given OID.
      obj.SetIntValue(OID, state);
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Validates the CRL.
  /// </summary>
  public int Validate()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    try {
      // Returns the integer from ValidateCrl; chain data comes from the known and trusted lists
      // held by the core.
      return obj.ValidateCrl();
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCRLManagerException(e);
    }
  }

  /// <summary>
  /// Validates the CRL (async version).
  /// </summary>
  public Task<int> ValidateAsync()  {
    if (!this.rtk_pass) {
     Core.RuntimeKeyStore.CheckLicense(266, typeof(CRLManager), rtk);
     this.rtk_pass = true;     
    }
    if (!string.IsNullOrEmpty(asyncMethodName)) {
      throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "ValidateAsync";
    // ValidateAsync returns 0 when validation throws and ValidateCompleted is attached; the error
    // code and description reach callers through that event. With no handler the task faults.
    return Task.Factory.StartNew<int>(() => {
      Core.SecureBlackboxErrorBase ex = null;
      int result = 0;
      try {
        // result stays 0 unless ValidateCrl returns.
        result = obj.ValidateCrl();
      } catch (Core.SecureBlackboxErrorBase ex2) {
        ex = ex2;
        if (ValidateCompleted == null) throw new SecureBlackboxCRLManagerException(ex2);
      } finally {
        asyncMethodName = "";
        if (ValidateCompleted != null) {
          CRLManagerAsyncCompletedEventArgs e = new CRLManagerAsyncCompletedEventArgs();
          if (null != ex) {
            e._ErrorCode = ex.GetErrorCode();
            e._Description = ex.GetDescription();
          }
          ValidateCompleted(this, e);
        }
      }
      return result;
    });
  }

  /// <summary>
  /// Every *Completed delegate takes CRLManagerAsyncCompletedEventArgs, which carries the error
  /// code and description filled in from a failed async call.
  /// </summary>
  public delegate void OnCreateNewCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnDownloadCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnErrorHandler(object sender, CRLManagerErrorEventArgs e);
  public delegate void OnExportBytesCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnExportToFileCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnExportToStreamCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnExternalSignHandler(object sender, CRLManagerExternalSignEventArgs e);
  public delegate void OnGenerateCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnGetStatusCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnImportBytesCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnImportFromFileCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnImportFromStreamCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnNotificationHandler(object sender, CRLManagerNotificationEventArgs e);
  public delegate void OnSelectEntryCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
  public delegate void OnSupercoreInterceptHandler(object sender, CRLManagerSupercoreInterceptEventArgs e);
  public delegate void OnTLSCertNeededHandler(object sender, CRLManagerTLSCertNeededEventArgs e);
  public delegate void OnTLSCertValidateHandler(object sender, CRLManagerTLSCertValidateEventArgs e);
  public delegate void OnTLSEstablishedHandler(object sender, CRLManagerTLSEstablishedEventArgs e);
  public delegate void OnTLSHandshakeHandler(object sender, CRLManagerTLSHandshakeEventArgs e);
  public delegate void OnTLSPSKHandler(object sender, CRLManagerTLSPSKEventArgs e);
  public delegate void OnTLSShutdownHandler(object sender, CRLManagerTLSShutdownEventArgs e);
  public delegate void OnValidateCompletedHandler(object sender, CRLManagerAsyncCompletedEventArgs e);
}
}
