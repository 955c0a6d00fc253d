using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Web.UI;
using System.Windows.Forms;
using System.Web;
using nsoftware.core;
using nsoftware.core.j2cs;


namespace nsoftware.IBizQB{
  /// <summary>
  ///   The Adjustinventory control allows you to add Inventory Adjustment transactions in QBXML format to QuickBooks.
  /// </summary>
  /// <remarks>
  ///   <para>The Adjustinventory control allows the Adding of Inventory Adjustment transactions in IIF or QBXML format to QuickBooks. AdjustmentItemId, AdjustmentItemName, AdjustmentNewQuantity, AdjustmentNewValue, AdjustmentQuantityDifference, and AdjustmentValueDifference are arrays of up to 500 adjustments, with the arrays being maintained in sync. An adjustment line should consist of at least one ItemId or ItemName and a NewQuantity or QuantityDifference. Unlimited adjustments may be made with multiple calls to AddInventoryAdjustment. Inventory adjustments are of two types, quantity adjustment and value adjustment. Depending on the flags associated with the Adjustment QuickBooks will either adjust the quantity or the value (quantity times cost). Both can be adjusted in the same Adjustinventory If Quantity is being adjusted then preference will be given to files with AccountingMethod = FIFO for retroactive adjustment of COGS in subsequent receipts. To put the Inventory Adjustment transaction in QuickBooks IIF, QuickBooks IIF batch format is used. See IIF_FORMAT. To put the Inventory Adjustment transaction in QuickBooks QBXML format, QBXML_22_INVENTORYADJUSTMENTRQ_ADD is used.</para>
  /// </remarks>
  [System.ComponentModel.DefaultEvent("OnWarning")]
  [System.ComponentModel.LicenseProviderAttribute(typeof(AdjustinventoryExtraValues))]
  public class Adjustinventory : System.Web.UI.Control, nsoftware.core.ibq42d9
  {
    /// <summary>
    /// Core object that holds all transaction state; every property, indexer and method below
    /// forwards to it.
    /// </summary>
    internal nsoftware.core.ibq42dj obj;
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Placeholders: {0} is the control's ToString, {1} is its ID and {2} is the product text
    /// passed in by Render.
    /// </summary>
    private static string aspxRenderTemplate = "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n              <tr><td>{2}</td></tr>\r\n            </table>";
    private System.ComponentModel.License lob;

    /// <summary>
    ///   This represents the method that will handle the <see cref="nsoftware.IBizQB.Adjustinventory.OnError">OnError</see> event of a <see cref="nsoftware.IBizQB.Adjustinventory">Adjustinventory</see>.
    /// </summary>
    public delegate void OnErrorHandler(object sender, AdjustinventoryErrorEventArgs e);

    /// <summary>
    ///   This represents the method that will handle the <see cref="nsoftware.IBizQB.Adjustinventory.OnStatus">OnStatus</see> event of a <see cref="nsoftware.IBizQB.Adjustinventory">Adjustinventory</see>.
    /// </summary>
    public delegate void OnStatusHandler(object sender, AdjustinventoryStatusEventArgs e);

    /// <summary>
    ///   This represents the method that will handle the <see cref="nsoftware.IBizQB.Adjustinventory.OnWarning">OnWarning</see> event of a <see cref="nsoftware.IBizQB.Adjustinventory">Adjustinventory</see>.
    /// </summary>
    public delegate void OnWarningHandler(object sender, AdjustinventoryWarningEventArgs e);

    private OnErrorHandler errorHandler;
    private OnStatusHandler statusHandler;
    private OnWarningHandler warningHandler;
  
    private static object GetHttpContextBase()
    {
      #pragma warning disable 618
      return HttpContext.Current;
      #pragma warning restore 618
    }

    /// <summary>
    /// Any exception from reading HttpContext.Current becomes null, so callers can treat a null
    /// result as "no web request".
    /// </summary>
    private static object GetHttpContext()
    {
      try
      {
        return GetHttpContextBase();
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// The caller counts as local when its address equals the first address resolved for this
    /// machine's host name, or when it falls in 127.0.0.x; any failure, including an empty address
    /// list, is treated as not local.
    /// </summary>
    private static bool FromLocalHostBase()
    {
      object httpCtx = GetHttpContext();
      if (httpCtx != null)
      {
        try
        {
          #pragma warning disable 618
          HttpContext ctx = (HttpContext)httpCtx;
          #pragma warning restore 618
          // Only the first resolved address is compared, so a machine with several addresses is
          // matched on just one of them.
          string localAddr = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString();
          if (ctx.Request.UserHostAddress.Equals(localAddr))
            return true;
          else if (ctx.Request.UserHostAddress.StartsWith("127.0.0."))
            return true;
        }
        catch (Exception)
        {
          return false;
        }
      }
      return false;
    }

    /// <summary>
    /// An outer catch around FromLocalHostBase turns any remaining exception into false, so the
    /// licensing path never throws from this check.
    /// </summary>
    private static bool FromLocalHost()
    {
      try
      {
        return FromLocalHostBase();
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    ///   Adjustinventory constructor.
    /// </summary>
    public Adjustinventory() : this(null, null)
    {
    }

    /// <summary>
    ///   Adjustinventory constructor.
    /// </summary>
    public Adjustinventory(IContainer container) : this(container, null)
    {
    }

    /// <summary>
    ///   Adjustinventory constructor.
    /// </summary>
    public Adjustinventory(string initstr) : this(null, initstr)
    {
    }

    /// <summary>
    ///   Adjustinventory constructor.
    /// </summary>
    public Adjustinventory(IContainer container, string initstr) : base()
    {
      // The init string is copied first because container registration and core setup run before
      // the licensing branch that reads it.
      String skey = initstr;

      // Adding the control to a container lets the container dispose it along with its other
      // components.
      if (container != null)
        container.Add(this);

      // Every property on the core object is given an initial value, an empty string or mode 0;
      // the setter order matches the property setters further down, so AccountId, AccountName,
      // ClassId, ClassName, CustomerName, CustomerId, Memo, QBResponseAggregate,
      // QBConnectionString, QBConnectionMode, RefNumber and TransactionDate all start out empty.
      try
      {
        obj = new nsoftware.core.ibq42dj(this, this);
        // The six per-line indexers all wrap the same core object, so writing through one indexer
        // and reading through another always sees the same line data.
        AdjustmentItemId = new AdjustmentItemIdIndexer(obj);
        AdjustmentItemName = new AdjustmentItemNameIndexer(obj);
        AdjustmentNewQuantity = new AdjustmentNewQuantityIndexer(obj);
        AdjustmentNewValue = new AdjustmentNewValueIndexer(obj);
        AdjustmentQuantityDifference = new AdjustmentQuantityDifferenceIndexer(obj);
        AdjustmentValueDifference = new AdjustmentValueDifferenceIndexer(obj);
      
        obj.SetAccountId(nsoftware.core.j2cs.ibq42d.a(""));
        obj.SetAccountName(nsoftware.core.j2cs.ibq42d.a(""));
        obj.SetClassId(nsoftware.core.j2cs.ibq42d.a(""));
        obj.SetClassName(nsoftware.core.j2cs.ibq42d.a(""));
        obj.SetCustomerName(nsoftware.core.j2cs.ibq42d.a(""));
        obj.SetCustomerId(nsoftware.core.j2cs.ibq42d.a(""));
        obj.SetMemo(nsoftware.core.j2cs.ibq42d.a(""));
        obj.cx(nsoftware.core.j2cs.ibq42d.a(""));
        obj.aw(nsoftware.core.j2cs.ibq42d.a(""));
        obj.ar(0);
        obj.SetRefNumber(nsoftware.core.j2cs.ibq42d.a(""));
        obj.SetTransactionDate(nsoftware.core.j2cs.ibq42d.a(""));
      }
      catch (nsoftware.core.ibq42ez)
      {
      }

      // The licensing branch runs in a fixed order: on Mono nothing is checked, an explicit init
      // string takes precedence next, then requests from the local host skip validation, and only
      // the remaining cases go through LicenseManager.
      if (Type.GetType("Mono.Runtime") != null)
      { // Mono (Linux, etc.)
      }
      else if (skey != null) {
        // A non-null init string is handed to the core check with the same product number used in
        // the ASP.NET branch, and LicenseManager is then not consulted at all.
        nsoftware.core.ibq42ba.a(94, typeof(Adjustinventory), skey);
      }
      else if (!FromLocalHost())
      {
        // Under ASP.NET at run time the standard LicenseManager.Validate path cannot be used
        // directly, so the block below swaps in a different license context, validates, and then
        // restores the previous context whether or not validation threw.
        if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
        {
          // ASP.NET assemblies and controls cannot be validated by LicenseManager.Validate.
          // The following imitates what LicenseManager.Validate would do if it could be called.
          lock (typeof(System.ComponentModel.LicenseManager))
          {
            // The previous context is captured before the swap so the finally block can put it
            // back; without that, every later LicenseManager caller in the process would keep this
            // context.
            LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
            try
            {
              System.ComponentModel.LicenseManager.CurrentContext = new nsoftware.core.ibq42gc();
              // LockContext with a private static key stops other code from replacing
              // CurrentContext while Validate runs; UnlockContext in the finally block must use
              // the same key object or it throws.
              System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
              System.ComponentModel.LicenseManager.Validate(typeof(Adjustinventory), this);
            }
            catch (Exception)
            {
              // A failed validation is not rethrown here; the error code, initialised to zero, is
              // passed by reference to the core check, which decides the outcome.
              int errorCode = 0;
              nsoftware.core.ibq42ba.a(94, typeof(Adjustinventory), ref errorCode);
            }
            finally
            {
              System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
              // Restoring happens after unlocking, because CurrentContext cannot be assigned while
              // it is locked by the key.
              System.ComponentModel.LicenseManager.CurrentContext = prevContext;
            }
          }
        }
        else
          lob = LicenseManager.Validate(typeof(Adjustinventory), this);
      }
    }

    /// <summary>
    /// The license is released and set to null before the core is disposed, so a second call does
    /// not dispose the license again.
    /// </summary>
    private void MyDispose()
    {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      obj.Dispose();
    }

    /// <summary>
    /// base.Dispose sits in the finally block so the control is still removed from its site and
    /// container even when disposing the core throws.
    /// </summary>
    public override void  Dispose()
    {
      try
      {
        MyDispose();
      }
      finally
      {
        base.Dispose();
      }
    }

    protected override void Render(HtmlTextWriter output)
    {
      // Markup is written only when no HTTP context exists, which in practice is on a design
      // surface; at run time the control renders nothing.
      if (HttpContext.Current == null)
        output.Write(String.Format(aspxRenderTemplate, this, ID, "IBiz Integrator for QuickBooks - V4 from /n software - <a href='http://www.nsoftware.com/'>www.nsoftware.com</a>."));
    }

    [EditorAttribute(typeof(AboutAdjustinventoryTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About
    {
      // Always returns an empty string; the setter ignores its value, so the property only exists
      // to host the designer editor.
      get
      {
        {
          String ret__ = "";
          return ret__;
        }
      }
      set
      {
      }
    }
    /// <summary>
    ///   Information about errors during data delivery.
    /// </summary>
    /// <remarks>
    ///   In the event of an error, the Description parameter will contain a description of the problem. The error message will be displayed by default if no event handler is provided in your code.
    /// <para>From the Microsoft .NET reference: For more information about handling events, see :</para><para><b><a href="ms-help://MS.VSCC.2003/MS.MSDNVS.1033/cpref/html/frlrfSystemEventClassTopic.htm">: System.EventArgs</a></b></para></remarks>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError
    {
      // The add and remove accessors are synchronized on the instance, so concurrent subscribe and
      // unsubscribe calls cannot lose a delegate during Combine or Remove.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        // Combine with a null current value simply returns the new delegate, so the first
        // subscription needs no special case.
        errorHandler = (OnErrorHandler)Delegate.Combine(errorHandler, value);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        // Removing a handler that was never added leaves the list unchanged.
        errorHandler = (OnErrorHandler)Delegate.Remove(errorHandler, value);
      }
    }
    /// <summary>
    ///   Shows the progress of the QuickBooks connection.
    /// </summary>
    /// <remarks>
    ///   This event is triggered at the beginning and end of each operation executed in QuickBooks.
    /// </remarks>
    [Description("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        statusHandler = (OnStatusHandler)Delegate.Combine(statusHandler, value);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        statusHandler = (OnStatusHandler)Delegate.Remove(statusHandler, value);
      }
    }
    /// <summary>
    ///   Fired when a warning occurs.
    /// </summary>
    /// <remarks>
    ///   In the event that the component is able to recover from some identified but undesirable result, this event is triggered.
    /// </remarks>
    [Description("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        warningHandler = (OnWarningHandler)Delegate.Combine(warningHandler, value);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        warningHandler = (OnWarningHandler)Delegate.Remove(warningHandler, value);
      }
    }
    /// <summary>
    /// Raises OnError from the core. A handler exception is wrapped, and it is rethrown only when
    /// the core's ea flag is false; otherwise it is dropped and the core operation carries on.
    /// </summary>
    void nsoftware.core.ibq42da.b(int errorCode, nsoftware.core.j2cs.ibq42d description)
    {
      // With no subscriber nothing is raised and the error is not reported here.
      if (errorHandler != null) {
        AdjustinventoryErrorEventArgs e = new AdjustinventoryErrorEventArgs();
        e._ErrorCode = (int) errorCode;
        e._Description = nsoftware.core.j2cs.ibq42d.a(description);
        try
        {
          errorHandler(this, e);
        }
        catch (Exception exc)
        {
          nsoftware.core.ibq42ez ex = new nsoftware.core.ibq42ez(exc);
          if (!this.obj.ea())
            throw ex;
        }
      }
    }

    /// <summary>
    /// Raises OnStatus with the same handler-exception rule as the error callback.
    /// </summary>
    void nsoftware.core.ibq42da.a(nsoftware.core.j2cs.ibq42d message)
    {
      if (statusHandler != null) {
        AdjustinventoryStatusEventArgs e = new AdjustinventoryStatusEventArgs();
        e._Message = nsoftware.core.j2cs.ibq42d.a(message);
        try
        {
          statusHandler(this, e);
        }
        catch (Exception exc)
        {
          nsoftware.core.ibq42ez ex = new nsoftware.core.ibq42ez(exc);
          if (!this.obj.ea())
            throw ex;
        }
      }
    }

    /// <summary>
    /// Raises OnWarning with the same handler-exception rule as the error callback.
    /// </summary>
    void nsoftware.core.ibq42da.a(int code, nsoftware.core.j2cs.ibq42d description)
    {
      if (warningHandler != null) {
        AdjustinventoryWarningEventArgs e = new AdjustinventoryWarningEventArgs();
        e._Code = (int) code;
        e._Description = nsoftware.core.j2cs.ibq42d.a(description);
        try
        {
          warningHandler(this, e);
        }
        catch (Exception exc)
        {
          nsoftware.core.ibq42ez ex = new nsoftware.core.ibq42ez(exc);
          if (!this.obj.ea())
            throw ex;
        }
      }
    }

    /// <summary>
    ///   Reference to account from which funds are being drawn.
    /// </summary>
    /// <remarks>
    ///   When <a href="nsoftware.IBizQB.Adjustinventory.html#AccountId">AccountId</a> is used, <a href="nsoftware.IBizQB.Adjustinventory.html#AccountName">AccountName</a> does not need to be specified. If only <a href="nsoftware.IBizQB.Adjustinventory.html#AccountName">AccountName</a> is specified, it will be resolved to the corresponding AccountId before the request is processed. <b>ListID is for QBXML requests only.</b>
    /// </remarks>
    [DefaultValue(""), Category("AdjustInventory"), Description("Reference to account from which funds are being drawn."), Browsable(true)]
    public string AccountId
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetAccountId());
          return ret__;
        }
      }
      // Every setter converts the value to the core string type and rewraps core exceptions as
      // IBizQBAdjustinventoryException, so callers only ever see the public exception type.
      set
      {
        try
        {
          obj.SetAccountId(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to account from which funds are being drawn.
    /// </summary>
    /// <remarks>
    ///   When <a href="nsoftware.IBizQB.Adjustinventory.html#AccountId">AccountId</a> is used, <a href="nsoftware.IBizQB.Adjustinventory.html#AccountName">AccountName</a> does not need to be specified. If only <a href="nsoftware.IBizQB.Adjustinventory.html#AccountName">AccountName</a> is specified, it will be resolved to the corresponding AccountId before the request is processed. The string is in QuickBooks formatted full path with ':' as delimiters on nested items. <b>FullName is for QBXML requests only.</b>
    /// </remarks>
    [DefaultValue(""), Category("AdjustInventory"), Description("Reference to account from which funds are being drawn."), Browsable(true)]
    public string AccountName
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetAccountName());
          return ret__;
        }
      }
      set
      {
        try
        {
          obj.SetAccountName(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   Number of adjustments for this transaction.
    /// </summary>
    /// <remarks>
    ///   <b>For internal use only.</b>
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("AdjustInventory"), Description("Number of adjustments for this transaction."), DefaultValue(0), Browsable(false)]
    public int AdjustmentCount
    {
      get
      {
        {
          int ret__ = obj.GetAdjustmentCount();
          return ret__;
        }
      }
      // Setting the count is forwarded directly; the per-line indexers read and write lines by
      // index through the same core object.
      set
      {
        try
        {
          obj.SetAdjustmentCount(value);
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    /// The indexer properties are settable, and replacing one does not affect the core object,
    /// because each indexer is bound to the core it was constructed with.
    /// </summary>
    public AdjustmentItemIdIndexer AdjustmentItemId
    {
      get
      {
        AdjustmentItemIdIndexer ret__ = this._AdjustmentItemId;
        return ret__;
      }
      set
      {
        this._AdjustmentItemId = value;
      }
    }

    private AdjustmentItemIdIndexer _AdjustmentItemId;
    public AdjustmentItemNameIndexer AdjustmentItemName
    {
      get
      {
        AdjustmentItemNameIndexer ret__ = this._AdjustmentItemName;
        return ret__;
      }
      set
      {
        this._AdjustmentItemName = value;
      }
    }

    private AdjustmentItemNameIndexer _AdjustmentItemName;
    public AdjustmentNewQuantityIndexer AdjustmentNewQuantity
    {
      get
      {
        AdjustmentNewQuantityIndexer ret__ = this._AdjustmentNewQuantity;
        return ret__;
      }
      set
      {
        this._AdjustmentNewQuantity = value;
      }
    }

    private AdjustmentNewQuantityIndexer _AdjustmentNewQuantity;
    public AdjustmentNewValueIndexer AdjustmentNewValue
    {
      get
      {
        AdjustmentNewValueIndexer ret__ = this._AdjustmentNewValue;
        return ret__;
      }
      set
      {
        this._AdjustmentNewValue = value;
      }
    }

    private AdjustmentNewValueIndexer _AdjustmentNewValue;
    public AdjustmentQuantityDifferenceIndexer AdjustmentQuantityDifference
    {
      get
      {
        AdjustmentQuantityDifferenceIndexer ret__ = this._AdjustmentQuantityDifference;
        return ret__;
      }
      set
      {
        this._AdjustmentQuantityDifference = value;
      }
    }

    private AdjustmentQuantityDifferenceIndexer _AdjustmentQuantityDifference;
    public AdjustmentValueDifferenceIndexer AdjustmentValueDifference
    {
      get
      {
        AdjustmentValueDifferenceIndexer ret__ = this._AdjustmentValueDifference;
        return ret__;
      }
      set
      {
        this._AdjustmentValueDifference = value;
      }
    }

    private AdjustmentValueDifferenceIndexer _AdjustmentValueDifference;
    /// <summary>
    ///   Reference to the class of the Inventory Adjustment.
    /// </summary>
    /// <remarks>
    ///   When <a href="nsoftware.IBizQB.Adjustinventory.html#ClassId">ClassId</a> is used, <a href="nsoftware.IBizQB.Adjustinventory.html#ClassName">ClassName</a> does not need to be specified. Otherwise, the class will be resolved to the ListId automatically. If this field points to a class which does not exist, then the new Inventory Adjustment will be assigned to the default class specified in QuickBooks. <b>ListId is for QBXML requests only.</b>
    /// </remarks>
    [Browsable(true), DefaultValue(""), Category("AdjustInventory"), Description("Reference to the class of the Inventory Adjustment.")]
    public string ClassId
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetClassId());
          return ret__;
        }
      }
      set
      {
        try
        {
          obj.SetClassId(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   Reference to the class of the Inventory Adjustment.
    /// </summary>
    /// <remarks>
    ///   When <a href="nsoftware.IBizQB.Adjustinventory.html#ClassId">ClassId</a> is used, <a href="nsoftware.IBizQB.Adjustinventory.html#ClassName">ClassName</a> does not need to be specified. Otherwise, the class will be resolved to the FullName automatically. If this field points to a class which does not exist, then the new Inventory Adjustment will be assigned to the default class specified in QuickBooks. The string is in QuickBooks formatted full path with ':' as delimiters on nested items. <b>FullName is for QBXML requests only.</b>
    /// </remarks>
    [Browsable(true), DefaultValue(""), Category("AdjustInventory"), Description("Reference to the class of the Inventory Adjustment.")]
    public string ClassName
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetClassName());
          return ret__;
        }
      }
      set
      {
        try
        {
          obj.SetClassName(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   A reference to the customer or customer job.
    /// </summary>
    /// <remarks>
    ///   When <a href="nsoftware.IBizQB.Adjustinventory.html#CustomerId">CustomerId</a> is used, <a href="nsoftware.IBizQB.Adjustinventory.html#CustomerName">CustomerName</a> does not need to be specified. If only <a href="nsoftware.IBizQB.Adjustinventory.html#CustomerName">CustomerName</a> is specified, it will be resolved to the corresponding CustomerId before the request is processed. The string is a QuickBooks formatted full path with ':' as delimiters in the case of retrieving Customer:Job. <b>FullName is for QBXML requests only.</b>
    /// </remarks>
    [Description("A reference to the customer or customer job."), Browsable(true), DefaultValue(""), Category("AdjustInventory")]
    public string CustomerName
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetCustomerName());
          return ret__;
        }
      }
      set
      {
        try
        {
          obj.SetCustomerName(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   A reference to the customer or customer job.
    /// </summary>
    /// <remarks>
    ///   When <a href="nsoftware.IBizQB.Adjustinventory.html#CustomerId">CustomerId</a> is used, <a href="nsoftware.IBizQB.Adjustinventory.html#CustomerName">CustomerName</a> does not need to be specified. If only <a href="nsoftware.IBizQB.Adjustinventory.html#CustomerName">CustomerName</a> is specified, it will be resolved to the corresponding CustomerId before the request is processed. <b>ListID is for QBXML requests only.</b>
    /// </remarks>
    [DefaultValue(""), Description("A reference to the customer or customer job."), Category("AdjustInventory"), Browsable(true)]
    public string CustomerId
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetCustomerId());
          return ret__;
        }
      }
      set
      {
        try
        {
          obj.SetCustomerId(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   Memo to appear on internal reports only.
    /// </summary>
    /// <remarks>
    ///   <b>Memo is for QBXML requests only.</b>
    /// </remarks>
    [DefaultValue(""), Category("AdjustInventory"), Description("Memo to appear on internal reports only."), Browsable(true)]
    public string Memo
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetMemo());
          return ret__;
        }
      }
      set
      {
        try
        {
          obj.SetMemo(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   Request aggregate for an Add.
    /// </summary>
    /// <remarks>
    ///   <b>ReadOnly - For internal use only.</b>
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("AdjustInventory"), Description("Request aggregate for an Add."), Browsable(true), DefaultValue("")]
    public string QBAddRequestAggregate
    {
      get
      {
        {
          // Read only; the aggregate is produced by the core, and this property has no setter.
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.bh());
          return ret__;
        }
      }
    }

    /// <summary>
    ///   The last XML response aggregate received from QuickBooks.
    /// </summary>
    /// <remarks>
    ///   To set a custom XML Response Aggregate, set a valid aggregate to process it properly for this property and later use <a href="nsoftware.IBizQB.Adjustinventory.html#CheckRequestStatus(System.String)">CheckRequestStatus</a>.
    /// </remarks>
    [DefaultValue(""), Browsable(true), Category("AdjustInventory"), Description("The last XML response aggregate received from QuickBooks.")]
    public string QBResponseAggregate
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.bm());
          return ret__;
        }
      }
      // A response aggregate set here replaces the last one received, which lets
      // CheckRequestStatus parse an externally supplied response.
      set
      {
        try
        {
          obj.cx(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   An aggregate consisting of various QuickBooks connection properties.
    /// </summary>
    /// <remarks>
    ///   QBConnectionString is an aggregate with string parameters separated by semi-colons.  The parameters supported are : AppID=[Application ID], QBCompanyFile=[File Path], UserID=[User ID], LocalePreference=[preference], OpenCompanyFile=[Yes/No/Ask], MinimizeQuickBooks=[Yes/No], UseXMLAggregates=[Yes/No/Ask].  Only parameters supplied are used; others are left with their current values.
    /// </remarks>
    [Description("An aggregate consisting of various QuickBooks connection properties."), Browsable(true), Category("AdjustInventory"), DefaultValue("")]
    public string QBConnectionString
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.bw());
          return ret__;
        }
      }
      set
      {
        try
        {
          // Only the parameters present in the string are applied, so setting a partial string
          // leaves the other connection settings as they were.
          obj.aw(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   The file currently open in QuickBooks.
    /// </summary>
    /// <remarks>
    ///   <b>ReadOnly - For internal use only.</b>
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("AdjustInventory"), Description("The file currently open in QuickBooks."), Browsable(false), DefaultValue("")]
    public string QBOpenCompanyFile
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.bv());
          return ret__;
        }
      }
    }

    /// <summary>
    ///   The mode of connection to QuickBooks.
    /// </summary>
    /// <remarks>
    ///   This property indicates the method that IBizQB will use to connect to QuickBooks.
    /// <para>The following are the different modes a user may select:</para><para>0 - Synchronous  IBizQB will load QuickBooks synchronously.</para><para>1 - Asynchronous  The IBizQB component will load the QuickBooks asynchronously.</para><para>2 - XMLAggregate Web connection  Use the built-in XMLAggregate feature for the connection </para></remarks>
    [Description("The mode of connection to QuickBooks."), Category("AdjustInventory"), Browsable(true), DefaultValue(0)]
    public AdjustinventoryQBConnectionModes QBConnectionMode
    {
      get
      {
        {
          // The core integer is cast straight to the enum, so a value outside the defined members
          // comes back as an unnamed enum value rather than failing.
          AdjustinventoryQBConnectionModes ret__ = (AdjustinventoryQBConnectionModes)obj.b5();
          return ret__;
        }
      }
      set
      {
        try
        {
          // The enum is passed to the core as its integer value, 0 to 2 as listed above.
          obj.ar((int)value);
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   The Id of the next message to be sent to QuickBooks.
    /// </summary>
    /// <remarks>
    ///   This value is assigned when a QBXML element is being created. The QBXML and the assigned ID are then used to call qbXMLRP.<b>For internal use only.</b>
    /// </remarks>
    [Description("The Id of the next message to be sent to QuickBooks."), Category("AdjustInventory"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue("")]
    public string QBRequestId
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.bt());
          return ret__;
        }
      }
      set
      {
        try
        {
          // Not set in the constructor, unlike most of the string properties.
          obj.av(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   The version of QBXML used in the outgoing message.
    /// </summary>
    /// <remarks>
    ///   Accepted values are  '2.0',  '3.0',  '4.0',  '4.1'.<b>This value does not normally need to be changed.</b>
    /// </remarks>
    [DefaultValue("3.0"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("The version of QBXML used in the outgoing message."), Category("AdjustInventory")]
    public string QBXMLVersion
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.bz());
          return ret__;
        }
      }
      set
      {
        try
        {
          // Not reset by the constructor; the value is whatever the core starts with.
          obj.cu(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   An alphanumerical identifier generated by the server.
    /// </summary>
    /// <remarks>
    ///   Some entities may be edited or deleted by using both the ListId and RefId. Of the two, the RefId is safer to use as the ListID of an entity may change. When an entity is retrieved from the Server, its ListId and RefId are both set.
    /// </remarks>
    [Category("AdjustInventory"), Browsable(false), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("An alphanumerical identifier generated by the server.")]
    public string RefId
    {
      get
      {
        {
          // Read only here; the value is filled in by the core when an entity is retrieved.
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetRefId());
          return ret__;
        }
      }
    }

    /// <summary>
    ///   Reference number for the transaction.
    /// </summary>
    /// <remarks>
    ///   <b>RefNumber is for QBXML requests only.</b>
    /// </remarks>
    [Browsable(true), DefaultValue(""), Category("AdjustInventory"), Description("Reference number for the transaction.")]
    public string RefNumber
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetRefNumber());
          return ret__;
        }
      }
      set
      {
        try
        {
          obj.SetRefNumber(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    ///   Date of transaction.
    /// </summary>
    /// <remarks>
    ///   Although this is a DateTime value, the time value is not used for Inventory Adjustments; the time component is discarded. <b>TransactionDate is for QBXML requests only.</b>
    /// </remarks>
    [DefaultValue(""), Description("Date of transaction."), Category("AdjustInventory"), Browsable(true)]
    public string TransactionDate
    {
      get
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetTransactionDate());
          return ret__;
        }
      }
      set
      {
        try
        {
          obj.SetTransactionDate(nsoftware.core.j2cs.ibq42d.a(value));
        }
        catch (nsoftware.core.ibq42ez e)
        {
          throw new IBizQBAdjustinventoryException(e);
        }
      }
    }

    /// <summary>
    /// Passes a configuration string to the core and returns the core's reply as a string.
    /// </summary>
    public string Config(string configurationString)
    {
      try
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.by(nsoftware.core.j2cs.ibq42d.a(configurationString)));
          return ret__;
        }
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    /// <summary>
    ///   Add the transaction specified by the properties.
    /// </summary>
    /// <remarks>
    ///   When Add is called, the properties <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentItemId">AdjustmentItemId</a>, <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentItemName">AdjustmentItemName</a>, <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewQuantity">AdjustmentNewQuantity</a>, <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewValue">AdjustmentNewValue</a>, <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentQuantityDifference">AdjustmentQuantityDifference</a>, and <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentValueDifference">AdjustmentValueDifference</a>  should be set appropriately.Set <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentItemId">AdjustmentItemId</a> or <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentItemName">AdjustmentItemName</a>. Set <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewQuantity">AdjustmentNewQuantity</a> or <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentValueDifference">AdjustmentValueDifference</a>. <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewValue">AdjustmentNewValue</a> or <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentQuantityDifference">AdjustmentQuantityDifference</a> optional.Array will hold up to 500 Items comprising the Adjustment.  Multiple calls of AddInventoryAdjustment may be used to add more than 500 Items. Only the following properties should be used in IIF :  AdjustmentCount, AdjustmentItemName, AdjustmentNewQuantity, AdjustmentNewValue, AdjustmentQuantityDifference, AdjustmentValueDifference, Memo, RefNumber, TransactionDate, AccountName.
    /// </remarks>
    public void Add()
    {
      try
      {
        // Builds and sends the add request from the current property and line values.
        obj.dn();
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    /// <summary>
    ///   Retrieves the specified element.
    /// </summary>
    /// <param name="id">The Id of the element.</param>
    public void Get(string id)
    {
      try
      {
        // The id is passed unchanged to the core for retrieval.
        obj.cv(nsoftware.core.j2cs.ibq42d.a(id));
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    /// <summary>
    ///   Deletes the transaction specified by the following parameters.
    /// </summary>
    /// <remarks>
    ///   The RefId and ListId properties must be set before moving forward with the delete statement. The TxnID should be used for qbXML.
    /// </remarks>
    public void Delete()
    {
      try
      {
        obj.bn();
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    public void Reset()
    {
      try
      {
        // Forwards the reset to the core; values set through the constructor defaults are not
        // reapplied here.
        obj.a();
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    /// <summary>
    ///   Opens a connection to QuickBooks.
    /// </summary>
    /// <remarks>
    ///   Call this method after any desired control properties have been set.  Note that even if specified by <a href="nsoftware.IBizQB.IBiz.html#QBConnectionString">QBConnectionString</a>, QuickBooks File and UseXMLAggregates will be in effect only if OpenQBConnection() is called before other methods that use QuickBooks.
    /// </remarks>
    public void OpenQBConnection()
    {
      try
      {
        // Should be called before other QuickBooks operations so that the company file and
        // aggregate settings in the connection string take effect.
        obj.b1();
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    /// <summary>
    ///   Closes the current connection to QuickBooks.
    /// </summary>
    /// <remarks>
    ///   Use this method to close a connection opened by <a href="nsoftware.IBizQB.Adjustinventory.html#OpenQBConnection">OpenQBConnection</a>.
    /// </remarks>
    public void CloseQBConnection()
    {
      try
      {
        obj.b2();
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    /// <summary>
    /// Loads the component state from the XML text through the core.
    /// </summary>
    public void AXMImport(string XMLData)
    {
      try
      {
        obj.an(nsoftware.core.j2cs.ibq42d.a(XMLData));
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    /// <summary>
    /// Returns the component state as XML produced by the core.
    /// </summary>
    public string AXMExport()
    {
      try
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.a3());
          return ret__;
        }
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    public void WebExport()
    {
      try
      {
        obj.bk();
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    /// <summary>
    /// Typically paired with QBResponseAggregate, which can be set first so the status is checked
    /// against a supplied response.
    /// </summary>
    public string CheckRequestStatus(string requestId)
    {
      try
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.at(nsoftware.core.j2cs.ibq42d.a(requestId)));
          return ret__;
        }
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    public string GetCustomField(string fieldName)
    {
      try
      {
        {
          String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.ao(nsoftware.core.j2cs.ibq42d.a(fieldName)));
          return ret__;
        }
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    /// <summary>
    ///   Used to set a value for a QBXML custom element that has no other corresponding methods or properties.
    /// </summary>
    /// <remarks>
    ///   Used when methods or properties are not available for an element that may be the target of a qbXMLRP query update or add. Unrecognized tagNames will be ignored.
    /// </remarks>
    public void SetCustomField(string fieldName, string fieldValue)
    {
      try
      {
        // Both the name and the value are converted to the core string type; the core ignores
        // unrecognised names.
        obj.b(nsoftware.core.j2cs.ibq42d.a(fieldName),nsoftware.core.j2cs.ibq42d.a(fieldValue));
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    public void Cancel()
    {
      try
      {
        // Forwards a cancel request to the core for the operation in progress.
        obj.az();
      }
      catch (nsoftware.core.ibq42ez e)
      {
        throw new IBizQBAdjustinventoryException(e);
      }
    }

    /// <summary>
    /// Maps the line index to the core's per-line item id; range checking is left to the core, and
    /// its failures surface as IBizQBAdjustinventoryException.
    /// </summary>
    public class AdjustmentItemIdIndexer 
    {
      private nsoftware.core.ibq42dj obj;
      internal AdjustmentItemIdIndexer(object obj)
      {
        // The cast fails at construction time if anything other than the core object type is
        // passed.
        this.obj = (nsoftware.core.ibq42dj) obj;  
      }

      /// <summary>
      ///   Specifies the ItemId of an AdjustmentLine Item.
      /// </summary>
      /// <remarks>
      ///   When AdjustmentItemId is used, AdjustmentItemName does not need to be specified. If only AdjustmentItemName is specified, it will be resolved to the corresponding AdjustmentItemId before the request is processed.<b>ListId is for QBXML requests only.</b>
      /// </remarks>
      public string this[int index] 
      {
        get
        {
          try
          {
                String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetAdjustmentItemId(index));
            return ret__;
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
        set
        {
          try
          {
            obj.SetAdjustmentItemId(index,nsoftware.core.j2cs.ibq42d.a(value));
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
      }
      }

    /// <summary>
    /// Line item names share the same index space as the item ids, so index n in each indexer
    /// describes the same adjustment line.
    /// </summary>
    public class AdjustmentItemNameIndexer 
    {
      private nsoftware.core.ibq42dj obj;
      internal AdjustmentItemNameIndexer(object obj)
      {
        this.obj = (nsoftware.core.ibq42dj) obj;  
      }

      /// <summary>
      ///   Specifies the ItemName of an AdjustmentLine Item.
      /// </summary>
      /// <remarks>
      ///   When AdjustmentItemId is used, AdjustmentItemName does not need to be specified. If only AdjustmentItemName is specified, it will be resolved to the corresponding AdjustmentItemId before the request is processed.<b>FullName is for QBXML requests only.</b>
      /// </remarks>
      public string this[int index] 
      {
        get
        {
          try
          {
                String ret__ = nsoftware.core.j2cs.ibq42d.a(obj.GetAdjustmentItemName(index));
            return ret__;
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
        set
        {
          try
          {
            obj.SetAdjustmentItemName(index,nsoftware.core.j2cs.ibq42d.a(value));
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
      }
      }

    /// <summary>
    /// New quantity and quantity difference for a line are set through separate indexers, and only
    /// one of them is meant to be given per line.
    /// </summary>
    public class AdjustmentNewQuantityIndexer 
    {
      private nsoftware.core.ibq42dj obj;
      internal AdjustmentNewQuantityIndexer(object obj)
      {
        this.obj = (nsoftware.core.ibq42dj) obj;  
      }

      /// <summary>
      ///   The New Quantity of the specified AdjustmentLine Item.
      /// </summary>
      /// <remarks>
      ///   New Quantity and Quantity Difference are mutually exclusive; that is fields of inventory adjustments Line Item No. n must be specified for <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewQuantity">AdjustmentNewQuantity</a> or <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentQuantityDifference">AdjustmentQuantityDifference</a>, but not both. To change the quantity of an Item by a relative amount (for example add 5 to the Quantity or subtract 6 from the Quantity), then specify <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentQuantityDifference">AdjustmentQuantityDifference</a>. To change the quantity an Item to a specific value regardless of its current value (for example set the quantity to 5, or set the quantity to 6), set <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewQuantity">AdjustmentNewQuantity</a>.
      /// </remarks>
      public int this[int index] 
      {
        get
        {
          try
          {
            return obj.GetAdjustmentNewQuantity(index);
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
        set
        {
          try
          {
            obj.SetAdjustmentNewQuantity(index,value);
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
      }
      }

    /// <summary>
    /// Values are stored as int, so whole currency units only; for example 100 means a value of
    /// 100, not 1.00.
    /// </summary>
    public class AdjustmentNewValueIndexer 
    {
      private nsoftware.core.ibq42dj obj;
      internal AdjustmentNewValueIndexer(object obj)
      {
        this.obj = (nsoftware.core.ibq42dj) obj;  
      }

      /// <summary>
      ///   The New Value of the specified AdjustmentLine Item.
      /// </summary>
      /// <remarks>
      ///   New Value and Value Difference are mutually exclusive; that is fields of inventory adjustments Line Item No. n must be specified for <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewValue">AdjustmentNewValue</a> or <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentValueDifference">AdjustmentValueDifference</a>, but not both. To change the value of an Item by a relative amount (for example add $50.00  to the Value or subtract $20.00  from the Value), then specify <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentValueDifference">AdjustmentValueDifference</a>. To change the value an Item to a specific value regardless of its current value(for example set the Value  to $100.00 , or set the Value to $50.00 ), set <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewValue">AdjustmentNewValue</a>.
      /// </remarks>
      public int this[int index] 
      {
        get
        {
          try
          {
            return obj.GetAdjustmentNewValue(index);
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
        set
        {
          try
          {
            obj.SetAdjustmentNewValue(index,value);
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
      }
      }

    /// <summary>
    /// A difference is relative, so -6 lowers the current quantity by six, while the new-quantity
    /// indexer sets an absolute figure.
    /// </summary>
    public class AdjustmentQuantityDifferenceIndexer 
    {
      private nsoftware.core.ibq42dj obj;
      internal AdjustmentQuantityDifferenceIndexer(object obj)
      {
        this.obj = (nsoftware.core.ibq42dj) obj;  
      }

      /// <summary>
      ///   Specifies the Quantity Difference of an AdjustmentLine Item.
      /// </summary>
      /// <remarks>
      ///   New Quantity and Quantity Difference are mutually exclusive; that is fields of inventory adjustments Line Item No. n must be specified for <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewQuantity">AdjustmentNewQuantity</a> or <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentQuantityDifference">AdjustmentQuantityDifference</a>, but not both. To change the quantity of an Item by a relative amount (for example add 5 to the Quantity or subtract 6 from the Quantity), then specify <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentQuantityDifference">AdjustmentQuantityDifference</a>. To change the quantity an Item to a specific value regardless of its current value (for example set the quantity to 5, or set the quantity to 6), set <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewQuantity">AdjustmentNewQuantity</a>.
      /// </remarks>
      public int this[int index] 
      {
        get
        {
          try
          {
            return obj.GetAdjustmentQuantityDifference(index);
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
        set
        {
          try
          {
            obj.SetAdjustmentQuantityDifference(index,value);
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
      }
      }

    /// <summary>
    /// This indexer has only a getter, so a value difference cannot be written through it.
    /// </summary>
    public class AdjustmentValueDifferenceIndexer 
    {
      private nsoftware.core.ibq42dj obj;
      internal AdjustmentValueDifferenceIndexer(object obj)
      {
        this.obj = (nsoftware.core.ibq42dj) obj;  
      }

      /// <summary>
      ///   Specifies the Value Difference of an AdjustmentLine Item.
      /// </summary>
      /// <remarks>
      ///   New Value and Value Difference are mutually exclusive; that is fields of inventory adjustments Line Item No. n must be specified for <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewValue">AdjustmentNewValue</a> or <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentValueDifference">AdjustmentValueDifference</a>, but not both. To change the value of an Item by a relative amount (for example add $500.00  to the Value or subtract $20.00  from the Value), then specify <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentValueDifference">AdjustmentValueDifference</a>. To change the value an Item to a specific value regardless of its current value (for example set the Value  to $100.00  or set the Value to $50.00 ), set <a href="nsoftware.IBizQB.Adjustinventory.html#AdjustmentNewValue">AdjustmentNewValue</a>.
      /// </remarks>
      public int this[int index] 
      {
        get
        {
          try
          {
            return obj.GetAdjustmentValueDifference(index);
          }
          catch (nsoftware.core.ibq42ez e)
          {
            throw new IBizQBAdjustinventoryException(e);
          }
        }
      }
      }
  }
}
