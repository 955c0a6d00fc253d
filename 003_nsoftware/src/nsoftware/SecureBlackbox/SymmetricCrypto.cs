/*
 * Wraps a Core.CryptoEngine and exposes its symmetric encryption and decryption as a component
 * with properties, methods and events. Every property accessor and method forwards to the engine
 * and turns Core.SecureBlackboxException2 into SecureBlackboxSymmetricCryptoException. Each method
 * first runs the runtime license check, at most once per instance, using the shared rtk_pass flag.
 * The Fire* methods turn engine calls into the public events, and any exception thrown by a
 * handler is stored on the engine through SetError. The async variants run the same engine calls
 * on a task, allow one of them at a time through asyncMethodName, and raise a matching completed
 * event.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	#pragma warning disable 1591
	/// <summary>
	/// Disposal releases resources only on the managed path through Dispose(bool), and the class
	/// declares no finalizer of its own.
	/// </summary>
	public class SymmetricCrypto : object, IDisposable, Core.ISecureBlackboxComponent, Core.ICryptoCore {
		#region Events

		/// <summary>
		/// Raised by FireSupercoreIntercept with the engine's name as Charset and the raw operation
		/// id, id and object passed through unchanged.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// Raised by FireError, and also by the other Fire* methods when their own handler throws,
		/// with error code -1.
		/// </summary>
		[Description("Reports errors during encryption or decryption.")]
		public event OnErrorHandler OnError;

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		/// <summary>
		/// Handlers may set Cancel on the event args, and FireProgress copies that flag back to the
		/// caller's cancel array.
		/// </summary>
		[Description("Reports the data encryption/decryption progress.")]
		public event OnProgressHandler OnProgress;

		/// <summary>
		/// The six completed events are raised from inside each async task's finally block, on
		/// success and on failure alike. Attaching one changes failure handling: the task completes
		/// instead of faulting.
		/// </summary>
		public event OnDecryptCompletedHandler DecryptCompleted;

		public event OnDecryptFileCompletedHandler DecryptFileCompleted;

		public event OnDecryptStreamCompletedHandler DecryptStreamCompleted;

		public event OnEncryptCompletedHandler EncryptCompleted;

		public event OnEncryptFileCompletedHandler EncryptFileCompleted;

		public event OnEncryptStreamCompletedHandler EncryptStreamCompleted;

		#endregion

		#region Fields

		/// <summary>
		/// The engine that every property and method forwards to. It is built in the constructor
		/// with this instance and syncObj.
		/// </summary>
		private Core.CryptoEngine obj;
		/// <summary>
		/// Lock object handed to the engine at construction. SyncRoot reads and writes the engine's
		/// context, not this field.
		/// </summary>
		private object syncObj;

		#endregion

		#region Constructor & Destructor

		/// <summary>
		/// Each shorter constructor passes null for whichever of container and rtk it omits.
		/// </summary>
		public SymmetricCrypto() : this(null, null) {
		}
		public SymmetricCrypto(string rtk) : this(null, rtk) {
		}

		public SymmetricCrypto(IContainer container) : this(container, null) {
		}

		/// <summary>
		/// Name of the async operation in flight, or empty when none is running. All six async
		/// methods share it, so only one async operation of any kind can be outstanding at a time.
		/// </summary>
		private string asyncMethodName = "";

		/// <summary>
		/// A non-null container gets a ContainerHandle wrapping this instance. The engine then
		/// receives its default settings, and the license state is decided last.
		/// </summary>
		public SymmetricCrypto(IContainer container, string rtk) {
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}

			// Runs before the engine is created, so the endpoint is connected before any engine
			// setter is called.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			// These defaults match the DefaultValue attributes on the properties: AES256 for
			// EncryptionAlgorithm, SHA256 through SetEncAlgorithmName for HashAlgorithm, an empty
			// MAC algorithm and a tag size of 16. Only SecureBlackboxException2 is caught here,
			// and any other exception type propagates out of the constructor.
			try {
				syncObj = new object();
				obj = new Core.CryptoEngine(this, syncObj);
				obj.SetAlgorithmName("AES256");
				obj.SetDirty(false);
				obj.SetEncAlgorithmName("SHA256");
				obj.SetInputEncoding(0);
				obj.SetHashAlgorithmName("");
				obj.SetSymmetricMode(0);
				obj.SetOutputEncoding(0);
				obj.SetPadding(1);
				obj.SetPayloadSize(0);
				obj.SetTagSize(16);

			} catch (Core.SecureBlackboxException2 ) {
				// Any exception at this point is ignored
			}
			

			{
				// When the license checker reports support, rtk_pass is set and every later call
				// skips the check. Otherwise a non-null rtk is checked and stored right away. With
				// a null rtk, rtk_pass stays false, so the first method call runs
				// CheckRuntimeLicense with whatever the rtk field holds by then.
				if (Core.LicenseChecker.IsSupported()) {
					rtk_pass = true; 
				// proceed with no checks
				} else {

					if (rtk != null) {
						this.rtk = rtk;
						Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);
						rtk_pass = true;
						Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
						return;
					}

				}
			}
		}
		#endregion
		
		# region Runtime License

		[Category("SymmetricCrypto")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A non-empty cached key is returned at once. Otherwise a lookup is attempted and any
			// exception it throws is ignored. A non-empty result is pushed to the endpoint, and
			// the getter returns "" rather than null. The bPromoted out value is not used.
			get 			{
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int bPromoted = 0;
					rtk = Core.RuntimeLicenseStore.LookupRuntimeLicense(404, typeof(SymmetricCrypto), ref bPromoted);
				}
				catch (Exception ) {
					// ignore.
				}
				if (!string.IsNullOrEmpty(rtk)) {
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				if (rtk != null) {
					return rtk;
				}
				return "";
			}
			// Besides the "-" case, a null or empty value is ignored and the current key stays in
			// place. Any other value replaces rtk and is pushed to the endpoint.
			set {
				// A value of '-' clears the runtime license.
				if (value == "-") {
					this.rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				// Normal path
				if (value != null && value.Length > 0) {
					this.rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}
		#endregion

		#region IDisposable

		/// <summary>
		/// MyDispose runs only when disposing is true. A call with false does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

		/// <summary>
		/// Disposes lob and clears its reference, then disposes the engine when it exists.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}

			if (obj != null) {
				obj.Dispose();
			}
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
		private System.ComponentModel.License lob = null;
		/// <summary>
		/// Runtime license key. It stays null until it is given to the constructor, set through
		/// RuntimeLicense or found by the RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true once the license check has passed or is not needed, and stays true. Every
		/// public method tests it before touching the engine.
		/// </summary>
		private bool rtk_pass;

  		/// <summary>
  		/// Reads and writes the engine's context object, not the syncObj created in the
  		/// constructor.
  		/// </summary>
  		[Browsable(false)]
  		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
  		public object SyncRoot {
		     get {
		        return obj.GetContext();
		     }
		     set {
		        obj.SetContext(value);
		     }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if(OnSupercoreIntercept != null) {
				SymmetricCryptoSupercoreInterceptEventArgs _ea = new SymmetricCryptoSupercoreInterceptEventArgs();
				_ea.Charset = obj.GetName();
				_ea._opId = opId;
				_ea._id = id;
				_ea._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, _ea);
				} catch (Exception e) {
			Core.SecureBlackboxException2 _ex = new Core.SecureBlackboxException2(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e.Message);
			if (OnError != null) {
				SymmetricCryptoErrorEventArgs _eve = new SymmetricCryptoErrorEventArgs();
				_eve._ErrorCode = _ex.GetErrorCode();
				_eve._Description = _ex.GetDescription();
						OnError(this, _eve);
			}
			obj.SetError(_ex);
			}
		}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if(OnError != null) {
				SymmetricCryptoErrorEventArgs _ea = new SymmetricCryptoErrorEventArgs();
				_ea.Charset = obj.GetName();
				_ea._ErrorCode = errorCode;
				_ea._Description = description;
				try {
					OnError(this, _ea);
				} catch (Exception e) {
			Core.SecureBlackboxException2 _ex = new Core.SecureBlackboxException2(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
			obj.SetError(_ex);
		}
		}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if(OnNotification != null) {
				SymmetricCryptoNotificationEventArgs _ea = new SymmetricCryptoNotificationEventArgs();
				_ea.Charset = obj.GetName();
				_ea._EventID = eventID;
				_ea._EventParam = eventParam;
				try {
					OnNotification(this, _ea);
				} catch (Exception e) {
			Core.SecureBlackboxException2 _ex = new Core.SecureBlackboxException2(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);
			if (OnError != null) {
				SymmetricCryptoErrorEventArgs _eve = new SymmetricCryptoErrorEventArgs();
				_eve._ErrorCode = _ex.GetErrorCode();
				_eve._Description = _ex.GetDescription();
						OnError(this, _eve);
			}
			obj.SetError(_ex);
			}
		}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel) {
			if(OnProgress != null) {
				SymmetricCryptoProgressEventArgs _ea = new SymmetricCryptoProgressEventArgs();
				_ea.Charset = obj.GetName();
				_ea._Total = total;
				_ea._Current = current;
				_ea._Cancel = cancel[0];
				try {
					OnProgress(this, _ea);
				} catch (Exception e) {
			Core.SecureBlackboxException2 _ex = new Core.SecureBlackboxException2(e, -1, "An unhandled error occurred in the Progress event handler: " + e.Message);
			if (OnError != null) {
				SymmetricCryptoErrorEventArgs _eve = new SymmetricCryptoErrorEventArgs();
				_eve._ErrorCode = _ex.GetErrorCode();
				_eve._Description = _ex.GetDescription();
						OnError(this, _eve);
			}
			obj.SetError(_ex);
			}
		// The write-back happens even when the handler threw, so a Cancel set before the exception
		// still takes effect.
		cancel[0] = _ea._Cancel;
		}
		}
		
		#region Properties

		[Category("SymmetricCrypto")]
		[Description("The key to use for the cryptographic operation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public CryptoKey Key {
			get {
		  		try {
					Core.CryptoKey2 ret = obj.GetKeyHolder()
		;return ret != null ? new CryptoKey(ret) : null; 
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetKeyHolder(value != null ? value.Unwrap() : null);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKey() {
			return Key != null;
		}

		[Category("SymmetricCrypto")]
		[Description("Provides Associated Data for AEAD algorithms.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] AssociatedData {
			get {
		  		try {
					return obj.GetAssociatedData();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetAssociatedData(value != null ? (byte[]) value.Clone() : null);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("The block size of the chosen symmetric cipher.")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BlockSize {
			get {
		  		try {
					return obj.GetBlockSize();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("The encryption algorithm to use for encrypting the data.")]
		[DefaultValue("AES256")]
		[Browsable(true)]
		public string EncryptionAlgorithm {
			get {
		  		try {
					return obj.GetAlgorithmName();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetAlgorithmName(value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("Reserved.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool FIPSMode {
			get {
		  		try {
					return obj.GetDirty();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetDirty(value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("The hash algorithm to use during encryption.")]
		[DefaultValue("SHA256")]
		[Browsable(true)]
		public string HashAlgorithm {
			get {
		  		try {
					return obj.GetEncAlgorithmName();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetEncAlgorithmName(value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("The encoding to apply to the input data.")]
		[DefaultValue(SymmetricCryptoInputEncodings.cetDefault)]
		[Browsable(true)]
		public SymmetricCryptoInputEncodings InputEncoding {
			get {
		  		try {
					return (SymmetricCryptoInputEncodings) obj.GetInputEncoding();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetInputEncoding((int) value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("Returns the cryptographic key size in bytes.")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int KeySize {
			get {
		  		try {
					return obj.GetDefaultKeySize();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("The (H)MAC algorithm to use during encryption.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string MACAlgorithm {
			get {
		  		try {
					return obj.GetHashAlgorithmName();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetHashAlgorithmName(value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("Specifies the symmetric cipher mode of operation.")]
		[DefaultValue(SymmetricCryptoModes.scmDefault)]
		[Browsable(true)]
		public SymmetricCryptoModes Mode {
			get {
		  		try {
					return (SymmetricCryptoModes) obj.GetSymmetricMode();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetSymmetricMode((int) value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("Specifies the Nonce value to employ.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public byte[] Nonce {
			get {
		  		try {
					return obj.GetNonce();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetNonce(value != null ? (byte[]) value.Clone() : null);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("The encoding to apply to the output data.")]
		[DefaultValue(SymmetricCryptoOutputEncodings.cetDefault)]
		[Browsable(true)]
		public SymmetricCryptoOutputEncodings OutputEncoding {
			get {
		  		try {
					return (SymmetricCryptoOutputEncodings) obj.GetOutputEncoding();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetOutputEncoding((int) value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("The padding type to apply to the encrypted data.")]
		[DefaultValue(SymmetricCryptoPaddings.scpPKCS5)]
		[Browsable(true)]
		public SymmetricCryptoPaddings Padding {
			get {
		  		try {
					return (SymmetricCryptoPaddings) obj.GetPadding();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetPadding((int) value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("Specifies the payload size, in bytes.")]
		[DefaultValue(0)]
		[Browsable(true)]
		public int PayloadSize {
			get {
		  		try {
					return obj.GetPayloadSize();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetPayloadSize(value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("Returns true if the selected algorithms works as a stream cipher.")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool StreamCipher {
			get {
		  		try {
					return obj.IsBlockCipher();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}

		[Category("SymmetricCrypto")]
		[Description("Specifies the AEAD tag size, in bytes.")]
		[DefaultValue(16)]
		[Browsable(true)]
		public int TagSize {
			get {
		  		try {
					return obj.GetTagSize();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
			set {
				try {
					obj.SetTagSize(value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxSymmetricCryptoException(ex);
				}
			}
		}
		#endregion
		#region Menu methods
		
		/// <summary>
		/// The license check runs first, even for "NodeID". Only that exact, case-sensitive string
		/// is answered locally from the node identity provider, and every other string goes to the
		/// engine's HandleConfig.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID") {
				return NodeInfo.NodeIdentityProvider.GetNodeID();
			}
			try {
				return obj.HandleConfig(configurationString);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// Every synchronous method uses the same shape: the one-time license check, then a direct
		/// forward to the engine, then wrapping of engine exceptions.
		/// </summary>
		public byte[] Decrypt(byte[] buffer) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				return obj.Decrypt(buffer);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// The license check and the busy check both run on the calling thread, so a second async
		/// call throws InvalidOperationException before any task is created. asyncMethodName is
		/// cleared in finally before DecryptCompleted fires, so a completed handler can start
		/// another async operation.
		/// </summary>
		public Task<byte[]> DecryptAsync(byte[] buffer) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "DecryptAsync";
			// Only Core.SecureBlackboxException2 is captured and reported. On failure with a
			// DecryptCompleted handler attached the task completes with a null result, and the
			// error is visible only through the handler's ErrorCode and Description; without a
			// handler the task faults.
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null; byte[] retVal = null;
				try {
					retVal = obj.Decrypt(buffer);
				} catch (Core.SecureBlackboxException2 e) {
					ex = e;
					if (DecryptCompleted == null) throw new SecureBlackboxSymmetricCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (DecryptCompleted != null) {
						SymmetricCryptoAsyncCompletedEventArgs _ea = new SymmetricCryptoAsyncCompletedEventArgs();
						if (ex != null) {
							_ea._ErrorCode = ex.GetErrorCode();
							_ea._Description = ex.GetDescription();
						}
						DecryptCompleted(this, _ea);
					}
				}
				return retVal;
			});
		}
		
		/// <summary>
		/// The paths are passed to the engine unchanged, and no checks are made here.
		/// </summary>
		public void DecryptFile(string sourceFile, string destFile) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				obj.DecryptFile(sourceFile, destFile);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// Works like DecryptAsync but has no result. On failure the task faults when no
		/// DecryptFileCompleted handler is attached, and otherwise completes with the error carried
		/// in the event args.
		/// </summary>
		public Task DecryptFileAsync(string sourceFile, string destFile) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "DecryptFileAsync";
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null;
				try {
					obj.DecryptFile(sourceFile, destFile);
				} catch (Core.SecureBlackboxException2 e) {
					ex = e;
					if (DecryptFileCompleted == null) throw new SecureBlackboxSymmetricCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (DecryptFileCompleted != null) {
						SymmetricCryptoAsyncCompletedEventArgs _ea = new SymmetricCryptoAsyncCompletedEventArgs();
						if (ex != null) {
							_ea._ErrorCode = ex.GetErrorCode();
							_ea._Description = ex.GetDescription();
						}
						DecryptFileCompleted(this, _ea);
					}
				}
			});
		}
		
		/// <summary>
		/// The wrapper keeps no state between DecryptInit, DecryptUpdate and DecryptFinal. Each is
		/// a direct forward, so any rules about their order rest with the engine.
		/// </summary>
		public byte[] DecryptFinal() {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				return obj.DecryptFinal();
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		public void DecryptInit() {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				obj.DecryptInit();
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// Both streams are handed to the engine as they are. This method neither repositions nor
		/// disposes them.
		/// </summary>
		public void DecryptStream(System.IO.Stream sourceStream, System.IO.Stream destStream) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				obj.DecryptStream(sourceStream, destStream);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// Follows the DecryptFileAsync pattern, with DecryptStreamCompleted as the event whose
		/// presence decides between faulting and completing.
		/// </summary>
		public Task DecryptStreamAsync(System.IO.Stream sourceStream, System.IO.Stream destStream) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "DecryptStreamAsync";
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null;
				try {
					obj.DecryptStream(sourceStream, destStream);
				} catch (Core.SecureBlackboxException2 e) {
					ex = e;
					if (DecryptStreamCompleted == null) throw new SecureBlackboxSymmetricCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (DecryptStreamCompleted != null) {
						SymmetricCryptoAsyncCompletedEventArgs _ea = new SymmetricCryptoAsyncCompletedEventArgs();
						if (ex != null) {
							_ea._ErrorCode = ex.GetErrorCode();
							_ea._Description = ex.GetDescription();
						}
						DecryptStreamCompleted(this, _ea);
					}
				}
			});
		}
		
		/// <summary>
		/// Forwards one chunk to the engine and returns what the engine produces for it.
		/// </summary>
		public byte[] DecryptUpdate(byte[] buffer) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				return obj.DecryptUpdate(buffer);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// The action id and parameters pass through as free-form strings, and the engine's string
		/// result is returned unchanged.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				return obj.DoAction(actionID, actionParams);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// One-shot encryption of the whole buffer. It is the mirror of Decrypt.
		/// </summary>
		public byte[] Encrypt(byte[] buffer) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				return obj.Encrypt(buffer);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// Follows the same single-operation rule and error reporting as DecryptAsync. On failure
		/// the task result is null, or the task faults when no EncryptCompleted handler is attached.
		/// </summary>
		public Task<byte[]> EncryptAsync(byte[] buffer) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptAsync";
			// retVal stays null when the engine throws, and that null becomes the task's result
			// when EncryptCompleted is attached.
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null; byte[] retVal = null;
				try {
					retVal = obj.Encrypt(buffer);
				} catch (Core.SecureBlackboxException2 e) {
					ex = e;
					if (EncryptCompleted == null) throw new SecureBlackboxSymmetricCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (EncryptCompleted != null) {
						SymmetricCryptoAsyncCompletedEventArgs _ea = new SymmetricCryptoAsyncCompletedEventArgs();
						if (ex != null) {
							_ea._ErrorCode = ex.GetErrorCode();
							_ea._Description = ex.GetDescription();
						}
						EncryptCompleted(this, _ea);
					}
				}
				return retVal;
			});
		}
		
		/// <summary>
		/// Mirror of DecryptFile, with the same direct forwarding of both paths.
		/// </summary>
		public void EncryptFile(string sourceFile, string destFile) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				obj.EncryptFile(sourceFile, destFile);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// Mirror of DecryptFileAsync. It shares asyncMethodName, so it cannot overlap any other
		/// async call on this instance.
		/// </summary>
		public Task EncryptFileAsync(string sourceFile, string destFile) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptFileAsync";
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null;
				try {
					obj.EncryptFile(sourceFile, destFile);
				} catch (Core.SecureBlackboxException2 e) {
					ex = e;
					if (EncryptFileCompleted == null) throw new SecureBlackboxSymmetricCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (EncryptFileCompleted != null) {
						SymmetricCryptoAsyncCompletedEventArgs _ea = new SymmetricCryptoAsyncCompletedEventArgs();
						if (ex != null) {
							_ea._ErrorCode = ex.GetErrorCode();
							_ea._Description = ex.GetDescription();
						}
						EncryptFileCompleted(this, _ea);
					}
				}
			});
		}
		
		/// <summary>
		/// Like DecryptFinal, this is a stateless forward that closes whatever encryption the
		/// engine has open.
		/// </summary>
		public byte[] EncryptFinal() {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				return obj.EncryptFinal();
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// Like DecryptInit, this is a direct forward. The wrapper records nothing about the
		/// operation being started.
		/// </summary>
		public void EncryptInit() {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				obj.EncryptInit();
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// Streams are handed to the engine as given, as in DecryptStream.
		/// </summary>
		public void EncryptStream(System.IO.Stream sourceStream, System.IO.Stream destStream) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				obj.EncryptStream(sourceStream, destStream);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// Mirror of DecryptStreamAsync, reporting through EncryptStreamCompleted.
		/// </summary>
		public Task EncryptStreamAsync(System.IO.Stream sourceStream, System.IO.Stream destStream) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "EncryptStreamAsync";
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null;
				try {
					obj.EncryptStream(sourceStream, destStream);
				} catch (Core.SecureBlackboxException2 e) {
					ex = e;
					if (EncryptStreamCompleted == null) throw new SecureBlackboxSymmetricCryptoException(e);
				} finally {
					asyncMethodName = "";
					if (EncryptStreamCompleted != null) {
						SymmetricCryptoAsyncCompletedEventArgs _ea = new SymmetricCryptoAsyncCompletedEventArgs();
						if (ex != null) {
							_ea._ErrorCode = ex.GetErrorCode();
							_ea._Description = ex.GetDescription();
						}
						EncryptStreamCompleted(this, _ea);
					}
				}
			});
		}
		
		/// <summary>
		/// Forwards one plaintext chunk and returns the engine's output for it.
		/// </summary>
		public byte[] EncryptUpdate(byte[] buffer) {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				return obj.EncryptUpdate(buffer);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}
		
		/// <summary>
		/// Goes through the same license check as every other method before it asks the engine to
		/// reset.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {Core.RuntimeLicenseStore.CheckRuntimeLicense(404, typeof(SymmetricCrypto), rtk);rtk_pass = true;}
			try {
				obj.Reset();
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxSymmetricCryptoException(ex);
			}
		}

		#endregion

		#region Delegates

		/// <summary>
		/// All six completed handlers share SymmetricCryptoAsyncCompletedEventArgs, whose ErrorCode
		/// and Description are filled only when the engine call threw.
		/// </summary>
		public delegate void OnDecryptCompletedHandler(object sender, SymmetricCryptoAsyncCompletedEventArgs e);
		public delegate void OnDecryptFileCompletedHandler(object sender, SymmetricCryptoAsyncCompletedEventArgs e);
		public delegate void OnDecryptStreamCompletedHandler(object sender, SymmetricCryptoAsyncCompletedEventArgs e);
		public delegate void OnEncryptCompletedHandler(object sender, SymmetricCryptoAsyncCompletedEventArgs e);
		public delegate void OnEncryptFileCompletedHandler(object sender, SymmetricCryptoAsyncCompletedEventArgs e);
		public delegate void OnEncryptStreamCompletedHandler(object sender, SymmetricCryptoAsyncCompletedEventArgs e);
		public delegate void OnErrorHandler(object sender, SymmetricCryptoErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, SymmetricCryptoNotificationEventArgs e);
		public delegate void OnProgressHandler(object sender, SymmetricCryptoProgressEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, SymmetricCryptoSupercoreInterceptEventArgs e);

		#endregion
	}
}
