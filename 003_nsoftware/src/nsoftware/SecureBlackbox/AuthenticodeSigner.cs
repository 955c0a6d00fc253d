/*
 * Wraps one inner AuthenticodeSigner2 object in a designer-friendly component. The constructor
 * builds that object and seeds its defaults, and every property forwards its get or set to it,
 * turning SecureBlackboxErrorBase into a public exception type. Each operation method first runs a
 * license check at most once per instance and then delegates. The Fire* methods turn a callback
 * into one of the public events, copying single-element array arguments in and back out, and
 * catching handler exceptions so they are recorded instead of thrown. The *Async methods run an
 * operation on a Task, allow one pending async call per instance, and report the outcome through
 * *Completed events.
 */
using System;
using System.IO;
using System.Security;
using Core;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Cryptography;
using System.Runtime;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Security.Permissions;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// The AuthenticodeSigner class digitally signs Win32/.NET executables using Authenticode digital signatures.
  /// </summary>
  public class AuthenticodeSigner : IDisposable, IChecksumEvents, ISupercoreEvents
  {
    /// <summary>
    /// The inner object that every property, Fire* method and operation forwards to. It is created
    /// in the constructor with this instance and syncObj as arguments, and released by MyDispose.
    /// </summary>
    private AuthenticodeSigner2 obj;
    /// <summary>
    /// A fresh lock object per instance, created just before the inner object because it is passed
    /// into that object's constructor. Nothing else in this class reads it.
    /// </summary>
    private object syncObj;

    /// <summary>
    /// Holds the key string given to the constructor or to the RuntimeLicense setter, or fetched by
    /// the RuntimeLicense getter. It is null until one of those stores it, and it is the value
    /// handed to CheckRuntimeKey whenever a deferred check runs.
    /// </summary>
    private String rtk;

    /// <summary>
    /// Once true, no public method calls CheckRuntimeKey again on this instance. It becomes true in
    /// the constructor when FeatureFlags.IsSupported() holds or a supplied key passes, or on the
    /// first method call whose check returns without throwing. If a check throws, it stays false
    /// and the next call checks again.
    /// </summary>
    private bool rtk_pass;

    private System.ComponentModel.License lob;

    private static readonly Object licenseManagerLock = new Object();


    private static object httpCtx = null;
    private static object GetHttpContextBase()
    {
      return null;
    }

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
    /// Neither a container nor a key is given, so unless FeatureFlags.IsSupported() holds, the
    /// license check is deferred to the first method call, which passes a null key.
    /// </summary>
    public AuthenticodeSigner() : this(null, null)
    {

    }

    /// <summary>
    /// The key is checked during construction, but only when FeatureFlags.IsSupported() is false.
    /// When that flag holds, the key argument is neither stored nor checked.
    /// </summary>
    public AuthenticodeSigner(String rtk) : this(null, rtk)
    {

    }

    /// <summary>
    /// Registers with the container but supplies no key, so licensing behaves as in the
    /// parameterless constructor.
    /// </summary>
    public AuthenticodeSigner(System.ComponentModel.IContainer container) : this(container, null)
    {

    }

    /// <summary>
    /// An empty string means no async operation is pending. Each *Async method sets it to its own
    /// name before starting the Task and clears it in the Task's finally block. A second *Async
    /// call while it is non-empty throws InvalidOperationException naming the pending call, and all
    /// four async methods share this one field.
    /// </summary>
    private String asyncMethodName = "";
    
    /// <summary>
    /// Order matters: container registration, endpoint connection, inner object creation with
    /// defaults, then licensing. Licensing comes last so a key check that throws leaves the
    /// constructor only after the inner object already exists.
    /// </summary>
    public AuthenticodeSigner(System.ComponentModel.IContainer container, string rtk)
    {
      if (container != null)
      {
        // Registering a handle with the container lets the container dispose this object along with
        // itself.
        container.Add(new ContainerHandle(this));
      }
      
      // Runs on every construction, before the inner object exists and before any SetRtk call
      // below can be reached.
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

      try
      {
        // Created first because the inner object's constructor takes it as an argument.
        this.syncObj = new object();
        this.obj = new AuthenticodeSigner2(this, this.syncObj);
        // These seeds match the DefaultValue attributes on the public properties, for example
        // HashAlgorithm "SHA256", SignatureIndex -1 and empty strings for the paths and texts. The
        // designer treats a property equal to its DefaultValue as unchanged and leaves it out of
        // generated code, so a seed edited here without its attribute makes saved forms behave
        // differently.
        this.obj.SetSigningTime(""); this.obj.SetDirty(false); this.obj.SetDigestAlgorithm("SHA256"); this.obj.SetIgnoreChainErrors(false); this.obj.SetInputPath("");this.obj.SetLogEnabled(false); this.obj.SetOutputPath(""); this.obj.SetUserData(""); this.obj.SetRemoveExisting(false); this.obj.SetAttemptLimit(1); this.obj.SetDescription(""); this.obj.SetSelectedSignature(-1); this.obj.SetInfoUrl(""); this.obj.SetStatementKind(1); this.obj.SetTimestampServer(""); this.obj.SetTimestampKind(2);
      }
      catch (SecureBlackboxErrorBase ex)
      {
      }

      // When this holds, the constructor returns with rtk_pass set and rtk left unset, so no key
      // is ever checked or sent to the endpoint for this instance.
      if (FeatureFlags.IsSupported())
      {
        this.rtk_pass = true;
        return;
      }

      // A supplied key is stored before it is checked. If CheckRuntimeKey throws, the exception
      // leaves the constructor and SetRtk is never reached. If neither branch runs, rtk_pass stays
      // false and rtk stays null.
      if (rtk != null)
      {
        this.rtk = rtk;

        RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk);
        this.rtk_pass = true;
        // The endpoint receives the key only after CheckRuntimeKey returned without throwing.
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        return;
      }

    }

    /// <summary>
    /// Called only from Dispose(true). It releases lob when that field is set and clears it, then
    /// disposes the inner object.
    /// </summary>
    private void MyDispose()
    {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      // Guards against an inner object that was never assigned.
      if (this.obj != null) this.obj.Dispose();
    }
        
    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [Browsable(false), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      // A cached non-empty key is returned as is and nothing is fetched. An empty or null key
      // falls through to a fetch from RuntimeKeyStore on every read until one succeeds.
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        else {
          // Any exception from the fetch is swallowed, so this getter does not throw because of
          // the store, and rtk keeps whatever the failed call left in it.
          try {
            int rtk_tout = 0;
            this.rtk = RuntimeKeyStore.GetRuntimeKey(218, typeof(AuthenticodeSigner), ref rtk_tout);
          }
          catch (Exception) { }

          // Only a non-empty fetched key is pushed to the endpoint, so a failed or empty fetch
          // leaves the endpoint's key untouched.
          if (!String.IsNullOrEmpty(this.rtk)) Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
          // The getter never returns null. For example, when the store yields null, rtk stays null
          // and the caller receives "".
          if (rtk != null) return rtk;
          else return "";
        }
        
      }
      set {
        // "-" is a sentinel that clears the stored key and sends "" to the endpoint. It leaves
        // rtk_pass as it was, so an instance that already passed its check keeps working.
        if (value == "-") {
          this.rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
          return;
        }

        // A null or empty value is ignored and the previous key stays. Storing a new key runs no
        // check and leaves rtk_pass alone; the new key is checked on the next method call only if
        // rtk_pass is still false.
        if (value != null && value.Length > 0) {
          this.rtk = value; Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
        }
      }
    }
    
    /// <summary>
    /// Only disposing == true releases anything; a call with false does nothing in this class.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing) {
        MyDispose();
      }
    }
 
    /// <summary>
    /// The standard public dispose pattern: release owned objects, then tell the runtime that no
    /// finalization is needed.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      
      GC.SuppressFinalize(this);
    }
    
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    /// <summary>
    /// Each event below is raised by the matching Fire* method, which copies its arguments into a
    /// new args object and then invokes the handler synchronously on the caller's thread.
    /// </summary>
    public delegate void OnSupercoreInterceptHandler(object sender, AuthenticodeSignerSupercoreInterceptEventArgs e);
    [Description("Fires when there is a need to download a chain element from an online source.")]
    public event OnChainElementDownloadHandler OnChainElementDownload; 
    public delegate void OnChainElementDownloadHandler(object sender, AuthenticodeSignerChainElementDownloadEventArgs e);
    [Description("Fires when an element required to validate the chain was not located.")]
    public event OnChainElementNeededHandler OnChainElementNeeded; 
    public delegate void OnChainElementNeededHandler(object sender, AuthenticodeSignerChainElementNeededEventArgs e);
    [Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
    public event OnChainValidationProgressHandler OnChainValidationProgress; 
    public delegate void OnChainValidationProgressHandler(object sender, AuthenticodeSignerChainValidationProgressEventArgs e);
    [Description("Information about errors during Authenticode signing.")]
    public event OnErrorHandler OnError; 
    public delegate void OnErrorHandler(object sender, AuthenticodeSignerErrorEventArgs e);
    [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
    public event OnExternalSignHandler OnExternalSign; 
    public delegate void OnExternalSignHandler(object sender, AuthenticodeSignerExternalSignEventArgs e);
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification; 
    public delegate void OnNotificationHandler(object sender, AuthenticodeSignerNotificationEventArgs e);
    [Description("This event is fired when the component is about to start the signing process.")]
    public event OnStartHandler OnStart; 
    public delegate void OnStartHandler(object sender, AuthenticodeSignerStartEventArgs e);
    [Description("Fires when the component is ready to request a timestamp from an external TSA.")]
    public event OnTimestampRequestHandler OnTimestampRequest; 
    public delegate void OnTimestampRequestHandler(object sender, AuthenticodeSignerTimestampRequestEventArgs e);
    [Description("Fires when a remote TLS party requests a client certificate.")]
    public event OnTLSCertNeededHandler OnTLSCertNeeded; 
    public delegate void OnTLSCertNeededHandler(object sender, AuthenticodeSignerTLSCertNeededEventArgs e);
    [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate; 
    public delegate void OnTLSCertValidateHandler(object sender, AuthenticodeSignerTLSCertValidateEventArgs e);
    [Description("Fires when a TLS handshake with Host successfully completes.")]
    public event OnTLSEstablishedHandler OnTLSEstablished; 
    public delegate void OnTLSEstablishedHandler(object sender, AuthenticodeSignerTLSEstablishedEventArgs e);
    [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
    public event OnTLSHandshakeHandler OnTLSHandshake; 
    public delegate void OnTLSHandshakeHandler(object sender, AuthenticodeSignerTLSHandshakeEventArgs e);
    [Description("Reports the graceful closure of a TLS connection.")]
    public event OnTLSShutdownHandler OnTLSShutdown; 
    public delegate void OnTLSShutdownHandler(object sender, AuthenticodeSignerTLSShutdownEventArgs e);
    /// <summary>
    /// The four *Completed events are raised from the finally block of the matching *Async Task, so
    /// their handlers run on that Task's worker thread. On success ErrorCode and Description are
    /// left at their defaults.
    /// </summary>
    public event OnSignCompletedHandler SignCompleted;
    public delegate void OnSignCompletedHandler(object sender, AuthenticodeSignerAsyncCompletedEventArgs e);
    public event OnSignExternalCompletedHandler SignExternalCompleted;
    public delegate void OnSignExternalCompletedHandler(object sender, AuthenticodeSignerAsyncCompletedEventArgs e);
    public event OnTimestampCompletedHandler TimestampCompleted;
    public delegate void OnTimestampCompletedHandler(object sender, AuthenticodeSignerAsyncCompletedEventArgs e);
    public event OnUpdateCompletedHandler UpdateCompleted;
    public delegate void OnUpdateCompletedHandler(object sender, AuthenticodeSignerAsyncCompletedEventArgs e);
    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot { get { return this.obj.GetContext(); } set { this.obj.SetContext(value); } }

    /// <summary>
    /// With no handler attached it returns at once and touches nothing. An exception thrown by the
    /// handler is wrapped with error code -1 and a message naming the event, reported to OnError,
    /// stored on the inner object through SetError, and not rethrown, so the caller carries on.
    /// Every Fire* method below follows this pattern.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        AuthenticodeSignerSupercoreInterceptEventArgs e = new AuthenticodeSignerSupercoreInterceptEventArgs();
        e.Charset = this.obj.GetName();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try 
        { 
          OnSupercoreIntercept(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message); 
          // OnError is invoked directly here rather than through FireError, so an exception thrown
          // by an OnError handler is not caught by this catch block and leaves the method.
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          // SetError runs after OnError and also when no OnError handler is attached, so the inner
          // object records the handler failure either way.
          this.obj.SetError(ue); 
        }
      }
    }
    /// <summary>
    /// action is a one-element array used as an in/out slot. Its element 0 seeds the args, and
    /// afterwards the value the handler left there is written back. For example, action[0] = 0 with
    /// a handler that sets the action to 2 leaves action[0] == 2. With no handler attached the
    /// array is not touched.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
      if (OnChainElementDownload != null) {
        AuthenticodeSignerChainElementDownloadEventArgs e = new AuthenticodeSignerChainElementDownloadEventArgs();
        e.Charset = this.obj.GetName();
        e._Kind = kind;
        e._CertRDN = certRDN;
        e._CACertRDN = CACertRDN;
        e._Location = location;
        e._Action = action[0];
        try 
        { 
          OnChainElementDownload(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
        // The write-back comes after the try/catch, so it also happens when the handler threw; a
        // value the handler set before throwing is kept.
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// It only reports, with no in/out slot, so nothing flows back to the caller except an error
    /// stored through SetError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
      if (OnChainElementNeeded != null) {
        AuthenticodeSignerChainElementNeededEventArgs e = new AuthenticodeSignerChainElementNeededEventArgs();
        e.Charset = this.obj.GetName();
        e._Kind = kind;
        e._CertRDN = certRDN;
        e._CACertRDN = CACertRDN;
        try 
        { 
          OnChainElementNeeded(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
      }
    }
    /// <summary>
    /// Uses the same one-element action slot as FireChainElementDownload: element 0 is read before
    /// the handler runs and overwritten with the handler's value afterwards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
      if (OnChainValidationProgress != null) {
        AuthenticodeSignerChainValidationProgressEventArgs e = new AuthenticodeSignerChainValidationProgressEventArgs();
        e.Charset = this.obj.GetName();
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
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Handler exceptions are stored through SetError only and are not passed to OnError again, so
    /// a failing OnError handler cannot start a loop of error events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        AuthenticodeSignerErrorEventArgs e = new AuthenticodeSignerErrorEventArgs();
        e.Charset = this.obj.GetName();
        e._ErrorCode = errorCode;
        e._Description = description;
        try 
        { 
          OnError(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message); 
          this.obj.SetError(ue); 
        }
      }
    }
    /// <summary>
    /// signedData[0] carries the signed result back. The handler receives operationId,
    /// hashAlgorithm, pars and data, and puts its answer in the args. Whatever the args hold
    /// afterwards, whether the original element or the handler's value, is copied into
    /// signedData[0] even when the handler threw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        AuthenticodeSignerExternalSignEventArgs e = new AuthenticodeSignerExternalSignEventArgs();
        e.Charset = this.obj.GetName();
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        e._SignedData = signedData[0];
        try 
        { 
          OnExternalSign(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
        signedData[0] = e._SignedData;
      }
    }
    /// <summary>
    /// A plain notification with no in/out slot; only a handler failure reaches the inner object,
    /// through SetError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        AuthenticodeSignerNotificationEventArgs e = new AuthenticodeSignerNotificationEventArgs();
        e.Charset = this.obj.GetName();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try 
        { 
          OnNotification(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
      }
    }
    /// <summary>
    /// Passes both checksums and the signed flag to the handler unchanged. cancel[0] is copied in
    /// and the handler's decision is copied back; for example, cancel[0] = false with a handler
    /// that sets cancel to true leaves cancel[0] == true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStart(int specifiedChecksum, int actualChecksum, bool isSigned, bool[] cancel) {
      if (OnStart != null) {
        AuthenticodeSignerStartEventArgs e = new AuthenticodeSignerStartEventArgs();
        e.Charset = this.obj.GetName();
        e._SpecifiedChecksum = specifiedChecksum;
        e._ActualChecksum = actualChecksum;
        e._IsSigned = isSigned;
        e._Cancel = cancel[0];
        try 
        { 
          OnStart(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Start event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
        cancel[0] = e._Cancel;
      }
    }
    /// <summary>
    /// Has two in/out slots. timestampResponse[0] returns a response the handler obtained itself,
    /// and suppressDefault[0] returns its flag. Both are written back after the try/catch, so they
    /// also reflect a handler that threw partway.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
      if (OnTimestampRequest != null) {
        AuthenticodeSignerTimestampRequestEventArgs e = new AuthenticodeSignerTimestampRequestEventArgs();
        e.Charset = this.obj.GetName();
        e._TSA = TSA;
        e._TimestampRequest = timestampRequest;
        e._TimestampResponse = timestampResponse[0];
        e._SuppressDefault = suppressDefault[0];
        try 
        { 
          OnTimestampRequest(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
        timestampResponse[0] = e._TimestampResponse;
        suppressDefault[0] = e._SuppressDefault;
      }
    }
    /// <summary>
    /// Reports the host and CA names only; no value flows back through this method's parameters.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertNeeded(string host, string CANames) {
      if (OnTLSCertNeeded != null) {
        AuthenticodeSignerTLSCertNeededEventArgs e = new AuthenticodeSignerTLSCertNeededEventArgs();
        e.Charset = this.obj.GetName();
        e._Host = host;
        e._CANames = CANames;
        try 
        { 
          OnTLSCertNeeded(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
      }
    }
    /// <summary>
    /// accept[0] is copied into the args before the handler runs and the handler's final value is
    /// copied back, so the caller reads the decision from the same array it passed in.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
      if (OnTLSCertValidate != null) {
        AuthenticodeSignerTLSCertValidateEventArgs e = new AuthenticodeSignerTLSCertValidateEventArgs();
        e.Charset = this.obj.GetName();
        e._ServerHost = serverHost;
        e._ServerIP = serverIP;
        e._Accept = accept[0];
        try 
        { 
          OnTLSCertValidate(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
        accept[0] = e._Accept;
      }
    }
    /// <summary>
    /// connectionId is assigned to the args by reference without Clone, so a handler that changes
    /// its bytes changes the caller's array. abort[0] is copied in and written back like the other
    /// slots.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
      if (OnTLSEstablished != null) {
        AuthenticodeSignerTLSEstablishedEventArgs e = new AuthenticodeSignerTLSEstablishedEventArgs();
        e.Charset = this.obj.GetName();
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
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
        abort[0] = e._Abort;
      }
    }
    /// <summary>
    /// abort[0] is copied in before the handler runs and the handler's value is copied back
    /// afterwards, also when the handler threw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(string host, bool[] abort) {
      if (OnTLSHandshake != null) {
        AuthenticodeSignerTLSHandshakeEventArgs e = new AuthenticodeSignerTLSHandshakeEventArgs();
        e.Charset = this.obj.GetName();
        e._Host = host;
        e._Abort = abort[0];
        try 
        { 
          OnTLSHandshake(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
        abort[0] = e._Abort;
      }
    }
    /// <summary>
    /// Reports only the host; there is no slot to write back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(string host) {
      if (OnTLSShutdown != null) {
        AuthenticodeSignerTLSShutdownEventArgs e = new AuthenticodeSignerTLSShutdownEventArgs();
        e.Charset = this.obj.GetName();
        e._Host = host;
        try 
        { 
          OnTLSShutdown(this, e);
        }
        catch (Exception ex) 
        { 
          SecureBlackboxErrorBase ue = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message); 
          if (OnError != null)
          {
            var errArgs = new AuthenticodeSignerErrorEventArgs();
            errArgs._ErrorCode = ue.GetErrorCode();
            errArgs._Description = ue.GetDescription();
            OnError(this, errArgs);
          }
          this.obj.SetError(ue); 
        }
      }
    }
    /// <summary>
    /// The certificates that must be rejected as trust anchors.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("The certificates that must be rejected as trust anchors.")]
    public CertificateList BlockedCertificates { get { 
      // Every read builds a new CertificateList wrapper around the list the inner object returns
      // from GetCertificates, so two reads give two wrapper instances. A null inner list comes
      // back as null.
      try { 
        CertificateList2 cola = this.obj.GetCertificates(); 
        return (cola == null) ? null : new CertificateList(cola, false, 0);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } 
      set { 
        // The setter hands the wrapper's underlying object to the inner object and passes null
        // through unchanged. This group of list properties throws SecureBlackboxException, while
        // most other properties throw SecureBlackboxAuthenticodeSignerException, so callers
        // catching errors must handle both.
        try { this.obj.SetCertificates((CertificateList2)((value == null) ? null : value.GetUnderlyingObject())); } catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } }
    /// <summary>
    /// Provides access to external signing and DC parameters.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("Provides access to external signing and DC parameters."), ReadOnly(true)]
    public ExternalCrypto ExternalCrypto { get { 
      // Read-only. Each read wraps the inner object's GetKeySource result in a new ExternalCrypto,
      // and null passes through.
      try { 
        ExternalCryptoSettings cola = this.obj.GetKeySource(); 
        return (cola == null) ? null : new ExternalCrypto(cola);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } } 
    }

    /// <summary>
    /// Returning false keeps the designer from writing this property into generated code. Proxy,
    /// SocketSettings and TLSSettings use the same rule.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }

    /// <summary>
    /// Additional certificates for chain validation.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("Additional certificates for chain validation.")]
    public CertificateList KnownCertificates { get { 
      // Reads and writes through the inner object's TrustedCertificates accessors, with the same
      // wrapping and null rules as BlockedCertificates.
      try { 
        CertificateList2 cola = this.obj.GetTrustedCertificates(); 
        return (cola == null) ? null : new CertificateList(cola, false, 0);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } 
      set { 
        try { this.obj.SetTrustedCertificates((CertificateList2)((value == null) ? null : value.GetUnderlyingObject())); } catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } }
    /// <summary>
    /// Additional CRLs for chain validation.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("Additional CRLs for chain validation.")]
    public CRLList KnownCRLs { get { 
      try { 
        // Backed by the inner object's TimestampCredentials accessors, which take and return a
        // CrlList.
        CrlList cola = this.obj.GetTimestampCredentials(); 
        return (cola == null) ? null : new CRLList(cola, false, 0);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } 
      set { 
        try { this.obj.SetTimestampCredentials((CrlList)((value == null) ? null : value.GetUnderlyingObject())); } catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } }
    /// <summary>
    /// Additional OCSP responses for chain validation.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("Additional OCSP responses for chain validation.")]
    public OCSPResponseList KnownOCSPs { get { 
      try { 
        // Backed by the inner object's TlsSettings accessors, which take and return an
        // OcspResponseList.
        OcspResponseList cola = this.obj.GetTlsSettings(); 
        return (cola == null) ? null : new OCSPResponseList(cola, false, 0);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } 
      set { 
        try { this.obj.SetTlsSettings((OcspResponseList)((value == null) ? null : value.GetUnderlyingObject())); } catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } }
    /// <summary>
    /// The proxy server settings.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("The proxy server settings."), ReadOnly(true)]
    public ProxySettings Proxy { get { 
      try { 
        // Read-only. Each read wraps the inner object's GetTlsOptions result in a new
        // ProxySettings.
        ProxyOptions cola = this.obj.GetTlsOptions(); 
        return (cola == null) ? null : new ProxySettings(cola);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } } 
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeProxy() {
      return false;
    }

    /// <summary>
    /// Custom signature attributes to be covered by the electronic signature.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), CategoryAttribute("AuthenticodeSigner"), Description("Custom signature attributes to be covered by the electronic signature.")]
    public SignatureAttributeList SignedAttributes { get { 
      try { 
        // Read-only reference. Each read wraps the inner object's signed list in a new
        // SignatureAttributeList, and no setter replaces the list.
        RawAttributeList cola = this.obj.GetSignedList(); 
        return (cola == null) ? null : new SignatureAttributeList(cola, false, 0);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } 
    }

    /// <summary>
    /// The certificate to be used for signing.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), CategoryAttribute("AuthenticodeSigner"), Description("The certificate to be used for signing.")]
    public Certificate SigningCertificate { get { 
      try { 
        // Each read wraps the inner CertificateEntry in a new Certificate. The setter stores
        // value.Unwrap(), and null clears the certificate.
        CertificateEntry cola = this.obj.GetSigningCert(); 
        return (cola == null) ? null : new Certificate(cola);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } } 
      set { 
        try { this.obj.SetSigningCert((value == null) ? null : value.Unwrap()); } catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } } 
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSigningCertificate() {
      // Calls the getter, so the designer writes this property only when a certificate is set, and
      // an error from the getter escapes as SecureBlackboxAuthenticodeSignerException.
      return (SigningCertificate != null);
    }

    /// <summary>
    /// The signing certificate chain.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("The signing certificate chain.")]
    public CertificateList SigningChain { get { 
      try { 
        // Backed by the inner object's CertStore accessors, with the same wrapping and null rules
        // as the other certificate lists.
        CertificateList2 cola = this.obj.GetCertStore(); 
        return (cola == null) ? null : new CertificateList(cola, false, 0);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } 
      set { 
        try { this.obj.SetCertStore((CertificateList2)((value == null) ? null : value.GetUnderlyingObject())); } catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } }
    /// <summary>
    /// Manages network connection settings.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("Manages network connection settings."), ReadOnly(true)]
    public SocketSettings SocketSettings { get { 
      try { 
        // Read-only. Each read wraps the inner object's GetTlsSessionInfo result in a new
        // SocketSettings.
        SocketSettingsStore cola = this.obj.GetTlsSessionInfo(); 
        return (cola == null) ? null : new SocketSettings(cola);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } } 
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }

    /// <summary>
    /// The TLS client certificate chain.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("The TLS client certificate chain.")]
    public CertificateList TLSClientChain { get { 
      try { 
        // Backed by the inner object's TlsChainCertificates accessors.
        CertificateList2 cola = this.obj.GetTlsChainCertificates(); 
        return (cola == null) ? null : new CertificateList(cola, false, 0);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } 
      set { 
        try { this.obj.SetTlsChainCertificates((CertificateList2)((value == null) ? null : value.GetUnderlyingObject())); } catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } }
    /// <summary>
    /// The TLS server's certificate chain.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), CategoryAttribute("AuthenticodeSigner"), Description("The TLS server's certificate chain.")]
    public CertificateList TLSServerChain { get { 
      try { 
        CertificateList2 cola = this.obj.GetTlsTrustedList(); 
        // Has no setter, and it is the only list here wrapped with true as the second constructor
        // argument; the other lists pass false.
        return (cola == null) ? null : new CertificateList(cola, true, 0);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } 
    }

    /// <summary>
    /// Manages TLS layer settings.
    /// </summary>
    [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("Manages TLS layer settings."), ReadOnly(true)]
    public TLSSettings TLSSettings { get { 
      try { 
        // Read-only. Each read wraps the inner object's GetValidatorInfo result in a new
        // TLSSettings.
        TlsSettingsData cola = this.obj.GetValidatorInfo(); 
        return (cola == null) ? null : new TLSSettings(cola);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } } 
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() {
      return false;
    }

    /// <summary>
    /// A list of trusted certificates for chain validation.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), CategoryAttribute("AuthenticodeSigner"), Description("A list of trusted certificates for chain validation.")]
    public CertificateList TrustedCertificates { get { 
      try { 
        // Backed by the inner object's ClientCertificates accessors, while KnownCertificates uses
        // the TrustedCertificates accessors.
        CertificateList2 cola = this.obj.GetClientCertificates(); 
        return (cola == null) ? null : new CertificateList(cola, false, 0);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } 
      set { 
        try { this.obj.SetClientCertificates((CertificateList2)((value == null) ? null : value.GetUnderlyingObject())); } catch(SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } }
    /// <summary>
    /// Custom unsigned attributes to be included in the electronic signature.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), CategoryAttribute("AuthenticodeSigner"), Description("Custom unsigned attributes to be included in the electronic signature.")]
    public SignatureAttributeList UnsignedAttributes { get { 
      try { 
        // Read-only reference to the unsigned list, wrapped fresh on each read like
        // SignedAttributes.
        RawAttributeList cola = this.obj.GetUnsignedList(); 
        return (cola == null) ? null : new SignatureAttributeList(cola, false, 0);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); } } 
    }

    /// <summary>
    /// The signing time from the signer's computer.
    /// </summary>
    [Browsable(true), DefaultValue(""), CategoryAttribute("AuthenticodeSigner"), Description("The signing time from the signer's computer.")]
    public String ClaimedSigningTime { get { 
      // A plain string pass-through. The constructor seeds "" to match DefaultValue("").
      try { return this.obj.GetSigningTime();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        try { this.obj.SetSigningTime(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Reserved.
    /// </summary>
    [Browsable(true), DefaultValue(false), CategoryAttribute("AuthenticodeSigner"), Description("Reserved.")]
    public bool FIPSMode { get { try { return this.obj.GetDirty();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      // Stored through the inner object's Dirty accessors, which the constructor seeds with false
      // to match DefaultValue(false).
      set { 
        try { this.obj.SetDirty(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// The hash algorithm to be used for signing.
    /// </summary>
    [Browsable(true), DefaultValue("SHA256"), CategoryAttribute("AuthenticodeSigner"), Description("The hash algorithm to be used for signing.")]
    public String HashAlgorithm { get { 
      // Passed to the inner object as given; the constructor seeds "SHA256", matching the
      // attribute.
      try { return this.obj.GetDigestAlgorithm();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        try { this.obj.SetDigestAlgorithm(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Makes the component tolerant to chain validation errors.
    /// </summary>
    [Browsable(true), DefaultValue(false), CategoryAttribute("AuthenticodeSigner"), Description("Makes the component tolerant to chain validation errors.")]
    public bool IgnoreChainValidationErrors { get { try { return this.obj.GetIgnoreChainErrors();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        // The constructor seeds false here, matching DefaultValue(false).
        try { this.obj.SetIgnoreChainErrors(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Use this property to pass the input to component in byte array form.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), CategoryAttribute("AuthenticodeSigner"), Description("Use this property to pass the input to component in byte array form."), Browsable(false)]
    public byte[] InputBytes { get { 
      // Returns the inner object's array as the inner object hands it over.
      try { return this.obj.GetInputBytes();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        // The setter stores a Clone of the array, so later edits to the caller's array do not
        // change the input; null is passed through as null.
        try { this.obj.SetInputBytes(value == null ? null : (byte[])(value).Clone()); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// A path to the executable to be signed.
    /// </summary>
    [Browsable(true), DefaultValue(""), CategoryAttribute("AuthenticodeSigner"), Description("A path to the executable to be signed.")]
    public String InputFile { get { 
      // The constructor seeds "" for this path, the same seed used for OutputFile.
      try { return this.obj.GetInputPath();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        try { this.obj.SetInputPath(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Stream containing the executable to be signed.
    /// </summary>
    [Browsable(false), DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), CategoryAttribute("AuthenticodeSigner"), Description("Stream containing the executable to be signed.")]
    public System.IO.Stream InputStream { get { 
      try { return this.obj.GetInputSource();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        // Stores the stream reference itself; no copy of the stream is made here.
        try { this.obj.SetInputSource(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Switches the component to offline mode.
    /// </summary>
    [Browsable(true), DefaultValue(false), CategoryAttribute("AuthenticodeSigner"), Description("Switches the component to offline mode.")]
    public bool OfflineMode { get { try { return this.obj.GetLogEnabled();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        // Stored through the inner object's LogEnabled accessors, which the constructor seeds with
        // false.
        try { this.obj.SetLogEnabled(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Use this property to read the output the component object has produced.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), CategoryAttribute("AuthenticodeSigner"), Description("Use this property to read the output the component object has produced."), ReadOnly(true), Browsable(false)]
    public byte[] OutputBytes { get { 
      // Read-only; the inner object supplies the bytes.
      try { return this.obj.GetOutputBytes();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } } 
    }
    /// <summary>
    /// The file to save the signed executable to.
    /// </summary>
    [Browsable(true), DefaultValue(""), CategoryAttribute("AuthenticodeSigner"), Description("The file to save the signed executable to.")]
    public String OutputFile { get { 
      try { return this.obj.GetOutputPath();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        // The constructor seeds "" for this path.
        try { this.obj.SetOutputPath(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// The stream where the signed executable should be written to.
    /// </summary>
    [Browsable(false), DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), CategoryAttribute("AuthenticodeSigner"), Description("The stream where the signed executable should be written to.")]
    public System.IO.Stream OutputStream { get { 
      try { return this.obj.GetOutputTarget();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        // Stores the stream reference itself, as InputStream does.
        try { this.obj.SetOutputTarget(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Specifies a pre-defined profile to apply when creating the signature.
    /// </summary>
    [Browsable(true), DefaultValue(""), CategoryAttribute("AuthenticodeSigner"), Description("Specifies a pre-defined profile to apply when creating the signature.")]
    public String Profile { get { 
      // The getter reads GetUserData2 and the setter writes SetUserData; the constructor seeds ""
      // through SetUserData.
      try { return this.obj.GetUserData2();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        try { this.obj.SetUserData(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Specifies whether to remove any existing signatures before signing.
    /// </summary>
    [Browsable(true), DefaultValue(false), CategoryAttribute("AuthenticodeSigner"), Description("Specifies whether to remove any existing signatures before signing.")]
    public bool RemoveExistingSignatures { get { try { return this.obj.GetRemoveExisting();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        // The constructor seeds false, matching DefaultValue(false).
        try { this.obj.SetRemoveExisting(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Specifies the kind(s) of revocation check to perform for all chain certificates.
    /// </summary>
    [Browsable(true), DefaultValue(AuthenticodeSignerRevocationChecks.crcAuto), CategoryAttribute("AuthenticodeSigner"), Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
    public AuthenticodeSignerRevocationChecks RevocationCheck { get { 
      // Plain int casts in both directions. C# enum casts do not check range, so any int the inner
      // object holds comes back as an enum value even when no named member matches it.
      try { return (AuthenticodeSignerRevocationChecks) this.obj.GetAttemptLimit();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        try { this.obj.SetAttemptLimit((int)value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Sets human-readable signature description.
    /// </summary>
    [Browsable(true), DefaultValue(""), CategoryAttribute("AuthenticodeSigner"), Description("Sets human-readable signature description.")]
    public String SignatureDescription { get { 
      try { return this.obj.GetDescription();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        // The constructor seeds "" for the description.
        try { this.obj.SetDescription(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// The index of the signature to timestamp or update.
    /// </summary>
    [Browsable(true), DefaultValue(-1), CategoryAttribute("AuthenticodeSigner"), Description("The index of the signature to timestamp or update.")]
    public int SignatureIndex { get { 
      // The constructor seeds -1, matching DefaultValue(-1).
      try { return this.obj.GetSelectedSignature();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        try { this.obj.SetSelectedSignature(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Sets the URL to include in the signature.
    /// </summary>
    [Browsable(true), DefaultValue(""), CategoryAttribute("AuthenticodeSigner"), Description("Sets the URL to include in the signature.")]
    public String SignatureURL { get { 
      try { return this.obj.GetInfoUrl();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        // The constructor seeds "" for the URL.
        try { this.obj.SetInfoUrl(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Sets the signature statement type.
    /// </summary>
    [Browsable(true), DefaultValue(AuthenticodeSignerStatementTypes.acsIndividual), CategoryAttribute("AuthenticodeSigner"), Description("Sets the signature statement type.")]
    public AuthenticodeSignerStatementTypes StatementType { get { 
      // Cast to and from int without a range check, the same as RevocationCheck.
      try { return (AuthenticodeSignerStatementTypes) this.obj.GetStatementKind();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        try { this.obj.SetStatementKind((int)value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// The address of the timestamping server.
    /// </summary>
    [Browsable(true), DefaultValue(""), CategoryAttribute("AuthenticodeSigner"), Description("The address of the timestamping server.")]
    public String TimestampServer { get { 
      try { return this.obj.GetTimestampServer();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        // The constructor seeds "" for the server address.
        try { this.obj.SetTimestampServer(value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Sets the signature timestamp type.
    /// </summary>
    [Browsable(true), DefaultValue(AuthenticodeSignerTimestampTypes.actTrusted), CategoryAttribute("AuthenticodeSigner"), Description("Sets the signature timestamp type.")]
    public AuthenticodeSignerTimestampTypes TimestampType { get { 
      // Cast to and from int without a range check, the same as RevocationCheck.
      try { return (AuthenticodeSignerTimestampTypes) this.obj.GetTimestampKind();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } }
      set { 
        try { this.obj.SetTimestampKind((int)value); } catch (SecureBlackboxErrorBase e) {  throw new SecureBlackboxAuthenticodeSignerException(e); } } }
    /// <summary>
    /// Contains the complete log of the certificate validation routine.
    /// </summary>
    [Browsable(false), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), CategoryAttribute("AuthenticodeSigner"), Description("Contains the complete log of the certificate validation routine."), ReadOnly(true)]
    public String ValidationLog { get { 
      // Read-only; the text comes from the inner object's GetTlsLog.
      try { return this.obj.GetTlsLog();} catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); } } 
    }
    /// <summary>
    /// Adds a new custom attribute to the generated signature.
    /// </summary>
    /// <param name="OID">Attribute OID.</param>
    /// <param name="value">Attribute value.</param>
    /// <param name="signedAttribute">Indicates whether the attribute is part of the signed attributes.</param>
    /// <returns>An integer value.</returns>
    public int AddAttribute(String OID, byte[] value, bool signedAttribute) {
      // The deferred license check. It runs CheckRuntimeKey only while rtk_pass is false, and
      // marks the instance as passed only when the check returns. A throwing check leaves rtk_pass
      // false, so the next call checks again, and by then a key set through RuntimeLicense may
      // apply. Every public operation below starts with this same line.
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      try { 
        // Returns the inner object's int result unchanged. Only SecureBlackboxErrorBase is
        // translated; other exceptions pass through as they are.
        return this.obj.AddAttribute(/*OID*/OID, /*value*/value, /*signedAttribute*/signedAttribute);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    /// <summary>
    /// Obtain additional system information or set a specific configuration option.
    /// </summary>
    /// <param name="configurationString">A string-formulated command that requests some data from the component or sets a specified config option.</param>
    /// <returns>A config string value.</returns>
    /// <remarks><para> This method provides access to run-time settings of the component that are not represented as properties of the component.</para><para> <b>To set a config option:</b> </para><para><c>object.Config(&quot;IntOption=10&quot;)</c></para><para> sets the </para><para><font face="Courier New">   object.IntOption property value to 10. You can also specify string values using this method: </font></para><para><c>object.Config(&quot;StrOption=some string value&quot;)</c></para><para> sets the </para><para><font face="Courier New">   object.StrOption property to &quot;some string value&quot;. </font></para><para><b>To get the config option value:</b> </para><para><c>txt=object.Config(&quot;IntOption&quot;)</c></para><para> returns the </para><para><font face="Courier New">    object.IntOption propertyâs value. As a shortcut, options can lso be queried and set using the array-like syntax: <br/>object.Config(&quot;IntOption&quot;);<br/>object.Config(&quot;IntOption=10&quot;);</font></para><para>The configuration options are referred to by their int IDs. You can also work with the options using their human-readable names: <br/><font face="Courier New">object.Config(&quot;ErrorPosition&quot;); <br/>object.Config(&quot;ErrorPosition=5&quot;);</font></para></remarks>
    public string Config(string configurationString) {
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      // The exact, case-sensitive string "NodeID" is answered locally from NodeInfo and never
      // reaches the inner object, though the license check above still runs first. For example,
      // "nodeid" or "NodeID=1" is forwarded to HandleConfig.
      if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId();
      try { 
        return this.obj.HandleConfig(/*configurationString*/configurationString);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    /// <summary>
    /// Performs a custom action.
    /// </summary>
    /// <param name="actionID">Action ID.</param>
    /// <param name="actionParams">Action parameters.</param>
    public string DoAction(String actionID, String actionParams) {
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      try { 
        // Both strings go to the inner object unchanged, and its string result is returned as is.
        return this.obj.DoAction(/*actionID*/actionID, /*actionParams*/actionParams);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    /// <summary>
    /// Extracts the output of the asynchronous call from the external component's response.
    /// </summary>
    /// <param name="asyncReply">Asynchronous reply.</param>
    public string ExtractAsyncData(String asyncReply) {
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      try { 
        // Forwards the reply to the inner object's GetUnsupportedString and returns its result
        // unchanged.
        return this.obj.GetUnsupportedString(/*asyncReply*/asyncReply);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    /// <summary>
    /// Resets the component to default state.
    /// </summary>
    public void Reset() {
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      try { 
        // Only the inner object is reset; rtk, rtk_pass and asyncMethodName keep their values.
        this.obj.Reset();
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    /// <summary>
    /// Digitally signs an executable.
    /// </summary>
    public void Sign() {
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      try { 
        // Runs on the caller's thread and blocks until the inner operation returns or throws.
        this.obj.SignFile();
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    public Task SignAsync() {
      if (!this.rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), this.rtk); this.rtk_pass = true; }
      // Any pending async operation blocks this one, not only a pending SignAsync, because all
      // four async methods share the field.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      // Set before StartNew, so a second call made before the Task even starts is already refused.
      asyncMethodName = "SignAsync";

      
      // Failures are rethrown only when no SignCompleted handler is attached. With one, the
      // returned Task finishes normally even when signing failed, and the handler reads
      // ErrorCode and Description to learn the outcome.
      return Task.Factory.StartNew(() => {
        // Captured here so the finally block can tell a failure from a success when it builds the
        // completion args.
        SecureBlackboxErrorBase ex = null;
        try { 
          this.obj.SignFile(); 
        } catch (SecureBlackboxErrorBase e) { ex = e; if (SignCompleted == null) throw new SecureBlackboxAuthenticodeSignerException(e); return;
        } finally { 
          // The name is cleared before the completion event fires, so a SignCompleted handler can
          // start the next async call. An exception other than SecureBlackboxErrorBase skips the
          // catch and leaves ex null, so an attached handler sees empty error fields while the
          // Task still faults.
          asyncMethodName = ""; if (SignCompleted != null) {
            AuthenticodeSignerAsyncCompletedEventArgs e = new AuthenticodeSignerAsyncCompletedEventArgs();
            if (ex != null) {
              e._ErrorCode = ex.GetErrorCode(); 
              e._Description = ex.GetDescription();
            }
            SignCompleted(this, e);
          }
        }
      } );
    }
    /// <summary>
    /// Digitally signs an executable. This is the asynchronous version of [C_HPMETHOD varname=AuthenticodeSigner.Sign]. 
    /// </summary>
    public string SignAsyncBegin() {
      // Only runs the license check and returns the inner object's GetUnsupportedValue result
      // unchanged; asyncMethodName is not involved.
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      try { 
        return this.obj.GetUnsupportedValue();
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    /// <summary>
    /// Completes the Authenticode signing step. This is the asynchronous version of [C_HPMETHOD Sign]. 
    /// </summary>
    /// <param name="asyncReply">Asynchronous reply.</param>
    public void SignAsyncEnd(String asyncReply) {
      // Passes the reply string straight to the inner object's SetUnsupported; nothing is
      // returned.
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      try { 
        this.obj.SetUnsupported(/*asyncReply*/asyncReply);
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    /// <summary>
    /// Digitally signs an executable using an external data signing service.
    /// </summary>
    public void SignExternal() {
      // The synchronous form of SignExternalAsync. It runs SignFileRemote on the caller's thread
      // and translates its errors.
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      try { 
        this.obj.SignFileRemote();
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    public Task SignExternalAsync() {
      if (!this.rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), this.rtk); this.rtk_pass = true; }
      // Shares the pending guard with the other async methods; for example, while SignAsync is
      // running this throws "The previous call to 'SignAsync' has not yet completed."
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "SignExternalAsync";

      
      // Same pattern as SignAsync. Errors come back through SignExternalCompleted when it is
      // attached; with no handler a SecureBlackboxErrorBase faults the Task.
      return Task.Factory.StartNew(() => {
        // Captured for the finally block, exactly as in SignAsync.
        SecureBlackboxErrorBase ex = null;
        try { 
          this.obj.SignFileRemote(); 
        } catch (SecureBlackboxErrorBase e) { ex = e; if (SignExternalCompleted == null) throw new SecureBlackboxAuthenticodeSignerException(e); return;
        } finally { 
          // Cleared before SignExternalCompleted runs, so the handler may start another async
          // call.
          asyncMethodName = ""; if (SignExternalCompleted != null) {
            AuthenticodeSignerAsyncCompletedEventArgs e = new AuthenticodeSignerAsyncCompletedEventArgs();
            if (ex != null) {
              e._ErrorCode = ex.GetErrorCode(); 
              e._Description = ex.GetDescription();
            }
            SignExternalCompleted(this, e);
          }
        }
      } );
    }

    /// <summary>
    /// Timestamps an already-signed executable.
    /// </summary>
    public void Timestamp() {
      // Runs TimestampSignedFile synchronously on the caller's thread.
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      try { 
        this.obj.TimestampSignedFile();
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    public Task TimestampAsync() {
      if (!this.rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), this.rtk); this.rtk_pass = true; }
      // Refused while any of the four async operations is pending.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "TimestampAsync";

      
      // Same pattern as SignAsync. Errors come back through TimestampCompleted when it is attached.
      return Task.Factory.StartNew(() => {
        // Holds a SecureBlackboxErrorBase failure so the finally block can copy its code and
        // description into the completion args.
        SecureBlackboxErrorBase ex = null;
        try { 
          this.obj.TimestampSignedFile(); 
        } catch (SecureBlackboxErrorBase e) { ex = e; if (TimestampCompleted == null) throw new SecureBlackboxAuthenticodeSignerException(e); return;
        } finally { 
          // Cleared first so a TimestampCompleted handler can begin another async call.
          asyncMethodName = ""; if (TimestampCompleted != null) {
            AuthenticodeSignerAsyncCompletedEventArgs e = new AuthenticodeSignerAsyncCompletedEventArgs();
            if (ex != null) {
              e._ErrorCode = ex.GetErrorCode(); 
              e._Description = ex.GetDescription();
            }
            TimestampCompleted(this, e);
          }
        }
      } );
    }

    /// <summary>
    /// Updates an already-signed executable.
    /// </summary>
    public void Update() {
      // Runs ApplyAttributesToFile synchronously on the caller's thread.
      if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), rtk); rtk_pass = true; }
      try { 
        this.obj.ApplyAttributesToFile();
      } catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxAuthenticodeSignerException(e); }
    }

    public Task UpdateAsync() {
      if (!this.rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(218, typeof(AuthenticodeSigner), this.rtk); this.rtk_pass = true; }
      // Refused while any of the four async operations is pending.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "UpdateAsync";

      
      // Same pattern as SignAsync. Errors come back through UpdateCompleted when it is attached.
      return Task.Factory.StartNew(() => {
        // Holds a SecureBlackboxErrorBase failure so the finally block can report it through
        // UpdateCompleted.
        SecureBlackboxErrorBase ex = null;
        try { 
          this.obj.ApplyAttributesToFile(); 
        } catch (SecureBlackboxErrorBase e) { ex = e; if (UpdateCompleted == null) throw new SecureBlackboxAuthenticodeSignerException(e); return;
        } finally { 
          // Cleared before UpdateCompleted runs; with no handler attached, a
          // SecureBlackboxErrorBase failure faults the returned Task instead.
          asyncMethodName = ""; if (UpdateCompleted != null) {
            AuthenticodeSignerAsyncCompletedEventArgs e = new AuthenticodeSignerAsyncCompletedEventArgs();
            if (ex != null) {
              e._ErrorCode = ex.GetErrorCode(); 
              e._Description = ex.GetDescription();
            }
            UpdateCompleted(this, e);
          }
        }
      } );
    }

  }
}
