/*
 * Wraps an internal compression engine as an ASP.NET WebControl. Public properties and the Config,
 * InstallFilter and OnInit calls forward to obj, and engine exceptions of type ipz60bf are
 * rethrown as RalnoLorAspxcompressorException. The engine is given the control itself at
 * construction and calls back through ipz60o to raise OnApplyFilter. The constructor runs a
 * license check whose path depends on whether an init string is given, whether the request is
 * local, and whether a runtime HTTP context exists. A separate write-only Stream, ipz60j, forwards
 * writes, flushes and close to an ipz60m owner.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.RalnoLor {
[System.ComponentModel.LicenseProviderAttribute(typeof(AspxcompressorExtraValues)),
 System.ComponentModel.DefaultEventAttribute("OnApplyFilter")]
public class Aspxcompressor : System.Web.UI.WebControls.WebControl, nsoftware.core.ipz60o
{
  internal nsoftware.core.AspxcompressorEngine obj;
  private Aspxcompressor.OnApplyFilterHandler applyFilterHandlers;

  private static readonly Object licenseManagerLock = new Object();

  /// <summary>
  /// Reads HttpContext.Current, which is null outside a request.
  /// </summary>
  private Object GetHttpContextBase()
  {
    Object context;
    context = System.Web.HttpContext.Current;
    return context;
  }

  /// <summary>
  /// Any exception from reading the context is swallowed and turned into null, so callers only need
  /// a null check.
  /// </summary>
  private Object GetHttpContext()
  {
    try
    {
      return GetHttpContextBase();
    }
    catch
    {
      return null;
    }
  }

  /// <summary>
  /// A request counts as local when the client address equals the first address resolved for this
  /// machine's host name, or starts with "127.0.0.". Because both tests share one try block, a
  /// failure before the prefix test (for example an empty AddressList) yields false even for a
  /// 127.0.0.x client.
  /// </summary>
  private bool FromLocalHostBase()
  {
    Object cont = GetHttpContext();
    if (cont != null)
    {
      try
      {
        System.Web.HttpContext ctx = (System.Web.HttpContext)cont;
        String localIP = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()). AddressList[0].ToString();

        if (ctx.Request.UserHostAddress.Equals(localIP))
          return true;

        if (ctx.Request.UserHostAddress.StartsWith("127.0.0."))
          return true;
      }
      catch (Exception){}
    }
    return false;
  }

  /// <summary>
  /// Second guard so that no exception from the local-host test reaches the constructor.
  /// </summary>
  private bool FromLocalHost()
  {
    try
    {
      return FromLocalHostBase();
    }
    catch {}
    return false;
  }


  /// <summary>
  /// The License kept from construction, if any, is released before the engine and the base
  /// control.
  /// </summary>
  public override void Dispose()
  {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    obj.Dispose();
    base.Dispose();
  }
  public Aspxcompressor() : this((System.ComponentModel.IContainer)null, (String)null) {
  }
  public Aspxcompressor(System.ComponentModel.IContainer container) : this(container, (String)null) {
  }
  public Aspxcompressor(String initstr) : this((System.ComponentModel.IContainer)null, initstr) {
  }

  private System.ComponentModel.License lob = null;

  /// <summary>
  /// The container, when given, registers the control before the engine is built and licensing
  /// runs.
  /// </summary>
  public Aspxcompressor(System.ComponentModel.IContainer container, String initstr)
  {
    String licstr = initstr;
    if (container != null) {
      container.Add(this);
    }

    try {
      // An ipz60bf thrown while building the engine is swallowed so construction continues; obj
      // then stays null.
      obj = new nsoftware.core.AspxcompressorEngine(this,this);
    } catch (nsoftware.core.ipz60bf) {
    }

    // An explicit init string is handed to ipz60am.a and the LicenseManager path is skipped.
    if (licstr != null) {
      nsoftware.core.ipz60am.a(39, typeof(Aspxcompressor), licstr);
    }
    else {
   // Local requests skip LicenseManager validation entirely.
   if (!FromLocalHost()) {
    // With a live request at runtime, the global LicenseManager context is swapped for ipz60ap and
    // locked with licenseManagerLock during Validate; the finally block unlocks and restores the
    // saved context so other components see the original one.
    if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
     lock (typeof(System.ComponentModel.LicenseManager)) {
      System.ComponentModel.LicenseContext savedContext = System.ComponentModel.LicenseManager.CurrentContext;

      try {
       System.ComponentModel.LicenseManager.CurrentContext = new nsoftware.core.ipz60ap();
       System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
       System.ComponentModel.LicenseManager.Validate(typeof(Aspxcompressor), this);
      } catch (Exception) {
       // A failed validation is reported to ipz60am.a with a status of 0 instead of escaping the
       // constructor.
       int status = 0;
       nsoftware.core.ipz60am.a(39, typeof(Aspxcompressor), ref status);
      }
      finally {
       System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
       System.ComponentModel.LicenseManager.CurrentContext = savedContext;
      }
     }
    }
    else {
      // Without a context, or outside runtime mode, Validate uses the current context and its
      // License is kept in lob for Dispose; a LicenseException from Validate leaves the
      // constructor.
      lob = System.ComponentModel.LicenseManager.Validate(typeof(Aspxcompressor), this);
    }
   }
    }

  }

  protected override void OnInit(EventArgs e)
  {
    // The engine's OnInit runs before base.OnInit raises the Init event.
    obj.OnInit(e);
    base.OnInit(e);
  }

  protected override void Render(System.Web.UI.HtmlTextWriter output)
  {
    // Output is written only when there is no current HttpContext; with a live request the control
    // renders nothing.
    if (System.Web.HttpContext.Current == null) {
      output.Write("<span style='color: #8b0000; font: bold 10px verdana; background: whitesmoke; border: 1px outset whitesmoke; padding: 3 5 3 5; height:100%;'>IP*Works! ZIP V6 ASPXCompressor Control (Invisible)</span>");
    }
  }

	[System.ComponentModel.EditorAttribute(typeof(AboutAspxcompressorTypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
	 System.ComponentModel.ParenthesizePropertyNameAttribute(true)]
	public string About
	{
		// Always returns an empty string and ignores writes; the attached editor opens a dialog
		// instead.
		get {
			String ret = "";
			return ret;
		} set {}
	}

  [System.ComponentModel.DescriptionAttribute("Fired just before the compression filter is applied.")]
  public event OnApplyFilterHandler OnApplyFilter {
    // Add and remove are synchronized on the instance, so concurrent subscriptions cannot lose
    // updates to applyFilterHandlers.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    add {
      applyFilterHandlers += value;
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    remove {
      applyFilterHandlers -= value;
    }
  }

  /// <summary>
  /// Called by the engine; each call gets fresh, empty event args, and any exception from a handler
  /// is swallowed so it cannot reach the engine.
  /// </summary>
  void nsoftware.core.ipz60o.FireApplyFilter() {
    if (applyFilterHandlers != null) {
      AspxcompressorApplyFilterEventArgs e = new AspxcompressorApplyFilterEventArgs();
      try {applyFilterHandlers(this,e);} catch {} ;
    }
  }

  [System.ComponentModel.DefaultValue(""),
  System.ComponentModel.CategoryAttribute("ASPXCompressor"),
  System.ComponentModel.DescriptionAttribute("The client browser making the request."),
  System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
  System.ComponentModel.Browsable(false)]
  public string Browser {
    get {
      return obj.GetBrowser();
    }
  }

  [System.ComponentModel.DefaultValue(false),
  System.ComponentModel.CategoryAttribute("ASPXCompressor"),
  System.ComponentModel.DescriptionAttribute("Whether the browser accepts data compressed with deflate ."),
  System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
  System.ComponentModel.Browsable(false)]
  public bool BrowserAcceptsDeflate {
    get {
      return obj.GetBrowserAcceptsDeflate();
    }
  }

  [System.ComponentModel.DefaultValue(false),
  System.ComponentModel.CategoryAttribute("ASPXCompressor"),
  System.ComponentModel.DescriptionAttribute("Whether the browser accepts data compressed with gzip ."),
  System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
  System.ComponentModel.Browsable(false)]
  public bool BrowserAcceptsGzip {
    get {
      return obj.GetBrowserAcceptsGzip();
    }
  }

  [System.ComponentModel.DefaultValue(0),
  System.ComponentModel.CategoryAttribute("ASPXCompressor"),
  System.ComponentModel.DescriptionAttribute("The compression format to use."),
  System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
  System.ComponentModel.Browsable(false)]
  public AspxcompressorCompressionFormats CompressionFormat {
    get {
      // The engine's int is cast straight to the enum by declaration order: 0 cfDefault, 1
      // cfDeflate, 2 cfGzip, 3 cfNone.
      return (AspxcompressorCompressionFormats) obj.GetCompressionFormat();
    }
    set
    {
      try
    {
      // The enum goes to the engine as its int value, so cfGzip is sent as 2.
      obj.SetCompressionFormat((int) value);
        }
    catch (nsoftware.core.ipz60bf e) {
      throw new RalnoLorAspxcompressorException(e);
    }}
  }

  /// <summary>
  /// The described range is 1 to 6 with a default of 4. A rejected value comes back as
  /// RalnoLorAspxcompressorException.
  /// </summary>
  [System.ComponentModel.DefaultValue(4),
  System.ComponentModel.CategoryAttribute("ASPXCompressor"),
  System.ComponentModel.DescriptionAttribute("The compression level to use, from 1 to 6."),
  System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
  System.ComponentModel.Browsable(false)]
  public int CompressionLevel {
    get {
      return obj.GetCompressionLevel();
    }
    set
    {
      try
    {
      obj.SetCompressionLevel(value);
        }
    catch (nsoftware.core.ipz60bf e) {
      throw new RalnoLorAspxcompressorException(e);
    }}
  }

  public String Config(String configurationString) {
    try {
      // The argument passes through ipz60c.a before reaching the engine, and the engine's result
      // is converted back with the same helper.
      return nsoftware.core.j2cs.ipz60c.a(obj.Config(nsoftware.core.j2cs.ipz60c.a(configurationString)));
    }
    catch(nsoftware.core.ipz60bf e)
    {
      throw new RalnoLorAspxcompressorException(e);
    }
  }

  /// <summary>
  /// Any ipz60bf thrown while installing is wrapped so callers only see
  /// RalnoLorAspxcompressorException.
  /// </summary>
  public void InstallFilter() {
    try {
      obj.InstallFilter();
    }
    catch(nsoftware.core.ipz60bf e)
    {
      throw new RalnoLorAspxcompressorException(e);
    }
  }


  public delegate void OnApplyFilterHandler(object sender, AspxcompressorApplyFilterEventArgs e);
}

/// <summary>
/// License provider named in the LicenseProviderAttribute on Aspxcompressor;
/// LicenseManager.Validate calls its GetLicense.
/// </summary>
class AspxcompressorExtraValues : System.ComponentModel.LicenseProvider
{
public override System.ComponentModel.License
GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions)
{
  int status = 0;
  nsoftware.core.ipz60f licinfo = null;
  // A null context yields a null license.
  if (context == null)
    return licinfo;

  if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
  {
    // At runtime the key comes from the context; if none is saved and there is no entry assembly,
    // ipz60am.a supplies one. A '\0' is appended before conversion, the resulting licinfo,
    // possibly null, is passed to ipz60am.a, and a non-null one is returned.
    String licstr = context.GetSavedLicenseKey(type, null);
    if (licstr == null && System.Reflection.Assembly.GetEntryAssembly() == null)
      licstr = nsoftware.core.ipz60am.a(39, type, ref status);
    if (licstr != null)
      licinfo = new nsoftware.core.ipz60f(nsoftware.core.ipz60a3.b(nsoftware.core.j2cs.ipz60c.a(licstr + '\0')));

    nsoftware.core.ipz60am.a(39, type, licinfo);
    if (licinfo != null)
      return licinfo;
  }

  // Reached with licinfo null; any key from ipz60am.a is saved into the context, and a license
  // built from null is returned whatever the key lookup gave.
  if (licinfo == null)
  {
    String key = null;
    try
    {
      key = nsoftware.core.ipz60am.a(39, type, ref status);
    }
    catch (Exception){}

    if (key != null)
      context.SetSavedLicenseKey(type, key);
  }

  return new nsoftware.core.ipz60f(null);
}
}
/// <summary>
/// Ordinal values 0 to 3 are what CompressionFormat casts to and from the engine's int.
/// </summary>
public enum AspxcompressorCompressionFormats { cfDefault, cfDeflate, cfGzip, cfNone};



public class AboutAspxcompressorTypeEditor : System.Drawing.Design.UITypeEditor
{
  public override Object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, Object value)
  {
    // Status starts at 0; if the lookup sets a nonzero status, ipz60am.a(status) replaces the
    // dialog text. The returned "" matches what About always holds.
    int status = 0;
    string oem = null;
    try
    {
      oem = nsoftware.core.ipz60am.a(39, null, ref status, ref oem, false);
    }
    catch (Exception)
    {}
    if (status != 0)
      oem = nsoftware.core.ipz60am.a(status);

    new nsoftware.core.ipz60a4(oem).ShowDialog();
    return "";
  }
  public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
  {
    // Modal editing only when a component instance is being edited; otherwise the base style
    // applies.
    if (context != null && context.Instance != null)
      return System.Drawing.Design.UITypeEditorEditStyle.Modal;
    return base.GetEditStyle(context);
  }
}
}
namespace nsoftware.RalnoLor
{
    /// <summary>
    /// Carries no data; handlers learn only that the filter is about to be applied.
    /// </summary>
    public class AspxcompressorApplyFilterEventArgs : EventArgs
    {
    }
}

namespace nsoftware.core.j2cs
{
    /// <summary>
    /// Write-only stream adapter: CanRead and CanSeek are false, CanWrite is true, and reading,
    /// seeking, Length, Position and SetLength throw NotSupportedException.
    /// </summary>
    public class ipz60j : System.IO.Stream
    {
        internal ipz60m owner;
        internal ipz60j(ipz60m target)
        {
            owner = target;
        }
        public override bool CanRead
        {
            get
            {
                bool i = false;
                return i;
            }
        }
        public override bool CanSeek
        {
            get
            {
                bool i = false;
                return i;
            }
        }
        public override bool CanWrite
        {
            get
            {
                bool i = true;
                return i;
            }
        }
        public override long Length
        {
            get
            {
                throw new System.NotSupportedException("Length property not supported.");
            }
        }
        public override long Position
        {
            get
            {
                throw new System.NotSupportedException("Position property not supported.");
            }
            set
            {
                throw new System.NotSupportedException("Position property not supported.");
            }
        }
        public override void Close()
        {
            owner.d();
        }
        public override void Flush()
        {
            owner.f();
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException("Reading not supported.");
        }
        public override int ReadByte()
        {
            throw new System.NotSupportedException("Reading not supported.");
        }
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new System.NotSupportedException("Seeking not supported.");
        }
        public override void SetLength(System.Int64 value)
        {
            throw new System.NotSupportedException("SetLength not supported.");
        }
        /// <summary>
        /// The buffer slice is passed unchanged to owner.b; WriteByte widens the byte to int and
        /// uses the single-value overload.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            owner.b(buffer, offset, count);
        }
        public override void WriteByte(byte value)
        {
            owner.b((int)value);
        }
    }
}
