/*
 * Qbobject is a web Control that wraps one ibq42ag instance held in obj. Every public property and
 * method forwards to obj, converting strings through j2cs.ibq42d.a in both directions and turning
 * ibq42ez into IBizQBQbobjectException. obj reports back through the explicit ibq42da methods,
 * which raise OnError, OnStatus and OnWarning. The constructor builds obj and the two indexers
 * over it, blanks its settings, then picks a license check by runtime, init string, caller address
 * and web context. QbobjectExtraValues supplies licenses for code 88, and AboutQbobjectTypeEditor
 * backs the About property.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using nsoftware.core;
using j2cs = nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
    /// <summary>The Quickbooks COM Data Provider.</summary>
    [LicenseProvider(typeof(QbobjectExtraValues))]
    [DefaultEvent("OnWarning")]
    public class Qbobject : Control, ibq42fy {

        /// <summary>
        /// Token for LicenseManager.LockContext/UnlockContext, so only the constructor holding it
        /// can unlock the context it swapped in.
        /// </summary>
        private static readonly Object licenseManagerLock = new Object();        
        /// <summary>
        /// Placeholders: {0} is the control itself, {1} its ID and {2} the banner text passed by
        /// Render.
        /// </summary>
        private static string aspxRenderTemplate = @"<table cellpadding=4 cellspacing=0 style=""font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow"">
              <tr><td nowrap><span style=""font-weight:bold"">{0}</span> - {1}</td></tr>
              <tr><td>{2}</td></tr>
            </table>";

        /// <summary>
        /// Any exception raised while reading HttpContext.Current is caught by the wrapper
        /// GetHttpContext, which turns it into null.
        /// </summary>
        private static Object GetHttpContextBase() {
            Object hctx = HttpContext.Current;
            return hctx;
        }

        /// <summary>
        /// Returns null both outside a request and when the lookup fails, so callers test only for
        /// null.
        /// </summary>
        private static Object GetHttpContext() {
            try { return GetHttpContextBase(); } catch { return null; }
        }

        private static Boolean FromLocalHostBase() {
            Object hctx = GetHttpContext();
            if (hctx != null) {
                System.Web.HttpContext httpContext = (System.Web.HttpContext)hctx;
                try {
                    // Only AddressList[0] is compared, so on a host with several addresses a
                    // request from another local address does not match here.
                    String ip = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
                    if (httpContext.Request.UserHostAddress.Equals(ip)) return true; // inside IP case
                    if (httpContext.Request.UserHostAddress.StartsWith("127.0.0.")) return true; // outside IP case
                }
                catch(Exception) {}
            }
            return false;
        }


        /// <summary>
        /// A second guard so that failures outside the inner try, such as in GetHttpContext's cast
        /// target, still give false.
        /// </summary>
        private static Boolean FromLocalHost() {
            try { return FromLocalHostBase(); } catch { return false; }
        }

        // Constructors
        public Qbobject() : this(null, null) { }

        public Qbobject(IContainer container) : this(container, null) { }

        public Qbobject(string initstr) : this(null, initstr) { }

        /// <summary>
        /// Order matters: obj must exist before the indexers, which capture it, and before the
        /// setters reset its state to empty strings and mode 0. An ibq42ez raised during this setup
        /// is swallowed, so construction continues to the license check.
        /// </summary>
        public Qbobject(IContainer container, string initstr) {
            String initString = initstr;
            if (container != null) container.Add(this);
            try {
                obj = new ibq42ag(this, this);
                ResultAggregate = new ResultAggregateIndexer(obj);
                ResultObjName = new ResultObjNameIndexer(obj);
                obj.SetObjectName(j2cs.ibq42d.a(""));
                obj.SetObjectType(j2cs.ibq42d.a(""));
                obj.cx(j2cs.ibq42d.a(""));
                obj.aw(j2cs.ibq42d.a(""));
                obj.ar(0);
                obj.SetXPath(j2cs.ibq42d.a(""));
            }
            catch(ibq42ez) { }

            // Exactly one branch runs: Mono skips licensing, an init string goes to ibq42ba.a, a
            // local-host request skips checks, a web request at runtime validates in a temporary
            // context, and anything else validates normally.
            if (Type.GetType("Mono.Runtime") != null) {
                // runtime check
            }
            else if (initString != null) {
            // This path never calls LicenseManager, so lob stays null.
            ibq42ba.a(88, typeof(Qbobject), initString);
            }
            else if (!FromLocalHost()) {
            // case 2
                if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                    // CurrentContext is process-wide; locking on the LicenseManager type
                    // serializes this swap with any other code doing the same.
                    lock (typeof(LicenseManager)) {
                        LicenseContext licenseContext = LicenseManager.CurrentContext;
                        try {
                            // The temporary ibq42gc context is installed, then locked so other
                            // code cannot replace it while Validate runs.
                            LicenseManager.CurrentContext = new ibq42gc();
                            LicenseManager.LockContext(licenseManagerLock);
                            LicenseManager.Validate(typeof(Qbobject), this);
                        }
                        catch (Exception) {
                            int errStrCode = 0;
                            ibq42ba.a(88, typeof(Qbobject), ref errStrCode);
                        }
                        finally {
                            // Unlocking must precede restoring, because LicenseManager refuses to
                            // change CurrentContext while it is locked with another object.
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = licenseContext;
                        }
                    }
                }
                // case 3
                else {
                    // Validate throws LicenseException when no license is granted, so construction
                    // fails. The granted license is kept for disposal.
                    lob = LicenseManager.Validate(typeof(Qbobject), this);
                }
            }
        }

        /// <summary>
        /// lob is cleared after disposal, so a repeated call skips it; obj.Dispose runs on every
        /// call.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            obj.Dispose();
        }

        public override void Dispose() {
            // finally ensures the base Control is disposed even if releasing the license or obj
            // throws.
            try { MyDispose(); } finally { base.Dispose(); }
        }


        protected override void Render(HtmlTextWriter output) {
            // Only outside a request, as on a designer surface, is a bordered banner written;
            // during a live request nothing is rendered.
            if(HttpContext.Current == null) output.Write(String.Format(aspxRenderTemplate, this, ID, "IBiz Integrator for QuickBooks - V4 from /n software - <a href='http://www.nsoftware.com/'>www.nsoftware.com</a>."));
        }

        /// <summary>Shows the version of the product and where to order it from.</summary>
        [EditorAttribute(typeof(AboutQbobjectTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ParenthesizePropertyName(true)]
        public string About {
            // Always empty and the setter ignores input; the property exists so the designer can
            // attach the About editor.
            get { return "";}
            set {}
        }

        /// <summary>Information about errors during data delivery.</summary>
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        /// <summary>Shows the progress of the QuickBooks connection.</summary>
        [Description("Shows the progress of the QuickBooks connection.")]
        public event OnStatusHandler OnStatus;
        /// <summary>Fired when a warning occurs.</summary>
        [Description("Fired when a warning occurs.")]
        public event OnWarningHandler OnWarning;
        /// <summary>
        /// With no subscribers nothing is built. An exception from a handler is wrapped in ibq42ez
        /// and rethrown only when obj.ea() returns false; otherwise it is dropped.
        /// </summary>
        void ibq42da.b(int errorCode, j2cs.ibq42d description) {
            if (OnError == null) return;
            QbobjectErrorEventArgs e = new QbobjectErrorEventArgs();
            e._ErrorCode = errorCode;
            e._Description = j2cs.ibq42d.a(description);
            try { OnError(this, e); }
            catch(Exception ex) {
                nsoftware.core.ibq42ez rtex = (nsoftware.core.ibq42ez)new ibq42ez(ex);
                if(!obj.ea()) throw rtex;
            }
        }
        /// <summary>
        /// Same dispatch rule as the error callback: no subscribers means an immediate return, and
        /// handler exceptions escape only when obj.ea() is false.
        /// </summary>
        void ibq42da.a(j2cs.ibq42d message) {
            if (OnStatus == null) return;
            QbobjectStatusEventArgs e = new QbobjectStatusEventArgs();
            e._Message = j2cs.ibq42d.a(message);
            try { OnStatus(this, e); }
            catch(Exception ex) {
                nsoftware.core.ibq42ez rtex = (nsoftware.core.ibq42ez)new ibq42ez(ex);
                if(!obj.ea()) throw rtex;
            }
        }
        /// <summary>
        /// Warning counterpart of the two callbacks above, carrying a numeric code and a
        /// description.
        /// </summary>
        void ibq42da.a(int code, j2cs.ibq42d description) {
            if (OnWarning == null) return;
            QbobjectWarningEventArgs e = new QbobjectWarningEventArgs();
            e._Code = code;
            e._Description = j2cs.ibq42d.a(description);
            try { OnWarning(this, e); }
            catch(Exception ex) {
                nsoftware.core.ibq42ez rtex = (nsoftware.core.ibq42ez)new ibq42ez(ex);
                if(!obj.ea()) throw rtex;
            }
        }

/*start of non-public portion*/
        internal ibq42ag obj;
        /// <summary>
        /// Holds only the license from the plain Validate branch; null after every other
        /// constructor path and after MyDispose.
        /// </summary>
        private System.ComponentModel.License lob;
        /// <summary>Information about errors during data delivery.</summary>
        public delegate void OnErrorHandler(object sender, QbobjectErrorEventArgs e);
        /// <summary>Shows the progress of the QuickBooks connection.</summary>
        public delegate void OnStatusHandler(object sender, QbobjectStatusEventArgs e);
        /// <summary>Fired when a warning occurs.</summary>
        public delegate void OnWarningHandler(object sender, QbobjectWarningEventArgs e);
/*end of non-public portion*/
        /// <summary>The name of the object.</summary>
        [DescriptionAttribute("The name of the object.")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string ObjectName {
            // Pattern for the properties below: getters convert obj's value to string, and setters
            // convert the input and rethrow ibq42ez as IBizQBQbobjectException.
            get { return j2cs.ibq42d.a(obj.GetObjectName()); }
            set {
                try { obj.SetObjectName(j2cs.ibq42d.a(value)); }
                catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
            }
        }

        /// <summary>The type of the object - generally List or Txn.</summary>
        [DescriptionAttribute("The type of the object - generally List or Txn.")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string ObjectType {
            get { return j2cs.ibq42d.a(obj.GetObjectType()); }
            set {
                try { obj.SetObjectType(j2cs.ibq42d.a(value)); }
                catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
            }
        }

        /// <summary>Request aggregate for an Add.</summary>
        [DescriptionAttribute("Request aggregate for an Add.")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [BrowsableAttribute(true)]
        public string QBAddRequestAggregate {
            // Read-only: the text is produced by obj, and no setter on this class writes it
            // directly.
            get { return j2cs.ibq42d.a(obj.bh()); }
        }

        /// <summary>The last XML response aggregate received from QuickBooks.</summary>
        [DescriptionAttribute("The last XML response aggregate received from QuickBooks.")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string QBResponseAggregate {
            get { return j2cs.ibq42d.a(obj.bm()); }
            set {
                try { obj.cx(j2cs.ibq42d.a(value)); }
                catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
            }
        }

        /// <summary>An aggregate consisting of various QuickBooks connection properties.</summary>
        [DescriptionAttribute("An aggregate consisting of various QuickBooks connection properties.")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute("")]
        [BrowsableAttribute(true)]
        public string QBConnectionString {
            get { return j2cs.ibq42d.a(obj.bw()); }
            set {
                try { obj.aw(j2cs.ibq42d.a(value)); }
                catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
            }
        }

        /// <summary>The file currently open in QuickBooks.</summary>
        [DescriptionAttribute("The file currently open in QuickBooks.")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [BrowsableAttribute(false)]
        public string QBOpenCompanyFile {
            get { return j2cs.ibq42d.a(obj.bv()); }
        }

        /// <summary>The mode of connection to QuickBooks.</summary>
        [DescriptionAttribute("The mode of connection to QuickBooks.")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute(0)]
        [BrowsableAttribute(true)]
        public QbobjectQBConnectionModes QBConnectionMode {
            // A plain integer cast, so a value obj returns outside the enum's members still comes
            // back as an undefined enum value rather than failing.
            get { return (QbobjectQBConnectionModes)obj.b5(); }
            set {
                // The enum is passed to obj as its underlying integer; range checking, if any, is
                // left to obj.ar.
                try { obj.ar((int)value); }
                catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
            }
        }

        /// <summary>The Id of the next message to be sent to QuickBooks.</summary>
        [DescriptionAttribute("The Id of the next message to be sent to QuickBooks.")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [BrowsableAttribute(false)]
        public string QBRequestId {
            get { return j2cs.ibq42d.a(obj.bt()); }
            set {
                try { obj.av(j2cs.ibq42d.a(value)); }
                catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
            }
        }

        /// <summary>The version of QBXML used in the outgoing message.</summary>
        [DescriptionAttribute("The version of QBXML used in the outgoing message.")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute("3.0")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [BrowsableAttribute(false)]
        public string QBXMLVersion {
            get { return j2cs.ibq42d.a(obj.bz()); }
            set {
                try { obj.cu(j2cs.ibq42d.a(value)); }
                catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
            }
        }

        /// <summary>Request aggregate for an Update.</summary>
        [DescriptionAttribute("Request aggregate for an Update.")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [BrowsableAttribute(true)]
        public string QBUpdateRequestAggregate {
            get { return j2cs.ibq42d.a(obj.bq()); }
        }

        /// <summary>
        /// Assigned once in the constructor around the same obj; the public setter can replace it.
        /// </summary>
        private ResultAggregateIndexer _ResultAggregate;
        /// <summary>The response aggregate for the specified index.</summary>
        public ResultAggregateIndexer ResultAggregate {
            get { return _ResultAggregate; }
            set { _ResultAggregate = value; }
        }
        public class ResultAggregateIndexer {
            private ibq42ag obj;
            /// <summary>
            /// Takes object and casts, so passing anything other than an ibq42ag throws
            /// InvalidCastException here rather than at first use.
            /// </summary>
            internal ResultAggregateIndexer(object obj) {
				this.obj = (ibq42ag)obj;
			}
            public string this[int index] {
                // Index bounds are left to obj.GetResultAggregate; an ibq42ez from a bad index
                // reaches callers as IBizQBQbobjectException.
                get { try { return j2cs.ibq42d.a(obj.GetResultAggregate(index)); }
                    catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }}
            }
        }

        /// <summary>Number of results returned from Quickbooks after calling ProcessQueue .</summary>
        [DescriptionAttribute("Number of results returned from Quickbooks after calling ProcessQueue .")]
        [CategoryAttribute("QBObject")]
        [DefaultValueAttribute(0)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [BrowsableAttribute(false)]
        public int ResultCount {
            // Unlike the setters, this getter has no try, so any exception from obj propagates
            // unconverted.
            get { return obj.GetResultCount(); }
        }

        /// <summary>
        /// Built in the constructor around the same obj as ResultAggregate, so both indexers read
        /// the same result set.
        /// </summary>
        private ResultObjNameIndexer _ResultObjName;
        /// <summary>The ObjName of the response object for the specified index.</summary>
        public ResultObjNameIndexer ResultObjName {
            get { return _ResultObjName; }
            set { _ResultObjName = value; }
        }
        public class ResultObjNameIndexer {
            private ibq42ag obj;
            internal ResultObjNameIndexer(object obj) {
				this.obj = (ibq42ag)obj;
			}
            public string this[int index] {
                // As with ResultAggregate, index checking is done by obj, and its ibq42ez is
                // rewrapped.
                get { try { return j2cs.ibq42d.a(obj.GetResultObjName(index)); }
                    catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }}
            }
        }

        /// <summary>Number of children for the current element.</summary>
        [DescriptionAttribute("Number of children for the current element.")]
        [CategoryAttribute("XPath")]
        [BrowsableAttribute(true)]
        [DefaultValueAttribute(0)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int XChildren {
            get { return obj.GetXChildren(); }
        }

        /// <summary>The name of the current element.</summary>
        [DescriptionAttribute("The name of the current element.")]
        [CategoryAttribute("XPath")]
        [BrowsableAttribute(true)]
        [DefaultValueAttribute("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string XElement {
            get { return j2cs.ibq42d.a(obj.GetXElement()); }
        }

        /// <summary>Provides a way to point to a specific element in the document.</summary>
        [DescriptionAttribute("Provides a way to point to a specific element in the document.")]
        [CategoryAttribute("XPath")]
        [BrowsableAttribute(true)]
        [DefaultValueAttribute("")]
        public string XPath {
            // Setting XPath moves obj's current element, which XChildren, XElement and XText then
            // read.
            get { return j2cs.ibq42d.a(obj.GetXPath()); }
            set {
                try { obj.SetXPath(j2cs.ibq42d.a(value)); }
                catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
            }
        }

        /// <summary>The text of the current element.</summary>
        [DescriptionAttribute("The text of the current element.")]
        [CategoryAttribute("XPath")]
        [BrowsableAttribute(true)]
        [DefaultValueAttribute("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string XText {
            get { return j2cs.ibq42d.a(obj.GetXText()); }
        }

        /// <summary>
        /// The configuration string is handed to obj.by unchanged apart from conversion, and its
        /// reply is converted back.
        /// </summary>
        public string Config(string configurationString) {
            try { return j2cs.ibq42d.a(obj.by(j2cs.ibq42d.a(configurationString))); }
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public void Add() {
            // Each operation below is a one-call forward to obj, differing only in whether it
            // converts arguments or a return value.
            try { obj.dn();}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public void AddProperty(string propertyName, string propertyValue) {
            try { obj.AddProperty(j2cs.ibq42d.a(propertyName), j2cs.ibq42d.a(propertyValue));}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public string CheckRequestStatus(string requestId) {
            // The request id is converted, passed to obj.at, and the reply converted back to
            // string.
            try { return j2cs.ibq42d.a(obj.at(j2cs.ibq42d.a(requestId)));}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public void Delete() {
            try { obj.bn();}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public void Get(string id) {
            try { obj.cv(j2cs.ibq42d.a(id));}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public void GetByName(string fullName) {
            try { obj.GetByName(j2cs.ibq42d.a(fullName));}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public string GetProperty(string propertyName) {
            try { return j2cs.ibq42d.a(obj.GetProperty(j2cs.ibq42d.a(propertyName)));}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public void ProcessQueue() {
            try { obj.ProcessQueue();}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        /// <summary>Establish a connection to the QuickBooks UI with the asynchronous method of communication with modeless permissions.</summary>
        public void OpenQBConnection() {
            try { obj.b1();}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        /// <summary>Close the connection to the QuickBooks UI and reset the transfer session..</summary>
        public void CloseQBConnection() {
            try { obj.b2();}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        /// <summary>Append the specified aggregate to the request queue within the given element.</summary>
        public void Queue(string aggregate) {
            // Only queues the aggregate in obj; nothing here sends it.
            try { obj.Queue(j2cs.ibq42d.a(aggregate));}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public void Reset() {
            // Delegates to obj.a; this class keeps no state of its own to clear.
            try { obj.a();}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        /// <summary>Clear the request queue.</summary>
        public void ResetQueue() {
            try { obj.ResetQueue();}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public string SendRawXML(string XMLString) {
            // The XML string goes to obj.SendRawXML and its reply is converted back; no parsing
            // happens in this class.
            try { return j2cs.ibq42d.a(obj.SendRawXML(j2cs.ibq42d.a(XMLString)));}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

        public void Update() {
            // The @ prefix is needed because do is a C# keyword used as obj's method name.
            try { obj.@do();}
            catch(ibq42ez rtex) { throw new IBizQBQbobjectException(rtex); }
        }

    }


	/// <summary>
	/// Referenced by Qbobject's LicenseProvider attribute; the same sequence as the code-89
	/// provider, keyed to code 88.
	/// </summary>
	internal class QbobjectExtraValues : LicenseProvider {

        public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {

            int dummy = 0;
            ibq42z licenseInstance = null;

            if (context == null) {
                return licenseInstance;
            }

            if (context.UsageMode == LicenseUsageMode.Runtime) {
                // A key saved by the context, typically embedded at build time, is preferred over
                // asking ibq42ba.a.
                String key1 = context.GetSavedLicenseKey(type, null);
                if (key1 == null) {
                    // The fallback lookup runs only when there is no entry assembly, as when
                    // hosted by unmanaged code or ASP.NET.
                    if (System.Reflection.Assembly.GetEntryAssembly() == null) {
                        key1 = ibq42ba.a(88, type, ref dummy);
                    }
                }
                if (key1 != null) licenseInstance = new ibq42z(ibq42bt.c(j2cs.ibq42d.a(key1 + "\0")));
                // Called with the license even when none was built, so ibq42ba.a sees both
                // outcomes.
                ibq42ba.a(88, type, licenseInstance);
                if (licenseInstance != null) return licenseInstance;
            }

            if (licenseInstance == null) {
                String licenseKey = null;
                try { licenseKey = ibq42ba.a(88, type, ref dummy); }
                catch(Exception) { }
                // A key is saved only if one was produced; a failing lookup leaves the context
                // unchanged.
                if (licenseKey != null) context.SetSavedLicenseKey(type, licenseKey);
            }

            // Design-time and no-key paths end here with a non-null license.
            return new ibq42z(null);
        }
    }

	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class AboutQbobjectTypeEditor : System.Drawing.Design.UITypeEditor {
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
            int errStrCode = 0;
            string errString = null;
            if (Type.GetType("Mono.Runtime") != null) {
                System.Diagnostics.Process.Start("http://www.nsoftware.com/?about-BB-mono");
                return "";
            }
            // errString goes in by reference and also receives the return value; a failure leaves
            // it as set so far.
            try { errString = ibq42ba.a(88, null, ref errStrCode, ref errString, false); }
            catch(Exception) { }
            // A nonzero code filled in by the call replaces the text with the message for that
            // code.
            if (errStrCode != 0) errString = ibq42ba.a(errStrCode);
            new ibq42f9(errString).ShowDialog();
            return "";
        }
        
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            // Modal, only when an instance is being edited, makes the property grid open this
            // editor from an ellipsis button.
            if(context != null && context.Instance != null) return System.Drawing.Design.UITypeEditorEditStyle.Modal;
            return base.GetEditStyle(context);
        }
    }
}
