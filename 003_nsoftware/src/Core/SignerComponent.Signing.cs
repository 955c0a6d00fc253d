/*
 * Signs, MACs, timestamps and countersigns data taken from a file, a caller stream or a byte array
 * by driving a shared TElMessageSigner, and runs a two-step remote (async) signing flow whose
 * pending state travels as a string. Public entry points check the input and output choice, pick
 * the operation from SignatureKind, and call PrepareSigner to load certificates, attributes and
 * the timestamp client into FMessageSigner. They then open the streams, raise an intercept hook
 * and run the signer. Each operation resets OutputBytes and TlsSession first, clears FSigningCerts
 * afterwards, and disposes only streams it opened itself. The event handlers wired in ResetState
 * route progress, TSP requests and TLS certificate validation to the optional Notifier.
 */
using System;
using System.Runtime.CompilerServices;

namespace Core
{
	[TypeInfoAttribute("MessageSigner", 277, "")]
	public partial class SignerComponent : ProviderSettings
	{
		
		/// <summary>
		/// Event sink, set only when the owner passed to the constructor implements ITlsSignEvents;
		/// every handler checks it for null before firing.
		/// </summary>
		protected internal ITlsSignEvents Notifier;
		
		/// <summary>
		/// The signer that does the actual work; ResetState recreates it, so its hash, MAC, PSS,
		/// content type and signing-time settings return to its own defaults on every reset.
		/// </summary>
		protected internal SBMessages.TElMessageSigner FMessageSigner;
		
		/// <summary>
		/// Scratch storage handed to FMessageSigner as CertStorage or RecipientCerts; PrepareSigner
		/// refills it and each operation's finally block clears it.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FSigningCerts;
		
		/// <summary>
		/// TSP client attached when TspServerUrl is set; its BeforeAttempt, OnTimestampNeeded and
		/// OnTSPError events go to HandleBeforeTimestamp, HandleTimestampNeeded and HandleTspError.
		/// </summary>
		protected internal FileTspClient TimestampClient;
		
		/// <summary>
		/// Attribute list that callers fill through AddAttribute or the AuthenticatedAttributes
		/// property.
		/// </summary>
		protected internal RawAttributeList AuthAttributes;
		
		/// <summary>
		/// Either the same object as AuthAttributes or null after SetAuthenticatedAttributes(null);
		/// PrepareSigner copies from this alias, not from AuthAttributes itself.
		/// </summary>
		protected internal RawAttributeList AuthAttributesCopy;
		
		/// <summary>
		/// Unauthenticated counterpart of AuthAttributes, filled by AddAttribute when Authenticated
		/// is false.
		/// </summary>
		protected internal RawAttributeList UnauthAttributes;
		
		/// <summary>
		/// Alias of UnauthAttributes, or null after SetUbribemexatedAttributes(null); read by
		/// PrepareSigner.
		/// </summary>
		protected internal RawAttributeList UnauthAttributesCopy;
		
		/// <summary>
		/// Selects the operation in Sign: 1 raw RSA signature, 2 embedded, 3 detached, 4 embedded
		/// MAC, 5 detached MAC; any other value throws. ResetState sets 2.
		/// </summary>
		protected internal int SignatureKind;
		
		/// <summary>
		/// Owned holder that SetSignerCertificate copies into; SignerCert then points at it.
		/// </summary>
		protected internal CertificateEntry SignerCertHolder;
		
		/// <summary>
		/// Null when no signer certificate is set, otherwise the same object as SignerCertHolder.
		/// </summary>
		protected internal CertificateEntry SignerCert;
		
		protected internal CertificateEntry RecipientCertHolder;
		
		/// <summary>
		/// Recipient certificate for the MAC modes, following the same holder and alias pattern as
		/// SignerCert.
		/// </summary>
		protected internal CertificateEntry RecipientCert;
		
		protected internal CertificateList2 ExtraCerts;
		
		/// <summary>
		/// Alias of ExtraCerts, or null after SetExtraCertificates(null); PrepareSigner adds its
		/// entries to FSigningCerts only when it is non-null.
		/// </summary>
		protected internal CertificateList2 ExtraCertsRef;
		
		/// <summary>
		/// Input sources, in the order the operations check them: a non-empty file name wins, then
		/// InputStream, and InputBytes is used only when both are absent.
		/// </summary>
		protected internal string InputFileName;
		
		/// <summary>
		/// Output targets: a non-empty file name wins, then OutputStream; with neither, output goes
		/// to an internal MemoryStream that is copied into OutputBytes.
		/// </summary>
		protected internal string OutputFileName;
		
		protected internal System.IO.Stream InputStream;
		
		protected internal System.IO.Stream OutputStream;
		
		protected internal byte[] InputBytes;
		
		/// <summary>
		/// Reset to empty at the start of each operation and filled only when output went to the
		/// internal memory stream.
		/// </summary>
		protected internal byte[] OutputBytes;
		
		protected internal string TempPath;
		
		/// <summary>
		/// Passed to both the RSA crypto object and FMessageSigner as InputIsHash, so the same
		/// input flag applies on every signing path.
		/// </summary>
		protected internal bool InputIsHash;
		
		/// <summary>
		/// Settings for the remote signing flow; InitiateAsyncSign maps its Title, Url, Tag,
		/// CodePage, Code, Notes, Description, Priority and Version fields onto the request and the
		/// state encoding.
		/// </summary>
		protected internal ExternalCryptoSettings AsyncSettings;
		
		protected internal string TspServerUrl;
		
		protected internal string TspHashAlgorithm;
		
		protected internal string TspReqPolicy;
		
		/// <summary>
		/// Shared between the config settings and HandleTimestampNeeded: cleared before each
		/// timestamp request and, when a handler fills it, written to the TSP response stream in
		/// place of a server reply.
		/// </summary>
		protected internal string TimestampResponse;
		
		/// <summary>
		/// Copied into the TSP client's MaxAttempts before each attempt and on each TSP error;
		/// ResetState sets 1.
		/// </summary>
		protected internal int TspAttemptCount;


        /// <summary>
        /// HTTP, cookie and validation settings that HandleBeforeTimestamp applies to the TSP
        /// client's HTTPS client through HttpProxyConfigurator.
        /// </summary>
        protected internal ProxyOptions HttpClientSettings;

        protected internal SocketSettingsStore CookieCacheStore;

        protected internal TlsSettingsData ValidationSettings;

        /// <summary>
        /// Bound to the certificate validator of the running TLS handshake: attached in the
        /// prepared callback, detached in the finished callback, recreated by ResetState.
        /// </summary>
        protected internal CertValidatorBinding CertValidatorTrackerField;



        /// <summary>
        /// Certificates offered as the TLS client chain once a server certificate is accepted;
        /// NativeExtraCertsRef is null after SetNativeExtraCertificates(null), and an empty chain
        /// is offered then.
        /// </summary>
        protected internal CertificateList2 NativeExtraCerts;
        
        protected internal CertificateList2 NativeExtraCertsRef;
        
        /// <summary>
        /// Every server certificate seen during TLS validation is copied here; PrepareSigner clears
        /// it at the start of each operation.
        /// </summary>
        protected internal CertificateList2 CollectedCerts;
        
        /// <summary>
        /// Storage assigned to the TLS client's ClientCertStorage after a server certificate is
        /// accepted.
        /// </summary>
        protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeTLSClientChain;

        /// <summary>
        /// Collects TLS details (client-auth request, validation log, chain result); Initialize
        /// runs at the start of each operation and before each network timestamp attempt.
        /// </summary>
        protected internal ConnectionInfoCore TlsSession;
		/// <summary>
		/// Wraps Name and Value into a new attribute, appends it to the unauthenticated or
		/// authenticated list and returns what AppendReference returns. If setting the fields or
		/// appending throws, the new attribute is disposed and the exception rethrown. The lists
		/// reach the signer only through the alias fields read in PrepareSigner.
		/// </summary>
		[MethodInfoAttribute("AddAttribute")]
		
		public int AddAttribute(string Name, byte[] Value, bool Authenticated)
		{
			Signature2 attribute = new Signature2();
			try
			{
				attribute.Tag = Name;
				attribute.Content = Value;
				if (!Authenticated)
				{
					return UnauthAttributes.AppendReference(attribute);
				}
				else
				{
					return AuthAttributes.AppendReference(attribute);
				}
			}
			catch (Exception)
			{
				// DisposeAndNull takes an object by ref, hence the round trip through temp; every
				// disposal in this class uses the same pattern.
				object temp = attribute;
				ValueUtilities.DisposeAndNull(ref temp);
				attribute = (Signature2) temp;
				throw;
			}
		}
		
		/// <summary>
		/// Produces a bare signature of the input with the signer certificate's RSA key material,
		/// bypassing PrepareSigner, attributes and timestamping; only the hash algorithm is taken
		/// from FMessageSigner. It throws when no signer certificate is set or its key is not RSA.
		/// </summary>
		protected internal void SignWithRsa()
		{
			SignerComponent self = this;

			if (SignerCert == null)
			{
				ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
			}

			var key = SignerCert.NativeCertificate;
			if (!(key.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
				ValueUtilities.ThrowWithCode(1048578, "PKCS#1 signature requires an RSA certificate");

			SBPublicKeyCrypto.TElRSAPublicKeyCrypto crypto;

			System.IO.Stream inputStream, outputStream;
			object temp;
			bool ownsInput;
			// A file name takes precedence; a stream opened from the file or wrapped around
			// InputBytes is disposed here, while a caller-supplied InputStream is left open.
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName))
			{
				inputStream = ValueUtilities.OpenFileRead(InputFileName);
				ownsInput = true;
			}
			else if (InputStream == null)
			{
				// Reached only when InputStream is null; Sign has already rejected the case where
				// InputBytes is also null or empty.
				inputStream = StreamUtils.WrapBytesAsStream(InputBytes);
				ownsInput = true;
			}
			else
			{
				inputStream = InputStream;
				ownsInput = false;
			}
			try
			{
				// Cleared before signing so that, once signing starts, a previous run's result is
				// never left in OutputBytes.
				OutputBytes = ValueUtilities.EmptyBytes();
				TlsSession.Initialize();
				bool ownsOutput;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFileName))
				{
					outputStream = ValueUtilities.CreateFileWrite(OutputFileName);
					ownsOutput = true;
				}
				else if (OutputStream == null)
				{
					outputStream = new System.IO.MemoryStream();
					ownsOutput = true;
				}
				else
				{
					outputStream = OutputStream;
					ownsOutput = false;
				}
				try
				{
					crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
					try
					{
						crypto.KeyMaterial = key.KeyMaterial;
						crypto.HashAlgorithm = FMessageSigner.HashAlgorithm;
						crypto.InputIsHash = InputIsHash;
						// Gives intercept hooks a chance to adjust the crypto object after the
						// component's settings are applied and before it signs.
						self.RaiseIntercept(0, "MessageSigner.BeforeSign.RSAPublicKeyCrypto", crypto);
						crypto.SignDetached(inputStream, outputStream, 0);
					}
					finally
					{
						temp = crypto;
						ValueUtilities.DisposeAndNull(ref temp);
						crypto = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto) temp;
					}
				}
				finally
				{
					// The finally block also runs on failure, so OutputBytes then receives
					// whatever was written before the error; only the internal MemoryStream is
					// read back, matching the output choice above.
					if (ValueUtilities.IsNullOrEmptyString(OutputFileName) && OutputStream == null)
					{
						OutputBytes = StreamUtils.ReadStreamToBytes(outputStream);
					}
					// Streams opened here are disposed; a caller's OutputStream stays open for the
					// caller.
					if (ownsOutput)
					{
						temp = outputStream;
						ValueUtilities.DisposeAndNull(ref temp);
						outputStream = (System.IO.Stream) temp;
					}
				}
			}
			finally
			{
				if (ownsInput)
				{
					temp = inputStream;
					ValueUtilities.DisposeAndNull(ref temp);
					inputStream = (System.IO.Stream) temp;
				}
			}
		}
		
		/// <summary>
		/// Signs with the public-key signature type, passing true as the third Sign argument;
		/// SignDetached differs only by passing false. PrepareSigner must run first because it
		/// fills FSigningCerts and the attributes, and the outer finally clears FSigningCerts again
		/// so no certificates stay in the signer's storage between calls.
		/// </summary>
		protected internal void SignEmbedded()
		{
			SignerComponent self = this;
			self.PrepareSigner(false, false);
			OutputBytes = ValueUtilities.EmptyBytes();
			TlsSession.Initialize();
			System.IO.Stream inputStream, outputStream;
			int errorCode;
			object temp;
			bool ownsInput;
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName))
			{
				inputStream = StreamUtils.OpenReadStream(InputFileName);
				ownsInput = true;
			}
			else if (InputStream == null)
			{
				inputStream = StreamUtils.CreateMemoryStream(InputBytes);
				ownsInput = true;
			}
			else
			{
				inputStream = InputStream;
				ownsInput = false;
			}
			try
			{
				bool ownsOutput;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFileName))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFileName);
					ownsOutput = true;
				}
				else if (OutputStream == null)
				{
					outputStream = new System.IO.MemoryStream();
					ownsOutput = true;
				}
				else
				{
					outputStream = OutputStream;
					ownsOutput = false;
				}
				try
				{
					// Intercept hooks see FMessageSigner fully prepared, just before it signs.
					self.RaiseIntercept(0, "MessageSigner.BeforeSign.MessageSigner", FMessageSigner);
					errorCode = FMessageSigner.Sign(inputStream, outputStream, true, 0);
					// The signer reports failure through a non-zero code rather than an exception;
					// it is turned into a coded exception here.
					if (errorCode != 0)
					{
						ValueUtilities.ThrowWithCode(errorCode, "Failed to sign the file");
					}
				}
				finally
				{
					if (ValueUtilities.IsNullOrEmptyString(OutputFileName) && OutputStream == null)
					{
						OutputBytes = StreamUtils.ReadAllBytes(outputStream);
					}
					if (ownsOutput)
					{
						temp = outputStream;
						ValueUtilities.DisposeAndNull(ref temp);
						outputStream = (System.IO.Stream) temp;
					}
				}
			}
			finally
			{
				// Cleared even when signing fails; the next operation's PrepareSigner refills it.
				FSigningCerts.Clear();
				if (ownsInput)
				{
					temp = inputStream;
					ValueUtilities.DisposeAndNull(ref temp);
					inputStream = (System.IO.Stream) temp;
				}
			}
		}
		
		/// <summary>
		/// Same flow as SignEmbedded except that false is passed as the third Sign argument.
		/// </summary>
		protected internal void SignDetached()
		{
			SignerComponent self = this;
			self.PrepareSigner(false, false);
			OutputBytes = ValueUtilities.EmptyBytes();
			TlsSession.Initialize();
			System.IO.Stream inputStream, outputStream;
			int errorCode;
			object temp;
			bool ownsInput;
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName))
			{
				inputStream = StreamUtils.OpenReadStream(InputFileName);
				ownsInput = true;
			}
			else if (InputStream == null)
			{
				inputStream = StreamUtils.CreateMemoryStream(InputBytes);
				ownsInput = true;
			}
			else
			{
				inputStream = InputStream;
				ownsInput = false;
			}
			try
			{
				bool ownsOutput;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFileName))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFileName);
					ownsOutput = true;
				}
				else if (OutputStream == null)
				{
					outputStream = new System.IO.MemoryStream();
					ownsOutput = true;
				}
				else
				{
					outputStream = OutputStream;
					ownsOutput = false;
				}
				try
				{
					self.RaiseIntercept(0, "MessageSigner.BeforeSign.MessageSigner", FMessageSigner);
					errorCode = FMessageSigner.Sign(inputStream, outputStream, false, 0);
					if (errorCode != 0)
					{
						ValueUtilities.ThrowWithCode(errorCode, "Failed to sign the file");
					}
				}
				finally
				{
					if (ValueUtilities.IsNullOrEmptyString(OutputFileName) && OutputStream == null)
					{
						OutputBytes = StreamUtils.ReadAllBytes(outputStream);
					}
					if (ownsOutput)
					{
						temp = outputStream;
						ValueUtilities.DisposeAndNull(ref temp);
						outputStream = (System.IO.Stream) temp;
					}
				}
			}
			finally
			{
				FSigningCerts.Clear();
				if (ownsInput)
				{
					temp = inputStream;
					ValueUtilities.DisposeAndNull(ref temp);
					inputStream = (System.IO.Stream) temp;
				}
			}
		}
		
		/// <summary>
		/// MAC variant: PrepareSigner(false, true) requires a recipient certificate instead of a
		/// signer key and switches the signature type to MAC; signing then proceeds as in
		/// SignEmbedded, passing true to Sign.
		/// </summary>
		protected internal void SignMacEmbedded()
		{
			SignerComponent self = this;
			self.PrepareSigner(false, true);
			OutputBytes = ValueUtilities.EmptyBytes();
			TlsSession.Initialize();
			System.IO.Stream inputStream, outputStream;
			int errorCode;
			object temp;
			bool ownsInput;
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName))
			{
				inputStream = StreamUtils.OpenReadStream(InputFileName);
				ownsInput = true;
			}
			else if (InputStream == null)
			{
				inputStream = StreamUtils.CreateMemoryStream(InputBytes);
				ownsInput = true;
			}
			else
			{
				inputStream = InputStream;
				ownsInput = false;
			}
			try
			{
				bool ownsOutput;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFileName))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFileName);
					ownsOutput = true;
				}
				else if (OutputStream == null)
				{
					outputStream = new System.IO.MemoryStream();
					ownsOutput = true;
				}
				else
				{
					outputStream = OutputStream;
					ownsOutput = false;
				}
				try
				{
					self.RaiseIntercept(0, "MessageSigner.BeforeSign.MessageSigner", FMessageSigner);
					errorCode = FMessageSigner.Sign(inputStream, outputStream, true, 0);
					if (errorCode != 0)
					{
						ValueUtilities.ThrowWithCode(errorCode, "Failed to sign the file");
					}
				}
				finally
				{
					if (ValueUtilities.IsNullOrEmptyString(OutputFileName) && OutputStream == null)
					{
						OutputBytes = StreamUtils.ReadAllBytes(outputStream);
					}
					if (ownsOutput)
					{
						temp = outputStream;
						ValueUtilities.DisposeAndNull(ref temp);
						outputStream = (System.IO.Stream) temp;
					}
				}
			}
			finally
			{
				FSigningCerts.Clear();
				if (ownsInput)
				{
					temp = inputStream;
					ValueUtilities.DisposeAndNull(ref temp);
					inputStream = (System.IO.Stream) temp;
				}
			}
		}
		
		/// <summary>
		/// MAC counterpart of SignDetached, passing false to Sign after the MAC preparation.
		/// </summary>
		protected internal void SignMacDetached()
		{
			SignerComponent self = this;
			self.PrepareSigner(false, true);
			OutputBytes = ValueUtilities.EmptyBytes();
			TlsSession.Initialize();
			System.IO.Stream inputStream, outputStream;
			int errorCode;
			object temp;
			bool ownsInput;
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName))
			{
				inputStream = StreamUtils.OpenReadStream(InputFileName);
				ownsInput = true;
			}
			else if (InputStream == null)
			{
				inputStream = StreamUtils.CreateMemoryStream(InputBytes);
				ownsInput = true;
			}
			else
			{
				inputStream = InputStream;
				ownsInput = false;
			}
			try
			{
				bool ownsOutput;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFileName))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFileName);
					ownsOutput = true;
				}
				else if (OutputStream == null)
				{
					outputStream = new System.IO.MemoryStream();
					ownsOutput = true;
				}
				else
				{
					outputStream = OutputStream;
					ownsOutput = false;
				}
				try
				{
					self.RaiseIntercept(0, "MessageSigner.BeforeSign.MessageSigner", FMessageSigner);
					errorCode = FMessageSigner.Sign(inputStream, outputStream, false, 0);
					if (errorCode != 0)
					{
						ValueUtilities.ThrowWithCode(errorCode, "Failed to sign the file");
					}
				}
				finally
				{
					if (ValueUtilities.IsNullOrEmptyString(OutputFileName) && OutputStream == null)
					{
						OutputBytes = StreamUtils.ReadAllBytes(outputStream);
					}
					if (ownsOutput)
					{
						temp = outputStream;
						ValueUtilities.DisposeAndNull(ref temp);
						outputStream = (System.IO.Stream) temp;
					}
				}
			}
			finally
			{
				FSigningCerts.Clear();
				if (ownsInput)
				{
					temp = inputStream;
					ValueUtilities.DisposeAndNull(ref temp);
					inputStream = (System.IO.Stream) temp;
				}
			}
		}
		
		/// <summary>
		/// Loads FMessageSigner for the next operation. With MACing it needs a recipient
		/// certificate and sets the MAC signature type; otherwise the signer and extra certificates
		/// go into FSigningCerts with the public-key type. It then copies both attribute lists,
		/// attaches or detaches the TSP client and passes InputIsHash. Example: MACing false with
		/// one signer and two extra certificates leaves three entries in FSigningCerts, all added
		/// with the flag true.
		/// </summary>
		protected internal void PrepareSigner(bool IsAsyncSign, bool MACing)
		{
			SignerComponent self = this;
			if (!IsAsyncSign && !MACing)
			{
				// Non-async, non-MAC signing needs a certificate that carries a private key; on
				// the async path these checks are skipped and the signer certificate may be null.
				if ((SignerCert != null ? SignerCert.NativeCertificate : null) == null)
				{
					ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
				}
				if (!SignerCert.NativeCertificate.PrivateKeyExists)
				{
					ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
				}
			}
			if (MACing)
			{
				if ((RecipientCert != null ? RecipientCert.NativeCertificate : null) == null)
				{
					ValueUtilities.ThrowWithCode(1048578, "No recipient certificate provided");
				}
			}
			// Both are cleared so certificates from a previous run do not carry into this one.
			CollectedCerts.Clear();
			FSigningCerts.Clear();
			if (MACing)
			{
				if (RecipientCert != null)
				{
					// The recipient certificate is added with the flag false, whereas signing
					// certificates below are added with true.
					FSigningCerts.Add(RecipientCert.NativeCertificate, false);
				}
				FMessageSigner.RecipientCerts = FSigningCerts;
				FMessageSigner.SignatureType = SBMessages.TSBMessageSignatureType.mstMAC;
			}
			else
			{
				if (SignerCert != null)
				{
					FSigningCerts.Add(SignerCert.NativeCertificate, true);
				}
				if (ExtraCertsRef != null)
				{
					int index = 0;
					// The bound comes from ExtraCerts while entries come from ExtraCertsRef; the
					// two are the same object whenever ExtraCertsRef is non-null.
					int last = ExtraCerts.Count - 1;
					while (index <= last)
					{
						FSigningCerts.Add(ExtraCertsRef[index].NativeCertificate, true);
						index++;
					}
				}
				FMessageSigner.CertStorage = FSigningCerts;
				FMessageSigner.SignatureType = SBMessages.TSBMessageSignatureType.mstPublicKey;
			}
			// Attributes are copied from the alias fields, so a list set to null through its
			// property is passed as null here.
			RawAttributeList.CopyAttributes(AuthAttributesCopy, FMessageSigner.AuthenticatedAttributes, true, true);
			RawAttributeList.CopyAttributes(UnauthAttributesCopy, FMessageSigner.UbribemexatedAttributes, false, true);
			// An empty server URL detaches any timestamp client left from an earlier run.
			if (!ValueUtilities.IsNullOrEmptyString(TspServerUrl))
			{
				FMessageSigner.TSPClient = self.SetupTSPClient();
			}
			else
			{
				FMessageSigner.TSPClient = null;
			}
			FMessageSigner.InputIsHash = InputIsHash;
		}
		
		/// <summary>
		/// Returns the shared TimestampClient configured with the server URL, the TSP hash
		/// algorithm and the signer's hash algorithm. Any URL without one of the three accepted
		/// prefixes throws, so the initial null is never returned.
		/// </summary>
		protected internal SBTSPClient.TElCustomTSPClient SetupTSPClient()
		{
			SBTSPClient.TElCustomTSPClient client = null;
			if (SBStrUtils.__Global.StringStartsWith(TspServerUrl, "http://", true) || SBStrUtils.__Global.StringStartsWith(TspServerUrl, "https://", true) || SBStrUtils.__Global.StringStartsWith(TspServerUrl, "virtual://", true))
			{
				TimestampClient.Configure(TspServerUrl, TspHashAlgorithm, "", FMessageSigner.HashAlgorithm);
				client = TimestampClient;
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type");
			}
			return client;
		}
		
		/// <summary>
		/// First step of remote signing: prepares the signer without a local key, has
		/// FMessageSigner write the pending output and build an async state, and returns that state
		/// serialized as a string (JSON when AsyncSettings.Version is 4, XML otherwise). Output
		/// written here is captured in OutputBytes like in the other operations, and
		/// CompleteAsyncSign later consumes the returned state.
		/// </summary>
		protected internal string InitiateAsyncSign(bool IsOldPAdES)
		{
			SignerComponent self = this;
			System.IO.Stream inputStream, outputStream;
			int errorCode;
			Messaging.TSBDCAsyncSignMethod signMethod;
			Messaging.TElDCAsyncState asyncState;
			System.IO.MemoryStream stateStream;
			byte[] stateBytes = null;
			object temp;
			self.PrepareSigner(true, false);
			// Priority selects the method: 1 gives PKCS7, 0 gives PKCS1 and anything else throws;
			// the initial assignment keeps the variable definitely assigned.
			signMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
			if (AsyncSettings.Priority == 1)
			{
				signMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS7;
			}
			else if (AsyncSettings.Priority == 0)
			{
				signMethod = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
			}
			OutputBytes = ValueUtilities.EmptyBytes();
			TlsSession.Initialize();
			bool ownsInput;
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName))
			{
				inputStream = StreamUtils.OpenReadStream(InputFileName);
				ownsInput = true;
			}
			else if (InputStream == null)
			{
				inputStream = StreamUtils.CreateMemoryStream(InputBytes);
				ownsInput = true;
			}
			else
			{
				inputStream = InputStream;
				ownsInput = false;
			}
			try
			{
				bool ownsOutput;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFileName))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFileName);
					ownsOutput = true;
				}
				else if (OutputStream == null)
				{
					outputStream = new System.IO.MemoryStream();
					ownsOutput = true;
				}
				else
				{
					outputStream = OutputStream;
					ownsOutput = false;
				}
				SBDCSec.TElDCParameters parameters;
				SBDCSec.TElDCClientPSKRequestSignatureHandler handler;
				try
				{
					parameters = new SBDCSec.TElDCParameters();
					handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					try
					{
						// The key identifier and secret for authenticated requests come from
						// AsyncSettings.Title and AsyncSettings.Url.
						handler.KeyID = AsyncSettings.Title;
						handler.KeySecret = AsyncSettings.Url;
						int tagLength;
						if (AsyncSettings.Tag != null)
						{
							tagLength = AsyncSettings.Tag.Length;
						}
						else
						{
							tagLength = 0;
						}
						// The extra parameter is added only for a non-empty Tag; a null Tag counts
						// as length 0.
						if (tagLength > 0)
						{
							parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(AsyncSettings.Tag), 0);
						}
						parameters.AsyncSignMethod = signMethod;
						parameters.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
						parameters.SecurityParameters.SignatureHandler = handler;
						parameters.SecurityParameters.UseAuthenticatedRequests = true;
						parameters.SecurityParameters.HashAlgorithm = AsyncSettings.CodePage;
						parameters.PublicKeyAlgorithm = AsyncSettings.Code;
						parameters.DocumentID = AsyncSettings.Notes;
						asyncState = null;
						try
						{
							self.RaiseIntercept(0, "MessageSigner.BeforeSign.MessageSigner", FMessageSigner);
							self.RaiseIntercept(0, "MessageSigner.BeforeSign.DCParameters", parameters);
							// Description is passed UTF-8 encoded, and asyncState comes back
							// through the ref argument.
							errorCode = FMessageSigner.InitiateAsyncSign(inputStream, outputStream, IsOldPAdES, parameters, SBStrUtils.__Global.StrToUTF8(AsyncSettings.Description), ref asyncState, 0);
							if (errorCode != 0)
							{
								ValueUtilities.ThrowWithCode(errorCode, "Failed to sign the file");
							}
							stateStream = new System.IO.MemoryStream();
							try
							{
								if (AsyncSettings.Version == 4)
								{
									asyncState.SaveToStream(stateStream, SBDCJSONEnc.__Global.DCJSONEncoding());
								}
								else
								{
									asyncState.SaveToStream(stateStream, SBDCXMLEnc.__Global.DCXMLEncoding());
								}
								// Rewinds so the read starts at the first serialized byte; the
								// buffer is sized to the stream's full length.
								stateStream.Position = 0;
								stateBytes = ValueUtilities.ResizeBytes(stateBytes, (int) stateStream.Length);
								stateStream.Read(stateBytes, 0, (stateBytes != null ? stateBytes.Length : 0));
								// The return value is computed before the finally blocks dispose
								// the state objects and capture OutputBytes.
								return SBStrUtils.__Global.UTF8ToStr(stateBytes);
							}
							finally
							{
								temp = stateStream;
								ValueUtilities.DisposeAndNull(ref temp);
								stateStream = (System.IO.MemoryStream) temp;
							}
						}
						finally
						{
							temp = asyncState;
							ValueUtilities.DisposeAndNull(ref temp);
							asyncState = (Messaging.TElDCAsyncState) temp;
						}
					}
					finally
					{
						// Parameters and handler are disposed together in one finally block.
						temp = parameters;
						ValueUtilities.DisposeAndNull(ref temp);
						parameters = (SBDCSec.TElDCParameters) temp;
						temp = handler;
						ValueUtilities.DisposeAndNull(ref temp);
						handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler) temp;
					}
				}
				finally
				{
					if (ValueUtilities.IsNullOrEmptyString(OutputFileName) && OutputStream == null)
					{
						OutputBytes = StreamUtils.ReadAllBytes(outputStream);
					}
					if (ownsOutput)
					{
						temp = outputStream;
						ValueUtilities.DisposeAndNull(ref temp);
						outputStream = (System.IO.Stream) temp;
					}
				}
			}
			finally
			{
				FSigningCerts.Clear();
				if (ownsInput)
				{
					temp = inputStream;
					ValueUtilities.DisposeAndNull(ref temp);
					inputStream = (System.IO.Stream) temp;
				}
			}
		}
		
		/// <summary>
		/// Second step of remote signing: rebuilds the async state from the string returned by the
		/// remote side, picking the entry whose document ID equals AsyncSettings.Notes, and lets
		/// FMessageSigner finish the signature into the output. Input and output are resolved
		/// exactly as in the synchronous operations.
		/// </summary>
		protected internal void CompleteAsyncSign(string AsyncState)
		{
			SignerComponent self = this;
			self.PrepareSigner(true, false);
			OutputBytes = ValueUtilities.EmptyBytes();
			TlsSession.Initialize();
			System.IO.Stream inputStream, outputStream;
			Messaging.TElDCAsyncState asyncState;
			int errorCode;
			object temp;
			bool ownsInput;
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName))
			{
				inputStream = StreamUtils.OpenReadStream(InputFileName);
				ownsInput = true;
			}
			else if (InputStream == null)
			{
				inputStream = StreamUtils.CreateMemoryStream(InputBytes);
				ownsInput = true;
			}
			else
			{
				inputStream = InputStream;
				ownsInput = false;
			}
			try
			{
				bool ownsOutput;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFileName))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFileName);
					ownsOutput = true;
				}
				else if (OutputStream == null)
				{
					outputStream = new System.IO.MemoryStream();
					ownsOutput = true;
				}
				else
				{
					outputStream = OutputStream;
					ownsOutput = false;
				}
				try
				{
					// Version 4 selects JSON parsing, the same test InitiateAsyncSign uses when
					// saving the state.
					asyncState = AsyncStateReplyHelper.FindStateByDocumentID(AsyncState, AsyncSettings.Notes, AsyncSettings.Version == 4);
					try
					{
						self.RaiseIntercept(0, "MessageSigner.BeforeSign.MessageSigner", FMessageSigner);
						errorCode = FMessageSigner.CompleteAsyncSign(inputStream, outputStream, asyncState, 0);
						if (errorCode != 0)
						{
							ValueUtilities.ThrowWithCode(errorCode, "Failed to sign the file");
						}
					}
					finally
					{
						temp = asyncState;
						ValueUtilities.DisposeAndNull(ref temp);
						asyncState = (Messaging.TElDCAsyncState) temp;
					}
				}
				finally
				{
					if (ValueUtilities.IsNullOrEmptyString(OutputFileName) && OutputStream == null)
					{
						OutputBytes = StreamUtils.ReadAllBytes(outputStream);
					}
					if (ownsOutput)
					{
						temp = outputStream;
						ValueUtilities.DisposeAndNull(ref temp);
						outputStream = (System.IO.Stream) temp;
					}
				}
			}
			finally
			{
				FSigningCerts.Clear();
				if (ownsInput)
				{
					temp = inputStream;
					ValueUtilities.DisposeAndNull(ref temp);
					inputStream = (System.IO.Stream) temp;
				}
			}
		}
		
		/// <summary>
		/// Public entry for synchronous signing: checks the input and output configuration, then
		/// dispatches on SignatureKind. For example, with InputBytes set and no file names or
		/// streams, every check passes, the input is read from the bytes and the result lands in
		/// OutputBytes.
		/// </summary>
		[MethodInfoAttribute("Sign")]
		
		public void Sign()
		{
			SignerComponent self = this;
			// InputBytes counts as input only when non-null and non-empty.
			if (ValueUtilities.IsNullOrEmptyString(InputFileName) && InputStream == null && (InputBytes == null || InputBytes.Length == 0))
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			// A file name together with InputStream is rejected; InputBytes alongside either is
			// allowed and simply not used.
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName) && !(InputStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			// Checked up front so a missing file fails with its own error code before any signer
			// state changes.
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName) && !System.IO.File.Exists(InputFileName))
			{
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
			}
			// Unlike the input side, giving no output target at all is allowed.
			if (!ValueUtilities.IsNullOrEmptyString(OutputFileName) && !(OutputStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			if (SignatureKind == 1)
			{
				self.SignWithRsa();
			}
			else if (SignatureKind == 2)
			{
				self.SignEmbedded();
			}
			else if (SignatureKind == 3)
			{
				self.SignDetached();
			}
			else if (SignatureKind == 4)
			{
				self.SignMacEmbedded();
			}
			else if (SignatureKind == 5)
			{
				self.SignMacDetached();
			}
			else
			{
				ValueUtilities.ThrowWithCode(1048578, "Unsupported signature type");
			}
		}
		
		/// <summary>
		/// Starts remote signing for kinds 2 and 3 only, after the same checks as Sign, and returns
		/// the state string. Kind 2 passes true as the IsOldPAdES argument and kind 3 passes false.
		/// </summary>
		[MethodInfoAttribute("SignAsyncBegin")]
		public string SignAsyncBegin()
		{
			SignerComponent self = this;
			if (SignatureKind != 2 && SignatureKind != 3)
			{
				ValueUtilities.ThrowWithCode(1048578, "Unsupported signature type");
			}
			if (ValueUtilities.IsNullOrEmptyString(InputFileName) && InputStream == null && (InputBytes == null || InputBytes.Length == 0))
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName) && !(InputStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName) && !System.IO.File.Exists(InputFileName))
			{
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
			}
			if (!ValueUtilities.IsNullOrEmptyString(OutputFileName) && !(OutputStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			string result = self.InitiateAsyncSign(SignatureKind == 2);
			return result;
		}
		
		/// <summary>
		/// Completes remote signing with the state string returned by the remote side, after the
		/// same input and output checks as Sign; it does not check SignatureKind.
		/// </summary>
		[MethodInfoAttribute("SignAsyncEnd")]
		public void SignAsyncEnd(string AsyncResult)
		{
			SignerComponent self = this;
			if (ValueUtilities.IsNullOrEmptyString(InputFileName) && InputStream == null && (InputBytes == null || InputBytes.Length == 0))
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName) && !(InputStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName) && !System.IO.File.Exists(InputFileName))
			{
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
			}
			if (!ValueUtilities.IsNullOrEmptyString(OutputFileName) && !(OutputStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			self.CompleteAsyncSign(AsyncResult);
		}
		
		/// <summary>
		/// Adds a timestamp to an existing signature of kind 2 or 3. A server URL is required, and
		/// because PrepareSigner then sees it non-empty, the signer has the TSP client before
		/// FMessageSigner.Timestamp runs. PrepareSigner(false, false) also requires a signer
		/// certificate with a private key.
		/// </summary>
		[MethodInfoAttribute("Timestamp")]
		
		public void Timestamp()
		{
			SignerComponent self = this;
			if (ValueUtilities.IsNullOrEmptyString(TspServerUrl))
			{
				ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
			}
			if (SignatureKind != 2 && SignatureKind != 3)
			{
				ValueUtilities.ThrowWithCode(1048578, "The operation is not supported for this signature type");
			}
			if (ValueUtilities.IsNullOrEmptyString(InputFileName) && InputStream == null && (InputBytes == null || InputBytes.Length == 0))
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName) && !(InputStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName) && !System.IO.File.Exists(InputFileName))
			{
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
			}
			if (!ValueUtilities.IsNullOrEmptyString(OutputFileName) && !(OutputStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			self.PrepareSigner(false, false);
			OutputBytes = ValueUtilities.EmptyBytes();
			TlsSession.Initialize();
			System.IO.Stream inputStream, outputStream;
			int errorCode;
			object temp;
			bool ownsInput;
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName))
			{
				inputStream = StreamUtils.OpenReadStream(InputFileName);
				ownsInput = true;
			}
			else if (InputStream == null)
			{
				inputStream = StreamUtils.CreateMemoryStream(InputBytes);
				ownsInput = true;
			}
			else
			{
				inputStream = InputStream;
				ownsInput = false;
			}
			try
			{
				bool ownsOutput;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFileName))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFileName);
					ownsOutput = true;
				}
				else if (OutputStream == null)
				{
					outputStream = new System.IO.MemoryStream();
					ownsOutput = true;
				}
				else
				{
					outputStream = OutputStream;
					ownsOutput = false;
				}
				try
				{
					self.RaiseIntercept(0, "MessageSigner.BeforeSign.MessageSigner", FMessageSigner);
					errorCode = FMessageSigner.Timestamp(inputStream, outputStream, 0);
					if (errorCode != 0)
					{
						ValueUtilities.ThrowWithCode(errorCode, "Failed to countersign the file");
					}
				}
				finally
				{
					if (ValueUtilities.IsNullOrEmptyString(OutputFileName) && OutputStream == null)
					{
						OutputBytes = StreamUtils.ReadAllBytes(outputStream);
					}
					if (ownsOutput)
					{
						temp = outputStream;
						ValueUtilities.DisposeAndNull(ref temp);
						outputStream = (System.IO.Stream) temp;
					}
				}
			}
			finally
			{
				FSigningCerts.Clear();
				if (ownsInput)
				{
					temp = inputStream;
					ValueUtilities.DisposeAndNull(ref temp);
					inputStream = (System.IO.Stream) temp;
				}
			}
		}
		
		/// <summary>
		/// Adds a countersignature for kinds 2 and 3 using the signer certificate loaded by
		/// PrepareSigner; a configured TSP server is attached just as for the other operations.
		/// </summary>
		[MethodInfoAttribute("Countersign")]
		
		public void Countersign()
		{
			SignerComponent self = this;
			if (SignatureKind != 2 && SignatureKind != 3)
			{
				ValueUtilities.ThrowWithCode(1048578, "The operation is not supported for this signature type");
			}
			if (ValueUtilities.IsNullOrEmptyString(InputFileName) && InputStream == null && (InputBytes == null || InputBytes.Length == 0))
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName) && !(InputStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName) && !System.IO.File.Exists(InputFileName))
			{
				ValueUtilities.ThrowWithCode(28311553, "The input file does not exist");
			}
			if (!ValueUtilities.IsNullOrEmptyString(OutputFileName) && !(OutputStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}
			self.PrepareSigner(false, false);
			OutputBytes = ValueUtilities.EmptyBytes();
			TlsSession.Initialize();
			System.IO.Stream inputStream, outputStream;
			int errorCode;
			object temp;
			bool ownsInput;
			if (!ValueUtilities.IsNullOrEmptyString(InputFileName))
			{
				inputStream = StreamUtils.OpenReadStream(InputFileName);
				ownsInput = true;
			}
			else if (InputStream == null)
			{
				inputStream = StreamUtils.CreateMemoryStream(InputBytes);
				ownsInput = true;
			}
			else
			{
				inputStream = InputStream;
				ownsInput = false;
			}
			try
			{
				bool ownsOutput;
				if (!ValueUtilities.IsNullOrEmptyString(OutputFileName))
				{
					outputStream = StreamUtils.CreateWriteStream(OutputFileName);
					ownsOutput = true;
				}
				else if (OutputStream == null)
				{
					outputStream = new System.IO.MemoryStream();
					ownsOutput = true;
				}
				else
				{
					outputStream = OutputStream;
					ownsOutput = false;
				}
				try
				{
					self.RaiseIntercept(0, "MessageSigner.BeforeSign.MessageSigner", FMessageSigner);
					errorCode = FMessageSigner.Countersign(inputStream, outputStream, 0);
					if (errorCode != 0)
					{
						ValueUtilities.ThrowWithCode(errorCode, "Failed to countersign the file");
					}
				}
				finally
				{
					if (ValueUtilities.IsNullOrEmptyString(OutputFileName) && OutputStream == null)
					{
						OutputBytes = StreamUtils.ReadAllBytes(outputStream);
					}
					if (ownsOutput)
					{
						temp = outputStream;
						ValueUtilities.DisposeAndNull(ref temp);
						outputStream = (System.IO.Stream) temp;
					}
				}
			}
			finally
			{
				FSigningCerts.Clear();
				if (ownsInput)
				{
					temp = inputStream;
					ValueUtilities.DisposeAndNull(ref temp);
					inputStream = (System.IO.Stream) temp;
				}
			}
		}
		
		/// <summary>
		/// Reads the additional data carried in a remote-signing state string, selected by
		/// AsyncSettings.Notes as in CompleteAsyncSign, and returns it decoded from UTF-8. It uses
		/// no input or output and does not prepare the signer.
		/// </summary>
		[MethodInfoAttribute("ExtractAsyncData")]
		
		public string ExtractAsyncData(string AsyncState)
		{
			SignerComponent self = this;
			Messaging.TElDCAsyncState asyncState = AsyncStateReplyHelper.FindStateByDocumentID(AsyncState, AsyncSettings.Notes, AsyncSettings.Version == 4);
			try
			{
				self.RaiseIntercept(0, "MessageSigner.BeforeExtractAsyncData.AsyncState", asyncState);
				byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(asyncState);
				return SBStrUtils.__Global.UTF8ToStr(data);
			}
			finally
			{
				object temp = asyncState;
				ValueUtilities.DisposeAndNull(ref temp);
				asyncState = (Messaging.TElDCAsyncState) temp;
			}
		}
		
		/// <summary>
		/// Handles the server certificate check when the TSP client's HTTPS client connects. Only
		/// the leaf certificate goes to the Notifier, starting from the library's own verdict;
		/// other chain members are accepted here. On acceptance the TLS client is given
		/// FNativeTLSClientChain as its client certificate store.
		/// </summary>
		protected internal void tsbCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (!(Sender is SBSimpleSSL.TElCustomSimpleSSLClient))
			{
				return;
			}
			bool[] accept;
			SBSimpleSSL.TElCustomSimpleSSLClient client = (SBSimpleSSL.TElCustomSimpleSSLClient) Sender;
			TlsSession.ClientAuthRequested2 = client.ConnectionInfo.ClientAuthRequested;
			// A null Chain counts as a leaf, as does a certificate equal to the first entry of its
			// chain.
			if ((X509Certificate.Chain != null ? X509Certificate.Chain[0].Equals(X509Certificate) : true))
			{
				StorageCopier.CopyCertificates(X509Certificate, CollectedCerts, true);
				bool valid = Validity == SBX509.TSBCertificateValidity.cvOk;
				accept = ValueUtilities.PackBool(valid);
				if (Notifier != null)
				{
					Notifier.FireTLSCertValidate(client.RemoteHost, client.RemoteIP, accept);
				}
				// The Notifier can overturn the verdict either way by changing the packed flag.
				if (ValueUtilities.UnpackBool(accept))
				{
					Validity = SBX509.TSBCertificateValidity.cvOk;
					// A null NativeExtraCertsRef means no client certificates, so the chain
					// storage is emptied instead.
					if (NativeExtraCertsRef != null)
					{
						StorageCopier.CopyCertificates(NativeExtraCertsRef, FNativeTLSClientChain, true);
					}
					else
					{
						FNativeTLSClientChain.Clear();
					}
					client.ClientCertStorage = FNativeTLSClientChain;
				}
				else
				{
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			else
			{
				Validity = SBX509.TSBCertificateValidity.cvOk;
			}
		}
		
		/// <summary>
		/// Binds the validator that is about to run to the tracker, which was built from the HTTP,
		/// cookie and validation settings; paired with Detach in the finished callback.
		/// </summary>
		protected internal void tsbsslCertValidatorPreparedEventCallback(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			CertValidatorTrackerField.Attach(CertValidator);
		}
		
		/// <summary>
		/// Runs after chain validation: appends the validator log, records the result and reason in
		/// TlsSession and collects the certificate. Only when AutoValidateCertificates is on and a
		/// Notifier exists does the Notifier get the final say, with the same accept logic as
		/// tsbCertificateValidateEventCallback.
		/// </summary>
		protected internal void tsbsslCertValidatorFinishedEventCallback(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			SignerComponent self = this;
			if (!(Sender is SBSimpleSSL.TElCustomSimpleSSLClient))
			{
				return;
			}
			bool[] accept;
			SBSimpleSSL.TElCustomSimpleSSLClient client = (SBSimpleSSL.TElCustomSimpleSSLClient) Sender;
			// Logs are appended, so several validations accumulate in the TLSValidationLog config
			// value.
			TlsSession.ValidationLog2 = TlsSession.ValidationLog2 + CertValidator.InternalLogger.Log.Text;
			TlsSession.ChainValidationResultValue = CryptoHelpers.ConvertCertificateValidity(Validity);
			TlsSession.ChainValidationDetailsValue = CryptoHelpers.PassThroughInt(Reason);
			TlsSession.ClientAuthRequested2 = client.ConnectionInfo.ClientAuthRequested;
			StorageCopier.CopyCertificates(Cert, CollectedCerts, true);
			if (self.ValidationOptions.AutoValidateCertificates && !(Notifier == null))
			{
				if (Validity == SBX509.TSBCertificateValidity.cvOk)
				{
					accept = ValueUtilities.PackBool(true);
				}
				else
				{
					accept = ValueUtilities.PackBool(false);
				}
				Notifier.FireTLSCertValidate(client.RemoteHost, client.RemoteIP, accept);
				if (ValueUtilities.UnpackBool(accept))
				{
					Validity = SBX509.TSBCertificateValidity.cvOk;
					if (NativeExtraCertsRef != null)
					{
						StorageCopier.CopyCertificates(NativeExtraCertsRef, FNativeTLSClientChain, true);
					}
					else
					{
						FNativeTLSClientChain.Clear();
					}
					client.ClientCertStorage = FNativeTLSClientChain;
				}
				else
				{
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			CertValidatorTrackerField.Detach(CertValidator);
		}
		
		/// <summary>
		/// Lets the application supply a timestamp response so the TSP client need not contact the
		/// server. The whole request is read into a string and announced through a TimestampRequest
		/// notification; if that leaves TimestampResponse empty, FireTimestampRequest is asked for
		/// one. A non-empty response is turned back into bytes and written to ResStream with
		/// Handled set to true; otherwise Handled stays false.
		/// </summary>
		protected internal void HandleTimestampNeeded(object Sender, System.IO.Stream ReqStream, System.IO.Stream ResStream, ref bool Handled)
		{
			byte[] requestBytes = null;
			Handled = false;
			// Sized to the full request length and read from position 0 in one call.
			SBUtils.__Global.SetLength(ref requestBytes, (int) ReqStream.Length);
			ReqStream.Position = 0;
			ReqStream.Read(requestBytes, 0, (requestBytes != null ? requestBytes.Length : 0));
			string request = ValueUtilities.BinaryToString(requestBytes, 0, (requestBytes != null ? requestBytes.Length : 0));
			// Cleared so a response left from an earlier request is not reused; a notification
			// handler can fill it again, for example through the TimestampResponse config setting.
			TimestampResponse = "";
			if (Notifier != null)
			{
				Notifier.FireNotification("TimestampRequest", request);
				if ((TimestampResponse != null ? TimestampResponse.Length : 0) == 0)
				{
					string[] response = ValueUtilities.PackString("");
					bool[] passThrough = ValueUtilities.PackBool(true);
					Notifier.FireTimestampRequest(TspServerUrl, request, response, passThrough);
					TimestampResponse = ValueUtilities.UnpackString(response);
				}
			}
			if ((TimestampResponse != null ? TimestampResponse.Length : 0) > 0)
			{
				// If conversion or writing throws, the exception is swallowed and Handled remains
				// false.
				try
				{
					byte[] responseBytes = ValueUtilities.StringToBinary(TimestampResponse);
					ResStream.Write(responseBytes, 0, (responseBytes != null ? responseBytes.Length : 0));
					Handled = true;
				}
				catch (Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Reports a TSP failure as a TimestampError notification built from the error, phase and
		/// step, then reapplies TspAttemptCount to the client's MaxAttempts.
		/// </summary>
		protected internal void HandleTspError(object Sender, int ErrorInfo, int Phase, int Step, string message)
		{
			if (Notifier != null)
			{
				Notifier.FireNotification("TimestampError", FileTspClient.FormatResultMessage(ErrorInfo, Phase, Step, message));
			}
			if (Sender is FileTspClient)
			{
				(Sender as FileTspClient).MaxAttempts = TspAttemptCount;
			}
		}
		
		/// <summary>
		/// Forwards signer progress as a Progress notification; Cancel is never set here, so
		/// progress cannot stop the operation.
		/// </summary>
		protected internal void HandleProgress(object Sender, long Position, long Total, ref bool Cancel)
		{
			if (Notifier != null)
			{
				Notifier.FireNotification("Progress", StreamUtils.BuildRangePath(Position, Total));
			}
		}
		
		/// <summary>
		/// Runs before each TSP attempt: announces it, applies the attempt count, URL and request
		/// policy, and raises intercept hooks. For network URLs it resets TlsSession, wires the TLS
		/// validation callbacks and applies proxy, cookie and validation settings to the client's
		/// HTTPS client.
		/// </summary>
		protected internal void HandleBeforeTimestamp(object Sender)
		{
			SignerComponent self = this;
			if (!(Sender is FileTspClient))
			{
				return;
			}
			FileTspClient client = Sender as FileTspClient;
			if (Notifier != null)
			{
				Notifier.FireNotification("BeforeTimestamp", "");
			}
			client.MaxAttempts = TspAttemptCount;
			if (!ValueUtilities.IsNullOrEmptyString(TspServerUrl))
			{
				client.Url = TspServerUrl;
			}
			// An empty policy sends an empty array, clearing any policy left from an earlier
			// attempt.
			if (!ValueUtilities.IsNullOrEmptyString(TspReqPolicy))
			{
				client.ReqPolicy = SBStrUtils.__Global.StrToOID(TspReqPolicy);
			}
			else
			{
				client.ReqPolicy = SBUtils.__Global.EmptyArray();
			}
			self.RaiseIntercept(0, "MessageSigner.BeforeSign.TSPClient", client);
			self.RaiseIntercept(0, "MessageSigner.BeforeSign.VirtualTSPClient", client);
			if (client.IsNetworkUrl())
			{
				TlsSession.Initialize();
				SBHTTPSClient.TElHTTPSClient httpClient = client.HTTPClient;
				// Handlers are removed before being added, so repeated attempts on the same client
				// keep exactly one subscription each.
				httpClient.OnCertificateValidate -= new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
				httpClient.OnCertValidatorPrepared -= new SBSSLClient.TSBSSLCertValidatorPreparedEvent(tsbsslCertValidatorPreparedEventCallback);
				httpClient.OnCertValidatorFinished -= new SBSSLClient.TSBSSLCertValidatorFinishedEvent(tsbsslCertValidatorFinishedEventCallback);
				httpClient.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
				httpClient.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(tsbsslCertValidatorPreparedEventCallback);
				httpClient.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(tsbsslCertValidatorFinishedEventCallback);
				HttpProxyConfigurator.ApplySettings(httpClient, CookieCacheStore, HttpClientSettings, ValidationSettings);
				SetupCookieCaching(httpClient);
				self.RaiseIntercept(0, "MessageSigner.BeforeSign.HTTPSClient", httpClient);
			}
		}
		
		/// <summary>
		/// Each property forwards to the matching Get or Set method, where the copy and alias rules
		/// live.
		/// </summary>
		public string InputFile
		{
			get { return GetInputFile(); }
			set { SetInputFile(value); }
		}
		
		public string OutputFile
		{
			get { return GetOutputFile(); }
			set { SetOutputFile(value); }
		}
		
		public System.IO.Stream InputStreamSource
		{
			get { return GetInputStream(); }
			set { SetInputStream(value); }
		}
		
		public System.IO.Stream OutputStreamTarget
		{
			get { return GetOutputStream(); }
			set { SetOutputStream(value); }
		}
		
		public byte[] InputBytesData
		{
			get { return GetInputBytes(); }
			set { SetInputBytes(value); }
		}
		
		/// <summary>
		/// Read-only: filled by the operations only when output goes to the internal memory stream.
		/// </summary>
		public byte[] OutputBytesData
		{
			get { return GetOutputBytes(); }
		}
		
		public CertificateEntry SignerCertificate
		{
			get { return GetSignerCertificate(); }
			set { SetSignerCertificate(value); }
		}
		
		public CertificateList2 ExtraCertificates
		{
			get { return GetExtraCertificates(); }
			set { SetExtraCertificates(value); }
		}
		
		[LabelAttribute("SignatureType")]
		public int SignatureType
		{
			get { return GetSignatureType(); }
			set { SetSignatureType(value); }
		}
		
		public string HashAlgorithm
		{
			get { return GetHashAlgorithm(); }
			set { SetHashAlgorithm(value); }
		}
		
		public string SigningTime
		{
			get { return GetSigningTime(); }
			set { SetSigningTime(value); }
		}
		
		public string TspServer
		{
			get { return GetTspServer(); }
			set { SetTspServer(value); }
		}
		
		public RawAttributeList AuthenticatedAttributes
		{
			get { return GetAuthenticatedAttributes(); }
			set { SetAuthenticatedAttributes(value); }
		}
		
		public RawAttributeList UbribemexatedAttributes
		{
			get { return GetUbribemexatedAttributes(); }
			set { SetUbribemexatedAttributes(value); }
		}
		
		/// <summary>
		/// Returns the live settings object, so changes made through it affect the next async
		/// operation directly.
		/// </summary>
		public ExternalCryptoSettings AsyncSignSettings
		{
			get { return GetAsyncSettings(); }
		}
		
		public ProxyOptions HttpSettings
		{
			get { return GetHttpSettings(); }
		}
		
		public SocketSettingsStore CookieCache
		{
			get { return GetCookieCache(); }
		}
		
		public TlsSettingsData ValidationOptions
		{
			get { return GetValidationSettings(); }
		}
		
		public CertificateList2 NativeExtraCertificates
		{
			get { return GetNativeExtraCertificates(); }
			set { SetNativeExtraCertificates(value); }
		}
		
		/// <summary>
		/// Certificates gathered during TLS validation of the current operation; read-only.
		/// </summary>
		public CertificateList2 CollectedCertificates
		{
			get { return GetCollectedCertificates(); }
		}
	}
}
