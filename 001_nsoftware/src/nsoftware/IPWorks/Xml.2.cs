/*
 * Wraps an engine object, obj, in a designer-friendly component. Every property and method
 * forwards to one member of obj and rethrows the engine's VOw exceptions as IPWorksXmlException.
 * Construction creates obj, gives it the initial property values and sets up the license state,
 * and every public method except the property accessors first runs RTKCheck. Events come back
 * through the public but editor-hidden Fire methods. Each builds an args object, runs the user's
 * handler either inline or marshalled through InvokeThrough, and sends any handler exception to
 * the Error event and on to obj.uM. syncObj is handed to obj at construction and is also the lock
 * InvokeEvent holds while it waits.
 */
using System;
using System.ComponentModel;
using System.IO;
using nsoftware.IPWorks;
using norviNor;

namespace nsoftware.IPWorks {
	/// <summary>
	/// The component carries a default event for designers and a license provider that
	/// LicenseManager.Validate consults in the constructor. It also implements VQV, and obj
	/// receives this instance when it is created.
	/// </summary>
	[DefaultEvent("OnXML")]
	[LicenseProvider(typeof(XmlExtraValues))]
	public class Xml : System.ComponentModel.Component, norviNor.VQV
	{
		/// <summary>
		/// Every property and method forwards to obj. It is created once in the constructor and
		/// disposed in MyDispose.
		/// </summary>
		private norviNor.Vsy obj;
		/// <summary>
		/// Created in the constructor before obj so it can be passed to obj's constructor.
		/// InvokeEvent locks the same object while a marshalled handler runs.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Holds the runtime license string. It is null until it is passed to the constructor, set
		/// through RuntimeLicense, or filled lazily by the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Keeps the License returned by LicenseManager.Validate on the default construction path
		/// so MyDispose can dispose it. The explicit-key and HTTP-context paths leave it null.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// These are the backing delegates for the events declared further down. Each is null until
		/// a handler is added and returns to null when the last one is removed. The Fire methods
		/// test for null so that, without subscribers, they build no args at all.
		/// </summary>
		private OnCharactersHandler onCharactersHandler;
		private OnCommentHandler onCommentHandler;
		private OnEndElementHandler onEndElementHandler;
		private OnEndPrefixMappingHandler onEndPrefixMappingHandler;
		private OnErrorHandler onErrorHandler;
		private OnEvalEntityHandler onEvalEntityHandler;
		private OnIgnorableWhitespaceHandler onIgnorableWhitespaceHandler;
		private OnMetaHandler onMetaHandler;
		private OnPIHandler onPIHandler;
		private OnSpecialSectionHandler onSpecialSectionHandler;
		private OnStartElementHandler onStartElementHandler;
		private OnStartPrefixMappingHandler onStartPrefixMappingHandler;
		private OnXMLHandler onXMLHandler;
		/// <summary>
		/// Static token passed to LockContext and UnlockContext. While the context is locked, only
		/// a caller holding this same object can change LicenseManager.CurrentContext.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Returns httpCtx when it is set, otherwise GetHttpContextBase(), and null if either
		/// throws. The constructor uses a non-null result to choose the runtime-context license
		/// path.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		private static object httpCtx = null;

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Every constructor funnels into the (container, rtk) overload. Null for either argument
		/// means no container and no explicit runtime license.
		/// </summary>
		public Xml() : this(null, null){
		}
		public Xml(String rtk) : this(null, rtk){
		}
		public Xml(System.ComponentModel.IContainer container) : this(container, null){
		}
		/// <summary>
		/// Set only after RTKCheck's call to XTi.v returns, so later calls skip it. If that call
		/// throws, the flag stays false and the next public method call tries again.
		/// </summary>
		private bool rtk_pass = false;
		public Xml(System.ComponentModel.IContainer container, String rtk){
			// Adding the component to a container lets the container's own Dispose reach
			// Dispose(bool) below.
			if (container != null)
				container.Add(this);
			// A VOw thrown while creating or configuring obj is caught and dropped, so
			// construction always goes on to the license step.
			try {
				syncObj = new object();
				obj = new norviNor.Vsy(this, syncObj);
				// The calls after l match the property setters. g(true) sets BuildDOM to true,
				// b(false) sets Overwrite to false and O(true) sets Validate to true. U, E, x and
				// Q set InputData, InputFile, OutputData and OutputFile to the empty string, and
				// t, R, c, k and i do the same for XElement, XNamespace, XPath, XPrefix and XText.
				// These agree with the DefaultValue attributes on those properties.
				obj.SD("IPWorks"); obj.l("8668"); obj.g(true); obj.U(""); obj.E(""); obj.x(""); obj.Q(""); obj.b(false); obj.O(true); obj.t(""); obj.R(""); obj.c(""); obj.k(""); obj.i("");
			}catch (norviNor.VOw e) {}
			// An explicit license string takes precedence. It is stored and checked at once
			// through RTKCheck, and LicenseManager is not consulted.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Swaps the process-wide LicenseManager context for an XTm, locks it with the
				// static token, validates, then unlocks and restores the previous context in
				// finally. Locking on the LicenseManager type serializes this swap across all
				// instances. The License returned here is not kept, and a failed validation is
				// caught and ignored.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext fos = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// Set a special context that allows the runtime licenses
						System.ComponentModel.LicenseManager.CurrentContext = new norviNor.XTm();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Xml), this);
					}
					catch (Exception e3) {
					}
					finally {
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = fos;
					}
				}
			}
			else {
				// Validate throws LicenseException when no valid license is found, so construction
				// fails on this path. On success the License is held in lob until disposal.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Xml), this);
			}
		}

		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorks.AboutXmlTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("IPWorks 2022 - www.nsoftware.com")]
		public string About {
			// The getter returns a fixed build string and the setter discards whatever it is
			// given, so a value serialized by the designer changes nothing.
			get { return "IPWorks 2022 [Build 8668]"; }
			set { }
		}

		[Category("XML")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public String RuntimeLicense { 
			// A non-empty rtk is returned as it is. Otherwise XTi.P is asked for a key and the
			// result is cached in rtk, and an exception there leaves rtk as it was. A null rtk
			// reads as the empty string, so this getter never returns null.
			get { 
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int sz = 0;
					rtk = norviNor.XTi.P(82, typeof(Xml), ref sz);
				}catch (Exception e) {
				}
				return rtk != null ? rtk : "";
			}

			// Null and empty values are ignored, so they cannot clear a stored key. Only "-"
			// clears it: being non-empty it is first stored, then rtk is reset to null, so the
			// next read falls back to XTi.P.
			set { 
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}
		/// <summary>
		/// Called at the top of each public method. The first successful call passes rtk, which may
		/// still be null, to XTi.v, and every later call returns at once.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				norviNor.XTi.v(82, typeof(Xml), rtk);
                rtk_pass = true;
			}
		}private void MyDispose() {
			// Disposes the License and nulls the field, so a repeated call skips it. obj is
			// disposed on every call where it is non-null.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();

		}

		/// <summary>
		/// MyDispose runs inside try so that base.Dispose, which detaches the component from its
		/// container, still runs if releasing obj or the license throws. This happens for both
		/// disposing and finalizer calls.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		public delegate void OnCharactersHandler(object sender, XmlCharactersEventArgs e );
		[Description("Fired for plain text segments of the input stream.")]
		public event OnCharactersHandler OnCharacters {
			// All the event accessors in this class combine or remove delegates under lock(this),
			// so concurrent subscriptions do not lose handlers. Removing a handler that was never
			// added leaves the list unchanged.
			add { lock(this) onCharactersHandler = (OnCharactersHandler) Delegate.Combine(onCharactersHandler, value); }
			remove { lock(this) onCharactersHandler = (OnCharactersHandler) Delegate.Remove(onCharactersHandler, value); }
		}

		/// <summary>
		/// Raises Error directly on the calling thread. It uses neither InvokeThrough marshalling
		/// nor Charset, taking the VOw's P() as the code and h() as the description. With no Error
		/// handler it does nothing.
		/// </summary>
		private void ReportEventError(norviNor.VOw ce){
			if (onErrorHandler != null) {
				XmlErrorEventArgs e = new XmlErrorEventArgs();
				e._ErrorCode = ce.P();
				e._Description = ce.h();
				onErrorHandler(this, e);
			}
		}
		/// <summary>
		/// Null by default, which makes every Fire method call handlers inline on the thread that
		/// raised the event.
		/// </summary>
		private System.Threading.SynchronizationContext invoker = null;
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public System.Threading.SynchronizationContext InvokeThrough { 
			get { return invoker; } 
			set { invoker = value; } 
		}
		/// <summary>
		/// Posts the handler to invoker and blocks, holding syncObj, until the posted callback has
		/// finished, calling VOl.g with syncObj and 10 on each pass of the wait. Post alone would
		/// return before the handler ran. The wait makes it a synchronous call, so changes the
		/// handler makes to the args object are in place when this returns, which FireEvalEntity
		/// relies on.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs){
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				// finished is set in finally, so the wait below ends even when the handler throws.
				// That exception is kept and rethrown here, into the Fire method's catch.
				invoker.Post(new System.Threading.SendOrPostCallback((object state) => { try { onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs}); } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; } }), null);
				while (!finished) { norviNor.VOl.g(syncObj, 10); }
				if (handlerError != null) throw handlerError;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot { 
			// Forwards straight to obj. Unlike the properties below, a VOw here is not turned into
			// IPWorksXmlException.
			get { return this.obj.E(); } 
			set { this.obj.pT(value); } 
		}
		#region Properties
		[DefaultValue(true)]
		[Description("When True, an internal object model of the XML document is created.")]
		[Category("XML")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public bool BuildDOM { 
			get {
				// Each property accessor forwards to a single obj member and rethrows a VOw as
				// IPWorksXmlException, keeping the engine's exception. Exceptions of any other
				// type pass through unchanged.
				try { return this.obj.g(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.g(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("XML")]
		[Description("The XML data to parse.")]
		public string InputData { 
			get {
				try { return this.obj.i(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.U(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("XML")]
		[Description("The file to process.")]
		public string InputFile { 
			get {
				try { return this.obj.d(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.E(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Description("Collection of namespaces in the current namespace stack.")]
		[Category("XML")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public XMLNamespaceList Namespaces { 
			get {
				// Every read constructs a new XMLNamespaceList around the result of obj.gL(), so
				// two reads never return the same list instance.
				try { return new XMLNamespaceList(this.obj.gL(), false); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("XML")]
		[Description("The output XML after processing.")]
		public string OutputData { 
			get {
				try { return this.obj.x(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.x(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("XML")]
		[Description("The path to a local file where the output will be written.")]
		public string OutputFile { 
			get {
				try { return this.obj.F(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.Q(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Description("Indicates whether or not the component should overwrite files.")]
		[DefaultValue(false)]
		[Category("XML")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public bool Overwrite { 
			get {
				try { return this.obj.w(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.b(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Description("When True, the parser checks that the document consists of well-formed XML.")]
		[Category("XML")]
		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public bool Validate { 
			get {
				try { return this.obj.s(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.O(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("A collection of attributes of the current element.")]
		[Category("XML")]
		public XMLAttributeList XAttributes { 
			get {
				// Like Namespaces, each read builds a fresh XMLAttributeList wrapper around
				// obj.gx().
				try { return new XMLAttributeList(this.obj.gx(), false); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Browsable(false)]
		[Description("Collection of child elements of the currently selected XML element.")]
		[Category("XML")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public XMLElementList XChildren { 
			get {
				// Each read builds a fresh XMLElementList wrapper around obj.O().
				try { return new XMLElementList(this.obj.O(), false); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Description("A collection of comments of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("XML")]
		[Browsable(false)]
		public XMLCommentList XComments { 
			get {
				// Each read builds a fresh XMLCommentList wrapper around obj.U(). The string
				// overload U(value) is the one the InputData setter uses.
				try { return new XMLCommentList(this.obj.U(), false); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[DefaultValue("")]
		[Browsable(true)]
		[Category("XPath")]
		[Description("The name of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string XElement { 
			get {
				// Reads through N() and writes through t(), the same setter the constructor calls
				// with the empty string.
				try { return this.obj.N(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.t(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("XML")]
		[Description("Specifies details of the XML declaration.")]
		public XMLDeclaration XMLDeclaration { 
			get {
				// A null from gd() is returned as null rather than wrapped. On set, null is passed
				// through and a non-null value is unwrapped back to a Vwm before it reaches obj.
				try { norviNor.Vwm r = this.obj.gd(); return r != null ? new XMLDeclaration(r) : null; }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.d(value != null ? (norviNor.Vwm) value.Unwrap() : null); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeXMLDeclaration() {
			return this.XMLDeclaration != null;
		}

		[DefaultValue("")]
		[Description("The namespace of the current element.")]
		[Category("XPath")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string XNamespace { 
			get {
				try { return this.obj.gi(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.R(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[DefaultValue("")]
		[ReadOnly(true)]
		[Description("The parent of the current element.")]
		[Category("XPath")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string XParent { 
			get {
				// There is no setter, and the ReadOnly attribute makes the designer show the value
				// without allowing edits.
				try { return this.obj.h(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Description("Provides a way to point to a specific element in the document.")]
		[Category("XPath")]
		public string XPath { 
			get {
				// The setter goes through c(string), which the constructor calls with the empty
				// string. The three-argument c is PutAttr's member.
				try { return this.obj.gr(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.c(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Description("The prefix of the current element.")]
		[Category("XPath")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		public string XPrefix { 
			get {
				try { return this.obj.gq(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.k(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[DefaultValue("")]
		[Description("A snapshot of the current element in the document.")]
		[Category("XPath")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		public string XSubTree { 
			get {
				// Read-only like XParent: the value comes from obj.gg() and cannot be assigned.
				try { return this.obj.gg(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		[Description("The text of the current element.")]
		[Category("XPath")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string XText { 
			get {
				// Reads through gT() and writes through i(string). The parameterless i() is
				// InputData's getter.
				try { return this.obj.gT(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
			set {
				try { this.obj.i(value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
			}
		}
		#endregion Properties

		#region Methods
		public string Config(string configurationString){
			// Four exact, case-sensitive keys are answered here without RTKCheck or obj: NodeID
			// from Xec.g(), the fixed build and major version strings, and LicenseInfo from XTi.i.
			// Any other spelling, such as "nodeid", falls through to obj.TV.
			if (configurationString == "NodeID") return norviNor.Xec.g();
							else if (configurationString == "BuildInfo") return "22.0.8668";
				else if (configurationString == "MajorVersion") return "22";
				else if (configurationString == "LicenseInfo") return norviNor.XTi.i(82, typeof(Xml), rtk, "");
			// After leading whitespace is trimmed, the prefix is matched ignoring case and an '='
			// is required past index 0. So " usefipscompliantapi=true" calls XTi.Y(rtk), while
			// "UseFIPSCompliantAPI" with no '=' does not. Either way the string still goes on to
			// obj.TV, and a null string skips this test and reaches obj.TV as it is.
			if (configurationString != null && configurationString.TrimStart(new char[0]).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				norviNor.XTi.Y(rtk);
			
// Every key not answered above reaches obj.TV only after the license check.
RTKCheck();
			try { return this.obj.TV(configurationString); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void EndElement(){
// Each method from here to TryXPath runs RTKCheck, then forwards to one obj member and rethrows a
// VOw as IPWorksXmlException. If RTKCheck throws, obj is never called.
RTKCheck();
			try { this.obj.gc(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void Flush(){
RTKCheck();
			try { this.obj.gy(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public string GetAttr(string attrName){
RTKCheck();
			// Returns obj.Ut's string unchanged. Any VOw is converted as in the other methods.
			try { return this.obj.Ut(attrName); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public bool HasXPath(string XPath){
RTKCheck();
			try { return this.obj.Uy(XPath); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void LoadDOM(string fileName){
RTKCheck();
			try { this.obj.Ux(fileName); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void LoadSchema(string schema){
RTKCheck();
			try { this.obj.UJ(schema); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void Parse(){
RTKCheck();
			try { this.obj.gw(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void PutAttr(string name, string namespaceURI, string value){
RTKCheck();
			try { this.obj.c(name, namespaceURI, value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void PutCData(string text){
RTKCheck();
			try { this.obj.s(text); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void PutComment(string text){
RTKCheck();
			try { this.obj.Ug(text); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void PutElement(string name, string namespaceURI, string value){
RTKCheck();
			try { this.obj.v(name, namespaceURI, value); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void PutRaw(string text){
RTKCheck();
			try { this.obj.UU(text); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void PutString(string text){
RTKCheck();
			try { this.obj.UW(text); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void RemoveAttr(string attrName){
RTKCheck();
			try { this.obj.Ua(attrName); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void RemoveChildren(){
RTKCheck();
			try { this.obj.gJ(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void RemoveElement(){
RTKCheck();
			try { this.obj.gM(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void Reset(){
RTKCheck();
			try { this.obj.gF(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void Save(){
RTKCheck();
			try { this.obj.gs(); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void SaveDOM(string fileName){
RTKCheck();
			try { this.obj.UE(fileName); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void SetInputStream(System.IO.Stream inputStream){
RTKCheck();
			// The stream is cast to Vhl before it reaches obj. SetOutputStream below does the same
			// through Ub.
			try { this.obj.UQ((norviNor.Vhl) inputStream); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void SetOutputStream(System.IO.Stream outputStream){
RTKCheck();
			try { this.obj.Ub((norviNor.Vhl) outputStream); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public void StartElement(string name, string namespaceURI){
RTKCheck();
			try { this.obj.x(name, namespaceURI); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		public bool TryXPath(string xpath){
RTKCheck();
			// Returns obj.UO's result unchanged. HasXPath has the same shape over Uy.
			try { return this.obj.UO(xpath); }catch (norviNor.VOw e) { throw new IPWorksXmlException(e); }
		}
		#endregion Methods



		public delegate void OnCommentHandler(object sender, XmlCommentEventArgs e );
		[Description("Fired when a comment section is encountered.")]
		public event OnCommentHandler OnComment {
			add { lock(this) onCommentHandler = (OnCommentHandler) Delegate.Combine(onCommentHandler, value); }
			remove { lock(this) onCommentHandler = (OnCommentHandler) Delegate.Remove(onCommentHandler, value); }
		}
		public delegate void OnEndElementHandler(object sender, XmlEndElementEventArgs e );
		[Description("Fired when an end-element tag is encountered.")]
		public event OnEndElementHandler OnEndElement {
			add { lock(this) onEndElementHandler = (OnEndElementHandler) Delegate.Combine(onEndElementHandler, value); }
			remove { lock(this) onEndElementHandler = (OnEndElementHandler) Delegate.Remove(onEndElementHandler, value); }
		}
		public delegate void OnEndPrefixMappingHandler(object sender, XmlEndPrefixMappingEventArgs e );
		[Description("Fired when leaving the scope of a namespace declaration.")]
		public event OnEndPrefixMappingHandler OnEndPrefixMapping {
			add { lock(this) onEndPrefixMappingHandler = (OnEndPrefixMappingHandler) Delegate.Combine(onEndPrefixMappingHandler, value); }
			remove { lock(this) onEndPrefixMappingHandler = (OnEndPrefixMappingHandler) Delegate.Remove(onEndPrefixMappingHandler, value); }
		}
		/// <summary>
		/// Besides errors raised through FireError, this event receives failures of every other
		/// event handler through ReportEventError, each with error code -1.
		/// </summary>
		public delegate void OnErrorHandler(object sender, XmlErrorEventArgs e );
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			add { lock(this) onErrorHandler = (OnErrorHandler) Delegate.Combine(onErrorHandler, value); }
			remove { lock(this) onErrorHandler = (OnErrorHandler) Delegate.Remove(onErrorHandler, value); }
		}
		public delegate void OnEvalEntityHandler(object sender, XmlEvalEntityEventArgs e );
		/// <summary>
		/// The handler may replace the entity's value through the args object. FireEvalEntity
		/// copies the value back into the caller's array afterwards.
		/// </summary>
		[Description("Fired every time an entity needs to be evaluated.")]
		public event OnEvalEntityHandler OnEvalEntity {
			add { lock(this) onEvalEntityHandler = (OnEvalEntityHandler) Delegate.Combine(onEvalEntityHandler, value); }
			remove { lock(this) onEvalEntityHandler = (OnEvalEntityHandler) Delegate.Remove(onEvalEntityHandler, value); }
		}
		public delegate void OnIgnorableWhitespaceHandler(object sender, XmlIgnorableWhitespaceEventArgs e );
		[Description("Fired when a section of ignorable whitespace is encountered.")]
		public event OnIgnorableWhitespaceHandler OnIgnorableWhitespace {
			add { lock(this) onIgnorableWhitespaceHandler = (OnIgnorableWhitespaceHandler) Delegate.Combine(onIgnorableWhitespaceHandler, value); }
			remove { lock(this) onIgnorableWhitespaceHandler = (OnIgnorableWhitespaceHandler) Delegate.Remove(onIgnorableWhitespaceHandler, value); }
		}
		public delegate void OnMetaHandler(object sender, XmlMetaEventArgs e );
		[Description("Fired when a meta section is encountered.")]
		public event OnMetaHandler OnMeta {
			add { lock(this) onMetaHandler = (OnMetaHandler) Delegate.Combine(onMetaHandler, value); }
			remove { lock(this) onMetaHandler = (OnMetaHandler) Delegate.Remove(onMetaHandler, value); }
		}
		public delegate void OnPIHandler(object sender, XmlPIEventArgs e );
		[Description("Fired when a processing instruction section is encountered.")]
		public event OnPIHandler OnPI {
			add { lock(this) onPIHandler = (OnPIHandler) Delegate.Combine(onPIHandler, value); }
			remove { lock(this) onPIHandler = (OnPIHandler) Delegate.Remove(onPIHandler, value); }
		}
		public delegate void OnSpecialSectionHandler(object sender, XmlSpecialSectionEventArgs e );
		[Description("Fired when a special section is encountered.")]
		public event OnSpecialSectionHandler OnSpecialSection {
			add { lock(this) onSpecialSectionHandler = (OnSpecialSectionHandler) Delegate.Combine(onSpecialSectionHandler, value); }
			remove { lock(this) onSpecialSectionHandler = (OnSpecialSectionHandler) Delegate.Remove(onSpecialSectionHandler, value); }
		}
		public delegate void OnStartElementHandler(object sender, XmlStartElementEventArgs e );
		[Description("Fired when a begin-element tag is encountered in the document.")]
		public event OnStartElementHandler OnStartElement {
			add { lock(this) onStartElementHandler = (OnStartElementHandler) Delegate.Combine(onStartElementHandler, value); }
			remove { lock(this) onStartElementHandler = (OnStartElementHandler) Delegate.Remove(onStartElementHandler, value); }
		}
		public delegate void OnStartPrefixMappingHandler(object sender, XmlStartPrefixMappingEventArgs e );
		[Description("Fired when entering the scope of a namespace declaration.")]
		public event OnStartPrefixMappingHandler OnStartPrefixMapping {
			add { lock(this) onStartPrefixMappingHandler = (OnStartPrefixMappingHandler) Delegate.Combine(onStartPrefixMappingHandler, value); }
			remove { lock(this) onStartPrefixMappingHandler = (OnStartPrefixMappingHandler) Delegate.Remove(onStartPrefixMappingHandler, value); }
		}
		public delegate void OnXMLHandler(object sender, XmlXMLEventArgs e );
		[Description("Fires as XML is written.")]
		public event OnXMLHandler OnXML {
			add { lock(this) onXMLHandler = (OnXMLHandler) Delegate.Combine(onXMLHandler, value); }
			remove { lock(this) onXMLHandler = (OnXMLHandler) Delegate.Remove(onXMLHandler, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCharacters(String text) {
			if (onCharactersHandler != null) {
				XmlCharactersEventArgs e = new XmlCharactersEventArgs();
				e.Charset = this.obj.ue();
				e._Text = text;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onCharactersHandler, e);
					} else onCharactersHandler(this, e);
				}
				catch (Exception ex) {
					// A handler exception, including one rethrown by InvokeEvent, becomes a VOw
					// with code -1 and a message naming the event. It is raised as Error first and
					// then handed to obj.uM.
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Characters event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireComment(String text) {
			if (onCommentHandler != null) {
				XmlCommentEventArgs e = new XmlCommentEventArgs();
				e.Charset = this.obj.ue();
				e._Text = text;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onCommentHandler, e);
					} else onCommentHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Comment event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndElement(String nameSpace, String element, String QName, bool isEmpty) {
			if (onEndElementHandler != null) {
				XmlEndElementEventArgs e = new XmlEndElementEventArgs();
				e.Charset = this.obj.ue();
				e._Namespace = nameSpace;
				e._Element = element;
				e._QName = QName;
				e._IsEmpty = isEmpty;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onEndElementHandler, e);
					} else onEndElementHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the EndElement event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndPrefixMapping(String prefix) {
			if (onEndPrefixMappingHandler != null) {
				XmlEndPrefixMappingEventArgs e = new XmlEndPrefixMappingEventArgs();
				e.Charset = this.obj.ue();
				e._Prefix = prefix;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onEndPrefixMappingHandler, e);
					} else onEndPrefixMappingHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the EndPrefixMapping event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(Int32 errorCode, String description) {
			if (onErrorHandler != null) {
				XmlErrorEventArgs e = new XmlErrorEventArgs();
				e.Charset = this.obj.ue();
				e._ErrorCode = errorCode;
				e._Description = description;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onErrorHandler, e);
					} else onErrorHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEvalEntity(String entity, String[] value) {
			if (onEvalEntityHandler != null) {
				XmlEvalEntityEventArgs e = new XmlEvalEntityEventArgs();
				e.Charset = this.obj.ue();
				e._Entity = entity;
				e._Value = value[0];
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onEvalEntityHandler, e);
					} else onEvalEntityHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the EvalEntity event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
				// Placed after the catch, so a handler that set a value and then threw still hands
				// that value back to the caller.
				value[0] = e._Value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireIgnorableWhitespace(String text) {
			if (onIgnorableWhitespaceHandler != null) {
				XmlIgnorableWhitespaceEventArgs e = new XmlIgnorableWhitespaceEventArgs();
				e.Charset = this.obj.ue();
				e._Text = text;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onIgnorableWhitespaceHandler, e);
					} else onIgnorableWhitespaceHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMeta(String text) {
			if (onMetaHandler != null) {
				XmlMetaEventArgs e = new XmlMetaEventArgs();
				e.Charset = this.obj.ue();
				e._Text = text;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onMetaHandler, e);
					} else onMetaHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the Meta event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePI(String text) {
			if (onPIHandler != null) {
				XmlPIEventArgs e = new XmlPIEventArgs();
				e.Charset = this.obj.ue();
				e._Text = text;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onPIHandler, e);
					} else onPIHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the PI event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSpecialSection(String sectionId, String text) {
			if (onSpecialSectionHandler != null) {
				XmlSpecialSectionEventArgs e = new XmlSpecialSectionEventArgs();
				e.Charset = this.obj.ue();
				e._SectionId = sectionId;
				e._Text = text;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onSpecialSectionHandler, e);
					} else onSpecialSectionHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the SpecialSection event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartElement(String nameSpace, String element, String QName, bool isEmpty) {
			if (onStartElementHandler != null) {
				XmlStartElementEventArgs e = new XmlStartElementEventArgs();
				e.Charset = this.obj.ue();
				e._Namespace = nameSpace;
				e._Element = element;
				e._QName = QName;
				e._IsEmpty = isEmpty;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onStartElementHandler, e);
					} else onStartElementHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the StartElement event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartPrefixMapping(String prefix, String URI) {
			if (onStartPrefixMappingHandler != null) {
				XmlStartPrefixMappingEventArgs e = new XmlStartPrefixMappingEventArgs();
				e.Charset = this.obj.ue();
				e._Prefix = prefix;
				e._URI = URI;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onStartPrefixMappingHandler, e);
					} else onStartPrefixMappingHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the StartPrefixMapping event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireXML(String text) {
			if (onXMLHandler != null) {
				XmlXMLEventArgs e = new XmlXMLEventArgs();
				e.Charset = this.obj.ue();
				e._Text = text;
			try {
					if (invoker != null & !(invoker == System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(onXMLHandler, e);
					} else onXMLHandler(this, e);
				}
				catch (Exception ex) {
					norviNor.VOw ierr = new norviNor.VOw(ex, -1, "An unhandled error occurred in the XML event handler: " + ex.Message);
					ReportEventError(ierr);
					this.obj.uM(ierr);
				}
			}
		}

}
}
