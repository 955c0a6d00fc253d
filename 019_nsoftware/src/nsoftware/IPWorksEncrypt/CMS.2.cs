/*
 * Wraps an engine object that holds all the encryption state and exposes that state as
 * designer-visible properties, with Encrypt and Decrypt running the engine over it. The
 * constructor builds the engine around this component and a shared lock object, seeds empty
 * defaults, then settles licensing from a supplied runtime key or through LicenseManager and the
 * provider named in the class attributes. FireError and FireProgress raise the public events
 * either directly or through the InvokeThrough context, and a handler's failure is handed back to
 * the engine instead of escaping. Engine failures reach callers as IPWorksEncryptException tagged
 * "CMS".
 */
using System;
using System.ComponentModel;
using System.Threading;

using nsoftware.IPWorksEncrypt;
using XmlEncryption;

namespace nsoftware.IPWorksEncrypt {
	[DefaultEvent("OnProgress")]
	[LicenseProvider(typeof(CMSExtraValues))]
	public class CMS : System.ComponentModel.Component, XmlEncryption.ITransferEvents {
	
		/// <summary>
		/// The license is released before the engine, and nulling it makes a repeated call skip it.
		/// </summary>
		private void MyDispose() {
			if (license != null){
				license.Dispose();
				license = null;
			}
			if (obj!=null)
				obj.Dispose();
		}
		
		/// <summary>
		/// The try/finally makes base.Dispose run even when releasing the license or the engine
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try{
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		
		/// <summary>
		/// The algorithm, certificate, data, key and password properties read and write through
		/// this engine, so the component keeps no copy of those values.
		/// </summary>
		private XmlEncryption.Wce obj;
		/// <summary>
		/// Lock object shared with the engine at construction; InvokeEvent holds it while it waits
		/// for a posted handler.
		/// </summary>
		private object syncObj;

		#region HttpContext Helpers

		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		/// <summary>
		/// Any exception during the lookup becomes null, and null sends the constructor to its
		/// plain LicenseManager.Validate branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch 	{
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		#endregion
		
		/// <summary>
		/// Runtime key, set by the constructor argument or the RuntimeLicense setter, or filled
		/// lazily by the RuntimeLicense getter; RTKCheck, LicenseInfo and the FIPS config path read
		/// it.
		/// </summary>
		private string runtimeKey;
		
		public CMS() : this(null, null) {}
		
		public CMS(string rtk) : this(null, rtk) {}
		
		public CMS(IContainer container) : this(container, null) {}

		/// <summary>
		/// Becomes true once RTKCheck completes, so later operations skip license validation for
		/// the life of the instance.
		/// </summary>
		private bool rtk_pass = false;
		
		/// <summary>
		/// The component joins the container first, so a designer tracks it even when later steps
		/// fail. An EngineException while building or seeding the engine is swallowed, and
		/// licensing runs regardless.
		/// </summary>
		public CMS(IContainer container, string rtk) {
			if (container != null)
				container.Add(this);

			try{
				syncObj  = new Object();
				obj = new XmlEncryption.Wce(this, syncObj);
				// E, P, k and m are the same calls the Algorithm, DataToEncrypt, KeyB and
				// KeyPassword setters make, so the instance starts with algorithm code 3 and an
				// empty data, key and password.
				obj.p("IPWorksEncrypt");
				obj.xz(global::XmlEncryption.NodeIdProvider.p);
				obj.E(3);
				obj.P("");
				obj.k(new byte[0]);
				obj.m("");
			}
			catch (XmlEncryption.EngineException) { }
			
			// There are three licensing paths. A supplied key is stored and checked at once.
			// Otherwise, at runtime with a non-null GetHttpContext result, validation runs under a
			// temporary license context. Otherwise LicenseManager.Validate runs and its result is
			// kept in license, and a null license from the provider makes Validate throw
			// LicenseException out of the constructor.
			if (rtk != null) {
				this.runtimeKey = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking the LicenseManager type serializes the context swap across threads.
				// Every exception from validation is swallowed and the returned license is
				// discarded, so license stays null on this path.
				lock(typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new XmlEncryption.Exp();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof (CMS), this);
					} catch {
					} finally {
						// Unlocking must come before restoring CurrentContext, because
						// LicenseManager refuses to change the context while it is locked.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			}
			else
				license = LicenseManager.Validate(typeof(CMS), this);
		}
		
		[DefaultValue("IPWorks Encrypt 2024 - www.vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutCMSTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			get { return "IPWorks Encrypt 2024 [Build 9149]"; }
			set { }
		}

		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("CMS")]
		public string RuntimeLicense {
			// A non-empty cached key is returned as is. Otherwise LicenseHelper.p supplies one,
			// which is cached, with any exception swallowed and null reported as an empty string.
			get {
				if (runtimeKey != null && runtimeKey.Length > 0)
						return runtimeKey;
				try { 
					int target = 0;
					runtimeKey = (string) XmlEncryption.LicenseHelper.p(87, typeof(CMS), ref target);
				}
				catch { }
				if(runtimeKey == null)
					return "";
				return runtimeKey;
			}
			// Null or empty input leaves the key unchanged. "-" is first stored and then cleared
			// to null, so the next get derives a key afresh.
			set {
				if(value != null && value.Length > 0) {
					runtimeKey = value;
				}
				if(value=="-")
					runtimeKey = null;
			}
		}
		
		/// <summary>
		/// rtk_pass is set only after LicenseHelper.k returns, so if that call throws, the check
		/// runs again on the next operation.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass)
			{
				XmlEncryption.LicenseHelper.k(87, typeof(CMS), runtimeKey);
				rtk_pass = true;
			}
		}
		
		/// <summary>
		/// Kept only so MyDispose can release it; it stays null when a key was supplied or the
		/// HTTP-context path ran.
		/// </summary>
		System.ComponentModel.License license;

		public event CMSErrorHandler OnError;
		
		public class CMSErrorEventArgs : EventArgs
		{
			internal string Charset = null;
			internal int _ErrorCode = 0;
			public int ErrorCode
			{
				get { return _ErrorCode;}
				}
			
			internal string _Description = null;
			public string Description
			{
				get { return _Description;}
				}
			
			public CMSErrorEventArgs() {}
		}

		/// <summary>
		/// Event arguments are built only when someone is subscribed. With InvokeThrough set and a
		/// different current context, the handler runs through InvokeEvent; otherwise it runs on
		/// the calling thread.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				CMSErrorEventArgs e = new CMSErrorEventArgs();
				e.Charset = obj.mi();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// This compares context references, so a different SynchronizationContext
					// instance still routes through InvokeEvent.
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnError, e);
					else
						OnError(this, e);
				}
				catch (Exception ex) { 	XmlEncryption.EngineException ce = new XmlEncryption.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				// The failure is wrapped with code -1 and handed to the engine through v, not
				// rethrown. Unlike FireProgress, it is not reported through OnError, which would
				// re-enter the handler that just failed.
				obj.v(ce); }
			}
		}
		
		public event CMSProgressHandler OnProgress;

		public class CMSProgressEventArgs : EventArgs
		{
			internal string Charset = null;
			internal long _BytesProcessed = 0;
			public long BytesProcessed
			{
				get { return _BytesProcessed;}
				}
			
			internal int _PercentProcessed = 0;
			public int PercentProcessed
			{
				get { return _PercentProcessed;}
				}
			
			public CMSProgressEventArgs() {}
		}

		/// <summary>
		/// Dispatch works as in FireError, but a failing Progress handler is first reported to
		/// OnError and then handed to the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long bytesProcessed, int percentProcessed) {
			if (OnProgress != null) {
				CMSProgressEventArgs e = new CMSProgressEventArgs();
				e.Charset = obj.mi();
				e._BytesProcessed = bytesProcessed;
				e._PercentProcessed = percentProcessed;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnProgress, e);
					else
						OnProgress(this, e);
				}
				catch (Exception ex) { 	
				XmlEncryption.EngineException ce = new XmlEncryption.EngineException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
				// ReportEventError calls OnError directly on this thread, bypassing InvokeThrough.
				// An exception thrown there leaves this catch block before v is reached.
				ReportEventError(ce);
				obj.v(ce); }
			}
		}
		
		private void ReportEventError(XmlEncryption.EngineException ce) {
			if (OnError != null) {
				CMSErrorEventArgs errorArgs = new CMSErrorEventArgs();
				errorArgs._ErrorCode = ce.S();
				errorArgs._Description = ce.c();
				OnError(this, errorArgs);
			}
		}

		/// <summary>
		/// Null, the default, makes every event run on the thread that fires it.
		/// </summary>
		[DefaultValue(null), Browsable(true),
		Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		
		private SynchronizationContext invoker;

		/// <summary>
		/// Holds syncObj while polling every 10 ms until the posted handler finishes. finished is
		/// set in finally, so a throwing handler still ends the wait. Its exception is kept and
		/// rethrown here. The target context must keep processing posts, or
		/// this loop never ends.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(delegate {
					try {
						// DynamicInvoke wraps handler exceptions in TargetInvocationException, so
						// the catch keeps InnerException and the handler's own exception is
						// rethrown.
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} catch (Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				}, null);
				while (!finished) {
					XmlEncryption.ThreadWaiter.a(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		#region Public Properties

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { 
			get { return obj.p(); }
			set { obj.CB(value); }
		}

		/// <summary>
		/// The getter casts the engine's integer to the enum without a range check, so a code with
		/// no matching member comes back as an unnamed enum value.
		/// </summary>
		[DefaultValue(CMSAlgorithms.cmsaAES128CBC)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The algorithm used to encrypt the message.")]
		[Category("CMS")]
		public CMSAlgorithms Algorithm {
			get {
				try {
					return (CMSAlgorithms) obj.qs();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}

			}
			set {
				try {
					obj.E(((int) value));
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
		}

		/// <summary>
		/// Each get builds a new Certificate around the engine's handle, so two reads are not
		/// reference-equal. A null handle reads as null, and setting null passes null through.
		/// </summary>
		[Description("The certificate of the message signer.")]
		[Category("CMS")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate Certificate {
			get {
				try {
					CertificateHandle hd = obj.jF();
					return (hd!=null) ? new Certificate(hd) : null;
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
			set {
				try {
					obj.xi(value!=null ? value.Unwrap() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
		}

		/// <summary>
		/// The designer writes Certificate only when one is set. This reads through the getter, so
		/// an engine failure surfaces here as well.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			return (Certificate != null);
		}

		/// <summary>
		/// The setter clones the array, so later changes to the caller's array do not reach the
		/// engine; null passes through. DataToEncrypt, DataToEncryptB and SetDataToEncryptB all
		/// write the one engine value.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CMS")]
		[Description("The DER-formatted, encrypted message (CMS EnvelopedData content info).")]
		[Browsable(false)]
		public byte[] DataToEncrypt {
			get {
				try {
					return obj.tz();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
			set {
				try {
					obj.P(value!=null ? (byte[]) value.Clone() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
		}

		/// <summary>
		/// Converts between the engine's bytes and a string with StringCodec, using the charset
		/// reported by mi.
		/// </summary>
		[Description("The DER-formatted, encrypted message (CMS EnvelopedData content info).")]
		[Category("CMS")]
		[DefaultValue("")]
		[Browsable(true)]
		public string DataToEncryptB {
			get {
				try {
					return XmlEncryption.StringCodec.k(obj.tz(), obj.mi());
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
			set {
				try {
					obj.P(XmlEncryption.StringCodec.S(value, obj.mi()));
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
		}
		/// <summary>
		/// Hands the array, offset and length to ByteArrayHelper.p and stores its result as the
		/// data.
		/// </summary>
		public void SetDataToEncryptB(byte[] value, int offset, int length) {
			try {
				obj.P(XmlEncryption.ByteArrayHelper.p(value, offset, length));
			}
			catch(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "CMS");
			}
		}

		/// <summary>
		/// Uses the same clone-on-set rule as DataToEncrypt; KeyB, Key and SetKey all write the one
		/// engine key.
		/// </summary>
		[Description("A content encryption key (CEK).")]
		[Category("CMS")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] KeyB {
			get {
				try {
					return obj.u();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
			set {
				try {
					obj.k(value!=null ? (byte[]) value.Clone() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
		}

		[Description("A content encryption key (CEK).")]
		[Category("CMS")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Key {
			get {
				try {
					return XmlEncryption.StringCodec.k(obj.u(), obj.mi());
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
			set {
				try {
					obj.k(XmlEncryption.StringCodec.S(value, obj.mi()));
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
		}
		public void SetKey(byte[] value, int offset, int length) {
			try {
				obj.k(XmlEncryption.ByteArrayHelper.p(value, offset, length));
			}
			catch(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "CMS");
			}
		}

		[Description("The user-supplied password used to generate the CEK.")]
		[Category("CMS")]
		[DefaultValue("")]
		[Browsable(true)]
		public string KeyPassword {
			get {
				try {
					return obj.kg();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
			set {
				try {
					obj.m(value);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "CMS");
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// NodeID, BuildInfo, MajorVersion, LicenseInfo and SetEditionAndPlat= are answered here
		/// without RTKCheck. A null argument fails the equality tests and throws
		/// NullReferenceException at StartsWith, before the later null test.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return XmlEncryption.NodeIdProvider.W();
			else if (configurationString == "BuildInfo") return XmlEncryption.NodeIdProvider.p;
			else if (configurationString == "MajorVersion") return "24";
			else if (configurationString == "LicenseInfo") return XmlEncryption.LicenseHelper.S(87, typeof(CMS), runtimeKey, "");
			else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				// For "SetEditionAndPlat=X", Substring(18) passes "X".
				XmlEncryption.LicenseHelper.H(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// The prefix matches after trimming and ignoring case, with '=' anywhere past index 0
			// of the untrimmed string. For example, " usefipscompliantapi=true" triggers
			// LicenseHelper.Y before the setting is forwarded.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				XmlEncryption.LicenseHelper.Y(runtimeKey);
			}
			// Every other string, including the FIPS one, reaches the engine only after RTKCheck.
			RTKCheck();
			try {
				return obj.Ci(configurationString);
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "CMS");
			}
		}

		/// <summary>
		/// Calls the parameterless P; the one-argument P is the call the data setters use.
		/// </summary>
		public void Decrypt() {
			RTKCheck();
			try {
				obj.P();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "CMS");
			}
		}

		/// <summary>
		/// RTKCheck runs before the engine call, so the first Encrypt or Decrypt also performs a
		/// deferred license check.
		/// </summary>
		public void Encrypt() {
			RTKCheck();
			try {
				obj.A();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "CMS");
			}
		}

		#endregion
	}
	
}
