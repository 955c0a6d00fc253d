/*
 * Wraps one core.ibq42ai object in a Control-derived component that exposes sales-order fields as
 * properties, per-line values as indexer objects, and operations as methods. Every property,
 * indexer and method forwards to a member of that single obj. Strings are converted through
 * core.j2cs.ibq42d.a on the way in and out, and most members turn a core.ibq42ez into an
 * IBizQBSalesorderException. The constructor builds obj, creates the indexers over it, writes
 * empty or false starting values through the same setters the properties use, and then runs a
 * license check whose path depends on the runtime, the init string and the current web request.
 * Events are raised through explicit core.ibq42da members, and Dispose releases the stored License
 * and obj before the base Control.
 */
namespace nsoftware.IBizQB {
  using System;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
  using System.Web;
  using System.Web.UI;
  using System.Net;

  /// <summary>
  /// The Salesorder component adds, retrieves, updates, cancels and deletes QuickBooks sales orders.
  /// </summary>
  [DefaultEvent("OnWarning")]
  [LicenseProvider(typeof(IBizQB.SalesorderExtraValues))]
  public class Salesorder : Control, core.ibq42a {
    /// <summary>
    /// The single core object behind the component. Each indexer keeps its own reference to this
    /// same instance, so assigning a different object here later would leave the existing indexers
    /// reading and writing the old one.
    /// </summary>
    internal core.ibq42ai obj;

    /// <summary>
    /// Holds the License returned by LicenseManager.Validate on the non-web path only; it stays
    /// null on the other constructor paths, and MyDispose disposes and clears it.
    /// </summary>
    private License lob;

    /// <summary>
    /// The event delegate for OnError events.
    /// </summary>
    public delegate void OnErrorHandler(object sender, SalesorderErrorEventArgs e);
    /// <summary>
    /// Backing multicast delegates for the three events. Null means no subscribers, and each raise
    /// method checks for that before building any event args.
    /// </summary>
    private OnErrorHandler errorHandler;
    private OnStatusHandler statusHandler;
    private OnWarningHandler warningHandler;

    /// <summary>
    /// Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError {
      // Synchronized locks on the instance for each add and remove, so concurrent += and -= on the
      // backing delegate field cannot lose a subscription.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        errorHandler += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        errorHandler -= value;
      }
    }
    
    /// <summary>
    /// The event delegate for OnStatus events.
    /// </summary>
    public delegate void OnStatusHandler(object sender, SalesorderStatusEventArgs e);
    

    /// <summary>
    /// Shows the progress of the QuickBooks connection.
    /// </summary>
    [Description("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        statusHandler += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        statusHandler -= value;
      }
    }
    
    /// <summary>
    /// The event delegate for OnWarning events.
    /// </summary>
    public delegate void OnWarningHandler(object sender, SalesorderWarningEventArgs e);
    
    /// <summary>
    /// Fired when a warning occurs.
    /// </summary>
    [Description("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning {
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
    /// Raises OnError. With no handler it does nothing; otherwise it copies the code and the
    /// converted description into a fresh SalesorderErrorEventArgs and calls the handlers
    /// synchronously on the caller's thread.
    /// </summary>
    void core.ibq42da.b(int errorCode, core.j2cs.ibq42d description) {
      if (errorHandler != null) {
        SalesorderErrorEventArgs e = new SalesorderErrorEventArgs();
        e._ErrorCode = errorCode;
        e._Description = core.j2cs.ibq42d.a(description);
        try {
          // A handler that throws also stops any later handlers in the same invocation list from
          // running, because multicast invocation ends at the first exception.
          errorHandler(this, e);
        } catch (Exception ex) {
          // The handler's exception is wrapped in core.ibq42ez and rethrown only when obj.ea()
          // returns false; when it returns true the exception is dropped and this method returns
          // normally.
          core.ibq42ez cx = new core.ibq42ez(ex);
          if (!obj.ea()) throw cx;
        }
      }
    }
    
    /// <summary>
    /// Raises OnStatus with the same null check and exception handling as the error path, but the
    /// args carry only the converted message.
    /// </summary>
    void core.ibq42da.a(core.j2cs.ibq42d message) {
      if (statusHandler != null) {
        SalesorderStatusEventArgs e = new SalesorderStatusEventArgs();
        e._Message = core.j2cs.ibq42d.a(message);
        try {
          statusHandler(this, e);
        } catch (Exception ex) {
          core.ibq42ez cx = new core.ibq42ez(ex);
          if (!obj.ea()) throw cx;
        }
      }
    }
    
    /// <summary>
    /// Raises OnWarning. It differs from the status overload only by its leading int parameter,
    /// which goes into _Code next to the converted description.
    /// </summary>
    void core.ibq42da.a(int code, core.j2cs.ibq42d description) {
      if (warningHandler != null) {
        SalesorderWarningEventArgs e = new SalesorderWarningEventArgs();
        e._Code = code;
        e._Description = core.j2cs.ibq42d.a(description);
        try {
          warningHandler(this, e);
        } catch (Exception ex) {
          core.ibq42ez cx = new core.ibq42ez(ex);
          if (!obj.ea()) throw cx;
        }
      }
    }

    /// <summary>
    /// The only direct HttpContext reference sits in this small method, so if resolving or reading
    /// HttpContext fails, the exception surfaces at the call in GetHttpContext, where it is caught.
    /// </summary>
    private static object GetHttpContextBase() {
      object context = HttpContext.Current;
      return context;
    }

    /// <summary>
    /// Returns the current request's HttpContext as object. It returns null both when there is no
    /// request and when the lookup throws, and callers treat null as not running under a web
    /// request.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return GetHttpContextBase();
      } catch {
        return null;
      }
    }

    private static bool FromLocalHostBase() {
      object context = GetHttpContext();
      if (context != null) {
        try {
          HttpContext httpContext = (HttpContext)context;
          // The comparison uses only AddressList[0]; other addresses of the machine are never
          // tried. An empty list throws IndexOutOfRangeException, which the catch below swallows,
          // so the result is false.
          string localAddress = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString();
          // A null UserHostAddress throws NullReferenceException on Equals, which also falls
          // through the catch to false.
          if (httpContext.Request.UserHostAddress.Equals(localAddress)) return true;
          if (httpContext.Request.UserHostAddress.StartsWith("127.0.0.")) return true;
        } catch (Exception) {
        }
      }
      // Reached when there is no HttpContext, when neither test matches, or when either test
      // throws.
      return false;
    }

    /// <summary>
    /// A second try around FromLocalHostBase, so an exception raised outside that method's own try
    /// still yields false instead of escaping the constructor.
    /// </summary>
    private static bool FromLocalHost() {
      try {
        return FromLocalHostBase();
      } catch {
        return false;
      }
    }

    /// <summary>
    /// Constructs an instance of the class.
    /// </summary>
    public Salesorder() : this(null, null) {
      
    }

    /// <summary>
    /// Constructs an instance of the class with an associated container
    /// </summary>
    /// <param name="container">Container that will contain this instance</param>
    public Salesorder(IContainer container) : this(container, null) {
      
    }

    /// <summary>
    /// Constructs an instance of the class with an initialization string.
    /// </summary>
    /// <param name="initstr">Initialization String</param>
    public Salesorder(string initstr) : this(null, initstr) {
      
    }

    /// <summary>
    /// Constructs an instance of the class with an associated container
    /// </summary>
    /// <param name="container">Container that will contain this instance</param>
    /// <param name="initstr">Initialization String</param>
    public Salesorder(IContainer container, string initstr) {
      // A null container is allowed and simply skips registration. Registration happens before obj
      // exists and before any licensing step.
      if (container != null) container.Add(this);
      
      // A core.ibq42ez from creating obj or from any seeding call is caught and ignored.
      // Construction then continues to the license step, with seeding stopped at the call that
      // threw.
      try {
        // obj must be created before the indexers because each indexer constructor captures the
        // reference it is given. Creating the indexers first would hand them null, and every later
        // index access would throw NullReferenceException.
        obj = new core.ibq42ai(this, this);
        this._ItemName = new Salesorder.ItemNameIndexer(obj);
        this._ItemId = new Salesorder.ItemIdIndexer(obj);
        this._ItemGroupName = new Salesorder.ItemGroupNameIndexer(obj);
        this._ItemGroupId = new Salesorder.ItemGroupIdIndexer(obj);
        this._ItemDescription = new Salesorder.ItemDescriptionIndexer(obj);
        this._ItemQuantity = new Salesorder.ItemQuantityIndexer(obj);
        this._ItemRate = new Salesorder.ItemRateIndexer(obj);
        this._ItemRatePercent = new Salesorder.ItemRatePercentIndexer(obj);
        this._ItemPriceLevelId = new Salesorder.ItemPriceLevelIdIndexer(obj);
        this._ItemPriceLevelName = new Salesorder.ItemPriceLevelNameIndexer(obj);
        this._ItemClassName = new Salesorder.ItemClassNameIndexer(obj);
        this._ItemClassId = new Salesorder.ItemClassIdIndexer(obj);
        this._ItemAmount = new Salesorder.ItemAmountIndexer(obj);
        this._ItemTaxCodeId = new Salesorder.ItemTaxCodeIdIndexer(obj);
        this._ItemTaxCodeName = new Salesorder.ItemTaxCodeNameIndexer(obj);
        this._LinkedTxnAmount = new Salesorder.LinkedTxnAmountIndexer(obj);
        this._LinkedTxnDate = new Salesorder.LinkedTxnDateIndexer(obj);
        this._LinkedTxnId = new Salesorder.LinkedTxnIdIndexer(obj);
        this._LinkedTxnLinkType = new Salesorder.LinkedTxnLinkTypeIndexer(obj);
        this._LinkedTxnRefNumber = new Salesorder.LinkedTxnRefNumberIndexer(obj);
        this._LinkedTxnType = new Salesorder.LinkedTxnTypeIndexer(obj);
        // Seeds starting values through the same setters the public properties use: q backs
        // BillingAddress, j CustomerName, n CustomerId, l CustomerMessageName, v CustomerMessageId
        // and z DueDate, each given the converted empty string.
        obj.q(core.j2cs.ibq42d.a(""));
        obj.j(core.j2cs.ibq42d.a(""));
        obj.n(core.j2cs.ibq42d.a(""));
        obj.l(core.j2cs.ibq42d.a(""));
        obj.v(core.j2cs.ibq42d.a(""));
        obj.z(core.j2cs.ibq42d.a(""));
        // These three boolean starts are IsManuallyClosed, IsToBePrinted (through the core.ibq42a5
        // cast, the same cast its property setter uses) and IncludeLinkedTxns (obj.d), all false.
        obj.SetIsManuallyClosed(false);
        ((core.ibq42a5)obj).c(false);
        obj.d(false);
        // r is Memo's setter, SetPONumber is PONumber's, cx is QBResponseAggregate's and aw is
        // QBConnectionString's. ar(0) sets QBConnectionMode to the enum member whose underlying
        // value is 0, matching its DefaultValue(0).
        obj.r(core.j2cs.ibq42d.a(""));
        obj.SetPONumber(core.j2cs.ibq42d.a(""));
        obj.cx(core.j2cs.ibq42d.a(""));
        obj.aw(core.j2cs.ibq42d.a(""));
        obj.ar(0);
        // In order: p RefNumber, aa SalesRepName, s SalesRepId, x ShipDate, k ShipMethodName, y
        // ShipMethodId, m ShippingAddress, o TaxItemName, i TaxItemId, then TermsName, TermsId,
        // and u for TransactionDate. QBRequestId and QBXMLVersion are not written, so they keep
        // whatever obj starts with.
        obj.p(core.j2cs.ibq42d.a(""));
        obj.aa(core.j2cs.ibq42d.a(""));
        obj.s(core.j2cs.ibq42d.a(""));
        obj.x(core.j2cs.ibq42d.a(""));
        obj.k(core.j2cs.ibq42d.a(""));
        obj.y(core.j2cs.ibq42d.a(""));
        obj.m(core.j2cs.ibq42d.a(""));
        obj.o(core.j2cs.ibq42d.a(""));
        obj.i(core.j2cs.ibq42d.a(""));
        obj.SetTermsName(core.j2cs.ibq42d.a(""));
        obj.SetTermsId(core.j2cs.ibq42d.a(""));
        obj.u(core.j2cs.ibq42d.a(""));
      }
      catch (core.ibq42ez) {
      }
      
      // The license path is chosen in this order. Under Mono nothing is checked. A non-null
      // initstr goes to core.ibq42ba.a with this type. A request that FromLocalHost accepts skips
      // the check. Anything else uses LicenseManager. For example, new Salesorder("x") on the
      // regular runtime takes only the initstr branch, regardless of any request.
      if (Type.GetType("Mono.Runtime") != null) { }
      else if (initstr != null) {
        core.ibq42ba.a(63, typeof(Salesorder), initstr);
      }
      else if (FromLocalHost()) { }
      else {
        // The web branch runs only when a request is current and LicenseManager reports Runtime
        // usage. Design-time use and use outside a request both go to the else branch below.
        if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
          // Locking on typeof(LicenseManager) serializes this swap of the process-wide
          // CurrentContext with any other code locking the same object, so concurrently created
          // components cannot overwrite each other's saved context.
          lock (typeof(LicenseManager))
          {
            // The caller's context is saved so the finally block can put it back whatever happens
            // inside the try.
            LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
            try {
              // The replacement context must be installed before LockContext, because
              // LicenseManager refuses to change CurrentContext while it is locked. For the same
              // reason, the restore in finally comes after UnlockContext.
              System.ComponentModel.LicenseManager.CurrentContext = new core.ibq42gc();
              // The static licenseManagerLock object is the lock key, and UnlockContext must
              // receive this same object or LicenseManager throws.
              System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
              // Validate throws LicenseException when no valid license is granted. Here that
              // exception, like any other, goes to the catch instead of leaving the constructor.
              System.ComponentModel.LicenseManager.Validate(typeof(Salesorder), this);
            } catch (Exception) {
              // dummy exists only to supply a ref int argument to core.ibq42ba.a; its value after
              // the call is never read.
              int dummy = 0;
              core.ibq42ba.a(63, typeof(Salesorder), ref dummy);
            } finally {
              // Runs whether validation succeeded or failed: first unlock with the same key, then
              // restore the saved context. Reversing these two steps would make the context
              // assignment throw.
              System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
              System.ComponentModel.LicenseManager.CurrentContext = prevContext;
            }
          }
        }
        else
        {
          // Non-web or design-time path: the returned License is kept in lob for MyDispose. A
          // LicenseException from Validate propagates out of the constructor, so no instance
          // reaches the caller.
          this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Salesorder), this);
        }
      }
    }
    
    /// <summary>
    /// lob is disposed once and then set to null, so a repeated call skips it; obj.Dispose is
    /// called on every call.
    /// </summary>
    private void MyDispose() {
      if (lob != null)
      {
        lob.Dispose();
        lob = null;
      }
      obj.Dispose();
    }

    /// <summary>
    /// Overridden to dispose of any extended resources.
    /// </summary>
    public override void Dispose() {
      // The try/finally makes Control's own Dispose run even when disposing the license or obj
      // throws. That exception still propagates after base.Dispose completes.
      try {
        this.MyDispose();
      }
      finally {
        base.Dispose();
      }
    }
  
    /// <summary>
    /// A single key shared by all Salesorder instances for LockContext and UnlockContext. Being
    /// static readonly guarantees every instance locks and unlocks with the identical object.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Format template used by Render: {0} receives this control's ToString(), {1} its ID and {2}
    /// the banner text. The doubled quotes are literal quote characters inside the verbatim string.
    /// </summary>
    private static string aspxRenderTemplate =
      @"<table cellpadding=4 cellspacing=0 style=""font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow"">
              <tr><td nowrap><span style=""font-weight:bold"">{0}</span> - {1}</td></tr>
              <tr><td>{2}</td></tr>
            </table>";

    /// <summary>
    /// Called when rendering to an HtmlTextWriter.
    /// </summary>
    /// <param name="output">The HtmlTextWriter object for output.</param>
    protected override void Render(HtmlTextWriter output) {
      // Output is written only when HttpContext.Current is null. During an actual HTTP request the
      // control renders nothing at all.
      if (HttpContext.Current == null) {
        output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IBiz Integrator for QuickBooks - V4 from /n software - <a href='http://www.nsoftware.com/'>www.nsoftware.com</a>."));
      }
    }

    /// <summary>
    /// Call this method to discover information about the IBizQB component.
    /// </summary>
    [ParenthesizePropertyName(true),Editor(typeof(AboutSalesorderTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About {
      // The getter always returns an empty string and the setter discards its value. The Editor
      // attribute attaches AboutSalesorderTypeEditor to this property, and
      // ParenthesizePropertyName shows its name in parentheses in a property grid.
      get {
        string retval = "";
        return retval;
      }
      set {
      }
    }

    /// <summary>
    /// Per-line item names: reads go through the core.ibq42r interface member x and writes through
    /// obj.t, both keyed by the same index. No bounds check happens here; any core.ibq42ez the core
    /// raises for an index comes out as IBizQBSalesorderException.
    /// </summary>
    public class ItemNameIndexer {
      private core.ibq42ai obj;

      /// <summary>
      /// The constructor takes Object and casts it, so anything other than a core.ibq42ai throws
      /// InvalidCastException. The component always passes its own obj.
      /// </summary>
      internal ItemNameIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(((core.ibq42r)obj).x(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            // The value is converted with core.j2cs.ibq42d.a before it is stored, mirroring the
            // conversion applied on read.
            obj.t(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    /// <summary>
    /// Created once in the constructor. The public setter below can replace it, which changes only
    /// which indexer object callers reach, not the data held in obj.
    /// </summary>
    internal ItemNameIndexer _ItemName;
    
    /// <summary>
    /// Collection of item names associated with line items.
    /// </summary>
    public ItemNameIndexer ItemName {
      get {
        return _ItemName;
      }
      set {
        _ItemName = value;
      }
    }

    /// <summary>
    /// Per-line item ids: read through core.ibq42r.r and written through obj.l with the index,
    /// using the same conversion and exception wrapping as ItemNameIndexer.
    /// </summary>
    public class ItemIdIndexer {
      private core.ibq42ai obj;

      internal ItemIdIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(((core.ibq42r)obj).r(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.l(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemIdIndexer _ItemId;
    
    /// <summary>
    /// Collection of internal id.
    /// </summary>
    public ItemIdIndexer ItemId {
      get {
        return _ItemId;
      }
      set {
        _ItemId = value;
      }
    }

    /// <summary>
    /// Per-line item group names: read through core.ibq42r.l and written through obj.w.
    /// </summary>
    public class ItemGroupNameIndexer {
      private core.ibq42ai obj;

      internal ItemGroupNameIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(((core.ibq42r)obj).l(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.w(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemGroupNameIndexer _ItemGroupName;
    
    /// <summary>
    /// Collection of item group names.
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
    /// Per-line item group ids: read through core.ibq42r.u and written through obj.o.
    /// </summary>
    public class ItemGroupIdIndexer {
      private core.ibq42ai obj;

      internal ItemGroupIdIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(((core.ibq42r)obj).u(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.o(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemGroupIdIndexer _ItemGroupId;
    
    /// <summary>
    /// Collection of internal id for group.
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
    /// Per-line descriptions: obj.aq is called directly on core.ibq42ai without an interface cast,
    /// and writes go through obj.j.
    /// </summary>
    public class ItemDescriptionIndexer {
      private core.ibq42ai obj;

      internal ItemDescriptionIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(obj.aq(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.j(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemDescriptionIndexer _ItemDescription;
    
    /// <summary>
    /// Collection of descriptions.
    /// </summary>
    public ItemDescriptionIndexer ItemDescription {
      get {
        return _ItemDescription;
      }
      set {
        _ItemDescription = value;
      }
    }

    /// <summary>
    /// Per-line quantities are plain ints, so no string conversion happens in either direction;
    /// reads use obj.ap and writes use obj.b.
    /// </summary>
    public class ItemQuantityIndexer {
      private core.ibq42ai obj;

      internal ItemQuantityIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public int this[int index] {
        get {
          try {
            return obj.ap(index);
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.b(index, value);
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemQuantityIndexer _ItemQuantity;
    
    /// <summary>
    /// Collection of quantities associated with line items.
    /// </summary>
    public ItemQuantityIndexer ItemQuantity {
      get {
        return _ItemQuantity;
      }
      set {
        _ItemQuantity = value;
      }
    }

    /// <summary>
    /// Per-line rates are ints read through obj.an and written through obj.c, with no conversion
    /// step.
    /// </summary>
    public class ItemRateIndexer {
      private core.ibq42ai obj;

      internal ItemRateIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public int this[int index] {
        get {
          try {
            return obj.an(index);
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.c(index, value);
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemRateIndexer _ItemRate;
    
    /// <summary>
    /// Collection of rates associated with items.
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
    /// Per-line percentage rates are ints read through core.ibq42r.m and written through obj.f.
    /// </summary>
    public class ItemRatePercentIndexer {
      private core.ibq42ai obj;

      internal ItemRatePercentIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public int this[int index] {
        get {
          try {
            return ((core.ibq42r)obj).m(index);
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.f(index, value);
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemRatePercentIndexer _ItemRatePercent;
    
    /// <summary>
    /// Collection of item rates as percentage instead of dollar amounts.
    /// </summary>
    public ItemRatePercentIndexer ItemRatePercent {
      get {
        return _ItemRatePercent;
      }
      set {
        _ItemRatePercent = value;
      }
    }

    /// <summary>
    /// Per-line price level ids: read through obj.ad and written through obj.i, both taking the
    /// index as their first argument.
    /// </summary>
    public class ItemPriceLevelIdIndexer {
      private core.ibq42ai obj;

      internal ItemPriceLevelIdIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(obj.ad(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.i(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemPriceLevelIdIndexer _ItemPriceLevelId;
    
    /// <summary>
    /// Collection of price level ids.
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
    /// Per-line price level names: read through obj.ah and written through obj.p.
    /// </summary>
    public class ItemPriceLevelNameIndexer {
      private core.ibq42ai obj;

      internal ItemPriceLevelNameIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(obj.ah(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.p(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemPriceLevelNameIndexer _ItemPriceLevelName;
    
    /// <summary>
    /// Collection of price level names.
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
    /// Per-line class names: read through core.ibq42r.aa and written through obj.k.
    /// </summary>
    public class ItemClassNameIndexer {
      private core.ibq42ai obj;

      internal ItemClassNameIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(((core.ibq42r)obj).aa(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.k(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemClassNameIndexer _ItemClassName;
    
    /// <summary>
    /// Collection of ClassNames representing an outside accounting context.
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
    /// Per-line class ids: read through obj.ak and written through obj.n.
    /// </summary>
    public class ItemClassIdIndexer {
      private core.ibq42ai obj;

      internal ItemClassIdIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(obj.ak(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.n(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemClassIdIndexer _ItemClassId;
    
    /// <summary>
    /// Collection of ClassIds representing an outside accounting context.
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
    /// Per-line amounts are ints read through obj.ao and written through obj.e, unlike the
    /// string-valued linked-transaction amounts.
    /// </summary>
    public class ItemAmountIndexer {
      private core.ibq42ai obj;

      internal ItemAmountIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public int this[int index] {
        get {
          try {
            return obj.ao(index);
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.e(index, value);
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemAmountIndexer _ItemAmount;
    
    /// <summary>
    /// Collection of amounts associated with line items.
    /// </summary>
    public ItemAmountIndexer ItemAmount {
      get {
        return _ItemAmount;
      }
      set {
        _ItemAmount = value;
      }
    }

    /// <summary>
    /// Per-line tax code ids: read through obj.am and written through obj.v.
    /// </summary>
    public class ItemTaxCodeIdIndexer {
      private core.ibq42ai obj;

      internal ItemTaxCodeIdIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(obj.am(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            obj.v(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemTaxCodeIdIndexer _ItemTaxCodeId;
    
    /// <summary>
    /// Collection of tax code references.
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
    /// Per-line tax code names: read through core.ibq42r.y and written through obj.q.
    /// </summary>
    public class ItemTaxCodeNameIndexer {
      private core.ibq42ai obj;

      internal ItemTaxCodeNameIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(((core.ibq42r)obj).y(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
        set {
          try {
            // This two-argument q is a different overload from the one-argument q that
            // BillingAddress and the constructor use; C# picks the overload by the argument list.
            obj.q(index, core.j2cs.ibq42d.a(value));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }
    
    internal ItemTaxCodeNameIndexer _ItemTaxCodeName;
    
    /// <summary>
    /// Collection of tax code names.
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
    /// Amount of transaction.
    /// </summary>
    [Browsable(true),Description("Amount of transaction."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue(0)]
    public int Amount {
      // Read-only: the value comes straight from obj.GetAmount(). As in every scalar getter in
      // this class, there is no try here, so a core.ibq42ez thrown while reading passes through
      // unconverted.
      get {
        int retval = obj.GetAmount();
        return retval;
      }
    }

    /// <summary>
    /// Address to bill to.
    /// </summary>
    [Browsable(true),Description("Address to bill to."),Category("SalesOrder"),DefaultValue("")]
    public string BillingAddress {
      // The getter reads obj.s() and the setter writes obj.q. The constructor's q("") call is what
      // makes the starting value the converted empty string.
      get {
        string retval = core.j2cs.ibq42d.a(obj.s());
        return retval;
      }
      set {
        try {
          obj.q(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// A reference to the customer or customer job.
    /// </summary>
    /// 
    [Browsable(true),Description("A reference to the customer or customer job."),Category("SalesOrder"),DefaultValue("")]
    public string CustomerName {
      get {
        string retval = core.j2cs.ibq42d.a(obj.ap());
        return retval;
      }
      set {
        try {
          obj.j(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// A reference to the customer or customer job.
    /// </summary>
    [Browsable(true),Description("A reference to the customer or customer job."),Category("SalesOrder"),DefaultValue("")]
    public string CustomerId {
      get {
        // @as is the C# keyword as escaped with @ so it can name a member; this is an ordinary
        // method call on obj.
        string retval = core.j2cs.ibq42d.a(obj.@as());
        return retval;
      }
      set {
        try {
          obj.n(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Reference to message to appear to customer.
    /// </summary>
    [Browsable(true),Description("Reference to message to appear to customer."),Category("SalesOrder"),DefaultValue("")]
    public string CustomerMessageName {
      get {
        string retval = core.j2cs.ibq42d.a(obj.ab());
        return retval;
      }
      set {
        try {
          obj.l(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Reference to message to appear to customer.
    /// </summary>
    [Browsable(true),Description("Reference to message to appear to customer."),Category("SalesOrder"),DefaultValue("")]
    public string CustomerMessageId {
      // obj.ad() with no arguments reads this value; it is a separate overload from the indexed ad
      // used for ItemPriceLevelId.
      get {
        string retval = core.j2cs.ibq42d.a(obj.ad());
        return retval;
      }
      set {
        try {
          // The one-argument v sets this field, while the two-argument v writes ItemTaxCodeId
          // entries.
          obj.v(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Date when payment is due.
    /// </summary>
    [Browsable(true),Description("Date when payment is due."),Category("SalesOrder"),DefaultValue("")]
    public string DueDate {
      get {
        // The parameterless r reads the due date, whereas the one-string r is Memo's setter.
        string retval = core.j2cs.ibq42d.a(obj.r());
        return retval;
      }
      set {
        try {
          obj.z(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Whether the sales order is fully invoiced.
    /// </summary>
    [Browsable(true),Description("Whether the sales order is fully invoiced."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue(false)]
    public bool IsFullyInvoiced {
      // Read-only and hidden from designer serialization; nothing in this class can change it, so
      // its value is whatever obj reports.
      get {
        bool retval = obj.GetIsFullyInvoiced();
        return retval;
      }
    }

    /// <summary>
    /// Whether the sales order is manually closed.
    /// </summary>
    [Browsable(true),Description("Whether the sales order is manually closed."),Category("SalesOrder"),DefaultValue(false)]
    public bool IsManuallyClosed {
      get {
        bool retval = obj.GetIsManuallyClosed();
        return retval;
      }
      set {
        try {
          obj.SetIsManuallyClosed(value);
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Whether this transaction is to be printed.
    /// </summary>
    [Browsable(true),Description("Whether this transaction is to be printed."),Category("SalesOrder"),DefaultValue(false)]
    public bool IsToBePrinted {
      // Read through obj.n() but written through the core.ibq42a5 cast, the same cast the
      // constructor uses to start it at false.
      get {
        bool retval = obj.n();
        return retval;
      }
      set {
        try {
          ((core.ibq42a5)obj).c(value);
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Number of line items.
    /// </summary>
    [Browsable(false),Description("Number of line items."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue(0)]
    public int ItemCount {
      // Reading returns obj.ax(). Setting goes through core.ibq42r.n after a cast to Int32 that
      // leaves the value unchanged; how a new count affects existing line items is decided by obj.
      get {
        int retval = obj.ax();
        return retval;
      }
      set {
        try {
          ((core.ibq42r)obj).n((Int32)value);
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Backing fields for the linked-transaction indexers, all created in the constructor over the
    /// same obj.
    /// </summary>
    internal LinkedTxnAmountIndexer _LinkedTxnAmount;
    internal LinkedTxnDateIndexer _LinkedTxnDate;
    internal LinkedTxnIdIndexer _LinkedTxnId;
    internal LinkedTxnLinkTypeIndexer _LinkedTxnLinkType;
    internal LinkedTxnRefNumberIndexer _LinkedTxnRefNumber;
    internal LinkedTxnTypeIndexer _LinkedTxnType;
    /// <summary>
    /// Number of linked transactions.
    /// </summary>
    [Browsable(false),Description("Linked Transaction property: Number of linked transactions."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue(0)]
    public int LinkedTxnCount {
      // Read-only count from obj.ay(). Unlike ItemCount it has no setter, so this class offers no
      // way to change how many linked transactions there are.
      get {
        int retval = obj.ay();
        return retval;
      }
    }

    /// <summary>
    /// Linked-transaction indexers have only getters, so their entries are read-only from this
    /// class. Amounts come back as converted strings read through core.ibq42r.v.
    /// </summary>
    public class LinkedTxnAmountIndexer {
      private core.ibq42ai obj;

      internal LinkedTxnAmountIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(((core.ibq42r)obj).v(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }

    /// <summary>
    /// Collection of amounts of the linked transactions.
    /// </summary>
    public LinkedTxnAmountIndexer LinkedTxnAmount {
      get {
        return _LinkedTxnAmount;
      }
      set {
        _LinkedTxnAmount = value;
      }
    }

    /// <summary>
    /// Linked-transaction dates, read through obj.ae with the index and converted to strings.
    /// </summary>
    public class LinkedTxnDateIndexer {
      private core.ibq42ai obj;

      internal LinkedTxnDateIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(obj.ae(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }

    /// <summary>
    /// Collection of dates of the linked transactions.
    /// </summary>
    public LinkedTxnDateIndexer LinkedTxnDate {
      get {
        return _LinkedTxnDate;
      }
      set {
        _LinkedTxnDate = value;
      }
    }

    /// <summary>
    /// Linked-transaction ids, read through the indexed obj.ai. The parameterless ai behind
    /// SalesRepId is a different overload.
    /// </summary>
    public class LinkedTxnIdIndexer {
      private core.ibq42ai obj;

      internal LinkedTxnIdIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(obj.ai(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }

    /// <summary>
    /// Collection of ids of the linked transactions.
    /// </summary>
    public LinkedTxnIdIndexer LinkedTxnId {
      get {
        return _LinkedTxnId;
      }
      set {
        _LinkedTxnId = value;
      }
    }

    /// <summary>
    /// Linked-transaction link types, read through core.ibq42r.o.
    /// </summary>
    public class LinkedTxnLinkTypeIndexer {
      private core.ibq42ai obj;

      internal LinkedTxnLinkTypeIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(((core.ibq42r)obj).o(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }

    /// <summary>
    /// Collection of link types of the linked transactions.
    /// </summary>
    public LinkedTxnLinkTypeIndexer LinkedTxnLinkType {
      get {
        return _LinkedTxnLinkType;
      }
      set {
        _LinkedTxnLinkType = value;
      }
    }

    /// <summary>
    /// Linked-transaction reference numbers, read through core.ibq42r.p.
    /// </summary>
    public class LinkedTxnRefNumberIndexer {
      private core.ibq42ai obj;

      internal LinkedTxnRefNumberIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(((core.ibq42r)obj).p(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }

    /// <summary>
    /// Collection of reference numbers of the linked transactions.
    /// </summary>
    public LinkedTxnRefNumberIndexer LinkedTxnRefNumber {
      get {
        return _LinkedTxnRefNumber;
      }
      set {
        _LinkedTxnRefNumber = value;
      }
    }

    /// <summary>
    /// Linked-transaction types, read through the indexed obj.aj, not the parameterless aj that
    /// RefId uses.
    /// </summary>
    public class LinkedTxnTypeIndexer {
      private core.ibq42ai obj;

      internal LinkedTxnTypeIndexer(Object obj) {
        this.obj = (core.ibq42ai) obj;
      }

      public string this[int index] {
        get {
          try {
            return core.j2cs.ibq42d.a(obj.aj(index));
          }
          catch (core.ibq42ez e) {
            throw new IBizQBSalesorderException(e);
          }
        }
      }

    }

    /// <summary>
    /// Collection of types of the linked transactions.
    /// </summary>
    public LinkedTxnTypeIndexer LinkedTxnType {
      get {
        return _LinkedTxnType;
      }
      set {
        _LinkedTxnType = value;
      }
    }

    /// <summary>
    /// Indicates whether to include linked transactions in the response.
    /// </summary>
    [Browsable(true),Description("Indicates whether to include linked transactions in the response."),Category("SalesOrder"),DefaultValue(false)]
    public bool IncludeLinkedTxns {
      // obj.a2() reads the flag and obj.d writes it; the constructor starts it at false with the
      // same d call.
      get {
        bool retval = obj.a2();
        return retval;
      }
      set {
        try {
          obj.d(value);
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Memo to appear on internal reports only.
    /// </summary>
    [Browsable(true),Description("Memo to appear on internal reports only."),Category("SalesOrder"),DefaultValue("")]
    public string Memo {
      get {
        string retval = core.j2cs.ibq42d.a(obj.z());
        return retval;
      }
      set {
        try {
          obj.r(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// P.O. number.
    /// </summary>
    [Browsable(true),Description("P.O. number."),Category("SalesOrder"),DefaultValue("")]
    public string PONumber {
      get {
        string retval = core.j2cs.ibq42d.a(obj.GetPONumber());
        return retval;
      }
      set {
        try {
          obj.SetPONumber(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Request aggregate for an Add.
    /// </summary>
    [Browsable(true),Description("Request aggregate for an Add."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue("")]
    public string QBAddRequestAggregate {
      get {
        // Read-only string produced by obj.bh(). Nothing here caches it, so each read asks obj
        // again.
        string retval = core.j2cs.ibq42d.a(obj.bh());
        return retval;
      }
    }

    /// <summary>
    /// The last XML response aggregate received from QuickBooks.
    /// </summary>
    [Browsable(true),Description("The last XML response aggregate received from QuickBooks."),Category("SalesOrder"),DefaultValue("")]
    public string QBResponseAggregate {
      get {
        string retval = core.j2cs.ibq42d.a(obj.bm());
        return retval;
      }
      set {
        try {
          // The setter passes a response string to cx, the same call the constructor uses to clear
          // this value.
          obj.cx(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// An aggregate consisting of various QuickBooks connection properties.
    /// </summary>
    [Browsable(true),Description("An aggregate consisting of various QuickBooks connection properties."),Category("SalesOrder"),DefaultValue("")]
    public string QBConnectionString {
      get {
        // bw reads the value and aw writes it; the constructor starts it as the converted empty
        // string.
        string retval = core.j2cs.ibq42d.a(obj.bw());
        return retval;
      }
      set {
        try {
          obj.aw(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// The file currently open in QuickBooks.
    /// </summary>
    [Browsable(false),Description("The file currently open in QuickBooks."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue("")]
    public string QBOpenCompanyFile {
      get {
        // Read-only and hidden from the designer; the value comes from obj.bv() on each read.
        string retval = core.j2cs.ibq42d.a(obj.bv());
        return retval;
      }
    }

    /// <summary>
    /// The mode of connection to QuickBooks.
    /// </summary>
    [Browsable(true),Description("The mode of connection to QuickBooks."),Category("SalesOrder"),DefaultValue(0)]
    public SalesorderQBConnectionModes QBConnectionMode {
      get {
        // The int from b5 is cast directly to SalesorderQBConnectionModes with no range check, so
        // an undefined value passes through as a bare number. The setter writes the enum's
        // underlying Int32 through ar.
        SalesorderQBConnectionModes retval = (SalesorderQBConnectionModes)obj.b5();
        return retval;
      }
      set {
        try {
          obj.ar((Int32)value);
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// The Id of the next message to be sent to QuickBooks.
    /// </summary>
    [Browsable(false),Description("The Id of the next message to be sent to QuickBooks."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue("")]
    public string QBRequestId {
      get {
        // bt reads the value and av writes it. The constructor does not seed this property.
        string retval = core.j2cs.ibq42d.a(obj.bt());
        return retval;
      }
      set {
        try {
          obj.av(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Request aggregate for an Update.
    /// </summary>
    [Browsable(true),Description("Request aggregate for an Update."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue("")]
    public string QBUpdateRequestAggregate {
      get {
        string retval = core.j2cs.ibq42d.a(obj.bq());
        return retval;
      }
    }

    /// <summary>
    /// The version of QBXML used in the outgoing message.
    /// </summary>
    [Browsable(false),Description("The version of QBXML used in the outgoing message."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue("3.0")]
    public string QBXMLVersion {
      get {
        // DefaultValue("3.0") only informs the designer's reset and serialization. The actual
        // starting value is whatever obj.bz() returns, because the constructor never calls cu.
        string retval = core.j2cs.ibq42d.a(obj.bz());
        return retval;
      }
      set {
        try {
          obj.cu(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// An alphanumerical identifier generated by the server.
    /// </summary>
    [Browsable(false),Description("An alphanumerical identifier generated by the server."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue("")]
    public string RefId {
      get {
        // Read-only; the parameterless aj is a separate overload from the indexed aj behind
        // LinkedTxnTypeIndexer.
        string retval = core.j2cs.ibq42d.a(obj.aj());
        return retval;
      }
    }

    /// <summary>
    /// Reference number for the transaction.
    /// </summary>
    [Browsable(true),Description("Reference number for the transaction."),Category("SalesOrder"),DefaultValue("")]
    public string RefNumber {
      get {
        // l() reads and p writes. The one-argument p is separate from the two-argument p behind
        // ItemPriceLevelNameIndexer.
        string retval = core.j2cs.ibq42d.a(obj.l());
        return retval;
      }
      set {
        try {
          obj.p(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Reference to (initials of) sales rep.
    /// </summary>
    [Browsable(true),Description("Reference to (initials of) sales rep."),Category("SalesOrder"),DefaultValue("")]
    public string SalesRepName {
      get {
        // ag reads and aa writes; the indexed aa on core.ibq42r serves ItemClassName instead.
        string retval = core.j2cs.ibq42d.a(obj.ag());
        return retval;
      }
      set {
        try {
          obj.aa(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Reference to (initials of) sales rep.
    /// </summary>
    [Browsable(true),Description("Reference to (initials of) sales rep."),Category("SalesOrder"),DefaultValue("")]
    public string SalesRepId {
      get {
        string retval = core.j2cs.ibq42d.a(obj.ai());
        return retval;
      }
      set {
        try {
          obj.s(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Total amount of sales tax.
    /// </summary>
    [Browsable(true),Description("Total amount of sales tax."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue(0)]
    public int SalesTaxTotal {
      get {
        // Read-only int from obj.t(), distinct from the two-argument t that ItemNameIndexer writes
        // through.
        int retval = obj.t();
        return retval;
      }
    }

    /// <summary>
    /// Date of shipping.
    /// </summary>
    [Browsable(true),Description("Date of shipping."),Category("SalesOrder"),DefaultValue("")]
    public string ShipDate {
      get {
        // The parameterless q reads the ship date, while the one-string q is BillingAddress's
        // setter.
        string retval = core.j2cs.ibq42d.a(obj.q());
        return retval;
      }
      set {
        try {
          obj.x(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Reference to preferred method of shipping.
    /// </summary>
    [Browsable(true),Description("Reference to preferred method of shipping."),Category("SalesOrder"),DefaultValue("")]
    public string ShipMethodName {
      get {
        string retval = core.j2cs.ibq42d.a(obj.p());
        return retval;
      }
      set {
        try {
          obj.k(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Reference to preferred method of shipping.
    /// </summary>
    [Browsable(true),Description("Reference to preferred method of shipping."),Category("SalesOrder"),DefaultValue("")]
    public string ShipMethodId {
      get {
        string retval = core.j2cs.ibq42d.a(obj.aq());
        return retval;
      }
      set {
        try {
          obj.y(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Address to ship to.
    /// </summary>
    [Browsable(true),Description("Address to ship to."),Category("SalesOrder"),DefaultValue("")]
    public string ShippingAddress {
      get {
        // av() reads and m writes. The one-string av is QBRequestId's setter, a different
        // overload.
        string retval = core.j2cs.ibq42d.a(obj.av());
        return retval;
      }
      set {
        try {
          obj.m(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Gross subtotal; doesn't count taxes/amount already paid.
    /// </summary>
    [Browsable(true),Description("Gross subtotal; doesn't count taxes/amount already paid."),Category("SalesOrder"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue(0)]
    public int Subtotal {
      get {
        // Read-only int from obj.m(). The one-string m sets ShippingAddress; the two share a name
        // only by overload.
        int retval = obj.m();
        return retval;
      }
    }

    /// <summary>
    /// Reference to detailed taxation information.
    /// </summary>
    [Browsable(true),Description("Reference to detailed taxation information."),Category("SalesOrder"),DefaultValue("")]
    public string TaxItemName {
      get {
        string retval = core.j2cs.ibq42d.a(obj.al());
        return retval;
      }
      set {
        try {
          obj.o(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Reference to detailed taxation information.
    /// </summary>
    [Browsable(true),Description("Reference to detailed taxation information."),Category("SalesOrder"),DefaultValue("")]
    public string TaxItemId {
      get {
        // ar() reads this id, while the int-argument ar sets QBConnectionMode.
        string retval = core.j2cs.ibq42d.a(obj.ar());
        return retval;
      }
      set {
        try {
          obj.i(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Reference to terms of payment.
    /// </summary>
    [Browsable(true),Description("Reference to terms of payment."),Category("SalesOrder"),DefaultValue("")]
    public string TermsName {
      get {
        // Terms name and id use the named GetTermsName and SetTermsName pair (and the Id pair
        // below), both seeded empty by the constructor.
        string retval = core.j2cs.ibq42d.a(obj.GetTermsName());
        return retval;
      }
      set {
        try {
          obj.SetTermsName(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Reference to terms of payment.
    /// </summary>
    [Browsable(true),Description("Reference to terms of payment."),Category("SalesOrder"),DefaultValue("")]
    public string TermsId {
      get {
        string retval = core.j2cs.ibq42d.a(obj.GetTermsId());
        return retval;
      }
      set {
        try {
          obj.SetTermsId(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Date of transaction.
    /// </summary>
    [Browsable(true),Description("Date of transaction."),Category("SalesOrder"),DefaultValue("")]
    public string TransactionDate {
      get {
        // w reads and u writes; u is the last setter the constructor calls.
        string retval = core.j2cs.ibq42d.a(obj.w());
        return retval;
      }
      set {
        try {
          obj.u(core.j2cs.ibq42d.a(value));
        }
        catch (core.ibq42ez e) {
          throw new IBizQBSalesorderException(e);
        }
      }
    }

    /// <summary>
    /// Passes the converted configuration string to obj.by and returns its converted result. This
    /// wrapper gives no meaning to either string.
    /// </summary>
    public string Config(string configurationString) {
      try {
        return core.j2cs.ibq42d.a(obj.by(core.j2cs.ibq42d.a(configurationString)));
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Use this method to add an order to QuickBooks. 
    /// </summary>
    public void Add() {
      // Add forwards to obj.dn. Like every operation below, it keeps no state of its own and only
      // converts a core.ibq42ez into IBizQBSalesorderException.
      try {
        obj.dn();
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Deletes the record from the QuickBooks file.
    /// </summary>
    public void Delete() {
      try {
        // Delete forwards to obj.bn and takes no id argument, so it acts on whatever state obj
        // currently holds.
        obj.bn();
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Retrieves a Sales Order from QuickBooks. 
    /// </summary>
    /// <param name="id">The Id of the Sales Order to Get.</param>
    public void Get(string id) {
      try {
        // The id is converted and passed to obj.cv; this method itself returns nothing.
        obj.cv(core.j2cs.ibq42d.a(id));
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Resets the Sales Order properties to their default values. 
    /// </summary>
    public void Reset() {
      try {
        // obj.a() performs the reset. The constructor does not call it; it seeds values through
        // the individual setters instead.
        obj.a();
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Opens a connection to QuickBooks with the specified properties. 
    /// </summary>
    public void OpenQBConnection() {
      try {
        // OpenQBConnection calls obj.b1 and CloseQBConnection calls obj.b2; neither checks whether
        // a connection is already open.
        obj.b1();
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Closes the connection to QuickBooks. 
    /// </summary>
    public void CloseQBConnection() {
      try {
        obj.b2();
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Parses the SalesOrder properties from the XML aggregate. 
    /// </summary>
    /// <param name="XMLData">The XML aggregate to parse. </param>
    public void AXMImport(string XMLData) {
      try {
        // The XML text is converted and handed to the one-string obj.an, which is a different
        // overload from the indexed, int-returning an behind ItemRate.
        obj.an(core.j2cs.ibq42d.a(XMLData));
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Compiles an XML aggregate representing the SalesOrder's properties. 
    /// </summary>
    /// <returns>The XML aggregate representing the SalesOrder.</returns>
    public string AXMExport() {
      try {
        // Returns the result of obj.a3(), converted to a string.
        return core.j2cs.ibq42d.a(obj.a3());
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    public void WebExport() {
      try {
        // Takes and returns nothing; as far as this class shows, the call to obj.bk is its whole
        // effect.
        obj.bk();
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Checks the provided ID against the messages in the current session. 
    /// </summary>
    /// <param name="requestId">The ID of the message to check.</param>
    /// <returns>String indicating the result of the request.</returns>
    public string CheckRequestStatus(string requestId) {
      try {
        // requestId goes to the one-string obj.at, and the value it returns is converted back to a
        // string.
        return core.j2cs.ibq42d.a(obj.at(core.j2cs.ibq42d.a(requestId)));
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Returns the specified custom field that has been set. 
    /// </summary>
    /// <param name="fieldName">The custom field name for which to return the value.</param>
    /// <returns>The value of the custom field.</returns>
    public string GetCustomField(string fieldName) {
      try {
        // The one-string ao reads a custom field; the indexed ao returns ItemAmount values
        // instead.
        return core.j2cs.ibq42d.a(obj.ao(core.j2cs.ibq42d.a(fieldName)));
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Set a field that is not explicitly defined by the IBizQB control. 
    /// </summary>
    /// <param name="fieldName">The name of the field to set.</param>
    /// <param name="fieldValue">The value of the specified field.</param>
    public void SetCustomField(string fieldName, string fieldValue) {
      try {
        // Both name and value are converted before obj.b receives them. The two-string b is
        // separate from the int-indexed b behind ItemQuantity.
        obj.b(core.j2cs.ibq42d.a(fieldName), core.j2cs.ibq42d.a(fieldValue));
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Cancels a Sales Order from QuickBooks. 
    /// </summary>
    public void Cancel() {
      try {
        // Cancel forwards to obj.az and, like Delete, takes no id argument.
        obj.az();
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }

    /// <summary>
    /// Modifies a Sales Order from QuickBooks. 
    /// </summary>
    public void Update() {
      try {
        // @do escapes the keyword do so it can name the member; Update forwards to it.
        obj.@do();
      }
      catch (core.ibq42ez e) {
        throw new IBizQBSalesorderException(e);
      }
    }
  }
}
