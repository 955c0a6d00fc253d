/*
 * Wraps an App.Transactions.Vendor engine object in a designer-visible Component that exposes
 * vendor record fields as properties and vendor operations as methods. The constructor builds the
 * engine with a per-instance lock object, pushes a default into each field, and then checks
 * licensing along one of several paths. Every public method repeats a lazy key check through
 * rtk_pass before it delegates to the engine. The engine is handed this component at construction,
 * and the public Fire methods raise the events either directly or marshalled through the
 * InvokeThrough control, turning handler exceptions into error reports back to the engine.
 */
namespace nsoftware.ZenviRio {
  using System;
  using System.CodeDom.Compiler;
  using System.ComponentModel;
  using System.Drawing.Design;
	using System.Security.Permissions;
  using System.Windows.Forms;

  using App.Transactions;

  ///<summary>ZenviRio Vendor component.</summary>
  ///<remarks>The Vendor component is used to read, add, update, and delete vendors from QuickBooks.</remarks>
  [DefaultEvent("OnWarning")]
  [LicenseProvider(typeof(VendorExtraValues))]
  public class Vendor : Component, IVendorEvents, App.Transactions.IDataReceiver, IClientManager {

    // event delegates
    public delegate void OnErrorHandler(object sender, VendorErrorEventArgs e);
    /// <summary>
    /// Each handler receives this component as sender and a Vendor-specific EventArgs that the
    /// matching Fire method below fills in.
    /// </summary>
    public delegate void OnSSLServerAuthenticationHandler(object sender, VendorSSLServerAuthenticationEventArgs e);
    public delegate void OnSSLStatusHandler(object sender, VendorSSLStatusEventArgs e);
    public delegate void OnStatusHandler(object sender, VendorStatusEventArgs e);
    public delegate void OnWarningHandler(object sender, VendorWarningEventArgs e);

    // Object that implements the component logic.
    private App.Transactions.Vendor obj;
    /// <summary>
    /// Created once per instance and handed to the engine in the constructor; the Fire methods lock
    /// this same object while they wait for a marshalled handler, so the engine and the event path
    /// share one monitor.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key, set from the constructor argument or through the RuntimeLicense property; the
    /// lazy ValidateKey check at the top of each method reads it.
    /// </summary>
    private string rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate in the constructor's last branch, kept only so
    /// MyDispose can dispose it; it stays null on the other paths.
    /// </summary>
    private License lob;

    private static object httpCtx = null;

    static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    static object GetHttpContextBase() {
      return null;
    }

    /// <summary>Creates a new Vendor instance.</summary>
    public Vendor() : this(null, null) {
    }

    /// <summary>Creates a new Vendor instance.</summary>
    public Vendor(string rtk) : this(null, rtk) {
    }

    /// <summary>Creates a new Vendor instance.</summary>
    public Vendor(IContainer container) : this (container, null) {
    }

    ///<include file='Vendor.xml' path='doc/Vendor/Vendor_Create_Container/*' />
    private bool rtk_pass = false;
    /// <summary>
    /// Registers with the container before any licensing work, so the container already holds this
    /// component if a later license check throws.
    /// </summary>
    public Vendor(IContainer container, string rtk) {
      if (container != null) {
        container.Add(this);
      }
      try {
        // syncObj must exist before the engine is built, because the engine receives it and the
        // Fire methods lock the same instance.
        syncObj = new object();
        obj = new App.Transactions.Vendor(this, syncObj);
        // The string and bool defaults pushed here match the DefaultValue attributes on the
        // properties below, e.g. CreditLimit "0", EligibleFor1099 false, IsActive true. A
        // NativeException from any setter is swallowed by the catch below, and the setters after
        // it in the list are skipped.
        obj.SetAccountNumber(""); // AccountNumber
        obj.SetVendorAddress(""); // Address
        obj.SetAltContactName(""); // AltContactName
        obj.SetAltPhone(""); // AltPhone
        obj.SetCompanyName(""); // CompanyName
        obj.SetContactName(""); // ContactName
        obj.SetCreditLimit("0"); // CreditLimit
        obj.SetEligibleFor1099(false); // EligibleFor1099
        obj.SetEmail(""); // Email
        obj.SetFax(""); // Fax
        obj.SetActive(true); // IsActive
        obj.SetNameOnCheck(""); // NameOnCheck
        obj.SetNotes(""); // Notes
        obj.SetPhone(""); // Phone
        obj.SetConnectionString(""); // QBConnectionString
        obj.SetRequestMode(0); // QBRequestMode
        obj.SetTaxIdentity(""); // TaxIdentity
        obj.SetTermsId(""); // TermsId
        obj.SetTermsName(""); // TermsName
        obj.SetVendorName(""); // VendorName
        obj.SetVendorTypeId(""); // VendorTypeId
        obj.SetVendorTypeName(""); // VendorTypeName
      }
      catch (App.Transactions.NativeException ex) { }
      // License paths are tried in order and the first match wins: an embedded runtime license,
      // then an explicit key, then a LicenseManager check. Only the first two set rtk_pass. After
      // the other two it stays false, so the first method call runs ValidateKey with whatever rtk
      // holds at that time.
      if (ISessionCommands.HasRuntimeLicense()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk ;
        // rtk_pass is set only after ValidateKey returns, so an exception from ValidateKey
        // propagates out of the constructor with the flag still false.
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      } else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
        // Locking on the LicenseManager type serializes this context swap with any other code in
        // the process that locks the same type.
        lock(typeof(LicenseManager)) {
          LicenseContext ctx = LicenseManager.CurrentContext; 
          try { 
            // Validation runs against a fresh RuntimeLicenseContext. LockContext with the shared
            // static key stops other code from replacing CurrentContext until UnlockContext is
            // called with that same key.
            LicenseManager.CurrentContext = new RuntimeLicenseContext(); 
            LicenseManager.LockContext(licenseManagerLock); 
            // The returned license is not kept and any exception is swallowed by the empty catch,
            // so this branch never fails construction.
            LicenseManager.Validate(typeof(Vendor), this); 
          } catch (Exception e) {  
          } finally { 
            // Unlock must come before ctx is restored, because LicenseManager rejects setting
            // CurrentContext while the context is locked.
            LicenseManager.UnlockContext(licenseManagerLock); 
            LicenseManager.CurrentContext = ctx; 
          }
        }
      } else {
        // Validate throws when no valid license is found, which aborts construction; on success
        // the license is kept in lob so it can be disposed later.
        lob = LicenseManager.Validate(typeof(Vendor), this);
      }
    }

    /// <summary>
    /// Static so every instance uses the same key; UnlockContext only succeeds when given the
    /// object that was passed to LockContext.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// lob is nulled after disposal so a second call does not dispose it again; obj is disposed on
    /// each call.
    /// </summary>
    void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    [Browsable(false)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns the stored key when it is non-empty. Otherwise it tries to generate one and caches
      // the result in rtk. A failure to generate is swallowed, and the getter then returns an
      // empty string, never null.
      get {
        if ((rtk != null) && (rtk.Length > 0)) return rtk;
        try { int i = 0; rtk = LicenseKeyGenerator.GenerateKey(40, typeof(Vendor), ref i); }
        catch (Exception e) { }
        if (rtk == null) return "";
        return rtk;
      }
      // Null and empty values are ignored, so clearing needs the "-" sentinel. Setting "-" first
      // stores "-" (length 1), and the second test then replaces it with null, after which the
      // getter tries to generate a key again.
      set {
        if ((value != null) && (value.Length > 0)) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    /// <summary>
    /// base.Dispose runs in finally so the Component still detaches from its site and raises
    /// Disposed when MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

	  ///<summary>Information about the component. Click to visit the product web page.</summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutVendorTypeEditor), typeof(UITypeEditor))]
    [DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.com")]
    [ParenthesizePropertyName(true)]
    public string About {
      // Fixed text; the setter ignores any value it is given.
      get { return "QuickBooks Integrator 2016 [Build 7240]"; }
      set { }
    }

    ///<summary>Information about errors during data delivery.</summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    
    ///<summary>Fired after the server presents its certificate to the client.</summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
    
    ///<summary>Shows the progress of the secure connection.</summary>
    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus;
    
    ///<summary>Shows the progress of the QuickBooks connection.</summary>
    [Description("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus;
    
    ///<summary>Fired when a warning occurs.</summary>
    [Description("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning;
    

    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public Control InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }
    /// <summary>
    /// When null, or when the caller is already on the control's thread, the Fire methods call
    /// handlers directly on the raising thread.
    /// </summary>
    private Control invoker = null;

    /// <summary>
    /// Synchronize methods.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public Object SyncRoot {
      // Both accessors delegate to the engine, so the sync root is held by obj and not by this
      // wrapper.
      get {
        return obj.GetSyncRoot();
      }
      set {
        ((ISessionCommands)obj).SetSyncRoot(value);
      }
    }

    /// <summary>
    /// Builds the event args with the engine's current charset and raises OnError. If the handler
    /// throws, the exception is wrapped with code -1 and handed to obj.ReportError. Unlike the
    /// other Fire methods, this one does not raise OnError a second time for that failure.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        VendorErrorEventArgs e = new VendorErrorEventArgs();
        e.Charset = ((ISessionCommands)obj).GetCharset();
        e._ErrorCode = errorCode; e._Description = description;
        try {
          // Marshalled path: BeginInvoke queues the handler on the control's thread, while this
          // thread holds syncObj and polls IsCompleted, waiting on syncObj in steps of 10 between
          // checks. EndInvoke then rethrows any exception the handler raised, and the catch below
          // handles it.
          if (invoker != null && invoker.InvokeRequired)
            lock(syncObj) { 
              System.IAsyncResult r = this.invoker.BeginInvoke(OnError, new object[2] {this, e});
              while (!r.IsCompleted) SyncUtility.WaitOn(syncObj, 10);
              this.invoker.EndInvoke(r); }
          else
            OnError(this, e);
        } catch (Exception ex) {
          // Handler failures become a NativeException with code -1 and the handler's message
          // appended, and they go to the engine rather than to the caller.
          NativeException ee = new NativeException(ex, -1, "External application error: " + ex.Message);
          obj.ReportError(ee);
        }
      }
    }

    /// <summary>
    /// accept is a one-element array used as an in/out flag: its first entry seeds e.Accept, and
    /// the handler's final choice is written back after the call. For example, accept[0] false with
    /// a handler that sets Accept to true leaves accept[0] true for the engine to read.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLServerAuthentication != null) {
        VendorSSLServerAuthenticationEventArgs e = new VendorSSLServerAuthenticationEventArgs();
        e.Charset = ((ISessionCommands)obj).GetCharset();
        e._CertEncodedB = certEncoded; e._CertSubject = certSubject; e._CertIssuer = certIssuer; e._Status = status; e._Accept = accept[0];
        try {
          if (invoker != null && invoker.InvokeRequired)
            lock(syncObj) { 
              System.IAsyncResult r = this.invoker.BeginInvoke(OnSSLServerAuthentication, new object[2] {this, e});
              while (!r.IsCompleted) SyncUtility.WaitOn(syncObj, 10);
              this.invoker.EndInvoke(r); }
          else
            OnSSLServerAuthentication(this, e);
        } catch (Exception ex) {
          NativeException ee = new NativeException(ex, -1, "External application error: " + ex.Message);
          // A handler failure is raised on OnError on the current thread, not through
          // InvokeThrough, before it is passed to obj.ReportError. An exception thrown by that
          // OnError handler escapes this method.
          if (OnError != null) {
            VendorErrorEventArgs errError = new VendorErrorEventArgs();
            errError._ErrorCode = ee.GetCode();
            errError._Description = ee.GetDescription();
            OnError(this, errError);
          }
          obj.ReportError(ee);
        }
        // Runs even when the handler threw, so any Accept value the handler set before it failed
        // still reaches the engine.
        accept[0] = e._Accept;
      }
    }

    /// <summary>
    /// Raises SSL progress messages. Marshalling follows FireError, but a handler failure is also
    /// raised through OnError before it goes to obj.ReportError.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (OnSSLStatus != null) {
        VendorSSLStatusEventArgs e = new VendorSSLStatusEventArgs();
        e.Charset = ((ISessionCommands)obj).GetCharset();
        e._Message = message;
        try {
          if (invoker != null && invoker.InvokeRequired)
            lock(syncObj) { 
              System.IAsyncResult r = this.invoker.BeginInvoke(OnSSLStatus, new object[2] {this, e});
              while (!r.IsCompleted) SyncUtility.WaitOn(syncObj, 10);
              this.invoker.EndInvoke(r); }
          else
            OnSSLStatus(this, e);
        } catch (Exception ex) {
          NativeException ee = new NativeException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            VendorErrorEventArgs errError = new VendorErrorEventArgs();
            errError._ErrorCode = ee.GetCode();
            errError._Description = ee.GetDescription();
            OnError(this, errError);
          }
          obj.ReportError(ee);
        }
      }
    }

    /// <summary>
    /// Raises connection progress messages; marshalling and failure handling are the same as in
    /// FireSSLStatus.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStatus(string message) {
      if (OnStatus != null) {
        VendorStatusEventArgs e = new VendorStatusEventArgs();
        e.Charset = ((ISessionCommands)obj).GetCharset();
        e._Message = message;
        try {
          if (invoker != null && invoker.InvokeRequired)
            lock(syncObj) { 
              System.IAsyncResult r = this.invoker.BeginInvoke(OnStatus, new object[2] {this, e});
              while (!r.IsCompleted) SyncUtility.WaitOn(syncObj, 10);
              this.invoker.EndInvoke(r); }
          else
            OnStatus(this, e);
        } catch (Exception ex) {
          NativeException ee = new NativeException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            VendorErrorEventArgs errError = new VendorErrorEventArgs();
            errError._ErrorCode = ee.GetCode();
            errError._Description = ee.GetDescription();
            OnError(this, errError);
          }
          obj.ReportError(ee);
        }
      }
    }

    /// <summary>
    /// Raises OnWarning with a code and text. A failing warning handler is turned into an OnError
    /// event plus an engine error report, as in FireStatus.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int code, string description) {
      if (OnWarning != null) {
        VendorWarningEventArgs e = new VendorWarningEventArgs();
        e.Charset = ((ISessionCommands)obj).GetCharset();
        e._Code = code; e._Description = description;
        try {
          if (invoker != null && invoker.InvokeRequired)
            lock(syncObj) { 
              System.IAsyncResult r = this.invoker.BeginInvoke(OnWarning, new object[2] {this, e});
              while (!r.IsCompleted) SyncUtility.WaitOn(syncObj, 10);
              this.invoker.EndInvoke(r); }
          else
            OnWarning(this, e);
        } catch (Exception ex) {
          NativeException ee = new NativeException(ex, -1, "External application error: " + ex.Message);
          if (OnError != null) {
            VendorErrorEventArgs errError = new VendorErrorEventArgs();
            errError._ErrorCode = ee.GetCode();
            errError._Description = ee.GetDescription();
            OnError(this, errError);
          }
          obj.ReportError(ee);
        }
      }
    }

    ///<summary>Account number for this entity.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Account number for this entity.")]
    public string AccountNumber {
      // Every property wraps NativeException in ZenviRioVendorException, so callers only need to
      // handle that one exception type.
      get {
        try {
          return obj.GetAccountNumber();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetAccountNumber(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Address of vendor.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Address of vendor.")]
    public string Address {
      get {
        try {
          string addrs;
          addrs = obj.GetVendorAddress();
          return addrs;
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetVendorAddress(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Alternate contact person for entity.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Alternate contact person for entity.")]
    public string AltContactName {
      get {
        try {
          return obj.GetAltContactName();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetAltContactName(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Alternate phone number of entity.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Alternate phone number of entity.")]
    public string AltPhone {
      get {
        try {
          return obj.GetAltPhone();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetAltPhone(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Balance with this vendor.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Balance with this vendor.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]

    public string Balance {
      // Read-only and hidden from serialization. There is no setter, so only the engine can change
      // this value.
      get {
        try {
          return obj.GetBalance();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Company name of customer or vendor.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Company name of customer or vendor.")]
    public string CompanyName {
      get {
        try {
          return obj.GetCompanyName();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetCompanyName(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Contact person for a customer or vendor.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Contact person for a customer or vendor.")]
    public string ContactName {
      get {
        try {
          return obj.GetContactName();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetContactName(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Credit limit for this entity.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("0")]
    [Description("Credit limit for this entity.")]
    public string CreditLimit {
      // Held as a string; the constructor seeds "0", matching the DefaultValue, rather than an
      // empty string.
      get {
        try {
          return obj.GetCreditLimit();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetCreditLimit(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Whether vendor is eligible for 1099 tracking.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [Description("Whether vendor is eligible for 1099 tracking.")]
    [DefaultValue(false)]
    public bool EligibleFor1099 {
      // Read through IsEligibleFor1099 on the engine, and seeded false by the constructor.
      get {
        try {
          return obj.IsEligibleFor1099();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetEligibleFor1099(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Email address of entity.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Email address of entity.")]
    public string Email {
      get {
        try {
          return obj.GetEmail();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetEmail(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Fax number of entity.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Fax number of entity.")]
    public string Fax {
      get {
        try {
          return obj.GetFax();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetFax(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Whether or not entity is active.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue(true)]
    [Description("Whether or not entity is active.")]
    public bool IsActive {
      // Seeded true by the constructor, so a new component starts out active unless this is
      // cleared.
      get {
        try {
          return obj.IsActive();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetActive(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Name to write on checks to this vendor.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Name to write on checks to this vendor.")]
    public string NameOnCheck {
      get {
        try {
          return obj.GetNameOnCheck();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetNameOnCheck(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Notes for this transaction.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Notes for this transaction.")]
    public string Notes {
      get {
        try {
          return obj.GetNotes();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetNotes(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Phone number of entity.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Phone number of entity.")]
    public string Phone {
      get {
        try {
          return obj.GetPhone();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetPhone(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>An aggregate consisting of various QuickBooks connection properties.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("An aggregate consisting of various QuickBooks connection properties.")]
    public string QBConnectionString {
      get {
        try {
          // The getter reads through the AccountingConnection view of obj, while the setter calls
          // obj directly; both reach the same object.
          return ((AccountingConnection)obj).GetConnectionString();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetConnectionString(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>The request aggregate.</summary>
    [Browsable(false)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("The request aggregate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBRequestAggregate {
      get {
        try {
          // The getter uses GetRequestXml2 on the QbRequestBase view, and the setter hands raw XML
          // to SetRequestXml.
          return ((QbRequestBase)obj).GetRequestXml2();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          ((QbRequestBase)obj).SetRequestXml(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>The Id of the next message to be sent to QuickBooks.</summary>
    [Browsable(false)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("The Id of the next message to be sent to QuickBooks.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBRequestId {
      get {
        try {
          // Read through the AccountingConnection view and written with SetMessageSetId on the
          // engine.
          return ((AccountingConnection)obj).GetMessageSetId();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetMessageSetId(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Defines whether the request is made online or stored offline.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue(VendorQBRequestModes.rmOnline)]
    [Description("Defines whether the request is made online or stored offline.")]
    public VendorQBRequestModes QBRequestMode {
      get {
        try {
          // Converted by plain casts in both directions, so an int held by the engine comes back
          // as a VendorQBRequestModes value even if no named member matches it.
          return (VendorQBRequestModes)((QbRequestBase)obj).GetRequestMode();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetRequestMode((int)value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>The last QBXML response aggregate received from QuickBooks.</summary>
    [Browsable(false)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("The last QBXML response aggregate received from QuickBooks.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBResponseAggregate {
      get {
        try {
          return ((QbRequestBase)obj).GetResponseXml();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          // The setter passes the value to ProcessResponseXml on the engine instead of to a plain
          // field setter.
          obj.ProcessResponseXml(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>The version of QBXML used in the outgoing message.</summary>
    [Browsable(false)]
    [Category("Vendor")]
    [DefaultValue("3.0")]
    [Description("The version of QBXML used in the outgoing message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBXMLVersion {
      // Unlike the fields above, this one is not seeded by the constructor, so its starting value
      // is whatever the engine holds.
      get {
        try {
          return obj.GetQbxmlVersion();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetQbxmlVersion(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>An alphanumerical identifier generated by the server.</summary>
    [Browsable(false)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("An alphanumerical identifier generated by the server.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]

    public string RefId {
      // Backed by the engine's list id. There is no setter, so only the engine can fill this
      // value.
      get {
        try {
          return obj.GetListId();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>String that identifies a vendor to the IRS.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("String that identifies a vendor to the IRS.")]
    public string TaxIdentity {
      get {
        try {
          return obj.GetTaxIdentity();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetTaxIdentity(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Reference to terms of payment.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Reference to terms of payment.")]
    public string TermsId {
      get {
        try {
          return obj.GetTermsName();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetTermsId(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Reference to terms of payment.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Reference to terms of payment.")]
    public string TermsName {
      get {
        try {
          return obj.GetTermsId();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetTermsName(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Vendor's name.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Vendor's name.")]
    public string VendorName {
      get {
        try {
          return obj.GetVendorName();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetVendorName(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Reference to the type of vendor.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Reference to the type of vendor.")]
    public string VendorTypeId {
      get {
        try {
          return obj.GetVendorTypeId();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetVendorTypeId(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

    ///<summary>Reference to the type of vendor.</summary>
    [Browsable(true)]
    [Category("Vendor")]
    [DefaultValue("")]
    [Description("Reference to the type of vendor.")]
    public string VendorTypeName {
      get {
        try {
          return obj.GetVendorTypeName();
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
      set {
        try {
          obj.SetVendorTypeName(value);
        }
        catch (NativeException ex) {
          throw new ZenviRioVendorException(ex);
        }
      }
    }

		///<summary>Adds a vendor.</summary>
	  public void Add() {
      // This is the lazy key check that opens every method. The first call made while rtk_pass is
      // false validates rtk and sets the flag, so later calls skip it. rtk is null there unless a
      // key was passed in or RuntimeLicense was read or set.
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        // Add, Update, Get and Delete send through obj, and any NativeException is rethrown as
        // ZenviRioVendorException.
        obj.SendAdd();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Returns the status of a request.</summary>
	  public string CheckRequestStatus(string requestId) {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        // The id goes to the engine unchanged, and its status text is returned as is.
        return obj.CheckRequestStatus(requestId);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Closes the connection to QuickBooks.	</summary>
	  public void CloseQBConnection() {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        // Pairs with OpenQBConnection; neither method takes arguments, and both go straight to the
        // engine.
        obj.CloseConnection();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Set or retrieve a configuration setting.</summary>
	  public string Config(string configurationString) {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      // Only the exact, case-sensitive key "NodeID" is answered by ConfigDefaults.GetNodeId
      // without reaching the engine; "nodeid" would go to obj instead.
      if (configurationString == "NodeID")
        return ConfigDefaults.GetNodeId();
      try {
        // Any other setting is passed to obj, and a NativeException is rethrown as
        // ZenviRioVendorException like everywhere else.
        return ((ISessionCommands)obj).Config(configurationString);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

	    /// <summary>
	    /// Deletes a vendor.
	    /// </summary>
	  public void Delete() {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        ((QbRequestBase)obj).SendQuery();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Gets a specific vendor.</summary>
	  public void Get(string id) {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        // Takes a record id, whereas GetByName below takes a full name.
        obj.SendGet(id);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Gets a specific vendor.</summary>
	  public void GetByName(string fullName) {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        obj.BuildGetByName(fullName);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Gets the value of a custom field	</summary>
	  public string GetCustomField(string fieldName) {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        // Reads the field through the QbRequestBase view, while SetCustomField below writes
        // through obj directly.
        return ((QbRequestBase)obj).FindCustomFieldValue(fieldName);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Imports a QBXML response into the provided properties.</summary>
	  public void ImportQBXML(string XMLData) {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        // Passes the XML to ProcessResponse, a different engine call from the ProcessResponseXml
        // used by the QBResponseAggregate setter.
        obj.ProcessResponse(XMLData);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Opens the connection to QuickBooks.	</summary>
	  public void OpenQBConnection() {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        obj.OpenConnection();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Resets the properties to their default values.</summary>
	  public void Reset() {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        // Calls ResetResponse on the engine; the constructor's per-field defaults are not pushed
        // again here.
        obj.ResetResponse();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Set the value of a custom field	</summary>
	  public void SetCustomField(string fieldName, string fieldValue) {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        obj.SetCustomField(fieldName, fieldValue);
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }

		///<summary>Updates a vendor.</summary>
	  public void Update() {
      if (!rtk_pass) {
        LicenseKeyGenerator.ValidateKey(40, typeof(Vendor), rtk);
        rtk_pass = true;
      }
      try {
        // Sends through SendMod, where Add uses SendAdd.
        obj.SendMod();
      }
      catch (App.Transactions.NativeException ex) {
        throw new ZenviRioVendorException(ex);
      };

	  }


  }

}
