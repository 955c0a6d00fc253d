/*
 * Performs RSA operations over a byte source: it hashes and then signs or verifies data, and
 * encrypts data either with the private key or for a recipient's public key. Settings and inputs
 * are held in fields that are set through getter/setter pairs or through GetProperty, which also
 * passes unknown names to the base class. The encrypt paths load a key into rsaEngine before
 * OpenStreams picks the input (caller stream, file, or in-memory data) and the output (caller
 * stream, file, or memory). Signing and verification first fill hashValue through PrepareHash and
 * only then load the key. CloseStreams runs in finally blocks, releases only the streams this
 * class owns and keeps memory output in outputBuffer, while hashing reports progress to the
 * optional ProgressListener.
 */
namespace XmlEncryption {
	using System.Threading.Tasks;

	/// <summary>
	/// Derives from Constants, which receives the event target and answers any property name
	/// GetProperty does not handle here.
	/// </summary>
	internal sealed class CryptoProcessor : Constants {

		/// <summary>
		/// Engine behind every encryption, signature and verification in this class. A key is
		/// loaded into it before each RSA step, and GetProperty replaces it when the
		/// UseFIPSCompliantAPI value changes.
		/// </summary>
		private Argon2Engine rsaEngine;
		/// <summary>
		/// Passed to BufferCipher.p to get the hash name used for hashing, OAEP, signing and
		/// verification; Reset sets it to 2.
		/// </summary>
		private int hashAlgorithmId;



		/// <summary>
		/// Input length taken by OpenStreams, or -1 when it could not be read; it is the divisor
		/// for the progress percent.
		/// </summary>
		private long totalBytes;


		/// <summary>
		/// Running count of bytes hashed; OpenStreams sets it and totalBytes back to zero.
		/// </summary>
		private long processedBytes;
		private bool overwrite;
		private bool useEncoding;
		private int keySize;
		private int saltLength;					// SaltLength
		private bool usePss;						// UsePSS
		private bool checkDigestInfo; 				// CheckDigestInfo
		private bool closeInputStream;
		private bool closeOutputStream;
		/// <summary>
		/// Used for private-key operations (Encrypt, Sign) and filled by GenerateKeyAsync;
		/// recipientKeyStore feeds EncryptForRecipient and signerKeyStore feeds Verify.
		/// </summary>
		private KeyStore keyStore = new KeyStore();
		private KeyStore recipientKeyStore = new KeyStore();
		private KeyStore signerKeyStore = new KeyStore();
		protected internal ByteBuffer2 HeaderBuffer = new ByteBuffer2();
		private ByteBuffer3 signatureValue = new ByteBuffer3();		// HashSignature
		private ByteBuffer3 hashValue = new ByteBuffer3();		// HashValue
		private CertificateRef privateKeyCertificate = null;
		private CertificateRef signerCertificate = null;
		private CertificateRef recipientCertificate = null;
		private ProgressListener listener = null;			// Parent pointer
		protected internal ByteStream InputSource = null;		// InputStream
		private ByteStream outputStream = null;		// OutputStream
		private ByteBuffer3 inputFileName = new ByteBuffer3();		// InputFile
		private ByteBuffer3 outputFileName = new ByteBuffer3();		// OutputFile
		private ByteBuffer2 dataBuffer = new ByteBuffer2();		// InputData
		private ByteBuffer3 outputBuffer = new ByteBuffer3();		// OutputData
		private bool useOaep = false;				// UseOAEP
		private ByteBuffer3 oaepParams = new ByteBuffer3();				// OAEPparams
		private ByteBuffer3 mgf1HashAlgorithm = new ByteBuffer3();        // MGF1HashAlgorithm
		/// <summary>
		/// Tells CloseStreams which streams it may close: set for streams OpenStreams creates
		/// itself, and for caller streams only when the matching close-after-processing setting is
		/// on.
		/// </summary>
		private bool ownsInput = false;
		private bool ownsOutput = false;


        #region PublicAPI

        /// <summary>
        /// inst becomes the listener only when it is a ProgressListener; otherwise progress and
        /// error events are dropped. rsaEngine must exist before Reset, which calls into it.
        /// Reset's CloseStreams closes nothing here because ownsInput and ownsOutput are still
        /// false. MGF1 is set after Reset, which never touches it.
        /// </summary>
        public CryptoProcessor(object inst, object eventtarget) : base(eventtarget) {
            if (inst is ProgressListener) {
                listener = (ProgressListener)inst;
            }

            // initialize properties to default values
            keySize = 1024;
            rsaEngine = new Argon2Engine();
            saltLength = -1;
            checkDigestInfo = true;
            closeInputStream = true;
            closeOutputStream = true;
            Reset();
            mgf1HashAlgorithm.v("SHA256");
        }

		/// <summary>
		/// PrepareHashAsync refreshes hashValue from the configured input, then Sign turns
		/// hashValue into signatureValue for GetSignatureValue.
		/// </summary>
		public async Task SignAsync() {
            await PrepareHashAsync();
            Sign();
		}

		public void ComputeSignature() {
            PrepareHash();
            Sign();
		}

		/// <summary>
		/// Returns hashValue, the value that Sign signs and Verify checks.
		/// </summary>
		public byte[] GetInputData() {
            return hashValue.xg();
		}

		/// <summary>
		/// Drops InputSource and stores the bytes in hashValue, so PrepareHash uses them as given
		/// when the file name and data buffer tests also fail.
		/// </summary>
		public void SetInputData(byte[] newValueB) {
            InputSource = null;
            dataBuffer.U();
            inputFileName.xF();
            hashValue.o(newValueB);
		}

		public byte[] GetSignatureValue() {
            return signatureValue.xg();
		}

		public void SetSignatureValue(byte[] newValueB) {
            signatureValue.o(newValueB);
		}

		public int GetHashAlgorithmId() {
		    return hashAlgorithmId;
		}

		public void SetHashAlgorithmId(int newValue) {
		    hashAlgorithmId = newValue;
		}

		public bool GetUseOaep() {
            return useOaep;
		}

		public void SetUseOaep(bool newValue) {
            useOaep = newValue;
		}

		public bool GetUsePss() {
            return usePss;
		}

		public void SetUsePss(bool newValue) {
            usePss = newValue;
		}

		public byte[] GetDataBuffer() {
            return dataBuffer.m();
		}

		/// <summary>
		/// Read by OpenStreams through a ByteSource only when neither InputSource nor an input file
		/// name is set.
		/// </summary>
		public void SetDataBuffer(byte[] newValue) {
            hashValue.xF();
            dataBuffer.o(newValue);
		}

		public byte[] GetOutputBuffer() {
            return outputBuffer.xg();
		}

		public string GetInputFileName() {
            return inputFileName.xw();
		}

		/// <summary>
		/// In OpenStreams a file name wins over the data buffer, but a caller-set InputSource wins
		/// over both.
		/// </summary>
		public void SetInputFileName(string newValue) {
            hashValue.xF();
            inputFileName.v(newValue);
		}

		public string GetOutputFileName()
		{
		    return this.outputFileName.xw();
		}

		/// <summary>
		/// Used by OpenStreams only when no output stream was supplied; with Overwrite off, an
		/// existing file stops the operation with error 111.
		/// </summary>
		public void SetOutputFileName(string newValue)
		{
		    this.outputFileName.v(newValue);
		}

		public bool GetOverwrite() {
            return overwrite;
		}

		public void SetOverwrite(bool newValue) {
            overwrite = newValue;
		}

		public bool GetUseEncoding() {
            return useEncoding;
		}

		/// <summary>
		/// Turns on the BufferCipher text steps in PrepareHash, Sign, Verify and both encrypt
		/// paths.
		/// </summary>
		public void SetUseEncoding(bool newValue) {
            useEncoding = newValue;
		}

		public string GetMgf1HashAlgorithm() {
            return mgf1HashAlgorithm.xw();
		}

		/// <summary>
		/// Passed by name to the engine in both encrypt paths; Sign and Verify pass the
		/// hashAlgorithmId name instead.
		/// </summary>
		public void SetMgf1HashAlgorithm(string newValue) {
            mgf1HashAlgorithm.v(newValue);
		}

		public string GetOaepParams() {
            return oaepParams.xw();
		}

		/// <summary>
		/// Only read when UseOAEP is set; BufferCipher.d converts this text into the bytes handed
		/// to the engine.
		/// </summary>
		public void SetOaepParams(string newValue) {
            oaepParams.v(newValue);
		}

		/// <summary>
		/// In LoadPrivateKey this certificate is used only when keyStore.p() holds; otherwise the
		/// key comes from keyStore.
		/// </summary>
		public void SetPrivateKey(CertificateRef newValue)
		{
            privateKeyCertificate = newValue;
		}

		public CertificateRef GetPrivateKey() {
            return privateKeyCertificate;
		}
		public void SetSignerCertificate(CertificateRef newValue) {
            signerCertificate = newValue;
        }

		public CertificateRef GetSignerCertificate() {
            return signerCertificate;
        }

		public void SetRecipientCertificate(CertificateRef newValue) {
            recipientCertificate = newValue;
        }

		public CertificateRef GetRecipientCertificate() {
            return recipientCertificate;
        }

		public KeyStore GetKeyStore() {
            return keyStore;
        }

		public void SetKeyStore(KeyStore newValue)
		{
            keyStore = newValue;
		}

		public KeyStore GetSignerKeyStore()
		{
		    return this.signerKeyStore;
		}

		public void SetSignerKeyStore(KeyStore newValue)
		{
		    this.signerKeyStore = newValue;
		}

		public KeyStore GetRecipientKeyStore()
		{
		    return this.recipientKeyStore;
		}

		public void SetRecipientKeyStore(KeyStore newValue)
		{
		    this.recipientKeyStore = newValue;
		}

		/// <summary>
		/// Each branch tests request.p with a setting name. When b() is true the current value
		/// comes back as text; otherwise the value from the request is stored and an empty string
		/// is returned. Names not handled here, and writes to ExchangeAlgorithm or
		/// SignatureAlgorithm, which only answer reads, go on to base.GetProperty.
		/// </summary>
		protected internal override async Task<string> GetProperty(PropertyRequest request) {
            if (request.p("UseOAEP")) {
                if (request.b()) {
                    return useOaep.ToString();
                }
                useOaep = request.c();
                return "";
            }
            if (request.p("UsePSS")) {
                if (request.b()) {
                    return usePss.ToString();
                }
                usePss = request.c();
                return "";
            }
            if (request.p("SaltLength")) {
                if (request.b()) {
                    return saltLength.ToString();
                }
                // Stored as given; Sign and Verify pass it to the engine together with the PSS
                // flag.
                saltLength = request.o();
                return "";
            }
            if (request.p("KeySize")) {
                if (request.b()) {
                    return keySize.ToString();
                }
                // Read only by GenerateKeyAsync; loading any key overwrites it with a value
                // derived from that key's modulus.
                keySize = request.o();
                return "";
            }
            if (request.p("ExchangeAlgorithm") && request.b()) {
                return "RSA-PKCS1-KeyEx";
            }
            if (request.p("SignatureAlgorithm") && request.b()) {
                return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
            }
            if (request.p("CloseInputStreamAfterProcessing")) {
                if (request.b()) {
                    return closeInputStream.ToString();
                }
                closeInputStream = request.c();
                return "";
            }
            if (request.p("CloseOutputStreamAfterProcessing")) {
                if (request.b()) {
                    return closeOutputStream.ToString();
                }
                closeOutputStream = request.c();
                return "";
            }
            if (request.p("KeyFormat")) {
                if (request.b()) {
                    return keyStore.Q().ToString();
                }
                // The same request value is applied to all three key stores, so they stay in one
                // format.
                keyStore.Y(request.o());
                signerKeyStore.Y(request.o());
                recipientKeyStore.Y(request.o());
                return "";
            }
            if (request.p("UseFIPSCompliantAPI")) {
                if (request.b()) {
                    return await base.GetProperty(request);
                }
                // The base class handles the change first and then a new rsaEngine is built. An
                // unchanged value leaves the engine in place. No stored key is lost, since each
                // operation loads its key again from a certificate or store.
                if (Constants.x != request.c()) {
                    await base.GetProperty(request);
                    rsaEngine = new Argon2Engine();
                }
                return "";
            }
            if (request.p("MGF1HashAlgorithm")) {
                if (request.b()) {
                    return GetMgf1HashAlgorithm() ?? "";
                }
                SetMgf1HashAlgorithm(request.H());
                return "";
            }
            if (request.p("OAEPparams")) {
                if (request.b()) {
                    return GetOaepParams() ?? "";
                }
                SetOaepParams(request.H());
                return "";
            }
            if (request.p("CheckDigestInfo")) {
                if (request.b()) {
                    return checkDigestInfo.ToString();
                }
                checkDigestInfo = request.c();
                return "";
            }
            return await base.GetProperty(request);
		}

		/// <summary>
		/// The parameters from Argon2Engine.Q(keySize) go into rsaEngine and into keyStore. Later
		/// private-key operations load them again from keyStore through LoadPrivateKey. A
		/// CryptographicException is wrapped in ArchiveException.
		/// </summary>
		public async Task GenerateKeyAsync() {
            System.Security.Cryptography.RSAParameters cX;

		    try {
                cX = Argon2Engine.Q(keySize);
                rsaEngine.S(cX);
                keyStore.I(cX);
            }
            catch (System.Security.Cryptography.CryptographicException try_e) {
                throw new ArchiveException(try_e);
            }
		}

		/// <summary>
		/// Runs Reset directly; nothing is awaited.
		/// </summary>
		public async Task ResetAsync() {
            Reset();
		}

		/// <summary>
		/// The key is loaded before OpenStreams, so a key failure stops the operation before any
		/// output file is created. The whole input is read into memory and given to rsaEngine.n in
		/// one call with the private key; with UseEncoding the input text first passes through
		/// BufferCipher.d. I/O errors become ArchiveException 104, and CloseStreams runs in every
		/// case.
		/// </summary>
		public async Task EncryptAsync() {
            ByteBuffer3 input = new ByteBuffer3();
            ByteBuffer3 output = new ByteBuffer3();
            string hashName = BufferCipher.p(hashAlgorithmId);
            ByteBuffer3 oaepData = new ByteBuffer3();
            // oaepData stays empty unless useOaep is set and oaepParams.xu() is positive.
            if (useOaep && oaepParams.xu() > 0) {
                BufferCipher.d(oaepParams.xw(), oaepData);
            }
            LoadPrivateKey();
            OpenStreams();
            try {
                try {
                    await ReadInputAsync(input);
                    if (useEncoding) {
                        BufferCipher.d(input.xw(), output);
                        input.W(output.xg(), output.xu());
                        output.xF();
                    }
                    output.m(rsaEngine.n(input.xg(), useOaep, oaepData.xg(), hashName, mgf1HashAlgorithm.xw()));
                    this.outputStream.Vq(output.xg());
                } catch (System.IO.IOException fj) {
                    throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(fj));
                } catch (System.Security.Cryptography.CryptographicException t1) {
                    throw new ArchiveException(t1);
                }
            }
            finally {
                CloseStreams();
            }
		}

		/// <summary>
		/// Blocking twin of EncryptAsync that reads through ReadInput; a change to one of the two
		/// should be made to the other.
		/// </summary>
		public void Encrypt() {
            ByteBuffer3 input = new ByteBuffer3();
            ByteBuffer3 output = new ByteBuffer3();
            string hashName = BufferCipher.p(hashAlgorithmId);
            ByteBuffer3 oaepData = new ByteBuffer3();
            if (useOaep && oaepParams.xu() > 0) {
                BufferCipher.d(oaepParams.xw(), oaepData);
            }
            LoadPrivateKey();
            OpenStreams();
            try {
                try {
                    ReadInput(input);
                    if (useEncoding) {
                        BufferCipher.d(input.xw(), output);
                        input.W(output.xg(), output.xu());
                        output.xF();
                    }
                    output.m(rsaEngine.n(input.xg(), useOaep, oaepData.xg(), hashName, mgf1HashAlgorithm.xw()));
                    this.outputStream.Vq(output.xg());
                } catch (System.IO.IOException fj) {
                    throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(fj));
                } catch (System.Security.Cryptography.CryptographicException t1) {
                    throw new ArchiveException(t1);
                }
            }
            finally {
                CloseStreams();
            }
		}

		/// <summary>
		/// Loads the recipient public key (recipientCertificate or recipientKeyStore) and runs
		/// rsaEngine.Y on the whole input. Unlike EncryptAsync, UseEncoding acts on the engine
		/// result, which goes through BufferCipher.Y before it is written.
		/// </summary>
		public async Task EncryptForRecipientAsync() {
            ByteBuffer3 input = new ByteBuffer3();
            ByteBuffer3 output = new ByteBuffer3();
            string hashName = BufferCipher.p(hashAlgorithmId);
            ByteBuffer3 oaepData = new ByteBuffer3();
            if (useOaep && oaepParams.xu() > 0) {
                BufferCipher.d(oaepParams.xw(), oaepData);
            }
            LoadPublicKey(true);
            OpenStreams();
            try {
                try {
                    await ReadInputAsync(input);
                    output.m(rsaEngine.Y(input.xg(), useOaep, oaepData.xg(), hashName, mgf1HashAlgorithm.xw()));
                    if (useEncoding) {
                        input.W(output.xg(), output.xu());
                        output.xF();
                        BufferCipher.Y(input.xg(), input.xu(), output);
                    }
                    this.outputStream.Vq(output.xg());
                } catch (System.IO.IOException fj) {
                    throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(fj));
                } catch (System.Security.Cryptography.CryptographicException t1) {
                    throw new ArchiveException(t1);
                }
            }
            finally {
                CloseStreams();
            }
		}

		/// <summary>
		/// Blocking twin of EncryptForRecipientAsync, reading through ReadInput.
		/// </summary>
		public void EncryptForRecipient() {
            ByteBuffer3 input = new ByteBuffer3();
            ByteBuffer3 output = new ByteBuffer3();
            string hashName = BufferCipher.p(hashAlgorithmId);
            ByteBuffer3 oaepData = new ByteBuffer3();
            if (useOaep && oaepParams.xu() > 0) {
                BufferCipher.d(oaepParams.xw(), oaepData);
            }
            LoadPublicKey(true);
            OpenStreams();
            try {
                try {
                    ReadInput(input);
                    output.m(rsaEngine.Y(input.xg(), useOaep, oaepData.xg(), hashName, mgf1HashAlgorithm.xw()));
                    if (useEncoding) {
                        input.W(output.xg(), output.xu());
                        output.xF();
                        BufferCipher.Y(input.xg(), input.xu(), output);
                    }
                    this.outputStream.Vq(output.xg());
                } catch (System.IO.IOException fj) {
                    throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(fj));
                } catch (System.Security.Cryptography.CryptographicException t1) {
                    throw new ArchiveException(t1);
                }
            }
            finally {
                CloseStreams();
            }
		}

		/// <summary>
		/// signatureValue must be set beforehand. The method returns the engine's answer, but a
		/// missing signature or key raises an ArchiveException instead of returning false.
		/// </summary>
		public async Task<bool> VerifySignatureAsync() {
            await PrepareHashAsync();
            return Verify();
		}

		/// <summary>
		/// Blocking twin of VerifySignatureAsync.
		/// </summary>
		public bool VerifyData() {
            PrepareHash();
            return Verify();
		}

		/// <summary>
		/// A stream set here wins over the file name and data buffer in OpenStreams;
		/// CloseInputStreamAfterProcessing decides whether it is closed afterwards.
		/// </summary>
		public async Task SetInputStreamAsync(ByteStream source) {
            hashValue.xF();
            InputSource = source;
		}

		/// <summary>
		/// Output goes to this stream instead of OutputFile or memory, so CloseStreams does not
		/// fill outputBuffer from it.
		/// </summary>
		public async Task SetOutputStreamAsync(ByteStream source) {
            outputStream = source;
		}

        #endregion


		#region Internal Methods

		/// <summary>
		/// Sets per-operation data, counters and the main flags back to their defaults and closes
		/// the streams this class owns. Key size, salt length, CheckDigestInfo, the stream-closing
		/// flags, the MGF1 and OAEP settings and the certificate references are left as they are.
		/// </summary>
		protected internal void Reset() {
            rsaEngine.T();
            HeaderBuffer.U();
            keyStore.G();
            this.recipientKeyStore.G();
            this.signerKeyStore.G();
            hashValue.xF();
            signatureValue.xF();
            dataBuffer.U();
            outputBuffer.xF();
            inputFileName.xF();
            this.outputFileName.xF();
            CloseStreams();

            hashAlgorithmId = 2;
            useOaep = false;
            overwrite = false;
            useEncoding = false;
            usePss = false;

            totalBytes = 0;
            processedBytes = 0;
        }

		/// <summary>
		/// Throws error 102 when keyStore.p() holds and no certificate is set. Otherwise it takes
		/// the parameters from the certificate or from keyStore, loads them into rsaEngine, and
		/// then derives keySize from the modulus.
		/// </summary>
		private void LoadPrivateKey() {
            bool hasCertificate = privateKeyCertificate != null;
            if (keyStore.p() && !hasCertificate) {
                throw new ArchiveException(102, "No Key specified.");
            }
            System.Security.Cryptography.RSAParameters Pb;
            Pb = new System.Security.Cryptography.RSAParameters();
            // the key can only come from one source, first certificate, then via KeyXXXX properties
            if (hasCertificate && keyStore.p()) {
                try {
                    // The private part is tried first, and any failure retries with the public
                    // part only. GetCertificateKey turns failures into error 121, which this catch
                    // also takes, so a 121 reaches the caller only when both attempts fail.
                    Pb = GetCertificateKey(privateKeyCertificate, false);
                } catch (System.Exception) {
                    Pb = GetCertificateKey(privateKeyCertificate, true);
                }
            }
            else {
                keyStore.W(ref Pb);
            }
            try	{
                bool useHandle = false;
                // When Constants.j() holds, a certificate key is used through
                // privateKeyCertificate.kd() if its parameters lack D or Modulus and also lack one
                // of P, Q or InverseQ. For example, parameters with a Modulus but no D and no P
                // take the handle path.
                if (hasCertificate && keyStore.p() && Constants.j()) {
                    if (Pb.D == null || Pb.Modulus == null) {
                        useHandle = Pb.P == null || Pb.Q == null || Pb.InverseQ == null;
                    }
                }
                if (useHandle) {
                    // extract information from certificate
                    System.IntPtr SF = privateKeyCertificate.kd();
                    rsaEngine.Y(SF);
                }
                else {
                    rsaEngine.S(Pb);
                }
            }
            catch (System.Security.Cryptography.CryptographicException try_e) {
                throw new ArchiveException(try_e);
            }

            // Rounds the modulus byte length to the nearest multiple of 8 and converts it to bits.
            // A 256-byte modulus gives (260/8)*8*8 = 2048, and a 257-byte modulus with a leading
            // zero also gives 2048 since 261/8 = 32. A 251-byte modulus gives 31*64 = 1984.
            keySize = (Pb.Modulus.Length + 4) / 8 * 8 * 8;
        }

		/// <summary>
		/// Gets the public key for EncryptForRecipient (forRecipient true: recipient certificate or
		/// store) or for Verify (false: signer certificate or store). Certificates are read for
		/// public parameters only, and keySize is derived the same way as in LoadPrivateKey.
		/// </summary>
		private void LoadPublicKey(bool forRecipient) {
            bool hasSigner = signerCertificate != null;
            bool hasRecipient = recipientCertificate != null;

            if (forRecipient && recipientKeyStore.p() && !hasRecipient) {
                throw new ArchiveException(102, "No RecipientKey specified.");
            }
            if (!forRecipient && signerKeyStore.p() && !hasSigner) {
                throw new ArchiveException(102, "No SignerKey specified.");
            }
            System.Security.Cryptography.RSAParameters cY;
            cY = new System.Security.Cryptography.RSAParameters();

            // the key can only come from one source
            if (forRecipient) {
                if (hasRecipient && recipientKeyStore.p()) {
                    cY = GetCertificateKey(recipientCertificate, true);
                }
                else {
                    recipientKeyStore.W(ref cY);
                }
            }
            else {
                if (hasSigner && signerKeyStore.p()) {
                    cY = GetCertificateKey(signerCertificate, true);
                }
                else {
                    signerKeyStore.W(ref cY);
                }
            }
            try {
                rsaEngine.S(cY);
            } catch (System.Security.Cryptography.CryptographicException try_e) {
                throw new ArchiveException(try_e);
            }
            keySize = (cY.Modulus.Length + 4) / 8 * 8 * 8;
		}


		/// <summary>
		/// When the file name, the data buffer or InputSource passes its test, the input is hashed
		/// into hashValue, replacing any value set through SetInputData. Otherwise hashValue is
		/// used as given, and error 113 is raised when it is empty.
		/// </summary>
		private void PrepareHash(){
            if (inputFileName.xu() > 0 || dataBuffer.v() > 0 || InputSource != null) {
                HashInput(hashValue);
                // With UseEncoding the stored hash is kept in BufferCipher.Y form; Sign and Verify
                // pass it through BufferCipher.d before the RSA call.
                if (useEncoding) {
                    ByteBuffer3 SX = new ByteBuffer3();
                    BufferCipher.Y(hashValue.xg(), hashValue.xu(), SX);
                    hashValue.W(SX.xg(), SX.xu());
                }
            } else {
                if (hashValue.xu() <= 0) {
                    throw new ArchiveException(113, "Input data or HashValue must be specified.");
                }
            }
		}

		private async Task PrepareHashAsync(){
            if (inputFileName.xu() > 0 || dataBuffer.v() > 0 || InputSource != null) {
                await HashInputAsync(hashValue);
                if (useEncoding) {
                    ByteBuffer3 SX = new ByteBuffer3();
                    BufferCipher.Y(hashValue.xg(), hashValue.xu(), SX);
                    hashValue.W(SX.xg(), SX.xu());
                }
            } else {
                if (hashValue.xu() <= 0) {
                    throw new ArchiveException(113, "Input data or HashValue must be specified.");
                }
            }
		}

		/// <summary>
		/// The result of KeyFormatter.A is cast to RSAParameters and then adjusted in place by
		/// CryptoHelper.Vh. Any exception, including a failed cast, becomes error 121.
		/// </summary>
		private System.Security.Cryptography.RSAParameters GetCertificateKey(CertificateRef certificate, bool publicOnly)
		{
		    try
		    {
		        System.Security.Cryptography.RSAParameters try_result =
		            (System.Security.Cryptography.RSAParameters)KeyFormatter.A(certificate, publicOnly);
		        CryptoHelper.Vh(ref try_result);
		        return try_result;
		    }
		    catch (System.Exception)
		    {
		        throw new ArchiveException(121, "The specified certificate is not suitable for this operation.");
		    }
		}

		/// <summary>
		/// Opens the input and output for one operation and records which of them CloseStreams may
		/// close.
		/// </summary>
		private void OpenStreams()
		{
            totalBytes = processedBytes = 0;
            // Checked before anything is opened, so no stream is left open when an existing output
            // file stops the operation.
            if (outputStream == null && outputFileName.xu() > 0 && !overwrite && BufferCipher.d(outputFileName.xw()))
            {
                throw new ArchiveException(111, "OutputFile already exists and Overwrite is False.");
            }

		    // Cleared first so ownership from an earlier operation never carries over.
		    ownsInput = ownsOutput = false;
            if (InputSource == null)
            {
                ownsInput = true;
                if (inputFileName.xu() > 0)
                {
                    try
                    {
                        InputSource = new FileInputStream(inputFileName.xw());
                    }
                    catch (System.IO.FileNotFoundException ioe)
                    {
                        throw new ArchiveException(305, "An I/O exception has occurred: " + ArchiveException.k(ioe));
                    }
                }
                else
                {
                    InputSource = new ByteSource(dataBuffer.m());
                }
            }
            else
            {
                ownsInput = closeInputStream;
            }
            try
            {
                // totalBytes becomes InputSource.Vq(), or -1 when that throws; AddProcessedBytes
                // reports percent -1 for any value not above zero.
                totalBytes = InputSource.Vq();
            }
            catch (System.Exception)
            {
                totalBytes = -1;
            }

            if (this.outputStream == null)
            {
                ownsOutput = true;
                if (this.outputFileName.xu() > 0)
                {
                    try
                    {
                        this.outputStream = new ArchiveOutputStream(this.outputFileName.xw());
                    }
                    catch (System.IO.FileNotFoundException ioe)
                    {
                        // Closes the input that may have just been opened above, because ownsInput
                        // is already set.
                        CloseStreams();
                        throw new ArchiveException(306, "An I/O exception has occurred: " + ArchiveException.k(ioe));
                    }
                    catch (System.Exception)
                    {
                        CloseStreams();
                        throw;
                    }
                }
                else
                {
                    this.outputStream = new MemoryOutputStream();
                }
            }
            else
            {
                ownsOutput = closeOutputStream;
            }
		}

		/// <summary>
		/// Closing errors become ArchiveException 304.
		/// </summary>
		private void CloseStreams() {
            try {
                if (ownsInput && InputSource != null) {
                    // Set to null after closing so the next OpenStreams builds a fresh source from
                    // the file or data buffer; caller streams that are not owned stay in place.
                    InputSource.VF();
                    InputSource = null;
                }
                if (ownsOutput && this.outputStream != null) {
                    if (this.outputStream is MemoryOutputStream) {
                        // outputBuffer, which GetOutputBuffer reads, is filled from the memory
                        // stream before that stream is closed and dropped.
                        outputBuffer.o(((MemoryOutputStream)this.outputStream).c());
                    }
                    this.outputStream.VF();
                    this.outputStream = null;
                }
            }
            catch (System.IO.IOException) {
                throw new ArchiveException(304, "Error writing data.");
            }
		}
		/// <summary>
		/// Hashes the configured input with its own Argon2Engine set up with the hash name from
		/// hashAlgorithmId, so rsaEngine is left alone. Input is read in 262144-byte chunks until a
		/// read returns zero or less, and each count goes to AddProcessedBytes. A final zero-length
		/// call with the true flag comes before the result is stored in the destination. Because
		/// this goes through OpenStreams, the OutputFile check and output setup also apply when
		/// only hashing.
		/// </summary>
		private void HashInput(ByteBuffer3 byteBuilderDestination) {
            string Ws = BufferCipher.p(hashAlgorithmId);
            byte[] Ey = new byte[262144];
            int jX = 0;
            Argon2Engine Ri = new Argon2Engine();
            OpenStreams();
            try {
                try {
                    Ri.p(Ws);
                    do {
                        jX = InputSource.VF(Ey);
                        if (jX > 0) {
                            Ri.Y(Ey, 0, jX, false);
                        }
                        AddProcessedBytes(jX);
                    } while (jX > 0)	;       
                    Ri.Y(Constants.ajx, 0, 0, true);
                    byteBuilderDestination.o(Ri.nY());

                } catch (System.IO.IOException fj) {
                    throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(fj));
                } catch (System.Security.Cryptography.CryptographicException t1) {
                    // Crypto errors here become error 106 with the message, not the wrapped form
                    // used by the encrypt paths.
                    throw new ArchiveException(106, ArchiveException.k(t1));
                }
            }
            finally {
                CloseStreams();
            }
		}

		/// <summary>
		/// Async twin of HashInput that reads through InputSource.Vu; a change to one of the two
		/// should be made to the other.
		/// </summary>
		private async Task HashInputAsync(ByteBuffer3 byteBuilderDestination) {
            string Ws = BufferCipher.p(hashAlgorithmId);
            byte[] Ey = new byte[262144];
            int jX = 0;
            Argon2Engine Ri = new Argon2Engine();
            OpenStreams();
            try {
                try {
                    Ri.p(Ws);
                    do {
                        jX = await InputSource.Vu(Ey);
                        if (jX > 0) {
                            Ri.Y(Ey, 0, jX, false);
                        }
                        AddProcessedBytes(jX);
                    } while (jX > 0)	;       
                    Ri.Y(Constants.ajx, 0, 0, true);
                    byteBuilderDestination.o(Ri.nY());

                } catch (System.IO.IOException fj) {
                    throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(fj));
                } catch (System.Security.Cryptography.CryptographicException t1) {
                    throw new ArchiveException(106, ArchiveException.k(t1));
                }
            }
            finally {
                CloseStreams();
            }
		}

		/// <summary>
		/// The hash name from hashAlgorithmId fills both name arguments of rsaEngine.k, together
		/// with the PSS flag and saltLength. With UseEncoding, hashValue first passes through
		/// BufferCipher.d, and the signature goes through BufferCipher.Y before it is stored.
		/// </summary>
		private void Sign() {
            string Ws = BufferCipher.p(hashAlgorithmId);

            LoadPrivateKey();
            signatureValue.xF();
            try {
                if (useEncoding) {
                    ByteBuffer3 Mh = new ByteBuffer3();
                    ByteBuffer3 SX = new ByteBuffer3();

                    BufferCipher.d(hashValue.xw(), SX);
                    Mh.o(rsaEngine.k(SX.xg(), Ws, usePss, Ws, saltLength));
                    BufferCipher.Y(Mh.xg(), Mh.xu(), signatureValue);
                }
                else {
                    signatureValue.o(rsaEngine.k(hashValue.xg(), Ws, usePss, Ws, saltLength));
                }
            }
            catch (System.Security.Cryptography.CryptographicException try_e) {
                throw new ArchiveException(try_e);
            }
			
		}

		/// <summary>
		/// The public key comes from the signer certificate or signerKeyStore. With UseEncoding,
		/// both the signature and the hash pass through BufferCipher.d; otherwise they are copied
		/// as they are. checkDigestInfo is passed to the engine along with the PSS settings.
		/// </summary>
		private bool Verify() {
            string Ws = BufferCipher.p(hashAlgorithmId);
            ByteBuffer3 W4 = new ByteBuffer3();
            ByteBuffer3 GA = new ByteBuffer3();
            LoadPublicKey(false);

            // Checked after the key is loaded, so a missing signer key is reported before a
            // missing signature.
            if (signatureValue.xu() <= 0) {
                throw new ArchiveException(124, "HashSignature must be specified.");
            }
            if (useEncoding) {
                BufferCipher.d(signatureValue.xw(), GA);
                BufferCipher.d(hashValue.xw(), W4);
            }
            else {
                W4.W(hashValue.xg(), hashValue.xu());
                GA.W(signatureValue.xg(), signatureValue.xu());
            }
            try {
                return rsaEngine.S(GA.xg(), W4.xg(), Ws, usePss, Ws, saltLength, checkDigestInfo);
            }
			catch (System.Security.Cryptography.CryptographicException try_e) {
                throw new ArchiveException(try_e);
            }
		}

		/// <summary>
		/// Gathers the whole input into destination in chunks of up to 262144 bytes, because the
		/// RSA step takes a single array. Unlike hashing, it reports no progress.
		/// </summary>
		private void ReadInput(ByteBuffer3 destination) {
            byte[] Ey = new byte[262144];
            int jX = 0;

            do {
                jX = InputSource.VF(Ey);
                if (jX > 0) {
                    destination.Y(Ey, jX);
                }
            } while (jX > 0);
		}

		/// <summary>
		/// Async twin of ReadInput that reads through InputSource.Vu.
		/// </summary>
		private async Task ReadInputAsync(ByteBuffer3 destination) {
            byte[] Ey = new byte[262144];
            int jX = 0;

            do {
                jX = await InputSource.Vu(Ey);
                if (jX > 0) {
                    destination.Y(Ey, jX);
                }
            } while (jX > 0);
		}

		/// <summary>
		/// Counts of zero or less are ignored, including the final empty read. With totalBytes
		/// 1200, a running total of 300 gives 300*100/1200 = 25, and a total of 1500 gives 125,
		/// which is capped at 100. When totalBytes is 0 or -1 the percent stays -1.
		/// </summary>
		public void AddProcessedBytes(long Ek) {
            if (Ek > 0) {
                processedBytes += Ek;
                int PJ = -1;
                if (totalBytes > 0) {
                    PJ = (int)(processedBytes * 100 / totalBytes);
                    if (PJ > 100) {
                        PJ = 100;
                    }
                }
                RaiseProgress(processedBytes, PJ);
            }
		}

		/// <summary>
		/// Forwards to the listener when one was given in the constructor; otherwise the error is
		/// dropped.
		/// </summary>
		public override void FireError(int code, string description) {
            if (listener != null) {
                listener.FireError(code, description);
            }
		}

		/// <summary>
		/// Progress events are dropped when no listener was given in the constructor.
		/// </summary>
		public void RaiseProgress(long bytesProcessed, int percentProcessed) {
            if (listener != null) {
                listener.FireProgress(bytesProcessed, percentProcessed);
            }
		}
	    #endregion

	} // end class
} // end namespace
