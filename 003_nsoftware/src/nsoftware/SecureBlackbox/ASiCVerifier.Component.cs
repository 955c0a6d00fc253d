using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.ComponentModel.Design;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// This class is a wrapper that forwards to a single Core.AsicVerifier instance. Its properties map
/// one to one onto core accessors whose names do not always match, so the getter body, not the
/// property name, shows which core value is used. Core errors are rethrown as SDK exceptions.
/// </summary>
public class ASiCVerifier : IDisposable, Core.ISecureComponent, Core.IContainerEvents, Core.IChainElementEvents, Core.ISignatureValidationEvents2, Core.ISupercoreEvents
{
  /// <summary>
  /// This object is created once in the constructor and never replaced. Every property and method
  /// goes through it.
  /// </summary>
  private Core.AsicVerifier obj;
  private Object syncObj;
  private string rtk;
  private bool rtk_pass;

  public ASiCVerifier() : this(null, null) {}
  public ASiCVerifier(string rtk) : this(null, rtk) {}
  public ASiCVerifier(IContainer container) : this(container, null) {}
  public ASiCVerifier(IContainer container, string rtk) {
    if (container != null)
      container.Add(new ContainerHandle(this));

    // The connection is made before the core object is built, so every instance connects even when
    // construction later fails inside the try block below.
    Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

    // Any SecureBlackboxErrorBase raised while the defaults are applied is swallowed. The instance
    // can then exist with obj null or only partly configured, and the first later member access
    // that touches obj will fail instead.
    try {
      syncObj = new Object();
      // syncObj is handed to the core object at creation time. SyncRoot later reads and replaces
      // the context through obj, not through this field, so the field keeps only the initial
      // object.
      obj = new Core.AsicVerifier(this, syncObj);
      // These calls set the starting value of each public property. For example,
      // SetIsClosing(true) backs AutoValidateSignatures and matches its DefaultValue(true). The
      // calls empty InputFile, OutputFile, OutputPath, Profile and ValidationMoment to the empty
      // string. They select aemNone and crcAuto for the two enum properties. The other boolean
      // flags are set to false. Changing a value here without updating the matching DefaultValue
      // attribute makes the designer serialize it as a change.
      obj.SetIsClosing(true);
      obj.SetTrustedListCheck(false);
      obj.SetExtractionMode((int)(((int)(ASiCVerifierExtractionModes.aemNone))));
      obj.SetDirty(false);
      obj.SetIgnoreValidationErrors(false);
      obj.SetServerAddress("");
      obj.SetAllowIncompleteChain(false);
      obj.SetProxyHost("");
      obj.SetOutputFolder("");
      obj.SetCertificateFilter("");
      obj.SetRevocationCheckOption((int)(((int)(ASiCVerifierRevocationChecks.crcAuto))));
      obj.SetValidationTime("");
    } catch (Core.SecureBlackboxErrorBase) {
    }

    // When feature flags are supported, the key passed in is ignored and never stored in rtk.
    // RuntimeLicense will then fetch a key from the store on first read.
    if (Core.FeatureFlags.IsSupported()) {
      rtk_pass = true;
    }
    else if(rtk != null) {
      this.rtk = rtk;
      // This check runs only when a key was supplied. If it throws, the constructor fails after
      // the core object was built and configured, and that object is not disposed here.
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
      // The key is forwarded only after the check passes, so a rejected key never reaches the
      // endpoint.
      Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
    }
  }

  private System.ComponentModel.License lob = null;
  /// <summary>
  /// The license object is released at most once. Setting lob to null keeps a second Dispose from
  /// disposing it again. obj is not set to null afterwards, so a second Dispose calls obj.Dispose
  /// again.
  /// </summary>
  private void MyDispose() {
    if (lob != null){
         lob.Dispose();
         lob = null;
    }
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// An empty string means no asynchronous operation is in progress. Any other value is the name of
  /// the operation that is still pending.
  /// </summary>
  private string asyncMethodName = "";

  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description ("Runtime license key (derived automatically from the development license).") ]
  [DefaultValue("")]
  public string RuntimeLicense {
    get {
      // A key that is already cached wins, and in that case the store is never queried.
      if (rtk != null && rtk.Length > 0) return rtk;
      // Failures to read the store are swallowed. A caller that gets no key receives the empty
      // string, never null.
      try {
        // reserved is an in/out argument required by GetRuntimeKey, and its value afterwards is
        // not used.
        int reserved = 0;
        rtk = Core.RuntimeKeyStore.GetRuntimeKey(912, typeof(ASiCVerifier), ref reserved);
      } catch (Exception) {
      }
      // Only a non-empty key is pushed to the endpoint. An empty or missing key leaves whatever
      // the endpoint already holds.
      if (!string.IsNullOrEmpty(rtk)) {
         Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }
      if (rtk != null) return rtk;
      return "";
    }
    set {
      // "-" is a sentinel that clears both the cached key and the endpoint key. Setting null or ""
      // does nothing at all. Those two values cannot be used to clear the key.
      if (value == "-") {
        this.rtk = null;
        Neo.NeoOuterLayerEndpoint.SetRtk("");
      }
      else if(value != null && value.Length > 0) {
        this.rtk = value;
        Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
      }
    }
  }

  /* Protected implementation of Dispose pattern. */
  protected virtual void Dispose(bool disposing){
    // Managed resources are released only on an explicit Dispose. The class declares no finalizer,
    // so the path with disposing false does nothing.
    if (disposing){
      MyDispose();
    }
  }

  /* IDisposable implementation. */
  public void Dispose() {
    Dispose(/* disposing */ true);
    // This suppresses finalization of derived types that add a finalizer, since Dispose(true) has
    // already run.
    GC.SuppressFinalize(this);
  }

  /* Events handling */

  [Description("Allows to work with underlying SBB component.")]
  public event OnSupercoreInterceptHandler OnSupercoreIntercept;

  [Description("Fires when an element required to validate the chain was not located.")]
  public event OnChainElementNeededHandler OnChainElementNeeded;

  [Description("Fires when there is a need to download a chain element from an online source.")]
  public event OnChainElementDownloadHandler OnChainElementDownload;

  [Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
  public event OnChainElementStoreHandler OnChainElementStore;

  [Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
  public event OnChainValidationProgressHandler OnChainValidationProgress;

  [Description("Reports the completion of a certificate chain validation.")]
  public event OnChainValidatedHandler OnChainValidated;

  [Description("This event is fired when the container has been loaded into memory.")]
  public event OnContainerLoadedHandler OnContainerLoaded;

  [Description("Information about errors during ASiC signature verification.")]
  public event OnErrorHandler OnError;

  [Description("Signifies the start of a file extraction process.")]
  public event OnFileExtractionStartHandler OnFileExtractionStart;

  [Description("This event notifies the application about an underlying control flow event.")]
  public event OnNotificationHandler OnNotification;

  [Description("Signifies the start of signature validation.")]
  public event OnSignatureFoundHandler OnSignatureFound;

  [Description("Marks the completion of the signature validation routine.")]
  public event OnSignatureValidatedHandler OnSignatureValidated;

  [Description("Signifies the start of a timestamp validation routine.")]
  public event OnTimestampFoundHandler OnTimestampFound;

  [Description("Reports the completion of the timestamp validation routine.")]
  public event OnTimestampValidatedHandler OnTimestampValidated;

  [Description("Fires when a TLS handshake with Host successfully completes.")]
  public event OnTLSEstablishedHandler OnTLSEstablished;

  [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
  public event OnTLSHandshakeHandler OnTLSHandshake;

  [Description("Reports the graceful closure of a TLS connection.")]
  public event OnTLSShutdownHandler OnTLSShutdown;

  [Description("Fires when a remote TLS party requests a client certificate.")]
  public event OnTLSCertNeededHandler OnTLSCertNeeded;

  [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
  public event OnTLSCertValidateHandler OnTLSCertValidate;

  public event OnCloseCompletedHandler CloseCompleted;

  public event OnExtractFileCompletedHandler ExtractFileCompleted;

  public event OnExtractFilesCompletedHandler ExtractFilesCompleted;

  public event OnOpenCompletedHandler OpenCompleted;

  public event OnRevalidateCompletedHandler RevalidateCompleted;

  public event OnSelectInfoCompletedHandler SelectInfoCompleted;

  public event OnUnsignCompletedHandler UnsignCompleted;

  public event OnVerifyCompletedHandler VerifyCompleted;

  ///<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    // SyncRoot is stored in the core object's context. Whatever object is set here is what the
    // core uses, not the syncObj field.
    get {
      return obj.GetContext();
    }
    set {
      obj.SetContext(value);
    }
  }


  #pragma warning disable 1591

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSupercoreIntercept(int opId, string id, object sbbObj) { 
    if (OnSupercoreIntercept != null) {
      ASiCVerifierSupercoreInterceptEventArgs e = new ASiCVerifierSupercoreInterceptEventArgs();
      e.Charset = obj.GetName();
      e._opId = opId;
      e._id = id;
      e._obj = sbbObj;

      // An OnError handler invoked from this catch block is not itself guarded. An exception it
      // throws escapes to the core caller.
      try {
        OnSupercoreIntercept(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) { 
    if (OnChainElementDownload != null) {
      ASiCVerifierChainElementDownloadEventArgs e = new ASiCVerifierChainElementDownloadEventArgs();
      e.Charset = obj.GetName();
      e._Kind = kind;
      e._CertRDN = certRDN;
      e._CACertRDN = CACertRDN;
      e._Location = location;
      e._Action = action[0];

      try {
        OnChainElementDownload(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      // This runs even after a handler exception, so whatever the handler set before it threw is
      // still returned to the core.
      action[0] = e._Action;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) { 
    if (OnChainElementNeeded != null) {
      ASiCVerifierChainElementNeededEventArgs e = new ASiCVerifierChainElementNeededEventArgs();
      e.Charset = obj.GetName();
      e._Kind = kind;
      e._CertRDN = certRDN;
      e._CACertRDN = CACertRDN;

      try {
        OnChainElementNeeded(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainElementStore(int kind, byte[] body, string[] URI) { 
    if (OnChainElementStore != null) {
      ASiCVerifierChainElementStoreEventArgs e = new ASiCVerifierChainElementStoreEventArgs();
      e.Charset = obj.GetName();
      e._Kind = kind;
      e._Body = body;
      // URI is both an input and an output. A handler may replace it with the location it stored
      // the element at, and URI[0] is overwritten with that value even after a handler failure.
      e._URI = URI[0];

      try {
        OnChainElementStore(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementStore event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      URI[0] = e._URI;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) { 
    if (OnChainValidationProgress != null) {
      ASiCVerifierChainValidationProgressEventArgs e = new ASiCVerifierChainValidationProgressEventArgs();
      e.Charset = obj.GetName();
      e._EventKind = eventKind;
      e._CertRDN = certRDN;
      e._CACertRDN = CACertRDN;
      e._Action = action[0];

      try {
        OnChainValidationProgress(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      action[0] = e._Action;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel) { 
    if (OnChainValidated != null) {
      ASiCVerifierChainValidatedEventArgs e = new ASiCVerifierChainValidatedEventArgs();
      e.Charset = obj.GetName();
      e._Index = index;
      e._EntityLabel = entityLabel;
      e._SubjectRDN = subjectRDN;
      e._ValidationResult = validationResult;
      e._ValidationDetails = validationDetails;
      e._Cancel = cancel[0];

      try {
        OnChainValidated(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      // This runs even after a handler exception, so whatever the handler set before it threw is
      // still returned to the core.
      cancel[0] = e._Cancel;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireContainerLoaded(bool[] cancel) { 
    if (OnContainerLoaded != null) {
      ASiCVerifierContainerLoadedEventArgs e = new ASiCVerifierContainerLoadedEventArgs();
      e.Charset = obj.GetName();
      e._Cancel = cancel[0];

      try {
        OnContainerLoaded(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ContainerLoaded event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      cancel[0] = e._Cancel;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) { 
    if (OnError != null) {
      ASiCVerifierErrorEventArgs e = new ASiCVerifierErrorEventArgs();
      e.Charset = obj.GetName();
      e._ErrorCode = errorCode;
      e._Description = description;

      try {
        OnError(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.SetError(__ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireFileExtractionStart(string fileName, long fileSize, string modDate, bool[] extract, string[] destFile) { 
    if (OnFileExtractionStart != null) {
      ASiCVerifierFileExtractionStartEventArgs e = new ASiCVerifierFileExtractionStartEventArgs();
      e.Charset = obj.GetName();
      e._FileName = fileName;
      e._FileSize = fileSize;
      e._ModDate = modDate;
      e._Extract = extract[0];
      e._DestFile = destFile[0];

      try {
        OnFileExtractionStart(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the FileExtractionStart event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      extract[0] = e._Extract;
      // destFile[0] receives the handler's path even when it is null or empty. The core decides
      // what either of those means.
      destFile[0] = e._DestFile;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireNotification(string eventID, string eventParam) { 
    if (OnNotification != null) {
      ASiCVerifierNotificationEventArgs e = new ASiCVerifierNotificationEventArgs();
      e.Charset = obj.GetName();
      e._EventID = eventID;
      e._EventParam = eventParam;

      try {
        OnNotification(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) { 
    if (OnSignatureFound != null) {
      ASiCVerifierSignatureFoundEventArgs e = new ASiCVerifierSignatureFoundEventArgs();
      e.Charset = obj.GetName();
      e._Index = index;
      e._EntityLabel = entityLabel;
      e._IssuerRDN = issuerRDN;
      e._SerialNumber = serialNumber;
      e._SubjectKeyID = subjectKeyID;
      e._CertFound = certFound;
      e._ValidateSignature = validateSignature[0];
      e._ValidateChain = validateChain[0];

      try {
        OnSignatureFound(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      // Both flags are copied back even if the handler threw, so a handler that fails halfway can
      // still change what is validated.
      validateSignature[0] = e._ValidateSignature;
      validateChain[0] = e._ValidateChain;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel) { 
    if (OnSignatureValidated != null) {
      ASiCVerifierSignatureValidatedEventArgs e = new ASiCVerifierSignatureValidatedEventArgs();
      e.Charset = obj.GetName();
      e._Index = index;
      e._EntityLabel = entityLabel;
      e._IssuerRDN = issuerRDN;
      e._SerialNumber = serialNumber;
      e._SubjectKeyID = subjectKeyID;
      e._ValidationResult = validationResult;
      e._Cancel = cancel[0];

      try {
        OnSignatureValidated(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      cancel[0] = e._Cancel;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) { 
    if (OnTimestampFound != null) {
      ASiCVerifierTimestampFoundEventArgs e = new ASiCVerifierTimestampFoundEventArgs();
      e.Charset = obj.GetName();
      e._Index = index;
      e._EntityLabel = entityLabel;
      e._IssuerRDN = issuerRDN;
      e._SerialNumber = serialNumber;
      e._SubjectKeyID = subjectKeyID;
      e._CertFound = certFound;
      e._ValidateTimestamp = validateTimestamp[0];
      e._ValidateChain = validateChain[0];

      try {
        OnTimestampFound(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      validateTimestamp[0] = e._ValidateTimestamp;
      validateChain[0] = e._ValidateChain;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel) { 
    if (OnTimestampValidated != null) {
      ASiCVerifierTimestampValidatedEventArgs e = new ASiCVerifierTimestampValidatedEventArgs();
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

      try {
        OnTimestampValidated(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      cancel[0] = e._Cancel;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) { 
    if (OnTLSEstablished != null) {
      ASiCVerifierTLSEstablishedEventArgs e = new ASiCVerifierTLSEstablishedEventArgs();
      e.Charset = obj.GetName();
      e._Host = host;
      e._Version = version;
      e._Ciphersuite = ciphersuite;
      e._ConnectionId = connectionId;
      e._Abort = abort[0];

      try {
        OnTLSEstablished(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      abort[0] = e._Abort;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSHandshake(string host, bool[] abort) { 
    if (OnTLSHandshake != null) {
      ASiCVerifierTLSHandshakeEventArgs e = new ASiCVerifierTLSHandshakeEventArgs();
      e.Charset = obj.GetName();
      e._Host = host;
      e._Abort = abort[0];

      try {
        OnTLSHandshake(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      abort[0] = e._Abort;;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSShutdown(string host) { 
    if (OnTLSShutdown != null) {
      ASiCVerifierTLSShutdownEventArgs e = new ASiCVerifierTLSShutdownEventArgs();
      e.Charset = obj.GetName();
      e._Host = host;

      try {
        OnTLSShutdown(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertNeeded(string host, string CANames) { 
    if (OnTLSCertNeeded != null) {
      ASiCVerifierTLSCertNeededEventArgs e = new ASiCVerifierTLSCertNeededEventArgs();
      e.Charset = obj.GetName();
      e._Host = host;
      e._CANames = CANames;

      try {
        OnTLSCertNeeded(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) { 
    if (OnTLSCertValidate != null) {
      ASiCVerifierTLSCertValidateEventArgs e = new ASiCVerifierTLSCertValidateEventArgs();
      e.Charset = obj.GetName();
      e._ServerHost = serverHost;
      e._ServerIP = serverIP;
      e._Accept = accept[0];

      try {
        OnTLSCertValidate(this, e);
      }
      catch(Exception ex) {
        Core.SecureBlackboxErrorBase __ex = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
        if (OnError != null) {
          ASiCVerifierErrorEventArgs errArgs = new ASiCVerifierErrorEventArgs();
          errArgs._ErrorCode = __ex.GetErrorCode();
          errArgs._Description = __ex.GetDescription();
          OnError(this, errArgs);
        }
        obj.SetError(__ex);
      }
      accept[0] = e._Accept;;
    }
  }
  #pragma warning restore 1591


  /// <summary>
  /// These return false so the designer never writes out the settings objects. They are exposed
  /// through read-only wrappers and are configured at run time.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeProxy() { return false; }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSocketSettings() { return false; }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeTLSSettings() { return false; }


  ///<summary>The certificates that must be rejected as trust anchors.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description ("The certificates that must be rejected as trust anchors.") ]
  public CertificateList BlockedCertificates {
    get {
      try {
        Core.CertificateList2 __val = obj.GetBlockedCertificates();
        // The wrapper is built around the core list each time the property is read. The second
        // argument is false for lists the caller configures, which also have setters, and true for
        // read-only result lists such as Certificates. A null core list is returned as null, not
        // as an empty wrapper.
        return __val != null ? new CertificateList(__val, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
    set {
      try {
        // Passing null clears the core list. Otherwise the core receives the wrapper's underlying
        // list, not a copy of it.
        obj.SetBlockedCertificates((Core.CertificateList2)(value != null ? value.GetUnderlyingObject() : null));
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>A collection of certificates included in the electronic signature.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description ("A collection of certificates included in the electronic signature.") ]
  public CertificateList Certificates {
    get {
      try {
        Core.CertificateList2 __val = obj.GetCertificateSet();
        // This is the read-only form of the wrapper, for certificates found in the processed
        // container. The list reflects the last Open, Verify or Revalidate.
        return __val != null ? new CertificateList(__val, true, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>A collection of certificate revocation lists embedded into the signature by the signer.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description ("A collection of certificate revocation lists embedded into the signature by the signer.") ]
  public CRLList CRLs {
    get {
      try {
        Core.CrlList __val = obj.GetCrlSet();
        return __val != null ? new CRLList(__val, true, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>Lists all files contained in the container.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description ("Lists all files contained in the container.") ]
  public ArchivedFileList Files {
    get {
      try {
        Core.ArchivedFileList2 __val = obj.GetContainerFiles();
        return __val != null ? new ArchivedFileList(__val, true, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>Additional certificates for chain validation.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description ("Additional certificates for chain validation.") ]
  public CertificateList KnownCertificates {
    get {
      try {
        Core.CertificateList2 __val = obj.GetKnownCertificates();
        return __val != null ? new CertificateList(__val, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
    set {
      try {
        obj.SetKnownCertificates((Core.CertificateList2)(value != null ? value.GetUnderlyingObject() : null));
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>Additional CRLs for chain validation.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description ("Additional CRLs for chain validation.") ]
  public CRLList KnownCRLs {
    get {
      try {
        Core.CrlList __val = obj.GetKnownCrls();
        return __val != null ? new CRLList(__val, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
    set {
      try {
        obj.SetKnownCrls((Core.CrlList)(value != null ? value.GetUnderlyingObject() : null));
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>Additional OCSP responses for chain validation.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description ("Additional OCSP responses for chain validation.") ]
  public OCSPResponseList KnownOCSPs {
    get {
      try {
        Core.OcspResponseList __val = obj.GetKnownOcsps();
        return __val != null ? new OCSPResponseList(__val, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
    set {
      try {
        obj.SetKnownOcsps((Core.OcspResponseList)(value != null ? value.GetUnderlyingObject() : null));
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>A collection of OCSP responses embedded into the signature.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description ("A collection of OCSP responses embedded into the signature.") ]
  public OCSPResponseList OCSPs {
    get {
      try {
        Core.OcspResponseList __val = obj.GetOcspSet();
        return __val != null ? new OCSPResponseList(__val, true, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>The proxy server settings.</summary>
  [Category("ASiCVerifier")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description ("The proxy server settings.") ]
  [ReadOnly(true)]
  public ProxySettings Proxy {
    get {
      try {
        Core.ProxyOptions __val = obj.GetSessionSettings();
        return __val != null ? new ProxySettings(__val) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        // The settings getters wrap errors in SecureBlackboxASiCVerifierException, while the list
        // getters above use SecureBlackboxException. Callers that catch by type have to handle
        // both.
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Contains the list of signatures included in the ASiC container.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description ("Contains the list of signatures included in the ASiC container.") ]
  public ASiCSignatureList Signatures {
    get {
      try {
        Core.SignatureCollection3 __val = obj.GetSignatureRecords();
        return __val != null ? new ASiCSignatureList(__val, true, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>Manages network connection settings.</summary>
  [Category("ASiCVerifier")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description ("Manages network connection settings.") ]
  [ReadOnly(true)]
  public SocketSettings SocketSettings {
    get {
      try {
        Core.SocketSettingsStore __val = obj.GetTlsSettings();
        return __val != null ? new SocketSettings(__val) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Contains a collection of timestamps for the processed document.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description ("Contains a collection of timestamps for the processed document.") ]
  public TimestampInfoList Timestamps {
    get {
      try {
        Core.TimestampInfoCollection __val = obj.GetActiveTimestamps();
        return __val != null ? new TimestampInfoList(__val, true, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>The TLS client certificate chain.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description ("The TLS client certificate chain.") ]
  public CertificateList TLSClientChain {
    get {
      try {
        Core.CertificateList2 __val = obj.GetTlsClientChain();
        return __val != null ? new CertificateList(__val, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
    set {
      try {
        obj.SetTlsClientChain((Core.CertificateList2)(value != null ? value.GetUnderlyingObject() : null));
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>The TLS server's certificate chain.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description ("The TLS server's certificate chain.") ]
  public CertificateList TLSServerChain {
    get {
      try {
        Core.CertificateList2 __val = obj.GetValidationCertificates();
        return __val != null ? new CertificateList(__val, true, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>Manages TLS layer settings.</summary>
  [Category("ASiCVerifier")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description ("Manages TLS layer settings.") ]
  [ReadOnly(true)]
  public TLSSettings TLSSettings {
    get {
      try {
        Core.TlsSettingsData __val = obj.GetValidatorSettings();
        return __val != null ? new TLSSettings(__val) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>A list of trusted certificates for chain validation.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description ("A list of trusted certificates for chain validation.") ]
  public CertificateList TrustedCertificates {
    get {
      try {
        Core.CertificateList2 __val = obj.GetTrustedCertificates();
        return __val != null ? new CertificateList(__val, false, 0) : null;
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
    set {
      try {
        obj.SetTrustedCertificates((Core.CertificateList2)(value != null ? value.GetUnderlyingObject() : null));
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxException(_ex);
      }
    }
  }

  ///<summary>The cumulative validity of all signatures.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DefaultValue(false)]
  [Description ("The cumulative validity of all signatures.") ]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  public bool AllSignaturesValid {
    get {
      try {
        // This property is read-only and backed by obj.GetClientAuthRequested(). It has no setter,
        // so it changes only through component operations.
        return obj.GetClientAuthRequested();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Specifies whether ASiCVerifier should validate any present signatures when the document is opened.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue(true)]
  [Description ("Specifies whether ASiCVerifier should validate any present signatures when the document is opened.") ]
  public bool AutoValidateSignatures {
    get {
      try {
        return obj.GetIsClosing();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetIsClosing(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Specifies whether the component should attempt to validate chain trust via a known Trusted List.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue(false)]
  [Description ("Specifies whether the component should attempt to validate chain trust via a known Trusted List.") ]
  public bool CheckTrustedLists {
    get {
      try {
        return obj.GetTrustedListCheck();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetTrustedListCheck(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Specifies which entries should be extracted from the container upon verification.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue(ASiCVerifierExtractionModes.aemNone)]
  [Description ("Specifies which entries should be extracted from the container upon verification.") ]
  public ASiCVerifierExtractionModes ExtractionMode {
    get {
      try {
        // The value is cast straight from the core's integer, so the result may be a value that no
        // ASiCVerifierExtractionModes member names.
        return (ASiCVerifierExtractionModes)obj.GetExtractionMode();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetExtractionMode((int)value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Reserved.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue(false)]
  [Description ("Reserved.") ]
  public bool FIPSMode {
    get {
      try {
        return obj.GetDirty();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetDirty(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Makes the component tolerant to chain validation errors.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue(false)]
  [Description ("Makes the component tolerant to chain validation errors.") ]
  public bool IgnoreChainValidationErrors {
    get {
      try {
        return obj.GetIgnoreValidationErrors();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetIgnoreValidationErrors(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Use this property to pass the input to component in byte array form.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [Description ("Use this property to pass the input to component in byte array form.") ]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] InputBytes {
    get {
      try {
        return obj.GetRawCertificate();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        // The array is cloned, so later changes the caller makes to its own buffer do not affect
        // the input the component reads. The getter does not clone, so it may return the core's
        // stored array.
        obj.SetRawCertificate(value != null ? (byte[])value.Clone() : null);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>A path to the ASiC container to process.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue("")]
  [Description ("A path to the ASiC container to process.") ]
  public string InputFile {
    get {
      try {
        return obj.GetServerAddress();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetServerAddress(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>A stream containing ASiC data.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DefaultValue(null)]
  [Description ("A stream containing ASiC data.") ]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public System.IO.Stream InputStream {
    get {
      try {
        return obj.GetCertificateStream();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        // The stream is stored as given and not copied or owned. The caller keeps it open for the
        // operation and disposes it afterwards.
        obj.SetCertificateStream(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Switches the component to offline mode.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue(false)]
  [Description ("Switches the component to offline mode.") ]
  public bool OfflineMode {
    get {
      try {
        return obj.GetAllowIncompleteChain();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetAllowIncompleteChain(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Use this property to read the output the component object has produced.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [Description ("Use this property to read the output the component object has produced.") ]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  public byte[] OutputBytes {
    get {
      try {
        // This is read-only. Its content is whatever the last operation that produced output left
        // in the core.
        return obj.GetSigningData();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>The file where the processed data will be saved.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue("")]
  [Description ("The file where the processed data will be saved.") ]
  public string OutputFile {
    get {
      try {
        return obj.GetProxyHost();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetProxyHost(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>A local path to extract the files to.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue("")]
  [Description ("A local path to extract the files to.") ]
  public string OutputPath {
    get {
      try {
        return obj.GetOutputFolder();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetOutputFolder(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>The stream where the file is to be extracted.</summary>
  [Category("ASiCVerifier")]
  [Browsable (false)]
  [DefaultValue(null)]
  [Description ("The stream where the file is to be extracted.") ]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public System.IO.Stream OutputStream {
    get {
      try {
        return obj.GetInputStream();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        // The stream is stored as given and not copied or owned. The caller keeps it open for the
        // operation and disposes it afterwards.
        obj.SetInputStream(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Specifies a pre-defined profile to apply when creating the signature.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue("")]
  [Description ("Specifies a pre-defined profile to apply when creating the signature.") ]
  public string Profile {
    get {
      try {
        return obj.GetCertificateFilter();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetCertificateFilter(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>Specifies the kind(s) of revocation check to perform for all chain certificates.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue(ASiCVerifierRevocationChecks.crcAuto)]
  [Description ("Specifies the kind(s) of revocation check to perform for all chain certificates.") ]
  public ASiCVerifierRevocationChecks RevocationCheck {
    get {
      try {
        // The value is cast straight from the core's integer, so the result may be a value that no
        // ASiCVerifierRevocationChecks member names.
        return (ASiCVerifierRevocationChecks)obj.GetRevocationCheckOption();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        obj.SetRevocationCheckOption((int)value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }

  ///<summary>The time point at which signature validity is to be established.</summary>
  [Category("ASiCVerifier")]
  [Browsable (true)]
  [DefaultValue("")]
  [Description ("The time point at which signature validity is to be established.") ]
  public string ValidationMoment {
    get {
      try {
        return obj.GetValidationTime();
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
    set {
      try {
        // ValidationMoment is passed on as a string without parsing. The empty string is the
        // default set in the constructor.
        obj.SetValidationTime(value);
      } catch (Core.SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxASiCVerifierException(_ex);
      }
    }
  }


  #pragma warning disable 1591

  /// <exclude/>
  public void Close(bool saveChanges)
  {
    // The runtime key check is deferred to the first operation when the constructor did not pass
    // it. That happens when feature flags are unsupported and no key was given. After one
    // successful check, rtk_pass stays true for the life of the instance, so later calls skip it.
    // If CheckRuntimeKey throws, rtk_pass stays false and the next call checks again.
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    try {
      // When saveChanges is false, the container is closed and any edits made since Open are
      // discarded.
      obj.EndEdit(saveChanges);
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }

    /// <summary>
    /// The guard on asyncMethodName allows one pending asynchronous call per instance. A second
    /// call made before the worker clears the name throws InvalidOperationException at once, and no
    /// task is started. The check and the assignment are not atomic, so two threads that call at
    /// the same moment can both get past the check.
    /// </summary>
    public Task CloseAsync(bool saveChanges) {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    // This guard is repeated in every *Async method, and all of them share the single
    // asyncMethodName field. A pending OpenAsync therefore also blocks VerifyAsync, UnsignAsync
    // and the rest, not only a second OpenAsync.
    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "CloseAsync";

    // Only SecureBlackboxErrorBase is caught here. Any other exception from EndEdit still runs the
    // finally block, so the name is cleared and the event fires without error fields, but the
    // exception then faults the returned Task instead of being reported through the event
    // arguments.
    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase exception = null;
      try {
      obj.EndEdit(saveChanges);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        exception = _ex;
        if (CloseCompleted == null) throw new SecureBlackboxASiCVerifierException(_ex);
      } 
      finally {
        // The name is cleared in finally, before the completion event is raised. A CloseCompleted
        // handler can therefore start the next asynchronous call on this instance without being
        // rejected. Clearing the name after raising the event would make such a chained call
        // throw.
        this.asyncMethodName = "";
            if (CloseCompleted != null) {
            // When no error was caught, the completion arguments leave _ErrorCode and _Description
            // at their defaults. Those defaults are how a handler tells success from failure. With a
            // handler attached, a thrown error does not fault the Task; it is reported only through
            // these fields.
            ASiCVerifierAsyncCompletedEventArgs e = new ASiCVerifierAsyncCompletedEventArgs();
          if (exception != null) {
          e._ErrorCode = exception.GetErrorCode();
          e._Description = exception.GetDescription();
          }
          CloseCompleted(this, e);
        }
      }
    });
  }


  /// <exclude/>
  public string Config(string configurationString)
  {
        // The key check runs before the NodeID shortcut, so even a node-ID query needs a valid
        // runtime key.
        if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }
// The "NodeID" query is answered locally and never reaches the core. Only an exact, case-sensitive
// match takes this path.
if (configurationString == "NodeID")
      return NodeInfo.NodeIdentity.GetNodeId();

    try {
      // Every other configuration string goes to the core. Its errors come back as
      // SecureBlackboxASiCVerifierException.
      return obj.HandleConfig(configurationString);
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }

  /// <exclude/>
  public string DoAction(string actionID, string actionParams)
  {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    try {
      // actionID and actionParams are passed to the core unchanged. What is valid, and what the
      // result string means, is defined there.
      return obj.DoAction(actionID, actionParams);
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }

  /// <exclude/>
  public void ExtractFile(string fileName)
  {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    try {
      // This extracts a single entry by name. Before extracting, FileExtractionStart can veto the
      // entry or redirect it.
      obj.ExtractFile(fileName);
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }

    /// <summary>
    /// The asynchronous variant follows the same steps as its synchronous form. The key check and
    /// the busy guard run on the calling thread and can throw there. Everything after that is
    /// reported through ExtractFileCompleted.
    /// </summary>
    public Task ExtractFileAsync(string fileName) {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "ExtractFileAsync";

    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase exception = null;
      try {
      obj.ExtractFile(fileName);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        exception = _ex;
        if (ExtractFileCompleted == null) throw new SecureBlackboxASiCVerifierException(_ex);
      } 
      finally {
        this.asyncMethodName = "";
            if (ExtractFileCompleted != null) {
            ASiCVerifierAsyncCompletedEventArgs e = new ASiCVerifierAsyncCompletedEventArgs();
          if (exception != null) {
          e._ErrorCode = exception.GetErrorCode();
          e._Description = exception.GetDescription();
          }
          ExtractFileCompleted(this, e);
        }
      }
    });
  }


  /// <exclude/>
  public void ExtractFiles(string sigLabel)
  {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    try {
      // Extraction is scoped by signature label, so the files covered by that signature are the
      // ones extracted.
      obj.ExtractSignedFiles(sigLabel);
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }

    /// <summary>
    /// The busy guard and key check throw on the calling thread. Errors from extraction are
    /// reported through ExtractFilesCompleted.
    /// </summary>
    public Task ExtractFilesAsync(string sigLabel) {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "ExtractFilesAsync";

    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase exception = null;
      try {
      obj.ExtractSignedFiles(sigLabel);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        exception = _ex;
        if (ExtractFilesCompleted == null) throw new SecureBlackboxASiCVerifierException(_ex);
      } 
      finally {
        this.asyncMethodName = "";
            if (ExtractFilesCompleted != null) {
            ASiCVerifierAsyncCompletedEventArgs e = new ASiCVerifierAsyncCompletedEventArgs();
          if (exception != null) {
          e._ErrorCode = exception.GetErrorCode();
          e._Description = exception.GetDescription();
          }
          ExtractFilesCompleted(this, e);
        }
      }
    });
  }


  /// <exclude/>
  public void Open()
  {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    try {
      // Open loads the container from InputFile, InputBytes or InputStream. Handlers for
      // ContainerLoaded and the validation events must be attached beforehand, because when
      // AutoValidateSignatures is true they fire during this call.
      obj.BeginEdit();
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }

    /// <summary>
    /// The busy guard and key check throw on the calling thread. Errors from opening are reported
    /// through OpenCompleted. Validation events raised during opening fire on the worker thread.
    /// </summary>
    public Task OpenAsync() {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "OpenAsync";

    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase exception = null;
      try {
      obj.BeginEdit();
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        exception = _ex;
        if (OpenCompleted == null) throw new SecureBlackboxASiCVerifierException(_ex);
      } 
      finally {
        this.asyncMethodName = "";
            if (OpenCompleted != null) {
            ASiCVerifierAsyncCompletedEventArgs e = new ASiCVerifierAsyncCompletedEventArgs();
          if (exception != null) {
          e._ErrorCode = exception.GetErrorCode();
          e._Description = exception.GetDescription();
          }
          OpenCompleted(this, e);
        }
      }
    });
  }


  /// <exclude/>
  public void Reset()
  {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    try {
      // Reset leaves asyncMethodName and rtk_pass untouched. Calling it while an asynchronous call
      // is pending does not clear that call's guard.
      obj.Reset();
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }


  /// <exclude/>
  public void Revalidate(string sigLabel)
  {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    try {
      // This validates the single signature named by sigLabel.
      obj.VerifySignatureByName(sigLabel);
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }

    /// <summary>
    /// Revalidation errors are reported through RevalidateCompleted, not by faulting the returned
    /// Task, when that handler is attached; with none they fault the Task.
    /// </summary>
    public Task RevalidateAsync(string sigLabel) {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "RevalidateAsync";

    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase exception = null;
      try {
      obj.VerifySignatureByName(sigLabel);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        exception = _ex;
        if (RevalidateCompleted == null) throw new SecureBlackboxASiCVerifierException(_ex);
      } 
      finally {
        this.asyncMethodName = "";
            if (RevalidateCompleted != null) {
            ASiCVerifierAsyncCompletedEventArgs e = new ASiCVerifierAsyncCompletedEventArgs();
          if (exception != null) {
          e._ErrorCode = exception.GetErrorCode();
          e._Description = exception.GetDescription();
          }
          RevalidateCompleted(this, e);
        }
      }
    });
  }


  /// <exclude/>
  public void SelectInfo(string entityLabel, int infoType, bool clearSelection)
  {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    try {
      // When clearSelection is true, any earlier selection is cleared before the entity's
      // information of the given type is selected.
      obj.RunSelectInfo(entityLabel, infoType, clearSelection);
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }

    /// <summary>
    /// Errors are reported through SelectInfoCompleted, not by faulting the returned Task, when that
    /// handler is attached; with none they fault the Task.
    /// </summary>
    public Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection) {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "SelectInfoAsync";

    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase exception = null;
      try {
      obj.RunSelectInfo(entityLabel, infoType, clearSelection);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        exception = _ex;
        if (SelectInfoCompleted == null) throw new SecureBlackboxASiCVerifierException(_ex);
      } 
      finally {
        this.asyncMethodName = "";
            if (SelectInfoCompleted != null) {
            ASiCVerifierAsyncCompletedEventArgs e = new ASiCVerifierAsyncCompletedEventArgs();
          if (exception != null) {
          e._ErrorCode = exception.GetErrorCode();
          e._Description = exception.GetDescription();
          }
          SelectInfoCompleted(this, e);
        }
      }
    });
  }


  /// <exclude/>
  public void Unsign(string sigLabel)
  {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    try {
      // This removes the signature named by sigLabel from the opened container. The change is
      // written out only when Close is called with saveChanges set to true.
      obj.RemoveSignature(sigLabel);
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }

    /// <summary>
    /// Errors from removing the signature are reported through UnsignCompleted, not by faulting the
    /// returned Task, when that handler is attached; with none they fault the Task.
    /// </summary>
    public Task UnsignAsync(string sigLabel) {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "UnsignAsync";

    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase exception = null;
      try {
      obj.RemoveSignature(sigLabel);
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        exception = _ex;
        if (UnsignCompleted == null) throw new SecureBlackboxASiCVerifierException(_ex);
      } 
      finally {
        this.asyncMethodName = "";
            if (UnsignCompleted != null) {
            ASiCVerifierAsyncCompletedEventArgs e = new ASiCVerifierAsyncCompletedEventArgs();
          if (exception != null) {
          e._ErrorCode = exception.GetErrorCode();
          e._Description = exception.GetDescription();
          }
          UnsignCompleted(this, e);
        }
      }
    });
  }


  /// <exclude/>
  public void Verify()
  {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    try {
      obj.Verify();
    } catch (Core.SecureBlackboxErrorBase _ex) {
      throw new SecureBlackboxASiCVerifierException(_ex);
    }
  }

    /// <summary>
    /// Verify errors are reported through VerifyCompleted. All events raised during verification
    /// fire on the worker thread, not the caller's thread.
    /// </summary>
    public Task VerifyAsync() {
    if (!rtk_pass) {
      Core.RuntimeKeyStore.CheckRuntimeKey(912, typeof(ASiCVerifier), rtk);
      rtk_pass = true;
    }

    if (!String.IsNullOrEmpty(asyncMethodName)) {
      throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
    }
    asyncMethodName = "VerifyAsync";

    return Task.Factory.StartNew(() => {
      Core.SecureBlackboxErrorBase exception = null;
      try {
      obj.Verify();
      }
      catch (Core.SecureBlackboxErrorBase _ex) {
        exception = _ex;
        if (VerifyCompleted == null) throw new SecureBlackboxASiCVerifierException(_ex);
      } 
      finally {
        this.asyncMethodName = "";
            if (VerifyCompleted != null) {
            ASiCVerifierAsyncCompletedEventArgs e = new ASiCVerifierAsyncCompletedEventArgs();
          if (exception != null) {
          e._ErrorCode = exception.GetErrorCode();
          e._Description = exception.GetDescription();
          }
          VerifyCompleted(this, e);
        }
      }
    });
  }

  public delegate void OnChainElementDownloadHandler(object sender, ASiCVerifierChainElementDownloadEventArgs e);
  public delegate void OnChainElementNeededHandler(object sender, ASiCVerifierChainElementNeededEventArgs e);
  public delegate void OnChainElementStoreHandler(object sender, ASiCVerifierChainElementStoreEventArgs e);
  public delegate void OnChainValidatedHandler(object sender, ASiCVerifierChainValidatedEventArgs e);
  public delegate void OnChainValidationProgressHandler(object sender, ASiCVerifierChainValidationProgressEventArgs e);
  public delegate void OnCloseCompletedHandler(object sender, ASiCVerifierAsyncCompletedEventArgs e);
  public delegate void OnContainerLoadedHandler(object sender, ASiCVerifierContainerLoadedEventArgs e);
  public delegate void OnErrorHandler(object sender, ASiCVerifierErrorEventArgs e);
  public delegate void OnExtractFileCompletedHandler(object sender, ASiCVerifierAsyncCompletedEventArgs e);
  public delegate void OnExtractFilesCompletedHandler(object sender, ASiCVerifierAsyncCompletedEventArgs e);
  public delegate void OnFileExtractionStartHandler(object sender, ASiCVerifierFileExtractionStartEventArgs e);
  public delegate void OnNotificationHandler(object sender, ASiCVerifierNotificationEventArgs e);
  public delegate void OnOpenCompletedHandler(object sender, ASiCVerifierAsyncCompletedEventArgs e);
  public delegate void OnRevalidateCompletedHandler(object sender, ASiCVerifierAsyncCompletedEventArgs e);
  public delegate void OnSelectInfoCompletedHandler(object sender, ASiCVerifierAsyncCompletedEventArgs e);
  public delegate void OnSignatureFoundHandler(object sender, ASiCVerifierSignatureFoundEventArgs e);
  public delegate void OnSignatureValidatedHandler(object sender, ASiCVerifierSignatureValidatedEventArgs e);
  public delegate void OnSupercoreInterceptHandler(object sender, ASiCVerifierSupercoreInterceptEventArgs e);
  public delegate void OnTLSCertNeededHandler(object sender, ASiCVerifierTLSCertNeededEventArgs e);
  public delegate void OnTLSCertValidateHandler(object sender, ASiCVerifierTLSCertValidateEventArgs e);
  public delegate void OnTLSEstablishedHandler(object sender, ASiCVerifierTLSEstablishedEventArgs e);
  public delegate void OnTLSHandshakeHandler(object sender, ASiCVerifierTLSHandshakeEventArgs e);
  public delegate void OnTLSShutdownHandler(object sender, ASiCVerifierTLSShutdownEventArgs e);
  public delegate void OnTimestampFoundHandler(object sender, ASiCVerifierTimestampFoundEventArgs e);
  public delegate void OnTimestampValidatedHandler(object sender, ASiCVerifierTimestampValidatedEventArgs e);
  public delegate void OnUnsignCompletedHandler(object sender, ASiCVerifierAsyncCompletedEventArgs e);
  public delegate void OnVerifyCompletedHandler(object sender, ASiCVerifierAsyncCompletedEventArgs e);

  #pragma warning restore 1591

}


  /// <summary>This event type is fired when an element required to validate the chain was not located.</summary>
  public class ASiCVerifierChainElementNeededEventArgs {

  /// <summary>
  /// Charset is filled from obj.GetName() by every Fire* method. It is internal and is not used by
  /// the members shown here.
  /// </summary>
  internal string Charset;

  internal int _Kind;
  /// <summary>The type of the element that was not found.</summary>
  public int Kind {
    get { return _Kind; }
  }

  internal string _CertRDN;
  /// <summary>The issuer of the certificate with the issue (in case of CRLs or OCSPs), or the certificate itself (if *Kind* is *2*).</summary>
  public string CertRDN {
    get { return _CertRDN; }
  }

  internal string _CACertRDN;
  /// <summary>The CA certificate (issuer of the element, or the issuer's CA certificate, if the issuer is not self-signed).</summary>
  public string CACertRDN {
    get { return _CACertRDN; }
  }

  /// <summary>This event type is fired when an element required to validate the chain was not located.</summary>
  public ASiCVerifierChainElementNeededEventArgs() {}


}

  /// <summary>This event type is fired when there is a need to download a chain element from an online source.</summary>
  public class ASiCVerifierChainElementDownloadEventArgs {

  internal string Charset;

  internal int _Kind;
  /// <summary>The type of the chain element.</summary>
  public int Kind {
    get { return _Kind; }
  }

  internal string _CertRDN;
  /// <summary>The issuer of the certificate (in case of CRLs or OCSPs), or the certificate itself (in case of *Kind* = *2*).</summary>
  public string CertRDN {
    get { return _CertRDN; }
  }

  internal string _CACertRDN;
  /// <summary>The CA certificate (issuer of the element, or the issuer's CA certificate, if the issuer is not self-signed).</summary>
  public string CACertRDN {
    get { return _CACertRDN; }
  }

  internal string _Location;
  /// <summary>The location (URI) to download the element from.</summary>
  public string Location {
    get { return _Location; }
  }

  /// <summary>
  /// Action is an integer and is passed back to the core without any check here. Any range check
  /// happens in the core.
  /// </summary>
  internal int _Action;
  /// <summary>Whether the element should be downloaded.</summary>
  public int Action {
    get { return _Action; }
    set { _Action = value; }
  }

  /// <summary>This event type is fired when there is a need to download a chain element from an online source.</summary>
  public ASiCVerifierChainElementDownloadEventArgs() {}


}

  /// <summary>This event type is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.</summary>
  public class ASiCVerifierChainElementStoreEventArgs {

  internal string Charset;

  internal int _Kind;
  /// <summary>The type of the chain element.</summary>
  public int Kind {
    get { return _Kind; }
  }

  internal byte[] _Body;
  /// <summary>Contains the certificate, CRL, or OCSP.</summary>
  public byte[] Body {
    get { return _Body; }
  }

  internal string _URI;
  /// <summary>The location where the data has been downloaded from.</summary>
  public string URI {
    get { return _URI; }
    set { _URI = value; }
  }

  /// <summary>This event type is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.</summary>
  public ASiCVerifierChainElementStoreEventArgs() {}


}

  /// <summary>This event type is fired multiple times during chain validation to report various stages of the validation procedure.</summary>
  public class ASiCVerifierChainValidationProgressEventArgs {

  internal string Charset;

  internal string _EventKind;
  /// <summary>Specifies the kind of this event.</summary>
  public string EventKind {
    get { return _EventKind; }
  }

  internal string _CertRDN;
  /// <summary>Specifies the issuer of the certificate.</summary>
  public string CertRDN {
    get { return _CertRDN; }
  }

  internal string _CACertRDN;
  /// <summary>Contains the CA certificate.</summary>
  public string CACertRDN {
    get { return _CACertRDN; }
  }

  internal int _Action;
  /// <summary>Manages default certificate download behavior.</summary>
  public int Action {
    get { return _Action; }
    set { _Action = value; }
  }

  /// <summary>This event type is fired multiple times during chain validation to report various stages of the validation procedure.</summary>
  public ASiCVerifierChainValidationProgressEventArgs() {}


}

  /// <summary>This event type reports the completion of a certificate chain validation.</summary>
  public class ASiCVerifierChainValidatedEventArgs {

  internal string Charset;

  internal int _Index;
  /// <summary>The intex of the signature being processed.</summary>
  public int Index {
    get { return _Index; }
  }

  internal string _EntityLabel;
  /// <summary>Specifies the label of the entity the chain of which has been processed.</summary>
  public string EntityLabel {
    get { return _EntityLabel; }
  }

  internal string _SubjectRDN;
  /// <summary>The certificate subject.</summary>
  public string SubjectRDN {
    get { return _SubjectRDN; }
  }

  internal int _ValidationResult;
  /// <summary>Chain validation result.</summary>
  public int ValidationResult {
    get { return _ValidationResult; }
  }

  internal int _ValidationDetails;
  /// <summary>Specifies the details of the chain validation (if any problems were encountered).</summary>
  public int ValidationDetails {
    get { return _ValidationDetails; }
  }

  /// <summary>
  /// The handler may set this flag. Its initial value comes from the core, not from the default in
  /// this constructor.
  /// </summary>
  internal bool _Cancel;
  /// <summary>Set to *true* when *Revocation* is *certSuspended* and the *ReasonCode* is *crrCertificateHold*.</summary>
  public bool Cancel {
    get { return _Cancel; }
    set { _Cancel = value; }
  }

  /// <summary>This event type reports the completion of a certificate chain validation.</summary>
  public ASiCVerifierChainValidatedEventArgs() {}


}

  /// <summary>This event type is fired when the container has been loaded into memory.</summary>
  public class ASiCVerifierContainerLoadedEventArgs {

  internal string Charset;

  internal bool _Cancel;
  /// <summary>Input may be deemed unsafe and canceled if it contains unknown file formats.</summary>
  public bool Cancel {
    get { return _Cancel; }
    set { _Cancel = value; }
  }

  /// <summary>This event type is fired when the container has been loaded into memory.</summary>
  public ASiCVerifierContainerLoadedEventArgs() {}


}

  /// <summary>This event type provides information about errors during ASiC signature verification.</summary>
  public class ASiCVerifierErrorEventArgs {

  internal string Charset;

  internal int _ErrorCode;
  /// <summary>Contains the error code.</summary>
  public int ErrorCode {
    get { return _ErrorCode; }
  }

  internal string _Description;
  /// <summary>Contains the textual description of the error.</summary>
  public string Description {
    get { return _Description; }
  }

  /// <summary>This event type provides information about errors during ASiC signature verification.</summary>
  public ASiCVerifierErrorEventArgs() {}


}

  /// <summary>This event type signifies the start of a file extraction process.</summary>
  public class ASiCVerifierFileExtractionStartEventArgs {

  internal string Charset;

  internal string _FileName;
  /// <summary>The name of the file being extracted.</summary>
  public string FileName {
    get { return _FileName; }
  }

  internal long _FileSize;
  /// <summary>The size of the file being extracted, in bytes.</summary>
  public long FileSize {
    get { return _FileSize; }
  }

  internal string _ModDate;
  /// <summary>The file's modification date.</summary>
  public string ModDate {
    get { return _ModDate; }
  }

  internal bool _Extract;
  /// <summary>Whether the file should be extracted.</summary>
  public bool Extract {
    get { return _Extract; }
    set { _Extract = value; }
  }

  internal string _DestFile;
  /// <summary>The location where the file will be stored.</summary>
  public string DestFile {
    get { return _DestFile; }
    set { _DestFile = value; }
  }

  /// <summary>This event type signifies the start of a file extraction process.</summary>
  public ASiCVerifierFileExtractionStartEventArgs() {}


}

  /// <summary>This event type notifies the application about an underlying control flow event.</summary>
  public class ASiCVerifierNotificationEventArgs {

  internal string Charset;

  internal string _EventID;
  /// <summary>The ID of the event.</summary>
  public string EventID {
    get { return _EventID; }
  }

  internal string _EventParam;
  /// <summary>The message associated with the event.</summary>
  public string EventParam {
    get { return _EventParam; }
  }

  /// <summary>This event type notifies the application about an underlying control flow event.</summary>
  public ASiCVerifierNotificationEventArgs() {}


}

  /// <summary>This event type signifies the start of signature validation.</summary>
  public class ASiCVerifierSignatureFoundEventArgs {

  internal string Charset;

  internal int _Index;
  /// <summary>The intex of the signature being processed.</summary>
  public int Index {
    get { return _Index; }
  }

  internal string _EntityLabel;
  /// <summary>Specifies the label of the entity (e.g. Signature Properties) being processed.</summary>
  public string EntityLabel {
    get { return _EntityLabel; }
  }

  internal string _IssuerRDN;
  /// <summary>The issuer of the signing certificate.</summary>
  public string IssuerRDN {
    get { return _IssuerRDN; }
  }

  internal byte[] _SerialNumber;
  /// <summary>The serial number of the signing certificate.</summary>
  public byte[] SerialNumber {
    get { return _SerialNumber; }
  }

  internal byte[] _SubjectKeyID;
  /// <summary>The subject key ID of the signing certificate.</summary>
  public byte[] SubjectKeyID {
    get { return _SubjectKeyID; }
  }

  internal bool _CertFound;
  /// <summary>Specifies whether the signing certificate could be located in the Certificates array.</summary>
  public bool CertFound {
    get { return _CertFound; }
  }

  internal bool _ValidateSignature;
  /// <summary>Set to *false* if you don't wish the component to validate this signature.</summary>
  public bool ValidateSignature {
    get { return _ValidateSignature; }
    set { _ValidateSignature = value; }
  }

  internal bool _ValidateChain;
  /// <summary>Set to *true* to have the component validate the chain of the signing certificate; otherwise, set to *false*.</summary>
  public bool ValidateChain {
    get { return _ValidateChain; }
    set { _ValidateChain = value; }
  }

  /// <summary>This event type signifies the start of signature validation.</summary>
  public ASiCVerifierSignatureFoundEventArgs() {}


}

  /// <summary>This event type marks the completion of the signature validation routine.</summary>
  public class ASiCVerifierSignatureValidatedEventArgs {

  internal string Charset;

  internal int _Index;
  /// <summary>The intex of the signature being processed.</summary>
  public int Index {
    get { return _Index; }
  }

  internal string _EntityLabel;
  /// <summary>Specifies the label of ASiC entity (e.g. Signature Properties) being processed.</summary>
  public string EntityLabel {
    get { return _EntityLabel; }
  }

  internal string _IssuerRDN;
  /// <summary>The issuer of the signing certificate.</summary>
  public string IssuerRDN {
    get { return _IssuerRDN; }
  }

  internal byte[] _SerialNumber;
  /// <summary>The serial number of the signing certificate.</summary>
  public byte[] SerialNumber {
    get { return _SerialNumber; }
  }

  internal byte[] _SubjectKeyID;
  /// <summary>The subject key ID of the signing certificate.</summary>
  public byte[] SubjectKeyID {
    get { return _SubjectKeyID; }
  }

  internal int _ValidationResult;
  /// <summary>The result of the signature validation.</summary>
  public int ValidationResult {
    get { return _ValidationResult; }
  }

  internal bool _Cancel;
  /// <summary>If set to *true* the component will terminate the signature validation process.</summary>
  public bool Cancel {
    get { return _Cancel; }
    set { _Cancel = value; }
  }

  /// <summary>This event type marks the completion of the signature validation routine.</summary>
  public ASiCVerifierSignatureValidatedEventArgs() {}


}

  /// <summary>This event type allows to work with underlying SBB component.</summary>
  public class ASiCVerifierSupercoreInterceptEventArgs {

  internal string Charset;

  /// <summary>
  /// These values are passed through unchanged from the core. Their meaning comes from the event
  /// that supplied them.
  /// </summary>
  internal int _opId;
  public int opId {
    get { return _opId; }
  }

  internal string _id;
  public string id {
    get { return _id; }
  }

  internal object _obj;
  public object obj {
    get { return _obj; }
  }

  /// <summary>This event type allows to work with underlying SBB component.</summary>
  public ASiCVerifierSupercoreInterceptEventArgs() {}


}

  /// <summary>This event type signifies the start of a timestamp validation routine.</summary>
  public class ASiCVerifierTimestampFoundEventArgs {

  internal string Charset;

  internal int _Index;
  /// <summary>The intex of the signature being processed.</summary>
  public int Index {
    get { return _Index; }
  }

  internal string _EntityLabel;
  /// <summary>Specifies the label of the entity (e.g. Timestamp) being processed.</summary>
  public string EntityLabel {
    get { return _EntityLabel; }
  }

  internal string _IssuerRDN;
  /// <summary>The issuer of the signing certificate.</summary>
  public string IssuerRDN {
    get { return _IssuerRDN; }
  }

  internal byte[] _SerialNumber;
  /// <summary>The serial number of the signing certificate.</summary>
  public byte[] SerialNumber {
    get { return _SerialNumber; }
  }

  internal byte[] _SubjectKeyID;
  /// <summary>The subject key ID of the signing certificate.</summary>
  public byte[] SubjectKeyID {
    get { return _SubjectKeyID; }
  }

  internal bool _CertFound;
  /// <summary>Specifies whether the signing certificate could be located in the Certificates array.</summary>
  public bool CertFound {
    get { return _CertFound; }
  }

  internal bool _ValidateTimestamp;
  /// <summary>Set to *true* to validate the timestamp token; otherwise set to *false*.</summary>
  public bool ValidateTimestamp {
    get { return _ValidateTimestamp; }
    set { _ValidateTimestamp = value; }
  }

  internal bool _ValidateChain;
  /// <summary>Set to *true* to validate the certificate chain of the timestamp; otherwise, set to *false*.</summary>
  public bool ValidateChain {
    get { return _ValidateChain; }
    set { _ValidateChain = value; }
  }

  /// <summary>This event type signifies the start of a timestamp validation routine.</summary>
  public ASiCVerifierTimestampFoundEventArgs() {}


}

  /// <summary>This event type reports the completion of the timestamp validation routine.</summary>
  public class ASiCVerifierTimestampValidatedEventArgs {

  internal string Charset;

  internal int _Index;
  /// <summary>The intex of the signature being processed.</summary>
  public int Index {
    get { return _Index; }
  }

  internal string _EntityLabel;
  /// <summary>Specifies the label of the entity (e.g. Timestamp) being processed.</summary>
  public string EntityLabel {
    get { return _EntityLabel; }
  }

  internal string _IssuerRDN;
  /// <summary>The issuer of the signing certificate.</summary>
  public string IssuerRDN {
    get { return _IssuerRDN; }
  }

  internal byte[] _SerialNumber;
  /// <summary>The serial number of the signing certificate.</summary>
  public byte[] SerialNumber {
    get { return _SerialNumber; }
  }

  internal byte[] _SubjectKeyID;
  /// <summary>The subject key ID of the signing certificate.</summary>
  public byte[] SubjectKeyID {
    get { return _SubjectKeyID; }
  }

  internal string _Time;
  /// <summary>The time value stored in the timestamp.</summary>
  public string Time {
    get { return _Time; }
  }

  internal int _ValidationResult;
  /// <summary>The validation result of the timestamp.</summary>
  public int ValidationResult {
    get { return _ValidationResult; }
  }

  internal int _ChainValidationResult;
  /// <summary>The chain validation result.</summary>
  public int ChainValidationResult {
    get { return _ChainValidationResult; }
  }

  internal int _ChainValidationDetails;
  /// <summary>Details of the chain validation routine.</summary>
  public int ChainValidationDetails {
    get { return _ChainValidationDetails; }
  }

  internal bool _Cancel;
  /// <summary>If set to *true* the component will terminate the timestamp validation process.</summary>
  public bool Cancel {
    get { return _Cancel; }
    set { _Cancel = value; }
  }

  /// <summary>This event type reports the completion of the timestamp validation routine.</summary>
  public ASiCVerifierTimestampValidatedEventArgs() {}


}

  /// <summary>This event type fires when a remote TLS party requests a client certificate.</summary>
  public class ASiCVerifierTLSCertNeededEventArgs {

  internal string Charset;

  internal string _Host;
  /// <summary>The domain name of the server requesting client authentication.</summary>
  public string Host {
    get { return _Host; }
  }

  internal string _CANames;
  /// <summary>The names of acceptible certificate authorities.</summary>
  public string CANames {
    get { return _CANames; }
  }

  /// <summary>This event type fires when a remote TLS party requests a client certificate.</summary>
  public ASiCVerifierTLSCertNeededEventArgs() {}


}

  /// <summary>This event type accepts the TLS server's certificate, allowing the user to control its acceptance.</summary>
  public class ASiCVerifierTLSCertValidateEventArgs {

  internal string Charset;

  internal string _ServerHost;
  /// <summary>The domain name of the connected party.</summary>
  public string ServerHost {
    get { return _ServerHost; }
  }

  internal string _ServerIP;
  /// <summary>The IP address of the connected party.</summary>
  public string ServerIP {
    get { return _ServerIP; }
  }

  internal bool _Accept;
  /// <summary>Set to *true* if the remote certificate is accepted by the user; otherwise, set to *false*.</summary>
  public bool Accept {
    get { return _Accept; }
    set { _Accept = value; }
  }

  /// <summary>This event type accepts the TLS server's certificate, allowing the user to control its acceptance.</summary>
  public ASiCVerifierTLSCertValidateEventArgs() {}


}

  /// <summary>This event type accepts a notification about a completed TLS client handshake.</summary>
  public class ASiCVerifierTLSEstablishedEventArgs {

  internal string Charset;

  internal string _Host;
  /// <summary>The domain name of the server being connected.</summary>
  public string Host {
    get { return _Host; }
  }

  internal string _Version;
  /// <summary>The negotiated protocol version.</summary>
  public string Version {
    get { return _Version; }
  }

  internal string _Ciphersuite;
  /// <summary>The negotiated ciphersuite.</summary>
  public string Ciphersuite {
    get { return _Ciphersuite; }
  }

  internal byte[] _ConnectionId;
  /// <summary>An identifier of the new connection.</summary>
  public byte[] ConnectionId {
    get { return _ConnectionId; }
  }

  internal bool _Abort;
  /// <summary>Set to *true* to abort the TLS connection gracefully.</summary>
  public bool Abort {
    get { return _Abort; }
    set { _Abort = value; }
  }

  /// <summary>This event type accepts a notification about a completed TLS client handshake.</summary>
  public ASiCVerifierTLSEstablishedEventArgs() {}


}

  /// <summary>This event type accepts a notification before the commencement of a TLS client handshake.</summary>
  public class ASiCVerifierTLSHandshakeEventArgs {

  internal string Charset;

  internal string _Host;
  /// <summary>The domain name of the server being connected.</summary>
  public string Host {
    get { return _Host; }
  }

  internal bool _Abort;
  /// <summary>Set to *true* to abort the negotiation.</summary>
  public bool Abort {
    get { return _Abort; }
    set { _Abort = value; }
  }

  /// <summary>This event type accepts a notification before the commencement of a TLS client handshake.</summary>
  public ASiCVerifierTLSHandshakeEventArgs() {}


}

  /// <summary>This event type accepts a notification about a graceful closure of a TLS connection.</summary>
  public class ASiCVerifierTLSShutdownEventArgs {

  internal string Charset;

  internal string _Host;
  /// <summary>The domain name of the peer.</summary>
  public string Host {
    get { return _Host; }
  }

  /// <summary>This event type accepts a notification about a graceful closure of a TLS connection.</summary>
  public ASiCVerifierTLSShutdownEventArgs() {}


}

}
