/*
 * Verifies Authenticode signatures held in a file, a stream or a byte buffer. Verify opens the
 * input with a TTalveLixManager and walks its signatures in order. For each signature it gathers
 * the embedded certificates and lets EventSink choose which checks to run. It then checks the
 * signature and, through an X.509 validator attached to Context, the signing chain, and repeats
 * this for any timestamp. Per-signature results are replaced on every pass, so after Verify they
 * describe the last signature, while CertificatePool and UsedCertificates collect over all of
 * them. Context holds the validation settings and certificate stores; ResetState recreates it and
 * wires its TLS and chain events to the forwarding handlers here.
 */
using nsoftware.SecureBlackbox;

namespace Core
{
	public class AuthenticodeVerifier2
	: ProviderSettings
	{
		/// <summary>
		/// Set by the constructor only when the owner implements ISignatureValidationEvents. While
		/// it is null, notifications are skipped and DoSignatureFound and DoTimestampFound leave
		/// the caller's flags unchanged, though HandleTlsCertNeeded still fills the client chain.
		/// </summary>
		protected internal ISignatureValidationEvents EventSink;
		/// <summary>
		/// Read from the manager after each signature in Verify, so it holds the value seen after
		/// the last signature; it stays 0 when the open fails or there are no signatures.
		/// </summary>
		protected internal int ActualChecksumValue;
		/// <summary>
		/// Verify sets it to true first and then only clears it. A failed open, zero signatures, a
		/// signature check skipped by the handler, or a nonzero signature Validity each make it
		/// false; chain and timestamp results never change it.
		/// </summary>
		protected internal bool SignaturesValid;
		/// <summary>
		/// Cleared at the start of each Verify and then filled with the certificates embedded in
		/// every signature, so it covers all signatures of the last run.
		/// </summary>
		protected internal CertificateList2 CertificatePool;
		/// <summary>
		/// Cleared with the other result lists at the start of each Verify and by ResetState;
		/// exposed through ChainCertificateList.
		/// </summary>
		protected internal CrlList ChainCertificates;
		protected internal OcspResponseList ValidationRecords;
		/// <summary>
		/// Used only when InputPath is empty and StreamInput is null, in which case Verify wraps it
		/// in a memory stream that it disposes itself. Setting it together with InputPath is not
		/// rejected, and the path wins.
		/// </summary>
		protected internal byte[] InputData;
		protected internal string InputPath;
		/// <summary>
		/// Owned by the caller: Verify reads from it but does not dispose it, and ResetState only
		/// drops the reference.
		/// </summary>
		protected internal System.IO.Stream StreamInput;
		protected internal string LabelText;
		protected internal SignatureDetails SignatureInfo;
		protected internal bool OpenResult;
		protected internal RawAttributeList PrimaryList;
		protected internal CertificateEntry SigningCert;
		/// <summary>
		/// Read from the manager right after Open, even when the open did not succeed.
		/// </summary>
		protected internal int SpecifiedChecksumValue;
		protected internal CertificateEntry TimestampCert;
		protected internal TimestampDetails TimestampInfo;
		protected internal RawAttributeList SecondaryList;
		protected internal CertificateList2 UsedCertificates;
		/// <summary>
		/// A zero date, as set by ResetState, means no fixed time. Signing-chain checks then use a
		/// valid timestamp's signing time, or else the current UTC time. Timestamp chains do not
		/// use this value.
		/// </summary>
		protected internal System.DateTime ValidationTimeValue;
		/// <summary>
		/// Handed to the manager before opening; ResetState restores its default.
		/// </summary>
		protected internal int BufferSize;
		/// <summary>
		/// When true, the manager is told to delay validation and Verify calls Validate itself on
		/// each signature whose check the handler kept.
		/// </summary>
		protected internal bool DelayVerification;
		/// <summary>
		/// Taken from the manager once Open returns without throwing. GetConfig reports it, but
		/// SetConfig has no branch for it, so setting that name goes to the base class.
		/// </summary>
		protected internal int SignatureCount;
		protected internal string TempPath;
		/// <summary>
		/// Exists only between AttachValidator and DetachValidator, which in Verify means only
		/// while the signature loop runs.
		/// </summary>
		protected internal SBCertValidator.TElX509CertificateValidator FValidator;
		/// <summary>
		/// Replaced by ResetState. Many public properties read and write it directly, so their
		/// values do not survive a reset.
		/// </summary>
		protected internal HttpsClientSettings Context;
		
		/// <summary>
		/// Builds a fresh Context and clears the results and settings held on this object. The
		/// lists must already exist, which the constructor ensures before its first call.
		/// </summary>
		internal void ResetState()
		{
			AuthenticodeVerifier2 self = this;
			
		{
				object temp;
				if(Context != null) {
					// DetachValidator works on Context.ChainState and its stores, so it has to run
					// while the old Context is still alive.
					self.DetachValidator();
					temp = Context;
					ValueUtilities.DisposeAndNull(ref temp);
					Context = (HttpsClientSettings)temp;
				}
				// Where both exist, one handler serves a Context event and the matching ChainState
				// event (handshake, established, shutdown and certificate-needed), so the sink
				// receives the same callback from either source.
				Context = new HttpsClientSettings();
				Context.RemoteHostCertificateValidated += new ServerCertValidateEvent(HandleTlsCertValidate);
				Context.TlsPrepare += new HostAbortEvent(HandleTlsHandshake);
				Context.TlsEstablished += new TlsEstablishedEvent(HandleTlsEstablished);
				Context.TlsShutdown += new HostEventHandler(HandleTlsShutdown);
				Context.CertificateNeeded += new TlsCertificateNeededHandler(HandleTlsCertNeeded);
				Context.ChainState.ChainNeeded += new ChainElementEvent(HandleChainElementNeeded);
				Context.ChainState.RetrievalRequested += new ElementEventHandler(HandleChainElementDownload);
				Context.ChainState.ProgressChanged += new ChainValidationProgressEvent(HandleChainValidationProgress);
				Context.ChainState.ErrorRaised += new ErrorEventHandler(HandleError);
				Context.ChainState.TlsPrepareRequested += new TlsHandshakeHandler(HandleTlsHandshake);
				Context.ChainState.TlsEstablishedRaised += new TlsEstablishedEventHandler(HandleTlsEstablished);
				Context.ChainState.TlsShutdownRaised += new TlsHostEvent(HandleTlsShutdown);
				Context.ChainState.ClientCertificateRequested += new HostCaNamesEvent(HandleTlsCertNeeded);
				CertificatePool.Clear();
				ChainCertificates.Clear();
				ValidationRecords.Clear();
				UsedCertificates.Clear();
				PrimaryList.Clear();
				SecondaryList.Clear();
				// Only the reference is dropped; the caller's stream is not disposed here, and
				// InputData keeps its value.
				StreamInput = null;
				// The per-signature results are passed to DisposeAndNull, and each field takes
				// back whatever that helper leaves in temp.
				temp = SignatureInfo;
				ValueUtilities.DisposeAndNull(ref temp);
				SignatureInfo = (SignatureDetails)temp;
				temp = SigningCert;
				ValueUtilities.DisposeAndNull(ref temp);
				SigningCert = (CertificateEntry)temp;
				temp = TimestampInfo;
				ValueUtilities.DisposeAndNull(ref temp);
				TimestampInfo = (TimestampDetails)temp;
				temp = TimestampCert;
				ValueUtilities.DisposeAndNull(ref temp);
				TimestampCert = (CertificateEntry)temp;
				ActualChecksumValue = 0;
				InputPath = "";
				ValidationTimeValue = ValueUtilities.ZeroDate();
				OpenResult = false;
				SignaturesValid = false;
				SpecifiedChecksumValue = 0;
				// Restores the default buffer size; DelayVerification keeps its value across a
				// reset.
				BufferSize = 1048576;
				TempPath = "";
				LabelText = "";
				SignatureCount = 0;
			}
		}
		
		/// <summary>
		/// Prepares chain checking by copying the stores into Context, creating a validator,
		/// applying Context's settings to it and attaching it to ChainState so its events reach the
		/// handlers. If any step throws, DetachValidator undoes the work before the exception is
		/// rethrown. Verify calls it only after a successful open and pairs it with DetachValidator
		/// in a finally block.
		/// </summary>
		protected internal void AttachValidator()
		{
			AuthenticodeVerifier2 self = this;
			
			try {
				Context.CopyAllStores();
				FValidator = new SBCertValidator.TElX509CertificateValidator();
				Context.ApplyCertValidatorSettings(FValidator);
				Context.ChainState.Attach(FValidator);
			} catch(System.Exception) {
				self.DetachValidator();
				throw;
			}
		}
		
		/// <summary>
		/// Undoes AttachValidator in reverse: it detaches from ChainState, disposes the validator
		/// and clears the stores. ResetState, DisposeManaged and AttachValidator's failure path
		/// call it whether or not a validator was created.
		/// </summary>
		protected internal void DetachValidator()
		{
			Context.ChainState.Detach(FValidator);
			object temp;
			temp = FValidator;
			ValueUtilities.DisposeAndNull(ref temp);
			FValidator = (SBCertValidator.TElX509CertificateValidator)temp;
			Context.ClearStores();
		}
		
		/// <summary>
		/// Reports a chain result with the subject turned into a DN string; the two numbers are
		/// passed through as Verify computed them.
		/// </summary>
		protected internal void DoChainValidated(SBRDN.TElRelativeDistinguishedName Subject, int ValidationResult, int ValidationDetails)
		{
			if(EventSink == null) {
				return;
			}
			EventSink.FireChainValidated(Subject.SaveToDNString(), ValidationResult, ValidationDetails);
		}
		
		/// <summary>
		/// The signer is identified to the sink by issuer DN, serial number and subject key
		/// identifier, the same triple the found events use.
		/// </summary>
		protected internal void DoSignatureValidated(SBPKCS7Utils.TElPKCS7Issuer Signer, int ValidationResult)
		{
			if(EventSink == null) {
				return;
			}
			EventSink.FireSignatureValidated(Signer.Issuer.SaveToDNString(), Signer.SerialNumber, Signer.SubjectKeyIdentifier, ValidationResult);
		}
		
		/// <summary>
		/// The timestamp time reaches the sink as formatted text, not as a DateTime.
		/// </summary>
		protected internal void DoTimestampValidated(SBPKCS7Utils.TElPKCS7Issuer TSA, System.DateTime Time, int ValidationResult)
		{
			if(EventSink != null) {
				EventSink.FireTimestampValidated(TSA.Issuer.SaveToDNString(), TSA.SerialNumber, TSA.SubjectKeyIdentifier, ValueUtilities.FormatDateTime(Time), ValidationResult, 0, 0);
			}
		}
		
		/// <summary>
		/// These handlers pass Context and ChainState events to EventSink unchanged. Array
		/// parameters such as accept, abort and action are the event source's own arrays, so values
		/// the sink writes into them reach the source.
		/// </summary>
		protected internal void HandleTlsCertValidate(string serverHost, string serverAddress, bool[] accept)
		{
			if(EventSink != null) {
				EventSink.FireTLSCertValidate(serverHost, serverAddress, accept);
			}
		}
		
		protected internal void HandleChainElementNeeded(int kind, string certificateName, string authorityName)
		{
			if(EventSink != null) {
				EventSink.FireChainElementNeeded(kind, certificateName, authorityName);
			}
		}
		
		protected internal void HandleChainElementDownload(int kind, string certificateName, string authorityName, string location, int[] action)
		{
			if(EventSink != null) {
				EventSink.FireChainElementDownload(kind, certificateName, authorityName, location, action);
			}
		}
		
		protected internal void HandleChainValidationProgress(string eventCode, string certificateName, string authorityName, int[] action)
		{
			if(EventSink != null) {
				EventSink.FireChainValidationProgress(eventCode, certificateName, authorityName, action);
			}
		}
		
		protected internal void HandleError(int errorCode, string description)
		{
			if(EventSink != null) {
				EventSink.FireError(errorCode, description);
			}
		}
		
		protected internal void HandleTlsHandshake(string host, bool[] abort)
		{
			if(EventSink != null) {
				EventSink.FireTLSHandshake(host, abort);
			}
		}
		
		protected internal void HandleTlsEstablished(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
		{
			if(EventSink != null) {
				EventSink.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
			}
		}
		
		protected internal void HandleTlsShutdown(string host)
		{
			if(EventSink != null) {
				EventSink.FireTLSShutdown(host);
			}
		}
		
		/// <summary>
		/// After the sink is told, every certificate in Context.ActiveCertStore is added to
		/// ChainState.ClientChain, so certificates the sink places there during the event are
		/// included. This part runs even when EventSink is null.
		/// </summary>
		protected internal void HandleTlsCertNeeded(string host, string caNames)
		{
			if(EventSink != null) {
				EventSink.FireTLSCertNeeded(host, caNames);
			}
		{
				// The do-while compares index before it is incremented. With 3 certificates, last
				// is 2 and indices 0, 1 and 2 are added; with none, last is -1 and the loop is
				// skipped.
				int last = Context.ActiveCertStore.Count - 1;
				int index = 0;
				if(index <= last) {
					do {
						Context.ChainState.ClientChain.Add((SBX509.TElX509Certificate)Context.ActiveCertStore[index].NativeCertificate, true);
					} while(index++ != last);
				}
			}
		}
		
		/// <summary>
		/// The ref flags are packed into arrays so the sink can change them, then read back. For
		/// example, a sink that clears the chain flag makes Verify check the signature but not its
		/// chain. Without a sink both flags stay as passed, which Verify sets to true.
		/// </summary>
		protected internal void DoSignatureFound(SBPKCS7Utils.TElPKCS7Issuer Signer, bool CertificateFound, ref bool ValidateSignature, ref bool ValidateChain)
		{
			if(EventSink == null) {
				return;
			}
			bool[] validateSignatureBox = ValueUtilities.PackBool(ValidateSignature);
			bool[] validateChainBox = ValueUtilities.PackBool(ValidateChain);
			EventSink.FireSignatureFound(Signer.Issuer.SaveToDNString(), Signer.SerialNumber, Signer.SubjectKeyIdentifier, CertificateFound, validateSignatureBox, validateChainBox);
			ValidateSignature = ValueUtilities.UnpackBool(validateSignatureBox);
			ValidateChain = ValueUtilities.UnpackBool(validateChainBox);
		}
		
		/// <summary>
		/// Same exchange as DoSignatureFound, for a timestamp; Verify resets both flags to true
		/// before calling it.
		/// </summary>
		protected internal void DoTimestampFound(SBPKCS7Utils.TElPKCS7Issuer Signer, bool CertificateFound, ref bool ValidateSignature, ref bool ValidateChain)
		{
			if(EventSink == null) {
				return;
			}
			bool[] validateSignatureBox = ValueUtilities.PackBool(ValidateSignature);
			bool[] validateChainBox = ValueUtilities.PackBool(ValidateChain);
			EventSink.FireTimestampFound(Signer.Issuer.SaveToDNString(), Signer.SerialNumber, Signer.SubjectKeyIdentifier, CertificateFound, validateSignatureBox, validateChainBox);
			ValidateSignature = ValueUtilities.UnpackBool(validateSignatureBox);
			ValidateChain = ValueUtilities.UnpackBool(validateChainBox);
		}
		
		/// <summary>
		/// Context's known settings are checked first, so a name Context knows shadows the local
		/// names below. Local names match case-insensitively: for example, "buffersize" returns
		/// BufferSize formatted by the converter. Anything else goes to the base class.
		/// </summary>
		protected internal override string GetConfig(string name)
		{
			string result;
			if(Context.IsKnownSetting(name)) {
				result = Context.GetSetting(name);
			} else if(ValueUtilities.EqualsIgnoreCase(name, "BufferSize")) {
				result = GetConverter().FormatLong(BufferSize);
			} else if(ValueUtilities.EqualsIgnoreCase(name, "DelayVerification")) {
				result = GetConverter().FormatBool(DelayVerification);
			} else if(ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
				result = GetConverter().FormatString(TempPath);
			} else if(ValueUtilities.EqualsIgnoreCase(name, "SignatureCount")) {
				result = GetConverter().FormatLong(SignatureCount);
			} else {
				result = base.GetConfig(name);
			}
			return result;
		}
		
		/// <summary>
		/// Mirrors GetConfig, parsing with the converter from GetConverter. SignatureCount has no
		/// branch here and falls through to base.SetConfig, so it can be read through config but
		/// not set this way.
		/// </summary>
		protected internal override void SetConfig(string name, string value)
		{
			if(Context.IsKnownSetting(name)) {
				Context.SetSetting(name, value);
			} else if(ValueUtilities.EqualsIgnoreCase(name, "BufferSize")) {
				BufferSize = GetConverter().ParseIntValue(value);
			} else if(ValueUtilities.EqualsIgnoreCase(name, "DelayVerification")) {
				DelayVerification = GetConverter().ParseBoolValue(value);
			} else if(ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
				TempPath = GetConverter().FormatRaw(value);
			} else {
				base.SetConfig(name, value);
			}
		}
		
		/// <summary>
		/// The base state is cleared first; ResetState then rebuilds Context and clears this
		/// class's results.
		/// </summary>
		protected internal override void ClearState()
		{
			AuthenticodeVerifier2 self = this;
			
			base.ClearState();
			self.ResetState();
		}
		
		/// <summary>
		/// The result lists are allocated before ResetState, which clears them. Context is set to
		/// null so that ResetState creates the first Context without detaching anything.
		/// </summary>
		public AuthenticodeVerifier2(object owner, object context)
		: base(owner, context)
		{
			AuthenticodeVerifier2 self = this;
			
		{
				if(owner is ISignatureValidationEvents) {
					EventSink = (ISignatureValidationEvents)owner;
				}
				Context = null;
				SignatureInfo = null;
				SigningCert = null;
				TimestampInfo = null;
				TimestampCert = null;
				CertificatePool = new CertificateList2();
				ChainCertificates = new CrlList();
				ValidationRecords = new OcspResponseList();
				PrimaryList = new RawAttributeList();
				SecondaryList = new RawAttributeList();
				UsedCertificates = new CertificateList2();
				self.ResetState();
				RetrieverRegistrar.GetInstance().EnsureInitialized();
			}
		}
		
		/// <summary>
		/// DetachValidator runs first because it needs Context, Context is disposed only after
		/// that, and the base class is disposed last.
		/// </summary>
		public override void DisposeManaged()
		{
			AuthenticodeVerifier2 self = this;
			
		{
				self.DetachValidator();
				object temp;
				temp = CertificatePool;
				ValueUtilities.DisposeAndNull(ref temp);
				CertificatePool = (CertificateList2)temp;
				temp = ChainCertificates;
				ValueUtilities.DisposeAndNull(ref temp);
				ChainCertificates = (CrlList)temp;
				temp = ValidationRecords;
				ValueUtilities.DisposeAndNull(ref temp);
				ValidationRecords = (OcspResponseList)temp;
				temp = SignatureInfo;
				ValueUtilities.DisposeAndNull(ref temp);
				SignatureInfo = (SignatureDetails)temp;
				temp = SigningCert;
				ValueUtilities.DisposeAndNull(ref temp);
				SigningCert = (CertificateEntry)temp;
				temp = TimestampInfo;
				ValueUtilities.DisposeAndNull(ref temp);
				TimestampInfo = (TimestampDetails)temp;
				temp = TimestampCert;
				ValueUtilities.DisposeAndNull(ref temp);
				TimestampCert = (CertificateEntry)temp;
				temp = UsedCertificates;
				ValueUtilities.DisposeAndNull(ref temp);
				UsedCertificates = (CertificateList2)temp;
				temp = Context;
				ValueUtilities.DisposeAndNull(ref temp);
				Context = (HttpsClientSettings)temp;
				temp = PrimaryList;
				ValueUtilities.DisposeAndNull(ref temp);
				PrimaryList = (RawAttributeList)temp;
				temp = SecondaryList;
				ValueUtilities.DisposeAndNull(ref temp);
				SecondaryList = (RawAttributeList)temp;
				base.DisposeManaged();
			}
		}
		
		/// <summary>
		/// Both methods pass the shared VerifierFactory instance to the static descriptor methods
		/// at the end of this class.
		/// </summary>
		public static void RegisterFactory()
		{
			RegisterDescriptor(AuthenticodeVerifier2.VerifierFactory.Instance88);
		}
		
		public static void UnregisterFactory()
		{
			UnregisterDescriptor(AuthenticodeVerifier2.VerifierFactory.Instance88);
		}
		
		/// <summary>
		/// Needs exactly one source: a file name, a stream, or non-empty bytes. Naming both a file
		/// and a stream is rejected, and a named file must exist. If bytes are set as well, the
		/// file name wins over them, and a stream wins over bytes. Per-signature results are
		/// disposed and replaced at the start of each pass of the loop.
		/// </summary>
		public void Verify()
		{
			AuthenticodeVerifier2 self = this;
			
			if(ValueUtilities.IsNullOrEmptyString(InputPath) && (StreamInput == null) && (InputData == null || InputData.Length == 0)) {
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			if(!ValueUtilities.IsNullOrEmptyString(InputPath) && (StreamInput != null)) {
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if(!ValueUtilities.IsNullOrEmptyString(InputPath) && !System.IO.File.Exists(InputPath)) {
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
			}
			SignaturesValid = true;
			ActualChecksumValue = 0;
			CertificatePool.Clear();
			ChainCertificates.Clear();
			ValidationRecords.Clear();
			SignatureCount = 0;
			OpenResult = false;
			SpecifiedChecksumValue = 0;
			UsedCertificates.Clear();
		{
				SBAuthenticode.TTalveLixManager manager = null;
				int index;
				SBAuthenticode.TTalveLixSignature signature;
				bool validateSignature;
				bool validateChain;
				System.IO.Stream source = null;
				// For a path, source stays null and the manager opens the file itself. Otherwise
				// the caller's stream is used, or the bytes are wrapped in a new memory stream
				// that the outermost finally disposes.
				if(ValueUtilities.IsNullOrEmptyString(InputPath)) {
					if(StreamInput == null) {
						source = StreamUtils.CreateMemoryStream(InputData);
					} else {
						source = StreamInput;
					}
				}
				try {
					manager = new SBAuthenticode.TTalveLixManager();
					try {
						manager.BufferSize = BufferSize;
						manager.DelayValidation = DelayVerification;
						// An exception from opening is handed to StreamUtils.RethrowIfError. If
						// that returns, OpenResult is still false and the run ends below with
						// SignaturesValid false.
						try {
							if(!ValueUtilities.IsNullOrEmptyString(InputPath)) {
								OpenResult = manager.Open(InputPath);
							} else {
								OpenResult = manager.Open(source);
							}
							SignatureCount = manager.SignatureCount;
						} catch(System.Exception ex) {
							StreamUtils.RethrowIfError(ex);
						}
						try {
							SpecifiedChecksumValue = (int)manager.SpecifiedChecksum;
							self.RaiseIntercept(0, "AuthenticodeVerifier.Manager", manager);
							// An input that opens but has no signatures is reported as invalid.
							// With SignatureCount 0, SignaturesValid becomes false and the
							// validator is still attached, but the loop is skipped because
							// lastIndex is -1.
							if(!OpenResult || (manager.SignatureCount == 0)) {
								SignaturesValid = false;
							}
							// Returning here still runs the finally blocks that close and dispose
							// the manager and any memory stream created above.
							if(!OpenResult) {
								return;
							}
							self.AttachValidator();
							try {
							{
									// Same do-while form as in HandleTlsCertNeeded: index runs
									// from 0 to SignatureCount - 1.
									int lastIndex = manager.SignatureCount - 1;
									index = 0;
									if(index <= lastIndex) {
										do {
										{
												object temp;
												// The previous signature's results are disposed
												// first, so after the loop these fields hold only
												// the last signature's results; earlier signatures
												// are reported only through events.
												temp = SignatureInfo;
												ValueUtilities.DisposeAndNull(ref temp);
												SignatureInfo = (SignatureDetails)temp;
												temp = SigningCert;
												ValueUtilities.DisposeAndNull(ref temp);
												SigningCert = (CertificateEntry)temp;
												temp = TimestampInfo;
												ValueUtilities.DisposeAndNull(ref temp);
												TimestampInfo = (TimestampDetails)temp;
												temp = TimestampCert;
												ValueUtilities.DisposeAndNull(ref temp);
												TimestampCert = (CertificateEntry)temp;
												Context.ResetLabel();
												signature = manager[index];
												self.RaiseIntercept(0, "AuthenticodeVerifier.Signature", signature);
												// Appends to CertificatePool without clearing it, so
												// the pool collects certificates from all
												// signatures.
												StorageCopier.CopyCertificates((SBCustomCertStorage.TElCustomCertStorage)signature.Certificates, CertificatePool, false);
												validateSignature = true;
												validateChain = true;
												// The flag tells whether the signature carries its
												// signing certificate. The handler may
												// clear either ref flag to skip signature or chain
												// checks for this signature.
												self.DoSignatureFound(signature.Signer, !(signature.SigningCertificate == null), ref validateSignature, ref validateChain);
												// In delayed mode the manager does not check
												// signatures on open, so the check happens here. The
												// actual checksum is read from the manager afterwards.
												if(DelayVerification && validateSignature) {
													signature.Validate();
												}
												ActualChecksumValue = (int)manager.ActualChecksum;
												// Skipping the signature check counts as a failure.
												// It also skips the chain and timestamp work for
												// this signature, which sits inside the else branch,
												// and SignatureInfo is not rebuilt for it.
												if(!validateSignature) {
													SignaturesValid = false;
												} else {
													SignatureInfo = new SignatureDetails();
													SignatureInfo.AssignSignature(signature);
													// SigningCert is filled only when the signature
													// carries its certificate, by cloning it into a new
													// CertificateEntry.
													if(signature.SigningCertificate != null) {
														SigningCert = new CertificateEntry();
														signature.SigningCertificate.Clone((SBX509.TElX509Certificate)SigningCert.NativeCertificate, false);
													}
													self.DoSignatureValidated(signature.Signer, SignatureInfo.Validity);
													// Any nonzero Validity counts as invalid.
													if(SignatureInfo.Validity != 0) {
														SignaturesValid = false;
													}
													// The chain is checked only when the handler kept
													// the chain flag and a signing certificate is
													// present.
													if(validateChain && (signature.SigningCertificate != null)) {
														self.RaiseIntercept(0, "AuthenticodeVerifier.BeforeSignatureChainValidate.Validator", FValidator);
														System.DateTime validationMoment;
														// An explicit ValidationTime wins; otherwise the
														// timestamp's signing time is used if the timestamp
														// validated; otherwise the current UTC time. For
														// example, with no ValidationTime and a valid
														// timestamp at time T, the chain is checked at T,
														// while an invalid timestamp makes it use the
														// current time.
														if(!ValueUtilities.IsZeroDate(ValidationTimeValue)) {
															validationMoment = ValidationTimeValue;
														} else if(signature.Timestamp != null && signature.Timestamp.Validity == SBAuthenticode.TSBAuthenticodeValidity.acvValid) {
															validationMoment = signature.Timestamp.SigningTime;
														} else {
															validationMoment = SBDateUtils.__Global.DateTimeUtcNow();
														}
														// Starting values, which Validate overwrites through
														// its ref parameters.
														SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
														int reason = 0;
														FValidator.Validate(signature.SigningCertificate, (SBCustomCertStorage.TElCustomCertStorage)signature.Certificates, false, validationMoment, ref validity, ref reason);
														// The chain outcome passes through Context's
														// ChainDepthLimit, ExtraChainFlags and ConfigLabel
														// into SignatureInfo's Version, Flags and Comment.
														// AuthenticodeSignature exposes these as
														// ChainValidationResult, ChainValidationDetails and
														// ValidationLog.
														Context.ChainDepthLimit = CryptoHelpers.ConvertCertificateValidity(validity);
														Context.ExtraChainFlags = CryptoHelpers.PassThroughInt(reason);
														Context.ConfigLabel = FValidator.InternalLogger.Log.Text;
														SignatureInfo.Version = Context.ChainDepthLimit;
														SignatureInfo.Flags = Context.ExtraChainFlags;
														SignatureInfo.Comment = Context.ConfigLabel;
														// UsedCertificates likewise collects across all
														// signatures and timestamps of the run.
														StorageCopier.CopyCertificates((SBCustomCertStorage.TElCustomCertStorage)FValidator.UsedCertificates, UsedCertificates, false);
														self.DoChainValidated(signature.SigningCertificate.SubjectRDN, Context.ChainDepthLimit, Context.ExtraChainFlags);
													}
													// A timestamp is processed only for a signature
													// whose check was not skipped. Its flags start at
													// true again, whatever was chosen for the signature.
													if(signature.Timestamp != null) {
														self.RaiseIntercept(0, "AuthenticodeVerifier.Timestamp", signature.Timestamp);
														validateSignature = true;
														validateChain = true;
														self.DoTimestampFound(signature.Timestamp.Signer, !(signature.Timestamp.SigningCertificate == null), ref validateSignature, ref validateChain);
														// If the sink skips the timestamp check,
														// TimestampInfo is not filled for this signature and
														// its chain is not checked either.
														if(validateSignature) {
															TimestampInfo = new TimestampDetails();
															TimestampInfo.HashAlgorithm = CryptoHelpers.GetHashAlgorithmName(signature.Timestamp.SignatureDigestAlgorithm);
															TimestampInfo.SetTime(signature.Timestamp.SigningTime);
															TimestampInfo.TimestampTypeCode = CommonHelpers.AuthenticodeTimestampTypeToInt(signature.Timestamp.TimestampType);
															TimestampInfo.SignatureValidity = CommonHelpers.ValidityToValidationResult(signature.Timestamp.Validity);
															TimestampInfo.SignatureValidity = CommonHelpers.ValidityToValidationResult(signature.Timestamp.Validity);
															// Only a valid timestamp sets the signature's
															// validated time, which AuthenticodeSignature
															// reports as ValidatedSigningTime.
															if(signature.Timestamp.Validity == SBAuthenticode.TSBAuthenticodeValidity.acvValid) {
																SignatureInfo.ValidationTime = signature.Timestamp.SigningTime;
															}
															// TimestampCert is set only when the timestamp
															// carries a signing certificate, so
															// HasTimestampCertificate reflects the last
															// signature's timestamp.
															if(signature.Timestamp.SigningCertificate != null) {
																TimestampCert = new CertificateEntry();
																signature.Timestamp.SigningCertificate.Clone((SBX509.TElX509Certificate)TimestampCert.NativeCertificate, false);
															}
															self.DoTimestampValidated(signature.Timestamp.Signer, signature.Timestamp.SigningTime, TimestampInfo.SignatureValidity);
															if(validateChain && (signature.Timestamp.SigningCertificate != null)) {
																// The signature's certificate collection also serves
																// as the extra store for the timestamp chain.
																self.RaiseIntercept(0, "AuthenticodeVerifier.BeforeTimestampChainValidate.Validator", FValidator);
																SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
																int reason = 0;
																// The timestamp chain is checked at the timestamp's
																// own signing time; its outcome is stored on TimestampInfo
																// and a chain event is raised for it.
																FValidator.Validate(signature.Timestamp.SigningCertificate, (SBCustomCertStorage.TElCustomCertStorage)signature.Certificates, false, signature.Timestamp.SigningTime, ref validity, ref reason);
																TimestampInfo.ChainValidationResult = CryptoHelpers.ConvertCertificateValidity(validity);
																TimestampInfo.ChainDetails = CryptoHelpers.PassThroughInt(reason);
																StorageCopier.CopyCertificates((SBCustomCertStorage.TElCustomCertStorage)FValidator.UsedCertificates, UsedCertificates, false);
																self.DoChainValidated(signature.Timestamp.SigningCertificate.SubjectRDN, TimestampInfo.ChainValidationResult, TimestampInfo.ChainDetails);
															}
														}
													}
												}
											}
										} while(index++ != lastIndex);
									}
								}
							} finally {
								// Runs whether the loop finishes or throws, so the validator is
								// detached before the manager is closed.
								self.DetachValidator();
							}
						} finally {
							manager.Close();
						}
					} finally {
						object temp;
						temp = manager;
						ValueUtilities.DisposeAndNull(ref temp);
						manager = (SBAuthenticode.TTalveLixManager)temp;
					}
				} finally {
					// Only a stream created by this method is disposed; the caller's StreamInput
					// stays open.
					if(source != null && !(source == StreamInput)) {
						object temp;
						temp = source;
						ValueUtilities.DisposeAndNull(ref temp);
						source = (System.IO.Stream)temp;
						source = null;
					}
				}
			}
		}
		
		public int GetActualChecksum()
		{
			int result = ActualChecksumValue;
			return result;
		}
		
		public bool GetSignaturesValid()
		{
			bool result = SignaturesValid;
			return result;
		}
		
		/// <summary>
		/// Several accessors read or write Context properties under different names: for example,
		/// InputCertificates maps to Context.BlockedCertificates, TrustedCertificates to
		/// Context.KnownCRLs, and MaxSignatureCount to Context.ValidationMode. Values set through
		/// them are lost when ResetState replaces Context.
		/// </summary>
		public CertificateList2 GetInputCertificates()
		{
			CertificateList2 result = Context.BlockedCertificates;
			return result;
		}
		
		public CertificateList2 GetCertificatePool()
		{
			CertificateList2 result = CertificatePool;
			return result;
		}
		
		public CrlList GetChainCertificates()
		{
			CrlList result = ChainCertificates;
			return result;
		}
		
		public bool GetContextFlag()
		{
			bool result = Context.RequireFullChain;
			return result;
		}
		
		public byte[] GetInputBytes()
		{
			byte[] result = InputData;
			return result;
		}
		
		public string GetInputFileName()
		{
			string result = InputPath;
			return result;
		}
		
		public System.IO.Stream GetInputStream()
		{
			System.IO.Stream result = StreamInput;
			return result;
		}
		
		public CertificateList2 GetLookupCertificates()
		{
			CertificateList2 result = Context.KnownCertificates;
			return result;
		}
		
		public CrlList GetTrustedCertificates()
		{
			CrlList result = Context.KnownCRLs;
			return result;
		}
		
		public OcspResponseList GetValidationRecordList()
		{
			OcspResponseList result = Context.KnownOCSPs;
			return result;
		}
		
		public OcspResponseList GetLocalValidationRecords()
		{
			OcspResponseList result = ValidationRecords;
			return result;
		}
		
		public bool GetPolicyFlag()
		{
			bool result = Context.PartialChainAllowed;
			return result;
		}
		
		public string GetLabel()
		{
			string result = LabelText;
			return result;
		}
		
		public ProxyOptions GetValidationTrace()
		{
			ProxyOptions result = Context.ValidationCacheState;
			return result;
		}
		
		public int GetMaxSignatureCount()
		{
			int result = Context.ValidationMode;
			return result;
		}
		
		public SignatureDetails GetCurrentSignature()
		{
			SignatureDetails result = SignatureInfo;
			return result;
		}
		
		public bool GetOpenSucceeded()
		{
			bool result = OpenResult;
			return result;
		}
		
		public RawAttributeList GetPrimaryItems()
		{
			RawAttributeList result = PrimaryList;
			return result;
		}
		
		public CertificateEntry GetSigningCertificate()
		{
			CertificateEntry result = SigningCert;
			return result;
		}
		
		public SocketSettingsStore GetSettingsRecord()
		{
			SocketSettingsStore result = Context.RevocationCacheState;
			return result;
		}
		
		public int GetSpecifiedChecksum()
		{
			int result = SpecifiedChecksumValue;
			return result;
		}
		
		public TimestampDetails GetCurrentTimestamp()
		{
			TimestampDetails result = TimestampInfo;
			return result;
		}
		
		/// <summary>
		/// True only when the last processed signature had a timestamp with a signing certificate
		/// and the timestamp check was not skipped.
		/// </summary>
		public bool HasTimestampCertificate()
		{
			bool result = (TimestampCert != null);
			return result;
		}
		
		public CertificateList2 GetCertificateList()
		{
			CertificateList2 result = Context.ActiveCertStore;
			return result;
		}
		
		public CertificateList2 GetRevokedCertificates()
		{
			CertificateList2 result = Context.ChainCertStore;
			return result;
		}
		
		public TlsSettingsData GetRevocationSettings()
		{
			TlsSettingsData result = Context.NetworkSettingsState;
			return result;
		}
		
		public CertificateList2 GetCertificateSettings()
		{
			CertificateList2 result = Context.TrustedCertificates;
			return result;
		}
		
		public CertificateEntry GetTimestampCertificate()
		{
			CertificateEntry result = TimestampCert;
			return result;
		}
		
		public RawAttributeList GetSecondaryItems()
		{
			RawAttributeList result = SecondaryList;
			return result;
		}
		
		public string GetValidationTimeText()
		{
			string result = ValueUtilities.FormatDateTime(ValidationTimeValue);
			return result;
		}
		
		public void SetInputCertificates(CertificateList2 value)
		{
			Context.BlockedCertificates = value;
		}
		
		public void SetContextFlag(bool value)
		{
			Context.RequireFullChain = value;
		}
		
		public void SetInputBytes(byte[] value)
		{
			InputData = ValueUtilities.CloneBytes(value);
		}
		
		public void SetInputFileName(string value)
		{
			InputPath = value;
		}
		
		public void SetInputStream(System.IO.Stream value)
		{
			StreamInput = value;
		}
		
		public void SetLookupCertificates(CertificateList2 value)
		{
			Context.KnownCertificates = value;
		}
		
		public void SetTrustedCertificates(CrlList value)
		{
			Context.KnownCRLs = value;
		}
		
		public void SetValidationRecords(OcspResponseList value)
		{
			Context.KnownOCSPs = value;
		}
		
		public void SetPolicyFlag(bool value)
		{
			Context.PartialChainAllowed = value;
		}
		
		public void SetLabel(string value)
		{
			LabelText = value;
		}
		
		public void SetMaxSignatureCount(int value)
		{
			Context.ValidationMode = value;
		}
		
		public void SetCertificateList(CertificateList2 value)
		{
			Context.ActiveCertStore = value;
		}
		
		public void SetCertificateSettings(CertificateList2 value)
		{
			Context.TrustedCertificates = value;
		}
		
		public void SetValidationTime(string value)
		{
			ValidationTimeValue = ValueUtilities.ParseDateTime(value);
		}
		
		/// <summary>
		/// The properties below only delegate to the Get and Set methods above; the read-only ones
		/// report results of the last Verify.
		/// </summary>
		public int ActualChecksum
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetActualChecksum();
			}
		}
		
		public bool AreSignaturesValid
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetSignaturesValid();
			}
		}
		
		public CertificateList2 Certificates
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetCertificatePool();
			}
		}
		
		public CrlList ChainCertificateList
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetChainCertificates();
			}
		}
		
		public bool ContextFlag
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetContextFlag();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetContextFlag(value);
			}
		}
		
		public byte[] InputBytes
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetInputBytes();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetInputBytes(value);
			}
		}
		
		public string InputFileName
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetInputFileName();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetInputFileName(value);
			}
		}
		
		public System.IO.Stream InputStream
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetInputStream();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetInputStream(value);
			}
		}
		
		public CertificateList2 CertificateSettings
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetCertificateSettings();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetCertificateSettings(value);
			}
		}
		
		public CertificateList2 LookupCertificates
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetLookupCertificates();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetLookupCertificates(value);
			}
		}
		
		public CertificateList2 InputCertificates
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetInputCertificates();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetInputCertificates(value);
			}
		}
		
		public CrlList TrustedCertificates
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetTrustedCertificates();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetTrustedCertificates(value);
			}
		}
		
		public OcspResponseList ValidationRecordList
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetValidationRecordList();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetValidationRecords(value);
			}
		}
		
		public OcspResponseList LocalValidationRecords
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetLocalValidationRecords();
			}
		}
		
		public string Label
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetLabel();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetLabel(value);
			}
		}
		
		public ProxyOptions ValidationTrace
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetValidationTrace();
			}
		}
		
		public SocketSettingsStore SettingsRecord
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetSettingsRecord();
			}
		}
		
		public SignatureDetails CurrentSignature
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetCurrentSignature();
			}
		}
		
		public bool OpenSucceeded
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetOpenSucceeded();
			}
		}
		
		public RawAttributeList PrimaryItems
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetPrimaryItems();
			}
		}
		
		public CertificateEntry SigningCertificate
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetSigningCertificate();
			}
		}
		
		public int SpecifiedChecksum
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetSpecifiedChecksum();
			}
		}
		
		public bool HasTimestampCertificate2
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.HasTimestampCertificate();
			}
		}
		
		public TimestampDetails CurrentTimestamp
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetCurrentTimestamp();
			}
		}
		
		public CertificateList2 CertificateList
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetCertificateList();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetCertificateList(value);
			}
		}
		
		public CertificateList2 RevokedCertificates
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetRevokedCertificates();
			}
		}
		
		public TlsSettingsData RevocationSettings
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetRevocationSettings();
			}
		}
		
		public CertificateEntry TimestampCertificate
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetTimestampCertificate();
			}
		}
		
		public RawAttributeList SecondaryItems
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetSecondaryItems();
			}
		}
		
		public string ValidationTime
		{
			get {
					AuthenticodeVerifier2 self = this;
					return self.GetValidationTimeText();
			}
			set {
					AuthenticodeVerifier2 self = this;
					self.SetValidationTime(value);
			}
		}
		
		/// <summary>
		/// Returns the factory singleton, so GetConfig and SetConfig format and parse values
		/// through it.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return AuthenticodeVerifier2.VerifierFactory.Instance88;
		}
		
		public static void RegisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}
		
		public static void UnregisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}
		
		
		/// <summary>
		/// Instance88 is created once, in the static constructor, and is shared by GetConverter and
		/// the registration methods. CreateComponent builds a verifier for the given owner and
		/// context.
		/// </summary>
		public class VerifierFactory
		: ProviderSettings.ProviderFactory
		{
			public static readonly AuthenticodeVerifier2.VerifierFactory Instance88;
			
			protected internal VerifierFactory()
			{
			}
			
			static VerifierFactory()
			{
				Instance88 = new AuthenticodeVerifier2.VerifierFactory();
			}
			
			public override System.Type GetComponentType()
			{
				return typeof(AuthenticodeVerifier2);
			}
			
			public override object CreateComponent(object owner, object context)
			{
				return new AuthenticodeVerifier2(owner, context);
			}
			
			public override void Open2()
			{
				AuthenticodeVerifier2.RegisterDescriptor(this);
			}
			
			public override void Close2()
			{
				AuthenticodeVerifier2.UnregisterDescriptor(this);
			}
		}
	}
}
