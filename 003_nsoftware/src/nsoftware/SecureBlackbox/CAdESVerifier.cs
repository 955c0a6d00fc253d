/*
 * Exposes a CAdES signature verifier as a component by wrapping one CadesVerifier held in obj.
 * Most properties forward to a getter or setter on obj. They turn SecureBlackboxErrorBase into
 * public exception types and wrap internal list types in new public collection objects on each
 * read. Calls flow the other way through the Fire methods, which pass values into event handlers,
 * shield the caller from handler exceptions, and copy single-element array flags back out. Each
 * public method first runs a key check once through RuntimeKeyStore and then delegates to obj. The
 * Async variants allow one pending operation per instance and report through their Completed
 * events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;

using System.CodeDom.Compiler;
using System.Threading.Tasks;
using nsoftware.SecureBlackbox;


using Core;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Passes itself to the CadesVerifier it creates, which is how the Fire methods and the event
  /// interfaces listed here are exposed to that object. IContainer.Add accepts only an IComponent,
  /// so a designer container receives a ContainerHandle wrapping this object rather than the object
  /// itself.
  /// </summary>
  public class CAdESVerifier : IDisposable, IChainValidationEvents, ILoadedSignatureEvents, ISignatureValidationEvents2, ISupercoreEvents {
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    /// <summary>
    /// The wrapped verifier that holds nearly all state; assigned only in the constructor, and the
    /// properties below are thin pass-throughs to its members.
    /// </summary>
    private CadesVerifier obj;
    /// <summary>
    /// Created fresh for each instance and handed to the CadesVerifier constructor; this class
    /// never locks on it itself.
    /// </summary>
    private Object syncObj;
    static private Object GetHttpContextBase() {
      return null;
    }

    static private Object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    // default constructor
    public CAdESVerifier() : this(null, null) {
    }

    /// <summary>
    /// Every public constructor funnels into the (container, rtk) overload, passing null for
    /// whichever argument it lacks.
    /// </summary>
    public CAdESVerifier(string rtk) : this(null, rtk) {
    }

    // constructor with a ComponentModel.IContainer instance
    public CAdESVerifier(System.ComponentModel.IContainer container) : this(container, null) {
    }

    /// <summary>
    /// Name of the async method now running, or empty when none is running. Each XxxAsync method
    /// refuses to start while it is non-empty and clears it in its task's finally block. The field
    /// is per instance, so separate verifier objects can run async calls at the same time.
    /// </summary>
    private string asyncMethodName = "";
    /// <summary>
    /// Registers a handle with the container first, so a designer container disposes this object
    /// together with its other components.
    /// </summary>
    public CAdESVerifier(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) container.Add(new ContainerHandle(this));
      // Runs before the try block, so an exception from this call leaves the constructor directly
      // and none of the defaults below are applied.
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
      try {
        // syncObj has to exist before the CadesVerifier is built, because it is handed to that
        // constructor together with this.
        syncObj = new Object();
        obj = new CadesVerifier(this, syncObj);

        // These defaults match the DefaultValue attributes on the matching properties. For
        // example, SetIsClosing(true) backs AutoValidateSignatures, whose default is true, and
        // SetServerAddress("") backs InputFile, whose default is "". A designer therefore sees a
        // fresh instance as unchanged and writes none of these values to its generated code.
        obj.SetIsClosing(true);
        obj.SetTrustedListCheck(false);
        obj.SetDataFileName("");
        obj.SetDetached(false);
        obj.SetExtractContent(false);
        obj.SetDirty(false);
        obj.SetIgnoreValidationErrors(false);
        obj.SetServerAddress("");
        obj.SetAllowIncompleteChain(false);
        obj.SetProxyHost("");
        obj.SetCertificateFilter("");
        // RevocationCheck reads this option back through a cast to CAdESVerifierRevocationChecks,
        // so this value is what that property returns on a fresh instance.
        obj.SetRevocationCheckOption(1);
        obj.SetValidationTime("");
      } catch (SecureBlackboxErrorBase) {
      }
    // A SecureBlackboxErrorBase raised while building obj or applying defaults is swallowed by the
    // catch above, so execution reaches this gate either way. When FeatureFlags.IsSupported() is
    // true, rtk_pass is set without any key check. In that case the rtk argument is neither
    // checked nor stored.
    if (FeatureFlags.IsSupported()) {
      rtk_pass = true;
      return;
    };
    // An empty string is not null and still takes this branch. rtk is stored before
    // CheckRuntimeKey runs, and rtk_pass and SetRtk are reached only if the check returns
    // normally. When neither branch returns, rtk_pass stays false and the first public method call
    // runs the check instead. For example, the parameterless constructor leaves rtk null, and the
    // first Open() call checks it.
    if (rtk != null) {
      this.rtk = rtk;
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
      Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      return;
    };
  }

    /// <summary>
    /// Called from Dispose(bool) only when disposing is true. Disposes lob, if one is held, and
    /// clears that field, then disposes obj if it was created.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      if (obj != null) obj.Dispose();
    }
    //instance vars
    private string rtk;
    /// <summary>
    /// Becomes true after a key check returns normally, or at construction when
    /// FeatureFlags.IsSupported() is true, and nothing here resets it. Setting RuntimeLicense later
    /// does not change this flag, so a key assigned after a successful check is never checked.
    /// </summary>
    private bool rtk_pass;
    private System.ComponentModel.License lob;

    [Browsable(false)]
    [Category("CAdESVerifier")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        // A cached non-empty rtk is returned straight away, without asking RuntimeKeyStore.
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        // The lookup result is stored in rtk, so once a non-empty key is found, later reads take
        // the early return above. Any exception from the lookup is swallowed. keyFlags is filled
        // by reference but not used afterwards.
        try {
          int keyFlags = 0;
          rtk = RuntimeKeyStore.GetRuntimeKey(282, typeof(CAdESVerifier), ref keyFlags);
        } catch (System.Exception) {
        }
        // Only a non-empty key is pushed to Neo.NeoOuterLayerEndpoint, so an empty or null lookup
        // result makes no call to the endpoint.
        if (!string.IsNullOrEmpty(rtk))
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        // Null becomes an empty string, so callers never receive null; an empty rtk is returned as
        // is.
        if (rtk != null) return rtk;
        return "";
      }
      set {
        // The literal "-" clears the stored key and sends an empty key to the endpoint, so the
        // next read looks the key up again. Null and empty values are ignored entirely, so
        // assigning "" changes nothing. Any other value replaces rtk and is pushed to the endpoint
        // without running CheckRuntimeKey.
        if (value == "-") {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
          return;
        }
        if (value != null && value.Length > 0) {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }

    /// <summary>
    /// Standard dispose pattern: cleanup runs only when disposing is true. This class declares no
    /// finalizer, so a false argument can come only from a derived class.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        this.MyDispose();
      }
    }

    public void Dispose() {
      this.Dispose(true);
      // Tells the runtime that a finalizer, if a derived class adds one, need not run after
      // explicit disposal.
      GC.SuppressFinalize(this);
    }

    /* events */

    public delegate void OnSupercoreInterceptHandler(object sender, CAdESVerifierSupercoreInterceptEventArgs e);
    /// <summary>
    /// Raised through FireSupercoreIntercept, which hands the handler the operation id, the id
    /// string and the supplied object.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    public delegate void OnChainElementDownloadHandler(object sender, CAdESVerifierChainElementDownloadEventArgs e);
    [Description("Fires when there is a need to download a chain element from an online source.")]
    public event OnChainElementDownloadHandler OnChainElementDownload;

    public delegate void OnChainElementNeededHandler(object sender, CAdESVerifierChainElementNeededEventArgs e);
    [Description("Fires when an element required to validate the chain was not located.")]
    public event OnChainElementNeededHandler OnChainElementNeeded;

    public delegate void OnChainValidatedHandler(object sender, CAdESVerifierChainValidatedEventArgs e);
    [Description("Reports the completion of a certificate chain validation.")]
    public event OnChainValidatedHandler OnChainValidated;

    public delegate void OnChainValidationProgressHandler(object sender, CAdESVerifierChainValidationProgressEventArgs e);
    [Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
    public event OnChainValidationProgressHandler OnChainValidationProgress;

    public delegate void OnErrorHandler(object sender, CAdESVerifierErrorEventArgs e);
    [Description("Information about errors during CAdES verification.")]
    public event OnErrorHandler OnError;

    public delegate void OnLoadedHandler(object sender, CAdESVerifierLoadedEventArgs e);
    [Description("This event is fired when the CAdES signature has been loaded into memory.")]
    public event OnLoadedHandler OnLoaded;

    public delegate void OnNotificationHandler(object sender, CAdESVerifierNotificationEventArgs e);
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    public delegate void OnSignatureFoundHandler(object sender, CAdESVerifierSignatureFoundEventArgs e);
    [Description("Signifies the start of signature validation.")]
    public event OnSignatureFoundHandler OnSignatureFound;

    public delegate void OnSignatureValidatedHandler(object sender, CAdESVerifierSignatureValidatedEventArgs e);
    [Description("Marks the completion of the signature validation routine.")]
    public event OnSignatureValidatedHandler OnSignatureValidated;

    public delegate void OnTimestampFoundHandler(object sender, CAdESVerifierTimestampFoundEventArgs e);
    [Description("Signifies the start of a timestamp validation routine.")]
    public event OnTimestampFoundHandler OnTimestampFound;

    public delegate void OnTimestampValidatedHandler(object sender, CAdESVerifierTimestampValidatedEventArgs e);
    [Description("Reports the completion of the timestamp validation routine.")]
    public event OnTimestampValidatedHandler OnTimestampValidated;

    public delegate void OnTLSCertNeededHandler(object sender, CAdESVerifierTLSCertNeededEventArgs e);
    [Description("Fires when a remote TLS party requests a client certificate.")]
    public event OnTLSCertNeededHandler OnTLSCertNeeded;

    public delegate void OnTLSCertValidateHandler(object sender, CAdESVerifierTLSCertValidateEventArgs e);
    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;

    public delegate void OnTLSEstablishedHandler(object sender, CAdESVerifierTLSEstablishedEventArgs e);
    [Description("Fires when a TLS handshake with Host successfully completes.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    public delegate void OnTLSHandshakeHandler(object sender, CAdESVerifierTLSHandshakeEventArgs e);
    [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
    public event OnTLSHandshakeHandler OnTLSHandshake;

    public delegate void OnTLSShutdownHandler(object sender, CAdESVerifierTLSShutdownEventArgs e);
    [Description("Reports the graceful closure of a TLS connection.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

    /// <summary>
    /// Raised from CloseAsync's task. Attaching a handler changes how that task reports a
    /// SecureBlackboxErrorBase: the error goes into the event args instead of faulting the Task.
    /// </summary>
    public delegate void OnCloseCompletedHandler(Object sender, CAdESVerifierAsyncCompletedEventArgs e);
    public event OnCloseCompletedHandler CloseCompleted;

    public delegate void OnOpenCompletedHandler(Object sender, CAdESVerifierAsyncCompletedEventArgs e);
    public event OnOpenCompletedHandler OpenCompleted;

    public delegate void OnRevalidateCompletedHandler(Object sender, CAdESVerifierAsyncCompletedEventArgs e);
    public event OnRevalidateCompletedHandler RevalidateCompleted;

    public delegate void OnSelectInfoCompletedHandler(Object sender, CAdESVerifierAsyncCompletedEventArgs e);
    public event OnSelectInfoCompletedHandler SelectInfoCompleted;

    public delegate void OnUnsignCompletedHandler(Object sender, CAdESVerifierAsyncCompletedEventArgs e);
    public event OnUnsignCompletedHandler UnsignCompleted;

    public delegate void OnVerifyCompletedHandler(Object sender, CAdESVerifierAsyncCompletedEventArgs e);
    public event OnVerifyCompletedHandler VerifyCompleted;
    /// <summary>
    /// Forwards to obj's context accessors; this class never locks on the value itself.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Object SyncRoot {
      get { return obj.GetContext(); }
      set { obj.SetContext(value); }
    }

    /// <summary>
    /// Each Fire method below follows the same shape. With no handler attached, it returns at once
    /// and leaves any in/out arrays untouched. Otherwise it fills a fresh args object and invokes
    /// the handler. Any exception from the handler is converted into a SecureBlackboxErrorBase with
    /// code -1, reported through OnError and stored on obj with SetError, so it does not propagate
    /// out of the Fire call.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        CAdESVerifierSupercoreInterceptEventArgs e = new CAdESVerifierSupercoreInterceptEventArgs();
        // Every Fire method takes Charset for its args from obj.GetName().
        e.Charset = obj.GetName();
        // sbbObj is assigned by reference, so the handler receives the same object instance the
        // caller supplied.
        e._opId = opId;e._id = id;e._obj = sbbObj;
        try {
          OnSupercoreIntercept(this, e);
        } catch (System.Exception __ex) {
          // The handler's exception is passed along with code -1, and its message is appended to a
          // fixed prefix naming the event. For example, a handler throwing "boom" yields "An
          // unhandled error occurred in the SupercoreIntercept event handler: boom".
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + __ex.Message);
          if (OnError != null) {
            // OnError is called directly with a fresh args object that carries only the code and
            // description; its Charset is not set.
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          // SetError runs after the Error event, and runs even when no OnError handler is
          // attached, so obj records the failure in both cases.
          obj.SetError(__spEx);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
      if (OnChainElementDownload != null) {
        CAdESVerifierChainElementDownloadEventArgs e = new CAdESVerifierChainElementDownloadEventArgs();
        e.Charset = obj.GetName();
        e._Kind = kind;e._CertRDN = certRDN;e._CACertRDN = CACertRDN;e._Location = location;e._Action = action[0];
        try {
          OnChainElementDownload(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        // The write-back runs after the catch, so even when the handler throws, the caller
        // receives whatever value e held at that point.
        action[0] = e._Action;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
      if (OnChainElementNeeded != null) {
        CAdESVerifierChainElementNeededEventArgs e = new CAdESVerifierChainElementNeededEventArgs();
        e.Charset = obj.GetName();
        e._Kind = kind;e._CertRDN = certRDN;e._CACertRDN = CACertRDN;
        try {
          OnChainElementNeeded(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel) {
      if (OnChainValidated != null) {
        CAdESVerifierChainValidatedEventArgs e = new CAdESVerifierChainValidatedEventArgs();
        e.Charset = obj.GetName();
        e._Index = index;e._EntityLabel = entityLabel;e._SubjectRDN = subjectRDN;e._ValidationResult = validationResult;e._ValidationDetails = validationDetails;e._Cancel = cancel[0];
        try {
          OnChainValidated(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        // Written back whether or not the handler threw, and only when a handler was attached.
        cancel[0] = e._Cancel;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
      if (OnChainValidationProgress != null) {
        CAdESVerifierChainValidationProgressEventArgs e = new CAdESVerifierChainValidationProgressEventArgs();
        e.Charset = obj.GetName();
        e._EventKind = eventKind;e._CertRDN = certRDN;e._CACertRDN = CACertRDN;e._Action = action[0];
        try {
          OnChainValidationProgress(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        action[0] = e._Action;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        CAdESVerifierErrorEventArgs e = new CAdESVerifierErrorEventArgs();
        e.Charset = obj.GetName();
        e._ErrorCode = errorCode;e._Description = description;
        try {
          OnError(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the Error event handler: " + __ex.Message);
          obj.SetError(__spEx);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLoaded(bool[] cancel) {
      if (OnLoaded != null) {
        CAdESVerifierLoadedEventArgs e = new CAdESVerifierLoadedEventArgs();
        e.Charset = obj.GetName();
        e._Cancel = cancel[0];
        try {
          OnLoaded(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the Loaded event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        cancel[0] = e._Cancel;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        CAdESVerifierNotificationEventArgs e = new CAdESVerifierNotificationEventArgs();
        e.Charset = obj.GetName();
        e._EventID = eventID;e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the Notification event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
      if (OnSignatureFound != null) {
        CAdESVerifierSignatureFoundEventArgs e = new CAdESVerifierSignatureFoundEventArgs();
        e.Charset = obj.GetName();
        e._Index = index;e._EntityLabel = entityLabel;e._IssuerRDN = issuerRDN;e._SerialNumber = serialNumber;e._SubjectKeyID = subjectKeyID;e._CertFound = certFound;e._ValidateSignature = validateSignature[0];e._ValidateChain = validateChain[0];
        try {
          OnSignatureFound(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        // Both flags are written back even if the handler threw, using whatever values the args
        // held at that point.
        validateSignature[0] = e._ValidateSignature;
        validateChain[0] = e._ValidateChain;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel) {
      if (OnSignatureValidated != null) {
        CAdESVerifierSignatureValidatedEventArgs e = new CAdESVerifierSignatureValidatedEventArgs();
        e.Charset = obj.GetName();
        e._Index = index;e._EntityLabel = entityLabel;e._IssuerRDN = issuerRDN;e._SerialNumber = serialNumber;e._SubjectKeyID = subjectKeyID;e._ValidationResult = validationResult;e._Cancel = cancel[0];
        try {
          OnSignatureValidated(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        cancel[0] = e._Cancel;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
      if (OnTimestampFound != null) {
        CAdESVerifierTimestampFoundEventArgs e = new CAdESVerifierTimestampFoundEventArgs();
        e.Charset = obj.GetName();
        e._Index = index;e._EntityLabel = entityLabel;e._IssuerRDN = issuerRDN;e._SerialNumber = serialNumber;e._SubjectKeyID = subjectKeyID;e._CertFound = certFound;e._ValidateTimestamp = validateTimestamp[0];e._ValidateChain = validateChain[0];
        try {
          OnTimestampFound(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        validateTimestamp[0] = e._ValidateTimestamp;
        validateChain[0] = e._ValidateChain;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel) {
      if (OnTimestampValidated != null) {
        CAdESVerifierTimestampValidatedEventArgs e = new CAdESVerifierTimestampValidatedEventArgs();
        e.Charset = obj.GetName();
        e._Index = index;e._EntityLabel = entityLabel;e._IssuerRDN = issuerRDN;e._SerialNumber = serialNumber;e._SubjectKeyID = subjectKeyID;e._Time = time;e._ValidationResult = validationResult;e._ChainValidationResult = chainValidationResult;e._ChainValidationDetails = chainValidationDetails;e._Cancel = cancel[0];
        try {
          OnTimestampValidated(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        cancel[0] = e._Cancel;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames) {
      if (OnTLSCertNeeded != null) {
        CAdESVerifierTLSCertNeededEventArgs e = new CAdESVerifierTLSCertNeededEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;e._CANames = CANames;
        try {
          OnTLSCertNeeded(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
      if (OnTLSCertValidate != null) {
        CAdESVerifierTLSCertValidateEventArgs e = new CAdESVerifierTLSCertValidateEventArgs();
        e.Charset = obj.GetName();
        e._ServerHost = serverHost;e._ServerIP = serverIP;e._Accept = accept[0];
        try {
          OnTLSCertValidate(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        accept[0] = e._Accept;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
      if (OnTLSEstablished != null) {
        CAdESVerifierTLSEstablishedEventArgs e = new CAdESVerifierTLSEstablishedEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;e._Version = version;e._Ciphersuite = ciphersuite;e._ConnectionId = connectionId;e._Abort = abort[0];
        try {
          OnTLSEstablished(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        abort[0] = e._Abort;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort) {
      if (OnTLSHandshake != null) {
        CAdESVerifierTLSHandshakeEventArgs e = new CAdESVerifierTLSHandshakeEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;e._Abort = abort[0];
        try {
          OnTLSHandshake(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
        abort[0] = e._Abort;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host) {
      if (OnTLSShutdown != null) {
        CAdESVerifierTLSShutdownEventArgs e = new CAdESVerifierTLSShutdownEventArgs();
        e.Charset = obj.GetName();
        e._Host = host;
        try {
          OnTLSShutdown(this, e);
        } catch (System.Exception __ex) {
          SecureBlackboxErrorBase __spEx = new SecureBlackboxErrorBase(__ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + __ex.Message);
          if (OnError != null) {
            CAdESVerifierErrorEventArgs __oE = new CAdESVerifierErrorEventArgs();
            __oE._ErrorCode = __spEx.GetErrorCode(); __oE._Description = __spEx.GetDescription();
            OnError(this, __oE);
          };
          obj.SetError(__spEx);
        }
      }
    }

    /* properties */
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The certificates that must be rejected as trust anchors.")]
    [Category("CAdESVerifier")]
    public CertificateList BlockedCertificates {
      // Each read builds a new CertificateList wrapper around the list obj returns, so two reads
      // give two different wrapper objects; null from obj becomes null here. Settable list
      // properties pass false as the second constructor argument, and read-only ones, such as
      // Certificates, pass true.
      get {
        try {
          CertificateList2 val = obj.GetBlockedCertificates();
          return val != null ? new CertificateList(val, false, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          // Errors from the list properties are rethrown as SecureBlackboxException. Scalar
          // properties and the Proxy, SocketSettings and TLSSettings wrappers use
          // SecureBlackboxCAdESVerifierException instead.
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          // The public wrapper is unwrapped with GetUnderlyingObject and cast to CertificateList2,
          // and a null value is passed straight through to obj.
          obj.SetBlockedCertificates((CertificateList2) (value == null ? null : value.GetUnderlyingObject()));
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("A collection of certificates included in the electronic signature.")]
    [Category("CAdESVerifier")]
    public CertificateList Certificates {
      // Getter only. Wraps obj.GetCertificateSet() with true as the second argument, as every
      // read-only list property here does.
      get {
        try {
          CertificateList2 val = obj.GetCertificateSet();
          return val != null ? new CertificateList(val, true, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
    [Category("CAdESVerifier")]
    public CRLList CRLs {
      // Wraps obj.GetCrlSet() in a new CRLList on each read; there is no setter.
      get {
        try {
          CrlList val = obj.GetCrlSet();
          return val != null ? new CRLList(val, true, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("Additional certificates for chain validation.")]
    [Category("CAdESVerifier")]
    public CertificateList KnownCertificates {
      // Same get/set shape as BlockedCertificates, backed by obj's known-certificates list.
      get {
        try {
          CertificateList2 val = obj.GetKnownCertificates();
          return val != null ? new CertificateList(val, false, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetKnownCertificates((CertificateList2) (value == null ? null : value.GetUnderlyingObject()));
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Additional CRLs for chain validation.")]
    [Category("CAdESVerifier")]
    public CRLList KnownCRLs {
      // Same get/set shape as KnownCertificates, with CrlList as the type used in the setter's
      // cast.
      get {
        try {
          CrlList val = obj.GetKnownCrls();
          return val != null ? new CRLList(val, false, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetKnownCrls((CrlList) (value == null ? null : value.GetUnderlyingObject()));
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Additional OCSP responses for chain validation.")]
    [Category("CAdESVerifier")]
    public OCSPResponseList KnownOCSPs {
      // Same get/set shape again, with OcspResponseList as the underlying type.
      get {
        try {
          OcspResponseList val = obj.GetKnownOcsps();
          return val != null ? new OCSPResponseList(val, false, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetKnownOcsps((OcspResponseList) (value == null ? null : value.GetUnderlyingObject()));
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("A collection of OCSP responses embedded into the signature.")]
    [Category("CAdESVerifier")]
    public OCSPResponseList OCSPs {
      // Read-only counterpart of KnownOCSPs, wrapping obj.GetOcspSet() with true.
      get {
        try {
          OcspResponseList val = obj.GetOcspSet();
          return val != null ? new OCSPResponseList(val, true, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Category("CAdESVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Description("The proxy server settings.")]
    [ReadOnly(true)]
    public ProxySettings Proxy {
      // Builds a new ProxySettings over obj.GetSessionSettings() on each read. The property has no
      // setter, and ReadOnly(true) marks it read-only in a property grid.
      get {
        try {
          ProxyOptions val = obj.GetSessionSettings();
          return val != null ? new ProxySettings(val) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeProxy() {
      return false;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Contains the list of signatures included in the CAdES signature.")]
    [Category("CAdESVerifier")]
    public CAdESSignatureList Signatures {
      // Wraps obj.GetSignatureList() in a new CAdESSignatureList on each read; null stays null.
      get {
        try {
          InternalSignatureList val = obj.GetSignatureList();
          return val != null ? new CAdESSignatureList(val, true, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Custom signature attributes that are covered by the electronic signature.")]
    [Category("CAdESVerifier")]
    public SignatureAttributeList SignedAttributes {
      // Wraps obj.GetSignedAttributes(); getter only, so callers cannot replace the list itself.
      get {
        try {
          RawAttributeList val = obj.GetSignedAttributes();
          return val != null ? new SignatureAttributeList(val, true, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Category("CAdESVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Manages network connection settings.")]
    [ReadOnly(true)]
    [Browsable(true)]
    public SocketSettings SocketSettings {
      // Builds a new SocketSettings over obj.GetTlsSettings() on each read; the names differ, and
      // this pairing is what the getter uses.
      get {
        try {
          SocketSettingsStore val = obj.GetTlsSettings();
          return val != null ? new SocketSettings(val) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeSocketSettings() {
      return false;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Contains a collection of timestamps for the processed document.")]
    [Category("CAdESVerifier")]
    public TimestampInfoList Timestamps {
      // Wraps obj.GetActiveTimestamps() in a new TimestampInfoList on each read.
      get {
        try {
          TimestampInfoCollection val = obj.GetActiveTimestamps();
          return val != null ? new TimestampInfoList(val, true, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The TLS client certificate chain.")]
    [Category("CAdESVerifier")]
    public CertificateList TLSClientChain {
      // Settable, so it follows the false-flag wrapper pattern used by the other settable lists.
      get {
        try {
          CertificateList2 val = obj.GetTlsClientChain();
          return val != null ? new CertificateList(val, false, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetTlsClientChain((CertificateList2) (value == null ? null : value.GetUnderlyingObject()));
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The TLS server's certificate chain.")]
    [Category("CAdESVerifier")]
    public CertificateList TLSServerChain {
      // Getter only, backed by obj.GetValidationCertificates().
      get {
        try {
          CertificateList2 val = obj.GetValidationCertificates();
          return val != null ? new CertificateList(val, true, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Category("CAdESVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Manages TLS layer settings.")]
    [ReadOnly(true)]
    [Browsable(true)]
    public TLSSettings TLSSettings {
      // Builds a new TLSSettings over obj.GetValidatorSettings() on each read.
      get {
        try {
          TlsSettingsData val = obj.GetValidatorSettings();
          return val != null ? new TLSSettings(val) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    bool ShouldSerializeTLSSettings() {
      return false;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Description("A list of trusted certificates for chain validation.")]
    [Category("CAdESVerifier")]
    public CertificateList TrustedCertificates {
      // Same get/set shape as KnownCertificates, backed by obj's trusted-certificates list.
      get {
        try {
          CertificateList2 val = obj.GetTrustedCertificates();
          return val != null ? new CertificateList(val, false, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
      set {
        try {
          obj.SetTrustedCertificates((CertificateList2) (value == null ? null : value.GetUnderlyingObject()));
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("Custom unsigned attributes included in the electronic signature.")]
    [Category("CAdESVerifier")]
    public SignatureAttributeList UnsignedAttributes {
      // Wraps obj.GetUnsignedAttributes(); getter only, like SignedAttributes.
      get {
        try {
          RawAttributeList val = obj.GetUnsignedAttributes();
          return val != null ? new SignatureAttributeList(val, true, 0) : null;
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The cumulative validity of all signatures.")]
    [ReadOnly(true)]
    [DefaultValue(false)]
    [Browsable(false)]
    [Category("CAdESVerifier")]
    public bool AllSignaturesValid {
      // Reads obj.GetClientAuthRequested(). With no setter, the value changes only through work
      // done inside obj.
      get {
        try {
          return obj.GetClientAuthRequested();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Description("Specifies whether CAdESVerifier should validate any present signatures when the document is opened.")]
    [Browsable(true)]
    [DefaultValue(true)]
    [Category("CAdESVerifier")]
    public bool AutoValidateSignatures {
      // Backed by obj's IsClosing flag, which the constructor sets to true to match
      // DefaultValue(true).
      get {
        try {
          return obj.GetIsClosing();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetIsClosing(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [DefaultValue(false)]
    [Description("Specifies whether the component should attempt to validate chain trust via a known Trusted List.")]
    [Category("CAdESVerifier")]
    [Browsable(true)]
    public bool CheckTrustedLists {
      // Backed by obj's TrustedListCheck flag, which starts false.
      get {
        try {
          return obj.GetTrustedListCheck();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetTrustedListCheck(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Description("Use this property to pass the signed data to component in the byte array form.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("CAdESVerifier")]
    [Browsable(false)]
    public byte[] DataBytes {
      // Returns obj.GetDataBytes() as is; only the setter takes a copy.
      get {
        try {
          return obj.GetDataBytes();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          // Clone copies the caller's array before it is stored, so later edits to that array do
          // not reach obj; null is passed on unchanged. For example, after assigning {1,2,3} and
          // then setting the caller's element 0 to 9, obj still holds 1 there.
          obj.SetDataBytes((value == null) ? null : (byte[]) value.Clone());
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Browsable(true)]
    [Description("A path to the file containing the originally signed data.")]
    [DefaultValue("")]
    [Category("CAdESVerifier")]
    public string DataFile {
      // Backed by obj's data file name, which the constructor sets to "".
      get {
        try {
          return obj.GetDataFileName();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetDataFileName(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Description("Specifies whether the data source contains the hash of the data or the actual data.")]
    [Browsable(false)]
    [DefaultValue(false)]
    [Category("CAdESVerifier")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool DataIsHash {
      // Backed by obj's ContentIsHash flag; it is not among the defaults applied by the
      // constructor.
      get {
        try {
          return obj.GetContentIsHash();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetContentIsHash(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [DefaultValue(null)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("CAdESVerifier")]
    [Description("A stream containing the originally signed data.")]
    public Stream DataStream {
      // The stream is passed through by reference; this class does not read, rewind or dispose it.
      get {
        try {
          return obj.GetDataStream();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetDataStream(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Description("Specifies whether a detached signature should be produced or verified.")]
    [Browsable(true)]
    [Category("CAdESVerifier")]
    [DefaultValue(false)]
    public bool Detached {
      // Backed by obj's Detached flag, which starts false.
      get {
        try {
          return obj.GetDetached();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetDetached(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [DefaultValue(false)]
    [Browsable(true)]
    [Category("CAdESVerifier")]
    [Description("Specifies whether a message content should be extracted.")]
    public bool ExtractContent {
      // Backed by obj's ExtractContent flag, which starts false.
      get {
        try {
          return obj.GetExtractContent();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetExtractContent(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Browsable(true)]
    [DefaultValue(false)]
    [Description("Reserved.")]
    [Category("CAdESVerifier")]
    public bool FIPSMode {
      // Backed by obj's Dirty flag, which the constructor sets to false to match
      // DefaultValue(false).
      get {
        try {
          return obj.GetDirty();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetDirty(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [DefaultValue(false)]
    [Description("Makes the component tolerant to chain validation errors.")]
    [Category("CAdESVerifier")]
    [Browsable(true)]
    public bool IgnoreChainValidationErrors {
      // Backed by obj's IgnoreValidationErrors flag, which starts false.
      get {
        try {
          return obj.GetIgnoreValidationErrors();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetIgnoreValidationErrors(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Browsable(false)]
    [Description("Use this property to pass the input to component in byte array form.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("CAdESVerifier")]
    public byte[] InputBytes {
      // Returns obj.GetRawCertificate() as is; as with DataBytes, only the setter copies.
      get {
        try {
          return obj.GetRawCertificate();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          // The caller's array is cloned before storing, so changing it afterwards has no effect
          // on obj.
          obj.SetRawCertificate((value == null) ? null : (byte[]) value.Clone());
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Description("A path to the file containing the signature blob.")]
    [DefaultValue("")]
    [Category("CAdESVerifier")]
    [Browsable(true)]
    public string InputFile {
      // Backed by obj's ServerAddress value, which the constructor sets to "" to match
      // DefaultValue("").
      get {
        try {
          return obj.GetServerAddress();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetServerAddress(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Description("A stream containing the signature blob.")]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("CAdESVerifier")]
    [Browsable(false)]
    public Stream InputStream {
      // Backed by obj's certificate stream accessors; the stream is handed over by reference.
      get {
        try {
          return obj.GetCertificateStream();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetCertificateStream(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Description("Switches the component to offline mode.")]
    [Browsable(true)]
    [Category("CAdESVerifier")]
    [DefaultValue(false)]
    public bool OfflineMode {
      // Backed by obj's AllowIncompleteChain flag, which starts false.
      get {
        try {
          return obj.GetAllowIncompleteChain();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetAllowIncompleteChain(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Use this property to read the output the component object has produced.")]
    [Category("CAdESVerifier")]
    [ReadOnly(true)]
    public byte[] OutputBytes {
      // Returns obj.GetSigningData() directly, with no copy and no setter.
      get {
        try {
          return obj.GetSigningData();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [DefaultValue("")]
    [Description("A path to the file to write the extracted data to.")]
    [Browsable(true)]
    [Category("CAdESVerifier")]
    public string OutputFile {
      // Backed by obj's ProxyHost value, which the constructor sets to "".
      get {
        try {
          return obj.GetProxyHost();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetProxyHost(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Description("A stream where the verified and extracted data should be saved.")]
    [Browsable(false)]
    [DefaultValue(null)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("CAdESVerifier")]
    public Stream OutputStream {
      // Uses obj's InputStream accessors, while InputStream above uses the certificate stream
      // accessors. Keep these pairings as they are when editing either property.
      get {
        try {
          return obj.GetInputStream();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetInputStream(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Description("Specifies a pre-defined profile to apply when creating the signature.")]
    [Category("CAdESVerifier")]
    public string Profile {
      // Backed by obj's CertificateFilter value, which the constructor sets to "".
      get {
        try {
          return obj.GetCertificateFilter();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetCertificateFilter(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
    [Browsable(true)]
    [DefaultValue(CAdESVerifierRevocationChecks.crcAuto)]
    [Category("CAdESVerifier")]
    public CAdESVerifierRevocationChecks RevocationCheck {
      // Neither direction checks the range. Any int obj returns is cast to
      // CAdESVerifierRevocationChecks, even one matching no named member, and any enum value is
      // sent on as its int.
      get {
        try {
          return (CAdESVerifierRevocationChecks)obj.GetRevocationCheckOption();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetRevocationCheckOption((int)value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    [Category("CAdESVerifier")]
    [Browsable(true)]
    [Description("The time point at which signature validity is to be established.")]
    [DefaultValue("")]
    public string ValidationMoment {
      // The moment is stored as a plain string; this class does not parse or validate it.
      get {
        try {
          return obj.GetValidationTime();
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
      set {
        try {
          obj.SetValidationTime(value);
        } catch (SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxCAdESVerifierException(ex);
        }
      }
    }

    /* methods */

    public void Close(bool saveChanges) {
    // Key check used by every public method. It runs only while rtk_pass is false and sets the
    // flag once CheckRuntimeKey returns, so later calls skip it. If the check throws, the flag
    // stays false, obj is not called, and the next call checks again.
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      // A SecureBlackboxErrorBase from obj is rethrown as SecureBlackboxCAdESVerifierException,
      // and other exceptions pass through unchanged.
      try {
        obj.Close(saveChanges);
      } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxCAdESVerifierException(ex);
      }
    }

    /// <summary>
    /// The key check and the busy test both run on the caller's thread before any task starts, so
    /// they throw from CloseAsync itself rather than faulting the returned Task.
    /// </summary>
    public System.Threading.Tasks.Task CloseAsync(bool saveChanges) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      // Only one async operation per instance may be pending. A second XxxAsync call of any kind,
      // made while this name is set, fails with InvalidOperationException naming the running
      // method. Synchronous methods do not look at this field.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "CloseAsync";
      // The work runs in a task from Task.Factory.StartNew, so CloseCompleted is raised on that
      // task's thread, not necessarily the caller's.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        SecureBlackboxErrorBase __ex = null;
        try {
          obj.Close( saveChanges);
          // Returning from inside try still runs the finally block, so on success the completion
          // event fires with ErrorCode and Description left at their defaults.
          return;
        } catch (SecureBlackboxErrorBase ex) {
          // Only SecureBlackboxErrorBase is caught and turned into an error code on the event
          // args, or faults the returned Task when no CloseCompleted handler is attached. Any other
          // exception faults the returned Task, and the completion event still fires with the
          // error code and description left at their defaults.
          __ex = ex;
          if (CloseCompleted == null) throw new SecureBlackboxCAdESVerifierException(ex);
        }  finally {
          // The busy name is cleared before the completion event fires, so a CloseCompleted
          // handler can start another async call without hitting the guard.
          asyncMethodName = "";
          if (CloseCompleted != null) {
            CAdESVerifierAsyncCompletedEventArgs __e = new CAdESVerifierAsyncCompletedEventArgs();
            if (__ex != null) {
              __e._ErrorCode = __ex.GetErrorCode();
              __e._Description = __ex.GetDescription();
            }
            CloseCompleted(this, __e);
          }
        }
      });
    }

    public string Config(string configurationString) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      // Only the exact, case-sensitive string "NodeID" is answered here, from
      // NodeInfo.NodeIdentity, and it never reaches obj. Every other string, including null, goes
      // to obj.HandleConfig.
      if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId();
      try {
        return obj.HandleConfig(configurationString);
      } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxCAdESVerifierException(ex);
      }
    }

    public string DoAction(string actionID, string actionParams) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      try {
        // Both strings go to obj.DoAction, and its result is returned unchanged.
        return obj.DoAction(actionID, actionParams);
      } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxCAdESVerifierException(ex);
      }
    }

    public void Open() {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      try {
        // Open takes no arguments, so obj works from the state the properties above have already
        // set on it.
        obj.Open();
      } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxCAdESVerifierException(ex);
      }
    }

    /// <summary>
    /// Same guard and completion pattern as CloseAsync, with OpenCompleted deciding between
    /// faulting the Task and reporting the error code.
    /// </summary>
    public System.Threading.Tasks.Task OpenAsync() {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "OpenAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        SecureBlackboxErrorBase __ex = null;
        try {
          obj.Open();
          return;
        } catch (SecureBlackboxErrorBase ex) {
          __ex = ex;
          // With no OpenCompleted handler the rethrown exception faults the Task, so awaiting it
          // throws. With a handler the Task completes normally, and the handler has to inspect
          // ErrorCode.
          if (OpenCompleted == null) throw new SecureBlackboxCAdESVerifierException(ex);
        }  finally {
          asyncMethodName = "";
          if (OpenCompleted != null) {
            CAdESVerifierAsyncCompletedEventArgs __e = new CAdESVerifierAsyncCompletedEventArgs();
            if (__ex != null) {
              __e._ErrorCode = __ex.GetErrorCode();
              __e._Description = __ex.GetDescription();
            }
            OpenCompleted(this, __e);
          }
        }
      });
    }

    public void Reset() {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      try {
        // Forwards to obj.Reset(). rtk_pass, rtk and asyncMethodName are left alone, so a pending
        // async call still blocks new ones.
        obj.Reset();
      } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxCAdESVerifierException(ex);
      }
    }

    public void Revalidate(string sigLabel) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      try {
        // sigLabel is passed to obj unchanged; any checking of it happens inside obj.
        obj.Revalidate(sigLabel);
      } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxCAdESVerifierException(ex);
      }
    }

    /// <summary>
    /// sigLabel is captured by the lambda when the task is created, so the task uses the value
    /// given to this call.
    /// </summary>
    public System.Threading.Tasks.Task RevalidateAsync(string sigLabel) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "RevalidateAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        SecureBlackboxErrorBase __ex = null;
        try {
          obj.Revalidate( sigLabel);
          return;
        } catch (SecureBlackboxErrorBase ex) {
          __ex = ex;
          // Same split as the other async methods: without RevalidateCompleted the error faults
          // the Task; with it, the error goes into the event args.
          if (RevalidateCompleted == null) throw new SecureBlackboxCAdESVerifierException(ex);
        }  finally {
          asyncMethodName = "";
          if (RevalidateCompleted != null) {
            CAdESVerifierAsyncCompletedEventArgs __e = new CAdESVerifierAsyncCompletedEventArgs();
            if (__ex != null) {
              __e._ErrorCode = __ex.GetErrorCode();
              __e._Description = __ex.GetDescription();
            }
            RevalidateCompleted(this, __e);
          }
        }
      });
    }

    public void SelectInfo(string entityLabel, int infoType, bool clearSelection) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      try {
        // The three arguments go unchanged to obj.RunSelectInfo.
        obj.RunSelectInfo(entityLabel, infoType, clearSelection);
      } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxCAdESVerifierException(ex);
      }
    }

    /// <summary>
    /// Same guard and completion pattern as CloseAsync. entityLabel, infoType and clearSelection
    /// are captured when the task is created.
    /// </summary>
    public System.Threading.Tasks.Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "SelectInfoAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        SecureBlackboxErrorBase __ex = null;
        try {
          obj.RunSelectInfo( entityLabel,  infoType,  clearSelection);
          return;
        } catch (SecureBlackboxErrorBase ex) {
          __ex = ex;
          if (SelectInfoCompleted == null) throw new SecureBlackboxCAdESVerifierException(ex);
        }  finally {
          asyncMethodName = "";
          if (SelectInfoCompleted != null) {
            CAdESVerifierAsyncCompletedEventArgs __e = new CAdESVerifierAsyncCompletedEventArgs();
            if (__ex != null) {
              __e._ErrorCode = __ex.GetErrorCode();
              __e._Description = __ex.GetDescription();
            }
            SelectInfoCompleted(this, __e);
          }
        }
      });
    }

    public void Unsign(string sigLabel) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      try {
        // sigLabel is passed to obj.Unsign unchanged.
        obj.Unsign(sigLabel);
      } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxCAdESVerifierException(ex);
      }
    }

    /// <summary>
    /// Same guard and completion pattern as CloseAsync, reporting through UnsignCompleted.
    /// </summary>
    public System.Threading.Tasks.Task UnsignAsync(string sigLabel) {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "UnsignAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        SecureBlackboxErrorBase __ex = null;
        try {
          obj.Unsign( sigLabel);
          return;
        } catch (SecureBlackboxErrorBase ex) {
          __ex = ex;
          if (UnsignCompleted == null) throw new SecureBlackboxCAdESVerifierException(ex);
        }  finally {
          asyncMethodName = "";
          if (UnsignCompleted != null) {
            CAdESVerifierAsyncCompletedEventArgs __e = new CAdESVerifierAsyncCompletedEventArgs();
            if (__ex != null) {
              __e._ErrorCode = __ex.GetErrorCode();
              __e._Description = __ex.GetDescription();
            }
            UnsignCompleted(this, __e);
          }
        }
      });
    }

    public void Verify() {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      try {
        // Verify takes no arguments and works from whatever inputs the properties have already set
        // on obj.
        obj.Verify();
      } catch (SecureBlackboxErrorBase ex) {
        throw new SecureBlackboxCAdESVerifierException(ex);
      }
    }

    /// <summary>
    /// Same guard and completion pattern as CloseAsync. A failed key check or a busy instance
    /// throws here, before any task exists.
    /// </summary>
    public System.Threading.Tasks.Task VerifyAsync() {
    if (!rtk_pass) {
      RuntimeKeyStore.CheckRuntimeKey(282, typeof(CAdESVerifier), rtk);
      rtk_pass = true;
    }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "VerifyAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        SecureBlackboxErrorBase __ex = null;
        try {
          obj.Verify();
          return;
        } catch (SecureBlackboxErrorBase ex) {
          __ex = ex;
          // Without a VerifyCompleted handler the rethrown exception faults the Task, so awaiting
          // VerifyAsync() throws it. With a handler the Task completes normally, and the handler
          // must check ErrorCode.
          if (VerifyCompleted == null) throw new SecureBlackboxCAdESVerifierException(ex);
        }  finally {
          asyncMethodName = "";
          if (VerifyCompleted != null) {
            CAdESVerifierAsyncCompletedEventArgs __e = new CAdESVerifierAsyncCompletedEventArgs();
            if (__ex != null) {
              __e._ErrorCode = __ex.GetErrorCode();
              __e._Description = __ex.GetDescription();
            }
            VerifyCompleted(this, __e);
          }
        }
      });
    }
  }
}
