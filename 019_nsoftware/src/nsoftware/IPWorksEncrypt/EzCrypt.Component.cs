using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Threading;
using XmlEncryption;

namespace nsoftware.IPWorksEncrypt {
	// EzCryptErrorEventArgs Class

	/// <summary>
	/// The event will be fired if information about errors during data delivery is available.
	///
	/// <para><b>Remarks:</b></para>
	/// 
	/// The Error event occurs when some exceptional event has occurred. The ErrorCode
	/// and Description parameters contain details describing the event. If
	/// the AutoHandle setting is set to true, an exception is also thrown.
	/// Exceptions thrown from the Error event will be treated as fatal; the
	/// component will return control to the caller with the desired error. To
	/// return without the desired error set AutoHandle to true and do not throw an
	/// exception from the Error event handler.
	///
	/// </summary>
	public class EzCryptErrorEventArgs: EventArgs {
		// Charset

		/// <summary>
		/// Character set to be used for the event data.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Character set to be used for the event data. The default value is
		/// *, which indicates the value for
		/// Charset will be used.
		///
		/// </summary>
		public string Charset { 
			get { return _Charset; }
			internal set { _Charset = value; }
		}
	
		// ErrorCode

		/// <summary>
		/// An error code indicating the problem encountered.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// ErrorCode contains an error code indicating the problem that was encountered. If
		/// AutoHandle is set to true, an exception is thrown. Otherwise,
		/// the application can interrogate the error information. See Error Handling for more
		/// information about errors. 
		///
		/// </summary>
		public int ErrorCode { 
			get { return _ErrorCode; }
		}
	
		// Description

		/// <summary>
		/// A human-readable description of the error.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Description contains a human-readable description of the error reported in ErrorCode.
		/// 
		/// </summary>
		public string Description { 
			get { return _Description; }
		}
		internal string _Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	
		internal EzCryptErrorEventArgs() {}
	}

	// EzCryptProgressEventArgs Class

	/// <summary>
	/// Fired as blocks of a file transfer have been sent.
	///
	/// <para><b>Remarks:</b></para>
	/// 
	/// This event is fired as each block of data is sent or received to indicate the progress
	/// of the transfer.
	/// 
	/// </summary>
	public class EzCryptProgressEventArgs: EventArgs {
		// Charset

		/// <summary>
		/// Character set to be used for the event data.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Character set to be used for the event data. The default value is
		/// *, which indicates the value for
		/// Charset will be used.
		///
		/// </summary>
		public string Charset { 
			get { return _Charset; }
			internal set { _Charset = value; }
		}
	
		// BytesProcessed

		/// <summary>
		/// The total number of bytes processed so far.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// This parameter indicates the total number of bytes processed where "processed"
		/// means different things depending on whether we're encrypting or decrypting.
		/// 
		/// </summary>
		public long BytesProcessed { 
			get { return _BytesProcessed; }
		}
	
		// PercentProcessed

		/// <summary>
		/// The percentage of bytes processed.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// The percentage of bytes processed, from 0 to 100.
		/// 
		/// </summary>
		public int PercentProcessed { 
			get { return _PercentProcessed; }
		}
		internal string _Charset = null;
		internal long _BytesProcessed = 0;
		internal int _PercentProcessed = 0;
	
		internal EzCryptProgressEventArgs() {}
	}

	// ezCryptLicenseProvider Class
	internal sealed class EzCryptExtraValues : LicenseProvider {
		/// <summary>
		/// Resolves the licence for each new component. At runtime a key already saved in the
		/// context wins. It is wrapped as a NUL-terminated byte string and copied into the
		/// component's RuntimeLicense. If there is no saved key, the installed runtime licence is
		/// looked up and saved for later calls. A null context is the only case that returns null,
		/// which makes LicenseManager.Validate throw.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			EmbeddedLicense handle = null;
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string verLicKey = null;
				try {
					//User might have already called RuntimeLicense()
					verLicKey = context.GetSavedLicenseKey(type, null);
				} catch (Exception) {}
				if (verLicKey != null) {
					// The trailing "\0" terminates the key for byte-level consumers.
					// Encoding.Default is the machine's ANSI code page, so non-ASCII key
					// characters depend on the system locale.
					handle = new EmbeddedLicense(System.Text.Encoding.Default.GetBytes(verLicKey + "\0"));
					// Assumes the validated instance is an EzCrypt; any other instance type throws
					// InvalidCastException here.
					EzCrypt c = (EzCrypt)instance;
					c.RuntimeLicense = verLicKey;
				}
				if (handle != null) return handle;
			}
			//Otherwise:
			if (handle == null) {
				string runtimeLicense = null;
				int installedVersion = 0;
				try {
					//Check if we have a current license installed.
					runtimeLicense = LicenseHelper.GetRuntimeLicense(25, type, ref installedVersion);			
				} catch (Exception) {}
				// Saving the key lets the next GetLicense in the same context take the early
				// return above instead of repeating the lookup.
				if (runtimeLicense != null) context.SetSavedLicenseKey(type, runtimeLicense);
			}
			// Reached whenever no saved key was found, whether or not an installed licence exists.
			// Validate therefore succeeds here, and enforcement is left to RTKCheck.
			return new EmbeddedLicense(null);
		}
	}

	/// <summary>
	/// The EzCrypt component processes a file or buffer with the chosen algorithm.
	///
	/// <para><b>Syntax</b></para>
	/// <code>public class EzCrypt : System.ComponentModel.Component</code>
	/// 
	///	<para><b>Remarks:</b></para>
	/// 
	/// The EzCrypt component can be used to both encrypt or decrypt messages with multiple algorithms.
	///
	/// </summary>
	[LicenseProvider(typeof(nsoftware.IPWorksEncrypt.EzCryptExtraValues))]
	[DefaultEvent("OnProgress")]
	public class EzCrypt : System.ComponentModel.Component, IEncryptionComponent, IKeyEvents {
		private EncryptEngine2 obj;
		private object syncObj;
		private string rtk;
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		
		/// <summary>
		/// Any failure while obtaining the context is reported as "no context" (null), which sends
		/// the constructor to the plain Validate path.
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

		public EzCrypt() : this (null, null) {}
		public EzCrypt(string rtk) : this(null, rtk) {}
		public EzCrypt(IContainer container) : this(container, null) {}
		private bool rtk_pass = false;

		/// <summary>
		/// Order matters: the container owns the component first, then the engine is built and
		/// given defaults, then licensing runs. The defaults must match the DefaultValue attributes
		/// on the properties, or the designer will serialize values it considers changed.
		/// </summary>
		public EzCrypt(IContainer container, string rtk) {
			if (container != null) container.Add(this);
			try {
				syncObj = new object();
				obj = new EncryptEngine2(this, syncObj);
				obj.SetProductName("IPWorksEncrypt");
				obj.SetProductVersion("9149");
				//Set Property defaults
				obj.SetAlgorithm(( int )((EzCryptAlgorithms) EzCryptAlgorithms.ezAES));
				obj.SetCipherMode(( int )((EzCryptCipherModes) EzCryptCipherModes.cmCBC));
				obj.SetInputFileName("");
				obj.SetInputData(new byte[0]);
				obj.SetIv(new byte[0]);
				obj.SetKey(new byte[0]);
				obj.SetKeyPassword("");
				obj.SetOutputFileName("");
				obj.SetOverwriteOutput(false);
				obj.SetPaddingMode(( int )((EzCryptPaddingModes) EzCryptPaddingModes.pmPKCS7));
				obj.SetTextEncoded(false);
			}
			catch(EngineException) {}
			// An explicit key is checked immediately and only once (see RTKCheck). Without one,
			// the key comes from the licence provider, either through a temporary ASP.NET context
			// or directly.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// CurrentContext is process-wide, so swapping it is serialized on the
				// LicenseManager type lock. LockContext also stops other code from replacing it
				// during Validate.
				lock(typeof(LicenseManager)) {
					LicenseContext prev = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext =  new RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(EzCrypt), this);
					} catch (Exception) {
					} finally {
						// Unlock must come before restoring prev, because LicenseManager refuses
						// to change a locked context.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = prev;
					}
				}
			} else {
				// The returned licence is kept only so MyDispose can release it.
				lic=LicenseManager.Validate(typeof(EzCrypt), this);
			}
		}

		// About

		/// <summary>
		/// Information about the component.
		/// </summary>
		[DefaultValue("IPWorks Encrypt 2024 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutEzcryptTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			get {
				return "IPWorks Encrypt 2024 [Build 9149]";
			}
			// Assignments are ignored; the setter exists only so the designer can show the
			// property as editable.
			set {
			}
		}

		// RuntimeLicense

		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// This is the runtime license key (if any) that will be used by the control.
		/// 
		/// </summary>
		[Browsable(false)]
		[Category("EzCrypt")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
				get {

				// A non-empty key is cached and returned without another lookup.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}

				try {
					int securityUnitsUsed = 0;
					// Lookup failures are ignored and leave rtk unchanged.
					rtk = LicenseHelper.GetRuntimeLicense(25, typeof(EzCrypt), ref securityUnitsUsed);
				} catch (Exception) {
        }


				// The getter never returns null; an empty string means no key was found.
				return rtk==null?"":rtk; 
			}

			set { 

				// A null or empty value is ignored, so an existing key cannot be cleared this way.
				if (value != null && value.Length > 0) {
					rtk = value;
				}

				// "-" is the only value that clears the key, so the next get repeats the lookup.
				if (value == "-") rtk = null; 
			}
		}
		private void RTKCheck() {

			// The check runs at most once per instance. The flag is set only after the check
			// returns without throwing, so a failed check is repeated on the next call.
			if (!rtk_pass) {
				LicenseHelper.CheckIfLegalToUseRuntimeLicense(25, typeof(EzCrypt), rtk);
				rtk_pass = true;
			}

		}

		/// <summary>
		/// lic is nulled so a second dispose does not release it twice. obj is not nulled, so every
		/// Dispose call reaches obj.Dispose.
		/// </summary>
		private void MyDispose(){
			if (lic!=null) {lic.Dispose(); lic=null;}
			if (obj!=null) obj.Dispose();

		}

		// Dispose

		/// <summary>
		/// Dispose.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Clean up component.
		/// 
		/// </summary>
		///<param name="disposing">Set to true to dispose of all resources, false to release unmanaged resources only.</param>
		protected override void Dispose(bool disposing) {
			// base.Dispose runs even when releasing the licence or the engine throws.
			try { MyDispose(); }
			finally { base.Dispose(disposing); }
		}

		// OnError 

		/// <summary>
		/// Fired when information is available about errors during data delivery.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// The Error event occurs when some exceptional event has occurred. The ErrorCode
		/// and Description parameters contain details describing the event. If
		/// the AutoHandle setting is set to true, an exception is also thrown.
		/// Exceptions thrown from the Error event will be treated as fatal; the
		/// component will return control to the caller with the desired error. To
		/// return without the desired error set AutoHandle to true and do not throw an
		/// exception from the Error event handler.
		///
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, EzCryptErrorEventArgs e);		

		// FireError
		/// <summary>
		/// This method is included purely for your convenience.
		/// </summary>
		[
			EditorBrowsable(EditorBrowsableState.Never)
		]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				EzCryptErrorEventArgs e = new EzCryptErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// Events are marshalled only when a context is set and the caller is not
					// already running under that same context instance; otherwise the handler runs
					// on the calling thread.
					if (invoker != null && (invoker != SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					} else OnError(this, e);
				} catch (Exception ex) {
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.FireErrorBroke(exception);
				}
			}
		}

	// OnProgress 

		/// <summary>
		/// Fired as progress is made.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// This event is fired as each block of data is sent or received to indicate the progress
		/// of the transfer.
		/// 
		/// </summary>
		[Description("Fired as progress is made.")]
		public event OnProgressHandler OnProgress;
		public delegate void OnProgressHandler(object sender, EzCryptProgressEventArgs e);		

		// FireProgress
		/// <summary>
		/// This method is included purely for your convenience.
		/// </summary>
		[
			EditorBrowsable(EditorBrowsableState.Never)
		]
		public void FireProgress(long bytesProcessed, int percentProcessed) {
			if (OnProgress != null) {
				EzCryptProgressEventArgs e = new EzCryptProgressEventArgs();
				e.Charset = obj.GetCharset();
				e._BytesProcessed = bytesProcessed;
				e._PercentProcessed = percentProcessed;
				try {
					if (invoker != null && (invoker != SynchronizationContext.Current)) {
						InvokeEvent(OnProgress, e);
					} else OnProgress(this, e);
				} catch (Exception ex) {
					EngineException exception = new EngineException(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
					// For progress, the handler's failure is first raised through OnError so the
					// application sees it, then the engine is told to abort.
					ReportEventError(exception);
					obj.FireErrorBroke(exception);
				}
			}
		}
		/// <summary>
		/// Calls OnError directly on the current thread, bypassing InvokeThrough. Charset is left
		/// null in this path.
		/// </summary>
		private void ReportEventError(EngineException ce) {
			if (OnError != null) {
				EzCryptErrorEventArgs erea = new EzCryptErrorEventArgs();
				erea._ErrorCode = ce.GetErrorCode();
				erea._Description = ce.GetMessage();
				OnError(this, erea);
			}
		}

		private SynchronizationContext invoker = null;

		// InvokeThrough
		/// <summary>
		///	If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[
			Browsable(true),
			DefaultValue(null),
			Description("If set to a valid Control, all event calls are synchronized through it.")
		]
		public System.Threading.SynchronizationContext InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}
		/// <summary>
		/// Post is asynchronous, so the caller polls every 10 ms until the posted delegate has run.
		/// This makes event delivery synchronous from the engine's side. The finally block ensures
		/// the wait ends even if the handler throws. That exception is kept and rethrown on the
		/// caller's thread.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(delegate (object state) {
					try {
						onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
					} catch (Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				}, null);
				while (!finished) {
					ThreadWaiter.Wait(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		// SyncRoot
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Description("Gets or sets an object that can be used to synchronize access to this component.")
		]
		public System.Object SyncRoot {
			get {
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}


		// Algorithm
		
		/// <summary>
		/// The symmetric algorithm.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Specify the symetric algortithm to use.
		/// 
		/// </summary>
		
		[
		Browsable(true),
		Category("EzCrypt"),
		Description("The symmetric algorithm."),
		DefaultValue(EzCryptAlgorithms.ezAES),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public EzCryptAlgorithms Algorithm {
			get {
				try {
					return (EzCryptAlgorithms) obj.GetAlgorithmIndex();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetAlgorithm( (int) value );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// CipherMode
		
		/// <summary>
		/// The cipher mode of operation.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// This indicates the cipher mode of operation.
		/// 
		/// </summary>
		
		[
		Browsable(true),
		Category("EzCrypt"),
		Description("The cipher mode of operation."),
		DefaultValue(EzCryptCipherModes.cmCBC),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public EzCryptCipherModes CipherMode {
			get {
				try {
					return (EzCryptCipherModes) obj.GetCipherMode();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetCipherMode( (int) value );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// InputFile
		
		/// <summary>
		/// The file to process.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// When specified, this file will either be encrypted or decrypted depending
		/// on the method that is called.
		/// 
		/// </summary>
		
		[
		Browsable(true),
		Category("EzCrypt"),
		Description("The file to process."),
		DefaultValue(""),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string InputFile {
			get {
				try {
					return obj.GetInputFileName();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetInputFileName( value );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// InputMessageB
		
		/// <summary>
		/// The message to process.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// This message as a byte array will be either encrypted or decrypted depending
		/// on the method that is called. If InputFile has been set, the 
		/// component assumes InputFile was intended. The resulting message is available via OutputMessage or OutputMessageB.
		/// 
		/// </summary>
		
		[
		Browsable(false),
		Category("EzCrypt"),
		Description("The message to process."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public byte[] InputMessageB {
			get {
				try {
					return obj.GetInputData();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					// The array is cloned, so later changes by the caller do not reach the engine.
					// Null is passed through unchanged.
					obj.SetInputData( value != null ? (byte[]) value.Clone() : null );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// InputMessage
		
		/// <summary>
		/// The message to process.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// This message will be either encrypted or decrypted depending
		/// on the method that is called. If InputFile has been set, the 
		/// component assumes InputFile was intended. The resulting message is available via OutputMessage or OutputMessageB.
		/// 
		/// </summary>
		
		[
		Browsable(true),
		Category("EzCrypt"),
		Description("The message to process."),
		DefaultValue("")
		]
		public string InputMessage {
			get {
				try {
					// The string form is the same data converted through the engine's current
					// charset. Changing the charset between a set and a get can change the text
					// returned.
					return StringCodec.ConvertBytesToString( obj.GetInputData(), obj.GetCharset() );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetInputData( StringCodec.ConvertStringToBytes( value, obj.GetCharset() ) );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		/// <summary>
		/// Only the bytes from offset through offset+length are copied. For example, offset 2 and
		/// length 3 on a 10-byte array take bytes 2, 3 and 4.
		/// </summary>
		public void SetInputMessage(byte[] value, int offset, int length) {
			try {
				obj.SetInputData( ByteArrayHelper.CopyRange( value, offset, length ) );
			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}
		// IVB
		
		/// <summary>
		/// The initialization vector (IV).
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Specify the initialization vector (IV) when encrypting or decrypting with a symmetric algorithm. 
		/// 
		/// </summary>
		
		[
		Browsable(false),
		Category("EzCrypt"),
		Description("The initialization vector (IV)."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public byte[] IVB {
			get {
				try {
					return obj.GetIv();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetIv( value != null ? (byte[]) value.Clone() : null );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// IV
		
		/// <summary>
		/// The initialization vector (IV).
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Specify the initialization vector (IV) when encrypting or decrypting with a symmetric algorithm. 
		/// 
		/// </summary>
		
		[
		Browsable(true),
		Category("EzCrypt"),
		Description("The initialization vector (IV)."),
		DefaultValue("")
		]
		public string IV {
			get {
				try {
					return StringCodec.ConvertBytesToString( obj.GetIv(), obj.GetCharset() );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetIv( StringCodec.ConvertStringToBytes( value, obj.GetCharset() ) );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		public void SetIV(byte[] value, int offset, int length) {
			try {
				obj.SetIv( ByteArrayHelper.CopyRange( value, offset, length ) );
			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}
		// KeyB
		
		/// <summary>
		/// The secret key for the symmetric algorithm.
		/// </summary>
		
		[
		Browsable(false),
		Category("EzCrypt"),
		Description("The secret key for the symmetric algorithm."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public byte[] KeyB {
			get {
				try {
					return obj.GetKey();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetKey( value != null ? (byte[]) value.Clone() : null );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// Key
		
		/// <summary>
		/// The secret key for the symmetric algorithm.
		/// </summary>
		
		[
		Browsable(true),
		Category("EzCrypt"),
		Description("The secret key for the symmetric algorithm."),
		DefaultValue("")
		]
		public string Key {
			get {
				try {
					return StringCodec.ConvertBytesToString( obj.GetKey(), obj.GetCharset() );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetKey( StringCodec.ConvertStringToBytes( value, obj.GetCharset() ) );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		public void SetKey(byte[] value, int offset, int length) {
			try {
				obj.SetKey( ByteArrayHelper.CopyRange( value, offset, length ) );
			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}
		// KeyPassword
		
		/// <summary>
		/// A password to generate the Key and IV .
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Instead of setting Key and IV directly, the component can derive them from
		/// KeyPassword before encrypting or decrypting.
		/// 
		/// </summary>
		
		[
		Browsable(true),
		Category("AES"),
		Description("A password to generate the Key and IV ."),
		DefaultValue(""),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string KeyPassword {
			get {
				try {
					return obj.GetKeyPassword();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetKeyPassword( value );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// OutputFile
		
		/// <summary>
		/// The output file when encrypting or decrypting.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Specify an output file to have the encrypted/decrypted data written to a file rather than 
		/// have it returned via OutputMessage or OutputMessageB.
		/// 
		/// </summary>
		
		[
		Browsable(true),
		Category("EzCrypt"),
		Description("The output file when encrypting or decrypting."),
		DefaultValue(""),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public string OutputFile {
			get {
				try {
					return obj.GetOutputFileName();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetOutputFileName( value );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// OutputMessageB
		
		/// <summary>
		/// The output message after processing.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Upon completion of encrypting or decrypting, OutputMessage or OutputMessageB will hold
		/// the encrypted or decrypted data. If OutputFile is specified, OutputMessage and OutputMessageB should 
		/// not be used. 
		/// 
		/// </summary>
		
		[
		Browsable(false),
		Category("EzCrypt"),
		Description("The output message after processing."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		ReadOnly(true)
		]
		public byte[] OutputMessageB {
			get {
				try {
					return obj.GetOutput();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// OutputMessage
		
		/// <summary>
		/// The output message after processing.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Upon completion of encrypting or decrypting, OutputMessage or OutputMessageB will hold
		/// the encrypted or decrypted data. If OutputFile is specified, OutputMessage and OutputMessageB should 
		/// not be used. 
		/// 
		/// </summary>
		
		[
		Browsable(false),
		Category("EzCrypt"),
		Description("The output message after processing."),
		DefaultValue(""),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public string OutputMessage {
			get {
				try {
					return StringCodec.ConvertBytesToString( obj.GetOutput(), obj.GetCharset() );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// Overwrite
		
		/// <summary>
		/// Indicates whether or not the component should overwrite files.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// By default, the component checks for the existence of files and will fail
		/// if a file already exists. Setting Overwrite to true disables this 
		/// functionality.
		///
		/// 
		/// </summary>
		
		[
		Browsable(true),
		Category("EzCrypt"),
		Description("Indicates whether or not the component should overwrite files."),
		DefaultValue(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public bool Overwrite {
			get {
				try {
					return obj.GetOverwriteOutput();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetOverwriteOutput( value );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		// PaddingMode
		
		/// <summary>
		/// The padding mode.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// This determines the padding for block encryption algoruthms.  
		/// 
		/// </summary>
		
		[
		Browsable(true),
		Category("EzCrypt"),
		Description("The padding mode."),
		DefaultValue(EzCryptPaddingModes.pmPKCS7),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public EzCryptPaddingModes PaddingMode {
			get {
				try {
					return (EzCryptPaddingModes) obj.GetPaddingMode();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetPaddingMode( (int) value );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}

		// UseHex
		
		/// <summary>
		/// Whether input or output is hex encoded.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// When true, the input will be decoded from hex and/or the output will be hex encoded.
		/// 
		/// </summary>
		
		[
		Browsable(true),
		Category("EzCrypt"),
		Description("Whether input or output is hex encoded."),
		DefaultValue(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
		]
		public bool UseHex {
			get {
				try {
					return obj.IsTextEncoded();
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
			set {
				try {
					obj.SetTextEncoded( value );
				}
				catch(EngineException e) {
					throw new IPWorksEncryptException(e, "EzCrypt");
				}
			}
		}
	
		/// <summary>
		/// The informational keys are answered before RTKCheck, so they work without a validated
		/// runtime key. The comparisons are exact and case-sensitive.
		/// </summary>
		public string Config(string configurationString){
			if (configurationString == "NodeID") return NodeIdProvider.GetNodeInfo();
			if (configurationString == "BuildInfo") return "24.0.9149";
			if (configurationString == "MajorVersion") return "24";
			if (configurationString == "LicenseInfo") return LicenseHelper.GetLicenseInfo(25, typeof(EzCrypt), rtk, "");
			if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				// Everything after the '=' is passed on, possibly an empty string.
				LicenseHelper.SetEditionAndPlat(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// Matches any case and leading whitespace, but only in assignment form with '=' after
			// the name. A plain query skips the FIPS licence check.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.CheckFIPSLicenseRequirement(rtk);
			}
			// Every other setting goes to the engine only after the runtime key check has passed.
			RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}

		/// <summary>
		/// Decrypt a file or decrypt a message (as a byte array).
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Use this method to decrypt a file or message. 
		/// 
		/// If InputFile was specified before the method was called, the file will be decrypted and
		/// returned in either OutputFile or OutputMessageB/OutputMessage based on whether or not OutputFile
		/// was set.
		/// 
		/// If InputMessageB or InputMessage was set before the method was called, the message will be
		/// decrypted and returned in OutputMessageB or OutputMessage accordingly.
		/// 
		/// </summary>
		public void Decrypt() {
			RTKCheck();
			try {
				obj.DecryptStreams();
			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}

		/// <summary>
		/// Decrypt an input block.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Accepts an input buffer, decrypts it, and returns the decrypted result.
		/// 
		/// If there are multiple input blocks being used, such as with a stream, the last block should
		/// be indicated by setting <i>lastBlock</i> to true.
		/// 
		/// </summary>
		///<param name="inputBuffer">The block to decrypt.</param>
		///<param name="lastBlock">Indicates whether this is the final block.</param>
		///<returns>The decrypted (or partially decrypted) block.</returns>
		public byte[] DecryptBlock(byte[] inputBuffer, bool lastBlock) {

			RTKCheck();

			try {

				// Bytes may be held back until lastBlock is true, so the returned array can be
				// shorter than the input or empty.
				return obj.DecryptBytes( inputBuffer, lastBlock );

			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}
		
		/// <summary>
		/// Encrypt a file or encrypt a message (as a byte array).
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Use this method to encrypt a file or message. 
		/// 
		/// If InputFile was specified before the method was called, the file will be encrypted and
		/// returned in either OutputFile or OutputMessageB/OutputMessage based on whether or not OutputFile
		/// was set.
		/// 
		/// If InputMessageB or InputMessage was set before the method was called, the message will be
		/// encrypted and returned in OutputMessageB or OutputMessage accordingly.
		/// 
		/// </summary>
		public void Encrypt() {
			RTKCheck();
			try {
				obj.EncryptStreams();
			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}

		/// <summary>
		/// Encrypt an input block.
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// Accepts an input buffer, encrypts it, and returns the encrypted result.
		/// 
		/// If there are multiple input blocks being used, such as with a stream, the last block should
		/// be indicated by setting <i>lastBlock</i> to true.
		/// 
		/// </summary>
		///<param name="inputBuffer">The block to encrypt.</param>
		///<param name="lastBlock">Indicates whether this is the final block.</param>
		///<returns>The encrypted (or partially encrypted) block.</returns>
		public byte[] EncryptBlock(byte[] inputBuffer, bool lastBlock) {

			RTKCheck();

			try {

				// Padding is applied only when lastBlock is true; earlier calls can return fewer
				// bytes than supplied.
				return obj.EncryptBytes( inputBuffer, lastBlock );

			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}
		
		/// <summary>
		/// Reset internal state for reprocessing 
		///
		/// <para><b>Remarks:</b></para>
		/// 
		/// After calling DecryptBlock or EncryptBlock, use this method to reset internal state between
		/// blocks when data is being processed across multiple blocks, such as with a stream.
		/// 
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();

			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}

		/// <summary>
		/// Set input data from a stream 
		/// </summary>
		public void SetInputStream(System.IO.Stream inputStream) {
			RTKCheck();
			try {

				// The engine accepts only StreamAdapter, so the Stream is wrapped in one.
				obj.SetInputStream( inputStream == null ? null : new StreamAdapter(inputStream) );

			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}
		
		/// <summary>
		/// Set output from a stream 
		/// </summary>
		public void SetOutputStream(System.IO.Stream outputStream) {
			RTKCheck();
			try {

				obj.SetOutputStream( outputStream == null ? null : new StreamAdapter(outputStream) );

			}
			catch(EngineException e) {
				throw new IPWorksEncryptException(e, "EzCrypt");
			}
		}
		
		private License lic = null;
	}

}
