using System;
using System.ComponentModel;
using System.Web.UI;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

using nsoftware.core;
using j2cs = nsoftware.core.j2cs;
using System.ComponentModel.Design;
using System.Web;
using System.Net;

namespace nsoftware.IBizQB {
/// <summary>
/// The Customer control represents a single customer from Quickbooks.<br/>
/// <br/>
/// The Customer control, when used by itself, is able to perform <i>Get</i> requests. (More operations are available through the <B>QBFC Interface.</B>)<br/>
/// To get a Customer object you may use the <B>Get</B> or the <B>GetByName</B> methods.  If the Customer is successfully retrieved, the<br/>
/// <B>RefId</B> property will be set.  Modifications to the Customer may then be made and saved using the <B>Update</B> method.<br/>
/// <br/>
/// When using the Customer control with the <B>Q</B>BFC<B>I</B>nterface, after making changes to the object in code, the <B>QBAddRequestAggregate</B> or<br/>
/// <B>QBUpdateRequestAggregate</B> property may be accessed.  These aggregates may then be used by calling <B>QBFCManager.AddCustomerRequest</B><br/>
/// or <B>QBFCManager.ModifyCustomerRequest</B> respectively.  This pattern allows the user to add modified Customer objects to a  request set of the<br/>
/// <B>QBFCManager</B>'s <B>QBMsgSetRequest</B> and access the response of the<br/>
/// QuickBooks server through a set of response objects in the <B>QBMsgSetResponse</B> class.  For information on how to accomplish this, please<br/>
/// see the documentation for the <A HREF="Classes/QBFCManager.html">QBFCManager</A> class.<br/>
/// <br/>
/// When the Customer control, as part of the QBFC Interface, is used to Add a Customer to QuickBooks that has a <B>SalesTaxCountry</B> that the user<br/>
/// does not have sales tax activated for, the response will show that the Customer was <b>not</b> added, and the SalesTaxCountry of the response<br/>
/// Customer will be blank. <br/>
/// <br/>
/// </summary>
[DefaultEvent("OnWarning")]
[LicenseProvider(typeof(CustomerExtraValues))]
public class Customer : System.Web.UI.Control, ibq42gg {
    internal ibq42gw obj;

    static readonly object licenseManagerLock = new object();

    [EditorAttribute(typeof(AboutCustomerTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About {
        // The getter always returns an empty string and the setter ignores its value. The property
        // exists only so the designer can show the About editor.
        get {
            string s = "";
            return s;
        }
        set {
        }
    }
    License lob;


    static object GetHttpContextBase() {
        object cur = HttpContext.Current;
        return cur;
    }

    /// <summary>
    /// HttpContext.Current can throw when no web runtime is present; this wrapper turns that into
    /// null so callers only need a null check.
    /// </summary>
    static object GetHttpContext() {
        try {
            return GetHttpContextBase();
        } catch {
            return null;
        }
    }

    static bool FromLocalHostBase() {
        object httpContext = GetHttpContext();
        HttpContext vHttpContext;
        string vLocalHostAddress;
        if (httpContext != null) {
            try {
                vHttpContext = (HttpContext)httpContext;
                // Only the first resolved address is compared, so on a machine with several
                // addresses a request from one of the others is not treated as local.
                vLocalHostAddress = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString();
                if (vHttpContext.Request.UserHostAddress.Equals(vLocalHostAddress)) {
                    return true;
                }
                if (vHttpContext.Request.UserHostAddress.StartsWith("127.0.0.")) {
                    return true;
                }
            } catch (Exception) {
            }
        } 
            
        return false;
    }

    /// <summary>
    /// This wrapper guarantees a plain false result instead of an exception, so the constructor's
    /// license branch choice can never throw at this step.
    /// </summary>
    static bool FromLocalHost() {
        try {
            return FromLocalHostBase();
        } catch {
            return false;
        }
    }

    protected override void Render(System.Web.UI.HtmlTextWriter output)
    {
        // The vendor panel is written only when no HttpContext exists, which is the case at design
        // time. At run time inside a request the control renders nothing.
        if (HttpContext.Current == null) {
            output.Write(string.Format(aspxRenderTemplate, this, ID, 
                "IBiz Integrator for QuickBooks - V4 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
        }
    }
    /// <summary>
    /// The placeholders are filled as {0} = this control, {1} = its ID and {2} = the vendor line.
    /// Literal braces must not be added to the markup, because string.Format would then reject the
    /// template.
    /// </summary>
    static string aspxRenderTemplate = 
@"<table cellpadding=4 cellspacing=0 style=""font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow"">
              <tr><td nowrap><span style=""font-weight:bold"">{0}</span> - {1}</td></tr>
              <tr><td>{2}</td></tr>
            </table>";

    /// <summary>
    /// Creates a new Customer object.
    /// </summary>
    public Customer() : this(null, null) {
    }
    /// <summary>
    /// Creates a new Customer object.
    /// </summary>
    public Customer(System.ComponentModel.IContainer container) : this(container, null) {
    }

    /// <summary>
    /// Creates a new Customer object.
    /// </summary>
    public Customer(string initstr) : this(null, initstr) {
    }
    /// <summary>
    /// Creates a new Customer object.
    /// </summary>
    public Customer(IContainer container, string initstr) {
        // A null init string selects the LicenseManager paths below; any non-null value, including
        // an empty one, takes the init-string path.
        string runtimeLicense = initstr;
        if (container != null) {
            container.Add(this);
        }

        // Each field is given its starting value in a fixed order: strings to empty, numbers to 0
        // and the active flag to true. These match the DefaultValue attributes on the properties,
        // so the designer will not serialise untouched fields.
        try {
            obj = new ibq42gw(this, this);
            obj.SetAccountNumber(j2cs.ibq42d.a(""));
            obj.SetAltContactName(j2cs.ibq42d.a(""));
            obj.SetAltPhone(j2cs.ibq42d.a(""));
            obj.SetBillingAddress(j2cs.ibq42d.a(""));
            obj.SetCompanyName(j2cs.ibq42d.a(""));
            obj.SetContactName(j2cs.ibq42d.a(""));
            obj.SetCreditCardAddress(j2cs.ibq42d.a(""));
            obj.SetCreditCardExpMonth(0);
            obj.SetCreditCardExpYear(0);
            obj.SetCreditCardNumber(j2cs.ibq42d.a(""));
            obj.SetCreditCardPostalCode(j2cs.ibq42d.a(""));
            obj.SetCreditLimit(0);
            obj.SetCustomerName(j2cs.ibq42d.a(""));
            obj.SetCustomerTypeId(j2cs.ibq42d.a(""));
            obj.SetCustomerTypeName(j2cs.ibq42d.a(""));
            obj.SetEmail(j2cs.ibq42d.a(""));
            obj.SetFax(j2cs.ibq42d.a(""));
            obj.SetIsActive(true);
            obj.SetNameOnCard(j2cs.ibq42d.a(""));
            obj.SetNotes(j2cs.ibq42d.a(""));
            obj.SetParentId(j2cs.ibq42d.a(""));
            obj.SetParentName(j2cs.ibq42d.a(""));
            obj.SetPhone(j2cs.ibq42d.a(""));
            obj.cx(j2cs.ibq42d.a(""));
            obj.aw(j2cs.ibq42d.a(""));
            obj.ar(0);
            obj.SetResaleNumber(j2cs.ibq42d.a(""));
            obj.SetSalesRepName(j2cs.ibq42d.a(""));
            obj.SetSalesRepId(j2cs.ibq42d.a(""));
            obj.SetShippingAddress(j2cs.ibq42d.a(""));
            obj.SetTaxCodeId(j2cs.ibq42d.a(""));
            obj.SetTaxCodeName(j2cs.ibq42d.a(""));
            obj.SetTaxItemName(j2cs.ibq42d.a(""));
            obj.SetTaxItemId(j2cs.ibq42d.a(""));
            obj.SetTermsName(j2cs.ibq42d.a(""));
            obj.SetTermsId(j2cs.ibq42d.a(""));
        
        } catch (ibq42ez) {
        }
        
        // Under Mono no license check is made at all, and an init string passed to the constructor
        // is then ignored.
        if (System.Type.GetType("Mono.Runtime") != null) {
            // no-op
        } else if (runtimeLicense != null) {
          // An explicit init string takes priority over every LicenseManager path, so none of the
          // branches below run when one is supplied.
          ibq42ba.a(36, typeof(Customer), runtimeLicense);
        } else {
            
                // The branches are tried in order. A request from this machine skips validation, a
                // web request at run time uses the temporary context below, and every other case
                // validates the normal way.
                if (FromLocalHost()) {
                    // no-op
                } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                    // The lock on the LicenseManager type serialises this swap, so two controls
                    // built at once cannot see each other's temporary context or restore the wrong
                    // previous one.
                    lock (typeof(LicenseManager)) {
                        LicenseContext prev = LicenseManager.CurrentContext;
                        try {
                            // The current license context is replaced only for this one check, and
                            // the finally block always restores the previous context, even when
                            // validation throws.
                            LicenseManager.CurrentContext = new ibq42gc();
                            // The context is locked while validation runs and unlocked in the
                            // finally block, so it cannot be changed part way through the check;
                            // the same lock object must be passed to both calls.
                            LicenseManager.LockContext(licenseManagerLock);
                            LicenseManager.Validate(typeof(Customer), this);
                        } catch (Exception) {
                            // A failed validation here does not throw out of the constructor.
                            // Control passes to the call below with a status value that starts at
                            // zero.
                            int status = 0;
                            ibq42ba.a(36, typeof(Customer), ref status);
                        } finally {
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = prev;
                        }
                    }
                } else {
                    // Outside a web request, or in a non-runtime usage mode, validation goes
                    // through the standard LicenseManager and any exception it throws leaves the
                    // constructor. The returned License is kept so MyDispose can release it.
                    lob = LicenseManager.Validate(typeof(Customer), this);
                }
            }
    }

    /// <summary>
    /// The License is disposed and then cleared, so a second Dispose call does not release it
    /// twice. Because obj is disposed with no null check, obj must be set before Dispose is called.
    /// </summary>
    private void MyDispose() {
        if (lob != null) {
        lob.Dispose();
        lob = null;
    }
        obj.Dispose();
    }

    /// <summary>
    /// base.Dispose runs in finally, so the Control is still torn down when releasing the license
    /// or obj throws.
    /// </summary>
    public override void Dispose() {
        try {
           MyDispose();
        }
        finally {
           base.Dispose();
        }
    }

            private OnErrorHandler errorHandler;
    public delegate void OnErrorHandler(object sender, CustomerErrorEventArgs e);
    /// <summary>
    /// Fired in case of an error.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError {
        // The add and remove accessors are synchronized on the instance, so subscribing from
        // several threads cannot lose a handler. Raising the event reads the field without that
        // lock.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            errorHandler += value; 
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { 
            errorHandler -= value; 
        }
    }

            private OnStatusHandler statusHandler;
    public delegate void OnStatusHandler(object sender, CustomerStatusEventArgs e);
    /// <summary>
    /// Shows the progress of the QuickBooks connection.
    /// </summary>
    [Description("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus {
        // The accessors lock the same way as OnError.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            statusHandler += value; 
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { 
            statusHandler -= value; 
        }
    }

            private OnWarningHandler warningHandler;
    public delegate void OnWarningHandler(object sender, CustomerWarningEventArgs e);
    /// <summary>
    /// Fired when a warning occurs.
    /// </summary>
    [Description("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning {
        // The accessors lock the same way as OnError.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add {
            warningHandler += value; 
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { 
            warningHandler -= value; 
        }
    }

    /// <summary>
    /// If a handler throws, its exception is wrapped. Whether the wrapped exception is rethrown
    /// into the running operation or dropped depends on obj.ea(). With no handler attached, errors
    /// are silently ignored.
    /// </summary>
    void ibq42da.b(int errorCode, j2cs.ibq42d description) {
        if (errorHandler != null) {
            CustomerErrorEventArgs args = new CustomerErrorEventArgs();
            // The description is converted to a .NET string before the handler sees it, so
            // handlers never receive the internal string type.
            args._ErrorCode = errorCode;args._Description = j2cs.ibq42d.a(description); 
            try {
              errorHandler(this, args);
            }
            catch (Exception ex) {
                ibq42ez cbe = new ibq42ez(ex);
                if (obj.ea()) {
                    // no-op (suppressed exception);
                } else {
                    throw cbe;
                }
            }
        }
    }
    /// <summary>
    /// Status messages follow the same rule as errors: a handler exception is wrapped and rethrown
    /// unless obj.ea() says to suppress it.
    /// </summary>
    void ibq42da.a(j2cs.ibq42d message) {
        if (statusHandler != null) {
            CustomerStatusEventArgs args = new CustomerStatusEventArgs();
            args._Message = j2cs.ibq42d.a(message); 
            try {
              statusHandler(this, args);
            }
            catch (Exception ex) {
                ibq42ez cbe = new ibq42ez(ex);
                if (obj.ea()) {
                    // no-op (suppressed exception);
                } else {
                    throw cbe;
                }
            }
        }
    }
    /// <summary>
    /// Warnings are reported through a different overload of the same interface from status
    /// messages; the int parameter is what tells the two apart. Handler exceptions are treated as
    /// they are for errors.
    /// </summary>
    void ibq42da.a(int code, j2cs.ibq42d description) {
        if (warningHandler != null) {
            CustomerWarningEventArgs args = new CustomerWarningEventArgs();
            args._Code = code;args._Description = j2cs.ibq42d.a(description); 
            try {
              warningHandler(this, args);
            }
            catch (Exception ex) {
                ibq42ez cbe = new ibq42ez(ex);
                if (obj.ea()) {
                    // no-op (suppressed exception);
                } else {
                    throw cbe;
                }
            }
        }
    }
            /// <summary>
        ///  Account number for this entity.
    ///  Max Length: 99<br>
    /// Only required on <B>Add</B>
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Account number for this entity.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string AccountNumber {
            get {
                string accountNumber = j2cs.ibq42d.a(obj.GetAccountNumber());
                return accountNumber;
            }

            set {
                try {
                    // Every setter has the same shape: the value is converted to the internal
                    // string type, and any failure in obj, such as a length limit, comes back as
                    // IBizQBCustomerException.
                    obj.SetAccountNumber(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Alternate contact person for entity.
    ///  Max Length: 41
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Alternate contact person for entity.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string AltContactName {
            get {
                string altContactName = j2cs.ibq42d.a(obj.GetAltContactName());
                return altContactName;
            }

            set {
                try {
                    obj.SetAltContactName(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Alternate phone number of entity.
    ///  Max Length: 21
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Alternate phone number of entity.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string AltPhone {
            get {
                string altPhone = j2cs.ibq42d.a(obj.GetAltPhone());
                return altPhone;
            }

            set {
                try {
                    obj.SetAltPhone(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Money owed by this Customer , including sub-customers.
    /// </summary>
    /// 
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Money owed by this Customer , including sub-customers.")]
    [Browsable(true)]
        [Category("Customer")]
                            public int Balance {
            get {
                // Balance is read-only and hidden from designer serialisation, because the value
                // comes from the loaded record rather than from anything the caller sets.
                int balance = obj.GetBalance();
                return balance;
            }
        }
            /// <summary>
        ///  Billing address for customer.
    ///  Max Length: 161
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Billing address for customer.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string BillingAddress {
            get {
                string billingAddress = j2cs.ibq42d.a(obj.GetBillingAddress());
                return billingAddress;
            }

            set {
                try {
                    obj.SetBillingAddress(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Company name of customer or vendor.
    ///  Max Length: 41
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Company name of customer or vendor.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string CompanyName {
            get {
                string companyName = j2cs.ibq42d.a(obj.GetCompanyName());
                return companyName;
            }

            set {
                try {
                    obj.SetCompanyName(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Contact person for a customer or vendor.
    ///  Max Length: 41
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Contact person for a customer or vendor.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string ContactName {
            get {
                string contactName = j2cs.ibq42d.a(obj.GetContactName());
                return contactName;
            }

            set {
                try {
                    obj.SetContactName(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  The address associated with the address for this credit card.
    ///  Max Length: 41
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("The address associated with the address for this credit card.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string CreditCardAddress {
            get {
                string creditCardAddress = j2cs.ibq42d.a(obj.GetCreditCardAddress());
                return creditCardAddress;
            }

            set {
                try {
                    obj.SetCreditCardAddress(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  The month when the credit card expires.
    ///  Min Value: 1<br>
    /// Max Value: 12<br>
    /// </summary>
    /// 
    [DefaultValue(0)]
    [Description("The month when the credit card expires.")]
    [Browsable(true)]
        [Category("Customer")]
                            public int CreditCardExpMonth {
            get {
                int creditCardExpMonth = obj.GetCreditCardExpMonth();
                return creditCardExpMonth;
            }

            set {
                try {
                    // The value goes to obj unchanged; the 1 to 12 range in the summary is not
                    // checked in this wrapper.
                    obj.SetCreditCardExpMonth(value);
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  The year when the credit card expires.
    ///  Min Value: 1900<br>
    /// Max Value: 2100<br>
    /// </summary>
    /// 
    [DefaultValue(0)]
    [Description("The year when the credit card expires.")]
    [Browsable(true)]
        [Category("Customer")]
                            public int CreditCardExpYear {
            get {
                int creditCardExpYear = obj.GetCreditCardExpYear();
                return creditCardExpYear;
            }

            set {
                try {
                    // The 1900 to 2100 range in the summary is not checked in this wrapper.
                    obj.SetCreditCardExpYear(value);
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  The credit card number on file for this customer.
    ///  Max Length: 25
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("The credit card number on file for this customer.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string CreditCardNumber {
            get {
                string creditCardNumber = j2cs.ibq42d.a(obj.GetCreditCardNumber());
                return creditCardNumber;
            }

            set {
                try {
                    obj.SetCreditCardNumber(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  The postal code associated with the address for this credit card.
    ///  Max Length: 13
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("The postal code associated with the address for this credit card.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string CreditCardPostalCode {
            get {
                string creditCardPostalCode = j2cs.ibq42d.a(obj.GetCreditCardPostalCode());
                return creditCardPostalCode;
            }

            set {
                try {
                    obj.SetCreditCardPostalCode(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Credit limit for this entity.
    /// </summary>
    /// 
    [DefaultValue(0)]
    [Description("Credit limit for this entity.")]
    [Browsable(true)]
        [Category("Customer")]
                            public int CreditLimit {
            get {
                int creditLimit = obj.GetCreditLimit();
                return creditLimit;
            }

            set {
                try {
                    obj.SetCreditLimit(value);
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Customer's name.
    ///  Max Length: 41
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Customer's name.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string CustomerName {
            get {
                string customerName = j2cs.ibq42d.a(obj.GetCustomerName());
                return customerName;
            }

            set {
                try {
                    obj.SetCustomerName(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Reference to type of customer.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Reference to type of customer.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string CustomerTypeId {
            get {
                string customerTypeId = j2cs.ibq42d.a(obj.GetCustomerTypeId());
                return customerTypeId;
            }

            set {
                try {
                    obj.SetCustomerTypeId(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Reference to type of customer.
    ///  Max Length: 31
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Reference to type of customer.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string CustomerTypeName {
            get {
                string customerTypeName = j2cs.ibq42d.a(obj.GetCustomerTypeName());
                return customerTypeName;
            }

            set {
                try {
                    obj.SetCustomerTypeName(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Email address of entity.
    ///  Max Length: 1023
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Email address of entity.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string Email {
            get {
                string email = j2cs.ibq42d.a(obj.GetEmail());
                return email;
            }

            set {
                try {
                    obj.SetEmail(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Fax number of entity.
    ///  Max Length: 21
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Fax number of entity.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string Fax {
            get {
                string fax = j2cs.ibq42d.a(obj.GetFax());
                return fax;
            }

            set {
                try {
                    obj.SetFax(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Whether or not entity is active.
    /// </summary>
    /// 
    [DefaultValue(true)]
    [Description("Whether or not entity is active.")]
    [Browsable(true)]
        [Category("Customer")]
                            public bool IsActive {
            get {
                bool isActive = obj.GetIsActive();
                return isActive;
            }

            set {
                try {
                    // This overload takes a bool, which keeps it apart from the int setters on obj
                    // that share the same method name.
                    obj.SetIsActive(value);
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  The name as it appears on the customer's credit card
    ///  Max Length: 41
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("The name as it appears on the customer's credit card")]
    [Browsable(true)]
        [Category("Customer")]
                            public string NameOnCard {
            get {
                string nameOnCard = j2cs.ibq42d.a(obj.GetNameOnCard());
                return nameOnCard;
            }

            set {
                try {
                    obj.SetNameOnCard(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Notes for this transaction.
    ///  Max Length: 4095
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Notes for this transaction.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string Notes {
            get {
                string notes = j2cs.ibq42d.a(obj.GetNotes());
                return notes;
            }

            set {
                try {
                    obj.SetNotes(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Reference to parent Customer .
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Reference to parent Customer .")]
    [Browsable(true)]
        [Category("Customer")]
                            public string ParentId {
            get {
                string parentId = j2cs.ibq42d.a(obj.GetParentId());
                return parentId;
            }

            set {
                try {
                    obj.SetParentId(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Reference to parent Customer .
    ///  Max Length: 41
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Reference to parent Customer .")]
    [Browsable(true)]
        [Category("Customer")]
                            public string ParentName {
            get {
                string parentName = j2cs.ibq42d.a(obj.GetParentName());
                return parentName;
            }

            set {
                try {
                    obj.SetParentName(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Phone number of entity.
    ///  Max Length: 21
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Phone number of entity.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string Phone {
            get {
                string phone = j2cs.ibq42d.a(obj.GetPhone());
                return phone;
            }

            set {
                try {
                    obj.SetPhone(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Request aggregate for an Add.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Request aggregate for an Add.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
        [Category("Customer")]
                            public string QBAddRequestAggregate {
            get {
                // Read-only. The aggregate is built from the current field values each time it is
                // read, for use with the manager's add request.
                string qBAddRequestAggregate = j2cs.ibq42d.a(obj.bh());
                return qBAddRequestAggregate;
            }
        }
            /// <summary>
        ///  The last XML response aggregate received from QuickBooks.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("The last XML response aggregate received from QuickBooks.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string QBResponseAggregate {
            get {
                string qBResponseAggregate = j2cs.ibq42d.a(obj.bm());
                return qBResponseAggregate;
            }

            set {
                try {
                    obj.cx(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  An aggregate consisting of various QuickBooks connection properties.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("An aggregate consisting of various QuickBooks connection properties.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string QBConnectionString {
            get {
                string qBConnectionString = j2cs.ibq42d.a(obj.bw());
                return qBConnectionString;
            }

            set {
                try {
                    obj.aw(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  The file currently open in QuickBooks.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("The file currently open in QuickBooks.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Customer")]
                            public string QBOpenCompanyFile {
            get {
                string qBOpenCompanyFile = j2cs.ibq42d.a(obj.bv());
                return qBOpenCompanyFile;
            }

        }
            /// <summary>
        ///  The mode of connection to QuickBooks.
    ///  Possible Values:<br>
    ///  	0 - (qbcmNotConnected - Default)<br>
    ///	1 - (qbcmUserAppCancel)<br>
    ///	2 - (qbcmMultiUserApp)<br>
    ///	3 - (qbcmMultiUserOnlyApp)<br>
    ///
    /// </summary>
    /// 
    [DefaultValue(0)]
    [Description("The mode of connection to QuickBooks.")]
    [Browsable(true)]
        [Category("Customer")]
                            public CustomerQBConnectionModes QBConnectionMode {
            get {
                // The stored int is cast straight to the enum with no range check, so a value
                // outside 0 to 3 comes back as an unnamed enum value.
                CustomerQBConnectionModes qBConnectionMode = (CustomerQBConnectionModes)obj.b5();
                return qBConnectionMode;
            }

            set {
                try {
                    // The enum is stored as its int value, so the numbering in the summary above
                    // must stay in step with the enum declaration.
                    obj.ar((int)value);
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  The Id of the next message to be sent to QuickBooks.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("The Id of the next message to be sent to QuickBooks.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
        [Category("Customer")]
                            public string QBRequestId {
            get {
                string qBRequestId = j2cs.ibq42d.a(obj.bt());
                return qBRequestId;
            }

            set {
                try {
                    obj.av(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  The version of QBXML used in the outgoing message.
    /// </summary>
    /// 
    [DefaultValue("3.0")]
    [Description("The version of QBXML used in the outgoing message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
        [Category("Customer")]
                            public string QBXMLVersion {
            get {
                string qBXMLVersion = j2cs.ibq42d.a(obj.bz());
                return qBXMLVersion;
            }

            set {
                try {
                    obj.cu(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Request aggregate for an Update.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Request aggregate for an Update.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
        [Category("Customer")]
                            public string QBUpdateRequestAggregate {
            get {
                // Read-only. This is the update counterpart of QBAddRequestAggregate and is used
                // with the modify request.
                string qBUpdateRequestAggregate = j2cs.ibq42d.a(obj.bq());
                return qBUpdateRequestAggregate;
            }
        }
            /// <summary>
        ///  An alphanumerical identifier generated by the server.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("An alphanumerical identifier generated by the server.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
        [Category("Customer")]
                            public string RefId {
            get {
                // RefId has no setter here; it is filled by a successful Get, GetByName or Add.
                string refId = j2cs.ibq42d.a(obj.GetRefId());
                return refId;
            }
        }
            /// <summary>
        ///  Resale number.
    ///  Max Length: 15
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Resale number.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string ResaleNumber {
            get {
                string resaleNumber = j2cs.ibq42d.a(obj.GetResaleNumber());
                return resaleNumber;
            }

            set {
                try {
                    obj.SetResaleNumber(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Reference to (initials of) sales rep.
    ///  Max Length: 31
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Reference to (initials of) sales rep.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string SalesRepName {
            get {
                string salesRepName = j2cs.ibq42d.a(obj.GetSalesRepName());
                return salesRepName;
            }

            set {
                try {
                    obj.SetSalesRepName(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Reference to (initials of) sales rep.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Reference to (initials of) sales rep.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string SalesRepId {
            get {
                string salesRepId = j2cs.ibq42d.a(obj.GetSalesRepId());
                return salesRepId;
            }

            set {
                try {
                    obj.SetSalesRepId(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Shipping address for customer.
    ///  Max Length: 161
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Shipping address for customer.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string ShippingAddress {
            get {
                string shippingAddress = j2cs.ibq42d.a(obj.GetShippingAddress());
                return shippingAddress;
            }

            set {
                try {
                    obj.SetShippingAddress(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Whether or not transactions with customer are taxable.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Whether or not transactions with customer are taxable.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string TaxCodeId {
            get {
                string taxCodeId = j2cs.ibq42d.a(obj.GetTaxCodeId());
                return taxCodeId;
            }

            set {
                try {
                    obj.SetTaxCodeId(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Whether or not transactions with customer are taxable.
    ///  Max Length: 3
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Whether or not transactions with customer are taxable.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string TaxCodeName {
            get {
                string taxCodeName = j2cs.ibq42d.a(obj.GetTaxCodeName());
                return taxCodeName;
            }

            set {
                try {
                    obj.SetTaxCodeName(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Reference to detailed taxation information.
    ///  Max Length: 31
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Reference to detailed taxation information.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string TaxItemName {
            get {
                string taxItemName = j2cs.ibq42d.a(obj.GetTaxItemName());
                return taxItemName;
            }

            set {
                try {
                    obj.SetTaxItemName(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Reference to detailed taxation information.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Reference to detailed taxation information.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string TaxItemId {
            get {
                string taxItemId = j2cs.ibq42d.a(obj.GetTaxItemId());
                return taxItemId;
            }

            set {
                try {
                    obj.SetTaxItemId(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Reference to terms of payment.
    ///  Max Length: 31
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Reference to terms of payment.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string TermsName {
            get {
                string termsName = j2cs.ibq42d.a(obj.GetTermsName());
                return termsName;
            }

            set {
                try {
                    obj.SetTermsName(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }
            /// <summary>
        ///  Reference to terms of payment.
    /// </summary>
    /// 
    [DefaultValue("")]
    [Description("Reference to terms of payment.")]
    [Browsable(true)]
        [Category("Customer")]
                            public string TermsId {
            get {
                string termsId = j2cs.ibq42d.a(obj.GetTermsId());
                return termsId;
            }

            set {
                try {
                    obj.SetTermsId(j2cs.ibq42d.a(value));
                }
                catch (ibq42ez e) {
                    throw new IBizQBCustomerException(e);
                }
            }
        }

    /// <summary>Sets or retrieves a configuration setting.</summary>
    /// <remarks>
    /// Setting and retrieving configuration settings is done via string commands. For syntax and a list of available commands, please see the help file for Config.
    /// </remarks>
    public string Config(string configurationString) {
        try {
            // The setting string is passed through in both directions; its syntax is interpreted
            // only by obj.
            return j2cs.ibq42d.a(obj.by(j2cs.ibq42d.a(configurationString)));
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Adds this customer to the QuickBooks database.
    /// </summary><remarks>
///  After a successful <B>Add</B> operation, <B>RefId</B> will be set to point to this Customer . Subsequent operations on this customer
/// may use the <B>Get</B> method.<br/>
/// <br/>
/// Note that an <B>EditSequence</B> will not be produced on an <B>Add</B>, so the order of events to add and then update a Customer  looks like (no errors checking done):<br/>
/// <br/>
/// <i>Ibiz-&gt;Method(optionalParameters); // set other Customer  properties/parameters before Add</i><br/>
/// <br/>
/// Customer .QBConnectionMode = 2;   //set connection mode to multi user application<br/>
/// <br/>
/// Customer .Add(); //get RefId<br/>
/// <br/>
/// *Ibiz-&gt;Method(otherOptionalParameters); // set other Customer  properties/parameters before update<br/>
/// <br/>
/// Customer .Update();<br/>
/// <br/>
/// </remarks>
    public void Add() {
        try {
            // No EditSequence is produced on Add, so updating a record that was just added follows
            // the Add-then-Update sequence shown in the remarks.
            obj.dn();
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Deletes this Customer  from the QuickBooks database.
    /// </summary><remarks>
///  Please note: Deleting customers is not currently supported when used via the QBFCInterface. Use the Web interface to delete customers.
/// </remarks>
    public void Delete() {
        try {
            // The remarks say deletion is not supported through the QBFC interface.
            obj.bn();
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Get a customer of this name from the QuickBooks database.
    /// </summary><remarks>
///  <i>id</i> corresponds to the RefId property of the Customer .<br/>
/// <br/>
/// If this operation is successful the Customer  control will be populated with the matching Customer .<br/>
/// <br/>
/// The <B>RefId</B> property may be modified to point to another Customer  object.<br/>
/// </remarks>
    public void Get(string id) {
        try {
            // The id is passed through unchanged; what happens on a null or empty id is decided by
            // obj.cv.
            obj.cv(j2cs.ibq42d.a(id));
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
    /// <summary>
        ///  Reset all attributes to their defaults.
    /// </summary>
    public void Reset() {
        try {
            // This restores field defaults through obj; the constructor sets its starting values
            // separately and does not call this.
            obj.a();
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Opens the connection to QuickBooks using the previously specified connection mode.
    /// </summary><remarks>
///  It is important that the user calls this method if the Customer  control will be used outside or within the QBFC Interface,<br/>
/// as opposed to soley with the QBFCManager.
/// </remarks>
    public void OpenQBConnection() {
        try {
            obj.b1();
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Closes the connection to QuickBooks.
    /// </summary><remarks>
///  It is important that the user calls this method if the Customer  control will be used outside or within the QBFC Interface,<br/>
/// as opposed to soley with the QBFCManager.<br/>
/// <br/>
/// NOTE: This method will not work properly if the connection was opened using OpenQBConnection(). It should<br/>
/// only be called if the connection was opened using Get(), Update(), Add() or Delete()
/// </remarks>
    public void CloseQBConnection() {
        try {
            // The remarks say this close applies only to connections opened by Get, Update, Add or
            // Delete, not to one opened by OpenQBConnection.
            obj.b2();
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Imports a QuickBooks XML customer structure into the html control.
    /// </summary><remarks>
///  This method takes a QBXML Customer  structure and completely loads it into the html control.
/// </remarks>
    public void AXMImport(string XMLData) {
        try {
            // The XML replaces the control's loaded customer data completely rather than merging
            // with it.
            obj.an(j2cs.ibq42d.a(XMLData));
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Exports a QuickBooks XML customer structure containing all of the html control's customer information.
    /// </summary><remarks>
///  This method takes all the information loaded into the html control and exports it into a QBXML Customer  structure.
/// </remarks>
    public string AXMExport() {
        try {
            return j2cs.ibq42d.a(obj.a3());
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Exports a QuickBooks XML customer structure containing all of the html control's customer information and sends this message directly to QuickBooks.
    /// </summary><remarks>
///  This method takes all the information loaded into the html control and exports it into a QBXML Customer  structure. It then sends this<br/>
/// structure to QuickBooks via the QBFC authentication process and establishes synchronous communication with the QuickBooks. Any errors that occur<br/>
/// during this exchange are fired in the OnError event.
/// </remarks>
    public void WebExport() {
        try {
            // Errors during this exchange are reported through OnError; whether they also throw
            // depends on the handler and on obj.ea().
            obj.bk();
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Is used to check the status of a QuickBooks request.
    /// </summary><remarks>
///  This method allows the user to check QuickBooks for the status of a request. When a Customer  request is successfully sent to QuickBooks and a<br/>
/// response is received, a numeric status code is loaded into the appropriate iterator.  If there was a problem with the request, eg. a required<br/>
/// field was not completed, the status code loaded into the iterator will be non-zero and there will be status text available to describe the error.<br/>
/// The StatusCode can be read by accessing the StatusCode element within your Customer  element.<br/>
/// <br/>
/// Confirmation that a Customer  was updated or added can also be seen by accessing the Customer  element within your request iterator and<br/>
/// checking for the current Customer 's corresponding element (such as the Customer 's Id Key element).  These elements will be empty if the Customer  was not<br/>
/// updated or added.<br/>
/// </remarks>
    public string CheckRequestStatus(string requestId) {
        try {
            return j2cs.ibq42d.a(obj.at(j2cs.ibq42d.a(requestId)));
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Returns the value of a custom field named FieldName of type Customer .
    /// </summary><remarks>
///  This method is most often to be used with Custom fields. If you would like define a custom field for a Customer  ( the lead source of a<br/>
/// customer, for instance) then you may use this method to retrieve the value of the custom field (assuming that the value is not<br/>
/// a string).<br/>
/// </remarks>
    public string GetCustomField(string fieldName) {
        try {
            return j2cs.ibq42d.a(obj.ao(j2cs.ibq42d.a(fieldName)));
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Sets the value of a custom field named FieldName of type Customer .
    /// </summary><remarks>
///  This method is most often to be used with Custom fields. If you would like define a custom field for a Customer  ( the lead source of a<br/>
/// customer, for instance) then you may use this method to set the value of the custom field (assuming that the value is not<br/>
/// a string).<br/>
/// </remarks>
    public void SetCustomField(string fieldName, string fieldValue) {
        try {
            // Both the name and the value are sent as strings; the remarks describe use for custom
            // fields whose values are not strings.
            obj.b(j2cs.ibq42d.a(fieldName), j2cs.ibq42d.a(fieldValue));
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
    /// <summary>
        ///  Retrieve a Customer  from the QuickBooks database by its Name.
    /// </summary><remarks>
///  <i>fullName</i> corresponds to the FullName property of the Customer .<br/>
/// <br/>
/// If this operation is successful the Customer  control will be populated with the matching Customer .<br/>
/// <br/>
/// The <B>RefId</B> property may be modified to point to another Customer  object.<br/>
/// </remarks>
    public void GetByName(string fullName) {
        try {
            // The lookup is by full name rather than by RefId; on success the control is filled
            // from the record that matches.
            obj.cw(j2cs.ibq42d.a(fullName));
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
            /// <summary>
        ///  Update this Customer  in the QuickBooks database.
    /// </summary><remarks>
///  On any attempt to update QuickBooks with a modified object, please make sure that you have a current copy of the object.  Otherwise you <br/>
/// may receive an <B>EditSequence</B> Mismatch error. A good rule of thumb is to always immediately use <B>Get</B> right before using <B>Update</B>.<br/>
/// <br/>
/// If <B>RefId</B> is modified, a new object will be retrieved after update. The <B>EditSequence</B> for the previous object will still<br/>
/// be valid. (ie. the changes made will be reflected in the object pointed to by <B>RefId</B>).<br/>
/// </remarks>
    public void Update() {
        try {
            // Any failure is reported as IBizQBCustomerException. The remarks recommend calling
            // Get just before Update, so that a stale EditSequence does not cause a mismatch.
            obj.@do();
        }
        catch (ibq42ez e) {
            throw new IBizQBCustomerException(e);
        }
    }
}
}
