/*
 * Exposes PDF encryption as a designer-friendly component. PDFEncryptor keeps the license key and
 * a Core.PdfEncryptionEngine, forwards each property and method to that engine, turns library
 * errors into SecureBlackboxPDFEncryptorException, and relays engine callbacks as .NET events.
 * Inside the engine, Encrypt opens the input and refuses documents that are already encrypted or
 * signed. It then installs a password or public-key security handler, depending on whether a
 * certificate is set, applies the algorithm settings, encrypts, and saves only if every step
 * succeeded. Callers set the input, output and passwords or certificate before Encrypt; the
 * runtime key is validated on the first method call if construction did not settle it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading.Tasks;



namespace nsoftware.SecureBlackbox
{
	// **************************************************************************
	//  PDFEncryptor
	// **************************************************************************
	

	/// <summary>The PDFEncryptor type.</summary>
	public class PDFEncryptor : IDisposable, Core.IDocumentEvents, Core.ISupercoreEvents
	{

		// ******************************************************************
		// Internal variables/constructor/destructor

		private Core.PdfEncryptionEngine obj;
		/// <summary>
		/// Lock object handed to the engine constructor; the SyncRoot property reads and writes the
		/// engine's context, not this field.
		/// </summary>
		private object syncObj;


		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Runtime license key as given to the constructor or RuntimeLicense, or as fetched from
		/// the key store; null until one of these supplies it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true once the key has been validated or the feature check passed, so each public
		/// method calls ValidateKey at most until it first succeeds on this instance.
		/// </summary>
		private bool rtk_pass;
		private System.ComponentModel.License lob;

		private static object httpCtx = null;

		private static object GetHttpContextBase()
		{

		    return null;

		}

		/// <summary>
		/// Returns the static context if one is held, otherwise the base lookup; any exception from
		/// either is turned into null.
		/// </summary>
		private static object GetHttpContext()
		{
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
                /* Ignore operating system exceptions when the thread executes in non-unicode AppDomain contexts */
                return null;
			}
		}
  
    
		/// <summary>Creates an instance of PDFEncryptor.</summary>
		public PDFEncryptor() : this((System.ComponentModel.IContainer)null, (string)null) {}


		/// <summary>Creates an instance of PDFEncryptor.</summary>
		public PDFEncryptor(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}


		/// <summary>Creates an instance of PDFEncryptor.</summary>
		public PDFEncryptor(System.ComponentModel.IContainer container) : this(container, (string)null) {}

		/// <summary>
		/// Non-empty while an EncryptAsync task is running, and holds that method's name for the
		/// error message; an empty string means no asynchronous call is pending.
		/// </summary>
		private string asyncMethodName = "";

		/// <summary>Creates an instance of PDFEncryptor.</summary>
		public PDFEncryptor(System.ComponentModel.IContainer container, string rtk)
		{
			// Registers a handle with the designer container, so disposing the container can reach
			// this instance.
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}
			// The endpoint connection is made before the engine exists, so the engine and the
			// later SetRtk calls find it ready.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
    
			try
			{
				// The engine gets this instance as owner, so it can pick up the IDocumentEvents
				// interface as its event sink. The explicit setters then override the engine's own
				// defaults, for example the algorithm becomes whatever "AES256" maps to. Library
				// errors in this block are swallowed, and construction goes on to the license
				// checks.
				syncObj = new object();
				obj = new Core.PdfEncryptionEngine(this, syncObj);
				obj.SetAlgorithm("AES256");
				obj.SetEncryptMetadata(true);
				obj.SetDirty(false);
				obj.SetInputPath("");
				obj.SetOutputPath("");
				obj.SetOwnerPassword("");
				obj.SetUserPassword("");
			}
			catch (Core.SecureBlackboxErrorBase)
			{
			}



			// When the feature check passes, no key is needed and the remaining constructor code
			// is skipped.
			if (Core.FeatureFlags.IsSupported())
			{
				rtk_pass = true;
				return;
			}

			// With a key, it is stored and validated here. With a null key and no feature support,
			// rtk_pass stays false and validation waits for the first call to Config, DoAction,
			// Encrypt, EncryptAsync or Reset.
			if (rtk != null)
			{
				this.rtk = rtk;
				Core.RuntimeKeyStore.ValidateKey(793, typeof(PDFEncryptor), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// Releases the license object and the engine; obj keeps its reference after disposal.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null)
			{
				obj.Dispose();
			}
		}





		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.Category("PDFEncryptor")]
		public string RuntimeLicense
		{
			get
			{
				// A cached non-empty key wins. Otherwise the key store is asked, and a failure
				// there is caught and ignored. A non-empty result is pushed to the endpoint, and a
				// key that is still null is reported as "".
				if (rtk != null && rtk.Length > 0)
				{
					return rtk;
				}
				
				try
				{
					int mustrevalidate = 0;
					rtk = Core.RuntimeKeyStore.GetKey(793, typeof(PDFEncryptor), ref mustrevalidate);
				}
				catch (Exception ex)
				{
					#pragma warning disable 168
					Exception e = ex;
					#pragma warning restore 168
				}

				if (!String.IsNullOrEmpty(rtk))
				{
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				if (rtk != null)
				{
					return rtk;
				}
				return "";
			}
			
			set
			{
				// "-" clears both the cached key and the endpoint's key. A null or empty value is
				// ignored and leaves the current key in place.
				if (value == "-")
				{
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				if (value != null && value.Length > 0)
				{
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		// **************************************************************************
		//  Events


		/// <summary>Fires when the document has been loaded into memory.</summary>
		[System.ComponentModel.Description("This event is fired when the document has been loaded into memory.")]
		public event OnDocumentLoadedHandler OnDocumentLoaded;


		/// <summary>Provides information about errors during encryption.</summary>
		[System.ComponentModel.Description("Information about errors during encryption.")]
		public event OnErrorHandler OnError;


		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		[System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;


		/// <summary>Provides access to the underlying SBB objects.</summary>
		[System.ComponentModel.Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;


		/// <summary>This event is fired when encryption completes.</summary>
		public event OnEncryptCompletedHandler EncryptCompleted;


		// ******************************************************************
		// Destructors and helpers
		protected virtual void Dispose(bool disposing)
		{
			// Only managed cleanup exists; no finalizer is declared, so a call with disposing
			// false does nothing.
			if (disposing)
			{
				MyDispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region Object model

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			get
			{
				// Stored on the engine rather than here, so the engine and this wrapper see the
				// same context object.
				return obj.GetContext();
			}
			set
			{
				obj.SetContext(value);
			}
		}

		/// <summary>Provides access to the underlying SBB objects.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			// Pattern shared by the Fire methods: build the args, tag them with the engine name as
			// Charset, and call the handler. An exception from the handler is wrapped with code
			// -1, reported through OnError when attached, and then handed to the engine with
			// SetError.
			if (OnSupercoreIntercept != null)
			{
				PDFEncryptorSupercoreInterceptEventArgs e = new PDFEncryptorSupercoreInterceptEventArgs();
				e.Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try
				{
					OnSupercoreIntercept(this, e);
				}
				catch (Exception ex)
				{
                	Core.SecureBlackboxErrorBase exCopy;
                	exCopy = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message );
					if (OnError != null) {
						PDFEncryptorErrorEventArgs e1 = new PDFEncryptorErrorEventArgs();
                    	e1._ErrorCode = exCopy.GetErrorCode();
                    	e1._Description = exCopy.GetDescription();
                    	OnError(this, e1);
					}
					obj.SetError(exCopy);
				}
			}
		}

		/// <summary>Fires when the document has been loaded into memory.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentLoaded(bool[] cancel)
		{
			if (OnDocumentLoaded != null)
			{
				PDFEncryptorDocumentLoadedEventArgs e = new PDFEncryptorDocumentLoadedEventArgs();
				e.Charset = obj.GetName();
				// The cancel flag travels in a one-element array, so the handler's choice can be
				// written back to the engine's caller.
				e._Cancel = cancel[0];
				try
				{
					OnDocumentLoaded(this, e);
				}
				catch (Exception ex)
				{
                	Core.SecureBlackboxErrorBase exCopy;
                	exCopy = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + ex.Message );
					if (OnError != null) {
						PDFEncryptorErrorEventArgs e1 = new PDFEncryptorErrorEventArgs();
                    	e1._ErrorCode = exCopy.GetErrorCode();
                    	e1._Description = exCopy.GetDescription();
                    	OnError(this, e1);
					}
					obj.SetError(exCopy);
				}
				// Copied back even when the handler threw, so a Cancel set before the exception
				// still reaches the engine.
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>Information about errors during encryption.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			// When the Error handler itself throws, OnError is not raised again, which avoids
			// recursion; the wrapped error only goes to SetError.
			if (OnError != null)
			{
				PDFEncryptorErrorEventArgs e = new PDFEncryptorErrorEventArgs();
				e.Charset = obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					OnError(this, e);
				}
				catch (Exception ex)
				{
                	Core.SecureBlackboxErrorBase exCopy;
                	exCopy = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message );
					obj.SetError(exCopy);
				}
			}
		}

		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (OnNotification != null)
			{
				PDFEncryptorNotificationEventArgs e = new PDFEncryptorNotificationEventArgs();
				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try
				{
					OnNotification(this, e);
				}
				catch (Exception ex)
				{
                	Core.SecureBlackboxErrorBase exCopy;
                	exCopy = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message );
					if (OnError != null) {
						PDFEncryptorErrorEventArgs e1 = new PDFEncryptorErrorEventArgs();
                    	e1._ErrorCode = exCopy.GetErrorCode();
                    	e1._Description = exCopy.GetDescription();
                    	OnError(this, e1);
					}
					obj.SetError(exCopy);
				}
			}
		}
		#endregion

		#region Properties

		/// <summary>Contains information about the document properties.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Contains information about the document properties.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.ReadOnly(true)]
		public PDFDocumentInfo DocumentInfo
		{
			get
			{
				try
				{
					// A new wrapper is built on every read; a null result from the engine stays
					// null.
					Core.PdfEncryptionInfo ret = obj.GetEncryptionInfo();
					return (ret == null)?null:new PDFDocumentInfo(ret);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDocumentInfo()
		{
			// Document information is read-only output, so the designer never serializes it.
			return false;
		}

		/// <summary>The encryption certificate.</summary>
		[System.ComponentModel.Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("The encryption certificate.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		public Certificate EncryptionCertificate
		{
			get
			{
				try
				{
					// The getter wraps the engine's own entry, and the setter passes the unwrapped
					// entry, or null to clear it. The engine copies the certificate, so the
					// caller's object is not kept.
					Core.CertificateEntry ret = obj.GetCertificate();
					return (ret == null)?null:new Certificate(ret);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
			
			set
			{
				try
				{
					obj.SetCertificate((value != null) ? value.Unwrap() : null);
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEncryptionCertificate()
		{
			// Serialized only while a certificate is set.
			return (this.EncryptionCertificate != null);
		}

		/// <summary>The encryption algorithm to encrypt the document with.</summary>
		[System.ComponentModel.DefaultValue("AES256")]
		[System.ComponentModel.Description("The encryption algorithm to encrypt the document with.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		[System.ComponentModel.Browsable(true)]
		public string EncryptionAlgorithm
		{
			get
			{
				try
				{
					return obj.GetAlgorithm();

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
			
			set
			{
				try
				{
					// The name is translated to a numeric code by the engine. For example,
					// "AES256_GCM" is stored as the GCM code, and later reads return it as
					// "AES256-GCM".
					obj.SetAlgorithm(value);

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>Specifies whether to encrypt the document metadata.</summary>
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Description("Specifies whether to encrypt the document metadata.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		[System.ComponentModel.Browsable(true)]
		public bool EncryptMetadata
		{
			get
			{
				try
				{
					return obj.GetEncryptMetadata();

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
			
			set
			{
				try
				{
					obj.SetEncryptMetadata(value);

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>Reserved.</summary>
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("Reserved.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		[System.ComponentModel.Browsable(true)]
		public bool FIPSMode
		{
			get
			{
				try
				{
					return obj.GetDirty();

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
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
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>Use this property to pass the input to component in byte array form.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Use this property to pass the input to component in byte array form.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		public byte[] InputBytes
		{
			get
			{
				try
				{
					return obj.GetPasswordBytes();

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
			
			set
			{
				try
				{
					// A clone is passed, so later changes to the caller's array do not affect what
					// the engine holds.
					obj.SetPasswordBytes((value != null) ? (byte[])value.Clone() : null);

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>The PDF file to be encrypted.</summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The PDF file to be encrypted.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		[System.ComponentModel.Browsable(true)]
		public string InputFile
		{
			get
			{
				try
				{
					return obj.GetInputPath();

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
			
			set
			{
				try
				{
					obj.SetInputPath(value);

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>A stream containing the PDF document.</summary>
		[System.ComponentModel.DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("A stream containing the PDF document.")]
		[System.ComponentModel.Category("PDFEncryptor")]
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
					throw new SecureBlackboxPDFEncryptorException(ex);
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
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>Use this property to read the output the component object has produced.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Description("Use this property to read the output the component object has produced.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		public byte[] OutputBytes
		{
			get
			{
				try
				{
					return obj.GetDerivedKey();

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>The file to save the encrypted document to.</summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The file to save the encrypted document to.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		[System.ComponentModel.Browsable(true)]
		public string OutputFile
		{
			get
			{
				try
				{
					return obj.GetOutputPath();

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
			
			set
			{
				try
				{
					obj.SetOutputPath(value);

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>The stream to write the encrypted document to.</summary>
		[System.ComponentModel.DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("The stream to write the encrypted document to.")]
		[System.ComponentModel.Category("PDFEncryptor")]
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
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
			
			set
			{
				try
				{
					obj.SetOutputStream(value);

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>The owner password.</summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The owner password.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		[System.ComponentModel.Browsable(true)]
		public string OwnerPassword
		{
			get
			{
				try
				{
					return obj.GetOwnerPassword();

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
			
			set
			{
				try
				{
					obj.SetOwnerPassword(value);

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>Specifies the document permissions associated with the encryption.</summary>
		[System.ComponentModel.DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Description("Specifies the document permissions associated with the encryption.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		[System.ComponentModel.Browsable(false)]
		public int Permissions
		{
			get
			{
				try
				{
					return obj.GetPermissions();

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
			
			set
			{
				try
				{
					obj.SetPermissions(value);

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}

		/// <summary>The user password.</summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The user password.")]
		[System.ComponentModel.Category("PDFEncryptor")]
		[System.ComponentModel.Browsable(true)]
		public string UserPassword
		{
			get
			{
				try
				{
					return obj.GetUserPassword();

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
			
			set
			{
				try
				{
					obj.SetUserPassword(value);

				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					throw new SecureBlackboxPDFEncryptorException(ex);
				}
			}
		}
		#endregion

		#region Methods

		/// <summary>Gets the value of the specified configuration setting.</summary>
		public string Config(string configurationString)
		{
			// Lazy license validation, used by every public method when the constructor could not
			// settle it.
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.ValidateKey(793, typeof(PDFEncryptor), rtk);
				rtk_pass = true;
			}

			// "NodeID" is answered locally and never reaches the engine.
			if (configurationString == "NodeID") {
				return NodeInfo.NodeIdentity.GetNodeId();
			}
			try
			{
				return obj.HandleConfig(configurationString);

			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxPDFEncryptorException(ex);
			}
		}		

		/// <summary>Performs additional actions.</summary>
		public string DoAction(string actionID, string actionParams)
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.ValidateKey(793, typeof(PDFEncryptor), rtk);
				rtk_pass = true;
			}

			try
			{
				return obj.DoAction(actionID, actionParams);

			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxPDFEncryptorException(ex);
			}
		}

		/// <summary>This method performs all necessary operations to encrypt a PDF document.</summary>
		public void Encrypt()
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.ValidateKey(793, typeof(PDFEncryptor), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.Encrypt();

			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxPDFEncryptorException(ex);
			}
		}		

		/// <summary>This method performs all necessary operations to encrypt a PDF document.</summary>
		public Task EncryptAsync()
		{
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.ValidateKey(793, typeof(PDFEncryptor), rtk);
				rtk_pass = true;
			}

			// Only one asynchronous call may run at a time per instance; a second call before the
			// first finishes throws at once.
			if (!String.IsNullOrEmpty(asyncMethodName))
			{
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "EncryptAsync";

			Task task = Task.Factory.StartNew( () => {

				// Only library errors are captured and reported through EncryptCompleted, which
				// then carries no error code when encryption succeeds; with no handler attached they
				// are rethrown and fault the returned task. Any other exception faults the task.
				Core.SecureBlackboxErrorBase exCopy = null;
				try
				{
					obj.Encrypt();
				}
				catch (Core.SecureBlackboxErrorBase ex)
				{
					exCopy = ex;
					if (EncryptCompleted == null) throw new SecureBlackboxPDFEncryptorException(ex);
				}
				finally
				{
					// The busy marker is cleared before EncryptCompleted runs, so a handler may
					// start another EncryptAsync.
					asyncMethodName = "";
					if (EncryptCompleted != null)
					{
						PDFEncryptorAsyncCompletedEventArgs e = new PDFEncryptorAsyncCompletedEventArgs();
						if (exCopy != null)
						{
							e._ErrorCode = exCopy.GetErrorCode();
							e._Description = exCopy.GetDescription();
						}
						EncryptCompleted(this, e);
					}
				}
			});
			// StartNew has already scheduled the work; the caller may await the task to observe
			// faults.
			return task;
		}

		/// <summary>Resets the component.</summary>
		public void Reset()
		{
			// Delegates to the engine, whose ClearState restores the engine defaults shown below.
			if (!rtk_pass)
			{
				Core.RuntimeKeyStore.ValidateKey(793, typeof(PDFEncryptor), rtk);
				rtk_pass = true;
			}

			try
			{
				obj.Reset();

			}
			catch (Core.SecureBlackboxErrorBase ex)
			{
				throw new SecureBlackboxPDFEncryptorException(ex);
			}
		}
		#endregion



		/// <summary>
		/// Handler signatures for the events above; each receives this component as sender.
		/// </summary>
		public delegate void OnDocumentLoadedHandler(object sender, PDFEncryptorDocumentLoadedEventArgs e);
		public delegate void OnEncryptCompletedHandler(object sender, PDFEncryptorAsyncCompletedEventArgs e);
		public delegate void OnErrorHandler(object sender, PDFEncryptorErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, PDFEncryptorNotificationEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, PDFEncryptorSupercoreInterceptEventArgs e);
	}

}	// end of namespace nsoftware.SecureBlackbox

namespace Core {
	#pragma warning disable 1591


using System;

	// **************************************************************************
	// C#-exposable interface


	[TypeInfoAttribute("PDFEncryptor", 2053, "")]
	public class PdfEncryptionEngine : PdfProcessorBase {
		// base constructor
		public PdfEncryptionEngine(object owner, object syncRoot) : base(owner, syncRoot) {
			// Without IDocumentEvents on the owner, EventSink stays null and RaiseDocumentLoaded
			// does nothing.
			if (owner is IDocumentEvents) {
				EventSink = (IDocumentEvents) owner;
			}
			// Security handlers are initialized before any document can be opened by Encrypt.
			CommonHelpers.InitSecurityHandlers();

			// Set to null before ResetDefaults6, because its SetCertificate call first disposes
			// whatever value is held.
			CertificateValue = null;

			// set the values
			ResetDefaults6();

			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}
	
		// releases the managed resources
		public override void DisposeManaged() {
			// DisposeAndNull takes an object by ref, hence the temporary variable and the cast
			// back; the certificate is released before the base cleanup.
			object cert = CertificateValue;
			ValueUtilities.DisposeAndNull(ref cert);
			CertificateValue = (CertificateEntry)cert;
			base.DisposeManaged();
		}

		// setting default property values
		internal void ResetDefaults6() {
			// Engine-level defaults, which ClearState reapplies: key hardening on, 128 RC4 key
			// bits, no handler name, empty passwords, no certificate and zero permissions.
			PdfEncryptionEngine self = this;
			AlgorithmCode = 0x7007; // 28679
			EncryptMetadataFlag = true;
			Rc4KeyBits = 128;
			HardenedKeyGeneration = true;
			EncryptionHandlerName = "";
			UserPasswordText = "";
			OwnerPasswordText = "";
			self.SetCertificate(null);
			PermissionFlags = (int) 0;
		}



		// method implementations
		protected internal void OpenDocument() {
			// Builds the working stream from the path, stream and password bytes, using the temp
			// directory and the temp-file list that later cleanup deletes. Both the document and
			// its file object route temporary streams to HandleCreateTemporaryStream, and
			// intercept hooks run just before and just after Open.
			PdfEncryptionEngine ins = this;
			WorkingStream = PdfOptionHelper.OpenPDFStreamForModifying(
				InputPath,
				InputStreamData,
				PasswordData,
				TempDirectory,
				FTempFiles
			);
			FPDFDocument = new Pdf.TElPDFDocument();
			try {
				FPDFDocument.OwnActivatedSecurityHandlers = true;
				FPDFDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(HandleCreateTemporaryStream);
				FPDFDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(HandleCreateTemporaryStream);
				ins.RaiseIntercept(0, "PDFEncryptor.BeforeOpenDocument.PDFDocument", FPDFDocument);
				FPDFDocument.Open(WorkingStream);
				ins.RaiseIntercept(0, "PDFEncryptor.AfterOpenDocument.PDFDocument", FPDFDocument);
			}
			catch (System.Exception exception) {
				// On a load failure the document is disposed, finalized without saving, and its
				// temp files are removed, then the error is rethrown with a load message;
				// CloseDocument is never reached on this path.
				object doc = FPDFDocument;
				ValueUtilities.DisposeAndNull(ref doc);
				FPDFDocument = (Pdf.TElPDFDocument)doc;
                ins.FinalizeDocument(false);
				PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
                StreamUtils.ThrowWithMessage(exception, "Failed to load the file");
			}
			// Already encrypted input fails with code 0x1900002 and signed input with code
			// 0x1900007. Each case first runs the same cleanup as a load failure, so no document
			// stays open.
			if (FPDFDocument.Encrypted) {
				object doc = FPDFDocument;
				ValueUtilities.DisposeAndNull(ref doc);
				FPDFDocument = (Pdf.TElPDFDocument)doc;
                ins.FinalizeDocument(false);
				PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
				ValueUtilities.ThrowWithCode(
					0x1900002,
					"Cannot encrypt already encrypted file"
				);
			}
			if (FPDFDocument.Signed) {
				object doc = FPDFDocument;
				ValueUtilities.DisposeAndNull(ref doc);
				FPDFDocument = (Pdf.TElPDFDocument)doc;
                ins.FinalizeDocument(false);
				PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
				ValueUtilities.ThrowWithCode(
					0x1900007,
					"Cannot encrypt a signed file"
				);
			}
		}

		/// <summary>
		/// Closes and saves when save is true; the finally block always disposes the document,
		/// finalizes it and deletes the temp files.
		/// </summary>
		protected internal void CloseDocument(bool save) {
			PdfEncryptionEngine ins = this;
			try {
				try {
					FPDFDocument.Close(save);
				}
				catch (System.Exception exception) {
					// A failed save clears the flag, so FinalizeDocument is told that no output
					// was kept.
					save = false;
                    StreamUtils.ThrowWithMessage(exception, "Failed to save the file");
				}
			} finally {
				object doc = FPDFDocument;
				ValueUtilities.DisposeAndNull(ref doc);
				FPDFDocument = (Pdf.TElPDFDocument)doc;
                ins.FinalizeDocument(save);
				PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
			}
		}



		// getters and setters
		public string GetAlgorithm() {
			string result;
			// The GCM code is resolved here instead of through CryptoHelpers, so it always reads
			// back as "AES256-GCM".
			if (AlgorithmCode == 0x7504) {
				result = "AES256-GCM";
			}
			else {
				result = CryptoHelpers.GetSymmetricAlgorithmName(AlgorithmCode);
			}
			return result;
		}

		public void SetAlgorithm(string value) {
			// Either spelling, with a hyphen or an underscore, selects code 0x7504; any other name
			// goes to CryptoHelpers for its identifier.
			if (
				SBStrUtils.__Global.StringEquals(
					value,
					"AES256-GCM",
					true
				)
				||
				SBStrUtils.__Global.StringEquals(
					value,
					"AES256_GCM",
					true
				)
			)
			{
				AlgorithmCode = 0x7504;
			}
			else {
				AlgorithmCode = CryptoHelpers.GetSymmetricAlgorithmId(
					value
				);
			}
		}

		public bool GetEncryptMetadata() {
			bool result = EncryptMetadataFlag;
			return result;
		}

		public void SetEncryptMetadata(bool value) {
			EncryptMetadataFlag = value;
		}

		public string GetUserPassword() {
			string result = UserPasswordText;
			return result;
		}

		public void SetUserPassword(string value) {
			UserPasswordText = value;
		}

		public string GetOwnerPassword() {
			string result = OwnerPasswordText;
			return result;
		}

		public void SetOwnerPassword(string value) {
			OwnerPasswordText = value;
		}

		public CertificateEntry GetCertificate() {
			CertificateEntry result = CertificateValue;
			return result;
		}

		/// <summary>
		/// The held entry is released through DisposeAndNull first, and the result is stored back.
		/// </summary>
		public void SetCertificate(CertificateEntry value) {
			object oldCert = CertificateValue;
			ValueUtilities.DisposeAndNull(ref oldCert);
			CertificateValue = (CertificateEntry)oldCert;
			// A non-null value is cloned into a fresh entry owned by the engine; the caller keeps
			// and must manage its own object.
			if (StreamUtils.IsNotNull(value)) {
				CertificateValue = new CertificateEntry();
				value.NativeCertificate.Clone(
					(SBX509.TElX509Certificate)CertificateValue.NativeCertificate,
					false
				);
			}
		}

		public int GetPermissions() {
			int result = PermissionFlags;
			return result;
		}

		public void SetPermissions(int value) {
			PermissionFlags = value;
		}

		// fields and properties
		protected internal IDocumentEvents EventSink;
		/// <summary>
		/// Numeric algorithm identifier. ApplySecurityHandler uses it for streams and strings, and
		/// Encrypt compares it when choosing the handler revision.
		/// </summary>
		protected internal int AlgorithmCode;
		protected internal bool EncryptMetadataFlag;
		protected internal string EncryptionHandlerName;
		/// <summary>
		/// Key length taken from the RC4KeyBits setting; it applies only when AlgorithmCode is
		/// 0x7001.
		/// </summary>
		protected internal int Rc4KeyBits;
		protected internal bool HardenedKeyGeneration;
		/// <summary>
		/// Integer handed to PdfOptionHelper.SavePermissions for whichever handler Encrypt
		/// installs.
		/// </summary>
		protected internal int PermissionFlags;
		protected internal string UserPasswordText;
		protected internal string OwnerPasswordText;
		protected internal CertificateEntry CertificateValue;
    
		// method dispatch
		protected internal override string GetConfig(string name) {
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "HardenedKeyGeneration")) {
				result = GetConverter().FormatBool(HardenedKeyGeneration);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "RC4KeyBits")) {
				result = GetConverter().FormatLong(Rc4KeyBits);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "EncryptionHandlerName")) {
				result = GetConverter().FormatString(EncryptionHandlerName);
			}
			else {
				result = base.GetConfig(name);
			}
			return result;
		}

		/// <summary>
		/// Boolean and integer values are parsed with the engine's converter, and unknown names are
		/// passed to the base class.
		/// </summary>
		protected internal override void SetConfig(string name, string value) {
			if (ValueUtilities.EqualsIgnoreCase(name, "HardenedKeyGeneration")) {
				HardenedKeyGeneration = GetConverter().ParseBoolValue(
					value
				);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "RC4KeyBits")) {
				Rc4KeyBits = GetConverter().ParseIntValue(
					value
				);
			}
			else if (ValueUtilities.EqualsIgnoreCase(name, "EncryptionHandlerName")) {
				// The handler name is stored as given, with no parsing.
				EncryptionHandlerName = value;
				return;
			}
			else {
				base.SetConfig(name, value);
			}
		}

		/// <summary>
		/// Forwards the one-element cancel array, so the wrapper's handler can set its element.
		/// </summary>
		protected internal override void RaiseDocumentLoaded(bool[] cancel) {
			if (EventSink != null) {
				EventSink.FireDocumentLoaded(cancel);
			}
		}

		/// <summary>
		/// The base state is cleared first and the engine defaults applied after it, so the
		/// engine's values are the ones that remain.
		/// </summary>
		protected internal override void ClearState() {
			PdfEncryptionEngine ins = this;
			base.ClearState();
			ins.ResetDefaults6();
		}

		/// <summary>
		/// Clears DerivedKeyData, opens and checks the document, and raises the loaded
		/// notification. It then installs the handler and either saves the result or discards it in
		/// CloseDocument.
		/// </summary>
		[MethodInfoAttribute("Encrypt")]
		public void Encrypt() {
			PdfEncryptionEngine ins = this;
			SBPDFSecurity.TElPDFPasswordSecurityHandler passwordHandler = null;
			SBPDFSecurity.TElPDFPublicKeySecurityHandler publicKeyHandler = null;
			int recipientGroup;
			bool flag = false;
			DerivedKeyData = ValueUtilities.EmptyBytes();
			try
			{
				ins.OpenDocument();
				try {
					ins.NotifyDocumentLoaded();
					// A set certificate selects public-key encryption; otherwise the passwords are
					// used.
					if (CertificateValue == null) {
						passwordHandler = new SBPDFSecurity.TElPDFPasswordSecurityHandler();
						FPDFDocument.EncryptionHandler = passwordHandler;
					} else {
						publicKeyHandler = new SBPDFSecurity.TElPDFPublicKeySecurityHandler();
						FPDFDocument.EncryptionHandler = publicKeyHandler;
					}
					// The algorithm, key bits and metadata flag are applied before the
					// handler-specific settings below.
					ins.ApplySecurityHandler(FPDFDocument.EncryptionHandler);
					// Revision 6 is forced only when the algorithm code is 0x7007 and
					// HardenedKeyGeneration is on; other cases keep the handler's own revision.
					if (StreamUtils.IsNotNull(passwordHandler)) {
						if (
							(
								AlgorithmCode ==
								0x7007
							)
							&&
							HardenedKeyGeneration
						)
						{
							passwordHandler.RevisionNumber = 6;
						}
						passwordHandler.UserPassword = UserPasswordText;
						passwordHandler.OwnerPassword = OwnerPasswordText;
						PdfOptionHelper.SavePermissions(
							PermissionFlags,
							passwordHandler.Permissions
						);
					} else if (StreamUtils.IsNotNull(publicKeyHandler)) {
						// One recipient group is created, and it receives the certificate and the
						// permissions.
						recipientGroup = publicKeyHandler.AddRecipientGroup();
						if (StreamUtils.IsNotNull(CertificateValue)) {
							publicKeyHandler[recipientGroup].AddRecipient(
								CertificateValue.NativeCertificate
							);
						}
						PdfOptionHelper.SavePermissions(
							PermissionFlags,
							publicKeyHandler[recipientGroup].Permissions
						);
						// An empty EncryptionHandlerName setting falls back to the fixed default
						// name.
						if (!ValueUtilities.IsNullOrEmptyString(EncryptionHandlerName)) {
							publicKeyHandler.CustomName = EncryptionHandlerName;
						} else {
							publicKeyHandler.CustomName = "Adobe.PPKLite";
						}
					}
					// actual encryption
					FPDFDocument.Encrypt();
					// Set only after encryption succeeds, so a failure anywhere above leads
					// CloseDocument to discard the output.
					flag = true;
				} finally {
					// Runs after the document is open, whatever the outcome. The handlers are
					// disposed only after the document has been closed.
					ins.CloseDocument(flag);
					object passwordTmp = passwordHandler;
					ValueUtilities.DisposeAndNull(ref passwordTmp);
					passwordHandler = (SBPDFSecurity.TElPDFPasswordSecurityHandler)passwordTmp;
					object publicKeyTmp = publicKeyHandler;
					ValueUtilities.DisposeAndNull(ref publicKeyTmp);
					publicKeyHandler = (SBPDFSecurity.TElPDFPublicKeySecurityHandler)publicKeyTmp;
				}
			}
			catch (SecureBlackboxErrorBase) {
				// Library errors pass through unchanged; any other exception is rethrown with an
				// "Operation failed" message.
				throw;
			}
			catch (System.Exception exception) {
                StreamUtils.ThrowWithMessage(exception, "Operation failed");
			}
		}

		/// <summary>
		/// Property forms of the getter and setter pairs above, with the same translation and
		/// copying rules.
		/// </summary>
		public string EncryptionAlgorithm {
			get {
				PdfEncryptionEngine pInvokeSelf = this;
				return pInvokeSelf.GetAlgorithm();
			}
			set {
				PdfEncryptionEngine pInvokeSelf = this;
				pInvokeSelf.SetAlgorithm(value);
			}
		}
		public bool EncryptMetadata {
			get {
				PdfEncryptionEngine pInvokeSelf = this;
				return pInvokeSelf.GetEncryptMetadata();
			}
			set {
				PdfEncryptionEngine pInvokeSelf = this;
				pInvokeSelf.SetEncryptMetadata(value);
			}
		}
		public int Permissions {
			get {
				PdfEncryptionEngine pInvokeSelf = this;
				return pInvokeSelf.GetPermissions();
			}
			set {
				PdfEncryptionEngine pInvokeSelf = this;
				pInvokeSelf.SetPermissions(value);
			}
		}
		public string UserPassword {
			get {
				PdfEncryptionEngine pInvokeSelf = this;
				return pInvokeSelf.GetUserPassword();
			}
			set {
				PdfEncryptionEngine pInvokeSelf = this;
				pInvokeSelf.SetUserPassword(value);
			}
		}
		public string OwnerPassword {
			get {
				PdfEncryptionEngine pInvokeSelf = this;
				return pInvokeSelf.GetOwnerPassword();
			}
			set {
				PdfEncryptionEngine pInvokeSelf = this;
				pInvokeSelf.SetOwnerPassword(value);
			}
		}
		public CertificateEntry Certificate {
			get {
				PdfEncryptionEngine pInvokeSelf = this;
				return pInvokeSelf.GetCertificate();
			}
			set {
				PdfEncryptionEngine pInvokeSelf = this;
				pInvokeSelf.SetCertificate(value);
			}
		}

		/// <summary>
		/// Every engine shares the factory's single instance as its value converter.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter() {
			return PdfEncryptionEngine.EngineFactory.Instance43;
		}

		/// <summary>
		/// The same algorithm is used for streams and strings. For example, code 0x7001 with
		/// RC4KeyBits 40 gives 40 key bits for both, while any other code gives 0.
		/// </summary>
		internal void ApplySecurityHandler(Pdf.TElPDFSecurityHandler Handler) {
			int bits;
			if (
				AlgorithmCode ==
				0x7001
			)
			{
				bits = Rc4KeyBits;
			}
			else {
				bits = 0;
			}
			Handler.StreamEncryptionAlgorithm = AlgorithmCode;
			Handler.StringEncryptionAlgorithm = AlgorithmCode;
			Handler.StreamEncryptionKeyBits = bits;
			Handler.StringEncryptionKeyBits = bits;
			Handler.EncryptMetadata = EncryptMetadataFlag;
		}

		// class
		public class EngineFactory : PdfProcessorBase.PdfProcessorFactory {
			// constructor
			protected internal EngineFactory() {
			}
			// methods
			public override System.Type GetComponentType() {
				return typeof(PdfEncryptionEngine);
			}
			/// <summary>
			/// Creates engines for the component framework; the single factory instance is built
			/// once in the static constructor.
			/// </summary>
			public override object CreateComponent(object owner, object syncRoot) {
				return new PdfEncryptionEngine(owner, syncRoot);
			}

			// data members
			public static readonly EngineFactory Instance43;
			// static constructors
			static EngineFactory() {
				EngineFactory.Instance43 = new EngineFactory();
			}
		}
	}
}



namespace nsoftware.SecureBlackbox {
using System;

	// **************************************************************************
	//  C#-exposable interface


	/// <summary>
	/// The editor allows to set properties in the designer at design-time.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutPDFEncryptorTypeEditor : Core.TypeEditorBase
	{
		/// <summary>
		/// Design-time editor; all behavior comes from the base class.
		/// </summary>
		public AboutPDFEncryptorTypeEditor() {}
	}



	/// <summary>
	/// The exception that is thrown when a failure occurs in PDFSigner.
	/// </summary>
	[System.Serializable]
	public class SecureBlackboxPDFSignerException : SecureBlackboxException
	{
		/// <summary>
		/// The internal constructor wraps a library error; the public ones follow the usual
		/// exception patterns.
		/// </summary>
		public SecureBlackboxPDFSignerException(): base() {}
		public SecureBlackboxPDFSignerException(String msg): base(msg) {}
		public SecureBlackboxPDFSignerException(String msg, System.Exception e) : base(msg, e) {}

		internal SecureBlackboxPDFSignerException(Core.SecureBlackboxErrorBase e): base(e) {}
	}



	/// <summary>
	/// The event arguments holder for Supercore Intercept event.
	/// </summary>
	public class PDFSignerSupercoreInterceptEventArgs : EventArgs
	{
		/// <summary>
		/// The owner fills these fields; the public properties are read-only except Charset.
		/// </summary>
		internal string _charset;
		internal int OperationId;
		internal string ElementId;
		internal object _obj;

		public int OpId { get { return OperationId; } }
		public string Id { get { return ElementId; } }
		public object Obj { get { return _obj; } }
		public string Charset { get {return _charset;} set {_charset = value;} }
	}
	#pragma warning restore 1591
}
