/*
 * Provides signing, signature checking and encryption with EcKey keys. Keys, inputs and settings
 * are kept as mutable state between calls. Before each operation, LoadPrivateKey or LoadSignerKey
 * takes a key from an EcKey field or a certificate and loads it into the shared engine. Process
 * and Verify then either hash the input (a file, bytes, a stream, or a ready hash already in
 * inputData) and sign or check that hash, or, for Edwards keys without the SHAKE option, hand the
 * whole input to the engine. Encrypt derives its result from the recipient key into outputData,
 * while EncryptStreamAsync and DecryptStreamAsync push the input through a CipherEngine in 256 KiB
 * pieces. Every input read is bracketed by OpenStreams and CloseStreams, text settings arrive
 * through ApplySettingAsync, and progress and errors go to the optional ProgressSink passed to the
 * constructor.
 */
using System;
using System.Security.Cryptography;

namespace XmlEncryption {
  /// <summary>
  /// Each operation reads the fields left by earlier setters and rewrites the shared stream, buffer
  /// and progress fields, so the state seen by one call depends on everything set before it.
  /// </summary>
  internal sealed class AsymmetricCryptoTransform : Constants {
    #region Private Fields

    /// <summary>
    /// Replaced with a new instance by SetUseCng and by a change of UseFIPSCompliantAPI; every
    /// operation loads its key into whichever instance is current at that moment.
    /// </summary>
    Argon2Engine engine;

    /// <summary>
    /// key is used by LoadPrivateKey for Process, Encrypt and stream decryption, signerKey by
    /// LoadSignerKey for Verify, and recipientKey by Encrypt and stream encryption.
    /// </summary>
    private EcKey key = new EcKey();
    private EcKey signerKey = new EcKey();
    private EcKey recipientKey = new EcKey();

    /// <summary>
    /// Receives the output of Process and holds the value Verify checks; when useBase64 is set it
    /// passes through the same encoding call as other outputs.
    /// </summary>
    private ByteBuffer3 signature = new ByteBuffer3();
    /// <summary>
    /// Holds either caller-supplied data or, after ComputeInputHash runs over a file, bytes or a
    /// stream, the computed hash, which overwrites whatever was there.
    /// </summary>
    private ByteBuffer3 inputData = new ByteBuffer3();
    private ByteBuffer3 outputData = new ByteBuffer3();

    /// <summary>
    /// Index passed to GetHashAlgorithmName; Reset sets it to 2, which maps to SHA256.
    /// </summary>
    private int hashAlgorithm = 0;
    private int padding = 0;
    private ByteBuffer3 ephemeralKey = new ByteBuffer3();
    private ByteBuffer3 kdfName = new ByteBuffer3();
    /// <summary>
    /// iterations and kdfOption are passed unchanged to CipherEngine in ProcessStreamAsync,
    /// together with the encryption and HMAC key sizes below.
    /// </summary>
    private int iterations = 2;
    private int kdfOption = 2;
    private int encryptionKeySize = 256;
    private int hmacKeySize = 0;
    /// <summary>
    /// Filled by CloseStreams from the MemoryOutputStream that OpenStreams creates when neither
    /// outputStream nor outputFile is set.
    /// </summary>
    private ByteBuffer3 memoryOutput = new ByteBuffer3();
    /// <summary>
    /// Selects Encrypt's path: 13 uses the concat fields, 12 uses the TLS label and seed, and any
    /// other value uses the prepend and append secrets. Reset sets it to 1.
    /// </summary>
    private int algorithm = 1;
    private ByteBuffer3 outputFile = new ByteBuffer3();
    /// <summary>
    /// closeInput and closeOutput are recomputed by every OpenStreams call and read by
    /// CloseStreams.
    /// </summary>
    private bool closeOutput;
    private bool closeInputStreamAfterProcessing = true;
    bool overwrite = false;
    private bool useBase64;

    private ProgressSink progressSink = null;
    private ByteStream outputStream = null;
    private ByteStream inputStream = null;

    private ByteBuffer3 inputFile = new ByteBuffer3();
    private ByteBuffer3 inputBytes = new ByteBuffer3();
    /// <summary>
    /// Progress counters reset by OpenStreams. totalBytes is -1 when the input length can't be
    /// measured.
    /// </summary>
    private long totalBytes = 0;
    private long processedBytes = 0;

    /// <summary>
    /// Each certificate is consulted only while the matching EcKey field is empty; a key that is
    /// set takes precedence over its certificate.
    /// </summary>
    private CertificateRef decryptionCertificate = null;
    private CertificateRef signerCertificate = null;
    private CertificateRef recipientCertificate = null;

    private bool closeInput = false;
    private bool closeOutputStreamAfterProcessing = true;

    /// <summary>
    /// Raw inputs to Encrypt's derivation; the string setters store them through SetHexOrText.
    /// </summary>
    private ByteBuffer3 prependSecret = new ByteBuffer3();
    private ByteBuffer3 appendSecret = new ByteBuffer3();
    private ByteBuffer3 hmacKey = new ByteBuffer3();
    private ByteBuffer3 tlsLabel = new ByteBuffer3();
    private ByteBuffer3 tlsSeed = new ByteBuffer3();
    private ByteBuffer3 exportBuffer = new ByteBuffer3();
    private ByteBuffer3 concatAlgorithmId = new ByteBuffer3();
    private ByteBuffer3 concatPartyUInfo = new ByteBuffer3();
    private ByteBuffer3 concatPartyVInfo = new ByteBuffer3();
    private ByteBuffer3 concatSuppPubInfo = new ByteBuffer3();
    private ByteBuffer3 concatSuppPrivInfo = new ByteBuffer3();
    private ByteBuffer3 concatHashAlgorithm = new ByteBuffer3();
    private ByteBuffer3 kdfOptionalInfo = new ByteBuffer3();
    private ByteBuffer3 hmacOptionalInfo = new ByteBuffer3();
    /// <summary>
    /// Passed to engine.q for non-Edwards signatures; set through the ECDSASignatureFormat setting.
    /// </summary>
    private int signatureFormat = 0;
    private bool useOldKeyDerivation = false;
    private bool useAesGcm = false;
    private bool useAllZeroIv = false;
    /// <summary>
    /// Changed only by SetUseCng, and only when Constants.x is false. When true, keys load through
    /// engine.hR instead of hM, and stream encryption and Edwards signing and verification are
    /// refused.
    /// </summary>
    private bool useCng = false;
    private bool useShakeHash = false;
    private bool strictKeyValidation = false;
    /// <summary>
    /// Passed to every Edwards sign and verify call; SetEdDsaContext refuses to change it under
    /// FIPS.
    /// </summary>
    private ByteBuffer3 edDsaContext = new ByteBuffer3();
    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// link becomes the progress sink only if it is a ProgressSink; otherwise FireError and
    /// RaiseProgress do nothing.
    /// </summary>
    public AsymmetricCryptoTransform(Object link, Object connector) : base(connector) {
      if (link is ProgressSink) {
        progressSink = (ProgressSink)link;
      }
      appendSecret.xF();
      prependSecret.xF();
      hmacKey.xF();
      tlsSeed.xF();
      tlsLabel.xF();
      concatAlgorithmId.xF();
      concatPartyUInfo.xF();
      concatPartyVInfo.xF();
      concatSuppPubInfo.xF();
      concatSuppPrivInfo.xF();
      concatHashAlgorithm.xF();
      edDsaContext.xF();
      signatureFormat = 0;
      encryptionKeySize = 256;
      hmacKeySize = 0;
      closeInputStreamAfterProcessing = true;
      closeOutputStreamAfterProcessing = true;
      useOldKeyDerivation = false;
      useAesGcm = false;
      useAllZeroIv = false;
      // The engine must exist before SetUseCng and Reset run, since Reset calls engine.T() and
      // SetUseCng may replace the engine.
      engine = new Argon2Engine();
      SetUseCng(false);
      useShakeHash = false;
      strictKeyValidation = false;
      // Reset sets defaults that differ from the field initializers, such as hashAlgorithm 2 and
      // kdfName KDF2. Its CloseStreams call closes nothing here because closeInput and closeOutput
      // start false.
      Reset();
    }
    #endregion

    #region Property accessors
    // These are pretty straightforward: there is a get and set for most properties.

    public byte[] GetInputData() {
      return inputData.xg();
    }

    public void SetInputData(byte[] value) {
      // With inputStream dropped, ComputeInputHash uses inputData as given only when inputFile and
      // inputBytes are also empty.
      inputStream = null;
      inputBytes.xF();
      inputFile.xF();

      inputData.o(value);
    }

    public byte[] GetSignature() {
      return signature.xg();
    }

    public void SetSignature(byte[] value) {
      signature.o(value);
    }

    public byte[] GetOutputData() {
      return outputData.xg();
    }

    public int GetHashAlgorithmIndex() {
      return hashAlgorithm;
    }

    public void SetHashAlgorithmIndex(int value) {
      hashAlgorithm = value;
    }

    public int GetPadding() {
      return padding;
    }

    public void SetPadding(int value) {
      padding = value;
    }

    public string GetKdfName() {
      return kdfName.xw();
    }

    public void SetKdfName(string value) {
      kdfName.v(value);
    }

    public int GetKdfOption() {
      return kdfOption;
    }

    public void SetKdfOption(int value) {
      kdfOption = value;
    }

    public int GetIterations() {
      return iterations;
    }

    public void SetIterations(int value) {
      iterations = value;
    }

    public byte[] GetInputBytes() {
      return inputBytes.xg();
    }

    public void SetInputBytes(byte[] value) {
      // inputStream is left as it is, so a stream set earlier still outranks these bytes in
      // OpenStreams.
      inputData.xF();
      inputBytes.o(value);
    }

    public byte[] GetMemoryOutput()
    {
      return memoryOutput.xg();
    }

    public string GetInputFile() {
      return inputFile.xw();
    }

    public void SetInputFile(string value) {
      // Without a stream, inputFile outranks inputBytes in OpenStreams, and its length from
      // BufferCipher.Z becomes the progress total.
      inputData.xF();
      inputFile.v(value);
    }

    public string GetOutputFile() {
      return outputFile.xw();
    }

    public void SetOutputFile(string value) {
      outputFile.v(value);
    }

    public bool GetOverwrite() {
      return overwrite;
    }

    public void SetOverwrite(bool value) {
      overwrite = value;
    }

    public void SetEphemeralKey(byte[] value) {
      ephemeralKey.o(value);
    }

    public byte[] GetEphemeralKey() {
      return ephemeralKey.xg();
    }

    public int GetKeyType() {
      // Read from the key currently loaded in the engine, so it reflects the last load, which may
      // have come from signerKey or a certificate rather than key.
      return engine.nj().anz;
    }

    public bool GetUseBase64() {
      return useBase64;
    }

    public void SetUseBase64(bool value) {
      useBase64 = value;
    }

    public void SetAlgorithm(int value) {
      algorithm = value;
    }

    public int GetAlgorithm() {
      return algorithm;
    }

    public void SetHmacKey(string value) {
      // Stored through the same two-character test as the other hex-or-text settings; GetHmacKey
      // returns the text produced by BufferCipher.Y from the stored bytes.
      SetHexOrText(value, hmacKey);
    }

    public string GetHmacKey() {
      ByteBuffer3 retVal = new ByteBuffer3();
      BufferCipher.Y(hmacKey.xg(), hmacKey.xu(), retVal);
      return retVal.xw();
    }

    public void ImportKey(string value) {
      ByteBuffer3 keyBuffer = new ByteBuffer3();
      EcKeyData temp = new EcKeyData();
      keyBuffer.v(value);
      // Uses the same two-character test as SetHexOrText. Only on that path does temp.p receive
      // the converted bytes and engine.T() run.
      if (keyBuffer.xu() >= 2 && BufferCipher.I(keyBuffer.EU(0)) && BufferCipher.I(keyBuffer.EU(1))) {
        keyBuffer.xF();
        BufferCipher.d(value, keyBuffer);
        temp.p(keyBuffer.xg());
        engine.T();
      }
      try {
        // The key data is validated according to strictKeyValidation and loaded through the CNG or
        // default call. It is then copied into key (only when temp.anv is non-empty, with the true
        // flag) and always into signerKey and recipientKey with false. Cryptographic failures
        // become ArchiveException.
        temp.T(strictKeyValidation);
        if (useCng) {
          engine.hR(temp);
        } else {
          engine.hM(temp);
        }
        if (temp.anv != null && temp.anv.Length != 0)
          key.ImportKey(temp, true);
        signerKey.ImportKey(temp, false);
        recipientKey.ImportKey(temp, false);
      } catch (CryptographicException ce) {
        throw new ArchiveException(ce);
      }
    }

    public string ExportPublicKey(bool option, bool forKeyAgreement) {
      // Reads the engine's loaded key, not the key field. The CNGECDSAKey query passes
      // forKeyAgreement false and CNGECDHKey passes true.
      exportBuffer.o(engine.nj().P(option, forKeyAgreement));
      BufferCipher.Y(exportBuffer.xg(), exportBuffer.xu(), exportBuffer);
      return exportBuffer.xw();
    }

    public void SetTlsSeed(string value) {
      SetHexOrText(value, tlsSeed);
    }

    public int GetKeySize() {
      // Type 2 is reported as 521 directly; other types return eight times the value of
      // EcKeyData.kx, so a value of 32 gives 256.
      int i = EcKeyData.kx(this.GetKeyType());
      return (this.GetKeyType() == 2) ? 521 : i * 8;
    }

    public void SetConcatAlgorithmIdBytes(byte[] value) {
      concatAlgorithmId.o(value);
    }

    public void SetConcatAlgorithmId(string value) {
      SetHexOrText(value, concatAlgorithmId);
    }

    public void SetConcatPartyUInfoBytes(byte[] value) {
      concatPartyUInfo.o(value);
    }

    public void SetConcatPartyUInfo(string value) {
      SetHexOrText(value, concatPartyUInfo);
    }

    public void SetConcatPartyVInfoBytes(byte[] value) {
      concatPartyVInfo.o(value);
    }

    public void SetConcatPartyVInfo(string value) {
      SetHexOrText(value, concatPartyVInfo);
    }

    public void SetConcatSuppPubInfoBytes(byte[] value) {
      concatSuppPubInfo.o(value);
    }

    public void SetConcatSuppPubInfo(string value) {
      SetHexOrText(value, concatSuppPubInfo);
    }

    public void SetConcatSuppPrivInfoBytes(byte[] value) {
      concatSuppPrivInfo.o(value);
    }

    public void SetConcatSuppPrivInfo(string value) {
      SetHexOrText(value, concatSuppPrivInfo);
    }

    public void SetKdfOptionalInfo(string value) {
      SetHexOrText(value, kdfOptionalInfo);
    }

    public void SetHmacOptionalInfo(string value) {
      SetHexOrText(value, hmacOptionalInfo);
    }

    public void SetEdDsaContext(string value) {
      // The FIPS check runs before the buffer is touched, so a refused call leaves the previous
      // context in place.
      ThrowIfFips();
      edDsaContext.xF();
      SetHexOrText(value, edDsaContext);
    }

    public void SetUseShakeHash(bool value) {
      useShakeHash = value;
    }

    public bool GetUseShakeHash() {
      return useShakeHash;
    }

    public EcKey GetKey() {
      return key;
    }

    public void SetKey(EcKey value) {
      key = value;
    }

    public EcKey GetSignerKey() {
      return signerKey;
    }

    public void SetSignerKey(EcKey value) {
      signerKey = value;
    }

    public EcKey GetRecipientKey() {
      return recipientKey;
    }

    public void SetRecipientKey(EcKey value) {
      recipientKey = value;
    }

    public void SetUseCng(bool value) {
      // Returns without change when u() already equals !value. Otherwise o(!value) runs, and under
      // Constants.x (the flag ThrowIfFips checks) useCng and engine stay as they were. Outside
      // FIPS, SetUseCng(true) sets useCng and installs a fresh engine.
      if (u() == !value) {
        return;
      }
      o(!value);
      if (Constants.x) {
        return;
      }
      useCng = value;
      engine = new Argon2Engine();
    }

    public void SetStrictKeyValidation(bool value) {
      strictKeyValidation = value;
    }

    public bool GetStrictKeyValidation() {
      return strictKeyValidation;
    }

    public void SetDecryptionCertificate(CertificateRef value) {
      decryptionCertificate = value;
    }

    public CertificateRef GetDecryptionCertificate() {
      return decryptionCertificate;
    }

    public void SetSignerCertificate(CertificateRef value) {
      signerCertificate = value;
    }

    public CertificateRef GetSignerCertificate() {
      return signerCertificate;
    }

    public void SetRecipientCertificate(CertificateRef value) {
      recipientCertificate = value;
    }

    public CertificateRef GetRecipientCertificate() {
      return recipientCertificate;
    }
    #endregion

    #region Methods (public)

    public async System.Threading.Tasks.Task ProcessAsync() {
      // Loads the signing key, then either signs the whole input (Edwards key without SHAKE) or
      // hashes the input and signs the hash; the result lands in signature.
      LoadPrivateKey();
      if (UsesPureEdDsa()) {
        await SignInputAsync();
      } else {
        await ComputeInputHashAsync();
        SignHash();
      }
    }

    public void Process() {
      // Synchronous counterpart of ProcessAsync with the same order of steps.
      LoadPrivateKey();
      if (UsesPureEdDsa()) {
        SignInput();
      } else {
        ComputeInputHash();
        SignHash();
      }
    }

    protected internal override async System.Threading.Tasks.Task<String> ApplySettingAsync(PropertyRequest setting) {
      // Each block matches a name with setting.p. When setting.b() is true it returns the current
      // value as a string; otherwise it stores the new value and returns an empty string. Curve
      // and KeySize are only returned, while TLSSeed, the Concat inputs other than
      // ConcatHashAlgorithm, KDFOptionalInfo, HMACOptionalInfo and EdDSAContext are only stored.
      // Unmatched names fall through to the base class.
      if (setting.p("CloseInputStreamAfterProcessing")) {
        if (setting.b()) {
          return closeInputStreamAfterProcessing.ToString();
        }
        closeInputStreamAfterProcessing = setting.c();
        return "";
      }
      if (setting.p("CloseOutputStreamAfterProcessing")) {
        if (setting.b()) {
          return closeOutputStreamAfterProcessing.ToString();
        }
        closeOutputStreamAfterProcessing = setting.c();
        return "";
      }
      if (setting.b() && setting.p("Curve")) {
        return GetCurveName() ?? "";
      }
      if (setting.b() && setting.p("KeySize")) {
        return GetKeySize().ToString();
      }
      if (setting.p("PrependSecret")) {
        if (setting.b()) {
          return prependSecret.xw() ?? "";
        }
        prependSecret.v(setting.W());
        return "";
      }
      if (setting.p("AppendSecret")) {
        if (setting.b()) {
          return appendSecret.xw() ?? "";
        }
        appendSecret.v(setting.W());
        return "";
      }
      if (setting.p("TLSLabel")) {
        if (setting.b()) {
          return tlsLabel.xw() ?? "";
        }
        tlsLabel.v(setting.W());
        return "";
      }
      if (setting.p("HMACKey")) {
        if (setting.b()) {
          return GetHmacKey() ?? "";
        }
        SetHmacKey(setting.H());
        return "";
      }
      if (setting.p("TLSSeed") && !setting.b()) {
        SetTlsSeed(setting.H());
        return "";
      }
      if (setting.p("CNGECDSAKey")) {
        if (setting.b()) {
          return ExportPublicKey(false, false) ?? "";
        }
        ImportKey(setting.H());
        return "";
      }
      if (setting.p("CNGECDHKey")) {
        if (setting.b()) {
          return ExportPublicKey(false, true) ?? "";
        }
        ImportKey(setting.H());
        return "";
      }
      if (setting.p("UseFIPSCompliantAPI")) {
        if (setting.b()) {
          return await base.ApplySettingAsync(setting);
        }
        // The base class applies the change and the engine is rebuilt only when the requested
        // value differs from Constants.x; repeating the current value does nothing.
        if (Constants.x != setting.c()) {
          await base.ApplySettingAsync(setting);
          engine = new Argon2Engine();
        }
        return "";
      }
      if (setting.p("ConcatAlgorithmId") && !setting.b()) {
        SetConcatAlgorithmId(setting.H());
        return "";
      }
      if (setting.p("ConcatPartyUInfo") && !setting.b()) {
        SetConcatPartyUInfo(setting.H());
        return "";
      }
      if (setting.p("ConcatPartyVInfo") && !setting.b()) {
        SetConcatPartyVInfo(setting.H());
        return "";
      }
      if (setting.p("ConcatSuppPubInfo") && !setting.b()) {
        SetConcatSuppPubInfo(setting.H());
        return "";
      }
      if (setting.p("ConcatSuppPrivInfo") && !setting.b()) {
        SetConcatSuppPrivInfo(setting.H());
        return "";
      }
      if (setting.p("ConcatHashAlgorithm")) {
        if (setting.b()) {
          return concatHashAlgorithm.xw();
        }
        concatHashAlgorithm.v(setting.H());
        return "";
      }
      if (setting.p("UseInternalSecurityAPI")) {
        if (setting.b()) {
          return akl.ToString() ?? "";
        }
        // The meaning is inverted: setting UseInternalSecurityAPI to true calls SetUseCng(false).
        SetUseCng(!setting.c());
        return "";
      }
      if (setting.p("ECDSASignatureFormat")) {
        if (setting.b()) {
          return signatureFormat.ToString();
        }
        signatureFormat = setting.o();
        return "";
      }
      if (!setting.b() && setting.p("KDFOptionalInfo")) {
        SetKdfOptionalInfo(setting.H());
        return "";
      }
      if (!setting.b() && setting.p("HMACOptionalInfo")) {
        SetHmacOptionalInfo(setting.H());
        return "";
      }
      if (setting.p("StrictKeyValidation")) {
        if (setting.b()) {
          return GetStrictKeyValidation().ToString();
        }
        SetStrictKeyValidation(setting.c());
        return "";
      }
      if (setting.p("EncryptionKeySize")) {
        if (setting.b()) {
          return encryptionKeySize.ToString();
        }
        encryptionKeySize = setting.o();
        return "";
      }
      if (setting.p("HMACKeySize")) {
        if (setting.b()) {
          return hmacKeySize.ToString();
        }
        hmacKeySize = setting.o();
        return "";
      }
      if (!setting.b() && setting.p("EdDSAContext")) {
        SetEdDsaContext(setting.H());
        return "";
      }
      if (setting.p("useECIESOldKeyDerivation")) {
        if (setting.b()) {
          return useOldKeyDerivation.ToString();
        }
        useOldKeyDerivation = setting.c();
        return "";
      }
      if (setting.p("UseAESGCM")) {
        if (setting.b()) {
          return useAesGcm.ToString();
        }
        useAesGcm = setting.c();
        return "";
      }
      if (setting.p("AESGCMUseAllZeroIV")) {
        if (setting.b()) {
          return useAllZeroIv.ToString();
        }
        useAllZeroIv = setting.c();
        return "";
      }
      return await base.ApplySettingAsync(setting);
    }

    public async System.Threading.Tasks.Task GenerateKeyByNameAsync(string algorithmName) {
      // An unknown name throws error 101 from ResolveKeyAlgorithm before the engine is touched.
      await GenerateKeyAsync(ResolveKeyAlgorithm(algorithmName));
    }

    /// <summary>
    /// Completes synchronously and does the same as LoadKey. The key data for keyId is always
    /// loaded through engine.hM, even when useCng is set, then stored in key with the true flag.
    /// </summary>
    public async System.Threading.Tasks.Task GenerateKeyAsync(int keyId) {
      engine.T();
      try {
        EcKeyData temp = Argon2Engine.hN(keyId);
        engine.hM(temp);
        key.ImportKey(temp, true);
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
    }

    public void LoadKey(int keyId) {
      engine.T();
      try {
        EcKeyData temp = Argon2Engine.hN(keyId);
        engine.hM(temp);
        key.ImportKey(temp, true);
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
    }

    /// <summary>
    /// Completes synchronously; the returned task is already finished.
    /// </summary>
    public async System.Threading.Tasks.Task ResetAsync() {
      Reset();
    }

    public async System.Threading.Tasks.Task<bool> VerifyAsync() {
      // Loads signerKey or the signer certificate, then checks signature against the whole input
      // or its hash, by the same rule ProcessAsync uses.
      LoadSignerKey();
      if (UsesPureEdDsa()) {
        return await VerifyInputAsync();
      } else {
        await ComputeInputHashAsync();
        return VerifyHash();
      }
    }

    public bool Verify() {
      // Synchronous counterpart of VerifyAsync; the pure path calls LoadSignerKey again inside
      // VerifyInput.
      LoadSignerKey();

      if (UsesPureEdDsa()) {
        return VerifyInput();
      } else {
        ComputeInputHash();
        return VerifyHash();
      }
    }

    public async System.Threading.Tasks.Task EncryptStreamAsync() {
      // Both checks are repeated inside ExecuteEncryptStreamAsync, so they hold for every path
      // into stream encryption.
      ThrowIfFips();
      ThrowIfCng();
      await ExecuteEncryptStreamAsync();
    }

    public async System.Threading.Tasks.Task DecryptStreamAsync() {
      ThrowIfFips();
      ThrowIfCng();
      await ExecuteDecryptStreamAsync();
    }

    /// <summary>
    /// Completes synchronously, since Encrypt is not awaited.
    /// </summary>
    public async System.Threading.Tasks.Task EncryptAsync() {
      Encrypt();
    }

    public void Encrypt() {
      EcKeyData vnkey = new EcKeyData();
      // LoadPrivateKey runs first, so Encrypt needs the local key or a decryption certificate as
      // well as a recipient. The recipient comes from recipientCertificate only while recipientKey
      // is empty.
      LoadPrivateKey();

      bool useRecipientKey = (recipientCertificate != null);
      if (!useRecipientKey && recipientKey.IsEmpty()) {
        throw new ArchiveException(102, "No recipientKey specified.");
      }

      if (useRecipientKey && recipientKey.IsEmpty()) {
        vnkey = GetKeyFromCertificate(recipientCertificate);
      } else {
        recipientKey.ExportKey(ref vnkey, false);
      }

      byte[] pb = null;
      try {
        // With algorithm 12 the TLS label and seed take the places of the prepend and append
        // secrets. Algorithm 13 ignores both and uses the concat fields and concatHashAlgorithm
        // instead.
        if (algorithm == 13) {
          pb = engine.A(vnkey, concatHashAlgorithm.xw(), concatAlgorithmId.xg(), concatPartyUInfo.xg(), concatPartyVInfo.xg(), concatSuppPubInfo.xg(), concatSuppPrivInfo.xg());
        } else {
          pb = engine.G(vnkey, algorithm, (algorithm == 12) ? tlsLabel.xg() : prependSecret.xg(), (algorithm == 12) ? tlsSeed.xg() : appendSecret.xg(), hmacKey.xg());
        }
      } catch (CryptographicException ce) {
        throw new ArchiveException(ce);
      }
      // outputData is replaced on every successful call; a thrown exception leaves the previous
      // value.
      outputData.o(pb);
      if (useBase64)
        BufferCipher.Y(outputData.xg(), outputData.xu(), outputData);
    }

    public async System.Threading.Tasks.Task SetInputStreamAsync(ByteStream value) {
      // A stream set here outranks inputFile and inputBytes in OpenStreams and ComputeInputHash.
      // It is closed and the field nulled after use only if CloseInputStreamAfterProcessing is
      // true.
      inputData.xF();
      inputStream = value;
    }

    public async System.Threading.Tasks.Task SetOutputStreamAsync(ByteStream value) {
      // Outranks outputFile and the memory fallback; whether it is closed after use follows
      // CloseOutputStreamAfterProcessing.
      outputStream = value;
    }

    // Helper function to convert a CertificateRef to an EcKeyData.
    public static EcKeyData GetKeyFromCertificate(CertificateRef certificate) {
      return ConvertCertificateToKey(certificate, false);
    }

    public static EcKeyData ConvertCertificateToKey(CertificateRef certificate, bool alternate) {
      try {
        // Certificates whose kj() is 4 go through KeyFormatter.S; others go through KeyFormatter.t
        // with alternate. Any exception, including a failed cast to EcKeyData, becomes error 121.
        if (certificate.kj() == 4) {
          return (EcKeyData)KeyFormatter.S(certificate);
        }

        EcKeyData result = (EcKeyData)KeyFormatter.t(certificate, alternate);
        return result;
      } catch (Exception) {
        throw new ArchiveException(121, "The specified certificate is not suitable for this operation.");
      }
    }
    #endregion

    #region Methods (internal)

    // Clears/initializes all relevant fields of this object.
    protected internal void Reset() {
      engine.T();
      key.Reset();
      signerKey.Reset();
      recipientKey.Reset();
      inputData.xF();
      signature.xF();
      outputData.xF();
      inputBytes.xF();
      inputFile.xF();
      outputFile.xF();
      ephemeralKey.xF();
      SetUseShakeHash(false);
      // Closes only what the flags from the last OpenStreams allow; streams the caller kept open
      // stay open.
      CloseStreams();
      padding = 0;
      iterations = 2;
      // KDF2 makes GetKdfType return 1 for later stream operations.
      kdfName.v("KDF2");
      kdfOption = 2;
      algorithm = 1;
      hashAlgorithm = 2;
      totalBytes = 0;
      processedBytes = 0;
      useBase64 = false;
      overwrite = false;
    }
    #endregion

    #region Methods (private)

    private void LoadPrivateKey() {
      bool cert = (decryptionCertificate != null);
      // A missing private key is an error only when no decryption certificate is set.
      if (!cert && key.HasNoPrivateKey()) {
        throw new ArchiveException(102, "No Key specified.");
      }
      EcKeyData enckey = new EcKeyData();
      if (cert && key.IsEmpty()) {
        try {
          // The certificate is tried with alternate false, then with true; if both fail, the
          // second 121 error propagates.
          enckey = ConvertCertificateToKey(decryptionCertificate, false);
        } catch (Exception) {
          enckey = ConvertCertificateToKey(decryptionCertificate, true);
        }
      } else {
        key.ExportKey(ref enckey, true);
      }

      try {
        enckey.T(strictKeyValidation);
        // The certificate handle from kd() goes to the engine instead of key data only when the
        // key came from the certificate, Constants.j() holds and enckey.o() is false.
        if (cert && key.IsEmpty() && Constants.j() && !enckey.o()) {
          nint ptr = decryptionCertificate.kd();
          engine.hB(ptr);
        } else if (useCng) {
          engine.hR(enckey);
        } else {
          engine.hM(enckey);
        }
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
    }

    private void LoadSignerKey() {
      // Unlike LoadPrivateKey, this tests IsEmpty rather than HasNoPrivateKey, exports with false
      // and tries the certificate only once.
      bool cert = (signerCertificate != null);
      if (!cert && signerKey.IsEmpty()) {
        throw new ArchiveException(102, "No SignerKey specified.");
      }

      EcKeyData signkey = new EcKeyData();
      if (cert && signerKey.IsEmpty()) {
        signkey = GetKeyFromCertificate(signerCertificate);
      } else {
        signerKey.ExportKey(ref signkey, false);
      }
      try {
        signkey.T(strictKeyValidation);
        if (useCng) {
          engine.hR(signkey);
        } else {
          engine.hM(signkey);
        }
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
    }

    /// <summary>
    /// Example: with only inputData set, it is taken as the ready hash, and if it is also empty the
    /// call fails with error 113. With inputBytes set, the bytes are hashed and the hash replaces
    /// inputData.
    /// </summary>
    private void ComputeInputHash() {
      // Use input file/stream or hash if specified. Otherwise use memory buffer
      if (!(inputFile.xu() <= 0 && inputBytes.xu() <= 0) || inputStream != null) {
        HashInput(inputData);
        // Puts the computed hash into the form SignHash and VerifyHash expect in inputData when
        // useBase64 is set.
        if (useBase64)
          BufferCipher.Y(inputData.xg(), inputData.xu(), inputData);
      } else {
        if (inputData.xu() <= 0) {
          throw new ArchiveException(113, "Input data or HashValue must be specified.");
        }
      }
    }

    /// <summary>
    /// Same decision as ComputeInputHash, reading through HashInputAsync.
    /// </summary>
    private async System.Threading.Tasks.Task ComputeInputHashAsync() {
      // Use input file/stream or hash if specified. Otherwise use memory buffer
      if (!(inputFile.xu() <= 0 && inputBytes.xu() <= 0) || inputStream != null) {
        await HashInputAsync(inputData);
        if (useBase64)
          BufferCipher.Y(inputData.xg(), inputData.xu(), inputData);
      } else {
        if (inputData.xu() <= 0) {
          throw new ArchiveException(113, "Input data or HashValue must be specified.");
        }
      }
    }

    private void OpenStreams() {
      // Input precedence is inputStream, then inputFile, then inputBytes. Output precedence is
      // outputStream, then outputFile, then a new MemoryOutputStream. Streams created here are
      // always closed by CloseStreams; caller streams follow the AfterProcessing settings.
      totalBytes = processedBytes = 0;

      // Verify overwrite
      if (outputStream == null && outputFile.xu() > 0) {
        // Checked before any stream is opened, so this error leaves nothing open.
        if (!overwrite && BufferCipher.d(outputFile.xw())) {
          throw new ArchiveException(111, "OutputFile already exists and Overwrite is False.");
        }
      }

      closeInput = closeOutput = false;

      // Set up the object that will read in the file
      bool obsolete = false;
      // obsolete marks the file case, so that totalBytes is taken from the file path rather than
      // from the stream.
      if (inputStream == null) {
        closeInput = true;

        if (inputFile.xu() > 0) {
          obsolete = true;
          try {
            inputStream = new FileInputStream(inputFile.xw());
          } catch (System.IO.FileNotFoundException e) {
            throw new ArchiveException(305, "An I/O exception has occurred: " + ArchiveException.k(e));
          }
        } else {
          inputStream = new ByteSource(inputBytes.xg());
        }
      } else {
        closeInput = closeInputStreamAfterProcessing;
      }
      try {
        if (obsolete) {
          totalBytes = BufferCipher.Z(inputFile.xw());
        } else {
          totalBytes = inputStream.Vq();
        }
      } catch (Exception) {
        // -1 marks an unknown length; AddProgress then reports percent -1.
        totalBytes = -1;
      }

      // Set up the object holding the file contents
      if (outputStream == null) {
        closeOutput = true;

        if (outputFile.xu() > 0) {
          try {
            outputStream = new ArchiveOutputStream(outputFile.xw());
          } catch (System.IO.FileNotFoundException e) {
            // CloseStreams releases the input opened above, according to closeInput, before the
            // error propagates.
            CloseStreams();
            throw new ArchiveException(306, "An I/O exception has occurred: " + ArchiveException.k(e));
          } catch (System.Exception) {
            CloseStreams();
            throw;
          }
        } else {
          outputStream = new MemoryOutputStream();
        }
      } else {
        closeOutput = closeOutputStreamAfterProcessing;
      }
    }

    private void CloseStreams() {
      // Nulling the fields lets the next OpenStreams reopen from inputFile or inputBytes. An
      // IOException while closing becomes error 304.
      try {
        if (closeInput && inputStream != null) {
          inputStream.VF();
          inputStream = null;
        }

        // When writing to memory, copy the output stream to the memory output
        if (closeOutput && outputStream != null) {
          // The memory contents are copied before the stream is closed and dropped, so
          // GetMemoryOutput keeps them afterwards.
          if (outputStream is MemoryOutputStream) {
            memoryOutput.o(((MemoryOutputStream)outputStream).c());
          }
          outputStream.VF();
          outputStream = null;
        }
      } catch (System.IO.IOException) {
        // Unlikely
        throw new ArchiveException(304, "Error writing data.");
      }
    }

    private void HashInput(ByteBuffer3 result) {
      // Reads the input in 262144-byte blocks and feeds each block to a separate Argon2Engine set
      // up with the name from GetHashAlgorithmName, leaving the shared engine untouched. After the
      // loop, a zero-length call with the true flag runs before the result is read. The finally
      // block closes the streams on success and on error.
      String hashalgorithm = this.GetHashAlgorithmName(hashAlgorithm);
      byte[] buffer = new byte[262144];
      int bytesRead = 0;

      Argon2Engine p7 = new Argon2Engine();

      OpenStreams();
      try {
        p7.p(hashalgorithm);
        do {
          bytesRead = inputStream.VF(buffer);
          if (bytesRead > 0) {
            p7.Y(buffer, 0, bytesRead, false);
          }
          // AddProgress ignores the last zero-length read, so the count equals the bytes actually
          // hashed.
          this.AddProgress(bytesRead);
        } while (bytesRead > 0);
        p7.Y(Constants.ajx, 0, 0, true);
        result.o(p7.nY());
      } catch (System.IO.IOException e) {
        throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(e));
      } catch (CryptographicException e) {
        throw new ArchiveException(106, ArchiveException.k(e));
      }
      finally {
        CloseStreams(); // Close files if open
      }
    }

    private async System.Threading.Tasks.Task HashInputAsync(ByteBuffer3 result) {
      // Async counterpart of HashInput; reads through Vu instead of VF.
      String hashalgorithm = this.GetHashAlgorithmName(hashAlgorithm);
      byte[] buffer = new byte[262144];
      int bytesRead = 0;

      Argon2Engine p7 = new Argon2Engine();

      OpenStreams();
      try {
        p7.p(hashalgorithm);
        do {
          bytesRead = await inputStream.Vu(buffer);
          if (bytesRead > 0) {
            p7.Y(buffer, 0, bytesRead, false);
          }
          this.AddProgress(bytesRead);
        } while (bytesRead > 0);
        p7.Y(Constants.ajx, 0, 0, true);
        result.o(p7.nY());
      } catch (System.IO.IOException e) {
        throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(e));
      } catch (CryptographicException e) {
        throw new ArchiveException(106, ArchiveException.k(e));
      }
      finally {
        CloseStreams(); // Close files if open
      }
    }

    // Generates a signature for the data contained in "inputData" and stores the result in "signature."
    private void SignHash() {
      ByteBuffer3 indata = new ByteBuffer3();
      signature.xF();
      // With useBase64 set, inputData is read as a string and converted by BufferCipher.d;
      // otherwise its bytes are copied up to its length.
      if (useBase64) {
        BufferCipher.d(inputData.xw(), indata);
      } else {
        // The hash algorithm will expect the complete object, trim if necessary
        indata.W(inputData.xg(), inputData.xu());
      }
      try {
        // Edwards keys (types 3 and 4) sign with useShakeHash and edDsaContext and are refused
        // under FIPS or CNG; other keys sign with signatureFormat.
        if (IsEdwardsKey()) {
          ThrowIfFips();
          ThrowIfCng();
          signature.o(engine.G(indata.xg(), useShakeHash, edDsaContext.xg()));
        } else
          signature.o(engine.q(indata.xg(), signatureFormat));
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
      if (useBase64)
        BufferCipher.Y(signature.xg(), signature.xu(), signature);
    }

    private bool VerifyHash() {
      // Verify the signature for the data contained in "inputData" against "signature."
      ByteBuffer3 hashFormatted = new ByteBuffer3();
      ByteBuffer3 signatureFormatted = new ByteBuffer3();

      // An empty signature fails with error 124 before any conversion. Under useBase64 both
      // inputData and signature go through BufferCipher.d; otherwise both are copied.
      if (!(signature.xu() > 0)) {
        throw new ArchiveException(124, "HashSignature must be specified.");
      }
      if (useBase64) {
        BufferCipher.d(inputData.xw(), hashFormatted);
        BufferCipher.d(signature.xw(), signatureFormatted);
      } else {
        // The hash/signature algorithm will expect the complete object, trim if necessary
        hashFormatted.W(inputData.xg(), inputData.xu());
        signatureFormatted.W(signature.xg(), signature.xu());
      }
      try {
        // Same split as SignHash: Edwards keys use engine.k with the SHAKE flag and context,
        // others use engine.C.
        if (IsEdwardsKey()) {
          ThrowIfFips();
          ThrowIfCng();
          return engine.k(hashFormatted.xg(), signatureFormatted.xg(), useShakeHash, edDsaContext.xg());
        }

        return engine.C(hashFormatted.xg(), signatureFormatted.xg());
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
    }

    private void SignInput() {
      // Reached only for Edwards keys without SHAKE. The whole input is gathered into
      // hashFormatted by BufferCipher.I and passed to engine.G with the SHAKE flag false.
      ThrowIfFips();
      ThrowIfCng();
      signature.xF();
      ByteBuffer3 hashFormatted = new ByteBuffer3();

      OpenStreams();
      // The hash/signature algorithm will expect the complete object, trim if necessary
      BufferCipher.I(inputStream, hashFormatted);
      try {
        signature.o(engine.G(hashFormatted.xg(), false, edDsaContext.xg()));
        if (useBase64)
          BufferCipher.Y(signature.xg(), signature.xu(), signature);
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
      finally {
        CloseStreams(); // Close files if open
      }
    }

    private async System.Threading.Tasks.Task SignInputAsync() {
      // Async counterpart of SignInput, gathering the input through BufferCipher.T.
      ThrowIfFips();
      ThrowIfCng();
      signature.xF();
      ByteBuffer3 hashFormatted = new ByteBuffer3();

      OpenStreams();
      // The hash/signature algorithm will expect the complete object, trim if necessary
      await BufferCipher.T(inputStream, hashFormatted);
      try {
        signature.o(engine.G(hashFormatted.xg(), false, edDsaContext.xg()));
        if (useBase64)
          BufferCipher.Y(signature.xg(), signature.xu(), signature);
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
      finally {
        CloseStreams(); // Close files if open
      }
    }

    private bool VerifyInput() {
      // The signature check (error 124) runs before any stream is opened. The input is then
      // gathered whole and checked with the SHAKE flag false.
      ThrowIfFips();
      ThrowIfCng();
      // Verify the signature for the input data against "signature."
      ByteBuffer3 hashFormatted = new ByteBuffer3();
      ByteBuffer3 signatureFormatted = new ByteBuffer3();

      // Verify the signer key has been specified
      LoadSignerKey();

      if (!(signature.xu() > 0)) {
        throw new ArchiveException(124, "HashSignature must be specified.");
      }
      if (useBase64) {
        BufferCipher.d(signature.xw(), signatureFormatted);
      } else {
        // The hash/signature algorithm will expect the complete object, trim if necessary
        signatureFormatted.W(signature.xg(), signature.xu());
      }
      try {
        OpenStreams();
        BufferCipher.I(inputStream, hashFormatted);
        return engine.k(hashFormatted.xg(), signatureFormatted.xg(), false, edDsaContext.xg());
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
      finally {
        CloseStreams(); // Close files if open
      }
    }

    private async System.Threading.Tasks.Task<bool> VerifyInputAsync() {
      // Async counterpart of VerifyInput, gathering the input through BufferCipher.T.
      ThrowIfFips();
      ThrowIfCng();
      // Verify the signature for the input data against "signature."
      ByteBuffer3 hashFormatted = new ByteBuffer3();
      ByteBuffer3 signatureFormatted = new ByteBuffer3();

      // Verify the signer key has been specified
      LoadSignerKey();

      if (!(signature.xu() > 0)) {
        throw new ArchiveException(124, "HashSignature must be specified.");
      }
      if (useBase64) {
        BufferCipher.d(signature.xw(), signatureFormatted);
      } else {
        // The hash/signature algorithm will expect the complete object, trim if necessary
        signatureFormatted.W(signature.xg(), signature.xu());
      }
      try {
        OpenStreams();
        await BufferCipher.T(inputStream, hashFormatted);
        return engine.k(hashFormatted.xg(), signatureFormatted.xg(), false, edDsaContext.xg());
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
      finally {
        CloseStreams(); // Close files if open
      }
    }

    // Returns the KDF type
    private int GetKdfType() {
      // Compares with kdfName.f: KDF2 gives 1, KDF1 gives 0, and anything else throws 101. Because
      // it runs inside ProcessStreamAsync's try, the streams are still closed on that error.
      if (kdfName.f("KDF2")) {
        return 1;
      } else if (kdfName.f("KDF1")) {
        return 0;
      } else {
        throw new ArchiveException(101, "Unsupported KDF.");
      }
    }

    private async System.Threading.Tasks.Task ProcessStreamAsync(bool encrypt, CipherEngine cipher) {
      ByteBuffer3 buffer = new ByteBuffer3();
      ByteBuffer3 data = new ByteBuffer3();

      try {
        // A local copy, so the field stays as set. Example: useAesGcm with padding 0 passes 3 to
        // the cipher; with padding 2 it keeps 2.
        int padding = this.padding;
        if (useAesGcm && this.padding == 0) {
          padding = 3;
        }
        OpenStreams();
        int kdfType = GetKdfType();
        // Configured after OpenStreams and GetKdfType, so a bad KDF name fails before any cipher
        // state is set up.
        cipher.k(ephemeralKey.xg(), encryptionKeySize, hmacKeySize, padding, kdfOption, iterations, hmacOptionalInfo.xg(), kdfType, kdfOptionalInfo.xg(), false, encrypt, useOldKeyDerivation, useAllZeroIv);
        // Padding 2 collects the whole input and makes a single cipher call. For decryption with
        // useBase64, the collected text is converted first; for encryption, the output is encoded
        // in one piece.
        if (padding == 2) {
          await BufferCipher.T(inputStream, data);
          if (encrypt) {
            byte[] pb = cipher.U(data.xg());
            await WriteOutputAsync(pb, useBase64, outputStream);
          } else {
            if (useBase64) {
              buffer.Ek(data);
              data.xF();
              BufferCipher.d(buffer.xw(), data);
            }
            byte[] pb = cipher.l(data.xg());
            await WriteOutputAsync(pb, false, outputStream);
          }
        } else {
          // Other modes stream: each read of up to 262144 bytes goes through cipher.n to encrypt
          // or cipher.k to decrypt and is written immediately.
          data.EN(262144);
          byte[] buf = data.xg();
          int len = 0;
          // Encrypted bytes not yet base64-encoded, kept so each encoded piece is a whole number
          // of three-byte groups.
          byte[] pending = new byte[0];

          do {
            len = await inputStream.Vu(buf);
            if (len > 0) {
              byte[] outmessage;
              if (encrypt) {
                outmessage = cipher.n(buf, 0, len);
                if (useBase64) {
                  outmessage = ConcatBytes(pending, outmessage);
                  // Example: 2 pending bytes plus 16 new ones give 18, so all 18 are written and
                  // nothing is carried; plus 17 new ones give 19, so 18 are written and 1 byte is
                  // carried.
                  int whole = outmessage.Length - outmessage.Length % 3;
                  pending = new byte[outmessage.Length - whole];
                  Buffer.BlockCopy(outmessage, whole, pending, 0, pending.Length);
                  byte[] chunk = new byte[whole];
                  Buffer.BlockCopy(outmessage, 0, chunk, 0, whole);
                  outmessage = chunk;
                }
                await WriteOutputAsync(outmessage, useBase64, outputStream);
              } else {
                if (useBase64) {
                  // Each chunk is converted by BufferCipher.k into buffer, and len becomes the
                  // converted length before decryption.
                  buffer.xF();
                  BufferCipher.k(buf, 0, len, buffer);
                  outmessage = buffer.xg();
                  len = buffer.xu();
                }
                else {
                  outmessage = buf;
                }
                byte[] decrypted = cipher.k(outmessage, 0, len);
                await WriteOutputAsync(decrypted, false, outputStream);
              }
            }
          } while (len > 0);
          // The input is exhausted, finish the operation
          byte[] final;
          // The carried bytes are joined to the final cipher output, so the tail is encoded
          // exactly once; decrypted output is written without encoding.
          if (encrypt) {
            final = cipher.I();
            if (useBase64) {
              final = ConcatBytes(pending, final);
            }
          } else {
            final = cipher.l();
          }
          await WriteOutputAsync(final, encrypt && useBase64, outputStream);
        }
      } catch (System.IO.IOException e) {
        throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(e));
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
      finally {
        CloseStreams();
      }
    }

    // Writes the data to the output stream, encoding it first if requested
    private async System.Threading.Tasks.Task WriteOutputAsync(byte[] data, bool encode, ByteStream output) {
      // When encode is true, the written length is that of the encoded buffer, which can differ
      // from data.Length.
      if (encode) {
        ByteBuffer3 encoded = new ByteBuffer3();
        BufferCipher.Y(data, data.Length, encoded);
        await output.BR(encoded.xg(), 0, encoded.xu());
      } else {
        await output.BR(data, 0, data.Length);
      }
    }

    /// <summary>
    /// Either input may be empty. Example: lengths 1 and 3 give a 4-byte array that starts with a's
    /// byte.
    /// </summary>
    private static byte[] ConcatBytes(byte[] a, byte[] b) {
      byte[] result = new byte[a.Length + b.Length];
      Buffer.BlockCopy(a, 0, result, 0, a.Length);
      Buffer.BlockCopy(b, 0, result, a.Length, b.Length);
      return result;
    }

    private async System.Threading.Tasks.Task ExecuteEncryptStreamAsync() {
      ThrowIfFips();
      ThrowIfCng();
      CipherEngine cipher = new CipherEngine();

      // The local key shadows the field. The recipient certificate is used only while recipientKey
      // is empty, and the key is loaded into the cipher rather than the engine.
      bool useRecipientCertificate = (recipientCertificate != null);
      if (!useRecipientCertificate && recipientKey.IsEmpty()) {
        throw new ArchiveException(102, "No recipientKey specified.");
      }

      EcKeyData key = new EcKeyData();
      if (useRecipientCertificate && recipientKey.IsEmpty()) {
        key = GetKeyFromCertificate(recipientCertificate);
      } else {
        recipientKey.ExportKey(ref key, false);
      }
      try {
        cipher.o(key);
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
      await ProcessStreamAsync(true, cipher);
    }

    private async System.Threading.Tasks.Task ExecuteDecryptStreamAsync() {
      ThrowIfFips();
      ThrowIfCng();
      CipherEngine cipher = new CipherEngine();

      // this.key is the field; the local key holds the exported data. Unlike LoadPrivateKey, the
      // certificate is tried only once, with alternate false.
      bool cert = (decryptionCertificate != null);
      if (!cert && this.key.HasNoPrivateKey()) {
        throw new ArchiveException(102, "No Key specified.");
      }

      EcKeyData key = new EcKeyData();
      if (cert && this.key.IsEmpty()) {
        key = GetKeyFromCertificate(decryptionCertificate);
      } else {
        this.key.ExportKey(ref key, true);
      }

      try {
        cipher.o(key);
      } catch (CryptographicException e) {
        throw new ArchiveException(e);
      }
      // Drops the local reference to the key data once the cipher holds the key.
      key = null;
      await ProcessStreamAsync(false, cipher);
    }

    private string GetHashAlgorithmName(int index) {
      int a = this.GetKeyType();
      // Key type 3 with SHAKE forces SHA512 and type 4 with SHAKE forces SHAKE256, whatever the
      // index. Otherwise indexes 0 to 9 map as listed, and any other index gives an empty name.
      if (a == 3 && this.GetUseShakeHash())
        return "SHA512";
      else if (a == 4 && this.GetUseShakeHash())
        return "SHAKE256";
      switch (index) {
        case 0:
          return "SHA1";
        case 1:
          return "SHA224";
        case 2:
          return "SHA256";
        case 3:
          return "SHA384";
        case 4:
          return "SHA512";
        case 5:
          return "MD2";
        case 6:
          return "MD4";
        case 7:
          return "MD5";
        case 8:
          return "MD5SHA1";
        case 9:
          return "RIPEMD160";
        default:
          return "";
      }
    }

    private int ResolveKeyAlgorithm(string name) {
      // -1 is the not-found result and becomes error 101.
      int i = EcKeyData.kk(name);
      if (i == -1) {
        throw new ArchiveException(101, "Invalid key algorithm.");
      }
      return i;
    }

    private string GetCurveName() {
      int i = this.GetKeyType();
      // Types 3 and 5 report curve25519, and 4 and 6 report curve448. Other types take their name
      // from EcKeyData.kS, and a null there becomes an empty string in the Curve query.
      if (i == 3 || i == 5) {
        return "curve25519";
      } else if (i == 4 || i == 6) {
        return "curve448";
      }
      return EcKeyData.kS(this.GetKeyType());
    }

    private void SetHexOrText(string value, ByteBuffer3 target) {
      // The value is stored as given, then replaced by BufferCipher.d's conversion when it has at
      // least two characters and both of the first two pass BufferCipher.I. A one-character value
      // is always kept as given.
      target.v(value);
      if (target.xu() >= 2 && BufferCipher.I(target.EU(0)) && BufferCipher.I(target.EU(1))) {
        target.xF();
        BufferCipher.d(value, target);
      }
    }

    private bool IsEdwardsKey() {
      int i = this.GetKeyType();
      // Only types 3 and 4 count here, so types 5 and 6 report a curve name but take the
      // non-Edwards signing path.
      return i == 3 || i == 4;
    }

    private bool UsesPureEdDsa() {
      // Edwards keys with SHAKE set are hashed first and then signed like other keys.
      return IsEdwardsKey() && !this.GetUseShakeHash();
    }

    internal void ThrowIfFips() {
      // Constants.x is the same flag that SetUseCng and UseFIPSCompliantAPI consult.
      if (Constants.x) {
        throw new ArchiveException("FIPS does not support this algorithm.");
      }
    }

    private void ThrowIfCng() {
      // Guards every path that needs the default engine: stream encryption and decryption, and
      // Edwards signing and verification.
      if (useCng) throw new ArchiveException(702, "Function not available in CNG.");
    }

    public void AddProgress(long count) {
      // Zero and negative counts are ignored. Example: 524288 of 1048576 bytes gives 50. A total
      // exceeded by the bytes read is capped at 100, and a total of -1 or 0 reports -1.
      if (count <= 0) return;

      processedBytes += count;
      int percent = -1;
      if (totalBytes > 0) {
        percent = (int)((processedBytes * 100) / totalBytes);
        if (percent > 100) {
          percent = 100;
        }
      }
      RaiseProgress(processedBytes, percent);
    }
    #endregion

    #region Callbacks

    public override void FireError(int code, string description) {
      // Errors are forwarded only when a sink was given to the constructor; otherwise they are
      // dropped.
      if (progressSink != null) {
        progressSink.FireError(code, description);
      }

    }

    public void RaiseProgress(long bytesProcessed, int percent) {
      // Called by AddProgress after each block read; without a sink nothing is reported.
      if (progressSink != null) {
        progressSink.FireProgress(bytesProcessed, percent);
      }
    }
    #endregion
  }
}
