/*
 * Wraps an account record as a designer-visible component. Typed properties and operation methods
 * (add, get, update, status checks, opening and closing the connection, import) forward to the
 * AccountRecord held in obj. Each forwarding member turns the record's NativeException into
 * ZenviRioAccountException. The constructor seeds the record with empty defaults and then settles
 * licensing, and operation methods repeat a runtime-key check until rtk_pass is set. The Fire*
 * methods raise the public events either directly or marshalled through the InvokeThrough control,
 * and syncObj is shared with the record and used while waiting on that marshalling.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using App.Transactions;

namespace nsoftware.ZenviRio {
  /// <summary>
  /// The license provider is what LicenseManager.Validate consults in the constructor. OnWarning is
  /// the event a designer wires up by default.
  /// </summary>
  [LicenseProvider(typeof(AccountExtraValues))]
  [DefaultEvent("OnWarning")]
  public class Account : System.ComponentModel.Component, App.Transactions.SessionContext, App.Transactions.IDataReceiver, App.Transactions.IClientManager {
    /// <summary>
    /// Backing record that holds all field values and performs the requests. Nearly every member
    /// here forwards to it, so it must exist before any property or method is used.
    /// </summary>
    private App.Transactions.AccountRecord obj;
    /// <summary>
    /// Lock object handed to the record at construction and locked while a marshalled event is
    /// waited on, so the record and the event path share one monitor.
    /// </summary>
    private object syncObj = new object();
    /// <summary>
    /// Passed to LicenseManager.LockContext and UnlockContext so that only this code can restore
    /// the license context it swapped in.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// Runtime license key: either given to the constructor, set through RuntimeLicense, or fetched
    /// lazily by its getter.
    /// </summary>
    private String rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate on the default constructor path. It is kept so
    /// MyDispose can release it.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// Static slot that GetHttpContext prefers. It is null in the code here, so the lookup falls
    /// through to GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
    /// <summary>
    /// Returns httpCtx if set, otherwise the base lookup, and turns any exception from either into
    /// null so the constructor's branch test cannot throw.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// The three shorter constructors all funnel into the two-argument one, passing null for
    /// whatever they omit.
    /// </summary>
    public Account() : this(null, null) {

    }

    public Account(String rtk) : this(null, rtk) {

    }

    public Account(IContainer container) : this(container, null) {

    }

    /// <summary>
    /// Becomes true once licensing has been settled. Operation methods test it so that
    /// ValidateRuntimeKey runs at most until one call succeeds.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// If a container is given, the component joins it so that disposing the container disposes
    /// this component too.
    /// </summary>
    public Account(IContainer container, String rtk) {
      if (container != null) container.Add(this);

      try {

      // The record receives this instance together with syncObj, so it must be created before any
      // setter below is called.
      obj = new App.Transactions.AccountRecord(this, syncObj);

        // Seeds the record with the designer defaults: empty strings match the [DefaultValue("")]
        // attributes, and SetActive(true) matches IsActive's [DefaultValue(true)]. A
        // NativeException here is caught and dropped, and construction continues.
        obj.SetAccountName("");
        obj.SetAccountNumber("");
        obj.SetAccountType(0);
        obj.SetBankNumber("");
        obj.SetDescription("");
        obj.SetActive(true);
        obj.SetOpeningBalance("");
        obj.SetOpeningBalanceDate("");
        obj.SetParentId("");
        obj.SetParentName("");
        obj.SetConnectionString("");
        obj.SetRequestMode(0);
      }
      catch (App.Transactions.NativeException e) {
      }

      // Licensing is settled by the first branch that applies: the product-wide IsLicensed check,
      // then an explicit runtime key, then the context-swapping path, and finally plain
      // LicenseManager validation.
      if (App.Transactions.ISessionCommands.IsLicensed())
      {
        rtk_pass = true;
      }
      else if ((String)rtk != null)
      {
        // The key is stored before validation, so RuntimeLicense reports it even if
        // ValidateRuntimeKey throws. rtk_pass is set only when that call returns.
        this.rtk = rtk;
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }
      else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))
      {
        // LicenseManager's context is process-wide, so the swap is done under a lock on its type
        // and the saved context is restored in finally. Any validation failure on this path is
        // swallowed, and rtk_pass stays false, so the first operation method call retries with
        // ValidateRuntimeKey.
        lock (typeof(LicenseManager))
        {
          LicenseContext savedContext = LicenseManager.CurrentContext;
          try
          {
            LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Account), this);
          }
          catch (System.Exception e) {
          }
          finally
          {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = savedContext;
          }
        }
      }
      else
      {
        // On this path the returned license is kept in lob, while rtk_pass stays false, so
        // operation methods still run ValidateRuntimeKey on their first call.
        lob = LicenseManager.Validate(typeof(Account), this);
      }

    }

    /// <summary>
    /// Releases the license first, then the record. lob is nulled so a second call does not dispose
    /// it twice.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    [DefaultValue("")]
    [Category("Account")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // A non-empty cached key is returned as is. Otherwise GetRuntimeKey is asked for one, with
      // any exception ignored. For example, with rtk null and the generator throwing, the getter
      // returns "".
      get {
        if ((rtk != null) && (rtk.Length > 0))
          return rtk;
        try {
          int tag = 0;
          rtk = App.Transactions.LicenseKeyGenerator.GetRuntimeKey(74, typeof(Account), ref tag);
        }
        catch (Exception e) {
        }
// Callers never see null: a missing key reads as an empty string.
return rtk == null ? "" : rtk;
      }
      // Null or empty values are ignored, so a designer serializing "" cannot wipe an existing
      // key. The value "-" first lands in rtk, and the next check then clears it to null, forcing
      // the getter to fetch a key again.
      set {
        if ((value != null) && (value.Length > 0))
          rtk = value;
if (value == "-")
  rtk = null;
      }
    }

    /// <summary>
    /// MyDispose runs inside try so that base.Dispose still executes even if releasing the license
    /// or record throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutAccountTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("QuickBooks Integrator 2016 - www.vendor.example")]
    public string About {
      // Returns a fixed informational string. The empty setter exists only so the property grid
      // treats the property as editable and shows the About editor.
      get {
        return "QuickBooks Integrator 2016 [Build 7240]";
      }
      set { }
    }


    #region XEvents

    public delegate void OnErrorHandler(object sender, AccountErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    public delegate void OnSSLServerAuthenticationHandler(object sender, AccountSSLServerAuthenticationEventArgs e);
    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

    public delegate void OnSSLStatusHandler(object sender, AccountSSLStatusEventArgs e);
    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;

    public delegate void OnStatusHandler(object sender, AccountStatusEventArgs e);
    [Description("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus;

    public delegate void OnWarningHandler(object sender, AccountWarningEventArgs e);
    [Description("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning;

    /// <summary>
    /// Builds the event arguments, taking the charset from the record so handlers can decode the
    /// strings. A failure inside an OnError handler is passed to obj.ReportError rather than raised
    /// as a second OnError, which avoids recursion.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    { if (OnError != null) {
      AccountErrorEventArgs e = new AccountErrorEventArgs();
      e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;

      try	{
        // With a control that needs marshalling, the handler is queued on its thread with
        // BeginInvoke. This thread then polls in 10 ms waits on syncObj until the call completes,
        // so Fire* returns only after the handler has run. EndInvoke collects the result of the
        // marshalled call.
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, e});
            while (!ar.IsCompleted) {
              App.Transactions.SyncUtility.Wait(syncObj, (int)10);
            }
            invoker.EndInvoke(ar);
          }
        } else OnError(this, e);
      } catch (Exception ex) {
        // Exceptions coming from handler code are wrapped with code -1 and an "External
        // application error" prefix before the record is told of them.
        App.Transactions.NativeException exception = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
        obj.ReportError(exception);
      }
    }}

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
    { if (OnSSLServerAuthentication != null) {
      // The accept flag travels in a one-element array so a handler's decision can be written back
      // to the caller.
      AccountSSLServerAuthenticationEventArgs e = new AccountSSLServerAuthenticationEventArgs();
      e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      e._Accept = accept[0];

      try {
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnSSLServerAuthentication, new object[] {this, e});
            while (!ar.IsCompleted) {
              App.Transactions.SyncUtility.Wait(syncObj, (int)10);
            }
            invoker.EndInvoke(ar);
          }
        } else OnSSLServerAuthentication(this, e);
      } catch (Exception ex) {
        App.Transactions.NativeException exception = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
        // This OnError call is made directly on the current thread, not through the invoker, and
        // only when a handler is attached. The record is informed either way.
        if (OnError != null) {
          AccountErrorEventArgs ex_event = new AccountErrorEventArgs();
          ex_event._ErrorCode = exception.GetCode();
          ex_event._Description = exception.GetDescription();
          OnError(this, ex_event);
        }
        obj.ReportError(exception);
      }

     // Runs after the try/catch, so the handler's decision is copied back even when the handler
     // threw partway through. If no handler is attached, the whole method is skipped and accept[0]
     // keeps the caller's value.
     accept[0] = e._Accept;
    }}

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message)
    { if (OnSSLStatus != null) {
      AccountSSLStatusEventArgs e = new AccountSSLStatusEventArgs();
      e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
      e._Message = message;

      try	{
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnSSLStatus, new object[] {this, e});
            while (!ar.IsCompleted) {
              App.Transactions.SyncUtility.Wait(syncObj, (int)10);
            }
            invoker.EndInvoke(ar);
          }
        } else OnSSLStatus(this, e);
      } catch (Exception ex) {
        App.Transactions.NativeException exception = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          AccountErrorEventArgs ex_event = new AccountErrorEventArgs();
          ex_event._ErrorCode = exception.GetCode();
          ex_event._Description = exception.GetDescription();
          OnError(this, ex_event);
        }
        obj.ReportError(exception);
      }
    }}

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string message)
    { if (OnStatus != null) {
      AccountStatusEventArgs e = new AccountStatusEventArgs();
      e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
      e._Message = message;

      try	{
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnStatus, new object[] {this, e});
            while (!ar.IsCompleted) {
              App.Transactions.SyncUtility.Wait(syncObj, (int)10);
            }
            invoker.EndInvoke(ar);
          }
        } else OnStatus(this, e);
      } catch (Exception ex) {
        App.Transactions.NativeException exception = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          AccountErrorEventArgs ex_event = new AccountErrorEventArgs();
          ex_event._ErrorCode = exception.GetCode();
          ex_event._Description = exception.GetDescription();
          OnError(this, ex_event);
        }
        obj.ReportError(exception);
      }
    }}

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int code, string description)
    { if (OnWarning != null) {
      AccountWarningEventArgs e = new AccountWarningEventArgs();
      e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
      e._Code = code;
      e._Description = description;

      try	{
        if (invoker != null && invoker.InvokeRequired) {
          lock(syncObj) {
            IAsyncResult ar = invoker.BeginInvoke(OnWarning, new object[] {this, e});
            while (!ar.IsCompleted) {
              App.Transactions.SyncUtility.Wait(syncObj, (int)10);
            }
            invoker.EndInvoke(ar);
          }
        } else OnWarning(this, e);
      } catch (Exception ex) {
        App.Transactions.NativeException exception = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
        if (OnError != null) {
          AccountErrorEventArgs ex_event = new AccountErrorEventArgs();
          ex_event._ErrorCode = exception.GetCode();
          ex_event._Description = exception.GetDescription();
          OnError(this, ex_event);
        }
        obj.ReportError(exception);
      }
    }}

    #endregion

    /// <summary>
    /// When null, or when InvokeRequired is false, events are raised on the thread that calls
    /// Fire*.
    /// </summary>
    private Control invoker;
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public Control InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Object SyncRoot {
      // Reads and writes go to the record, so the sync root lives there rather than in this class.
      get { return obj.GetSyncRoot(); }
      set { ((App.Transactions.ISessionCommands)obj).SetSyncRoot(value); }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Category("Account")]
    [Description("Account's name.")]
    public string AccountName {
      get {
        // Each accessor turns the record's NativeException into ZenviRioAccountException, so callers
        // only have to catch the latter.
        try {
          return obj.GetAccountName();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetAccountName(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Category("Account")]
    [Description("Account number for this account.")]
    public string AccountNumber {
      get {
        try {
          return obj.GetAccountNumber();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetAccountNumber(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue(AccountTypeTypes.atNotSet)]
    [Browsable(true)]
    [Category("Account")]
    [Description("The type of account.")]
    public AccountTypeTypes AccountType {
      get {
        try {
          // The stored int is cast straight to the enum. An int outside its members yields an
          // unnamed enum value rather than an error.
          return (AccountTypeTypes) obj.GetAccountType();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetAccountType((int)value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [ReadOnly(true)]
    [Category("Account")]
    [Description("The balance of this account, including sub-accounts.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Balance {
      // Read-only view of the record's total balance. It is hidden from designer serialization, so
      // it is never written back.
      get {
        try {
          return obj.GetTotalBalance();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Category("Account")]
    [Description("Bank account number for this account.")]
    public string BankNumber {
      get {
        try {
          return obj.GetBankNumber();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetBankNumber(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Category("Account")]
    [Description("Description for this account.")]
    public string Description {
      get {
        try {
          return obj.GetDescription();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetDescription(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue(true)]
    [Browsable(true)]
    [Category("Account")]
    [Description("Whether or not entity is active.")]
    public bool IsActive {
      get {
        try {
          return obj.GetIsActive();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetActive(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Category("Account")]
    [Description("The opening balance of this account.")]
    public string OpeningBalance {
      get {
        try {
          return obj.GetOpeningBalance();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetOpeningBalance(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Category("Account")]
    [Description("The opening balance date of this account.")]
    public string OpeningBalanceDate {
      get {
        try {
          return obj.GetOpeningBalanceDate();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetOpeningBalanceDate(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Category("Account")]
    [Description("Reference to parent Account .")]
    public string ParentId {
      get {
        try {
          return obj.GetParentId();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetParentId(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Category("Account")]
    [Description("Reference to parent Account .")]
    public string ParentName {
      get {
        try {
          return obj.GetParentName();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetParentName(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue("")]
    [Browsable(true)]
    [Category("Account")]
    [Description("An aggregate consisting of various QuickBooks connection properties.")]
    public string QBConnectionString {
      get {
        try {
          // This reads through the AccountingConnection view of obj; without the cast the call
          // binds to the bool GetConnectionString that QbRequestBase declares.
          return ((App.Transactions.AccountingConnection)obj).GetConnectionString();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetConnectionString(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [Browsable(false)]
    [Category("Account")]
    [DefaultValue("")]
    [Description("The request aggregate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBRequestAggregate {
      // The getter and setter use different record calls: reading returns GetRequestXml2, while
      // writing goes through the QbRequestBase view's SetRequestXml.
      get {
        try {
          return obj.GetRequestXml2();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          ((App.Transactions.QbRequestBase)obj).SetRequestXml(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [Category("Account")]
    [DefaultValue("")]
    [Browsable(false)]
    [Description("The Id of the next message to be sent to QuickBooks.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBRequestId {
      get {
        try {
          return ((App.Transactions.AccountingConnection)obj).GetMessageSetId();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetMessageSetId(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [DefaultValue(AccountQBRequestModes.rmOnline)]
    [Browsable(true)]
    [Category("Account")]
    [Description("Defines whether the request is made online or stored offline.")]
    public AccountQBRequestModes QBRequestMode {
      get {
        try {
          // The mode is read through the QbRequestBase view but written through the record
          // directly, with the enum passed as its int value.
          return (AccountQBRequestModes) ((App.Transactions.QbRequestBase)obj).GetRequestMode();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetRequestMode((int)value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [Browsable(false)]
    [Category("Account")]
    [DefaultValue("")]
    [Description("The last QBXML response aggregate received from QuickBooks.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBResponseAggregate {
      get {
        try {
          return obj.GetResponseXml();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          // Assigning here does not just store text: the record processes the value as a response
          // through ProcessResponseXml.
          obj.ProcessResponseXml(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [Browsable(false)]
    [Category("Account")]
    [DefaultValue("3.0")]
    [Description("The version of QBXML used in the outgoing message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBXMLVersion {
      // The "3.0" DefaultValue only informs the designer; the value actually returned is whatever
      // the record holds.
      get {
        try {
          return obj.GetQbxmlVersion();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
      set {
        try {
          obj.SetQbxmlVersion(value);
        }
        catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    [ReadOnly(true)]
    [Browsable(false)]
    [Category("Account")]
    [DefaultValue("")]
    [Description("An alphanumerical identifier generated by the server.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string RefId {
      // Read-only: the identifier comes from the record's list id and has no setter here.
      get {
        try {
          return obj.GetListId();
        } catch(App.Transactions.NativeException e) {
          throw new ZenviRioAccountException(e);
        }
      }
    }

    public void Add() {
      // Lazy license gate repeated in every operation method. If the constructor did not set
      // rtk_pass, the stored key is validated now, and rtk_pass is set only when
      // ValidateRuntimeKey returns, so later calls skip the check.
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }

      try {
        // Sends the record's current field values as an add request; the record decides what is
        // built and sent.
        obj.SendAdd();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

    /// <summary>
    /// Forwards the request id to the record and returns its status text unchanged, apart from
    /// wrapping NativeException.
    /// </summary>
    public string CheckRequestStatus(string requestId) {
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }

      try {
        return obj.CheckRequestStatus(requestId);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

    public void CloseQBConnection() {
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }

      try {
        obj.CloseConnection();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

    public string Config(string configurationString) {
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }
      // "NodeID" is answered from ConfigDefaults without consulting the record, but only after the
      // license gate has passed. Every other setting string goes to the record's Config.
      if (configurationString == "NodeID")
        return App.Transactions.ConfigDefaults.GetNodeId();

      try {
        return ((App.Transactions.ISessionCommands)obj).Config(configurationString);
      }
      catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

    public void Delete() {
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }

      try {
        obj.SendQuery();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

    /// <summary>
    /// Passes the id to the record's SendGet, after which the record's fields are expected to carry
    /// the fetched values.
    /// </summary>
    public void Get(string id) {
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }

      try {
        obj.SendGet(id);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

    /// <summary>
    /// Delegates to the record's BuildGetByName with the full name as given.
    /// </summary>
    public void GetByName(string fullName) {
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }

      try {
        obj.BuildGetByName(fullName);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

    public void ImportQBXML(string XMLData) {
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }

      // Unlike the QBResponseAggregate setter, this goes through the QbRequestBase view's
      // ProcessResponse.
      try {
        ((App.Transactions.QbRequestBase)obj).ProcessResponse(XMLData);
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

    /// <summary>
    /// Opening and closing the connection are separate calls, and the record holds the connection
    /// between them, so requests made in between can reuse it.
    /// </summary>
    public void OpenQBConnection() {
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }

      try {
        obj.OpenConnection();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

    /// <summary>
    /// Clears the record's response state through ResetResponse, after the same license gate as the
    /// other operations.
    /// </summary>
    public void Reset() {
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }

      try {
        obj.ResetResponse();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

    /// <summary>
    /// Sends the record's current values as a modify request through SendMod.
    /// </summary>
    public void Update() {
      if (!rtk_pass) {
        App.Transactions.LicenseKeyGenerator.ValidateRuntimeKey( 74, typeof(Account), rtk);
        rtk_pass = true;
      }

      try {
        obj.SendMod();
      } catch(App.Transactions.NativeException e) {
        throw new ZenviRioAccountException(e);
      }
    }

  }

}
