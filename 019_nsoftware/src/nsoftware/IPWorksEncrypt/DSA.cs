/*
 * Wraps an engine object that holds key, certificate, input and hash state, exposing that state as
 * designer properties and forwarding CreateKey, Sign, VerifySignature, Reset and SetInputStream to
 * it. Construction creates the engine around this component and a shared lock object, seeds the
 * hash algorithm, empty hash, signature and input values, and hex off. It then settles licensing
 * from a supplied key or through LicenseManager and DSAExtraValues. FireError and FireProgress
 * raise events directly or through the InvokeThrough context and hand a handler's failure to the
 * engine. Engine failures surface as IPWorksEncryptException tagged "DSA", and the public
 * operations run RTKCheck first.
 */
using System;
using System.ComponentModel;
using System.Threading;

using nsoftware.IPWorksEncrypt;
using XmlEncryption;
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.IPWorksEncrypt {
	/// <summary>
	/// The fields are internal, so only this assembly fills them; Charset comes from the engine in
	/// FireError but stays null when ReportEventError builds the arguments.
	/// </summary>
	public class DSAErrorEventArgs : EventArgs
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
		
		public DSAErrorEventArgs() {}
	}

	/// <summary>
	/// FireProgress copies its own two parameters into these fields unchanged.
	/// </summary>
	public class DSAProgressEventArgs : EventArgs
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
		
		public DSAProgressEventArgs() {}
	}

	[DefaultEvent("OnProgress")]
	[LicenseProvider(typeof(DSAExtraValues))]
	public class DSA : System.ComponentModel.Component, XmlEncryption.ITransferEvents {
	
		/// <summary>
		/// The license is released and nulled first, so a repeated call skips it; the engine is
		/// disposed after it.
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
		/// The try/finally lets base.Dispose run even if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try{
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		
		/// <summary>
		/// Every property except About, RuntimeLicense and InvokeThrough reads and writes through
		/// this engine on each access rather than caching values here.
		/// </summary>
		private XmlEncryption.ComponentCore obj;
		/// <summary>
		/// Shared with the engine at construction, and held by InvokeEvent while it polls for a
		/// posted handler to finish.
		/// </summary>
		private object syncObj;

		#region HttpContext Helpers

		/// <summary>
		/// Token passed to LockContext and UnlockContext, so only this class can unlock the
		/// temporary context it installs.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		/// <summary>
		/// A lookup exception becomes null, and null sends the constructor to the plain Validate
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
		/// Runtime key, filled by the constructor argument, by the RuntimeLicense setter, or lazily
		/// by its getter; RTKCheck, LicenseInfo and the FIPS config path read it.
		/// </summary>
		private string rtk;
		
		public DSA() : this(null, null) {}
		
		public DSA(string rtk) : this(null, rtk) {}
		
		public DSA(IContainer container) : this(container, null) {}

		/// <summary>
		/// Set once RTKCheck completes, so validation happens at most once per instance.
		/// </summary>
		private bool rtk_pass = false;
		
		/// <summary>
		/// Joining the container first lets a designer track the component even when later steps
		/// fail. An EngineException while seeding the engine is swallowed, so licensing still runs.
		/// </summary>
		public DSA(IContainer container, string rtk) {
			if (container != null)
				container.Add(this);

			try{
				syncObj  = new Object();
				obj = new XmlEncryption.ComponentCore(this, syncObj);
				obj.p("IPWorksEncrypt");
				obj.xz("9149");
				// Seeds hash algorithm code 2, an empty signature, hash value, input file and
				// input message, and hex off, using the same setters the properties call.
				obj.SetHashAlgorithm(2);
				obj.SetHashSignature(new byte[0]);
				obj.SetHashValue(new byte[0]);
				obj.SetInputFile("");
				obj.SetInputMessage(new byte[0]);
				obj.SetUseHex(false);
			}
			catch (XmlEncryption.EngineException) { }
			
			// A supplied key is stored and checked at once. Otherwise, at runtime with a non-null
			// GetHttpContext result, validation runs under a temporary RuntimeLicenseContext.
			// Failing both, LicenseManager.Validate runs and its license is kept in lob; a null
			// license from the provider makes Validate throw LicenseException out of the
			// constructor.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// The lock on the LicenseManager type serializes the context swap. Every
				// validation exception is swallowed and the returned license is discarded, so lob
				// stays null on this path.
				lock(typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new XmlEncryption.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof (DSA), this);
					} catch {
					} finally {
						// UnlockContext must precede restoring CurrentContext, because
						// LicenseManager will not change a locked context.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			}
			else
				lob = LicenseManager.Validate(typeof(DSA), this);
		}
		
		/// <summary>
		/// The setter discards its value, so designer serialization can write About back
		/// harmlessly.
		/// </summary>
		[DefaultValue("IPWorks Encrypt 2024 - www.vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutDsaTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			get { return "IPWorks Encrypt 2024 [Build 9149]"; }
			set { }
		}

		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("DSA")]
		public string RuntimeLicense {
			// A cached non-empty key is returned as is. Otherwise LicenseHelper.p supplies one,
			// which is cached; exceptions are swallowed and null reads as "".
			get {
				if (rtk != null && rtk.Length > 0)
						return rtk;
				try { 
					int target = 0;
					rtk = (string) XmlEncryption.LicenseHelper.p(41, typeof(DSA), ref target);
				}
				catch { }
				if(rtk == null)
					return "";
				return rtk;
			}
			// Null or empty leaves the key alone. "-" is stored and then cleared to null, so the
			// next get derives the key again.
			set {
				if(value != null && value.Length > 0) {
					rtk = value;
				}
				if(value=="-")
					rtk = null;
			}
		}
		
		/// <summary>
		/// rtk_pass is set only after LicenseHelper.k returns, so a throwing check is retried on
		/// the next operation.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass)
			{
				XmlEncryption.LicenseHelper.k(41, typeof(DSA), rtk);
				rtk_pass = true;
			}
		}
		
		/// <summary>
		/// Held only for MyDispose; null when a key was supplied or the HTTP-context path ran.
		/// </summary>
		System.ComponentModel.License lob;

		/// <summary>
		/// These delegates are nested in DSA, so subscribers refer to them as DSA.OnErrorHandler
		/// and DSA.OnProgressHandler.
		/// </summary>
		public delegate void OnErrorHandler(object sender, DSAErrorEventArgs e);

		public delegate void OnProgressHandler(object sender, DSAProgressEventArgs e);

		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Arguments are built only when OnError has subscribers. With InvokeThrough set and a
		/// different current context, the handler runs through InvokeEvent and blocks until it
		/// finishes; otherwise it runs on the firing thread.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				DSAErrorEventArgs e = new DSAErrorEventArgs();
				e.Charset = obj.S();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current)
						InvokeEvent(OnError, e);
					else
						OnError(this, e);
				}
				catch (Exception ex) { 	XmlEncryption.EngineException ce = new XmlEncryption.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				// The handler's exception is wrapped with code -1 and stored in the engine rather
				// than rethrown. It is not routed back into OnError, which would re-enter the
				// handler that failed.
				obj.SetHandlerError(ce); }
			}
		}
		
		[Description("Fired as progress is made.")]
		public event OnProgressHandler OnProgress;

		/// <summary>
		/// Dispatches like FireError; a failing Progress handler is reported to OnError first and
		/// then stored in the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long bytesProcessed, int percentProcessed) {
			if (OnProgress != null) {
				DSAProgressEventArgs e = new DSAProgressEventArgs();
				e.Charset = obj.S();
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
				// OnError is called directly here, not through InvokeThrough, and an exception it
				// throws escapes this catch before SetHandlerError runs.
				ReportEventError(ce);
				obj.SetHandlerError(ce); }
			}
		}
		
		/// <summary>
		/// Takes the error code and message from the wrapped exception through its S and c calls;
		/// Charset is left null.
		/// </summary>
		private void ReportEventError(XmlEncryption.EngineException ce) {
			if (OnError != null) {
				DSAErrorEventArgs errorArgs = new DSAErrorEventArgs();
				errorArgs._ErrorCode = ce.S();
				errorArgs._Description = ce.c();
				OnError(this, errorArgs);
			}
		}

		/// <summary>
		/// Null, the default, runs every handler on the thread that fires it.
		/// </summary>
		[DefaultValue(null), Browsable(true),
		Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		
		private SynchronizationContext invoker;

		/// <summary>
		/// Holds syncObj while polling every 10 ms through ThreadWaiter.a until the posted handler
		/// sets finished in its finally block. The handler's exception is then rethrown on this
		/// thread. If the target context never runs posted work, the loop never ends.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(delegate {
					try {
						// DynamicInvoke wraps handler exceptions in TargetInvocationException;
						// keeping InnerException rethrows the handler's own exception.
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
			// The cast to CharsetProvider selects which p the getter calls; the setter needs no
			// cast.
			get { return ((XmlEncryption.CharsetProvider)obj).p(); }
			set { obj.CB(value); }
		}

		/// <summary>
		/// Each get wraps the engine's handle in a new Certificate, so two reads are not
		/// reference-equal. A null handle reads as null, and assigning null passes null to the
		/// engine.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("DSA")]
		[Description("The certificate used for signing.")]
		public Certificate Certificate {
			get {
				try {
					CertificateHandle hd = obj.GetCertificate();
					return (hd!=null) ? new Certificate(hd) : null;
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetCertificate(value!=null ? value.Unwrap() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}

		/// <summary>
		/// The designer writes Certificate only when one is set. This goes through the getter, so
		/// engine failures surface here too.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			return (Certificate != null);
		}

		[DefaultValue(DSAHashAlgorithms.dhaSHA256)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The hash algorithm used for hash computation.")]
		[Category("DSA")]
		public DSAHashAlgorithms HashAlgorithm {
			// The engine's integer is cast to the enum unchecked, so a code without a member comes
			// back as an unnamed enum value.
			get {
				try {
					return (DSAHashAlgorithms) obj.GetHashAlgorithm();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}

			}
			set {
				try {
					obj.SetHashAlgorithm(((int) value));
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}

		/// <summary>
		/// The setter clones the array, so later edits to the caller's array do not reach the
		/// engine; null passes through.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The hash signature.")]
		[Category("DSA")]
		[Browsable(false)]
		public byte[] HashSignatureB {
			get {
				try {
					return obj.GetHashSignature();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetHashSignature(value!=null ? (byte[]) value.Clone() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}

		/// <summary>
		/// HashSignature, HashSignatureB and SetHashSignature all write one engine value. The
		/// string form is converted with StringCodec using the charset from S.
		/// </summary>
		[Description("The hash signature.")]
		[Category("DSA")]
		[DefaultValue("")]
		[Browsable(true)]
		public string HashSignature {
			get {
				try {
					return XmlEncryption.StringCodec.k(obj.GetHashSignature(), obj.S());
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetHashSignature(XmlEncryption.StringCodec.S(value, obj.S()));
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}
		/// <summary>
		/// Hands the array, offset and length to ByteArrayHelper.p and stores the result as the
		/// signature.
		/// </summary>
		public void SetHashSignature(byte[] value, int offset, int length) {
			try {
				obj.SetHashSignature(XmlEncryption.ByteArrayHelper.p(value, offset, length));
			}
			catch(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "DSA");
			}
		}

		/// <summary>
		/// Uses the same clone-on-set rule as HashSignatureB; HashValue and SetHashValue write this
		/// same engine value.
		/// </summary>
		[Description("The hash value of the data.")]
		[Category("DSA")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] HashValueB {
			get {
				try {
					return obj.GetHashValue();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetHashValue(value!=null ? (byte[]) value.Clone() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}

		/// <summary>
		/// Converted through StringCodec with the engine charset from S, like HashSignature.
		/// </summary>
		[Description("The hash value of the data.")]
		[Category("DSA")]
		[DefaultValue("")]
		[Browsable(true)]
		public string HashValue {
			get {
				try {
					return XmlEncryption.StringCodec.k(obj.GetHashValue(), obj.S());
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetHashValue(XmlEncryption.StringCodec.S(value, obj.S()));
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}
		public void SetHashValue(byte[] value, int offset, int length) {
			try {
				obj.SetHashValue(XmlEncryption.ByteArrayHelper.p(value, offset, length));
			}
			catch(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "DSA");
			}
		}

		/// <summary>
		/// The path string is passed to the engine unchanged, with no conversion.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("The file to process.")]
		[Category("DSA")]
		public string InputFile {
			get {
				try {
					return obj.GetInputFile();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetInputFile(value);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}

		/// <summary>
		/// The setter clones so the caller can reuse its buffer; InputMessage and SetInputMessage
		/// write this same value.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("DSA")]
		[Description("The message to process.")]
		[Browsable(false)]
		public byte[] InputMessageB {
			get {
				try {
					return obj.GetInputMessage();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetInputMessage(value!=null ? (byte[]) value.Clone() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}

		/// <summary>
		/// Bytes and text are converted with StringCodec using the charset from S.
		/// </summary>
		[DefaultValue("")]
		[Category("DSA")]
		[Description("The message to process.")]
		[Browsable(true)]
		public string InputMessage {
			get {
				try {
					return XmlEncryption.StringCodec.k(obj.GetInputMessage(), obj.S());
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetInputMessage(XmlEncryption.StringCodec.S(value, obj.S()));
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}
		/// <summary>
		/// Hands the array, offset and length to ByteArrayHelper.p and stores the result as the
		/// message.
		/// </summary>
		public void SetInputMessage(byte[] value, int offset, int length) {
			try {
				obj.SetInputMessage(XmlEncryption.ByteArrayHelper.p(value, offset, length));
			}
			catch(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "DSA");
			}
		}

		/// <summary>
		/// Wraps the engine's NativeDsaKey in a new DSAKey on each get; a null handle reads as
		/// null, and setting null passes null.
		/// </summary>
		[Browsable(true)]
		[Description("The DSA key.")]
		[Category("DSA")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DSAKey Key {
			get {
				try {
					NativeDsaKey hd = obj.GetKey();
					return (hd!=null) ? new DSAKey(hd) : null;
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetKey(value!=null ? value.Unwrap() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}

		/// <summary>
		/// Lets the designer write Key only when a key is present.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKey() {
			return (Key != null);
		}

		/// <summary>
		/// Uses the same handle wrapping as Certificate, but for the certificate used to check a
		/// signature rather than the signing one.
		/// </summary>
		[Browsable(true)]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("DSA")]
		[Description("The certificate used for signature verification.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SignerCert {
			get {
				try {
					CertificateHandle hd = obj.GetSignerCert();
					return (hd!=null) ? new Certificate(hd) : null;
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetSignerCert(value!=null ? value.Unwrap() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerCert() {
			return (SignerCert != null);
		}

		/// <summary>
		/// Wraps the engine's verifying key in a new DSAKey on each get; null in, null out.
		/// </summary>
		[Browsable(true)]
		[Description("The public key used to verify the signature.")]
		[Category("DSA")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DSAKey SignerKey {
			get {
				try {
					NativeDsaKey hd = obj.GetSignerKey();
					return (hd!=null) ? new DSAKey(hd) : null;
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetSignerKey(value!=null ? value.Unwrap() : null);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerKey() {
			return (SignerKey != null);
		}

		/// <summary>
		/// The flag passes straight to the engine with no conversion.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Whether HashValue and HashSignature are hex encoded.")]
		[Category("DSA")]
		public bool UseHex {
			get {
				try {
					return obj.GetUseHex();
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
			set {
				try {
					obj.SetUseHex(value);
				}
				catch(XmlEncryption.EngineException isc2) {	
					throw new IPWorksEncryptException(isc2, "DSA");
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// NodeID, BuildInfo, MajorVersion, LicenseInfo and SetEditionAndPlat= are answered here
		/// without RTKCheck. A null argument misses the equality tests and throws
		/// NullReferenceException at StartsWith, before the later null check.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return XmlEncryption.NodeIdProvider.W();
			else if (configurationString == "BuildInfo") return "24.0.9149";
			else if (configurationString == "MajorVersion") return "24";
			else if (configurationString == "LicenseInfo") return XmlEncryption.LicenseHelper.S(41, typeof(DSA), rtk, "");
			else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				// For "SetEditionAndPlat=X", Substring(18) passes "X".
				XmlEncryption.LicenseHelper.H(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// The match ignores case and surrounding spaces and needs '=' past index 0; for
			// example " UseFIPSCompliantAPI=true" calls LicenseHelper.Y before being forwarded.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				XmlEncryption.LicenseHelper.Y(rtk);
			}
			// All remaining strings, the FIPS one included, reach the engine only after RTKCheck.
			RTKCheck();
			try {
				return obj.DoConfig(configurationString);
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "DSA");
			}
		}

		/// <summary>
		/// RTKCheck precedes the engine call, so the first operation on a new instance may also
		/// validate its license.
		/// </summary>
		public void CreateKey() {
			RTKCheck();
			try {
				obj.CreateKey();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "DSA");
			}
		}
		/// <summary>
		/// Reset also goes through RTKCheck before touching the engine.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "DSA");
			}
		}

		/// <summary>
		/// Only EngineException is rewrapped. Anything else from the engine propagates unchanged.
		/// </summary>
		public void SetInputStream(System.IO.Stream inputStream) {
			RTKCheck();
			try {
				// A null stream is passed as null; otherwise each call wraps the stream in a new
				// StreamAdapter before handing it to the engine.
				obj.SetInputStream(inputStream == null ? null : new XmlEncryption.StreamAdapter(inputStream));
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "DSA");
			}
		}
		public void Sign() {
			RTKCheck();
			try {
				obj.Sign();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "DSA");
			}
		}
		/// <summary>
		/// The engine's boolean result is returned unchanged; only EngineException is rewrapped.
		/// </summary>
		public bool VerifySignature() {
			RTKCheck();
			try {
				return obj.VerifySignature();
			}
			catch	(XmlEncryption.EngineException isc2) {	
				throw new IPWorksEncryptException(isc2, "DSA");
			}
		}

		#endregion
	}
	
}
