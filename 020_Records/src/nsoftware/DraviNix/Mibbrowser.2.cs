/*
 * Exposes an engine object (LJC) as a designer component: ExactMatch and the Node properties
 * forward to the engine, and the action methods and Config run RTKCheck and then make one engine
 * call, with any Lfg rethrown as DraviNixMibbrowserException. The constructor creates and
 * configures the engine, then settles licensing through a supplied key or LicenseManager, which
 * consults the MibbrowserExtraValues provider named in the class attribute. The engine reports
 * back through the Fire methods, which fill event arguments with the engine's charset. They raise
 * the events directly, or marshal them through the InvokeThrough context and block until the
 * handler finishes.
 */
using ralvanex;

namespace nsoftware.DraviNix {


  /// <summary>
	/// The MIB Browser component simplifies the process of accessing arbitrary MIB objects.
	///
	/// <p> The MIB Browser component offers two distinct interaction scenarios. The first
	/// is to list the MIB nodes. This is equivalent to browsing through a MIB like the one
	/// defined in SMI, demonstrating the MIB tree structure and the capabilities of each
	/// node. The second is to get information about any specific node. This is similar to
	/// a dictionary, where one enters a term and the dictionary displays its associated
	/// definition.
	/// </p>
	/// <p> Related information about MIB resides in standards documents like RFC2578,
	/// RFC2579, RFC2580, RFC1898, and RFC1902 that define each element of SMI, and in
	/// vendor MIB files (the modules themselves) that define specific MIBs.</p>
	/// <p> In DraviNix the easiest way to control the listing process is through the
	/// SelectNode method. Internally, it keeps track of the list of modules
	/// loaded in order to interpret the selected node. If the ExactMatch
	/// property is set true, SelectNode will generate an error if no findings
	/// are made.</p>
	/// <p><i>Note: By default only the basic MIBs (SNMPv2-SMI, SNMPv2-TC) are pre-loaded.</i></p>
  /// </summary>
  [global::System.ComponentModel.LicenseProvider(typeof(MibbrowserExtraValues))]
  [global::System.ComponentModel.DefaultEvent("OnTrapNode")]
  public class Mibbrowser : System.ComponentModel.Component, LnJ {
    /// <summary>
    /// Engine holding all browsing state, created with this component and syncObj; every property
    /// and method below forwards to it. If its creation throws Lfg the constructor carries on,
    /// which is why MyDispose checks it for null.
    /// </summary>
    private LJC obj;
    /// <summary>
    /// Lock object shared with the engine; InvokeEvent holds it for the whole time it waits on a
    /// marshalled handler.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime license key: set by the string constructor or the RuntimeLicense setter, or filled
    /// lazily by the RuntimeLicense getter; RTKCheck passes it to sK.I, and Config passes it to
    /// sK.U and sK.Q.
    /// </summary>
    private string rtk = null;
    /// <summary>
    /// License object from the plain LicenseManager.Validate path, released by MyDispose; the
    /// web-context path does not store its result here.
    /// </summary>
    private global::System.ComponentModel.License lob;

    /// <summary>
    /// Prefers the static httpCtx and falls back to GetHttpContextBase; any exception yields null,
    /// which the constructor treats as having no web context.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx != null ? httpCtx : GetHttpContextBase();
      } catch {
        return null;                    // no ASP.NET, just return null
      }
    }

    /// <summary>
    /// The same object must be passed to LockContext and UnlockContext, because LicenseManager only
    /// unlocks with the object that locked it; keeping it static gives every instance that one
    /// object.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// The three shorter constructors all chain to the (container, rtk) constructor, passing null
    /// for whichever argument they lack.
    /// </summary>
    public Mibbrowser() : this(null, null) {

    }

    public Mibbrowser(string rtk) : this(null, rtk) {

    }

    public Mibbrowser(System.ComponentModel.IContainer container) : this(container, null) {
    }

    /// <summary>
    /// Becomes true only after sK.I returns in RTKCheck, so the key is checked at most once per
    /// instance.
    /// </summary>
    private bool rtk_pass = false;

    /// <summary>
    /// Registers with the container, builds and configures the engine, then settles the license in
    /// one of three ways: explicit key, web context at run time, or plain validation.
    /// </summary>
    public Mibbrowser(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        syncObj = new object();
        // The engine is given this component and syncObj, so engine and component share one lock
        // object.
        obj = new LJC(this, syncObj);
        obj.W("DraviNix");
        obj.b("8669");
        // Switches ExactMatch on, in line with the DefaultValue(true) declared on the ExactMatch
        // property.
        obj.sU(true);
      } catch (Lfg e) {
      }
      // An explicit key takes precedence: it is stored and checked at once by RTKCheck, and
      // LicenseManager is not consulted at all.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      } else if (GetHttpContext() != null && global::System.ComponentModel.LicenseManager.CurrentContext.UsageMode == global::System.ComponentModel.LicenseUsageMode.Runtime) {
        // LicenseManager.CurrentContext is process-wide, so locking on the LicenseManager type
        // serializes this temporary swap with any other code that locks the same way.
        lock (typeof(global::System.ComponentModel.LicenseManager)) {
          // The previous context is saved so the finally block can restore it whether or not
          // validation succeeds.
          global::System.ComponentModel.LicenseContext oldContext = global::System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // ss replaces the current context only for the Validate call below; any exception from
            // validation is discarded in this path.
            global::System.ComponentModel.LicenseManager.CurrentContext = new ss();
            global::System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // if we have a web context and our current context is set to the design-time context, we need to fix things up to actually 
            // validate an ASP.NET/IIS-based run-time license. We temporarily change the context so we can make this work properly...
            global::System.ComponentModel.LicenseManager.Validate(typeof(Mibbrowser), this);
          } catch (System.Exception e) {
          } finally {
            // Unlocking must come before restoring, because LicenseManager refuses a
            // CurrentContext change while the context is locked.
            global::System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            global::System.ComponentModel.LicenseManager.CurrentContext = oldContext;
          }
        }
      } else {
        // Default path: Validate asks MibbrowserExtraValues for a license and throws
        // LicenseException when none results; the returned License is kept so it can be disposed.
        lob = global::System.ComponentModel.LicenseManager.Validate(typeof(Mibbrowser), this);
      }
    }

    [global::System.ComponentModel.DefaultValue("DraviNix 2022 - www.nsoftware.example"), 
     global::System.ComponentModel.ParenthesizePropertyName(true), 
     global::System.ComponentModel.Description("Information about the component. Click to visit the product web page."), 
     global::System.ComponentModel.Editor("nsoftware.DraviNix.AboutMibbrowserTypeEditor, nsoftware.DraviNix.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]

    public string About {
      // Constant text for display in the designer; the setter discards any value, so assignments
      // never change it.
      get { return "DraviNix 2022 [Build 8669]"; }
      set { }
    }




    [global::System.ComponentModel.DefaultValue(""),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.Description("Runtime license key (derived automatically from the development license)."),
     global::System.ComponentModel.Browsable(false),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Returns the cached key when it is non-empty; otherwise it asks sK.v for one and caches
      // whatever comes back. It returns empty text if that result is null or the call threw.
      get { 
        if (rtk != null && rtk.Length > 0) return rtk;
        else {
          try {
            int ret_code = 0;
            rtk = ralvanex.sK.v(85, typeof(Mibbrowser), ref ret_code);
          } catch (System.Exception e) {
          }
          return rtk != null ? rtk : "";
        }
      }
      // Null or empty values leave the current key unchanged, and the single value "-" clears it.
      // For "-", the first branch stores "-" and the second then sets rtk to null, so the next get
      // derives a key again.
      set { 
        if (value != null && value.Length > 0) {
          rtk = value;

        }
        if (value == "-") rtk = null;
      }

    }

    /// <summary>
    /// Because rtk_pass is set only after sK.I returns, a throwing check leaves the flag false, and
    /// the next public method call repeats it.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        sK.I(85, typeof(Mibbrowser), rtk); rtk_pass = true;
      }
    }

    /// <summary>
    /// Disposes the license first, then the engine; lob is nulled so a repeated Dispose skips it,
    /// while obj is disposed again on every call.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    /// <summary>
    /// The finally block makes base.Dispose run even when disposing the license or engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }


    [global::System.ComponentModel.Description("Errors that occur while loading/parsing MIB modules are fired through this event.")]
      public event OnErrorHandler OnError;
    /// <summary>
    /// The arguments take the engine's current charset. A handler exception is wrapped as Lfg with
    /// code -1 and passed only to the engine's f, not to ReportEventError, so a failing Error
    /// handler is not called a second time.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        MibbrowserErrorEventArgs e = new MibbrowserErrorEventArgs();
        e.Charset = obj.o();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          // Marshals only when InvokeThrough is set and differs from the calling thread's current
          // context; otherwise the handler runs synchronously on this thread.
          if (invoker != null && invoker != global::System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          }
          else
            OnError(this, e);
        }
        catch (System.Exception ex) {
          Lfg ce = new Lfg(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.f(ce);
        }; 
      }
    }
    [global::System.ComponentModel.Description("List of imported symbols and the respective modules where they are declared.")]
      public event OnImportSymbolsHandler OnImportSymbols;
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public void FireImportSymbols(string symbols, string moduleName) {
      if (OnImportSymbols != null) {
        MibbrowserImportSymbolsEventArgs e = new MibbrowserImportSymbolsEventArgs();
        e.Charset = obj.o();
        e._Symbols = symbols;
        e._ModuleName = moduleName;
        try {
          if (invoker != null && invoker != global::System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnImportSymbols, e);
          }
          else
            OnImportSymbols(this, e);
        }
        catch (System.Exception ex) {
          Lfg ce = new Lfg(ex, -1, "An unhandled error occurred in the ImportSymbols event handler: " + ex.Message);
          ReportEventError(ce);
          obj.f(ce);
        }; 
      }
    }
    [global::System.ComponentModel.Description("This event fires once for every child or successor of the currently selected node when invoking ListChildren or ListSuccessors .")]
      public event OnMibNodeHandler OnMibNode;
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public void FireMibNode(string nodeLabel, string nodeOid, int nodeType, string nodeTypeString, int nodeSyntax, string nodeSyntaxString, int nodeAccess, string nodeIndex, string nodeParentName, string nodeDescription, string nodeModuleName, string nodeFileName) {
      if (OnMibNode != null) {
        MibbrowserMibNodeEventArgs e = new MibbrowserMibNodeEventArgs();
        e.Charset = obj.o();
        e._NodeLabel = nodeLabel;
        e._NodeOid = nodeOid;
        e._NodeType = nodeType;
        e._NodeTypeString = nodeTypeString;
        e._NodeSyntax = nodeSyntax;
        e._NodeSyntaxString = nodeSyntaxString;
        e._NodeAccess = nodeAccess;
        e._NodeIndex = nodeIndex;
        e._NodeParentName = nodeParentName;
        e._NodeDescription = nodeDescription;
        e._NodeModuleName = nodeModuleName;
        e._NodeFileName = nodeFileName;
        try {
          if (invoker != null && invoker != global::System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnMibNode, e);
          }
          else
            OnMibNode(this, e);
        }
        catch (System.Exception ex) {
          Lfg ce = new Lfg(ex, -1, "An unhandled error occurred in the MibNode event handler: " + ex.Message);
          ReportEventError(ce);
          obj.f(ce);
        }; 
      }
    }
    [global::System.ComponentModel.Description("Lists module trap information.")]
      public event OnTrapNodeHandler OnTrapNode;
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    public void FireTrapNode(string trapName, int specificTrap, string trapEnterprise, string trapVariables, string trapDescription, string trapReferences, string trapModuleName, string trapFileName) {
      if (OnTrapNode != null) {
        MibbrowserTrapNodeEventArgs e = new MibbrowserTrapNodeEventArgs();
        e.Charset = obj.o();
        e._TrapName = trapName;
        e._SpecificTrap = specificTrap;
        e._TrapEnterprise = trapEnterprise;
        e._TrapVariables = trapVariables;
        e._TrapDescription = trapDescription;
        e._TrapReferences = trapReferences;
        e._TrapModuleName = trapModuleName;
        e._TrapFileName = trapFileName;
        try {
          if (invoker != null && invoker != global::System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnTrapNode, e);
          }
          else
            OnTrapNode(this, e);
        }
        catch (System.Exception ex) {
          Lfg ce = new Lfg(ex, -1, "An unhandled error occurred in the TrapNode event handler: " + ex.Message);
          ReportEventError(ce);
          obj.f(ce);
        }; 
      }
    }

    /// <summary>
    /// Raises OnError directly on the current thread, ignoring InvokeThrough, with code and
    /// description taken from the Lfg; unlike in FireError, Charset is left unset on these
    /// arguments.
    /// </summary>
    private void ReportEventError(Lfg ce) {
      if (OnError != null) {
        MibbrowserErrorEventArgs en = new MibbrowserErrorEventArgs();
        en._ErrorCode = ce.P();
        en._Description = ce.n();
        OnError(this, en); 
      }
    }

    /// <summary>
    /// Null by default, in which case every event is raised on whatever thread calls the Fire
    /// method.
    /// </summary>
    private global::System.Threading.SynchronizationContext invoker;
    [global::System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it."),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.DefaultValue(null)]
    public global::System.Threading.SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// Posts the handler to invoker, then polls with LfT.y(syncObj, 10) until the callback sets
    /// finished, so the calling Fire method blocks until the handler completes. An exception
    /// captured on the target thread is rethrown here, where the Fire method's catch handles it.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        System.Exception handlerError = null;
        invoker.Post(
          new global::System.Threading.SendOrPostCallback(
            delegate(object obj) {
              try {
                onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
              }
              catch (System.Exception ex) {
                // DynamicInvoke wraps handler exceptions in TargetInvocationException; taking
                // InnerException passes on the handler's own exception.
                handlerError = ex.InnerException ?? ex;
              }
              finally {
                finished = true;
              }
            }
        ), null);
        while (!finished) LfT.y(syncObj, 10);
        if (handlerError != null) throw handlerError;
      }
    }
    [global::System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component."),
     global::System.ComponentModel.Browsable(false),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
 public object SyncRoot {
      // The value lives in the engine; this component stores no copy.
      get {
        return obj.g();
      }
      set {
        obj.Ml(value);
      }
    }
    /// <summary>
    /// Static slot consulted first by GetHttpContext; when it is null the answer comes from
    /// GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;
    private static object GetHttpContextBase() {
      // Returning null here means that, with httpCtx null, GetHttpContext reports no web context
      // and the constructor takes the key or plain-validation path.
      return null;
    }

    [global::System.ComponentModel.Description("Controls the way the OID matching is done (complete or partial)."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(true),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public bool ExactMatch {
      // Getter and setter both go straight to the engine, which the constructor has already set to
      // true.
      get {
        try {
          return obj.n();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
      set {
        try {
          obj.sU(value);
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The access permissions for the selected node."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(MibbrowserNodeAccess.accUnknown),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public MibbrowserNodeAccess NodeAccess {
      get {
        try {
          // The engine's int is cast to the enum without a range check, so a value with no named
          // member comes through as a bare number.
          return (MibbrowserNodeAccess) obj.Wg();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("Textual description of the selected node."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(""),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string NodeDescription {
      get {
        try {
          // Returns the engine's string as is; like every getter here it catches only Lfg, so
          // other exceptions pass through unchanged.
          return obj.Wd();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The absolute path of the file where the selected node is declared."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(""),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string NodeFileName {
      get {
        try {
          // The path string is returned exactly as the engine reports it, with no normalization at
          // this level.
          return obj.P();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The full label of the selected node."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(""),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string NodeFullLabel {
      get {
        try {
          // The full label comes from a separate engine call (U) from the short label read by
          // NodeLabel (f).
          return obj.U();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The index of the node in a table."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(""),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string NodeIndex {
      get {
        try {
          // Read-only text from the engine; nothing here parses or validates the index.
          return obj.WX();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    /// <summary>The label of the selected node.</summary>
    [global::System.ComponentModel.Description("The label of the selected node."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue("iso"),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string NodeLabel {
      get {
        try {
          return obj.f();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The name of the module where the selected node is declared."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(""),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string NodeModuleName {
      get {
        try {
          return obj.m();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The Object ID of the selected node."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue("1"),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string NodeOid {
      get {
        try {
          // The OID comes back as a string, so callers that need numeric parts must split it
          // themselves.
          return obj.S();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The SubId of the currently selected node."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(1),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public int NodeSubId {
      get {
        try {
          // Unlike NodeOid this is a single int, read from the engine's E.
          return obj.E();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The syntax of the selected node."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(MibbrowserNodeSyntaxes.stxObjectId),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public MibbrowserNodeSyntaxes NodeSyntax {
      get {
        try {
          // Cast without a range check, as in NodeAccess.
          return (MibbrowserNodeSyntaxes) obj.b();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The node syntax of the selected node in text format."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(""),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string NodeSyntaxString {
      get {
        try {
          // Text form of the syntax, read separately from the numeric NodeSyntax; the two are not
          // cross-checked here.
          return obj.Wl();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The type of the selected node."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue(MibbrowserNodeTypes.mcrObjectIdentity),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public MibbrowserNodeTypes NodeType {
      get {
        try {
          // Cast without a range check, as in NodeAccess.
          return (MibbrowserNodeTypes) obj.WQ();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }
    [global::System.ComponentModel.Description("The node type of the selected node in text format."),
     global::System.ComponentModel.Category("MibBrowser"),
     global::System.ComponentModel.DefaultValue("OBJECT IDENTITY"),
     global::System.ComponentModel.Browsable(true),
     global::System.ComponentModel.ReadOnly(true),
     global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
    public string NodeTypeString {
      get {
        try {
          return obj.Wa();
        }
        catch (Lfg e) {
          DraviNixException ex = new DraviNixMibbrowserException(e);
          throw ex;
        }
      }
    }

    /// <summary>
    /// Handler signatures for the four events; the Fire methods always pass this component as
    /// sender.
    /// </summary>
    public delegate void OnErrorHandler(object sender, MibbrowserErrorEventArgs e);
    public delegate void OnImportSymbolsHandler(object sender, MibbrowserImportSymbolsEventArgs e);
    public delegate void OnMibNodeHandler(object sender, MibbrowserMibNodeEventArgs e);
    public delegate void OnTrapNodeHandler(object sender, MibbrowserTrapNodeEventArgs e);

    /// <summary>
    /// Four exact, case-sensitive keys are answered locally, without RTKCheck or the engine: NodeID
    /// from Lrb.L, fixed build and major version text, and license details from sK.U. Any other
    /// string goes to the engine after the key check.
    /// </summary>
    public string Config(string configurationString) {
      if (configurationString == "NodeID") return Lrb.L();
      else if (configurationString == "BuildInfo") return "22.0.8669";
      else if (configurationString == "MajorVersion") return "22"; //used by the Designer
      else if (configurationString == "LicenseInfo") return ralvanex.sK.U(85, typeof(Mibbrowser), rtk, "");
      // TrimStart with an empty array trims leading white space. For example, "
      // usefipscompliantapi=true" matches, since the prefix test ignores case and '=' sits past
      // index 0, so sK.Q runs first; "UseFIPSCompliantAPI" alone has no '=' and skips it.
      if (configurationString != null && configurationString.TrimStart(new char[] {}).StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        sK.Q(rtk);
      }
      // Every method below checks the key before touching the engine, and engine errors are
      // rethrown as DraviNixMibbrowserException.
      RTKCheck();
      try {
        // Returns the engine's answer unchanged; a null configurationString passes all the checks
        // above and also reaches this call.
        return obj.MF(configurationString);
      }
      catch (Lfg e) {
        DraviNixException ex = new DraviNixMibbrowserException(e);
        throw ex;
      }
    }
    /// <summary>
    /// Returns nothing itself; any output reaches callers through the events raised from engine
    /// callbacks or through the Node properties.
    /// </summary>
    public void ListChildren() {
      RTKCheck();
      try {
        obj.d();
      }
      catch (Lfg e) {
        DraviNixException ex = new DraviNixMibbrowserException(e);
        throw ex;
      }
    }
    /// <summary>
    /// Same shape as ListChildren: key check, one engine call (c), and Lfg converted to
    /// DraviNixMibbrowserException.
    /// </summary>
    public void ListSuccessors() {
      RTKCheck();
      try {
        obj.c();
      }
      catch (Lfg e) {
        DraviNixException ex = new DraviNixMibbrowserException(e);
        throw ex;
      }
    }
    /// <summary>
    /// Same shape again, calling the engine's I; trap data can reach callers only through callbacks
    /// such as FireTrapNode.
    /// </summary>
    public void ListTraps() {
      RTKCheck();
      try {
        obj.I();
      }
      catch (Lfg e) {
        DraviNixException ex = new DraviNixMibbrowserException(e);
        throw ex;
      }
    }
    /// <summary>
    /// fileName goes to the engine unchanged, with no null or existence check at this level.
    /// </summary>
    public void LoadMib(string fileName) {
      RTKCheck();
      try {
        obj.g(fileName);
      }
      catch (Lfg e) {
        DraviNixException ex = new DraviNixMibbrowserException(e);
        throw ex;
      }
    }
    /// <summary>
    /// Only the key check runs before the engine's W, which does the actual work.
    /// </summary>
    public void Reset() {
      RTKCheck();
      try {
        obj.W();
      }
      catch (Lfg e) {
        DraviNixException ex = new DraviNixMibbrowserException(e);
        throw ex;
      }
    }
    public void SelectNode(string selector) {
      RTKCheck();
      try {
        // The selector goes to the engine unchanged; afterwards the Node properties read their
        // values from that same engine.
        obj.E(selector);
      }
      catch (Lfg e) {
        DraviNixException ex = new DraviNixMibbrowserException(e);
        throw ex;
      }
    }


  }




  /// <summary>
  /// License provider named by Mibbrowser's LicenseProvider attribute, so LicenseManager.Validate
  /// for Mibbrowser ends up here. At run time a key saved in the context is wrapped in an sO and
  /// copied into the instance's RuntimeLicense. Otherwise a key derived through sK.v is saved into
  /// the context, and an sO built from null is returned.
  /// </summary>
  sealed internal class MibbrowserExtraValues : System.ComponentModel.LicenseProvider {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      sO lob = null;
      // A null context yields no license, which makes LicenseManager.Validate throw.
      if (context == null) return null;
      else {
        if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
          string lickey = null;
          try {
            // A SecurityException while reading the saved key is treated the same as having no
            // saved key.
            lickey = context.GetSavedLicenseKey(type, null);
          } catch (System.Security.SecurityException e) {}
          if (lickey != null) {
            // The key text plus a trailing NUL is encoded with the system default encoding before
            // wrapping.
            lob = new sO(System.Text.Encoding.Default.GetBytes(lickey + "\0"));
            // The cast assumes the instance being validated is a Mibbrowser.
            Mibbrowser t = (Mibbrowser) instance;
            t.RuntimeLicense = lickey;
          }
          if (lob != null) return lob;
        }
        // Reached at design time, or at run time when no saved key was found.
        if (lob == null) {
          string rtk = null;
          int ret_code = 0;
          try {
            rtk = ralvanex.sK.v(85, type, ref ret_code);
          } catch (System.Exception e) {}
          // Only a non-null derived key is saved; if sK.v throws or returns null, nothing is
          // stored.
          if (rtk != null) context.SetSavedLicenseKey(type, rtk);
        }
        return new sO(null);
      }
    }
  }

}
