/*
 * Wraps a core OfficeSigner2 object in a component-model class, and every public property and
 * method forwards to that core object. Core errors of type SecureBlackboxErrorBase are rethrown as
 * SecureBlackboxException or SecureBlackboxOfficeSignerException. The core calls back through the
 * Fire* methods. Each one copies its arguments into an event-args object, runs the attached
 * handler, and writes any values the handler may change back into single-element arrays that serve
 * as by-reference parameters. A runtime key is checked lazily by the first public method call
 * unless the constructor already marked it passed. The *Async methods run the same core calls on a
 * task and share one asyncMethodName slot, so only one of them runs per instance at a time.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Resources;
using System.Threading.Tasks;


namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Implements the core's callback interfaces so the core can raise events on this instance,
	/// which the constructor hands to the core object.
	/// </summary>
	public class OfficeSigner : IDisposable , Core.IDocumentSigningEvents, Core.IChainElementEvents, Core.ISignatureValidationEvents2, Core.ISupercoreEvents{
		/// <summary>
		/// Core object behind every property, method and event. It is created in the constructor
		/// and disposed by MyDispose, which does not clear the field.
		/// </summary>
		private Core.OfficeSigner2 obj;
		/// <summary>
		/// Lock object given to the core object at construction. SyncRoot reads and replaces the
		/// core's context and does not touch this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key from the constructor, the RuntimeLicense setter, or a lookup in the
		/// RuntimeLicense getter. It is null while none is known.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Becomes true once the key check has passed or has been skipped by the feature check.
		/// Each public method reads it before calling the core, and nothing here sets it back to
		/// false.
		/// </summary>
		private bool rtk_pass;
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Released and set to null by MyDispose when it is non-null.
		/// </summary>
		private License lob;
		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Returns httpCtx when it is set, and otherwise the base lookup, which returns null. Any
		/// exception thrown on either path also produces null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
		/// <summary>
		/// The three short constructors all chain to the two-argument one, passing null for each
		/// argument they do not take.
		/// </summary>
		public OfficeSigner() : this(null, null) {
		}
		public OfficeSigner(string rtk) : this(null, rtk) {
		}
		public OfficeSigner(IContainer container) : this(container, null) {
		}
		/// <summary>
		/// Name of the *Async method whose task is still running, or an empty string when none is.
		/// Each *Async method refuses to start while it is non-empty, and its task clears it in a
		/// finally block.
		/// </summary>
		private string asyncMethodName = "";
		public OfficeSigner(IContainer container, string rtk) {
			// A handle added to a container disposes this object when that container is disposed,
			// so callers need not dispose it separately.
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}
			// Connects the endpoint before the core object exists, so the endpoint is ready before
			// the core calls this instance.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

			// Creates the core object and writes its starting settings. A SecureBlackboxErrorBase
			// thrown here is caught and construction goes on. If the core constructor itself
			// threw, obj stays null; if a later setter threw, the settings after it keep the
			// core's own values.
			try {
				syncObj = new Object();
				obj = new Core.OfficeSigner2(this,syncObj);
// Several public properties read and write these core settings under other names:
// AutoValidateSignatures uses IsClosing, FIPSMode uses Dirty, InputFile uses ServerAddress,
// OfflineMode uses AllowIncompleteChain, OutputFile uses ProxyHost, Profile uses CertificateFilter
// and TimestampServer uses TimestampHashOid. These lines therefore set those properties' starting
// values to false or an empty string. RevocationCheck starts as 1 cast to its enum.
obj.SetIsClosing(false);
obj.SetTrustedListCheck(false);
obj.SetDirty(false);
obj.SetIgnoreValidationErrors(false);
obj.SetServerAddress("");
obj.SetAllowIncompleteChain(false);
obj.SetProxyHost("");
obj.SetCertificateFilter("");
obj.SetRevocationCheckOption(1);
obj.SetTimestampHashOid("");
obj.SetValidationTime("");
			} catch (Core.SecureBlackboxErrorBase) {
				
			}

			// When the feature check succeeds, the key check counts as passed, and an rtk argument
			// is neither stored nor checked.
			if (Core.FeatureFlags.IsSupported() == true) {
				rtk_pass = true;
				return;
			}

			// A key given to the constructor is checked immediately. If CheckRuntimeKey throws,
			// the exception leaves the constructor. When rtk is null neither branch runs, rtk_pass
			// stays false, and the first public method call does the check.
			if (rtk != null) {
				this.rtk = rtk;
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
				// The endpoint receives the key only after the check has returned without
				// throwing.
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
		}

		/// <summary>
		/// Releases lob first and then the core object. Only Dispose(true) reaches this method.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)  {
				obj.Dispose();
			}
		}

		/// <summary>
		/// Getter: returns the cached key if it is non-empty, otherwise asks the key store and
		/// caches the result. Setter: "-" clears the key, and a null or empty value changes
		/// nothing.
		/// </summary>
		[Category("OfficeSigner")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				// A key set earlier by the constructor or the setter takes priority, so the store
				// is not consulted again while one is cached.
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}

				// Any exception from the store lookup is ignored. Because the assignment never
				// happens in that case, rtk keeps its earlier value, either null or empty.
				try {
					int rntflags = 0;
					rtk = Core.RuntimeKeyStore.GetRuntimeKey(811,typeof(OfficeSigner),ref rntflags);
				} catch (Exception) {}
				// Only a non-empty key is pushed to the endpoint, so an empty result from the
				// store leaves the endpoint's key unchanged.
				if (!string.IsNullOrEmpty(rtk)) {
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
				// The getter never returns null. With no key known, a null rtk comes back as an
				// empty string.
				if (rtk != null) {
					return rtk;
				}
				return "";
			}
			// The setter never changes rtk_pass, so a key assigned after the check has already
			// passed is stored and sent to the endpoint but is not checked again by the public
			// methods.
			set {
				// The single-character value "-" is the only way to clear a key through this
				// setter. It sets rtk to null and sends an empty key to the endpoint.
				if (value == "-") {
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				// A null or empty value is ignored, so assigning "" keeps whatever key was set
				// before.
				if (value != null && value.Length > 0) {
					rtk = value;
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		/// <summary>
		/// Only an explicit Dispose call passes true. With false, nothing is released.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				MyDispose();
			}
		}

		/// <summary>
		/// Releases the core object and lob, then tells the runtime that finalization is not needed
		/// for this instance.
		/// </summary>
		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Reads and replaces the core object's context. The syncObj given to the core at
		/// construction is not changed by the setter.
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

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		public delegate void OnSupercoreInterceptHandler(object sender, OfficeSignerSupercoreInterceptEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				OfficeSignerSupercoreInterceptEventArgs e = new OfficeSignerSupercoreInterceptEventArgs();
				// Every event-args object built in this class gets its Charset from the core's
				// GetName before the handler runs.
				e.Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				}
				catch (Exception _ex) {
// The handler's own exception becomes the inner exception, and its message is appended to the
// fixed text, so the reported description still carries it.
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
			}
		}


		[Description("Fires when there is a need to download a chain element from an online source.")]
		public event OnChainElementDownloadHandler OnChainElementDownload;
		public delegate void OnChainElementDownloadHandler(object sender, OfficeSignerChainElementDownloadEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
			if (OnChainElementDownload != null) {
				OfficeSignerChainElementDownloadEventArgs e = new OfficeSignerChainElementDownloadEventArgs();
				e.Charset = obj.GetName();
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Location = location;
				e._Action = action[0];
				try {
					OnChainElementDownload(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				// This write-back sits after the try/catch, so it also runs when the handler
				// threw, carrying back any Action value set before the throw.
				action[0] = e._Action;
			}
		}

		[Description("Fires when an element required to validate the chain was not located.")]
		public event OnChainElementNeededHandler OnChainElementNeeded;
		public delegate void OnChainElementNeededHandler(object sender, OfficeSignerChainElementNeededEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
			if (OnChainElementNeeded != null) {
				OfficeSignerChainElementNeededEventArgs e = new OfficeSignerChainElementNeededEventArgs();
				e.Charset = obj.GetName();
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				try {
					OnChainElementNeeded(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
			}
		}

		[Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
		public event OnChainElementStoreHandler OnChainElementStore;
		public delegate void OnChainElementStoreHandler(object sender, OfficeSignerChainElementStoreEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementStore(int kind, byte[] body, string[] URI) {
			if (OnChainElementStore != null) {
				OfficeSignerChainElementStoreEventArgs e = new OfficeSignerChainElementStoreEventArgs();
				e.Charset = obj.GetName();
				e._Kind = kind;
				e._Body = body;
				e._URI = URI[0];
				try {
					OnChainElementStore(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the ChainElementStore event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				URI[0] = e._URI;
			}
		}

		[Description("Reports the completion of a certificate chain validation.")]
		public event OnChainValidatedHandler OnChainValidated;
		public delegate void OnChainValidatedHandler(object sender, OfficeSignerChainValidatedEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel) {
			if (OnChainValidated != null) {
				OfficeSignerChainValidatedEventArgs e = new OfficeSignerChainValidatedEventArgs();
				e.Charset = obj.GetName();
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._SubjectRDN = subjectRDN;
				e._ValidationResult = validationResult;
				e._ValidationDetails = validationDetails;
				e._Cancel = cancel[0];
				try {
					OnChainValidated(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				cancel[0] = e._Cancel;
			}
		}

		[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
		public event OnChainValidationProgressHandler OnChainValidationProgress;
		public delegate void OnChainValidationProgressHandler(object sender, OfficeSignerChainValidationProgressEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
			if (OnChainValidationProgress != null) {
				OfficeSignerChainValidationProgressEventArgs e = new OfficeSignerChainValidationProgressEventArgs();
				e.Charset = obj.GetName();
				e._EventKind = eventKind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Action = action[0];
				try {
					OnChainValidationProgress(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				action[0] = e._Action;
			}
		}

		[Description("This event is fired when the document has been loaded into memory.")]
		public event OnDocumentLoadedHandler OnDocumentLoaded;
		public delegate void OnDocumentLoadedHandler(object sender, OfficeSignerDocumentLoadedEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentLoaded(bool[] cancel) {
			if (OnDocumentLoaded != null) {
				OfficeSignerDocumentLoadedEventArgs e = new OfficeSignerDocumentLoadedEventArgs();
				e.Charset = obj.GetName();
				e._Cancel = cancel[0];
				try {
					OnDocumentLoaded(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				cancel[0] = e._Cancel;
			}
		}

		[Description("Information about errors during signing.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, OfficeSignerErrorEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				OfficeSignerErrorEventArgs e = new OfficeSignerErrorEventArgs();
				e.Charset = obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
				obj.SetError(errorException);
				}
			}
		}

		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		public delegate void OnExternalSignHandler(object sender, OfficeSignerExternalSignEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				OfficeSignerExternalSignEventArgs e = new OfficeSignerExternalSignEventArgs();
				e.Charset = obj.GetName();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				try {
					OnExternalSign(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				signedData[0] = e._SignedData;
			}
		}

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, OfficeSignerNotificationEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				OfficeSignerNotificationEventArgs e = new OfficeSignerNotificationEventArgs();
				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the Notification event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
			}
		}

		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;
		public delegate void OnSignatureFoundHandler(object sender, OfficeSignerSignatureFoundEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
			if (OnSignatureFound != null) {
				OfficeSignerSignatureFoundEventArgs e = new OfficeSignerSignatureFoundEventArgs();
				e.Charset = obj.GetName();
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateSignature = validateSignature[0];
				e._ValidateChain = validateChain[0];
				try {
					OnSignatureFound(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}

		[Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;
		public delegate void OnSignatureValidatedHandler(object sender, OfficeSignerSignatureValidatedEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel) {
			if (OnSignatureValidated != null) {
				OfficeSignerSignatureValidatedEventArgs e = new OfficeSignerSignatureValidatedEventArgs();
				e.Charset = obj.GetName();
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._ValidationResult = validationResult;
				e._Cancel = cancel[0];
				try {
					OnSignatureValidated(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				cancel[0] = e._Cancel;
			}
		}

		[Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound;
		public delegate void OnTimestampFoundHandler(object sender, OfficeSignerTimestampFoundEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
			if (OnTimestampFound != null) {
				OfficeSignerTimestampFoundEventArgs e = new OfficeSignerTimestampFoundEventArgs();
				e.Charset = obj.GetName();
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateTimestamp = validateTimestamp[0];
				e._ValidateChain = validateChain[0];
				try {
					OnTimestampFound(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				validateTimestamp[0] = e._ValidateTimestamp;
				validateChain[0] = e._ValidateChain;
			}
		}

		[Description("Fires when the component is ready to request a timestamp from an external TSA.")]
		public event OnTimestampRequestHandler OnTimestampRequest;
		public delegate void OnTimestampRequestHandler(object sender, OfficeSignerTimestampRequestEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
			if (OnTimestampRequest != null) {
				OfficeSignerTimestampRequestEventArgs e = new OfficeSignerTimestampRequestEventArgs();
				e.Charset = obj.GetName();
				e._TSA = TSA;
				e._TimestampRequest = timestampRequest;
				e._TimestampResponse = timestampResponse[0];
				e._SuppressDefault = suppressDefault[0];
				try {
					OnTimestampRequest(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TimestampRequest event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				timestampResponse[0] = e._TimestampResponse;
				suppressDefault[0] = e._SuppressDefault;
			}
		}

		[Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated;
		public delegate void OnTimestampValidatedHandler(object sender, OfficeSignerTimestampValidatedEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel) {
			if (OnTimestampValidated != null) {
				OfficeSignerTimestampValidatedEventArgs e = new OfficeSignerTimestampValidatedEventArgs();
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
				try {
					OnTimestampValidated(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				cancel[0] = e._Cancel;
			}
		}

		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		public delegate void OnTLSCertNeededHandler(object sender, OfficeSignerTLSCertNeededEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded != null) {
				OfficeSignerTLSCertNeededEventArgs e = new OfficeSignerTLSCertNeededEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._CANames = CANames;
				try {
					OnTLSCertNeeded(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
			}
		}

		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		public delegate void OnTLSCertValidateHandler(object sender, OfficeSignerTLSCertValidateEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null) {
				OfficeSignerTLSCertValidateEventArgs e = new OfficeSignerTLSCertValidateEventArgs();
				e.Charset = obj.GetName();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try {
					OnTLSCertValidate(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				accept[0] = e._Accept;
			}
		}

		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		public delegate void OnTLSEstablishedHandler(object sender, OfficeSignerTLSEstablishedEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished != null) {
				OfficeSignerTLSEstablishedEventArgs e = new OfficeSignerTLSEstablishedEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				try {
					OnTLSEstablished(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				abort[0] = e._Abort;
			}
		}

		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		public delegate void OnTLSHandshakeHandler(object sender, OfficeSignerTLSHandshakeEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake != null) {
				OfficeSignerTLSHandshakeEventArgs e = new OfficeSignerTLSHandshakeEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._Abort = abort[0];
				try {
					OnTLSHandshake(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
				abort[0] = e._Abort;
			}
		}

		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		public delegate void OnTLSShutdownHandler(object sender, OfficeSignerTLSShutdownEventArgs e);
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown != null) {
				OfficeSignerTLSShutdownEventArgs e = new OfficeSignerTLSShutdownEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				try {
					OnTLSShutdown(this, e);
				}
				catch (Exception _ex) {
Core.SecureBlackboxErrorBase errorException = new Core.SecureBlackboxErrorBase(_ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + _ex.Message);
				if (OnError != null) {
					OfficeSignerErrorEventArgs errorEvent = new OfficeSignerErrorEventArgs();
					errorEvent._ErrorCode = errorException.GetErrorCode();
					errorEvent._Description = errorException.GetDescription();
					OnError(this, errorEvent);
				}
				obj.SetError(errorException);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificates that must be rejected as trust anchors.")]
		[Browsable(false)]
		[Category("OfficeSigner")]
		public CertificateList BlockedCertificates {
			get {
				try {
					Core.CertificateList2 list = obj.GetBlockedCertificates();
					return list != null ? new CertificateList(list, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
			set {
				try {
					obj.SetBlockedCertificates(value == null ? null : (Core.CertificateList2) value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("OfficeSigner")]
		[Browsable(false)]
		[Description("A collection of certificates included in the electronic signature.")]
		public CertificateList Certificates {
			get {
				try {
					Core.CertificateList2 list = obj.GetCertificateSet();
					return list != null ? new CertificateList(list, true, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
		public CRLList CRLs {
			get {
				try {
					Core.CrlList list = obj.GetCrlSet();
					return list != null ? new CRLList(list, true, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Description("Provides access to external signing and DC parameters.")]
		[ReadOnly(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("OfficeSigner")]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
					Core.ExternalCryptoSettings settings = obj.GetAsyncDocument();
					return settings != null ? new ExternalCrypto(settings) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeExternalCrypto() {
			return false;
		}

		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional certificates for chain validation.")]
		[Browsable(false)]
		public CertificateList KnownCertificates {
			get {
				try {
					Core.CertificateList2 list = obj.GetKnownCertificates();
					return list != null ? new CertificateList(list, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
			set {
				try {
					obj.SetKnownCertificates(value == null ? null : (Core.CertificateList2) value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Additional CRLs for chain validation.")]
		public CRLList KnownCRLs {
			get {
				try {
					Core.CrlList list = obj.GetKnownCrls();
					return list != null ? new CRLList(list, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
			set {
				try {
					obj.SetKnownCrls(value == null ? null : (Core.CrlList) value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Additional OCSP responses for chain validation.")]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					Core.OcspResponseList list = obj.GetKnownOcsps();
					return list != null ? new OCSPResponseList(list, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
			set {
				try {
					obj.SetKnownOcsps(value == null ? null : (Core.OcspResponseList) value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[ReadOnly(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Provides access to new signature properties.")]
		public OfficeSignature NewSignature {
			get {
				try {
					Core.OfficeSignatureCore signature = obj.GetSignatureCore();
					return signature != null ? new OfficeSignature(signature) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeNewSignature() {
			return false;
		}

		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("A collection of OCSP responses embedded into the signature.")]
		public OCSPResponseList OCSPs {
			get {
				try {
					Core.OcspResponseList list = obj.GetOcspSet();
					return list != null ? new OCSPResponseList(list, true, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[ReadOnly(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("OfficeSigner")]
		[Description("The proxy server settings.")]
		public ProxySettings Proxy {
			get {
				try {
					Core.ProxyOptions options = obj.GetSessionSettings();
					return options != null ? new ProxySettings(options) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeProxy() {
			return false;
		}

		[Browsable(false)]
		[Description("Provides details of all signatures found in the Office document.")]
		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OfficeSignatureList Signatures {
			get {
				try {
					Core.RawSignatureList list = obj.GetSignatureList();
					return list != null ? new OfficeSignatureList(list, true, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("All signed parts or entries found in the Office signatures.")]
		public OfficeSignedPartList SignedParts {
			get {
				try {
					Core.RawSignedPartList list = obj.GetCurrentSignatureSet();
					return list != null ? new OfficeSignedPartList(list, true, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Browsable(false)]
		[Description("The certificate to be used for signing.")]
		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate SigningCertificate {
			get {
				try {
					Core.CertificateEntry entry = obj.GetSigningCertificate();
					return entry != null ? new Certificate(entry) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetSigningCertificate(value == null ? (Core.CertificateEntry) null : value.Unwrap());
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSigningCertificate() {
			return SigningCertificate != null;
		}

		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("The signing certificate chain.")]
		public CertificateList SigningChain {
			get {
				try {
					Core.CertificateList2 list = obj.GetSigningChain();
					return list != null ? new CertificateList(list, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
			set {
				try {
					obj.SetSigningChain(value == null ? null : (Core.CertificateList2) value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), ReadOnly(true), Category("OfficeSigner")]
		[Description("Manages network connection settings.")]
		public SocketSettings SocketSettings {
			get {
				try {
					Core.SocketSettingsStore settings = obj.GetTlsSettings();
					return settings != null ? new SocketSettings(settings) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSocketSettings() {
			return false;
		}

		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Description("Contains a collection of timestamps for the processed document.")]
		public TimestampInfoList Timestamps {
			get {
				try {
					Core.TimestampInfoCollection list = obj.GetActiveTimestamps();
					return list != null ? new TimestampInfoList(list, true, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("The TLS client certificate chain.")]
		public CertificateList TLSClientChain {
			get {
				try {
					Core.CertificateList2 list = obj.GetTlsClientChain();
					return list != null ? new CertificateList(list, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
			set {
				try {
					obj.SetTlsClientChain(value == null ? null : (Core.CertificateList2) value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The TLS server's certificate chain.")]
		public CertificateList TLSServerChain {
			get {
				try {
					Core.CertificateList2 list = obj.GetValidationCertificates();
					return list != null ? new CertificateList(list, true, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[ReadOnly(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("OfficeSigner")]
		[Description("Manages TLS layer settings.")]
		public TLSSettings TLSSettings {
			get {
				try {
					Core.TlsSettingsData settings = obj.GetValidatorSettings();
					return settings != null ? new TLSSettings(settings) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeTLSSettings() {
			return false;
		}

		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A list of trusted certificates for chain validation.")]
		[Browsable(false)]
		public CertificateList TrustedCertificates {
			get {
				try {
					Core.CertificateList2 list = obj.GetTrustedCertificates();
					return list != null ? new CertificateList(list, false, 0) : null;
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
			set {
				try {
					obj.SetTrustedCertificates(value == null ? null : (Core.CertificateList2) value.GetUnderlyingObject());
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DefaultValue(false)]
		[Description("Specifies whether component should validate any present signatures when the document is opened.")]
		[Browsable(true)]
		public bool AutoValidateSignatures {
			get {
				try {
					return obj.GetIsClosing();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetIsClosing(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DefaultValue(false)]
		[Description("Specifies whether the component should attempt to validate chain trust via a known Trusted List.")]
		[Browsable(true)]
		public bool CheckTrustedLists {
			get {
				try {
					return obj.GetTrustedListCheck();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetTrustedListCheck(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Browsable(false)]
		[ReadOnly(true)]
		[Category("OfficeSigner")]
		[Description("Defines the format of the Office document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(OfficeSignerDocumentFormats.odfUnknown)]
		public OfficeSignerDocumentFormats DocumentFormat {
			get {
				try {
					return (OfficeSignerDocumentFormats) obj.ReadDocumentFormat();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[ReadOnly(true)]
		[Category("OfficeSigner")]
		[Description("Defines the type of the Office document.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string DocumentType {
			get {
				try {
					return obj.ReadDocumentType();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DefaultValue(false)]
		[Description("Reserved.")]
		[Browsable(true)]
		public bool FIPSMode {
			get {
				try {
					return obj.GetDirty();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetDirty(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[Description("Makes the component tolerant to chain validation errors.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool IgnoreChainValidationErrors {
			get {
				try {
					return obj.GetIgnoreValidationErrors();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetIgnoreValidationErrors(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Browsable(false)]
		[Description("Use this property to pass the input to component in byte array form.")]
		[Category("OfficeSigner")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes {
			get {
				try {
					return obj.GetRawCertificate();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					// A null value is passed on as null rather than cloned.
					obj.SetRawCertificate(value == null ? null : (byte[]) value.Clone());
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[Browsable(true)]
		[Description("The file to be signed.")]
		[DefaultValue("")]
		public string InputFile {
			get {
				try {
					return obj.GetServerAddress();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetServerAddress(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Browsable(false)]
		[Category("OfficeSigner")]
		[Description("Stream containing the Office document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public System.IO.Stream InputStream {
			get {
				try {
					return obj.GetCertificateStream();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetCertificateStream(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DefaultValue(false)]
		[Description("Switches the component to offline mode.")]
		[Browsable(true)]
		public bool OfflineMode {
			get {
				try {
					return obj.GetAllowIncompleteChain();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetAllowIncompleteChain(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[ReadOnly(true)]
		[Browsable(false)]
		[Category("OfficeSigner")]
		[Description("Use this property to read the output the component object has produced.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] OutputBytes {
			get {
				try {
					return obj.GetSigningData();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		[Description("Defines where to save the signed document.")]
		public string OutputFile {
			get {
				try {
					return obj.GetProxyHost();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetProxyHost(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DefaultValue(null)]
		[Description("The stream where the signed document would be saved.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public System.IO.Stream OutputStream {
			get {
				try {
					return obj.GetInputStream();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetInputStream(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		[Category("OfficeSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Profile {
			get {
				try {
					return obj.GetCertificateFilter();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetCertificateFilter(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[DefaultValue(OfficeSignerRevocationChecks.crcAuto)]
		[Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
		[Browsable(true)]
		public OfficeSignerRevocationChecks RevocationCheck {
			get {
				try {
					return (OfficeSignerRevocationChecks) obj.GetRevocationCheckOption();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetRevocationCheckOption((int) value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Description("The address of the timestamping server.")]
		[Category("OfficeSigner")]
		[DefaultValue("")]
		[Browsable(true)]
		public string TimestampServer {
			get {
				try {
					return obj.GetTimestampHashOid();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetTimestampHashOid(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		[Category("OfficeSigner")]
		[Browsable(true)]
		[Description("The time point at which signature validity is to be established.")]
		[DefaultValue("")]
		public string ValidationMoment {
			get {
				try {
					return obj.GetValidationTime();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
			set {
				try {
					obj.SetValidationTime(value);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
			}
		}

		/// <summary>
		/// Calls the core's Close with the caller's flag after the key check. Core errors come back
		/// as SecureBlackboxOfficeSignerException.
		/// </summary>
		public void Close(bool saveChanges) {
			// Every public method starts with this key check. When rtk_pass is false, the stored
			// rtk is checked; it may still be null. If CheckRuntimeKey throws, rtk_pass stays
			// false and the next call checks again. After one success, later calls skip the check.
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				obj.Close(saveChanges);
			}
			catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}

		public event nsoftware.SecureBlackbox.OfficeSigner.OnCloseCompletedHandler CloseCompleted;
		public delegate void OnCloseCompletedHandler(object sender, OfficeSignerAsyncCompletedEventArgs e);

		/// <summary>
		/// The key check and the busy check both run on the caller's thread before any task exists.
		/// Their exceptions are therefore thrown directly by this call, not through the returned
		/// task.
		/// </summary>
		public System.Threading.Tasks.Task CloseAsync(bool saveChanges) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			// If another *Async call on this instance has not finished, this throws
			// InvalidOperationException naming it. For example, CloseAsync during a running
			// SignAsync reports 'SignAsync'. Sign, Close and the other synchronous methods do not
			// check this slot.
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			// The slot is taken before the task is created, so a second *Async call made right
			// after this one returns sees it as busy.
			asyncMethodName = "CloseAsync";
			// The work runs on a task from Task.Factory.StartNew. A core failure of type
			// SecureBlackboxErrorBase faults the returned task only when no CloseCompleted
			// handler is attached. Otherwise it is reported through CloseCompleted's error code
			// and description, and the task completes normally.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase exception = null;
				try {
					obj.Close(saveChanges);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					exception = _ex_;
					if (CloseCompleted == null) throw new SecureBlackboxOfficeSignerException(_ex_);
				}
				finally {
					// Clearing the slot in finally frees it after success, after a core error, and
					// after any other exception. Exceptions not of type SecureBlackboxErrorBase
					// are not caught, so they fault the task, and an attached CloseCompleted still
					// runs, but with no error code or description set. The completion handler runs
					// on the task's thread.
					asyncMethodName = "";
					if (CloseCompleted != null) {
						OfficeSignerAsyncCompletedEventArgs e = new OfficeSignerAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.GetErrorCode();
							e._Description = exception.GetDescription();
						}
						CloseCompleted(this, e);
					}
				}
			});
		}


		/// <summary>
		/// Passes a configuration string to the core and returns the core's reply, except for one
		/// exact, case-sensitive value.
		/// </summary>
		public string Config(string configurationString) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}
	
			// "NodeID" is answered from NodeInfo without calling the core, so the core's
			// HandleConfig never sees this string.
			if (configurationString == "NodeID")
				return NodeInfo.NodeIdentity.GetNodeId();

				try {
					return obj.HandleConfig(configurationString);
				} catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
		}

		/// <summary>
		/// Forwards the action ID and its parameters to the core and returns the core's string
		/// result unchanged.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}


			try {
				return obj.DoAction(actionID, actionParams);
			} catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}


		/// <summary>
		/// Forwards the reply string to the core and returns what the core extracts from it.
		/// </summary>
		public string ExtractAsyncData(string asyncReply) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				return obj.ExtractAsyncData(asyncReply);
			} catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}
		}

		/// <summary>
		/// Opens the document through the core on the caller's thread. It does not use or check the
		/// asyncMethodName slot.
		/// </summary>
		public void Open() {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				obj.Open();
			}
			catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}

		public event nsoftware.SecureBlackbox.OfficeSigner.OnOpenCompletedHandler OpenCompleted;
		public delegate void OnOpenCompletedHandler(object sender, OfficeSignerAsyncCompletedEventArgs e);

		/// <summary>
		/// Runs Open on a task, following the same claim, busy-check and completion pattern as
		/// CloseAsync, with OpenCompleted as its completion event.
		/// </summary>
		public System.Threading.Tasks.Task OpenAsync() {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "OpenAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase exception = null;
				try {
					obj.Open();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					exception = _ex_;
					// With no OpenCompleted handler, the core error faults the returned task as
					// SecureBlackboxOfficeSignerException. With a handler, the task completes and
					// the error goes into the event args.
					if (OpenCompleted == null) throw new SecureBlackboxOfficeSignerException(_ex_);
				}
				finally {
					asyncMethodName = "";
					if (OpenCompleted != null) {
						OfficeSignerAsyncCompletedEventArgs e = new OfficeSignerAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.GetErrorCode();
							e._Description = exception.GetDescription();
						}
						OpenCompleted(this, e);
					}
				}
			});
		}


		/// <summary>
		/// Calls the core's Reset after the key check.
		/// </summary>
		public void Reset() {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				obj.Reset();
			}
			catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}

		/// <summary>
		/// Revalidates through the core's RevalidateSignature, passing the signature label
		/// unchanged.
		/// </summary>
		public void Revalidate(string sigLabel) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				obj.RevalidateSignature(sigLabel);
			}
			catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}

		public event nsoftware.SecureBlackbox.OfficeSigner.OnRevalidateCompletedHandler RevalidateCompleted;
		public delegate void OnRevalidateCompletedHandler(object sender, OfficeSignerAsyncCompletedEventArgs e);

		/// <summary>
		/// The label is captured by the task's lambda and used when the task runs.
		/// RevalidateCompleted reports the outcome when attached.
		/// </summary>
		public System.Threading.Tasks.Task RevalidateAsync(string sigLabel) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "RevalidateAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase exception = null;
				try {
					obj.RevalidateSignature(sigLabel);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					exception = _ex_;
					if (RevalidateCompleted == null) throw new SecureBlackboxOfficeSignerException(_ex_);
				}
				finally {
					asyncMethodName = "";
					if (RevalidateCompleted != null) {
						OfficeSignerAsyncCompletedEventArgs e = new OfficeSignerAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.GetErrorCode();
							e._Description = exception.GetDescription();
						}
						RevalidateCompleted(this, e);
					}
				}
			});
		}


		/// <summary>
		/// Forwards the entity label, info type and clear flag to the core's RunSelectInfo.
		/// </summary>
		public void SelectInfo(string entityLabel, int infoType, bool clearSelection) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				obj.RunSelectInfo(entityLabel, infoType, clearSelection);
			}
			catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}

		public event nsoftware.SecureBlackbox.OfficeSigner.OnSelectInfoCompletedHandler SelectInfoCompleted;
		public delegate void OnSelectInfoCompletedHandler(object sender, OfficeSignerAsyncCompletedEventArgs e);

		/// <summary>
		/// Same pattern as CloseAsync. The three arguments are captured for the task, and
		/// SelectInfoCompleted reports the outcome.
		/// </summary>
		public System.Threading.Tasks.Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SelectInfoAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase exception = null;
				try {
					obj.RunSelectInfo(entityLabel, infoType, clearSelection);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					exception = _ex_;
					if (SelectInfoCompleted == null) throw new SecureBlackboxOfficeSignerException(_ex_);
				}
				finally {
					asyncMethodName = "";
					if (SelectInfoCompleted != null) {
						OfficeSignerAsyncCompletedEventArgs e = new OfficeSignerAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.GetErrorCode();
							e._Description = exception.GetDescription();
						}
						SelectInfoCompleted(this, e);
					}
				}
			});
		}


		/// <summary>
		/// Signs through the core on the caller's thread. Core errors become
		/// SecureBlackboxOfficeSignerException.
		/// </summary>
		public void Sign() {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				obj.Sign();
			}
			catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}

		public event nsoftware.SecureBlackbox.OfficeSigner.OnSignCompletedHandler SignCompleted;
		public delegate void OnSignCompletedHandler(object sender, OfficeSignerAsyncCompletedEventArgs e);

		/// <summary>
		/// Runs Sign on a task under the shared slot, so no other *Async method on this instance
		/// can start until it finishes. SignCompleted reports success or the core error.
		/// </summary>
		public System.Threading.Tasks.Task SignAsync() {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SignAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase exception = null;
				try {
					obj.Sign();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					exception = _ex_;
					if (SignCompleted == null) throw new SecureBlackboxOfficeSignerException(_ex_);
				}
				finally {
					asyncMethodName = "";
					if (SignCompleted != null) {
						OfficeSignerAsyncCompletedEventArgs e = new OfficeSignerAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.GetErrorCode();
							e._Description = exception.GetDescription();
						}
						SignCompleted(this, e);
					}
				}
			});
		}

		/// <summary>
		/// Returns the core's string from SignAsyncBegin. It neither uses nor checks the
		/// asyncMethodName slot used by the task-based methods.
		/// </summary>
		public string SignAsyncBegin() {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}
	

				try {
					return obj.SignAsyncBegin();
				} catch (Core.SecureBlackboxErrorBase _ex_) {
					throw new SecureBlackboxOfficeSignerException(_ex_);
				}
		}

		/// <summary>
		/// Passes the reply string to the core's SignAsyncEnd. It does not check the
		/// asyncMethodName slot either.
		/// </summary>
		public void SignAsyncEnd(string asyncReply) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				obj.SignAsyncEnd(asyncReply);
			}
			catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}

		/// <summary>
		/// Calls the core's SignExternal. Any ExternalSign handler call happens inside the core
		/// call, through FireExternalSign.
		/// </summary>
		public void SignExternal() {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				obj.SignExternal();
			}
			catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}

		public event nsoftware.SecureBlackbox.OfficeSigner.OnSignExternalCompletedHandler SignExternalCompleted;
		public delegate void OnSignExternalCompletedHandler(object sender, OfficeSignerAsyncCompletedEventArgs e);

		/// <summary>
		/// Runs SignExternal on a task. Because the core call runs on the task's thread, any
		/// ExternalSign event it raises also runs there.
		/// </summary>
		public System.Threading.Tasks.Task SignExternalAsync() {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SignExternalAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase exception = null;
				try {
					obj.SignExternal();
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					exception = _ex_;
					if (SignExternalCompleted == null) throw new SecureBlackboxOfficeSignerException(_ex_);
				}
				finally {
					asyncMethodName = "";
					if (SignExternalCompleted != null) {
						OfficeSignerAsyncCompletedEventArgs e = new OfficeSignerAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.GetErrorCode();
							e._Description = exception.GetDescription();
						}
						SignExternalCompleted(this, e);
					}
				}
			});
		}


		/// <summary>
		/// Passes the signature label and the timestamp type number to the core unchanged.
		/// </summary>
		public void Timestamp(string sigLabel, int timestampType) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				obj.Timestamp(sigLabel, timestampType);
			}
			catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}

		public event nsoftware.SecureBlackbox.OfficeSigner.OnTimestampCompletedHandler TimestampCompleted;
		public delegate void OnTimestampCompletedHandler(object sender, OfficeSignerAsyncCompletedEventArgs e);

		/// <summary>
		/// Same pattern as CloseAsync, with both arguments captured and TimestampCompleted
		/// reporting the result.
		/// </summary>
		public System.Threading.Tasks.Task TimestampAsync(string sigLabel, int timestampType) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "TimestampAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase exception = null;
				try {
					obj.Timestamp(sigLabel, timestampType);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					exception = _ex_;
					if (TimestampCompleted == null) throw new SecureBlackboxOfficeSignerException(_ex_);
				}
				finally {
					asyncMethodName = "";
					if (TimestampCompleted != null) {
						OfficeSignerAsyncCompletedEventArgs e = new OfficeSignerAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.GetErrorCode();
							e._Description = exception.GetDescription();
						}
						TimestampCompleted(this, e);
					}
				}
			});
		}


		/// <summary>
		/// Upgrades a signature through the core's Upgrade3, passing the label and kind number
		/// unchanged.
		/// </summary>
		public void Upgrade(string sigLabel, int upgradeKind) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			try {
				obj.Upgrade3(sigLabel, upgradeKind);
			}
			catch (Core.SecureBlackboxErrorBase _ex_) {
				throw new SecureBlackboxOfficeSignerException(_ex_);
			}

		}

		public event nsoftware.SecureBlackbox.OfficeSigner.OnUpgradeCompletedHandler UpgradeCompleted;
		public delegate void OnUpgradeCompletedHandler(object sender, OfficeSignerAsyncCompletedEventArgs e);

		/// <summary>
		/// Runs Upgrade3 on a task under the shared slot. UpgradeCompleted receives the core error
		/// code and description when the call fails.
		/// </summary>
		public System.Threading.Tasks.Task UpgradeAsync(string sigLabel, int upgradeKind) {
			if (rtk_pass == false) {
				Core.RuntimeKeyStore.CheckRuntimeKey(811,typeof(OfficeSigner),rtk);
				rtk_pass = true;
			}

			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "UpgradeAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
				Core.SecureBlackboxErrorBase exception = null;
				try {
					obj.Upgrade3(sigLabel, upgradeKind);
				}
				catch (Core.SecureBlackboxErrorBase _ex_) {
					exception = _ex_;
					if (UpgradeCompleted == null) throw new SecureBlackboxOfficeSignerException(_ex_);
				}
				finally {
					asyncMethodName = "";
					if (UpgradeCompleted != null) {
						OfficeSignerAsyncCompletedEventArgs e = new OfficeSignerAsyncCompletedEventArgs();
						if (exception != null) {
							e._ErrorCode = exception.GetErrorCode();
							e._Description = exception.GetDescription();
						}
						UpgradeCompleted(this, e);
					}
				}
			});
		}

	}

}
