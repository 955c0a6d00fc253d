/*
 * Wraps a core XAdES signing object behind a public component with properties, events and methods.
 * The constructor creates the core object with this instance as its event sink, seeds the core's
 * defaults and settles whether the runtime key has been checked. Properties forward to core
 * getters and setters, wrapping core lists and settings in public types and turning core errors
 * into public exceptions. The public Fire methods turn core callbacks into public events, copy
 * handler answers back through one-element arrays, and reroute handler exceptions to OnError and
 * the core's error slot. Operations check the runtime key once on first use; Async variants run
 * the same core call on a task, one at a time per instance.
 */
using System;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Holds exactly one core object for its whole life and forwards nearly every member to it. It
  /// implements the core event interfaces so the core can be handed this instance at construction,
  /// and it exposes the results of those callbacks as ordinary .NET events. Two kinds of state live
  /// here rather than in the core: the runtime key fields (rtk, rtk_pass) and the name of the
  /// Task-based operation currently running (asyncMethodName).
  /// </summary>
  public class XAdESSigner : IDisposable, Core.IDocumentSignEvents, Core.IReferenceValidationEvents, Core.IChainElementEvents, Core.ISignatureValidationEvents2, Core.ISupercoreEvents {
    /// <summary>
    /// Created in the constructor and never replaced; every property getter and setter and every
    /// operation goes through it, and MyDispose releases it. If the core constructor throws, the
    /// error is swallowed and this stays null, so any later member access fails with
    /// NullReferenceException.
    /// </summary>
    private Core.XAdESSigner2 obj = null;
    /// <summary>
    /// Handed to the core constructor together with this instance. SyncRoot does not read this
    /// field; it goes through the core's GetContext and SetContext, so assigning SyncRoot can
    /// replace what the core uses while this field keeps its first value.
    /// </summary>
    private object syncObj = null;
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;
    /// <summary>
    /// Runtime key text, null until it is passed to the constructor, assigned through
    /// RuntimeLicense, or loaded by the RuntimeLicense getter. Operations pass it to
    /// CheckRuntimeKey on their first call, so a null here means the check runs without an explicit
    /// key.
    /// </summary>
    private string rtk = null;
    /// <summary>
    /// Once true, every operation skips CheckRuntimeKey. It becomes true in the constructor, either
    /// when FeatureFlags reports support or after an explicit key passes its check, or else after
    /// the first operation's check returns without throwing. Nothing shown here sets it back to
    /// false, so changing RuntimeLicense later does not trigger a new check.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Always returns null, so GetHttpContext below can only yield httpCtx or null.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Returns httpCtx when it is set and falls back to GetHttpContextBase otherwise. The bare
    /// catch turns any exception from that lookup into a null result, so callers only ever see an
    /// object or null.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      }
      catch {
        return null;
      }
    }
    /// <summary>
    /// Released and cleared in MyDispose, before the core object is disposed. Because it is nulled
    /// there, a second MyDispose skips it.
    /// </summary>
    private System.ComponentModel.License lob;
    /// <summary>
    /// All three shorter constructors chain into the two-argument one, passing null for whichever
    /// of container and key they omit, so construction logic lives in one place.
    /// </summary>
    public XAdESSigner() : this(null, null) {
    }
    public XAdESSigner(string rtk) : this(null, rtk) {
    }
    public XAdESSigner(System.ComponentModel.IContainer container) : this(container, null) {
    }
    /// <summary>
    /// Holds the name of the Task-returning method currently running, or the empty string when none
    /// is. Each *Async method refuses to start while it is non-empty and clears it in its finally
    /// block. The synchronous methods never read it, so they can run at the same time as an async
    /// operation.
    /// </summary>
    private string asyncMethodName = "";
    /// <summary>
    /// Order matters here: the container registration and the endpoint connection run first, then
    /// the core is built and given its defaults, and only then is the runtime key handled. A key
    /// check that throws therefore leaves a fully built core behind, with rtk already stored.
    /// </summary>
    public XAdESSigner(System.ComponentModel.IContainer container, string rtk) {
      // Registers a ContainerHandle wrapping this instance with the designer or host container;
      // when container is null nothing is registered.
      if(container != null)
        container.Add(new ContainerHandle(this));
      // Runs before the core object is created and before any runtime key is passed to the same
      // endpoint through SetRtk further down.
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
      
      // Core errors raised while the core is built or its defaults are set are swallowed. Setup
      // then stops at the failing call, and every later default in the list keeps whatever value
      // the core gave it on its own.
      try {
        syncObj = new object();
        // Passes this instance as the event sink together with the shared lock object, so core
        // callbacks reach the Fire methods of this same component.
        obj = new Core.XAdESSigner2(this, syncObj);
        // Seeds the public defaults through the core pairs that back them: IsClosing holds
        // AutoValidateSignatures, TrustedListCheck holds CheckTrustedLists, DataFileName holds
        // DataFile, DataTypeCode holds DataType and DetachedResourceUri holds DataURI.
        obj.SetIsClosing(false);
        obj.SetTrustedListCheck(false);
        obj.SetDataFileName("");
        obj.SetDataTypeCode(0);
        obj.SetDetachedResourceUri("");
        // ElementPrefix backs Encoding, Dirty backs FIPSMode, IgnoreValidationErrors backs
        // IgnoreChainValidationErrors and ServerAddress backs InputFile; all four start empty or
        // false.
        obj.SetElementPrefix("");
        obj.SetDirty(false);
        obj.SetIgnoreValidationErrors(false);
        obj.SetServerAddress("");
        // AllowIncompleteChain backs OfflineMode, ProxyHost backs OutputFile, CertificateFilter
        // backs Profile, RevocationCheckOption backs RevocationCheck, TimestampHashOid backs
        // TimestampServer and ValidationTime backs ValidationMoment.
        obj.SetAllowIncompleteChain(false);
        obj.SetProxyHost("");
        obj.SetCertificateFilter("");
        // RevocationCheck is the only default seeded with a non-zero value. The getter casts the
        // stored int straight to XAdESSignerRevocationChecks, so 1 here is what a fresh instance
        // reports.
        obj.SetRevocationCheckOption(1);
        obj.SetTimestampHashOid("");
        obj.SetValidationTime("");
      } catch(Core.SecureBlackboxErrorBase) {
      }
      // When the feature flag reports support, the constructor marks the key as checked and
      // returns at once. A key passed to the constructor is then neither stored in rtk nor sent to
      // the endpoint, so a later RuntimeLicense read falls through to LoadRuntimeKey.
      if (Core.FeatureFlags.IsSupported()) { rtk_pass = true; return; }
      // Without the feature flag, an explicit key is stored, checked right away and forwarded to
      // the endpoint. A null key skips all of this and leaves rtk_pass false, which defers the
      // check to the first operation.
      if (rtk != null) {
        this.rtk = rtk;
        // Runs outside the try block, so whatever it throws leaves the constructor unwrapped. In
        // that case rtk is already set, but rtk_pass stays false and SetRtk is not called.
        Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk);
        rtk_pass = true;
        
        // Reached only after CheckRuntimeKey returned normally, so the endpoint receives only a
        // key that has passed its check here.
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        return;
      }


    }
    /// <summary>
    /// Disposes lob first, then the core object. The core reference is not cleared, so repeated
    /// calls dispose it again, while lob is nulled and skipped on a second pass.
    /// </summary>
    private void MyDispose() {
      if(lob != null) {
        lob.Dispose();
        lob = null;
      }
      if(obj != null)
        obj.Dispose();
    }
    /// <summary>
    /// Hidden from the property grid (Browsable false), yet marked for content serialization. Its
    /// getter has side effects: it can load a key from the key store and push it to the endpoint.
    /// </summary>
    [DefaultValue(""), Category("XAdESSigner"), Description("Runtime license key (derived automatically from the development license)."), Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        // A non-empty stored key is returned as it is, without reloading it or calling SetRtk
        // again.
        if (this.rtk != null && this.rtk.Length > 0) { return this.rtk; }
        try {
          // LoadRuntimeKey needs an int passed by reference; the value it leaves there is not used
          // afterwards.
          int tmp00_rtk = 0;
          rtk = Core.RuntimeKeyStore.LoadRuntimeKey(782,typeof(XAdESSigner),ref tmp00_rtk);
        }
        catch (Exception) { }

        // Only a non-empty loaded key reaches the endpoint, so a load that yields "" or null
        // changes nothing there.
        if (!String.IsNullOrEmpty(rtk))
        {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }

        
        // The getter never returns null. For example, after setting "-" and a failed load, rtk is
        // null and the caller gets "".
        if (rtk != null) return rtk;
        return "";
      }
      set {
        // "-" is the only way to clear the key through this property: rtk becomes null and the
        // endpoint receives an empty key. rtk_pass is not touched, so operations already past
        // their check keep working.
        if (value == "-") {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
          return;
        }
        // Null and empty values are ignored rather than treated as a clear, so assigning "" leaves
        // the current key in place. Any other text replaces rtk and goes to the endpoint without a
        // CheckRuntimeKey call.
        if (value != null && value.Length > 0) {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }
    /// <summary>
    /// Follows the standard disposable pattern. Only the disposing branch does work, so a call with
    /// false releases nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        MyDispose();
      }
    }
    /// <summary>
    /// Dispose of the resources this object consumes.
    /// </summary>
    public void Dispose() {
      // Releases the core and lob, then tells the runtime that no finalizer call is needed for
      // this instance.
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Each event below is raised only from its Fire method, and only when at least one handler is
    /// attached. With no handler, the Fire method builds no event args and leaves its array
    /// arguments untouched.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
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
    [Description("This event is fired when the document has been loaded into memory.")]
    public event OnDocumentLoadedHandler OnDocumentLoaded;
    /// <summary>
    /// Besides carrying core-reported errors through FireError, OnError also receives the wrapped
    /// exception whenever any other event's handler throws.
    /// </summary>
    [Description("Information about errors during signing.")]
    public event OnErrorHandler OnError;
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign;
    [Description("Reports the XML element that is currently being processed.")]
    public event OnFormatElementHandler OnFormatElement;
    [Description("Reports XML text that is currently being processed.")]
    public event OnFormatTextHandler OnFormatText;
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    [Description("Marks the end of a reference validation.")]
    public event OnReferenceValidatedHandler OnReferenceValidated;
    [Description("Asks the application to resolve a reference.")]
    public event OnResolveReferenceHandler OnResolveReference;
    [Description("Signifies the start of signature validation.")]
    public event OnSignatureFoundHandler OnSignatureFound;
    [Description("Marks the completion of the signature validation routine.")]
    public event OnSignatureValidatedHandler OnSignatureValidated;
    [Description("Signifies the start of a timestamp validation routine.")]
    public event OnTimestampFoundHandler OnTimestampFound;
    [Description("Fires when the component is ready to request a timestamp from an external TSA.")]
    public event OnTimestampRequestHandler OnTimestampRequest;
    [Description("Reports the completion of the timestamp validation routine.")]
    public event OnTimestampValidatedHandler OnTimestampValidated;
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
    /// <summary>
    /// Raised only by the matching *Async method, on the task's thread rather than the caller's.
    /// Attaching one of these changes how that method reports failure: the task completes normally
    /// and the error goes to the args.
    /// </summary>
    public event OnCloseCompletedHandler CloseCompleted;
    public event OnGetInnerXMLCompletedHandler GetInnerXMLCompleted;
    public event OnGetOuterXMLCompletedHandler GetOuterXMLCompleted;
    public event OnGetTextContentCompletedHandler GetTextContentCompleted;
    public event OnOpenCompletedHandler OpenCompleted;
    public event OnRevalidateCompletedHandler RevalidateCompleted;
    public event OnSelectInfoCompletedHandler SelectInfoCompleted;
    public event OnSetInnerXMLCompletedHandler SetInnerXMLCompleted;
    public event OnSetTextContentCompletedHandler SetTextContentCompleted;
    public event OnSignCompletedHandler SignCompleted;
    public event OnSignExternalCompletedHandler SignExternalCompleted;
    public event OnTimestampCompletedHandler TimestampCompleted;
    public event OnUpgradeCompletedHandler UpgradeCompleted;
    /// <summary>
    /// Reads and writes the core's context object; the core was seeded with syncObj at
    /// construction, but assigning this property replaces what the core holds.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get { return obj.GetContext(); }
      set { obj.SetContext(value); }
    }

    /// <summary>
    /// The args carry the operation id, an id string and the raw core object. No value is copied
    /// back afterwards, so the handler can act on sbbObj but cannot send a value back through
    /// parameters.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        XAdESSignerSupercoreInterceptEventArgs e = new XAdESSignerSupercoreInterceptEventArgs();
        // Every Fire method fills Charset from the core's GetName() before raising its event.
        e.Charset = obj.GetName();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        // A handler exception never reaches the core's caller. It is wrapped with code -1 and a
        // message prefixed with the event name, passed to OnError if that event has a handler, and
        // then stored through SetError.
        try {
          OnSupercoreIntercept(this, e);
        }catch(Exception ex) {
          // For example, a handler throwing "boom" produces code -1 and the description "An
          // unhandled error occurred in the SupercoreIntercept event handler: boom".
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
      }
    }
    /// <summary>
    /// action is a one-element in/out slot: its current value seeds the args and the value left in
    /// the args is written back. An empty array throws IndexOutOfRangeException before the handler
    /// runs; a null array throws NullReferenceException.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
      if (OnChainElementDownload != null) {
        XAdESSignerChainElementDownloadEventArgs e = new XAdESSignerChainElementDownloadEventArgs();
        e.Charset = obj.GetName();
        e._Kind = kind;
        e._CertRDN = certRDN;
        e._CACertRDN = CACertRDN;
        e._Location = location;
        e._Action = action[0];
        try {
          OnChainElementDownload(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the ChainElementDownload event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        // Runs after the try/catch, so the write-back happens even when the handler threw. If the
        // args hold 2 at that point, action[0] becomes 2 and the core reads 2.
        action[0] = e._Action;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
      if (OnChainElementNeeded != null) {
        XAdESSignerChainElementNeededEventArgs e = new XAdESSignerChainElementNeededEventArgs();
        e.Charset = obj.GetName();
        e._Kind = kind;
        e._CertRDN = certRDN;
        e._CACertRDN = CACertRDN;
        try {
          OnChainElementNeeded(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the ChainElementNeeded event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainElementStore(int kind, byte[] body, string[] URI) {
      if (OnChainElementStore != null) {
        XAdESSignerChainElementStoreEventArgs e = new XAdESSignerChainElementStoreEventArgs();
        e.Charset = obj.GetName();
        e._Kind = kind;
        e._Body = body;
        e._URI = URI[0];
        try {
          OnChainElementStore(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the ChainElementStore event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        // Written back even after a handler exception, so a URI set before the handler threw still
        // reaches the core.
        URI[0] = e._URI;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel) {
      if (OnChainValidated != null) {
        XAdESSignerChainValidatedEventArgs e = new XAdESSignerChainValidatedEventArgs();
        e.Charset = obj.GetName();
        e._Index = index;
        e._EntityLabel = entityLabel;
        e._SubjectRDN = subjectRDN;
        e._ValidationResult = validationResult;
        e._ValidationDetails = validationDetails;
        e._Cancel = cancel[0];
        try {
          OnChainValidated(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        // The cancel flag is written back whether or not the handler threw, so a handler that sets
        // Cancel and then throws still cancels.
        cancel[0] = e._Cancel;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
      if (OnChainValidationProgress != null) {
        XAdESSignerChainValidationProgressEventArgs e = new XAdESSignerChainValidationProgressEventArgs();
        e.Charset = obj.GetName();
        e._EventKind = eventKind;
        e._CertRDN = certRDN;
        e._CACertRDN = CACertRDN;
        e._Action = action[0];
        try {
          OnChainValidationProgress(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the ChainValidationProgress event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        action[0] = e._Action;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDocumentLoaded(bool[] cancel) {
      if (OnDocumentLoaded != null) {
        XAdESSignerDocumentLoadedEventArgs e = new XAdESSignerDocumentLoadedEventArgs();
        e.Charset = obj.GetName();
        e._Cancel = cancel[0];
        try {
          OnDocumentLoaded(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the DocumentLoaded event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        cancel[0] = e._Cancel;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        XAdESSignerErrorEventArgs e = new XAdESSignerErrorEventArgs();
        e.Charset = obj.GetName();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          OnError(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetError(error);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        XAdESSignerExternalSignEventArgs e = new XAdESSignerExternalSignEventArgs();
        e.Charset = obj.GetName();
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        e._SignedData = signedData[0];
        try {
          OnExternalSign(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        // The result is copied back even if the handler threw, so a value set before the throw is
        // still returned to the core.
        signedData[0] = e._SignedData;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFormatElement(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
      if (OnFormatElement != null) {
        XAdESSignerFormatElementEventArgs e = new XAdESSignerFormatElementEventArgs();
        e.Charset = obj.GetName();
        e._StartTagWhitespace = startTagWhitespace[0];
        e._EndTagWhitespace = endTagWhitespace[0];
        e._Level = level;
        e._Path = path;
        e._HasChildElements = hasChildElements;
        try {
          OnFormatElement(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the FormatElement event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        // The start-tag and end-tag values are copied back one after the other. If the handler
        // changed only one of them, the other array simply receives its original value again.
        startTagWhitespace[0] = e._StartTagWhitespace;
        endTagWhitespace[0] = e._EndTagWhitespace;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFormatText(string[] text, int textType, int level, string path) {
      if (OnFormatText != null) {
        XAdESSignerFormatTextEventArgs e = new XAdESSignerFormatTextEventArgs();
        e.Charset = obj.GetName();
        e._Text = text[0];
        e._TextType = textType;
        e._Level = level;
        e._Path = path;
        try {
          OnFormatText(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the FormatText event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        text[0] = e._Text;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        XAdESSignerNotificationEventArgs e = new XAdESSignerNotificationEventArgs();
        e.Charset = obj.GetName();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReferenceValidated(int referenceIndex, string ID, string URI, string refType, bool digestValid) {
      if (OnReferenceValidated != null) {
        XAdESSignerReferenceValidatedEventArgs e = new XAdESSignerReferenceValidatedEventArgs();
        e.Charset = obj.GetName();
        e._ReferenceIndex = referenceIndex;
        e._ID = ID;
        e._URI = URI;
        e._RefType = refType;
        e._DigestValid = digestValid;
        try {
          OnReferenceValidated(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the ReferenceValidated event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveReference(int referenceIndex, string URI) {
      if (OnResolveReference != null) {
        XAdESSignerResolveReferenceEventArgs e = new XAdESSignerResolveReferenceEventArgs();
        e.Charset = obj.GetName();
        e._ReferenceIndex = referenceIndex;
        e._URI = URI;
        try {
          OnResolveReference(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the ResolveReference event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
      if (OnSignatureFound != null) {
        XAdESSignerSignatureFoundEventArgs e = new XAdESSignerSignatureFoundEventArgs();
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
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        // The two flags are written back independently; for example, a handler that clears only
        // the chain flag sends back true for the signature and false for the chain.
        validateSignature[0] = e._ValidateSignature;
        validateChain[0] = e._ValidateChain;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel) {
      if (OnSignatureValidated != null) {
        XAdESSignerSignatureValidatedEventArgs e = new XAdESSignerSignatureValidatedEventArgs();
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
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        cancel[0] = e._Cancel;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
      if (OnTimestampFound != null) {
        XAdESSignerTimestampFoundEventArgs e = new XAdESSignerTimestampFoundEventArgs();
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
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        validateTimestamp[0] = e._ValidateTimestamp;
        validateChain[0] = e._ValidateChain;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
      if (OnTimestampRequest != null) {
        XAdESSignerTimestampRequestEventArgs e = new XAdESSignerTimestampRequestEventArgs();
        e.Charset = obj.GetName();
        e._TSA = TSA;
        e._TimestampRequest = timestampRequest;
        e._TimestampResponse = timestampResponse[0];
        e._SuppressDefault = suppressDefault[0];
        try {
          OnTimestampRequest(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the TimestampRequest event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        // The response is copied back before the suppress flag, and both are copied even when the
        // handler threw.
        timestampResponse[0] = e._TimestampResponse;
        suppressDefault[0] = e._SuppressDefault;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel) {
      if (OnTimestampValidated != null) {
        XAdESSignerTimestampValidatedEventArgs e = new XAdESSignerTimestampValidatedEventArgs();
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
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        cancel[0] = e._Cancel;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames) {
      if (OnTLSCertNeeded != null) {
        XAdESSignerTLSCertNeededEventArgs e = new XAdESSignerTLSCertNeededEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        e._CANames = CANames;
        try {
          OnTLSCertNeeded(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
      if (OnTLSCertValidate != null) {
        XAdESSignerTLSCertValidateEventArgs e = new XAdESSignerTLSCertValidateEventArgs();
        e.Charset = obj.GetName();
        e._ServerHost = serverHost;
        e._ServerIP = serverIP;
        e._Accept = accept[0];
        try {
          OnTLSCertValidate(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        accept[0] = e._Accept;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
      if (OnTLSEstablished != null) {
        XAdESSignerTLSEstablishedEventArgs e = new XAdESSignerTLSEstablishedEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        e._Version = version;
        e._Ciphersuite = ciphersuite;
        e._ConnectionId = connectionId;
        e._Abort = abort[0];
        try {
          OnTLSEstablished(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        abort[0] = e._Abort;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort) {
      if (OnTLSHandshake != null) {
        XAdESSignerTLSHandshakeEventArgs e = new XAdESSignerTLSHandshakeEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        e._Abort = abort[0];
        try {
          OnTLSHandshake(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
        abort[0] = e._Abort;
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host) {
      if (OnTLSShutdown != null) {
        XAdESSignerTLSShutdownEventArgs e = new XAdESSignerTLSShutdownEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        try {
          OnTLSShutdown(this, e);
        }catch(Exception ex) {
          Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex,-1,"An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          if (OnError != null) {
            XAdESSignerErrorEventArgs f = new XAdESSignerErrorEventArgs();
            f._ErrorCode = error.GetErrorCode();
            f._Description = error.GetDescription();
            OnError(this, f);
          }
          obj.SetError(error);
        }
      }
    }

    /// <summary>
    /// The certificates that must be rejected as trust anchors.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Description("The certificates that must be rejected as trust anchors."), Category("XAdESSigner")]
    public CertificateList BlockedCertificates {
      // Each read builds a new wrapper around the core list, so two reads return distinct objects
      // that share the same core list. A null core list gives null.
      get {
        try {
          Core.CertificateList2 tmp = obj.GetBlockedCertificates();
          if (tmp == null)
            return null;
          // The settable certificate, CRL and OCSP lists and References pass false as the second
          // argument, while the getter-only collections CRLs, OCSPs, Signatures, Timestamps and
          // TLSServerChain pass true.
          return new CertificateList(tmp, false, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          // Collection properties rethrow core errors as SecureBlackboxException, whereas scalar
          // and settings properties use SecureBlackboxXAdESSignerException; catch handlers need to
          // cover both types.
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          // Unwraps the public list back to its core list with a cast, so assigning a list whose
          // underlying object is not a CertificateList2 throws InvalidCastException. Null is
          // passed on as null.
          obj.SetBlockedCertificates(value != null ? ((Core.CertificateList2) value.GetUnderlyingObject()) : null);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// A collection of certificate revocation lists embedded into the signature by the signer.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false), Description("A collection of certificate revocation lists embedded into the signature by the signer."), Category("XAdESSigner")]
    public CRLList CRLs {
      get {
        try {
          // Read-only: the core's CRL set is exposed, but the list object itself cannot be
          // replaced through this class.
          Core.CrlList tmp = obj.GetCrlSet();
          if (tmp == null)
            return null;
          return new CRLList(tmp, true, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Provides access to external signing and DC parameters.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("Provides access to external signing and DC parameters."), Category("XAdESSigner"), ReadOnly(true)]
    public ExternalCrypto ExternalCrypto {
      get {
        try {
          // The wrapper is built from the core's GetAsyncDocument result on every read, and errors
          // surface as SecureBlackboxXAdESSignerException.
          Core.ExternalCryptoSettings tmp = obj.GetAsyncDocument();
          if (tmp == null)
            return null;
          return new ExternalCrypto(tmp);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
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
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Description("Additional certificates for chain validation."), Category("XAdESSigner")]
    public CertificateList KnownCertificates {
      get {
        try {
          // Backed by the core's GetKnownCertificates and SetKnownCertificates pair, and wrapped
          // with false like the other settable lists.
          Core.CertificateList2 tmp = obj.GetKnownCertificates();
          if (tmp == null)
            return null;
          return new CertificateList(tmp, false, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          // Assigning a list replaces the whole list object in the core, and null is passed
          // through.
          obj.SetKnownCertificates(value != null ? ((Core.CertificateList2) value.GetUnderlyingObject()) : null);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Additional CRLs for chain validation.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Description("Additional CRLs for chain validation."), Category("XAdESSigner")]
    public CRLList KnownCRLs {
      get {
        try {
          // Same read and write pattern as KnownCertificates, over the core's CRL list type.
          Core.CrlList tmp = obj.GetKnownCrls();
          if (tmp == null)
            return null;
          return new CRLList(tmp, false, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          // The cast targets Core.CrlList, so the public list's underlying object must be of that
          // type.
          obj.SetKnownCrls(value != null ? ((Core.CrlList) value.GetUnderlyingObject()) : null);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Additional OCSP responses for chain validation.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Description("Additional OCSP responses for chain validation."), Category("XAdESSigner")]
    public OCSPResponseList KnownOCSPs {
      get {
        try {
          // Same pattern again, over the core OCSP response list.
          Core.OcspResponseList tmp = obj.GetKnownOcsps();
          if (tmp == null)
            return null;
          return new OCSPResponseList(tmp, false, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          // Casts to Core.OcspResponseList; null is passed on unchanged.
          obj.SetKnownOcsps(value != null ? ((Core.OcspResponseList) value.GetUnderlyingObject()) : null);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Provides access to new signature properties.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Provides access to new signature properties."), Category("XAdESSigner"), ReadOnly(true)]
    public XAdESSignature NewSignature {
      get {
        try {
          // Comes from the core's GetSignature; each read wraps that object in a new
          // XAdESSignature.
          Core.NativeXAdESSignature tmp = obj.GetSignature();
          if (tmp == null)
            return null;
          return new XAdESSignature(tmp);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeNewSignature() {
      return false;
    }
    /// <summary>
    /// A collection of OCSP responses embedded into the signature.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false), Description("A collection of OCSP responses embedded into the signature."), Category("XAdESSigner")]
    public OCSPResponseList OCSPs {
      get {
        try {
          // Read-only list of the OCSP responses in the signature, wrapped with true like the
          // other getter-only collections.
          Core.OcspResponseList tmp = obj.GetOcspSet();
          if (tmp == null)
            return null;
          return new OCSPResponseList(tmp, true, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The proxy server settings.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("The proxy server settings."), Category("XAdESSigner"), ReadOnly(true)]
    public ProxySettings Proxy {
      get {
        try {
          // Comes from the core's GetSessionSettings and is wrapped in a new ProxySettings on
          // every read; the property itself has no setter.
          Core.ProxyOptions tmp = obj.GetSessionSettings();
          if (tmp == null)
            return null;
          return new ProxySettings(tmp);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return false;
    }
    /// <summary>
    /// A list of references to the data to be signed.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false), Description("A list of references to the data to be signed."), Category("XAdESSigner")]
    public XMLReferenceList References {
      get {
        try {
          // Getter-only, yet wrapped with false like the settable lists; AddReference and
          // AddDataReference are the methods that add entries to it.
          Core.ReferenceCollection tmp = obj.GetReferences();
          if (tmp == null)
            return null;
          return new XMLReferenceList(tmp, false, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Provides details of all signatures found in the XML document.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false), Description("Provides details of all signatures found in the XML document."), Category("XAdESSigner")]
    public XAdESSignatureList Signatures {
      get {
        try {
          // Read from the core's GetSettings and wrapped with true.
          Core.NativeXAdESSignatureList tmp = obj.GetSettings();
          if (tmp == null)
            return null;
          return new XAdESSignatureList(tmp, true, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The certificate to be used for signing.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("The certificate to be used for signing."), Category("XAdESSigner")]
    public Certificate SigningCertificate {
      get {
        try {
          // A null core entry gives null. Otherwise each read builds a new Certificate around the
          // same core entry.
          Core.CertificateEntry tmp = obj.GetSigningCertificate();
          if (tmp == null)
            return null;
          return new Certificate(tmp);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          // Hands the core the unwrapped core entry, or null to clear the signing certificate.
          obj.SetSigningCertificate(value != null ? value.Unwrap() : null);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() {
      // Reads SigningCertificate itself, so it goes through the core and can throw
      // SecureBlackboxXAdESSignerException while the designer is serializing.
      return SigningCertificate != null;
    }
    /// <summary>
    /// The signing certificate chain.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Description("The signing certificate chain."), Category("XAdESSigner")]
    public CertificateList SigningChain {
      get {
        try {
          // Settable chain that follows the same wrapping and unwrapping pattern as the other
          // certificate lists.
          Core.CertificateList2 tmp = obj.GetSigningChain();
          if (tmp == null)
            return null;
          return new CertificateList(tmp, false, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetSigningChain(value != null ? ((Core.CertificateList2) value.GetUnderlyingObject()) : null);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Manages network connection settings.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("Manages network connection settings."), Category("XAdESSigner"), ReadOnly(true)]
    public SocketSettings SocketSettings {
      get {
        try {
          // Built from the core's GetTlsSettings and wrapped in a new SocketSettings on every
          // read.
          Core.SocketSettingsStore tmp = obj.GetTlsSettings();
          if (tmp == null)
            return null;
          return new SocketSettings(tmp);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }
    /// <summary>
    /// Contains a collection of timestamps for the processed document.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false), Description("Contains a collection of timestamps for the processed document."), Category("XAdESSigner")]
    public TimestampInfoList Timestamps {
      get {
        try {
          // Read from the core's GetActiveTimestamps and wrapped with true.
          Core.TimestampInfoCollection tmp = obj.GetActiveTimestamps();
          if (tmp == null)
            return null;
          return new TimestampInfoList(tmp, true, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The TLS client certificate chain.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Description("The TLS client certificate chain."), Category("XAdESSigner")]
    public CertificateList TLSClientChain {
      get {
        try {
          // Settable TLS client chain, backed by the core's GetTlsClientChain and
          // SetTlsClientChain.
          Core.CertificateList2 tmp = obj.GetTlsClientChain();
          if (tmp == null)
            return null;
          return new CertificateList(tmp, false, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetTlsClientChain(value != null ? ((Core.CertificateList2) value.GetUnderlyingObject()) : null);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The TLS server's certificate chain.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false), Description("The TLS server's certificate chain."), Category("XAdESSigner")]
    public CertificateList TLSServerChain {
      get {
        try {
          // Read from the core's GetValidationCertificates and wrapped with true; there is no
          // setter.
          Core.CertificateList2 tmp = obj.GetValidationCertificates();
          if (tmp == null)
            return null;
          return new CertificateList(tmp, true, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Manages TLS layer settings.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), Description("Manages TLS layer settings."), Category("XAdESSigner"), ReadOnly(true)]
    public TLSSettings TLSSettings {
      get {
        try {
          // Built from the core's GetValidatorSettings and wrapped in a new TLSSettings on every
          // read.
          Core.TlsSettingsData tmp = obj.GetValidatorSettings();
          if (tmp == null)
            return null;
          return new TLSSettings(tmp);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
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
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false), Description("A list of trusted certificates for chain validation."), Category("XAdESSigner")]
    public CertificateList TrustedCertificates {
      get {
        try {
          // Settable trust list, following the same unwrap-and-cast rules as BlockedCertificates.
          Core.CertificateList2 tmp = obj.GetTrustedCertificates();
          if (tmp == null)
            return null;
          return new CertificateList(tmp, false, 0);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
      set {
        try {
          obj.SetTrustedCertificates(value != null ? ((Core.CertificateList2) value.GetUnderlyingObject()) : null);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Specifies whether component should validate any present signatures when the document is opened.
    /// </summary>
    [DefaultValue(false), Browsable(true), Description("Specifies whether component should validate any present signatures when the document is opened."), Category("XAdESSigner")]
    public bool AutoValidateSignatures {
      get {
        try {
          // Stored in the core's IsClosing pair, which the constructor seeds with false.
          return obj.GetIsClosing();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetIsClosing(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Specifies whether the component should attempt to validate chain trust via a known Trusted List.
    /// </summary>
    [Browsable(true), Description("Specifies whether the component should attempt to validate chain trust via a known Trusted List."), Category("XAdESSigner"), DefaultValue(false)]
    public bool CheckTrustedLists {
      get {
        try {
          // Stored in the core's TrustedListCheck pair, seeded with false.
          return obj.GetTrustedListCheck();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetTrustedListCheck(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Use this property to pass the external data to component in the byte array form.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Use this property to pass the external data to component in the byte array form."), Category("XAdESSigner")]
    public byte[] DataBytes {
      get {
        try {
          // The getter returns whatever array the core returns; this class makes no copy on the
          // way out.
          return obj.GetDataBytes();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          // The setter stores a clone, so later changes to the caller's array do not reach the
          // core. Null is passed through, and an empty array gives an empty clone.
          obj.SetDataBytes(value != null ? (byte[]) value.Clone() : null);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// A file containing the external data covered by a detached signature.
    /// </summary>
    [DefaultValue(""), Browsable(true), Description("A file containing the external data covered by a detached signature."), Category("XAdESSigner")]
    public string DataFile {
      get {
        try {
          // Stored in the core's DataFileName pair, which starts as "".
          return obj.GetDataFileName();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetDataFileName(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Standalone data covered by the signature.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Standalone data covered by the signature."), Category("XAdESSigner"), DefaultValue(null)]
    public System.IO.Stream DataStream {
      get {
        try {
          // The stream object is passed through both ways without wrapping, so the caller keeps
          // ownership of it.
          return obj.GetDataStream();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetDataStream(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Specifies the external data type.
    /// </summary>
    [Browsable(true), Description("Specifies the external data type."), Category("XAdESSigner"), DefaultValue(XAdESSignerDataTypes.cxdtXML)]
    public XAdESSignerDataTypes DataType {
      get {
        try {
          // Casts the stored int straight to the enum, so a core value that no member declares is
          // still returned without error.
          return (XAdESSignerDataTypes) obj.GetDataTypeCode();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          // The enum is sent as its int value, with no range check in this class.
          obj.SetDataTypeCode((int) value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Specifies a detached data resource URI.
    /// </summary>
    [Browsable(true), Description("Specifies a detached data resource URI."), Category("XAdESSigner"), DefaultValue("")]
    public string DataURI {
      get {
        try {
          // Stored in the core's DetachedResourceUri pair, seeded with "".
          return obj.GetDetachedResourceUri();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetDetachedResourceUri(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Specifies XML encoding.
    /// </summary>
    [Browsable(true), Description("Specifies XML encoding."), Category("XAdESSigner"), DefaultValue("")]
    public string Encoding {
      get {
        try {
          // Stored in the core's ElementPrefix pair, which the constructor seeds with "".
          return obj.GetElementPrefix();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetElementPrefix(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Reserved.
    /// </summary>
    [Browsable(true), Description("Reserved."), Category("XAdESSigner"), DefaultValue(false)]
    public bool FIPSMode {
      get {
        try {
          // Stored in the core's Dirty pair, seeded with false.
          return obj.GetDirty();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetDirty(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Makes the component tolerant to chain validation errors.
    /// </summary>
    [DefaultValue(false), Browsable(true), Description("Makes the component tolerant to chain validation errors."), Category("XAdESSigner")]
    public bool IgnoreChainValidationErrors {
      get {
        try {
          // Stored in the core's IgnoreValidationErrors pair, seeded with false.
          return obj.GetIgnoreValidationErrors();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetIgnoreValidationErrors(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Use this property to pass the input to component in byte array form.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Use this property to pass the input to component in byte array form."), Category("XAdESSigner")]
    public byte[] InputBytes {
      get {
        try {
          // Stored in the core's RawCertificate pair; the getter returns the core's array as it
          // is.
          return obj.GetRawCertificate();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          // Cloned on the way in, just like DataBytes, so the caller may reuse its buffer
          // afterwards.
          obj.SetRawCertificate(value != null ? (byte[]) value.Clone() : null);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// The XML document to sign.
    /// </summary>
    [DefaultValue(""), Browsable(true), Description("The XML document to sign."), Category("XAdESSigner")]
    public string InputFile {
      get {
        try {
          // Stored in the core's ServerAddress pair, seeded with "".
          return obj.GetServerAddress();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetServerAddress(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// A stream containing the document to sign.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("A stream containing the document to sign."), Category("XAdESSigner"), DefaultValue(null)]
    public System.IO.Stream InputStream {
      get {
        try {
          // Stored in the core's CertificateStream pair; the stream object is passed through as it
          // is.
          return obj.GetCertificateStream();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetCertificateStream(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Switches the component to offline mode.
    /// </summary>
    [Browsable(true), Description("Switches the component to offline mode."), Category("XAdESSigner"), DefaultValue(false)]
    public bool OfflineMode {
      get {
        try {
          // Stored in the core's AllowIncompleteChain pair, seeded with false.
          return obj.GetAllowIncompleteChain();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetAllowIncompleteChain(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Use this property to read the output the component object has produced.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Use this property to read the output the component object has produced."), Category("XAdESSigner"), ReadOnly(true)]
    public byte[] OutputBytes {
      get {
        try {
          // Getter only, read from the core's GetSigningData; it is returned without a copy.
          return obj.GetSigningData();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Specifies the file where the signed document will be saved.
    /// </summary>
    [DefaultValue(""), Browsable(true), Description("Specifies the file where the signed document will be saved."), Category("XAdESSigner")]
    public string OutputFile {
      get {
        try {
          // Stored in the core's ProxyHost pair, seeded with "".
          return obj.GetProxyHost();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetProxyHost(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// The stream where the signed document is saved.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("The stream where the signed document is saved."), Category("XAdESSigner"), DefaultValue(null)]
    public System.IO.Stream OutputStream {
      get {
        try {
          // Stored in the core's InputStream pair; the stream is passed through unwrapped.
          return obj.GetInputStream();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetInputStream(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Specifies a pre-defined profile to apply when creating the signature.
    /// </summary>
    [Browsable(true), Description("Specifies a pre-defined profile to apply when creating the signature."), Category("XAdESSigner"), DefaultValue("")]
    public string Profile {
      get {
        try {
          // Stored in the core's CertificateFilter pair, seeded with "".
          return obj.GetCertificateFilter();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetCertificateFilter(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Specifies the kind(s) of revocation check to perform for all chain certificates.
    /// </summary>
    [DefaultValue(XAdESSignerRevocationChecks.crcAuto), Browsable(true), Description("Specifies the kind(s) of revocation check to perform for all chain certificates."), Category("XAdESSigner")]
    public XAdESSignerRevocationChecks RevocationCheck {
      get {
        try {
          // Stored in the core's RevocationCheckOption pair as an int; the constructor seeds it
          // with 1.
          return (XAdESSignerRevocationChecks) obj.GetRevocationCheckOption();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetRevocationCheckOption((int) value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// The address of the timestamping server.
    /// </summary>
    [Browsable(true), Description("The address of the timestamping server."), Category("XAdESSigner"), DefaultValue("")]
    public string TimestampServer {
      get {
        try {
          // Stored in the core's TimestampHashOid pair, seeded with "".
          return obj.GetTimestampHashOid();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetTimestampHashOid(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// The time point at which signature validity is to be established.
    /// </summary>
    [Browsable(true), Description("The time point at which signature validity is to be established."), Category("XAdESSigner"), DefaultValue("")]
    public string ValidationMoment {
      get {
        try {
          // Kept as text in the core's ValidationTime pair; this class does not parse it, and ""
          // is the seeded value.
          return obj.GetValidationTime();
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
      set {
        try {
          obj.SetValidationTime(value);
        }catch(Core.SecureBlackboxErrorBase e) {
          throw new SecureBlackboxXAdESSignerException(e);
        }
      }
    }

    /// <summary>
    /// Adds a new reference to binary data.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.AddDataReference(String,byte[])"]/*' />
    public int AddDataReference(string dataURI, byte[] data) {
      // Every operation begins with the same lazy check: the first call on an instance whose key
      // has not yet passed calls CheckRuntimeKey with the current rtk, and later calls skip it. An
      // exception from that check is not wrapped.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Returns the int that the core's AddDataReference returns; core errors become
        // SecureBlackboxXAdESSignerException.
        return obj.AddDataReference(dataURI, data);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Associates a prefix with a namespace URI. This namespace will be added to the signature as necessary.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.AddKnownNamespace(String,String)"]/*' />
    public void AddKnownNamespace(string prefix, string URI) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Forwards the prefix and URI to the core as given; this class does no validation or
        // duplicate checking.
        obj.AddKnownNamespace(prefix, URI);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Adds a new reference to the document.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.AddReference(String,String,Boolean)"]/*' />
    public int AddReference(string targetXmlElement, string customId, bool autoGenerateId) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Passes the target element, custom id and auto-id flag through, and returns the core's
        // int result.
        return obj.AddReference(targetXmlElement, customId, autoGenerateId);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Closes the opened document.
    /// Close flushes an output document to the output stream or file. If SaveChanges is set to True, the changes made in course of the validation routine are written to the document.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.Close(Boolean)"]/*' />
    public void Close(bool saveChanges) {
      // The synchronous version ignores asyncMethodName, so it can run even while CloseAsync or
      // another async operation is in progress.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        obj.Close(saveChanges);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    public Task CloseAsync(bool saveChanges) {
      // The key check and the busy check run on the caller's thread before any task starts, so
      // both failures throw directly rather than faulting a task.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      // Allows one Task-based operation per instance. For example, calling CloseAsync while
      // SignAsync is still running throws InvalidOperationException naming SignAsync; once
      // SignAsync's finally has run, the name is "" again and the call proceeds.
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      // Set before StartNew so that a second call made right after this one already sees the
      // instance as busy.
      asyncMethodName = "CloseAsync";
      // Core errors are caught inside the task. With a Completed handler attached the returned
      // Task completes successfully, and failures show up only as ErrorCode and Description in
      // the Completed event args; without one the Task faults.
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        try {
          // Task.Factory.StartNew with no scheduler runs on TaskScheduler.Current, which is the
          // thread pool unless the caller is already inside a task with a custom scheduler.
          obj.Close(saveChanges); return;
        }catch(Core.SecureBlackboxErrorBase e) {
          if (CloseCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
          ex1 = e; return;
        }finally {
          // Cleared before CloseCompleted fires, so the handler may start another async operation
          // without hitting the busy check. It is also cleared when the catch rethrows, because
          // finally always runs.
          asyncMethodName = "";
          if (CloseCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            // Raised on the task's thread. ErrorCode and Description are filled only on failure;
            // if the handler itself throws, the task faults with that exception.
            CloseCompleted(this, e2);
          }
        }
      }
      );
    }
    /// <summary>
    /// Changes various options of the signer component.
    /// </summary>
    public string Config(string configurationString) {
      // Config also runs the lazy key check, even for the NodeID query that never reaches the
      // core.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      // An exact, case-sensitive match on "NodeID" is answered locally from NodeIdentity and
      // returns before the core sees the string; "nodeid" or "NodeID=1" go to the core.
      if (configurationString == "NodeID") {return NodeInfo.NodeIdentity.GetNodeId();}
      try {
        // Any other string is handed to the core's HandleConfig, and its return string is passed
        // back to the caller.
        return obj.HandleConfig(configurationString);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Performs the specified action.
    /// </summary>
    public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // The action id and parameters pass through unchanged, and the core's reply string is
        // returned.
        return obj.DoAction(actionID, actionParams);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }
    /// <summary>
    /// Retrieves the result of a remote signing operation.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.ExtractAsyncData(String)"]/*' />
    public string ExtractAsyncData(string asyncReply) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Forwards the reply text to the core and returns its extracted result.
        return obj.ExtractAsyncData(asyncReply);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Gets XML markup of the element contents.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.GetInnerXML(String)"]/*' />
    public string GetInnerXML(string XPath) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // The XPath is passed to the core as it is; this class neither checks nor caches it.
        return obj.GetInnerXML(XPath);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// On a core error with a GetInnerXMLCompleted handler attached, the task's result is null, not
    /// an exception; check the handler's args to tell a failure from a real null result. Without a
    /// handler the task faults.
    /// </summary>
    public Task<string> GetInnerXMLAsync(string XPath) {
      // Follows the same guard, task and completion pattern as CloseAsync, adding a string result.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "GetInnerXMLAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        // Starts as null and stays null when the core throws, which is the value the task returns
        // if a GetInnerXMLCompleted handler is attached.
        string gIX = null;
        try {
          gIX = obj.GetInnerXML(XPath);
        }catch(Core.SecureBlackboxErrorBase e) {
          // The error is recorded before the handler check, so finally can report it; with no
          // handler the rethrow faults the task after finally has cleared the busy flag.
          ex1 = e;
          if (GetInnerXMLCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
        }finally {
          asyncMethodName = "";
          if (GetInnerXMLCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            GetInnerXMLCompleted(this, e2);
          }
        }
        // Reached only when no exception left the try block, either because the core succeeded or
        // because a handler was attached.
        return gIX;
      }
      );
    }
    /// <summary>
    /// Gets XML markup of the element.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.GetOuterXML(String)"]/*' />
    public string GetOuterXML(string XPath) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Forwards the XPath to the core's GetOuterXML and returns its result.
        return obj.GetOuterXML(XPath);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Same contract as GetInnerXMLAsync. A failed call yields null, and the error is reported only
    /// through GetOuterXMLCompleted, when a handler is attached; without one the task faults.
    /// </summary>
    public Task<string> GetOuterXMLAsync(string XPath) {
      // Uses the same guard as every other *Async method, so it cannot overlap, say,
      // GetInnerXMLAsync on the same instance.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "GetOuterXMLAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        // Stays null when the core throws with a handler attached, as the summary above describes.
        string gOX = null;
        try {
          gOX = obj.GetOuterXML(XPath);
        }catch(Core.SecureBlackboxErrorBase e) {
          ex1 = e;
          if (GetOuterXMLCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
        }finally {
          // Cleared before GetOuterXMLCompleted runs, so the handler may start the next async
          // call.
          asyncMethodName = "";
          if (GetOuterXMLCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            GetOuterXMLCompleted(this, e2);
          }
        }
        return gOX;
      }
      );
    }

    /// <summary>
    /// Reads element's text.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.GetTextContent(String)"]/*' />
    public string GetTextContent(string XPath) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Forwards the XPath to the core's GetTextContent and returns its string.
        return obj.GetTextContent(XPath);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Same contract as GetInnerXMLAsync. A failed call yields null, and the error is reported only
    /// through GetTextContentCompleted, when a handler is attached; without one the task faults.
    /// </summary>
    public Task<string> GetTextContentAsync(string XPath) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "GetTextContentAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        // Null on a core error, and it is returned only when GetTextContentCompleted has a
        // handler; otherwise the task faults.
        string gTC = null;
        try {
          gTC = obj.GetTextContent(XPath);
        }catch(Core.SecureBlackboxErrorBase e) {
          ex1 = e;
          if (GetTextContentCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
        }finally {
          // Always reset in finally, so a failed call never leaves the instance marked as busy.
          asyncMethodName = "";
          if (GetTextContentCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            GetTextContentCompleted(this, e2);
          }
        }
        return gTC;
      }
      );
    }
    /// <summary>
    /// Opens the specified document.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.Open()"]/*' />
    public void Open() {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Opens the document described by the input properties; core failures become
        // SecureBlackboxXAdESSignerException.
        obj.Open();
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Task-based Open with the same busy guard. With an OpenCompleted handler attached, the task
    /// completes normally even when opening fails.
    /// </summary>
    public Task OpenAsync() {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "OpenAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        try {
          obj.Open(); return;
        }catch(Core.SecureBlackboxErrorBase e) {
          // Rethrows only when no OpenCompleted handler is attached at that moment; otherwise the
          // error is kept for the completion args.
          if (OpenCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
          ex1 = e; return;
        }finally {
          asyncMethodName = "";
          if (OpenCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            // Raised with empty error fields after a successful open, or with the core's code and
            // description after a failure.
            OpenCompleted(this, e2);
          }
        }
      }
      );
    }
    /// <summary>
    /// Reverts all component properties to their default values.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.Reset()"]/*' />
    public void Reset() {
      // Only the core's properties are reset; rtk, rtk_pass and asyncMethodName in this class are
      // left as they are.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        obj.Reset();
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }
    /// <summary>
    /// Validates a given signature.
    /// </summary>
    public void Revalidate(string sigLabel, bool detached) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Forwards the signature label and detached flag to the core's Revalidate.
        obj.Revalidate(sigLabel, detached);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// The task faults on a core error only when no RevalidateCompleted handler is attached;
    /// otherwise watch RevalidateCompleted for the outcome.
    /// </summary>
    public Task RevalidateAsync(string sigLabel, bool detached) {
      // Same guard and completion pattern as OpenAsync, but reporting through RevalidateCompleted.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "RevalidateAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        try {
          obj.Revalidate(sigLabel, detached); return;
        }catch(Core.SecureBlackboxErrorBase e) {
          if (RevalidateCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
          ex1 = e; return;
        }finally {
          // Cleared first so a RevalidateCompleted handler can call another *Async method.
          asyncMethodName = "";
          if (RevalidateCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            RevalidateCompleted(this, e2);
          }
        }
      }
      );
    }
    /// <summary>
    /// Reports the certificate revocation details collected for a specific entity.
    /// </summary>
    public void SelectInfo(string entityLabel, int infoType, bool clearSelection) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Forwards to the core's RunSelectInfo with the label, info type and clear flag unchanged.
        obj.RunSelectInfo(entityLabel, infoType, clearSelection);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Task-based SelectInfo. With a SelectInfoCompleted handler attached, failures are reported
    /// only through that event and the task completes normally.
    /// </summary>
    public Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "SelectInfoAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        try {
          obj.RunSelectInfo(entityLabel, infoType, clearSelection); return;
        }catch(Core.SecureBlackboxErrorBase e) {
          // Without a handler, the wrapped exception faults the task after finally has cleared the
          // busy flag.
          if (SelectInfoCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
          ex1 = e; return;
        }finally {
          asyncMethodName = "";
          if (SelectInfoCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            SelectInfoCompleted(this, e2);
          }
        }
      }
      );
    }
    /// <summary>
    /// Sets XML markup of the element contents.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.SetInnerXML(String,String)"]/*' />
    public void SetInnerXML(string XPath, string value) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Hands the XPath and the new markup to the core's SetInnerXML.
        obj.SetInnerXML(XPath, value);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Task-based SetInnerXML. With a SetInnerXMLCompleted handler attached the task does not fault
    /// on core errors, so the handler's args must be checked.
    /// </summary>
    public Task SetInnerXMLAsync(string XPath, string value) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "SetInnerXMLAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        try {
          obj.SetInnerXML(XPath, value); return;
        }catch(Core.SecureBlackboxErrorBase e) {
          if (SetInnerXMLCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
          ex1 = e; return;
        }finally {
          // Reset in finally whether the core succeeded, failed with a handler attached, or failed
          // and rethrew.
          asyncMethodName = "";
          if (SetInnerXMLCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            SetInnerXMLCompleted(this, e2);
          }
        }
      }
      );
    }

    /// <summary>
    /// Sets element's text.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.SetTextContent(String,String)"]/*' />
    public void SetTextContent(string XPath, string value) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Hands the XPath and the new text to the core's SetTextContent.
        obj.SetTextContent(XPath, value);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Task-based SetTextContent, with the same error routing through SetTextContentCompleted as
    /// the other *Async methods.
    /// </summary>
    public Task SetTextContentAsync(string XPath, string value) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "SetTextContentAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        try {
          obj.SetTextContent(XPath, value); return;
        }catch(Core.SecureBlackboxErrorBase e) {
          if (SetTextContentCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
          ex1 = e; return;
        }finally {
          // Cleared before the completion event, which lets its handler start another operation.
          asyncMethodName = "";
          if (SetTextContentCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            SetTextContentCompleted(this, e2);
          }
        }
      }
      );
    }
    /// <summary>
    /// Initiates local or remote signing of the input XML document.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.Sign()"]/*' />
    public void Sign() {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Runs the core's signing on the caller's thread. Events such as ExternalSign,
        // TimestampRequest or the TLS events fire from inside this call through the Fire methods.
        obj.Sign();
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// With a SignCompleted handler attached, the Task completes normally even if signing fails
    /// and the error is reported only through SignCompleted; without one the Task faults.
    /// </summary>
    public Task SignAsync() {
      // The same Fire-method callbacks run during signing here too, but on the task's thread, so
      // handlers must not assume the caller's thread.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "SignAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        try {
          obj.Sign(); return;
        }catch(Core.SecureBlackboxErrorBase e) {
          if (SignCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
          ex1 = e; return;
        }finally {
          // Cleared before SignCompleted fires, so its handler can call SignAsync again on the
          // same instance.
          asyncMethodName = "";
          if (SignCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            SignCompleted(this, e2);
          }
        }
      }
      );
    }
    /// <summary>
    /// Initiates signing operation.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.SignAsyncBegin()"]/*' />
    public string SignAsyncBegin() {
      // Returns the core's string from SignAsyncBegin. Despite the name, this and SignAsyncEnd are
      // synchronous calls and do not use the asyncMethodName guard.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        return obj.SignAsyncBegin();
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }
    /// <summary>
    /// Completes a remote signing operation.
    /// </summary>
    /// <include file='Examples.xml' path='examples/method[@name="XAdESSigner.SignAsyncEnd(String)"]/*' />
    public void SignAsyncEnd(string asyncReply) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Forwards the reply text to the core's SignAsyncEnd; nothing is returned, and failures
        // throw SecureBlackboxXAdESSignerException.
        obj.SignAsyncEnd(asyncReply);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }
    /// <summary>
    /// Signs the input XML document externally.
    /// </summary>
    public void SignExternal() {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Forwards to the core's SignExternal; while it runs, OnExternalSign is where a handler
        // supplies the signed data.
        obj.SignExternal();
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// Task-based SignExternal with the shared busy guard. FireExternalSign is then raised on the
    /// task's thread.
    /// </summary>
    public Task SignExternalAsync() {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "SignExternalAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        try {
          obj.SignExternal(); return;
        }catch(Core.SecureBlackboxErrorBase e) {
          // Rethrows only when no SignExternalCompleted handler is attached; otherwise the failure
          // reaches that handler's args.
          if (SignExternalCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
          ex1 = e; return;
        }finally {
          asyncMethodName = "";
          if (SignExternalCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            SignExternalCompleted(this, e2);
          }
        }
      }
      );
    }

    /// <summary>
    /// Creates a new signature timestamp.
    /// </summary>
    public void Timestamp(string sigLabel, int timestampType) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Forwards the signature label and the timestamp type as an int, without checking the
        // range here.
        obj.Timestamp(sigLabel, timestampType);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// The task faults on a core error only when no TimestampCompleted handler is attached;
    /// otherwise check TimestampCompleted for the result.
    /// </summary>
    public Task TimestampAsync(string sigLabel, int timestampType) {
      // Same guard and reporting pattern as the other *Async methods, through TimestampCompleted.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "TimestampAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        try {
          obj.Timestamp(sigLabel, timestampType); return;
        }catch(Core.SecureBlackboxErrorBase e) {
          if (TimestampCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
          ex1 = e; return;
        }finally {
          // Always reset in finally, so a timestamp failure does not block later async calls.
          asyncMethodName = "";
          if (TimestampCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            TimestampCompleted(this, e2);
          }
        }
      }
      );
    }
    /// <summary>
    /// Upgrades an existing signature or adds a new signature to an upgraded signature.
    /// </summary>
    public void Upgrade(string sigLabel, int upgradeKind) {
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      try {
        // Forwards to the core's Upgrade4 with the label and the upgrade kind as an int.
        obj.Upgrade4(sigLabel, upgradeKind);
      }catch (Core.SecureBlackboxErrorBase e) {
        throw new SecureBlackboxXAdESSignerException(e);
      }
    }

    /// <summary>
    /// The task faults on a core error only when no UpgradeCompleted handler is attached;
    /// otherwise check UpgradeCompleted for the result.
    /// </summary>
    public Task UpgradeAsync(string sigLabel, int upgradeKind) {
      // Task-based Upgrade that also calls Upgrade4, reporting through UpgradeCompleted when a
      // handler is attached.
      if (!rtk_pass) { Core.RuntimeKeyStore.CheckRuntimeKey(782,typeof(XAdESSigner),rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "UpgradeAsync";
      return Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex1 = null;
        try {
          obj.Upgrade4(sigLabel, upgradeKind); return;
        }catch(Core.SecureBlackboxErrorBase e) {
          if (UpgradeCompleted == null) throw new SecureBlackboxXAdESSignerException(e);
          ex1 = e; return;
        }finally {
          // Cleared before UpgradeCompleted runs, just as in the other async methods.
          asyncMethodName = "";
          if (UpgradeCompleted != null) {
            XAdESSignerAsyncCompletedEventArgs e2 = new XAdESSignerAsyncCompletedEventArgs();
            if (ex1 != null) {
              e2._ErrorCode = ex1.GetErrorCode();
              e2._Description = ex1.GetDescription();
            }
            
            UpgradeCompleted(this, e2);
          }
        }
      }
      );
    }
    /// <summary>
    /// Nested delegate types, one for each public event, all taking the sender and a typed args
    /// object; the Fire methods always pass this instance as the sender.
    /// </summary>
    public delegate void OnChainElementDownloadHandler(object sender, XAdESSignerChainElementDownloadEventArgs e);
    public delegate void OnChainElementNeededHandler(object sender, XAdESSignerChainElementNeededEventArgs e);
    public delegate void OnChainElementStoreHandler(object sender, XAdESSignerChainElementStoreEventArgs e);
    public delegate void OnChainValidatedHandler(object sender, XAdESSignerChainValidatedEventArgs e);
    public delegate void OnChainValidationProgressHandler(object sender, XAdESSignerChainValidationProgressEventArgs e);
    /// <summary>
    /// Every *Completed delegate shares XAdESSignerAsyncCompletedEventArgs, whose ErrorCode and
    /// Description stay unset on success and hold the core's code and description on failure.
    /// </summary>
    public delegate void OnCloseCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnDocumentLoadedHandler(object sender, XAdESSignerDocumentLoadedEventArgs e);
    public delegate void OnErrorHandler(object sender, XAdESSignerErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, XAdESSignerExternalSignEventArgs e);
    public delegate void OnFormatElementHandler(object sender, XAdESSignerFormatElementEventArgs e);
    public delegate void OnFormatTextHandler(object sender, XAdESSignerFormatTextEventArgs e);
    public delegate void OnGetInnerXMLCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnGetOuterXMLCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnGetTextContentCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnNotificationHandler(object sender, XAdESSignerNotificationEventArgs e);
    public delegate void OnOpenCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnReferenceValidatedHandler(object sender, XAdESSignerReferenceValidatedEventArgs e);
    public delegate void OnResolveReferenceHandler(object sender, XAdESSignerResolveReferenceEventArgs e);
    public delegate void OnRevalidateCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnSelectInfoCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnSetInnerXMLCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnSetTextContentCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnSignCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnSignExternalCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnSignatureFoundHandler(object sender, XAdESSignerSignatureFoundEventArgs e);
    public delegate void OnSignatureValidatedHandler(object sender, XAdESSignerSignatureValidatedEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, XAdESSignerSupercoreInterceptEventArgs e);
    public delegate void OnTLSCertNeededHandler(object sender, XAdESSignerTLSCertNeededEventArgs e);
    public delegate void OnTLSCertValidateHandler(object sender, XAdESSignerTLSCertValidateEventArgs e);
    public delegate void OnTLSEstablishedHandler(object sender, XAdESSignerTLSEstablishedEventArgs e);
    public delegate void OnTLSHandshakeHandler(object sender, XAdESSignerTLSHandshakeEventArgs e);
    public delegate void OnTLSShutdownHandler(object sender, XAdESSignerTLSShutdownEventArgs e);
    public delegate void OnTimestampCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
    public delegate void OnTimestampFoundHandler(object sender, XAdESSignerTimestampFoundEventArgs e);
    public delegate void OnTimestampRequestHandler(object sender, XAdESSignerTimestampRequestEventArgs e);
    public delegate void OnTimestampValidatedHandler(object sender, XAdESSignerTimestampValidatedEventArgs e);
    public delegate void OnUpgradeCompletedHandler(object sender, XAdESSignerAsyncCompletedEventArgs e);
  }
}
