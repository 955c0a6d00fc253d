/*
 * Wraps an elliptic curve engine object, CryptoProcessor2, in a designer-friendly Component. The
 * constructor creates the engine, pushes its starting settings into it, then runs one of three
 * license paths. Nearly every property forwards to a getter or setter on that engine and turns an
 * EngineException into an IPWorksEncryptException tagged "ECC"; most byte-array properties are
 * paired with string views that convert through the engine's charset. Operation methods such as
 * Encrypt, Sign and ComputeSecret first pass RTKCheck and then call the engine, and their results
 * are read back through properties such as OutputMessage, SharedSecret and HashSignature. Events
 * are raised through FireError and FireProgress, which can marshal handlers onto the InvokeThrough
 * context and block until they finish.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using nsoftware.IPWorksEncrypt;
using XmlEncryption;
using nsoftware.@async.IPWorksEncrypt;

namespace nsoftware.IPWorksEncrypt {
	// <summary>
	// The ECC component performs elliptic curve cryptographic operations, such as signing, verifying, encrypting and decrypting.
	// </summary>
	[System.ComponentModel.DefaultEventAttribute("OnProgress")]
	[System.ComponentModel.LicenseProviderAttribute(typeof(ECCExtraValues))]
	public class ECC : System.ComponentModel.Component, IProgressEvents {

		/// <summary>
		/// Returns httpCtx when it is set, otherwise whatever GetHttpContextBase returns, which is
		/// null. Any exception during the lookup also yields null. The constructor uses a non-null
		/// result, together with runtime usage mode, to choose the license-context branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Always returns null, so GetHttpContext is non-null only when httpCtx holds a value.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}


		/// <summary>
		/// Holds every setting and buffer the properties expose. It is created in the constructor
		/// with this component and syncObj, and it is disposed in MyDispose.
		/// </summary>
		private CryptoProcessor2 obj;
		/// <summary>
		/// Lock object handed to the engine at construction and taken by InvokeEvent, so marshalled
		/// event calls from this component run one at a time.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key. It is set by the constructor or the RuntimeLicense setter, and it
		/// is passed to RTKCheck, to Config's LicenseInfo query and to ApplyFipsMode.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Static token passed to LicenseManager.LockContext and UnlockContext, so that no other
		/// code can replace the swapped-in license context while ECC is being validated.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// License returned by LicenseManager.Validate on the default construction path. It stays
		/// null on the other two paths and is disposed and cleared in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// When this holds a value, GetHttpContext returns it without calling GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		#region Constructors
		/// <summary>
		/// Chains to the two-argument constructor with no container and no runtime key, so
		/// licensing falls to the LicenseManager branches.
		/// </summary>
		public ECC() : this(null, null) {
		}
		public ECC(string rtk) : this(null, rtk) {
		}
		public ECC(IContainer container) : this(container, null) {
		}
		/// <summary>
		/// Becomes true only after the first license check in RTKCheck returns, so later operations
		/// skip the check.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Registers with the container first, then builds and configures the engine, then
		/// validates the license. The order matters: the properties and Fire methods all assume obj
		/// exists.
		/// </summary>
		public ECC(IContainer container, string rtk) {
			if (container != null) container.Add(this);
			// These calls set the engine's defaults, and they match the DefaultValue attributes of
			// the properties below. If a default changes here, the
			// matching attribute must change too.
			try {
				// syncObj has to exist before the engine is built, because the engine receives it
				// as its lock. If any engine call in this block throws an EngineException, the
				// remaining defaults are skipped and construction still continues to licensing.
				this.syncObj = new object();
				this.obj = new CryptoProcessor2(this, this.syncObj);
				this.obj.SetProductName("IPWorksEncrypt");
				this.obj.SetBuildNumber("9149");
				this.obj.SetComputeSecretKdf(1);
				this.obj.SetEncryptionAlgorithm(0);
				this.obj.SetHashAlgorithm(2);
				this.obj.SetPrehashed(false);
				this.obj.SetSignatureBuffer(new byte[0]);
				this.obj.SetHashValue(new byte[0]);
				this.obj.SetHmacAlgorithm(2);
				this.obj.SetInputFile("");
				this.obj.SetInputData(new byte[0]);
				this.obj.SetNonce(new byte[0]);
				this.obj.SetKdfName("KDF2");
				this.obj.SetKdfHashAlgorithm(2);
				this.obj.SetOutputFile("");
				this.obj.SetOverwriteAllowed(false);
				this.obj.SetUseHex(false);
			} catch (XmlEncryption.EngineException) {
			}
			// A supplied runtime key is stored and checked at once through RTKCheck. With no key,
			// a web context at runtime takes the swapped-context branch; every other case keeps
			// the result of LicenseManager.Validate in lob.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type keeps concurrent constructors in this class
				// from swapping the context at the same time. The current context is saved,
				// replaced by a RuntimeLicenseContext and locked while ECC is validated. A failed
				// validation is ignored, and lob stays null on this path.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new XmlEncryption.RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(ECC), this);
					}
					catch (System.Exception) {
					}
					finally {
						// The unlock and restore run in finally, so LicenseManager is left as the
						// caller had it whether or not Validate threw.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldContext;
					}
				}
			} else this.lob = System.ComponentModel.LicenseManager.Validate(typeof(ECC), this);
		}
		#endregion

		// <summary>
		// Information about the component. Click to visit the product web page.
		// </summary>
		[System.ComponentModel.DefaultValue("IPWorks Encrypt 2024 - www.vendor.example")]
		[System.ComponentModel.ParenthesizePropertyName(true)]
		[System.ComponentModel.Editor(typeof(AboutEccTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Returns a fixed string. The setter below discards any value assigned to it.
			get { return "IPWorks Encrypt 2024 [Build 9149]"; }
			set { }
		}

		// <summary>
		// Runtime license key (derived automatically from the development license).
		// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty stored key is returned unchanged. Otherwise the getter asks
			// LicenseHelper for one and caches the answer in rtk; a failure there is swallowed. A
			// null key comes back as an empty string rather than null.
			get {
				if (!String.IsNullOrEmpty(this.rtk)) return this.rtk;
				else {
					try {
						int klid = 0;
						rtk = LicenseHelper.GetRuntimeLicense(15, typeof(ECC), ref klid);
					} catch (System.Exception) { }
					return rtk ?? "";
				}
			}
			// Null or empty values leave the key unchanged. "-" is first stored, because its
			// length is 1, and then cleared to null by the next line, so the next read of the
			// getter derives a key again.
			set {
				if (value != null && value.Length > 0) this.rtk = value;
				if (value == "-") this.rtk = null;
			}
		}

		/// <summary>
		/// Runs the license check at most once per instance. The flag is set only after
		/// CheckRuntimeLicense returns, so a check that throws leaves the flag false and is tried
		/// again by the next operation.
		/// </summary>
		private void RTKCheck() {
			if (!this.rtk_pass) {
				LicenseHelper.CheckRuntimeLicense(15, typeof(ECC), this.rtk);
				this.rtk_pass = true;
			}
		}
		/// <summary>
		/// Releases the LicenseManager license first and clears it, so a second call does not
		/// dispose it again, then disposes the engine.
		/// </summary>
		private void MyDispose()
		{
			if (this.lob != null) {
				this.lob.Dispose();
				this.lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// base.Dispose runs in finally, so the Component's own cleanup still happens even if
		/// disposing the license or the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		#region Events
		public delegate void OnErrorHandler(object sender,ECCErrorEventArgs e);
		// <summary>
		// Fired when information is available about errors during data delivery.
		// </summary>
		[System.ComponentModel.Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// Does nothing when no handler is attached. Otherwise it builds the args with the engine's
		/// current charset and either marshals them through InvokeEvent or calls the handlers
		/// directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null)
			{
				ECCErrorEventArgs e = new ECCErrorEventArgs();
				e.Charset = ((CharsetProvider)this.obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
				// Marshals only when an InvokeThrough context is set and is not the calling
				// thread's current context. Posting to the caller's own context while InvokeEvent
				// blocks waiting for it could never complete on a single-threaded context.
				if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					}
					else OnError(this, e);
				}
				catch (System.Exception ex) {
					// An exception from an Error handler is not rethrown here. It is wrapped with
					// code -1 and the handler's message, then passed to the engine's ReportError.
					XmlEncryption.EngineException ie = new XmlEncryption.EngineException(ex, -1, 
									"An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(ie);
				}
			}
		}

		public delegate void OnProgressHandler(object sender,ECCProgressEventArgs e);
		// <summary>
		// Fired as progress is made.
		// </summary>
		[System.ComponentModel.Description("Fired as progress is made.")]
		public event OnProgressHandler OnProgress;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long bytesProcessed, int percentProcessed) {
			if (OnProgress != null)
			{
				ECCProgressEventArgs e = new ECCProgressEventArgs();
				e.Charset = ((CharsetProvider)this.obj).GetCharset();
				e._BytesProcessed = bytesProcessed;
				e._PercentProcessed = percentProcessed;
				try {
				if (this.invoker != null && this.invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnProgress, e);
					}
					else OnProgress(this, e);
				}
				catch (System.Exception ex) {
					XmlEncryption.EngineException ie = new XmlEncryption.EngineException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
					// Unlike FireError, a failure in a Progress handler is first raised as an
					// Error event through ReportEventError, and only then handed to the engine.
					ReportEventError(ie);
					obj.ReportError(ie);
				}
			}
		}
		
		// For reporting exceptions in event handlers
		private void ReportEventError(XmlEncryption.EngineException ce) {
			// Calls the OnError handlers directly on the current thread, with no InvokeThrough
			// marshalling and no Charset set on the args. Because it runs inside FireProgress's
			// catch block, an exception thrown by those handlers propagates out of FireProgress
			// and skips obj.ReportError.
			if (this.OnError != null) {
				ECCErrorEventArgs e = new ECCErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();

				this.OnError(this, e);
			}
		}
		#endregion

		#region Properties

		// <summary>
		// If set to a valid Control, all event calls are synchronized through it.
		// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return this.invoker; }
			set { this.invoker = value; }
		}
		/// <summary>
		/// Null by default, which makes both Fire methods call handlers on whatever thread raises
		/// the event.
		/// </summary>
		private System.Threading.SynchronizationContext invoker = null;

		/// <summary>
		/// Holds syncObj for the whole call, posts the handler to the invoker context and waits for
		/// it, so each marshalled event finishes before the next one starts. The finished flag and
		/// the saved error are locals captured by the posted delegate and shared between the two
		/// threads.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				object[]  invokeArgs = {this, onEventArgs};
				bool finished = false;
				System.Exception handlerError = null;
				// The callback sets finished in a finally block, so the wait loop below ends even
				// when the handler throws. That exception is kept and rethrown on the thread that
				// fired the event.
				this.invoker.Post(delegate (object obj) {
					// DynamicInvoke wraps a handler's exception in a TargetInvocationException, so
					// the inner exception is kept whenever there is one.
					try { onEventDelegate.DynamicInvoke((object[])obj); }
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally { finished = true; }
				}, invokeArgs);
				// Polls in 10 ms steps through ThreadWaiter on syncObj until the posted callback
				// marks itself finished. There is no timeout, so a context that never runs posted
				// work blocks this thread indefinitely.
				while (!finished) {
					XmlEncryption.ThreadWaiter.Wait(syncObj, 10);
				}
				// Rethrows on the firing thread, so the catch in FireError or FireProgress treats
				// it exactly like an exception from a directly called handler.
				if (handlerError != null) throw handlerError;
			}
		}
		// <summary>
		// Gets or sets an object that can be used to synchronize access to this component.
		// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// The lock object lives in the engine; both accessors only forward to it.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		// <summary>
		// The certificate used for signing and decryption.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("The certificate used for signing and decryption.")]
		public Certificate Certificate
		{
			get {
				
				try {
					// Each read wraps the engine's handle in a new Certificate, so two reads
					// return different wrapper objects; a null handle gives null. The setter
					// unwraps the value and passes null through as null.
					CertificateHandle retVal = this.obj.GetKeyCertificate();
					return retVal == null ? null : new Certificate(retVal);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					obj.SetKeyCertificate(value == null ? null : value.Unwrap());
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			return this.Certificate != null;
		}

		// <summary>
		// The key derivation function.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(ECCComputeSecretKDFs.ekdSHA256)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("The key derivation function.")]
		public ECCComputeSecretKDFs ComputeSecretKDF
		{
			get {
				
				try {
					// The engine's integer is cast straight to the enum, with no check that it is
					// a defined member.
					return (ECCComputeSecretKDFs) this.obj.GetComputeSecretKdf();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetComputeSecretKdf((int) value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The encryption algorithm to use.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(ECCEncryptionAlgorithms.iesAES)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("The encryption algorithm to use.")]
		public ECCEncryptionAlgorithms EncryptionAlgorithm
		{
			get {
				
				try {
					// Like the other enum-typed properties, the getter casts the engine's integer
					// and the setter passes the enum's integer value through unchanged.
					return (ECCEncryptionAlgorithms) this.obj.GetEncryptionAlgorithm();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetEncryptionAlgorithm((int) value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The hash algorithm used for hash computation.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(ECCHashAlgorithms.ehaSHA256)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("The hash algorithm used for hash computation.")]
		public ECCHashAlgorithms HashAlgorithm
		{
			get {
				
				try {
					return (ECCHashAlgorithms) this.obj.GetHashAlgorithm();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetHashAlgorithm((int) value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// Whether to use HashEdDSA when signing with an Ed25519 or Ed448 key.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("Whether to use HashEdDSA when signing with an Ed25519 or Ed448 key.")]
		public bool HashEdDSA
		{
			get {
				
				try {
					// This property has no engine field of its own; it reads and writes the
					// engine's Prehashed flag.
					return this.obj.IsPrehashed();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetPrehashed(value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The hash signature.
		// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The hash signature.")]
		public byte[] HashSignatureB
		{
			get {
				
				try {
					// Reads the same engine buffer that the HashSignature string view uses, so the
					// two views always reflect the same bytes.
					return this.obj.GetSignatureBuffer();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					// Clones the caller's array, so later changes to that array do not reach the
					// engine. Null is passed through as null.
					this.obj.SetSignatureBuffer(value == null ? null : (byte[]) value.Clone());
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The hash signature.
		// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.Description("The hash signature.")]
		public string HashSignature
		{
			get {
				
				try {
					// Decodes the signature buffer with the engine's current charset. Writing
					// through the setter encodes the string with that same charset.
					return XmlEncryption.StringCodec.BytesToString(this.obj.GetSignatureBuffer(), ((CharsetProvider)this.obj).GetCharset());}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetSignatureBuffer(XmlEncryption.StringCodec.StringToBytes(value, ((CharsetProvider)this.obj).GetCharset()));}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		/// <summary>
		/// Hands the engine the slice that CopyRange takes by offset and length, so callers can
		/// pass part of a larger buffer directly.
		/// </summary>
		public void SetHashSignature(byte[] value, int offset, int length) {
			
			try {
				this.obj.SetSignatureBuffer(XmlEncryption.ByteArrayHelper.CopyRange(value, offset, length));}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		// <summary>
		// The hash value of the data.
		// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The hash value of the data.")]
		public byte[] HashValueB
		{
			get {
				
				try {
					// Shares the engine's hash value buffer with the HashValue string view.
					return this.obj.GetHashValue();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					// Cloning keeps the caller's array and the engine's buffer independent; null
					// is passed through.
					this.obj.SetHashValue(value == null ? null : (byte[]) value.Clone());
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The hash value of the data.
		// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.Description("The hash value of the data.")]
		public string HashValue
		{
			get {
				
				try {
					// Converts between the string and the hash value buffer using the engine's
					// charset in both directions.
					return XmlEncryption.StringCodec.BytesToString(this.obj.GetHashValue(), ((CharsetProvider)this.obj).GetCharset());}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetHashValue(XmlEncryption.StringCodec.StringToBytes(value, ((CharsetProvider)this.obj).GetCharset()));}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		/// <summary>
		/// Stores only the chosen slice of the caller's array as the hash value.
		/// </summary>
		public void SetHashValue(byte[] value, int offset, int length) {
			
			try {
				this.obj.SetHashValue(XmlEncryption.ByteArrayHelper.CopyRange(value, offset, length));}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		// <summary>
		// The HMAC algorithm to use during encryption.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(ECCHMACAlgorithms.iesHMACSHA256)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("The HMAC algorithm to use during encryption.")]
		public ECCHMACAlgorithms HMACAlgorithm
		{
			get {
				
				try {
					return (ECCHMACAlgorithms) this.obj.GetHmacAlgorithm();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetHmacAlgorithm((int) value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The file to process.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("The file to process.")]
		public string InputFile
		{
			get {
				
				try {
					// Forwards the path as given. This component does not check that the file
					// exists.
					return this.obj.GetInputFile();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetInputFile(value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The message to process.
		// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The message to process.")]
		public byte[] InputMessageB
		{
			get {
				
				try {
					// Shares the engine's input data buffer with the InputMessage string view and
					// with SetInputMessage.
					return this.obj.GetInputData();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					// Clones the caller's array before storing it, so reusing that array
					// afterwards does not alter the pending input.
					this.obj.SetInputData(value == null ? null : (byte[]) value.Clone());
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The message to process.
		// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.Description("The message to process.")]
		public string InputMessage
		{
			get {
				
				try {
					// Converts between string and bytes with the engine's charset, so the bytes
					// the engine processes depend on that charset.
					return XmlEncryption.StringCodec.BytesToString(this.obj.GetInputData(), ((CharsetProvider)this.obj).GetCharset());}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetInputData(XmlEncryption.StringCodec.StringToBytes(value, ((CharsetProvider)this.obj).GetCharset()));}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		/// <summary>
		/// Stores only the chosen slice of the caller's array as the input data.
		/// </summary>
		public void SetInputMessage(byte[] value, int offset, int length) {
			
			try {
				this.obj.SetInputData(XmlEncryption.ByteArrayHelper.CopyRange(value, offset, length));}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		// <summary>
		// The initialization vector (IV) used when encrypting.
		// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The initialization vector (IV) used when encrypting.")]
		public byte[] IVB
		{
			get {
				
				try {
					// IV, IVB and SetIV all read and write the engine's nonce buffer.
					return this.obj.GetNonce();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					// Clones the caller's array; null is passed through to the engine as null.
					this.obj.SetNonce(value == null ? null : (byte[]) value.Clone());
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The initialization vector (IV) used when encrypting.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.Description("The initialization vector (IV) used when encrypting.")]
		public string IV
		{
			get {
				
				try {
					// Converts the nonce to and from a string with the engine's charset.
					return XmlEncryption.StringCodec.BytesToString(this.obj.GetNonce(), ((CharsetProvider)this.obj).GetCharset());}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetNonce(XmlEncryption.StringCodec.StringToBytes(value, ((CharsetProvider)this.obj).GetCharset()));}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		/// <summary>
		/// Stores only the chosen slice of the caller's array as the nonce.
		/// </summary>
		public void SetIV(byte[] value, int offset, int length) {
			
			try {
				this.obj.SetNonce(XmlEncryption.ByteArrayHelper.CopyRange(value, offset, length));}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		// <summary>
		// The key derivation function used during encryption and decryption.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("KDF2")]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("The key derivation function used during encryption and decryption.")]
		public string KDF
		{
			get {
				
				try {
					// The name is forwarded unchanged; any validation of it happens in the engine.
					return this.obj.GetKdfName();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetKdfName(value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The KDF hash algorithm to use when encrypting and decrypting.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(ECCKDFHashAlgorithms.iesSHA256)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("The KDF hash algorithm to use when encrypting and decrypting.")]
		public ECCKDFHashAlgorithms KDFHashAlgorithm
		{
			get {
				
				try {
					// The getter casts the engine's integer to the enum, and the setter sends the
					// enum's integer value.
					return (ECCKDFHashAlgorithms) this.obj.GetKdfHashAlgorithm();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetKdfHashAlgorithm((int) value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The ECC key.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("The ECC key.")]
		public ECCKey Key
		{
			get {
				
				try {
					// Each read wraps the engine's primary key container in a new ECCKey; a null
					// container gives null. The setter unwraps the value and passes null through.
					KeyContainer2 retVal = this.obj.GetPrimaryKey();
					return retVal == null ? null : new ECCKey(retVal);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					obj.SetPrimaryKey(value == null ? null : value.Unwrap());
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKey() {
			return Key != null;
		}

		// <summary>
		// The output file when encrypting or decrypting.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("The output file when encrypting or decrypting.")]
		public string OutputFile
		{
			get {
				
				try {
					// Forwards the path unchanged. The Overwrite property is the setting the
					// engine exposes for whether files may be replaced.
					return this.obj.GetOutputFile();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetOutputFile(value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The output message when encrypting or decrypting.
		// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The output message when encrypting or decrypting.")]
		public byte[] OutputMessageB
		{
			get {
				
				try {
					// Read-only view of the engine's memory output. This is a different buffer
					// from the output buffer behind SharedSecret and SharedSecretB.
					return this.obj.GetMemoryOutput();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The output message when encrypting or decrypting.
		// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The output message when encrypting or decrypting.")]
		public string OutputMessage
		{
			get {
				
				try {
					// Decodes the memory output with the engine's charset; there is no setter.
					return XmlEncryption.StringCodec.BytesToString(this.obj.GetMemoryOutput(), ((CharsetProvider)this.obj).GetCharset());}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// Indicates whether or not the component should overwrite files.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("Indicates whether or not the component should overwrite files.")]
		public bool Overwrite
		{
			get {
				
				try {
					// Maps to the engine's OverwriteAllowed flag.
					return this.obj.IsOverwriteAllowed();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetOverwriteAllowed(value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The certificate used for encryption and computing a shared secret.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("The certificate used for encryption and computing a shared secret.")]
		public Certificate RecipientCert
		{
			get {
				
				try {
					// Each read wraps the recipient certificate handle in a new Certificate, or
					// returns null when there is none.
					CertificateHandle retVal = this.obj.GetRecipientCertificate();
					return retVal == null ? null : new Certificate(retVal);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					obj.SetRecipientCertificate(value == null ? null : value.Unwrap());
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientCert() {
			// Serialized only while a recipient certificate is set.
			return RecipientCert != null;
		}

		// <summary>
		// The public key used to compute the shared secret.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("The public key used to compute the shared secret.")]
		public ECCKey RecipientKey
		{
			get {
				
				try {
					// Each read wraps the recipient key container in a new ECCKey, or returns null
					// when there is none.
					KeyContainer2 retVal = this.obj.GetRecipientKey();
					return retVal == null ? null : new ECCKey(retVal);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					obj.SetRecipientKey(value == null ? null : value.Unwrap());
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientKey() {
			// Serialized only while a recipient key is set.
			return RecipientKey != null;
		}

		// <summary>
		// The computed shared secret.
		// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The computed shared secret.")]
		public byte[] SharedSecretB
		{
			get {
				
				try {
					// Read-only view of the engine's output buffer, not the memory output that
					// backs OutputMessageB.
					return this.obj.GetOutputBuffer();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The computed shared secret.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The computed shared secret.")]
		public string SharedSecret
		{
			get {
				
				try {
					// Decodes the output buffer with the engine's charset; there is no setter.
					return XmlEncryption.StringCodec.BytesToString(this.obj.GetOutputBuffer(), ((CharsetProvider)this.obj).GetCharset());}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		// <summary>
		// The certificate used for signature verification.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("The certificate used for signature verification.")]
		public Certificate SignerCert
		{
			get {
				
				try {
					// Each read wraps the signer certificate handle in a new Certificate, or
					// returns null when there is none.
					CertificateHandle retVal = this.obj.GetSignerCertificate();
					return retVal == null ? null : new Certificate(retVal);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					obj.SetSignerCertificate(value == null ? null : value.Unwrap());
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerCert() {
			// Serialized only while a signer certificate is set.
			return SignerCert != null;
		}

		// <summary>
		// The public key used to verify the signature.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Description("The public key used to verify the signature.")]
		public ECCKey SignerKey
		{
			get {
				
				try {
					// Each read wraps the signer key container in a new ECCKey, or returns null
					// when there is none.
					KeyContainer2 retVal = this.obj.GetSignerKey();
					return retVal == null ? null : new ECCKey(retVal);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					obj.SetSignerKey(value == null ? null : value.Unwrap());
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerKey() {
			// Serialized only while a signer key is set.
			return SignerKey != null;
		}

		// <summary>
		// Whether binary values are hex encoded.
		// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("ECC")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Description("Whether binary values are hex encoded.")]
		public bool UseHex
		{
			get {
				
				try {
					// Forwards to the engine's UseHex flag. This component applies no hex
					// conversion itself.
					return this.obj.GetUseHex();
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
			set {
				
				try {
					this.obj.SetUseHex(value);
				}
				catch(XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Takes no arguments, so every input it needs must already be set on the engine through
		/// the properties. RTKCheck runs outside the try, so a license failure is not wrapped as an
		/// IPWorksEncryptException.
		/// </summary>
		public void ComputeSecret() {
			RTKCheck();
			
			try {
				this.obj.DeriveKeyMaterial();
			}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		/// <summary>
		/// A handful of fixed keys are answered here and return without RTKCheck. Every other
		/// string is forwarded to the engine after the license check, and its engine errors are
		/// wrapped.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return XmlEncryption.NodeIdProvider.GetNodeId();
			else if (configurationString == "BuildInfo") return "24.0.9149";
			else if (configurationString == "MajorVersion") return "24";
			else if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(15, typeof(ECC), this.rtk, "");
			else if (configurationString.StartsWith("SetEditionAndPlat=", System.StringComparison.InvariantCulture)) {
				LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// Matches a trimmed, case-insensitive "UseFIPSCompliantAPI" prefix with an '=' after
			// the first character. FIPS mode is applied with the current key, and the same string
			// is still forwarded to the engine below.
			if(configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && 
			   configurationString.IndexOf('=') > 0) {
				LicenseHelper.ApplyFipsMode(this.rtk);
				}
			RTKCheck();
			try  {
				return this.obj.Config(configurationString);
			}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		// <summary>
		// Creates a key pair for the current key.
		// </summary>
		public void CreateKey(string keyAlgorithm) {
			
			// The algorithm name is passed to the engine unchanged, and the new key pair is placed
			// in the engine's primary key, which the Key property reads.
			RTKCheck();
			
			try {
				this.obj.CreateKey(keyAlgorithm);
			}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		/// <summary>
		/// Decryption goes through the engine's Decrypt call. Engine errors are rethrown as
		/// IPWorksEncryptException.
		/// </summary>
		public void Decrypt() {
			
			// The license check runs before the try block, so any exception it throws is not
			// wrapped.
			RTKCheck();
			
			try {
				this.obj.Decrypt();
			}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		public void Encrypt() {
			
			RTKCheck();
			
			try {
				// Uses whatever input, key, certificate and output settings are on the engine at
				// the time of the call.
				this.obj.Encrypt();
			}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		public void Reset() {
			
			RTKCheck();
			
			try {
				// Forwards to the engine's Reset after the license check. Which settings it clears
				// is decided by the engine.
				this.obj.Reset();
			}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		public void SetInputStream(System.IO.Stream inputStream) {
			
			RTKCheck();
			
			try {
				// Wraps the caller's stream in a new StreamAdapter on every call. Nothing here
				// closes or disposes the caller's stream.
				this.obj.SetInputStream(new XmlEncryption.StreamAdapter(inputStream));
			}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		public void SetOutputStream(System.IO.Stream outputStream) {
			
			RTKCheck();
			
			try {
				// Wraps the caller's stream in a new StreamAdapter on every call; the stream's
				// ownership stays with the caller here.
				this.obj.SetOutputStream(new XmlEncryption.StreamAdapter(outputStream));
			}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		public void Sign() {
			
			RTKCheck();
			
			try {
				// Forwards to the engine's SignData, which works from the input and key already
				// set on the engine.
				this.obj.SignData();
			}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		public bool VerifySignature() {
			
			RTKCheck();
			
			try {
				// Returns VerifyData's result directly. Engine errors surface as an
				// IPWorksEncryptException rather than as a false result.
				return this.obj.VerifyData();
			}
			catch (XmlEncryption.EngineException e) {throw new IPWorksEncryptException(e, "ECC");}
		}

		#endregion

	}
}
