/*
 * Wraps a core certificate-manager object in a public component. Each public method first runs a
 * one-time runtime license check, then forwards its arguments to the core object and rethrows any
 * SecureBlackboxException2 as SecureBlackboxCertificateManagerException. The core object gets this
 * instance as its event sink and calls back through the Fire methods. These copy arguments into
 * event-args objects, invoke the attached handler and write changed values back into one-element
 * arrays. The license state in rtk and rtk_pass is shared by the constructor, RuntimeLicense and
 * every method. The async variants share asyncMethodName, so only one can be pending at a time.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;


namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Implements the core's password and supercore event interfaces so the core object can call
	/// the Fire methods below on this instance.
	/// </summary>
	public class CertificateManager : IDisposable, Core.IPasswordEvents, Core.ISupercoreEvents {
		/// <summary>
		/// Core object that all work is delegated to; it is created in the constructor and disposed
		/// in MyDispose.
		/// </summary>
		private Core.CertificateManager2 obj;
		/// <summary>
		/// Lock object handed to the core at construction; SyncRoot reads and replaces the core's
		/// context rather than this field.
		/// </summary>
		private Object syncObj;
		/// <summary>
		/// Runtime license key, set from the constructor or RuntimeLicense and passed to
		/// ValidateLicense on the first licensed call.
		/// </summary>
		private String rtk;
		/// <summary>
		/// True once a license check has succeeded or the checker reports support. While false,
		/// each public method validates before doing work, and a failed validation throws before
		/// this is set, so the next call tries again.
		/// </summary>
		private bool rtk_pass;

		private static Object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns the static httpCtx when set, otherwise the base lookup, which yields null; any
		/// exception also yields null.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// Convenience constructors forward to the full constructor with null for the missing
		/// container or key.
		/// </summary>
		public CertificateManager() : this(null, null) { }
		public CertificateManager(String rtk) : this(null, rtk) { }

		public CertificateManager(IContainer container) : this(container, null) { }


		//This is the full constructor.
		private string asyncMethodName = "";
		/// <summary>
		/// Registers with the designer container when one is given and connects the outer endpoint.
		/// It then builds the core object with this instance as event sink and the dirty flag
		/// cleared.
		/// </summary>
		public CertificateManager(IContainer container, String rtk) {
			if (container != null)
				container.Add(new ContainerHandle(this));
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			// A SecureBlackboxException2 raised while building the core is swallowed here, so
			// construction itself does not throw for it.
			try {
				this.syncObj = new Object();
				this.obj = new Core.CertificateManager2(this, this.syncObj);
				this.obj.SetDirty(false);
			} //FIPSMode
			catch (Core.SecureBlackboxException2) { }

			// When the license checker reports support, no key is needed and all later license
			// checks are skipped.
			if (Core.LicenseChecker.IsSupported()) {
				this.rtk_pass = true;
				return;
			}
			// A key given here is validated at once, so a bad key throws from the constructor.
			// With no key, rtk_pass stays false and validation waits for the first method call,
			// using whatever rtk holds then.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				this.rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// Releases the license object and nulls it so a second call skips it, then disposes the
		/// core object if one was created.
		/// </summary>
		void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (this.obj != null) this.obj.Dispose(); 
		}

		private static readonly Object licenseManagerLock = new Object();
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("CertificateManager")]
		[Browsable(false)]
		public String RuntimeLicense {
			// Returns the cached key when it is non-empty; otherwise it asks the license store for
			// one, ignoring any exception, and pushes a found key to the endpoint. It never
			// returns null: an absent key reads as an empty string.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;

				try {
					int licenseStatus = 0;
					rtk = Core.RuntimeLicenseStore.GetRuntimeLicense(260, typeof(CertificateManager), ref licenseStatus);
				} catch (Exception) { }
				if (!String.IsNullOrEmpty(rtk))
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return (rtk != null) ? rtk : "";
			}
			// The value "-" clears both the key and the endpoint's copy; null or empty values are
			// ignored, so they cannot clear it. rtk_pass is not reset, so changing the key after a
			// successful check does not trigger a new validation.
			set {
				if (value == "-") {
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
				} else if (value != null && value.Length > 0) {
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		/// <summary>
		/// Static and shared by all instances; read only by GetHttpContext.
		/// </summary>
		static object httpCtx = null;
		/// <summary>
		/// License object released in MyDispose; when it is null nothing is disposed.
		/// </summary>
		License lob;

		/// <summary>
		/// Only the disposing path releases resources; a call with false does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) 
				this.MyDispose(); 
		}

		/// <summary>
		/// Public disposal entry: releases through Dispose(true) and tells the GC that no
		/// finalization is needed.
		/// </summary>
		public void Dispose() {
			this.Dispose(true); 
			GC.SuppressFinalize(this); 
		}

		/// <summary>
		/// Raised through FireSupercoreIntercept to expose the core's underlying object to the
		/// application.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(Object sender, CertificateManagerSupercoreInterceptEventArgs e);
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		public delegate void OnErrorHandler(Object sender, CertificateManagerErrorEventArgs e);
		[Description("Information about errors during certificate loading, saving or validation.")]
		public event OnErrorHandler OnError;

		public delegate void OnExternalSignHandler(Object sender, CertificateManagerExternalSignEventArgs e);
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;

		public delegate void OnNotificationHandler(Object sender, CertificateManagerNotificationEventArgs e);
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		public delegate void OnPasswordNeededHandler(Object sender, CertificateManagerPasswordNeededEventArgs e);
		[Description("This event is fired when a decryption password is needed.")]
		public event OnPasswordNeededHandler OnPasswordNeeded;

		/// <summary>
		/// Completion events for the async methods. Each is raised on the worker thread once its
		/// operation ends, with the error fields set only on failure.
		/// </summary>
		public delegate void OnCreateNewCompletedHandler(Object sender, CertificateManagerAsyncCompletedEventArgs e);
		public event OnCreateNewCompletedHandler CreateNewCompleted;

		public delegate void OnGenerateCompletedHandler(Object sender, CertificateManagerAsyncCompletedEventArgs e);
		public event OnGenerateCompletedHandler GenerateCompleted;

		public delegate void OnGenerateExternalCompletedHandler(Object sender, CertificateManagerAsyncCompletedEventArgs e);
		public event OnGenerateExternalCompletedHandler GenerateExternalCompleted;

		public delegate void OnUpdateCompletedHandler(Object sender, CertificateManagerAsyncCompletedEventArgs e);
		public event OnUpdateCompletedHandler UpdateCompleted;

		public delegate void OnValidateCompletedHandler(Object sender, CertificateManagerAsyncCompletedEventArgs e);
		public event OnValidateCompletedHandler ValidateCompleted;

		/// <summary>
		/// Getter and setter go straight to the core's context, so assigning replaces the object
		/// the core synchronizes on.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)] 
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		public Object SyncRoot { get { return this.obj.GetContext(); } set { this.obj.SetContext(value); } }

		/// <summary>
		/// Called by the core; does nothing when no handler is attached. The args carry the
		/// operation id, the identifier and the core object, plus the core's name as Charset.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)] 
		public void FireSupercoreIntercept(int opId, String id, Object sbbObj) 
		{
			if (OnSupercoreIntercept != null) {
				CertificateManagerSupercoreInterceptEventArgs args = new CertificateManagerSupercoreInterceptEventArgs();
				args.Charset = this.obj.GetName();
				args._opId = opId;
				args._id = id;
				args._obj = sbbObj;

				// A handler exception is wrapped with code -1 and reported through OnError when
				// one is attached. It is stored on the core with SetError rather than propagated
				// to the core's caller.
				try {
					this.OnSupercoreIntercept(this, args);
				}
				catch (Exception ex) {
					Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						CertificateManagerErrorEventArgs args2 = new CertificateManagerErrorEventArgs();
						args2._ErrorCode = ex2.GetErrorCode();
						args2._Description = ex2.GetDescription();
						this.OnError(this, args2);
					}
					this.obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// Forwards a core error to OnError. A throwing Error handler is only recorded with
		/// SetError and not reported through OnError again, so the same handler is not re-entered.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, String description) 
		{
			if (OnError != null) {
				CertificateManagerErrorEventArgs args = new CertificateManagerErrorEventArgs();
				args.Charset = this.obj.GetName();
				args._ErrorCode = errorCode;
				args._Description = description;

				try {
					this.OnError(this, args);
				}
				catch (Exception ex) {
					Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					this.obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// signedData is an in/out one-element array: element 0 is copied into the args, and the
		/// handler's SignedData is written back. With no handler attached, element 0 is left
		/// unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(String operationId, String hashAlgorithm, String pars, String data, String[] signedData) 
		{
			if (OnExternalSign != null) {
				CertificateManagerExternalSignEventArgs args = new CertificateManagerExternalSignEventArgs();
				args.Charset = this.obj.GetName();
				args._OperationId = operationId;
				args._HashAlgorithm = hashAlgorithm;
				args._Pars = pars;
				args._Data = data;
				args._SignedData = signedData[0];

				try {
					this.OnExternalSign(this, args);
				}
				catch (Exception ex) {
					Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						CertificateManagerErrorEventArgs args2 = new CertificateManagerErrorEventArgs();
						args2._ErrorCode = ex2.GetErrorCode();
						args2._Description = ex2.GetDescription();
						this.OnError(this, args2);
					}
					this.obj.SetError(ex2);
				}

				// The write-back also runs after a handler exception, so whatever SignedData held
				// at that point reaches the core.
				signedData[0] = args._SignedData;
			}
		}
		/// <summary>
		/// Passes an event id and a parameter string to OnNotification; nothing is written back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(String eventID, String eventParam) 
		{
			if (OnNotification != null) {
				CertificateManagerNotificationEventArgs args = new CertificateManagerNotificationEventArgs();
				args.Charset = this.obj.GetName();
				args._EventID = eventID;
				args._EventParam = eventParam;

				try {
					this.OnNotification(this, args);
				}
				catch (Exception ex) {
					Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						CertificateManagerErrorEventArgs args2 = new CertificateManagerErrorEventArgs();
						args2._ErrorCode = ex2.GetErrorCode();
						args2._Description = ex2.GetDescription();
						this.OnError(this, args2);
					}
					this.obj.SetError(ex2);
				}
			}
		}
		/// <summary>
		/// password and cancel are one-element in/out arrays. Their first elements seed the args
		/// and receive the handler's values afterwards, even when the handler threw. Without a
		/// handler, both stay as passed in.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePasswordNeeded(String[] password, bool[] cancel) 
		{
			if (OnPasswordNeeded != null) {
				CertificateManagerPasswordNeededEventArgs args = new CertificateManagerPasswordNeededEventArgs();
				args.Charset = this.obj.GetName();
				args._Password = password[0];
				args._Cancel = cancel[0];

				try {
					this.OnPasswordNeeded(this, args);
				}
				catch (Exception ex) {
					Core.SecureBlackboxException2 ex2 = new Core.SecureBlackboxException2(ex, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + ex.Message);
					if (OnError != null) {
						CertificateManagerErrorEventArgs args2 = new CertificateManagerErrorEventArgs();
						args2._ErrorCode = ex2.GetErrorCode();
						args2._Description = ex2.GetDescription();
						this.OnError(this, args2);
					}
					this.obj.SetError(ex2);
				}

				password[0] = args._Password;
				cancel[0] = args._Cancel;
			}
		}
		
		/* Source for the CACertificate property. */
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CertificateManager")]
		[Description("A container for the CA certificate.")]
		[Browsable(false)]
		public Certificate CACertificate 
		{
			// Wraps the core's CA entry in a new Certificate on each read, so two reads give
			// distinct wrapper objects; returns null when the core has no entry.
			get {
				try {
					Core.CertificateEntry tVal;
					tVal = this.obj.GetCaHolder();
					return (tVal != null) ? new Certificate(tVal) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxCertificateManagerException(ex);
				}
			}
			// Passes the unwrapped core entry to the core; assigning null clears the CA
			// certificate.
			set {
				try {
					this.obj.SetCaHolder((value != null) ? value.Unwrap() : null);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxCertificateManagerException(ex);
				}
			}
		}

		/// <summary>
		/// Designer serialization hook: the property is serialized only while a CA certificate is
		/// set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCACertificate() {
			return this.CACertificate != null;
		}

		/* Source for the Certificate property. */
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CertificateManager")]
		[Description("A container for the certificate object.")]
		[Browsable(false)]
		public Certificate Certificate 
		{
			// Same wrapping as CACertificate, over the core's primary entry.
			get {
				try {
					Core.CertificateEntry tVal;
					tVal = this.obj.GetPrimaryHolder();
					return (tVal != null) ? new Certificate(tVal) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxCertificateManagerException(ex);
				}
			}
			// Null clears the primary certificate; otherwise its unwrapped core entry is stored.
			set {
				try {
					this.obj.SetPrimaryHolder((value != null) ? value.Unwrap() : null);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxCertificateManagerException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate() {
			return this.Certificate != null;
		}

		/* Source for the ExternalCrypto property. */
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("CertificateManager")]
		[Description("Provides access to external signing and DC parameters.")]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto 
		{
			// Read-only. Each read builds a new ExternalCrypto over the core's signing options, or
			// returns null when there are none.
			get {
				try {
					Core.ExternalCryptoSettings tVal;
					tVal = this.obj.GetSigningOptions();
					return (tVal != null) ? new ExternalCrypto(tVal) : null;
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxCertificateManagerException(ex);
				}
			}
		}

		/// <summary>
		/// Always false, so the designer never serializes this property even though its visibility
		/// is set to Content.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}
		/* Source for the FIPSMode property. */
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("CertificateManager")]
		[Description("Reserved.")]
		public bool FIPSMode 
		{
			// Maps to the core's dirty flag: the getter returns GetDirty and the setter calls
			// SetDirty. The constructor starts the flag at false.
			get {
				try {
					return this.obj.GetDirty();
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxCertificateManagerException(ex);
				}
			}
			set {
				try {
					this.obj.SetDirty(value);
				} catch (Core.SecureBlackboxException2 ex) {
					throw new SecureBlackboxCertificateManagerException(ex);
				}
			}
		}
		/// <summary>
		/// Runs the license check first, so even the NodeID query needs a license.
		/// </summary>
		public String Config(String configurationString) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			// Only the exact string "NodeID" is answered locally from the node identity provider
			// and never reaches the core. Any other string, including other casings such as
			// "nodeid", goes to HandleConfig.
			if (configurationString == "NodeID") {
				return NodeInfo.NodeIdentityProvider.GetNodeId();
			}
			try {
				return this.obj.HandleConfig(configurationString);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Synchronous form of CreateNewAsync: calls the core's GenerateCertificate on the caller's
		/// thread with the type, purpose and subject unchanged.
		/// </summary>
		public void CreateNew(int certType, String purpose, String subject) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.GenerateCertificate(certType, purpose, subject);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// The license check and the pending-call guard run on the calling thread, so their
		/// exceptions are thrown directly rather than through the task.
		/// </summary>
		public Task CreateNewAsync(int certType, String purpose, String subject) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			// asyncMethodName is shared by all five async methods, so a pending call blocks every
			// other. For example, calling UpdateAsync while CreateNewAsync is pending throws
			// InvalidOperationException naming 'CreateNewAsync'.
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "CreateNewAsync";
			// The core call runs on a pool thread. SecureBlackboxException2 faults the task only
			// when no CreateNewCompleted handler is attached; otherwise it is passed through the event.
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.GenerateCertificate(certType, purpose, subject);
				} catch (Core.SecureBlackboxException2 x) {
					ex = x;
				} finally {
					// Cleared before the completion event is raised, so a handler can start
					// another async call.
					asyncMethodName = "";
					if (CreateNewCompleted != null) {
						CertificateManagerAsyncCompletedEventArgs e = new CertificateManagerAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.GetErrorCode();
							e._Description = ex.GetDescription();
						}
						CreateNewCompleted(this, e);
					} else if (ex != null) {
						throw new SecureBlackboxCertificateManagerException(ex);
					}
				}
			});
		}

		/// <summary>
		/// Passes the action id and parameters to the core and returns its string reply unchanged.
		/// </summary>
		public String DoAction(String actionID, String actionParams) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.DoAction(actionID, actionParams);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// format, exportKey and password go to the core unchanged; the returned array is
		/// ExportToBuffer's result.
		/// </summary>
		public byte[] ExportBytes(int format, bool exportKey, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.ExportToBuffer(format, exportKey, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Key-only counterpart of ExportBytes: returns GetKeyBuffer's result for the given format
		/// and password.
		/// </summary>
		public byte[] ExportKey(int format, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.GetKeyBuffer(format, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// The file and stream forms of the key and certificate exports delegate to the core's
		/// matching save calls with the same arguments.
		/// </summary>
		public void ExportKeyToFile(String keyFile, int format, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.SaveKeyToFile(keyFile, format, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		public void ExportKeyToStream(Stream keyStream, int format, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.SaveKeyToStream(keyStream, format, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Certificate export to a path, with exportKey and password passed through as in
		/// ExportBytes.
		/// </summary>
		public void ExportToFile(String fileName, int format, bool exportKey, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.ExportToFile(fileName, format, exportKey, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Stream form of ExportToFile, writing to the caller's stream through the core.
		/// </summary>
		public void ExportToStream(Stream certStream, int format, bool exportKey, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.ExportToStream(certStream, format, exportKey, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Synchronous form of GenerateAsync; keyBits goes unchanged to the core's GenerateAndSign.
		/// </summary>
		public void Generate(int keyBits) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.GenerateAndSign(keyBits);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// The guard and the license check run before the task starts, as in CreateNewAsync.
		/// </summary>
		public Task GenerateAsync(int keyBits) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "GenerateAsync";
			// Same pattern as CreateNewAsync: a core failure faults the task only when no
			// GenerateCompleted handler is attached.
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.GenerateAndSign(keyBits);
				} catch (Core.SecureBlackboxException2 x) {
					ex = x;
				} finally {
					asyncMethodName = "";
					if (GenerateCompleted != null) {
						CertificateManagerAsyncCompletedEventArgs e = new CertificateManagerAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.GetErrorCode();
							e._Description = ex.GetDescription();
						}
						GenerateCompleted(this, e);
					} else if (ex != null) {
						throw new SecureBlackboxCertificateManagerException(ex);
					}
				}
			});
		}

		/// <summary>
		/// Separate from GenerateAsync's task handling: returns the string from the core's
		/// GetUnsupportedString for keyBits and does not touch asyncMethodName.
		/// </summary>
		public String GenerateAsyncBegin(int keyBits) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.GetUnsupportedString(keyBits);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}
		/// <summary>
		/// Hands the reply string to the core's ThrowUnsupported; a SecureBlackboxException2 from
		/// the core is rethrown as the component exception.
		/// </summary>
		public void GenerateAsyncEnd(String asyncReply) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.ThrowUnsupported(asyncReply);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Passes the supplied key bytes and password to the core's GenerateKey on the caller's
		/// thread.
		/// </summary>
		public void GenerateExternal(byte[] keyBytes, String keyPassword) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.GenerateKey(keyBytes, keyPassword);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// keyBytes is captured by reference in the task lambda, so changes the caller makes to the
		/// array before the core reads it are seen by the core.
		/// </summary>
		public Task GenerateExternalAsync(byte[] keyBytes, String keyPassword) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "GenerateExternalAsync";
			// Same pattern as CreateNewAsync: a core failure faults the task only when no
			// GenerateExternalCompleted handler is attached.
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.GenerateKey(keyBytes, keyPassword);
				} catch (Core.SecureBlackboxException2 x) {
					ex = x;
				} finally {
					asyncMethodName = "";
					if (GenerateExternalCompleted != null) {
						CertificateManagerAsyncCompletedEventArgs e = new CertificateManagerAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.GetErrorCode();
							e._Description = ex.GetDescription();
						}
						GenerateExternalCompleted(this, e);
					} else if (ex != null) {
						throw new SecureBlackboxCertificateManagerException(ex);
					}
				}
			});
		}

		/// <summary>
		/// Extension access is keyed by the OID string. The data pair moves raw bytes, while the
		/// state pair reads and writes an integer state for the same OID.
		/// </summary>
		public byte[] GetExtensionData(String OID) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.GetExtensionBytes(OID);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		public int GetExtensionState(String OID) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.GetExtensionState(OID);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Loads certificate data from a buffer with the given password through the core's
		/// ImportFromBuffer.
		/// </summary>
		public void ImportBytes(byte[] certBytes, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.ImportFromBuffer(certBytes, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// The file, object and stream imports delegate to the matching core loaders; only
		/// ImportFromObject takes no password.
		/// </summary>
		public void ImportFromFile(String path, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.LoadFromFile(path, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// srcObj is passed as Object with no type check here; LoadFromX509Object decides what it
		/// accepts.
		/// </summary>
		public void ImportFromObject(Object srcObj) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.LoadFromX509Object(srcObj);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		public void ImportFromStream(Stream certStream, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.LoadFromStream3(certStream, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// The private-key imports mirror the certificate imports: bytes, file path or stream, each
		/// with a password.
		/// </summary>
		public void ImportKey(byte[] key, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.LoadPrivateKeyBytes(key, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		public void ImportKeyFromFile(String path, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.LoadPrivateKeyFile(path, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		public void ImportKeyFromStream(Stream certStream, String password) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.LoadPrivateKeyStream(certStream, password);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Returns the core's extension list as a single string.
		/// </summary>
		public String ListExtensions() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.GetExtensionListText();
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Calls the core's Reset; like every other method, it still requires the license check.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.Reset();
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		public void SetExtensionData(String OID, byte[] value) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.SetExtensionBytes(OID, value);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// state is an integer passed through unchanged; its meaning is defined by the core.
		/// </summary>
		public void SetExtensionState(String OID, int state) {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.SetExtensionState(OID, state);
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Synchronous form of UpdateAsync, calling UpdateCertificate on the caller's thread.
		/// </summary>
		public void Update() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.UpdateCertificate();
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Uses the same guard as the other async methods; on success, UpdateCompleted receives
		/// args with no error fields set.
		/// </summary>
		public Task UpdateAsync() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "UpdateAsync";
			// Same pattern as CreateNewAsync: a core failure faults the task only when no
			// UpdateCompleted handler is attached.
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null;
				try {
					this.obj.UpdateCertificate();
				} catch (Core.SecureBlackboxException2 x) {
					ex = x;
				} finally {
					asyncMethodName = "";
					if (UpdateCompleted != null) {
						CertificateManagerAsyncCompletedEventArgs e = new CertificateManagerAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.GetErrorCode();
							e._Description = ex.GetDescription();
						}
						UpdateCompleted(this, e);
					} else if (ex != null) {
						throw new SecureBlackboxCertificateManagerException(ex);
					}
				}
			});
		}

		/// <summary>
		/// Returns the core's integer result directly; a core exception is rethrown instead of
		/// yielding a value.
		/// </summary>
		public int Validate() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.Validate();
			} catch (Core.SecureBlackboxException2 ex) {
				throw new SecureBlackboxCertificateManagerException(ex);
			}
		}

		/// <summary>
		/// Unlike the other async methods, this returns Task&lt;int&gt;. On success the task result
		/// is the core's Validate value, while ValidateCompleted's args carry only the error
		/// fields, not the result.
		/// </summary>
		public Task<int> ValidateAsync() {
			if (!rtk_pass) {
				Core.RuntimeLicenseStore.ValidateLicense(260, typeof(CertificateManager), rtk);
				rtk_pass = true;
			}
			if (!String.IsNullOrEmpty(asyncMethodName))
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");

			asyncMethodName = "ValidateAsync";
			return Task.Factory.StartNew(() => {
				Core.SecureBlackboxException2 ex = null;
				// Starts at 0; when Validate raises SecureBlackboxException2 the task completes with 0
				// only if ValidateCompleted is attached, which then receives the error code.
				int ret = 0;
				try {
					ret = this.obj.Validate();
				} catch (Core.SecureBlackboxException2 x) {
					ex = x;
				} finally {
					// Cleared before the event and before returning, so the handler itself can
					// already start the next async call.
					asyncMethodName = "";
					if (ValidateCompleted != null) {
						CertificateManagerAsyncCompletedEventArgs e = new CertificateManagerAsyncCompletedEventArgs();
						if (ex != null) {
							e._ErrorCode = ex.GetErrorCode();
							e._Description = ex.GetDescription();
						}
						ValidateCompleted(this, e);
					} else if (ex != null) {
						throw new SecureBlackboxCertificateManagerException(ex);
					}
				}
				// Reached only when nothing escaped the finally block. That is on success, or on a
				// core failure with ValidateCompleted attached, in which case ret is still 0.
				return ret;
			});
		}
	}

}
