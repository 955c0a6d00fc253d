/*
 * Wraps a PowerShellEngine in a designer-friendly Component and defines the exception, event
 * argument, license provider and type editor types that go with it. Each method in the Methods
 * region passes a one-time license gate, then forwards to the engine and rethrows
 * ComponentException as InScriptPowershellException. The engine calls back through FireError and
 * FireFunction, which raise OnError and OnFunction; PowershellFunctionEventArgs carries a return
 * value in and out. The constructor settles licensing in one of four branches, and in the default
 * branch LicenseManager.Validate reaches PowershellLicenseProvider, which may set RuntimeLicense
 * before the first gated call uses it.
 */
namespace nsoftware.InScript {
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    using ScriptHosting;

    /// <summary>
    /// Ties this type to PowershellLicenseProvider, which the constructor's LicenseManager.Validate
    /// calls reach.
    /// </summary>
    [System.ComponentModel.LicenseProviderAttribute(typeof(PowershellLicenseProvider))]
    [DefaultEvent("OnFunction")]
    public class Powershell : System.ComponentModel.Component, ScriptHosting.IScriptEvents {
        public delegate void OnErrorHandler(Object sender, PowershellErrorEventArgs e);
        public delegate void OnFunctionHandler(Object sender, PowershellFunctionEventArgs e);

        /// <summary>
        /// Stays null if the engine constructor throws ComponentException, which the constructor
        /// rethrows after joining the container. MyDispose checks for that.
        /// </summary>
        private ScriptHosting.PowerShellEngine obj;
        /// <summary>
        /// Used as the key for both LockContext and UnlockContext; one static object is shared by
        /// every instance of this class.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Read first by GetHttpContext; while it is null the lookup falls back to
        /// GetHttpContextBase.
        /// </summary>
        private static Object httpCtx = null;

        /// <summary>
        /// A fresh object per instance, given to the engine constructor and locked by FireError and
        /// FireFunction while a marshaled handler is awaited.
        /// </summary>
        private Object syncObj;
        /// <summary>
        /// Passed to LicenseHelper.M by the first gated call. It may be set by the constructor
        /// argument, the RuntimeLicense setter (used by the provider as well) or the getter's
        /// lookup.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Holds the License from the default constructor branch only; MyDispose releases it.
        /// </summary>
        private License lic;
        private System.Windows.Forms.Control invoker;
        /// <summary>
        /// The shorter constructors pass null for the container or key they omit to the full
        /// constructor.
        /// </summary>
        public Powershell() : this((IContainer)null, (string)null) { }
        public Powershell(string rtk) : this((IContainer)null, rtk) { }

        public Powershell(IContainer container) : this(container, (string)null) { }

        //`bool` to toggle whether we already called `LicenseHelper.M(..)` with the RTK.
        bool rtk_pass = false;

        /// <summary>
        /// The component joins the container before the engine is built, so it is already added if
        /// the engine constructor throws.
        /// </summary>
        public Powershell(IContainer container, string rtk) {
            if (null != container) {
                container.Add(this);
            }
            try {
                syncObj = new Object();
                obj = new ScriptHosting.PowerShellEngine(this, syncObj);
            } catch (ComponentException e) {
                throw new InScriptPowershellException(e);
            }

            // Branches are tried in order. Only the A() and explicit-rtk branches set rtk_pass, so
            // after the other two the first method call still runs LicenseHelper.M.
            if (ScriptHosting.ComponentBase.A()) {
                rtk_pass = true;
            }
            else if (rtk != null) {
                this.rtk = rtk;
                LicenseHelper.M(1, typeof(nsoftware.InScript.Powershell), rtk);
                rtk_pass = true;
            }
            else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
                // Locks the same type object as the Javascript class, so context swaps by both
                // component types are serialized.
                lock (typeof(LicenseManager))
                {
                    LicenseContext savedContext = LicenseManager.CurrentContext;
                    try
                    {
                        try
                        {
                            // Validate's provider call now receives the stub; locking keeps other
                            // code from replacing CurrentContext until the finally.
                            LicenseManager.CurrentContext = new ScriptHosting.LicenseContextStub();
                            LicenseManager.LockContext(licenseManagerLock);
                            // The result is dropped and exceptions are swallowed, so construction
                            // does not fail here and lic stays null.
                            LicenseManager.Validate(typeof(nsoftware.InScript.Powershell), this);
                        }
                        catch (Exception) { }
                    }
                    finally
                    {
                        // LicenseManager rejects a CurrentContext change while the context is
                        // locked, so the unlock must come first; the finally restores the saved
                        // context even when the swap fails.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = savedContext;
                    }
                }
            }
            else
            {
                // A LicenseException from Validate propagates out of the constructor; a granted
                // License is kept for disposal.
                lic = LicenseManager.Validate(typeof(nsoftware.InScript.Powershell), this);
            }
        }

        #region " Backwards Compatibility "
        private static Object GetHttpContextBase()
        {
            return (Object)null;
        }

        /// <summary>
        /// Exceptions are mapped to null, which makes the constructor fall through to its later
        /// branches.
        /// </summary>
        private static Object GetHttpContext()
        {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch { return null; }
        }
        #endregion

        /// <summary>
        /// Component.Dispose still runs in the finally if MyDispose throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }

        private void MyDispose() {
            // Nulling lic keeps a repeated Dispose from releasing it twice; obj keeps its
            // reference and is disposed again on each call.
            if (lic != null) {
                lic.Dispose();
                lic = null;
            }
            if (obj != null) obj.Dispose();
        }
        #region " Properties "

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("PowerShell")]
        [Browsable(false)]
        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense
        {
            get {
                // A non-empty key is returned directly. Otherwise K is called, failures are
                // swallowed, the status in i is dropped and the result is cached, with null
                // reported as "".
                if (rtk != null && rtk.Length > 0)
                    return rtk;
                else
                    try {
                        int i = 0;
                        rtk = LicenseHelper.K(1, typeof(nsoftware.InScript.Powershell), ref i);
                    } catch (Exception) { }
                
                return (rtk == null) ? "" : rtk;

            }
            set {
                // A null or empty value leaves the key unchanged. "-" passes the first test and is
                // then reset to null, so it is the only value that clears rtk.
                if (value != null && value.Length > 0)
                    rtk = value;
                if (value == "-")
                    rtk = null;
            }
        }

        [Editor(typeof(AboutPowershellTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ParenthesizePropertyName(true)]
        [DefaultValue("Scripting Integrator 2016 - www.nsoftware.com")]
        [Description("Information about the component. Click to visit the product web page.")]
        public string About
        {
            get
            {
                // Always the same text; assignments are accepted and ignored.
                return "Scripting Integrator 2016 [Build 7018]";
            }
            set { }
        }

        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        [Description("Fired when a custom function is called.")]
        public event OnFunctionHandler OnFunction;

        [Browsable(true)]
        [DefaultValue((string)null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Windows.Forms.Control InvokeThrough
        {
            get { return invoker; }
            // When this control reports InvokeRequired, event handlers are run on its thread; when
            // it is null, they run on the caller's thread.
            set { invoker = value; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            get {
                // Both accessors delegate to the engine; nothing is cached here.
                return obj.GetSyncRoot();
            }
            set {
                ((ScriptHosting.ComponentBase)obj).SetSyncRoot(value);
            }
        }

        /// <summary>
        /// Does nothing without subscribers. A handler exception does not reach the caller. It is
        /// passed to obj.RecordError as ComponentException code -1 with "External application error: " before
        /// the original message.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                PowershellErrorEventArgs e = new PowershellErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    // The handler is queued with BeginInvoke, and IsCompleted is polled with
                    // ThreadHelper.Wait(syncObj, 10) between checks. EndInvoke rethrows a handler
                    // exception here, where the catch records it.
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj)
                        {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e });
                            while (!ar.IsCompleted)
                            {
                                ScriptHosting.ThreadHelper.Wait(syncObj, 10);
                            }
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnError(this, e);
                    }
                }
                catch (Exception ex)
                {
                    ScriptHosting.ComponentException e1 = new ScriptHosting.ComponentException(ex, -1, "External application error: " + ex.Message);
                    obj.RecordError(e1);
                    return;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireFunction(string name, string[] returnValue) {
            // No subscribers means returnValue is not touched. Otherwise returnValue[0] must
            // exist; it seeds the event's ReturnValue and later receives the handler's value.
            if (OnFunction != null) {
                PowershellFunctionEventArgs e = new PowershellFunctionEventArgs();
                e.Charset = obj.GetCharset();
                e._Name = name;
                e._ReturnValue = returnValue[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock (syncObj)
                        {
                            System.IAsyncResult ar = invoker.BeginInvoke(OnFunction, new object[] { this, e });
                            while (!ar.IsCompleted)
                            {
                                ScriptHosting.ThreadHelper.Wait(syncObj, 10);
                            }
                            invoker.EndInvoke(ar);
                        }
                    } else {
                        OnFunction(this, e);
                    }
                }
                catch (Exception ex)
                {
                    ScriptHosting.ComponentException e1 = new ScriptHosting.ComponentException(ex, -1, "External application error: " + ex.Message);
                    // The failure is first raised through OnError directly on this thread, without
                    // InvokeThrough and without a Charset, then recorded on the engine.
                    if (OnError != null)
                    {
                        PowershellErrorEventArgs e2 = new PowershellErrorEventArgs();
                        e2._ErrorCode = e1.GetCode();
                        e2._Description = e1.GetDescription();
                        OnError(this, e2);
                    }
                    obj.RecordError(e1);
                }
                // The write-back sits outside the try, so a value set before a handler threw is
                // still returned. For example, input {"x"} and a handler that sets "y" leave
                // returnValue[0] == "y".
                returnValue[0] = e._ReturnValue;
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("A collection of function parameters when custom function is invoked.")]
        [Category("PowerShell")]
        public ParameterList Parameters {
            get {
                try {
                    // A new list is built from the engine's current arguments on every read. A
                    // ComponentException here becomes InScriptException rather than the
                    // PowerShell-specific type.
                    return new ParameterList(obj.GetFunctionArguments(), true);
                } catch (ScriptHosting.ComponentException e) {
                    throw new InScriptException(e);
                }
            }
        }
                
        [Category("PowerShell")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        [Description("Whether to load profiles.")]
        public bool LoadProfiles {
            // Both accessors forward to the engine (IsProfileLoaded and SetLoadProfile); no value
            // is stored in the component.
            get {
                try {
                    return obj.IsProfileLoaded();
                }
                catch (ScriptHosting.ComponentException e) {
                    throw new InScriptPowershellException(e);
                }
            }
            set {
                try {
                    obj.SetLoadProfile(value);
                }
                catch (ScriptHosting.ComponentException e) {
                    throw new InScriptPowershellException(e);
                }
            }
        }


        #endregion

        #region " Methods "

        public void AddFunction(string name) {
            // The first gated call on an instance whose constructor left rtk_pass false passes the
            // current rtk to M. A throw from M leaves the flag false, so the next call retries.
            if (!rtk_pass)
            {
                LicenseHelper.M(1, typeof(nsoftware.InScript.Powershell), rtk);
                rtk_pass = true;
            }
            try {
                obj.RegisterFunction(name);
                return;
            }
            catch (ComponentException e) {
                throw new InScriptPowershellException(e);
            }
        }

        public void AddVariable(string name, string value) {
            if (!rtk_pass)
            {
                LicenseHelper.M(1, typeof(nsoftware.InScript.Powershell), rtk);
                rtk_pass = true;
            }
            try {
                obj.SetVariable(name, value);
                return;
            }
            catch (ComponentException e) {
                throw new InScriptPowershellException(e);
            }
        }

        public void Close() {
            if (!rtk_pass)
            {
                LicenseHelper.M(1, typeof(nsoftware.InScript.Powershell), rtk);
                rtk_pass = true;
            }
            try {
                // Close maps to the engine's DisposeRunspace.
                obj.DisposeRunspace();
                return;
            }
            catch (ComponentException e) {
                throw new InScriptPowershellException(e);
            }
        }

        public string Config(string configurationString) {
            if (!rtk_pass)
            {
                LicenseHelper.M(1, typeof(nsoftware.InScript.Powershell), rtk);
                rtk_pass = true;
            }
            // "NodeID" is answered by ConfigHelper.w() and is never sent to the engine.
            if (configurationString == "NodeID")
            {
                return ScriptHosting.ConfigHelper.w();
            }
            try {
                return ((ScriptHosting.ComponentBase)obj).Config(configurationString);
            }
            catch (ComponentException e) {
                throw new InScriptPowershellException(e);
            }
        }

        public string Eval(string command) {
            if (!rtk_pass)
            {
                LicenseHelper.M(1, typeof(nsoftware.InScript.Powershell), rtk);
                rtk_pass = true;
            }
            try {
                // Returns the engine's string result for the command.
                return obj.RunCommand(command);
            }
            catch (ComponentException e) {
                throw new InScriptPowershellException(e);
            }
        }

        public string EvalFile(string path) {
            if (!rtk_pass)
            {
                LicenseHelper.M(1, typeof(nsoftware.InScript.Powershell), rtk);
                rtk_pass = true;
            }
            try {
                // Like Eval, but the engine runs the script at the given path.
                return obj.RunScriptFile(path);
            }
            catch (ComponentException e) {
                throw new InScriptPowershellException(e);
            }
        }

        public void Interrupt() {
            if (!rtk_pass)
            {
                LicenseHelper.M(1, typeof(nsoftware.InScript.Powershell), rtk);
                rtk_pass = true;
            }
            try {
                // Interrupt maps to the engine's Stop.
                obj.Stop();
                return;
            }
            catch (ComponentException e ) {
                throw new InScriptPowershellException(e);
            }
        }

        #endregion
    }

    #region " Exception "
    
    /// <summary>
    /// The component throws this type for engine failures. Marked Serializable with the protected
    /// serialization constructor, so it can cross serialization boundaries.
    /// </summary>
    [Serializable]
    public class InScriptPowershellException : InScriptException {
        //Exceptions with default constructors
        public InScriptPowershellException() : base() { }
        public InScriptPowershellException(string msg) : base(msg) { }
        public InScriptPowershellException(string msg, System.Exception e) : base(msg, e) { }
        /// <summary>
        /// Used during deserialization; state is restored entirely by the base class.
        /// </summary>
        protected InScriptPowershellException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
        /// <summary>
        /// Adds no fields of its own, and callers need the SerializationFormatter permission.
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
        /// <summary>
        /// Internal, so only this assembly can wrap a ComponentException this way, as the
        /// component's methods do.
        /// </summary>
        internal InScriptPowershellException(ScriptHosting.ComponentException e)
          : base(e)
        {
        }
    }
     
    #endregion

    #region " EventArg Classes "
    
    /// <summary>
    /// Filled in by the component before OnError is raised; handlers can only read the code and
    /// description.
    /// </summary>
    public class PowershellErrorEventArgs : System.EventArgs {
        
        internal static byte[] encodedCharsetBytes;

        /// <summary>
        /// Copied from the engine in FireError; left null when FireFunction raises OnError for a
        /// failed handler.
        /// </summary>
        internal string Charset = null;

        internal int _ErrorCode = 0;

        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }

        internal string _Description = null;

        public string Description {
            get {
                return _Description;
            }
        }

    }

    /// <summary>
    /// Passed to OnFunction handlers; ReturnValue is the only member a handler can change.
    /// </summary>
    public class PowershellFunctionEventArgs : System.EventArgs {
        
        internal string Charset = null;

        internal string _Name = null;

        public string Name {
            get {
                return _Name;
            }
        }

        internal string _ReturnValue = null;

        /// <summary>
        /// Starts as the caller's returnValue[0]. Whatever the handler leaves here is copied back,
        /// even if the handler later throws.
        /// </summary>
        public string ReturnValue {
            get {
                return _ReturnValue;
            }
            set {
                _ReturnValue = value;
            }
        }

    }
    #endregion

    #region " Provider "
    internal sealed class PowershellLicenseProvider : LicenseProvider {
        /// <summary>
        /// A runtime context with a saved key yields a license from that key. Any other non-null
        /// context saves K's key, if one is found, and yields a license built from null.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            int status = 0;
            ScriptHosting.RuntimeLicense obj = null;
            // With a null context, null is returned and LicenseManager treats the type as
            // unlicensed.
            if (null != context) {
                if (context.UsageMode == LicenseUsageMode.Runtime) {
                    string key = null;
                    try {
                        // A SecurityException from the saved-key lookup is treated the same as no
                        // key.
                        key = context.GetSavedLicenseKey(type, (System.Reflection.Assembly)null);
                    }
                    catch (System.Security.SecurityException) { }
                    if (key != null) {
                        // The key plus a terminating zero byte, encoded with the default code
                        // page; n single-byte characters give n+1 bytes.
                        obj = new ScriptHosting.RuntimeLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
                        // Validate is called with the Powershell instance itself. Setting
                        // RuntimeLicense puts the key into rtk for the first gated method call.
                        nsoftware.InScript.Powershell ctl = (nsoftware.InScript.Powershell)instance;
                        ctl.RuntimeLicense = key;
                    }
                    if (obj != null) {
                        return obj;
                    }
                }
                if (obj == null) {
                    // Runs in design mode, or at runtime without a saved key. A key from K is
                    // written back into the context, and the status is ignored.
                    string key = null;
                    try {
                        key = LicenseHelper.K(1, type, ref status);
                    }
                    catch (Exception) { }
                    if (key != null) {
                        context.SetSavedLicenseKey(type, key);
                    }
                }
                // Returned even when no key was found, so Validate succeeds on this path.
                return new ScriptHosting.RuntimeLicense(null);
            } else {
                return null;
            }
         }
    }
    #endregion
    #region " Type Editor "
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class AboutPowershellTypeEditor : ScriptHosting.UITypeEditorBase {
        internal static int[] valueIndexes;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            // Passes 1 and the original arguments to the inherited b; the Javascript editor passes
            // 2.
            return b(1, context, provider, value);
        }
    }
    #endregion
}
