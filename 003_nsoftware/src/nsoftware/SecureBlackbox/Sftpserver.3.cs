/*
 * Sftpserver wraps an internal server engine, held in obj, as a Windows Forms component. The
 * constructor creates the engine and seeds it with the same values that the properties declare as
 * defaults. It then runs one of four license paths. Properties and public operations forward to
 * the engine and rethrow its zi exceptions as SecureBlackbox exception types. The engine calls
 * back into the public Fire methods. Each one copies its arguments into a new event-args object
 * and raises the matching event, marshalled to InvokeThrough's thread when needed. It then writes
 * any values the handler changed back into the one-element arrays the engine passed in.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  [DefaultEvent("OnWriteFile")]
  [LicenseProvider(typeof(SftpserverExtraValues))]
  
  public class Sftpserver:Component, IDisposable, ib,za{
    /// <summary>
    /// Engine instance behind every property, operation and Fire method. It is created in the
    /// constructor with this component and syncObj, and it stays null if its creation throws a zi.
    /// </summary>
    private iL obj;
    /// <summary>
    /// Lock object created before the engine and handed to it. Each Fire method holds it while
    /// waiting for a handler marshalled to the InvokeThrough control.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime license key. It is set by the string constructor or the RuntimeLicense setter, or
    /// fetched lazily by the RuntimeLicense getter. The public operations pass it to sbx220w.f.L,
    /// null included.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate on the constructor's last branch. MyDispose
    /// disposes it and clears it.
    /// </summary>
    private License lob;
    /// <summary>
    /// Becomes true once a license step has run. Config, DoAction, Start, Stop and the client
    /// operations test it, and run sbx220w.f.L with rtk on the first call that finds it false.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Static key passed to LicenseManager.LockContext and UnlockContext. Only a caller holding
    /// this same object can unlock the context this class locks.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Static value that GetHttpContext returns first when it is not null.
    /// </summary>
    private static object httpCtx = null;
    
    /// <summary>
    /// Fallback lookup used by GetHttpContext when httpCtx is null. It returns null.
    /// </summary>
    private static object GetHttpContextBase()
    {
      return null;
    }

    /// <summary>
    /// Returns httpCtx or, when that is null, GetHttpContextBase's result. Any exception turns into
    /// null, so the constructor's branch test cannot throw from here.
    /// </summary>
    private static object GetHttpContext()
    {
      try {
        return Sftpserver.httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// The three shorter constructors delegate to the full one and pass null for the container, the
    /// runtime key or both.
    /// </summary>
    public Sftpserver() : this(null, null) {}

    public Sftpserver(string rtk) : this(null, rtk) {}

    public Sftpserver(System.ComponentModel.IContainer container) : this(container, null) {}

    /// <summary>
    /// Order matters: container registration, then engine creation and seeding, then the license
    /// check. The license check runs after the engine exists, so a failing Validate call on the
    /// last branch throws out of a constructor whose engine is already built.
    /// </summary>
    public Sftpserver(System.ComponentModel.IContainer container, string rtk)
    {
      // Adding to a container means disposing the container later disposes this component through
      // Dispose(bool).
      if (container != null)
        container.Add(this);

      sbx220w.c.L();
      // If a zi is thrown while the engine is created or seeded, it is swallowed, so construction
      // still reaches the license branches. MyDispose tolerates the null obj this can leave
      // behind.
      try {
        // syncObj must exist before the engine, because the engine's constructor receives it.
        this.syncObj = new Object();
        this.obj = new iL(this, syncObj);
        // Seeds the engine with each property's DefaultValue through the same calls the setters
        // make: AuthTypes 30, BaseDir empty, CompressionLevel 9, FIPSMode false, ForceCompression
        // false, Host empty, MaxSFTPVersion 6, MinSFTPVersion 0, Port 22, ReadOnly false, UseUTF8
        // false.
        this.obj.Uk(30);
        this.obj.x("");
        this.obj.UO(9);
        this.obj.d(false);
        this.obj.UU(false);
        this.obj.f("");
        this.obj.Y(6);
        this.obj.a(0);
        this.obj.Uj(22);
        this.obj.n(false);
        this.obj.UQ(false);
      } catch (sbx220w.zi) {
      }
      
      // The four license paths are tried in order, and the first match wins. Only the first two
      // set rtk_pass, so after the HTTP or LicenseManager paths the first public operation still
      // runs sbx220w.f.L itself. For example, new Sftpserver("key") takes the second branch,
      // stores "key", passes it to sbx220w.f.L and sbx220w.c.A, and marks the check done.
      if (sbx220w.Qyy.H()) {
        rtk_pass = true;
      } else if (rtk != null) {
        // The key is stored before sbx220w.f.L runs, so the RuntimeLicense getter later returns it
        // without fetching one.
        this.rtk = rtk;
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
        sbx220w.c.A(rtk);
      } else if ((GetHttpContext() != null) 
        && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
        // Locking on the LicenseManager type object serializes, within this process, the swap of
        // the global license context below.
        lock(typeof(System.ComponentModel.LicenseManager)) {
          // The previous context is saved so the finally block can put it back even if validation
          // throws.
          System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            try {
              // For the duration of this Validate call, a context of type sbx220w.O stands in for
              // the runtime context.
              System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
              System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
              // Any validation failure on this path is swallowed. lob stays null and construction
              // succeeds.
              System.ComponentModel.LicenseManager.Validate(typeof(Sftpserver), this);
            } catch (Exception) {
            }
          } finally {
            // Unlocking comes before restoring, because LicenseManager rejects changes to
            // CurrentContext while the context is locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = oldContext;
          }
        }
      } else {
        // On this path LicenseManager.Validate throws LicenseException when no valid license is
        // found, so the constructor fails. On success the License is kept in lob until disposal.
        this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Sftpserver), this);
      }
    }

    /// <summary>
    /// Releases the License first, then the engine. lob is nulled, so a second call skips the
    /// License, while the engine is only checked for null.
    /// </summary>
    private void MyDispose()
    {
      if (this.lob != null) {
        this.lob.Dispose();
        this.lob = null;
      }
      
      if (this.obj != null)
        this.obj.Dispose();
    }

    /// <summary>
    /// Browsable(false) hides this property from the property grid, while Content visibility still
    /// lets the designer serialize it.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [DefaultValue("")]
    public String RuntimeLicense {
      // A non-empty cached key is returned without touching the license helpers.
      get {
        if (this.rtk != null && this.rtk.Length > 0)
          return this.rtk;

        // Otherwise a key is requested from sbx220w.f.S. The status it reports through ref is not
        // read, and any exception leaves rtk as it was.
        try {
          int status = 0;
          this.rtk = sbx220w.f.S(800, typeof(Sftpserver), ref status);
        } catch (System.Exception) {
        }

        // Only a non-empty fetched key is forwarded to sbx220w.c.A.
        if (!String.IsNullOrEmpty(this.rtk)) {
          sbx220w.c.A(this.rtk);
        }

        // Null is mapped to an empty string, so callers never see null here.
        return (this.rtk == null) ? "" : this.rtk;
      }
      // Setting "-" clears the stored key and passes an empty string to sbx220w.c.A. A null or
      // empty value is ignored and keeps the previous key. Any other value is stored and
      // forwarded. The setter does not change rtk_pass.
      set {
        if (value == "-")
        {
          rtk = null;
          sbx220w.c.A("");
        }
        else if (value != null && value.Length > 0)
        {
          rtk = value;
          sbx220w.c.A(rtk);
        }
      }
    }

    /// <summary>
    /// MyDispose runs inside try, so base.Dispose still runs if releasing the license or the engine
    /// throws.
    /// </summary>
    protected override void Dispose (bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// One delegate per event. Each receives this component as sender and an args object built by
    /// the Fire method with the same name.
    /// </summary>
    public delegate void OnAcceptHandler(object sender, SftpserverAcceptEventArgs e);
    public delegate void OnAfterCreateDirectoryHandler(object sender, SftpserverAfterCreateDirectoryEventArgs e);
    public delegate void OnAfterRemoveHandler(object sender, SftpserverAfterRemoveEventArgs e);
    public delegate void OnAfterRenameFileHandler(object sender, SftpserverAfterRenameFileEventArgs e);
    public delegate void OnAfterRequestAttributesHandler(object sender, SftpserverAfterRequestAttributesEventArgs e);
    public delegate void OnAfterSetAttributesHandler(object sender, SftpserverAfterSetAttributesEventArgs e);
    public delegate void OnAuthAttemptHandler(object sender, SftpserverAuthAttemptEventArgs e);
    public delegate void OnAuthFailedHandler(object sender, SftpserverAuthFailedEventArgs e);
    public delegate void OnAuthPasswordHandler(object sender, SftpserverAuthPasswordEventArgs e);
    public delegate void OnAuthPublicKeyHandler(object sender, SftpserverAuthPublicKeyEventArgs e);
    public delegate void OnAuthSucceededHandler(object sender, SftpserverAuthSucceededEventArgs e);
    public delegate void OnBeforeCreateDirectoryHandler(object sender, SftpserverBeforeCreateDirectoryEventArgs e);
    public delegate void OnBeforeDownloadFileHandler(object sender, SftpserverBeforeDownloadFileEventArgs e);
    public delegate void OnBeforeFindHandler(object sender, SftpserverBeforeFindEventArgs e);
    public delegate void OnBeforeRemoveHandler(object sender, SftpserverBeforeRemoveEventArgs e);
    public delegate void OnBeforeRenameFileHandler(object sender, SftpserverBeforeRenameFileEventArgs e);
    public delegate void OnBeforeRequestAttributesHandler(object sender, SftpserverBeforeRequestAttributesEventArgs e);
    public delegate void OnBeforeSetAttributesHandler(object sender, SftpserverBeforeSetAttributesEventArgs e);
    public delegate void OnBeforeUploadFileHandler(object sender, SftpserverBeforeUploadFileEventArgs e);
    public delegate void OnCloseFileHandler(object sender, SftpserverCloseFileEventArgs e);
    public delegate void OnConnectHandler(object sender, SftpserverConnectEventArgs e);
    public delegate void OnCreateDirectoryHandler(object sender, SftpserverCreateDirectoryEventArgs e);
    public delegate void OnDisconnectHandler(object sender, SftpserverDisconnectEventArgs e);
    public delegate void OnErrorHandler(object sender, SftpserverErrorEventArgs e);
    public delegate void OnExternalSignHandler(object sender, SftpserverExternalSignEventArgs e);
    public delegate void OnFindCloseHandler(object sender, SftpserverFindCloseEventArgs e);
    public delegate void OnFindFirstHandler(object sender, SftpserverFindFirstEventArgs e);
    public delegate void OnFindNextHandler(object sender, SftpserverFindNextEventArgs e);
    public delegate void OnNotificationHandler(object sender, SftpserverNotificationEventArgs e);
    public delegate void OnOpenFileHandler(object sender, SftpserverOpenFileEventArgs e);
    public delegate void OnReadFileHandler(object sender, SftpserverReadFileEventArgs e);
    public delegate void OnRemoveHandler(object sender, SftpserverRemoveEventArgs e);
    public delegate void OnRenameFileHandler(object sender, SftpserverRenameFileEventArgs e);
    public delegate void OnRequestAttributesHandler(object sender, SftpserverRequestAttributesEventArgs e);
    public delegate void OnSessionClosedHandler(object sender, SftpserverSessionClosedEventArgs e);
    public delegate void OnSessionEstablishedHandler(object sender, SftpserverSessionEstablishedEventArgs e);
    public delegate void OnSetAttributesHandler(object sender, SftpserverSetAttributesEventArgs e);
    public delegate void OnSupercoreInterceptHandler(object sender, SftpserverSupercoreInterceptEventArgs e);
    public delegate void OnTranslatePathHandler(object sender, SftpserverTranslatePathEventArgs e);
    public delegate void OnWriteFileHandler(object sender, SftpserverWriteFileEventArgs e);

    /// <summary>
    /// The setter discards its input, so the value the About editor returns changes nothing. The
    /// getter returns a fixed build string.
    /// </summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [DefaultValue("SecureBlackbox 2022 - www.nsoftware.example")]
    [Editor(typeof(AboutSftpserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About
    {
      get
      {
        string r;
        r = "SecureBlackbox 2022 [Build 8874]";
        return r;
      }
      set {}
    }

    /// <summary>
    /// Raised only by FireSupercoreIntercept, which hands the handler the raw object the engine
    /// supplies.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;

    /// <summary>
    /// Each event below is raised only by the Fire method with the same name. Handlers of the
    /// accept, Before*, status and handle-carrying events can change values that are copied back to
    /// the engine.
    /// </summary>
    [Description("This event is fired when new incoming connection is accepted.")]
    public event OnAcceptHandler OnAccept;

    [Description("This event indicates completion of directory creation request.")]
    public event OnAfterCreateDirectoryHandler OnAfterCreateDirectory;

    [Description("This event indicates completion of file removal request.")]
    public event OnAfterRemoveHandler OnAfterRemove;

    [Description("This event indicates completion of a file rename operation.")]
    public event OnAfterRenameFileHandler OnAfterRenameFile;

    [Description("This event indicates completion of file attributes request.")]
    public event OnAfterRequestAttributesHandler OnAfterRequestAttributes;

    [Description("This event indicates completion of a set attributes request.")]
    public event OnAfterSetAttributesHandler OnAfterSetAttributes;

    [Description("Reports a user authentication attempt.")]
    public event OnAuthAttemptHandler OnAuthAttempt;

    [Description("Reports user authentication failure.")]
    public event OnAuthFailedHandler OnAuthFailed;

    [Description("This event is fired on password authentication attempt from a client.")]
    public event OnAuthPasswordHandler OnAuthPassword;

    [Description("This event is fired on public key authentication attempt from a client.")]
    public event OnAuthPublicKeyHandler OnAuthPublicKey;

    [Description("Reports a successful user authentication.")]
    public event OnAuthSucceededHandler OnAuthSucceeded;

    [Description("This event is fired when a client requests to create a directory.")]
    public event OnBeforeCreateDirectoryHandler OnBeforeCreateDirectory;

    [Description("This event is fired when a download file request is received.")]
    public event OnBeforeDownloadFileHandler OnBeforeDownloadFile;

    [Description("This event is fired when a client requests to find files and folders in Path.")]
    public event OnBeforeFindHandler OnBeforeFind;

    [Description("This event is fired when a client requests to delete a file or directory.")]
    public event OnBeforeRemoveHandler OnBeforeRemove;

    [Description("This event is fired when a client requests to rename a file.")]
    public event OnBeforeRenameFileHandler OnBeforeRenameFile;

    [Description("This event is fired when a client requests to get file attributes.")]
    public event OnBeforeRequestAttributesHandler OnBeforeRequestAttributes;

    [Description("This event is fired when a client requests to set file attributes.")]
    public event OnBeforeSetAttributesHandler OnBeforeSetAttributes;

    [Description("This event is fired when an upload file request is received.")]
    public event OnBeforeUploadFileHandler OnBeforeUploadFile;

    [Description("This event instructs the application to close an opened file.")]
    public event OnCloseFileHandler OnCloseFile;

    [Description("This event is fired when a remote connection has been established.")]
    public event OnConnectHandler OnConnect;

    [Description("This event instructs the application to create a directory.")]
    public event OnCreateDirectoryHandler OnCreateDirectory;

    [Description("This event is fired when a client has disconnected.")]
    public event OnDisconnectHandler OnDisconnect;

    /// <summary>
    /// Besides FireError, each other Fire method raises this event directly from its catch block
    /// when a handler throws.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    [Description("Handles remote or external signing initiated by the server protocol.")]
    public event OnExternalSignHandler OnExternalSign;

    [Description("This event signifies the completion of a custom file listing operation.")]
    public event OnFindCloseHandler OnFindClose;

    [Description("This event signifies the start of the custom file listing retrieval mechanism.")]
    public event OnFindFirstHandler OnFindFirst;

    [Description("This event retrieves the next entry of a custom file listing.")]
    public event OnFindNextHandler OnFindNext;

    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;

    [Description("This event instructs the application to handle the file open request.")]
    public event OnOpenFileHandler OnOpenFile;

    [Description("This event is fired when a file read request is received.")]
    public event OnReadFileHandler OnReadFile;

    [Description("This event is fired when a client requests to delete a file or directory.")]
    public event OnRemoveHandler OnRemove;

    [Description("This event is fired when a client requests to rename a file.")]
    public event OnRenameFileHandler OnRenameFile;

    [Description("This event is fired when a get file attributes request is received.")]
    public event OnRequestAttributesHandler OnRequestAttributes;

    [Description("Reports session closure.")]
    public event OnSessionClosedHandler OnSessionClosed;

    [Description("This event is fired when a new session is established.")]
    public event OnSessionEstablishedHandler OnSessionEstablished;

    [Description("This event is fired when an set file attributes request is received.")]
    public event OnSetAttributesHandler OnSetAttributes;

    [Description("This event is fired when a client requests the server to translate a path to its absolute form.")]
    public event OnTranslatePathHandler OnTranslatePath;

    [Description("This event is fired when a file write request is received.")]
    public event OnWriteFileHandler OnWriteFile;

    /// <summary>
    /// With a Control set, a Fire method called off that control's thread queues the handler onto
    /// the control's thread and waits for it. With null, handlers run on the thread that called the
    /// Fire method.
    /// </summary>
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public Control InvokeThrough
    {
      set
      {
        this.invoker = value;
      }
      get
      {
        return this.invoker;
      }
    }
    /// <summary>
    /// Backing field read by each Fire method.
    /// </summary>
    private Control invoker;

    /// <summary>
    /// Both accessors forward to the engine. The Fire methods lock the syncObj field directly and
    /// do not read this property.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot
    {
      get
      {
        return obj.O();
      }
      set
      {
        obj.a(value);
      }
    }

    /// <summary>
    /// Called by the engine, and hidden from IntelliSense. Args are built only when the event has
    /// subscribers, so with none nothing happens. Nothing is copied back: the handler receives
    /// sbbObj itself as e._obj, plus the operation id and string id.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, String id, Object sbbObj) {
      System.Object logLock;
      if (OnSupercoreIntercept != null) {
        SftpserverSupercoreInterceptEventArgs e = new SftpserverSupercoreInterceptEventArgs();
        // Each Fire method reads the engine's current charset into the args at call time.
        e.Charset = this.obj.IP();
        e._opId = opId;
        e._id = id;
        e._obj = sbbObj;
        try {
          // Marshalling path: BeginInvoke queues the handler on the control's thread. The loop
          // polls IsCompleted, calling sbx220w.zz.H with syncObj and 10 between checks, while
          // syncObj stays locked. Control.EndInvoke rethrows any exception the handler raised, so
          // it reaches the same catch as a direct call.
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnSupercoreIntercept, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnSupercoreIntercept(this, e);
        }
        catch (Exception ex) {
          // A handler exception is wrapped in a zi with code -1 and a message naming the event.
          // For example, "boom" thrown here becomes "An unhandled error occurred in the
          // SupercoreIntercept event handler: boom".
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          // OnError is raised directly, not through FireError, so it is not marshalled. An
          // exception thrown by it escapes this catch.
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          // The wrapped error goes to obj.f whether or not OnError has subscribers.
          obj.f(exex);
          
        }
      }

    }
    /// <summary>
    /// Raised before any connection ID exists, so the args carry only the remote address and port.
    /// accept is a one-element in/out array: accept[0] seeds e._Accept. The array needs an element
    /// only when OnAccept has subscribers.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAccept(String remoteAddress, int remotePort, bool[] accept) {
      System.Object logLock = null;
      if (OnAccept != null) {
        SftpserverAcceptEventArgs e = new SftpserverAcceptEventArgs();
        e.Charset = this.obj.IP();
        e._RemoteAddress = remoteAddress;
        e._RemotePort = remotePort;
        e._Accept = accept[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAccept, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAccept(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // The write-back sits after the try/catch, so a choice the handler made before throwing is
        // still returned to the engine.
        accept[0] = e._Accept;
      }

    }
    /// <summary>
    /// operationStatus[0] seeds e._OperationStatus and receives the possibly changed value
    /// afterwards, so a handler can alter the status reported for the completed directory creation.
    /// With no subscribers the array is left untouched.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterCreateDirectory(long connectionID, String path, int[] operationStatus) {
      System.Object logLock = null;
      if (OnAfterCreateDirectory != null) {
        SftpserverAfterCreateDirectoryEventArgs e = new SftpserverAfterCreateDirectoryEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAfterCreateDirectory, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAfterCreateDirectory(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AfterCreateDirectory event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Runs even after a handler exception, returning whatever status the args held at that
        // point.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Same in/out status pattern as FireAfterCreateDirectory, for a completed removal. The
    /// connection ID and path are input only.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterRemove(long connectionID, String path, int[] operationStatus) {
      System.Object logLock = null;
      if (OnAfterRemove != null) {
        SftpserverAfterRemoveEventArgs e = new SftpserverAfterRemoveEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAfterRemove, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAfterRemove(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AfterRemove event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Copied back after the handler, or after its failure has been reported.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Carries both the old and the new path as inputs. Only operationStatus[0] is read from the
    /// args afterwards.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterRenameFile(long connectionID, String oldPath, String newPath, int[] operationStatus) {
      System.Object logLock = null;
      if (OnAfterRenameFile != null) {
        SftpserverAfterRenameFileEventArgs e = new SftpserverAfterRenameFileEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._OldPath = oldPath;
        e._NewPath = newPath;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAfterRenameFile, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAfterRenameFile(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AfterRenameFile event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // The status is written back unconditionally once subscribers exist, even if unchanged.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// The status round-trips through operationStatus[0] after an attributes request completes. The
    /// path is input only.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterRequestAttributes(long connectionID, String path, int[] operationStatus) {
      System.Object logLock = null;
      if (OnAfterRequestAttributes != null) {
        SftpserverAfterRequestAttributesEventArgs e = new SftpserverAfterRequestAttributesEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAfterRequestAttributes, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAfterRequestAttributes(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AfterRequestAttributes event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // A handler's change to the status reaches the engine through this array element.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// The status round-trips through operationStatus[0] after a set-attributes request completes.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAfterSetAttributes(long connectionID, String path, int[] operationStatus) {
      System.Object logLock = null;
      if (OnAfterSetAttributes != null) {
        SftpserverAfterSetAttributesEventArgs e = new SftpserverAfterSetAttributesEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAfterSetAttributes, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAfterSetAttributes(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AfterSetAttributes event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Written back after the handler, including the exception path.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// The username and auth type are inputs. accept[0] is the only value returned, read from
    /// e._Accept, which the Accept property setter also flags in the args' private mask.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthAttempt(long connectionID, String username, int authType, bool[] accept) {
      System.Object logLock = null;
      if (OnAuthAttempt != null) {
        SftpserverAuthAttemptEventArgs e = new SftpserverAuthAttemptEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Username = username;
        e._AuthType = authType;
        e._Accept = accept[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAuthAttempt, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAuthAttempt(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // A handler that never touches Accept returns the engine's original accept[0].
        accept[0] = e._Accept;
      }

    }
    /// <summary>
    /// Notification only: no array parameters and no write-back. Handler errors still go to OnError
    /// and obj.f.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthFailed(long connectionID, String username, int authType) {
      System.Object logLock = null;
      if (OnAuthFailed != null) {
        SftpserverAuthFailedEventArgs e = new SftpserverAuthFailedEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Username = username;
        e._AuthType = authType;
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAuthFailed, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAuthFailed(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AuthFailed event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
      }

    }
    /// <summary>
    /// The password arrives in plain form in e._Password. accept[0] and forceChangePassword[0] both
    /// round-trip, and both arrays need an element when OnAuthPassword has subscribers.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthPassword(long connectionID, String username, String password, bool[] accept, bool[] forceChangePassword) {
      System.Object logLock = null;
      if (OnAuthPassword != null) {
        SftpserverAuthPasswordEventArgs e = new SftpserverAuthPasswordEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Username = username;
        e._Password = password;
        e._Accept = accept[0];
        e._ForceChangePassword = forceChangePassword[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAuthPassword, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAuthPassword(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AuthPassword event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // The two flags are copied back independently, after the handler or its failure.
        accept[0] = e._Accept;
        forceChangePassword[0] = e._ForceChangePassword;
      }

    }
    /// <summary>
    /// accept[0] round-trips. The args carry no key data; the Key property of this component
    /// exposes the engine's current client key separately.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthPublicKey(long connectionID, String username, bool[] accept) {
      System.Object logLock = null;
      if (OnAuthPublicKey != null) {
        SftpserverAuthPublicKeyEventArgs e = new SftpserverAuthPublicKeyEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Username = username;
        e._Accept = accept[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAuthPublicKey, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAuthPublicKey(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AuthPublicKey event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        accept[0] = e._Accept;
      }
    }
    /// <summary>
    /// Notification only: the connection, username and auth type go in, and nothing comes back.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAuthSucceeded(long connectionID, String username, int authType) {
      System.Object logLock = null;
      if (OnAuthSucceeded != null) {
        SftpserverAuthSucceededEventArgs e = new SftpserverAuthSucceededEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Username = username;
        e._AuthType = authType;
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnAuthSucceeded, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnAuthSucceeded(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AuthSucceeded event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
      }

    }
    /// <summary>
    /// action[0] seeds e._Action and is overwritten with the handler's choice afterwards, so the
    /// engine learns how to treat the directory creation request.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeCreateDirectory(long connectionID, String path, int[] action) {
      System.Object logLock = null;
      if (OnBeforeCreateDirectory != null) {
        SftpserverBeforeCreateDirectoryEventArgs e = new SftpserverBeforeCreateDirectoryEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Action = action[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnBeforeCreateDirectory, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnBeforeCreateDirectory(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the BeforeCreateDirectory event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Returned even if the handler threw after setting it.
        action[0] = e._Action;
      }

    }
    /// <summary>
    /// Same action round-trip as FireBeforeCreateDirectory, for a download request on path.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeDownloadFile(long connectionID, String path, int[] action) {
      System.Object logLock = null;
      if (OnBeforeDownloadFile != null) {
        SftpserverBeforeDownloadFileEventArgs e = new SftpserverBeforeDownloadFileEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Action = action[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnBeforeDownloadFile, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnBeforeDownloadFile(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the BeforeDownloadFile event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // The engine's action value is replaced by the args value here.
        action[0] = e._Action;
      }

    }
    /// <summary>
    /// The action round-trip lets a handler decide how a listing of path is handled before the
    /// FindFirst, FindNext and FindClose events.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeFind(long connectionID, String path, int[] action) {
      System.Object logLock = null;
      if (OnBeforeFind != null) {
        SftpserverBeforeFindEventArgs e = new SftpserverBeforeFindEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Action = action[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnBeforeFind, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnBeforeFind(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the BeforeFind event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Copied back whether or not the handler changed it.
        action[0] = e._Action;
      }

    }
    /// <summary>
    /// The action round-trip for a delete request. The path is input only.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeRemove(long connectionID, String path, int[] action) {
      System.Object logLock = null;
      if (OnBeforeRemove != null) {
        SftpserverBeforeRemoveEventArgs e = new SftpserverBeforeRemoveEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Action = action[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnBeforeRemove, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnBeforeRemove(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the BeforeRemove event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // A handler's chosen action goes back through action[0].
        action[0] = e._Action;
      }

    }
    /// <summary>
    /// The action round-trip for a rename request, with both paths passed in as inputs.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeRenameFile(long connectionID, String oldPath, String newPath, int[] action) {
      System.Object logLock = null;
      if (OnBeforeRenameFile != null) {
        SftpserverBeforeRenameFileEventArgs e = new SftpserverBeforeRenameFileEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._OldPath = oldPath;
        e._NewPath = newPath;
        e._Action = action[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnBeforeRenameFile, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnBeforeRenameFile(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the BeforeRenameFile event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Only the action is returned; the paths are not read back.
        action[0] = e._Action;
      }

    }
    /// <summary>
    /// The action round-trip for a get-attributes request on path.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeRequestAttributes(long connectionID, String path, int[] action) {
      System.Object logLock = null;
      if (OnBeforeRequestAttributes != null) {
        SftpserverBeforeRequestAttributesEventArgs e = new SftpserverBeforeRequestAttributesEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Action = action[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnBeforeRequestAttributes, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnBeforeRequestAttributes(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the BeforeRequestAttributes event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Written back after the handler, including after an exception.
        action[0] = e._Action;
      }

    }
    /// <summary>
    /// The action round-trip for a set-attributes request on path.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeSetAttributes(long connectionID, String path, int[] action) {
      System.Object logLock = null;
      if (OnBeforeSetAttributes != null) {
        SftpserverBeforeSetAttributesEventArgs e = new SftpserverBeforeSetAttributesEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Action = action[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnBeforeSetAttributes, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnBeforeSetAttributes(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the BeforeSetAttributes event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // The args' action value replaces action[0].
        action[0] = e._Action;
      }

    }
    /// <summary>
    /// The action round-trip for an upload request on path.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeforeUploadFile(long connectionID, String path, int[] action) {
      System.Object logLock = null;
      if (OnBeforeUploadFile != null) {
        SftpserverBeforeUploadFileEventArgs e = new SftpserverBeforeUploadFileEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Action = action[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnBeforeUploadFile, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnBeforeUploadFile(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the BeforeUploadFile event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Copied back after the handler, or after its failure has been reported.
        action[0] = e._Action;
      }

    }
    /// <summary>
    /// handle identifies the file the application opened, as a string. operationStatus[0] returns
    /// the handler's close result.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCloseFile(long connectionID, String handle, int[] operationStatus) {
      System.Object logLock = null;
      if (OnCloseFile != null) {
        SftpserverCloseFileEventArgs e = new SftpserverCloseFileEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Handle = handle;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnCloseFile, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnCloseFile(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the CloseFile event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Written back even if the handler threw.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Notification only: the connection ID, remote address and port go in, and nothing is copied
    /// back.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnect(long connectionID, String remoteAddress, int remotePort) {
      System.Object logLock = null;
      if (OnConnect != null) {
        SftpserverConnectEventArgs e = new SftpserverConnectEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._RemoteAddress = remoteAddress;
        e._RemotePort = remotePort;
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnConnect, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnConnect(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
      }

    }
    /// <summary>
    /// Unlike the Before and After variants, this asks the handler to perform the creation. Its
    /// result returns through operationStatus[0].
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCreateDirectory(long connectionID, String path, int[] operationStatus) {
      System.Object logLock = null;
      if (OnCreateDirectory != null) {
        SftpserverCreateDirectoryEventArgs e = new SftpserverCreateDirectoryEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnCreateDirectory, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnCreateDirectory(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the CreateDirectory event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // The engine receives the status the handler left in the args.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Notification only, carrying just the connection ID.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnect(long connectionID) {
      System.Object logLock = null;
      if (OnDisconnect != null) {
        SftpserverDisconnectEventArgs e = new SftpserverDisconnectEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnDisconnect, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnDisconnect(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
      }

    }
    /// <summary>
    /// The catch block does not raise OnError again, so an Error handler that throws is passed only
    /// to obj.f and is not re-entered.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, String description) {
      System.Object logLock = null;
      if (OnError != null) {
        SftpserverErrorEventArgs e = new SftpserverErrorEventArgs();
        e.Charset = this.obj.IP();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnError, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnError(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.f(exex);
          
        }
      }

    }
    /// <summary>
    /// The connection ID, operation ID, hash algorithm, parameters and data go in. Only
    /// signedData[0] comes back, read from e._SignedData, which the handler sets through
    /// SignedData.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireExternalSign(long connectionID, String operationId, String hashAlgorithm, String pars, String data, String[] signedData) {
      System.Object logLock = null;
      if (OnExternalSign != null) {
        SftpserverExternalSignEventArgs e = new SftpserverExternalSignEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._OperationId = operationId;
        e._HashAlgorithm = hashAlgorithm;
        e._Pars = pars;
        e._Data = data;
        e._SignedData = signedData[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnExternalSign, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnExternalSign(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // If the handler never set SignedData, the engine's original signedData[0] is returned.
        signedData[0] = e._SignedData;
      }

    }
    /// <summary>
    /// Ends a custom listing identified by handle. operationStatus[0] round-trips.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFindClose(long connectionID, String handle, int[] operationStatus) {
      System.Object logLock = null;
      if (OnFindClose != null) {
        SftpserverFindCloseEventArgs e = new SftpserverFindCloseEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Handle = handle;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnFindClose, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnFindClose(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the FindClose event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Written back after the handler, including on failure.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Starts a custom listing for path. Two values round-trip: operationStatus[0], and handle[0],
    /// which receives the handle string the handler assigns. Both arrays need an element when
    /// OnFindFirst has subscribers.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFindFirst(long connectionID, String path, int[] operationStatus, String[] handle) {
      System.Object logLock = null;
      if (OnFindFirst != null) {
        SftpserverFindFirstEventArgs e = new SftpserverFindFirstEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        e._Handle = handle[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnFindFirst, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnFindFirst(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the FindFirst event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Status and handle are copied back separately, even after a handler exception.
        operationStatus[0] = e._OperationStatus;
        handle[0] = e._Handle;
      }

    }
    /// <summary>
    /// Continues the listing identified by handle. Only operationStatus[0] is returned.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireFindNext(long connectionID, String handle, int[] operationStatus) {
      System.Object logLock = null;
      if (OnFindNext != null) {
        SftpserverFindNextEventArgs e = new SftpserverFindNextEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Handle = handle;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnFindNext, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnFindNext(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the FindNext event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // The engine receives the status the handler set.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Notification only: an event ID and parameter string go in, and nothing comes back.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(String eventID, String eventParam) {
      System.Object logLock = null;
      if (OnNotification != null) {
        SftpserverNotificationEventArgs e = new SftpserverNotificationEventArgs();
        e.Charset = this.obj.IP();
        e._EventID = eventID;
        e._EventParam = eventParam;
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnNotification, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnNotification(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
      }

    }
    /// <summary>
    /// modes and access are inputs. operationStatus[0] and handle[0] both round-trip, so the
    /// handler can return a status and a handle string for the opened file.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOpenFile(long connectionID, String path, int modes, int access, int[] operationStatus, String[] handle) {
      System.Object logLock = null;
      if (OnOpenFile != null) {
        SftpserverOpenFileEventArgs e = new SftpserverOpenFileEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Modes = modes;
        e._Access = access;
        e._OperationStatus = operationStatus[0];
        e._Handle = handle[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnOpenFile, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnOpenFile(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the OpenFile event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Both values are written back, even if the handler threw.
        operationStatus[0] = e._OperationStatus;
        handle[0] = e._Handle;
      }

    }
    /// <summary>
    /// offset and size describe the requested range and are input only. operationStatus[0] is the
    /// sole value returned.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireReadFile(long connectionID, String handle, long offset, int size, int[] operationStatus) {
      System.Object logLock = null;
      if (OnReadFile != null) {
        SftpserverReadFileEventArgs e = new SftpserverReadFileEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Handle = handle;
        e._Offset = offset;
        e._Size = size;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnReadFile, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnReadFile(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ReadFile event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Copied back after the handler, or after its failure has been reported.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Asks the handler to perform the removal of path. Its result returns through
    /// operationStatus[0].
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRemove(long connectionID, String path, int[] operationStatus) {
      System.Object logLock = null;
      if (OnRemove != null) {
        SftpserverRemoveEventArgs e = new SftpserverRemoveEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnRemove, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnRemove(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Remove event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // The handler's status replaces the engine's value.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Asks the handler to perform the rename from oldPath to newPath. operationStatus[0]
    /// round-trips.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRenameFile(long connectionID, String oldPath, String newPath, int[] operationStatus) {
      System.Object logLock = null;
      if (OnRenameFile != null) {
        SftpserverRenameFileEventArgs e = new SftpserverRenameFileEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._OldPath = oldPath;
        e._NewPath = newPath;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnRenameFile, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnRenameFile(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the RenameFile event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Written back even after a handler exception.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Both path and handle are passed in. Only operationStatus[0] is returned.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireRequestAttributes(long connectionID, String path, String handle, int[] operationStatus) {
      System.Object logLock = null;
      if (OnRequestAttributes != null) {
        SftpserverRequestAttributesEventArgs e = new SftpserverRequestAttributesEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Handle = handle;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnRequestAttributes, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnRequestAttributes(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the RequestAttributes event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // The engine receives the status left in the args.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Notification only, carrying the connection ID.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSessionClosed(long connectionID) {
      System.Object logLock = null;
      if (OnSessionClosed != null) {
        SftpserverSessionClosedEventArgs e = new SftpserverSessionClosedEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnSessionClosed, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnSessionClosed(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SessionClosed event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
      }

    }
    /// <summary>
    /// Notification only, carrying the connection ID.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSessionEstablished(long connectionID) {
      System.Object logLock = null;
      if (OnSessionEstablished != null) {
        SftpserverSessionEstablishedEventArgs e = new SftpserverSessionEstablishedEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnSessionEstablished, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnSessionEstablished(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SessionEstablished event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
      }

    }
    /// <summary>
    /// Both path and handle are passed in. operationStatus[0] round-trips.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSetAttributes(long connectionID, String path, String handle, int[] operationStatus) {
      System.Object logLock = null;
      if (OnSetAttributes != null) {
        SftpserverSetAttributesEventArgs e = new SftpserverSetAttributesEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._Handle = handle;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnSetAttributes, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnSetAttributes(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SetAttributes event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Copied back after the handler, including the exception path.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// absolutePath[0] and action[0] both seed the args and both receive the handler's values
    /// afterwards. The handler can therefore supply the absolute form of path and an action. The
    /// TranslatePath args also flag property writes in a private mask.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTranslatePath(long connectionID, String path, String[] absolutePath, int[] action) {
      System.Object logLock = null;
      if (OnTranslatePath != null) {
        SftpserverTranslatePathEventArgs e = new SftpserverTranslatePathEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Path = path;
        e._AbsolutePath = absolutePath[0];
        e._Action = action[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnTranslatePath, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnTranslatePath(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TranslatePath event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // The two values are written back separately, even if the handler threw.
        absolutePath[0] = e._AbsolutePath;
        action[0] = e._Action;
      }

    }
    /// <summary>
    /// handle and offset are inputs. operationStatus[0] returns the handler's write result.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWriteFile(long connectionID, String handle, long offset, int[] operationStatus) {
      System.Object logLock = null;
      if (OnWriteFile != null) {
        SftpserverWriteFileEventArgs e = new SftpserverWriteFileEventArgs();
        e.Charset = this.obj.IP();
        e._ConnectionID = connectionID;
        e._Handle = handle;
        e._Offset = offset;
        e._OperationStatus = operationStatus[0];
        try {
          if ((this.invoker != null) && (this.invoker.InvokeRequired)) {
            lock(logLock = this.syncObj) {
              IAsyncResult ar = this.invoker.BeginInvoke(OnWriteFile, new Object[]{this, e});
              while (!ar.IsCompleted) {
                sbx220w.zz.H(this.syncObj, 10);
              }
              this.invoker.EndInvoke(ar);
            }
          }
          else OnWriteFile(this, e);
        }
        catch (Exception ex) {
          sbx220w.zi exex = new sbx220w.zi(ex, -1, "An unhandled error occurred in the WriteFile event handler: " + ex.Message);
          if (OnError != null){
            SftpserverErrorEventArgs errArgs = new SftpserverErrorEventArgs();
            errArgs._ErrorCode = exex.p();
            errArgs._Description = exex.W();
            OnError(this, errArgs);
          }
          obj.f(exex);
          
        }
        // Written back after the handler, or after its failure has been reported.
        operationStatus[0] = e._OperationStatus;
      }

    }
    /// <summary>
    /// Each read wraps the engine's current entry in a new SFTPListEntry, or returns null when it
    /// has none. Setting null passes a null entry to the engine, and a zi becomes
    /// SecureBlackboxSftpserverException.
    /// </summary>
    [Category("SFTPServer")]
    [Description("A container for file entry details.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SFTPListEntry ClientFileEntry {
      get {
        try {
          ic ret = obj.PN();
          return (ret == null) ? null : new SFTPListEntry(ret);
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxSftpserverException(exc);
        }
      }
      set {
        try {
          obj.UG((value == null) ? (ic)null : value.Unwrap());
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxSftpserverException(exc);
        }
      }
    }
    /// <summary>
    /// The designer writes this property only when the getter returns non-null, and the check
    /// itself reads from the engine.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeClientFileEntry() {
      return (!(ClientFileEntry == null));
    }

    /// <summary>
    /// Read-only. Each read wraps the engine's object in a new ExternalCrypto. The property grid
    /// shows its contents, but ShouldSerializeExternalCrypto returns false, so it is not written
    /// out.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Provides access to external signing and DC parameters.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public ExternalCrypto ExternalCrypto {
      get {
        try {
          QOQ ret = obj.PT();
          return (ret == null) ? null : new ExternalCrypto(ret);
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxSftpserverException(exc);
        }
      }
    }
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }

    /// <summary>
    /// Read-only. Each read wraps the engine's current key in a new SSHKey, or returns null when
    /// the engine has none.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Contains client's public key.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SSHKey Key {
      get {
        try {
          xz ret = obj.J();
          return (ret == null) ? null : new SSHKey(ret);
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxSftpserverException(exc);
        }
      }
    }
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeKey() {
      return false;
    }

    /// <summary>
    /// Read-only. Each read wraps the engine's object in a new SSHClientEntry, or returns null.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Populates the pinned client details.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SSHClientEntry PinnedClient {
      get {
        try {
          im ret = obj.Pb();
          return (ret == null) ? null : new SSHClientEntry(ret);
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxSftpserverException(exc);
        }
      }
    }
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedClient() {
      return false;
    }

    /// <summary>
    /// Each read builds a new SSHKeyList over the engine's list, with arguments false and 0. Unlike
    /// most properties, a zi here becomes the base SecureBlackboxException. The setter casts the
    /// list's underlying object to Dy, and any exception from that cast is not caught.
    /// </summary>
    [Category("SFTPServer")]
    [Description("The server's SSH keys.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public SSHKeyList ServerKeys {
      get {
        try {
          Dy ret = obj.Pm();
          return (ret == null) ? null : new SSHKeyList(ret, false, 0);
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxException(exc);
        }
      }
      set {
        try {
          obj.UE((value == null) ? (Dy)null : (Dy)value.GetUnderlyingObject());
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxException(exc);
        }
      }
    }

    /// <summary>
    /// Read-only and designer-visible. Each read wraps the engine's object in a new SocketSettings,
    /// and ShouldSerializeSocketSettings keeps it out of serialization.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Manages network connection settings.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public SocketSettings SocketSettings {
      get {
        try {
          Db ret = obj.Ph();
          return (ret == null) ? null : new SocketSettings(ret);
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxSftpserverException(exc);
        }
      }
    }
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSocketSettings() {
      return false;
    }

    /// <summary>
    /// Read-only and designer-visible. Each read wraps the engine's object in a new SSHSettings,
    /// and ShouldSerializeSSHSettings keeps it out of serialization.
    /// </summary>
    [Category("SFTPServer")]
    [Description("The SSH connection settings.")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public SSHSettings SSHSettings {
      get {
        try {
          QOs ret = obj.Ps();
          return (ret == null) ? null : new SSHSettings(ret);
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxSftpserverException(exc);
        }
      }
    }
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSHSettings() {
      return false;
    }

    /// <summary>
    /// Same pattern as ServerKeys: a new UserAccountList wrapper per read, a setter that passes the
    /// underlying object cast to QJs, and zi errors rethrown as SecureBlackboxException.
    /// </summary>
    [Category("SFTPServer")]
    [Description("A collection of known users.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public UserAccountList Users {
      get {
        try {
          QJs ret = obj.K();
          return (ret == null) ? null : new UserAccountList(ret, false, 0);
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxException(exc);
        }
      }
      set {
        try {
          obj.V((value == null) ? (QJs)null : (QJs)value.GetUnderlyingObject());
        } catch (sbx220w.zi exc) {
          throw new SecureBlackboxException(exc);
        }
      }
    }

    /// <summary>
    /// Getter only. Each read asks the engine, so the value reflects the engine's state at that
    /// moment.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Specifies whether the SFTP server has started and ready to accept connections.")]
    [Browsable(false)]
    [DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public bool Active
    {
      get {
        try {
          return obj.V();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Forwards to the engine. The setter makes the same call the constructor uses to seed 30.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Defines allowed authentication types.")]
    [Browsable(true)]
    [DefaultValue(30)]
    public int AuthTypes
    {
      get {
        try {
          return obj.Pq();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.Uk(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Forwards to the engine. The constructor seeds it with an empty string through the same
    /// setter call.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Specifies the server's base (root) directory.")]
    [Browsable(true)]
    [DefaultValue("")]
    public string BaseDir
    {
      get {
        try {
          return obj.l();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.x(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Forwards to the engine, seeded with 9 by the constructor. Any range check is left to the
    /// engine, whose zi becomes SecureBlackboxSftpserverException.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Specifies the preferable compression level.")]
    [Browsable(true)]
    [DefaultValue(9)]
    public int CompressionLevel
    {
      get {
        try {
          return obj.PV();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.UO(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// The getter casts obj to zp before calling d(), because on obj's own type the parameterless
    /// d() is the string Host getter. The setter calls obj.d(bool) directly.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Reserved.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool FIPSMode
    {
      get {
        try {
          return ((zp)obj).d();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.d(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Forwards to the engine, seeded with false by the constructor.
    /// </summary>
    [Category("SFTPServer")]
    [Description("This property specifies whether server explicitly requires data compression.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool ForceCompression
    {
      get {
        try {
          return obj.PP();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.UU(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Forwards to the engine. The getter is the parameterless d() that FIPSMode avoids through its
    /// cast.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Specifies server's host name.")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Host
    {
      get {
        try {
          return obj.d();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.f(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Forwards to the engine, seeded with 6. This class does not check it against MinSFTPVersion.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Maximum SFTP version supported.")]
    [Browsable(true)]
    [DefaultValue(6)]
    public int MaxSFTPVersion
    {
      get {
        try {
          return obj.U();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.Y(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Forwards to the engine, seeded with 0.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Minimum SFTP version supported.")]
    [Browsable(true)]
    [DefaultValue(0)]
    public int MinSFTPVersion
    {
      get {
        try {
          return obj.i();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.a(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Forwards to the engine, seeded with 22.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Specifies the listening port number.")]
    [Browsable(true)]
    [DefaultValue(22)]
    public int Port
    {
      get {
        try {
          return obj.PA();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.Uj(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Forwards to the engine, seeded with false.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Specifies whether files on the server are read-only.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool ReadOnly
    {
      get {
        try {
          return obj.b();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.n(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Forwards to the engine, seeded with false.
    /// </summary>
    [Category("SFTPServer")]
    [Description("Specifies whether UTF8 conversion is to be used when parsing file names.")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool UseUTF8
    {
      get {
        try {
          return obj.Po();
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
      set {
        try {
          obj.UQ(value);
        } catch (sbx220w.zi e) {
          throw new SecureBlackboxSftpserverException(e);
        }
      }
    }
    /// <summary>
    /// Runs the license step once if no constructor branch did. The key "NodeID" is answered by
    /// sbx220w.r.A() without consulting the engine. Any other string goes to the engine through its
    /// zp view.
    /// </summary>
    public string Config(string configurationString) {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      if (configurationString == "NodeID")
      {
        return sbx220w.r.A();
      }
      try {
        return ((zp)obj).S(configurationString);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }
    
    /// <summary>
    /// After the one-time license step, passes the action ID and parameters to the engine and
    /// returns its string result.
    /// </summary>
    public String DoAction(String actionID, String actionParams) {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      try {
        return obj.kA(actionID, actionParams);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }

    
    /// <summary>
    /// After the one-time license step, asks the engine to drop the connection with the given ID,
    /// passing the forced flag through.
    /// </summary>
    public void DropClient(long connectionId, bool forced) {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.kz(connectionId, forced);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }

    
    /// <summary>
    /// After the one-time license step, returns the byte array the engine gives for this connection
    /// and handle.
    /// </summary>
    public byte[] GetClientBuffer(long connectionID, String handle) {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      try {
        return obj.kj(connectionID, handle);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }

    
    /// <summary>
    /// After the one-time license step, passes the connection and handle to the engine. Nothing is
    /// returned; the ClientFileEntry property reads the engine's entry separately.
    /// </summary>
    public void GetClientFileEntry(long connectionID, String handle) {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.kc(connectionID, handle);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }

    
    /// <summary>
    /// After the one-time license step, returns the engine's client list as a single string.
    /// </summary>
    public string ListClients() {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      try {
        return obj.Pr();
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }

    
    /// <summary>
    /// After the one-time license step, passes the connection ID to the engine. The PinnedClient
    /// property reads the engine's pinned-client object separately.
    /// </summary>
    public void PinClient(long connectionId) {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.UR(connectionId);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }

    
    /// <summary>
    /// After the one-time license step, hands the byte array to the engine for this connection and
    /// handle.
    /// </summary>
    public void SetClientBuffer(long connectionID, String handle, byte[] value) {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.S(connectionID, handle, value);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }

    
    /// <summary>
    /// After the one-time license step, passes the connection and handle to the engine. The setter
    /// of ClientFileEntry sets the entry itself.
    /// </summary>
    public void SetClientFileEntry(long connectionID, String handle) {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.kq(connectionID, handle);
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }

    
    /// <summary>
    /// After the one-time license step, tells the engine to start. A zi becomes
    /// SecureBlackboxSftpserverException. Settings are read from the engine, so they must be set
    /// before this call.
    /// </summary>
    public void Start() {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.Pe();
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }

    
    /// <summary>
    /// Runs the same one-time license step, then tells the engine to stop, converting any zi the
    /// same way as Start.
    /// </summary>
    public void Stop() {
      if (!rtk_pass) {
        sbx220w.f.L(800, typeof(Sftpserver), rtk);
        rtk_pass = true;
      }
      try {
        obj.PF();
      } catch (sbx220w.zi e) {
        throw new SecureBlackboxSftpserverException(e);
      }
    }
  }
}
