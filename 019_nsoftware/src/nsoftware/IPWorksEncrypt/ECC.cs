/*
 * Wraps an engine object that receives input through InputMessage, InputMessageB, SetInputMessage,
 * InputFile or SetInputStream and runs GenerateKeys, DeriveKeys, DeriveENCKey, Sign,
 * VerifySignature and Reset. Construction builds the engine around this component and a shared
 * lock object, seeds it, then settles licensing from a supplied key or through LicenseManager and
 * ECCExtraValues. FireError and FireProgress raise events directly or through InvokeThrough and
 * hand a handler's failure to the engine. The public operations run RTKCheck first, and engine
 * failures surface as IPWorksEncryptException tagged "ECC".
 */
using System;
using System.ComponentModel;
using System.Threading;

using nsoftware.IPWorksEncrypt;
using XmlEncryption;

namespace nsoftware.IPWorksEncrypt {
	/// <summary>
	/// The fields are internal; Charset is filled from the engine by FireError and stays null in
	/// arguments from ReportEventError.
	/// </summary>
	public class ECCErrorEventArgs : EventArgs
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
		
		public ECCErrorEventArgs() {}
	}

	public class ECCProgressEventArgs : EventArgs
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
		
		public ECCProgressEventArgs() {}
	}

	[DefaultEvent("OnProgress")]
	[LicenseProvider(typeof(ECCExtraValues))]
	public class ECC : System.ComponentModel.Component, XmlEncryption.ITransferEvents {
	
		/// <summary>
		/// The license is released and nulled before the engine is disposed, so a second call skips
		/// it.
		/// </summary>
		private void MyDispose() {
			if (lob != null){
				lob.Dispose();
				lob = null;
			}
			if (obj!=null)
				obj.Dispose();
		}
		
		/// <summary>
		/// The try/finally keeps base.Dispose running even if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try{
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		
		/// <summary>
		/// The input properties read and write this engine directly; nothing is cached in the
		/// component.
		/// </summary>
		private XmlEncryption.Gb obj;
		/// <summary>
		/// Shared with the engine at construction and held by InvokeEvent while it waits on a
		/// posted handler.
		/// </summary>
		private object syncObj;

		#region HttpContext Helpers

		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		/// <summary>
		/// A lookup exception turns into null, which leads the constructor to the plain Validate
		/// branch.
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
		/// Runtime key, set by the constructor argument or the RuntimeLicense setter, or derived
		/// lazily by its getter; read by RTKCheck, LicenseInfo and the FIPS path.
		/// </summary>
		private string rtk;
		
		public ECC() : this(null, null) {}
		
		public ECC(string rtk) : this(null, rtk) {}
		
		public ECC(IContainer container) : this(container, null) {}

		private bool rtk_pass = false;
		
		/// <summary>
		/// The component joins the container before anything can fail. An EngineException during
		/// engine seeding is swallowed, so licensing always runs.
		/// </summary>
		public ECC(IContainer container, string rtk) {
			if (container != null)
				container.Add(this);

			try{
				syncObj  = new Object();
				obj = new XmlEncryption.Gb(this, syncObj);
				obj.p("IPWorksEncrypt");
				obj.xz(global::XmlEncryption.NodeIdProvider.p);
				obj.yh(64);
				obj.q(new byte[0]);
				obj.I(new byte[0]);
				obj.F("", 0);
				obj.i(new byte[0]);
				obj.f(false);
				obj.Q(1226);
			}
			catch (XmlEncryption.EngineException) { }
			
			// A supplied key is stored and checked immediately. Otherwise, at runtime with a
			// non-null GetHttpContext result, validation runs under a temporary context. Otherwise
			// Validate's license is kept in lob, and a null license from the provider makes
			// Validate throw LicenseException.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Validation exceptions are swallowed and the returned license is dropped, so lob
				// stays null on this path.
				lock(typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new XmlEncryption.Exp();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof (ECC), this);
					} catch {
					} finally {
						// UnlockContext must run first, because LicenseManager will not replace a
						// locked context.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			}
			else
				lob = LicenseManager.Validate(typeof(ECC), this);
		}
		
		[DefaultValue("IPWorks Encrypt 2024 - www.vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutECCTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			get { return "IPWorks Encrypt 2024 [Build 9149]"; }
			set { }
		}

		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("ECC")]
		public string RuntimeLicense {
			// A cached non-empty key wins; otherwise LicenseHelper.p supplies one, which is
			// cached, and null reads as "".
			get {
				if (rtk != null && rtk.Length > 0)
						return rtk;
				try { 
					int target = 0;
					rtk = (string) XmlEncryption.LicenseHelper.p(47, typeof(ECC), ref target);
				}
				catch { }
				if(rtk == null)
					return "";
				return rtk;
			}
			// Null or empty is ignored; "-" is stored and then cleared, so the next get re-derives
			// the key.
			set {
				if(value != null && value.Length > 0) {
					rtk = value;
				}
				if(value=="-")
					rtk = null;
			}
		}
		
		/// <summary>
		/// The flag is set only after LicenseHelper.k returns, so a throwing check is retried on
		/// the next call.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass)
			{
				XmlEncryption.LicenseHelper.k(47, typeof(ECC), rtk);
				rtk_pass = true;
			}
		}
		
		System.ComponentModel.License lob;

		/// <summary>
		/// The delegates are nested, so subscribers write ECC.OnErrorHandler and
		/// ECC.OnProgressHandler.
		/// </summary>
		public delegate void OnErrorHandler(object sender, ECCErrorEventArgs e);

		public delegate void OnProgressHandler(object sender, ECCProgressEventArgs e);

		public event OnErrorHandler OnError;

		/// <summary>
		/// Arguments are built only when OnError has subscribers; they are marshalled through
		/// InvokeEvent when InvokeThrough is set and differs from the current context.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				ECCErrorEventArgs e = new ECCErrorEventArgs();
				e.Charset = obj.e();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnError, e);
					else
						OnError(this, e);
				}
				catch (Exception ex) { 	XmlEncryption.EngineException ce = new XmlEncryption.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				// The wrapped exception, with code -1, goes to the engine through v instead of
				// being rethrown or fed back into OnError.
				obj.v(ce); }
			}
		}
		
		public event OnProgressHandler OnProgress;

		/// <summary>
		/// Dispatches like FireError; a failing Progress handler is reported to OnError first and
		/// then passed to v.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long bytesProcessed, int percentProcessed) {
			if (OnProgress != null) {
				ECCProgressEventArgs e = new ECCProgressEventArgs();
				e.Charset = obj.e();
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
				// This OnError call bypasses InvokeThrough, and an exception from it escapes
				// before v is reached.
				ReportEventError(ce);
				obj.v(ce); }
			}
		}
		
		private void ReportEventError(XmlEncryption.EngineException ce) {
			if (OnError != null) {
				ECCErrorEventArgs errorArgs = new ECCErrorEventArgs();
				errorArgs._ErrorCode = ce.S();
				errorArgs._Description = ce.c();
				OnError(this, errorArgs);
			}
		}

		[DefaultValue(null), Browsable(true),
		Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		
		private SynchronizationContext invoker;

		/// <summary>
		/// Holds syncObj and polls every 10 ms until the posted handler sets finished, then
		/// rethrows the handler's exception here; a context that never runs posted work stalls this
		/// loop forever.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(delegate {
					try {
						// Keeping InnerException unwraps the TargetInvocationException that
						// DynamicInvoke adds.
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
		/// The getter calls the parameterless v, while the one-argument v receives handler
		/// failures. The setter clones, so later edits to the caller's array do not reach the
		/// engine.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("ECC")]
		[Description("The input message or data to process. InputMessage or InputFile needs to be set, but not both.")]
		[Browsable(false)]
		public byte[] InputMessageB {
			get {
				try {
					return obj.v();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "ECC");
				}
			}
			set {
				try {
					obj.I(value!=null ? (byte[]) value.Clone() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "ECC");
				}
			}
		}

		/// <summary>
		/// Converts with StringCodec using the charset from e; InputMessageB and SetInputMessage
		/// write the same value.
		/// </summary>
		[Description("The input message or data to process. InputMessage or InputFile needs to be set, but not both.")]
		[Category("ECC")]
		[DefaultValue("")]
		[Browsable(true)]
		public string InputMessage {
			get {
				try {
					return XmlEncryption.StringCodec.k(obj.v(), obj.e());
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "ECC");
				}
			}
			set {
				try {
					obj.I(XmlEncryption.StringCodec.S(value, obj.e()));
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "ECC");
				}
			}
		}
		/// <summary>
		/// Hands the array, offset and length to ByteArrayHelper.p and stores the result as the
		/// message.
		/// </summary>
		public void SetInputMessage(byte[] value, int offset, int length) {
			try {
				obj.I(XmlEncryption.ByteArrayHelper.p(value, offset, length));
			}
			catch(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "ECC");
			}
		}

		/// <summary>
		/// The path is passed unchanged, together with the constant 6.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The file with data to process. InputMessage or InputFile needs to be set, but not both.")]
		[Category("ECC")]
		public string InputFile {
			get {
				try {
					return obj.n();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "ECC");
				}
			}
			set {
				try {
					obj.F(value, 6);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "ECC");
				}
			}
		}


		#endregion

		#region Public Methods

		/// <summary>
		/// NodeID, BuildInfo, MajorVersion, LicenseInfo and SetEditionAndPlat= are answered locally
		/// without RTKCheck. A null argument throws NullReferenceException at StartsWith.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return XmlEncryption.NodeIdProvider.W();
			else if (configurationString == "BuildInfo") return XmlEncryption.NodeIdProvider.p;
			else if (configurationString == "MajorVersion") return "24";
			else if (configurationString == "LicenseInfo") return XmlEncryption.LicenseHelper.S(47, typeof(ECC), rtk, "");
			else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				XmlEncryption.LicenseHelper.H(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// A case-insensitive, trimmed prefix match with '=' past index 0, e.g.
			// "UseFIPSCompliantAPI=true", calls LicenseHelper.Y before the string is forwarded
			// after RTKCheck.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				XmlEncryption.LicenseHelper.Y(rtk);
			}
			RTKCheck();
			try {
				return obj.Ci(configurationString);
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "ECC");
			}
		}

		/// <summary>
		/// Each operation calls RTKCheck before its engine call, so the first one on an instance
		/// may also validate its license.
		/// </summary>
		public void DeriveENCKey() {
			RTKCheck();
			try {
				obj.S();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "ECC");
			}
		}
		public void DeriveKeys() {
			RTKCheck();
			try {
				obj.F();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "ECC");
			}
		}
		public void GenerateKeys() {
			RTKCheck();
			try {
				obj.N();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "ECC");
			}
		}
		public void Reset() {
			RTKCheck();
			try {
				obj.T();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "ECC");
			}
		}

		/// <summary>
		/// The stream is handed to the engine as is, without an adapter.
		/// </summary>
		public void SetInputStream(System.IO.Stream inputStream) {
			RTKCheck();
			try {
				obj.BK(inputStream);
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "ECC");
			}
		}
		public void Sign() {
			RTKCheck();
			try {
				obj.G();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "ECC");
			}
		}
		/// <summary>
		/// Calls the parameterless Q, whose boolean is returned unchanged; the constructor's
		/// Q(1226) is the one-argument form.
		/// </summary>
		public bool VerifySignature() {
			RTKCheck();
			try {
				return obj.Q();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "ECC");
			}
		}

		#endregion
	}
	
}
