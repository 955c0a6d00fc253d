/*
 * Wraps a PaymentGateway.Level3Transaction as a component for Level 3 line-item addenda, following
 * the same license, event and wrapping scheme as the Level 2 component but with the number 22 and
 * InPayLevel3Exception. The constructor builds the transaction, then picks a license path;
 * AddSpecialField, GetAggregate and most Config keys pass RTKCheck before touching the
 * transaction. LineItems and SpecialFields hand out fresh list wrappers over the transaction's
 * data, and FireError routes errors to OnError, marshalled through InvokeThrough when needed.
 */
namespace nsoftware.InPay {
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

/// <summary>
/// Bound to Level3 by its LicenseProvider attribute; it reads a saved runtime key or, failing that,
/// saves a development key into the context.
/// </summary>
internal sealed class Level3ExtraValues : LicenseProvider {
  public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    PaymentGateway.ByteLicense  lic = null;  string key; int opc = 0;
    // A null context yields no license, so Validate reports Level3 as unlicensed.
    if (null == context) return null;
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      key = null;
      try { key = context.GetSavedLicenseKey(type, null); }
      catch (System.Security.SecurityException) { }
      if (key != null) {
        lic = new PaymentGateway.ByteLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        // Pushes the saved key into the instance so later RTKCheck calls validate the same key;
        // the cast fails for any instance that is not a Level3.
        Level3 p = (Level3) instance;
        p.RuntimeLicense = key;
      }
      if (lic != null) return lic;
    }
    // Any exception from the development-key lookup leaves key null, and then nothing is written
    // to the context.
    if (lic == null) {
        key = null;  opc = 0;
        try { key = PaymentGateway.LicenseHelper.GetDevelopmentLicenseKey(22, type, ref opc); }
        catch (Exception) {}
        if (key != null) context.SetSavedLicenseKey(type, key);
    }
    // Both design time and runtime without a saved key end here with a non-null license.
    return new PaymentGateway.ByteLicense(null);
  }
}

#region TypeEditors
/// <summary>
/// About editor that defers to the base helper with the same number 22 used by Level3's license
/// calls.
/// </summary>
[ComVisible(false)]
public class AboutLevel3TypeEditor : PaymentGateway.TypeEditorBase {
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
    return EditAboutValue(22, context, provider, value);
  }

}
#endregion
/// <summary>
///   Level3 represents an optional line item detail addendum that can be included with your credit transaction for Business, 
///   Corporate or Purchasing Cards.
/// </summary>
 [System.ComponentModel.DefaultEvent("OnError")]
[LicenseProvider(typeof(Level3ExtraValues))]
public class Level3 : System.ComponentModel.Component , PaymentGateway.ILevel3Component {

  #region Private/internal
  /// <summary>
  /// Token that lets this class unlock the LicenseManager context it locks during HTTP-context
  /// validation.
  /// </summary>
  private static readonly Object licenseManagerLock = new Object();
  private static object httpCtx = null;
  private static object GetHttpContext() {
    try {
      return httpCtx == null ? GetHttpContextBase() : httpCtx;
    } catch {
      return null;
    }
  }
  private static object GetHttpContextBase() {
    return null;
  }
  public Level3() : this(null, null) { }
  public Level3(string rtk) : this(null, rtk) { }
  public Level3(System.ComponentModel.IContainer container) : this(container, null) { }
  private bool rtk_pass = false;
  /// <summary>
  /// Container registration happens before anything else so the container owns disposal even if
  /// later steps fail.
  /// </summary>
  public Level3(System.ComponentModel.IContainer container, string rtk) {
    if (container != null) container.Add(this);

    try { 
      syncObj = new Object();

      // Unlike the Level 2 constructor, no field defaults are set here; the transaction starts
      // with whatever its own constructor provides.
      obj = new PaymentGateway.Level3Transaction(this, syncObj);    
    } catch (PaymentGateway.GatewayException ) { }
    
    // First matching branch wins: disabled checks pass immediately, an explicit key is validated
    // at once, and otherwise LicenseManager decides.
    if (PaymentGateway.StringHelper.IsLicenseCheckDisabled()) {
        rtk_pass = true;
    }
    else if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
    }
    else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      bool lockTaken = false;
      try {
        // Locks on the LicenseManager type so the context swap below is not interleaved with
        // another thread's swap.
        Monitor.Enter(typeof(System.ComponentModel.LicenseManager), ref lockTaken);
        System.ComponentModel.LicenseContext context = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          // The temporary RuntimeLicenseContext serves only this Validate call and is locked
          // against replacement until the finally block.
          System.ComponentModel.LicenseManager.CurrentContext = new PaymentGateway.RuntimeLicenseContext();
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          // Validation failures on this path are swallowed and the license is not stored in lob.
          System.ComponentModel.LicenseManager.Validate(typeof(Level3), this);
        } catch (Exception) {
        } finally {
          // UnlockContext must run before restoring the saved context, because a locked
          // CurrentContext cannot be reassigned.
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = context;
        }
      } finally {
        if (lockTaken) Monitor.Exit(typeof(System.ComponentModel.LicenseManager));
      }
    } else {      
      // Only this path keeps the granted license, for disposal in MyDispose; a LicenseException
      // here propagates to the caller of the constructor.
      lob = System.ComponentModel.LicenseManager.Validate(typeof(Level3), this);
    }
  }

  System.ComponentModel.License  lob;  // keeps track of the license
  string rtk;
  /// <summary>
  /// Runs ValidateRuntimeLicense until one call returns normally; after that, rtk_pass makes every
  /// later check a no-op.
  /// </summary>
  void RTKCheck() {
    if (!(rtk_pass)) {
      PaymentGateway.LicenseHelper.ValidateRuntimeLicense(22, typeof(Level3), rtk);
      rtk_pass = true;
    }
  }
  /// <summary>
  /// lob is cleared after disposal so repeated Dispose calls do not dispose the license twice.
  /// </summary>
  void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }
  protected override void Dispose(bool disposing) {
    // The finally block ensures base cleanup, including removal from the container, even when
    // MyDispose fails.
    try { MyDispose(); } finally { base.Dispose(disposing); }
  }
  private PaymentGateway.Level3Transaction obj;
  #endregion
  #region Public
  /// <summary>
  ///   Information about the component. Click to visit the product web page.
  /// </summary>
  [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
  [System.ComponentModel.DefaultValue("E-Payment Integrator 2020 - www.vendor.example")]
  [System.ComponentModel.ParenthesizePropertyName(true)]
  [Editor(typeof(AboutLevel3TypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
  public string About { get { return "E-Payment Integrator 2020 [Build 7877]"; } set {} }
  /// <summary>
  ///   Runtime license key (derived automatically from the development license).
  /// </summary>  
  [System.ComponentModel.Category("Level3")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
  [System.ComponentModel.DefaultValue("")]
  public string RuntimeLicense {
    get {
      // Empty and null both mean no key yet, which sends the getter to the development-key lookup.
      if (rtk != null && rtk.Length > 0) {
        return rtk;
      }
      try {
        int opc = 0;
        rtk = PaymentGateway.LicenseHelper.GetDevelopmentLicenseKey(22, typeof(Level3), ref opc);
      } catch (Exception) {}
      return rtk == null ? "" : rtk;
    }
    set {
      // An empty or null assignment leaves the key as it was; "-" is stored and then immediately
      // cleared to null.
      if (value != null && value.Length > 0) rtk = value;
      if (value == "-") rtk = null;
    }
  }

  /// <summary>
  ///   Information about errors during data delivery.
  /// </summary>
  [System.ComponentModel.Description("Information about errors during data delivery.")]
  public event Level3.OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, Level3ErrorEventArgs e);

  /// <summary>
  ///   FireError fires an error event with the given arguments.
  ///   <b>Note: this method is intended for internal use only.</b>
  /// </summary>
  /// <param name="errorCode">Error Code</param>
  /// <param name="description">Description of the error.</param>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      Level3ErrorEventArgs e = new Level3ErrorEventArgs();
      // The transaction's charset travels with the error so handlers know how the description text
      // is encoded.
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        // Marshalling is used only when an InvokeThrough control is set and reports that the
        // current thread is not its owner.
        if ((invoker == null) || (!(invoker.InvokeRequired))) {
          OnError(this, e);
        } else {
          InvokeEvent(OnError, e);
        }
      } catch (Exception ex) {
        // Exceptions from the handler are reported to the transaction with code -1 instead of
        // propagating out of FireError.
        PaymentGateway.GatewayException ie = new PaymentGateway.GatewayException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.ReportError(ie);
      }
    }
  }

  /// <summary>
  /// Direct OnError raise from a GatewayException, without the charset, marshalling or exception
  /// wrapping that FireError adds.
  /// </summary>
  private void ReportEventError(PaymentGateway.GatewayException ce) {
    if (OnError != null) {
      Level3ErrorEventArgs oee = new Level3ErrorEventArgs();
      oee._ErrorCode = ce.GetCode();
      oee._Description = ce.GetDescription();
      OnError(this, oee);
    }
  }
  private System.Windows.Forms.Control invoker;

  /// <summary>
  ///   If set to a valid Control, all event calls are synchronized through it.
  /// </summary>
  [System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DefaultValue(null)]
  public System.Windows.Forms.Control InvokeThrough {
    get { return invoker; }
    set { invoker = value; }
  }

  private object syncObj;

  /// <summary>
  /// Blocks the raising thread under syncObj until the control's thread has run the handler, then
  /// completes the call with EndInvoke.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs){
    lock(syncObj){
      IAsyncResult ar = invoker.BeginInvoke(onEventDelegate, new object[]{this, onEventArgs});
      while (!ar.IsCompleted){
        PaymentGateway.ThreadWaiter.Wait(syncObj, 10);
      }
      // Any exception thrown on the control's thread resurfaces from EndInvoke and is caught by
      // FireError.
      invoker.EndInvoke(ar);
    }
  }

  /// <summary>
  ///   Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>
  [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
  [System.ComponentModel.Browsable(false)]
  public object SyncRoot {
    get {
      // The sync root lives in the transaction; this property only passes it through.
      return obj.GetSyncRoot();
    }
    set {
      obj.SetSyncRoot(value);
    }
  }

  /// <summary>
  /// A collection of line items to be included in the Level 3 addendum.
  /// </summary>
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Category("Level3")]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("A collection of line items to be included in the Level 3 addendum.")]
  public EPLineItemList LineItems {
    get {
      try {
        // Each read returns a new EPLineItemList wrapper over the transaction's line items,
        // without a license check.
        return new EPLineItemList(obj.GetLineItems(), false);
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel3Exception(ex); }
    }
  }
  /// <summary>
  ///   A list of additional fields to send in the request.
  /// </summary>
  [System.ComponentModel.Category("Level3")]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Description("A list of additional fields to send in the request.")]
  public EPSpecialFieldList SpecialFields {
    get {
      try {
        // Fresh wrapper per read; GatewayException from the transaction becomes
        // InPayLevel3Exception.
        return new EPSpecialFieldList(obj.GetSpecialFields(), false);
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel3Exception(ex); }
    }
  }
  /// <summary>
  ///   Creates a new Special Field based in the given information and adds it to the SpecialFields collection.
  /// </summary>
  /// <param name="name">Name of the field.</param>
  /// <param name="value">Value of the field.</param>
  public void AddSpecialField(string name, string value) {
    // The license check precedes the add, so a throwing check leaves the special fields untouched.
    RTKCheck();
    try {
      obj.SetSpecialField(name, value);
    }
    catch (PaymentGateway.GatewayException ex) { throw new InPayLevel3Exception(ex); }
  }

public string Config(string configurationString) {
    // The three informational keys bypass RTKCheck and the transaction; for example "LicenseInfo"
    // asks LicenseHelper with the current rtk, while any unknown key is forwarded to the
    // transaction after the check.
    if (configurationString == "NodeID") {
      return PaymentGateway.BuildInfo.GetNodeId();
    }
    if (configurationString == "BuildInfo") { return "20.0.7877"; }
    if (configurationString == "LicenseInfo") { return PaymentGateway.LicenseHelper.GetLicenseInfo(22, typeof(Level3), rtk, ""); }
    RTKCheck();
    try {
      return obj.Config(configurationString);
    }
    catch (PaymentGateway.GatewayException ex) { throw new InPayLevel3Exception(ex); }
  }
  /// <summary>
  ///   This method returns a string containing the aggregate of the Level 3 addendum.
  /// </summary>
public string GetAggregate() {
    // GetAggregate requires a passing license check before the transaction's ToXml output is
    // returned.
    RTKCheck();
    try {
      return obj.ToXml();
    }
    catch (PaymentGateway.GatewayException ex) { throw new InPayLevel3Exception(ex); }
  }
  #endregion

}
}
