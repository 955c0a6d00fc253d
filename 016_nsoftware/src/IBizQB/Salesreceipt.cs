/*
 * Exposes a sales receipt as a web control. Its properties, line-item indexers and methods, apart
 * from About, forward to one SalesreceiptImpl held in obj. Text crosses that boundary as UTF-16
 * byte arrays, and setters and methods rewrap IBizQBException from the core as
 * IBizQBSalesreceiptException. The constructor builds obj, binds one indexer object per line-item
 * field to it, and seeds text fields with empty strings and flags with false. It then validates a
 * license along a path chosen by runtime, init string, request origin and usage mode. Dispose
 * releases that license and obj.
 */
namespace nsoftware.IBizQB {
using nsoftware.core;

using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Resources;
using System.Text;
using System.Web;
using System.Web.UI;


/// <summary>
///   The Salesreceipt component is used to manage a SalesReceipt within QuickBooks.
/// </summary>
/// <remarks>
///   <para>
///     This component is used for managing SalesReceipts, from creating a SalesReceipt
///     to deleting it.
///   </para>
///   <para>
///     Salesreceipt includes methods for adding new SalesReceipts (see the Add method).
///     It also includes methods for retrieving and deleting SalesReceipts (using the Get
///     and Delete methods respectively).
///     </para>
///   <para>
///     Salesreceipt supports many SalesReceipt attributes that hold the general information
///     that comprises the SalesReceipt.  These attributes are named after the attribute names
///     holding the data in QuickBooks itself.
///   </para>
/// </remarks>
[DefaultEvent("OnWarning")]
[LicenseProviderAttribute(typeof(SalesreceiptExtraValues))]
public partial class Salesreceipt : Control, nsoftware.core.iSalesreceipt {

  /// <summary>
  /// Single core object behind the component, shared as state by every accessor here. The
  /// constructor hands this same reference to each indexer, so all sixteen indexers and the scalar
  /// properties read and write one core state.
  /// </summary>
  internal nsoftware.core.SalesreceiptImpl obj;


  /// <summary>
  /// Holds the License returned by the plain LicenseManager.Validate branch of the constructor. It
  /// stays null on the Mono, init-string, local-host and web-runtime paths. MyDispose disposes it
  /// once and then clears it.
  /// </summary>
  System.ComponentModel.License lob;

  /// <summary>
  /// Static key for LockContext and UnlockContext, so the substituted LicenseContext cannot be
  /// swapped out by other code while Validate runs. Because it is static, all instances use the
  /// same key, and unlocking needs this exact object.
  /// </summary>
  private static readonly object licenseManagerLock = new object();

  // this can be modified for user-defined render behavior (only seen during debug/design)
  private static string aspxRenderTemplate = @"<table cellpadding=4 cellspacing=0 style=""font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow"">
              <tr><td nowrap><span style=""font-weight:bold"">{0}</span> - {1}</td></tr>
              <tr><td>{2}</td></tr>
            </table>";

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemNameIndexer { 
    /// <summary>
    /// Reference to the component's core object, supplied by the Salesreceipt constructor; the
    /// indexer keeps no line data of its own, so every read goes back to the core.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    /// <summary>
    /// Accepts Object and casts it, so passing anything other than a SalesreceiptImpl throws
    /// InvalidCastException at construction time rather than on first use.
    /// </summary>
    internal ItemNameIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    /// <summary>
    /// The index goes to the core unchanged; this class applies no bounds check, so any range rule
    /// for index, and the result of a negative one, are decided by the core.
    /// </summary>
    public string this[int index] {

      get {
    try {
      // The core returns the name as UTF-16 little-endian bytes. For example, bytes 41 00 42 00
      // decode to "AB" and an empty array decodes to an empty string.
      return Encoding.Unicode.GetString(this.obj.GetItemName(index));
    }
    catch (IBizQBException e) {
      // Only IBizQBException is rewrapped into the Salesreceipt-specific type; any other exception
      // from the core passes through unchanged.
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      // The value is encoded to UTF-16 before the call. A null value makes GetBytes throw
      // ArgumentNullException, which is not an IBizQBException and so escapes without rewrapping.
      obj.SetItemName(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      // Same rewrap as the getter, so reads and writes on this indexer surface core errors with
      // one exception type.
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemIdIndexer { 
    /// <summary>
    /// Same shape as ItemNameIndexer: a private reference to the shared core object, with text
    /// converted to and from UTF-16 at this boundary.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemIdIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    /// <summary>
    /// ItemId[i] and ItemName[i] are separate core fields reached through separate indexers; this
    /// class does nothing to keep the two consistent.
    /// </summary>
    public string this[int index] {

      get {
    try {
      return Encoding.Unicode.GetString(this.obj.GetItemId(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      // A null id throws ArgumentNullException from GetBytes before the core is called.
      obj.SetItemId(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemAmountIndexer { 
    /// <summary>
    /// Bound to the same core object as the text indexers, but it exchanges numbers instead of
    /// bytes.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemAmountIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    /// <summary>
    /// Amounts travel as plain int values with no encoding step, unlike the string indexers, so no
    /// null case exists here.
    /// </summary>
    public int this[int index] {

      get {
    try {
      // Returns the core's int as is; any scaling of the stored amount is not applied in this
      // class.
      return this.obj.GetItemAmount(index);
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      // The int is handed over unchanged, and the core alone decides whether negative or zero
      // amounts are accepted.
      obj.SetItemAmount(index, value);
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemClassNameIndexer { 
    /// <summary>
    /// Core reference for the class-name field of each line, converted as UTF-16 like the other
    /// text indexers.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemClassNameIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    public string this[int index] {

      get {
    try {
      // Decodes the class name returned for this line index.
      return Encoding.Unicode.GetString(this.obj.GetItemClassName(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      obj.SetItemClassName(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemClassIdIndexer { 
    /// <summary>
    /// Holds the class identifier per line, kept apart from ItemClassName in the core.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemClassIdIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    public string this[int index] {

      get {
    try {
      return Encoding.Unicode.GetString(this.obj.GetItemClassId(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      // Encodes the class id; null throws before the core call and is not rewrapped.
      obj.SetItemClassId(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemDescriptionIndexer { 
    /// <summary>
    /// Text indexer for per-line descriptions; the text is decoded in full with no length limit
    /// applied here.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemDescriptionIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    public string this[int index] {

      get {
    try {
      return Encoding.Unicode.GetString(this.obj.GetItemDescription(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      // The description may contain any characters, because UTF-16 can encode every string value.
      obj.SetItemDescription(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemGroupNameIndexer { 
    /// <summary>
    /// Text indexer for the group name of each line, forwarding to its own pair of core accessors.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemGroupNameIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    public string this[int index] {

      get {
    try {
      return Encoding.Unicode.GetString(this.obj.GetItemGroupName(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      obj.SetItemGroupName(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemGroupIdIndexer { 
    /// <summary>
    /// Text indexer for the group identifier of each line.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemGroupIdIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    public string this[int index] {

      get {
    try {
      return Encoding.Unicode.GetString(this.obj.GetItemGroupId(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      obj.SetItemGroupId(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemQuantityIndexer { 
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemQuantityIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    /// <summary>
    /// Quantity is exchanged as an int, so fractional quantities cannot pass through this indexer.
    /// </summary>
    public int this[int index] {

      get {
    try {
      return this.obj.GetItemQuantity(index);
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      // The value reaches the core unchanged, so zero and negative quantities are forwarded
      // without checks.
      obj.SetItemQuantity(index, value);
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemRateIndexer { 
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemRateIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    /// <summary>
    /// Rate per line as an int, read and written with no conversion.
    /// </summary>
    public int this[int index] {

      get {
    try {
      return this.obj.GetItemRate(index);
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      obj.SetItemRate(index, value);
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemRatePercentIndexer { 
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemRatePercentIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    /// <summary>
    /// RatePercent is a separate int field from ItemRate; setting one does not touch the other in
    /// this class.
    /// </summary>
    public int this[int index] {

      get {
    try {
      return this.obj.GetItemRatePercent(index);
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      // Forwarded as is, with no range check against 0 to 100 done here.
      obj.SetItemRatePercent(index, value);
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemPriceLevelIdIndexer { 
    /// <summary>
    /// Text indexer for the price-level identifier of each line.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemPriceLevelIdIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    public string this[int index] {

      get {
    try {
      return Encoding.Unicode.GetString(this.obj.GetItemPriceLevelId(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      obj.SetItemPriceLevelId(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemPriceLevelNameIndexer { 
    /// <summary>
    /// Text indexer for the price-level name of each line.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemPriceLevelNameIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    public string this[int index] {

      get {
    try {
      return Encoding.Unicode.GetString(this.obj.GetItemPriceLevelName(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      obj.SetItemPriceLevelName(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemTaxCodeIdIndexer { 
    /// <summary>
    /// Text indexer for the tax-code identifier of each line.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemTaxCodeIdIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    public string this[int index] {

      get {
    try {
      return Encoding.Unicode.GetString(this.obj.GetItemTaxCodeId(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      obj.SetItemTaxCodeId(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemTaxCodeNameIndexer { 
    /// <summary>
    /// Text indexer for the tax-code name of each line.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemTaxCodeNameIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    public string this[int index] {

      get {
    try {
      return Encoding.Unicode.GetString(this.obj.GetItemTaxCodeName(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      obj.SetItemTaxCodeName(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  ///   Index based accessors.
  /// </summary>
  public class ItemServiceDateIndexer { 
    /// <summary>
    /// Holds per-line service dates as text.
    /// </summary>
    private nsoftware.core.SalesreceiptImpl obj;

    internal ItemServiceDateIndexer(Object obj) {
      this.obj = (nsoftware.core.SalesreceiptImpl) obj;
    }
        
    public string this[int index] {

      get {
    try {
      // The date comes back as a plain string; this class does no date parsing or format check.
      return Encoding.Unicode.GetString(this.obj.GetItemServiceDate(index));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }

      }
      set {
    try {
      // Any string is encoded and sent, so format errors can only show up in the core.
      obj.SetItemServiceDate(index, Encoding.Unicode.GetBytes(value));
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }
  }

  /// <summary>
  /// Backing fields for the public indexer properties, each filled once by the constructor with an
  /// indexer bound to obj.
  /// </summary>
  private ItemNameIndexer _ItemName;
  private ItemIdIndexer _ItemId;
  private ItemAmountIndexer _ItemAmount;
  private ItemClassNameIndexer _ItemClassName;
  private ItemClassIdIndexer _ItemClassId;
  private ItemDescriptionIndexer _ItemDescription;
  private ItemGroupNameIndexer _ItemGroupName;
  private ItemGroupIdIndexer _ItemGroupId;
  private ItemQuantityIndexer _ItemQuantity;
  private ItemRateIndexer _ItemRate;
  private ItemRatePercentIndexer _ItemRatePercent;
  private ItemPriceLevelIdIndexer _ItemPriceLevelId;
  private ItemPriceLevelNameIndexer _ItemPriceLevelName;
  private ItemTaxCodeIdIndexer _ItemTaxCodeId;
  private ItemTaxCodeNameIndexer _ItemTaxCodeName;
  private ItemServiceDateIndexer _ItemServiceDate;


  /// <summary>
  /// Reads HttpContext.Current, which is null when no ASP.NET request is active on the current
  /// thread.
  /// </summary>
  static private Object GetHttpContextBase() {
    Object httpContext = HttpContext.Current;
    return httpContext;
  }
  /// <summary>
  /// Catches any exception from the lookup and returns null, so callers treat a failure the same as
  /// having no request context.
  /// </summary>
  static private Object GetHttpContext() {
    try {
      return GetHttpContextBase();
    } catch {
      return null;
    }
  }
  
  static private bool FromLocalHostBase() {
    Object o = GetHttpContext();
    if (o!=null) {
      try {
        HttpContext HttpContext = (HttpContext)o;
        // Only the first entry of AddressList is compared, so on a machine with several addresses
        // a request from one of the others does not match this test.
        string localhost = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
        if (HttpContext.Request.UserHostAddress.Equals(localhost)) return true; 
        if (HttpContext.Request.UserHostAddress.StartsWith("127.0.0.")) return true;
      }
      catch(Exception) {}
    }
    // Reached with no request context, a non-matching address, or an exception swallowed above;
    // all three give false.
    return false;
  }
  /// <summary>
  /// Second guard around FromLocalHostBase, so any exception that escapes it also ends up as false.
  /// </summary>
  static private bool FromLocalHost() {
    try {
      return FromLocalHostBase();
    } catch {
    }
    return false;
  }

	// Constructors

public Salesreceipt() : this(null, null) {
}
/// <summary>
/// Adds the component to the given container while initstr stays null, so licensing takes one of
/// the paths after the init-string test.
/// </summary>
public Salesreceipt(IContainer container) : this(container, null) {
}
/// <summary>
/// A non-null init string sends the main constructor through the init-string branch and skips
/// LicenseManager validation.
/// </summary>
public Salesreceipt(string initstr) : this(null, initstr) {
}
/// <summary>
/// Every public constructor ends here. The steps run in a fixed order: join the container, build
/// obj, bind the indexers, seed defaults, then license. The indexers must come after obj, because
/// each one stores the reference it is given.
/// </summary>
public Salesreceipt(IContainer container, string initstr) {
  string sInitstr = initstr;
  if (container != null) {
    // Registers the component with the container so it can be sited and disposed along with the
    // container's other components.
    container.Add(this);
  }
  try {
    // The core receives this component, which implements iSalesreceipt; the explicit FireError,
    // FireStatus and FireWarning methods can be reached only through that interface.
    obj = new nsoftware.core.SalesreceiptImpl(this, this);
    // Every indexer gets the same obj, so ItemName[0] and ItemAmount[0] both resolve through one
    // core object.
    ItemName = new ItemNameIndexer(obj);
    ItemId = new ItemIdIndexer(obj);
    ItemAmount = new ItemAmountIndexer(obj);
    ItemClassName = new ItemClassNameIndexer(obj);
    ItemClassId = new ItemClassIdIndexer(obj);
    ItemDescription = new ItemDescriptionIndexer(obj);
    ItemGroupName = new ItemGroupNameIndexer(obj);
    ItemGroupId = new ItemGroupIdIndexer(obj);
    ItemQuantity = new ItemQuantityIndexer(obj);
    ItemRate = new ItemRateIndexer(obj);
    ItemRatePercent = new ItemRatePercentIndexer(obj);
    ItemPriceLevelId = new ItemPriceLevelIdIndexer(obj);
    ItemPriceLevelName = new ItemPriceLevelNameIndexer(obj);
    ItemTaxCodeId = new ItemTaxCodeIdIndexer(obj);
    ItemTaxCodeName = new ItemTaxCodeNameIndexer(obj);
    ItemServiceDate = new ItemServiceDateIndexer(obj);
    // Seeds text fields with an empty UTF-16 string, which is zero bytes. IsPending and
    // IsToBePrinted get false and QBConnectionMode gets 0, matching the DefaultValue attributes on
    // those properties.
    obj.SetBillingAddress(Encoding.Unicode.GetBytes(""));
    obj.SetCheckNumber(Encoding.Unicode.GetBytes(""));
    obj.SetCustomerName(Encoding.Unicode.GetBytes(""));
    obj.SetCustomerId(Encoding.Unicode.GetBytes(""));
    obj.SetCustomerMessageName(Encoding.Unicode.GetBytes(""));
    obj.SetCustomerMessageId(Encoding.Unicode.GetBytes(""));
    obj.SetDepositToAccountId(Encoding.Unicode.GetBytes(""));
    obj.SetDepositToAccountName(Encoding.Unicode.GetBytes(""));
    obj.SetDueDate(Encoding.Unicode.GetBytes(""));
    // Flags are passed as bool directly, with no encoding.
    obj.SetIsPending(false);
    obj.SetIsToBePrinted(false);
    obj.SetMemo(Encoding.Unicode.GetBytes(""));
    obj.SetPaymentMethodId(Encoding.Unicode.GetBytes(""));
    obj.SetPaymentMethodName(Encoding.Unicode.GetBytes(""));
    obj.SetQBResponseAggregate(Encoding.Unicode.GetBytes(""));
    obj.SetQBConnectionString(Encoding.Unicode.GetBytes(""));
    // The raw int 0 is what the QBConnectionMode getter later casts back to
    // SalesreceiptQBConnectionModes.
    obj.SetQBConnectionMode(0);
    obj.SetRefNumber(Encoding.Unicode.GetBytes(""));
    obj.SetSalesRepName(Encoding.Unicode.GetBytes(""));
    obj.SetSalesRepId(Encoding.Unicode.GetBytes(""));
    obj.SetShipDate(Encoding.Unicode.GetBytes(""));
    obj.SetShipMethodName(Encoding.Unicode.GetBytes(""));
    obj.SetShipMethodId(Encoding.Unicode.GetBytes(""));
    obj.SetShippingAddress(Encoding.Unicode.GetBytes(""));
    obj.SetTaxItemName(Encoding.Unicode.GetBytes(""));
    obj.SetTaxItemId(Encoding.Unicode.GetBytes(""));
    // CCAggregate, QBRequestId and QBXMLVersion are not assigned here, so their starting values
    // come from the core. An IBizQBException anywhere in this block is caught below and
    // construction continues to licensing.
    obj.SetTransactionDate(Encoding.Unicode.GetBytes(""));
  } catch (IBizQBException) {
  }
  
  // check for MCS, via Mono (Mono.Runtime), if so dont check for design
  if (System.Type.GetType("Mono.Runtime") != null)
  {
    // Returning here also leaves lob null, so MyDispose has no license to release.
    return;
  }
  // when sInitstr is non-null, it is ide
  if (sInitstr != null) {
    // After this call the constructor returns without any LicenseManager validation, and lob stays
    // null.
    ibq42ba.a(42, typeof(Salesreceipt), sInitstr);
    return;
  }
  // requests from the local host skip the license check
  if (FromLocalHost()) {
    // Local requests return before either validation branch, leaving lob null.
    return;
  }
  // Inside a web request at runtime, the license is validated under a substituted LicenseContext.
  // Otherwise, for example in a designer or outside ASP.NET, plain Validate runs and its License
  // is kept in lob.
  if (GetHttpContext()!=null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
    int licerror;
    // Locking on typeof(LicenseManager) serializes the swap of the process-wide CurrentContext
    // across all instances and threads; other code that locks the same Type object also waits.
    lock (typeof(LicenseManager)) {
      // Saves the previous context so the finally block can restore it whether validation succeeds
      // or throws.
      LicenseContext restore = LicenseManager.CurrentContext;
      try {
        // Installs an nsoftware.core.ibq42gc instance, which must derive from LicenseContext to be
        // assignable to CurrentContext.
        LicenseManager.CurrentContext = new nsoftware.core.ibq42gc();
        // Once locked, CurrentContext cannot be reassigned by code that lacks this key until
        // UnlockContext runs.
        LicenseManager.LockContext(licenseManagerLock); // capture
        // Throws LicenseException when no valid license is found; the License returned on success
        // is discarded, so lob stays null on this path.
        LicenseManager.Validate(typeof(Salesreceipt), this);
      } catch (Exception) {
        // Any exception from Validate ends up here, not only LicenseException. C# requires a ref
        // argument to be definitely assigned, so licerror is set first.
        licerror = 0;
        ibq42ba.a(42, typeof(Salesreceipt), ref licerror); // runtime licensing not ok!, marshal null
      } finally {
        // Unlocking must come before restoring CurrentContext, because assigning CurrentContext
        // while the context is locked throws InvalidOperationException.
        LicenseManager.UnlockContext(licenseManagerLock); // make it available again
        LicenseManager.CurrentContext = restore;
      }
    }
  } else {
    // A failed validation throws LicenseException out of the constructor, after obj and the
    // indexers already exist. On success the License is kept for MyDispose.
    lob = LicenseManager.Validate(typeof(Salesreceipt), this);
  }
}

/// <summary>
/// Releases lob once and then disposes obj. lob is nulled so a repeated call skips it, while
/// obj.Dispose runs on every call.
/// </summary>
void MyDispose() { 
  if (lob != null) {
    lob.Dispose();
    lob = null;
  }
  // After this the indexers still hold references to the disposed core object.
  obj.Dispose();
}

/// <summary>
/// The finally block makes base.Dispose run even when MyDispose throws, so the control's own
/// cleanup is not skipped.
/// </summary>
public override void Dispose() {  
  try {
    MyDispose();
  } finally {
    base.Dispose();
  }
}

/// <summary>
/// Writes the template box only when there is no current HTTP request, so a live page renders
/// nothing for this control.
/// </summary>
protected override void Render(HtmlTextWriter output) {
  if (HttpContext.Current == null) {
    // Fills the template: {0} gets this control's ToString(), {1} gets its ID, and {2} gets a
    // fixed text string.
    output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IBiz Integrator for QuickBooks - V4 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
  }
}

/// <summary>
///   Information about the IBizQB Component.
/// </summary>
[EditorAttribute(typeof(AboutSalesreceiptTypeEditor), typeof(UITypeEditor))]
[ParenthesizePropertyNameAttribute(true)]
public string About {
  // The value is always empty and writes are ignored; the attributes above attach
  // AboutSalesreceiptTypeEditor as its editor in the property grid.
  get {  
    return "";
  }
  set {  }
}


#region Events
  
/// <summary>
///   Information about errors during data delivery.
/// </summary>
[Description("Information about errors during data delivery.")]
public event OnErrorHandler OnError;

    
/// <summary>
///   Shows the progress of the QuickBooks connection.
/// </summary>
[Description("Shows the progress of the QuickBooks connection.")]
public event OnStatusHandler OnStatus;

    
/// <summary>
///   Fired when a warning occurs.
/// </summary>
[Description("Fired when a warning occurs.")]
public event OnWarningHandler OnWarning;

#endregion
    
    /// <summary>
    ///   Number of line items.
    /// </summary>
    [Description("Number of line items.")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(false)]
    public int ItemCount{
      get {
        // Unlike the setter, this getter does not rewrap, so an IBizQBException from GetItemCount
        // reaches callers as is. The same holds for the other property getters.
        return obj.GetItemCount();
      }
      set {
        try {
          // The count goes to the core unchanged, so the core decides what a negative value or a
          // lower count does to existing lines.
          obj.SetItemCount(value);
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

/// <summary>
///   The ItemName property is an indexed-property.
/// </summary>
public ItemNameIndexer ItemName {
  get {
    // Returns the indexer object, not a value. Reading ItemName[2] first fetches this object, then
    // calls its get accessor with 2.
    return _ItemName;
  }
  set {
    // Replaces the bound indexer; the constructor is the only code in this class that assigns it.
    _ItemName = value;
  }
}

/// <summary>
///   The ItemId property is an indexed-property.
/// </summary>
public ItemIdIndexer ItemId {
  get {
    // Same two-step access as ItemName: property first, then the indexer's own get or set.
    return _ItemId;
  }
  set {
    _ItemId = value;
  }
}

/// <summary>
///   The ItemAmount property is an indexed-property.
/// </summary>
public ItemAmountIndexer ItemAmount {
  get {
    // Each read returns the same instance, so callers that cache it keep reaching the same core
    // object.
    return _ItemAmount;
  }
  set {
    _ItemAmount = value;
  }
}

/// <summary>
///   The ItemClassName property is an indexed-property.
/// </summary>
public ItemClassNameIndexer ItemClassName {
  get {
    return _ItemClassName;
  }
  set {
    _ItemClassName = value;
  }
}

/// <summary>
///   The ItemClassId property is an indexed-property.
/// </summary>
public ItemClassIdIndexer ItemClassId {
  get {
    return _ItemClassId;
  }
  set {
    _ItemClassId = value;
  }
}

/// <summary>
///   The ItemDescription property is an indexed-property.
/// </summary>
public ItemDescriptionIndexer ItemDescription {
  get {
    // Returns the description indexer bound at construction.
    return _ItemDescription;
  }
  set {
    _ItemDescription = value;
  }
}

/// <summary>
///   The ItemGroupName property is an indexed-property.
/// </summary>
public ItemGroupNameIndexer ItemGroupName {
  get {
    return _ItemGroupName;
  }
  set {
    _ItemGroupName = value;
  }
}

/// <summary>
///   The ItemGroupId property is an indexed-property.
/// </summary>
public ItemGroupIdIndexer ItemGroupId {
  get {
    return _ItemGroupId;
  }
  set {
    _ItemGroupId = value;
  }
}

/// <summary>
///   The ItemQuantity property is an indexed-property.
/// </summary>
public ItemQuantityIndexer ItemQuantity {
  get {
    // ItemQuantity[i] goes through ItemQuantityIndexer, which exchanges ints with no encoding.
    return _ItemQuantity;
  }
  set {
    _ItemQuantity = value;
  }
}

/// <summary>
///   The ItemRate property is an indexed-property.
/// </summary>
public ItemRateIndexer ItemRate {
  get {
    return _ItemRate;
  }
  set {
    _ItemRate = value;
  }
}

/// <summary>
///   The ItemRatePercent property is an indexed-property.
/// </summary>
public ItemRatePercentIndexer ItemRatePercent {
  get {
    // Returns the percent indexer, which is independent of the one returned by ItemRate.
    return _ItemRatePercent;
  }
  set {
    _ItemRatePercent = value;
  }
}

/// <summary>
///   The ItemPriceLevelId property is an indexed-property.
/// </summary>
public ItemPriceLevelIdIndexer ItemPriceLevelId {
  get {
    return _ItemPriceLevelId;
  }
  set {
    _ItemPriceLevelId = value;
  }
}

/// <summary>
///   The ItemPriceLevelName property is an indexed-property.
/// </summary>
public ItemPriceLevelNameIndexer ItemPriceLevelName {
  get {
    return _ItemPriceLevelName;
  }
  set {
    _ItemPriceLevelName = value;
  }
}

/// <summary>
///   The ItemTaxCodeId property is an indexed-property.
/// </summary>
public ItemTaxCodeIdIndexer ItemTaxCodeId {
  get {
    return _ItemTaxCodeId;
  }
  set {
    _ItemTaxCodeId = value;
  }
}

/// <summary>
///   The ItemTaxCodeName property is an indexed-property.
/// </summary>
public ItemTaxCodeNameIndexer ItemTaxCodeName {
  get {
    return _ItemTaxCodeName;
  }
  set {
    _ItemTaxCodeName = value;
  }
}

/// <summary>
///   The ItemServiceDate property is an indexed-property.
/// </summary>
public ItemServiceDateIndexer ItemServiceDate {
  get {
    // Returns the service-date indexer, whose values are plain strings.
    return _ItemServiceDate;
  }
  set {
    _ItemServiceDate = value;
  }
}
    /// <summary>
    ///   Address to bill to.
    /// </summary>
    [Description("Address to bill to.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string BillingAddress{
      get {
        // Decodes the core's UTF-16 bytes into a string; an empty array yields "".
        return Encoding.Unicode.GetString(obj.GetBillingAddress());
      }
      set {
        try {
          // The value is encoded as UTF-16, two bytes per character here, so "Main St" becomes 14
          // bytes.
          obj.SetBillingAddress(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Credit Card transaction aggregate from the QBMSAuthorize component.
    /// </summary>
    [Description("Credit Card transaction aggregate from the QBMSAuthorize component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [CategoryAttribute("SalesReceipt")]
    [DefaultValue("")]
    [BrowsableAttribute(false)]
    public string CCAggregate{
      get {
        // The aggregate is exchanged as one opaque string; this class neither parses nor splits
        // it.
        return Encoding.Unicode.GetString(obj.GetCCAggregate());
      }
      set {
        try {
          // The constructor never seeds this field, so writing it is the only way this class sets
          // it.
          obj.SetCCAggregate(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Check number (if payment was made by check).
    /// </summary>
    [Description("Check number (if payment was made by check).")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string CheckNumber{
      get {
        // Kept as text, so leading zeros such as "0042" are not lost in this wrapper's encode and
        // decode.
        return Encoding.Unicode.GetString(obj.GetCheckNumber());
      }
      set {
        try {
          obj.SetCheckNumber(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   A reference to the customer or customer job.
    /// </summary>
    [Description("A reference to the customer or customer job.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string CustomerName{
      get {
        return Encoding.Unicode.GetString(obj.GetCustomerName());
      }
      set {
        try {
          // CustomerName and CustomerId are separate core fields set by separate calls; nothing
          // here keeps the pair consistent.
          obj.SetCustomerName(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   A reference to the customer or customer job.
    /// </summary>
    [Description("A reference to the customer or customer job.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string CustomerId{
      get {
        return Encoding.Unicode.GetString(obj.GetCustomerId());
      }
      set {
        try {
          // A null id throws ArgumentNullException from GetBytes, outside the IBizQBException
          // rewrap.
          obj.SetCustomerId(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to message to appear to customer.
    /// </summary>
    [Description("Reference to message to appear to customer.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string CustomerMessageName{
      get {
        return Encoding.Unicode.GetString(obj.GetCustomerMessageName());
      }
      set {
        try {
          // Message name and message id are forwarded independently, like the customer pair.
          obj.SetCustomerMessageName(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to message to appear to customer.
    /// </summary>
    [Description("Reference to message to appear to customer.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string CustomerMessageId{
      get {
        return Encoding.Unicode.GetString(obj.GetCustomerMessageId());
      }
      set {
        try {
          obj.SetCustomerMessageId(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to account where money will be deposited.
    /// </summary>
    [Description("Reference to account where money will be deposited.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string DepositToAccountId{
      get {
        return Encoding.Unicode.GetString(obj.GetDepositToAccountId());
      }
      set {
        try {
          // Account id and account name are two independent core fields.
          obj.SetDepositToAccountId(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to account where money will be deposited.
    /// </summary>
    [Description("Reference to account where money will be deposited.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string DepositToAccountName{
      get {
        return Encoding.Unicode.GetString(obj.GetDepositToAccountName());
      }
      set {
        try {
          obj.SetDepositToAccountName(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Date when payment is due.
    /// </summary>
    [Description("Date when payment is due.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string DueDate{
      get {
        // Dates are plain strings here, with no parsing, so any format check is left to the core.
        return Encoding.Unicode.GetString(obj.GetDueDate());
      }
      set {
        try {
          obj.SetDueDate(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   If true, this transaction has not been completed.
    /// </summary>
    [Description("If true, this transaction has not been completed.")]
    [DefaultValue(false)]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public bool IsPending{
      get {
    // The flag passes through as bool with no conversion in either direction.
    return obj.GetIsPending();
      }
      set {
    try {
      obj.SetIsPending(value);
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }

    /// <summary>
    ///   Whether this transaction is to be printed.
    /// </summary>
    [Description("Whether this transaction is to be printed.")]
    [DefaultValue(false)]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public bool IsToBePrinted{
      get {
    // Read directly from the core with no caching in this class.
    return obj.GetIsToBePrinted();
      }
      set {
    try {
      obj.SetIsToBePrinted(value);
    }
    catch (IBizQBException e) {
      throw new IBizQBSalesreceiptException(e);
    }
    
      }
    }

    /// <summary>
    ///   Memo to appear on internal reports only.
    /// </summary>
    [Description("Memo to appear on internal reports only.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string Memo{
      get {
        // Memo text is sent in full; no length check is made here.
        return Encoding.Unicode.GetString(obj.GetMemo());
      }
      set {
        try {
          obj.SetMemo(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to method of payment.
    /// </summary>
    [Description("Reference to method of payment.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string PaymentMethodId{
      get {
        return Encoding.Unicode.GetString(obj.GetPaymentMethodId());
      }
      set {
        try {
          // PaymentMethodId and PaymentMethodName are forwarded independently.
          obj.SetPaymentMethodId(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to method of payment.
    /// </summary>
    [Description("Reference to method of payment.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string PaymentMethodName{
      get {
        return Encoding.Unicode.GetString(obj.GetPaymentMethodName());
      }
      set {
        try {
          obj.SetPaymentMethodName(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Request aggregate for an Add.
    /// </summary>
    [Description("Request aggregate for an Add.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string QBAddRequestAggregate{
      get {
        // No setter exists; the value comes from the core object alone.
        return Encoding.Unicode.GetString(obj.GetQBAddRequestAggregate());
      }
    }

    /// <summary>
    ///   The last XML response aggregate received from QuickBooks.
    /// </summary>
    [Description("The last XML response aggregate received from QuickBooks.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string QBResponseAggregate{
      get {
        return Encoding.Unicode.GetString(obj.GetQBResponseAggregate());
      }
      set {
        try {
          // Writable, and the constructor clears it, so the value starts empty for each new
          // instance.
          obj.SetQBResponseAggregate(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   An aggregate consisting of various QuickBooks connection properties.
    /// </summary>
    [Description("An aggregate consisting of various QuickBooks connection properties.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string QBConnectionString{
      get {
        return Encoding.Unicode.GetString(obj.GetQBConnectionString());
      }
      set {
        try {
          // The aggregate string is passed whole to the core, which interprets its contents.
          obj.SetQBConnectionString(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   The file currently open in QuickBooks.
    /// </summary>
    [Description("The file currently open in QuickBooks.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [BrowsableAttribute(false)]
    [CategoryAttribute("SalesReceipt")]
    public string QBOpenCompanyFile{
      get {
        // Read-only; the value comes from the core, and this class has no setter for it.
        return Encoding.Unicode.GetString(obj.GetQBOpenCompanyFile());
      }
    }

    /// <summary>
    ///   The mode of connection to QuickBooks.
    /// </summary>
    [Description("The mode of connection to QuickBooks.")]
    [DefaultValue(0)]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public SalesreceiptQBConnectionModes QBConnectionMode{
      get {
        // The cast does no range check, so an int with no named member still comes back as that
        // numeric enum value.
        return (SalesreceiptQBConnectionModes) obj.GetQBConnectionMode();
      }
      set {
        try {
          // Casting to int forwards any enum value, named or not, to the core.
          obj.SetQBConnectionMode((int) value);
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   The Id of the next message to be sent to QuickBooks.
    /// </summary>
    [Description("The Id of the next message to be sent to QuickBooks.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [BrowsableAttribute(false)]
    [CategoryAttribute("SalesReceipt")]
    public string QBRequestId{
      get {
        // Read and written as text through the same UTF-16 conversion as the other string fields.
        return Encoding.Unicode.GetString(obj.GetQBRequestId());
      }
      set {
        try {
          obj.SetQBRequestId(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   The version of QBXML used in the outgoing message.
    /// </summary>
    [Description("The version of QBXML used in the outgoing message.")]
    [DefaultValue("3.0")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [BrowsableAttribute(false)]
    [CategoryAttribute("SalesReceipt")]
    public string QBXMLVersion{
      get {
        // The constructor does not seed this field, so its starting value is whatever the core
        // holds.
        return Encoding.Unicode.GetString(obj.GetQBXMLVersion());
      }
      set {
        try {
          obj.SetQBXMLVersion(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Request aggregate for an Update.
    /// </summary>
    [Description("Request aggregate for an Update.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string QBUpdateRequestAggregate{
      get {
        // Read-only like QBAddRequestAggregate; only the core produces this text.
        return Encoding.Unicode.GetString(obj.GetQBUpdateRequestAggregate());
      }
    }

    /// <summary>
    ///   An alphanumerical identifier generated by the server.
    /// </summary>
    [Description("An alphanumerical identifier generated by the server.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [BrowsableAttribute(false)]
    [CategoryAttribute("SalesReceipt")]
    public string RefId{
      get {
        // No setter exists; the identifier is read from the core.
        return Encoding.Unicode.GetString(obj.GetRefId());
      }
    }

    /// <summary>
    ///   Reference number for the transaction.
    /// </summary>
    [Description("Reference number for the transaction.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string RefNumber{
      get {
        return Encoding.Unicode.GetString(obj.GetRefNumber());
      }
      set {
        try {
          // The reference number is text, so values such as "INV-001" pass through unchanged.
          obj.SetRefNumber(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to (initials of) sales rep.
    /// </summary>
    [Description("Reference to (initials of) sales rep.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string SalesRepName{
      get {
        return Encoding.Unicode.GetString(obj.GetSalesRepName());
      }
      set {
        try {
          // Name and id of the sales rep are separate fields, like the customer pair.
          obj.SetSalesRepName(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to (initials of) sales rep.
    /// </summary>
    [Description("Reference to (initials of) sales rep.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string SalesRepId{
      get {
        return Encoding.Unicode.GetString(obj.GetSalesRepId());
      }
      set {
        try {
          obj.SetSalesRepId(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Total amount of sales tax.
    /// </summary>
    [Description("Total amount of sales tax.")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public int SalesTaxTotal{
      get {
    // An int read from the core, with no setter and no local arithmetic.
    return obj.GetSalesTaxTotal();
      }
    }

    /// <summary>
    ///   Date of shipping.
    /// </summary>
    [Description("Date of shipping.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string ShipDate{
      get {
        return Encoding.Unicode.GetString(obj.GetShipDate());
      }
      set {
        try {
          // Sent as text with no date validation in this class.
          obj.SetShipDate(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to preferred method of shipping.
    /// </summary>
    [Description("Reference to preferred method of shipping.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string ShipMethodName{
      get {
        return Encoding.Unicode.GetString(obj.GetShipMethodName());
      }
      set {
        try {
          // ShipMethodName and ShipMethodId are forwarded independently.
          obj.SetShipMethodName(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to preferred method of shipping.
    /// </summary>
    [Description("Reference to preferred method of shipping.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string ShipMethodId{
      get {
        return Encoding.Unicode.GetString(obj.GetShipMethodId());
      }
      set {
        try {
          obj.SetShipMethodId(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Address to ship to.
    /// </summary>
    [Description("Address to ship to.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string ShippingAddress{
      get {
        return Encoding.Unicode.GetString(obj.GetShippingAddress());
      }
      set {
        try {
          // The address is one string; any line breaks inside it are encoded like any other
          // characters.
          obj.SetShippingAddress(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Gross subtotal; doesn't count taxes/amount already paid.
    /// </summary>
    [Description("Gross subtotal; doesn't count taxes/amount already paid.")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public int Subtotal{
      get {
    // Read-only int, returned exactly as the core reports it.
    return obj.GetSubtotal();
      }
    }

    /// <summary>
    ///   Reference to detailed taxation information.
    /// </summary>
    [Description("Reference to detailed taxation information.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string TaxItemName{
      get {
        return Encoding.Unicode.GetString(obj.GetTaxItemName());
      }
      set {
        try {
          // TaxItemName and TaxItemId are separate core fields.
          obj.SetTaxItemName(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to detailed taxation information.
    /// </summary>
    [Description("Reference to detailed taxation information.")]
    [DefaultValue("")]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public string TaxItemId{
      get {
        return Encoding.Unicode.GetString(obj.GetTaxItemId());
      }
      set {
        try {
          obj.SetTaxItemId(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

    /// <summary>
    ///   Subtotal + SalesTaxTotal.
    /// </summary>
    [Description("Subtotal + SalesTaxTotal.")]
    [DefaultValue(0)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [BrowsableAttribute(true)]
    [CategoryAttribute("SalesReceipt")]
    public int TotalAmount{
      get {
    // Read from the core rather than computed here; this class never adds Subtotal and
    // SalesTaxTotal itself.
    return obj.GetTotalAmount();
      }
    }

    /// <summary>
    ///   Date of transaction.
    /// </summary>
    [Description("Date of transaction.")]
    [DefaultValue("")]
    [CategoryAttribute("SalesReceipt")]
    [BrowsableAttribute(true)]
    public string TransactionDate{
      get {
        return Encoding.Unicode.GetString(obj.GetTransactionDate());
      }
      set {
        try {
          // A null date throws ArgumentNullException from GetBytes and escapes without rewrapping.
          obj.SetTransactionDate(Encoding.Unicode.GetBytes(value));
        }
        catch (IBizQBException e)
        {
      throw new IBizQBSalesreceiptException(e);
        }
      }
    }

public string Config(string configurationString) {
  try {
    // Sends the configuration string and returns the core's reply, both as UTF-16. A null argument
    // fails in GetBytes before the core is reached.
    return Encoding.Unicode.GetString(obj.Config(Encoding.Unicode.GetBytes(configurationString)));
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Adds the SalesReceipt to QuickBooks.
/// </summary>
/// <remarks>
///   Before you call Add, you will need to assign the attributes of Salesreceipt appropriate values.
/// </remarks>
public void Add() {
  try {
    // Works on whatever field values obj holds at the moment of the call.
    obj.Add();
  }
  catch (IBizQBException e) {
    // Each public method below catches only IBizQBException and rewraps it the same way; other
    // exceptions pass through untouched.
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Deletes the SalesReceipt from QuickBooks.
/// </summary>
public void Delete() {
  try {
    // Takes no argument, so the target is chosen from state already held by obj.
    obj.Delete();
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Retrieves a SalesReceipt from QuickBooks.
/// </summary>
/// <remarks>
///   The results will be found in the Salesreceipt attributes.
/// </remarks>
public void Get(string id) {
  try {
    // The id is encoded first, so a null id throws ArgumentNullException before any core call.
    obj.Get(Encoding.Unicode.GetBytes(id));
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Resets the class to its initial state.
/// </summary>
public void Reset() {
  try {
    // Resets state inside obj only. The indexer objects and lob are not replaced, and stay bound
    // to the same core.
    obj.Reset();
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Opens the QuickBooks connection, needed for some special calls.
/// </summary>
public void OpenQBConnection() {
  try {
    // Delegates connection handling to the core; this class keeps no connection state of its own.
    obj.OpenQBConnection();
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Closes the QuickBooks connection, needed for some special calls.
/// </summary>
public void CloseQBConnection() {
  try {
    // Closing also goes straight to the core, and no local state changes.
    obj.CloseQBConnection();
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Imports the specified XML QBXML, into Salesreceipt.
/// </summary>
/// <param name="XMLData">The XML data to import.</param>
public void AXMImport(string XMLData) {
  try {
    // The XML text is encoded and passed as is; no XML parsing takes place in this class.
    obj.AXMImport(Encoding.Unicode.GetBytes(XMLData));
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Returns the full XML QBXML response, for later importing into Salesreceipt.
/// </summary>
public string AXMExport() {
  try {
    // Decodes the core's bytes into one string, with no reformatting.
    return Encoding.Unicode.GetString(obj.AXMExport());
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Sends the current request to the QuickBooks connector.
/// </summary>
public void WebExport() {
  try {
    // No arguments; the request sent is built from state inside obj.
    obj.WebExport();
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Get the status of the request from QuickBooks, based on a Request Id.
/// </summary>
public string CheckRequestStatus(string requestId) {
  try {
    // The request id goes in and the status comes back, both as UTF-16 text.
    return Encoding.Unicode.GetString(obj.CheckRequestStatus(Encoding.Unicode.GetBytes(requestId)));
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Gets a custom user-defined field on a QuickBooks object.
/// </summary>
public string GetCustomField(string fieldName) {
  try {
    // A null field name fails in GetBytes before the core is queried.
    return Encoding.Unicode.GetString(obj.GetCustomField(Encoding.Unicode.GetBytes(fieldName)));
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Sets a custom user-defined field on a QuickBooks object.
/// </summary>
public void SetCustomField(string fieldName, string fieldValue) {
  try {
    // Name and value are encoded separately; null for either throws ArgumentNullException before
    // the core call.
    obj.SetCustomField(Encoding.Unicode.GetBytes(fieldName), Encoding.Unicode.GetBytes(fieldValue));
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}

/// <summary>
///   Cancel all pending transactions.
/// </summary>
public void Cancel() {
  try {
    // Cancellation is handled entirely by the core; nothing in this class changes.
    obj.Cancel();
  }
  catch (IBizQBException e) {
    throw new IBizQBSalesreceiptException(e);
  }

}
}
}
