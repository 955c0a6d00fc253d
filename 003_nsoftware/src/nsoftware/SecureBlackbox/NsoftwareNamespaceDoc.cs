/*
 * Exposes Office document encryption as a component, OfficeEncryptor, which forwards its
 * properties and methods to a Core.EncryptionEngine instance and rethrows engine errors as
 * SecureBlackboxOfficeEncryptorException. The engine holds the output target, password, encryption
 * type, algorithm and key-derivation settings, with extra parameters reachable through GetConfig
 * and SetConfig. EncryptDocument opens the input and checks that it can be encrypted with the
 * chosen type. It then attaches one format-specific encryption handler and writes the result to a
 * file, a caller stream or OutputBytes. The wrapper passes itself to the engine as container, so
 * engine notifications come back through FireNotification. Runtime key registration happens in the
 * constructor, or lazily before the first Config, DoAction, Encrypt, EncryptAsync or Reset call.
 */
using System;

namespace nsoftware.SecureBlackbox
{

	/// <summary>
	/// Encrypts Office documents.
	/// </summary>
	/// <remarks>
	/// <p>OfficeEncryptor can encrypt a wide variety of Microsoft Office documents
	/// using the main security schemes Microsoft Office supports. It detects the document format automatically,
	/// and supports the following types of encryption:</p>
	/// <ul>
	/// <li>Legacy RC4 (binary Office documents)</li>
	/// <li>RC4 CryptoAPI (binary Office documents)</li>
	/// <li>Standard encryption (Office Open XML documents)</li>
	/// <li>Agile encryption (Office Open XML documents)</li>
	/// <li>OpenDocument encryption</li>
	/// </ul>
	/// <p><b>Encrypting an Office document</b></p>
	/// <p>OfficeEncryptor's usage is very straightforward: specify the InputFile to be encrypted, the OutputFile which will receive the
	/// encrypted content, and the Password securing the document:</p>
	/// <p><pre>encr.InputFile = "mydocument.docx";
	/// encr.OutputFile = "mydocument.enc.docx";
	/// encr.Password = "password";
	/// encr.Encrypt();</pre></p>
	/// <p><b>Advanced settings</b></p>
	/// <p>OfficeEncryptor supports a few advanced options allowing for fine-tuning the encryption parameters.</p>
	/// <p><b>Specifying exact encryption algo</b></p>
	/// <p>By default, OfficeEncryptor chooses an algorithm suited for the specific document type and encryption type,
	/// but it also allows for specifying an exact algorithm to use.</p>
	/// <p><pre>encr.EncryptionAlgorithm = "AES-128";</pre></p>
	/// </remarks>
	public class OfficeEncryptor : System.IDisposable, Core.IErrorLogEvents, Core.ISupercoreEvents
	{
		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>    
		[System.ComponentModel.Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// Information about errors during signing.
		/// </summary>    
		[System.ComponentModel.Description("Information about errors during signing.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>    
		[System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		/// <summary>
		/// Raised only by EncryptAsync, once per call when a handler is attached, after the work
		/// ends; the synchronous Encrypt never raises it.
		/// </summary>
		public event OnEncryptCompletedHandler EncryptCompleted;
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>    
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			// SyncRoot is not the syncObj handed to the engine in the constructor; both accessors
			// read and write whatever the engine keeps through GetContext and SetContext.
			get { return obj.GetContext(); }
			set { obj.SetContext(value); }
		}

		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Static and shared by every instance; nothing in this class assigns it, so GetHttpContext
		/// falls through to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Returns httpCtx when non-null, otherwise GetHttpContextBase's result, which here is
		/// null; any exception during the lookup also yields null instead of propagating.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Raises OnSupercoreIntercept with the operation id, identifier and underlying object, and
		/// does nothing when no handler is attached; exceptions from the handler do not reach the
		/// caller of this method.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {if (OnSupercoreIntercept != null){OfficeEncryptorSupercoreInterceptEventArgs e = new OfficeEncryptorSupercoreInterceptEventArgs();e.Charset = this.obj.GetName();e._opId = opId; e._id = id; e._obj = sbbObj;try {OnSupercoreIntercept(this, e);} catch (System.Exception err) {
				// A handler exception is wrapped with error code -1 and a message naming the
				// event, passed to OnError when one is attached (an exception from OnError itself
				// is not caught here), and then stored on the engine with SetError.
				Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(err, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + err.Message);if (OnError != null) {OfficeEncryptorErrorEventArgs f = new OfficeEncryptorErrorEventArgs();f._ErrorCode = ex.GetErrorCode(); f._Description = ex.GetDescription(); OnError(this, f);}this.obj.SetError(ex);}}}

		/// <summary>
		/// Same pattern as FireSupercoreIntercept, except that an exception from the OnError
		/// handler is only stored with SetError and never routed back to OnError, since that would
		/// re-enter the handler that just failed.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {if (OnError != null){OfficeEncryptorErrorEventArgs e = new OfficeEncryptorErrorEventArgs();e.Charset = this.obj.GetName();e._ErrorCode = errorCode; e._Description = description; try {OnError(this, e);} catch (System.Exception err) {
				Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(err, -1, "An unhandled error occurred in the Error event handler: " + err.Message);this.obj.SetError(ex);}}}

		/// <summary>
		/// Called by the engine through its Host5 reference, for example with "DocumentLoaded" once
		/// EncryptDocument has opened the input; handler exceptions are treated as in
		/// FireSupercoreIntercept.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {if (OnNotification != null){OfficeEncryptorNotificationEventArgs e = new OfficeEncryptorNotificationEventArgs();e.Charset = this.obj.GetName();e._EventID = eventID; e._EventParam = eventParam; try {OnNotification(this, e);} catch (System.Exception err) {
				Core.SecureBlackboxErrorBase ex = new Core.SecureBlackboxErrorBase(err, -1, "An unhandled error occurred in the Notification event handler: " + err.Message);if (OnError != null) {OfficeEncryptorErrorEventArgs f = new OfficeEncryptorErrorEventArgs();f._ErrorCode = ex.GetErrorCode(); f._Description = ex.GetDescription(); OnError(this, f);}this.obj.SetError(ex);}}}

		/// <summary>
		/// The engine that holds the settings and performs the encryption; most public members
		/// below forward to it and translate its SecureBlackboxErrorBase into
		/// SecureBlackboxOfficeEncryptorException.
		/// </summary>
		private Core.EncryptionEngine obj;

		/// <summary>
		/// Per-instance lock object handed to the engine constructor; the wrapper itself never
		/// locks on it.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Runtime key, set by the constructor when one is passed, by the RuntimeLicense setter, or
		/// by the getter's key-store lookup; null means none is known yet.
		/// </summary>
		private string rtk;

		/// <summary>
		/// Becomes true once key handling is settled: FeatureFlags.IsSupported returned true, a key
		/// was passed to the constructor, or a guarded method already registered. Each guarded
		/// method checks it before its work.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// Released and nulled by MyDispose; nothing in this class assigns it.
		/// </summary>
		private System.ComponentModel.License lob = null;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public OfficeEncryptor() : this((System.ComponentModel.IContainer)null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="rtk">Runtime license key.</param>
		public OfficeEncryptor(string rtk) : this((System.ComponentModel.IContainer)null, rtk)
		{
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public OfficeEncryptor(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		/// <summary>
		/// Name of the async operation in progress, or empty when none; EncryptAsync sets it on
		/// entry and clears it in its task's finally block, which is how overlapping calls on one
		/// instance are rejected.
		/// </summary>
		string asyncMethodName = "";

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public OfficeEncryptor(System.ComponentModel.IContainer container, string rtk)
		{
			// A supplied designer container receives a ContainerHandle wrapping this component,
			// not the component itself.
			if (container != null)
			{
				container.Add(new ContainerHandle(this));
			}
			// Every constructor overload chains here, so this connection is made before the engine
			// exists, whichever overload is used.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			// Engine errors during setup are swallowed here, so construction always goes on to the
			// license steps below.
			try
			{
				this.syncObj = new object();
				// The wrapper passes itself as container; because it implements IErrorLogEvents,
				// the engine keeps it as Host5 and can call FireNotification.
				this.obj = new Core.EncryptionEngine(this, this.syncObj);
				// Brings the engine to the values named by the DefaultValue attributes of
				// EncryptionAlgorithm, FIPSMode, InputFile, OutputFile and Password; "Default"
				// becomes algorithm id 0 inside SetEncryptionAlgorithm.
				this.obj.SetEncryptionAlgorithm("Default"); this.obj.SetEncryptionType(0); this.obj.SetDirty(false); this.obj.SetInputFileName(""); this.obj.SetOutputFile(""); this.obj.SetPassword("");
			}
			catch (Core.SecureBlackboxErrorBase)
			{
			}
			// When IsSupported returns true, the key steps are skipped and rtk stays null, but
			// rtk_pass is set, so the guarded methods never register a key.
			if (Core.FeatureFlags.IsSupported())
			{
				this.rtk_pass = true;
				return;
			}

			// A passed key is stored, registered under id 815 for this type and sent to the
			// endpoint. Without one, rtk_pass stays false and the first guarded call registers
			// whatever rtk holds at that moment.
			if (rtk != null)
			{
				this.rtk = rtk;
				Core.RuntimeKeyStore.RegisterRuntimeKey(815, typeof(OfficeEncryptor), rtk);
				this.rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// Disposes lob and the engine; obj is not set to null afterwards.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null) { lob.Dispose(); lob = null; }
			if (obj != null) obj.Dispose();
		}
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Category("OfficeEncryptor")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense
		{
			get
			{
				// A cached non-empty key is returned without consulting the key store.
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
				try
				{
					// keyState exists only to satisfy the ref parameter and its returned value is
					// never read; an exception from the lookup is ignored and leaves rtk as it
					// was.
					int keyState = 0;
					this.rtk = Core.RuntimeKeyStore.GetRuntimeKey(815, typeof(OfficeEncryptor), ref keyState);
				}
				catch (System.Exception) { }
				// Only a non-empty key is pushed to the endpoint. A null or empty result makes the
				// getter return "" and leaves rtk unusable as a cache, so the next read queries
				// the store again.
				if (!string.IsNullOrEmpty(rtk)) Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				if (rtk != null)
				{
					return rtk;
				}
				return "";
			}
			set
			{
				// "-" is the reset value: it clears the cached key and sends an empty key to the
				// endpoint. Null or empty values are ignored, so they cannot clear the key.
				if (value == "-")
				{
					this.rtk = null; Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				if (value != null && value.Length > 0)
				{
					this.rtk = value; Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		/// <summary>
		/// Defines the format of the Office document.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Description("Defines the format of the Office document.")]
		[System.ComponentModel.Category("OfficeEncryptor")]
		[System.ComponentModel.DefaultValue(OfficeEncryptorDocumentFormats.odfUnknown)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public OfficeEncryptorDocumentFormats DocumentFormat
		{
			get
			{
				try
				{
					// The engine's integer format code is cast directly to
					// OfficeEncryptorDocumentFormats.
					return (OfficeEncryptorDocumentFormats)obj.GetDocumentFormat();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// Defines the type of the Office document.
		/// </summary>
		[System.ComponentModel.Description("Defines the type of the Office document.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Category("OfficeEncryptor")]
		public string DocumentType
		{
			get
			{
				try
				{
					return obj.GetDocumentType();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// The encryption algorithm used to encrypt the document.
		/// </summary>
		[System.ComponentModel.Category("OfficeEncryptor")]
		[System.ComponentModel.DefaultValue("Default")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The encryption algorithm used to encrypt the document.")]
		public string EncryptionAlgorithm
		{
			get
			{
				try
				{
					return obj.GetEncryptionAlgorithm();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
			set
			{
				try
				{
					// The engine stores null, empty or "default" in any casing as id 0 and reports
					// it back as "Default"; other names go through
					// CryptoHelpers.GetSymmetricAlgorithmId. Example: setting "" and reading back
					// returns "Default".
					obj.SetEncryptionAlgorithm(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// The encryption type used to encrypt the document.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue(OfficeEncryptorEncryptionTypes.oetDefault)]
		[System.ComponentModel.Description("The encryption type used to encrypt the document.")]
		[System.ComponentModel.Category("OfficeEncryptor")]
		public OfficeEncryptorEncryptionTypes EncryptionType
		{
			get
			{
				try
				{
					// With type 0, EncryptDocument picks the handler by format: the CryptoAPI RC4
					// handler for binary files and the standard handler for Open XML.
					return (OfficeEncryptorEncryptionTypes)obj.GetEncryptionType();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
			set
			{
				try
				{
					// The engine stores values outside 0..5 as 0 instead of rejecting them, so
					// setting (OfficeEncryptorEncryptionTypes)9 reads back as the enum value for
					// 0.
					obj.SetEncryptionType((int)value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// Reserved.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Reserved.")]
		[System.ComponentModel.Category("OfficeEncryptor")]
		[System.ComponentModel.DefaultValue(false)]
		public bool FIPSMode
		{
			get
			{
				try
				{
					// Backed by the engine's GetDirty and SetDirty pair, which the constructor
					// sets to false.
					return obj.GetDirty();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetDirty(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// Use this property to pass the input to component in byte array form.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Use this property to pass the input to component in byte array form.")]
		[System.ComponentModel.Category("OfficeEncryptor")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes
		{
			get
			{
				try
				{
					return obj.GetInputBytes();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
			set
			{
				try
				{
					// The array is cloned before it reaches the engine, so later changes to the
					// caller's array do not alter the input; null passes through as null.
					obj.SetInputBytes(value != null ? (byte[])value.Clone() : null);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// The Office file to be encrypted.
		/// </summary>
		[System.ComponentModel.Description("The Office file to be encrypted.")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("OfficeEncryptor")]
		public string InputFile
		{
			get
			{
				try
				{
					return obj.GetInputFileName();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetInputFileName(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// Stream containing the Office document.
		/// </summary>
		[System.ComponentModel.DefaultValue((object)null)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Stream containing the Office document.")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("OfficeEncryptor")]
		public System.IO.Stream InputStream
		{
			get
			{
				try
				{
					return obj.GetInputStream();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
			set
			{
				try
				{
					obj.SetInputStream(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// Use this property to read the output the component object has produced.
		/// </summary>
		[System.ComponentModel.Description("Use this property to read the output the component object has produced.")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("OfficeEncryptor")]
		[System.ComponentModel.ReadOnly(true)]
		public byte[] OutputBytes
		{
			get
			{
				try
				{
					// Filled only when encryption runs with neither OutputFile nor OutputStream
					// set; each run first resets it to an empty array, so after a file or stream
					// run it reads empty.
					return obj.GetOutputBytes();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// Defines where to save the encrypted document.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("Defines where to save the encrypted document.")]
		[System.ComponentModel.Category("OfficeEncryptor")]
		public string OutputFile
		{
			get
			{
				try
				{
					return obj.GetOutputFile();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
			set
			{
				try
				{
					// A non-empty OutputFile together with a non-null OutputStream makes Encrypt
					// fail with error 1048578; setting one does not clear the other.
					obj.SetOutputFile(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// The stream where the encrypted document would be saved.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("The stream where the encrypted document would be saved.")]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("OfficeEncryptor")]
		[System.ComponentModel.DefaultValue((object)null)]
		public System.IO.Stream OutputStream
		{
			get
			{
				try
				{
					return obj.GetOutputStream();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
			set
			{
				try
				{
					// EncryptDocument never disposes a stream supplied here, so the caller keeps
					// ownership and must close it.
					obj.SetOutputStream(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// The password used for decryption.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("OfficeEncryptor")]
		[System.ComponentModel.Description("The password used for decryption.")]
		public string Password
		{
			get
			{
				try
				{
					return obj.GetPassword();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
			set
			{
				try
				{
					// Passed unchanged to whichever handler EncryptDocument selects; for agile
					// encryption it becomes a password key encryptor.
					obj.SetPassword(value);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxOfficeEncryptorException(ex);
				}
			}
		}

		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>
		public string Config(string configurationString)
		{
			// Lazy registration shared by Config, DoAction, Encrypt, EncryptAsync and Reset: it
			// runs the first time one of them is called with rtk_pass false, using rtk as it
			// stands then, which may be null.
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.RegisterRuntimeKey(815, typeof(OfficeEncryptor), rtk);
				rtk_pass = true;
			}
			// "NodeID" is matched case-sensitively and answered from NodeInfo without reaching the
			// engine; every other string goes to HandleConfig.
			if (configurationString == "NodeID")
			{
				return NodeInfo.NodeIdentity.GetNodeId();
			}
			try
			{
				return obj.HandleConfig(configurationString);
			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOfficeEncryptorException(ex);
			}
		}

		/// <summary>
		/// Performs an additional action.
		/// </summary>
		public string DoAction(string actionID, string actionParams)
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.RegisterRuntimeKey(815, typeof(OfficeEncryptor), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.DoAction(actionID, actionParams);
			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOfficeEncryptorException(ex);
			}
		}

		/// <summary>
		/// Encrypts the document.
		/// </summary>
		public void Encrypt()
		{
			// Runs on the calling thread; failures surface as
			// SecureBlackboxOfficeEncryptorException and EncryptCompleted is not raised.
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.RegisterRuntimeKey(815, typeof(OfficeEncryptor), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.EncryptDocument();
			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOfficeEncryptorException(ex);
			}
		}

		/// <summary>
		/// Encrypts the document asynchronously.
		/// </summary>
		public System.Threading.Tasks.Task EncryptAsync()
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.RegisterRuntimeKey(815, typeof(OfficeEncryptor), rtk);
				rtk_pass = true;
			}
			// Fails while an earlier EncryptAsync task on this instance has not yet reached its
			// finally block, and names the pending method in the message.
			if (!string.IsNullOrEmpty(asyncMethodName))
			{
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "EncryptAsync";
			// When no EncryptCompleted handler is attached, the returned Task is the only way to
			// observe completion or failure.
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				Core.SecureBlackboxErrorBase error = null;
				try
				{
					obj.EncryptDocument();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					// Engine errors fault the task only when no EncryptCompleted handler is
					// attached; otherwise they are reported through EncryptCompleted and the
					// returned task completes normally. Other exception types still fault the task.
					error = ex;
					if (EncryptCompleted == null) throw new SecureBlackboxOfficeEncryptorException(ex);
				}
				finally
				{
					// Cleared before EncryptCompleted is raised, so a completion handler can start
					// another EncryptAsync without tripping the in-progress check.
					asyncMethodName = "";
					if (EncryptCompleted != null)
					{
						OfficeEncryptorAsyncCompletedEventArgs args = new OfficeEncryptorAsyncCompletedEventArgs();
						// On success the args keep their default error fields; on failure they
						// carry the engine error's code and description. An exception thrown by
						// the handler escapes the finally block and faults the task.
						if (error != null)
						{
							args._ErrorCode = error.GetErrorCode();
							args._Description = error.GetDescription();
						}
						EncryptCompleted(this, args);
					}
				}
			});
		}

		/// <summary>
		/// Resets the component settings.
		/// </summary>
		public void Reset()
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.RegisterRuntimeKey(815, typeof(OfficeEncryptor), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.Reset();
			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxOfficeEncryptorException(ex);
			}
		}

		/// <summary>
		/// Handler signatures for the four events; every raise in this class passes this component
		/// as sender.
		/// </summary>
		public delegate void OnEncryptCompletedHandler(object sender, OfficeEncryptorAsyncCompletedEventArgs e);

		public delegate void OnErrorHandler(object sender, OfficeEncryptorErrorEventArgs e);

		public delegate void OnNotificationHandler(object sender, OfficeEncryptorNotificationEventArgs e);

		public delegate void OnSupercoreInterceptHandler(object sender, OfficeEncryptorSupercoreInterceptEventArgs e);

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Only managed cleanup exists, so a call with disposing false does nothing.
			if (disposing)
			{
				MyDispose();
			}
		}

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}


	}
}



namespace Core
{
	/// <summary>
	/// Holds the output and encryption settings and performs the encryption; the document object
	/// FDocument and input handling are inherited from OfficeDocumentBase.
	/// </summary>
	[TypeInfo("OfficeEncryptor", 4357, "")]
	public class EncryptionEngine : OfficeDocumentBase
	{
		/// <summary>
		/// Receives notifications; set only when the container implements IErrorLogEvents,
		/// otherwise it stays null and notifications are skipped.
		/// </summary>
		protected internal IErrorLogEvents Host5;

		/// <summary>
		/// Output target: a file path, a caller stream, or, when both are unset, OutputBytes2,
		/// which EncryptDocument fills from an in-memory stream.
		/// </summary>
		protected internal string OutputFile;

		protected internal System.IO.Stream OutputStream;

		protected internal byte[] OutputBytes2;

		protected internal string Password2;

		/// <summary>
		/// Encryption type kept within 0..5 by SetEncryptionType; IsFormatCompatible decides which
		/// document format each value accepts.
		/// </summary>
		protected internal int EncryptionType2;

		/// <summary>
		/// Symmetric algorithm id; 0 means EncryptDocument uses the fallback id of the handler it
		/// builds.
		/// </summary>
		protected internal int EncryptionAlgorithm;

		/// <summary>
		/// Used only by the binary CryptoAPI RC4 handler, together with HardenedKeyGeneration and
		/// RC4KeyBits.
		/// </summary>
		protected internal bool EncryptDocumentProperties;

		protected internal bool HardenedKeyGeneration;

		protected internal int RC4KeyBits;

		/// <summary>
		/// HashAlgorithm, SaltSize and SpinCount reach only agile Open XML encryption; hash and
		/// salt go to both the handler and its password key encryptor, while the spin count goes to
		/// the key encryptor alone.
		/// </summary>
		protected internal int HashAlgorithm;

		protected internal int SaltSize;

		protected internal int SpinCount;

		/// <summary>
		/// ChecksumAlgorithm and StartKeyGenerationAlgorithm are used only for OpenDocument
		/// encryption.
		/// </summary>
		protected internal int ChecksumAlgorithm;

		protected internal int StartKeyGenerationAlgorithm;

		/// <summary>
		/// Restores output and encryption settings to defaults, for example RC4KeyBits 128,
		/// SaltSize 16 and SpinCount 100000, with all three hash ids set to 28932. OutputBytes2 is
		/// left as it is, because EncryptDocument resets it itself.
		/// </summary>
		internal void ResetDefaults8()
		{
			this.OutputFile = "";
			this.OutputStream = null;
			this.EncryptionType2 = 0;
			this.EncryptionAlgorithm = 0;
			this.Password2 = "";
			this.EncryptDocumentProperties = true;
			this.HardenedKeyGeneration = true;
			this.RC4KeyBits = 128;
			this.SaltSize = 16;
			this.SpinCount = 100000;
			this.HashAlgorithm = 28932;
			this.ChecksumAlgorithm = 28932;
			this.StartKeyGenerationAlgorithm = 28932;
		}

		/// <summary>
		/// Maps the type to the one format it requires: 1 and 2 need Binary, 3 and 4 need OpenXML,
		/// 5 needs OpenDocument, and 0 accepts any. Example: type 4 on a binary document returns
		/// false, so EncryptDocument fails with 1048578.
		/// </summary>
		protected internal bool IsFormatCompatible()
		{
			bool result;
			switch (this.EncryptionType2)
			{
				case 1:
				case 2:
					result = (this.FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary);
					break;
				case 3:
				case 4:
					result = (this.FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML);
					break;
				case 5:
					result = (this.FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument);
					break;
				default:
					result = true;
					break;
			}
			return result;
		}

		public string GetOutputFile()
		{
			string result = this.OutputFile;
			return result;
		}

		public void SetOutputFile(string value)
		{
			this.OutputFile = value;
		}

		public System.IO.Stream GetOutputStream()
		{
			System.IO.Stream result = this.OutputStream;
			return result;
		}

		public void SetOutputStream(System.IO.Stream value)
		{
			this.OutputStream = value;
		}

		public byte[] GetOutputBytes()
		{
			byte[] result = this.OutputBytes2;
			return result;
		}

		public string GetPassword()
		{
			string result = this.Password2;
			return result;
		}

		public void SetPassword(string value)
		{
			this.Password2 = value;
		}

		public int GetEncryptionType()
		{
			int result = this.EncryptionType2;
			return result;
		}

		public void SetEncryptionType(int value)
		{
			// Out-of-range values fall back to 0 instead of raising an error; -1 and 6 both store
			// 0.
			if (value >= 0 && value <= 5)
			{
				this.EncryptionType2 = value;
			}
			else
			{
				this.EncryptionType2 = 0;
			}
		}

		public string GetEncryptionAlgorithm()
		{
			string result;
			// Id 0 is reported as "Default", the same string the wrapper constructor writes, so
			// the value round-trips.
			if (this.EncryptionAlgorithm != 0)
			{
				result = CryptoHelpers.GetSymmetricAlgorithmName(this.EncryptionAlgorithm);
			}
			else
			{
				result = "Default";
			}
			return result;
		}

		public void SetEncryptionAlgorithm(string value)
		{
			string source = value;
			// Null is treated as empty, and the length test short-circuits, so the
			// case-insensitive compare only ever sees a non-empty value.
			string text = (source == null) ? "" : source;
			if ((text.Length == 0) || (SBStrUtils.__Global.StringCompareIgnoreCase(value, "default") == 0))
			{
				this.EncryptionAlgorithm = 0;
			}
			else
			{
				this.EncryptionAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(value);
			}
		}

		public void SetHashAlgorithm(string value)
		{
			try
			{
				// Null or empty restores the same id 28932 that ResetDefaults8 uses. Any exception
				// from the name lookup is replaced by error 1048580 with the "Unsupported hash
				// algorithm" message.
				if (ValueUtilities.IsNullOrEmptyString(value))
				{
					this.HashAlgorithm = 28932;
				}
				else
				{
					this.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(value);
				}
			}
			catch (System.Exception)
			{
				ValueUtilities.ThrowWithCode(1048580, "Unsupported hash algorithm");
			}
		}

		/// <summary>
		/// Answers the eight settings this class owns, matched case-insensitively. Hash settings
		/// are returned as names through GetHashAlgorithmName, and numbers and flags are formatted
		/// by the converter. Any other id goes to the base class.
		/// </summary>
		protected internal override string GetConfig(string id)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(id, "EncryptDocumentProperties"))
			{
				result = this.GetConverter().FormatBool(this.EncryptDocumentProperties);
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "HardenedKeyGeneration"))
			{
				result = this.GetConverter().FormatBool(this.HardenedKeyGeneration);
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "RC4KeyBits"))
			{
				result = this.GetConverter().FormatLong(this.RC4KeyBits);
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "HashAlgorithm"))
			{
				result = this.GetConverter().FormatString(CryptoHelpers.GetHashAlgorithmName(this.HashAlgorithm));
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "SaltSize"))
			{
				result = this.GetConverter().FormatLong(this.SaltSize);
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "SpinCount"))
			{
				result = this.GetConverter().FormatLong(this.SpinCount);
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "ChecksumAlgorithm"))
			{
				result = this.GetConverter().FormatString(CryptoHelpers.GetHashAlgorithmName(this.ChecksumAlgorithm));
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "StartKeyGenerationAlgorithm"))
			{
				result = this.GetConverter().FormatString(CryptoHelpers.GetHashAlgorithmName(this.StartKeyGenerationAlgorithm));
			}
			else
			{
				result = base.GetConfig(id);
			}
			return result;
		}

		/// <summary>
		/// Mirror of GetConfig. HashAlgorithm goes through SetHashAlgorithm, with its empty-value
		/// default and error translation. ChecksumAlgorithm and StartKeyGenerationAlgorithm call
		/// GetHashAlgorithmId directly, without either.
		/// </summary>
		protected internal override void SetConfig(string id, string value)
		{
			EncryptionEngine _this = this;
			if (ValueUtilities.EqualsIgnoreCase(id, "EncryptDocumentProperties"))
			{
				this.EncryptDocumentProperties = _this.GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "HardenedKeyGeneration"))
			{
				this.HardenedKeyGeneration = _this.GetConverter().ParseBoolValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "RC4KeyBits"))
			{
				this.RC4KeyBits = _this.GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "HashAlgorithm"))
			{
				_this.SetHashAlgorithm(GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "SaltSize"))
			{
				this.SaltSize = _this.GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "SpinCount"))
			{
				this.SpinCount = _this.GetConverter().ParseIntValue(value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "ChecksumAlgorithm"))
			{
				this.ChecksumAlgorithm = CryptoHelpers.GetHashAlgorithmId(_this.GetConverter().FormatRaw(value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(id, "StartKeyGenerationAlgorithm"))
			{
				this.StartKeyGenerationAlgorithm = CryptoHelpers.GetHashAlgorithmId(_this.GetConverter().FormatRaw(value));
			}
			else
			{
				base.SetConfig(id, value);
			}
		}

		/// <summary>
		/// Base state is cleared first and this class's defaults are applied afterwards, so the
		/// settings defined here end at their ResetDefaults8 values.
		/// </summary>
		protected internal override void ClearState()
		{
			EncryptionEngine _this = this;
			base.ClearState();
			_this.ResetDefaults8();
		}

		/// <summary>
		/// The container is kept as Host5 only when it implements IErrorLogEvents; defaults are
		/// applied before RetrieverRegistrar is initialised.
		/// </summary>
		public EncryptionEngine(object container, object syncObj) : base(container, syncObj)
		{
			EncryptionEngine _this = this;
			if (container is IErrorLogEvents)
			{
				this.Host5 = (IErrorLogEvents)(container);
			}
			_this.ResetDefaults8();
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		/// <summary>
		/// Steps: validate the output target, open the input and check that it can take the chosen
		/// type, attach one handler built from the settings, raise BeforeEncrypt and write the
		/// result. The document is then closed and the handler disposed, whether or not the write
		/// succeeded.
		/// </summary>
		[MethodInfo("Encrypt")]
		public void EncryptDocument()
		{
			EncryptionEngine _this = this;
			// Checked before the input is opened, so a conflicting output setup fails without
			// touching the input.
			if (!ValueUtilities.IsNullOrEmptyString(this.OutputFile) && this.OutputStream != null)
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			System.IO.Stream stream;
			SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler rc4Handler = null;
			SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler cryptoApiHandler = null;
			SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler standardHandler = null;
			SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler agileHandler = null;
			SBOfficeSecurity.TElOpenOfficeEncryptionHandler openOfficeHandler = null;
			// Cleared before anything can fail, so OutputBytes never shows an earlier run's result
			// once this run starts.
			this.OutputBytes2 = ValueUtilities.EmptyBytes();
			// Opened before the try block, so a failure while opening skips the CloseDocument call
			// in its finally block.
			_this.OpenInputDocument();
			try
			{
				// The intercept sees the freshly opened document before any check is made or any
				// handler is attached.
				_this.RaiseIntercept(0, "OfficeEncryptor.AfterOpenDocument.OfficeDocument", this.FDocument);
				if (this.Host5 != null)
				{
					this.Host5.FireNotification("DocumentLoaded", "");
				}
				// Checks run in order: already encrypted (24117253), then not encryptable
				// (24117254), then type and format mismatch (1048578).
				if (this.FDocument.IsEncrypted)
				{
					ValueUtilities.ThrowWithCode(24117253, "The document is already encrypted");
				}
				if (! this.FDocument.Encryptable)
				{
					ValueUtilities.ThrowWithCode(24117254, "The document cannot be encrypted");
				}
				if (! _this.IsFormatCompatible())
				{
					ValueUtilities.ThrowWithCode(1048578, "Selected encryption type cannot be used with the document format");
				}
				// Binary documents use the plain RC4 handler only for type 1 and the CryptoAPI
				// handler for 0 or 2. OpenXML uses agile only for type 4 and standard for 0 or 3.
				// OpenDocument always uses its single handler.
				if (this.FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary)
				{
					if (this.EncryptionType2 == 1)
					{
						rc4Handler = new SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler(null);
						rc4Handler.Password = this.Password2;
						this.FDocument.EncryptionHandler = rc4Handler;
					}
					else
					{
						// Only this handler receives RC4KeyBits, EncryptDocumentProperties and
						// HardenedKeyGeneration; the plain RC4 handler above gets the password
						// alone.
						cryptoApiHandler = new SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler(null);
						cryptoApiHandler.KeyLength = this.RC4KeyBits;
						cryptoApiHandler.EncryptDocumentProperties = this.EncryptDocumentProperties;
						cryptoApiHandler.HardenedKeyGeneration = this.HardenedKeyGeneration;
						cryptoApiHandler.Password = this.Password2;
						this.FDocument.EncryptionHandler = cryptoApiHandler;
					}
				}
				else if (this.FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenXML)
				{
					if (this.EncryptionType2 == 4)
					{
						agileHandler = new SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler(null);
						// Algorithm id 0 selects 28679 here, the same fallback the standard
						// handler uses below.
						if (this.EncryptionAlgorithm == 0)
						{
							agileHandler.CipherAlgorithm = 28679;
						}
						else
						{
							agileHandler.CipherAlgorithm = this.EncryptionAlgorithm;
						}
						agileHandler.HashAlgorithm = this.HashAlgorithm;
						agileHandler.SaltSize = this.SaltSize;
						// The password is added as a key encryptor, and the returned index fetches
						// it back. That encryptor gets the document cipher plus the hash, spin
						// count and salt size, so both levels share one cipher and hash.
						int keyEncryptorIndex = agileHandler.AddPasswordKeyEncryptor(this.Password2);
						SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor keyEncryptor = agileHandler[keyEncryptorIndex] as SBOfficeSecurity.TElOfficeOpenXMLPasswordKeyEncryptor;
						keyEncryptor.CipherAlgorithm = agileHandler.CipherAlgorithm;
						keyEncryptor.HashAlgorithm = this.HashAlgorithm;
						keyEncryptor.SpinCount = this.SpinCount;
						keyEncryptor.SaltSize = this.SaltSize;
						this.FDocument.EncryptionHandler = agileHandler;
					}
					else
					{
						standardHandler = new SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler(null);
						if (this.EncryptionAlgorithm == 0)
						{
							standardHandler.EncryptionAlgorithm = 28679;
						}
						else
						{
							standardHandler.EncryptionAlgorithm = this.EncryptionAlgorithm;
						}
						standardHandler.Password = this.Password2;
						this.FDocument.EncryptionHandler = standardHandler;
					}
				}
				else if (this.FDocument.DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument)
				{
					// OpenDocument falls back to id 28688, not the 28679 used for Open XML.
					openOfficeHandler = new SBOfficeSecurity.TElOpenOfficeEncryptionHandler(null);
					if (this.EncryptionAlgorithm == 0)
					{
						openOfficeHandler.EncryptionAlgorithm = 28688;
					}
					else
					{
						openOfficeHandler.EncryptionAlgorithm = this.EncryptionAlgorithm;
					}
					openOfficeHandler.ChecksumAlgorithm = this.ChecksumAlgorithm;
					openOfficeHandler.StartKeyGenerationAlgorithm = this.StartKeyGenerationAlgorithm;
					openOfficeHandler.Password = this.Password2;
					this.FDocument.EncryptionHandler = openOfficeHandler;
				}
				else
				{
					// Reached for any other format, which only type 0 can get to, since the
					// compatibility check rejects every other type earlier.
					ValueUtilities.ThrowWithCode(24117250, "Unsupported document format");
				}
				// Exceptions from the intercept or the write are handed to
				// StreamUtils.RethrowIfError, and the outer finally block still runs.
				try
				{
					// Raised after the handler is attached, so an intercept can adjust
					// FDocument.EncryptionHandler before encryption starts.
					_this.RaiseIntercept(0, "OfficeEncryptor.BeforeEncrypt.OfficeDocument", this.FDocument);
					// Output priority: a non-empty OutputFile wins, then a null OutputStream means
					// in-memory output, otherwise the caller's stream is written.
					if (! ValueUtilities.IsNullOrEmptyString(this.OutputFile))
					{
						stream = StreamUtils.CreateReadWriteStream(this.OutputFile);
						try
						{
							this.FDocument.EncryptTo(stream);
						}
						finally
						{
							object streamObject = stream;
							ValueUtilities.DisposeAndNull(ref streamObject);
							stream = (System.IO.Stream)streamObject;
						}
					}
					else if (this.OutputStream == null)
					{
						// With no output target the result goes into a MemoryStream, whose bytes
						// become OutputBytes2 before the stream is disposed.
						stream = new System.IO.MemoryStream();
						try
						{
							this.FDocument.EncryptTo(stream);
							this.OutputBytes2 = StreamUtils.ReadAllBytes(stream);
						}
						finally
						{
							object streamObject = stream;
							ValueUtilities.DisposeAndNull(ref streamObject);
							stream = (System.IO.Stream)streamObject;
						}
					}
					else
					{
						stream = this.OutputStream;
						try
						{
							this.FDocument.EncryptTo(stream);
						}
						finally
						{
							// stream was taken from OutputStream, so this condition is false here
							// and the caller's stream is left open.
							if (stream != null && (stream != this.OutputStream))
							{
								object streamObject = stream;
								ValueUtilities.DisposeAndNull(ref streamObject);
								stream = (System.IO.Stream)streamObject;
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					StreamUtils.RethrowIfError(ex);
				}
			}
			finally
			{
				// Runs whether or not encryption succeeded: the document is closed and all five
				// handler locals are passed to DisposeAndNull, though at most one of them was
				// created.
				_this.CloseDocument();
				object handlerObject = rc4Handler;
				ValueUtilities.DisposeAndNull(ref handlerObject);
				rc4Handler = (SBOfficeSecurity.TElOfficeBinaryRC4EncryptionHandler)handlerObject;
				handlerObject = cryptoApiHandler;
				ValueUtilities.DisposeAndNull(ref handlerObject);
				cryptoApiHandler = (SBOfficeSecurity.TElOfficeBinaryRC4CryptoAPIEncryptionHandler)handlerObject;
				handlerObject = standardHandler;
				ValueUtilities.DisposeAndNull(ref handlerObject);
				standardHandler = (SBOfficeSecurity.TElOfficeOpenXMLStandardEncryptionHandler)handlerObject;
				handlerObject = agileHandler;
				ValueUtilities.DisposeAndNull(ref handlerObject);
				agileHandler = (SBOfficeSecurity.TElOfficeOpenXMLAgileEncryptionHandler)handlerObject;
				handlerObject = openOfficeHandler;
				ValueUtilities.DisposeAndNull(ref handlerObject);
				openOfficeHandler = (SBOfficeSecurity.TElOpenOfficeEncryptionHandler)handlerObject;
			}
		}

		/// <summary>
		/// These properties wrap the getter and setter methods, so setter rules such as the 0..5
		/// range for EncryptionType apply here too.
		/// </summary>
		public string OutputFile2
		{
			get
			{
				EncryptionEngine _this = this;
				return _this.GetOutputFile();
			}
			set
			{
				EncryptionEngine _this = this;
				_this.SetOutputFile(value);
			}
		}

		public System.IO.Stream OutputStream2
		{
			get
			{
				EncryptionEngine _this = this;
				return _this.GetOutputStream();
			}
			set
			{
				EncryptionEngine _this = this;
				_this.SetOutputStream(value);
			}
		}

		public byte[] OutputBytes
		{
			get
			{
				EncryptionEngine _this = this;
				return _this.GetOutputBytes();
			}
		}

		/// <summary>
		/// The Label attribute gives this property the name "OfficeEncryptionType".
		/// </summary>
		[Label("OfficeEncryptionType")]
		public int EncryptionType
		{
			get
			{
				EncryptionEngine _this = this;
				return _this.GetEncryptionType();
			}
			set
			{
				EncryptionEngine _this = this;
				_this.SetEncryptionType(value);
			}
		}

		public string EncryptionAlgorithm2
		{
			get
			{
				EncryptionEngine _this = this;
				return _this.GetEncryptionAlgorithm();
			}
			set
			{
				EncryptionEngine _this = this;
				_this.SetEncryptionAlgorithm(value);
			}
		}

		public string Password
		{
			get
			{
				EncryptionEngine _this = this;
				return _this.GetPassword();
			}
			set
			{
				EncryptionEngine _this = this;
				_this.SetPassword(value);
			}
		}

		#region Base Methods
		/// <summary>
		/// Every engine shares the single factory instance as its value converter, which GetConfig
		/// and SetConfig use for formatting and parsing.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return EncryptionEngine.EncryptionEngineFactory.Instance48;
		}
		#endregion

		#region EncryptionEngineFactory

		/// <summary>
		/// Builds engines and reports their type; the protected constructor plus the static
		/// constructor keep one shared Instance48.
		/// </summary>
		public class EncryptionEngineFactory : OfficeDocumentBase.OfficeDocumentFactory
		{
			#region Methods

			public override System.Type GetComponentType()
			{
				return typeof(EncryptionEngine);
			}
			#endregion

			public override object CreateComponent(object container, object syncObj)
			{
				return new EncryptionEngine(container, syncObj);
			}

			public static readonly EncryptionEngine.EncryptionEngineFactory Instance48;

			#region Constructors

			protected internal EncryptionEngineFactory()
			{
			}
			#endregion

			static EncryptionEngineFactory()
			{
				EncryptionEngineFactory.Instance48 = new EncryptionEngine.EncryptionEngineFactory();
			}
		}
		#endregion
	}
}
namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Serializable exception whose four constructors only forward to SecureBlackboxException; the
	/// internal overload wraps an engine error object.
	/// </summary>
	[Serializable]
    public class SecureBlackboxOfficeQuickSignerException : SecureBlackboxException
    {
        public SecureBlackboxOfficeQuickSignerException() : base()
        {
        }
        public SecureBlackboxOfficeQuickSignerException(string msg) : base(msg)
        {
        }
        public SecureBlackboxOfficeQuickSignerException(string msg, Exception e) : base(msg, e)
        {
        }
		internal SecureBlackboxOfficeQuickSignerException(Core.SecureBlackboxErrorBase e) : base(e)
		{
		}
    }
}
