using System;
using System.Collections.Generic;
using System.ComponentModel;
using Core;

#pragma warning disable

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Thin wrapper that forwards each property and method to a Core.PdfVerifier. It also receives
	/// that object's callbacks through the Fire methods and raises them as public events.
	/// </summary>
	public class PDFVerifier : IDisposable, Core.ComponentHost, Core.IDocumentEncryptionEvents, Core.ISignatureValidationEvents2, Core.ISupercoreEvents {
		private static readonly object licenseManagerLock = new object();
		private Core.PdfVerifier obj;
		private object syncObj;
		private string rtk;
		private bool rtk_pass;
		private System.ComponentModel.License lob;
		private static object httpCtx = null;
		private static object GetHttpContextBase() { return null; }
		/// <summary>
		/// Any failure while looking up the context gives null instead of an exception.
		/// </summary>
		private static object GetHttpContext() { try { return httpCtx != null ? httpCtx : GetHttpContextBase(); } catch { return null; } }

		public PDFVerifier() : this(null, null) { }
		public PDFVerifier(string rtk) : this(null, rtk) { }
		public PDFVerifier(System.ComponentModel.IContainer container) : this(container, null) { }

		private string asyncMethodName = "";

		/// <summary>
		/// Registers with the designer container first, then builds the core object and gives each
		/// setting an explicit starting value, so a fresh instance never depends on the core
		/// object's own defaults.
		/// </summary>
		public PDFVerifier(System.ComponentModel.IContainer container, string rtk) { if (container != null) container.Add(new ContainerHandle(this)); Neo.NeoOuterLayerEndpoint.ConnectToSupercore(); try {
				syncObj = new object();
				this.obj = new Core.PdfVerifier(this, this.syncObj);
this.obj.SetIsClosing(true);
				this.obj.SetTrustedListCheck(false);
				this.obj.SetDirty(false);
				this.obj.SetIgnoreValidationErrors(false);
				this.obj.SetServerAddress("");
				this.obj.SetAllowIncompleteChain(false);
				this.obj.SetProxyHost("");
				this.obj.SetPassword("");
				this.obj.SetCertificateFilter("");
				this.obj.SetRevocationCheckOption(1);
				this.obj.SetValidationTime("");
		}catch (SecureBlackboxErrorBase e) {}
			// When the feature check passes, the runtime key is never checked and the instance
			// counts as licensed from the start.
			if (Core.FeatureFlags.IsSupported()) { rtk_pass = true; return; }
			// A key passed to the constructor is checked once here and marks the instance as
			// licensed, so later method calls skip the check.
			if (rtk != null) { this.rtk = rtk; RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; Neo.NeoOuterLayerEndpoint.SetRtk(rtk); return; }
		}

		/// <summary>
		/// lob is set to null after disposal so a second call skips it. The core object is disposed
		/// again on each call.
		/// </summary>
		private void MyDispose() { if (lob != null) { lob.Dispose(); lob = null; } if (obj != null) obj.Dispose(); }

		[ DefaultValue("")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Category("PDFVerifier")]
		[ Description("Runtime license key (derived automatically from the development license).")]
		[ Browsable(false)]
		public string RuntimeLicense { get { if (rtk != null && rtk.Length > 0) return rtk; try { int err = 0; rtk = RuntimeKeyStore.GetRuntimeKey(792, typeof(PDFVerifier), ref err); } catch (Exception ex) { } if (!String.IsNullOrEmpty(rtk)) Neo.NeoOuterLayerEndpoint.SetRtk(rtk); if (rtk != null) return rtk; else return ""; } set { if (value == "-") { this.rtk = null; Neo.NeoOuterLayerEndpoint.SetRtk(""); } else if (value != null && value.Length > 0) { this.rtk = value; Neo.NeoOuterLayerEndpoint.SetRtk(rtk); } } }


		/// <summary>
		/// Only an explicit Dispose frees the license object and the core object. The false path
		/// does nothing because both are managed objects.
		/// </summary>
		protected virtual void Dispose(bool disposing) { if (disposing) MyDispose(); }

		/// <exclude/>
		public void Dispose() { Dispose(true); System.GC.SuppressFinalize(this); }

		[ Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		[ Description("Fires when there is a need to download a chain element from an online source.")]
		public event OnChainElementDownloadHandler OnChainElementDownload;

		[ Description("Fires when an element required to validate the chain was not located.")]
		public event OnChainElementNeededHandler OnChainElementNeeded;

		[ Description("Reports the completion of a certificate chain validation.")]
		public event OnChainValidatedHandler OnChainValidated;

		[ Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
		public event OnChainValidationProgressHandler OnChainValidationProgress;

		[ Description("This event is fired when the document has been loaded into memory.")]
		public event OnDocumentLoadedHandler OnDocumentLoaded;

		[ Description("Notifies the application that the document is encrypted and provides recipient certificate details if asymmetric encryption was used to encrypt the document.")]
		public event OnEncryptedHandler OnEncrypted;

		[ Description("Information about errors during signing/validation.")]
		public event OnErrorHandler OnError;

		[ Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		[ Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;

		[ Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;

		[ Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound;

		[ Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated;

		[ Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;

		[ Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		[ Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;

		[ Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;

		[ Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;


		public event OnCloseCompletedHandler CloseCompleted;

		public event OnGetAttachedBytesCompletedHandler GetAttachedBytesCompleted;

		public event OnGetAttachedFileCompletedHandler GetAttachedFileCompleted;

		public event OnGetAttachedStreamCompletedHandler GetAttachedStreamCompleted;

		public event OnGetSignedVersionCompletedHandler GetSignedVersionCompleted;

		public event OnOpenCompletedHandler OpenCompleted;

		public event OnRevalidateCompletedHandler RevalidateCompleted;

		public event OnSelectInfoCompletedHandler SelectInfoCompleted;

		public event OnUnsignCompletedHandler UnsignCompleted;

		public event OnVerifyCompletedHandler VerifyCompleted;

		/// <summary>
		///  Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		/// <remarks>
		///  This object, which is available as a read / write property, is particularly useful
		///  when using this component in multi - threaded environments.
		///  Typically, an object's SyncRoot is used by various thread - safe objects instances
		///  to provide synchronized access to their members.
		///  In a multi-threaded application, if multiple threads can access this component,
		///  the application can use the SyncRoot property to synchronize operations
		///  on the object for thread-safe access
		/// </remarks>
		[ Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[ Browsable(false)]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { get { return this.obj.GetContext(); } set { this.obj.SetContext(value); } }

		#region Records

		#region EventsFiring

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// The args are built only when a handler is attached. With none attached, the call
			// returns without reaching the core object.
			if (OnSupercoreIntercept != null) {
				PDFVerifierSupercoreInterceptEventArgs e = new PDFVerifierSupercoreInterceptEventArgs();
				// The sbbObj is handed to the handler as given. The handler receives the core
				// object itself and can act on it directly.
				e.@Charset = this.obj.GetName(); e._opId = opId; e._id = id; e._obj = sbbObj;
				// A handler exception is never rethrown to the caller. It is wrapped with code -1,
				// reported through OnError when one is attached, and then stored on the core
				// object with SetError.
				try { OnSupercoreIntercept(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the SupercoreIntercept event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);}
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
			if (OnChainElementDownload != null) {
				PDFVerifierChainElementDownloadEventArgs e = new PDFVerifierChainElementDownloadEventArgs();
				e.@Charset = this.obj.GetName(); e._Kind = kind; e._CertRDN = certRDN; e._CACertRDN = CACertRDN; e._Location = location; e._Action = action[0];
				// The single-element array is an in/out slot. The handler's choice is copied back
				// after the handler returns, and also after it throws, so the core always sees the
				// value last held by the event args.
				try { OnChainElementDownload(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the ChainElementDownload event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} action[0] = e._Action;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
			if (OnChainElementNeeded != null) {
				PDFVerifierChainElementNeededEventArgs e = new PDFVerifierChainElementNeededEventArgs();
				e.@Charset = this.obj.GetName(); e._Kind = kind; e._CertRDN = certRDN; e._CACertRDN = CACertRDN;
				try { OnChainElementNeeded(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the ChainElementNeeded event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);}
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel) {
			if (OnChainValidated != null) {
				PDFVerifierChainValidatedEventArgs e = new PDFVerifierChainValidatedEventArgs();
				e.@Charset = this.obj.GetName(); e._Index = index; e._EntityLabel = entityLabel; e._SubjectRDN = subjectRDN; e._ValidationResult = validationResult; e._ValidationDetails = validationDetails; e._Cancel = cancel[0];
				// Setting Cancel in the handler is written back through cancel[0], which lets the
				// handler stop the validation at this point.
				try { OnChainValidated(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the ChainValidated event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} cancel[0] = e._Cancel;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
			if (OnChainValidationProgress != null) {
				PDFVerifierChainValidationProgressEventArgs e = new PDFVerifierChainValidationProgressEventArgs();
				e.@Charset = this.obj.GetName(); e._EventKind = eventKind; e._CertRDN = certRDN; e._CACertRDN = CACertRDN; e._Action = action[0];
				// Action is written back, so the handler can change how this validation step goes
				// on.
				try { OnChainValidationProgress(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the ChainValidationProgress event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} action[0] = e._Action;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentLoaded(bool[] cancel) {
			if (OnDocumentLoaded != null) {
				PDFVerifierDocumentLoadedEventArgs e = new PDFVerifierDocumentLoadedEventArgs();
				e.@Charset = this.obj.GetName(); e._Cancel = cancel[0];
				try { OnDocumentLoaded(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the DocumentLoaded event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} cancel[0] = e._Cancel;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEncrypted(bool certUsed, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool needCredential, bool[] skipThis) {
			if (OnEncrypted != null) {
				PDFVerifierEncryptedEventArgs e = new PDFVerifierEncryptedEventArgs();
				e.@Charset = this.obj.GetName(); e._CertUsed = certUsed; e._IssuerRDN = issuerRDN; e._SerialNumber = serialNumber; e._SubjectKeyID = subjectKeyID; e._NeedCredential = needCredential; e._SkipThis = skipThis[0];
				// SkipThis is written back, so the handler can tell the core to skip this
				// encryption entry.
				try { OnEncrypted(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the Encrypted event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} skipThis[0] = e._SkipThis;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				PDFVerifierErrorEventArgs e = new PDFVerifierErrorEventArgs();
				e.@Charset = this.obj.GetName(); e._ErrorCode = errorCode; e._Description = description;
				// Unlike the other Fire methods, a failing Error handler is not passed back to
				// OnError. Doing so would re-enter the same failing handler.
				try { OnError(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the Error event handler: " + exc.Message);this.obj.SetError((SecureBlackboxErrorBase)ex);}
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				PDFVerifierNotificationEventArgs e = new PDFVerifierNotificationEventArgs();
				e.@Charset = this.obj.GetName(); e._EventID = eventID; e._EventParam = eventParam;
				try { OnNotification(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the Notification event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);}
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
			if (OnSignatureFound != null) {
				PDFVerifierSignatureFoundEventArgs e = new PDFVerifierSignatureFoundEventArgs();
				e.@Charset = this.obj.GetName(); e._Index = index; e._EntityLabel = entityLabel; e._IssuerRDN = issuerRDN; e._SerialNumber = serialNumber; e._SubjectKeyID = subjectKeyID; e._CertFound = certFound; e._ValidateSignature = validateSignature[0]; e._ValidateChain = validateChain[0];
				// Both flags are written back, so the handler can switch off signature checking
				// and chain checking separately for this signature.
				try { OnSignatureFound(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the SignatureFound event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} validateSignature[0] = e._ValidateSignature; validateChain[0] = e._ValidateChain;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel) {
			if (OnSignatureValidated != null) {
				PDFVerifierSignatureValidatedEventArgs e = new PDFVerifierSignatureValidatedEventArgs();
				e.@Charset = this.obj.GetName(); e._Index = index; e._EntityLabel = entityLabel; e._IssuerRDN = issuerRDN; e._SerialNumber = serialNumber; e._SubjectKeyID = subjectKeyID; e._ValidationResult = validationResult; e._Cancel = cancel[0];
				try { OnSignatureValidated(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the SignatureValidated event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} cancel[0] = e._Cancel;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
			if (OnTimestampFound != null) {
				PDFVerifierTimestampFoundEventArgs e = new PDFVerifierTimestampFoundEventArgs();
				e.@Charset = this.obj.GetName(); e._Index = index; e._EntityLabel = entityLabel; e._IssuerRDN = issuerRDN; e._SerialNumber = serialNumber; e._SubjectKeyID = subjectKeyID; e._CertFound = certFound; e._ValidateTimestamp = validateTimestamp[0]; e._ValidateChain = validateChain[0];
				// Both flags are written back, so the handler can switch off timestamp checking
				// and chain checking separately for this timestamp.
				try { OnTimestampFound(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the TimestampFound event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} validateTimestamp[0] = e._ValidateTimestamp; validateChain[0] = e._ValidateChain;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel) {
			if (OnTimestampValidated != null) {
				PDFVerifierTimestampValidatedEventArgs e = new PDFVerifierTimestampValidatedEventArgs();
				e.@Charset = this.obj.GetName(); e._Index = index; e._EntityLabel = entityLabel; e._IssuerRDN = issuerRDN; e._SerialNumber = serialNumber; e._SubjectKeyID = subjectKeyID; e._Time = time; e._ValidationResult = validationResult; e._ChainValidationResult = chainValidationResult; e._ChainValidationDetails = chainValidationDetails; e._Cancel = cancel[0];
				try { OnTimestampValidated(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the TimestampValidated event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} cancel[0] = e._Cancel;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded != null) {
				PDFVerifierTLSCertNeededEventArgs e = new PDFVerifierTLSCertNeededEventArgs();
				e.@Charset = this.obj.GetName(); e._Host = host; e._CANames = CANames;
				try { OnTLSCertNeeded(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the TLSCertNeeded event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);}
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null) {
				PDFVerifierTLSCertValidateEventArgs e = new PDFVerifierTLSCertValidateEventArgs();
				e.@Charset = this.obj.GetName(); e._ServerHost = serverHost; e._ServerIP = serverIP; e._Accept = accept[0];
				// Accept is written back and decides whether the server certificate is taken.
				try { OnTLSCertValidate(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the TLSCertValidate event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} accept[0] = e._Accept;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished != null) {
				PDFVerifierTLSEstablishedEventArgs e = new PDFVerifierTLSEstablishedEventArgs();
				e.@Charset = this.obj.GetName(); e._Host = host; e._Version = version; e._Ciphersuite = ciphersuite; e._ConnectionId = connectionId; e._Abort = abort[0];
				// Abort is written back, so the handler can drop the connection after the
				// handshake.
				try { OnTLSEstablished(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the TLSEstablished event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} abort[0] = e._Abort;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake != null) {
				PDFVerifierTLSHandshakeEventArgs e = new PDFVerifierTLSHandshakeEventArgs();
				e.@Charset = this.obj.GetName(); e._Host = host; e._Abort = abort[0];
				// Abort is written back, so the handler can stop the handshake before it starts.
				try { OnTLSHandshake(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the TLSHandshake event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);} abort[0] = e._Abort;
			}
		}

		/// <exclude/>
		[ EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown != null) {
				PDFVerifierTLSShutdownEventArgs e = new PDFVerifierTLSShutdownEventArgs();
				e.@Charset = this.obj.GetName(); e._Host = host;
				try { OnTLSShutdown(this, e);}catch (Exception exc) { SecureBlackboxErrorBase ex = new SecureBlackboxErrorBase(exc, -1,"An unhandled error occurred in the TLSShutdown event handler: " + exc.Message);if (OnError != null) { PDFVerifierErrorEventArgs err = new PDFVerifierErrorEventArgs(); err._ErrorCode = ex.GetErrorCode(); err._Description = ex.GetDescription(); OnError(this, err); }this.obj.SetError((SecureBlackboxErrorBase)ex);}
			}
		}

		#endregion


		/// <summary>
		/// Provides details of all attached files found in the PDF document.
		/// </summary>
		/// <remarks>
		/// This collection contains information on files that are attached (embedded) in this document (basically, the document is used as a container for the attached files).
		/// <para>
		/// To obtain the full content of an attached file, use the <b>GetAttachedFile</b> or <b>GetAttachedBytes</b> methods.
		/// </para>
		/// </remarks>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ Category("PDFVerifier")]
		[ Description("Provides details of all attached files found in the PDF document.")]
		[ Browsable(false)]
		public MailAttachmentList AttachedFiles{
			// Core exceptions are rethrown as the public SecureBlackboxException type, so callers
			// never see the core error type. A null core list gives null instead of an empty
			// wrapper.
			get { try { MailAttachmentRecordList retVal = this.obj.GetAttachments(); return retVal == null ? null : new MailAttachmentList(retVal, true, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
		}

		/// <summary>
		/// The certificates that must be rejected as trust anchors.
		/// </summary>
		/// <remarks>
		/// If a certificate from the chain matches one of the <b>BlockedCertificates</b>, chain validation will fail.<br/>
		/// </remarks>
		[ Category("PDFVerifier")]
		[ Description("The certificates that must be rejected as trust anchors.")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Browsable(false)]
		public CertificateList BlockedCertificates {
			get { try { CertificateList2 retVal = this.obj.GetBlockedCertificates(); return retVal == null ? null : new CertificateList(retVal, false, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
			// A null value is passed on as null. Any other value must be a list that wraps a core
			// list, because the cast unwraps it.
			set { try { this.obj.SetBlockedCertificates(value == null ? null : (CertificateList2)value.@GetUnderlyingObject()); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// A collection of certificates included in the electronic signature.
		/// </summary>
		/// <remarks>
		/// If the signed document does not include certificates it is possible that this collection contains nothing at all.<br/>
		/// </remarks>
		[ Category("PDFVerifier")]
		[ Browsable(false)]
		[ Description("A collection of certificates included in the electronic signature.")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList Certificates{
			get { try { CertificateList2 retVal = this.obj.GetCertificateSet(); return retVal == null ? null : new CertificateList(retVal, true, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
		}

		/// <summary>
		/// A collection of certificate revocation lists embedded into the signature by the signer.
		/// </summary>
		[ Category("PDFVerifier")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
		[ Browsable(false)]
		public CRLList CRLs{
			get { try { CrlList retVal = this.obj.GetCrlSet(); return retVal == null ? null : new CRLList(retVal, true, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
		}

		/// <summary>
		/// A decryption certificate.
		/// </summary>
		/// <remarks>
		/// Use this property to designate the certificate (and, implicitly, the private key) to use in decrypting the PDF document.<br/>
		/// </remarks>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ Category("PDFVerifier")]
		[ Browsable(false)]
		[ Description("A decryption certificate.")]
		public Certificate DecryptionCertificate{
			get { try { CertificateEntry retVal = this.obj.GetDecryptionCertificate(); return retVal == null ? null : new Certificate(retVal); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			// Null clears the decryption certificate. Otherwise the core object receives the
			// unwrapped entry.
			set { try { this.obj.SetDecryptionCertificate((value == null ? null : value.Unwrap())); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}
		[ EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDecryptionCertificate() { return this.DecryptionCertificate != null; }

		/// <summary>
		/// Contains information about the document properties.
		/// </summary>
		/// <remarks>
		/// Use the attributes from this record to learn more about the document properties, like encryption.
		/// </remarks>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ Category("PDFVerifier")]
		[ Browsable(false)]
		[ ReadOnly(true)]
		[ Description("Contains information about the document properties.")]
		public PDFDocumentInfo DocumentInfo{
			get { try { PdfEncryptionInfo retVal = this.obj.GetEncryptionState(); return retVal == null ? null : new PDFDocumentInfo(retVal); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
		}
		[ EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeDocumentInfo() { return false; }

		/// <summary>
		/// Additional certificates for chain validation.
		/// </summary>
		/// <remarks>
		/// Add all certificates that should be used in certificate chain validation to this collection.<br/>
		/// </remarks>
		[ Category("PDFVerifier")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Description("Additional certificates for chain validation.")]
		[ Browsable(false)]
		public CertificateList KnownCertificates {
			get { try { CertificateList2 retVal = this.obj.GetKnownCertificates(); return retVal == null ? null : new CertificateList(retVal, false, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetKnownCertificates(value == null ? null : (CertificateList2)value.@GetUnderlyingObject()); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// Additional CRLs for chain validation.
		/// </summary>
		/// <remarks>
		/// Add additional CRLs that must be used in certificate chain validation to this collection.<br/>
		/// </remarks>
		[ Browsable(false)]
		[ Category("PDFVerifier")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Description("Additional CRLs for chain validation.")]
		public CRLList KnownCRLs {
			get { try { CrlList retVal = this.obj.GetKnownCrls(); return retVal == null ? null : new CRLList(retVal, false, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetKnownCrls(value == null ? null : (CrlList)value.@GetUnderlyingObject()); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// Additional OCSP responses for chain validation.
		/// </summary>
		/// <remarks>
		/// Add additional OCSP responses that must be used in certificate chain validation to this collection.<br/>
		/// </remarks>
		[ Browsable(false)]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Category("PDFVerifier")]
		[ Description("Additional OCSP responses for chain validation.")]
		public OCSPResponseList KnownOCSPs {
			get { try { OcspResponseList retVal = this.obj.GetKnownOcsps(); return retVal == null ? null : new OCSPResponseList(retVal, false, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetKnownOcsps(value == null ? null : (OcspResponseList)value.@GetUnderlyingObject()); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// A collection of OCSP responses embedded into the signature.
		/// </summary>
		/// <remarks>
		/// This collection stores all OCSP responses that have been found embedded into the signature.<br/>
		/// </remarks>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ Category("PDFVerifier")]
		[ Browsable(false)]
		[ Description("A collection of OCSP responses embedded into the signature.")]
		public OCSPResponseList OCSPs{
			get { try { OcspResponseList retVal = this.obj.GetOcspSet(); return retVal == null ? null : new OCSPResponseList(retVal, true, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
		}

		/// <summary>
		/// A list of pages contained in the document.
		/// </summary>
		/// <remarks>
		/// This collection contains individual pages from the document.<br/>
		/// <br/>
		/// This collection becomes populated when the document is opened.<br/>
		/// </remarks>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ Category("PDFVerifier")]
		[ Description("A list of pages contained in the document.")]
		[ Browsable(false)]
		public PDFPageList Pages{
			get { try { PageCollection retVal = this.obj.GetPageInfos(); return retVal == null ? null : new PDFPageList(retVal, true, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
		}

		/// <summary>
		/// The proxy server settings.
		/// </summary>
		/// <remarks>Use this property to define proxy server settings. Settings include proxy authentication details.</remarks>
		[ Browsable(true)]
		[ ReadOnly(true)]
		[ Category("PDFVerifier")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Description("The proxy server settings.")]
		public ProxySettings Proxy {
			get { try { ProxyOptions retVal = this.obj.GetSessionSettings(); return retVal == null ? null : new ProxySettings(retVal); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
		}
		[ EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return false; }

		/// <summary>
		/// Provides details of all signatures found in the PDF document.
		/// </summary>
		/// <remarks>
		/// This collection provides details of all electronic signatures found in the document, if any.<br/>
		/// <br/>
		/// Use the <b>Revalidate</b> method to re-validate individual signatures.<br/>
		/// A number of events may fire when a document is validated. After the validation has completed, this collection is populated with <b>PDFSignature</b> records.<br/>
		/// </remarks>
		[ Category("PDFVerifier")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ Browsable(false)]
		[ Description("Provides details of all signatures found in the PDF document.")]
		public PDFSignatureList Signatures{
			get { try { SignatureCollection2 retVal = this.obj.GetSignatures(); return retVal == null ? null : new PDFSignatureList(retVal, true, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
		}

		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		/// <remarks>
		/// This property is a container object for controlling TCP/IP network-level timeout settings as well as managing extended socket policy.
		/// </remarks>
		[ Browsable(true)]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Category("PDFVerifier")]
		[ ReadOnly(true)]
		[ Description("Manages network connection settings.")]
		public SocketSettings SocketSettings {
			get { try { SocketSettingsStore retVal = this.obj.GetTlsSettings(); return retVal == null ? null : new SocketSettings(retVal); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
		}
		[ EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }

		/// <summary>
		/// Contains a collection of timestamps for the processed document.
		/// </summary>
		/// <remarks>
		/// This collection contains <b>TimestampInfo</b> records for every timestamp that has been validated.<br/>
		/// </remarks>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ Category("PDFVerifier")]
		[ Browsable(false)]
		[ Description("Contains a collection of timestamps for the processed document.")]
		public TimestampInfoList Timestamps{
			get { try { TimestampInfoCollection retVal = this.obj.GetActiveTimestamps(); return retVal == null ? null : new TimestampInfoList(retVal, true, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
		}

		/// <summary>
		/// The TLS client certificate chain.
		/// </summary>
		/// <remarks>
		/// Use this property to provide the TLS client certificate chain. The chain should start with the client certificate itself and end with the CA certificate.</remarks>
		[ Category("PDFVerifier")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Description("The TLS client certificate chain.")]
		[ Browsable(false)]
		public CertificateList TLSClientChain {
			get { try { CertificateList2 retVal = this.obj.GetTlsClientChain(); return retVal == null ? null : new CertificateList(retVal, false, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetTlsClientChain(value == null ? null : (CertificateList2)value.@GetUnderlyingObject()); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// The TLS server's certificate chain.
		/// </summary>
		/// <remarks>
		/// Use this property to inspect the full certificate chain of the remote server after a successful TLS handshake.</remarks>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ Category("PDFVerifier")]
		[ Description("The TLS server's certificate chain.")]
		[ Browsable(false)]
		public CertificateList TLSServerChain{
			get { try { CertificateList2 retVal = this.obj.GetValidationCertificates(); return retVal == null ? null : new CertificateList(retVal, true, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
		}

		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		/// <remarks>
		/// This property is a container for protocol-level TLS and SSL settings that define which protocol versions will be negotiated, and which certificate will be used for authentication.
		/// </remarks>
		[ Category("PDFVerifier")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Description("Manages TLS layer settings.")]
		[ ReadOnly(true)]
		[ Browsable(true)]
		public TLSSettings TLSSettings {
			get { try { TlsSettingsData retVal = this.obj.GetValidatorSettings(); return retVal == null ? null : new TLSSettings(retVal); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
		}
		[ EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }

		/// <summary>
		/// A list of trusted certificates for chain validation.
		/// </summary>
		/// <remarks>
		/// This list defines all certificates that are directly trusted in chain validation.<br/>
		/// </remarks>
		[ Category("PDFVerifier")]
		[ Browsable(false)]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ Description("A list of trusted certificates for chain validation.")]
		public CertificateList TrustedCertificates {
			get { try { CertificateList2 retVal = this.obj.GetTrustedCertificates(); return retVal == null ? null : new CertificateList(retVal, false, 0); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetTrustedCertificates(value == null ? null : (CertificateList2)value.@GetUnderlyingObject()); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// The cumulative validity of all signatures.
		/// </summary>
		/// <remarks>
		/// The value of this property reflects the overall signature validity in the document.<br/>
		/// <br/>
		/// For the overall document validity to be considered valid, all signatures must be valid.</remarks>
		[ DefaultValue(false)]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ Description("The cumulative validity of all signatures.")]
		[ Category("PDFVerifier")]
		[ ReadOnly(true)]
		[ Browsable(false)]
		public bool AllSignaturesValid{
			get { try { return this.obj.GetClientAuthRequested(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
		}

		/// <summary>
		/// Specifies whether PDFVerifier should validate any present signatures when the document is opened.
		/// </summary>
		/// <remarks>
		/// If this property is true (default), the <b>Verify</b> method will be called automatically when the document is opened.<br/>
		/// </remarks>
		[ Browsable(true)]
		[ DefaultValue(true)]
		[ Category("PDFVerifier")]
		[ Description("Specifies whether PDFVerifier should validate any present signatures when the document is opened.")]
		public bool AutoValidateSignatures {
			get { try { return this.obj.GetIsClosing(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetIsClosing(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// Specifies whether the component should attempt to validate chain trust via a known Trusted List.
		/// </summary>
		[ Browsable(true)]
		[ DefaultValue(false)]
		[ Category("PDFVerifier")]
		[ Description("Specifies whether the component should attempt to validate chain trust via a known Trusted List.")]
		public bool CheckTrustedLists {
			get { try { return this.obj.GetTrustedListCheck(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetTrustedListCheck(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// Reserved.
		/// </summary>
		[ Browsable(true)]
		[ DefaultValue(false)]
		[ Category("PDFVerifier")]
		[ Description("Reserved.")]
		public bool FIPSMode {
			get { try { return this.obj.GetDirty(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetDirty(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// Makes the component tolerant to chain validation errors.
		/// </summary>
		/// <remarks>
		/// If this property is <b>False</b>, the component will treat all chains with validation errors as invalid.<br/>
		/// </remarks>
		[ Browsable(true)]
		[ Category("PDFVerifier")]
		[ DefaultValue(false)]
		[ Description("Makes the component tolerant to chain validation errors.")]
		public bool IgnoreChainValidationErrors {
			get { try { return this.obj.GetIgnoreValidationErrors(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetIgnoreValidationErrors(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// Use this property to pass the input to component in byte array form.
		/// </summary>
		/// <remarks>
		/// It corresponds to <b>InputStream</b> input source in functionality.
		/// </remarks>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ Browsable(false)]
		[ Category("PDFVerifier")]
		[ Description("Use this property to pass the input to component in byte array form.")]
		public byte[] InputBytes {
			get { try { return this.obj.GetRawCertificate(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			// The array is cloned, so changes the caller makes to it after setting the property do
			// not reach the stored input.
			set { try { this.obj.SetRawCertificate((value == null ? null : (System.Byte[])value.Clone())); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// A path to the signed PDF file.
		/// </summary>
		/// <remarks>
		/// Use <b>InputFile</b> to specify a path to a file with a signed PDF document.<br/>
		/// <br/>
		/// Alternatively, use <b>InputStream</b>.<br/>
		/// </remarks>
		[ DefaultValue("")]
		[ Category("PDFVerifier")]
		[ Browsable(true)]
		[ Description("A path to the signed PDF file.")]
		public string InputFile {
			get { try { return this.obj.GetServerAddress(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetServerAddress(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// A stream containing the PDF document to be verified.
		/// </summary>
		/// <remarks>
		/// Use <b>InputStream</b> to specify an input stream containing a signed PDF document.<br/>
		/// </remarks>
		[ Browsable(false)]
		[ DefaultValue(null)]
		[ Category("PDFVerifier")]
		[ Description("A stream containing the PDF document to be verified.")]
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream InputStream {
			get { try { return this.obj.GetCertificateStream(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetCertificateStream(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// Switches the component to offline mode.
		/// </summary>
		/// <remarks>
		/// If this property is set to True, the component will not attempt to access any online resources (OCSP, alternative CRLs etc.) when verifying the document or chain. Only the resources embedded into the document itself or manually added to <b>KnownCertificates</b>/<b>KnownCRLs</b>/<b>KnownOCSPs</b> will be used.<br/>
		/// </remarks>
		[ DefaultValue(false)]
		[ Browsable(true)]
		[ Category("PDFVerifier")]
		[ Description("Switches the component to offline mode.")]
		public bool OfflineMode {
			get { try { return this.obj.GetAllowIncompleteChain(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetAllowIncompleteChain(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// Use this property to read the output the component object has produced.
		/// </summary>
		/// <remarks>
		/// It corresponds to <b>OutputStream</b> output destination in functionality.
		/// </remarks>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ Browsable(false)]
		[ ReadOnly(true)]
		[ Category("PDFVerifier")]
		[ Description("Use this property to read the output the component object has produced.")]
		public byte[] OutputBytes {
			get { try { return this.obj.GetSigningData(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
		}

		/// <summary>
		/// The file to save the signed or updated document to.
		/// </summary>
		/// <remarks>
		/// Specify any path to store the exported data to in <b>OutputFile</b>.<br/>
		/// </remarks>
		[ Browsable(true)]
		[ DefaultValue("")]
		[ Category("PDFVerifier")]
		[ Description("The file to save the signed or updated document to.")]
		public string OutputFile {
			get { try { return this.obj.GetProxyHost(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetProxyHost(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// The stream to write the signed document to.
		/// </summary>
		/// <remarks>
		/// Use the <b>OutputStream</b> property to specify a destination stream to which the component will write the output.<br/>
		/// </remarks>
		[ DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ DefaultValue(null)]
		[ Description("The stream to write the signed document to.")]
		[ Category("PDFVerifier")]
		[ Browsable(false)]
		public System.IO.Stream OutputStream {
			get { try { return this.obj.GetInputStream(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetInputStream(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// The decryption password.
		/// </summary>
		/// <remarks>
		/// Set this property to the document's open password or permissions password to decrypt the document.
		/// </remarks>
		[ Browsable(true)]
		[ DefaultValue("")]
		[ Category("PDFVerifier")]
		[ Description("The decryption password.")]
		public string Password {
			get { try { return this.obj.GetPassword(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetPassword(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// Specifies a pre-defined profile to apply when creating the signature.
		/// </summary>
		[ DefaultValue("")]
		[ Browsable(true)]
		[ Category("PDFVerifier")]
		[ Description("Specifies a pre-defined profile to apply when creating the signature.")]
		public string Profile {
			get { try { return this.obj.GetCertificateFilter(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetCertificateFilter(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// Specifies the kind(s) of revocation check to perform for all chain certificates.
		/// </summary>
		/// <remarks>
		/// A number of revocation verification techniques exist, and there are several sources of revocation information that can be used in any given verification run.<br/>
		/// <br/>
		/// The <b>RevocationCheck</b> property indicates the technique(s) the component will use when attempting to verify chain certificates, and the source of revocation information.<br/>
		/// </remarks>
		[ Browsable(true)]
		[ DefaultValue(PDFVerifierRevocationChecks.crcAuto)]
		[ Category("PDFVerifier")]
		[ Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
		public PDFVerifierRevocationChecks RevocationCheck {
			// The stored int is cast straight to the enum, so a core value with no matching member
			// still comes back as that number.
			get { try { return (PDFVerifierRevocationChecks)this.obj.GetRevocationCheckOption(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetRevocationCheckOption((int)value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		/// <summary>
		/// The time point at which signature validity is to be established.
		/// </summary>
		/// <remarks>
		/// The validity of a signature can be extremely sensitive to the time point at which it is verified. In particular, any certificate or CRL can expire, be suspended or revoked, and there are also issues related to algorithm strength - all factors that depend on the time point as well.<br/>
		/// <br/>
		/// You can set an arbitrary time point <em>in the past</em> using the <b>ValidationMoment</b> property, or leave it as the default empty string to use the current time.<br/>
		/// </remarks>
		[ Browsable(true)]
		[ DefaultValue("")]
		[ Category("PDFVerifier")]
		[ Description("The time point at which signature validity is to be established.")]
		public string ValidationMoment {
			get { try { return this.obj.GetValidationTime(); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); }
			}
			set { try { this.obj.SetValidationTime(value); }catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }
		}

		#endregion


		#region Methods

		/// <summary>
		/// Closes the document currently in focus, optionally discarding document changes.
		/// </summary>
		/// <remarks>
		/// Call this method after you finish working with the document. This method releases document-related resources, discarding any modifications that have not been saved to disk or to another stream via <b>OutputStream</b>/<b>OutputFile</b>.<br/>
		/// <br/>
		/// Use <i>saveChanges</i> to specify if the changes should be saved to <b>OutputFile</b>/<b>OutputStream</b> when the document is closed.<br/>
		/// </remarks>
		/// <param name="saveChanges">True if changes should be applied, false if not.</param>
		public void Close(bool saveChanges) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } try { this.obj.ExitViewMode(saveChanges);}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		/// <summary>
		/// Only one background call may run per instance. A non-empty asyncMethodName means another
		/// call has not finished, and starting a second one throws at once instead of queuing.
		/// </summary>
		public System.Threading.Tasks.Task CloseAsync(bool saveChanges) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } if (!String.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
			asyncMethodName = "CloseAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
			SecureBlackboxErrorBase __ex = null;
			try { this.obj.ExitViewMode(saveChanges);}catch (SecureBlackboxErrorBase e) { __ex = e; if (CloseCompleted == null) throw new SecureBlackboxPDFVerifierException(e); }
			finally {
				// The busy marker is cleared in finally, before the completion event fires, so a
				// completion handler can start the next call. It is also cleared when the core
				// call fails.
				asyncMethodName = "";
				if (CloseCompleted != null) {
					PDFVerifierAsyncCompletedEventArgs e = new PDFVerifierAsyncCompletedEventArgs();
					// With a handler attached, errors do not reach the caller through the task. They
					// are only reported as ErrorCode and Description on the completion args, which
					// are left at their defaults on success.
					if (__ex != null) { e._ErrorCode = __ex.GetErrorCode(); e._Description = __ex.GetDescription(); }
					CloseCompleted(this, e);
				}
			}
			});
		}

		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>
		/// <remarks>
		/// Use this method to pass configuration commands to the component.
		/// </remarks>
		/// <param name="configurationString">The configuration command to pass PDFVerifier.</param>
		public string Config(string configurationString) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }
			// "NodeID" is answered locally and never reaches the core object's configuration
			// handler.
			if (configurationString == "NodeID")
				return NodeInfo.NodeIdentity.GetNodeId();
			try { return this.obj.HandleConfig((configurationString == null ? (System.String)null : (System.String)configurationString));}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		/// <summary>
		/// Invokes additional actions and extensions.
		/// </summary>
		/// <remarks>
		/// Use this method to invoke more features and extended functionality of the component.
		/// </remarks>
		/// <param name="actionID">The identifier of the action to perform.</param>
		/// <param name="actionParams">Parameters for configuring the action.</param>
		public string DoAction(string actionID, string actionParams){ if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { return this.obj.DoAction((actionID == null ? (System.String)null : (System.String)actionID), (actionParams == null ? (System.String)null : (System.String)actionParams));}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }


		/// <summary>
		/// Returns the contents of an attached file.
		/// </summary>
		/// <remarks>
		/// Call GetAttachedBytes to retrieve the contents of an attached file, referenced by its 0-based index within <b>AttachedFiles</b>.<br/>
		/// </remarks>
		/// <param name="index">The item's 0-based index from AttachedFiles.</param>
		public byte[] GetAttachedBytes(int index) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { return this.obj.LoadAttachmentBytes((index));}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		public System.Threading.Tasks.Task<byte[]> GetAttachedBytesAsync(int index) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } if (!String.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
			asyncMethodName = "GetAttachedBytesAsync";
			// The work runs on a thread-pool task. Events raised during the call therefore fire on
			// that thread, not on the caller's thread.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
			SecureBlackboxErrorBase __ex = null;
			byte[] retVal = null;
			// The return inside try still runs the finally block, so the completion event fires
			// before the task gets its bytes.
			try { return retVal = this.obj.LoadAttachmentBytes((index));}catch (SecureBlackboxErrorBase e) { __ex = e; if (GetAttachedBytesCompleted == null) throw new SecureBlackboxPDFVerifierException(e); }
			finally {
				asyncMethodName = "";
				if (GetAttachedBytesCompleted != null) {
					PDFVerifierAsyncCompletedEventArgs e = new PDFVerifierAsyncCompletedEventArgs();
					if (__ex != null) { e._ErrorCode = __ex.GetErrorCode(); e._Description = __ex.GetDescription(); }
					GetAttachedBytesCompleted(this, e);
				}
			}
			// This line is reached only when the core call threw and a handler is attached, so
			// such a failed call completes the task with null.
			return retVal;
			});
		}
		/// <summary>
		/// Saves an attached file to disk.
		/// </summary>
		/// <remarks>
		/// Call GetAttachedFile to save an attached file, referenced by its 0-based index in the AttachedFiles collection, to disk at the specified path.
		/// </remarks>
		/// <param name="index">The item's 0-based index from AttachedFiles.</param>
		/// <param name="path">A path to the file to be saved.</param>
		public void GetAttachedFile(int index, string path) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { this.obj.SaveAttachmentToFile((index), (path == null ? (System.String)null : (System.String)path));}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		public System.Threading.Tasks.Task GetAttachedFileAsync(int index, string path) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } if (!String.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
			asyncMethodName = "GetAttachedFileAsync";
			// Same pattern as the other Async methods: one call at a time, the marker cleared in
			// finally, and errors reported through the completion event, or faulting the task
			// when no handler is attached.
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
			SecureBlackboxErrorBase __ex = null;
			try { this.obj.SaveAttachmentToFile((index), (path == null ? (System.String)null : (System.String)path));}catch (SecureBlackboxErrorBase e) { __ex = e; if (GetAttachedFileCompleted == null) throw new SecureBlackboxPDFVerifierException(e); }
			finally {
				asyncMethodName = "";
				if (GetAttachedFileCompleted != null) {
					PDFVerifierAsyncCompletedEventArgs e = new PDFVerifierAsyncCompletedEventArgs();
					if (__ex != null) { e._ErrorCode = __ex.GetErrorCode(); e._Description = __ex.GetDescription(); }
					GetAttachedFileCompleted(this, e);
				}
			}
			});
		}
		/// <summary>
		/// Extracts the contents of an attached file to a stream.
		/// </summary>
		/// <remarks>
		/// Call GetAttachedStream to feed the contents of an attached file to a stream, referenced by its 0-based index in AttachedFiles.
		/// </remarks>
		/// <param name="index">The item's 0-based index from AttachedFiles.</param>
		/// <param name="stream">The stream where the data will be written.</param>
		public void GetAttachedStream(int index, System.IO.Stream stream) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { this.obj.SaveAttachmentToStream((index), (stream));}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		public System.Threading.Tasks.Task GetAttachedStreamAsync(int index, System.IO.Stream stream) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } if (!String.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
			asyncMethodName = "GetAttachedStreamAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
			SecureBlackboxErrorBase __ex = null;
			try { this.obj.SaveAttachmentToStream((index), (stream));}catch (SecureBlackboxErrorBase e) { __ex = e; if (GetAttachedStreamCompleted == null) throw new SecureBlackboxPDFVerifierException(e); }
			finally {
				asyncMethodName = "";
				if (GetAttachedStreamCompleted != null) {
					PDFVerifierAsyncCompletedEventArgs e = new PDFVerifierAsyncCompletedEventArgs();
					if (__ex != null) { e._ErrorCode = __ex.GetErrorCode(); e._Description = __ex.GetDescription(); }
					GetAttachedStreamCompleted(this, e);
				}
			}
			});
		}
		/// <summary>
		/// Extracts the signed version of the document.
		/// </summary>
		/// <remarks>
		/// Provides the document data with no changes made to it since the signature was calculated. This can be useful if there have been modifications to the document since, and you need to keep track of the version that was actually signed.
		/// </remarks>
		/// <param name="sigLabel">The signature to work with.</param>
		public void GetSignedVersion(string sigLabel) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { this.obj.GetSignedVersion2((sigLabel == null ? (System.String)null : (System.String)sigLabel));}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		public System.Threading.Tasks.Task GetSignedVersionAsync(string sigLabel) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } if (!String.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
			asyncMethodName = "GetSignedVersionAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
			SecureBlackboxErrorBase __ex = null;
			try { this.obj.GetSignedVersion2((sigLabel == null ? (System.String)null : (System.String)sigLabel));}catch (SecureBlackboxErrorBase e) { __ex = e; if (GetSignedVersionCompleted == null) throw new SecureBlackboxPDFVerifierException(e); }
			finally {
				asyncMethodName = "";
				if (GetSignedVersionCompleted != null) {
					PDFVerifierAsyncCompletedEventArgs e = new PDFVerifierAsyncCompletedEventArgs();
					if (__ex != null) { e._ErrorCode = __ex.GetErrorCode(); e._Description = __ex.GetDescription(); }
					GetSignedVersionCompleted(this, e);
				}
			}
			});
		}
		/// <summary>
		/// Loads the document from <b>InputFile</b>/<b>InputStream</b> and prepares it for an edit session.
		/// </summary>
		/// <remarks>
		/// Use this method to load a new document. This method takes its input from <b>InputFile</b> / <b>InputStream</b>, and parses the PDF document into its internal data structures so that it is ready for API usage.
		/// </remarks>
		/// <param name="editMode">True if the document will be edited and saved, false if not.</param>
		public void Open(bool editMode) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { this.obj.EnterViewMode(editMode);}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		public System.Threading.Tasks.Task OpenAsync(bool editMode) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } if (!String.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
			asyncMethodName = "OpenAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
			SecureBlackboxErrorBase __ex = null;
			try { this.obj.EnterViewMode(editMode);}catch (SecureBlackboxErrorBase e) { __ex = e; if (OpenCompleted == null) throw new SecureBlackboxPDFVerifierException(e); }
			finally {
				asyncMethodName = "";
				if (OpenCompleted != null) {
					PDFVerifierAsyncCompletedEventArgs e = new PDFVerifierAsyncCompletedEventArgs();
					if (__ex != null) { e._ErrorCode = __ex.GetErrorCode(); e._Description = __ex.GetDescription(); }
					OpenCompleted(this, e);
				}
			}
			});
		}
		/// <summary>
		/// Resets the component settings.
		/// </summary>
		public void Reset() { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { this.obj.Reset();}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }


		/// <summary>
		/// Validates the signature again.
		/// </summary>
		/// <remarks>
		/// Use this method to re-validate the signature at sigLabel.
		/// </remarks>
		public void Revalidate(string sigLabel) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { this.obj.RevalidateSignature((sigLabel == null ? (System.String)null : (System.String)sigLabel));}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		public System.Threading.Tasks.Task RevalidateAsync(string sigLabel) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } if (!String.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
			asyncMethodName = "RevalidateAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
			SecureBlackboxErrorBase __ex = null;
			try { this.obj.RevalidateSignature((sigLabel == null ? (System.String)null : (System.String)sigLabel));}catch (SecureBlackboxErrorBase e) { __ex = e; if (RevalidateCompleted == null) throw new SecureBlackboxPDFVerifierException(e); }
			finally {
				asyncMethodName = "";
				if (RevalidateCompleted != null) {
					PDFVerifierAsyncCompletedEventArgs e = new PDFVerifierAsyncCompletedEventArgs();
					if (__ex != null) { e._ErrorCode = __ex.GetErrorCode(); e._Description = __ex.GetDescription(); }
					RevalidateCompleted(this, e);
				}
			}
			});
		}


		/// <summary>
		/// Selects a group of information elements related to an entity.
		/// </summary>
		public void SelectInfo(string entityLabel, int infoType, bool clearSelection) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { this.obj.RunSelectInfo((entityLabel == null ? (System.String)null : (System.String)entityLabel), (infoType), (clearSelection));}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		public System.Threading.Tasks.Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } if (!String.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
			asyncMethodName = "SelectInfoAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
			SecureBlackboxErrorBase __ex = null;
			try { this.obj.RunSelectInfo((entityLabel == null ? (System.String)null : (System.String)entityLabel), (infoType), (clearSelection));}catch (SecureBlackboxErrorBase e) { __ex = e; if (SelectInfoCompleted == null) throw new SecureBlackboxPDFVerifierException(e); }
			finally {
				asyncMethodName = "";
				if (SelectInfoCompleted != null) {
					PDFVerifierAsyncCompletedEventArgs e = new PDFVerifierAsyncCompletedEventArgs();
					if (__ex != null) { e._ErrorCode = __ex.GetErrorCode(); e._Description = __ex.GetDescription(); }
					SelectInfoCompleted(this, e);
				}
			}
			});
		}

		/// <summary>
		/// Un-signs the signature.
		/// </summary>
		/// <remarks>
		/// Use this method to un-sign the signature at sigLabel.
		/// </remarks>
		public void Unsign(string sigLabel, int unsignKind) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { this.obj.RemoveSignature((sigLabel == null ? (System.String)null : (System.String)sigLabel), (unsignKind));}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		public System.Threading.Tasks.Task UnsignAsync(string sigLabel, int unsignKind) { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } if (!String.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
			asyncMethodName = "UnsignAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
			SecureBlackboxErrorBase __ex = null;
			try { this.obj.RemoveSignature((sigLabel == null ? (System.String)null : (System.String)sigLabel), (unsignKind));}catch (SecureBlackboxErrorBase e) { __ex = e; if (UnsignCompleted == null) throw new SecureBlackboxPDFVerifierException(e); }
			finally {
				asyncMethodName = "";
				if (UnsignCompleted != null) {
					PDFVerifierAsyncCompletedEventArgs e = new PDFVerifierAsyncCompletedEventArgs();
					if (__ex != null) { e._ErrorCode = __ex.GetErrorCode(); e._Description = __ex.GetDescription(); }
					UnsignCompleted(this, e);
				}
			}
			});
		}



		/// <summary>
		/// Verifies the signatures in the PDF document.
		/// </summary>
		/// <remarks>
		/// Call this method to validate the PDF document taken from <b>InputFile</b>/<b>InputStream</b>. After the call, the collections are populated with validation information.</remarks>
		public void Verify() { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; }try { this.obj.Verify();}catch (SecureBlackboxErrorBase e) { throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)e); } }

		public System.Threading.Tasks.Task VerifyAsync() { if (!rtk_pass) { RuntimeKeyStore.CheckRuntimeKey(792, typeof(PDFVerifier), rtk); rtk_pass = true; } if (!String.IsNullOrEmpty(asyncMethodName)) { throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
			asyncMethodName = "VerifyAsync";
			return System.Threading.Tasks.Task.Factory.StartNew(() => {
			SecureBlackboxErrorBase __ex = null;
			try { this.obj.Verify();}catch (SecureBlackboxErrorBase e) { __ex = e; }
			finally {
				asyncMethodName = "";
				if (VerifyCompleted != null) {
					PDFVerifierAsyncCompletedEventArgs e = new PDFVerifierAsyncCompletedEventArgs();
					if (__ex != null) { e._ErrorCode = __ex.GetErrorCode(); e._Description = __ex.GetDescription(); }
					VerifyCompleted(this, e);
				}
			}
			if (__ex != null && VerifyCompleted == null) throw new SecureBlackboxPDFVerifierException((SecureBlackboxErrorBase)__ex);
			});
		}
		#endregion

		public delegate void OnChainElementDownloadHandler(object sender, PDFVerifierChainElementDownloadEventArgs e);
		public delegate void OnChainElementNeededHandler(object sender, PDFVerifierChainElementNeededEventArgs e);
		public delegate void OnChainValidatedHandler(object sender, PDFVerifierChainValidatedEventArgs e);
		public delegate void OnChainValidationProgressHandler(object sender, PDFVerifierChainValidationProgressEventArgs e);
		public delegate void OnCloseCompletedHandler(object sender, PDFVerifierAsyncCompletedEventArgs e);
		public delegate void OnDocumentLoadedHandler(object sender, PDFVerifierDocumentLoadedEventArgs e);
		public delegate void OnEncryptedHandler(object sender, PDFVerifierEncryptedEventArgs e);
		public delegate void OnErrorHandler(object sender, PDFVerifierErrorEventArgs e);
		public delegate void OnGetAttachedBytesCompletedHandler(object sender, PDFVerifierAsyncCompletedEventArgs e);
		public delegate void OnGetAttachedFileCompletedHandler(object sender, PDFVerifierAsyncCompletedEventArgs e);
		public delegate void OnGetAttachedStreamCompletedHandler(object sender, PDFVerifierAsyncCompletedEventArgs e);
		public delegate void OnGetSignedVersionCompletedHandler(object sender, PDFVerifierAsyncCompletedEventArgs e);
		public delegate void OnNotificationHandler(object sender, PDFVerifierNotificationEventArgs e);
		public delegate void OnOpenCompletedHandler(object sender, PDFVerifierAsyncCompletedEventArgs e);
		public delegate void OnRevalidateCompletedHandler(object sender, PDFVerifierAsyncCompletedEventArgs e);
		public delegate void OnSelectInfoCompletedHandler(object sender, PDFVerifierAsyncCompletedEventArgs e);
		public delegate void OnSignatureFoundHandler(object sender, PDFVerifierSignatureFoundEventArgs e);
		public delegate void OnSignatureValidatedHandler(object sender, PDFVerifierSignatureValidatedEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, PDFVerifierSupercoreInterceptEventArgs e);
		public delegate void OnTLSCertNeededHandler(object sender, PDFVerifierTLSCertNeededEventArgs e);
		public delegate void OnTLSCertValidateHandler(object sender, PDFVerifierTLSCertValidateEventArgs e);
		public delegate void OnTLSEstablishedHandler(object sender, PDFVerifierTLSEstablishedEventArgs e);
		public delegate void OnTLSHandshakeHandler(object sender, PDFVerifierTLSHandshakeEventArgs e);
		public delegate void OnTLSShutdownHandler(object sender, PDFVerifierTLSShutdownEventArgs e);
		public delegate void OnTimestampFoundHandler(object sender, PDFVerifierTimestampFoundEventArgs e);
		public delegate void OnTimestampValidatedHandler(object sender, PDFVerifierTimestampValidatedEventArgs e);
		public delegate void OnUnsignCompletedHandler(object sender, PDFVerifierAsyncCompletedEventArgs e);
		public delegate void OnVerifyCompletedHandler(object sender, PDFVerifierAsyncCompletedEventArgs e);

	}
}
