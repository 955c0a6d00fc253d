namespace nsoftware.SecureBlackbox {

	using System;
	using Core;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;

	/// <summary>
	///   The class provides powerful functionality for working with signatures in Microsoft Office documents.<p></p> The component can be used to process any OpenXML based Word, Excel, or PowerPoint documents (aka DOCX, XLSX, and PPTX). Both macro and non-macro files are supported, as well as files encrypted with the password (Office has a password-based encryption format that is not very but still is a quite useful measure to protect confidential data). The class can validate all signatures found in an Office file (including code signing and timestamping signatures), cancel or re-validate any signatures on demand.
	///   <p><b>To validate a document</b> (look up signatures, timestamps, etc.), set <b>InputFile</b> to the path to it and call <b>Verify</b>. The  component will download missing chain certificates and revocation info, timestamps, etc. A detailed report on validation outcome and results will be available via component events. Alternatively, check the <b>AllSignaturesValid</b> property to find out if all signatures found are valid. You can set <b>IgnoreChainValidationErrors</b> to true to make the component ignore the results of certificate chain validation; users might want to do so in case when input contains signatures created with self-signed certificates, e.g., for testing purposes.</p>
	///   <p><b>To create a new signature or timestamp one</b>, use the <see cref="nsoftware.SecureBlackbox.OfficeSigner">OfficeSigner</see> class.</p>
	///   <p> <b>Managing signatures</b></p>
	///   <p>You may also need to cancel or re-validate existing signatures, for example if the document has been modified. To cancel a signature, call <b>Unsign</b>. To make the component revalidate a signature, call <b>Revalidate</b> - in both cases, set <b>InputFile</b> to the path to a processed Office file, and pass the label of a signature to revalidate/cancel.</p>
	///   <p><b>Retrieving information from signatures</b></p>
	///   <p>The component can be used to view specific information about a signature, such as its position, type, associated certificates, etc. For this, use the <b>Signatures</b> collection to find the required item and retrieve its label. Then, call <b>SelectInfo</b> with that label and an information type to retrieve an appropriate bit of information.</p>
	/// </summary>
	public class OfficeVerifier : IDisposable
		, IDocumentLoadEvents, IChainElementEvents, ISignatureValidationEvents2, ISupercoreEvents {
		 private OfficeVerifier2 obj;
		 private object syncObj;
		private static readonly object licenseManagerLock = new object();
		
		private System.ComponentModel.License lob = null;
		


		/// <summary>
		/// Returns the HttpContext in all version independant way.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}
		/// <summary>
		/// Returns the HttpContext.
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
		private static object httpCtx = null;

		#if !Framework35

		/// <summary>
		/// Creates a new OfficeVerifier instance.
		/// </summary>
		public OfficeVerifier() : this(null, null) {
		}

		/// <summary>
		/// Creates a new OfficeVerifier instance.
		/// </summary>
		public OfficeVerifier(string rtk) : this(null, rtk) {
		}

		/// <summary>
		/// Creates a new OfficeVerifier instance.
		/// </summary>
		public OfficeVerifier(System.ComponentModel.IContainer container)
			: this(container, null) {
		}

		#endif

		/// <summary>
		/// Creates a new OfficeVerifier instance.
		/// </summary>
		public OfficeVerifier(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) {
				container.Add(new ContainerHandle(this));
			}
			#if !Framework35
			
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
            #endif
			try {
				syncObj = new object();
				obj = new OfficeVerifier2(this, syncObj);
				obj.SetIsClosing(true);
				obj.SetTrustedListCheck(false);
				obj.SetDirty(false);
				obj.SetIgnoreValidationErrors(false);
				obj.SetServerAddress("");
				obj.SetAllowIncompleteChain(false);
				obj.SetProxyHost("");
				obj.SetCertificateFilter("");
				obj.SetRevocationCheckOption(1);
				obj.SetValidationTime("");
			} catch (SecureBlackboxErrorBase) {
			}
			if (FeatureFlags.IsSupported()) {
				rtk_pass = true;
				return;
			}
			if (rtk != null) {
				this.rtk = rtk;
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
				#if !Framework35
				Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				#endif
				return;
			}
		}

		#region Standard Component code

		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			
			if (obj != null)
				obj.Dispose();
		}

		#endregion
		/***** Standard Component Code starts here *****/


		private string asyncMethodName = "";


		private string rtk;
		private bool rtk_pass;

		/// <summary>
		/// Gets or sets the runtime license key.
		/// </summary>
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OfficeVerifier")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		public string RuntimeLicense {
			get {
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int lob_lic_result = 0;
					rtk = RuntimeKeyStore.GetRuntimeKey(812, typeof(OfficeVerifier), ref lob_lic_result);
				} catch (Exception) {
				}
				#if !Framework35
				if (!string.IsNullOrEmpty(rtk)) Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
				#endif
				if (rtk != null) {
					return rtk;
				}
				return "";
			}
			set {
				if (value == "-") {
					rtk = null;
					Neo.NeoOuterLayerEndpoint.SetRtk("");
				} else if (value != null && value.Length > 0) {
					rtk = value;
					#if !Framework35
					Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
					#endif
				}
			}
		}
		#region IDisposable Members

		protected virtual void Dispose(bool disposing) {
			if (disposing)
				MyDispose();
		}
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		public delegate void OnSupercoreInterceptHandler(object sender, OfficeVerifierSupercoreInterceptEventArgs e);

		/// <summary>
		/// Fires when there is a need to download a chain element from an online source.
		/// </summary>
		[Description("Fires when there is a need to download a chain element from an online source.")]
		public event OnChainElementDownloadHandler OnChainElementDownload;
		public delegate void OnChainElementDownloadHandler(object sender, OfficeVerifierChainElementDownloadEventArgs e);

		/// <summary>
		/// Fires when an element required to validate the chain was not located.
		/// </summary>
		[Description("Fires when an element required to validate the chain was not located.")]
		public event OnChainElementNeededHandler OnChainElementNeeded;
		public delegate void OnChainElementNeededHandler(object sender, OfficeVerifierChainElementNeededEventArgs e);

		/// <summary>
		/// This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.
		/// </summary>
		[Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
		public event OnChainElementStoreHandler OnChainElementStore;
		public delegate void OnChainElementStoreHandler(object sender, OfficeVerifierChainElementStoreEventArgs e);

		/// <summary>
		/// Reports the completion of a certificate chain validation.
		/// </summary>
		[Description("Reports the completion of a certificate chain validation.")]
		public event OnChainValidatedHandler OnChainValidated;
		public delegate void OnChainValidatedHandler(object sender, OfficeVerifierChainValidatedEventArgs e);

		/// <summary>
		/// This event is fired multiple times during chain validation to report various stages of the validation procedure.
		/// </summary>
		[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
		public event OnChainValidationProgressHandler OnChainValidationProgress;
		public delegate void OnChainValidationProgressHandler(object sender, OfficeVerifierChainValidationProgressEventArgs e);

		/// <summary>
		/// This event is fired when the document has been loaded into memory.
		/// </summary>
		[Description("This event is fired when the document has been loaded into memory.")]
		public event OnDocumentLoadedHandler OnDocumentLoaded;
		public delegate void OnDocumentLoadedHandler(object sender, OfficeVerifierDocumentLoadedEventArgs e);

		/// <summary>
		/// Information about errors during the signature validation.
		/// </summary>
		[Description("Information about errors during the signature validation.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, OfficeVerifierErrorEventArgs e);

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, OfficeVerifierNotificationEventArgs e);

		/// <summary>
		/// Signifies the start of signature validation.
		/// </summary>
		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;
		public delegate void OnSignatureFoundHandler(object sender, OfficeVerifierSignatureFoundEventArgs e);

		/// <summary>
		/// Marks the completion of the signature validation routine.
		/// </summary>
		[Description("Marks the completion of the signature validation routine.")]
		public event OnSignatureValidatedHandler OnSignatureValidated;
		public delegate void OnSignatureValidatedHandler(object sender, OfficeVerifierSignatureValidatedEventArgs e);

		/// <summary>
		/// Signifies the start of a timestamp validation routine.
		/// </summary>
		[Description("Signifies the start of a timestamp validation routine.")]
		public event OnTimestampFoundHandler OnTimestampFound;
		public delegate void OnTimestampFoundHandler(object sender, OfficeVerifierTimestampFoundEventArgs e);

		/// <summary>
		/// Reports the completion of the timestamp validation routine.
		/// </summary>
		[Description("Reports the completion of the timestamp validation routine.")]
		public event OnTimestampValidatedHandler OnTimestampValidated;
		public delegate void OnTimestampValidatedHandler(object sender, OfficeVerifierTimestampValidatedEventArgs e);

		/// <summary>
		/// Fires when a remote TLS party requests a client certificate.
		/// </summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;
		public delegate void OnTLSCertNeededHandler(object sender, OfficeVerifierTLSCertNeededEventArgs e);

		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;
		public delegate void OnTLSCertValidateHandler(object sender, OfficeVerifierTLSCertValidateEventArgs e);

		/// <summary>
		/// Fires when a TLS handshake with Host successfully completes.
		/// </summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;
		public delegate void OnTLSEstablishedHandler(object sender, OfficeVerifierTLSEstablishedEventArgs e);

		/// <summary>
		/// Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;
		public delegate void OnTLSHandshakeHandler(object sender, OfficeVerifierTLSHandshakeEventArgs e);

		/// <summary>
		/// Reports the graceful closure of a TLS connection.
		/// </summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		public delegate void OnTLSShutdownHandler(object sender, OfficeVerifierTLSShutdownEventArgs e);

		public event OnCloseCompletedHandler CloseCompleted;
		public delegate void OnCloseCompletedHandler(object sender, OfficeVerifierAsyncCompletedEventArgs e);
		public event OnOpenCompletedHandler OpenCompleted;
		public delegate void OnOpenCompletedHandler(object sender, OfficeVerifierAsyncCompletedEventArgs e);
		public event OnRevalidateCompletedHandler RevalidateCompleted;
		public delegate void OnRevalidateCompletedHandler(object sender, OfficeVerifierAsyncCompletedEventArgs e);
		public event OnSelectInfoCompletedHandler SelectInfoCompleted;
		public delegate void OnSelectInfoCompletedHandler(object sender, OfficeVerifierAsyncCompletedEventArgs e);
		public event OnUnsignCompletedHandler UnsignCompleted;
		public delegate void OnUnsignCompletedHandler(object sender, OfficeVerifierAsyncCompletedEventArgs e);
		public event OnVerifyCompletedHandler VerifyCompleted;
		public delegate void OnVerifyCompletedHandler(object sender, OfficeVerifierAsyncCompletedEventArgs e);


		#region Properties Support for Design-Time proxy classes.

		
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { get { return obj.GetContext(); } set { obj.SetContext(value); } }

		#region Events Support for Design-Time proxy classes.

		/// <summary>
		/// Fires when an underlying SBB component should be manually intercepted.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept == null) return;
			OfficeVerifierSupercoreInterceptEventArgs e = new OfficeVerifierSupercoreInterceptEventArgs();
			e.Charset = obj.GetName();
			e._opId = opId;
			e._id = id;
			e._obj = sbbObj;
			try {
				OnSupercoreIntercept(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
		}

		/// <summary>
		/// Fires when there is a need to download a chain element from an online source.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
			if (OnChainElementDownload == null) return;
			OfficeVerifierChainElementDownloadEventArgs e = new OfficeVerifierChainElementDownloadEventArgs();
			e.Charset = obj.GetName();
			e._Kind = kind;
			e._CertRDN = certRDN;
			e._CACertRDN = CACertRDN;
			e._Location = location;
			e._Action = action[0];
			try {
				OnChainElementDownload(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			action[0] = e._Action;
		}

		/// <summary>
		/// Fires when an element required to validate the chain was not located.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
			if (OnChainElementNeeded == null) return;
			OfficeVerifierChainElementNeededEventArgs e = new OfficeVerifierChainElementNeededEventArgs();
			e.Charset = obj.GetName();
			e._Kind = kind;
			e._CertRDN = certRDN;
			e._CACertRDN = CACertRDN;
			try {
				OnChainElementNeeded(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
		}

		/// <summary>
		/// This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementStore(int kind, byte[] body, string[] URI) {
			if (OnChainElementStore == null) return;
			OfficeVerifierChainElementStoreEventArgs e = new OfficeVerifierChainElementStoreEventArgs();
			e.Charset = obj.GetName();
			e._Kind = kind;
			e._Body = body;
			e._URI = URI[0];
			try {
				OnChainElementStore(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainElementStore event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			URI[0] = e._URI;
		}

		/// <summary>
		/// Reports the completion of a certificate chain validation.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidated(int index, string entityLabel, string subjectRDN, int validationResult, int validationDetails, bool[] cancel) {
			if (OnChainValidated == null) return;
			OfficeVerifierChainValidatedEventArgs e = new OfficeVerifierChainValidatedEventArgs();
			e.Charset = obj.GetName();
			e._Index = index;
			e._EntityLabel = entityLabel;
			e._SubjectRDN = subjectRDN;
			e._ValidationResult = validationResult;
			e._ValidationDetails = validationDetails;
			e._Cancel = cancel[0];
			try {
				OnChainValidated(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			cancel[0] = e._Cancel;
		}

		/// <summary>
		/// This event is fired multiple times during chain validation to report various stages of the validation procedure.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
			if (OnChainValidationProgress == null) return;
			OfficeVerifierChainValidationProgressEventArgs e = new OfficeVerifierChainValidationProgressEventArgs();
			e.Charset = obj.GetName();
			e._EventKind = eventKind;
			e._CertRDN = certRDN;
			e._CACertRDN = CACertRDN;
			e._Action = action[0];
			try {
				OnChainValidationProgress(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			action[0] = e._Action;
		}

		/// <summary>
		/// This event is fired when the document has been loaded into memory.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentLoaded(bool[] cancel) {
			if (OnDocumentLoaded == null) return;
			OfficeVerifierDocumentLoadedEventArgs e = new OfficeVerifierDocumentLoadedEventArgs();
			e.Charset = obj.GetName();
			e._Cancel = cancel[0];
			try {
				OnDocumentLoaded(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			cancel[0] = e._Cancel;
		}

		/// <summary>
		/// Information about errors during the signature validation.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError == null) return;
			OfficeVerifierErrorEventArgs e = new OfficeVerifierErrorEventArgs();
			e.Charset = obj.GetName();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				OnError(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.SetError(_ex);
			}
		}

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification == null) return;
			OfficeVerifierNotificationEventArgs e = new OfficeVerifierNotificationEventArgs();
			e.Charset = obj.GetName();
			e._EventID = eventID;
			e._EventParam = eventParam;
			try {
				OnNotification(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
		}

		/// <summary>
		/// Signifies the start of signature validation.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
			if (OnSignatureFound == null) return;
			OfficeVerifierSignatureFoundEventArgs e = new OfficeVerifierSignatureFoundEventArgs();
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
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			validateSignature[0] = e._ValidateSignature;
			validateChain[0] = e._ValidateChain;
		}

		/// <summary>
		/// Marks the completion of the signature validation routine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] cancel) {
			if (OnSignatureValidated == null) return;
			OfficeVerifierSignatureValidatedEventArgs e = new OfficeVerifierSignatureValidatedEventArgs();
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
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			cancel[0] = e._Cancel;
		}

		/// <summary>
		/// Signifies the start of a timestamp validation routine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
			if (OnTimestampFound == null) return;
			OfficeVerifierTimestampFoundEventArgs e = new OfficeVerifierTimestampFoundEventArgs();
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
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampFound event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			validateTimestamp[0] = e._ValidateTimestamp;
			validateChain[0] = e._ValidateChain;
		}

		/// <summary>
		/// Reports the completion of the timestamp validation routine.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index, string entityLabel, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails, bool[] cancel) {
			if (OnTimestampValidated == null) return;
			OfficeVerifierTimestampValidatedEventArgs e = new OfficeVerifierTimestampValidatedEventArgs();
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
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TimestampValidated event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			cancel[0] = e._Cancel;
		}

		/// <summary>
		/// Fires when a remote TLS party requests a client certificate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded == null) return;
			OfficeVerifierTLSCertNeededEventArgs e = new OfficeVerifierTLSCertNeededEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._CANames = CANames;
			try {
				OnTLSCertNeeded(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
		}

		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate == null) return;
			OfficeVerifierTLSCertValidateEventArgs e = new OfficeVerifierTLSCertValidateEventArgs();
			e.Charset = obj.GetName();
			e._ServerHost = serverHost;
			e._ServerIP = serverIP;
			e._Accept = accept[0];
			try {
				OnTLSCertValidate(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			accept[0] = e._Accept;
		}

		/// <summary>
		/// Fires when a TLS handshake with Host successfully completes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished == null) return;
			OfficeVerifierTLSEstablishedEventArgs e = new OfficeVerifierTLSEstablishedEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Version = version;
			e._Ciphersuite = ciphersuite;
			e._ConnectionId = connectionId;
			e._Abort = abort[0];
			try {
				OnTLSEstablished(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			abort[0] = e._Abort;
		}

		/// <summary>
		/// Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake == null) return;
			OfficeVerifierTLSHandshakeEventArgs e = new OfficeVerifierTLSHandshakeEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			e._Abort = abort[0];
			try {
				OnTLSHandshake(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
			abort[0] = e._Abort;
		}

		/// <summary>
		/// Reports the graceful closure of a TLS connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown == null) return;
			OfficeVerifierTLSShutdownEventArgs e = new OfficeVerifierTLSShutdownEventArgs();
			e.Charset = obj.GetName();
			e._Host = host;
			try {
				OnTLSShutdown(this, e);
			} catch (Exception ex) {
				SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
				if (OnError != null) {
					OfficeVerifierErrorEventArgs err = new OfficeVerifierErrorEventArgs();
					err._ErrorCode = _ex.GetErrorCode();
					err._Description = _ex.GetDescription();
					OnError(this, err);
				}
				obj.SetError(_ex);
			}
		}


		#endregion
		#endregion

		#if (!WindowsCE && !PocketPC && !WINDOWS_PHONE && !ANDROID && !IOS && (!MONODROID && !MONOMAC && !XAMARINIOS && !XAMARINMAC && !XAMARINTVOS && !XAMARINWATCHOS))
		#region Design-Time
		

		/// <summary>
	  /// The certificates that must be rejected as trust anchors.
	  /// </summary>
		[Category("OfficeVerifier")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificates that must be rejected as trust anchors.")]
		[Browsable(false)]
		public CertificateList BlockedCertificates {
			get {
				try {
					
					CertificateList2 certs = obj.GetBlockedCertificates();
					return certs != null ? new CertificateList(certs, false, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetBlockedCertificates(value != null ? (CertificateList2)value.GetUnderlyingObject() : null);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// A collection of certificates included in the electronic signature.
	  /// </summary>
		[Browsable(false)]
		[Description("A collection of certificates included in the electronic signature.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("OfficeVerifier")]
		public CertificateList Certificates {
			get {
				try {
					
					CertificateList2 certs = obj.GetCertificateSet();
					return certs != null ? new CertificateList(certs, true, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// A collection of certificate revocation lists embedded into the signature by the signer.
	  /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("OfficeVerifier")]
		[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
		public CRLList CRLs {
			get {
				try {
					
					CrlList crls = obj.GetCrlSet();
					return crls != null ? new CRLList(crls, true, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// Additional certificates for chain validation.
	  /// </summary>
		[Description("Additional certificates for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OfficeVerifier")]
		public CertificateList KnownCertificates {
			get {
				try {
					
					CertificateList2 certs = obj.GetKnownCertificates();
					return certs != null ? new CertificateList(certs, false, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetKnownCertificates(value != null ? (CertificateList2)value.GetUnderlyingObject() : null);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// Additional CRLs for chain validation.
	  /// </summary>
		[Category("OfficeVerifier")]
		[Description("Additional CRLs for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs {
			get {
				try {
					
					CrlList crls = obj.GetKnownCrls();
					return crls != null ? new CRLList(crls, false, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetKnownCrls(value != null ? (CrlList)value.GetUnderlyingObject() : null);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// Additional OCSP responses for chain validation.
	  /// </summary>
		[Category("OfficeVerifier")]
		[Browsable(false)]
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
					
					OcspResponseList ocsps = obj.GetKnownOcsps();
					return ocsps != null ? new OCSPResponseList(ocsps, false, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetKnownOcsps(value != null ? (OcspResponseList)value.GetUnderlyingObject() : null);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// A collection of OCSP responses embedded into the signature.
	  /// </summary>
		[Category("OfficeVerifier")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A collection of OCSP responses embedded into the signature.")]
		[Browsable(false)]
		public OCSPResponseList OCSPs {
			get {
				try {
					
					OcspResponseList ocsps = obj.GetOcspSet();
					return ocsps != null ? new OCSPResponseList(ocsps, true, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// The proxy server settings.
	  /// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OfficeVerifier")]
		[Description("The proxy server settings.")]
		[ReadOnly(true)]
		public ProxySettings Proxy {
			get {
			  try {
				 ProxyOptions proxy = obj.GetSessionSettings();
				 return proxy == null ? null : new ProxySettings(proxy);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}

	  /// <summary>
	  /// All signatures found in the Office document.
	  /// </summary>
		[Browsable(false)]
		[Category("OfficeVerifier")]
		[Description("All signatures found in the Office document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OfficeSignatureList Signatures {
			get {
				try {
					
					RawSignatureList sigs = obj.GetSignatureList();
					return sigs != null ? new OfficeSignatureList(sigs, true, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// All signed parts or entries found in the Office signatures.
	  /// </summary>
		[Category("OfficeVerifier")]
		[Description("All signed parts or entries found in the Office signatures.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OfficeSignedPartList SignedParts {
			get {
				try {
					
					RawSignedPartList parts = obj.GetCurrentSignatureSet();
					return parts != null ? new OfficeSignedPartList(parts, true, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// Manages network connection settings.
	  /// </summary>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OfficeVerifier")]
		[Description("Manages network connection settings.")]
		public SocketSettings SocketSettings {
			get {
			  try {
				 SocketSettingsStore socket = obj.GetTlsSettings();
				 return socket == null ? null : new SocketSettings(socket);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}

	  /// <summary>
	  /// Contains a collection of timestamps for the processed document.
	  /// </summary>
		[Category("OfficeVerifier")]
		[Browsable(false)]
		[Description("Contains a collection of timestamps for the processed document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public TimestampInfoList Timestamps {
			get {
				try {
					
					TimestampInfoCollection timestamps = obj.GetActiveTimestamps();
					return timestamps != null ? new TimestampInfoList(timestamps, true, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// The TLS client certificate chain.
	  /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OfficeVerifier")]
		[Description("The TLS client certificate chain.")]
		[Browsable(false)]
		public CertificateList TLSClientChain {
			get {
				try {
					
					CertificateList2 certs = obj.GetTlsClientChain();
					return certs != null ? new CertificateList(certs, false, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetTlsClientChain(value != null ? (CertificateList2)value.GetUnderlyingObject() : null);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// The TLS server's certificate chain.
	  /// </summary>
		[Browsable(false)]
		[Category("OfficeVerifier")]
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList TLSServerChain {
			get {
				try {
					
					CertificateList2 certs = obj.GetValidationCertificates();
					return certs != null ? new CertificateList(certs, true, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// Manages TLS layer settings.
	  /// </summary>
		[ReadOnly(true)]
		[Category("OfficeVerifier")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Manages TLS layer settings.")]
		public TLSSettings TLSSettings {
			get {
			  try {
				 TlsSettingsData tls = obj.GetValidatorSettings();
				 return tls == null ? null : new TLSSettings(tls);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
			return false;
		}

	  /// <summary>
	  /// A list of trusted certificates for chain validation.
	  /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A list of trusted certificates for chain validation.")]
		[Browsable(false)]
		[Category("OfficeVerifier")]
		public CertificateList TrustedCertificates {
			get {
				try {
					
					CertificateList2 certs = obj.GetTrustedCertificates();
					return certs != null ? new CertificateList(certs, false, 0) : null;
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
			set {
				try {
					obj.SetTrustedCertificates(value != null ? (CertificateList2)value.GetUnderlyingObject() : null);
				} catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException(ex);
				}
			}
		}

	  /// <summary>
	  /// The cumulative validity of all signatures.
	  /// </summary>
		[DefaultValue(false)]
		[Description("The cumulative validity of all signatures.")]
		[Browsable(false)]
		[Category("OfficeVerifier")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool AllSignaturesValid {
			get {
			  try {
				 return obj.GetClientAuthRequested();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Specifies whether component should validate any present signatures when the document is opened.
	  /// </summary>
		[Description("Specifies whether component should validate any present signatures when the document is opened.")]
		[DefaultValue(true)]
		[Category("OfficeVerifier")]
		[Browsable(true)]
		public bool AutoValidateSignatures {
			get {
			  try {
				 return obj.GetIsClosing();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetIsClosing(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Specifies whether the component should attempt to validate chain trust via a known Trusted List.
	  /// </summary>
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("OfficeVerifier")]
		[Description("Specifies whether the component should attempt to validate chain trust via a known Trusted List.")]
		public bool CheckTrustedLists {
			get {
			  try {
				 return obj.GetTrustedListCheck();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetTrustedListCheck(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Defines the format of the Office document.
	  /// </summary>
		[Category("OfficeVerifier")]
		[DefaultValue(OfficeVerifierDocumentFormats.odfUnknown)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Defines the format of the Office document.")]
		[ReadOnly(true)]
		public OfficeVerifierDocumentFormats DocumentFormat {
			get {
			  try {
				 return (OfficeVerifierDocumentFormats) obj.ReadDocumentFormat();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Defines the type of the Office document.
	  /// </summary>
		[Browsable(false)]
		[Description("Defines the type of the Office document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("OfficeVerifier")]
		[ReadOnly(true)]
		public string DocumentType {
			get {
			  try {
				 return obj.ReadDocumentType();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Reserved.
	  /// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Reserved.")]
		[Category("OfficeVerifier")]
		public bool FIPSMode {
			get {
			  try {
				 return obj.GetDirty();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetDirty(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Makes the component tolerant to chain validation errors.
	  /// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("OfficeVerifier")]
		[Description("Makes the component tolerant to chain validation errors.")]
		public bool IgnoreChainValidationErrors {
			get {
			  try {
				 return obj.GetIgnoreValidationErrors();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetIgnoreValidationErrors(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Use this property to pass the input to component in byte array form.
	  /// </summary>
		[Category("OfficeVerifier")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Use this property to pass the input to component in byte array form.")]
		public byte[] InputBytes {
			get {
			  try {
				 return obj.GetRawCertificate();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetRawCertificate(value != null ? (byte[])value.Clone() : null);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// The path to the signed office document.
	  /// </summary>
		[Category("OfficeVerifier")]
		[Description("The path to the signed office document.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string InputFile {
			get {
			  try {
				 return obj.GetServerAddress();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetServerAddress(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// The stream containing the signed document.
	  /// </summary>
		[Category("OfficeVerifier")]
		[Browsable(false)]
		[Description("The stream containing the signed document.")]
		[DefaultValue((string) null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream InputStream {
			get {
			  try {
				 return obj.GetCertificateStream();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetCertificateStream(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Switches the component to offline mode.
	  /// </summary>
		[Description("Switches the component to offline mode.")]
		[Category("OfficeVerifier")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool OfflineMode {
			get {
			  try {
				 return obj.GetAllowIncompleteChain();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetAllowIncompleteChain(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Use this property to read the output the component object has produced.
	  /// </summary>
		[Category("OfficeVerifier")]
		[Description("Use this property to read the output the component object has produced.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] OutputBytes {
			get {
			  try {
				 return obj.GetSigningData();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Defines where to save the modified signed document.
	  /// </summary>
		[DefaultValue("")]
		[Description("Defines where to save the modified signed document.")]
		[Category("OfficeVerifier")]
		[Browsable(true)]
		public string OutputFile {
			get {
			  try {
				 return obj.GetProxyHost();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetProxyHost(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// The stream where the modified signed document would be saved.
	  /// </summary>
		[Description("The stream where the modified signed document would be saved.")]
		[DefaultValue((string) null)]
		[Browsable(false)]
		[Category("OfficeVerifier")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream OutputStream {
			get {
			  try {
				 return obj.GetInputStream();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetInputStream(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Specifies a pre-defined profile to apply when creating the signature.
	  /// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("OfficeVerifier")]
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		public string Profile {
			get {
			  try {
				 return obj.GetCertificateFilter();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetCertificateFilter(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Specifies the kind(s) of revocation check to perform for all chain certificates.
	  /// </summary>
		[DefaultValue(OfficeVerifierRevocationChecks.crcAuto)]
		[Category("OfficeVerifier")]
		[Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
		[Browsable(true)]
		public OfficeVerifierRevocationChecks RevocationCheck {
			get {
			  try {
				 return (OfficeVerifierRevocationChecks) obj.GetRevocationCheckOption();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetRevocationCheckOption((int) value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

	  /// <summary>
	  /// Specifies the validation moment.
	  /// </summary>
		[Browsable(true)]
		[DefaultValue("")]
		[Category("OfficeVerifier")]
		[Description("Specifies the validation moment.")]
		public string ValidationMoment {
			get {
			  try {
				 return obj.GetValidationTime();
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
			set {
			  try {
				 obj.SetValidationTime(value);
			  } catch (SecureBlackboxErrorBase ex) {
				 throw new SecureBlackboxOfficeVerifierException(ex);
			  }
			}
		}

		#region Method Support for Design-Time proxy classes.

		/// <summary>
		/// Finalizes the component and writes the output document.
		/// </summary>
		public void Close(bool saveChanges) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			try {
				obj.Close(saveChanges);
			} catch(SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOfficeVerifierException(ex);
			}
		}

		/// <summary>
		/// Finalizes the component and writes the output document.
		/// </summary>
		public System.Threading.Tasks.Task CloseAsync(bool saveChanges) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "CloseAsync";
			return global::System.Threading.Tasks.Task.Factory.StartNew(delegate {
					SecureBlackboxErrorBase _ex = null;
					try {
						obj.Close(saveChanges);
					} catch (SecureBlackboxErrorBase _exL) {
						_ex = _exL;
						if (CloseCompleted == null) throw new SecureBlackboxOfficeVerifierException(_exL);
					} finally {
						asyncMethodName = "";
						if (CloseCompleted != null) {
							OfficeVerifierAsyncCompletedEventArgs err = new OfficeVerifierAsyncCompletedEventArgs();
							if (_ex != null) {
								err._ErrorCode = _ex.GetErrorCode();
								err._Description = _ex.GetDescription();
							}
							CloseCompleted(this, err);
						}
					}
				});
		}

		/// <summary>
		/// Queries the component for additional configuration information.
		/// </summary>
		public string Config(string configurationString) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID") return NodeInfo.NodeIdentity.GetNodeId();
			try {
				return obj.HandleConfig(configurationString);
			} catch(SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOfficeVerifierException(ex);
			}
		}

		/// <summary>
		/// Performs a control action.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			try {
				return obj.DoAction(actionID, actionParams);
			} catch(SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOfficeVerifierException(ex);
			}
		}

		/// <summary>
		/// Opens an Office document for signature verification (or cancellation).
		/// </summary>
		public void Open(bool editMode) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			try {
				obj.Open(editMode);
			} catch(SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOfficeVerifierException(ex);
			}
		}

		/// <summary>
		/// Opens an Office document for signature verification (or cancellation).
		/// </summary>
		public System.Threading.Tasks.Task OpenAsync(bool editMode) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "OpenAsync";
			return global::System.Threading.Tasks.Task.Factory.StartNew(delegate {
					SecureBlackboxErrorBase _ex = null;
					try {
						obj.Open(editMode);
					} catch (SecureBlackboxErrorBase _exL) {
						_ex = _exL;
						if (OpenCompleted == null) throw new SecureBlackboxOfficeVerifierException(_exL);
					} finally {
						asyncMethodName = "";
						if (OpenCompleted != null) {
							OfficeVerifierAsyncCompletedEventArgs err = new OfficeVerifierAsyncCompletedEventArgs();
							if (_ex != null) {
								err._ErrorCode = _ex.GetErrorCode();
								err._Description = _ex.GetDescription();
							}
							OpenCompleted(this, err);
						}
					}
				});
		}

		/// <summary>
		/// Resets the component to its initial state.
		/// </summary>
		public void Reset() {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			try {
				obj.Reset();
			} catch(SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOfficeVerifierException(ex);
			}
		}

		/// <summary>
		/// Validates a signature.
		/// </summary>
		public void Revalidate(string sigLabel) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			try {
				obj.RevalidateSignature(sigLabel);
			} catch(SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOfficeVerifierException(ex);
			}
		}

		/// <summary>
		/// Validates a signature.
		/// </summary>
		public System.Threading.Tasks.Task RevalidateAsync(string sigLabel) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "RevalidateAsync";
			return global::System.Threading.Tasks.Task.Factory.StartNew(delegate {
					SecureBlackboxErrorBase _ex = null;
					try {
						obj.RevalidateSignature(sigLabel);
					} catch (SecureBlackboxErrorBase _exL) {
						_ex = _exL;
						if (RevalidateCompleted == null) throw new SecureBlackboxOfficeVerifierException(_exL);
					} finally {
						asyncMethodName = "";
						if (RevalidateCompleted != null) {
							OfficeVerifierAsyncCompletedEventArgs err = new OfficeVerifierAsyncCompletedEventArgs();
							if (_ex != null) {
								err._ErrorCode = _ex.GetErrorCode();
								err._Description = _ex.GetDescription();
							}
							RevalidateCompleted(this, err);
						}
					}
				});
		}

		/// <summary>
		/// Selects a certain piece of information item when working with signature packages.
		/// </summary>
		public void SelectInfo(string entityLabel, int infoType, bool clearSelection) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			try {
				obj.RunSelectInfo(entityLabel, infoType, clearSelection);
			} catch(SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOfficeVerifierException(ex);
			}
		}

		/// <summary>
		/// Selects a certain piece of information item when working with signature packages.
		/// </summary>
		public System.Threading.Tasks.Task SelectInfoAsync(string entityLabel, int infoType, bool clearSelection) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "SelectInfoAsync";
			return global::System.Threading.Tasks.Task.Factory.StartNew(delegate {
					SecureBlackboxErrorBase _ex = null;
					try {
						obj.RunSelectInfo(entityLabel, infoType, clearSelection);
					} catch (SecureBlackboxErrorBase _exL) {
						_ex = _exL;
						if (SelectInfoCompleted == null) throw new SecureBlackboxOfficeVerifierException(_exL);
					} finally {
						asyncMethodName = "";
						if (SelectInfoCompleted != null) {
							OfficeVerifierAsyncCompletedEventArgs err = new OfficeVerifierAsyncCompletedEventArgs();
							if (_ex != null) {
								err._ErrorCode = _ex.GetErrorCode();
								err._Description = _ex.GetDescription();
							}
							SelectInfoCompleted(this, err);
						}
					}
				});
		}

		/// <summary>
		/// Cancels a signature.
		/// </summary>
		public void Unsign(string sigLabel) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			try {
				obj.Unsign(sigLabel);
			} catch(SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOfficeVerifierException(ex);
			}
		}

		/// <summary>
		/// Cancels a signature.
		/// </summary>
		public System.Threading.Tasks.Task UnsignAsync(string sigLabel) {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "UnsignAsync";
			return global::System.Threading.Tasks.Task.Factory.StartNew(delegate {
					SecureBlackboxErrorBase _ex = null;
					try {
						obj.Unsign(sigLabel);
					} catch (SecureBlackboxErrorBase _exL) {
						_ex = _exL;
						if (UnsignCompleted == null) throw new SecureBlackboxOfficeVerifierException(_exL);
					} finally {
						asyncMethodName = "";
						if (UnsignCompleted != null) {
							OfficeVerifierAsyncCompletedEventArgs err = new OfficeVerifierAsyncCompletedEventArgs();
							if (_ex != null) {
								err._ErrorCode = _ex.GetErrorCode();
								err._Description = _ex.GetDescription();
							}
							UnsignCompleted(this, err);
						}
					}
				});
		}

		/// <summary>
		/// Validates all signatures in the Office document.
		/// </summary>
		public void Verify() {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			try {
				obj.Verify();
			} catch(SecureBlackboxErrorBase ex) {
				throw new SecureBlackboxOfficeVerifierException(ex);
			}
		}

		/// <summary>
		/// Validates all signatures in the Office document.
		/// </summary>
		public System.Threading.Tasks.Task VerifyAsync() {
			if(!rtk_pass) {
				RuntimeKeyStore.ValidateRuntimeKey(812, typeof(OfficeVerifier), rtk);
				rtk_pass = true;
			}
			if (!string.IsNullOrEmpty(asyncMethodName)) {
				throw new System.InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
			}
			asyncMethodName = "VerifyAsync";
			return global::System.Threading.Tasks.Task.Factory.StartNew(delegate {
					SecureBlackboxErrorBase _ex = null;
					try {
						obj.Verify();
					} catch (SecureBlackboxErrorBase _exL) {
						_ex = _exL;
						if (VerifyCompleted == null) throw new SecureBlackboxOfficeVerifierException(_exL);
					} finally {
						asyncMethodName = "";
						if (VerifyCompleted != null) {
							OfficeVerifierAsyncCompletedEventArgs err = new OfficeVerifierAsyncCompletedEventArgs();
							if (_ex != null) {
								err._ErrorCode = _ex.GetErrorCode();
								err._Description = _ex.GetDescription();
							}
							VerifyCompleted(this, err);
						}
					}
				});
		}

		#endregion

		
		#endregion
		#endif // Design-Time
	}
}
