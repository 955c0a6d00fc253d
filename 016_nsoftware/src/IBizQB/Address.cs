/*
 * An ASP.NET server control holds address fields (aggregate, city, country, four lines, postal
 * code, state) whose values live in the inner obj. Each property and Config forward through obj,
 * passing values through ibq42d.a and rethrowing ibq42ez as IBizQBAddressException. The
 * constructor blanks every field and then picks one license path by environment: Mono, an init
 * string, a local-host request, a web request at runtime, or the standard LicenseManager check.
 * AddressExtraValues is the provider that check consults, and AboutAddressTypeEditor supplies the
 * designer dialog behind About. Dispose releases the held license, then calls obj.g(), then
 * base.Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using nsoftware.IBizQB;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {

  [DefaultEvent("OnState")]
  [LicenseProvider(typeof(nsoftware.IBizQB.AddressExtraValues))]public class Address : System.Web.UI.Control, ibq42w {
    /// <summary>
    /// Passed to both LockContext and UnlockContext, so only code holding this same object can
    /// change LicenseManager.CurrentContext while the swapped context is in place.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    internal ibq42er obj;
    /// <summary>
    /// Format slots: {0} is the control's ToString result, {1} its ID and {2} a fixed HTML notice;
    /// Render uses it only when no HTTP request is current.
    /// </summary>
    private static string aspxRenderTemplate =
      "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n" +
      "              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n" +
      "              <tr><td>{2}</td></tr>\r\n" +
      "            </table>";
  
    private static object GetHttpContextBase() {
      object _context = System.Web.HttpContext.Current;
      return _context;
    }
  
    /// <summary>
    /// Any exception raised while reading the context is turned into null, so callers treat a
    /// failure the same as having no request.
    /// </summary>
    private static object GetHttpContext() {
      try 
      { 
        return GetHttpContextBase();
      }
      catch 
      {
        return null;
      }
    }

    private static bool FromLocalHostBase() {
      object _context = GetHttpContext();
      if (_context != null) {
        try {
          System.Web.HttpContext context = (System.Web.HttpContext)_context;
          string localAddress = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
          if (context.Request.UserHostAddress.Equals(localAddress))
            return true;
          if (context.Request.UserHostAddress.StartsWith("127.0.0."))
            return true;
        } catch (Exception) { }
      }
      return false;
    }
  
    /// <summary>
    /// A second catch, so no exception from the DNS or request lookup can escape into the
    /// constructor.
    /// </summary>
    private static bool FromLocalHost() {
      try {
        return FromLocalHostBase();
      }
      catch {}
      return false;
    }
  				
    public Address() : this(null, null) {}
    public Address(IContainer container) : this(container, null) {}
    public Address(string initstr) : this(null, initstr) {}
    public Address(IContainer container, string initstr) {
      string initStr = initstr;
      // Registering with the container lets the container dispose this control along with its
      // other components.
      if (container != null)
        container.Add(this);
      try {
        obj = new ibq42er(this, this);
        obj.SetAggregate(ibq42d.a(""));
        obj.SetCity(ibq42d.a(""));
        obj.SetCountry(ibq42d.a(""));
        obj.SetLine1(ibq42d.a(""));
        obj.SetLine2(ibq42d.a(""));
        obj.SetLine3(ibq42d.a(""));
        obj.SetLine4(ibq42d.a(""));
        obj.SetPostalCode(ibq42d.a(""));
        obj.SetState(ibq42d.a(""));
      }
      catch (ibq42ez) { }
      // On Mono the constructor returns before any license check.
      if (System.Type.GetType("Mono.Runtime") != null) return;
      if (initStr != null) {
        // An init string is handed to ibq42ba.a and LicenseManager is never consulted, so lob
        // stays null.
        ibq42ba.a(71, typeof(Address), initStr);
        return;
      }
      if (FromLocalHost()) return;
      // Taken only inside an HTTP request and in runtime usage mode; design-time use and non-web
      // hosts fall to the plain Validate call below.
      if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Locking the shared LicenseManager type object serializes this context swap with other
        // code that takes the same lock.
        lock (typeof(LicenseManager)) {
          LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new ibq42gc();
            LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(Address), this);
          }
          catch (Exception) {
            // A validation failure does not escape; instead ibq42ba.a is called with sflags of
            // zero and the constructor completes.
            int sflags = 0;
            ibq42ba.a(71, typeof(Address), ref sflags);
          }
          finally {
            // The context must be unlocked before it is restored, because LicenseManager refuses
            // to set CurrentContext while another lock holder has it locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = savedLicenseContext;
          }
        }
      }
      else {
        // Validate throws LicenseException when no valid license is granted, which aborts
        // construction; on success the license is kept in lob for Dispose.
        lob = LicenseManager.Validate(typeof(Address), this);
      }
    }
  
    /// <summary>
    /// Set only by the plain Validate branch; it stays null on every other constructor path.
    /// </summary>
    License lob;
  
    private void MyDispose() {
    
      // Setting lob to null after disposing keeps a second Dispose call from disposing the license
      // again.
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      obj.g();
    }
  
    public override void  Dispose() {
      
      // The finally block makes base.Dispose run even when MyDispose throws.
      try {
        MyDispose();
      } finally {
        base.Dispose();
      }
    }
  
  
    protected override void Render(System.Web.UI.HtmlTextWriter output) {
      // Markup is produced only with no current HTTP request, as on a design surface; during a
      // live request the control renders nothing.
      if (System.Web.HttpContext.Current == null) {
        output.Write(string.Format(aspxRenderTemplate, this, this.ID, "IBiz Integrator for QuickBooks - V4 from nsoftware - <a href='http://www.nsoftware.example/'>www.nsoftware.example</a>."));
      }
    }  
  
    #region Address Properties
  
    /// <summary>
    /// The getter always returns an empty string and the setter discards its value; the property
    /// exists so designers can attach AboutAddressTypeEditor.
    /// </summary>
    [Editor(typeof(AboutAddressTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About {
      get {
        string returnValue = "";
        return returnValue;
      }
      set {
      }
    }
  
    
    /// <summary>
    /// The entire address.
    /// 
    /// The entire address.
    /// </summary>
    [Description("The entire address.")]
    [Category("Address")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Aggregate {
      // Each property stores its value through a getter and setter pair on obj. ibq42ez from a
      // setter is rethrown as IBizQBAddressException.
      get { return ibq42d.a(obj.GetAggregate()); }
      set {
        try { 
          obj.SetAggregate(ibq42d.a(value)); 
        } catch (ibq42ez e) { throw new IBizQBAddressException(e); }
      }
    }
    
    /// <summary>
    /// The city.
    /// 
    /// The city.
    /// </summary>
    [Description("The city.")]
    [Category("Address")]
    [Browsable(true)]
    [DefaultValue("")]
    public string City {
      get { return ibq42d.a(obj.GetCity()); }
      set {
        try { 
          obj.SetCity(ibq42d.a(value)); 
        } catch (ibq42ez e) { throw new IBizQBAddressException(e); }
      }
    }
    
    /// <summary>
    /// The country.
    /// 
    /// The country.
    /// </summary>
    [Description("The country.")]
    [Category("Address")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Country {
      get { return ibq42d.a(obj.GetCountry()); }
      set {
        try { 
          obj.SetCountry(ibq42d.a(value)); 
        } catch (ibq42ez e) { throw new IBizQBAddressException(e); }
      }
    }
    
    /// <summary>
    /// The first line of the address.
    /// 
    /// The first line of the address.
    /// </summary>
    [Description("The first line of the address.")]
    [Category("Address")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Line1 {
      get { return ibq42d.a(obj.GetLine1()); }
      set {
        try { 
          obj.SetLine1(ibq42d.a(value)); 
        } catch (ibq42ez e) { throw new IBizQBAddressException(e); }
      }
    }
    
    /// <summary>
    /// The second line of the address.
    /// 
    /// The second line of the address.
    /// </summary>
    [Description("The second line of the address.")]
    [Category("Address")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Line2 {
      get { return ibq42d.a(obj.GetLine2()); }
      set {
        try { 
          obj.SetLine2(ibq42d.a(value)); 
        } catch (ibq42ez e) { throw new IBizQBAddressException(e); }
      }
    }
    
    /// <summary>
    /// The third line of the address.
    /// 
    /// The third line of the address.
    /// </summary>
    [Description("The third line of the address.")]
    [Category("Address")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Line3 {
      get { return ibq42d.a(obj.GetLine3()); }
      set {
        try { 
          obj.SetLine3(ibq42d.a(value)); 
        } catch (ibq42ez e) { throw new IBizQBAddressException(e); }
      }
    }
    
    /// <summary>
    /// The fourth line of the address.
    /// 
    /// The fourth line of the address.
    /// </summary>
    [Description("The fourth line of the address.")]
    [Category("Address")]
    [Browsable(true)]
    [DefaultValue("")]
    public string Line4 {
      get { return ibq42d.a(obj.GetLine4()); }
      set {
        try { 
          obj.SetLine4(ibq42d.a(value)); 
        } catch (ibq42ez e) { throw new IBizQBAddressException(e); }
      }
    }
    
    /// <summary>
    /// The postal code.
    /// 
    /// The postal code.
    /// </summary>
    [Description("The postal code.")]
    [Category("Address")]
    [Browsable(true)]
    [DefaultValue("")]
    public string PostalCode {
      get { return ibq42d.a(obj.GetPostalCode()); }
      set {
        try { 
          obj.SetPostalCode(ibq42d.a(value)); 
        } catch (ibq42ez e) { throw new IBizQBAddressException(e); }
      }
    }
    
    /// <summary>
    /// The state.
    /// 
    /// The state.
    /// </summary>
    [Description("The state.")]
    [Category("Address")]
    [Browsable(true)]
    [DefaultValue("")]
    public string State {
      get { return ibq42d.a(obj.GetState()); }
      set {
        try { 
          obj.SetState(ibq42d.a(value)); 
        } catch (ibq42ez e) { throw new IBizQBAddressException(e); }
      }
    }
    #endregion
    #region Address Methods
  
    public string Config(string configurationString) {
      try {
        // The configuration string goes to obj through ibq42d.a, and obj's reply is passed back
        // through ibq42d.a before it is returned.
        return ibq42d.a(obj.Config(ibq42d.a(configurationString)));
      } catch (ibq42ez e) { throw new IBizQBAddressException(e); }
    }
  
    #endregion
    }

}

namespace nsoftware.IBizQB {
  using System;
  using System.ComponentModel;
  using nsoftware.core;
  using nsoftware.core.j2cs;
  
  
  /// <summary>
  /// Named in the LicenseProvider attribute on Address, so every LicenseManager.Validate call for
  /// that type ends up in GetLicense.
  /// </summary>
  internal class AddressExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      int sflags = 0;
      ibq42z res = null;
      // With no context, null is returned, which Validate treats as no license.
      if (context == null) {
        return res;
      }
      
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = context.GetSavedLicenseKey(type, null);
      
        // The fallback key lookup runs only when the context saved no key and GetEntryAssembly is
        // null, which happens when the process was not started from a managed executable.
        if (key == null && System.Reflection.Assembly.GetEntryAssembly() == null)
          key = ibq42ba.a(71, type, ref sflags);
          
        if (key != null) {
          res = new ibq42z(ibq42bt.c(ibq42d.a(key + "\0")));
        }
        
        // ibq42ba.a receives res even when it is null, that is, when no key was found.
        ibq42ba.a(71, type, res);
        if (res != null) return res;
      }
      
      // Reached in design-time mode or when runtime found no key: a key from ibq42ba.a is stored
      // through SetSavedLicenseKey, where a design-time context can record it for later
      // GetSavedLicenseKey lookups.
      if (res == null) {
        string cacheKey = null;
        
        try {
          cacheKey = ibq42ba.a(71, type, ref sflags);
        }
        catch (Exception) { }
        
        if (cacheKey != null)
          context.SetSavedLicenseKey(type, cacheKey);
      }
      
      // Whatever happened above, a license object built with null is returned instead of null, so
      // Validate does not throw from this path.
      return new ibq42z(null);
    }
  }
}

namespace nsoftware.IBizQB {
  using System;
  using System.Windows.Forms;
  using System.Diagnostics;
  using System.ComponentModel;
  using System.Runtime.InteropServices;
  using nsoftware.core;

  using System.Drawing.Design;
  
  [ComVisible(false)]
  public class AboutAddressTypeEditor : UITypeEditor {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      int sflags = 0;
      string buf = null;
      // On Mono, Process.Start opens a fixed web address instead of the dialog, and an empty
      // string is returned.
      if (System.Type.GetType("Mono.Runtime") != null) {
        Process.Start("http://www.nsoftware.example/?about-BB-mono");
        return "";
      }
      try {
        // An exception from ibq42ba.a leaves buf as it was; a nonzero sflags afterwards replaces
        // buf with ibq42ba.a(sflags).
        buf = ibq42ba.a(71, null, ref sflags, ref buf, false);
      } catch (Exception) { }
      if (sflags != 0) buf = ibq42ba.a(sflags);
      Form frm = new ibq42f9(buf);
      frm.ShowDialog();
      // The empty string returned becomes the new About value, which its setter discards.
      return "";
    }
    
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // Modal style is reported only when there is a context with an instance, so the property
      // grid shows the ellipsis button for a selected control.
      if (context != null && context.Instance != null)
        return UITypeEditorEditStyle.Modal;
      else
        return base.GetEditStyle(context);
    }
  }
}
