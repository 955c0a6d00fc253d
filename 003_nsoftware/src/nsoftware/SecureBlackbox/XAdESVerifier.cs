/*
 * Wraps an inner XAdesVerifier object (held in obj) in a component that opens XML documents,
 * checks the signatures, timestamps and certificate chains found in them, and can edit or unsign
 * the document. Most public properties and methods forward to obj and turn any
 * SecureBlackboxErrorBase into a public exception type. The public Fire methods work the other
 * way: they copy callback arguments into event-args objects, run the attached handler, and copy
 * any handler changes back through one-element arrays. The runtime key is checked once, either in
 * the constructor or lazily by the first public method call. Only one Async method may be in
 * flight at a time, and the asyncMethodName field enforces this.
 */
using System;
using System.IO;
using System.ComponentModel;
using nsoftware.SecureBlackbox;
using Core;

namespace nsoftware.SecureBlackbox{
	/// <summary>
	/// The class implements several owner and event interfaces, and the constructor hands obj this
	/// instance as its owner. The Fire methods below are the public entry points for those
	/// callbacks, so they stay public but are hidden from editors.
	/// </summary>
	public class XAdESVerifier : IDisposable, VerifierOwner, IReferenceValidationEvents, IChainElementEvents, ISignatureValidationEvents2, ISupercoreEvents {
		/// <summary>
		/// obj is the single inner object behind every property, method and Fire helper. It is
		/// created once in the constructor and is never replaced.
		/// </summary>
		private XAdesVerifier obj;
		/// <summary>
		/// syncObj is created in the constructor and passed to the inner object. SyncRoot does not
		/// read this field; it goes through obj.GetContext and obj.SetContext instead.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// This constructor has no container and no runtime key. Unless FeatureFlags.IsSupported()
		/// is true, the license is checked later, on the first method call or through
		/// RuntimeLicense.
		/// </summary>
		public XAdESVerifier() : this((System.ComponentModel.IContainer)null, (System.String)null) {}
		public XAdESVerifier(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}
		/// <summary>
		/// When a container is given, the component is registered with it. The runtime key is still
		/// left to lazy validation.
		/// </summary>
		public XAdESVerifier(System.ComponentModel.IContainer container) : this(container, (System.String)null) {}

		/// <summary>
		/// Holds the name of the Async method that is running, or "" when none is. Every *Async
		/// method refuses to start while it is non-empty and clears it in its finally block.
		/// Example: calling OpenAsync and then VerifyAsync before the first task ends throws
		/// InvalidOperationException naming "OpenAsync".
		/// </summary>
		private string asyncMethodName = "";
		/// <summary>
		/// Registers the component, connects the endpoint, builds the inner object with default
		/// settings, and then settles licensing. The license step runs last and outside the try, so
		/// an exception from ValidateLicense leaves the constructor, while errors from the defaults
		/// do not.
		/// </summary>
		public XAdESVerifier(System.ComponentModel.IContainer container, string rtk){
			if (container != null) {
				// Wrapping this instance in a ContainerHandle lets the container hold it. A null
				// container skips registration.
				container.Add(new ContainerHandle(this));
			}
			// ConnectToSupercore runs before obj is created, so the endpoint is already connected
			// when the inner object is built.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();


			// Each setter below gives a property further down its starting value. For example,
			// SetIsClosing backs AutoValidateSignatures and SetServerAddress backs InputFile. A
			// SecureBlackboxErrorBase from any setter is swallowed, so the remaining defaults are
			// skipped but construction still succeeds.
			try {
syncObj = new Object();
obj = new XAdesVerifier(this, syncObj);
				// AutoValidateSignatures reads GetIsClosing, so this true value is what makes its
				// DefaultValue(true) attribute hold for a new instance.
				obj.SetIsClosing(true);
				obj.SetTrustedListCheck(false);
				obj.SetDataFileName("");
				obj.SetDataTypeCode(0);
				obj.SetDetachedResourceUri("");
				obj.SetElementPrefix("");
				obj.SetDirty(false);
				obj.SetIgnoreValidationErrors(false);
				obj.SetServerAddress("");
				obj.SetAllowIncompleteChain(false);
				obj.SetProxyHost("");
				obj.SetCertificateFilter("");
				// This is the only non-zero numeric default. RevocationCheck casts it to
				// XAdESVerifierRevocationChecks when read.
				obj.SetRevocationCheckOption(1);
				obj.SetValidationTime("");
			} catch (SecureBlackboxErrorBase) {
			}
			// When the feature check passes, the component counts as licensed at once. Nothing is
			// stored in rtk and no key is sent to the endpoint.
			if (FeatureFlags.IsSupported()) {
				rtk_pass = true;
				return;
			}
			// An explicit key is validated right away and then sent to the endpoint. If
			// ValidateLicense throws, rtk has already been assigned but rtk_pass stays false.
			if (rtk != null) {
				this.rtk = rtk;
				RuntimeKeyStore.ValidateLicense(784, typeof(XAdESVerifier), rtk);
				rtk_pass = true;
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				return;
			}
			// license key will be set via 'RuntimeLicense' property
		}

		/// <summary>
		/// rtk is null until set by the constructor, by the RuntimeLicense setter, or by a
		/// successful GetRuntimeKey lookup in the RuntimeLicense getter.
		/// </summary>
		private string rtk; // runtime license
		/// <summary>
		/// Becomes true after a successful validation or when FeatureFlags.IsSupported() is true,
		/// and is never reset. Every public method checks it first and validates only while it is
		/// false, so the check runs at most once after a success.
		/// </summary>
		private bool rtk_pass;
		private System.ComponentModel.License lob;
		/// <summary>
		/// Releases lob if one is held and disposes obj. It does not detach event handlers or clear
		/// asyncMethodName.
		/// </summary>
		private void MyDispose() {
			if (lob != null) { lob.Dispose(); lob = null; }
			if (obj != null) obj.Dispose();
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("XAdESVerifier")]
		public string RuntimeLicense {
			// Returns a cached non-empty key without further work. Otherwise it asks
			// RuntimeKeyStore for one and ignores any exception from that lookup. A non-empty
			// result is cached in rtk and sent to the endpoint. The getter never returns null: if
			// no key is found, it returns "".
			get { if (rtk!=null && rtk.Length>0) return rtk; 
				// _xrti is only a by-ref argument required by GetRuntimeKey, and its output is not
				// used here.
				try { int _xrti=0; rtk=RuntimeKeyStore.GetRuntimeKey(784,typeof(XAdESVerifier),ref _xrti); } catch (Exception) {}
if (!string.IsNullOrEmpty(rtk)) Neo.NeoOuterLayerEndpoint.SetRtk(rtk);

				if (rtk != null) return rtk;
				return ""; 
			}
			set { 
				// The value "-" clears the cached key and sends "" to the endpoint. Null and ""
				// are ignored, so an existing key stays in place. Any other value replaces rtk,
				// but rtk_pass is unchanged: a component that is already validated stays
				// validated.
				if (value == "-") { rtk=null; Neo.NeoOuterLayerEndpoint.SetRtk(""); }
				else { if (value!=null && value.Length>0) { rtk=value; Neo.NeoOuterLayerEndpoint.SetRtk(rtk); } }
			}
		}
		/// <summary>Clean up the class</summary>
		protected virtual void Dispose(bool disposing){
			// Only the managed path does anything. Dispose(false) releases nothing, since there is
			// no unmanaged state here to release directly.
			if (disposing){
				MyDispose();
				}
		}

		/// <summary>Clean up the class.</summary>
		public void Dispose(){
			// Runs the managed cleanup, then tells the runtime that no finalizer call is needed
			// for this instance.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		///<summary>Allows to work with underlying SBB component.</summary>
  [Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		///<summary>Fires when there is a need to download a chain element from an online source.</summary>
  [Description("Fires when there is a need to download a chain element from an online source.")]
		public event OnChainElementDownloadHandler OnChainElementDownload;
		///<summary>Fires when an element required to validate the chain was not located.</summary>
  [Description("Fires when an element required to validate the chain was not located.")]
		public event OnChainElementNeededHandler OnChainElementNeeded;
		///<summary>This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.</summary>
  [Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
		public event OnChainElementStoreHandler OnChainElementStore;
		///<summary>Reports the completion of a certificate chain validation.</summary>
  [Description("Reports the completion of a certificate chain validation.")]
		public event OnChainValidatedHandler OnChainValidated;
		///<summary>This event is fired multiple times during chain validation to report various stages of the validation procedure.</summary>
  [Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
		public event OnChainValidationProgressHandler OnChainValidationProgress;
		///<summary>This event is fired when the document has been loaded into memory.</summary>
  [Description("This event is fired when the document has been loaded into memory.")]
		public event OnDocumentLoadedHandler OnDocumentLoaded;
		///<summary>Information about errors during signature verification.</summary>
  [Description("Information about errors during signature verification.")]
		public event OnErrorHandler OnError;
		///<summary>This event notifies the application about an underlying control flow event.</summary>
  [Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		///<summary>Marks the end of a reference validation.</summary>
  [Description("Marks the end of a reference validation.")]
		public event OnReferenceValidatedHandler OnReferenceValidated;
		///<summary>Asks the application to resolve a reference.</summary>
  [Description("Asks the application to resolve a reference.")]
		public event OnResolveReferenceHandler OnResolveReference;
		///<summary>Signifies the start of signature validation.</summary>
  [Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;
		///<summary>Marks the completion of the signature validation routine.</summary>
  [Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;
		///<summary>Signifies the start of a timestamp validation routine.</summary>
  [Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound;
		///<summary>Reports the completion of the timestamp validation routine.</summary>
  [Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated;
		///<summary>Fires when a remote TLS party requests a client certificate.</summary>
  [Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		///<summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
  [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		///<summary>Fires when a TLS handshake with Host successfully completes.</summary>
  [Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		///<summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
  [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		///<summary>Reports the graceful closure of a TLS connection.</summary>
  [Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		/// <summary>
		/// The *Completed events are raised by the matching *Async methods from inside the worker
		/// task, so handlers run on a thread-pool thread, not the caller's. A handler attached to
		/// one of these events also stops that task from faulting on a SecureBlackboxErrorBase.
		/// </summary>
		public event OnCloseCompletedHandler CloseCompleted;
		public event OnGetInnerXMLCompletedHandler GetInnerXMLCompleted;
		public event OnGetOuterXMLCompletedHandler GetOuterXMLCompleted;
		public event OnGetSignedDataCompletedHandler GetSignedDataCompleted;
		public event OnGetTextContentCompletedHandler GetTextContentCompleted;
		public event OnOpenCompletedHandler OpenCompleted;
		public event OnRevalidateCompletedHandler RevalidateCompleted;
		public event OnSelectInfoCompletedHandler SelectInfoCompleted;
		public event OnSetInnerXMLCompletedHandler SetInnerXMLCompleted;
		public event OnSetTextContentCompletedHandler SetTextContentCompleted;
		public event OnUnsignCompletedHandler UnsignCompleted;
		public event OnVerifyCompletedHandler VerifyCompleted;
		public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;
		///<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
		public object SyncRoot {
			// Reads and writes the inner object's context rather than the syncObj field. The value
			// handed to the inner object at construction can therefore be replaced through this
			// setter.
			get { return obj.GetContext();}
			set {obj.SetContext(value);}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj){
			if (OnSupercoreIntercept!=null){
				XAdESVerifierSupercoreInterceptEventArgs e = new XAdESVerifierSupercoreInterceptEventArgs();
				e.Charset = obj.GetName();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					OnSupercoreIntercept(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action){
			if (OnChainElementDownload!=null){
				XAdESVerifierChainElementDownloadEventArgs e = new XAdESVerifierChainElementDownloadEventArgs();
				e.Charset = obj.GetName();
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Location = location;
				e._Action = action[0];
				try {
					OnChainElementDownload(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				// The write-back also runs after a handler throws, so a value the handler set
				// before failing is still returned.
				action[0] = e._Action;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN){
			if (OnChainElementNeeded!=null){
				XAdESVerifierChainElementNeededEventArgs e = new XAdESVerifierChainElementNeededEventArgs();
				e.Charset = obj.GetName();
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				try {
					OnChainElementNeeded(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementStore(int kind, byte[] body, string[] URI){
			if (OnChainElementStore!=null){
				XAdESVerifierChainElementStoreEventArgs e = new XAdESVerifierChainElementStoreEventArgs();
				e.Charset = obj.GetName();
				e._Kind = kind;
				e._Body = body;
				e._URI = URI[0];
				try {
					OnChainElementStore(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementStore event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				URI[0] = e._URI;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel){
			if (OnChainValidated!=null){
				XAdESVerifierChainValidatedEventArgs e = new XAdESVerifierChainValidatedEventArgs();
				e.Charset = obj.GetName();
				e._Index = index;
				e._EntityLabel = entityLabel;
				e._SubjectRDN = subjectRDN;
				e._ValidationResult = validationResult;
				e._ValidationDetails = validationDetails;
				e._Cancel = cancel[0];
				try {
					OnChainValidated(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				cancel[0] = e._Cancel;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action){
			if (OnChainValidationProgress!=null){
				XAdESVerifierChainValidationProgressEventArgs e = new XAdESVerifierChainValidationProgressEventArgs();
				e.Charset = obj.GetName();
				e._EventKind = eventKind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Action = action[0];
				try {
					OnChainValidationProgress(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				action[0] = e._Action;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentLoaded(bool[] cancel){
			if (OnDocumentLoaded!=null){
				XAdESVerifierDocumentLoadedEventArgs e = new XAdESVerifierDocumentLoadedEventArgs();
				e.Charset = obj.GetName();
				e._Cancel = cancel[0];
				try {
					OnDocumentLoaded(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				cancel[0] = e._Cancel;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description){
			if (OnError!=null){
				XAdESVerifierErrorEventArgs e = new XAdESVerifierErrorEventArgs();
				e.Charset = obj.GetName();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					OnError(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetError(_ext);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam){
			if (OnNotification!=null){
				XAdESVerifierNotificationEventArgs e = new XAdESVerifierNotificationEventArgs();
				e.Charset = obj.GetName();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					OnNotification(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReferenceValidated(int referenceIndex, string ID, string URI, string refType, bool digestValid){
			if (OnReferenceValidated!=null){
				XAdESVerifierReferenceValidatedEventArgs e = new XAdESVerifierReferenceValidatedEventArgs();
				e.Charset = obj.GetName();
				e._ReferenceIndex = referenceIndex;
				e._ID = ID;
				e._URI = URI;
				e._RefType = refType;
				e._DigestValid = digestValid;
				try {
					OnReferenceValidated(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ReferenceValidated event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveReference(int referenceIndex, string URI){
			if (OnResolveReference!=null){
				XAdESVerifierResolveReferenceEventArgs e = new XAdESVerifierResolveReferenceEventArgs();
				e.Charset = obj.GetName();
				e._ReferenceIndex = referenceIndex;
				e._URI = URI;
				try {
					OnResolveReference(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ResolveReference event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain){
			if (OnSignatureFound!=null){
				XAdESVerifierSignatureFoundEventArgs e = new XAdESVerifierSignatureFoundEventArgs();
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
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel){
			if (OnSignatureValidated!=null){
				XAdESVerifierSignatureValidatedEventArgs e = new XAdESVerifierSignatureValidatedEventArgs();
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
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				cancel[0] = e._Cancel;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain){
			if (OnTimestampFound!=null){
				XAdESVerifierTimestampFoundEventArgs e = new XAdESVerifierTimestampFoundEventArgs();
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
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				validateTimestamp[0] = e._ValidateTimestamp;
				validateChain[0] = e._ValidateChain;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel){
			if (OnTimestampValidated!=null){
				XAdESVerifierTimestampValidatedEventArgs e = new XAdESVerifierTimestampValidatedEventArgs();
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
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				cancel[0] = e._Cancel;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames){
			if (OnTLSCertNeeded!=null){
				XAdESVerifierTLSCertNeededEventArgs e = new XAdESVerifierTLSCertNeededEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._CANames = CANames;
				try {
					OnTLSCertNeeded(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept){
			if (OnTLSCertValidate!=null){
				XAdESVerifierTLSCertValidateEventArgs e = new XAdESVerifierTLSCertValidateEventArgs();
				e.Charset = obj.GetName();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try {
					OnTLSCertValidate(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				accept[0] = e._Accept;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort){
			if (OnTLSEstablished!=null){
				XAdESVerifierTLSEstablishedEventArgs e = new XAdESVerifierTLSEstablishedEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				try {
					OnTLSEstablished(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				abort[0] = e._Abort;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort){
			if (OnTLSHandshake!=null){
				XAdESVerifierTLSHandshakeEventArgs e = new XAdESVerifierTLSHandshakeEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				e._Abort = abort[0];
				try {
					OnTLSHandshake(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
				abort[0] = e._Abort;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host){
			if (OnTLSShutdown!=null){
				XAdESVerifierTLSShutdownEventArgs e = new XAdESVerifierTLSShutdownEventArgs();
				e.Charset = obj.GetName();
				e._Host = host;
				try {
					OnTLSShutdown(this, e);
				} catch(Exception ex) {
					SecureBlackboxErrorBase _ext = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (OnError!=null) {
						XAdESVerifierErrorEventArgs _err = new XAdESVerifierErrorEventArgs();
						_err._ErrorCode = _ext.GetErrorCode();
						_err._Description = _ext.GetDescription();
						OnError(this, _err);
					}
					obj.SetError(_ext);
				}
			}
		}

		///<summary>The certificates that must be rejected as trust anchors.</summary>
  [Category("XAdESVerifier")]
  [Description("The certificates that must be rejected as trust anchors.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates {
			// Each read wraps the inner list in a new CertificateList. A null inner list gives
			// null, and an inner error becomes a SecureBlackboxException. Certificates, CRLs,
			// OCSPs, Signatures, Timestamps and TLSServerChain pass true as the second wrapper
			// argument; the other lists here pass false.
			get {
				try { CertificateList2 _ret = obj.GetBlockedCertificates(); return _ret!=null ? new CertificateList(_ret, false, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
			set {
				// Unwraps the given list through GetUnderlyingObject and casts it to the inner
				// list type. Assigning null passes null through to the inner object.
				try { obj.SetBlockedCertificates(value!=null ? (CertificateList2)value.GetUnderlyingObject() : null); }
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>A collection of certificates included in the electronic signature.</summary>
  [Category("XAdESVerifier")]
  [Description("A collection of certificates included in the electronic signature.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList Certificates {
			get {
				// Get-only: it reads the inner certificate set found with the signature. There is
				// no setter, so the list object itself cannot be swapped through this property.
				try { CertificateList2 _ret = obj.GetCertificateSet(); return _ret!=null ? new CertificateList(_ret, true, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>A collection of certificate revocation lists embedded into the signature by the signer.</summary>
  [Category("XAdESVerifier")]
  [Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CRLList CRLs {
			get {
				// Get-only. It wraps the inner CRL set, and each read builds a new CRLList.
				try { CrlList _ret = obj.GetCrlSet(); return _ret!=null ? new CRLList(_ret, true, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>Additional certificates for chain validation.</summary>
  [Category("XAdESVerifier")]
  [Description("Additional certificates for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates {
			get {
				// Uses the same wrapping as BlockedCertificates, but reads and writes the inner
				// known-certificates list.
				try { CertificateList2 _ret = obj.GetKnownCertificates(); return _ret!=null ? new CertificateList(_ret, false, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
			set {
				try { obj.SetKnownCertificates(value!=null ? (CertificateList2)value.GetUnderlyingObject() : null); }
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>Additional CRLs for chain validation.</summary>
  [Category("XAdESVerifier")]
  [Description("Additional CRLs for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs {
			get {
				// Get wraps GetKnownCrls in a CRLList. Set unwraps the value to a CrlList and
				// passes it to SetKnownCrls, with null passed straight through.
				try { CrlList _ret = obj.GetKnownCrls(); return _ret!=null ? new CRLList(_ret, false, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
			set {
				try { obj.SetKnownCrls(value!=null ? (CrlList)value.GetUnderlyingObject() : null); }
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>Additional OCSP responses for chain validation.</summary>
  [Category("XAdESVerifier")]
  [Description("Additional OCSP responses for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OCSPResponseList KnownOCSPs {
			get {
				// Get wraps GetKnownOcsps in an OCSPResponseList. Set unwraps the value to an
				// OcspResponseList for SetKnownOcsps, with null passed straight through.
				try { OcspResponseList _ret = obj.GetKnownOcsps(); return _ret!=null ? new OCSPResponseList(_ret, false, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
			set {
				try { obj.SetKnownOcsps(value!=null ? (OcspResponseList)value.GetUnderlyingObject() : null); }
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>A collection of OCSP responses embedded into the signature.</summary>
  [Category("XAdESVerifier")]
  [Description("A collection of OCSP responses embedded into the signature.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OCSPResponseList OCSPs {
			get {
				// Get-only. It wraps the inner OCSP response set found with the signature.
				try { OcspResponseList _ret = obj.GetOcspSet(); return _ret!=null ? new OCSPResponseList(_ret, true, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>The proxy server settings.</summary>
  [Category("XAdESVerifier")]
  [Description("The proxy server settings.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ProxySettings Proxy {
			get {
				// Wraps GetSessionSettings in a new ProxySettings on each read. Unlike the list
				// properties, an error here becomes a SecureBlackboxXAdESVerifierException.
				try { ProxyOptions _ret = obj.GetSessionSettings(); return _ret!=null ? new ProxySettings(_ret) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}
		/// <summary>
		/// Returning false tells the designer never to write this property out, even though it is
		/// marked for content serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return false; }

		///<summary>References covered by the signature.</summary>
  [Category("XAdESVerifier")]
  [Description("References covered by the signature.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public XMLReferenceList References {
			get {
				// Get-only. It wraps the inner reference collection with false as the second
				// argument, unlike the other get-only lists.
				try { ReferenceCollection _ret = obj.GetReferences(); return _ret!=null ? new XMLReferenceList(_ret, false, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>All signatures found in the XML document.</summary>
  [Category("XAdESVerifier")]
  [Description("All signatures found in the XML document.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public XAdESSignatureList Signatures {
			get {
				// Signatures comes from the inner GetSettings call, wrapped in an
				// XAdESSignatureList.
				try { NativeXAdESSignatureList _ret = obj.GetSettings(); return _ret!=null ? new XAdESSignatureList(_ret, true, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>Manages network connection settings.</summary>
  [Category("XAdESVerifier")]
  [Description("Manages network connection settings.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SocketSettings SocketSettings {
			get {
				// Wraps GetTlsSettings in a new SocketSettings on each read. Errors surface as
				// SecureBlackboxXAdESVerifierException.
				try { SocketSettingsStore _ret = obj.GetTlsSettings(); return _ret!=null ? new SocketSettings(_ret) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}
		/// <summary>
		/// Keeps the designer from serializing SocketSettings. ShouldSerializeTLSSettings does the
		/// same further down.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }

		///<summary>Contains a collection of timestamps for the processed document.</summary>
  [Category("XAdESVerifier")]
  [Description("Contains a collection of timestamps for the processed document.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public TimestampInfoList Timestamps {
			get {
				// Reads the inner GetActiveTimestamps collection and wraps it in a
				// TimestampInfoList.
				try { TimestampInfoCollection _ret = obj.GetActiveTimestamps(); return _ret!=null ? new TimestampInfoList(_ret, true, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>The TLS client certificate chain.</summary>
  [Category("XAdESVerifier")]
  [Description("The TLS client certificate chain.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TLSClientChain {
			get {
				// Read and write go through GetTlsClientChain and SetTlsClientChain, using the
				// same unwrap rule as the other settable certificate lists.
				try { CertificateList2 _ret = obj.GetTlsClientChain(); return _ret!=null ? new CertificateList(_ret, false, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
			set {
				try { obj.SetTlsClientChain(value!=null ? (CertificateList2)value.GetUnderlyingObject() : null); }
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>The TLS server's certificate chain.</summary>
  [Category("XAdESVerifier")]
  [Description("The TLS server's certificate chain.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList TLSServerChain {
			get {
				// Get-only. The chain comes from the inner GetValidationCertificates call.
				try { CertificateList2 _ret = obj.GetValidationCertificates(); return _ret!=null ? new CertificateList(_ret, true, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>Manages TLS layer settings.</summary>
  [Category("XAdESVerifier")]
  [Description("Manages TLS layer settings.")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TLSSettings TLSSettings {
			get {
				// Wraps GetValidatorSettings in a TLSSettings object. A new wrapper is built each
				// time it is read.
				try { TlsSettingsData _ret = obj.GetValidatorSettings(); return _ret!=null ? new TLSSettings(_ret) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }

		///<summary>A list of trusted certificates for chain validation.</summary>
  [Category("XAdESVerifier")]
  [Description("A list of trusted certificates for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates {
			get {
				try { CertificateList2 _ret = obj.GetTrustedCertificates(); return _ret!=null ? new CertificateList(_ret, false, 0) : null;}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
			set {
				try { obj.SetTrustedCertificates(value!=null ? (CertificateList2)value.GetUnderlyingObject() : null); }
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxException(_ex); }
			}
		}

		///<summary>The cumulative validity of all signatures.</summary>
  [Category("XAdESVerifier")]
  [Description("The cumulative validity of all signatures.")]
		[DefaultValue(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool AllSignaturesValid {
			get {
				// Returns the inner GetClientAuthRequested value directly. The inner object
				// computes it; this property does not add anything to it.
				try { return obj.GetClientAuthRequested();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Specifies whether component should validate any present signatures when the document is opened.</summary>
  [Category("XAdESVerifier")]
  [Description("Specifies whether component should validate any present signatures when the document is opened.")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool AutoValidateSignatures {
			get {
				// Read and written through the inner IsClosing flag. The constructor sets this
				// flag to true.
				try { return obj.GetIsClosing();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetIsClosing(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Specifies whether the component should attempt to validate chain trust via a known Trusted List.</summary>
  [Category("XAdESVerifier")]
  [Description("Specifies whether the component should attempt to validate chain trust via a known Trusted List.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool CheckTrustedLists {
			get {
				// Maps to the inner TrustedListCheck flag, which the constructor sets to false.
				try { return obj.GetTrustedListCheck();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetTrustedListCheck(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Use this property to pass the external data to component in the byte array form.</summary>
  [Category("XAdESVerifier")]
  [Description("Use this property to pass the external data to component in the byte array form.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] DataBytes {
			get {
				try { return obj.GetDataBytes();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				// The setter stores a clone, so later edits to the caller's array do not reach the
				// component. The getter returns the inner array as GetDataBytes gives it.
				try { obj.SetDataBytes(value!=null ? (byte[])value.Clone() : null); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>A file containing the external data covered by a detached signature.</summary>
  [Category("XAdESVerifier")]
  [Description("A file containing the external data covered by a detached signature.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string DataFile {
			get {
				try { return obj.GetDataFileName();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				// Backed by the inner DataFileName, which the constructor sets to "".
				try { obj.SetDataFileName(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Standalone data covered by the signature.</summary>
  [Category("XAdESVerifier")]
  [Description("Standalone data covered by the signature.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public System.IO.Stream DataStream {
			get {
				// The stream reference is passed through unchanged in both directions. No copy is
				// made and the stream is not disposed here.
				try { return obj.GetDataStream();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetDataStream(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Specifies the external data type.</summary>
  [Category("XAdESVerifier")]
  [Description("Specifies the external data type.")]
		[DefaultValue(XAdESVerifierDataTypes.cxdtXML)]
		[Browsable(true)]
		public XAdESVerifierDataTypes DataType {
			get {
				// Converts between the enum and the inner integer code with plain casts. An
				// integer with no matching enum member still comes back as that numeric value.
				try { return (XAdESVerifierDataTypes)obj.GetDataTypeCode();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetDataTypeCode((int)value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Specifies a detached data resource URI.</summary>
  [Category("XAdESVerifier")]
  [Description("Specifies a detached data resource URI.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string DataURI {
			get {
				// Backed by the inner DetachedResourceUri, which starts as "".
				try { return obj.GetDetachedResourceUri();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetDetachedResourceUri(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Specifies XML encoding.</summary>
  [Category("XAdESVerifier")]
  [Description("Specifies XML encoding.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Encoding {
			get {
				// Encoding is stored through the inner ElementPrefix accessors.
				try { return obj.GetElementPrefix();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetElementPrefix(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Reserved.</summary>
  [Category("XAdESVerifier")]
  [Description("Reserved.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool FIPSMode {
			get {
				// FIPSMode is stored through the inner Dirty flag, which the constructor sets to
				// false.
				try { return obj.GetDirty();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetDirty(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Makes the component tolerant to chain validation errors.</summary>
  [Category("XAdESVerifier")]
  [Description("Makes the component tolerant to chain validation errors.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool IgnoreChainValidationErrors {
			get {
				// Maps to the inner IgnoreValidationErrors flag, which starts as false.
				try { return obj.GetIgnoreValidationErrors();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetIgnoreValidationErrors(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Use this property to pass the input to component in byte array form.</summary>
  [Category("XAdESVerifier")]
  [Description("Use this property to pass the input to component in byte array form.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes {
			get {
				// Backed by the inner RawCertificate accessors. Like DataBytes, the setter clones
				// the array and the getter does not.
				try { return obj.GetRawCertificate();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetRawCertificate(value!=null ? (byte[])value.Clone() : null); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>A path to the signed XML file.</summary>
  [Category("XAdESVerifier")]
  [Description("A path to the signed XML file.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string InputFile {
			get {
				// InputFile is stored through the inner ServerAddress accessors, which start as
				// "".
				try { return obj.GetServerAddress();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetServerAddress(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>A stream containing the signed document.</summary>
  [Category("XAdESVerifier")]
  [Description("A stream containing the signed document.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public System.IO.Stream InputStream {
			get {
				// InputStream is stored through the inner CertificateStream accessors. The
				// reference is passed as-is.
				try { return obj.GetCertificateStream();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetCertificateStream(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Switches the component to offline mode.</summary>
  [Category("XAdESVerifier")]
  [Description("Switches the component to offline mode.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool OfflineMode {
			get {
				// OfflineMode is stored through the inner AllowIncompleteChain flag, which the
				// constructor sets to false.
				try { return obj.GetAllowIncompleteChain();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetAllowIncompleteChain(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Use this property to read the output the component object has produced.</summary>
  [Category("XAdESVerifier")]
  [Description("Use this property to read the output the component object has produced.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] OutputBytes {
			get {
				// Read-only. It returns the inner GetSigningData array without cloning it.
				try { return obj.GetSigningData();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>The file where the modified signed document will be saved.</summary>
  [Category("XAdESVerifier")]
  [Description("The file where the modified signed document will be saved.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string OutputFile {
			get {
				// OutputFile is stored through the inner ProxyHost accessors, which the
				// constructor sets to "".
				try { return obj.GetProxyHost();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetProxyHost(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>A stream where to save the modified signed document.</summary>
  [Category("XAdESVerifier")]
  [Description("A stream where to save the modified signed document.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(null)]
		public System.IO.Stream OutputStream {
			get {
				// OutputStream is read and written through the inner GetInputStream and
				// SetInputStream calls.
				try { return obj.GetInputStream();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetInputStream(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Specifies a pre-defined profile to apply when creating the signature.</summary>
  [Category("XAdESVerifier")]
  [Description("Specifies a pre-defined profile to apply when creating the signature.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Profile {
			get {
				// Profile is stored through the inner CertificateFilter accessors, which start as
				// "".
				try { return obj.GetCertificateFilter();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetCertificateFilter(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>Specifies the kind(s) of revocation check to perform for all chain certificates.</summary>
  [Category("XAdESVerifier")]
  [Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
		[DefaultValue(XAdESVerifierRevocationChecks.crcAuto)]
		[Browsable(true)]
		public XAdESVerifierRevocationChecks RevocationCheck {
			get {
				// Cast between the enum and the inner integer, which the constructor sets to 1.
				try { return (XAdESVerifierRevocationChecks)obj.GetRevocationCheckOption();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetRevocationCheckOption((int)value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		///<summary>The time point at which signature validity is to be established.</summary>
  [Category("XAdESVerifier")]
  [Description("The time point at which signature validity is to be established.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string ValidationMoment {
			get {
				// Passed through as a string, with no parsing or checking in this class. The
				// default is "".
				try { return obj.GetValidationTime();}
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
			set {
				try { obj.SetValidationTime(value); } 
				catch (SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
			}
		}

		public void AddKnownNamespace(string prefix, string URI) {
			// Every public method starts with this lazy license check. If the constructor did not
			// validate, it validates with the current rtk, which may still be null if no key was
			// supplied and RuntimeLicense was never read. After one success, later calls skip the
			// check.
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			try {obj.AddKnownNamespace(prefix, URI);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}
		public void Close(bool saveChanges) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Runs synchronously on the caller's thread. It does not look at asyncMethodName.
			try {obj.Close(saveChanges);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		/// <summary>
		/// Every *Async method follows this pattern. The license check and the single-operation
		/// guard run on the caller's thread, then the work runs in a Task.Factory.StartNew task.
		/// The finally block clears the guard and raises the Completed event, with an error code
		/// and description if the call failed. The error is rethrown as
		/// SecureBlackboxXAdESVerifierException only when no Completed handler is attached.
		/// </summary>
		public System.Threading.Tasks.Task CloseAsync(bool saveChanges) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// The check and the assignment below are two separate steps. This guard stops a second
			// Async call made after the first has already claimed the name.
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "CloseAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				try { obj.Close(saveChanges); }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					// The name is cleared before the Completed handler runs, so the handler can
					// start another Async call without hitting the guard.
					asyncMethodName = "";
					if (CloseCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						CloseCompleted(this, e);
					}
				}
				// With a handler attached, a failed call still gives a task that completes
				// normally. The failure is visible only through the handler's args.
				if (_ex != null && CloseCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
			});
		}
		public string Config(string configurationString) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// The "NodeID" string is answered locally from NodeIdentity and never reaches the
			// inner object. Any other string goes to HandleConfig.
			if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId(); 
			try {return obj.HandleConfig(configurationString);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Passes both strings unchanged and returns the inner result. Errors are wrapped as in
			// every other method.
			try {return obj.DoAction(actionID, actionParams);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}
		public string GetInnerXML(string XPath) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Runs the XPath query synchronously and returns the inner object's string.
			try {return obj.GetInnerXML(XPath);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		public System.Threading.Tasks.Task<System.String> GetInnerXMLAsync(string XPath) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GetInnerXMLAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				System.String _ret = null;
				// Returning from inside try still runs the finally block, so the guard is cleared
				// and GetInnerXMLCompleted fires on success too.
				try { _ret = obj.GetInnerXML(XPath); return _ret; }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (GetInnerXMLCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						GetInnerXMLCompleted(this, e);
					}
				}
				if (_ex != null && GetInnerXMLCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
				// This line is reached only after a caught SecureBlackboxErrorBase with a
				// GetInnerXMLCompleted handler attached, so such a failed call yields a null string
				// rather than a faulted task.
				return _ret;
			});
		}
		public string GetOuterXML(string XPath) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Synchronous counterpart of GetOuterXMLAsync. It returns the inner GetOuterXML result
			// as-is.
			try {return obj.GetOuterXML(XPath);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		public System.Threading.Tasks.Task<System.String> GetOuterXMLAsync(string XPath) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GetOuterXMLAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				System.String _ret = null;
				// Uses the same early return as GetInnerXMLAsync. A failed call with a
				// GetOuterXMLCompleted handler attached makes the task's result null.
				try { _ret = obj.GetOuterXML(XPath); return _ret; }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (GetOuterXMLCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						GetOuterXMLCompleted(this, e);
					}
				}
				if (_ex != null && GetOuterXMLCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
				return _ret;
			});
		}
		public void GetSignedData(string sigLabel, int refIndex) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Returns nothing here. Both arguments are passed unchanged to the inner
			// GetSignedData.
			try {obj.GetSignedData(sigLabel, refIndex);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		/// <summary>
		/// Follows the CloseAsync pattern, with GetSignedDataCompleted as its completion event.
		/// </summary>
		public System.Threading.Tasks.Task GetSignedDataAsync(string sigLabel, int refIndex) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GetSignedDataAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				try { obj.GetSignedData(sigLabel, refIndex); }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (GetSignedDataCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						GetSignedDataCompleted(this, e);
					}
				}
				if (_ex != null && GetSignedDataCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
			});
		}
		public string GetTextContent(string XPath) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Returns the inner GetTextContent result for the XPath.
			try {return obj.GetTextContent(XPath);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		public System.Threading.Tasks.Task<System.String> GetTextContentAsync(string XPath) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "GetTextContentAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				System.String _ret = null;
				// On failure with a GetTextContentCompleted handler attached, the task yields
				// null, as in the other string-returning Async methods.
				try { _ret = obj.GetTextContent(XPath); return _ret; }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (GetTextContentCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						GetTextContentCompleted(this, e);
					}
				}
				if (_ex != null && GetTextContentCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
				return _ret;
			});
		}
		public void Open() {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// The inner Open reads whatever input properties were set beforehand. This wrapper
			// checks none of them.
			try {obj.Open();}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		/// <summary>
		/// Follows the CloseAsync pattern, with OpenCompleted as its completion event.
		/// </summary>
		public System.Threading.Tasks.Task OpenAsync() {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "OpenAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				try { obj.Open(); }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (OpenCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						OpenCompleted(this, e);
					}
				}
				if (_ex != null && OpenCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
			});
		}
		public void Reset() {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Reset has no Async variant and does not consult asyncMethodName.
			try {obj.Reset();}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}
		public void Revalidate(string sigLabel, bool detached) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Passes the signature label and the detached flag straight to the inner Revalidate.
			try {obj.Revalidate(sigLabel, detached);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		/// <summary>
		/// Follows the CloseAsync pattern, with RevalidateCompleted as its completion event.
		/// </summary>
		public System.Threading.Tasks.Task RevalidateAsync(string sigLabel, bool detached) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "RevalidateAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				try { obj.Revalidate(sigLabel, detached); }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (RevalidateCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						RevalidateCompleted(this, e);
					}
				}
				if (_ex != null && RevalidateCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
			});
		}
		public void SelectInfo(string entityLabel, int infoType, bool clearSelection) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// SelectInfo forwards to the inner RunSelectInfo with the same three arguments.
			try {obj.RunSelectInfo(entityLabel, infoType, clearSelection);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		/// <summary>
		/// Follows the CloseAsync pattern, with SelectInfoCompleted as its completion event.
		/// </summary>
		public System.Threading.Tasks.Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SelectInfoAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				try { obj.RunSelectInfo(entityLabel, infoType, clearSelection); }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (SelectInfoCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						SelectInfoCompleted(this, e);
					}
				}
				if (_ex != null && SelectInfoCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
			});
		}
		public void SetInnerXML(string XPath, string value) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Forwards the XPath and the replacement markup unchanged.
			try {obj.SetInnerXML(XPath, value);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		/// <summary>
		/// Follows the CloseAsync pattern, with SetInnerXMLCompleted as its completion event.
		/// </summary>
		public System.Threading.Tasks.Task SetInnerXMLAsync(string XPath, string value) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SetInnerXMLAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				try { obj.SetInnerXML(XPath, value); }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (SetInnerXMLCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						SetInnerXMLCompleted(this, e);
					}
				}
				if (_ex != null && SetInnerXMLCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
			});
		}
		public void SetTextContent(string XPath, string value) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Forwards the XPath and the text unchanged to the inner SetTextContent.
			try {obj.SetTextContent(XPath, value);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		/// <summary>
		/// Follows the CloseAsync pattern, with SetTextContentCompleted as its completion event.
		/// </summary>
		public System.Threading.Tasks.Task SetTextContentAsync(string XPath, string value) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "SetTextContentAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				try { obj.SetTextContent(XPath, value); }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (SetTextContentCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						SetTextContentCompleted(this, e);
					}
				}
				if (_ex != null && SetTextContentCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
			});
		}
		public void Unsign(string sigLabel) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Passes the signature label to the inner Unsign.
			try {obj.Unsign(sigLabel);}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		/// <summary>
		/// Follows the CloseAsync pattern, with UnsignCompleted as its completion event.
		/// </summary>
		public System.Threading.Tasks.Task UnsignAsync(string sigLabel) {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "UnsignAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				try { obj.Unsign(sigLabel); }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (UnsignCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						UnsignCompleted(this, e);
					}
				}
				if (_ex != null && UnsignCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
			});
		}
		public void Verify() {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// The inner Verify call runs synchronously. Signature, chain and timestamp callbacks
			// it triggers reach the handlers through the Fire methods on this same thread.
			try {obj.Verify();}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		/// <summary>
		/// Unlike Verify, the inner call runs on a worker thread here, so any Fire-method handlers
		/// it triggers also run on that thread.
		/// </summary>
		public System.Threading.Tasks.Task VerifyAsync() {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "VerifyAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				try { obj.Verify(); }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (VerifyCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						VerifyCompleted(this, e);
					}
				}
				if (_ex != null && VerifyCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
			});
		}
		public void VerifyDetached() {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			// Forwards to the inner VerifyDetached without checking the Data* properties first.
			try {obj.VerifyDetached();}
			catch(SecureBlackboxErrorBase _ex) { throw new SecureBlackboxXAdESVerifierException(_ex); }
		}

		/// <summary>
		/// This is the last Async method. It follows the CloseAsync pattern, with
		/// VerifyDetachedCompleted as its completion event.
		/// </summary>
		public System.Threading.Tasks.Task VerifyDetachedAsync() {
			if (!rtk_pass) { RuntimeKeyStore.ValidateLicense(784,typeof(XAdESVerifier),rtk); rtk_pass = true; }
			if (!String.IsNullOrEmpty(asyncMethodName)) throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			asyncMethodName = "VerifyDetachedAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() =>  {
				SecureBlackboxErrorBase _ex = null;
				try { obj.VerifyDetached(); }
				catch(SecureBlackboxErrorBase _xex) { _ex = _xex; }
				finally {
					asyncMethodName = "";
					if (VerifyDetachedCompleted != null) {
						XAdESVerifierAsyncCompletedEventArgs e = new XAdESVerifierAsyncCompletedEventArgs();
						if (_ex != null) { e._ErrorCode = _ex.GetErrorCode(); e._Description = _ex.GetDescription(); }
						VerifyDetachedCompleted(this, e);
					}
				}
				if (_ex != null && VerifyDetachedCompleted == null) throw new SecureBlackboxXAdESVerifierException(_ex);
			});
		}

		private static readonly Object licenseManagerLock = new Object();
		/// <summary>
		/// Each handler type takes the sender (this component) and an args class specific to its
		/// event. All thirteen *Completed delegates share XAdESVerifierAsyncCompletedEventArgs,
		/// which carries only an error code and description.
		/// </summary>
		public delegate void OnChainElementDownloadHandler(object sender, XAdESVerifierChainElementDownloadEventArgs e);
		public delegate void OnChainElementNeededHandler(object sender, XAdESVerifierChainElementNeededEventArgs e);
		public delegate void OnChainElementStoreHandler(object sender, XAdESVerifierChainElementStoreEventArgs e);
		public delegate void OnChainValidatedHandler(object sender, XAdESVerifierChainValidatedEventArgs e);
		public delegate void OnChainValidationProgressHandler(object sender, XAdESVerifierChainValidationProgressEventArgs e);
		public delegate void OnCloseCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnDocumentLoadedHandler(object sender, XAdESVerifierDocumentLoadedEventArgs e);
		public delegate void OnErrorHandler(object sender, XAdESVerifierErrorEventArgs e);
		public delegate void OnGetInnerXMLCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnGetOuterXMLCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnGetSignedDataCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnGetTextContentCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnNotificationHandler(object sender, XAdESVerifierNotificationEventArgs e);
		public delegate void OnOpenCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnReferenceValidatedHandler(object sender, XAdESVerifierReferenceValidatedEventArgs e);
		public delegate void OnResolveReferenceHandler(object sender, XAdESVerifierResolveReferenceEventArgs e);
		public delegate void OnRevalidateCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnSelectInfoCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnSetInnerXMLCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnSetTextContentCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnSignatureFoundHandler(object sender, XAdESVerifierSignatureFoundEventArgs e);
		public delegate void OnSignatureValidatedHandler(object sender, XAdESVerifierSignatureValidatedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, XAdESVerifierSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertNeededHandler(object sender, XAdESVerifierTLSCertNeededEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, XAdESVerifierTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, XAdESVerifierTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, XAdESVerifierTLSHandshakeEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, XAdESVerifierTLSShutdownEventArgs e);
		public delegate void OnTimestampFoundHandler(object sender, XAdESVerifierTimestampFoundEventArgs e);
		public delegate void OnTimestampValidatedHandler(object sender, XAdESVerifierTimestampValidatedEventArgs e);
		public delegate void OnUnsignCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnVerifyCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);
		public delegate void OnVerifyDetachedCompletedHandler(object sender, XAdESVerifierAsyncCompletedEventArgs e);

		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}

		private static object GetHttpContext() {
			try { return httpCtx ?? GetHttpContextBase(); }
			catch { return null; }
		}
	}
}
