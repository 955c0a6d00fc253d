/*
 * Wraps a MibParser in a designer-friendly Component so MIB modules can be loaded, a node
 * selected, and that node's details read back through read-only properties. The public Fire
 * methods pack their arguments into event-args objects and raise OnError, OnImportSymbols,
 * OnMibNode or OnTrapNode, either inline or posted to the InvokeThrough SynchronizationContext and
 * awaited. The constructor adds the component to its container, creates the parser with a shared
 * sync object, then checks a license. Every public operation except a few Config keys runs
 * RTKCheck first and rethrows parser EngineExceptions as DraviNixException tagged "MibBrowser".
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Records;

namespace nsoftware.DraviNix
{
    /// <summary>
    /// Read-only carrier for OnError; fields are internal so only this assembly fills them, and the
    /// public getters expose them.
    /// </summary>
    public class MibBrowserErrorEventArgs : EventArgs
    {
        public MibBrowserErrorEventArgs(){}

        /// <summary>
        /// Set from the parser's charset by FireError; ReportEventError leaves it null.
        /// </summary>
        internal string Charset = null;

        internal int _ErrorCode = 0;

        public int ErrorCode
        {
            get { return _ErrorCode; }
        }

        internal string _Description = null;

        public string Description
        {
            get { return _Description; }
        }

    }

    /// <summary>
    /// Read-only carrier for the two values passed to FireImportSymbols.
    /// </summary>
    public class MibBrowserImportSymbolsEventArgs : EventArgs
    {
        public MibBrowserImportSymbolsEventArgs(){}

        internal string Charset = null;

        internal string _Symbols = null;

        public string Symbols
        {
            get { return _Symbols; }
        }

        internal string _ModuleName = null;

        public string ModuleName
        {
            get { return _ModuleName; }
        }

    }

    /// <summary>
    /// Read-only carrier for the twelve node values passed to FireMibNode, one public getter per
    /// value.
    /// </summary>
    public class MibBrowserMibNodeEventArgs : EventArgs
    {
        public MibBrowserMibNodeEventArgs(){}

        internal string Charset = null;

        internal string _NodeLabel = null;

        public string NodeLabel
        {
            get { return _NodeLabel; }
        }

        internal string _NodeOid = null;

        public string NodeOid
        {
            get { return _NodeOid; }
        }

        /// <summary>
        /// Raw integer from the caller, kept as int rather than cast to MibBrowserNodeTypes as the
        /// NodeType property of MibBrowser does.
        /// </summary>
        internal int _NodeType = 0;

        public int NodeType
        {
            get { return _NodeType; }
        }

        internal string _NodeTypeString = null;

        public string NodeTypeString
        {
            get { return _NodeTypeString; }
        }

        internal int _NodeSyntax = 0;

        public int NodeSyntax
        {
            get { return _NodeSyntax; }
        }

        internal string _NodeSyntaxString = null;

        public string NodeSyntaxString
        {
            get { return _NodeSyntaxString; }
        }

        internal int _NodeAccess = 0;

        public int NodeAccess
        {
            get { return _NodeAccess; }
        }

        internal string _NodeIndex = null;

        public string NodeIndex
        {
            get { return _NodeIndex; }
        }

        internal string _NodeParentName = null;

        public string NodeParentName
        {
            get { return _NodeParentName; }
        }

        internal string _NodeDescription = null;

        public string NodeDescription
        {
            get { return _NodeDescription; }
        }

        internal string _NodeModuleName = null;

        public string NodeModuleName
        {
            get { return _NodeModuleName; }
        }

        internal string _NodeFileName = null;

        public string NodeFileName
        {
            get { return _NodeFileName; }
        }

    }

    /// <summary>
    /// Read-only carrier for the eight trap values passed to FireTrapNode.
    /// </summary>
    public class MibBrowserTrapNodeEventArgs : EventArgs
    {
        public MibBrowserTrapNodeEventArgs(){}

        internal string Charset = null;

        internal string _TrapName = null;

        public string TrapName
        {
            get { return _TrapName; }
        }

        internal int _SpecificTrap = 0;

        public int SpecificTrap
        {
            get { return _SpecificTrap; }
        }

        internal string _TrapEnterprise = null;

        public string TrapEnterprise
        {
            get { return _TrapEnterprise; }
        }

        internal string _TrapVariables = null;

        public string TrapVariables
        {
            get { return _TrapVariables; }
        }

        internal string _TrapDescription = null;

        public string TrapDescription
        {
            get { return _TrapDescription; }
        }

        internal string _TrapReferences = null;

        public string TrapReferences
        {
            get { return _TrapReferences; }
        }

        internal string _TrapModuleName = null;

        public string TrapModuleName
        {
            get { return _TrapModuleName; }
        }

        internal string _TrapFileName = null;

        public string TrapFileName
        {
            get { return _TrapFileName; }
        }

    }

    /// <summary>
    /// LicenseManager.Validate in the constructor finds MibBrowserExtraValues through the
    /// LicenseProvider attribute.
    /// </summary>
    [DefaultEventAttribute("OnTrapNode")]
    [LicenseProvider(typeof(MibBrowserExtraValues))]
    public class MibBrowser : Component, MibListener
    {
        /// <summary>
        /// Passed to LockContext and UnlockContext so that, while the temporary runtime context is
        /// installed, only code holding this same object can change LicenseManager.CurrentContext.
        /// </summary>
        static readonly Object licenseManagerLock = new Object();
        static object httpCtx = null;
        /// <summary>
        /// Returns the cached httpCtx when set, otherwise GetHttpContextBase's result; any
        /// exception becomes null.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                if(httpCtx != null)
                    return httpCtx;
                else
                    return GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }
        private static object GetHttpContextBase()
        {
            return null;
        }
        /// <summary>
        /// The three shorter constructors forward to the two-argument one, passing null for
        /// whatever is omitted.
        /// </summary>
        public MibBrowser() : this(null, null) {}
        public MibBrowser(String rtk) : this(null, rtk) {}
        public MibBrowser(System.ComponentModel.IContainer container) : this(container, null) {}
        /// <summary>
        /// Set by the first RTKCheck so LicenseHelper.K runs at most once per instance.
        /// </summary>
        bool rtk_pass = false;
        public MibBrowser(System.ComponentModel.IContainer container, String rtk)
        {
            // Adding to the container lets the container dispose this component along with itself.
            if (container != null) container.Add(this);
            try
            {
                // syncObj must exist before the parser because the parser receives it and
                // InvokeEvent locks on it.
                syncObj = new Object();
                obj = new MibParser(this, syncObj);
                obj.F("DraviNix");
                obj.O("9149");
                // Strict lookup starts on, matching ExactMatch's DefaultValue(true). An
                // EngineException during this setup is swallowed and construction continues.
                obj.SetStrictLookup(true);
            }
            catch(EngineException){}
            // An explicit runtime key skips LicenseManager entirely and is checked at once through
            // RTKCheck.
            if(rtk != null)
            {
                this.rtk = rtk; RTKCheck();
            }
            else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)                {
                // Locking typeof(LicenseManager) serializes this swap of the global CurrentContext
                // with other code that locks the same type.
                lock (typeof(LicenseManager))
                {
                    LicenseContext oldcontext = LicenseManager.CurrentContext;
                    try
                    {
                        LicenseManager.CurrentContext =                            new RuntimeLicenseContext();
                        LicenseManager.LockContext(licenseManagerLock);
                        // Validation failures are ignored on this path, and the returned license
                        // is not kept in lob.
                        LicenseManager.Validate(typeof(MibBrowser), this);
                    }
                    catch (Exception)                    {
                    }
                    finally                    {
                        LicenseManager.UnlockContext(licenseManagerLock);
                        // The previous context is restored in finally, so the swap never outlives
                        // this block even when Validate throws.
                        LicenseManager.CurrentContext = oldcontext;
                    }
                }
            }
            else
            {
                // On this path any exception from Validate leaves the constructor, and the license
                // is kept for disposal in MyDispose.
                lob = LicenseManager.Validate(typeof(MibBrowser), this);
            }
        }

        [Description("Information about the component. Click to visit the product web page."), DefaultValue("DraviNix 2024 - www.snmp-vendor.example"), ParenthesizePropertyNameAttribute(true), EditorAttribute(typeof(AboutMibBrowserTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string About
        {
            // The getter returns a fixed string and the setter discards its value.
            get{ return "DraviNix 2024 [Build 9149]"; }
            set { }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [Category("MibBrowser")]
        public string RuntimeLicense {
            get {
                // A non-empty key already held, whether passed in, set, or derived earlier, is
                // returned without calling LicenseHelper.
                if(rtk != null && rtk.Length > 0) return rtk;
                try
                {
                    var lic_status = 0;
                    // The derived key is cached in rtk, so later reads skip LicenseHelper once it
                    // returns a non-empty value.
                    rtk = LicenseHelper.T(85, typeof(MibBrowser), ref lic_status);
                }
                catch(Exception) {}
                // Callers never see null: with no key the getter returns "".
                return rtk ?? "";
            }
            set {
                // Null or empty values are ignored, leaving any existing key in place.
                if(value != null && value.Length > 0) {rtk = value;}
                // "-" clears the key: the previous line first stores "-", then this resets rtk to
                // null so the next get derives a key again.
                if(value == "-") rtk = null;
            }
        }

        private void RTKCheck()
        {
            // Because rtk_pass is set afterward, a later change of rtk through RuntimeLicense is
            // not checked again.
            if(!rtk_pass)
            {
                LicenseHelper.K(85, typeof(MibBrowser), rtk);
                rtk_pass = true;
            }
        }

        /// <summary>
        /// License returned by LicenseManager.Validate in the constructor's last branch; null on
        /// the other paths.
        /// </summary>
        License lob;
        MibParser obj;

        private void MyDispose()
        {
            // lob is nulled after disposal so a second Dispose call skips it.
            if(lob != null)
            {
                lob.Dispose();
                lob = null;
            }
            if(obj != null) obj.Dispose();
        }
        protected override void Dispose(bool disposing )
        {
            try
            {
                MyDispose();
            }
            finally
            {
                // finally makes base.Dispose run even when disposing the license or parser throws.
                base.Dispose( disposing );
            }
        }

        [Description("Errors that occur while loading/parsing MIB modules are fired through this event.")]
        public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, MibBrowserErrorEventArgs e);
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            // Nothing is built when OnError has no subscribers.
            if (OnError != null)
            {

                var e = new MibBrowserErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
                    try
                    {
                        // Marshals through InvokeThrough only when one is set and the current
                        // thread is not already running under it; otherwise the handler runs on
                        // the calling thread.
                        if (invoker != null && (invoker != SynchronizationContext.Current))
                        {
                            InvokeEvent(OnError, e);
                        }
                        else OnError(this, e);
                    }
                    catch(Exception e1)
                    {
                        // A handler exception is wrapped and passed to obj.ReportError instead of being
                        // rethrown here. Unlike the other events, ReportEventError is not called,
                        // so an OnError handler cannot recurse into itself.
                        var ex = new EngineException(e1, -1, "An unhandled error occurred in the Error event handler: " + e1.Message);
                        obj.ReportError(ex);
                    }
            }
        }

        [Description("List of imported symbols and the respective modules where they are declared.")]
        public event OnImportSymbolsHandler OnImportSymbols;
        public delegate void OnImportSymbolsHandler(object sender, MibBrowserImportSymbolsEventArgs e);
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireImportSymbols(string symbols, string moduleName)
        {
            // The same pattern as FireError: build args only for subscribers, then marshal or call
            // inline.
            if (OnImportSymbols != null)
            {

                var e = new MibBrowserImportSymbolsEventArgs();
                e.Charset = obj.GetCharset();
                e._Symbols = symbols;
                e._ModuleName = moduleName;
                    try
                    {
                        // When marshalled, InvokeEvent blocks until the handler finishes and
                        // rethrows its exception here, so the catch below sees it either way.
                        if (invoker != null && (invoker != SynchronizationContext.Current))
                        {
                            InvokeEvent(OnImportSymbols, e);
                        }
                        else OnImportSymbols(this, e);
                    }
                    catch(Exception e1)
                    {
                        var ex = new EngineException(e1, -1, "An unhandled error occurred in the ImportSymbols event handler: " + e1.Message);
                        // The handler failure is first raised through OnError and then given to
                        // obj.ReportError.
                        ReportEventError(ex);
                    // If an OnError handler throws inside ReportEventError, that exception leaves
                    // this catch block before ReportError runs.
                    obj.ReportError(ex);
                    }
            }
        }

        [Description("This event fires once for every child or successor of the currently selected node when invoking ListChildren or ListSuccessors .")]
        public event OnMibNodeHandler OnMibNode;
        public delegate void OnMibNodeHandler(object sender, MibBrowserMibNodeEventArgs e);
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireMibNode(string nodeLabel, string nodeOid, int nodeType, string nodeTypeString, int nodeSyntax, string nodeSyntaxString, int nodeAccess, string nodeIndex, string nodeParentName, string nodeDescription, string nodeModuleName, string nodeFileName)
        {
            // With no OnMibNode subscribers the twelve values are dropped without building args.
            if (OnMibNode != null)
            {

                var e = new MibBrowserMibNodeEventArgs();
                // Charset comes from the parser, while the other fields are copied unchanged from
                // the arguments.
                e.Charset = obj.GetCharset();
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
                    try
                    {
                        if (invoker != null && (invoker != SynchronizationContext.Current))
                        {
                            InvokeEvent(OnMibNode, e);
                        }
                        else OnMibNode(this, e);
                    }
                    catch(Exception e1)
                    {
                        var ex = new EngineException(e1, -1, "An unhandled error occurred in the MibNode event handler: " + e1.Message);
                        // The failure is reported twice in order: first to OnError subscribers,
                        // then to the parser.
                        ReportEventError(ex);
                    obj.ReportError(ex);
                    }
            }
        }

        [Description("Lists module trap information.")]
        public event OnTrapNodeHandler OnTrapNode;
        public delegate void OnTrapNodeHandler(object sender, MibBrowserTrapNodeEventArgs e);
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void FireTrapNode(string trapName, int specificTrap, string trapEnterprise, string trapVariables, string trapDescription, string trapReferences, string trapModuleName, string trapFileName)
        {
            // Trap notifications follow the same build, dispatch and error path as FireMibNode.
            if (OnTrapNode != null)
            {

                var e = new MibBrowserTrapNodeEventArgs();
                e.Charset = obj.GetCharset();
                e._TrapName = trapName;
                e._SpecificTrap = specificTrap;
                e._TrapEnterprise = trapEnterprise;
                e._TrapVariables = trapVariables;
                e._TrapDescription = trapDescription;
                e._TrapReferences = trapReferences;
                e._TrapModuleName = trapModuleName;
                // Every trap field is copied as given; empty or null arguments are not filtered.
                e._TrapFileName = trapFileName;
                    try
                    {
                        if (invoker != null && (invoker != SynchronizationContext.Current))
                        {
                            InvokeEvent(OnTrapNode, e);
                        }
                        else OnTrapNode(this, e);
                    }
                    catch(Exception e1)
                    {
                        var ex = new EngineException(e1, -1, "An unhandled error occurred in the TrapNode event handler: " + e1.Message);
                        ReportEventError(ex);
                    obj.ReportError(ex);
                    }
            }
        }

        /// <summary>
        /// Turns a handler failure into an OnError call using the exception's M() as code and s()
        /// as description.
        /// </summary>
        private void ReportEventError(EngineException ce)
        {
            if (OnError != null)
            {
                var e = new MibBrowserErrorEventArgs();
                e._ErrorCode = ce.M();
                e._Description = ce.s();
                // Called directly, never through InvokeEvent, so it runs on whatever thread caught
                // the failure.
                OnError(this, e);
            }
        }

        /// <summary>
        /// Null by default, meaning every event runs on the thread that calls the Fire method.
        /// </summary>
        private SynchronizationContext invoker;
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)]
        [Browsable(true)]
        public SynchronizationContext InvokeThrough {
            get { return invoker; }
            set { invoker = value; }
        }

        /// <summary>
        /// Posts the handler to invoker, then waits on the calling thread until it has run. Holding
        /// syncObj makes concurrent calls from several threads wait their turn.
        /// </summary>
        private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
            lock (syncObj)
            {
                bool finished = false;
                Exception handlerError = null;
                invoker.Post(delegate
                {
                    try
                    {
                        // DynamicInvoke matches the generic Delegate parameter, so one method
                        // serves all four handler types.
                        onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                    }
                    catch (Exception ex)
                    {
                        // DynamicInvoke wraps a handler's exception in TargetInvocationException;
                        // taking InnerException recovers the handler's own exception.
                        handlerError = ex.InnerException ?? ex;
                    }
                    finally
                    {
                        // Set in finally so the waiting thread is released even when the handler
                        // throws. That exception is kept and rethrown here, on the calling thread.
                        finished = true;
                    }
                }, null);
                
                // Loops calling ThreadWaiter.B with syncObj and 10 until the posted delegate sets
                // finished.
                while (!finished)
                {
                    ThreadWaiter.B(syncObj, 10);
                }
                // Rethrowing here hands the handler's exception to the calling Fire method's catch
                // block.
                if (handlerError != null)
                    throw handlerError;
            }
        }

        /// <summary>
        /// Runtime key given to the constructor, set through RuntimeLicense, or derived by its
        /// getter; null until one of these happens.
        /// </summary>
        private String rtk;
        object syncObj;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public Object SyncRoot
        {
            get
            {
                // Both accessors forward to the parser, which owns the sync root.
                return obj.GetSyncRoot();
            }
            set
            {
                obj.SetSyncRoot(value);
            }
        }

        [DefaultValue(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("MibBrowser")]
        [Description("Controls the way the OID matching is done (complete or partial).")]
        public bool ExactMatch
        {
            get
            {
                try
                {
                    // True means strict lookup in the parser; the setter writes the same flag.
                    return obj.IsStrictLookup();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }

            set 
            {
                try
                {
                    obj.SetStrictLookup(value);
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(MibBrowserNodeAccess.accUnknown)]
        [Category("MibBrowser")]
        [Description("The access permissions for the selected node.")]
        public MibBrowserNodeAccess NodeAccess
        {
            get
            {
                try
                {
                    // The parser's integer is cast to the enum without a range check, so a value
                    // with no named member passes through as a number.
                    return (MibBrowserNodeAccess) obj.GetCurrentAccess();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [Category("MibBrowser")]
        [Browsable(true)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Textual description of the selected node.")]
        [DefaultValue("")]
        public String NodeDescription
        {
            get
            {
                try
                {
                    // Reads the parser's GetCurrentUnits for the current node.
                    return obj.GetCurrentUnits();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Category("MibBrowser")]
        [Description("The absolute path of the file where the selected node is declared.")]
        public String NodeFileName
        {
            get
            {
                try
                {
                    // Reads the parser's GetCurrentModules for the current node.
                    return obj.GetCurrentModules();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [ReadOnly(true)]
        [DefaultValue("")]
        [Description("The full label of the selected node.")]
        [Category("MibBrowser")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        public String NodeFullLabel
        {
            get
            {
                try
                {
                    // Reads the parser's GetCurrentQualifiedName for the current node.
                    return obj.GetCurrentQualifiedName();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [DefaultValue("")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MibBrowser")]
        [ReadOnly(true)]
        [Description("The index of the node in a table.")]
        public String NodeIndex
        {
            get
            {
                try
                {
                    return obj.GetCurrentIndex();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MibBrowser")]
        [Description("The label of the selected node.")]
        [DefaultValue("iso")]
        public String NodeLabel
        {
            get
            {
                try
                {
                    // Reflects whichever node SelectNode last chose; the attribute default is
                    // "iso".
                    return obj.GetCurrentName();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MibBrowser")]
        [Description("The name of the module where the selected node is declared.")]
        [DefaultValue("")]
        public String NodeModuleName
        {
            get
            {
                try
                {
                    // Reads the parser's GetCurrentOwners for the current node.
                    return obj.GetCurrentOwners();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MibBrowser")]
        [Description("The Object ID of the selected node.")]
        [DefaultValue("1")]
        public String NodeOid
        {
            get
            {
                try
                {
                    // The attribute default is "1", in line with NodeLabel's default of "iso".
                    return obj.GetCurrentOid();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MibBrowser")]
        [Description("The SubId of the currently selected node.")]
        [DefaultValue(1)]
        public int NodeSubId
        {
            get
            {
                try
                {
                    // Read from the parser's GetCurrentNumber for the current node.
                    return obj.GetCurrentNumber();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MibBrowser")]
        [Description("The syntax of the selected node.")]
        [DefaultValue(MibBrowserNodeSyntaxes.stxObjectId)]
        public MibBrowserNodeSyntaxes NodeSyntax
        {
            get
            {
                try
                {
                    // Cast from the parser's GetCurrentNodeKind without a range check, as
                    // NodeAccess does.
                    return (MibBrowserNodeSyntaxes) obj.GetCurrentNodeKind();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MibBrowser")]
        [Description("The node syntax of the selected node in text format.")]
        [DefaultValue("")]
        public String NodeSyntaxString
        {
            get
            {
                try
                {
                    // Reads the parser's GetCurrentRelativeName for the current node.
                    return obj.GetCurrentRelativeName();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [DefaultValue(MibBrowserNodeTypes.mcrObjectIdentity)]
        [ReadOnly(true)]
        [Category("MibBrowser")]
        [Description("The type of the selected node.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        public MibBrowserNodeTypes NodeType
        {
            get
            {
                try
                {
                    // Cast from the parser's GetCurrentKind without a range check.
                    return (MibBrowserNodeTypes) obj.GetCurrentKind();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        [ReadOnly(true)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MibBrowser")]
        [Description("The node type of the selected node in text format.")]
        [DefaultValue("OBJECT IDENTITY")]
        public String NodeTypeString
        {
            get
            {
                try
                {
                    // Reads the parser's GetCurrentKindName for the current node.
                    return obj.GetCurrentKindName();
                }

                catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

            }
        }

        public string Config(string configurationString)
        {
            // The first five keys are answered here and return before RTKCheck. Matches are exact
            // and case-sensitive, so "nodeid" falls through to the parser. A null argument fails
            // the comparisons and then throws NullReferenceException at the StartsWith call.
            if(configurationString == "NodeID")
                return NodeIdProvider.K();
            else if (configurationString == "BuildInfo")
                return "24.0.9149";
            else if (configurationString == "MajorVersion")
                return "24";
            else if(configurationString == "LicenseInfo")
                return LicenseHelper.A(85, typeof(MibBrowser), rtk, "");
            else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture))
            {
                // Passes everything after the prefix, so "SetEditionAndPlat=abc" hands "abc" to
                // LicenseHelper.X and returns "".
                LicenseHelper.X(configurationString.Substring("SetEditionAndPlat=".Length));
                return "";
            }
            // Leading spaces and letter case are ignored, and an '=' must follow the first
            // character; rtk goes to LicenseHelper.r, and the string still continues to the
            // parser.
            if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
            {
                LicenseHelper.r(rtk);
            }
            RTKCheck();
            try
            {
                return obj.Config(configurationString);
            }

            catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

        }

        /// <summary>
        /// Every public operation checks the license before touching the parser, and wraps parser
        /// errors as DraviNixException tagged "MibBrowser".
        /// </summary>
        public void ListChildren()
        {
            RTKCheck();
            try
            {
                // Calls the parser's ReportChildren.
                obj.ReportChildren();
            }

            catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

        }

        public void ListSuccessors()
        {
            RTKCheck();
            try
            {
                // Calls the parser's ReportCurrent.
                obj.ReportCurrent();
            }

            catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

        }

        public void ListTraps()
        {
            RTKCheck();
            try
            {
                // Calls the parser's ReportAll.
                obj.ReportAll();
            }

            catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

        }

        public void LoadMib(String fileName)
        {
            RTKCheck();
            try
            {
                // The file name goes to the parser unchanged; parser errors come back as
                // DraviNixException.
                obj.Load(fileName);
            }

            catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

        }

        public void Reset()
        {
            RTKCheck();
            try
            {
                // Calls the parser's Reset after the license check.
                obj.Reset();
            }

            catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

        }

        public void SelectNode(String selector)
        {
            RTKCheck();
            try
            {
                // The selector goes to the parser unchanged; how it is matched depends on the
                // strict-lookup flag set through ExactMatch.
                obj.SelectNode(selector);
            }

            catch(EngineException e) { throw (new DraviNixException(e, "MibBrowser")); }

        }
    }

}
