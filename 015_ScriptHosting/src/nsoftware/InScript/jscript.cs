/*
 * Wraps a script engine host in a designer-friendly Component that forwards calls to the host and
 * raises its callbacks as events. Each method in the Methods region first passes a one-time
 * license gate, then calls the host and rethrows ComponentException as
 * InScriptJavascriptException. The host calls back into FireError and FireFunction, which raise
 * OnError and OnFunction, marshaled through a Windows Forms control when InvokeThrough is set.
 * Licensing is settled in the constructor by one of four branches. In the default branch
 * LicenseManager.Validate reaches JavascriptLicenseProvider, which can push a saved key into
 * RuntimeLicense, and that key is what the first method call hands to LicenseHelper.M.
 */
namespace nsoftware.InScript {
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    using ScriptHosting;

    /// <summary>
    /// This attribute is what makes LicenseManager.Validate in the constructor call
    /// JavascriptLicenseProvider.GetLicense for this type.
    /// </summary>
    [System.ComponentModel.LicenseProviderAttribute(typeof(JavascriptLicenseProvider))]
    [DefaultEvent("OnFunction")]
    public class Javascript : System.ComponentModel.Component, ScriptHosting.IScriptEventHandler {
        public delegate void OnErrorHandler(Object sender, JavascriptErrorEventArgs e);
        public delegate void OnFunctionHandler(Object sender, JavascriptFunctionEventArgs e);

        /// <summary>
        /// Stays null if the host constructor throws ComponentException, which the constructor
        /// rethrows after joining the container. MyDispose checks for that.
        /// </summary>
        private JavaScriptEngineHost obj;
        /// <summary>
        /// LockContext and UnlockContext must be given the same key object, so one static key is
        /// shared by every instance of this class.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Read first by GetHttpContext; while it is null the lookup falls back to
        /// GetHttpContextBase.
        /// </summary>
        private static Object httpCtx = null;

        /// <summary>
        /// Created per instance and handed to the host constructor; FireError and FireFunction also
        /// lock it while they wait on a marshaled handler.
        /// </summary>
        private Object syncObj;
        /// <summary>
        /// The key that the first gated method call passes to LicenseHelper.M; it can come from the
        /// constructor argument, the RuntimeLicense setter (which the license provider also calls)
        /// or the getter's own lookup.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Assigned only in the constructor's default branch and released by MyDispose.
        /// </summary>
        private License lic;
        private System.Windows.Forms.Control invoker;
        /// <summary>
        /// Every shorter constructor chains to the (container, rtk) constructor with null for what
        /// it omits, so all instances go through the same licensing choice.
        /// </summary>
        public Javascript() : this((IContainer)null, (string)null) { }
        public Javascript(string rtk) : this((IContainer)null, rtk) { }

        public Javascript(IContainer container) : this(container, (string)null) { }

        //`bool` to toggle whether we already called `LicenseHelper.M(..)` with the RTK.
        bool rtk_pass = false;

        public Javascript(IContainer container, string rtk) {
            if (null != container) {
                container.Add(this);
            }
            try {
                syncObj = new Object();
                obj = new ScriptHosting.JavaScriptEngineHost(this, syncObj);
            } catch (ComponentException e) {
                throw new InScriptJavascriptException(e);
            }

            // The first matching branch wins. A() returning true skips all license work, and a
            // non-null rtk is checked at once through M. rtk_pass stays false in the last two
            // branches, so the first method call still runs M.
            if (ScriptHosting.ComponentBase.A()) {
                rtk_pass = true;
            }
            else if (rtk != null) {
                this.rtk = rtk;
                LicenseHelper.M(2, typeof(nsoftware.InScript.Javascript), rtk);
                rtk_pass = true;
            }
            else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // The lock on typeof(LicenseManager) keeps instances being built at the same time,
                // including Powershell instances that lock the same type, from interleaving their
                // context swaps.
                lock (typeof(LicenseManager))
                {
                    LicenseContext savedContext = LicenseManager.CurrentContext;
                    try
                    {
                        try
                        {
                            // With the stub in place, the provider called by Validate receives it
                            // instead of the application's context; LockContext then keeps other
                            // code from replacing it until the unlock.
                            LicenseManager.CurrentContext = new ScriptHosting.LicenseContextStub();
                            LicenseManager.LockContext(licenseManagerLock);
                            // The returned License is discarded and any exception is swallowed, so
                            // this branch neither keeps a license nor fails construction.
                            LicenseManager.Validate(typeof(nsoftware.InScript.Javascript), this);
                        }
                        catch (Exception) { }
                    }
                    finally
                    {
                        // The unlock has to come before the restore, because LicenseManager
                        // refuses to change CurrentContext while it is locked; the finally also
                        // restores the context when the swap itself throws.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = savedContext;
                    }
                }
            }
            else
            {
                // Validate throws LicenseException when no valid license can be granted, which
                // aborts construction; on success the License is kept until MyDispose.
                lic = LicenseManager.Validate(typeof(nsoftware.InScript.Javascript), this);
            }
        }

        #region " Backwards Compatibility "
        private static Object GetHttpContextBase()
        {
            return (Object)null;
        }

        /// <summary>
        /// Any exception during the lookup becomes null, which sends the constructor on to its
        /// remaining branches.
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
        /// The finally lets Component.Dispose run even if releasing the license or the host throws.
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
            // lic is cleared after disposal so a second Dispose does not release it again; obj is
            // not cleared and is disposed on every call.
            if (lic != null) {
                lic.Dispose();
                lic = null;
            }
            if (obj != null) obj.Dispose();
        }
        #region " Properties "

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("JavaScript")]
        [Browsable(false)]
        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense
        {
            get {
                // A non-empty key is returned as is. Otherwise LicenseHelper.K is asked, any
                // exception is swallowed, the status it writes into i is ignored and the result is
                // cached in rtk. A null result reads as "".
                if (rtk != null && rtk.Length > 0)
                    return rtk;
                else
                    try {
                        int i = 0;
                        rtk = LicenseHelper.K(2, typeof(nsoftware.InScript.Javascript), ref i);
                    } catch (Exception) { }
                
                return (rtk == null) ? "" : rtk;

            }
            set {
                // Null and "" are ignored, so assigning "" does not clear the key. "-" is stored
                // and then reset to null, which makes it the only value that clears rtk.
                if (value != null && value.Length > 0)
                    rtk = value;
                if (value == "-")
                    rtk = null;
            }
        }

        [Editor(typeof(AboutJavascriptTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ParenthesizePropertyName(true)]
        [DefaultValue("Scripting Integrator 2016 - www.nsoftware.com")]
        [Description("Information about the component. Click to visit the product web page.")]
        public string About
        {
            get
            {
                // Fixed text; the empty setter accepts designer-serialized assignments and ignores
                // them.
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
            // While this is set and InvokeRequired is true, FireError and FireFunction run their
            // handlers on this control's thread; otherwise handlers run on the calling thread.
            set { invoker = value; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            get {
                // Nothing is stored here; both accessors go straight to the host.
                return obj.GetSyncRoot();
            }
            set {
                obj.SetSyncRoot(value);
            }
        }

        /// <summary>
        /// Does nothing without subscribers. A handler exception never reaches the caller. It is
        /// wrapped as ComponentException with code -1 and message "External application error: "
        /// plus the original text, then passed to obj.RecordError.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                JavascriptErrorEventArgs e = new JavascriptErrorEventArgs();
                // The charset is read from the host each time the event fires.
                e.Charset = ((ScriptHosting.ComponentBase)obj).GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    // BeginInvoke queues the handler on the control's thread. The loop then polls
                    // IsCompleted, calling ThreadHelper.Wait on syncObj with 10 between checks.
                    // EndInvoke rethrows a handler's exception on this thread, so the catch below
                    // covers both paths.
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
            // With no subscribers, returnValue is left untouched. Otherwise it must hold at least
            // one element, because slot 0 both seeds e.ReturnValue and receives the handler's
            // final value.
            if (OnFunction != null) {
                JavascriptFunctionEventArgs e = new JavascriptFunctionEventArgs();
                e.Charset = ((ScriptHosting.ComponentBase)obj).GetCharset();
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
                    // A failing handler is reported twice: OnError is raised at once on this
                    // thread, bypassing InvokeThrough and with no Charset set, carrying code -1
                    // and the prefixed message; then the error is recorded on the host.
                    if (OnError != null)
                    {
                        JavascriptErrorEventArgs e2 = new JavascriptErrorEventArgs();
                        e2._ErrorCode = e1.GetCode();
                        e2._Description = e1.GetDescription();
                        OnError(this, e2);
                    }
                    obj.RecordError(e1);
                }
                // This runs even after a handler exception, so a value set before the throw still
                // comes back. For example, with returnValue {"1"} and a handler that sets
                // ReturnValue to "42", returnValue[0] becomes "42".
                returnValue[0] = e._ReturnValue;
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("A collection of function parameters when custom function is invoked.")]
        [Category("JavaScript")]
        public ParameterList Parameters {
            get {
                try {
                    // Each read builds a new ParameterList from the host's current arguments. Host
                    // errors here become the base InScriptException, not
                    // InScriptJavascriptException.
                    return new ParameterList(obj.GetFunctionArguments(), true);
                } catch (ScriptHosting.ComponentException e) {
                    throw new InScriptException(e);
                }
            }
        }

        [Category("JavaScript")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Description("Indicates the active JavaScript engine.")]
        public string Engine {
            get {
                try {
                    // Engine and EvalFrame keep no local copy; each access reaches the host, and
                    // host errors surface as InScriptJavascriptException.
                    return obj.GetEngineFileName();
                }
                catch (ScriptHosting.ComponentException e) {
                    throw new InScriptJavascriptException(e);
                }
            }
            set {
                try {
                    obj.SetEngineFileName(value);
                }
                catch (ScriptHosting.ComponentException e) {
                    throw new InScriptJavascriptException(e);
                }
            }
        }

        [Category("JavaScript")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Description("Indicates the current frame of the JavaScript source code.")]
        public string EvalFrame
        {
            get {
                try {
                    return obj.GetSourceName();
                }
                catch (ScriptHosting.ComponentException e) {
                    throw new InScriptJavascriptException(e);
                }
            }
            set {
                try {
                    obj.SetSourceName(value);
                }
                catch (ScriptHosting.ComponentException e) {
                    throw new InScriptJavascriptException(e);
                }
            }
        }
        #endregion

        #region " Methods "

        public void AddFunction(string name) {
            // If the constructor left rtk_pass false, the first call passes whatever rtk holds at
            // that moment, which may be null, to LicenseHelper.M. The flag is set only after M
            // returns, so if M throws the next call tries again.
            if (!rtk_pass)
            {
                LicenseHelper.M(2, typeof(nsoftware.InScript.Javascript), rtk);
                rtk_pass = true;
            }
            try {
                obj.AddFunction(name);
                return;
            }
            catch (ComponentException e) {
                throw new InScriptJavascriptException(e);
            }
        }

        public void AddVariable(string name, string value) {
            if (!rtk_pass)
            {
                LicenseHelper.M(2, typeof(nsoftware.InScript.Javascript), rtk);
                rtk_pass = true;
            }
            try {
                obj.AddVariable(name, value);
                return;
            }
            catch (ComponentException e) {
                throw new InScriptJavascriptException(e);
            }
        }

        public void Close() {
            if (!rtk_pass)
            {
                LicenseHelper.M(2, typeof(nsoftware.InScript.Javascript), rtk);
                rtk_pass = true;
            }
            try {
                obj.CloseEngine();
                return;
            }
            catch (ComponentException e) {
                throw new InScriptJavascriptException(e);
            }
        }

        public string Config(string configurationString) {
            if (!rtk_pass)
            {
                LicenseHelper.M(2, typeof(nsoftware.InScript.Javascript), rtk);
                rtk_pass = true;
            }
            // "NodeID" is answered by ConfigHelper.w() without reaching the host; any other string
            // goes to the host's Config.
            if (configurationString == "NodeID")
            {
                return ScriptHosting.ConfigHelper.w();
            }
            try {
                return ((ScriptHosting.ComponentBase)obj).Config(configurationString);
            }
            catch (ComponentException e) {
                throw new InScriptJavascriptException(e);
            }
        }

        public string Eval(string source) {
            if (!rtk_pass)
            {
                LicenseHelper.M(2, typeof(nsoftware.InScript.Javascript), rtk);
                rtk_pass = true;
            }
            try {
                // Returns the host's string result for the evaluated source.
                return obj.Eval(source);
            }
            catch (ComponentException e) {
                throw new InScriptJavascriptException(e);
            }
        }

        public string EvalFile(string filename) {
            if (!rtk_pass)
            {
                LicenseHelper.M(2, typeof(nsoftware.InScript.Javascript), rtk);
                rtk_pass = true;
            }
            try {
                // Same as Eval, but the host reads the source from the named file.
                return obj.EvaluateFile(filename);
            }
            catch (ComponentException e) {
                throw new InScriptJavascriptException(e);
            }
        }

        public void GC() {
            if (!rtk_pass)
            {
                LicenseHelper.M(2, typeof(nsoftware.InScript.Javascript), rtk);
                rtk_pass = true;
            }
            try {
                obj.CollectGarbage();
                return;
            }
            catch (ComponentException e) {
                throw new InScriptJavascriptException(e);
            }
        }

        public void Interrupt() {
            if (!rtk_pass)
            {
                LicenseHelper.M(2, typeof(nsoftware.InScript.Javascript), rtk);
                rtk_pass = true;
            }
            try {
                obj.Interrupt();
                return;
            }
            catch (ComponentException e ) {
                throw new InScriptJavascriptException(e);
            }
        }
        #endregion

    }

    #region " Provider "
    internal sealed class JavascriptLicenseProvider : LicenseProvider {
        /// <summary>
        /// A runtime context holding a saved key gets a license built from that key. Any other
        /// non-null context gets a license built from null, after K's key, if any, is saved into
        /// the context.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            int status = 0;
            ScriptHosting.RuntimeLicense obj = null;
            // A null context yields null, which LicenseManager treats as no valid license.
            if (null != context) {
                if (context.UsageMode == LicenseUsageMode.Runtime) {
                    string key = null;
                    try {
                        // A SecurityException while reading the saved key counts as no key.
                        key = context.GetSavedLicenseKey(type, (System.Reflection.Assembly)null);
                    }
                    catch (System.Security.SecurityException) { }
                    if (key != null) {
                        // The key is encoded with the default code page and given a trailing zero
                        // byte; under a single-byte code page a key of n characters gives n+1
                        // bytes.
                        obj = new ScriptHosting.RuntimeLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
                        // The cast relies on Validate passing a Javascript instance, which the
                        // constructor does with this. Setting RuntimeLicense stores the key in rtk
                        // for the later LicenseHelper.M call.
                        nsoftware.InScript.Javascript ctl = (nsoftware.InScript.Javascript)instance;
                        ctl.RuntimeLicense = key;
                    }
                    if (obj != null) {
                        return obj;
                    }
                }
                if (obj == null) {
                    // Reached in design mode, or at runtime when no key was saved. The status K
                    // writes is ignored.
                    string key = null;
                    try {
                        key = LicenseHelper.K(2, type, ref status);
                    }
                    catch (Exception) { }
                    if (key != null) {
                        context.SetSavedLicenseKey(type, key);
                    }
                }
                // Returned whether or not a key was found, so Validate does not fail on this path.
                return new ScriptHosting.RuntimeLicense(null);
            } else {
                return null;
            }
         }
    }
    #endregion
    #region " Type Editor "
    [global::System.Runtime.InteropServices.ComVisible(false)]
    public class AboutJavascriptTypeEditor : ScriptHosting.UITypeEditorBase {
        /// <summary>
        /// Forwards unchanged to the inherited b with 2; the Powershell editor passes 1 instead.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            return b(2, context, provider, value);
        }
    }
    #endregion
}
