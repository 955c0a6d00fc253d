using System;
using System.ComponentModel;
using System.Drawing.Design;
using Q = sbx220w;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Security;
using System.IO;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// The CertificateStorage component is a collection of certificates.
  /// </summary>
  /// <remarks>
  /// <para>CertificateStorage is a collection of certificates. It can open existing storages, create new ones, import and export certificates from files, streams and byte arrays, and select certificates that match a filter.</para>
  /// 
  /// <para>The component fires OnPasswordNeeded when a password is required to access the certificate data, OnError when an error occurs during loading or saving, and OnNotification for control flow events.</para>
  /// </remarks>
  [LicenseProvider(typeof(CertificatestorageExtraValues))]
  [DefaultEvent("OnPasswordNeeded")]
  public class Certificatestorage : Component, IDisposable, Q.bz, Q.za {
    // this object contains the underlying implementation
    private Q.ae obj;
    // synchronization object used when events are invoked through a control
    private object syncObj;

    // runtime license key
    private string rtk;

    // license obtained from the license manager
    private License lob = null;

    /// <summary>
    /// Fires when the component processes data unknown to it.
    /// </summary>
    /// <remarks>
    /// The event provides the operation code, operation identifier and the data associated with the operation.
    /// </remarks>
    /// <param name='opId'>SBB Operation Code</param>
    /// <param name='id'>SBB Operation ID</param>
    /// <param name='sbbObj'>Data associated with the event</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      // Nothing is built or dispatched when no handler is attached, so obj is not consulted in
      // that case.
      if (OnSupercoreIntercept != null) {
        CertificatestorageSupercoreInterceptEventArgs e = new CertificatestorageSupercoreInterceptEventArgs();
          e.Charset = obj.IP();
            e._opId = opId;
    e._id = id;
    e._obj = sbbObj;

        try {
          // Handlers run on the InvokeThrough control's thread only when InvokeRequired is true.
          // Otherwise, including when no control is set, they run on the thread that fired the
          // event. Every Fire method repeats this dispatch pattern.
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              // The call is queued with BeginInvoke and then awaited while syncObj is held,
              // re-checking IsCompleted after each Q.zz.H call, instead of calling Invoke
              // directly.
              IAsyncResult result = invoker.BeginInvoke(OnSupercoreIntercept, new object[]{ this, e });
              while (!result.IsCompleted) Q.zz.H(syncObj, 10);
              // EndInvoke rethrows any exception the handler raised on the control's thread, so
              // handler failures reach the catch below on both dispatch paths.
              invoker.EndInvoke(result);
            }
          }
          else OnSupercoreIntercept(this, e);
        }
        catch (Exception ex) {
          // A handler failure is wrapped with code -1. OnError is then raised directly on the
          // current thread, not through InvokeThrough, before the wrapped exception is passed to
          // obj.f.
          Q.zi exception = new Q.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            CertificatestorageErrorEventArgs errorEventArgs = new CertificatestorageErrorEventArgs();
            errorEventArgs._ErrorCode = exception.p();
            errorEventArgs._Description = exception.W();
            OnError(this, errorEventArgs);
          }
          obj.f(exception);
        }  
      }
    }

    /// <summary>
    /// Fires the OnError event.
    /// </summary>
    /// <param name='errorCode'>The error code.</param>
    /// <param name='description'>The error description.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        CertificatestorageErrorEventArgs e = new CertificatestorageErrorEventArgs();
        e.Charset = obj.IP();
        e._ErrorCode = errorCode;
        e._Description = description;

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnError, new object[]{ this, e });
              while (!result.IsCompleted) Q.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnError(this, e);
        }
        catch (Exception ex) {
          // Unlike the other Fire methods, a failure inside an OnError handler is not reported
          // through OnError again, since that would re-enter the same handler. It goes only to
          // obj.f.
          Q.zi exception = new Q.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.f(exception);
        }
      }
    }

    /// <summary>
    /// Fires the OnNotification event.
    /// </summary>
    /// <param name='eventID'>The event identifier.</param>
    /// <param name='eventParam'>The event parameter.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      if (OnNotification != null) {
        CertificatestorageNotificationEventArgs e = new CertificatestorageNotificationEventArgs();
        e.Charset = obj.IP();
        e._EventID = eventID;
        e._EventParam = eventParam;

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnNotification, new object[]{ this, e });
              while (!result.IsCompleted) Q.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnNotification(this, e);
        }
        catch (Exception ex) {
          Q.zi exception = new Q.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            CertificatestorageErrorEventArgs errorEventArgs = new CertificatestorageErrorEventArgs();
            errorEventArgs._ErrorCode = exception.p();
            errorEventArgs._Description = exception.W();
            OnError(this, errorEventArgs);
          }
          obj.f(exception);
        }
      }
    }

    /// <summary>
    /// Fires the OnPasswordNeeded event.
    /// </summary>
    /// <param name='neededFor'>What the password is needed for.</param>
    /// <param name='password'>Receives the password in its first element.</param>
    /// <param name='cancel'>Receives the cancel flag in its first element.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePasswordNeeded(string neededFor, string[] password, bool[] cancel) {
      if (OnPasswordNeeded != null) {
        CertificatestoragePasswordNeededEventArgs e = new CertificatestoragePasswordNeededEventArgs();
        e.Charset = obj.IP();
        e._NeededFor = neededFor;
        // Element 0 of each array is read before the handler runs. An empty array throws
        // IndexOutOfRangeException here, before any handler is called.
        e._Password = password[0];
        e._Cancel = cancel[0];

        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              IAsyncResult result = invoker.BeginInvoke(OnPasswordNeeded, new object[]{ this, e });
              while (!result.IsCompleted) Q.zz.H(syncObj, 10);
              invoker.EndInvoke(result);
            }
          }
          else OnPasswordNeeded(this, e);
        }
        catch (Exception ex) {
          Q.zi exception = new Q.zi(ex, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + ex.Message);
          if (OnError != null) {
            CertificatestorageErrorEventArgs errorEventArgs = new CertificatestorageErrorEventArgs();
            errorEventArgs._ErrorCode = exception.p();
            errorEventArgs._Description = exception.W();
            OnError(this, errorEventArgs);
          }
          obj.f(exception);
        }
        // The write-back sits after the try/catch, so whatever the handler assigned before it
        // threw is still returned to the caller. When no handler is attached, both arrays are left
        // untouched.
        password[0] = e._Password;
        cancel[0] = e._Cancel;
      }
    }

    /// <summary>
    /// Information about errors during certificate loading or saving.
    /// </summary>
    [Description("Information about errors during certificate loading or saving.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, CertificatestorageErrorEventArgs e);

    /// <summary>
    /// This event notifies the application about an underlying control flow event.
    /// </summary>
    /// <remarks>
    /// The event does not indicate an error, but some information related to the control flow.
    ///
    /// The meaning of the event is defined by the EventID argument. The EventParam argument may provide further information related to this notification.
    /// </remarks>
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification;
    public delegate void OnNotificationHandler(object sender, CertificatestorageNotificationEventArgs e);

    /// <summary>
    /// This event is fired when a decryption password is needed.
    /// </summary>
    /// <remarks>
    /// The event is used to provide a decryption password for certificates sources which mandate password entry.
    /// </remarks>
    [Description("This event is fired when a decryption password is needed.")]
    public event OnPasswordNeededHandler OnPasswordNeeded;
    public delegate void OnPasswordNeededHandler(object sender, CertificatestoragePasswordNeededEventArgs e);

    // -----------------------------------------------------------------------------

    /// <summary>
    /// Creates an instance of Certificatestorage.
    /// </summary>
    public Certificatestorage() : this(null, null) {
    }

    /// <summary>
    /// Creates an instance of Certificatestorage.
    /// </summary>
    public Certificatestorage(string rtk) : this(null, rtk) {
    }

    /// <summary>
    /// Creates an instance of Certificatestorage.
    /// </summary>
    public Certificatestorage(IContainer container) : this(container, null) {
    }

    /// <summary>
    /// LockContext and UnlockContext must receive this same object; the key that locked the context
    /// is the only one that can unlock it.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    // Indicates whether the license check has already been performed.
    private bool rtk_pass = false;

    static private object httpCtx = null;

    static private object GetHttpContextBase() {
      return null;
    }

    static private object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Creates an instance of Certificatestorage.
    /// </summary>
    public Certificatestorage(IContainer container, string rtk) {
      // Adding to the container makes the container dispose this component together with its other
      // members.
      if (container != null)
        container.Add(this);

      // Q.c.L runs before obj exists and before any license branch.
      Q.c.L();
      // A Q.zi thrown while building obj is swallowed, leaving obj null; MyDispose checks for null
      // before disposing it.
      try {
        syncObj = new object();
        // obj is given syncObj, the same object the Fire methods lock while waiting on
        // InvokeThrough.
        obj = new Q.ae(this, syncObj);
        // FIPSMode maps to obj.d, so every instance starts with FIPSMode off.
        obj.d(false);
      }
      catch (Q.zi ex) {
      }

      // Only the first applicable branch runs: Q.Qyy.H(), then an explicit key, then the ASP.NET
      // context, then the standard check. In that last branch LicenseManager.Validate throws
      // LicenseException when no license is granted, so construction fails; a granted license is
      // kept in lob and disposed in MyDispose.
      if (Q.Qyy.H()) 
        rtk_pass = true;
      else if (rtk != null) {
        this.rtk = rtk;
        // With an explicit key the check runs here, so rtk_pass is set and later method calls skip
        // the deferred check.
        Q.f.L(262, typeof(Certificatestorage), rtk);
        rtk_pass = true;
        Q.c.A(rtk);
      }
      else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
        // This is for ASP.NET where there is no entry assembly.
        lock(typeof(LicenseManager)) {
          // The lock on typeof(LicenseManager) serializes this swap with other code locking that
          // type, because CurrentContext is process-wide. The saved context is restored whatever
          // happens during validation.
          LicenseContext saveContext = LicenseManager.CurrentContext;
          try
          {
            try {
              // The replacement context must be assigned before LockContext; once the context is
              // locked, assigning CurrentContext throws InvalidOperationException.
              LicenseManager.CurrentContext = new Q.O();

              LicenseManager.LockContext(licenseManagerLock);
              // Validation failures here are swallowed and lob is not set. rtk_pass stays false,
              // so the first method call still runs the deferred check.
              LicenseManager.Validate(typeof(Certificatestorage), this);
            }
            catch(Exception) {
            }
          }
          finally {
            // Unlock must come before the restore, because CurrentContext cannot be assigned while
            // the context is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = saveContext;
          }
        }
      }
      else
        lob = LicenseManager.Validate(typeof(Certificatestorage), this);
    }

    /// <summary>
    /// lob is set to null after disposal so a second call does not dispose it again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null)
        obj.Dispose();
    }

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("CertificateStorage")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    public string RuntimeLicense {
      get {
        // A null or empty key triggers a lookup through Q.f.S with opt starting at 0. Any
        // exception from the lookup is ignored, and the getter returns "" rather than null.
        if ((rtk == null) || !(rtk.Length > 0)) {
          try {
            int opt = 0;
            rtk = Q.f.S(262, typeof(Certificatestorage), ref opt);
          } catch (Exception) {
          }
          // The key is passed to Q.c.A only when the lookup produced a non-empty value.
          if (!string.IsNullOrEmpty(rtk))
            Q.c.A(rtk);
        }
        return (rtk == null) ? "" : rtk;
      }

      set {
        // "-" is the only value that clears the key: it resets rtk to null and passes "" to Q.c.A.
        // Null or empty assignments are ignored and keep the current key.
        if (value == "-")
        {
          rtk = null;
          Q.c.A("");
        }
        else if ((value != null) && (value.Length > 0)) {
          rtk = value;
          Q.c.A(rtk);
        }
      }
    }

    /// <summary>
    /// Releases the resources used by the component.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // MyDispose runs inside try so that base.Dispose, which removes the component from its
      // container, still runs if releasing lob or obj throws.
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [Editor(typeof(AboutCertificatestorageTypeEditor), typeof(UITypeEditor)) ]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
    [ParenthesizePropertyName(true)]
    public string About {
      get {
        // The getter always returns this fixed string, and the setter discards every assignment.
        return "SecureBlackbox 2022 [Build 8874]";}
      set { }
    }

    /// <summary>
    /// Allows to work with underlying SBB component.
    /// </summary>
    /// <remarks>
    /// The event provides access to the operation code, the operation identifier and the data being processed within the component.
    /// </remarks>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept;
    public delegate void OnSupercoreInterceptHandler(object sender, CertificatestorageSupercoreInterceptEventArgs e);

    // ----------------------------------------------------------------------------

    private Control invoker = null;
    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    public Control InvokeThrough {
      get { return invoker; }
      // A control whose handle has not been created reports InvokeRequired as false, so handlers
      // then run on the firing thread even though a control is set.
      set { invoker = value; }
    }

    [DesignerSerializationVisibilityAttribute (DesignerSerializationVisibility.Hidden)]
    [Description ("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable (false)]
    public object SyncRoot
    {
      // Both accessors go straight to obj; this wrapper caches nothing.
      get { return obj.O(); }
      set { obj.a(value); }
    }

    /// <summary>
    /// A collection of certificates contained in the storage.
    /// </summary>
    /// <remarks>
    /// Use this property to access the certificates contained in the storage.
    /// </remarks>
    [Browsable(false)]
    [Description("A collection of certificates contained in the storage.")]
    [Category("CertificateStorage")]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
    public CertificateList Certificates
    {
      get {
        try {
          Q.QnT retval = obj.WR();
          // A new CertificateList wrapper is created on every read, and null is returned when obj
          // has no list. Errors here surface as SecureBlackboxException, not
          // SecureBlackboxCertificatestorageException.
          return ((retval != null) ? new CertificateList(retval, true, 0) : null);
        } catch (Q.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// The designer finds this method by the ShouldSerialize naming convention. It reports true
    /// only while a certificate is pinned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializePinnedCert() { return PinnedCert != null; }
    /// <summary>
    /// A pinned certificate.
    /// </summary>
    /// <remarks>
    /// The pinned certificate can be added to the storage with AddPinned.
    /// </remarks>
    [Browsable(false)]
    [Description("A pinned certificate.")]
    [Category("CertificateStorage")]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
    public Certificate PinnedCert {
      get {
        try {
          Q.Qnc retval = obj.WQ();
          return ((retval != null) ? new Certificate(retval) : null);
        } catch (Q.zi e) {
          throw new SecureBlackboxCertificatestorageException(e);
        }
      }
      set {
        try {
          // Assigning null passes null through to obj.
          obj.Gr((value != null) ? value.Unwrap() : null);
        } catch (Q.zi e) {
          throw new SecureBlackboxCertificatestorageException(e);
        }
      }
    }

    /// <summary>
    /// A collection of selected certificates.
    /// </summary>
    /// <remarks>
    /// This collection contains certificates that have been matching the filter in the most recent call to Select method.
    /// </remarks>
    [Browsable(false)]
    [Description("A collection of selected certificates.")]
    [Category("CertificateStorage")]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
    public CertificateList SelectedCertificates
    {
      get {
        try {
          Q.QnT retval = obj.Wx();
          // Like Certificates, each read builds a new wrapper, and errors surface as
          // SecureBlackboxException.
          return ((retval != null) ? new CertificateList(retval, true, 0) : null);
        } catch (Q.zi e) {
          throw new SecureBlackboxException(e);
        }
      }
    }

    /// <summary>
    /// Reserved.
    /// </summary>
    /// <remarks>
    /// The property is reserved for future use.
    /// </remarks>
    [Description("Reserved.")]
    [Category("CertificateStorage")]
    [Browsable(true)]
    [DefaultValue(false)]
    public bool FIPSMode {
      get  {
        try {
          return obj.d();
        }
        catch (Q.zi e) {
          throw new SecureBlackboxCertificatestorageException (e);
        }
      }

      set {
        try {
          obj.d(value);
        }
        catch (Q.zi e) {
          throw new SecureBlackboxCertificatestorageException (e);
        }
      }
    }

    /// <summary>
    /// Indicates whether the storage is in the open state.
    /// </summary>
    /// <remarks>
    /// Use this setting to determine whether the storage is open.
    /// </remarks>
    [ReadOnly (true)]
    [Description("Indicates whether the storage is in the open state.")]
    [DefaultValue(false)]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
    [Category("CertificateStorage")]
    [Browsable(false)]
    public bool Opened
    {
      get {
        try {
          return obj.WC();
        } catch (Q.zi e) {
          throw new SecureBlackboxCertificatestorageException(e);
        }
      }
    }
    
    /// <summary>
    /// A unique identifier of this storage.
    /// </summary>
    /// <remarks>
    /// This setting contains a storage identifier which can be used to reopen this storage with Open.
    /// </remarks>
    [Browsable(true)]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Description("A unique identifier of this storage.")]
    [ReadOnly (true)]
    [Category("CertificateStorage")]
    public string StorageID
    {
      get {
        try
        {
          return obj.WU();
        }
        catch (Q.zi e) {
          throw new SecureBlackboxCertificatestorageException(e);
        }
      }
    }

    /// <summary>
    /// Specifies the location of the currently opened storage.
    /// </summary>
    /// <remarks>
    /// Use this setting to find out the location of the currently opened storage.
    /// </remarks>
    [Category("CertificateStorage")]
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
    [Description("Specifies the location of the currently opened storage.")]
    [ReadOnly (true)]
    public string StorageLocation
    {
      get {
        try {
          return obj.Wy();
        }
        catch (Q.zi e) {
          throw new SecureBlackboxCertificatestorageException(e);
        }
      }
    }

    /// <summary>
    /// Adds a certificate to the store.
    /// </summary>
    /// <remarks>
    /// This method adds the certificate, passed to it as a blob, to the store.
    /// </remarks>
    /// <param name='data'>The certificate to import.</param>
    public void Add(byte[] data) {
      // This is the deferred license check. It runs on the first method call when the constructor
      // did not complete a check. If Q.f.L throws, rtk_pass stays false and the next call retries.
      // Every public method starts with this same line.
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.lG((byte[]) data); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Adds a certificate from a file to the store.
    /// </summary>
    /// <remarks>
    /// This method adds the certificate(s) contained in the given file to the store.
    /// </remarks>
    /// <param name='filename'>The full path to the file containing the certificate(s) to import.</param>
    public void AddFromFile(string filename) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.ll((string) filename); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Adds a certificate from a stream to the store.
    /// </summary>
    /// <remarks>
    /// This method adds the certificate(s) read from the given stream to the store.
    /// </remarks>
    /// <param name='stream'>The stream from which certificates will be read.</param>
    public void AddFromStream(Stream stream) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.lo((System.IO.Stream) stream); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Adds a pinned certificate to the store.
    /// </summary>
    /// <remarks>
    /// Use this method to add the certificate assigned to PinnedCert to the store.
    /// </remarks>
    public void AddPinned() {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.WA(); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Removes all certificates from the store.
    /// </summary>
    /// <remarks>
    /// Use this method to clear the store.
    /// </remarks>
    public void Clear() {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.WK(); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Saves (if needed) and closes the storage.
    /// </summary>
    /// <remarks>
    /// Use this method when the application is finished working with the store.
    /// </remarks>
    /// <param name='save'>Set this argument to true to save the store to the underlying media (e.g. file).</param>
    public void Close(bool save) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.GZ((bool) save); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }


    /// <summary>
    /// Sets or retrieves a configuration setting for the underlying component or library.
    /// </summary>
    /// <remarks>
    /// This method sets or retrieves a configuration setting for the underlying component or library. It allows access to advanced configuration and debugging information.
    /// </remarks>
    /// <param name='configurationString'>The configuration setting, in Setting=Value format to set it, or the setting name alone to retrieve it.</param>
    /// <returns>The current value of the configuration setting if the setting was specified without a value (getter mode), or an empty string otherwise.</returns>
    public string Config(string configurationString) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      // "NodeID" is matched exactly, case included, and answered by Q.r.A without reaching obj. It
      // still comes after the license check.
      if (configurationString == "NodeID") {
        return Q.r.A();
      }
      // Config is reached through obj's Q.zp interface, hence the cast.
      try { return (string) ((Q.zp) obj).S((string) configurationString); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Creates a new storage using specific store type.
    /// </summary>
    /// <remarks>
    /// Use this method to create new stores.
    /// </remarks>
    /// <param name='storageLocation'>The location of the new storage.</param>
    /// <param name='storageID'>The identifier of the new storage.</param>
    public void CreateNew(string storageLocation, string storageID) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.S((string) storageLocation, (string) storageID); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Performs an advanced component action.
    /// </summary>
    /// <remarks>
    /// This method is a general-purpose extensibility solution; it provides access to aspects of the component beyond its exposed properties and methods.
    /// </remarks>
    /// <param name='actionID'>Action identifier, as string.</param>
    /// <param name='actionParams'>Parameters for the action.</param>
    /// <returns>Action results (if any).</returns>
    public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { return (string) obj.kA((string) actionID, (string) actionParams); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Exports certificates in a blob of binary data.
    /// </summary>
    /// <remarks>
    /// This method works just like ExportToFile, but returns the result as a blob.
    /// </remarks>
    /// <param name='password'>The password to use, if the certificates are exported with a private key in a password-enabled format.</param>
    /// <param name='format'>Certificate format.</param>
    /// <returns>A blob of exported certificate(s).</returns>
    public byte[] ExportBytes(string password, int format) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { return (byte[]) obj.C((string) password, (int) format); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Exports certificates to a file.
    /// </summary>
    /// <remarks>
    /// This method exports the certificates from the storage in a file using the specified format.
    /// </remarks>
    /// <param name='certFile'>The path to file where the certificate(s) will be written.</param>
    /// <param name='password'>The password to use, if the certificates are exported with a private key in a password-enabled format.</param>
    /// <param name='format'>Certificate format.</param>
    public void ExportToFile(string certFile, string password, int format) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.G((string) certFile, (string) password, (int) format); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Exports certificates to a stream.
    /// </summary>
    /// <remarks>
    /// This method exports the certificates from the storage to a stream using the specified format.
    /// </remarks>
    /// <param name='certStream'>The stream to write the certificate(s) to.</param>
    /// <param name='password'>The password to use, if the certificates are exported with a private key in a password-enabled format.</param>
    /// <param name='format'>Certificate format.</param>
    public void ExportToStream(Stream certStream, string password, int format) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.r((System.IO.Stream) certStream, (string) password, (int) format); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Reads specific property of the store.
    /// </summary>
    /// <remarks>
    /// Use this function to read configuration options specific to some storage types.
    /// </remarks>
    /// <param name='name'>Property identifier.</param>
    /// <returns>Property value.</returns>
    public string GetStorageProperty(string name) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { return (string) obj.lP((string) name); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Imports certificates from a blob of binary data.
    /// </summary>
    /// <remarks>
    /// This method imports certificates into the store from a blob, passed to it as a byte array.
    /// </remarks>
    /// <param name='certBytes'>A blob of data containing the certificate(s) to import.</param>
    /// <param name='password'>Password to access the data contained in the certificates, if they are stored in a password-protected format.</param>
    /// <param name='clear'>Set this argument to true to first remove all certificates contained in the store before adding the new data.</param>
    public void ImportBytes(byte[] certBytes, string password, bool clear) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.f((byte[]) certBytes, (string) password, (bool) clear); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Imports certificates from a file.
    /// </summary>
    /// <remarks>
    /// This method imports certificates into the store from a given file.
    /// </remarks>
    /// <param name='path'>File containing the certificate(s) to import.</param>
    /// <param name='password'>Password to access the data contained in the certificates, if they are stored in a password-protected format.</param>
    /// <param name='clear'>Set this argument to true to first remove all certificates contained in the store before adding the new data.</param>
    public void ImportFromFile(string path, string password, bool clear) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.U((string) path, (string) password, (bool) clear); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Imports certificates from a data stream.
    /// </summary>
    /// <remarks>
    /// This method imports certificates into the store from a given data stream.
    /// </remarks>
    /// <param name='certStream'>Data stream containing the certificate(s) to import.</param>
    /// <param name='password'>Password to access the data contained in the certificates, if they are stored in a password-protected format.</param>
    /// <param name='clear'>Set this argument to true to first remove all certificates contained in the store before adding the new data.</param>
    public void ImportFromStream(Stream certStream, string password, bool clear) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.K((System.IO.Stream) certStream, (string) password, (bool) clear); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Lists available stores.
    /// </summary>
    /// <remarks>
    /// Use this method to retrieve the list of stores available on the current setup.
    /// </remarks>
    /// <returns>List of available stores.</returns>
    public string ListStores() {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { return (string) obj.Wt(); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Signs in to a session of the storage.
    /// </summary>
    /// <remarks>
    /// Use this method to authenticate to storages that require a login, such as hardware tokens.
    /// </remarks>
    /// <param name='sessionType'>Type of session to open.</param>
    /// <param name='pin'>Personal Identification Number (PIN) or password.</param>
    /// <param name='readOnly'>Specifies whether session should be opened read-only.</param>
    public void Login(int sessionType, string pin, bool readOnly) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.n((int) sessionType, (string) pin, (bool) readOnly); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Signs out of the session.
    /// </summary>
    /// <remarks>
    /// Use this method to end a session previously started with Login.
    /// </remarks>
    /// <param name='closeSesion'>Specifies whether the session should be closed.</param>
    public void Logout(bool closeSesion) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.GT((bool) closeSesion); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Opens the existing storage.
    /// </summary>
    /// <remarks>
    /// Use this method to open previously created and/or saved storages.
    /// </remarks>
    /// <param name='storageID'>The identifier of the store being opened.</param>
    public void Open(string storageID) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.Gd((string) storageID); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Discards any currently loaded certificates and forces a reload.
    /// </summary>
    /// <remarks>
    /// The method clears the storage, and performs reload from the underlying store.
    /// </remarks>
    public void Refresh() {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.Wj(); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Removes a certificate from the storage.
    /// </summary>
    /// <remarks>
    /// This method removes the certificate at the given index from the storage.
    /// </remarks>
    /// <param name='index'>Zero-based index of the record to be deleted.</param>
    public void Remove(int index) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.lw((int) index); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Selects certificates matching the supplied filter.
    /// </summary>
    /// <remarks>
    /// This method selects the certificates matching the filter; the result is available in SelectedCertificates.
    /// </remarks>
    /// <param name='filter'>A certificate filter.</param>
    /// <param name='privateKeyNeeded'>Specifies that only certificates with an accessible private key may be selected.</param>
    /// <param name='maxCount'>Maximum number of certificates to list.</param>
    public void Select(string filter, bool privateKeyNeeded, int maxCount) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.O((string) filter, (bool) privateKeyNeeded, (int) maxCount); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Selects the chain containing the certificate indexed by Index.
    /// </summary>
    /// <remarks>
    /// The method selects the chain containing the certificate indexed by Index.
    /// </remarks>
    /// <param name='index'>Index of the certificate.</param>
    public void SelectChain(int index) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.lX((int) index); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

    /// <summary>
    /// Configures storage property.
    /// </summary>
    /// <remarks>
    /// The method passes a configuration option specific to the storage type.
    /// </remarks>
    /// <param name='name'>Configuration option identifier.</param>
    /// <param name='value'>Value specific to the store type and option.</param>
    public void SetStorageProperty(string name, string value) {
      if (!rtk_pass) { Q.f.L(262, typeof(Certificatestorage), rtk); rtk_pass = true; }
      try { obj.b((string) name, (string) value); }
      catch (Q.zi e) { throw new SecureBlackboxCertificatestorageException(e); }
    }

  }
}
