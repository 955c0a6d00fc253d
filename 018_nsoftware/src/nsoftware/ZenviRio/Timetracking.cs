/*
 * Exposes a TimeTrackingTransaction object, obj, as a designer-visible component: the data
 * properties and the Methods region forward to obj and rethrow its NativeException as
 * ZenviRioTimetrackingException. The constructor builds obj around this component and a shared
 * syncObj, fills its fields with empty defaults, then runs one of four license paths and records
 * success in rtk_pass. Each method in the Methods region first finishes that license step through
 * LicenseKeyGenerator.K if rtk_pass is still false. Five Fire methods turn callbacks into events,
 * marshalling them onto the InvokeThrough control's thread when it requires invoking, and pass
 * handler exceptions to obj.ReportError.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Web;

using App.Transactions;

namespace nsoftware.ZenviRio {
  /// <summary>
  ///   The Timetracking component represents a QuickBooks data type.
  /// </summary>
  [DefaultEvent("OnWarning")]
  [LicenseProvider(typeof(TimetrackingExtraValues))]
public class Timetracking : System.ComponentModel.Component, App.Transactions.TelriRaComponent, App.Transactions.IDataReceiver, App.Transactions.IClientManager {

  /// <summary>
  /// Always returns null, so GetHttpContext can only give a non-null result through httpCtx.
  /// </summary>
  private static object GetHttpContextBase() { return null; }

  /// <summary>
  /// Returns httpCtx when it is non-null, otherwise the null from GetHttpContextBase. Because
  /// httpCtx starts as null, the result stays null unless that static field is set. The
  /// constructor's third license branch then never runs. Any exception is swallowed and also yields
  /// null.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase() ;
    }
    catch (Exception e) {
      return null;
    }
  }

  /// <summary>
  /// Backing object for every data property and method; it is created in the constructor with this
  /// component and syncObj.
  /// </summary>
  private App.Transactions.TimeTrackingTransaction obj;
  /// <summary>
  /// License returned by LicenseManager.Validate in the constructor's last branch only; it is null
  /// after the other branches and after MyDispose.
  /// </summary>
  private System.ComponentModel.License lob;


  #region Error handling

  /// <summary>
  /// Per-instance lock object, created before obj and passed to it. Each Fire method holds it for
  /// the whole of a marshalled handler call.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Static token passed to LicenseManager.LockContext and UnlockContext, so the temporary license
  /// context cannot be replaced while Validate runs.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;

  /// <summary>
  /// Each event type pairs the sender, always this component, with a Timetracking-specific args
  /// class that the Fire methods fill in.
  /// </summary>
  public delegate void OnErrorHandler(object sender, TimetrackingErrorEventArgs e);
  public delegate void OnSSLServerAuthenticationHandler(object sender, TimetrackingSSLServerAuthenticationEventArgs e);
  public delegate void OnSSLStatusHandler(object sender, TimetrackingSSLStatusEventArgs e);
  public delegate void OnStatusHandler(object sender, TimetrackingStatusEventArgs e);
  public delegate void OnWarningHandler(object sender, TimetrackingWarningEventArgs e);

  #endregion

  #region Runtime License

  /// <summary>
  /// Cached runtime key; null or empty means the RuntimeLicense getter will try to compute it
  /// again.
  /// </summary>
  private string rtk;

  /// <summary>
  ///   Runtime license key (derived automatically from the development license).
  /// </summary>
[Browsable(false)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    // Returns the cached key when it is non-empty. Otherwise it stores the result of
    // LicenseKeyGenerator.B, passing 68 and this type, in rtk. The ctrl_sum value filled by
    // reference is discarded, and any exception is swallowed. A failed or null result reads back
    // as "" rather than null.
    get { 
      if (rtk != null && rtk.Length > 0)
        return rtk; 
      try {
        int ctrl_sum = 0;
        rtk = App.Transactions.LicenseKeyGenerator.B(68, typeof(Timetracking), ref ctrl_sum);
      }
      catch (Exception e) { 
      }
      return rtk == null ? "": rtk; 
    }
    // Null or empty values are ignored and keep the current key. "-" is first stored, because it
    // is non-empty, and then cleared to null. For example, setting "-" leaves rtk null, so the
    // next get recomputes it.
    set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
  }
  #endregion

  /// <summary>Creates an instance of Timetracking.</summary>
  public Timetracking() : this((IContainer)null, (string)null) { }

  /// <summary>Creates an instance of Timetracking.</summary>
  public Timetracking(string rtk) : this((IContainer)null, rtk) { }

  /// <summary>Creates an instance of Timetracking.</summary>
  public Timetracking(IContainer container) : this(container, (string)null) { }

  /// <summary>
  /// Set once a license path has succeeded; while false, the first method call runs
  /// LicenseKeyGenerator.K with the current rtk.
  /// </summary>
  bool rtk_pass = false;

  /// <summary>Creates an instance of Timetracking.</summary>
  public Timetracking(IContainer container, string rtk) {
    // Joining the container lets the container dispose this component along with its other
    // members.
    if (container != null)
      container.Add(this);

    // A NativeException while building or filling obj is swallowed, so the license step below
    // still runs.
    try {
      syncObj = new object();
      obj = new App.Transactions.TimeTrackingTransaction(this, syncObj);
      // Fills each field with an empty string, BillableStatus with bsEmpty and RequestMode with 0,
      // matching the DefaultValue attributes the designer compares against.
      obj.SetBillableStatus((int) BillableStatus.bsEmpty); obj.SetCustomerId(""); obj.SetCustomerName(""); obj.SetDuration(""); obj.SetEmployeeId(""); obj.SetEmployeeName(""); obj.SetNotes(""); obj.SetPayrollItemId(""); obj.SetPayrollItemName(""); obj.SetConnectionString(""); obj.SetRequestMode(0); obj.SetServiceItemId(""); obj.SetServiceItemName(""); obj.SetTransactionDate("");
    }
    catch (App.Transactions.NativeException) { 
    }

    // The first true condition wins. ISessionCommands.P() sets rtk_pass without a key. An explicit
    // rtk argument is stored, passed to LicenseKeyGenerator.K and marks the pass. A non-null HTTP
    // context at runtime validates under a substituted context. Otherwise standard validation
    // stores its license in lob. The last two branches leave rtk_pass false, so the first method
    // call still runs K.
    if (App.Transactions.ISessionCommands.P()) { rtk_pass = true; }
    else if (rtk != null) { this.rtk = rtk; App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; } 
    else if (GetHttpContext() != null && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
      // LicenseManager.CurrentContext is process-wide, so the lock on its type keeps concurrent
      // constructors from swapping contexts at the same time.
      Monitor.Enter(typeof(LicenseManager));
      try {
        // The previous context is saved so the finally block can put it back even if Validate
        // throws.
        LicenseContext oldContext = LicenseManager.CurrentContext;
        try {
          // Validation runs under a RuntimeLicenseContext; its result is not kept and any
          // exception is swallowed, so lob stays null on this path.
          LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(Timetracking), this);
        } catch (Exception) {
        } finally {
          // Unlocking has to come first, because LicenseManager rejects a change of CurrentContext
          // while the context is locked.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = oldContext;
        }
      } finally { 
        Monitor.Exit(typeof(LicenseManager));
      }
    }
    else lob = LicenseManager.Validate(typeof(Timetracking), this);
  }

  /// <summary>
  /// Disposes and clears the license so a repeated call skips it, then disposes obj when one was
  /// created.
  /// </summary>
  void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }

  /// <summary>Disposes of the Timetracking component's resources.</summary>
  protected override void Dispose(bool disposing) {
    // The finally block lets base.Dispose, which also removes the component from its container,
    // run even if disposing obj throws.
    try {
      MyDispose();
    }
    finally {
      base.Dispose(disposing);
    }
  }

  /// <summary>Information about the component.</summary>
  [ParenthesizePropertyName(true)]
  [Editor(typeof(AboutTimetrackingTypeEditor), typeof(UITypeEditor))]
  [DefaultValue("QuickBooks Integrator 2016 - www.vendor.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  public string About {
    // Returns a fixed string. The setter discards any value, so assignments from the designer have
    // no effect.
    get { return "QuickBooks Integrator 2016 [Build 7240]"; }
    set { }
  }


  #region Events
  /// <summary>Information about errors during data delivery.</summary>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError {
    // MethodImplOptions.Synchronized on an instance accessor locks on this, so adding or removing
    // handlers from several threads does not lose delegates.
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { errorHandler += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { errorHandler -= value; }
  }
  /// <summary>
  /// Multicast delegate behind OnError; the other Fire methods also call it directly when their own
  /// handler throws.
  /// </summary>
  private OnErrorHandler errorHandler;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (errorHandler != null) {
      TimetrackingErrorEventArgs e = new TimetrackingErrorEventArgs();
      e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
      e._ErrorCode = errorCode; e._Description = description; 
      try {
        if (invoker != null && invoker.InvokeRequired) {
          object m;
          Monitor.Enter(m = syncObj);
          try {
            IAsyncResult ar = invoker.BeginInvoke(errorHandler, new object[] { (object)this, e });
            // Completion is polled in a loop, calling SyncUtility.h with syncObj and 10 between
            // checks, until the invoked handler finishes on the control's thread.
            while (!ar.IsCompleted) {
              App.Transactions.SyncUtility.h(syncObj, 10);
            }
            // EndInvoke finishes the asynchronous call; the whole wait happens under syncObj, so a
            // second marshalled event from this instance waits its turn.
            invoker.EndInvoke(ar);
          }
          finally { Monitor.Exit(m); }
        } else 
          errorHandler((object)this, e);
      }
      catch (Exception ex) {
        App.Transactions.NativeException err = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
        obj.ReportError(err);
      }
    }
  }

  /// <summary>Fired after the server presents its certificate to the client.</summary>
  [Description("Fired after the server presents its certificate to the client.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { sslServerAuthenticationHandler += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { sslServerAuthenticationHandler -= value; }
  }
  private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (sslServerAuthenticationHandler != null) {
      TimetrackingSSLServerAuthenticationEventArgs e = new TimetrackingSSLServerAuthenticationEventArgs();
      e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
      // certEncoded is stored as given; the args class decides how it is exposed.
      e._CertEncodedB = certEncoded; e._CertSubject = certSubject; e._CertIssuer = certIssuer; e._Status = status; e._Accept = accept[0]; 
      try {
        if (invoker != null && invoker.InvokeRequired) {
          object m;
          Monitor.Enter(m = syncObj);
          try {
            IAsyncResult ar = invoker.BeginInvoke(sslServerAuthenticationHandler, new object[] { (object)this, e });
            while (!ar.IsCompleted) {
              App.Transactions.SyncUtility.h(syncObj, 10);
            }
            invoker.EndInvoke(ar);
          }
          finally { Monitor.Exit(m); }
        } else 
          sslServerAuthenticationHandler((object)this, e);
      }
      catch (Exception ex) {
        // A failing handler first raises OnError directly on the current thread, not through
        // invoker, using err.G() and err.A() as code and description. It then reports the same
        // error to obj.
        App.Transactions.NativeException err = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
        if (errorHandler != null) {
          TimetrackingErrorEventArgs en = new TimetrackingErrorEventArgs();
          en._ErrorCode = err.G();
          en._Description = err.A();
          errorHandler((object)this, en);
        }
        obj.ReportError(err);
      }
      // The write-back to accept[0] is the only way the handler's decision reaches the caller,
      // because accept is the caller's array.
      accept[0] = e._Accept;
    }
  }

  /// <summary>Shows the progress of the secure connection.</summary>
  [Description("Shows the progress of the secure connection.")]
  public event OnSSLStatusHandler OnSSLStatus {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { sslStatusHandler += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { sslStatusHandler -= value; }
  }
  private OnSSLStatusHandler sslStatusHandler;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (sslStatusHandler != null) {
      TimetrackingSSLStatusEventArgs e = new TimetrackingSSLStatusEventArgs();
      e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
      e._Message = message; 
      try {
        if (invoker != null && invoker.InvokeRequired) {
          object m;
          Monitor.Enter(m = syncObj);
          try {
            IAsyncResult ar = invoker.BeginInvoke(sslStatusHandler, new object[] { (object)this, e });
            while (!ar.IsCompleted) {
              App.Transactions.SyncUtility.h(syncObj, 10);
            }
            invoker.EndInvoke(ar);
          }
          finally { Monitor.Exit(m); }
        } else 
          sslStatusHandler((object)this, e);
      }
      catch (Exception ex) {
        App.Transactions.NativeException err = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
        if (errorHandler != null) {
          TimetrackingErrorEventArgs en = new TimetrackingErrorEventArgs();
          en._ErrorCode = err.G();
          en._Description = err.A();
          errorHandler((object)this, en);
        }
        obj.ReportError(err);
      }
    }
  }

  /// <summary>Shows the progress of the QuickBooks connection.</summary>
  [Description("Shows the progress of the QuickBooks connection.")]
  public event OnStatusHandler OnStatus {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { statusHandler += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { statusHandler -= value; }
  }
  private OnStatusHandler statusHandler;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStatus(string message) {
    if (statusHandler != null) {
      TimetrackingStatusEventArgs e = new TimetrackingStatusEventArgs();
      e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
      e._Message = message; 
      try {
        if (invoker != null && invoker.InvokeRequired) {
          object m;
          Monitor.Enter(m = syncObj);
          try {
            IAsyncResult ar = invoker.BeginInvoke(statusHandler, new object[] { (object)this, e });
            while (!ar.IsCompleted) {
              App.Transactions.SyncUtility.h(syncObj, 10);
            }
            invoker.EndInvoke(ar);
          }
          finally { Monitor.Exit(m); }
        } else 
          statusHandler((object)this, e);
      }
      catch (Exception ex) {
        App.Transactions.NativeException err = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
        if (errorHandler != null) {
          TimetrackingErrorEventArgs en = new TimetrackingErrorEventArgs();
          en._ErrorCode = err.G();
          en._Description = err.A();
          errorHandler((object)this, en);
        }
        obj.ReportError(err);
      }
    }
  }

  /// <summary>Fired when a warning occurs.</summary>
  [Description("Fired when a warning occurs.")]
  public event OnWarningHandler OnWarning {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { warningHandler += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { warningHandler -= value; }
  }
  private OnWarningHandler warningHandler;
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireWarning(int code, string description) {
    if (warningHandler != null) {
      TimetrackingWarningEventArgs e = new TimetrackingWarningEventArgs();
      e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
      e._Code = code; e._Description = description; 
      try {
        if (invoker != null && invoker.InvokeRequired) {
          object m;
          Monitor.Enter(m = syncObj);
          try {
            IAsyncResult ar = invoker.BeginInvoke(warningHandler, new object[] { (object)this, e });
            while (!ar.IsCompleted) {
              App.Transactions.SyncUtility.h(syncObj, 10);
            }
            invoker.EndInvoke(ar);
          }
          finally { Monitor.Exit(m); }
        } else 
          warningHandler((object)this, e);
      }
      catch (Exception ex) {
        App.Transactions.NativeException err = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
        if (errorHandler != null) {
          TimetrackingErrorEventArgs en = new TimetrackingErrorEventArgs();
          en._ErrorCode = err.G();
          en._Description = err.A();
          errorHandler((object)this, en);
        }
        obj.ReportError(err);
      }
    }
  }
  #endregion

/// <summary>
/// When set to a Control whose InvokeRequired is true, every Fire method marshals its handlers onto
/// that control's thread; null means handlers run on the calling thread.
/// </summary>
private Control invoker;
[Browsable(true)]
[DefaultValue(null)]
[Description("If set to a valid Control, all event calls are synchronized through it.")]
public Control InvokeThrough {
  get { return invoker; }
  set { invoker = value; }
}

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Description("Gets or sets an object that can be used to synchronize access to this component.")]
public object SyncRoot {
  // Both accessors go straight to obj, so the value is stored and locked there, not in this
  // component.
  get { return obj.GetSyncRoot(); }
  set { ((App.Transactions.ISessionCommands)obj).SetSyncRoot(value); }
}
#region ExtraValues 

#region BillableStatus

/// <summary>Line item property: Billing status of this item.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue(BillableStatus.bsEmpty)]
[Description("Line item property: Billing status of this item.")]
public BillableStatus BillableStatus {
  // The stored int is cast to the enum without a range check, so a value outside BillableStatus
  // comes back as an unnamed enum value.
  get {
    try {
      return (BillableStatus) this.obj.GetBillableStatus();
    }
    catch (App.Transactions.NativeException ex) {
      // Every property and method converts NativeException into ZenviRioTimetrackingException, so
      // callers only ever need to catch the one type.
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      // The enum is passed as its underlying int, mirroring the bsEmpty default set in the
      // constructor.
      this.obj.SetBillableStatus((int) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region CustomerId

/// <summary>A reference to the customer or customer job.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("A reference to the customer or customer job.")]
public string CustomerId {
  get {
    try {
      // Id and name are kept as two separate fields on obj; setting one does not change the other.
      return this.obj.GetCustomerId();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetCustomerId((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region CustomerName

/// <summary>A reference to the customer or customer job.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("A reference to the customer or customer job.")]
public string CustomerName {
  get {
    try {
      return this.obj.GetCustomerName();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetCustomerName((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region Duration

/// <summary>The duration of time.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("The duration of time.")]
public string Duration {
  get {
    try {
      // Duration is passed through as a string with no parsing here; obj decides whether the
      // format is accepted.
      return this.obj.GetDuration();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetDuration((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region EmployeeId

/// <summary>Reference to employee or subcontractor whose time is being tracked.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("Reference to employee or subcontractor whose time is being tracked.")]
public string EmployeeId {
  get {
    try {
      // Like CustomerId, the Id here and EmployeeName are independent fields on obj.
      return this.obj.GetEmployeeId();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetEmployeeId((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region EmployeeName

/// <summary>Reference to employee or subcontractor whose time is being tracked.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("Reference to employee or subcontractor whose time is being tracked.")]
public string EmployeeName {
  get {
    try {
      return this.obj.GetEmployeeName();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetEmployeeName((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region Notes

/// <summary>Notes about this transaction.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("Notes about this transaction.")]
public string Notes {
  get {
    try {
      // Plain pass-through; an empty string is the constructor's default.
      return this.obj.GetNotes();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetNotes((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region PayrollWageItemId

/// <summary>A payment scheme, such as 'Regular Pay'.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("A payment scheme, such as 'Regular Pay'.")]
public string PayrollWageItemId {
  get {
    try {
      // The public name says PayrollWage, but both accessors use obj's PayrollItemId field.
      return this.obj.GetPayrollItemId();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetPayrollItemId((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region PayrollWageItemName

/// <summary>A payment scheme, such as 'Regular Pay'.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("A payment scheme, such as 'Regular Pay'.")]
public string PayrollWageItemName {
  get {
    try {
      // Maps to obj's PayrollItemName field, set to "" by the constructor.
      return this.obj.GetPayrollItemName();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetPayrollItemName((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region QBConnectionString

/// <summary>An aggregate consisting of various QuickBooks connection properties.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("An aggregate consisting of various QuickBooks connection properties.")]
public string QBConnectionString {
  get {
    try {
      // The cast binds the call to the AccountingConnection member; without it the call binds to
      // the GetConnectionString that QbRequestBase declares, which gives a bool.
      return ((App.Transactions.AccountingConnection) this.obj).GetConnectionString();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      // The setter needs no cast because SetConnectionString is unambiguous on obj.
      this.obj.SetConnectionString((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region QBRequestAggregate

/// <summary>The request aggregate.</summary>
[Browsable(false)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("The request aggregate.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string QBRequestAggregate {
  get {
    try {
      // Reading calls GetRequestXml2, while assignment goes to SetRequestXml, so the getter and
      // setter use differently named members.
      return this.obj.GetRequestXml2();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetRequestXml((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region QBRequestId

/// <summary>The Id of the next message to be sent to QuickBooks.</summary>
[Browsable(false)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("The Id of the next message to be sent to QuickBooks.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string QBRequestId {
  get {
    try {
      // The cast binds to the AccountingConnection member.
      return ((App.Transactions.AccountingConnection) this.obj).GetMessageSetId();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      // Assigning replaces the Id of the next message; the getter reads it back through
      // AccountingConnection.
      this.obj.SetMessageSetId((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region QBRequestMode

/// <summary>Defines whether the request is made online or stored offline.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue(TimetrackingQBRequestModes.rmOnline)]
[Description("Defines whether the request is made online or stored offline.")]
public TimetrackingQBRequestModes QBRequestMode {
  get {
    try {
      // The cast binds to the QbRequestBase member, which returns a value cast to the enum.
      return (TimetrackingQBRequestModes) ((App.Transactions.QbRequestBase) this.obj).GetRequestMode();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      // The constructor stores 0 here, which the DefaultValue attribute names rmOnline.
      this.obj.SetRequestMode((int) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region QBResponseAggregate

/// <summary>The last QBXML response aggregate received from QuickBooks.</summary>
[Browsable(false)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("The last QBXML response aggregate received from QuickBooks.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string QBResponseAggregate {
  get {
    try {
      return this.obj.GetResponseXml();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      // Assignment does not just store text: the value goes to ProcessResponseXml, and the getter
      // then returns obj's GetResponseXml result.
      this.obj.ProcessResponseXml((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region QBXMLVersion

/// <summary>The version of QBXML used in the outgoing message.</summary>
[Browsable(false)]
[Category("TimeTracking")]
[DefaultValue("3.0")]
[Description("The version of QBXML used in the outgoing message.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string QBXMLVersion {
  get {
    try {
      // The constructor does not set this field, so its starting value comes from obj.
      return this.obj.GetQbxmlVersion();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetQbxmlVersion((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region RefId

/// <summary>An alphanumerical identifier generated by the server.</summary>
[Browsable(false)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("An alphanumerical identifier generated by the server.")]
[ReadOnly(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
public string RefId {
  get {
    try {
      // Read-only; the value comes from obj's transaction Id, filled after obj processes a
      // response.
      return this.obj.GetTxnId();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region ServiceItemId

/// <summary>Reference to the type of work being performed.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("Reference to the type of work being performed.")]
public string ServiceItemId {
  get {
    try {
      // Independent of ServiceItemName; both start as empty strings.
      return this.obj.GetServiceItemId();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetServiceItemId((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region ServiceItemName

/// <summary>Reference to the type of work being performed.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("Reference to the type of work being performed.")]
public string ServiceItemName {
  get {
    try {
      return this.obj.GetServiceItemName();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetServiceItemName((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion

#region TransactionDate

/// <summary>Date of transaction.</summary>
[Browsable(true)]
[Category("TimeTracking")]
[DefaultValue("")]
[Description("Date of transaction.")]
public string TransactionDate {
  get {
    try {
      // The date is kept as a string; no conversion or validation happens in this class.
      return this.obj.GetTransactionDate();
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

  set {
    try {
      this.obj.SetTransactionDate((string) value);
    }
    catch (App.Transactions.NativeException ex) {
      throw new ZenviRioTimetrackingException(ex);
    }
  }

}

#endregion
#endregion

#region Methods

///<summary>Adds a new Time Tracking record.</summary>
public void Add() {
  // K is called outside the try, with this.rtk, which may be null. rtk_pass is set only after K
  // returns, so a failed call is retried on the next method.
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // Sends an add request built from the fields set on obj.
    this.obj.SendAdd();
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Poll the status of a request message.</summary>
///<param name="requestId">Request ID to check.</param>
public string CheckRequestStatus(string requestId) {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // requestId is passed unchanged and obj's string result is returned as-is.
    return this.obj.CheckRequestStatus(requestId);
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Close an open connection to QuickBooks.</summary>
public void CloseQBConnection() {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // Closes the connection held by obj; the connection string itself is kept.
    this.obj.CloseConnection();
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Set or retrieve a component configuration setting.</summary>
///<param name="configurationString">Component configuration setting, optionally followed by '=' and the setting value.</param>
public string Config(string configurationString) {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  // The comparison is exact and case-sensitive. Only "NodeID" is answered by ConfigDefaults.x()
  // without touching obj; any other string, including one with "=value", goes to obj.
  if (configurationString == "NodeID")
    return App.Transactions.ConfigDefaults.x();
  else
  try {
    return ((App.Transactions.ISessionCommands) this.obj).Config(configurationString);
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Deletes an existing Time Tracking record.</summary>
public void Delete() {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // Forwards to obj.SendQuery with no arguments, so the record is chosen by state already on
    // obj.
    this.obj.SendQuery();
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Retrieves an existing Time Tracking record.</summary>
///<param name="id">Record ID to view.</param>
public void Get(string id) {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // The id is passed unchanged; the fetched record's values become readable through the data
    // properties.
    this.obj.SendGet(id);
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Retrieves the value of a specified custom field in the record.</summary>
///<param name="fieldName">Custom field name whose value you want to retrieve.</param>
public string GetCustomField(string fieldName) {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // Looks up fieldName on obj; the exception wrapping is the same as in every other method.
    return this.obj.FindCustomFieldValue(fieldName);
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Receives an incoming QBXML message from a file.</summary>
///<param name="XMLData">File name and path containing the incoming QBXML message.</param>
public void ImportQBXML(string XMLData) {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // XMLData is handed to ProcessResponse, a different member from the ProcessResponseXml used by
    // the QBResponseAggregate setter.
    this.obj.ProcessResponse(XMLData);
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Open a connection to QuickBooks.</summary>
public void OpenQBConnection() {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // Opens the connection held by obj, using whatever QBConnectionString holds at the time.
    this.obj.OpenConnection();
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Resets all component properties to their defaults.</summary>
public void Reset() {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // Delegates to obj.ResetResponse; the constructor's defaults are not reapplied here.
    this.obj.ResetResponse();
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Sets the value of the specified custom field.</summary>
///<param name="fieldName">Custom field name whose value you want to set.</param>
///<param name="fieldValue">New value for the specified custom field.</param>
public void SetCustomField(string fieldName, string fieldValue) {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // Name and value go to obj as given; GetCustomField reads them back by the same name.
    this.obj.SetCustomField(fieldName, fieldValue);
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}

///<summary>Updates an existing Time Tracking record.</summary>
public void Update() {
  if (!rtk_pass) { App.Transactions.LicenseKeyGenerator.K(68, typeof(Timetracking), rtk); rtk_pass = true; }
  try {
    // Sends a modify request through obj.SendMod, built from the current field values.
    this.obj.SendMod();
  }
  catch (App.Transactions.NativeException ex) {
    throw new ZenviRioTimetrackingException(ex);
  }
}
#endregion
}
}
