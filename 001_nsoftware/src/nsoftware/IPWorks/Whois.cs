/*
 * Implements the Whois component as a Component wrapped around a norviNor.VsG instance held in
 * obj. Most properties and methods forward to that instance and rethrow any VOw as
 * IPWorksWhoisException. The constructor seeds obj with defaults and then licenses the instance.
 * An explicit runtime key goes through RTKCheck; otherwise LicenseManager.Validate runs, and the
 * class's LicenseProvider attribute routes it to WhoisExtraValues. Public methods, except for some
 * Config keys, call RTKCheck before forwarding, and Dispose releases the license object and obj.
 */
using System;
using System.ComponentModel;
using System.Threading;
using norviNor;

namespace nsoftware.IPWorks {
  /// <summary>
  /// The Whois component is used to retrieve information about a particular domain.
  /// </summary>
  /// <remarks>
  /// Using the Whois component is simple.  First, the user sets the <i>DefaultServer</i> property to the 
  /// server from which to query the domain information (for example, whois.internic.net is the default server).
  /// 
  /// Second, the user queries the server by calling Query and specifying a domain (for example, microsoft.com) as 
  /// a parameter.
  ///</remarks>
  [LicenseProviderAttribute(typeof(WhoisExtraValues))]
  [DefaultEvent("OnError")]
  public partial class Whois: System.ComponentModel.Component, Vaz {
    private norviNor.VsG obj;
    private object syncObj;
    /// <summary>
    /// Runtime license key. It stays null until the constructor or the RuntimeLicense setter
    /// supplies it, or until the RuntimeLicense getter fills it lazily.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Holds the License returned by LicenseManager.Validate on the plain constructor path;
    /// MyDispose disposes it.
    /// </summary>
    private License lob;

    /// <summary>
    /// A private token for LockContext and UnlockContext, so that only this class can unlock a
    /// context it locked.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    private static object httpCtx = null;
    /// <summary>
    /// Returns httpCtx, or GetHttpContextBase() when httpCtx is null. Any exception yields null,
    /// which sends the constructor to the plain Validate path.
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

    public Whois() : this(null, null) { }
    public Whois(String rtk) : this(null, rtk) {}
    public Whois(IContainer container) : this(container, null) {}

    /// <summary>
    /// Becomes true after the first successful RTKCheck, so the key check runs at most once per
    /// instance.
    /// </summary>
    private bool rtk_pass = false;
    public Whois(IContainer container, String rtk)
    {
      // Required for Windows.Forms Class Composition Designer support
      if (container != null) container.Add(this);

      try {
        // syncObj must exist before obj, because obj is built with it. InvokeEvent later locks and
        // waits on the same object.
        syncObj = new object();
        obj = new norviNor.VsG(this, syncObj);
        ((VOn)obj).SD("IPWorks");
        obj.l("8668");
      // These calls use the same members as the DefaultServer, Server and Timeout setters. They
      // set the defaults that those properties' DefaultValue attributes state: whois.internic.net,
      // an empty string and 60.
      obj.Sq("whois.internic.net");
      obj.SK("");
      obj.TH(60);

      } catch(VOw) {}

      // An explicit key is checked at once. Otherwise, if GetHttpContext returns an object at
      // runtime, validation runs under a temporary XTm context with its exceptions ignored. In
      // every other case, Validate runs normally and its License is kept in lob.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // The lock and the LockContext/UnlockContext pair stop other callers from changing
        // CurrentContext while it is replaced. The finally block restores the previous context
        // even if Validate throws.
        lock(typeof(LicenseManager)) {
          LicenseContext prevContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new XTm();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Whois), this);
          } catch (Exception) { }
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = prevContext;
          }
        }
      }
      else lob = LicenseManager.Validate(typeof(Whois), this);
    }

    #region Properties

    [Description(@"Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
	[Editor("nsoftware.IPWorks.AboutWhoisTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DefaultValue(@"IPWorks 2022 - www.nsoftware.example")]
    public string About {
      // Returns a fixed string; the setter discards whatever is assigned.
      get { return @"IPWorks 2022 [Build 8668]"; }
      set {}
    }

    [Description("Runtime license key (derived automatically from the development license).")]
    [Category("Whois")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    public string RuntimeLicense {
      // Returns rtk as is when it is non-empty. Otherwise it stores the result of XTi.P(53,
      // typeof(Whois), ...) in rtk, swallows any exception, and returns "" instead of null.
      get { if (rtk != null && rtk.Length>0) return rtk; try {int s=0; rtk=XTi.P(53, typeof(Whois), ref s);} catch(Exception) {} return rtk ?? ""; }
      // A null or empty value leaves the key unchanged. For example, setting "-" first stores "-"
      // and then resets rtk to null.
      set { if (value != null && value.Length>0) { rtk=value; } if (value=="-") rtk=null;}
    }
    private void RTKCheck() {
      // rtk_pass is set only after XTi.v returns, so if that call throws, the next public call
      // repeats the check.
      if (!rtk_pass) { XTi.v(53, typeof(Whois), rtk); rtk_pass=true; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // The getter and setter use different members of obj. Unlike the other properties, neither
      // of them converts a VOw.
      get { return ((VOn)obj).E(); }
      set { obj.pT(value); }
    }

    [Description("The default server from which to retrieve registrar information.")]
    [Category("Whois")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("whois.internic.net")]
    public string DefaultServer {
      // Like the properties that follow, this forwards to obj and turns a VOw into
      // IPWorksWhoisException.
      get { try { return obj.E(); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
      set { try { obj.Sq(value); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
    }

    [Description("The information that is returned by the Server .")]
    [Category("Whois")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string DomainInfo {
      get { try { return obj.U(); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
    }

    [Description("A set of properties related to firewall access.")]
    [Category("Whois")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Firewall Firewall {
      get {
        try {
          Xyh fw = obj.Xp();
          // A null Xyh from obj yields null; any other value is wrapped in a new Firewall on each
          // read.
          return fw != null ? new Firewall(fw) : null;
        } catch (VOw ex) { throw new IPWorksWhoisException(ex); }
      }
      set {
        // A null Firewall is passed on as null; otherwise obj receives the Xyh that value.Unwrap()
        // returns.
        try { obj.yr(value != null ? value.Unwrap() : null); } catch (VOw ex) { throw new IPWorksWhoisException(ex); }
      }
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      // The designer persists Firewall only when the getter returns non-null. The read goes
      // through obj, so it can throw IPWorksWhoisException.
      return this.Firewall != null;
    }

    [Description("The current status of the component.")]
    [Category("Whois")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(true)]
    public bool Idle {
      get { try { return obj.g(); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
    }

    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [Category("Whois")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string LocalHost {
      get { try { return obj.To(); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
      set { try { obj.pX(value); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
    }

    [Description("The server to request domain information from.")]
    [Category("Whois")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    public string Server {
      get { try { return obj.x(); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
      set { try { obj.SK(value); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
    }

    [Description("The server port for Whois (default 43).")]
    [Category("Whois")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(43)]
    public int ServerPort {
      get { try { return obj.Q(); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
      set { try { obj.So(value); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
    }

    [Description("A timeout for the component.")]
    [Category("Whois")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(60)]
    public int Timeout {
      get { try { return obj.t(); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
      set { try { obj.TH(value); } catch (VOw ex) { throw new IPWorksWhoisException(ex); } }
    }

    #endregion
    #region Methods

    public string Config(string configurationString) {
      // These four keys are answered locally, without obj and without RTKCheck. For example,
      // Config("MajorVersion") returns "22" before any key check.
      if (configurationString == "NodeID") return Xec.g();
      if (configurationString == "BuildInfo") return "22.0.8668";
      if (configurationString == "MajorVersion") return "22";
      if (configurationString == "LicenseInfo") return XTi.i(53, typeof(Whois), rtk, "");
      // A setting such as " usefipscompliantapi=true" qualifies: case is ignored, leading spaces
      // are trimmed, and '=' must come after the first character. Such a setting first passes rtk
      // to XTi.Y, while a bare "UseFIPSCompliantAPI" query skips that call.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        XTi.Y(rtk);
      }
      // Every other string, null included, passes RTKCheck and then goes to obj.TV.
      RTKCheck();
      try { return obj.TV(configurationString); } catch (VOw ex) { throw new IPWorksWhoisException(ex); }
    }

    public void DoEvents() {
      RTKCheck();
      try { obj.Ug(); } catch (VOw ex) { throw new IPWorksWhoisException(ex); }
    }

    public void Interrupt() {
      RTKCheck();
      try { obj.IL(); } catch (VOw ex) { throw new IPWorksWhoisException(ex); }
    }

    public void Query(string domain) {
      RTKCheck();
      try { obj.SD(domain); } catch (VOw ex) { throw new IPWorksWhoisException(ex); }
    }

    public void Reset() {
      RTKCheck();
      try { obj.IT(); } catch (VOw ex) { throw new IPWorksWhoisException(ex); }
    }
		
    /// <summary>
    /// Disposes lob and clears it, so a second call skips lob. obj is disposed whenever it is
    /// non-null and is not cleared afterwards.
    /// </summary>
    private void MyDispose()
    {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) 
        obj.Dispose();
    }

    /// <summary>
    /// MyDispose runs for both values of disposing, and the finally block ensures base.Dispose runs
    /// even if releasing lob or obj throws.
    /// </summary>
    protected override void Dispose(bool disposing){
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    #endregion

  }
}
