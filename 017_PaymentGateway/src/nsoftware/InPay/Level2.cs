/*
 * Wraps a PaymentGateway.CustomerProfile as a designer-friendly component holding Level 2 addendum
 * fields (tax, duty, freight, PO number, zip codes, special fields), with a license provider and
 * About editor alongside. The constructor creates the profile, seeds its fields, then takes one of
 * several license paths. AddSpecialField, GetAggregate and most Config keys go through RTKCheck
 * before reaching the profile, while property accessors forward directly and turn GatewayException
 * into InPayLevel2Exception. Errors given to FireError reach OnError, marshalled through
 * InvokeThrough when that control requires it.
 */
namespace nsoftware.InPay {
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;

/// <summary>
/// Named on Level2 through the LicenseProvider attribute, so
/// LicenseManager.Validate(typeof(Level2), ...) lands in GetLicense below.
/// </summary>
internal sealed class Level2ExtraValues : LicenseProvider {
  public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    PaymentGateway.ByteLicense  lic = null;  string key; int opc = 0;
    // Returning null grants no license, which LicenseManager.Validate treats as the type being
    // unlicensed.
    if (null == context) return null;
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      key = null;
      // A SecurityException while reading the saved key is ignored and handled as if no key were
      // saved.
      try { key = context.GetSavedLicenseKey(type, null); }
      catch (System.Security.SecurityException) { }
      if (key != null) {
        lic = new PaymentGateway.ByteLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        // The cast assumes the instance being validated is a Level2; handing it the key means
        // RuntimeLicense and RTKCheck then see the same value.
        Level2 p = (Level2) instance;
        p.RuntimeLicense = key;
      }
      if (lic != null) return lic;
    }
    if (lic == null) {
        // Design-time path, also taken at runtime when no key was saved; a failed lookup leaves
        // key null and nothing is saved.
        key = null;  opc = 0;
        try { key = PaymentGateway.LicenseHelper.GetDevelopmentLicenseKey(21, type, ref opc); }
        catch (Exception) {}
        if (key != null) context.SetSavedLicenseKey(type, key);
    }
    // Every path past the null-context check returns a non-null license, so this provider itself
    // does not reject the instance.
    return new PaymentGateway.ByteLicense(null);
  }
}

#region TypeEditors
/// <summary>
/// Routes the About property's editor to the shared base helper, passing the same number 21 that
/// Level2's license calls use.
/// </summary>
[ComVisible(false)]
public class AboutLevel2TypeEditor : PaymentGateway.TypeEditorBase {
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
    return EditAboutValue(21, context, provider, value);
  }

}
#endregion
/// <summary>
///   Level2 represents an optional additional addendum that can be included with your credit transaction for Business, Corporate or Purchasing Cards.
/// </summary>
 [System.ComponentModel.DefaultEvent("OnError")]
[LicenseProvider(typeof(Level2ExtraValues))]
public class Level2 : System.ComponentModel.Component , PaymentGateway.ILevel2Component {

  #region Private/internal
  /// <summary>
  /// Private token for LockContext/UnlockContext; only code holding this object can unlock a
  /// context it locked.
  /// </summary>
  private static readonly Object licenseManagerLock = new Object();
  private static object httpCtx = null;
  /// <summary>
  /// Returns the cached httpCtx when set, else what GetHttpContextBase yields; any exception
  /// becomes null, which sends the constructor to the plain Validate path.
  /// </summary>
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
  /// <summary>
  /// Every public constructor funnels into the (container, rtk) overload; a null rtk selects the
  /// LicenseManager paths instead of a direct key check.
  /// </summary>
  public Level2() : this(null, null) { }
  public Level2(string rtk) : this(null, rtk) { }
  public Level2(System.ComponentModel.IContainer container) : this(container, null) { }
  /// <summary>
  /// Set once a license check has passed or checks are disabled; RTKCheck reads it to skip repeat
  /// validation.
  /// </summary>
  private bool rtk_pass = false;
  public Level2(System.ComponentModel.IContainer container, string rtk) {
    // Joining the container first lets the container dispose this component along with its other
    // members.
    if (container != null) container.Add(this);

    // A GatewayException during setup is swallowed so construction still reaches the license
    // checks below.
    try { 
      syncObj = new Object();

      obj = new PaymentGateway.CustomerProfile(this, syncObj);    
        // Seeds each text field with an empty string and the tax-exempt code with 0 before any
        // caller assignment.
        obj.SetDutyAmount("");
        obj.SetFreightAmount("");
        obj.SetPONumber("");
        obj.SetShipFromZip("");
        obj.SetShipToZip("");
        obj.SetTaxAmount("");
        obj.SetTaxExempt(0);
    } catch (PaymentGateway.GatewayException ) { }
    
    // License paths are tried in order: checks disabled, explicit key, HTTP-context runtime
    // validation, then plain LicenseManager validation.
    if (PaymentGateway.StringHelper.IsLicenseCheckDisabled()) {
        rtk_pass = true;
    }
    else if (rtk != null) {
        // The key is stored before RTKCheck because RTKCheck validates whatever rtk holds at the
        // time of the call.
        this.rtk = rtk;
        RTKCheck();
    }
    else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // Holding the type-wide monitor on LicenseManager keeps other threads from swapping
      // CurrentContext between the save and the restore below.
      bool lockTaken = false;
      try {
        Monitor.Enter(typeof(System.ComponentModel.LicenseManager), ref lockTaken);
        System.ComponentModel.LicenseContext context = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          // A RuntimeLicenseContext replaces the current one for this single validation, and
          // LockContext stops other code from changing it meanwhile.
          System.ComponentModel.LicenseManager.CurrentContext = new PaymentGateway.RuntimeLicenseContext();
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          // On this path the returned license is not kept in lob, and any exception, a
          // LicenseException included, is swallowed.
          System.ComponentModel.LicenseManager.Validate(typeof(Level2), this);
        } catch (Exception) {
        } finally {
          // Unlocking must come before the restore, since setting CurrentContext while it is
          // locked throws InvalidOperationException.
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = context;
        }
      } finally {
        // lockTaken guards the exit so a failed Enter never releases a monitor this thread does
        // not hold.
        if (lockTaken) Monitor.Exit(typeof(System.ComponentModel.LicenseManager));
      }
    } else {      
      // Default path: the granted license is kept in lob so MyDispose can dispose it; a
      // LicenseException here escapes the constructor.
      lob = System.ComponentModel.LicenseManager.Validate(typeof(Level2), this);
    }
  }

  /// <summary>
  /// Assigned only by the plain Validate path, so it stays null after the other license paths.
  /// </summary>
  System.ComponentModel.License  lob;  // keeps track of the license
  string rtk;
  /// <summary>
  /// Validates rtk at most once per instance; rtk_pass is set only after ValidateRuntimeLicense
  /// returns, so if that call throws, the next guarded call tries again.
  /// </summary>
  void RTKCheck() {
    if (!(rtk_pass)) {
      PaymentGateway.LicenseHelper.ValidateRuntimeLicense(21, typeof(Level2), rtk);
      rtk_pass = true;
    }
  }
  /// <summary>
  /// Disposes the held license once, clearing lob so a second call skips it, then disposes the
  /// profile if it was created.
  /// </summary>
  void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }
  protected override void Dispose(bool disposing) {
    // base.Dispose runs in finally so the component still leaves its container when MyDispose
    // throws.
    try { MyDispose(); } finally { base.Dispose(disposing); }
  }
  private PaymentGateway.CustomerProfile obj;
  #endregion
  #region Public
  /// <summary>
  ///   Information about the component. Click to visit the product web page.
  /// </summary>
  [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
  [System.ComponentModel.DefaultValue("E-Payment Integrator 2020 - www.vendor.example")]
  [System.ComponentModel.ParenthesizePropertyName(true)]
  [Editor(typeof(AboutLevel2TypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
  public string About { get { return "E-Payment Integrator 2020 [Build 7877]"; } set {} }
  /// <summary>
  ///   Runtime license key (derived automatically from the development license).
  /// </summary>  
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Category("Level2")]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
    get {
      // A non-empty cached key wins; an empty string counts as unset and triggers the
      // development-key lookup.
      if (rtk != null && rtk.Length > 0) {
        return rtk;
      }
      try {
        int opc = 0;
        // The looked-up key is cached in rtk for later reads and RTKCheck; if the lookup throws,
        // rtk keeps its previous value.
        rtk = PaymentGateway.LicenseHelper.GetDevelopmentLicenseKey(21, typeof(Level2), ref opc);
      } catch (Exception) {}
      // Never returns null: an unset key reads as an empty string.
      return rtk == null ? "" : rtk;
    }
    set {
      // Null and empty values are ignored. Setting "-" clears the key: the first line stores "-"
      // because its length is 1, then the next line replaces it with null, so the following read
      // falls back to the development-key lookup.
      if (value != null && value.Length > 0) rtk = value;
      if (value == "-") rtk = null;
    }
  }

  /// <summary>
  ///   Information about errors during data delivery.
  /// </summary>
  [System.ComponentModel.Description("Information about errors during data delivery.")]
  public event Level2.OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, Level2ErrorEventArgs e);

  /// <summary>
  ///   FireError fires an error event with the given arguments.
  ///   <b>Note: this method is intended for internal use only.</b>
  /// </summary>
  /// <param name="errorCode">Error Code</param>
  /// <param name="description">Description of the error.</param>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    // With no handler attached, no arguments are built and nothing is raised.
    if (OnError != null) {
      Level2ErrorEventArgs e = new Level2ErrorEventArgs();
      e.Charset = obj.GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        // Handlers run on the calling thread unless an InvokeThrough control exists and reports
        // InvokeRequired, in which case the call is marshalled to that control's thread.
        if ((invoker == null) || (!(invoker.InvokeRequired))) {
          OnError(this, e);
        } else {
          InvokeEvent(OnError, e);
        }
      } catch (Exception ex) {
        // A handler exception is not rethrown to the caller; it is wrapped with code -1 and passed
        // to the profile's ReportError.
        PaymentGateway.GatewayException ie = new PaymentGateway.GatewayException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.ReportError(ie);
      }
    }
  }

  /// <summary>
  /// Raises OnError straight from a GatewayException's code and description, with no charset, no
  /// marshalling and no guard around the handler.
  /// </summary>
  private void ReportEventError(PaymentGateway.GatewayException ce) {
    if (OnError != null) {
      Level2ErrorEventArgs oee = new Level2ErrorEventArgs();
      oee._ErrorCode = ce.GetCode();
      oee._Description = ce.GetDescription();
      OnError(this, oee);
    }
  }
  /// <summary>
  /// Control whose thread receives event calls; null means events run on the raising thread.
  /// </summary>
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
  /// Marshals an event to invoker's thread and waits for it to finish; syncObj is held for the
  /// whole call, so marshalled events raised from this instance run one at a time.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs){
    lock(syncObj){
      IAsyncResult ar = invoker.BeginInvoke(onEventDelegate, new object[]{this, onEventArgs});
      // Loops until the marshalled call reports completion, pausing through ThreadWaiter.Wait on
      // syncObj between checks.
      while (!ar.IsCompleted){
        PaymentGateway.ThreadWaiter.Wait(syncObj, 10);
      }
      // EndInvoke finishes the call and lets an exception thrown by the handler surface here,
      // where FireError's catch receives it.
      invoker.EndInvoke(ar);
    }
  }

  /// <summary>
  ///   Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>
  [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    get {
      // Both directions delegate to the profile; the component keeps no copy of its own.
      return obj.GetSyncRoot();
    }
    set {
      obj.SetSyncRoot(value);
    }
  }

  /// <summary>
  ///   Duty fees (if any) for imported goods.
  /// </summary>
  /// <remarks>
  ///    This is the total customs duty portion of the order.
  /// </remarks>
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Category("Level2")]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Description("Duty fees (if any) for imported goods.")]
  public string DutyAmount {
    get {
      try {
        // Accessors like this one skip RTKCheck and convert only GatewayException into
        // InPayLevel2Exception; any other exception passes through unchanged.
        return obj.GetDutyAmount();
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
    set {
      try {
        obj.SetDutyAmount(value);
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
  }
  /// <summary>
  ///   Shipping charges associated with this transaction.
  /// </summary>
  /// <remarks>
  ///   This is the total shipping portion of the order.
  /// </remarks>
  [System.ComponentModel.Description("Shipping charges associated with this transaction.")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Category("Level2")]
  public string FreightAmount {
    get {
      try {
        return obj.GetFreightAmount();
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
    set {
      try {
        obj.SetFreightAmount(value);
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
  }
  /// <summary>
  ///   Purchase order number assigned by the merchant.
  /// </summary>
  [System.ComponentModel.Description("Purchase order number assigned by the merchant.")]
  [System.ComponentModel.Category("Level2")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
  public string PONumber {
    get {
      try {
        return obj.GetPONumber();
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
    set {
      try {
        obj.SetPONumber(value);
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
  }
  /// <summary>
  ///   Zip code the goods are being shipped from.
  /// </summary>
  [System.ComponentModel.Category("Level2")]
  [System.ComponentModel.Description("Zip code the goods are being shipped from.")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
  public string ShipFromZip {
    get {
      try {
        return obj.GetShipFromZip();
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
    set {
      try {
        obj.SetShipFromZip(value);
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
  }
  /// <summary>
  ///   Zip code the goods are being shipped TO.
  /// </summary>
  [System.ComponentModel.Description("Zip code the goods are being shipped TO.")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Category("Level2")]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
  public string ShipToZip {
    get {
      try {
        return obj.GetShipToZip();
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
    set {
      try {
        obj.SetShipToZip(value);
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
  }
  /// <summary>
  ///   A list of additional fields to send in the request.
  /// </summary>
  [System.ComponentModel.Description("A list of additional fields to send in the request.")]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
  [System.ComponentModel.Browsable(false)]
  [System.ComponentModel.Category("Level2")]
  public EPSpecialFieldList SpecialFields {
    get {
      try {
        // Each read builds a new EPSpecialFieldList around the profile's current special-field
        // data.
        return new EPSpecialFieldList(obj.GetSpecialFields(), false);
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
  }
  /// <summary>
  ///   Sales tax charged in addition to the original TransactionAmount.
  /// </summary>
  [System.ComponentModel.Description("Sales tax charged in addition to the original TransactionAmount.")]
  [System.ComponentModel.DefaultValue("")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.Category("Level2")]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
  public string TaxAmount {
    get {
      try {
        return obj.GetTaxAmount();
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
    set {
      try {
        obj.SetTaxAmount(value);
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
  }
  /// <summary>
  ///   Specifies the tax exempt status of the transaction.
  /// </summary>
  [System.ComponentModel.Category("Level2")]
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
  [System.ComponentModel.Description("Specifies the tax exempt status of the transaction.")]
  [System.ComponentModel.DefaultValue(Level2TaxExempts.teNotProvided)]
  public Level2TaxExempts TaxExempt {
    get {
      try {
        // The enum and the profile's integer code convert by plain casts, so an integer with no
        // named member still comes back as a Level2TaxExempts value.
        return (Level2TaxExempts) obj.GetTaxExempt();
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
    set {
      try {
        obj.SetTaxExempt((int)(value));
      }
      catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
    }
  }
  /// <summary>
  ///   Creates a new Special Field based in the given information and adds it to the SpecialFields collection.
  /// </summary>
  /// <param name="name">Name of the field.</param>
  /// <param name="value">Value of the field.</param>
  public void AddSpecialField(string name, string value) {
    // If RTKCheck throws, the field never reaches the profile.
    RTKCheck();
    try {
      obj.SetSpecialField(name, value);
    }
    catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
  }

public string Config(string configurationString) {
    // NodeID, BuildInfo and LicenseInfo are answered before RTKCheck, so they work even when the
    // runtime check would fail; every other string reaches the profile's Config only after the
    // check. For example, Config("BuildInfo") returns the fixed build string without touching obj.
    if (configurationString == "NodeID") {
      return PaymentGateway.BuildInfo.GetNodeId();
    }
    if (configurationString == "BuildInfo") { return "20.0.7877"; }
    if (configurationString == "LicenseInfo") { return PaymentGateway.LicenseHelper.GetLicenseInfo(21, typeof(Level2), rtk, ""); }
    RTKCheck();
    try {
      return obj.Config(configurationString);
    }
    catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
  }
  /// <summary>
  ///   This method returns a string containing the aggregate of the Level 2 addendum.
  /// </summary>
public string GetAggregate() {
    // Runs the license check first, then returns the profile's ToXml result.
    RTKCheck();
    try {
      return obj.ToXml();
    }
    catch (PaymentGateway.GatewayException ex) { throw new InPayLevel2Exception(ex); }
  }
  #endregion

}
}
