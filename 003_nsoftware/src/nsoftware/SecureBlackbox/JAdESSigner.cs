/*
 * Exposes a JWS/JAdES signing and validation engine, held in obj, as a component with properties,
 * methods and events. Most property getters and setters forward to one engine getter or setter,
 * wrap engine objects in new public wrappers, and convert engine errors into public exception
 * types. Public methods first pass a one-time runtime key check and then call the engine. Each
 * Async variant runs the same call in a task, and all Async variants share the single
 * asyncMethodName slot, so only one of them can be pending at a time. In the other direction, the
 * engine is handed this instance, which implements the callback interfaces. Its Fire* methods
 * raise the matching events, copy handler answers back through one-element arrays, and turn
 * handler exceptions into an OnError notification plus an error stored on the engine.
 */
using System;
using System.ComponentModel;
using Core;
using Neo;

namespace nsoftware.SecureBlackbox {
/// <summary>
/// The interfaces listed here are what let the engine call back into this class. The constructor
/// passes this to the JadesSigner constructor, and the public Fire* methods below satisfy those
/// callback contracts. Removing an interface or renaming a Fire* method breaks that link, not just
/// the public API.
/// </summary>
public class JAdESSigner: IDisposable, ITimestampSigningEvents, IXmlObjectEvents, ISignatureValidationEvents2, ISupercoreEvents
	
	{
		#region Event Handler Delegates
		/// <summary>
		/// Every delegate takes the component as sender plus a dedicated args type. The *Completed
		/// delegates all share JAdESSignerAsyncCompletedEventArgs, whose ErrorCode and Description
		/// stay unset when the asynchronous call succeeded.
		/// </summary>
		public delegate void OnAddSignedHTTPHeaderFieldCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnAddSignedObjectCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnAddSignedObjectHashCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnChainElementDownloadHandler(object sender, JAdESSignerChainElementDownloadEventArgs e);
		public delegate void OnChainElementNeededHandler(object sender, JAdESSignerChainElementNeededEventArgs e);
		public delegate void OnChainElementStoreHandler(object sender, JAdESSignerChainElementStoreEventArgs e);
		public delegate void OnChainValidatedHandler(object sender, JAdESSignerChainValidatedEventArgs e);
		public delegate void OnChainValidationProgressHandler(object sender, JAdESSignerChainValidationProgressEventArgs e);
		public delegate void OnCloseCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnCreateNewCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnErrorHandler(object sender, JAdESSignerErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, JAdESSignerExternalSignEventArgs e);
		public delegate void OnHTTPHeaderFieldNeededHandler(object sender, JAdESSignerHTTPHeaderFieldNeededEventArgs e);
		public delegate void OnLoadedHandler(object sender, JAdESSignerLoadedEventArgs e);
		public delegate void OnNotificationHandler(object sender, JAdESSignerNotificationEventArgs e);
		public delegate void OnObjectNeededHandler(object sender, JAdESSignerObjectNeededEventArgs e);
		public delegate void OnObjectValidateHandler(object sender, JAdESSignerObjectValidateEventArgs e);
		public delegate void OnOpenCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnRevalidateCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnSelectInfoCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnSignCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnSignExternalCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnSignatureFoundHandler(object sender, JAdESSignerSignatureFoundEventArgs e);
		public delegate void OnSignatureValidatedHandler(object sender, JAdESSignerSignatureValidatedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, JAdESSignerSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertNeededHandler(object sender, JAdESSignerTLSCertNeededEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, JAdESSignerTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, JAdESSignerTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, JAdESSignerTLSHandshakeEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, JAdESSignerTLSShutdownEventArgs e);
		public delegate void OnTimestampCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);
		public delegate void OnTimestampFoundHandler(object sender, JAdESSignerTimestampFoundEventArgs e);
		public delegate void OnTimestampRequestHandler(object sender, JAdESSignerTimestampRequestEventArgs e);
		public delegate void OnTimestampValidatedHandler(object sender, JAdESSignerTimestampValidatedEventArgs e);
		public delegate void OnUpgradeCompletedHandler(object sender, JAdESSignerAsyncCompletedEventArgs e);

		#endregion

		#region Event Handler Declarations
		/// <summary>
		/// These events are raised only from the Fire* methods in the Interop region. An exception
		/// thrown by any handler other than OnError is caught there, reported through OnError when
		/// OnError is attached, and then stored on the engine with SetError instead of propagating.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Fires when there is a need to download a chain element from an online source.")]
		public event OnChainElementDownloadHandler OnChainElementDownload;
		[Description("Fires when an element required to validate the chain was not located.")]
		public event OnChainElementNeededHandler OnChainElementNeeded;
		[Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
		public event OnChainElementStoreHandler OnChainElementStore;
		[Description("Reports the completion of a certificate chain validation.")]
		public event OnChainValidatedHandler OnChainValidated;
		[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
		public event OnChainValidationProgressHandler OnChainValidationProgress;
		[Description("Information about errors during signing.")]
		public event OnErrorHandler OnError;
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		[Description("This event is fired when HTTP header field value is required.")]
		public event OnHTTPHeaderFieldNeededHandler OnHTTPHeaderFieldNeeded;
		[Description("This event is fired when the JSON has been loaded into memory.")]
		public event OnLoadedHandler OnLoaded;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		[Description("This event is fired when object is required.")]
		public event OnObjectNeededHandler OnObjectNeeded;
		[Description("This event is fired when object should be verified by user.")]
		public event OnObjectValidateHandler OnObjectValidate;
		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;
		[Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;
		[Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound;
		[Description("Fires when the component is ready to request a timestamp from an external TSA.")]
		public event OnTimestampRequestHandler OnTimestampRequest;
		[Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated;
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		/// <summary>
		/// Raised from inside the task started by the matching *Async method, after asyncMethodName
		/// has been cleared. Attaching a handler changes how failures surface: the engine error is
		/// delivered in the event args, and the returned Task completes without a fault.
		/// </summary>
		public event OnAddSignedHTTPHeaderFieldCompletedHandler AddSignedHTTPHeaderFieldCompleted;
		public event OnAddSignedObjectCompletedHandler AddSignedObjectCompleted;
		public event OnAddSignedObjectHashCompletedHandler AddSignedObjectHashCompleted;
		public event OnCloseCompletedHandler CloseCompleted;
		public event OnCreateNewCompletedHandler CreateNewCompleted;
		public event OnOpenCompletedHandler OpenCompleted;
		public event OnRevalidateCompletedHandler RevalidateCompleted;
		public event OnSelectInfoCompletedHandler SelectInfoCompleted;
		public event OnSignCompletedHandler SignCompleted;
		public event OnSignExternalCompletedHandler SignExternalCompleted;
		public event OnTimestampCompletedHandler TimestampCompleted;
		public event OnUpgradeCompletedHandler UpgradeCompleted;

		#endregion

		/// <summary>
		/// The inner engine that every property and method delegates to. It is created once in the
		/// constructor, receives this as its callback target, and is disposed in MyDispose.
		/// </summary>
		JadesSigner obj;
		/// <summary>
		/// A lock object created per instance and handed to the engine constructor. The SyncRoot
		/// property reads and writes the engine context through GetContext and SetContext, not
		/// through this field.
		/// </summary>
		private object syncObj;
		static private readonly object licenseManagerLock = new object();
		/// <summary>
		/// Runtime key text. Null means no key is held. The constructor or the RuntimeLicense
		/// setter fills it, the setter value "-" clears it back to null, and the lazy key check in
		/// every public method passes it to RuntimeKeyStore.CheckKey.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Once true, public methods skip RuntimeKeyStore.CheckKey. It becomes true in the
		/// constructor when FeatureFlags.IsSupported() succeeds or a key is passed in. Otherwise it
		/// becomes true after the first successful check in any method, so the check runs at most
		/// once per instance on success.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// Disposed and set to null in MyDispose, so a second dispose call skips it.
		/// </summary>
		private System.ComponentModel.License lob;
		private static object httpCtx = null;

		/// <summary>
		/// Returns null unconditionally, so GetHttpContext yields null whenever httpCtx has not
		/// been set.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Prefers the static httpCtx and falls back to GetHttpContextBase. Any exception on either
		/// path is swallowed and reported as null, so callers only ever see an object or null.
		/// </summary>
		private static object GetHttpContext()
		{
			try {
				return httpCtx == null ? GetHttpContextBase() : httpCtx; 
			} catch {
				return null;
			}
		}

		#region Constructors and Destructors
		/// <summary>
		/// Each shorter constructor funnels into the (IContainer, string) constructor, so all setup
		/// and key handling live in one place. Passing a null key defers the key check to the first
		/// method call, unless FeatureFlags.IsSupported() succeeds.
		/// </summary>
		public JAdESSigner() : this((IContainer)null, null)
		{ }
		/// <summary>
		/// Supplying the key here validates it during construction, so an invalid key fails at
		/// creation rather than at the first method call.
		/// </summary>
		public JAdESSigner(string rtk) : this((IContainer)null, rtk)
		{ }
		public JAdESSigner(IContainer container) : this(container, null)
		{ }

		/// <summary>
		/// The name of the pending *Async operation, or "" when none is running. It is shared by
		/// all Async methods: each refuses to start while the value is non-empty, and each clears
		/// it in its task's finally block.
		/// </summary>
		private string asyncMethodName = "";

		/// <summary>
		/// A container, when given, takes ownership of this instance through a ContainerHandle before
		/// any other setup runs.
		/// </summary>
		public JAdESSigner(IContainer container, string rtk)
		{
			if (container != null)
			{
				container.Add(new ContainerHandle(this));
			}
			// Runs before the engine exists and outside the try block, so any failure here escapes
			// the constructor.
			NeoOuterLayerEndpoint.ConnectToSupercore();

			// A SecureBlackboxErrorBase raised while creating the engine or applying the defaults
			// is swallowed, so construction still completes and the key handling below still runs.
			try {
				syncObj = new object();
				// The engine receives this as its callback target and syncObj as its lock, before
				// any setter below touches it.
				obj = new JadesSigner(this, syncObj);
				// The setters below mirror the DefaultValue attributes on the public properties.
				// IsClosing backs AutoValidateSignatures, Label backs ContentType, ServerAddress
				// backs InputFile, ProxyHost backs OutputFile, CertificateFilter backs Profile,
				// TimestampHashOid backs TimestampServer and ValidationTime backs
				// ValidationMoment. Changing a default here without changing the matching
				// attribute makes the designer misjudge which values to serialize.
				obj.SetIsClosing(false);
				obj.SetTrustedListCheck(false);
				obj.SetCompactFormat(false);
				obj.SetLabel("");
				obj.SetInputFileName("");
				obj.SetDetached(false);
				obj.SetExtractPayload(false);
				obj.SetDirty(false);
				// This is the only flag defaulted to true here, matching FlattenedSignature's
				// DefaultValue(true).
				obj.SetFlattened(true);
				obj.SetIgnoreValidationErrors(false);
				obj.SetServerAddress("");
				obj.SetAllowIncompleteChain(false);
				obj.SetProxyHost("");
				obj.SetCertificateFilter("");
				// Written as a raw integer. RevocationCheck casts the stored value to
				// JAdESSignerRevocationChecks on read, and its DefaultValue attribute names
				// crcAuto.
				obj.SetRevocationCheckOption(1);
				obj.SetTimestampHashOid("");
				obj.SetValidationTime("");
			} catch (SecureBlackboxErrorBase) {}
			// When this succeeds, rtk_pass is set and the constructor returns before looking at
			// the rtk argument, so a key passed to the constructor is neither stored nor checked
			// in that case.
			if (FeatureFlags.IsSupported()) { rtk_pass = true; return; }
			// A non-null key is stored, validated, marked as passed and pushed to the endpoint, in
			// that order. If CheckKey throws, the exception leaves the constructor with rtk
			// already stored and rtk_pass still false. With a null key, nothing happens here and
			// the check waits for the first public method call.
			if (rtk != null) { this.rtk = rtk; RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; NeoOuterLayerEndpoint.SetRtk(rtk); return; }

		}

		/// <summary>
		/// Releases lob and then the engine. obj is not cleared afterwards, so a repeated Dispose
		/// call reaches obj.Dispose again.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// The getter returns the cached key when it is non-empty. Otherwise it tries
		/// RuntimeKeyStore.LoadKey, ignores any exception and discards the cf output, pushes a
		/// non-empty loaded key to the endpoint, and returns "" in place of null. The setter treats
		/// "-" as clear, ignores null and "", and stores and pushes any other value. The setter
		/// leaves rtk_pass alone: a key set after a successful check is never rechecked, while one
		/// set before the first method call is the key that call checks.
		/// </summary>
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("JAdESSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			get {
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
				try { int cf = 0; rtk = RuntimeKeyStore.LoadKey(831, typeof(JAdESSigner), ref cf); }
				catch (Exception) { }
				if (!string.IsNullOrEmpty(rtk)) NeoOuterLayerEndpoint.SetRtk(rtk);
				return this.rtk != null ? this.rtk : ""; 
			}
			set { if (value == "-") { this.rtk = null; NeoOuterLayerEndpoint.SetRtk(""); } else if (value != null && value.Length > 0) { this.rtk = value; NeoOuterLayerEndpoint.SetRtk(rtk); } }
		}

		/// <summary>
		/// Managed cleanup runs only when called with disposing true. A call with false does
		/// nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				MyDispose();
		}

		/// <summary>
		/// Performs the managed cleanup and then tells the runtime that finalization is not needed
		/// for this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}



		#endregion

		#region Interop


		/// <summary>
		/// This is the template that every Fire* method follows. When no handler is attached,
		/// nothing happens, and output arrays keep the values the engine passed in. Otherwise the
		/// args get Charset from obj.GetName() plus the inputs, and the handler runs inside
		/// try/catch. A handler exception is wrapped with error code -1 and a message naming the
		/// event, forwarded to OnError if attached, and stored with obj.SetError. Nothing is
		/// rethrown into the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			if (OnSupercoreIntercept != null)
			{
				JAdESSignerSupercoreInterceptEventArgs e = new JAdESSignerSupercoreInterceptEventArgs();
				e.Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				// Passes through the raw underlying object that the engine supplies, so the
				// handler can act on it directly.
				e._obj = sbbObj;
				try
				{
					OnSupercoreIntercept(this, e);
				}
				catch (Exception bobException)
				{
					// The fixed code -1 marks errors that came from a user handler rather than
					// from the engine. The handler's original exception travels inside the
					// wrapper.
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + bobException.Message);
					
					// OnError runs inside this catch block without its own guard. An exception it
					// throws leaves the method before SetError runs.
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					// Stores the failure on the engine instead of throwing through the engine's
					// call stack.
					obj.SetError(bobEx_);
				}
			}
		}

		/// <summary>
		/// action is an in/out slot holding one element. Its current value seeds e.Action, and
		/// whatever the handler leaves there is written back afterwards, even if the handler threw
		/// after changing it. For example, the engine passes {2} and the handler sets Action to 0,
		/// so action[0] becomes 0.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action)
		{
			if (OnChainElementDownload != null)
			{
				JAdESSignerChainElementDownloadEventArgs e = new JAdESSignerChainElementDownloadEventArgs();
				e.Charset = obj.GetName();
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Location = location;
				e._Action = action[0];
				try
				{
					OnChainElementDownload(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				// The write-back sits outside the try/catch, so it runs on both the success and
				// the exception path.
				action[0] = e._Action;
			}
		}

		/// <summary>
		/// A notification with no output slot. Nothing from the args is copied back to the engine
		/// after the handler returns.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN)
		{
			if (OnChainElementNeeded != null)
			{
				JAdESSignerChainElementNeededEventArgs e = new JAdESSignerChainElementNeededEventArgs();
				e.Charset = obj.GetName();
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				try
				{
					OnChainElementNeeded(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
			}
		}

		/// <summary>
		/// body is handed to the handler as the same array, with no copy. URI is in/out: the
		/// handler's final URI value replaces URI[0] for the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementStore(int kind, byte[] body, string[] URI)
		{
			if (OnChainElementStore != null)
			{
				JAdESSignerChainElementStoreEventArgs e = new JAdESSignerChainElementStoreEventArgs();
				e.Charset = obj.GetName();
				e._Kind = kind;
				e._Body = body;
				e._URI = URI[0];
				try
				{
					OnChainElementStore(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the ChainElementStore event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				URI[0] = e._URI;
			}
		}

		/// <summary>
		/// The handler can set Cancel. The final value is copied back into cancel[0] for the engine
		/// to act on.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel)
		{
			if (OnChainValidated != null)
			{
				JAdESSignerChainValidatedEventArgs e = new JAdESSignerChainValidatedEventArgs();
				e.Charset = obj.GetName();
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._SubjectRDN = subjectRDN;
				e._ValidationResult = validationResult;
				e._ValidationDetails = validationDetails;
				e._Cancel = cancel[0];
				try
				{
					OnChainValidated(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the ChainValidated event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>
		/// Reports one stage of chain validation. The handler can change Action, which is copied
		/// back through action[0] as in FireChainElementDownload.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action)
		{
			if (OnChainValidationProgress != null)
			{
				JAdESSignerChainValidationProgressEventArgs e = new JAdESSignerChainValidationProgressEventArgs();
				e.Charset = obj.GetName();
				e._EventKind = eventKind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Action = action[0];
				try
				{
					OnChainValidationProgress(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				action[0] = e._Action;
			}
		}

		/// <summary>
		/// Unlike the other Fire* methods, an exception from the OnError handler is not forwarded
		/// to OnError again, because that would re-enter the handler that just failed. It is only
		/// wrapped and stored with SetError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				JAdESSignerErrorEventArgs e = new JAdESSignerErrorEventArgs();
				e.Charset = obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					OnError(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the Error event handler: " + bobException.Message);
					
					obj.SetError(bobEx_);
				}
			}
		}

		/// <summary>
		/// signedData is the in/out slot for the result. e.SignedData starts from signedData[0],
		/// and the handler's final value is returned through it. With no handler attached,
		/// signedData[0] is left exactly as the engine passed it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (OnExternalSign != null)
			{
				JAdESSignerExternalSignEventArgs e = new JAdESSignerExternalSignEventArgs();
				e.Charset = obj.GetName();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try
				{
					OnExternalSign(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the ExternalSign event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// The header value travels as one string in fieldValues[0]. Whatever the handler leaves in
		/// FieldValues replaces it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHTTPHeaderFieldNeeded(string fieldName, string[] fieldValues)
		{
			if (OnHTTPHeaderFieldNeeded != null)
			{
				JAdESSignerHTTPHeaderFieldNeededEventArgs e = new JAdESSignerHTTPHeaderFieldNeededEventArgs();
				e.Charset = obj.GetName();
				e._FieldName = fieldName;
				e._FieldValues = fieldValues[0];
				try
				{
					OnHTTPHeaderFieldNeeded(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the HTTPHeaderFieldNeeded event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				fieldValues[0] = e._FieldValues;
			}
		}

		/// <summary>
		/// Raised once the JSON is in memory. Setting Cancel in the handler is reported back to the
		/// engine through cancel[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLoaded(bool[] cancel)
		{
			if (OnLoaded != null)
			{
				JAdESSignerLoadedEventArgs e = new JAdESSignerLoadedEventArgs();
				e.Charset = obj.GetName();
				e._Cancel = cancel[0];
				try
				{
					OnLoaded(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the Loaded event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>
		/// A plain notification with no output. EventID and EventParam are passed through
		/// unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (OnNotification != null)
			{
				JAdESSignerNotificationEventArgs e = new JAdESSignerNotificationEventArgs();
				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try
				{
					OnNotification(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the Notification event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
			}
		}

		/// <summary>
		/// Only the Base64 flag is copied back through base64[0]. Nothing else the handler sets on
		/// the args is written back here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireObjectNeeded(string URI, string contentType, bool[] base64)
		{
			if (OnObjectNeeded != null)
			{
				JAdESSignerObjectNeededEventArgs e = new JAdESSignerObjectNeededEventArgs();
				e.Charset = obj.GetName();
				e._URI = URI;
				e._ContentType = contentType;
				e._Base64 = base64[0];
				try
				{
					OnObjectNeeded(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the ObjectNeeded event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				base64[0] = e._Base64;
			}
		}

		/// <summary>
		/// hash is passed as-is, and base64 is input only. The handler's verdict comes back through
		/// valid[0], which starts with the engine's value so that doing nothing keeps the engine's
		/// default.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireObjectValidate(string URI, string contentType, string hashAlgorithm, byte[] hash, bool base64, bool[] valid)
		{
			if (OnObjectValidate != null)
			{
				JAdESSignerObjectValidateEventArgs e = new JAdESSignerObjectValidateEventArgs();
				e.Charset = obj.GetName();
				e._URI = URI;
				e._ContentType = contentType;
				e._HashAlgorithm = hashAlgorithm;
				e._Hash = hash;
				e._Base64 = base64;
				e._Valid = valid[0];
				try
				{
					OnObjectValidate(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the ObjectValidate event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				valid[0] = e._Valid;
			}
		}

		/// <summary>
		/// Two independent in/out flags, ValidateSignature and ValidateChain, are seeded from the
		/// engine and written back in that order, so a handler can skip either check separately.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain)
		{
			if (OnSignatureFound != null)
			{
				JAdESSignerSignatureFoundEventArgs e = new JAdESSignerSignatureFoundEventArgs();
				e.Charset = obj.GetName();
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateSignature = validateSignature[0];
				e._ValidateChain = validateChain[0];
				try
				{
					OnSignatureFound(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the SignatureFound event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}

		/// <summary>
		/// Reports one signature's result. Cancel is the only value copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel)
		{
			if (OnSignatureValidated != null)
			{
				JAdESSignerSignatureValidatedEventArgs e = new JAdESSignerSignatureValidatedEventArgs();
				e.Charset = obj.GetName();
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._ValidationResult = validationResult;
				e._Cancel = cancel[0];
				try
				{
					OnSignatureValidated(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the SignatureValidated event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>
		/// Same shape as FireSignatureFound: ValidateTimestamp and ValidateChain are seeded and
		/// returned separately.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain)
		{
			if (OnTimestampFound != null)
			{
				JAdESSignerTimestampFoundEventArgs e = new JAdESSignerTimestampFoundEventArgs();
				e.Charset = obj.GetName();
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateTimestamp = validateTimestamp[0];
				e._ValidateChain = validateChain[0];
				try
				{
					OnTimestampFound(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the TimestampFound event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				validateTimestamp[0] = e._ValidateTimestamp;
				validateChain[0] = e._ValidateChain;
			}
		}

		/// <summary>
		/// Two outputs are returned. timestampResponse[0] receives whatever response the handler
		/// supplied, and suppressDefault[0] receives its SuppressDefault flag. Both keep the
		/// engine's original values if no handler is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault)
		{
			if (OnTimestampRequest != null)
			{
				JAdESSignerTimestampRequestEventArgs e = new JAdESSignerTimestampRequestEventArgs();
				e.Charset = obj.GetName();
				e._TSA = TSA;
				e._TimestampRequest = timestampRequest;
				e._TimestampResponse = timestampResponse[0];
				e._SuppressDefault = suppressDefault[0];
				try
				{
					OnTimestampRequest(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the TimestampRequest event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				timestampResponse[0] = e._TimestampResponse;
				suppressDefault[0] = e._SuppressDefault;
			}
		}

		/// <summary>
		/// Carries both the timestamp's own result and its chain results. Only Cancel flows back to
		/// the engine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel)
		{
			if (OnTimestampValidated != null)
			{
				JAdESSignerTimestampValidatedEventArgs e = new JAdESSignerTimestampValidatedEventArgs();
				e.Charset = obj.GetName();
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._Time = time;
				e._ValidationResult = validationResult;
				e._ChainValidationResult = chainValidationResult;
				e._ChainValidationDetails = chainValidationDetails;
				e._Cancel = cancel[0];
				try
				{
					OnTimestampValidated(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the TimestampValidated event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>
		/// No output slot. Nothing is copied back from the args after the handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames)
		{
			if (OnTLSCertNeeded != null)
			{
				JAdESSignerTLSCertNeededEventArgs e = new JAdESSignerTLSCertNeededEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._CANames = CANames;
				try
				{
					OnTLSCertNeeded(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
			}
		}

		/// <summary>
		/// The handler's Accept decision is returned through accept[0], which starts with the
		/// engine's value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (OnTLSCertValidate != null)
			{
				JAdESSignerTLSCertValidateEventArgs e = new JAdESSignerTLSCertValidateEventArgs();
				e.Charset = obj.GetName();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try
				{
					OnTLSCertValidate(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// Setting Abort in the handler is returned through abort[0] once the handshake details
		/// have been reported.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (OnTLSEstablished != null)
			{
				JAdESSignerTLSEstablishedEventArgs e = new JAdESSignerTLSEstablishedEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				try
				{
					OnTLSEstablished(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the TLSEstablished event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// Raised before the handshake starts. Abort is copied back through abort[0].
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort)
		{
			if (OnTLSHandshake != null)
			{
				JAdESSignerTLSHandshakeEventArgs e = new JAdESSignerTLSHandshakeEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._Abort = abort[0];
				try
				{
					OnTLSHandshake(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the TLSHandshake event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
				abort[0] = e._Abort;
			}
		}

		/// <summary>
		/// Notification only, with the host as the single input.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host)
		{
			if (OnTLSShutdown != null)
			{
				JAdESSignerTLSShutdownEventArgs e = new JAdESSignerTLSShutdownEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				try
				{
					OnTLSShutdown(this, e);
				}
				catch (Exception bobException)
				{
					SecureBlackboxErrorBase bobEx_ = new SecureBlackboxErrorBase(bobException, -1, "An unhandled error occurred in the TLSShutdown event handler: " + bobException.Message);
					
					if (OnError != null)
					{
						JAdESSignerErrorEventArgs errorArgs = new JAdESSignerErrorEventArgs();
						errorArgs._ErrorCode = bobEx_.GetErrorCode();
						errorArgs._Description = bobEx_.GetDescription();
						OnError(this, errorArgs);
					}
					obj.SetError(bobEx_);
				}
			}
		}

		#endregion
		#region Properties
		/// <summary>
		/// Each read builds a new CertificateList wrapper around the engine's list. A null engine
		/// list yields null. Across this class, list properties that have a setter pass false as
		/// the wrapper's second argument, and get-only lists pass true. Setting unwraps via
		/// GetUnderlyingObject, and null is passed to the engine as null. List properties convert
		/// engine errors to SecureBlackboxException. Scalar and settings properties use
		/// SecureBlackboxJAdESSignerException instead.
		/// </summary>
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public CertificateList BlockedCertificates {
			get {
				try {
					CertificateList2 val = obj.GetBlockedCertificates();
					return val != null ? new CertificateList(val, false, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
			set {
				try {
					obj.SetBlockedCertificates(value != null ? (CertificateList2) value.GetUnderlyingObject() : (CertificateList2) null);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Get-only. The wrapper is built with true, like the other lists that have no setter.
		/// </summary>
		[Description("A collection of certificates included in the electronic signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public CertificateList Certificates {
			get {
				try {
					CertificateList2 val = obj.GetCertificateSet();
					return val != null ? new CertificateList(val, true, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Get-only view of the CRL set the engine holds, wrapped anew on every read.
		/// </summary>
		[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public CRLList CRLs {
			get {
				try {
					CrlList val = obj.GetCrlSet();
					return val != null ? new CRLList(val, true, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Get-only. Each read wraps whatever GetAsyncDocument returns in a new ExternalCrypto.
		/// </summary>
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[Browsable(true)]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					ExternalCryptoSettings val = obj.GetAsyncDocument();
					return val != null ? new ExternalCrypto(val) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Returning false keeps the designer from serializing this object even though it is
		/// browsable and marked Content.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		{
			return false;
		}

		/// <summary>
		/// Same wrapping and unwrapping scheme as BlockedCertificates, applied to the engine's
		/// known-certificate list.
		/// </summary>
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public CertificateList KnownCertificates {
			get {
				try {
					CertificateList2 val = obj.GetKnownCertificates();
					return val != null ? new CertificateList(val, false, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
			set {
				try {
					obj.SetKnownCertificates(value != null ? (CertificateList2) value.GetUnderlyingObject() : (CertificateList2) null);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Same get/set scheme as KnownCertificates, using CRLList and the engine's CrlList.
		/// </summary>
		[Description("Additional CRLs for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public CRLList KnownCRLs {
			get {
				try {
					CrlList val = obj.GetKnownCrls();
					return val != null ? new CRLList(val, false, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
			set {
				try {
					obj.SetKnownCrls(value != null ? (CrlList) value.GetUnderlyingObject() : (CrlList) null);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Same get/set scheme, using OCSPResponseList and OcspResponseList.
		/// </summary>
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					OcspResponseList val = obj.GetKnownOcsps();
					return val != null ? new OCSPResponseList(val, false, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
			set {
				try {
					obj.SetKnownOcsps(value != null ? (OcspResponseList) value.GetUnderlyingObject() : (OcspResponseList) null);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Wraps GetSignatureData in a new JAdESSignature on each read. There is no setter, so
		/// changes go through the returned object.
		/// </summary>
		[Description("Provides access to new signature properties.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("JAdESSigner")]
		public JAdESSignature NewSignature {
			get {
				try {
					JAdESSignatureCore val = obj.GetSignatureData();
					return val != null ? new JAdESSignature(val) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Excluded from designer serialization, together with the other settings objects.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeNewSignature()
		{
			return false;
		}

		/// <summary>
		/// Get-only view of the OCSP responses the engine holds, built with true like the other
		/// read-only lists.
		/// </summary>
		[Description("A collection of OCSP responses embedded into the signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public OCSPResponseList OCSPs {
			get {
				try {
					OcspResponseList val = obj.GetOcspSet();
					return val != null ? new OCSPResponseList(val, true, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Backed by the engine's GetSessionSettings. Each read produces a new ProxySettings
		/// wrapper.
		/// </summary>
		[Description("The proxy server settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[ReadOnly(true)]
		[Browsable(true)]
		public ProxySettings Proxy {
			get {
				try {
					ProxyOptions val = obj.GetSessionSettings();
					return val != null ? new ProxySettings(val) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Returns false so the designer never writes the proxy object out.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{
			return false;
		}

		/// <summary>
		/// Get-only wrapper over the engine's signature list, rebuilt on each read.
		/// </summary>
		[Description("Provides details of all signatures found in the JWS/JAdES signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		public JAdESSignatureList Signatures {
			get {
				try {
					JAdESSignatureCoreList val = obj.GetSignatures();
					return val != null ? new JAdESSignatureList(val, true, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// The getter wraps the engine entry in a new Certificate. The setter passes
		/// value.Unwrap(), or a null entry when value is null.
		/// </summary>
		[Description("The certificate to be used for signing.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		public Certificate SigningCertificate {
			get {
				try {
					CertificateEntry val = obj.GetSigningCertificate();
					return val != null ? new Certificate(val) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetSigningCertificate(value != null ? value.Unwrap() : (CertificateEntry) null);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Serializes only when a certificate is set. Each call runs the getter, which builds a
		/// throwaway wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate()
		{
			return SigningCertificate != null;
		}

		/// <summary>
		/// Same list scheme as BlockedCertificates, backed by GetSigningChain and SetSigningChain.
		/// </summary>
		[Description("The signing certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public CertificateList SigningChain {
			get {
				try {
					CertificateList2 val = obj.GetSigningChain();
					return val != null ? new CertificateList(val, false, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
			set {
				try {
					obj.SetSigningChain(value != null ? (CertificateList2) value.GetUnderlyingObject() : (CertificateList2) null);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Backed by the engine's GetTlsSettings and wrapped in a new SocketSettings on each read.
		/// </summary>
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[ReadOnly(true)]
		[Browsable(true)]
		public SocketSettings SocketSettings {
			get {
				try {
					SocketSettingsStore val = obj.GetTlsSettings();
					return val != null ? new SocketSettings(val) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Returns false so the designer never serializes SocketSettings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{
			return false;
		}

		/// <summary>
		/// Get-only wrapper over GetActiveTimestamps.
		/// </summary>
		[Description("Contains a collection of timestamps for the processed document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		public TimestampInfoList Timestamps {
			get {
				try {
					TimestampInfoCollection val = obj.GetActiveTimestamps();
					return val != null ? new TimestampInfoList(val, true, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Same list scheme, backed by the engine's TLS client chain getter and setter.
		/// </summary>
		[Description("The TLS client certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public CertificateList TLSClientChain {
			get {
				try {
					CertificateList2 val = obj.GetTlsClientChain();
					return val != null ? new CertificateList(val, false, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
			set {
				try {
					obj.SetTlsClientChain(value != null ? (CertificateList2) value.GetUnderlyingObject() : (CertificateList2) null);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Get-only. It reads GetValidationCertificates and wraps the result with true, like the
		/// other read-only lists.
		/// </summary>
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public CertificateList TLSServerChain {
			get {
				try {
					CertificateList2 val = obj.GetValidationCertificates();
					return val != null ? new CertificateList(val, true, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Backed by the engine's GetValidatorSettings and wrapped in a new TLSSettings on each
		/// read.
		/// </summary>
		[Description("Manages TLS layer settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[ReadOnly(true)]
		[Browsable(true)]
		public TLSSettings TLSSettings {
			get {
				try {
					TlsSettingsData val = obj.GetValidatorSettings();
					return val != null ? new TLSSettings(val) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Returns false so the designer never serializes TLSSettings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{
			return false;
		}

		/// <summary>
		/// Same list scheme as BlockedCertificates, backed by the engine's trusted-certificate
		/// getter and setter.
		/// </summary>
		[Description("A list of trusted certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JAdESSigner")]
		[Browsable(false)]
		public CertificateList TrustedCertificates {
			get {
				try {
					CertificateList2 val = obj.GetTrustedCertificates();
					return val != null ? new CertificateList(val, false, 0) : null;
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
			set {
				try {
					obj.SetTrustedCertificates(value != null ? (CertificateList2) value.GetUnderlyingObject() : (CertificateList2) null);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's IsClosing flag. The constructor sets it to false, which matches
		/// DefaultValue(false).
		/// </summary>
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies whether component should validate any present signatures when the JSON opened.")]
		public bool AutoValidateSignatures {
			get {
				try {
					return obj.GetIsClosing();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetIsClosing(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's TrustedListCheck flag, which the constructor sets to false.
		/// </summary>
		[Description("Specifies whether the component should attempt to validate chain trust via a known Trusted List.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public bool CheckTrustedLists {
			get {
				try {
					return obj.GetTrustedListCheck();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetTrustedListCheck(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's CompactFormat flag.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies if the JWS compact serialization to be used.")]
		public bool CompactForm {
			get {
				try {
					return obj.GetCompactFormat();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetCompactFormat(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's Label value, which the constructor initializes to "".
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies payload content type.")]
		public string ContentType {
			get {
				try {
					return obj.GetLabel();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetLabel(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// The setter stores a clone, so later changes to the caller's array do not reach the
		/// engine, and null is passed through as null. The getter returns GetInputData's result
		/// without copying.
		/// </summary>
		[Description("Use this property to pass a payload or an object data to component in the byte array form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		public byte[] DataBytes {
			get {
				try {
					return obj.GetInputData();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetInputData((byte[]) (value != null ? value.Clone() : null));
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's InputFileName.
		/// </summary>
		[Description("A path to a file containing a payload or an object data.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public string DataFile {
			get {
				try {
					return obj.GetInputFileName();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetInputFileName(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's InputStream2 slot, a different slot from the one OutputStream
		/// uses. Swapping the two calls would mix up payload input and signature output.
		/// </summary>
		[Description("A stream containing a payload or an object data.")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		public System.IO.Stream DataStream {
			get {
				try {
					return obj.GetInputStream2();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetInputStream2(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Goes through the engine's DataTextToBytes and DataTextFromBytes pair, so the text is
		/// converted on the way in and out rather than kept as given.
		/// </summary>
		[Description("Use this property to pass a payload or an object data to component in the string form.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		public string DataString {
			get {
				try {
					return obj.GetDataTextFromBytes();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetDataTextToBytes(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's Detached flag, which the constructor sets to false.
		/// </summary>
		[Description("Specifies whether a detached signature should be produced or verified.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public bool Detached {
			get {
				try {
					return obj.GetDetached();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetDetached(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's ExtractPayload flag.
		/// </summary>
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies whether a payload should be extracted.")]
		public bool ExtractPayload {
			get {
				try {
					return obj.GetExtractPayload();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetExtractPayload(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's Dirty flag, which the constructor sets to false.
		/// </summary>
		[DefaultValue(false)]
		[Description("Reserved.")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public bool FIPSMode {
			get {
				try {
					return obj.GetDirty();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetDirty(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's Flattened flag. Its default of true comes from the constructor.
		/// </summary>
		[DefaultValue(true)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		[Description("Specifies if the flattened signature to be used.")]
		public bool FlattenedSignature {
			get {
				try {
					return obj.GetFlattened();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetFlattened(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's IgnoreValidationErrors flag.
		/// </summary>
		[Description("Makes the component tolerant to chain validation errors.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public bool IgnoreChainValidationErrors {
			get {
				try {
					return obj.GetIgnoreValidationErrors();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetIgnoreValidationErrors(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored through SetRawCertificate. The setter clones the array, and the getter returns
		/// GetRawCertificate's result directly.
		/// </summary>
		[Description("Use this property to pass the input to component in byte array form.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		public byte[] InputBytes {
			get {
				try {
					return obj.GetRawCertificate();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetRawCertificate((byte[]) (value != null ? value.Clone() : null));
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's ServerAddress value, which the constructor initializes to "".
		/// </summary>
		[Description("The file to be signed.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public string InputFile {
			get {
				try {
					return obj.GetServerAddress();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetServerAddress(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored through the engine's CertificateStream pair.
		/// </summary>
		[Description("Stream containing the JWS/JAdES signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(null)]
		[Category("JAdESSigner")]
		public System.IO.Stream InputStream {
			get {
				try {
					return obj.GetCertificateStream();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetCertificateStream(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored through the engine's InputText pair.
		/// </summary>
		[Description("Use this property to pass the input to component in the string form.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("JAdESSigner")]
		public string InputString {
			get {
				try {
					return obj.GetInputText();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetInputText(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's AllowIncompleteChain flag, which the constructor sets to false.
		/// </summary>
		[Description("Switches the component to offline mode.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public bool OfflineMode {
			get {
				try {
					return obj.GetAllowIncompleteChain();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetAllowIncompleteChain(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Get-only. It returns the engine's GetSigningData result as-is.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Use this property to read the output the component object has produced.")]
		[Browsable(false)]
		[Category("JAdESSigner")]
		public byte[] OutputBytes {
			get {
				try {
					return obj.GetSigningData();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's ProxyHost value, which the constructor initializes to "".
		/// </summary>
		[Description("Defines where to save the signature.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public string OutputFile {
			get {
				try {
					return obj.GetProxyHost();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetProxyHost(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's InputStream slot. DataStream uses InputStream2, so the two
		/// streams never share a slot.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(null)]
		[Description("The stream where the signature would be saved.")]
		[Category("JAdESSigner")]
		public System.IO.Stream OutputStream {
			get {
				try {
					return obj.GetInputStream();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetInputStream(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Get-only. It reads the engine's DataText.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[ReadOnly(true)]
		[Description("Use this property to read the output the component object has produced.")]
		[DefaultValue("")]
		[Category("JAdESSigner")]
		public string OutputString {
			get {
				try {
					return obj.GetDataText();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's CertificateFilter value, which the constructor initializes to "".
		/// </summary>
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public string Profile {
			get {
				try {
					return obj.GetCertificateFilter();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetCertificateFilter(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Converts between the enum and the engine's integer with plain casts, so an integer the
		/// enum does not name still round-trips unchanged.
		/// </summary>
		[DefaultValue(JAdESSignerRevocationChecks.crcAuto)]
		[Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public JAdESSignerRevocationChecks RevocationCheck {
			get {
				try {
					return (JAdESSignerRevocationChecks) obj.GetRevocationCheckOption();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetRevocationCheckOption((int) value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Stored in the engine's TimestampHashOid value.
		/// </summary>
		[Description("The address of the timestamping server.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public string TimestampServer {
			get {
				try {
					return obj.GetTimestampHashOid();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetTimestampHashOid(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		/// <summary>
		/// Kept as a string in the engine's ValidationTime, with "" as the constructor default.
		/// </summary>
		[Description("The time point at which signature validity is to be established.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("JAdESSigner")]
		public string ValidationMoment {
			get {
				try {
					return obj.GetValidationTime();
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
			set {
				try {
					obj.SetValidationTime(value);
				} catch (SecureBlackboxErrorBase bobEx_) {
					throw new SecureBlackboxJAdESSignerException(bobEx_);
				}
			}
		}

		#endregion

		#region Methods
		



		/// <summary>
		/// Every public method begins with the same lazy key check. If rtk_pass is false, CheckKey
		/// runs with the current rtk, which may be null, and rtk_pass is then set. If CheckKey
		/// throws, rtk_pass stays false and the operation is not run. For example, an instance
		/// built with no key where FeatureFlags.IsSupported() fails checks the key on its first
		/// call, such as this one, and skips the check on every later call.
		/// </summary>
		public void AddSignedHTTPHeaderField(string fieldName)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.AddSignedHttpHeaderField(fieldName);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// The guard rejects the call while any Async method is pending, naming the pending one in
		/// the message. For example, a call made while OpenAsync runs fails with "The previous call
		/// to 'OpenAsync' has not yet completed." Synchronous methods do not look at
		/// asyncMethodName and can still run.
		/// </summary>
		public System.Threading.Tasks.Task AddSignedHTTPHeaderFieldAsync(string fieldName)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "AddSignedHTTPHeaderFieldAsync";
			// The engine call runs inside a task from Task.Factory.StartNew, so the completion
			// event is raised from within that task and not from the caller's original context.
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				// A SecureBlackboxErrorBase is rethrown only when no Completed handler is attached.
				// Otherwise it is reported through the ErrorCode and Description of the completion
				// event, and the returned Task completes without a fault.
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.AddSignedHttpHeaderField(fieldName);
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					// Rethrowing inside the catch still runs the finally block, so asyncMethodName
					// is cleared even when the Task faults.
					if (AddSignedHTTPHeaderFieldCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				// Cleared before the completion handler runs, so that handler can start the next
				// Async call. An exception that is not a SecureBlackboxErrorBase also reaches this
				// block: the handler then fires with no error set, and the Task faults anyway.
				asyncMethodName = "";
				if (AddSignedHTTPHeaderFieldCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 AddSignedHTTPHeaderFieldCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// Forwards URI and contentType to the engine after the key check, wrapping engine errors
		/// in SecureBlackboxJAdESSignerException.
		/// </summary>
		public void AddSignedObject(string URI, string contentType)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.AddSignedObject(URI, contentType);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// Follows the AddSignedHTTPHeaderFieldAsync pattern. URI and contentType are captured by
		/// the task when the call is made.
		/// </summary>
		public System.Threading.Tasks.Task AddSignedObjectAsync(string URI, string contentType)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "AddSignedObjectAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.AddSignedObject(URI, contentType);
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (AddSignedObjectCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (AddSignedObjectCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 AddSignedObjectCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// hash goes to the engine as the caller's array, with no copy here.
		/// </summary>
		public void AddSignedObjectHash(string URI, string contentType, byte[] hash)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.AddSignedObjectHash(URI, contentType, hash);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// The task captures the hash array by reference, so changing it before the task runs
		/// changes what reaches the engine.
		/// </summary>
		public System.Threading.Tasks.Task AddSignedObjectHashAsync(string URI, string contentType, byte[] hash)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "AddSignedObjectHashAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.AddSignedObjectHash(URI, contentType, hash);
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (AddSignedObjectHashCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (AddSignedObjectHashCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 AddSignedObjectHashCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// saveChanges is passed straight to the engine's Close.
		/// </summary>
		public void Close(bool saveChanges)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.Close(saveChanges);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// Follows the same guard, task and completion pattern as the other Async methods, raising
		/// CloseCompleted.
		/// </summary>
		public System.Threading.Tasks.Task CloseAsync(bool saveChanges)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "CloseAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.Close(saveChanges);
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (CloseCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (CloseCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 CloseCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// The exact, case-sensitive string "NodeID" is answered from NodeInfo without touching the
		/// engine, after the key check has run. Every other string, including "nodeid", goes to the
		/// engine's HandleConfig.
		/// </summary>
		public string Config(string configurationString)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId();
			try {
				return obj.HandleConfig(configurationString);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}
		/// <summary>
		/// Asks the engine to start a new document. No Async guard applies.
		/// </summary>
		public void CreateNew()
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.CreateNew();
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// Follows the same pattern as the other Async methods, raising CreateNewCompleted.
		/// </summary>
		public System.Threading.Tasks.Task CreateNewAsync()
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "CreateNewAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.CreateNew();
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (CreateNewCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (CreateNewCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 CreateNewCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// Passes the action identifier and its parameters to the engine and returns the engine's
		/// string reply unchanged.
		/// </summary>
		public string DoAction(string actionID, string actionParams)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				return obj.DoAction(actionID, actionParams);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}
		/// <summary>
		/// Returns the engine's result for the reply text. It pairs with the SignAsyncBegin and
		/// SignAsyncEnd calls below.
		/// </summary>
		public string ExtractAsyncData(string asyncReply)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				return obj.ExtractAsyncData(asyncReply);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}
		/// <summary>
		/// Runs the engine's Open. Whether signatures are validated at this point depends on the
		/// AutoValidateSignatures value stored in the engine.
		/// </summary>
		public void Open()
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.Open();
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// Follows the same pattern as the other Async methods, raising OpenCompleted.
		/// </summary>
		public System.Threading.Tasks.Task OpenAsync()
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "OpenAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.Open();
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (OpenCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (OpenCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 OpenCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// Synchronous only, with no Async variant and no completion event.
		/// </summary>
		public void Reset()
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.Reset();
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}
		/// <summary>
		/// sigLabel selects the signature to the engine, which receives it unchanged.
		/// </summary>
		public void Revalidate(string sigLabel)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.Revalidate(sigLabel);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// Follows the same pattern as the other Async methods, raising RevalidateCompleted.
		/// </summary>
		public System.Threading.Tasks.Task RevalidateAsync(string sigLabel)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "RevalidateAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.Revalidate(sigLabel);
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (RevalidateCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (RevalidateCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 RevalidateCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// Forwards to the engine's RunSelectInfo. clearSelection is passed through as given.
		/// </summary>
		public void SelectInfo(string entityLabel, int infoType, bool clearSelection)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.RunSelectInfo(entityLabel, infoType, clearSelection);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// Follows the same pattern as the other Async methods, raising SelectInfoCompleted.
		/// </summary>
		public System.Threading.Tasks.Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "SelectInfoAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.RunSelectInfo(entityLabel, infoType, clearSelection);
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (SelectInfoCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (SelectInfoCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 SelectInfoCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// Runs the engine's Sign after the key check, wrapping engine errors in
		/// SecureBlackboxJAdESSignerException.
		/// </summary>
		public void Sign()
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.Sign();
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// Follows the same pattern as the other Async methods, raising SignCompleted.
		/// </summary>
		public System.Threading.Tasks.Task SignAsync()
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "SignAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.Sign();
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (SignCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (SignCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 SignCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// The first half of a two-step signing flow. It returns the engine's request text and does
		/// not use asyncMethodName, so it is not blocked by a pending Task-based call.
		/// </summary>
		public string SignAsyncBegin()
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				return obj.SignAsyncBegin();
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}
		/// <summary>
		/// The second half of that flow. It hands the reply text to the engine's SignAsyncEnd, and
		/// it also ignores asyncMethodName.
		/// </summary>
		public void SignAsyncEnd(string asyncReply)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.SignAsyncEnd(asyncReply);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}
		/// <summary>
		/// Runs the engine's SignExternal. During this call the engine's requests come back through
		/// FireExternalSign and the OnExternalSign handler.
		/// </summary>
		public void SignExternal()
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.SignExternal();
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// Follows the same pattern as the other Async methods, raising SignExternalCompleted.
		/// </summary>
		public System.Threading.Tasks.Task SignExternalAsync()
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "SignExternalAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.SignExternal();
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (SignExternalCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (SignExternalCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 SignExternalCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// sigLabel and timestampType are passed to the engine unchanged. The timestamp request may
		/// come back through FireTimestampRequest.
		/// </summary>
		public void Timestamp(string sigLabel, int timestampType)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.Timestamp(sigLabel, timestampType);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// Follows the same pattern as the other Async methods, raising TimestampCompleted.
		/// </summary>
		public System.Threading.Tasks.Task TimestampAsync(string sigLabel, int timestampType)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "TimestampAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.Timestamp(sigLabel, timestampType);
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (TimestampCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (TimestampCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 TimestampCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		/// <summary>
		/// sigLabel and upgradeKind are passed to the engine as given.
		/// </summary>
		public void Upgrade(string sigLabel, int upgradeKind)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			try {
				obj.Upgrade(sigLabel, upgradeKind);
			} catch (SecureBlackboxErrorBase bobEx_) {
				throw new SecureBlackboxJAdESSignerException(bobEx_);
			}
		}

		/// <summary>
		/// Follows the same pattern as the other Async methods, raising UpgradeCompleted.
		/// </summary>
		public System.Threading.Tasks.Task UpgradeAsync(string sigLabel, int upgradeKind)
		{
			if (!rtk_pass) { RuntimeKeyStore.CheckKey(831, typeof(JAdESSigner), rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) {
			   throw new System.InvalidOperationException("The previous call to '"+asyncMethodName+"' has not yet completed.");
			}
			asyncMethodName = "UpgradeAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				SecureBlackboxErrorBase bobEx_ = null;
				try {
					obj.Upgrade(sigLabel, upgradeKind);
				} catch (SecureBlackboxErrorBase bobEx_0) {
					bobEx_ = bobEx_0;
					if (UpgradeCompleted == null) throw new SecureBlackboxJAdESSignerException(bobEx_0);
				} finally {
				asyncMethodName = "";
				if (UpgradeCompleted != null)
				{
				JAdESSignerAsyncCompletedEventArgs e = new JAdESSignerAsyncCompletedEventArgs();
				if (bobEx_ != null)
				{
					e._ErrorCode = bobEx_.GetErrorCode();
					e._Description = bobEx_.GetDescription();
				}
				 UpgradeCompleted(this, e);
				}
				}
				return;
			}
			);
		}
		#endregion
		/// <summary>
		/// Unlike the other properties, engine exceptions here are not wrapped. Whatever GetContext
		/// or SetContext throws reaches the caller unchanged.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { get{
				return obj.GetContext();
			} set{ 
				obj.SetContext(value);
			}
		}
	}
}
