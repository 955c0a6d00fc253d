/*
 * Wraps a symmetric block-cipher engine as a designer-friendly component and defines argument
 * classes for certificate-manager events. CAST builds one XmlEncryption.EncryptEngine in its
 * constructor and sets its defaults. Each property and method then forwards to that engine,
 * turning engine exceptions into the component's public exception type. License validation runs at
 * construction through the CASTExtraValues provider or an explicit runtime key. A per-instance
 * check then runs before each operation. The engine calls back through FireError and FireProgress,
 * which can marshal handlers onto a chosen SynchronizationContext.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Text;
using System.Threading;
using System.Resources;
using nsoftware.@async.IPWorksEncrypt;

#pragma warning disable CA1416 // Validate platform compatibility

namespace nsoftware.IPWorksEncrypt {
	/// <summary>
	/// The LicenseProvider attribute is what makes LicenseManager.Validate(typeof(CAST), ...) call
	/// CASTExtraValues.GetLicense. The class passes itself to the engine as both an
	/// IEncryptComponent and an IKeyEvents.
	/// </summary>
	[LicenseProvider(typeof(CASTExtraValues))]
	[DefaultEvent("OnProgress")]
	public class CAST : System.ComponentModel.Component, XmlEncryption.IEncryptComponent, XmlEncryption.IKeyEvents {

		/// <summary>
		/// Returns the cached httpCtx if it is set, otherwise the result of GetHttpContextBase. Any
		/// exception becomes null, so the constructor's choice of license branch cannot throw here.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// This private key is handed to both LockContext and UnlockContext; LicenseManager only
		/// unlocks with the same object that locked it.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		/// <summary>
		/// The shorter constructors all chain to the two-argument constructor, passing null for
		/// whatever was not supplied.
		/// </summary>
		public CAST() : this((System.ComponentModel.IContainer)null, null) { }
		public CAST(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }
		public CAST(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// Set only after CheckLicenseKey returns without throwing, so a failed check is retried on
		/// the next call.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Engine setup failures are swallowed, so the instance is still built with whatever
		/// defaults were applied before the throw. Licensing then follows one of three paths: an
		/// explicit key, a swapped license context when an HTTP context exists at runtime, or plain
		/// LicenseManager validation.
		/// </summary>
		public CAST(System.ComponentModel.IContainer container, string rtk) {
			if(container != null) {
				container.Add(this);
			}
			try {
				syncObj = new Object();
				// syncObj is shared between the engine and InvokeEvent, so both lock on the same
				// object.
				obj = new XmlEncryption.EncryptEngine(this, syncObj);
				obj.SetProductName("IPWorksEncrypt");
				obj.SetBuildNumber("9149");
				obj.SetCipherMode(0);
				obj.SetInputFile("");
				obj.SetInputMessage(new byte[0]);
				obj.SetIV(new byte[0]);
				obj.SetKey(new byte[0]);
				obj.SetKeyPassword("");
				obj.SetOutputFile("");
				obj.SetOverwrite(false);
				obj.SetPaddingMode(0);
				obj.SetUseHex(false);
			}
			catch(XmlEncryption.EngineException ) {
			}

			// With an explicit key, LicenseManager is not consulted and lic stays null. The key is
			// checked at once, and a failure propagates out of the constructor.
			if(rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if(GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serializes this swap of the process-wide
				// CurrentContext with any other code that locks on that type.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext previousContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new XmlEncryption.DesignLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(CAST), this);
					} catch(System.Exception) {
					} finally {
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = previousContext;
					}
				}
			} else {
				// LicenseManager.Validate throws LicenseException when the provider grants no
				// license. The returned license is kept so MyDispose can release it.
				lic = System.ComponentModel.LicenseManager.Validate(typeof(CAST), this);
			}
		}

		[Editor(typeof(AboutCastTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks Encrypt 2024 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		public string About
		{
			// The setter discards its value, so the property always reads back this fixed string.
			get { return "IPWorks Encrypt 2024 [Build 9149]";	}
			set {}
		}

		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("CAST")]
		public string RuntimeLicense 
		{
			// A cached non-empty key is returned as is. Otherwise a key is requested from
			// LicenseHelper and cached. The ref count is ignored, and any failure leaves rtk
			// unchanged, so the result is "" when nothing was obtained.
			get {
				if(rtk != null && rtk.Length > 0)
					return rtk;
				try {
                int rtkl = 0;

					rtk = XmlEncryption.LicenseHelper.SetLicenseKey(37, typeof(CAST), ref rtkl);
				} catch(System.Exception) {}
				return rtk != null ? rtk : "";
			}
			// Null or empty values are ignored. The value "-" is non-empty, so it is first stored
			// and then immediately cleared: setting "-" leaves rtk null, and the next get queries
			// LicenseHelper again.
			set {
				if (value != null && value.Length >  0) {
					rtk = value;
				}
            if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Runs the key check at most once per instance. If no key was given, rtk may be null when
		/// it reaches CheckLicenseKey.
		/// </summary>
		private void RTKCheck()
		{
			if(!rtk_pass)
			{
				XmlEncryption.LicenseHelper.CheckLicenseKey(37, typeof(CAST), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// lic is nulled after disposal, so a second call skips it.
		/// </summary>
		private void MyDispose() {
			if(lic != null) {
				lic.Dispose();
				lic = null;
			}
			if(obj != null) obj.Dispose();
		}

		/// <summary>
		/// The finally block makes sure the base Component disposal runs even if releasing the
		/// license or engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		// events

		public delegate void OnErrorHandler(object sender, CASTErrorEventArgs e);
		/// <summary>
		/// Raised from FireError with an error code and description supplied by the engine.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// Called by the engine. If the handler throws, the exception is wrapped with code -1 and
		/// stored on the engine through SetLastException. It is not rethrown and, unlike in
		/// FireProgress, not passed to ReportEventError, which would raise OnError again.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				CASTErrorEventArgs e = new CASTErrorEventArgs();
					e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

					try {
						// Handlers are marshalled only when a context is set and differs from the
						// current thread's context. Otherwise they run synchronously on the firing
						// thread.
						if(invoker != null && invoker != SynchronizationContext.Current) {
							InvokeEvent(OnError, e);
						} else OnError(this, e);
					}catch (Exception ex) {
						XmlEncryption.EngineException ex2 = new XmlEncryption.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetLastException(ex2);

				}
			}
		}

		public delegate void OnProgressHandler(object sender, CASTProgressEventArgs e);
		[Description("Fired as progress is made.")]
		public event OnProgressHandler OnProgress;
		/// <summary>
		/// Forwards the engine's byte count and percentage to OnProgress. A handler exception is
		/// first reported through OnError and then stored on the engine with code -1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long bytesProcessed, int percentProcessed) {
			if (OnProgress != null) {
				CASTProgressEventArgs e = new CASTProgressEventArgs();
					e.Charset = obj.GetCharset();
				e._BytesProcessed = bytesProcessed;
				e._PercentProcessed = percentProcessed;

					try {
						if(invoker != null && invoker != SynchronizationContext.Current) {
							InvokeEvent(OnProgress, e);
						} else OnProgress(this, e);
					}catch (Exception ex) {
						XmlEncryption.EngineException ex2 = new XmlEncryption.EngineException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
						ReportEventError(ex2);
					obj.SetLastException(ex2);

				}
			}
		}

		/// <summary>
		/// Calls OnError directly on the current thread, bypassing InvokeThrough, and leaves
		/// Charset unset on the arguments. An exception from this handler escapes FireProgress's
		/// catch block.
		/// </summary>
		private void ReportEventError(XmlEncryption.EngineException ce) {
			if (OnError != null) {
				CASTErrorEventArgs errArgs = new CASTErrorEventArgs();
				errArgs._ErrorCode = ce.GetCode();
				errArgs._Description = ce.GetMessage();
				OnError(this, errArgs);
			}
		}


		/// <summary>
		/// Backing field for InvokeThrough; null means handlers always run on the thread that fires
		/// them.
		/// </summary>
		private SynchronizationContext invoker;

		/// <summary>
		/// Any SynchronizationContext can be used, for example one captured on a UI thread, so that
		/// handlers run there.
		/// </summary>
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough
		{
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Post is asynchronous, so the firing thread polls the finished flag every 10 ms while
		/// holding syncObj. DynamicInvoke wraps handler exceptions in TargetInvocationException;
		/// the inner exception is unwrapped so the Fire method sees the handler's own error. The
		/// lambda parameter named obj is the unused post state, not the engine field.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post( delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
					} catch (Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; }
				}, null);

				while (!finished){
					XmlEncryption.ThreadWaiter.Delay(syncObj, 10);
				}
				// Rethrowing here on the firing thread is what lets the Fire methods' catch blocks
				// see exceptions thrown on the target context.
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		/// Created in the constructor and used by every property and method; the component keeps
		/// none of these settings itself.
		/// </summary>
		XmlEncryption.EncryptEngine obj;
		/// <summary>
		/// Lock shared with the engine; InvokeEvent holds it for the whole time a marshalled
		/// handler runs.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key, set by the rtk constructor argument, the RuntimeLicense setter, or
		/// CASTExtraValues.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate; null when an explicit key was supplied.
		/// </summary>
		private License lic;

		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			// Stored and returned by the engine, not by the syncObj field here.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		[Category("CAST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Description("The cipher mode of operation.")]
		[DefaultValue(CASTCipherModes.cmCBC)]
		public CASTCipherModes CipherMode {
			// The enum is converted to and from the engine's integer code by a plain cast. The
			// same try/catch wrapping of engine exceptions is repeated in every property and
			// method below.
			get {
				try {
					return (CASTCipherModes) obj.GetCipherMode();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetCipherMode( (int) value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}

		[Category("CAST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Description("The file to process.")]
		[DefaultValue("")]
		public string InputFile {
			// Stored by the engine as given.
			get {
				try {
					return obj.GetInputFile();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetInputFile( value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}


		[Category("CAST")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Description("The message to process.")]
		public byte[] InputMessageB {
			// Returns the engine's array directly. The setter clones a non-null value so later
			// changes by the caller do not reach the engine, and it passes null through.
			get {
				try {
					return obj.GetInputMessage();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetInputMessage((value != null) ? (byte[]) value.Clone() : null);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}

		[Category("CAST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Description("The message to process.")]
		[DefaultValue("")]
		public string InputMessage {
			// Shares storage with InputMessageB. Text is converted to and from bytes with the
			// engine's current Charset, so setting either property replaces the other.
			get {
				try {
					return XmlEncryption.StringCodec.DecodeString(obj.GetInputMessage(), obj.GetCharset());
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetInputMessage(XmlEncryption.StringCodec.EncodeString(value, obj.GetCharset()));
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}

		/// <summary>
		/// Passes the caller's array, offset and length to ByteArrayHelper.EncodeBytes instead of
		/// cloning the whole array.
		/// </summary>
		public void SetInputMessage(byte[] value, int offset, int length) {
			try {
				obj.SetInputMessage(XmlEncryption.ByteArrayHelper.EncodeBytes(value, offset, length));
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "CAST");
			}
		}

		[Category("CAST")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Description("The initialization vector (IV).")]
		public byte[] IVB {
			// Same clone-on-set rule as InputMessageB.
			get {
				try {
					return obj.GetIV();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetIV((value != null) ? (byte[]) value.Clone() : null);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}

		[Category("CAST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Description("The initialization vector (IV).")]
		[DefaultValue("")]
		public string IV {
			// The IV bytes come from encoding the string with the current Charset, so the same
			// text can yield different bytes under another charset.
			get {
				try {
					return XmlEncryption.StringCodec.DecodeString(obj.GetIV(), obj.GetCharset());
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetIV(XmlEncryption.StringCodec.EncodeString(value, obj.GetCharset()));
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}

		/// <summary>
		/// Range-based overload of the IV setter, built the same way as SetInputMessage.
		/// </summary>
		public void SetIV(byte[] value, int offset, int length) {
			try {
				obj.SetIV(XmlEncryption.ByteArrayHelper.EncodeBytes(value, offset, length));
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "CAST");
			}
		}

		[Category("CAST")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Description("The secret key for the symmetric algorithm.")]
		public byte[] KeyB {
			// Same clone-on-set rule as InputMessageB.
			get {
				try {
					return obj.GetKey();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetKey((value != null) ? (byte[]) value.Clone() : null);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}

		[Category("CAST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Description("The secret key for the symmetric algorithm.")]
		[DefaultValue("")]
		public string Key {
			// Like IV, the key bytes depend on the current Charset.
			get {
				try {
					return XmlEncryption.StringCodec.DecodeString(obj.GetKey(), obj.GetCharset());
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetKey(XmlEncryption.StringCodec.EncodeString(value, obj.GetCharset()));
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}

		/// <summary>
		/// Range-based overload of the key setter.
		/// </summary>
		public void SetKey(byte[] value, int offset, int length) {
			try {
				obj.SetKey(XmlEncryption.ByteArrayHelper.EncodeBytes(value, offset, length));
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "CAST");
			}
		}

		[Category("AES")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Description("A password to generate the Key and IV .")]
		[DefaultValue("")]
		public string KeyPassword {
			// Stored by the engine as given; the component does not derive anything from it.
			get {
				try {
					return obj.GetKeyPassword();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetKeyPassword( value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}


		[Category("CAST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Description("The output file when encrypting or decrypting.")]
		[DefaultValue("")]
		public string OutputFile {
			// Stored by the engine as given.
			get {
				try {
					return obj.GetOutputFile();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetOutputFile( value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}


		[Category("CAST")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("The output message after processing.")]
		public byte[] OutputMessageB {
					// Read-only; the value is filled in by the engine.
					get {
						try { return obj.GetOutputMessage(); }
						catch(XmlEncryption.EngineException e) { throw new IPWorksEncryptException(e, "CAST"); }
					}
				}
		[Category("CAST")]
		[Browsable(false)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[Description("The output message after processing.")]
		[DefaultValue("")]
		public string OutputMessage {
			// Decodes the output bytes with the current Charset. Bytes that are not valid in that
			// charset may not survive the round trip; OutputMessageB gives the exact bytes.
			get {
				try {
					return XmlEncryption.StringCodec.DecodeString(obj.GetOutputMessage(), obj.GetCharset());
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}

		[Category("CAST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Description("Indicates whether or not the component should overwrite files.")]
		[DefaultValue(false)]
		public bool Overwrite {
			// Passed straight to the engine.
			get {
				try {
					return obj.GetOverwrite();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetOverwrite( value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}

		[Category("CAST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Description("The padding mode.")]
		[DefaultValue(CASTPaddingModes.pmPKCS7)]
		public CASTPaddingModes PaddingMode {
			// Converted by integer cast, like CipherMode.
			get {
				try {
					return (CASTPaddingModes) obj.GetPaddingMode();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetPaddingMode( (int) value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}

		[Category("CAST")]
		[Browsable(true)]
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[Description("Whether input or output is hex encoded.")]
		[DefaultValue(false)]
		public bool UseHex {
			// Passed straight to the engine.
			get {
				try {
					return obj.GetUseHex();
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
			set {
				try {
					obj.SetUseHex( value);
				}
				catch(XmlEncryption.EngineException e) {
					throw new IPWorksEncryptException(e, "CAST");
				}
			}
		}


		/// <summary>
		/// NodeID, BuildInfo, MajorVersion, LicenseInfo and SetEditionAndPlat= are answered before
		/// the license check. Every other setting runs RTKCheck and then goes to the engine. A null
		/// argument passes the equality tests but throws at the StartsWith call.
		/// </summary>
		public string Config(String configurationString) {
			if (configurationString == "NodeID")
				return XmlEncryption.NodeIdProvider.GetNodeIDString();
			if (configurationString == "BuildInfo") return "24.0.9149";
			if (configurationString == "MajorVersion") return "24";

			if (configurationString == "LicenseInfo") {
 				return XmlEncryption.LicenseHelper.GetLicenseInfo(37, typeof(CAST), rtk,"");
			}
			// The prefix is matched case-sensitively, and the rest of the string is passed on. For
			// example, "SetEditionAndPlat=X" passes "X".
			if(configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				XmlEncryption.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// The match ignores case and leading whitespace and needs an '=' after the first
			// character. For example, " usefipscompliantapi=true" matches. The runtime key is
			// pushed to LicenseHelper before the call continues to the engine.
			if(configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				XmlEncryption.LicenseHelper.SetRuntimeKey(rtk);

			}
			RTKCheck();

			try {
				return obj.ConfigCAST(configurationString);
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "CAST");
			}
		}

		/// <summary>
		/// RTKCheck sits outside the try block, so a license failure reaches the caller unwrapped
		/// rather than as the component's exception type.
		/// </summary>
		public void Decrypt() {
			RTKCheck();
			try {
				obj.Decrypt();
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "CAST");
			}
		}

		/// <summary>
		/// lastBlock is passed through with the buffer; the returned array comes from the engine.
		/// </summary>
		public byte[] DecryptBlock(byte[] inputBuffer, bool lastBlock) {
			RTKCheck();
			try {
				return obj.DecryptBlock(inputBuffer, lastBlock);
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "CAST");
			}
		}

		/// <summary>
		/// Same sequence as Decrypt: check the license once, then delegate.
		/// </summary>
		public void Encrypt() {
			RTKCheck();
			try {
				obj.Encrypt();
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "CAST");
			}
		}

		/// <summary>
		/// Block-wise counterpart of Encrypt, with the same lastBlock pass-through as DecryptBlock.
		/// </summary>
		public byte[] EncryptBlock(byte[] inputBuffer, bool lastBlock) {
			RTKCheck();
			try {
				return obj.EncryptBlock(inputBuffer, lastBlock);
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "CAST");
			}
		}

		/// <summary>
		/// Runs the license check before delegating the reset to the engine.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			}
			catch(XmlEncryption.EngineException e) {
				throw new IPWorksEncryptException(e, "CAST");
			}
		}

		/// <summary>
		/// Passing null hands null to the engine instead of an adapter.
		/// </summary>
		public void SetInputStream(System.IO.Stream inputStream) {
		RTKCheck();
		try {
			 // The stream is wrapped in the engine's adapter type.
			 obj.CBSetInputStream(inputStream == null ? null : new XmlEncryption.StreamAdapter(inputStream)); }
		catch(XmlEncryption.EngineException e) { throw new IPWorksEncryptException(e, "CAST"); }
		}
		/// <summary>
		/// Same null handling as SetInputStream.
		/// </summary>
		public void SetOutputStream(System.IO.Stream outputStream) {
		RTKCheck();
		try {
			 obj.CBSetOutputStream(outputStream == null ? null : new XmlEncryption.StreamAdapter(outputStream)); }
		catch(XmlEncryption.EngineException e) { throw new IPWorksEncryptException(e, "CAST"); }
		}


	}

	/// <summary>
	/// Without a context it returns null, which makes LicenseManager.Validate throw. At runtime a
	/// saved key yields a license built from that key. Otherwise a key is generated and saved, and
	/// an empty license is returned.
	/// </summary>
	internal sealed class CASTExtraValues : LicenseProvider {
		public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			XmlEncryption.EmbeddedLicense license = null;
			if(context == null) return null;
			if(context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				string savedLicenseKey = null;
				try {
					savedLicenseKey = context.GetSavedLicenseKey(type, null);
				} catch(System.Exception) {}
				if(savedLicenseKey != null) {
					// The key is stored with a trailing NUL. For example, "abc" becomes the four
					// bytes for 'a', 'b', 'c' and 0.
					license = new XmlEncryption.EmbeddedLicense(System.Text.Encoding.Default.GetBytes(savedLicenseKey + '\0'));
					// The cast assumes the instance being validated is a CAST; any other type
					// throws InvalidCastException.
					CAST tRuntime = (CAST)instance;
					tRuntime.RuntimeLicense = savedLicenseKey;
				}
				if(license != null) return license;
			}

			if(license == null) {
				string retStr = null;
				int retcode = 0;
				try {
					retStr = XmlEncryption.LicenseHelper.SetLicenseKey(37, type, ref retcode);
				}
				catch (System.Exception) { }
				// In a design-time context this records the key, so a later runtime context can
				// return it from GetSavedLicenseKey.
				if(retStr != null) context.SetSavedLicenseKey(type, retStr);
			}
				
			// A non-null license is returned on this path, so Validate does not fail here even
			// when no key could be generated.
			return new XmlEncryption.EmbeddedLicense(null);
		}
	}

	/// <summary>
	/// Read-only view of a certificate-chain event. The internal fields are filled by the code that
	/// raises the event.
	/// </summary>
	public class CertMgrCertChainEventArgs : System.EventArgs {
		public byte[] CertEncodedB { get{ return _CertEncodedB; } }
		/// <summary>
		/// Decoded from the raw bytes with Charset on every access; nothing is cached.
		/// </summary>
		public string CertEncoded { get{ return XmlEncryption.StringCodec.DecodeString(CertEncodedB, Charset); } }
		public string CertSubject { get{ return _CertSubject; } }
		public string CertIssuer { get{ return _CertIssuer; } }
		public string CertSerialNumber { get{ return _CertSerialNumber; } }
		public int TrustStatus { get{ return _TrustStatus; } }
		public int TrustInfo { get{ return _TrustInfo; } }

		internal string Charset = null;
		internal byte[] _CertEncodedB = null;
		internal string _CertSubject = null;
		internal string _CertIssuer = null;
		internal string _CertSerialNumber = null;
		internal int _TrustStatus = 0;
		internal int _TrustInfo = 0;
	}

	/// <summary>
	/// Same layout as the chain arguments, with HasPrivateKey in place of the trust fields.
	/// </summary>
	public class CertMgrCertListEventArgs : System.EventArgs {
		public byte[] CertEncodedB { get{ return _CertEncodedB; } }
		public string CertEncoded { get{ return XmlEncryption.StringCodec.DecodeString(CertEncodedB, Charset); } }
		public string CertSubject { get{ return _CertSubject; } }
		public string CertIssuer { get{ return _CertIssuer; } }
		public string CertSerialNumber { get{ return _CertSerialNumber; } }
		public bool HasPrivateKey { get{ return _HasPrivateKey; } }

		internal string Charset = null;
		internal byte[] _CertEncodedB = null;
		internal string _CertSubject = null;
		internal string _CertIssuer = null;
		internal string _CertSerialNumber = null;
		internal bool _HasPrivateKey = false;
	}

	/// <summary>
	/// Carries an error code and description. Charset is present but is not used by any member.
	/// </summary>
	public class CertMgrErrorEventArgs : System.EventArgs {
		public int ErrorCode { get{ return _ErrorCode; } }
		public string Description { get{ return _Description; } }

		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	/// <summary>
	/// Values describing one key entry; each is reported exactly as stored.
	/// </summary>
	public class CertMgrKeyListEventArgs : System.EventArgs {
		public string KeyContainer { get{ return _KeyContainer; } }
		public int KeyType { get{ return _KeyType; } }
		public string AlgId { get{ return _AlgId; } }
		public int KeyLen { get{ return _KeyLen; } }

		internal string Charset = null;
		internal string _KeyContainer = null;
		internal int _KeyType = 0;
		internal string _AlgId = null;
		internal int _KeyLen = 0;
	}

	/// <summary>
	/// LogLevel, Message and LogType are returned exactly as the raising code set them.
	/// </summary>
	public class CertMgrLogEventArgs : System.EventArgs {
		public int LogLevel { get{ return _LogLevel; } }
		public string Message { get{ return _Message; } }
		public string LogType { get{ return _LogType; } }

		internal string Charset = null;
		internal int _LogLevel = 0;
		internal string _Message = null;
		internal string _LogType = null;
	}

	/// <summary>
	/// Holds a single store name; the Charset field is not read by its one getter.
	/// </summary>
	public class CertMgrStoreListEventArgs : System.EventArgs {
		public string CertStore { get{ return _CertStore; } }

		internal string Charset = null;
		internal string _CertStore = null;
	}

}

#pragma warning restore CA1416
