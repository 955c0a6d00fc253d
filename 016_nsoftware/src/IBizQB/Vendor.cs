/*
 * Wraps a vendor record object, obj, in an ASP.NET control: every property getter, setter and
 * operation forwards to obj, and a core.ibq42ez thrown by obj is rethrown as
 * IBizQBVendorException. The constructor seeds obj's fields, then runs a license check whose path
 * depends on the runtime, an init string, the caller's address and the HTTP context. Explicit
 * interface methods turn error, status and warning calls into the OnError, OnStatus and OnWarning
 * events. A handler exception is either rethrown or dropped, depending on obj.ea(). Dispose
 * releases the license and obj before the base control.
 */
namespace nsoftware.IBizQB {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Runtime.CompilerServices;
  using System.Security.Cryptography;
  using System.Web;
  using System.Web.UI;

[DefaultEvent("OnWarning")]
  [LicenseProvider(typeof(VendorExtraValues))]
  public class Vendor : System.Web.UI.Control, core.ibq42e2 {
    /// <summary>
    /// The record object that every member forwards to; it is created in the constructor with this
    /// passed twice, and disposed in MyDispose.
    /// </summary>
    internal core.ibq42ds obj;
    /// <summary>
    /// License returned by the plain LicenseManager.Validate branch of the constructor; it stays
    /// null on every other branch, and MyDispose disposes it once and clears it.
    /// </summary>
    private System.ComponentModel.License lob = null;

    /// <summary>
    /// Private key passed to LicenseManager.LockContext and UnlockContext, so only code holding
    /// this object can unlock the license context while it is locked.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    

    /// <summary>
    /// Reads HttpContext.Current, which is null when no request is being served.
    /// </summary>
    private static object GetHttpContextBase() {
      object context = HttpContext.Current;
      return context;
    }

    /// <summary>
    /// Any exception thrown while reading the context is swallowed and reported as null, so callers
    /// treat it as having no request.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Returns true only when there is a current request whose client address equals the first
    /// address resolved for this machine's host name, or starts with "127.0.0.", the IPv4 loopback
    /// block; a missing context, an empty address list or any other exception yields false.
    /// </summary>
    private static bool FromLocalHostBase() {
      object context = GetHttpContext();
      if (context != null) {
        try {
          HttpContext hc = (HttpContext)context;
          string ip = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
          if (hc.Request.UserHostAddress.Equals(ip)) return true;
          if (hc.Request.UserHostAddress.StartsWith("127.0.0.")) return true;
        }
        catch (Exception ex) {}
      }
      return false;
    }

    /// <summary>
    /// Second guard, so a failure anywhere in the check, including one escaping the base method,
    /// still returns false.
    /// </summary>
    private static bool FromLocalHost() {
      try {
        return FromLocalHostBase();
      } catch {}
      return false;
    }
    
    /// <summary>
    /// Composite format for the design-time box: {0} receives the control itself through its
    /// ToString, {1} its ID and {2} the text passed from Render.
    /// </summary>
    private static string aspxRenderTemplate = "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n" + 
              "              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n" + 
              "              <tr><td>{2}</td></tr>\r\n" + 
              "            </table>"; 

    /// <summary>
    /// The three shorter constructors all delegate to the full one and pass null for whatever they
    /// omit; a null init string sends the license check down the LicenseManager paths.
    /// </summary>
    public Vendor()
       : this((IContainer)null, (string)null) {}

    public Vendor(IContainer container)
       : this(container, (string)null) {}

    public Vendor(string initstr) 
       : this((IContainer)null, (string)initstr) {}

    public Vendor(IContainer container, string initstr) {
      string instr = initstr;
      // The control is added to the container before obj exists, so the container holds it even if
      // seeding fails.
      if (container != null) container.Add(this);
      try {
        // Seeds an initial value for every field touched below: credit limit 0, not 1099-eligible,
        // active, connection mode 0, and each string field from core.j2cs.ibq42d.a applied to an
        // empty string. A core.ibq42ez thrown by any step is swallowed, which leaves the later
        // fields unset.
        obj = new core.ibq42ds(this, this);
        obj.SetAccountNumber(core.j2cs.ibq42d.a(""));
        obj.SetAddress(core.j2cs.ibq42d.a(""));
        obj.SetAltContactName(core.j2cs.ibq42d.a(""));
        obj.SetAltPhone(core.j2cs.ibq42d.a(""));
        obj.SetCompanyName(core.j2cs.ibq42d.a(""));
        obj.SetContactName(core.j2cs.ibq42d.a(""));
        obj.SetCreditLimit(0);
        obj.SetEligibleFor1099(false);
        obj.SetEmail(core.j2cs.ibq42d.a(""));
        obj.SetFax(core.j2cs.ibq42d.a(""));
        obj.SetIsActive(true);
        obj.SetNameOnCheck(core.j2cs.ibq42d.a(""));
        obj.SetNotes(core.j2cs.ibq42d.a(""));
        obj.SetPhone(core.j2cs.ibq42d.a(""));
        // These three calls are the same setters behind QBResponseAggregate, QBConnectionString
        // and QBConnectionMode.
        obj.cx(core.j2cs.ibq42d.a(""));
        obj.aw(core.j2cs.ibq42d.a(""));
        obj.ar(0);
        obj.SetTaxIdentity(core.j2cs.ibq42d.a(""));
        obj.SetTermsName(core.j2cs.ibq42d.a(""));
        obj.SetTermsId(core.j2cs.ibq42d.a(""));
        obj.SetVendorName(core.j2cs.ibq42d.a(""));
        obj.SetVendorTypeId(core.j2cs.ibq42d.a(""));
        obj.SetVendorTypeName(core.j2cs.ibq42d.a(""));
      }
      catch (core.ibq42ez ex) {}
      // Under the Mono runtime no license check runs. Otherwise an init string takes precedence,
      // and the LicenseManager is consulted only when the request does not come from the local
      // host.
      if (System.Type.GetType("Mono.Runtime") != null) {
      } else if (instr != null) {
        // Passes 40, this type and the init string to core.ibq42ba.a; lob stays null on this
        // branch.
        core.ibq42ba.a(40, typeof(Vendor), instr);
      } else if (!FromLocalHost()) {
        
        // Inside a request at run time, the check runs under a temporary license context.
        // Otherwise, such as at design time or with no request, the default context validates, and
        // the returned license is kept in lob for disposal.
        if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
          // Locking on the LicenseManager type serializes this swap of the process-wide
          // CurrentContext when several threads construct controls at once.
          lock (typeof(System.ComponentModel.LicenseManager)) {
            System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
            try {
              // The context is set before LockContext, because a locked context cannot be replaced
              // until UnlockContext is called with the same key.
              System.ComponentModel.LicenseManager.CurrentContext = new core.ibq42gc();
              System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
              System.ComponentModel.LicenseManager.Validate(typeof(Vendor), this);
            } catch (Exception ex2) {
              // A failed validation is not rethrown here; instead, 40, this type and a zero int
              // passed by reference go to core.ibq42ba.a.
              int i = 0;
              core.ibq42ba.a(40, typeof(Vendor), ref i);
            }
            finally {
              // Unlocking comes before restoring, because the saved context cannot be assigned
              // back while the lock is held. Running both in finally keeps the global context
              // consistent whether or not validation threw.
              System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
              System.ComponentModel.LicenseManager.CurrentContext = currentContext;
            }
          }
        } else {
          lob = System.ComponentModel.LicenseManager.Validate(typeof(Vendor), this);
        }
      }
      }

    /// <summary>
    /// Disposes the license first and nulls it, so a repeated call does not dispose it twice;
    /// obj.Dispose runs on every call.
    /// </summary>
    private void MyDispose(){
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      obj.Dispose();
    }

    /// <summary>
    /// base.Dispose sits in finally, so the control's own cleanup runs even if disposing the
    /// license or obj throws.
    /// </summary>
    public override void Dispose() {
      try {
        MyDispose();
      }
      finally {
        base.Dispose();
      }
    }

    /// <summary>
    /// Writes output only when no request is current, as when a designer renders the control.
    /// During a real request the control renders nothing.
    /// </summary>
    protected override void Render(HtmlTextWriter output) {
      if (HttpContext.Current == null) {
        output.Write(string.Format(aspxRenderTemplate, this, this.ID, "IBiz Integrator for QuickBooks - V4 from Sample Components - <a href='http://www.sample-components.example/'>www.sample-components.example</a>."));
      }
    }

    /// <summary>
    /// The Synchronized attribute makes add and remove lock on this instance, so concurrent
    /// subscriptions cannot lose a handler; the combined delegate is stored in errorHandlers, which
    /// is declared below About.
    /// </summary>
    [DescriptionAttribute("Information about errors during data delivery.")]
    public event OnErrorHandler OnError {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        errorHandlers += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        errorHandlers -= value;
      }
    }


/// <summary>
/// Always returns an empty string and ignores assignments; it exists so the designer can attach the
/// AboutVendorTypeEditor to it.
/// </summary>
[EditorAttribute(typeof(AboutVendorTypeEditor), typeof(UITypeEditor))]
[ParenthesizePropertyName(true)]
    public string About {
      get{
        string result = "";
        return result; }
      set{}
    }
    private OnErrorHandler errorHandlers;

    [DescriptionAttribute("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        statusHandlers += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        statusHandlers -= value;
      }
    }
    private OnStatusHandler statusHandlers;

    [DescriptionAttribute("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        warningHandlers += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        warningHandlers -= value;
      }
    }
    private OnWarningHandler warningHandlers;

    /// <summary>
    /// Raises OnError with the code and converted description, but only when at least one handler
    /// is attached. If a handler throws, the exception is wrapped in core.ibq42ez and rethrown
    /// unless obj.ea() returns true, in which case it is dropped.
    /// </summary>
    void core.ibq42da.b(int errorCode, core.j2cs.ibq42d description) {
      if (errorHandlers != null) {
        VendorErrorEventArgs e = new VendorErrorEventArgs();
        e._ErrorCode = errorCode;
        e._Description = core.j2cs.ibq42d.a(description);
        try { 
          errorHandlers(this, e);
        } catch (Exception _e) {
          core.ibq42ez _ex = new core.ibq42ez(_e);
          if (!obj.ea()) throw _ex;
        }
      }
    }


    /// <summary>
    /// Same pattern as the error callback, for OnStatus with a message only; with no handlers
    /// attached, the message is never converted.
    /// </summary>
    void core.ibq42da.a(core.j2cs.ibq42d message) {
      if (statusHandlers != null) {
        VendorStatusEventArgs e = new VendorStatusEventArgs();
        e._Message = core.j2cs.ibq42d.a(message);
        try { 
          statusHandlers(this, e);
        } catch (Exception _e) {
          core.ibq42ez _ex = new core.ibq42ez(_e);
          if (!obj.ea()) throw _ex;
        }
      }
    }


    /// <summary>
    /// Warning overload, told apart from the status one by its leading int code. It raises
    /// OnWarning with code and description under the same rethrow rule.
    /// </summary>
    void core.ibq42da.a(int code, core.j2cs.ibq42d description) {
      if (warningHandlers != null) {
        VendorWarningEventArgs e = new VendorWarningEventArgs();
        e._Code = code;
        e._Description = core.j2cs.ibq42d.a(description);
        try { 
          warningHandlers(this, e);
        } catch (Exception _e) {
          core.ibq42ez _ex = new core.ibq42ez(_e);
          if (!obj.ea()) throw _ex;
        }
      }
    }



/// <summary>
/// Each settable property below reads through an obj getter and writes through the matching setter,
/// passing strings through core.j2cs.ibq42d.a in both directions. A core.ibq42ez from a setter is
/// rethrown as IBizQBVendorException. Getters are not wrapped, so their exceptions pass through
/// unchanged.
/// </summary>
[Category("Vendor")]
[DefaultValue("")]
[Description("Account number for this entity.")]
[Browsable(true)]
    public string AccountNumber {
      get{ return core.j2cs.ibq42d.a(obj.GetAccountNumber()); }
      set{
        try {
          obj.SetAccountNumber(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Address of vendor.")]
[Browsable(true)]
    public string Address {
      get{ return core.j2cs.ibq42d.a(obj.GetAddress()); }
      set{
        try {
          obj.SetAddress(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Alternate contact person for entity.")]
[Browsable(true)]
    public string AltContactName {
      get{ return core.j2cs.ibq42d.a(obj.GetAltContactName()); }
      set{
        try {
          obj.SetAltContactName(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Alternate phone number of entity.")]
[Browsable(true)]
    public string AltPhone {
      get{ return core.j2cs.ibq42d.a(obj.GetAltPhone()); }
      set{
        try {
          obj.SetAltPhone(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

/// <summary>
/// Read-only and hidden from designer serialization, so it is never written into page markup; its
/// value comes only from obj.GetBalance.
/// </summary>
[Category("Vendor")]
[DefaultValue(0)]
[Description("Balance with this vendor.")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Balance {
      get{ return obj.GetBalance(); }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Company name of customer or vendor.")]
[Browsable(true)]
    public string CompanyName {
      get{ return core.j2cs.ibq42d.a(obj.GetCompanyName()); }
      set{
        try {
          obj.SetCompanyName(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Contact person for a customer or vendor.")]
[Browsable(true)]
    public string ContactName {
      get{ return core.j2cs.ibq42d.a(obj.GetContactName()); }
      set{
        try {
          obj.SetContactName(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

/// <summary>
/// The setter hands the int straight to obj with no range check here; the constructor seeds 0,
/// matching the DefaultValue.
/// </summary>
[Category("Vendor")]
[DefaultValue(0)]
[Description("Credit limit for this entity.")]
[Browsable(true)]
    public int CreditLimit {
      get{ return obj.GetCreditLimit(); }
      set{
        try {
          obj.SetCreditLimit(value);
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue(false)]
[Description("Whether vendor is eligible for 1099 tracking.")]
[Browsable(true)]
    public bool EligibleFor1099 {
      get{ return obj.GetEligibleFor1099(); }
      set{
        try {
          obj.SetEligibleFor1099(value);
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Email address of entity.")]
[Browsable(true)]
    public string Email {
      get{ return core.j2cs.ibq42d.a(obj.GetEmail()); }
      set{
        try {
          obj.SetEmail(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Fax number of entity.")]
[Browsable(true)]
    public string Fax {
      get{ return core.j2cs.ibq42d.a(obj.GetFax()); }
      set{
        try {
          obj.SetFax(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue(true)]
[Description("Whether or not entity is active.")]
[Browsable(true)]
    public bool IsActive {
      get{ return obj.GetIsActive(); }
      set{
        try {
          obj.SetIsActive(value);
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Name to write on checks to this vendor.")]
[Browsable(true)]
    public string NameOnCheck {
      get{ return core.j2cs.ibq42d.a(obj.GetNameOnCheck()); }
      set{
        try {
          obj.SetNameOnCheck(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Notes for this transaction.")]
[Browsable(true)]
    public string Notes {
      get{ return core.j2cs.ibq42d.a(obj.GetNotes()); }
      set{
        try {
          obj.SetNotes(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Phone number of entity.")]
[Browsable(true)]
    public string Phone {
      get{ return core.j2cs.ibq42d.a(obj.GetPhone()); }
      set{
        try {
          obj.SetPhone(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

/// <summary>
/// Read-only view of obj.bh(); it is hidden from serialization, so the designer never tries to
/// persist it.
/// </summary>
[Category("Vendor")]
[DefaultValue("")]
[Description("Request aggregate for an Add.")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBAddRequestAggregate {
      get{ return core.j2cs.ibq42d.a(obj.bh()); }
    }

/// <summary>
/// Reading goes through obj.bm(), but writing goes through obj.cx(), the same setter the
/// constructor seeds.
/// </summary>
[Category("Vendor")]
[DefaultValue("")]
[Description("The last XML response aggregate received from QuickBooks.")]
[Browsable(true)]
    public string QBResponseAggregate {
      get{ return core.j2cs.ibq42d.a(obj.bm()); }
      set{
        try {
          obj.cx(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("An aggregate consisting of various QuickBooks connection properties.")]
[Browsable(true)]
    public string QBConnectionString {
      get{ return core.j2cs.ibq42d.a(obj.bw()); }
      set{
        try {
          obj.aw(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("The file currently open in QuickBooks.")]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBOpenCompanyFile {
      get{ return core.j2cs.ibq42d.a(obj.bv()); }
    }

/// <summary>
/// The getter casts obj's int to the enum and the setter casts back, so an int outside the enum's
/// named values passes through unchecked in both directions.
/// </summary>
[Category("Vendor")]
[DefaultValue(0)]
[Description("The mode of connection to QuickBooks.")]
[Browsable(true)]
    public VendorQBConnectionModes QBConnectionMode {
      get{ return (VendorQBConnectionModes) obj.b5(); }
      set{
        try {
          obj.ar((int) value);
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

/// <summary>
/// Not browsable and hidden from serialization, so it is set only from code; it is read through
/// obj.bt() and written through obj.av().
/// </summary>
[Category("Vendor")]
[DefaultValue("")]
[Description("The Id of the next message to be sent to QuickBooks.")]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBRequestId {
      get{ return core.j2cs.ibq42d.a(obj.bt()); }
      set{
        try {
          obj.av(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

/// <summary>
/// DefaultValue("3.0") only informs the designer; the constructor does not seed this field, so its
/// starting value is whatever obj holds.
/// </summary>
[Category("Vendor")]
[DefaultValue("3.0")]
[Description("The version of QBXML used in the outgoing message.")]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBXMLVersion {
      get{ return core.j2cs.ibq42d.a(obj.bz()); }
      set{
        try {
          obj.cu(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Request aggregate for an Update.")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string QBUpdateRequestAggregate {
      // Read-only counterpart of QBAddRequestAggregate, taken from obj.bq() and likewise never
      // serialized.
      get{ return core.j2cs.ibq42d.a(obj.bq()); }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("An alphanumerical identifier generated by the server.")]
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string RefId {
      // Read-only and hidden; no setter exists here, so only obj can change it.
      get{ return core.j2cs.ibq42d.a(obj.GetRefId()); }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("String that identifies a vendor to the IRS.")]
[Browsable(true)]
    public string TaxIdentity {
      get{ return core.j2cs.ibq42d.a(obj.GetTaxIdentity()); }
      set{
        try {
          obj.SetTaxIdentity(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Reference to terms of payment.")]
[Browsable(true)]
    public string TermsName {
      get{ return core.j2cs.ibq42d.a(obj.GetTermsName()); }
      set{
        try {
          obj.SetTermsName(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Reference to terms of payment.")]
[Browsable(true)]
    public string TermsId {
      get{ return core.j2cs.ibq42d.a(obj.GetTermsId()); }
      set{
        try {
          obj.SetTermsId(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Vendor's name.")]
[Browsable(true)]
    public string VendorName {
      get{ return core.j2cs.ibq42d.a(obj.GetVendorName()); }
      set{
        try {
          obj.SetVendorName(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Reference to the type of vendor.")]
[Browsable(true)]
    public string VendorTypeId {
      get{ return core.j2cs.ibq42d.a(obj.GetVendorTypeId()); }
      set{
        try {
          obj.SetVendorTypeId(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

[Category("Vendor")]
[DefaultValue("")]
[Description("Reference to the type of vendor.")]
[Browsable(true)]
    public string VendorTypeName {
      get{ return core.j2cs.ibq42d.a(obj.GetVendorTypeName()); }
      set{
        try {
          obj.SetVendorTypeName(core.j2cs.ibq42d.a(value));
        } catch (core.ibq42ez _ex) {
          throw new IBizQBVendorException(_ex);
        } }
    }

    /// <summary>
    /// Forwards one configuration string to obj.by and returns its string result converted back.
    /// </summary>
    public string Config(string configurationString) {
      try {
        return core.j2cs.ibq42d.a(obj.by(core.j2cs.ibq42d.a(configurationString)));
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    /// <summary>
    /// Add, Delete and Update take no arguments, so they act only on state already held in obj,
    /// which is set through the properties or by earlier calls.
    /// </summary>
    public void Add() {
      try {
        obj.dn();
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    public void Delete() {
      try {
        obj.bn();
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    /// <summary>
    /// Passes the id to obj.cv; GetByName below passes a full name to obj.cw instead.
    /// </summary>
    public void Get(string id) {
      try {
        obj.cv(core.j2cs.ibq42d.a(id));
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    /// <summary>
    /// Forwards to obj.a() with no arguments; any fields it changes are then visible through the
    /// properties above.
    /// </summary>
    public void Reset() {
      try {
        obj.a();
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    /// <summary>
    /// OpenQBConnection and CloseQBConnection forward to obj.b1() and obj.b2() with no arguments;
    /// as with every operation here, failures surface as IBizQBVendorException.
    /// </summary>
    public void OpenQBConnection() {
      try {
        obj.b1();
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    public void CloseQBConnection() {
      try {
        obj.b2();
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    /// <summary>
    /// AXMImport passes XML text into obj.an, and AXMExport returns the string from obj.a3(); both
    /// convert strings at the boundary.
    /// </summary>
    public void AXMImport(string XMLData) {
      try {
        obj.an(core.j2cs.ibq42d.a(XMLData));
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    public string AXMExport() {
      try {
        return core.j2cs.ibq42d.a(obj.a3());
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    /// <summary>
    /// Forwards to obj.bk() with no arguments and returns nothing, so any result stays inside obj.
    /// </summary>
    public void WebExport() {
      try {
        obj.bk();
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    /// <summary>
    /// Returns obj's string result for the given request id.
    /// </summary>
    public string CheckRequestStatus(string requestId) {
      try {
        return core.j2cs.ibq42d.a(obj.at(core.j2cs.ibq42d.a(requestId)));
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    /// <summary>
    /// Custom fields are read by name through obj.ao and written through obj.b, which takes the
    /// name and then the value.
    /// </summary>
    public string GetCustomField(string fieldName) {
      try {
        return core.j2cs.ibq42d.a(obj.ao(core.j2cs.ibq42d.a(fieldName)));
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    public void SetCustomField(string fieldName, string fieldValue) {
      try {
        obj.b(core.j2cs.ibq42d.a(fieldName), core.j2cs.ibq42d.a(fieldValue));
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    public void GetByName(string fullName) {
      try {
        obj.cw(core.j2cs.ibq42d.a(fullName));
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    public void Update() {
      try {
        obj.@do();
      }
      catch (core.ibq42ez _ex) {
        throw new IBizQBVendorException(_ex);
      }
    }

    /// <summary>
    /// Handler signatures for the three events; sender is always this control, since the callbacks
    /// above pass this.
    /// </summary>
    public delegate void OnErrorHandler(object sender, VendorErrorEventArgs e);
    public delegate void OnStatusHandler(object sender, VendorStatusEventArgs e);
    public delegate void OnWarningHandler(object sender, VendorWarningEventArgs e);
  }

}
