using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB{
  /// <summary>
  ///  The Company control displays data from QuickBooks in a web application.
  /// </summary>
  /// <remarks>
  ///  The Company control displays data from QuickBooks in a web application.  The default mode of operation is to connect to a currently open QuickBooks company file that the user or client application has open.
  ///  <para/>
  ///  When connecting to an open QuickBooks company file, the Company control will return a company error if no company file is currently open. The QBConnectionMode property can be used to allow the control to select a recently opened company file.
  ///  <para/>
  ///  When data is delivered if there is an error the Error event is fired. Handling the error event gives the opportunity to resolve any problems encountered while delivering the data. Handling the status and warning events allow the application to modify its behavior based on the progress of the transaction.
  /// </remarks>
  
 [System.ComponentModel.DefaultEvent("OnWarning")]
 [System.ComponentModel.LicenseProviderAttribute(typeof(CompanyExtraValues))]
  public class Company : System.Web.UI.Control, ibq42dh{
    /// <summary>
    /// Private lock handed to LicenseManager.LockContext, so only this class can unlock the context
    /// it installs.
    /// </summary>
    static readonly Object licenseManagerLock = new Object();
    /// <summary>
    /// Design-time placeholder markup. {0} is the control's ToString(), {1} its ID and {2} the
    /// product line.
    /// </summary>
    private static String aspxRenderTemplate = "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n" +
                                        "              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n" +
                                        "              <tr><td>{2}</td></tr>\r\n" +
                                        "            </table>";
    /// <summary>
    /// Core object that every property, event and method delegates to. It stays null if its own
    /// construction throws ibq42ez.
    /// </summary>
    internal QBCompany0 obj;
    /// <summary>
    /// Kept apart from GetHttpContext so that any failure to resolve HttpContext is raised when
    /// this method is compiled and called, inside the caller's try block.
    /// </summary>
    private static object GetHttpContextBase() {
      Object cObj = HttpContext.Current;
      return cObj;
    }

    /// <summary>
    /// Returns null outside a request and on any exception.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return GetHttpContextBase();
      } catch {
        return null;
      }
    }

    private static bool FromLocalHostBase() {

      Object vcontext = GetHttpContext();
      if (vcontext != null) {
        // Any exception here, such as a failed DNS lookup, leaves the result false.
        try {
          HttpContext context = (HttpContext)vcontext;
          // Only the first address returned for the host name is compared.
          String publicAddress = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
          
          if(context.Request.UserHostAddress.Equals(publicAddress)) return true;
          if(context.Request.UserHostAddress.StartsWith("127.0.0.")) return true;
        } catch (Exception) {}
      }

      return false;
    }

    /// <summary>
    /// Never throws. The outer catch covers failures that the inner try cannot reach.
    /// </summary>
    private static bool FromLocalHost() {
      try {
        return FromLocalHostBase();
      } catch {
        return false;
      }
    }
    /// <summary>
    /// Licence kept only from the plain Validate path so Dispose can release it. It stays null on
    /// every other path.
    /// </summary>
    private License lob = null;
    // Constructs a new control.
    /// <summary>
    ///  Creates an instance of Company.
    /// </summary>
    public Company() : this((IContainer)null, (String)null) { }
    /// <summary>
    ///  Creates an instance of Company with a container.
    /// </summary>
    public Company(IContainer container) : this(container, (String)null) {}
    /// <summary>
    ///  Creates an instance of Company with an initialization string.
    /// </summary>
    public Company(String initstr) : this((IContainer)null, initstr) {}
    /// <summary>
    ///  Creates an instance of Company with a container and an initialization string.
    /// </summary>
    public Company(IContainer container, String initstr){
      String initLicObj = initstr;
      // Joining the container first lets the container dispose the control even if a later step
      // throws.
      if (container != null) container.Add(this);
 // Defaults are an empty response aggregate, an empty connection string and connection mode 0. An
 // ibq42ez raised here is dropped, so the constructor carries on.
 try { obj = new QBCompany0(this, this);
  /* set attribute defaults */ 
  obj.setQBResponseAggregate(ibq42d.a(""));obj.setQBConnectionString(ibq42d.a(""));;
  obj.setQBConnectionMode(0);;
} catch (ibq42ez e){}
      // On Mono all licence steps are skipped.
      if (System.Type.GetType("Mono.Runtime") != null) return;
      // Order matters. An explicit init string is handled first. Otherwise a local request
      // returns, a runtime web request validates under a temporary context, and anything else
      // validates normally and keeps the licence in lob.
      if (initLicObj != null) ibq42ba.a(91, typeof(Company), initLicObj);
      else if (FromLocalHost()) return;
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // The swap of the process-wide CurrentContext is serialised on typeof(LicenseManager), and
        // the previous context is always restored in finally.
        lock (typeof(LicenseManager)) {
          LicenseContext oldLicenseContext = LicenseManager.CurrentContext;
          try {
            // The temporary context is installed and then locked for the single Validate call.
            LicenseManager.CurrentContext = new ibq42gc();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Company), this);
          }catch(Exception){
            // A failed Validate is not propagated, so the constructor still completes.
            int zeroValue = 0;
            ibq42ba.a(91, typeof(Company), ref zeroValue);
          }finally{
            // Unlock must come before restoring CurrentContext, because setting CurrentContext
            // while it is locked throws.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldLicenseContext;
          }
        }
      }else lob = LicenseManager.Validate(typeof(Company), this);
    }
    /// <summary>
    /// Releases the kept licence once and clears it, then disposes the core object.
    /// </summary>
    private void MyDispose(){
      if (lob != null){ lob.Dispose(); lob = null; }

      obj.Dispose();
    }
    /*
     * Releases the resources associated with the Company object.
     */
    public override void Dispose() {
    // The finally makes base.Dispose run even if releasing the core object throws.
    try{
      MyDispose();
    }finally{
      base.Dispose();
    }
    }

    

    //rendering:
    protected override void Render(HtmlTextWriter output){
      // The placeholder is written only without an HttpContext, as in the designer. During a
      // request the control writes nothing.
      if(HttpContext.Current==null){
        output.Write(String.Format(Company.aspxRenderTemplate, this, this.ID, "IBiz Integrator for QuickBooks - V4 from /n software - <a href='http://www.nsoftware.com/'>www.nsoftware.com</a>."));
      }
    }

    // EditorAttribute is used to cause a custom TypeEditor to show up in the property editor.
    [EditorAttribute(typeof(IBizQB.AboutCompanyTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    /// <summary>
    ///  An empty property used to display the version of the Company control.
    /// </summary>
    public string About{
       // Always empty, and assignments are ignored. The property exists to host the About editor
       // in the property grid.
       get { 
         String value = "";
         return value;
       }
      set {}
    }


    /**
     * Information about errors during data delivery.
     */

    /// <summary>Information about errors during data delivery.</summary>
    /// <remarks> Fires when information is available about errors during data delivery.</remarks>
    public delegate void OnErrorHandler(object sender, CompanyErrorEventArgs e);
    [System.ComponentModel.Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError {
      // Synchronized accessors lock on the instance, so concurrent add and remove calls do not
      // lose handlers. The same applies to OnStatus and OnWarning.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _OnError += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _OnError -= value; }
    }
    private OnErrorHandler _OnError;


    /**
     * Shows the progress of the QuickBooks connection.
     */

    /// <summary>Shows the progress of the QuickBooks connection.</summary>
    /// <remarks> Fires when this event fires, it indicates the status of the QuickBooks connection.</remarks>
    public delegate void OnStatusHandler(object sender, CompanyStatusEventArgs e);
    [System.ComponentModel.Description("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _OnStatus += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _OnStatus -= value; }
    }
    private OnStatusHandler _OnStatus;


    /**
     * Fired when a warning occurs.
     */

    /// <summary>Fired when a warning occurs.</summary>
    /// <remarks> This event is fired when a warning is generated by the Company control.</remarks>
    public delegate void OnWarningHandler(object sender, CompanyWarningEventArgs e);
    [System.ComponentModel.Description("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { _OnWarning += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { _OnWarning -= value; }
    }
    private OnWarningHandler _OnWarning;

    // These methods are called by the core object to raise the Company control's events.

    void ibq42da.b(int errorCode, ibq42d description){
      // Called by the core object and does nothing without a handler. A handler's exception is
      // wrapped in ibq42ez and rethrown into the core object, unless obj.cancelinvoked is set, in
      // which case it is dropped.
      if (_OnError!=null) {
        CompanyErrorEventArgs e = new CompanyErrorEventArgs();
   e._ErrorCode = errorCode;
   e._Description = ibq42d.a(description);
      try {
        _OnError(this, e);
      } catch (Exception ee) {
        ibq42ez ie = new ibq42ez(ee);
        if (!obj.cancelinvoked) throw ie;
      }
      }
    }

    void ibq42da.a(ibq42d message){
      if (_OnStatus!=null) {
        CompanyStatusEventArgs e = new CompanyStatusEventArgs();
   // Same rule as Event: handler exceptions propagate only while cancelinvoked is false.
   e._Message = ibq42d.a(message);
      try {
        _OnStatus(this, e);
      } catch (Exception ee) {
        ibq42ez ie = new ibq42ez(ee);
        if (!obj.cancelinvoked) throw ie;
      }
      }
    }

    void ibq42da.a(int code, ibq42d description){
      if (_OnWarning!=null) {
        CompanyWarningEventArgs e = new CompanyWarningEventArgs();
   // Same rule as Event, carrying the warning code and its text.
   e._Code = code;
   e._Description = ibq42d.a(description);
      try {
        _OnWarning(this, e);
      } catch (Exception ee) {
        ibq42ez ie = new ibq42ez(ee);
        if (!obj.cancelinvoked) throw ie;
      }
      }
    }



    /**
     * Company address.
     */
    /// <summary>Company address.</summary>
    /// <remarks>Company address.</remarks>
    [System.ComponentModel.DescriptionAttribute("Company address.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String Address {
      get{
        // Read-only. Each read converts the core object's current value, and nothing is cached in
        // the control. Hidden serialization keeps the designer from writing it to markup, which
        // matters because there is no setter.
        String value = ibq42d.a(this.obj.getAddress());
        return value;
      }
    }


    /**
     * Company name.
     */
    /// <summary>Company name.</summary>
    /// <remarks>Company name.</remarks>
    [System.ComponentModel.DescriptionAttribute("Company name.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String CompanyName {
      get{
        String value = ibq42d.a(this.obj.getCompanyName());
        return value;
      }
    }


    /**
     * The type of company.
     */
    /// <summary>The type of company.</summary>
    /// <remarks>The type of company.</remarks>
    [System.ComponentModel.DescriptionAttribute("The type of company.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String CompanyType {
      get{
        String value = ibq42d.a(this.obj.getCompanyType());
        return value;
      }
    }


    /**
     * The EIN of the company.
     */
    /// <summary>The EIN of the company.</summary>
    /// <remarks>The EIN of the company.</remarks>
    [System.ComponentModel.DescriptionAttribute("The EIN of the company.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String EIN {
      get{
        String value = ibq42d.a(this.obj.getEIN());
        return value;
      }
    }


    /**
     * Company email address.
     */
    /// <summary>Company email address.</summary>
    /// <remarks>Company email address.</remarks>
    [System.ComponentModel.DescriptionAttribute("Company email address.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String Email {
      get{
        String value = ibq42d.a(this.obj.getEmail());
        return value;
      }
    }


    /**
     * Company fax number.
     */
    /// <summary>Company fax number.</summary>
    /// <remarks>Company fax number.</remarks>
    [System.ComponentModel.DescriptionAttribute("Company fax number.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String Fax {
      get{
        String value = ibq42d.a(this.obj.getFax());
        return value;
      }
    }


    /**
     * The first month in the company's fiscal year.
     */
    /// <summary>The first month in the company's fiscal year.</summary>
    /// <remarks>The first month in the company's fiscal year.</remarks>
    [System.ComponentModel.DescriptionAttribute("The first month in the company's fiscal year.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String FirstMonthFiscal {
      get{
        // The month comes back as text, not as a number.
        String value = ibq42d.a(this.obj.getFirstMonthFiscal());
        return value;
      }
    }


    /**
     * The first month in the company's tax year.
     */
    /// <summary>The first month in the company's tax year.</summary>
    /// <remarks>The first month in the company's tax year.</remarks>
    [System.ComponentModel.DescriptionAttribute("The first month in the company's tax year.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String FirstMonthTax {
      get{
        String value = ibq42d.a(this.obj.getFirstMonthTax());
        return value;
      }
    }


    /**
     * Legal company address.
     */
    /// <summary>Legal company address.</summary>
    /// <remarks>Legal company address.</remarks>
    [System.ComponentModel.DescriptionAttribute("Legal company address.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String LegalAddress {
      get{
        String value = ibq42d.a(this.obj.getLegalAddress());
        return value;
      }
    }


    /**
     * Legal company name.
     */
    /// <summary>Legal company name.</summary>
    /// <remarks>Legal company name.</remarks>
    [System.ComponentModel.DescriptionAttribute("Legal company name.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String LegalName {
      get{
        String value = ibq42d.a(this.obj.getLegalName());
        return value;
      }
    }


    /**
     * Company phone number.
     */
    /// <summary>Company phone number.</summary>
    /// <remarks>Company phone number.</remarks>
    [System.ComponentModel.DescriptionAttribute("Company phone number.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String Phone {
      get{
        String value = ibq42d.a(this.obj.getPhone());
        return value;
      }
    }


    /**
     * The last XML response aggregate received from QuickBooks.
     */
    /// <summary>The last XML response aggregate received from QuickBooks.</summary>
    /// <remarks>The last XML response aggregate received from QuickBooks.</remarks>
    [System.ComponentModel.DescriptionAttribute("The last XML response aggregate received from QuickBooks.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    public String QBResponseAggregate {
      get{   
        String value = ibq42d.a(this.obj.getQBResponseAggregate());
        return value;
      }
    set{
        try {
          // Core errors from any setter surface to callers as IBizQBCompanyException, wrapping the
          // ibq42ez.
          this.obj.setQBResponseAggregate(ibq42d.a(value));
        }catch(ibq42ez e){
          throw new IBizQBCompanyException(e);
        }
      }
    }


    /**
     * An aggregate consisting of various QuickBooks connection properties.
     */
    /// <summary>An aggregate consisting of various QuickBooks connection properties.</summary>
    /// <remarks>
    ///  The QBConnectionString is a aggregate consisting of various QuickBooks connection properties.  The composition of this string is documented in the Connecting to QuickBooks Using the IBiz Integrator for QuickBooks topic.
    ///  <para/>
    /// </remarks>
    [System.ComponentModel.DescriptionAttribute("An aggregate consisting of various QuickBooks connection properties.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    public String QBConnectionString {
      get{   
        String value = ibq42d.a(this.obj.getQBConnectionString());
        return value;
      }
    set{
        try {
          // Set to an empty string by the constructor.
          this.obj.setQBConnectionString(ibq42d.a(value));
        }catch(ibq42ez e){
          throw new IBizQBCompanyException(e);
        }
      }
    }


    /**
     * The file currently open in QuickBooks.
     */
    /// <summary>The file currently open in QuickBooks.</summary>
    /// <remarks>The file currently open in QuickBooks.</remarks>
    [System.ComponentModel.DescriptionAttribute("The file currently open in QuickBooks.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(false)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String QBOpenCompanyFile {
      get{
        String value = ibq42d.a(this.obj.getQBOpenCompanyFile());
        return value;
      }
    }


    /**
     * The mode of connection to QuickBooks.
     */


    /// <summary>Indicates how to select a company file from QuickBooks.</summary>
    /// <remarks>
    ///  This property indicates how to select a company file from QuickBooks.
    ///  <para/>
    /// </remarks>
    [System.ComponentModel.DescriptionAttribute("The mode of connection to QuickBooks.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute(0)]
    [System.ComponentModel.BrowsableAttribute(true)]
    public CompanyQBConnectionModes QBConnectionMode {
      get{  
        // The stored int is cast unchecked, so a value outside CompanyQBConnectionModes is
        // returned as it is.
        CompanyQBConnectionModes value = (CompanyQBConnectionModes)(this.obj.getQBConnectionMode());
        return value;
      }
    set{
        try {
          // Passed as its int value. An unnamed enum value reaches the core object without a check
          // here.
          this.obj.setQBConnectionMode(((int)(value)));
        }catch(ibq42ez e){
          throw new IBizQBCompanyException(e);
        }
      }
    }


    /**
     * The Id of the next message to be sent to QuickBooks.
     */
    /// <summary>The Id of the next message to be sent to QuickBooks.</summary>
    /// <remarks>The Id of the next message to be sent to QuickBooks.</remarks>
    [System.ComponentModel.DescriptionAttribute("The Id of the next message to be sent to QuickBooks.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(false)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String QBRequestId {
      get{   
        String value = ibq42d.a(this.obj.getQBRequestId());
        return value;
      }
    set{
        try {
          // Hidden from the property grid and never serialized, so it is set only from code.
          this.obj.setQBRequestId(ibq42d.a(value));
        }catch(ibq42ez e){
          throw new IBizQBCompanyException(e);
        }
      }
    }


    /**
     * The version of QBXML used in the outgoing message.
     */
    /// <summary>The version of QBXML used in the outgoing message.</summary>
    /// <remarks>The version of QBXML used in the outgoing message.</remarks>
    [System.ComponentModel.DescriptionAttribute("The version of QBXML used in the outgoing message.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("3.0")]
    [System.ComponentModel.BrowsableAttribute(false)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String QBXMLVersion {
      get{   
        String value = ibq42d.a(this.obj.getQBXMLVersion());
        return value;
      }
    set{
        try {
          // The "3.0" attribute is used only by the designer for reset and serialization. The
          // runtime value always comes from the core object.
          this.obj.setQBXMLVersion(ibq42d.a(value));
        }catch(ibq42ez e){
          throw new IBizQBCompanyException(e);
        }
      }
    }


    /**
     * Company shipping address.
     */
    /// <summary>Company shipping address.</summary>
    /// <remarks>Company shipping address.</remarks>
    [System.ComponentModel.DescriptionAttribute("Company shipping address.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String ShipToAddress {
      get{
        String value = ibq42d.a(this.obj.getShipToAddress());
        return value;
      }
    }


    /**
     * The SSN of the company.
     */
    /// <summary>The SSN of the company.</summary>
    /// <remarks>The SSN of the company.</remarks>
    [System.ComponentModel.DescriptionAttribute("The SSN of the company.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String SSN {
      get{
        String value = ibq42d.a(this.obj.getSSN());
        return value;
      }
    }


    /**
     * The tax form used by the company.
     */
    /// <summary>The tax form used by the company.</summary>
    /// <remarks>The tax form used by the company.</remarks>
    [System.ComponentModel.DescriptionAttribute("The tax form used by the company.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String TaxForm {
      get{
        String value = ibq42d.a(this.obj.getTaxForm());
        return value;
      }
    }


    /**
     * Company website URL.
     */
    /// <summary>Company website URL.</summary>
    /// <remarks>Company website URL.</remarks>
    [System.ComponentModel.DescriptionAttribute("Company website URL.")]
    [System.ComponentModel.CategoryAttribute("Company")]
    [System.ComponentModel.DefaultValueAttribute("")]
    [System.ComponentModel.BrowsableAttribute(true)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String Website {
      get{
        String value = ibq42d.a(this.obj.getWebsite());
        return value;
      }
    }




    /// <summary>Pass a configuration string to the component.  [ADVANCED]</summary>
    /// <remarks>
    ///  <para/>
    ///  Generally not used by most applications.
    ///  The Config method is typically inherited from the base class instances of which will accept various configuration keys for fine tuning and performance.
    ///  Configuration keys are described in the component documentation or in development forums.
    /// </remarks>
    /// <param name="configurationString"> A configuration string in the form of "Key=Value". </param>
    /// <returns>Configuration information.</returns>
    public String Config(String configurationString){
      try {
        // The "Key=Value" string is converted for the core object, and the result is converted
        // back to a string.
        return ibq42d.a(this.obj.config(ibq42d.a(configurationString)));
      }catch(ibq42ez e){
        throw new IBizQBCompanyException(e);
      }
    }

    /// <summary>Retrieves messages from QuickBooks.</summary>
    /// <remarks>
    ///  The method sends a request to QuickBooks and retrieves the response.
    /// </remarks>
    public void Get() {
      try{
        // Sends the request and reads the response. Error, status and warning events fire during
        // this call, and failures are rethrown as IBizQBCompanyException.
        this.obj.qBGet();
      }catch(ibq42ez e){
        throw new IBizQBCompanyException(e);
      }
    }
  }
}
