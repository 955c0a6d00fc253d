namespace nsoftware.IBizQB {
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Reflection;
	using System.Threading;
	using System.Runtime.CompilerServices;
	using nsoftware.core;
	using nsoftware.core.j2cs;
	using System.Runtime.InteropServices;

	/// <summary>
	///    The Account class is used to represent a QuickBooks Account item.
	/// </summary>
	/// <remarks>
	///    QuickBooks Account items are used to categorize amounts within a company file.  They may be
	///    associated with other QuickBooks entities to provide financial analysis data.  The Account
	///    class relieves the developer from having to know the XML-based QBXML language required to
	///    build QBXML 'account' entities.
	///    <para>QuickBooks users typically use account items to categorize income and expense data
	///    (i.e. 'cost of goods sold', or 'rent revenue')</para>
	/// </remarks>
  [DefaultEvent("OnWarning")]
  [LicenseProvider(typeof(AccountExtraValues))]
	public class Account : System.Web.UI.Control, IControlHost {
    internal AccountEngine obj;
    private License lob = null;

    public delegate void OnErrorHandler(object sender, AccountErrorEventArgs e);
    public delegate void OnStatusHandler(object sender, AccountStatusEventArgs e);
    public delegate void OnWarningHandler(object sender, AccountWarningEventArgs e);
    private OnErrorHandler errorHandlers;
    private OnStatusHandler statusHandlers;
    private OnWarningHandler warningHandlers;

    private static readonly object licenseManagerLock = new object();

    private static string aspxRenderTemplate = "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n              <tr><td>{2}</td></tr>\r\n            </table>";

    private static object GetHttpContextBase()  {
      object ctx = HttpContext.Current;
      return ctx;
    }
    
    /// <summary>
    /// Reading HttpContext.Current is isolated here so that any exception becomes null, meaning
    /// "not in a web request".
    /// </summary>
    private static object GetHttpContext() {
      try {
        return GetHttpContextBase();
      }  catch (Exception) {
      }

      return null;
    }

    private static bool FromLocalHostBase() {
      object _Ctx = GetHttpContext();
      if (_Ctx != null) {
        try {
          HttpContext Ctx = (HttpContext)_Ctx;
          // A request counts as local only if its address equals the first address resolved for
          // this host name, or starts with "127.0.0.". An IPv6 loopback address matches neither
          // test.
          string AllowedIP = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
          if (Ctx.Request.UserHostAddress.Equals(AllowedIP)) {
            return true;
          } else if (Ctx.Request.UserHostAddress.StartsWith("127.0.0.")) {
            return true;
          }
        } catch (System.Exception) {
        }
      }//_Ctx != null

      return false;
    }

    /// <summary>
    /// A second catch-all, so the license decision in the constructor never sees an exception from
    /// the local-host test and defaults to "not local".
    /// </summary>
    private static bool FromLocalHost() {
      try {
        return FromLocalHostBase();
      } 
      catch {
      }
    
      return false;
    }

    /// <summary>
    ///    Creates a new instance of Account.
    /// </summary>
		public Account() : this(null, null) {}
  
    /// <summary>
    ///    Creates a new instance of Account.
    /// </summary>
		/// <param name="container">The IContainer where this component will be placed.</param>
		public Account(System.ComponentModel.IContainer container) : this(container, null) {}

    /// <summary>
    ///    Creates a new instance of Account.
    /// </summary>
  /// <param name="initstr">Initialization data passed by the licensing system. Do not use.</param>
    public Account(String initstr) : this(null, initstr) {}
    
    /// <summary>
    ///    Creates a new instance of Account.
    /// </summary>
    /// <param name="container">The IContainer where this component will be placed.</param>
    /// <param name="initstr">Initialization data passed by the licensing system. Do not use.</param>
    public Account(System.ComponentModel.IContainer container, String initstr) {
      String runtimeidentity = initstr;

      // Adding to the container first means the container disposes this control along with its
      // other components.
      if (container != null) container.Add(this);
  
      // Defaults are pushed into the engine so they match the DefaultValue attributes below: empty
      // strings, type 0, IsActive true, balance 0 and mode 0. If one changes, its attribute must
      // change with it, or the designer will serialize the property. A CoreException here is
      // swallowed, and construction goes on to the license check.
      try {
        obj = new AccountEngine(this, this);
        obj.SetAccountName(JString.Wrap(""));
        obj.SetAccountNumber(JString.Wrap(""));
        obj.SetAccountType(0);
        obj.SetBankNumber(JString.Wrap(""));
        obj.SetDescription(JString.Wrap(""));
        obj.SetIsActive(true);
        obj.SetOpeningBalance(0);
        obj.SetOpeningBalanceDate(JString.Wrap(""));
        obj.SetParentId(JString.Wrap(""));
        obj.SetParentName(JString.Wrap(""));
        obj.SetQBResponseAggregate(JString.Wrap(""));
        obj.SetQBConnectionString(JString.Wrap(""));
        obj.SetQBConnectionMode(0);
      }
			catch (CoreException) { }

      // check for .NET environment
      if (Type.GetType("Mono.Runtime") == null) {
        // load key - try running time
        if (runtimeidentity != null) {
          // When the licensing system supplies an initialization string, it is used as the runtime
          // license, and LicenseManager is not consulted.
          LicenseHelper.SetRuntimeLicense(74, typeof(Account), runtimeidentity);
        } else if (!FromLocalHost()) {

          // Inside a web request at run time, the license check runs under a temporary
          // LockedLicenseContext. The monitor on typeof(LicenseManager) lets only one constructor
          // in the process swap the process-wide CurrentContext at a time, so concurrent requests
          // never validate against each other's context.
          if (GetHttpContext() != null && 
              LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {

            Type typ = typeof(LicenseManager);
            Monitor.Enter(typ);
            try {
              LicenseContext saveLicenseContext = LicenseManager.CurrentContext;
              try {
                LicenseManager.CurrentContext= new LockedLicenseContext();
                // Locking with a private static key stops other code from replacing CurrentContext
                // while Validate runs. Only the holder of licenseManagerLock can unlock it.
                LicenseManager.LockContext(licenseManagerLock);
                LicenseManager.Validate(typeof(Account), this);
              }
              catch (Exception) {
                // A failed Validate does not reach the caller here, so construction still
                // completes. On this path lob stays null, and MyDispose has no license to release.
                int lastError = 0;
                LicenseHelper.GetLicenseKey(74, typeof(Account), ref lastError);
              }
              finally {
                // The unlock must come before the restore, because LicenseManager refuses to
                // change CurrentContext while the context is locked. Doing both in finally
                // restores the caller's context even when Validate throws.
                LicenseManager.UnlockContext(licenseManagerLock);
                LicenseManager.CurrentContext= saveLicenseContext;
              }
            }
            finally {
              Monitor.Exit(typ);
            }
          }
          else {
            // Outside a web request, or at design time, Validate throws LicenseException to the
            // caller when no license is granted. The license it returns is kept so MyDispose can
            // release it.
            this.lob = LicenseManager.Validate(typeof(Account), this);
          }
        } // end of if (runtimeidentity == null) {
      } // end of if (Type.GetType("Mono.Runtime") == null) {

    }


    /// <summary>
    /// The license is released before the engine. It is then cleared so a second dispose does not
    /// release it again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }

      obj.Dispose();      
    }

    /// <summary>
    ///    Dispose is implicitly called at the end of a using statement.
    /// </summary>    
    public override void Dispose() {
      // base.Dispose runs in finally, so the control is still torn down if releasing the license
      // or the engine throws.
      try {
        MyDispose();
      } finally {        
        base.Dispose();
      }
    }

    /// <summary>
    /// The banner is written only when there is no HTTP context, which is the design surface. In a
    /// live page this control renders no markup.
    /// </summary>
    protected override void Render(HtmlTextWriter output) {
      if (HttpContext.Current == null) {
        // Placeholders: {0} is this control's ToString, {1} its ID and {2} the trailing text.
        output.Write(String.Format(aspxRenderTemplate, this, ID, 
          "IBiz Integrator for QuickBooks - V4 from Component Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."
        ));
      }
    }

    /// <summary>
    ///    Shows the about box of the component at design time.
    /// </summary>
    [Editor(typeof(AboutAccountTypeEditor), typeof(UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public String About {
      // The value is always empty and any assigned value is dropped. The property exists only so
      // the property grid can open the about editor.
      get {
        String val = "";
        return val;
      }
      set {
      }
    }

  
    /// <summary>
    ///    Information about errors during data delivery.
    /// </summary>
    /// <remarks>
    ///    All the possible error codes can be found in the Error Handling topic.
    /// </remarks>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError {
    // Synchronized add and remove lock on this instance, so concurrent subscriptions cannot lose a
    // handler in the multicast combine.
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { errorHandlers += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { errorHandlers -= value; }
  }

    /// <summary>
    ///    Shows the progress of the QuickBooks connection.
    /// </summary>
    /// <remarks>
    ///    The Message event is fired to indicate the start and end of a transaction with QuickBooks.
    ///</remarks>
  [Description("Shows the progress of the QuickBooks connection.")]
  public event OnStatusHandler OnStatus {
    [MethodImpl(MethodImplOptions.Synchronized)]
    add { statusHandlers += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
    remove { statusHandlers -= value; }
  }

    /// <summary>
    /// Fired when a warning occurs.
    /// </summary>
    /// <remarks>
    /// The Warning event is fired if there are warning messages generated when using the component.
    /// Information will be included with the JavaScript consisting of a Code and Description parameter,
    /// describing the warning in terms of its number as well as a descriptive text field.
    /// </remarks>
    [Description("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning {
    [MethodImpl(MethodImplOptions.Synchronized)]
      add { warningHandlers += value; }
    [MethodImpl(MethodImplOptions.Synchronized)]
      remove { warningHandlers -= value; }
    }

    
    // OnError delegate.
    void IEventSink.fireError(int errorCode, JString description) {
      // With no subscribers, the event is dropped. A handler's exception stops the remaining
      // handlers in the chain. It is rethrown as a CoreException into the engine unless the engine
      // ignores event errors, in which case it is swallowed.
      if (errorHandlers != null) {
        AccountErrorEventArgs e = new AccountErrorEventArgs();
        e._ErrorCode = errorCode;
        e._Description = JString.Unwrap(description);
        try {
          this.errorHandlers(this, e);
        }
        catch (Exception e2) {
          if (!obj.IgnoresEventErrors()) throw new CoreException(e2);
        }
      }
    }    
    // OnStatus delegate.
    void IEventSink.fireMessage(JString message) {
      if (statusHandlers != null) {
        AccountStatusEventArgs e = new AccountStatusEventArgs();
        e._Message = JString.Unwrap(message);
        try {
          this.statusHandlers(this, e);
        }
        catch (Exception e2) {
          // Same rule as errors: a handler's exception reaches the engine only when event errors
          // are not ignored.
          if (!obj.IgnoresEventErrors()) throw new CoreException(e2);
        }
      }
    }    
    // OnWarning delegate.
    void IEventSink.fireWarning(int code, JString description) {
      if (warningHandlers != null) {
        AccountWarningEventArgs e = new AccountWarningEventArgs();
        e._Code = code;
        e._Description = JString.Unwrap(description);
        try {
          this.warningHandlers(this, e);
        }
        catch (Exception e2) {
          // Same rule as errors: a handler's exception reaches the engine only when event errors
          // are not ignored.
          if (!obj.IgnoresEventErrors()) throw new CoreException(e2);
        }
      }
    }  

    /// <summary>
    ///    Account's name.
    /// </summary>
    /// <remarks>
    ///    The maximum length for this field is 31 characters.
    /// </remarks>
    [Description("Account's name.")]
    [Category("Account")]
    [DefaultValue("")]
		[Browsable(true)]
    public String AccountName {
      get {
        String val;
        val = JString.Unwrap(obj.GetAccountName());
        return val;
      }
      // Every setter and method converts the engine's CoreException into IBizQBAccountException,
      // so callers only see the component's own exception type.
      set {
        try {
          obj.SetAccountName(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    Account number for this account.
    /// </summary>
    [Description("Account number for this account.")]
    [Browsable(true)]
    [Category("Account")]
    [DefaultValue("")]
    public String AccountNumber {
      get {
        String val;
        val = JString.Unwrap(obj.GetAccountNumber());
        return val;
      }
      set {
        try {
          obj.SetAccountNumber(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    The type of account.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The current recognized values are:
    /// </para>
    /// <table>
    ///    0 acatBank .......... General Bank Account
    ///    1 acatCash .......... General Cash Account
    ///    2 acatOtherBank ..... Other Bank Account
    ///    3 acatOtherCurrAsset. Other Current Asset Account
    ///    4 acatFixedAsset .... Fixed Asset Account
    ///    5 acatOtherAsset .... Other Asset Account
    ///    6 acatContEquip ..... Contra Asset Account
    ///    7 acatAccountsPayable Accounts Payable Account
    ///    8 acatCreditCard .... Credit Card Account
    ///    9 acatOtherCurrLiab.. Other Current Liability Account
    ///    10 acatLongTermLiab.. Long Term Liability Account
    ///    11 acatEquity ....... Equity Account
    ///    12 acatIncome ....... Income Account
    ///    13 acatCostOfGoodsSold Cost of Goods Sold
    ///    14 acatExpense ...... Expense Account
    ///    15 acatOtherIncome .. Other Income Account
    ///    16 acatOtherExpense.. Other Expense Account
    ///    17 acatNonPosting ... No posting to this account.
    /// </table>
    /// </remarks>
    [Category("Account")]
    [Description("The type of account.")]
		[DefaultValue(0)]
		[Browsable(true)]
    public AccountAccountTypes AccountType {
      get {
        AccountAccountTypes val;
        // The cast does not check the range, so an engine value outside the listed 0 to 17 comes
        // back as an unnamed enum value.
        val = (AccountAccountTypes)obj.GetAccountType();
        return val;
      }
      set {
        try {
          // The enum goes to the engine as its underlying int. Any range check happens there, and
          // a rejection surfaces as IBizQBAccountException.
          obj.SetAccountType((int)value);
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    The balance of this account, including sub-accounts.
    /// </summary>
    [Category("Account")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [Description("The balance of this account, including sub-accounts.")]
    public int Balance {
      // This is read-only and hidden from designer serialization, since it comes from the last
      // response rather than from page markup.
      get {
        int val;
        val = obj.GetBalance();
        return val;
      }
    }

    /// <summary>
    ///    Bank account number for this account.
    /// </summary>
    [Category("Account")]
    [DefaultValue("")]
    [Description("Bank account number for this account.")]
    [Browsable(true)]
    public String BankNumber {
      get {
        String val;
        val = JString.Unwrap(obj.GetBankNumber());
        return val;
      }
      set {
        try {
          obj.SetBankNumber(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    Description for this account.
    /// </summary>
    [Description("Description for this account.")]
    [DefaultValue("")]
    [Category("Account")]
		[Browsable(true)]
    public String Description {
      get {
        String val;
        val = JString.Unwrap(obj.GetDescription());
        return val;
      }
      set {
        try {
          obj.SetDescription(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    Whether or not entity is active.
    /// </summary>
    [Category("Account")]
		[DefaultValue(true)]
		[Browsable(true)]
    [Description("Whether or not entity is active.")]
    public bool IsActive {
      get {
        bool val;
        val = obj.GetIsActive();
        return val;
      }
      set {
        try {
          obj.SetIsActive(value);
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    The opening balance of this account.
    /// </summary>
		[Browsable(true)]
    [Category("Account")]
		[DefaultValue(0)]
    [Description("The opening balance of this account.")]
    public int OpeningBalance {
      get {
        int val;
        val = obj.GetOpeningBalance();
        return val;
      }
      set {
        try {
          obj.SetOpeningBalance(value);
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    The opening balance date of this account.
    /// </summary>
    [Category("Account")]
    [DefaultValue("")]
		[Browsable(true)]
    [Description("The opening balance date of this account.")]
    public String OpeningBalanceDate {
      get {
        String val;
        val = JString.Unwrap(obj.GetOpeningBalanceDate());
        return val;
      }
      set {
        try {
          obj.SetOpeningBalanceDate(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    Reference to parent Account .
    /// </summary>
    [Description("Reference to parent Account .")]
		[Browsable(true)]
    [DefaultValue("")]
    [Category("Account")]
    public String ParentId {
      get {
        String val;
        val = JString.Unwrap(obj.GetParentId());
        return val;
      }
      set {
        try {
          obj.SetParentId(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    Reference to parent Account .
    /// </summary>
    [Description("Reference to parent Account .")]
		[Browsable(true)]
    [Category("Account")]
		[DefaultValue("")]
    public String ParentName {
      get {
        String val;
        val = JString.Unwrap(obj.GetParentName());
        return val;
      }
      set {
        try {
          obj.SetParentName(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    Request aggregate for an Add.
    /// </summary>    
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [Category("Account")]
    [DefaultValue("")]
    [Description("Request aggregate for an Add.")]
    public String QBAddRequestAggregate {
      get {
        String val;
        val = JString.Unwrap(obj.GetQBAddRequestAggregate());
        return val;
      }
    }

    /// <summary>
    ///    The last XML response aggregate received from QuickBooks.
    /// </summary>
    [Description("The last XML response aggregate received from QuickBooks.")]
		[Browsable(true)]
    [Category("Account")]
    [DefaultValue("")]
    public String QBResponseAggregate {
      get {
        String val;
        val = JString.Unwrap(obj.GetQBResponseAggregate());
        return val;
      }
      set {
        try {
          obj.SetQBResponseAggregate(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    An aggregate consisting of various QuickBooks connection properties.
    /// </summary>
    [Description("An aggregate consisting of various QuickBooks connection properties.")]
		[Browsable(true)]
    [Category("Account")]
    [DefaultValue("")]
    public String QBConnectionString {
      get {
        String val;
        val = JString.Unwrap(obj.GetQBConnectionString());
        return val;
      }
      set {
        try {
          obj.SetQBConnectionString(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    The file currently open in QuickBooks.
    /// </summary>
		[Browsable(false)]
    [Category("Account")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The file currently open in QuickBooks.")]
    public String QBOpenCompanyFile {
      get {
        String val;
        val = JString.Unwrap(obj.GetQBOpenCompanyFile());
        return val;
      }
    }

    /// <summary>
    ///    The mode of connection to QuickBooks.
    /// </summary>
		[Browsable(true)]
    [Category("Account")]
    [Description("The mode of connection to QuickBooks.")]
		[DefaultValue(0)]
    public AccountQBConnectionModes QBConnectionMode {
      get {
        AccountQBConnectionModes val;
        // The cast does not check the range, so an engine value outside the enum comes back
        // unnamed.
        val = (AccountQBConnectionModes)obj.GetQBConnectionMode();
        return val;
      }
      set {
        try {
          obj.SetQBConnectionMode((int)value);
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    The Id of the next message to be sent to QuickBooks.
    /// </summary>
		[Browsable(false)]
    [Category("Account")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The Id of the next message to be sent to QuickBooks.")]
    [DefaultValue("")]
    public String QBRequestId {
      get {
        String val;
        val = JString.Unwrap(obj.GetQBRequestId());
        return val;
      }
      set {
        try {
          obj.SetQBRequestId(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    The version of QBXML used in the outgoing message.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Account")]
    [Browsable(false)]
    [Description("The version of QBXML used in the outgoing message.")]
    [DefaultValue("3.0")]
    public String QBXMLVersion {
      // The designer omits this property only while the engine's starting value equals the "3.0"
      // in DefaultValue. The constructor does not set it.
      get {
        String val;
        val = JString.Unwrap(obj.GetQBXMLVersion());
        return val;
      }
      set {
        try {
          obj.SetQBXMLVersion(JString.Wrap(value));
        }
				catch (CoreException e) {
					throw new IBizQBAccountException(e);
				}
      }
    }

    /// <summary>
    ///    An alphanumerical identifier generated by the server.
    /// </summary>
    /// <remarks>
    ///    For a complete list of possible values, and their descriptions, please review Appendix A.
    ///    <para>If you have manually loaded the response XML (using the XMLData property), this property
    ///    will be supplied for you.  You should check your XML for the presence of this property.</para>
    /// </remarks>
    [Description("An alphanumerical identifier generated by the server.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("Account")]
		[Browsable(false)]
    public String RefId {
      get {
        String val;
        val = JString.Unwrap(obj.GetRefId());
        return val;
      }
    }

    /// <summary>
    ///    Applies one or more configuration options to the component.
    /// </summary>
    /// <remarks>
    ///    Configuration options can be applied in a variety of different ways.  The most common and straightforward 
    ///    will be to call the Config method with a single option/setting pair as an argument.
    ///    <para>Additionally, requests may be sent at any time to the component's Config method using a semicolon 
    ///    seperated string containing multiple option/setting pairings.  To set multiple configuration options, 
    ///    simply separate the config options by a semi-colon ';'.
    ///    For example: component.Config("MyOption1=FooBar;MyOption2=BarFoo");</para>
    ///    <para>All component configuration is persistant.  At the moment, you can query the component for persistant data in two ways.</para>
    ///    <para>The first method requires that you know the specific option you wish to query; to do this simply call Config with 
    ///    only the option name as an argument.  For example, component.Config("MyOption1") will return the value of MyOption1.  If the 
    ///    option is not currently set, then null will be returned.</para>
    ///    <para>The second method will return the current state of all persistant configuration options.  To enable this feature, 
    ///    simply call Config with no arguments.  For example: config = component.config().  In this example the config variable
    ///    will contain all known persistant data for this component in semicolon seperated format.
    ///    </para>
    /// </remarks>
		/// <param name="configurationString">A semi-colon seperated list of configuration options. If no value is specified, then the current persistant configuration of the component is returned.</param>
		/// <returns>If the configurationString contains a value that cannot be set, then an exception will be thrown.  If no value is described, then none will be specified.  If the configurationString contains only a configuration setting name (with no value) then that configuration setting will be returned.  If the configurationString contains setting/value pairs, then the update setting will return the empty string unless errors occur.  ALL timeout related options should be called seperately when using the component on a website versus within an application.</returns>
    public String Config(String configurationString) {
      try {
        return JString.Unwrap(obj.DoConfig(JString.Wrap(configurationString)));
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }
    
    /// <summary>
    ///    Adds a new QuickBooks 'account' entity to the currently open QuickBooks company file.
    /// </summary>
    /// <remarks>
    ///    This method will attempt to add a new 'account', based upon the values
    ///    specified in the various properties of the component.  
    ///    <para>The required values for a new account vary depending upon the
    ///    AccountType selected.  Review the AccountType property for more information.</para>
    /// </remarks>
    public void Add() {
      try {
        obj.DoAdd();
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Removes an existing account from QuickBooks.
    /// </summary>
    /// <remarks>
    ///    To remove an account, first load the details by calling the
    ///    GetByName or Get methods, and ensure that the actual Account returned
    ///    is the account you are interested in.  In addition, no other items in QuickBooks
    ///    can use the account or child accounts of the account.
    ///    <para>Once you are certain that the correct account has been selected, you may call
    ///    Delete to delete the Account.</para>
    /// </remarks>
    public void Delete() {
      try {
        obj.DoDelete();
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Retrieves an account from QuickBooks based upon the RefID, a unique
    ///    QuickBooks generated identifier.
    /// </summary>
    /// <remarks>
    ///    A refId is returned from many of the Query functionalities within accounting software, and this method allows for specific account retrieval using the specified refID.
    /// </remarks>
		/// <param name="id">A QuickBooks generated unique id, that identifies the account you wish to retrieve.</param>
    public void Get(String id) {
      try {
        obj.DoGet(JString.Wrap(id));
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Resets the component's properties back to the default values.
    /// </summary>
    public void Reset() {
      try {
        obj.DoReset();
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Opens a long-lived connection to QuickBooks.
    /// </summary>
    /// <remarks>
    ///    Opens a long-lived connection to QuickBooks.  While not open, the component
    ///    will automatically handle the open and close requests for each method invocation.
    ///    <para>While open, each invocation of Add, Get, etc. will share the same
    ///    connection with QuickBooks.  This allows multiple operations to be performed without
    ///    reopening the connection to QuickBooks each time one is performed.</para>
    ///    <para>If delivering the data condensed (using ExportCondensedData = true), then
    ///    INVOKE AXMExport or CloseQBConnection to send all condensed data.</para>
    /// </remarks>
    public void OpenQBConnection() {
      try {
        obj.DoOpenQBConnection();
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Closes an open connection to QuickBooks.
    /// </summary>
    /// <remarks>
    ///    This method merely closes that connection.  If the connection is not open, nothing will happen.
    ///    <para>INVOKE this routine, an AXMExport, or OpenQBConnection to send any condensed QBXML to
    ///    QuickBooks.</para>
    /// </remarks>
    public void CloseQBConnection() {
      try {
        obj.DoCloseQBConnection();
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }
    
    /// <summary>
    ///    Transfers QBXML token data to the component for processing.
    /// </summary>    
    public void AXMImport(String XMLData) {
      try {
        obj.DoAXMImport(JString.Wrap(XMLData));
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Transfers condensed QBXML data to the server and receives condensed QBXML token data in return.
    /// </summary>
    public String AXMExport() {
      try {
        return JString.Unwrap(obj.DoAXMExport());
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Provides encapsulated AXMImport, AXMExport, and CheckRequestStatus functionality.
    /// </summary>
    /// <remarks>
    ///    Provides encapsulated AXMImport, AXMExport, and CheckRequestStatus functionalities.
    ///    <para>This method will perform three separate operations:</para>
    ///    <list>
    ///      <item>First, condensed QBXML data will be sent to QuickBooks.
    ///      (if ExportCondensedData=false, this will be skipped)</item>
    ///      <item>Second, the QBXML data will be received, and loaded into memory.
    ///      This is the same as invoking AXMImport.  The QBXML data is sent to QuickBooks
    ///      by the server, and the server's incoming response is stored in this property.
    ///      All components operate on the assumption that the XMLData property is
    ///      what is being sent to and received from QuickBooks.</item>
    ///      <item>Third, the XML data requestAggregate will be inspected for readiness.
    ///      QuickBooks, in order to receive QBXML data from a third-party application, has
    ///      a requirement generally referred to as the 'pop-up window' requirement.  This
    ///      third step is the actual delivery of data to QuickBooks AFTER the 'pop-up window'
    ///      has been accepted and acknowledged.  This step waits for the data to be ready.</item>
    ///    </list> 
    /// </remarks>
    public void WebExport() {
      try {
        obj.DoWebExport();
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Checks whether a specified request has been completed by the QuickBooks server.
    /// </summary>
		/// <param name="requestId">The id of the QuickBooks data request. This value is usually supplied by IBiz QB.</param>
		/// <returns>Allows developer to determine completion status of request.  "1" if completed, "0" if not.</returns>
    public String CheckRequestStatus(String requestId) {
      try {
        return JString.Unwrap(obj.DoCheckRequestStatus(JString.Wrap(requestId)));
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Returns the value of the specified custom field.
    /// </summary>
    /// <remarks>
    ///    Represents custom fields, defined in QuickBooks' Additional Info, and returns the value.
    /// </remarks>
		/// <param name="fieldName">The name of the Custom Field, as it appears in the QuickBooks software.</param>
		/// <returns>Returns the value of the specified custom field.</returns>
    public String GetCustomField(String fieldName) {
      try {
        return JString.Unwrap(obj.DoGetCustomField(JString.Wrap(fieldName)));
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Allows setting of custom field values.
    /// </summary>
		/// <param name="fieldName">The 'friendly name' of the custom field as it appears in QuickBooks.</param>
		/// <param name="fieldValue">The value you want to specify for the custom field.</param>
    public void SetCustomField(String fieldName, String fieldValue) {
      try {
        obj.DoSetCustomField(JString.Wrap(fieldName), JString.Wrap(fieldValue));
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }

    /// <summary>
    ///    Retrieves an item from QuickBooks based upon a provided Full Name value.
    /// </summary>
    /// <remarks>
    ///    In QuickBooks, many fields that link entities together use an identifying key called the Full Name value.
    ///    This value provides an identifier to the entity, and if this entity is within another entity as a sub-entity,
    ///    multiple Full Name values to the entity must be specified, separated by ':', where each value corresponds to the
    ///    Full Name of its respective sub-entity.
    ///    <para>If an inner item with the same name already exists in the QuickBooks company file, an error will occur 
    ///    when calling this method, as QuickBooks requires the full name of the item in order to properly identify the entity.
    ///    This very easily occurs when there are sub items, or job sites in a company file, and your goal is to retrieve a customer
    ///    main account without knowing the GUID.  To go about doing this, you must specify the main account name instead of the 
    ///    complete full name.</para>
    ///    <para>i.e Regular customer's full name would be CustomerName, but using sub-items, you can have a CustomerName:SubCustomerName.
    ///    If you were to perform a GetByName request using the RefId of SubCustomerName, you would see an error appear stating that
    ///    QuickBooks expected a more specific Full Name - an easy error to resolve using this example.  Simply remove the top level
    ///    information and perform your request once again.</para>
    /// </remarks>
		/// <param name="fullName">The unique identifier used to identify the QuickBooks account.</param>
    public void GetByName(String fullName) {
      try {
        obj.DoGetByName(JString.Wrap(fullName));
      }
			catch (CoreException e) {
				throw new IBizQBAccountException(e);
			}
    }    

  }

 
 /// <exclude/> 
	internal class AccountExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {    
      int lastError = 0;
      ProductLicense l = null;
      
      // A null license makes LicenseManager.Validate throw LicenseException.
      if (context == null) 
        return l;

      if (context.UsageMode == LicenseUsageMode.Runtime) {
        // A key saved into the license context is preferred. The helper is consulted only when
        // there is none and no entry assembly exists, as under ASP.NET or an unmanaged host.
        string licensekey = context.GetSavedLicenseKey(type, null);

        if (licensekey == null && Assembly.GetEntryAssembly() == null) {
            licensekey = LicenseHelper.GetLicenseKey(74, type, ref lastError);
        }
        if (licensekey != null) {
          // The key is given a trailing "\0" terminator before it is decoded.
          l = new ProductLicense(LicenseDecoder.Decode(JString.Wrap(licensekey + "\0")));
        }

        // The result is cached even when it is null, so the helper records a missing key too.
        LicenseHelper.CacheLicense(74, type, l);
        if (l != null) {  
          return l;
        }
      }

      // load key data
      if (l == null) {
        // Failures while reading the key are ignored. A key that is found is stored in the context
        // so that GetSavedLicenseKey can return it later.
        string rkey = null;
        try {
          rkey = LicenseHelper.GetLicenseKey(74, type, ref lastError);
        }
        catch (Exception)    {}

        // key found?
        if (rkey != null) {
          // apply key data
          context.SetSavedLicenseKey(type, rkey);
        }
      }

      // This is reached whenever no key was decoded, at run time as well as design time. A
      // non-null license is returned either way, so LicenseManager.Validate does not throw on this
      // path.
      return new ProductLicense(null);
    }
  }

 
  /// <summary>
  /// Kept out of COM, since the editor is for the designer only.
  /// </summary>
  [ComVisible(false)]
 /// <exclude/> 
	public class AboutAccountTypeEditor : UITypeEditor {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      int lastError = 0;
      String licenseCache = null;

      // Off Mono, the about dialog shows the cached license information. When the helper reports a
      // nonzero error, that error's text is shown instead.
      if (Type.GetType("Mono.Runtime") == null) {
        try {
          licenseCache = LicenseHelper.GetLicenseInfo(74, null, ref lastError, ref licenseCache, false);
        } catch (Exception)  {}

        if (lastError != 0) {
          licenseCache = LicenseHelper.GetErrorText(lastError);
        }

        (new AboutDialog(licenseCache)).ShowDialog();
      } else {
        // Under Mono, no dialog is shown and a browser page is opened instead.
        System.Diagnostics.Process.Start("http://www.vendor.example/?about-BB-mono");
      }
      // An empty return keeps the About value empty, matching its getter.
      return "";
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // Modal style, which gives the property grid its ellipsis button, is offered only when
      // editing a real instance. Otherwise the base style applies.
      if (context != null && context.Instance != null) {
        return UITypeEditorEditStyle.Modal;
      }

      return base.GetEditStyle(context);
    }
  }

} //end of namespace nsoftware.IBizQB
