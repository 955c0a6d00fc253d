/*
 * Wraps a CompanyInfo object (obj) as a designer component that exposes company-file details as
 * read-only strings, plus connection, request and QBXML settings that pass straight through to
 * obj. The constructor builds obj around a shared sync object and seeds an empty owner id, an
 * empty connection string and online mode. It then picks one of four license paths. Callers set
 * the connection properties and call Get, which runs obj.Get; every property read or write goes to
 * obj, and a NativeException is rethrown as ZenviRioCompanyException (Services uses
 * ZenviRioException). The Fire methods raise the public events, marshaled through InvokeThrough
 * when it is set, and report handler failures back to obj.
 */
namespace nsoftware.ZenviRio {
  using System;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
  using System.Security.Permissions;
  using App.Transactions;
  using System.Web;
  /// <summary>
  /// QBRequestMode casts these values to and from int, so the numbers matter: rmOnline is 0, which
  /// matches the constructor's SetRequestMode(0) and the property's DefaultValue.
  /// </summary>
  public enum CompanyQBRequestModes { rmOnline = 0, rmOffline = 1 };

  /// <summary>
  /// LicenseManager.Validate in the constructor's last two branches uses the provider named here.
  /// </summary>
  [LicenseProvider(typeof(CompanyExtraValues))]
  [DefaultEvent("OnWarning")]
  public class Company : Component, IQuickBooksComponent, IDataReceiver, IClientManager {
    /// <summary>
    /// Nearly every property and method forwards to this object. It stays null if the CompanyInfo
    /// constructor throws, because that NativeException is swallowed; MyDispose checks for null
    /// before disposing it.
    /// </summary>
    private CompanyInfo obj;
    /// <summary>
    /// Created once per instance and handed to CompanyInfo. The Fire methods lock and wait on it
    /// while a marshaled handler runs.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Static, so one key is shared by all instances; the same object must be passed to LockContext
    /// and UnlockContext for the unlock to match.
    /// </summary>
    static private readonly object licenseManagerLock = new object();
    public delegate void OnErrorHandler(object sender, CompanyErrorEventArgs e);
    public delegate void OnSSLServerAuthenticationHandler(object sender, CompanySSLServerAuthenticationEventArgs e);
    public delegate void OnSSLStatusHandler(object sender, CompanySSLStatusEventArgs e);
    public delegate void OnStatusHandler(object sender, CompanyStatusEventArgs e);
    public delegate void OnWarningHandler(object sender, CompanyWarningEventArgs e);
    static object httpCtx = null;
    /// <summary>
    /// Returns null, so GetHttpContext yields a context only when httpCtx is non-null.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }
    /// <summary>
    /// Returns the cached httpCtx when set, otherwise GetHttpContextBase; any exception yields
    /// null. A null result makes the constructor skip its runtime-context license branch.
    /// </summary>
    private static object GetHttpContext() {
      try {
        if (httpCtx != null) return httpCtx;
       return GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// The three shorter constructors all chain into the two-argument one; a null rtk means no
    /// explicit runtime key was supplied.
    /// </summary>
    public Company() : this(null, null) { }
    public Company(string rtk) : this(null, rtk) { }
    public Company(IContainer container) : this(container, null) { }
    /// <summary>
    /// Holds the runtime key passed to the constructor or RuntimeLicense, or the key the
    /// RuntimeLicense getter fetches and caches.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Set once a license check has passed. While it stays false, Config and Get run
    /// CheckRuntimeKey before doing any work.
    /// </summary>
    private bool rtk_pass = false;
    public Company(IContainer container, string rtk) {
      // Adding to the container first means disposing the container later calls Dispose(bool) on
      // this component.
      if (container != null) container.Add(this);
      // A NativeException from any of these setup calls is swallowed, so obj can be null or only
      // partly configured afterwards.
      try {
        syncObj = new Object();
        obj = new CompanyInfo(this, syncObj);
        obj.SetOwnerId("");
        obj.SetConnectionString("");
        obj.SetRequestMode(0);
      } catch (NativeException) {}

      // The checks run in order: the global IsLicensed flag, then an explicit key, then the
      // runtime-context branch, then plain LicenseManager validation. rtk_pass becomes true here
      // only in the first two cases, and in the second only if CheckRuntimeKey returns without
      // throwing.
      if (ISessionCommands.IsLicensed()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        LicenseKeyGenerator.CheckRuntimeKey(91, typeof(Company), rtk);
        rtk_pass = true;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking on typeof(LicenseManager) serializes threads that swap the process-wide
        // CurrentContext. The finally unlocks the context and restores the saved one even when
        // Validate throws. Here the exception is swallowed and no License object is kept.
        lock(typeof(LicenseManager)) {
          LicenseContext backupContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Company), this);
          } catch (Exception) {
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = backupContext;
          }
        }
      } else {
        // LicenseManager.Validate throws LicenseException when no license can be granted, so
        // construction fails. On success the License is stored in lob so that MyDispose can
        // release it.
        lob = LicenseManager.Validate(typeof(Company), this);
      }
    }

    #region LicenseDispose
    private System.ComponentModel.License lob;
    /// <summary>
    /// Disposes the license first and nulls it so a second call skips it, then disposes obj when it
    /// exists.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }
    #endregion
    #region Runtime License

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Company")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [Browsable(false)]
    public string RuntimeLicense {
      // A non-empty cached rtk is returned as is. Otherwise the key is requested once with the
      // same 91 passed to CheckRuntimeKey and cached in rtk. Any failure is swallowed and an empty
      // string is returned, so the getter never throws.
      get {
        if (!((rtk == null) || (rtk.Length <= 0))) return rtk;
        try {
          int len = 0;
          rtk = LicenseKeyGenerator.GetRuntimeKey(91, typeof(Company), ref len);
        } catch (Exception) {
        }
        return ((rtk == null) ? "" : rtk);

      }
      // Null or empty values are ignored and the current key is kept. "-" clears the key: the
      // first test stores "-" because its length is 1, then the second test sets rtk to null, so
      // the next get fetches a fresh key.
      set {
        if ((value != null) && (value.Length > 0)) rtk = value;
        if (value == "-") rtk = null;
      }
    }
    #endregion


    /// <summary>
    /// MyDispose runs inside try so that base.Dispose still runs from the finally block if it
    /// throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    #region Properties Configuration

    [Editor(typeof(nsoftware.ZenviRio.AboutCompanyTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    [DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About {
      // Returns a fixed string; the empty setter lets the designer show the property while
      // ignoring any assigned value.
      get {
        return "QuickBooks Integrator 2016 [Build 7240]";
      }
      set {}
    }

    #endregion

    #region Events

    /// <summary>
    /// Backing delegates for the events below. The Synchronized add and remove accessors lock on
    /// the instance, so concurrent subscribers cannot lose each other's Combine or Remove.
    /// </summary>
    private OnErrorHandler onError;
    private OnSSLServerAuthenticationHandler onSSLServerAuthentication;
    private OnSSLStatusHandler onSSLStatus;
    private OnStatusHandler onStatus;
    private OnWarningHandler onWarning;

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { onError = (OnErrorHandler) Delegate.Combine(onError, value); }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { onError = (OnErrorHandler) Delegate.Remove(onError, value); }
    }

    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { onSSLServerAuthentication = (OnSSLServerAuthenticationHandler) Delegate.Combine(onSSLServerAuthentication, value); }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { onSSLServerAuthentication = (OnSSLServerAuthenticationHandler) Delegate.Remove(onSSLServerAuthentication, value); }
    }

    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { onSSLStatus = (OnSSLStatusHandler) Delegate.Combine(onSSLStatus, value); }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { onSSLStatus = (OnSSLStatusHandler) Delegate.Remove(onSSLStatus, value); }
    }

    [Description("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { onStatus = (OnStatusHandler) Delegate.Combine(onStatus, value); }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { onStatus = (OnStatusHandler) Delegate.Remove(onStatus, value); }
    }

    [Description("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { onWarning = (OnWarningHandler) Delegate.Combine(onWarning, value); }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { onWarning = (OnWarningHandler) Delegate.Remove(onWarning, value); }
    }

    /// <summary>
    /// When this control reports InvokeRequired, each Fire method posts its handler to the
    /// control's thread instead of calling it directly.
    /// </summary>
    private System.Windows.Forms.Control invoker = null;

    /// <summary>
    ///  If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Windows.Forms.Control InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }


    /// <summary>
    ///  Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Object SyncRoot {
      // Both accessors forward to obj; the getter casts nothing, the setter goes through
      // ISessionCommands.
      get { return obj.GetSyncRoot(); }
      set { ((ISessionCommands) obj).SetSyncRoot(value); }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (onError != null) {
        CompanyErrorEventArgs e = new CompanyErrorEventArgs();
        e.Charset = ((ISessionCommands) obj).GetCharset();
          e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(onError, new object[] {this, e});
              while (!ar.IsCompleted) {
                SyncUtility.Wait(syncObj, 10);
              }
              invoker.EndInvoke(ar);
            }
          } else {
            onError(this, e);
          }
        } catch (Exception ex) {
          NativeException exc = new NativeException(ex, -1, "External application error: " + ex.Message);
          obj.ReportError(exc);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (onSSLServerAuthentication != null) {
        CompanySSLServerAuthenticationEventArgs e = new CompanySSLServerAuthenticationEventArgs();
        e.Charset = ((ISessionCommands) obj).GetCharset();
          e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
          e._Accept = accept[0];
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(onSSLServerAuthentication, new object[] {this, e});
              while (!ar.IsCompleted) {
                SyncUtility.Wait(syncObj, 10);
              }
              invoker.EndInvoke(ar);
            }
          } else {
            onSSLServerAuthentication(this, e);
          }
        } catch (Exception ex) {
          NativeException exc = new NativeException(ex, -1, "External application error: " + ex.Message);
    // A handler failure first raises OnError directly on the current thread, without going through
    // invoker, and is then reported to obj.
    if (onError != null) {
        CompanyErrorEventArgs err = new CompanyErrorEventArgs();
        err._ErrorCode = exc.GetCode();
        err._Description = exc.GetMessage();
        onError(this, err);
    }
          obj.ReportError(exc);
        }
          // This runs after the try/catch, so a failed handler still returns whatever Accept value
          // it left in e.
          accept[0] = e._Accept;
        }
      }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (onSSLStatus != null) {
        CompanySSLStatusEventArgs e = new CompanySSLStatusEventArgs();
        e.Charset = ((ISessionCommands) obj).GetCharset();
          e._Message = message;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(onSSLStatus, new object[] {this, e});
              while (!ar.IsCompleted) {
                SyncUtility.Wait(syncObj, 10);
              }
              invoker.EndInvoke(ar);
            }
          } else {
            onSSLStatus(this, e);
          }
        } catch (Exception ex) {
          NativeException exc = new NativeException(ex, -1, "External application error: " + ex.Message);
    if (onError != null) {
        CompanyErrorEventArgs err = new CompanyErrorEventArgs();
        err._ErrorCode = exc.GetCode();
        err._Description = exc.GetMessage();
        onError(this, err);
    }
          obj.ReportError(exc);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string message) {
      if (onStatus != null) {
        CompanyStatusEventArgs e = new CompanyStatusEventArgs();
        e.Charset = ((ISessionCommands) obj).GetCharset();
          e._Message = message;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(onStatus, new object[] {this, e});
              while (!ar.IsCompleted) {
                SyncUtility.Wait(syncObj, 10);
              }
              invoker.EndInvoke(ar);
            }
          } else {
            onStatus(this, e);
          }
        } catch (Exception ex) {
          NativeException exc = new NativeException(ex, -1, "External application error: " + ex.Message);
    if (onError != null) {
        CompanyErrorEventArgs err = new CompanyErrorEventArgs();
        err._ErrorCode = exc.GetCode();
        err._Description = exc.GetMessage();
        onError(this, err);
    }
          obj.ReportError(exc);
        }
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int code, string description) {
      if (onWarning != null) {
        CompanyWarningEventArgs e = new CompanyWarningEventArgs();
        e.Charset = ((ISessionCommands) obj).GetCharset();
          e._Code = code;
        e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired) {
            lock(syncObj) {
              System.IAsyncResult ar = invoker.BeginInvoke(onWarning, new object[] {this, e});
              while (!ar.IsCompleted) {
                SyncUtility.Wait(syncObj, 10);
              }
              invoker.EndInvoke(ar);
            }
          } else {
            onWarning(this, e);
          }
        } catch (Exception ex) {
          NativeException exc = new NativeException(ex, -1, "External application error: " + ex.Message);
    if (onError != null) {
        CompanyErrorEventArgs err = new CompanyErrorEventArgs();
        err._ErrorCode = exc.GetCode();
        err._Description = exc.GetMessage();
        onError(this, err);
    }
          obj.ReportError(exc);
        }
      }
    }

    #endregion
    #region Methods


    [Browsable(false)]
    [Category("Company")]
    [Description("Information about the Intuit services the company is currently subscribed to.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CompanyServiceList Services {
      get {
        try {
          // A new list is built on every read. Failures surface as ZenviRioException, not
          // ZenviRioCompanyException.
          return new CompanyServiceList(obj.Subscriptions(), true);
        } catch (NativeException e) {
        throw new ZenviRioException(e);
        }
      }
    }

    [Category("Company")]
    [Description("Company address.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string Address {
      get {
        try {
          // Each read asks obj for the value. A NativeException is rethrown as
          // ZenviRioCompanyException, as in the other company properties.
          return obj.AddressText();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    /// <summary>
    /// Like the other ReadOnly company properties, this has Hidden serialization, so designer code
    /// never stores it; each read asks obj for the current value.
    /// </summary>
    [Category("Company")]
    [Description("Company name.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string CompanyName {
      get {
        try {
          return obj.GetCompanyName();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("The type of company.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string CompanyType {
      get {
        try {
          return obj.CompanyTypeValue();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("The EIN of the company.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string EIN {
      get {
        try {
          return obj.EinValue();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("Company email address.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string Email {
      get {
        try {
          return obj.GetEmail();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("Company fax number.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string Fax {
      get {
        try {
          return obj.GetFax();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("Identifies a company file.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string FileId {
      get {
        try {
          return obj.FileIdValue();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("The first month in the company's fiscal year.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string FirstMonthFiscal {
      get {
        try {
          return obj.GetFirstMonthFiscalYear();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("The first month in the company's tax year.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string FirstMonthTax {
      get {
        try {
          return obj.GetFirstMonthIncomeTaxYear();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("Legal company address.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string LegalAddress {
      get {
        try {
          return obj.GetLegalAddress();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("Legal company name.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string LegalName {
      get {
        try {
          return obj.GetLegalName();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    /// <summary>
    /// Unlike the company details, this is writable and designer-serialized. The constructor seeds
    /// it with an empty string.
    /// </summary>
    [Category("Company")]
    [Description("The Id of an application.")]
    [Browsable(true)]
    [DefaultValue("")]
    public string OwnerId {
      get {
        try {
          return obj.OwnerIdValue();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
      set {
        try {
          obj.SetOwnerId(value);
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("Company phone number.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string Phone {
      get {
        try {
          return obj.GetPhone();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    /// <summary>
    /// The getter reads through the AccountingConnection cast, while the setter calls obj directly;
    /// the constructor starts it as an empty string.
    /// </summary>
    [Category("Company")]
    [Description("An aggregate consisting of various QuickBooks connection properties.")]
    [Browsable(true)]
    [DefaultValue("")]
    public string QBConnectionString {
      get {
        try {
          return ((AccountingConnection) (obj)).GetConnectionString();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
      set {
        try {
          obj.SetConnectionString(value);
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    /// <summary>
    /// The getter casts obj's int to the enum without a range check, so an int other than 0 or 1
    /// comes back as an unnamed enum value instead of throwing.
    /// </summary>
    [Category("Company")]
    [Description("Defines whether the request is made online or stored offline.")]
    [Browsable(true)]
    [DefaultValue(CompanyQBRequestModes.rmOnline)]
    public CompanyQBRequestModes QBRequestMode {
      get {
        try {
          return (CompanyQBRequestModes) ((QbRequestBase) obj).GetRequestMode();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
      set {
        try {
          obj.SetRequestMode((int) value);
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    /// <summary>
    /// The getter reads GetRequestXml2, but the setter writes through SetRequestXml. The property
    /// is hidden from the property grid and from designer serialization.
    /// </summary>
    [Category("Company")]
    [Description("The request aggregate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [DefaultValue("")]
    public string QBRequestAggregate {
      get {
        try {
          return obj.GetRequestXml2();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
      set {
        try {
          obj.SetRequestXml(value);
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    /// <summary>
    /// Setting this does not store the string here: it is passed to obj.ProcessResponseXml, and a
    /// later get returns whatever obj.GetResponseXml yields.
    /// </summary>
    [Category("Company")]
    [Description("The last QBXML response aggregate received from QuickBooks.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [DefaultValue("")]
    public string QBResponseAggregate {
      get {
        try {
          return obj.GetResponseXml();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
      set {
        try {
          obj.ProcessResponseXml(value);
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    /// <summary>
    /// The "3.0" default is only a designer attribute; the real value always comes from
    /// obj.GetQbxmlVersion.
    /// </summary>
    [Category("Company")]
    [Description("The version of QBXML used in the outgoing message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [DefaultValue("3.0")]
    public string QBXMLVersion {
      get {
        try {
          return obj.GetQbxmlVersion();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
      set {
        try {
          obj.SetQbxmlVersion(value);
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("Company shipping address.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string ShipToAddress {
      get {
        try {
          return obj.GetShipToAddress();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("The SSN of the company.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string SSN {
      get {
        try {
          return obj.SsnValue();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("The tax form used by the company.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string TaxForm {
      get {
        try {
          return obj.TaxFormValue();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    [Category("Company")]
    [Description("Company website URL.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue("")]
    public string Website {
      get {
        try {
          return obj.GetWebsite();
        } catch (NativeException e) {
          throw new ZenviRioCompanyException(e);
        }
      }
    }

    /// <summary>
    /// The runtime key is checked on first use when the constructor did not set rtk_pass; rtk may
    /// still be null here. If CheckRuntimeKey throws, rtk_pass stays false and the next call checks
    /// again.
    /// </summary>
    public String Config(string configurationString) {
      if (!rtk_pass) {
        LicenseKeyGenerator.CheckRuntimeKey(91, typeof(Company), rtk);
        rtk_pass = true;
      }
      // The comparison is exact and case-sensitive; only "NodeID" is answered locally from
      // ConfigDefaults and never reaches obj.
      if (configurationString == "NodeID") {
        return ConfigDefaults.GetNodeId();
      }
      try {
        // Any other configuration string goes to obj. A NativeException is rethrown as
        // ZenviRioCompanyException.
        return ((ISessionCommands) obj).Config(configurationString);
      } catch (NativeException e) {
        throw new ZenviRioCompanyException(e);
      }
    }

    /// <summary>
    /// Applies the same lazy runtime-key check as Config before calling obj.Get. A NativeException
    /// from obj.Get is rethrown as ZenviRioCompanyException.
    /// </summary>
    public void Get() {
      if (!rtk_pass) {
        LicenseKeyGenerator.CheckRuntimeKey(91, typeof(Company), rtk);
        rtk_pass = true;
      }
      try {
        obj.Get();
      } catch (NativeException e) {
        throw new ZenviRioCompanyException(e);
      }
      
    }


    #endregion

  }
}
