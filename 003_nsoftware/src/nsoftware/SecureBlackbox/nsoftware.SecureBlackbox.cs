/*
 * FTPServer exposes an FTP server as a component by wrapping a Core.FtpServerHost that the
 * constructor creates, fills with defaults and hands this instance plus a lock object.
 * Configuration properties forward each read and write to that host and turn its
 * SecureBlackboxException2 into a public exception type. The public Fire methods, hidden from
 * editors, raise the matching events: single-element arrays carry values into the event args and,
 * after the handler, back out to the caller, while handler exceptions go to OnError and the host's
 * SetError. Operations run a one-time runtime license check gated by rtk_pass before forwarding,
 * and the three Async methods share one busy marker.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox {
  public class FTPServer : IDisposable, Core.IServerHost, Core.IEngineHost  {
    /// <summary>
    /// Engine object behind the component. It is created once in the constructor, and most members
    /// here simply forward to it. If its constructor throws, the field stays null.
    /// </summary>
    private Core.FtpServerHost obj;
    /// <summary>
    /// Lock object created in the constructor and passed to the host together with this instance.
    /// No member of this class locks on it.
    /// </summary>
    private object syncObj;
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Runtime license key. It comes from the constructor argument or the RuntimeLicense setter, or
    /// is filled lazily by the RuntimeLicense getter. Null means no key has been supplied yet, and
    /// null is what the lazy license checks pass on.
    /// </summary>
    private string rtk;
    /// <summary>
    /// True once the license check has passed or was found unnecessary. While it is false, each
    /// public operation calls CheckLicense with the current rtk and then sets it, so a successful
    /// check runs at most once per instance.
    /// </summary>
    private bool rtk_pass;
    /// <summary>
    /// License object that MyDispose disposes and then sets to null.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// Static cache consulted first by GetHttpContext. When it is null, the lookup falls back to
    /// GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
    /// <summary>
    /// Fallback lookup for GetHttpContext. It returns null in every case.
    /// </summary>
    private static object GetHttpContextBase(){return null;}

    /// <summary>
    /// Returns httpCtx when it is set and the fallback otherwise. Any exception thrown during the
    /// lookup becomes a null result instead of reaching the caller.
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
    /// Parameterless form with no container and no key. Unless LicenseChecker reports support,
    /// rtk_pass stays false and the license check moves to the first operation.
    /// </summary>
    public FTPServer() : this(null, null) {
    }
    
    /// <summary>
    /// Takes a key up front. The constructor checks it at once, so later operations skip the check.
    /// </summary>
    public FTPServer(string rtk) : this(null, rtk) {
    }

    /// <summary>
    /// Registers the component with a designer container and supplies no key, so licensing behaves
    /// as in the parameterless form.
    /// </summary>
    public FTPServer(System.ComponentModel.IContainer container) : this(container, null) {
    }

    /// <summary>
    /// Name of the Async operation now running, or empty when none is. CleanupAsync, StartAsync and
    /// StopAsync all read and write this one field, so while any of them is pending the others are
    /// rejected. The synchronous methods never look at it.
    /// </summary>
    private string asyncMethodName = "";
    /// <summary>
    /// Steps run in a fixed order. The endpoint connection comes first, then the host is created
    /// and given its defaults, and licensing runs last, after the host already exists.
    /// </summary>
    public FTPServer(System.ComponentModel.IContainer container, string rtk) {
      // A non-null container takes ownership through a handle. Disposing the container later
      // disposes this component.
      if (container != null) {
        container.Add(new ContainerHandle(this));
      }

      // Connects the outer endpoint before the host is built. This runs for every instance,
      // including one whose license check later throws.
      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

      // A SecureBlackboxException2 from any step below is swallowed and stops the remaining
      // defaults. The instance is still constructed, keeping whatever settings were applied before
      // the failure.
      try {
				syncObj = new Object();
        // The host receives this instance and the lock object, so it can reach the public Fire
        // methods and the IServerHost and IEngineHost members.
        obj = new Core.FtpServerHost(this, syncObj);
        // Each default set here matches the DefaultValue attribute on the corresponding property.
        // Examples are Port 21, HandshakeTimeout 20000 ms (20 seconds) and SessionTimeout 360000
        // ms (6 minutes). A fresh instance therefore reads as "at default" in the designer, and
        // none of these values is serialized.
        obj.SetAllowAnonymous (false);
        obj.SetDataHost ("");
        obj.SetDataPortRangeFrom (0);
        obj.SetDataPortRangeTo (0);
        // SetDirty backs the FIPSMode property; false matches that property's default.
        obj.SetDirty (false);
        obj.SetHandshakeTimeout (20000);
        obj.SetHost ("");
        obj.SetImplicitSsl (false);
        obj.SetPassiveModeHost ("");
        obj.SetPort (21);
        obj.SetReadOnly (false);
        obj.SetRootDirectory ("");
        // 63 is the same value as the 0x3f declared as the default of SecurityOptions.
        obj.SetSecurityOptions (63);
        obj.SetSessionTimeout (360000);
        obj.SetUseUtf8 (true);
      } catch (Core.SecureBlackboxException2) {
      }
      // When licensing is reported as supported, no key is needed. The check is marked as passed
      // and rtk stays null.
      if (Core.LicenseChecker.IsSupported()) {
        rtk_pass = true;
        return;
      }
      // The key is stored before it is checked. If CheckLicense throws, the exception leaves the
      // constructor. Otherwise the check is marked as passed and the key is sent to the outer
      // endpoint. With no key at all, rtk_pass stays false and the first operation performs the
      // check.
      if (rtk != null) {
        this.rtk = rtk;
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        return;
      }
    }


    /// <summary>
    /// Called only from Dispose(true). It disposes lob and clears it first, then disposes the host.
    /// Event handlers stay attached.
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
    /// Reads return the cached key when it is non-empty and otherwise ask the license store,
    /// caching the answer. Writes accept a new key or the reset marker "-". The property is hidden
    /// from the grid but serialized as content.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
    [DefaultValue ("")]
    [Description ("Runtime license key (derived automatically from the development license).")]
    [Category ("FTPServer")]
    public string RuntimeLicense {
      get {
        if ((rtk != null) && (rtk.Length > 0)) {
          return rtk;
        }
        // Any exception from the store is swallowed, so a failed lookup yields an empty string
        // rather than an error.
        try {
          // ik is required by the store's signature; the value it returns is not read here.
          int ik = 0;
          rtk = Core.RuntimeLicenseStore.GetLicenseKey (702, typeof(FTPServer), ref ik);
        }
        catch (Exception) {
        }
        // Only a non-empty result is sent to the endpoint. An empty string may end up cached in
        // rtk without being forwarded.
        if (!string.IsNullOrEmpty(rtk)) {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
        // Null means the store produced nothing, and that is reported to the caller as an empty
        // string.
        if (rtk != null) {
          return rtk;
        }
        return "";
      }
      set {
        // "-" is a reset marker. It drops the cached key and clears the endpoint's key, so the
        // next read asks the store again.
        if (value == "-") {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
          return;
        }
        // Null or empty values are ignored and leave the current key in place. The setter never
        // touches rtk_pass, so a key set after a passed check is not checked again.
        if ((value != null) && (value.Length > 0)) {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }

    /// <summary>
    /// Cleanup runs only when disposing is true; a call with false does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (disposing) {
        MyDispose();
      }
    }

    /// <summary>
    /// Public dispose entry. It runs the managed cleanup, then tells the runtime that this object
    /// needs no finalizer call.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Raised by FireSupercoreIntercept with an operation id, a string id and an object supplied by
    /// the host. No values are copied back afterward.
    /// </summary>
    [Description ("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    /// <summary>
    /// Raised by FireAccept before a connection gets an id. The handler's Accept value is copied
    /// back to the host.
    /// </summary>
    [Description ("Reports an incoming connection.")]
    public event OnAcceptHandler OnAccept;

    /// <summary>
    /// The After events report a finished operation. Each carries an OperationStatus that the
    /// handler may change, and its Fire method copies that value back to the host.
    /// </summary>
    [Description ("Signals the completion of a directory change operation.")]
    public event OnAfterChangeDirectoryHandler OnAfterChangeDirectory;

    [Description ("Signals the completion of a directory creation operation.")]
    public event OnAfterCreateDirectoryHandler OnAfterCreateDirectory;

    [Description ("Signals the completion of a directory removal operation.")]
    public event OnAfterRemoveDirectoryHandler OnAfterRemoveDirectory;

    [Description ("Signals the completion of a file removal operation.")]
    public event OnAfterRemoveFileHandler OnAfterRemoveFile;

    [Description ("Signals the completion of a file renaming operation.")]
    public event OnAfterRenameFileHandler OnAfterRenameFile;

    [Description ("Signals the completion of an attribute request.")]
    public event OnAfterRequestAttributesHandler OnAfterRequestAttributes;

    /// <summary>
    /// The handler's Allow and BasePath values are both returned to the host through
    /// FireAuthAttempt.
    /// </summary>
    [Description ("Fires when a connected client makes an authentication attempt.")]
    public event OnAuthAttemptHandler OnAuthAttempt;

    /// <summary>
    /// The Before events carry an Action integer that the handler may change; its Fire method
    /// writes that integer back for the host to act on.
    /// </summary>
    [Description ("Notifies about an incoming change directory request.")]
    public event OnBeforeChangeDirectoryHandler OnBeforeChangeDirectory;

    [Description ("Notifies about an incoming create directory request.")]
    public event OnBeforeCreateDirectoryHandler OnBeforeCreateDirectory;

    [Description ("Notifies about an incoming file download request.")]
    public event OnBeforeDownloadFileHandler OnBeforeDownloadFile;

    [Description ("Notifies about an incoming file listing request.")]
    public event OnBeforeFindHandler OnBeforeFind;

    [Description ("Notifies about an incoming directory removal request.")]
    public event OnBeforeRemoveDirectoryHandler OnBeforeRemoveDirectory;

    [Description ("Notifies about an incoming file removal request.")]
    public event OnBeforeRemoveFileHandler OnBeforeRemoveFile;

    [Description ("Notifies about an incoming file rename request.")]
    public event OnBeforeRenameFileHandler OnBeforeRenameFile;

    [Description ("Notifies about an incoming attributes request.")]
    public event OnBeforeRequestAttributesHandler OnBeforeRequestAttributes;

    /// <summary>
    /// The handler may rewrite both the reply code and the reply text; FireBeforeSendReply copies
    /// both back.
    /// </summary>
    [Description ("Notifies the application of a command reply being sent.")]
    public event OnBeforeSendReplyHandler OnBeforeSendReply;

    [Description ("Notifies about an incoming file upload request.")]
    public event OnBeforeUploadFileHandler OnBeforeUploadFile;

    /// <summary>
    /// The override events let a handler supply the outcome of an operation through
    /// OperationStatus. ChangeDirectory, CreateDirectory, RemoveDirectory and FindInit also return
    /// a possibly changed directory string.
    /// </summary>
    [Description ("An override for a directory change operation.")]
    public event OnChangeDirectoryHandler OnChangeDirectory;

    [Description ("Signals that a command has been processed by the server.")]
    public event OnCommandProcessedHandler OnCommandProcessed;

    /// <summary>
    /// The handler's Ignore flag is copied back to the host by FireCommandReceived.
    /// </summary>
    [Description ("Signals that a command has been received from the client.")]
    public event OnCommandReceivedHandler OnCommandReceived;

    [Description ("Reports an accepted connection.")]
    public event OnConnectHandler OnConnect;

    [Description ("An override for a directory creation operation.")]
    public event OnCreateDirectoryHandler OnCreateDirectory;

    [Description ("Fires to report a disconnected client.")]
    public event OnDisconnectHandler OnDisconnect;

    [Description ("The component fires this event to notify the application about the start of a file download.")]
    public event OnDownloadBeginHandler OnDownloadBegin;

    [Description ("Reports the completion of the download operation.")]
    public event OnDownloadEndHandler OnDownloadEnd;

    [Description ("An override for a file download initiation operation.")]
    public event OnDownloadFileHandler OnDownloadFile;

    [Description ("Reports the progress of an active download operation.")]
    public event OnDownloadProgressHandler OnDownloadProgress;

    /// <summary>
    /// Besides errors the host reports through FireError, this event receives exceptions thrown by
    /// the handlers of the other events. Each such exception arrives wrapped in a
    /// SecureBlackboxException2 built with -1, and only ErrorCode and Description are filled.
    /// </summary>
    [Description ("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    /// <summary>
    /// The handler's SignedData value is returned to the host through FireExternalSign.
    /// </summary>
    [Description ("Handles remote or external signing initiated by the server protocol.")]
    public event OnExternalSignHandler OnExternalSign;

    [Description ("Signals the completion of a directory listing request.")]
    public event OnFindCloseHandler OnFindClose;

    [Description ("An override for a directory listing initiation operation.")]
    public event OnFindInitHandler OnFindInit;

    [Description ("An override for a directory listing entry request operation.")]
    public event OnFindNextHandler OnFindNext;

    [Description ("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    /// <summary>
    /// ReadFile and WriteFile return only an OperationStatus through their Fire methods; ReadFile
    /// also tells the handler the requested Size.
    /// </summary>
    [Description ("Requests a piece of file data from the application.")]
    public event OnReadFileHandler OnReadFile;

    [Description ("An override for a directory removal operation.")]
    public event OnRemoveDirectoryHandler OnRemoveDirectory;

    [Description ("An override for a file remove operation.")]
    public event OnRemoveFileHandler OnRemoveFile;

    [Description ("An override for a file rename operation.")]
    public event OnRenameFileHandler OnRenameFile;

    [Description ("An override for an attribute request.")]
    public event OnRequestAttributesHandler OnRequestAttributes;

    /// <summary>
    /// The handler's Accept flag is copied back by FireTLSCertValidate.
    /// </summary>
    [Description ("Fires when a client certificate needs to be validated.")]
    public event OnTLSCertValidateHandler OnTLSCertValidate;

    [Description ("Reports the setup of a TLS session.")]
    public event OnTLSEstablishedHandler OnTLSEstablished;

    /// <summary>
    /// The handler's Abort flag is copied back by FireTLSHandshake.
    /// </summary>
    [Description ("Fires when a newly established client connection initiates a TLS handshake.")]
    public event OnTLSHandshakeHandler OnTLSHandshake;

    /// <summary>
    /// The handler's PSK and Ciphersuite values are both copied back by FireTLSPSK.
    /// </summary>
    [Description ("Requests a pre-shared key for TLS-PSK.")]
    public event OnTLSPSKHandler OnTLSPSK;

    [Description ("Reports closure of a TLS session.")]
    public event OnTLSShutdownHandler OnTLSShutdown;

    [Description ("This event is fired when a customized upload or download operation completes.")]
    public event OnTransferCompletedHandler OnTransferCompleted;

    [Description ("The server fires this event to notify the application about the start of a file upload operation.")]
    public event OnUploadBeginHandler OnUploadBegin;

    [Description ("Reports the completion of the upload operation.")]
    public event OnUploadEndHandler OnUploadEnd;

    [Description ("An override for a file upload initiation operation.")]
    public event OnUploadFileHandler OnUploadFile;

    [Description ("Reports the progress of an active upload operation.")]
    public event OnUploadProgressHandler OnUploadProgress;

    [Description ("Hands a piece of file data to the application.")]
    public event OnWriteFileHandler OnWriteFile;

    /// <summary>
    /// Completion events for CleanupAsync, StartAsync and StopAsync. Each fires inside the task
    /// that its Async method started, after the busy marker has been cleared.
    /// </summary>
    public event OnCleanupCompletedHandler CleanupCompleted;
    public event OnStartCompletedHandler StartCompleted;
    public event OnStopCompletedHandler StopCompleted;


    /// <summary>
    /// Both accessors forward straight to the host's context. Unlike the other properties they do
    /// not translate exceptions, so a SecureBlackboxException2 would surface unchanged.
    /// </summary>
    [Description ("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden) ]
    public object SyncRoot {
      get { 
				return obj.GetContext (); 
			}
      set {
        obj.SetContext (value);
      }
    }
    /// <summary>
    /// Passes the host's operation id, string id and object to OnSupercoreIntercept. The args
    /// fields are filled directly, and nothing is copied back once the handler returns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      // Every Fire method has this shape. Without a handler nothing happens and output arrays keep
      // the host's values. Otherwise a new args object is filled, with Charset taken from
      // obj.GetName(), and the handler runs. Any handler exception is wrapped, reported through
      // OnError if one is attached, and passed to obj.SetError; it is never rethrown to the
      // caller.
      if (OnSupercoreIntercept != null) {
        FTPServerSupercoreInterceptEventArgs e = new FTPServerSupercoreInterceptEventArgs ();
        e.Charset = obj.GetName ();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
          OnSupercoreIntercept(this, e);
        } catch (Exception ex) {
          // The wrapper keeps the original exception and puts the event name into its message, so
          // OnError and the host can tell which handler failed.
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            // The OnError args built here get only ErrorCode and Description. ConnectionID, Fatal
            // and Remote are left unset.
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          // SetError runs after OnError, whether or not OnError is attached, so the host learns of
          // the failure in every case that reaches this line.
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Lets the handler accept or refuse an incoming connection by remote address and port. accept
    /// must hold at least one element. Its first value seeds e.Accept and receives the handler's
    /// value afterward. For example, if accept[0] is true and the handler sets Accept to false,
    /// accept[0] is false on return.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
      if (OnAccept != null) {
        FTPServerAcceptEventArgs e = new FTPServerAcceptEventArgs ();
        e.Charset = obj.GetName ();
        e._RemoteAddress = remoteAddress;
        e._RemotePort = remotePort;
        // Reading accept[0] happens outside the try, so an empty array throws to the host before
        // any handler runs.
        e._Accept = accept[0];
        try {
          OnAccept(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        // The copy-back runs after the catch, so the last value a throwing handler assigned to
        // Accept is still kept.
        accept[0] = e._Accept;
      }
    }
    /// <summary>
    /// Reports a finished directory change. operationStatus[0] seeds OperationStatus and then
    /// receives the handler's value, so a handler can alter the status the host sees. Directory is
    /// passed in only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterChangeDirectory(long connectionID, string directory, int[] operationStatus) {
      if (OnAfterChangeDirectory != null) {
        FTPServerAfterChangeDirectoryEventArgs e = new FTPServerAfterChangeDirectoryEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory;
        e._OperationStatus = operationStatus[0];
        try {
          OnAfterChangeDirectory(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the AfterChangeDirectory event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports a finished directory creation. The directory goes in only, while operationStatus[0]
    /// goes in and comes back with the handler's value, even if the handler threw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterCreateDirectory(long connectionID, string directory, int[] operationStatus) {
      if (OnAfterCreateDirectory != null) {
        FTPServerAfterCreateDirectoryEventArgs e = new FTPServerAfterCreateDirectoryEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory;
        e._OperationStatus = operationStatus[0];
        try {
          OnAfterCreateDirectory(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the AfterCreateDirectory event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports a finished directory removal. It follows the same in-and-out rule for
    /// operationStatus[0] as the other After events; the directory path is not returned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterRemoveDirectory(long connectionID, string directory, int[] operationStatus) {
      if (OnAfterRemoveDirectory != null) {
        FTPServerAfterRemoveDirectoryEventArgs e = new FTPServerAfterRemoveDirectoryEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory;
        e._OperationStatus = operationStatus[0];
        try {
          OnAfterRemoveDirectory(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the AfterRemoveDirectory event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports a finished file removal for path. Only operationStatus[0] is written back, after the
    /// handler returns or throws.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterRemoveFile(long connectionID, string path, int[] operationStatus) {
      if (OnAfterRemoveFile != null) {
        FTPServerAfterRemoveFileEventArgs e = new FTPServerAfterRemoveFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        try {
          OnAfterRemoveFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the AfterRemoveFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports a finished rename. oldPath and newPath are inputs only, and the handler can change
    /// only OperationStatus, which is copied back into operationStatus[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterRenameFile(long connectionID, string oldPath, string newPath, int[] operationStatus) {
      if (OnAfterRenameFile != null) {
        FTPServerAfterRenameFileEventArgs e = new FTPServerAfterRenameFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._OldPath = oldPath;
        e._NewPath = newPath;
        e._OperationStatus = operationStatus[0];
        try {
          OnAfterRenameFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the AfterRenameFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports the end of an attribute request for path. The handler's OperationStatus replaces
    /// operationStatus[0]; with no handler the host's value is left untouched.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterRequestAttributes(long connectionID, string path, int[] operationStatus) {
      if (OnAfterRequestAttributes != null) {
        FTPServerAfterRequestAttributesEventArgs e = new FTPServerAfterRequestAttributesEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        try {
          OnAfterRequestAttributes(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the AfterRequestAttributes event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Asks the handler to decide a login. username and password go in only, while allow[0] and
    /// basePath[0] both seed the args and receive the handler's values. Both copies happen after
    /// the catch, so if a handler sets Allow to true and then throws, allow[0] is still true on
    /// return while the error goes through SetError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthAttempt(long connectionID, string username, string password, bool[] allow, string[] basePath) {
      if (OnAuthAttempt != null) {
        FTPServerAuthAttemptEventArgs e = new FTPServerAuthAttemptEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Username = username;
        e._Password = password;
        e._Allow = allow[0];
        e._BasePath = basePath[0];
        try {
          OnAuthAttempt(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        allow[0] = e._Allow;
        basePath[0] = e._BasePath;
      }
    }
    /// <summary>
    /// Asks the handler how to treat a change-directory request. action[0] seeds Action, and
    /// whatever integer the handler leaves there is written back for the host.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeChangeDirectory(long connectionID, string directory, int[] action) {
      if (OnBeforeChangeDirectory != null) {
        FTPServerBeforeChangeDirectoryEventArgs e = new FTPServerBeforeChangeDirectoryEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory;
        e._Action = action[0];
        try {
          OnBeforeChangeDirectory(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the BeforeChangeDirectory event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Same decision pattern for a directory creation. Only the Action integer flows back; the
    /// directory string is not returned even if the handler edits the args.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeCreateDirectory(long connectionID, string directory, int[] action) {
      if (OnBeforeCreateDirectory != null) {
        FTPServerBeforeCreateDirectoryEventArgs e = new FTPServerBeforeCreateDirectoryEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory;
        e._Action = action[0];
        try {
          OnBeforeCreateDirectory(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the BeforeCreateDirectory event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Decision point before a download. restartAt is the offset the client asked to resume from
    /// and goes in only; action[0] goes in and comes back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeDownloadFile(long connectionID, string path, long restartAt, int[] action) {
      if (OnBeforeDownloadFile != null) {
        FTPServerBeforeDownloadFileEventArgs e = new FTPServerBeforeDownloadFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._RestartAt = restartAt;
        e._Action = action[0];
        try {
          OnBeforeDownloadFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the BeforeDownloadFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Decision point before a directory listing of directory. action[0] receives the handler's
    /// Action, including after a handler exception.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeFind(long connectionID, string directory, int[] action) {
      if (OnBeforeFind != null) {
        FTPServerBeforeFindEventArgs e = new FTPServerBeforeFindEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory;
        e._Action = action[0];
        try {
          OnBeforeFind(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the BeforeFind event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Decision point before a directory removal. It uses the same action[0] round trip as the
    /// other Before events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeRemoveDirectory(long connectionID, string directory, int[] action) {
      if (OnBeforeRemoveDirectory != null) {
        FTPServerBeforeRemoveDirectoryEventArgs e = new FTPServerBeforeRemoveDirectoryEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory;
        e._Action = action[0];
        try {
          OnBeforeRemoveDirectory(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the BeforeRemoveDirectory event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Decision point before a file removal of path. With no handler attached, action[0] keeps the
    /// host's value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeRemoveFile(long connectionID, string path, int[] action) {
      if (OnBeforeRemoveFile != null) {
        FTPServerBeforeRemoveFileEventArgs e = new FTPServerBeforeRemoveFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Action = action[0];
        try {
          OnBeforeRemoveFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the BeforeRemoveFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Decision point before a rename from oldPath to newPath. Both paths go in only, and the
    /// handler's Action is returned in action[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeRenameFile(long connectionID, string oldPath, string newPath, int[] action) {
      if (OnBeforeRenameFile != null) {
        FTPServerBeforeRenameFileEventArgs e = new FTPServerBeforeRenameFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._OldPath = oldPath;
        e._NewPath = newPath;
        e._Action = action[0];
        try {
          OnBeforeRenameFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the BeforeRenameFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Decision point before an attribute request for path. It uses the usual action[0] round trip.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeRequestAttributes(long connectionID, string path, int[] action) {
      if (OnBeforeRequestAttributes != null) {
        FTPServerBeforeRequestAttributesEventArgs e = new FTPServerBeforeRequestAttributesEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Action = action[0];
        try {
          OnBeforeRequestAttributes(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the BeforeRequestAttributes event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Gives the handler the reply about to be sent for command. code[0] and reply[0] seed the
    /// args, and both are replaced with the handler's values. For example, if code[0] is 550 and
    /// the handler sets Code to 450, code[0] is 450 on return. command goes in only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeSendReply(long connectionID, int[] code, string[] reply, string command) {
      if (OnBeforeSendReply != null) {
        FTPServerBeforeSendReplyEventArgs e = new FTPServerBeforeSendReplyEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Code = code[0];
        e._Reply = reply[0];
        e._Command = command;
        try {
          OnBeforeSendReply(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the BeforeSendReply event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        code[0] = e._Code;
        reply[0] = e._Reply;
      }
    }
    /// <summary>
    /// Decision point before an upload. restartAt and append describe the requested write and go in
    /// only; action[0] goes in and comes back with the handler's Action.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeUploadFile(long connectionID, string path, long restartAt, bool append, int[] action) {
      if (OnBeforeUploadFile != null) {
        FTPServerBeforeUploadFileEventArgs e = new FTPServerBeforeUploadFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._RestartAt = restartAt;
        e._Append = append;
        e._Action = action[0];
        try {
          OnBeforeUploadFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the BeforeUploadFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        action[0] = e._Action;
      }
    }
    /// <summary>
    /// Override for a directory change. directory[0] and operationStatus[0] both seed the args, and
    /// both are overwritten with the handler's values. This lets the handler change the resulting
    /// directory as well as the status.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireChangeDirectory(long connectionID, string[] directory, int[] operationStatus) {
      if (OnChangeDirectory != null) {
        FTPServerChangeDirectoryEventArgs e = new FTPServerChangeDirectoryEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory[0];
        e._OperationStatus = operationStatus[0];
        try {
          OnChangeDirectory(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ChangeDirectory event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        directory[0] = e._Directory;
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports a processed command with its current directory and reply code. All parameters go in
    /// only, so nothing the handler does returns to the host apart from errors.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCommandProcessed(long connectionID, string currentDirectory, string command, int replyCode) {
      if (OnCommandProcessed != null) {
        FTPServerCommandProcessedEventArgs e = new FTPServerCommandProcessedEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._CurrentDirectory = currentDirectory;
        e._Command = command;
        e._ReplyCode = replyCode;
        try {
          OnCommandProcessed(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the CommandProcessed event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Reports a received command and its parameters. ignore[0] seeds Ignore and receives the
    /// handler's choice after it returns or throws.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCommandReceived(long connectionID, string command, string parameters, bool[] ignore) {
      if (OnCommandReceived != null) {
        FTPServerCommandReceivedEventArgs e = new FTPServerCommandReceivedEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Command = command;
        e._Parameters = parameters;
        e._Ignore = ignore[0];
        try {
          OnCommandReceived(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the CommandReceived event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        ignore[0] = e._Ignore;
      }
    }
    /// <summary>
    /// Reports an accepted connection with its id, remote address and port. There are no output
    /// values.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnect(long connectionID, string remoteAddress, int port) {
      if (OnConnect != null) {
        FTPServerConnectEventArgs e = new FTPServerConnectEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._RemoteAddress = remoteAddress;
        e._Port = port;
        try {
          OnConnect(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Override for directory creation. directory[0] and operationStatus[0] are each read before
    /// the handler and overwritten after it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCreateDirectory(long connectionID, string[] directory, int[] operationStatus) {
      if (OnCreateDirectory != null) {
        FTPServerCreateDirectoryEventArgs e = new FTPServerCreateDirectoryEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory[0];
        e._OperationStatus = operationStatus[0];
        try {
          OnCreateDirectory(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the CreateDirectory event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        directory[0] = e._Directory;
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports a disconnected client by id only. Nothing is returned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnect(long connectionID) {
      if (OnDisconnect != null) {
        FTPServerDisconnectEventArgs e = new FTPServerDisconnectEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        try {
          OnDisconnect(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Reports the start of a download of path. This is a notification only, with nothing copied
    /// back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDownloadBegin(long connectionID, string path) {
      if (OnDownloadBegin != null) {
        FTPServerDownloadBeginEventArgs e = new FTPServerDownloadBeginEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        try {
          OnDownloadBegin(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the DownloadBegin event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Reports the end of a download of path. This is also a notification with no outputs.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDownloadEnd(long connectionID, string path) {
      if (OnDownloadEnd != null) {
        FTPServerDownloadEndEventArgs e = new FTPServerDownloadEndEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        try {
          OnDownloadEnd(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the DownloadEnd event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Override for starting a download. path and restartAt go in, and operationStatus[0] receives
    /// the handler's OperationStatus.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDownloadFile(long connectionID, string path, long restartAt, int[] operationStatus) {
      if (OnDownloadFile != null) {
        FTPServerDownloadFileEventArgs e = new FTPServerDownloadFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._RestartAt = restartAt;
        e._OperationStatus = operationStatus[0];
        try {
          OnDownloadFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the DownloadFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports download progress as progress out of total, for example 4096 of 16384. These values
    /// go in only and are not returned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDownloadProgress(long connectionID, string path, long progress, long total) {
      if (OnDownloadProgress != null) {
        FTPServerDownloadProgressEventArgs e = new FTPServerDownloadProgressEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Progress = progress;
        e._Total = total;
        try {
          OnDownloadProgress(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the DownloadProgress event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Raises OnError for errors reported by the host and fills ConnectionID, Fatal and Remote,
    /// unlike the wrapped handler errors. A handler exception here goes straight to SetError
    /// instead of back to OnError, which would call the failing handler again.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(long connectionID, int errorCode, bool fatal, bool remote, string description) {
      if (OnError != null) {
        FTPServerErrorEventArgs e = new FTPServerErrorEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._ErrorCode = errorCode;
        e._Fatal = fatal;
        e._Remote = remote;
        e._Description = description;
        try {
          OnError(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Passes an external signing request to the handler: connection, operation id, hash algorithm,
    /// parameters and data. Only signedData[0] goes in and comes back, and it holds whatever the
    /// handler left in SignedData.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
      if (OnExternalSign != null) {
        FTPServerExternalSignEventArgs e = new FTPServerExternalSignEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        e._SignedData = signedData[0];
        try {
          OnExternalSign(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        signedData[0] = e._SignedData;
      }
    }
    /// <summary>
    /// Ends a directory listing. The handler's OperationStatus is copied into operationStatus[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFindClose(long connectionID, int[] operationStatus) {
      if (OnFindClose != null) {
        FTPServerFindCloseEventArgs e = new FTPServerFindCloseEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._OperationStatus = operationStatus[0];
        try {
          OnFindClose(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the FindClose event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Override for starting a directory listing. directory[0] and operationStatus[0] both go in
    /// and come back, so a handler can change the directory being listed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFindInit(long connectionID, string[] directory, int[] operationStatus) {
      if (OnFindInit != null) {
        FTPServerFindInitEventArgs e = new FTPServerFindInitEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory[0];
        e._OperationStatus = operationStatus[0];
        try {
          OnFindInit(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the FindInit event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        directory[0] = e._Directory;
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Override that asks for the next listing entry. Only the status is returned here; entry
    /// details are not part of these args.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFindNext(long connectionID, int[] operationStatus) {
      if (OnFindNext != null) {
        FTPServerFindNextEventArgs e = new FTPServerFindNextEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._OperationStatus = operationStatus[0];
        try {
          OnFindNext(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the FindNext event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports an internal control-flow event by id and parameter string. There is no connection id
    /// and no output.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        FTPServerNotificationEventArgs e = new FTPServerNotificationEventArgs ();
        e.Charset = obj.GetName ();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          OnNotification(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Asks the handler for file data. size is the amount requested and goes in only;
    /// operationStatus[0] goes in and comes back. The data itself is not part of these args.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReadFile(long connectionID, int size, int[] operationStatus) {
      if (OnReadFile != null) {
        FTPServerReadFileEventArgs e = new FTPServerReadFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Size = size;
        e._OperationStatus = operationStatus[0];
        try {
          OnReadFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ReadFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Override for directory removal. directory[0] and operationStatus[0] are both round-tripped
    /// through the args.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRemoveDirectory(long connectionID, string[] directory, int[] operationStatus) {
      if (OnRemoveDirectory != null) {
        FTPServerRemoveDirectoryEventArgs e = new FTPServerRemoveDirectoryEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Directory = directory[0];
        e._OperationStatus = operationStatus[0];
        try {
          OnRemoveDirectory(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the RemoveDirectory event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        directory[0] = e._Directory;
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Override for file removal of path. Only operationStatus[0] is written back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRemoveFile(long connectionID, string path, int[] operationStatus) {
      if (OnRemoveFile != null) {
        FTPServerRemoveFileEventArgs e = new FTPServerRemoveFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        try {
          OnRemoveFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the RemoveFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Override for a rename. oldPath and newPath go in only, and operationStatus[0] receives the
    /// handler's status.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRenameFile(long connectionID, string oldPath, string newPath, int[] operationStatus) {
      if (OnRenameFile != null) {
        FTPServerRenameFileEventArgs e = new FTPServerRenameFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._OldPath = oldPath;
        e._NewPath = newPath;
        e._OperationStatus = operationStatus[0];
        try {
          OnRenameFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the RenameFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Override for an attribute request on path. The handler's OperationStatus is copied back into
    /// operationStatus[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRequestAttributes(long connectionID, string path, int[] operationStatus) {
      if (OnRequestAttributes != null) {
        FTPServerRequestAttributesEventArgs e = new FTPServerRequestAttributesEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        try {
          OnRequestAttributes(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the RequestAttributes event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Lets the handler accept or reject a client certificate. accept[0] goes in and comes back; a
    /// handler that throws still has its last Accept value kept.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSCertValidate(long connectionID, bool[] accept) {
      if (OnTLSCertValidate != null) {
        FTPServerTLSCertValidateEventArgs e = new FTPServerTLSCertValidateEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Accept = accept[0];
        try {
          OnTLSCertValidate(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        accept[0] = e._Accept;
      }
    }
    /// <summary>
    /// Reports a completed TLS setup for a connection. It has no outputs.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSEstablished(long connectionID) {
      if (OnTLSEstablished != null) {
        FTPServerTLSEstablishedEventArgs e = new FTPServerTLSEstablishedEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        try {
          OnTLSEstablished(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Reports the start of a TLS handshake with the requested serverName. abort[0] seeds Abort and
    /// receives the handler's value afterward.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSHandshake(long connectionID, string serverName, bool[] abort) {
      if (OnTLSHandshake != null) {
        FTPServerTLSHandshakeEventArgs e = new FTPServerTLSHandshakeEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._ServerName = serverName;
        e._Abort = abort[0];
        try {
          OnTLSHandshake(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        abort[0] = e._Abort;
      }
    }
    /// <summary>
    /// Asks the handler for a pre-shared key for identity. PSK[0] and ciphersuite[0] both seed the
    /// args and both receive the handler's values.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite) {
      if (OnTLSPSK != null) {
        FTPServerTLSPSKEventArgs e = new FTPServerTLSPSKEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Identity = identity;
        e._PSK = PSK[0];
        e._Ciphersuite = ciphersuite[0];
        try {
          OnTLSPSK(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        PSK[0] = e._PSK;
        ciphersuite[0] = e._Ciphersuite;
      }
    }
    /// <summary>
    /// Reports a closed TLS session. Nothing is returned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTLSShutdown(long connectionID) {
      if (OnTLSShutdown != null) {
        FTPServerTLSShutdownEventArgs e = new FTPServerTLSShutdownEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        try {
          OnTLSShutdown(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Reports a finished customized transfer. operationStatus[0] goes in and comes back with the
    /// handler's value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransferCompleted(long connectionID, int[] operationStatus) {
      if (OnTransferCompleted != null) {
        FTPServerTransferCompletedEventArgs e = new FTPServerTransferCompletedEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._OperationStatus = operationStatus[0];
        try {
          OnTransferCompleted(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the TransferCompleted event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports the start of an upload to path. Notification only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireUploadBegin(long connectionID, string path) {
      if (OnUploadBegin != null) {
        FTPServerUploadBeginEventArgs e = new FTPServerUploadBeginEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        try {
          OnUploadBegin(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the UploadBegin event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Reports the end of an upload to path. Notification only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireUploadEnd(long connectionID, string path) {
      if (OnUploadEnd != null) {
        FTPServerUploadEndEventArgs e = new FTPServerUploadEndEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        try {
          OnUploadEnd(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the UploadEnd event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Override for starting an upload. path, restartAt and append go in only, and
    /// operationStatus[0] receives the handler's status.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireUploadFile(long connectionID, string path, long restartAt, bool append, int[] operationStatus) {
      if (OnUploadFile != null) {
        FTPServerUploadFileEventArgs e = new FTPServerUploadFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._RestartAt = restartAt;
        e._Append = append;
        e._OperationStatus = operationStatus[0];
        try {
          OnUploadFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the UploadFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }
    /// <summary>
    /// Reports upload progress as progress out of total. These values go in only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireUploadProgress(long connectionID, string path, long progress, long total) {
      if (OnUploadProgress != null) {
        FTPServerUploadProgressEventArgs e = new FTPServerUploadProgressEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Progress = progress;
        e._Total = total;
        try {
          OnUploadProgress(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the UploadProgress event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
      }
    }
    /// <summary>
    /// Hands received file data to the handler and returns only its OperationStatus through
    /// operationStatus[0]; the data is not part of these args.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWriteFile(long connectionID, int[] operationStatus) {
      if (OnWriteFile != null) {
        FTPServerWriteFileEventArgs e = new FTPServerWriteFileEventArgs ();
        e.Charset = obj.GetName ();
        e._ConnectionID = connectionID;
        e._OperationStatus = operationStatus[0];
        try {
          OnWriteFile(this, e);
        } catch (Exception ex) {
          Core.SecureBlackboxException2 ex1 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the WriteFile event handler: " + ex.Message);
          if (OnError != null) {
            FTPServerErrorEventArgs errE = new FTPServerErrorEventArgs ();
            errE._ErrorCode = ex1.GetErrorCode ();
            errE._Description = ex1.GetDescription ();
            OnError(this, errE);
          }
          obj.SetError(ex1);
        }
        operationStatus[0] = e._OperationStatus;
      }
    }


    /// <summary>
    /// Reading wraps the host's entry data in a new FTPListEntry on every call, or returns null
    /// when the host has none. Writing unwraps the given entry, and null passes through as null.
    /// Host errors become SecureBlackboxFTPServerException.
    /// </summary>
    [Description ("A container for current file entry details.")]
    [Browsable(false)]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
    [Category ("FTPServer")]
    public FTPListEntry ClientFileEntry {
      get {
        try {
          Core.FtpListEntryData ret21 = obj.GetClientFileEntry ();
          return ret21 == null ? null : new FTPListEntry(ret21);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.AssignClientFileEntry (value == null ? null : value.Unwrap());
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }
    /// <summary>
    /// Designer hook: the entry is persisted only while the host holds one. Because it reads the
    /// property, it can throw SecureBlackboxFTPServerException.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never) ]
    private bool ShouldSerializeClientFileEntry() {
      return ClientFileEntry != null;
    }


    /// <summary>
    /// Read-only wrapper around the host's remote signing settings, created anew on each read and
    /// null when the host returns none.
    /// </summary>
    [Category ("FTPServer")]
    [Description ("Provides access to external signing and DC parameters.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    public ExternalCrypto ExternalCrypto {
      get {
        try {
          Core.ExternalCryptoSettings ret = obj.GetRemoteSigning ();
          return ret == null ? null : new ExternalCrypto(ret);
        }
        catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxFTPServerException (ex);
        }
      }
    }
    /// <summary>
    /// Returns false so the designer never writes these settings, even though their visibility is
    /// Content.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }
    /// <summary>
    /// Wraps the host's pinned-client record in a new TLSConnectionInfo on each read, or returns
    /// null. Hidden and never serialized.
    /// </summary>
    [Browsable(false)]
    [Category ("FTPServer")]
    [Description ("Populates the pinned client details.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
    public TLSConnectionInfo PinnedClient {
      get {
        try {
          Core.ConnectionInfoCore ret23 = obj.GetPinnedClient ();
          return ret23 == null ? null : new TLSConnectionInfo(ret23);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }
    /// <summary>
    /// Keeps the pinned client out of designer serialization.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedClient() {
      return false;
    }
    /// <summary>
    /// As with TLSServerChain and Users, host errors here become the general
    /// SecureBlackboxException rather than SecureBlackboxFTPServerException.
    /// </summary>
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
    [Description ("Contains the certificate chain of the pinned client.")]
    [Category ("FTPServer")]
    [Browsable(false)]
    public CertificateList PinnedClientChain {
      get {
        try {
          Core.CertificateList2 ret = obj.GetPinnedCertificates ();
          return ret == null ? null : new CertificateList(ret, true, 0);
        }
        catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxException (ex);
        }
      }
    }
    /// <summary>
    /// Read-only wrapper around the host's socket settings, created on each read. The designer does
    /// not serialize it, because ShouldSerializeSocketSettings returns false.
    /// </summary>
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
    [Description ("Manages network connection settings.")]
    [ReadOnly(true)]
    [Browsable(true)]
    [Category ("FTPServer")]
    public SocketSettings SocketSettings {
      get {
        try {
          Core.SocketSettingsStore ret21 = obj.GetSettings ();
          return ret21 == null ? null : new SocketSettings(ret21);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }
    /// <summary>
    /// Returns false, so the designer never writes socket settings.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }
    /// <summary>
    /// Setting this passes the list's underlying object to the host, cast to Core.CertificateList2,
    /// and null clears it. A different underlying type throws InvalidCastException, and that
    /// exception is not translated.
    /// </summary>
    [Category ("FTPServer")]
    [Browsable(false)]
    [Description ("The server's TLS certificates.")]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
    public CertificateList TLSServerChain {
      get {
        try {
          Core.CertificateList2 ret = obj.GetCertificateSource ();
          return ret == null ? null : new CertificateList(ret, false, 0);
        }
        catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxException (ex);
        }
      }
      set {
        try {
          obj.SetCertificateSource (value == null ? null : (Core.CertificateList2) value.GetUnderlyingObject ());
        }
        catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxException (ex);
        }
      }
    }
    /// <summary>
    /// Read-only wrapper around the host's TLS options, created on each read and kept out of
    /// serialization.
    /// </summary>
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
    [Category ("FTPServer")]
    [Description ("Manages TLS layer settings.")]
    [ReadOnly(true)]
    [Browsable(true)]
    public TLSSettings TLSSettings {
      get {
        try {
          Core.TlsSettingsData ret21 = obj.GetLowLevelOptions ();
          return ret21 == null ? null : new TLSSettings(ret21);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }
    /// <summary>
    /// Returns false, so TLS settings are never written by the designer.
    /// </summary>
    [EditorBrowsable (EditorBrowsableState.Never)]
    private bool ShouldSerializeTLSSettings() {
      return false;
    }
    /// <summary>
    /// Setting this passes the list's underlying object, cast to Core.UserCollection, to the host;
    /// null passes through. A cast failure throws InvalidCastException.
    /// </summary>
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
    [Category ("FTPServer")]
    [Browsable(false)]
    [Description ("Provides a list of registered users.")]
    public UserAccountList Users {
      get {
        try {
          Core.UserCollection ret = obj.GetUserSource ();
          return ret == null ? null : new UserAccountList(ret, false, 0);
        }
        catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxException (ex);
        }
      }
      set {
        try {
          obj.SetUserSource (value == null ? null : (Core.UserCollection) value.GetUnderlyingObject ());
        }
        catch (Core.SecureBlackboxException2 ex) {
          throw new SecureBlackboxException (ex);
        }
      }
    }

    /// <summary>
    /// There is no setter. The value is read from the host on every access, and host errors become
    /// SecureBlackboxFTPServerException.
    /// </summary>
    [Browsable(false)]
    [Description ("Whether the server is active and can accept incoming connections.")]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
    [Category ("FTPServer")]
    [DefaultValue(false)]
    [ReadOnly(true)]
    public bool Active {
      get {
        try {
          return obj.IsActive ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// This and the scalar properties after it keep no state of their own. Every read and write
    /// goes straight to the host, and only SecureBlackboxException2 is translated into
    /// SecureBlackboxFTPServerException. The constructor default is false.
    /// </summary>
    [Description ("Allows and disallows anonymous connections.")]
    [Category ("FTPServer")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool AllowAnonymous {
      get {
        try {
          return obj.GetAllowAnonymous ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetAllowAnonymous (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// Empty by default. The value, including null, is passed to the host unchanged.
    /// </summary>
    [DefaultValue("")]
    [Browsable(true)]
    [Category ("FTPServer")]
    [Description ("Host address for incoming data channel connections.")]
    public string DataHost {
      get {
        try {
          return obj.GetDataHost ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetDataHost (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// The lower bound defaults to 0. The wrapper never compares it with DataPortRangeTo, so it
    /// leaves any rule about their order to the host.
    /// </summary>
    [Description ("Specifies the lower port range bound for passive mode data connections.")]
    [Category ("FTPServer")]
    [Browsable(true)]
    [DefaultValue(0)]
    public int DataPortRangeFrom {
      get {
        try {
          return obj.GetDataPortRangeFrom ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetDataPortRangeFrom (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// The upper bound defaults to 0. There is no range check here; for example, 70000 is forwarded
    /// as is.
    /// </summary>
    [DefaultValue(0)]
    [Browsable(true)]
    [Category ("FTPServer")]
    [Description ("Specifies the upper port range bound for passive mode data connections.")]
    public int DataPortRangeTo {
      get {
        try {
          return obj.GetDataPortRangeTo ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetDataPortRangeTo (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// Maps to the host's Dirty setting through GetDirty and SetDirty, which is also what the
    /// constructor sets to false.
    /// </summary>
    [Browsable(true)]
    [Description ("Reserved.")]
    [Category ("FTPServer")]
    [DefaultValue(false)]
    public bool FIPSMode {
      get {
        try {
          return obj.GetDirty ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetDirty (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// Milliseconds per the description, so the default 20000 is 20 seconds. The value is forwarded
    /// without validation.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(20000)]
    [Category ("FTPServer")]
    [Description ("Specifies the handshake timeout in milliseconds.")]
    public int HandshakeTimeout {
      get {
        try {
          return obj.GetHandshakeTimeout ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetHandshakeTimeout (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// Empty by default; the value is stored in the host as given.
    /// </summary>
    [Category ("FTPServer")]
    [Browsable(true)]
    [DefaultValue("")]
    [Description ("Specifies the server host.")]
    public string Host {
      get {
        try {
          return obj.GetHost ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetHost (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// False by default. The value is forwarded as is, with no interaction with Port at this layer.
    /// </summary>
    [DefaultValue(false)]
    [Category ("FTPServer")]
    [Description ("Enables or disables implicit SSL mode.")]
    [Browsable(true)]
    public bool ImplicitSSL {
      get {
        try {
          return obj.GetImplicitSsl ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetImplicitSsl (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// Empty by default. The value is forwarded to the host without checking it as an address.
    /// </summary>
    [Browsable(true)]
    [DefaultValue("")]
    [Description ("The IP address of the passive mode host.")]
    [Category ("FTPServer")]
    public string PassiveModeHost {
      get {
        try {
          return obj.GetPassiveModeHost ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetPassiveModeHost (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// Defaults to 21, set in the constructor. No range check happens here, so 0 or negative values
    /// reach the host unchanged.
    /// </summary>
    [Description ("The port number to listen for incoming connections on.")]
    [DefaultValue(21)]
    [Browsable(true)]
    [Category ("FTPServer")]
    public int Port {
      get {
        try {
          return obj.GetPort ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetPort (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// False by default; the host receives the flag directly.
    /// </summary>
    [Description ("Makes the server's file system read-only for all users.")]
    [Category ("FTPServer")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool ReadOnly {
      get {
        try {
          return obj.GetReadOnly ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetReadOnly (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// Empty by default. The path is forwarded unchanged, with no existence check at this layer.
    /// </summary>
    [Description ("Specifies the server's root directory.")]
    [Browsable(true)]
    [Category ("FTPServer")]
    [DefaultValue("")]
    public string RootDirectory {
      get {
        try {
          return obj.GetRootDirectory ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetRootDirectory (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// Passed through as a plain int with no checking here. The default 0x3f equals the 63 that the
    /// constructor writes.
    /// </summary>
    [DefaultValue(0x3f)]
    [Browsable(true)]
    [Category ("FTPServer")]
    [Description ("Various options of the secure connection.")]
    public int SecurityOptions {
      get {
        try {
          return obj.GetSecurityOptions ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetSecurityOptions (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// Milliseconds per the description, so the default 360000 is 360 seconds, or 6 minutes.
    /// </summary>
    [Category ("FTPServer")]
    [DefaultValue(360000)]
    [Description ("Specifies the session timeout in milliseconds.")]
    [Browsable(true)]
    public int SessionTimeout {
      get {
        try {
          return obj.GetSessionTimeout ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetSessionTimeout (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }

    /// <summary>
    /// True by default, matching the constructor. The flag is forwarded to the host as is.
    /// </summary>
    [DefaultValue(true)]
    [Description ("Enables or disables UTF8 file name conversions.")]
    [Browsable(true)]
    [Category ("FTPServer")]
    public bool UseUTF8 {
      get {
        try {
          return obj.GetUseUtf8 ();
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
      set {
        try {
          obj.SetUseUtf8 (value);
        }
        catch (Core.SecureBlackboxException2 __ex) {
          throw new SecureBlackboxFTPServerException (__ex);
        }
      }
    }


    /// <summary>
    /// Synchronous form of CleanupAsync. It checks the license once, then calls the host's
    /// ReservedHook. It does not consult asyncMethodName, so it can run while an Async call is
    /// pending.
    /// </summary>
    public void Cleanup() {
      // Lazy license gate used by every public operation; rtk may still be null here when no key
      // was given. If CheckLicense throws, rtk_pass stays false and the next call repeats the
      // check.
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        obj.ReservedHook ();
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }
    /// <summary>
    /// Runs ReservedHook on a task from Task.Factory.StartNew and reports through CleanupCompleted.
    /// The license check and the busy test run on the calling thread, so their exceptions are
    /// thrown directly rather than through the Task.
    /// </summary>
    public System.Threading.Tasks.Task CleanupAsync() {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      // Rejects the call while any of the three Async operations is pending. For example, calling
      // StartAsync and then CleanupAsync before the start task's finally block runs throws
      // InvalidOperationException naming StartAsync.
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      // Set before the task starts, so a second call right after this one returns is already
      // rejected. Only the finally block of an Async task clears it again.
      asyncMethodName = "CleanupAsync";
      // StartNew uses the scheduler current at call time, typically the thread pool. The host call
      // and the completion event therefore run off the caller's thread.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        // A SecureBlackboxException2 from the host faults the Task only when no CleanupCompleted
        // handler is attached. Otherwise it is captured here, the Task completes without a fault,
        // and the error is seen only in the ErrorCode and Description on CleanupCompleted. Any
        // other exception type is not
        // caught, so the task faults, but the finally block still clears the flag and raises the
        // event with empty error fields.
        Core.SecureBlackboxException2 __ex = null;
        try {
          obj.ReservedHook ();
          // Success path. The finally block still runs and raises CleanupCompleted with its error
          // fields unset.
          return;
        } catch (Core.SecureBlackboxException2 __exOuter) {
          __ex = __exOuter;
          if (CleanupCompleted == null) throw new SecureBlackboxFTPServerException(__exOuter);
          return;
        } finally {
          // Cleared before the completion event is raised, so a CleanupCompleted handler may start
          // another Async operation at once.
          asyncMethodName = "";
          if (CleanupCompleted != null) {
            FTPServerAsyncCompletedEventArgs ev = new FTPServerAsyncCompletedEventArgs();
            // __ex is set only in the catch, so after success ErrorCode and Description keep their
            // defaults.
            if (__ex != null) {
              ev._ErrorCode = __ex.GetErrorCode();
              ev._Description = __ex.GetDescription();
            }
            CleanupCompleted(this, ev);
          }
        }
      });
    }

    /// <summary>
    /// Sends a configuration string to the host and returns its answer. The exact, case-sensitive
    /// text "NodeID" is answered by NodeInfo.NodeIdentityProvider without reaching the host, and
    /// that path does not translate exceptions.
    /// </summary>
    public string Config(string configurationString) {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      if (configurationString == "NodeID") {
        return NodeInfo.NodeIdentityProvider.GetNodeId();
      }
      try {
        return obj.HandleConfig (configurationString);
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }

    /// <summary>
    /// Forwards an action id and its parameter string to the host after the license gate. The
    /// host's string result is returned unchanged.
    /// </summary>
    public string DoAction(string actionID, string actionParams) {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        return obj.DoAction (actionID, actionParams);
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }

    /// <summary>
    /// Asks the host to drop the connection with this id, passing forced through as given.
    /// </summary>
    public void DropClient(long connectionId, bool forced) {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        obj.DropClient (connectionId, forced);
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }

    /// <summary>
    /// Returns the byte array the host gives for connectionID, without copying or checking it here.
    /// </summary>
    public byte[] GetClientBuffer(long connectionID) {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        return obj.GetConnBuffer (connectionID);
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }

    /// <summary>
    /// Returns the host's client listing string as is; its format is set by the host.
    /// </summary>
    public string ListClients() {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        return obj.ListClients ();
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }

    /// <summary>
    /// Passes the connection id to the host's PinClient after the license gate.
    /// </summary>
    public void PinClient(long connectionId) {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        obj.PinClient (connectionId);
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }

    /// <summary>
    /// Forwards to the host's Reset. Because this wrapper caches no settings, every property reads
    /// the host's state afterward.
    /// </summary>
    public void Reset() {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        obj.Reset ();
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }

    /// <summary>
    /// Passes connectionID and the byte array to the host unchanged, including a null array.
    /// </summary>
    public void SetClientBuffer(long connectionID, byte[] value) {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        obj.SetConnBuffer (connectionID, value);
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }

    /// <summary>
    /// Calls the host's SaveClientFileEntry with only the connection id; no entry object is passed
    /// here.
    /// </summary>
    public void SetClientFileEntry(long connectionID) {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        obj.SaveClientFileEntry (connectionID);
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }

    /// <summary>
    /// Synchronous start. Like Cleanup, it ignores the busy marker, so it can run while an Async
    /// call is pending.
    /// </summary>
    public void Start() {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        obj.StartServer ();
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }
    /// <summary>
    /// The license check and the busy test run on the caller's thread before any task is created,
    /// so they throw synchronously.
    /// </summary>
    public System.Threading.Tasks.Task StartAsync() {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      // Marks StartAsync as pending, which also blocks CleanupAsync and StopAsync until the task's
      // finally block clears the marker.
      asyncMethodName = "StartAsync";
      // StartAsync follows the same pattern as CleanupAsync. Host errors fault the returned Task
      // only when no StartCompleted handler is attached; otherwise they appear in its arguments.
      // The busy flag is cleared before that event is raised.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        Core.SecureBlackboxException2 __ex = null;
        try {
          obj.StartServer ();
          return;
        } catch (Core.SecureBlackboxException2 __exOuter) {
          __ex = __exOuter;
          if (StartCompleted == null) throw new SecureBlackboxFTPServerException(__exOuter);
          return;
        } finally {
          // Cleared before StartCompleted fires, as in CleanupAsync, so a handler may call
          // StopAsync directly.
          asyncMethodName = "";
          if (StartCompleted != null) {
            FTPServerAsyncCompletedEventArgs ev = new FTPServerAsyncCompletedEventArgs();
            if (__ex != null) {
              ev._ErrorCode = __ex.GetErrorCode();
              ev._Description = __ex.GetDescription();
            }
            StartCompleted(this, ev);
          }
        }
      });
    }

    /// <summary>
    /// Synchronous stop after the license gate. It does not look at or change asyncMethodName.
    /// </summary>
    public void Stop() {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      try {
        obj.StopServer ();
      }
      catch (Core.SecureBlackboxException2 __ex) {
        throw new SecureBlackboxFTPServerException (__ex);
      }
    }
    /// <summary>
    /// The license check and the busy test run on the caller's thread; a pending StartAsync makes
    /// this throw InvalidOperationException naming StartAsync.
    /// </summary>
    public System.Threading.Tasks.Task StopAsync() {
      if (rtk_pass == false) {
        Core.RuntimeLicenseStore.CheckLicense (702, typeof(FTPServer), rtk);
        rtk_pass = true;
      }
      if (!String.IsNullOrEmpty(asyncMethodName)) {
        throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
      }
      asyncMethodName = "StopAsync";
      // StopAsync follows the same pattern as StartAsync. A host error is reported through
      // StopCompleted, not through the Task. If no StopCompleted handler is attached, such an
      // error faults the Task.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        Core.SecureBlackboxException2 __ex = null;
        try {
          obj.StopServer ();
          return;
        } catch (Core.SecureBlackboxException2 __exOuter) {
          __ex = __exOuter;
          if (StopCompleted == null) throw new SecureBlackboxFTPServerException(__exOuter);
          return;
        } finally {
          // Cleared before StopCompleted fires, so the handler sees no operation pending.
          asyncMethodName = "";
          if (StopCompleted != null) {
            FTPServerAsyncCompletedEventArgs ev = new FTPServerAsyncCompletedEventArgs();
            if (__ex != null) {
              ev._ErrorCode = __ex.GetErrorCode();
              ev._Description = __ex.GetDescription();
            }
            StopCompleted(this, ev);
          }
        }
      });
    }

    /// <summary>
    /// Handler signatures for the events above. Each handler receives the raising FTPServer as
    /// sender and a dedicated args type, and the three completion delegates share
    /// FTPServerAsyncCompletedEventArgs.
    /// </summary>
    public delegate void OnAcceptHandler(object sender, FTPServerAcceptEventArgs e);
    public delegate void OnAfterChangeDirectoryHandler(object sender, FTPServerAfterChangeDirectoryEventArgs e);
    public delegate void OnAfterCreateDirectoryHandler(object sender, FTPServerAfterCreateDirectoryEventArgs e);
    public delegate void OnAfterRemoveDirectoryHandler(object sender, FTPServerAfterRemoveDirectoryEventArgs e);
    public delegate void OnAfterRemoveFileHandler(object sender, FTPServerAfterRemoveFileEventArgs e);
    public delegate void OnAfterRenameFileHandler(object sender, FTPServerAfterRenameFileEventArgs e);
    public delegate void OnAfterRequestAttributesHandler(object sender, FTPServerAfterRequestAttributesEventArgs e);
    public delegate void OnAuthAttemptHandler(object sender, FTPServerAuthAttemptEventArgs e);
    public delegate void OnBeforeChangeDirectoryHandler(object sender, FTPServerBeforeChangeDirectoryEventArgs e);
    public delegate void OnBeforeCreateDirectoryHandler(object sender, FTPServerBeforeCreateDirectoryEventArgs e);
    public delegate void OnBeforeDownloadFileHandler(object sender, FTPServerBeforeDownloadFileEventArgs e);
    public delegate void OnBeforeFindHandler(object sender, FTPServerBeforeFindEventArgs e);
    public delegate void OnBeforeRemoveDirectoryHandler(object sender, FTPServerBeforeRemoveDirectoryEventArgs e);
    public delegate void OnBeforeRemoveFileHandler(object sender, FTPServerBeforeRemoveFileEventArgs e);
    public delegate void OnBeforeRenameFileHandler(object sender, FTPServerBeforeRenameFileEventArgs e);
    public delegate void OnBeforeRequestAttributesHandler(object sender, FTPServerBeforeRequestAttributesEventArgs e);
    public delegate void OnBeforeSendReplyHandler(object sender, FTPServerBeforeSendReplyEventArgs e);
    public delegate void OnBeforeUploadFileHandler(object sender, FTPServerBeforeUploadFileEventArgs e);
    public delegate void OnChangeDirectoryHandler(object sender, FTPServerChangeDirectoryEventArgs e);
    public delegate void OnCleanupCompletedHandler(object sender, FTPServerAsyncCompletedEventArgs e);
    public delegate void OnCommandProcessedHandler(object sender, FTPServerCommandProcessedEventArgs e);
    public delegate void OnCommandReceivedHandler(object sender, FTPServerCommandReceivedEventArgs e);
    public delegate void OnConnectHandler(object sender, FTPServerConnectEventArgs e);
    public delegate void OnCreateDirectoryHandler(object sender, FTPServerCreateDirectoryEventArgs e);
    public delegate void OnDisconnectHandler(object sender, FTPServerDisconnectEventArgs e);
    public delegate void OnDownloadBeginHandler(object sender, FTPServerDownloadBeginEventArgs e);
    public delegate void OnDownloadEndHandler(object sender, FTPServerDownloadEndEventArgs e);
    public delegate void OnDownloadFileHandler(object sender, FTPServerDownloadFileEventArgs e);
    public delegate void OnDownloadProgressHandler(object sender, FTPServerDownloadProgressEventArgs e);
    public delegate void OnErrorHandler(object sender, FTPServerErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, FTPServerExternalSignEventArgs e);
    public delegate void OnFindCloseHandler(object sender, FTPServerFindCloseEventArgs e);
    public delegate void OnFindInitHandler(object sender, FTPServerFindInitEventArgs e);
    public delegate void OnFindNextHandler(object sender, FTPServerFindNextEventArgs e);
    public delegate void OnNotificationHandler(object sender, FTPServerNotificationEventArgs e);
    public delegate void OnReadFileHandler(object sender, FTPServerReadFileEventArgs e);
    public delegate void OnRemoveDirectoryHandler(object sender, FTPServerRemoveDirectoryEventArgs e);
    public delegate void OnRemoveFileHandler(object sender, FTPServerRemoveFileEventArgs e);
    public delegate void OnRenameFileHandler(object sender, FTPServerRenameFileEventArgs e);
    public delegate void OnRequestAttributesHandler(object sender, FTPServerRequestAttributesEventArgs e);
    public delegate void OnStartCompletedHandler(object sender, FTPServerAsyncCompletedEventArgs e);
    public delegate void OnStopCompletedHandler(object sender, FTPServerAsyncCompletedEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, FTPServerSupercoreInterceptEventArgs e);
    public delegate void OnTLSCertValidateHandler(object sender, FTPServerTLSCertValidateEventArgs e);
    public delegate void OnTLSEstablishedHandler(object sender, FTPServerTLSEstablishedEventArgs e);
    public delegate void OnTLSHandshakeHandler(object sender, FTPServerTLSHandshakeEventArgs e);
    public delegate void OnTLSPSKHandler(object sender, FTPServerTLSPSKEventArgs e);
    public delegate void OnTLSShutdownHandler(object sender, FTPServerTLSShutdownEventArgs e);
    public delegate void OnTransferCompletedHandler(object sender, FTPServerTransferCompletedEventArgs e);
    public delegate void OnUploadBeginHandler(object sender, FTPServerUploadBeginEventArgs e);
    public delegate void OnUploadEndHandler(object sender, FTPServerUploadEndEventArgs e);
    public delegate void OnUploadFileHandler(object sender, FTPServerUploadFileEventArgs e);
    public delegate void OnUploadProgressHandler(object sender, FTPServerUploadProgressEventArgs e);
    public delegate void OnWriteFileHandler(object sender, FTPServerWriteFileEventArgs e);

  }
}
