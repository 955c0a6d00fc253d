using System;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Security.Permissions;
using System.Net;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Reflection;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
 /// <summary>
 /// The Pricelevel control is used to retrieve or set PriceLevel objects in QuickBooks.
 /// </summary>
  [LicenseProviderAttribute(typeof(PricelevelExtraValues))]
  [DefaultEvent("OnWarning")]
  public class Pricelevel : System.Web.UI.Control, ibq42ff {
    internal ibq42ee obj;
    private License lob;

    private OnErrorHandler onErrorHandler;
    private OnStatusHandler onStatusHandler;
    private OnWarningHandler onWarningHandler;

    private ItemAdjustPercentageIndexer _ItemAdjustPercentage;
    private ItemAdjustRelativeToIndexer _ItemAdjustRelativeTo;
    private ItemCustomPriceIndexer _ItemCustomPrice;
    private ItemCustomPricePercentIndexer _ItemCustomPricePercent;
    private ItemIdIndexer _ItemId;
    private ItemNameIndexer _ItemName;

    /// <summary>
    /// Touching HttpContext sits in its own method so that, if System.Web cannot be used, the
    /// failure surfaces at the call and the caller's catch can turn it into null.
    /// </summary>
    private static object GetHttpContextBase() { HttpContext hcontext = HttpContext.Current;  return hcontext; }

    /// <summary>
    /// A null result means there is no usable web request context. That happens outside ASP.NET or
    /// when ASP.NET is not configured.
    /// </summary>
    private static object GetHttpContext() { try { return GetHttpContextBase();  } catch { return null; /* if ASP.Net not configured*/ }  }

    /// <summary>
    /// A request counts as local when the client address equals the first address resolved for this
    /// host name, or starts with 127.0.0. Any exception while checking counts as not local.
    /// </summary>
    private static bool FromLocalHostBase() { 
      object hco = GetHttpContext();
      if (hco != null) {
        try { HttpContext hc = (HttpContext)hco;
          string localIP = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString();
          if (hc.Request.UserHostAddress.Equals(localIP)) {return true;}
          if (hc.Request.UserHostAddress.StartsWith("127.0.0.")) {return true;}
        } catch(Exception) {}
      }
      return false;
    }


    /// <summary>
    /// Exceptions from the lookup are swallowed, so a failure always yields false, never an error.
    /// </summary>
    private static bool FromLocalHost() { try { return FromLocalHostBase(); } catch {  }  return false; }

    /// <summary>
    /// Creates an instance of IBizQBPricelevel.
    /// </summary>
    public Pricelevel() : this(null, null) { }

    /// <overload>
    /// Creates an instance of IBizQBPricelevel.
    /// </overload>
    ///
    /// <summary>
    /// Creates an instance of IBizQBPricelevel.
    /// </summary>
    public Pricelevel(IContainer container) : this(container, null) { }
    /// <summary>
    /// Creates an instance of IBizQBPricelevel with the given license key.
    /// </summary>
    public Pricelevel(string initstr) : this(null, initstr) { }
    /// <summary>
    /// Creates an instance of IBizQBPricelevel with the given container and license key..
    /// </summary>
    public Pricelevel(IContainer container, string initstr) {
      string lic = initstr;

      if (container != null) { container.Add(this); }
      try {
        obj = new ibq42ee(this, this);

          // All six indexers wrap the same obj instance, so they read and write its live item data
          // rather than a copy.
          ItemAdjustPercentage = new ItemAdjustPercentageIndexer(obj); 
          ItemAdjustRelativeTo = new ItemAdjustRelativeToIndexer(obj); 
          ItemCustomPrice = new ItemCustomPriceIndexer(obj); 
          ItemCustomPricePercent = new ItemCustomPricePercentIndexer(obj); 
          ItemId = new ItemIdIndexer(obj); 
          ItemName = new ItemNameIndexer(obj); 


        // These initial values match the DefaultValue attributes on FixedPercentage (""), IsActive
        // (true), PriceLevelName (""), PriceLevelType (0), QBResponseAggregate (""),
        // QBConnectionString ("") and QBConnectionMode (0). Keep both in step, or the designer
        // will serialize values that look like defaults.
        obj.SetFixedPercentage(ibq42d.a(""));
        obj.SetIsActive(true);
        obj.SetPriceLevelName(ibq42d.a(""));
        obj.SetPriceLevelType(0);
        obj.cx(ibq42d.a(""));
        obj.aw(ibq42d.a(""));
        obj.ar(0);
      } catch (ibq42ez) {}
      // Licensing is checked in a fixed order. Mono skips the check entirely. An explicit key is
      // passed straight through. A request from the local host returns before any check. Inside an
      // ASP.NET request at runtime, a substituted license context is used. Anywhere else, the
      // standard LicenseManager validation runs and its result is kept in lob.
      if (Type.GetType("Mono.Runtime") != null) {
      } else if (lic != null) { ibq42ba.a(92, typeof(Pricelevel), lic); } else
      if (FromLocalHost()) { return; } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
          // LicenseManager.CurrentContext is process-wide, so the swap is serialized on the
          // LicenseManager type. Without this, two pages constructing components at once could
          // each restore the other's context.
          lock (typeof(LicenseManager)) {
            LicenseContext prev_context = LicenseManager.CurrentContext;
            try {
              LicenseManager.CurrentContext = new ibq42gc();
              // LockContext stops other code from replacing the context while Validate runs. Every
              // lock taken here must be released in the finally below, or later license checks in
              // the process would fail to change context.
              LicenseManager.LockContext(licenseManagerLock);
              LicenseManager.Validate(typeof(Pricelevel), this);
            } catch ( Exception ) { int v=0; ibq42ba.a(92, typeof(Pricelevel), ref v);
            } finally {
            // Unlocking and restoring the previous context both happen in finally, so a failed
            // validation never leaves the substituted context installed for other components.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = prev_context; }
          }
      } else {
          // This is the only branch that stores a License, so lob stays null for the Mono,
          // explicit-key, local-host and ASP.NET paths.
          lob = LicenseManager.Validate(typeof(Pricelevel), this);
      }
    }

    /// <summary>
    /// lob may be null here, since only one constructor path sets it. It is disposed at most once
    /// because it is cleared afterwards.
    /// </summary>
    private void MyDispose() {
      if (lob != null) { lob.Dispose(); lob=null; }
      obj.Dispose(); 
    }

    /// <summary>
    /// base.Dispose runs even if releasing lob or obj throws.
    /// </summary>
    public override void Dispose() { try { MyDispose(); } finally { base.Dispose(); } }

    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// {0} receives the control itself (its ToString), {1} its ID, and {2} the product text.
    /// </summary>
    private static string aspxRenderTemplate = @"<table cellpadding=4 cellspacing=0 style=""font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow"">
              <tr><td nowrap><span style=""font-weight:bold"">{0}</span> - {1}</td></tr>
              <tr><td>{2}</td></tr>
            </table>";

    /// <summary>
    /// The placeholder table is written only when there is no current HttpContext, which means on a
    /// design surface. During a real request the control renders nothing.
    /// </summary>
    protected override void Render(HtmlTextWriter output) { if (HttpContext.Current == null) { output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IBiz Integrator for QuickBooks - V4 - <a href='http://www.vendor.example/'>www.vendor.example</a>.")); } }

    /// <summary>Information about the product's license.</summary>
    [ParenthesizePropertyName(true), Editor(typeof(AboutPricelevelTypeEditor), typeof(UITypeEditor))]
    public string About { get { return "";} set {  } }

    /// <summary>
    /// Information about errors during data delivery.
    /// </summary>
      [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError { [MethodImpl(MethodImplOptions.Synchronized)] add { onErrorHandler += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { onErrorHandler -= value; } }
    /// <summary>
    /// Shows the progress of the QuickBooks connection.
    /// </summary>
      [Description("Shows the progress of the QuickBooks connection.")]
    public event OnStatusHandler OnStatus { [MethodImpl(MethodImplOptions.Synchronized)] add { onStatusHandler += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { onStatusHandler -= value; } }
    /// <summary>
    /// Fired when a warning occurs.
    /// </summary>
      [Description("Fired when a warning occurs.")]
    public event OnWarningHandler OnWarning { [MethodImpl(MethodImplOptions.Synchronized)] add { onWarningHandler += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { onWarningHandler -= value; } }

    /// <summary>
    /// Events are raised only when a handler is attached. An exception from a handler is wrapped in
    /// ibq42ez and rethrown into the calling operation, unless obj.ea() returns true, in which case
    /// it is dropped.
    /// </summary>
    void ibq42da.b(int errorCode, ibq42d description) {
      if (onErrorHandler == null) return;
      PricelevelErrorEventArgs e = new PricelevelErrorEventArgs();
      e._ErrorCode = errorCode;e._Description = ibq42d.a(description);
      try {
        onErrorHandler(this, e);
      } catch (Exception _e) {
        ibq42ez _ex = new ibq42ez(_e);
        if (!obj.ea()) { throw _ex; }
      }
    }

    /// <summary>
    /// Status events follow the same rule: no handler means no event args are built, and a handler
    /// exception is rethrown unless obj.ea() returns true.
    /// </summary>
    void ibq42da.a(ibq42d message) {
      if (onStatusHandler == null) return;
      PricelevelStatusEventArgs e = new PricelevelStatusEventArgs();
      e._Message = ibq42d.a(message);
      try {
        onStatusHandler(this, e);
      } catch (Exception _e) {
        ibq42ez _ex = new ibq42ez(_e);
        if (!obj.ea()) { throw _ex; }
      }
    }

    /// <summary>
    /// Warning events follow the same rule as error and status events.
    /// </summary>
    void ibq42da.a(int code, ibq42d description) {
      if (onWarningHandler == null) return;
      PricelevelWarningEventArgs e = new PricelevelWarningEventArgs();
      e._Code = code;e._Description = ibq42d.a(description);
      try {
        onWarningHandler(this, e);
      } catch (Exception _e) {
        ibq42ez _ex = new ibq42ez(_e);
        if (!obj.ea()) { throw _ex; }
      }
    }

public delegate void OnErrorHandler(object sender, PricelevelErrorEventArgs e);

public delegate void OnStatusHandler(object sender, PricelevelStatusEventArgs e);

public delegate void OnWarningHandler(object sender, PricelevelWarningEventArgs e);

    #region Public Properties

    ///<summary>
    /// Fixed price level.
    ///
    ///<para> This specifies a fixed percent level used to create the item-specific custom price level.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(""),DescriptionAttribute("Fixed price level."),BrowsableAttribute(true)]
  public string FixedPercentage {
      get { string retVal = ibq42d.a(obj.GetFixedPercentage()); return retVal; }
      // Every setter and indexer converts the internal ibq42ez into IBizQBPricelevelException, so
      // callers only ever see the public exception type from these members.
      set { try{ obj.SetFixedPercentage(ibq42d.a(value)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
    }

    ///<summary>
    /// Whether or not entity is active.
    ///
    ///<para> Specifies whether or not the object is active or inactive.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(true),DescriptionAttribute("Whether or not entity is active."),BrowsableAttribute(true)]
  public bool IsActive {
      get { bool retVal = obj.GetIsActive(); return retVal; }
      set { try{ obj.SetIsActive(value); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
    }

    public ItemAdjustPercentageIndexer ItemAdjustPercentage { get { return _ItemAdjustPercentage;  }  set { _ItemAdjustPercentage=value; } }

    public ItemAdjustRelativeToIndexer ItemAdjustRelativeTo { get { return _ItemAdjustRelativeTo;  }  set { _ItemAdjustRelativeTo=value; } }

    ///<summary>
    /// Number of line items.
    ///
    ///<para> Specifies the object's current line item count.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),BrowsableAttribute(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue(0),DescriptionAttribute("Number of line items.")]
  public int ItemCount {
      get { int retVal = obj.GetItemCount(); return retVal; }
      // The count is passed to obj.f. The item indexers below operate on that same obj.
      set { try{  obj.SetItemCount(value); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
    }

    public ItemCustomPriceIndexer ItemCustomPrice { get { return _ItemCustomPrice;  }  set { _ItemCustomPrice=value; } }

    public ItemCustomPricePercentIndexer ItemCustomPricePercent { get { return _ItemCustomPricePercent;  }  set { _ItemCustomPricePercent=value; } }

    public ItemIdIndexer ItemId { get { return _ItemId;  }  set { _ItemId=value; } }

    public ItemNameIndexer ItemName { get { return _ItemName;  }  set { _ItemName=value; } }

    ///<summary>
    /// The name of this price level.
    ///
    ///<para> Specifies the name of the price level.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(""),BrowsableAttribute(true),DescriptionAttribute("The name of this price level.")]
  public string PriceLevelName {
      get { string retVal = ibq42d.a(obj.GetPriceLevelName()); return retVal; }
      set { try{ obj.SetPriceLevelName(ibq42d.a(value)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
    }

    ///<summary>
    /// Indicates the type of PriceLevel returned.
    ///
    ///<para> Specifies the price level type.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(0),DescriptionAttribute("Indicates the type of PriceLevel returned."),BrowsableAttribute(true)]
  public PricelevelPriceLevelTypes PriceLevelType {
      // The int is cast to the enum without a range check, so a value with no named member comes
      // back as a bare number.
      get { PricelevelPriceLevelTypes retVal = (PricelevelPriceLevelTypes) obj.GetPriceLevelType(); return retVal; }
      set { try{ obj.SetPriceLevelType((int)value); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
    }

    ///<summary>
    /// Request aggregate for an Add.
    ///
    ///<para> Returns the request aggregate that will be sent if an Add is performed.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DefaultValue(""),DescriptionAttribute("Request aggregate for an Add."),BrowsableAttribute(true)]
  public string QBAddRequestAggregate {
      // QBAddRequestAggregate is read-only. It shows the text an Add would send, built from the
      // current property values.
      get { string retVal = ibq42d.a(obj.bh()); return retVal; }
    }

    ///<summary>
    /// The last XML response aggregate received from QuickBooks.
    ///
    ///<para> Specifies the response aggregate that was most recently returned by QuickBooks.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(""),BrowsableAttribute(true),DescriptionAttribute("The last XML response aggregate received from QuickBooks.")]
  public string QBResponseAggregate {
      get { string retVal = ibq42d.a(obj.bm()); return retVal; }
      set { try{ obj.cx(ibq42d.a(value)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
    }

    ///<summary>
    /// An aggregate consisting of various QuickBooks connection properties.
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(""),DescriptionAttribute("An aggregate consisting of various QuickBooks connection properties."),BrowsableAttribute(true)]
  public string QBConnectionString {
      get { string retVal = ibq42d.a(obj.bw()); return retVal; }
      set { try{ obj.aw(ibq42d.a(value)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
    }

    ///<summary>
    /// The file currently open in QuickBooks.
    ///
    ///<para> Specifies the file currently open in the QuickBooks instance that was connected via OpenQBConnection.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(""),BrowsableAttribute(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),DescriptionAttribute("The file currently open in QuickBooks.")]
  public string QBOpenCompanyFile {
      get { string retVal = ibq42d.a(obj.bv()); return retVal; }
    }

    ///<summary>
    /// The mode of connection to QuickBooks.
    ///
    ///<para> This specifies how to initiate a QuickBooks session.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(0),DescriptionAttribute("The mode of connection to QuickBooks."),BrowsableAttribute(true)]
  public PricelevelQBConnectionModes QBConnectionMode {
      get { PricelevelQBConnectionModes retVal = (PricelevelQBConnectionModes) obj.b5(); return retVal; }
      // The enum is passed on as its int value. Any range checking is left to obj.ar.
      set { try{ obj.ar((int)value); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
    }

    ///<summary>
    /// The Id of the next message to be sent to QuickBooks.
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(""),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),BrowsableAttribute(false),DescriptionAttribute("The Id of the next message to be sent to QuickBooks.")]
  public string QBRequestId {
      get { string retVal = ibq42d.a(obj.bt()); return retVal; }
      set { try{ obj.av(ibq42d.a(value)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
    }

    ///<summary>
    /// The version of QBXML used in the outgoing message.
    ///
    ///<para>Specifies the version of QBXML used in the connection (i.e. 3.0 or 4.0).</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue("3.0"),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),BrowsableAttribute(false),DescriptionAttribute("The version of QBXML used in the outgoing message.")]
  public string QBXMLVersion {
      get { string retVal = ibq42d.a(obj.bz()); return retVal; }
      set { try{ obj.cu(ibq42d.a(value)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
    }

    ///<summary>
    /// Request aggregate for an Update.
    ///
    ///<para> Returns the request aggregate that will be sent if an Update is performed.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(""),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),BrowsableAttribute(true),DescriptionAttribute("Request aggregate for an Update.")]
  public string QBUpdateRequestAggregate {
      // QBUpdateRequestAggregate is read-only and reflects the current property values at the
      // moment it is read.
      get { string retVal = ibq42d.a(obj.bq()); return retVal; }
    }

    ///<summary>
    /// An alphanumerical identifier generated by the server.
    ///
    ///<para> Specifies an alphanumerical identifier for an object.</para>
    ///
    /// </summary>
    /// 
    [Category("PriceLevel"),DefaultValue(""),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),BrowsableAttribute(false),DescriptionAttribute("An alphanumerical identifier generated by the server.")]
  public string RefId {
      // RefId has no setter here. Get takes the id as a parameter instead.
      get { string retVal = ibq42d.a(obj.GetRefId()); return retVal; }
    }

    #endregion

    #region Public Subordinate Classes

    /// <summary>
    /// Provides indexed access to the following properties:
    /// <list>
    /// <item>ItemAdjustPercentage</item>
    /// </list>
    /// </summary>
    public class ItemAdjustPercentageIndexer {
      private ibq42ee obj;
      internal ItemAdjustPercentageIndexer(object obj) { this.obj = (ibq42ee) obj; }
      public string this[int index] {
        get { try { return ibq42d.a(obj.GetItemAdjustPercentage(index)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
        set { try { obj.SetItemAdjustPercentage(index, ibq42d.a(value)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
      }
    }
    /// <summary>
    /// Provides indexed access to the following properties:
    /// <list>
    /// <item>ItemAdjustRelativeTo</item>
    /// </list>
    /// </summary>
    public class ItemAdjustRelativeToIndexer {
      private ibq42ee obj;
      internal ItemAdjustRelativeToIndexer(object obj) { this.obj = (ibq42ee) obj; }
      public PricelevelItemAdjustRelativeTos this[int index] {
        // The int from obj.d is cast to the enum unchecked, as with PriceLevelType.
        get { try { return (PricelevelItemAdjustRelativeTos) obj.GetItemAdjustRelativeTo(index); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
        set { try { obj.SetItemAdjustRelativeTo(index, (int) value); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
      }
    }
    /// <summary>
    /// Provides indexed access to the following properties:
    /// <list>
    /// <item>ItemCustomPrice</item>
    /// </list>
    /// </summary>
    public class ItemCustomPriceIndexer {
      private ibq42ee obj;
      internal ItemCustomPriceIndexer(object obj) { this.obj = (ibq42ee) obj; }
      public int this[int index] {
        get { try { return obj.GetItemCustomPrice(index); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
        set { try { obj.SetItemCustomPrice(index, value); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
      }
    }
    /// <summary>
    /// Provides indexed access to the following properties:
    /// <list>
    /// <item>ItemCustomPricePercent</item>
    /// </list>
    /// </summary>
    public class ItemCustomPricePercentIndexer {
      private ibq42ee obj;
      internal ItemCustomPricePercentIndexer(object obj) { this.obj = (ibq42ee) obj; }
      public string this[int index] {
        get { try { return ibq42d.a(obj.GetItemCustomPricePercent(index)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
        set { try { obj.SetItemCustomPricePercent(index, ibq42d.a(value)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
      }
    }
    /// <summary>
    /// Provides indexed access to the following properties:
    /// <list>
    /// <item>ItemId</item>
    /// </list>
    /// </summary>
    public class ItemIdIndexer {
      private ibq42ee obj;
      internal ItemIdIndexer(object obj) { this.obj = (ibq42ee) obj; }
      public string this[int index] {
        get { try { return ibq42d.a(obj.GetItemId(index)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
        set { try { obj.SetItemId(index, ibq42d.a(value)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
      }
    }
    /// <summary>
    /// Provides indexed access to the following properties:
    /// <list>
    /// <item>ItemName</item>
    /// </list>
    /// </summary>
    public class ItemNameIndexer {
      private ibq42ee obj;
      internal ItemNameIndexer(object obj) { this.obj = (ibq42ee) obj; }
      public string this[int index] {
        get { try { return ibq42d.a(obj.GetItemName(index)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
        set { try { obj.SetItemName(index, ibq42d.a(value)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);} }
      }
    }

    #endregion

    #region Public Methods

    ///<summary>
    /// This method is used to perform advanced configuration of the component.
    ///
    ///<para><b>Parameters:</b></para>
    /// <list>
    /// <item><i>configurationString (string) </i>- The configuration string to use.</item>
    /// </list>
    ///<para><b>Return Value:</b></para>
    /// <list>
    /// <item>string - </item>
    /// </list>
    /// </summary>
    /// 
    public string Config(
     string configurationString) {
      // Config hands the string to obj and returns whatever obj produces.
      try { return ibq42d.a(obj.by(ibq42d.a(configurationString))); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    ///<summary>
    /// Sends a request to QuickBooks to add a new object in the QuickBooks file.
    ///
    ///<para> Once the Add method is invoked, if the request is successful, the server will generate an Id for the new object.</para>
    ///
    /// </summary>
    /// 
    public void Add() {
      try { obj.dn(); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    ///<summary>
    /// Sends a request to QuickBooks to remove the chosen entity from the QuickBooks file.
    ///
    ///<para> The object's Id must be set before this method is invoked.</para>
    ///
    /// </summary>
    /// 
    public void Delete() {
      try { obj.bn(); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    ///<summary>
    /// Sends a request to QuickBooks to return a single object.
    ///
    ///<para> The object's Id must be specified.</para>
    ///
    /// </summary>
    /// <param name="id">A unique internal id for the requested object.</param>
    /// 
    public void Get(
     string id) {
      // The id is passed in directly, rather than being taken from RefId.
      try { obj.cv(ibq42d.a(id)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    ///<summary>
    /// Resets the description record to defaults.
    ///
    ///<para> This method resets all properties handled by the driver back to their default values.</para>
    ///
    /// </summary>
    /// 
    public void Reset() {
      // Reset returns the properties to their default values, including the ones set in the
      // constructor.
      try { obj.a(); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    ///<summary>
    /// Opens a QuickBooks connection.
    /// </summary>
    /// 
    public void OpenQBConnection() {
      try { obj.b1(); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    ///<summary>
    /// Closes an open QuickBooks connection.
    ///
    ///<para> This will close an open QuickBooks session if one exists.</para>
    ///
    /// </summary>
    /// 
    public void CloseQBConnection() {
      try { obj.b2(); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    ///<summary>
    /// Convert an AXM document to a working data structure.
    /// </summary>
    /// <param name="XMLData">String that contains the XML to be transformed/parsed into the active data set.</param>
    /// 
    public void AXMImport(
     string XMLData) {
      try { obj.an(ibq42d.a(XMLData)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    ///<summary>
    /// Convert a working data structure to an AXM document.
    /// </summary>
    /// 
    public string AXMExport() {
      try { return ibq42d.a(obj.a3()); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    ///<summary>
    /// Sends a WebConnector request to QuickBooks.
    /// </summary>
    /// 
    public void WebExport() {
      try { obj.bk(); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    /// <summary>
    /// Check the state of a pending request.
    /// </summary>
    /// <param name="requestId"></param>
    /// 
    public string CheckRequestStatus(
     string requestId) {
      try { return ibq42d.a(obj.at(ibq42d.a(requestId))); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    /// <summary>
    /// Returns the value of a custom field.
    /// </summary>
    /// <param name="fieldName"></param>
    /// 
    public string GetCustomField(
     string fieldName) {
      try { return ibq42d.a(obj.ao(ibq42d.a(fieldName))); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    /// <summary>
    /// Sets the value of a custom field.
    /// </summary>
    /// <param name="fieldName"></param>
    /// <param name="fieldValue"></param>
    /// 
    public void SetCustomField(
     string fieldName,
     string fieldValue) {
      try { obj.b(ibq42d.a(fieldName), ibq42d.a(fieldValue)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    /// <summary>
    /// Sends a request to QuickBooks to return a single object.
    /// </summary>
    /// <param name="fullName">The full name of the requested object.</param>
    /// 
    public void GetByName(
     string fullName) {
      try { obj.cw(ibq42d.a(fullName)); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    ///<summary>
    /// Sends a request to QuickBooks to change the chosen object.
    ///
    ///<para> The object's Id must be specified.</para>
    ///
    /// </summary>
    /// 
    public void Update() {
      try { obj.@do(); }catch(ibq42ez e){ throw new IBizQBPricelevelException(e);}
    }

    #endregion

  }
  internal class PricelevelExtraValues :  LicenseProvider {
      /// <summary>
      /// GetLicense returns null for a null context. At runtime it uses the saved key if there is
      /// one. When there is none and there is no entry assembly, it asks ibq42ba for a key instead.
      /// The key gets a trailing NUL before conversion. A non-null license is returned at once.
      /// Otherwise it tries to read a license string and saves it into the context, and returns a
      /// license built from null.
      /// </summary>
      public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) { int lr = 0; ibq42z lesc = null; if (context == null) { return lesc; } if (context.UsageMode == LicenseUsageMode.Runtime) { string savedLicenseKey = context.GetSavedLicenseKey(type, null); if (savedLicenseKey == null) { if (Assembly.GetEntryAssembly() == null) { savedLicenseKey = ibq42ba.a(92, type, ref lr); } } if (savedLicenseKey != null) { lesc = new ibq42z(ibq42bt.c(ibq42d.a(savedLicenseKey + "\u0000"))); }  ibq42ba.a(92, type, lesc); if (lesc != null) { return lesc; } } if (lesc == null) { string licfileString = null; try { licfileString = ibq42ba.a(92, type, ref lr); } catch (Exception) { } if (licfileString != null) { context.SetSavedLicenseKey(type, licfileString); } }  return new ibq42z(null); }
  
  }

  /// <summary> 
  /// Provides a graphical user interface for editing the About property at design time.
  /// </summary>
  [ComVisible(false)]
  public class AboutPricelevelTypeEditor : System.Drawing.Design.UITypeEditor {
    /// <summary>
    /// On Mono the About editor opens a web page instead of the dialog. Both paths return "", so
    /// About always stays empty.
    /// </summary>
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) { if (System.Type.GetType("Mono.Runtime") != null) {
        System.Diagnostics.Process.Start("http://www.vendor.example/?about-BB-mono");
      // A failure to read license details is swallowed. When vl is non-zero, the dialog text is
      // replaced by the message for that code.
      return ""; } int vl = 0; string ignore = null; try { ignore = ibq42ba.a(92, null, ref vl, ref ignore, false); } catch (Exception) { } if (vl != 0) { ignore = ibq42ba.a(vl); }  new ibq42f9(ignore).ShowDialog();  return ""; }

    /// <summary>
    /// A modal editor is offered only when there is an instance being edited. Otherwise the base
    /// behaviour applies.
    /// </summary>
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) { if ((context != null) && (context.Instance != null))
        return UITypeEditorEditStyle.Modal;
      else
        return base.GetEditStyle(context); }
  }
}
