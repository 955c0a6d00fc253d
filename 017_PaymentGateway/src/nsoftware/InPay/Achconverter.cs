/*
 * Wraps a ConverterCore as a designer-friendly Component that converts ACH data to and from XML.
 * Every property and method forwards to the core and rethrows any GatewayException as an
 * InPayAchconverterException. The constructor creates the core, sets empty input/output and verify
 * mode 0, then runs one of three license paths. Public operations call RTKCheck before reaching
 * the core. Errors reach handlers through FireError, which marshals onto the InvokeThrough
 * control's thread when one is set. Dispose releases the license and the core.
 */
namespace nsoftware.InPay {
  using System;
  using System.ComponentModel;
  using System.IO;
  using System.Windows.Forms;
  using System.Drawing.Design;
  using System.Threading;
  using PaymentGateway;

    [DefaultEvent("OnError")]
    [LicenseProvider(typeof(AchconverterExtraValues))]
  public class Achconverter : Component , IAchConverter {
    /// <summary>
    /// Signature for OnError handlers; the sender is always this component.
    /// </summary>
    public delegate void OnErrorHandler(object sender, AchconverterErrorEventArgs e);
    //main class for InPay Component
    #region NETCore
    private ConverterCore obj;
    /// <summary>
    /// Static key for LockContext/UnlockContext, so that while it is held only code presenting this
    /// same object can unlock LicenseManager's context.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    #endregion
    /// <summary>
    /// Shared with the core and locked by InvokeEvent while a marshalled event runs.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime key; null or empty counts as not set, and the RuntimeLicense getter fills it lazily.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Set only by the standard LicenseManager.Validate path; released in MyDispose.
    /// </summary>
    private License lob;
    /// <summary>
    /// Backing delegate for OnError, changed only through the compare-exchange loops below.
    /// </summary>
    private OnErrorHandler cfa;
    /// <summary>
    /// When non-null, events are delivered on this control's thread.
    /// </summary>
    private Control invoker;

    /// <summary>
    /// Returns httpCtx when set, otherwise the base lookup; any exception while resolving yields
    /// null.
    /// </summary>
    private static object GetHttpContext()
    {
      try
      {
        return httpCtx != null ?
          httpCtx : GetHttpContextBase();
      }
      catch
      {
        return null;
      }
    }

    private static object httpCtx = null;

    /// <summary>
    /// Returns null as written, so the hosted branch in the constructor depends only on httpCtx.
    /// </summary>
    private static object GetHttpContextBase()
    {
      return null;
    }

    public Achconverter() : this(null, null)
    {
    }

    public Achconverter(string rtk) : this(null, rtk)
    {
    }

    public Achconverter(IContainer container) : this(container, null)
    {
    }

    private bool rtk_pass = false;
    /// <summary>
    /// All other constructors funnel here with null for whichever argument they lack.
    /// </summary>
    public Achconverter(IContainer container, string rtk) {
      if (container != null) container.Add(this);
            // A GatewayException from the initial setters is swallowed so construction and
            // licensing still proceed.
            try
            {
                this.syncObj = new object();
                obj = new ConverterCore(this, syncObj);
                {
                  obj.SetInputFile("");
                  obj.SetInputString("");
                  obj.SetOutputFile("");
                  obj.SetVerifyMode(0);
                }

            }
            catch (GatewayException)
            {
            }

      // When StringHelper.L() is true, rtk_pass is set and RTKCheck never calls LicenseHelper.Y
      // for this instance.
      if (StringHelper.L())
      {
         rtk_pass = true;
      }
      else
      {
      // An explicit key is stored and checked at once rather than on first use.
      if(rtk != null)
      {
        this.rtk = rtk;
        RTKCheck();
      }
            else
            {
                // Runtime use with a non-null context: validate under a temporary
                // RuntimeLicenseContext instead of the current one.
                if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
                {
                    bool _lock = false;
                    try
                    {
                        // _lock records whether the monitor was actually taken, so the outer
                        // finally exits only a monitor this thread holds.
                        System.Threading.Monitor.Enter(typeof(LicenseManager), ref _lock);
                        LicenseContext currentContext = LicenseManager.CurrentContext;
                        try
                        {
                            // trick the LicenseManager into giving us our context back
                            LicenseManager.CurrentContext = new RuntimeLicenseContext();

                            // Locking stops other code from replacing CurrentContext
                            // mid-validation; a failed Validate is swallowed and lob stays null.
                            LicenseManager.LockContext(licenseManagerLock);

                            // now we can get the license. This will bind out context to our context,
                            // so grab whatever license we need here.
                            LicenseManager.Validate(typeof(Achconverter), this);

                            // We don't need the license to continue.
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            // Unlock must come first, because LicenseManager rejects setting
                            // CurrentContext while the context is locked.
                            LicenseManager.UnlockContext(licenseManagerLock);

                            // restore the license context.
                            LicenseManager.CurrentContext = currentContext;
                        }
                    }
                    finally
                    {
                        if (_lock)
                            System.Threading.Monitor.Exit(typeof(LicenseManager));
                    }
                }
                else
                {
                    // standard license check
                    this.lob = LicenseManager.Validate(typeof(Achconverter), this);
                }
        }
      }}

    /// <summary>
    /// Fixed text; the empty setter lets designers serialize the property without effect.
    /// </summary>
    [DefaultValue("E-Payment Integrator 2020 - www.paymentvendor.example")]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutAchconverterTypeEditor), typeof(UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About { get { return "E-Payment Integrator 2020 [Build 7877]"; } set {} }

    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("ACHConverter")]
      public string RuntimeLicense {
      // Returns a non-empty rtk as is; otherwise stores the result of LicenseHelper.K(73, ...),
      // ignoring exceptions, and returns "" if it is still null.
      get { 
                if (!(rtk == null || rtk.Length <= 0)) return rtk;
                try
                {
                    int i = 0;
                    rtk = LicenseHelper.K(73, typeof(Achconverter), ref i);
                }
                catch (Exception)
                {
                }
                return rtk ?? "";
            }
      // Null or empty values leave rtk unchanged; "-" is first assigned and then cleared to null.
      set { 
        if (value != null && value.Length > 0) 
        rtk = value; 
        if (value=="-")
          rtk = null;
      }
    }

      /// <summary>
      /// Runs LicenseHelper.Y once per instance; rtk_pass is set only after Y returns, so a
      /// throwing call is retried on the next operation.
      /// </summary>
      private void RTKCheck() {
      if (!rtk_pass)
      {
         LicenseHelper.Y(73, typeof(Achconverter), rtk);
         rtk_pass = true;
      }
    }
    
    /// <summary>
    /// Nulls lob after disposing it so a second Dispose does not release it again.
    /// </summary>
    private void MyDispose()
    {
      if (lob != null)
      {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }
    /// <summary>
    /// base.Dispose sits in finally so the component is removed from its container even if
    /// MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        MyDispose();
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError {
      // Lock-free add: if another thread changed cfa between the read and the exchange, the loop
      // recombines from the newer value.
      add {
        OnErrorHandler  cfc = cfa;
        OnErrorHandler  prev;
        do {
          prev = cfc;
          OnErrorHandler  chg = (OnErrorHandler)Delegate.Combine(prev, value);
          cfc = Interlocked.CompareExchange(ref cfa, chg, prev);
        } while ((object)cfc != (object)prev);
      }
      // Same retry loop as add, using Delegate.Remove.
      remove {
        OnErrorHandler cfc = cfa;
        OnErrorHandler prev;
        do {
          prev = cfc;
          OnErrorHandler  chg = (OnErrorHandler)Delegate.Remove(prev, value);
          cfc = Interlocked.CompareExchange(ref cfa, chg, prev);
        } while ((object)cfc != (object)prev);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
          if (cfa != null) {
          AchconverterErrorEventArgs e = new AchconverterErrorEventArgs();
					e.Charset = ((StringHelper)obj).P();
          {
            e._ErrorCode = errorCode;
            e._Description = description;
          }
          try {
                // Calls handlers directly unless a control is set and we are off its thread.
                if(invoker == null || !invoker.InvokeRequired)
                   cfa(this, e);
                else
                   InvokeEvent(cfa, e);
          } catch(Exception ex) {
            GatewayException _ex = new GatewayException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
            obj.Z(_ex);
          }
        }
    }

    /// <summary>
    /// Fills the event args from the exception's T() and W() and calls handlers on the current
    /// thread, with no marshalling or Charset.
    /// </summary>
    private void ReportEventError(GatewayException ce) {
      if (cfa != null) {
      AchconverterErrorEventArgs e = new AchconverterErrorEventArgs();
        {
          e._ErrorCode = ce.T();
          e._Description = ce.W();
        }
        cfa(this, e);
      }
    }

    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public Control InvokeThrough {
      get {
        return invoker;
      }
      set {
        invoker = value;
      }
    }


    // This is generic invoke for all types in the final class, because we need it to execute
    // the method on the control's thread if an invoker has been assigned and we're not on that thread.
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      // Holds syncObj for the whole call and loops on ThreadWaiter.L(syncObj, 10) until the
      // control finishes; EndInvoke then rethrows any handler exception, which FireError catches.
      lock(syncObj) {
        IAsyncResult ar = invoker.BeginInvoke(onEventDelegate, new object[]{this, onEventArgs});
        while(!ar.IsCompleted) ThreadWaiter.L(syncObj, 10);
        invoker.EndInvoke(ar);
      }
    }
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // Both directions go straight to the core's X and V.
      get { return ((StringHelper)obj).X(); }
      set { obj.V(value); }
    }
    #region Properties
    
/// <summary>
/// This and the other read-only totals are read from the core and rethrow core failures as
/// InPayAchconverterException.
/// </summary>
[Description("Total number of batches contained in the file.")]
[Browsable(true)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[DefaultValue(0L)]
[ReadOnly(true)]
[Category("ACHConverter")]
public long FileBatchCount
{
  get {
    try {
        return obj.GetFileBatchCount();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    [Description("Total number of blocks in a file.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(0L)]
    [ReadOnly(true)]
    [Category("ACHConverter")]
    public long FileBlockCount
    {
      get {
    try {
        return obj.GetFileBlockCount();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    [Description("Total amount credited to the merchant's bank account.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("0")]
    [ReadOnly(true)]
    [Category("ACHConverter")]
    public string FileCreditTotal
    {
      get {
    try {
        return obj.GetFileCreditTotal();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    [Description("Total amount debited from the merchant's bank account.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("0")]
    [ReadOnly(true)]
    [Category("ACHConverter")]
    public string FileDebitTotal
    {
      get {
    try {
        return obj.GetFileDebitTotal();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    [Description("Total number of entries in a file.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(0)]
    [ReadOnly(true)]
    [Category("ACHConverter")]
    public int FileEntryCount
    {
      get {
    try {
        return obj.GetFileEntryCount();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    [Description("Hash of the routing numbers from each detail record in the file.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("0")]
    [ReadOnly(true)]
    [Category("ACHConverter")]
    public string FileEntryHash
    {
      get {
    try {
        return obj.GetFileEntryHash();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    /// <summary>
    /// Input and output settings are held by the core; this wrapper stores no copy.
    /// </summary>
    [Description("Specifies the file to read data from when calling ConvertXML or ConvertACH .")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("ACHConverter")]
    public string InputFile
    {
      get {
    try {
        return obj.GetInputFile();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
    set {
      try {
        obj.SetInputFile(value);
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    [Description("Data in memory to read from when calling ConvertXML or ConvertACH .")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("ACHConverter")]
    public string InputString
    {
      get {
    try {
        return obj.GetInputString();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
    set {
      try {
        obj.SetInputString(value);
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    [Description("Specifies the file data is written to when calling ConvertXML or ConvertACH .")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
    [Category("ACHConverter")]
    public string OutputFile
    {
      get {
    try {
        return obj.GetOutputFile();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
    set {
      try {
        obj.SetOutputFile(value);
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    [Description("Contains the results from ConvertXML or ConvertACH .")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Category("ACHConverter")]
    public string OutputString
    {
      get {
    try {
        return obj.GetOutputString();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    [Description("Returns the XSD Schema used to create XML from ACH files.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [ReadOnly(true)]
    [Category("ACHConverter")]
    public string Schema
    {
      get {
    try {
        return obj.GetSchema();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }

    /// <summary>
    /// Stored in the core as an int and cast back to the enum.
    /// </summary>
    [Description("Determines how the totals in the Batch and File control records are validated.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(AchconverterVerifyModes.vmValidateTotals)]
    [Category("ACHConverter")]
    public AchconverterVerifyModes VerifyMode
    {
      get {
    try {
        return (AchconverterVerifyModes) obj.GetVerifyMode();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
    set {
      try {
        obj.SetVerifyMode((int) value);
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }
  }
  #endregion

  #region Methods

/// <summary>
/// NodeID, BuildInfo and LicenseInfo are answered here without RTKCheck; any other string goes
/// through RTKCheck and then the core's m.
/// </summary>
public string Config(string configurationString) {
  if(configurationString == "NodeID")
    return BuildInfo.Y();
  if(configurationString == "BuildInfo")
    return "20.0.7877";
  if(configurationString == "LicenseInfo")
    return LicenseHelper.w(73, typeof(Achconverter), rtk, "");
  RTKCheck();
  try {
    return ((StringHelper)obj).m(configurationString);
  }
  catch (GatewayException ex) {
    throw new InPayAchconverterException(ex);
  }
}

    /// <summary>
    /// Like every method below, RTKCheck runs before the core is touched, so a license failure
    /// stops the call first.
    /// </summary>
    public void ConvertACH()
    {
      RTKCheck();
      try {
        obj.ConvertACH();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }

    public void ConvertXML()
    {
      RTKCheck();
      try {
        obj.ConvertXML();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }

    public void Reset()
    {
      RTKCheck();
      try {
        obj.Reset();
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }

    /// <summary>
    /// The stream goes to the core as given; this wrapper neither keeps nor closes it.
    /// </summary>
    public void SetInputStream(Stream inputStream)
    {
      RTKCheck();
      try {
        obj.SetInputStream(inputStream);
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }

    public void SetOutputStream(Stream outputStream)
    {
      RTKCheck();
      try {
        obj.SetOutputStream(outputStream);
      }
      catch (GatewayException ex) {
        throw new InPayAchconverterException(ex);
      }
    }

  #endregion
  }
}
