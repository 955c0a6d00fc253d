/*
 * Wraps a configurable symmetric cipher engine behind property-style setters, a text property
 * dispatcher and buffer, stream and file entry points. Settings are stored in fields until the
 * first data call, when Transform runs InitializeCipher. InitializeCipher validates the algorithm,
 * mode, padding, key, IV and AEAD options, can derive key and IV from a password, and configures
 * Engine. Transform then feeds data through Engine in steps, holding back bytes it cannot process
 * yet, and on the final call flushes the rest and handles the authentication tag. ProcessStream
 * and ProcessStreamAsync drive Transform over in-memory data, caller streams or files in
 * 262144-byte chunks, apply optional output encoding and report progress. The state field ties
 * these calls into one operation that ends when the final Transform call clears it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace XmlEncryption {
/// <summary>
/// All in-progress data lives in instance fields (state, pendingBuffer, resultBuffer, Engine), so
/// one instance carries one operation at a time.
/// </summary>
internal class SymmetricCipher : Constants {
    /// <summary>
    /// Algorithm ids: the constructor's y and SetAlgorithmId store one of these in algorithm, and
    /// InitializeAlgorithm turns it into algorithmName. GetAuthTagText tests the literal 11, which
    /// equals AlgChaCha20.
    /// </summary>
    private const int AlgAes = 0;
    private const int AlgBlowfish = 1;
    private const int AlgCast = 2;
    private const int AlgDes = 3;
    private const int AlgIdea = 4;
    private const int AlgRc2 = 5;
    private const int AlgRc4 = 6;
    private const int AlgTea = 7;
    private const int AlgTripleDes = 8;
    private const int AlgTwofish = 9;
    private const int AlgRijndael = 10;
    private const int AlgChaCha20 = 11;
    private const int AlgSalsa20 = 12;

    /// <summary>
    /// Internal mode ids held in cipherMode. MapCipherMode turns them into CipherMode values; OFB8
    /// and CFB8 share OFB and CFB and differ only by the FeedbackSize option that InitializeCipher
    /// adds.
    /// </summary>
    private const int ModeCbc = 0;
    private const int ModeEcb = 1;
    private const int ModeOfb = 2;
    private const int ModeCfb = 3;
    private const int ModeCts = 4;
    private const int ModeOfb8 = 5;
    private const int ModeGcm = 6;
    private const int ModeCfb8 = 7;
    private const int ModeCtr = 8;
    private const int ModeXts = 9;

    /// <summary>
    /// Padding ids held in paddingMode and turned into PaddingMode values by MapPaddingMode. Any
    /// other value maps to -1, and InitializeCipher rejects it.
    /// </summary>
    private const int PadPkcs7 = 0;
    private const int PadZeros = 1;
    private const int PadNone = 2;
    private const int PadAnsiX923 = 3;
    private const int PadIso10126 = 4;

    /// <summary>
    /// Lifecycle of one operation: Ready before anything runs, Started while a decryption is still
    /// collecting a leading IV from the input, then Encrypting or Decrypting once Engine is set up.
    /// The final Transform call returns it to Ready.
    /// </summary>
    private const int StateReady = 0;
    private const int StateStarted = 1;
    private const int StateEncrypting = 2;
    private const int StateDecrypting = 3;

    /// <summary>
    /// encoding holds one of these. IsEncoded treats anything but EncodingNone as encoded, and the
    /// EncryptedDataEncoding property can store any integer.
    /// </summary>
    private const int EncodingNone = 0;
    private const int EncodingHex = 2;

    /// <summary>
    /// TEA variant ids; SetTeaVariant turns each into the algorithmName passed to Argon2Engine.
    /// </summary>
    private const int TeaXxtea = 0;
    private const int TeaXtea = 1;
    private const int TeaClassic = 2;

    /// <summary>
    /// Salsa20 variant ids; GetIvLength returns 8 bytes for Salsa20Classic and 24 for XSalsa20.
    /// </summary>
    private const int Salsa20Classic = 0;
    private const int XSalsa20 = 1;

    /// <summary>
    /// Replaced by a fresh Argon2Engine each time InitializeAlgorithm runs. InitializeCipher
    /// configures it and Transform feeds data through it.
    /// </summary>
    protected internal Argon2Engine Engine;
    private int algorithm; // CipherAlgorithm
    private int state;
    private EventSink events = null;
    /// <summary>
    /// e is kept only when it is an EventSink; otherwise errors and progress are not forwarded. i
    /// goes to the base class and y is the algorithm id. Field initializers have already run, so
    /// the buffers that ResetState clears exist here. InitializeAlgorithm must see the algorithm id
    /// before anything reads algorithmName, and it throws 101 for an unknown id.
    /// </summary>
    public SymmetricCipher(object e, object i, int y) : base(i) {
        if (e is EventSink) {
            events = (EventSink)e;
        }

        algorithm = y;

        includeIv = false;
        includeAuthTag = false;
        reservedOption = false;
        usePlatformAes = false;
        chaChaAead = false;
        closeInputStream = true;
        closeOutputStream = true;
        blockSize = 0;
        keySize = 0;
        ivLength = 12;
        salsaRounds = 20;
        xtsDataUnitLength = 512;
        this.xtsInitialTweak = 0L;

        // Default password algorithm. With it, InitializeCipher takes the non-HMAC derivation
        // branch with 10 iterations, unless KeyPasswordIterations is set.
        SetKeyPasswordAlgorithm("MD5");
        InitializeAlgorithm();
        this.ResetState();
        SetPaddingMode(0);
    }

    /// <summary>
    /// keyBuffer holds the IV source: caller bytes from SetKeyBuffer, password-derived IV bytes, or
    /// IV bytes read from the front of the input. InitializeCipher copies it into ivBuffer.
    /// </summary>
    protected internal ByteBuffer2 keyBuffer = new ByteBuffer2();
    protected internal ByteBuffer2 ivBuffer = new ByteBuffer2();
    /// <summary>
    /// Returns keyBuffer when keyBuffer.v() is positive. Otherwise it falls back to ivBuffer, which
    /// holds the IV that InitializeCipher last used or generated.
    /// </summary>
    public byte[] GetKeyOrIv() {
        if (this.keyBuffer.v() > 0) {
            return this.keyBuffer.m();
        }

        return ivBuffer.m();
    }

    public void SetKeyBuffer(byte[] e) {
        // Clearing the state makes the next Transform call run InitializeCipher again with the new
        // bytes instead of continuing the current operation; the other data setters below follow
        // the same rule.
        this.ClearProcessingState();

        this.keyBuffer.o(e);
    }

    /// <summary>
    /// Name passed to Argon2Engine for size lookups and setup. It is set by InitializeAlgorithm and
    /// SetTeaVariant, and switched to or from an AEAD name by InitializeCipher.
    /// </summary>
    private string algorithmName = "";

    /// <summary>
    /// Holds the key bytes, whether set by the caller or derived from the password in
    /// InitializeCipher.
    /// </summary>
    private ByteBuffer2 keyData = new ByteBuffer2();
    public byte[] GetKeyData() {
        return this.keyData.m();
    }

    public void SetKeyData(byte[] e) {
        this.ClearProcessingState();

        this.keyData.o(e);
    }

    private ByteBuffer2 inputData = new ByteBuffer2();
    public byte[] GetInputData() {
        return inputData.m();
    }

    public void SetInputData(byte[] e) {
        this.ClearProcessingState();

        inputData.o(e);
    }

    /// <summary>
    /// Filled by ProcessStream's in-memory path, or by CloseStreams when the output went to a
    /// MemoryOutputStream.
    /// </summary>
    private ByteBuffer2 outputData = new ByteBuffer2();
    public byte[] GetOutputData() {
        return outputData.m();
    }

    private ByteBuffer3 inputFileName = new ByteBuffer3();
    public string GetInputFileName() {
        return inputFileName.xw();
    }

    public void SetInputFileName(string e) {
        this.ClearProcessingState();

        inputFileName.v(e);
    }

    private ByteBuffer3 outputFileName = new ByteBuffer3();
    public string GetOutputFileName() {
        return this.outputFileName.xw();
    }

    public void SetOutputFileName(string e) {
        this.ClearProcessingState();

        this.outputFileName.v(e);
    }

    /// <summary>
    /// Only the id changes here; algorithmName and Engine stay as InitializeAlgorithm last set
    /// them.
    /// </summary>
    public void SetAlgorithmId(int e) {
        algorithm = e;
    }

    public int GetAlgorithmId() {
        return algorithm;
    }

    private int cipherMode = 0;
    public int GetCipherMode() {
        return this.cipherMode;
    }

    public void SetCipherMode(int e) {
        this.cipherMode = e;
    }

    private bool overwriteOutput = false;
    public bool GetOverwriteOutput() {
        return overwriteOutput;
    }

    public void SetOverwriteOutput(bool e) {
        overwriteOutput = e;
    }

    private int paddingMode = 0;
    public int GetPaddingMode() {
        return paddingMode;
    }

    public void SetPaddingMode(int e) {
        paddingMode = e;
    }

    /// <summary>
    /// Block size in bits; 0 means the algorithm default from Argon2Engine.hF. Transform divides it
    /// by 8 for byte counts, so 128 gives 16-byte blocks.
    /// </summary>
    private int blockSize = 0;
    public int GetBlockSize() {
        return blockSize == 0 ? this.GetDefaultBlockSize() : blockSize;
    }

    public void SetBlockSize(int e) {
        blockSize = e;
    }

    /// <summary>
    /// Key size in bits, with 0 meaning the default from Argon2Engine.hU. InitializeCipher divides
    /// it by 8 for the derived key length, so 256 gives 32 bytes.
    /// </summary>
    private int keySize = 0;
    public int GetKeySize() {
        return keySize == 0 ? GetDefaultKeySize() : keySize;
    }

    public void SetKeySize(int e) {
        keySize = e;
    }

    public virtual int GetDefaultKeySize() {
        return Argon2Engine.hU(algorithmName);
    }

    private int encoding = 0;
    public bool IsHexEncoded() {
        return encoding == EncodingHex;
    }

    /// <summary>
    /// Turning hex off resets to EncodingNone only when hex was the active value, so another
    /// encoding set through EncryptedDataEncoding stays.
    /// </summary>
    public void SetHexEncoded(bool e) {
        if (e) {
            encoding = EncodingHex;
        } else if (this.IsHexEncoded()) {
            encoding = EncodingNone;
        }
    }

    /// <summary>
    /// When set, encryption writes the IV ahead of the output and decryption reads the IV from the
    /// first bytes of the input.
    /// </summary>
    private bool includeIv = false;
    public bool GetIncludeIv() {
        return includeIv;
    }

    public void SetIncludeIv(bool e) {
        includeIv = e;
    }

    /// <summary>
    /// When set, the AEAD tag stays at the end of the ciphertext on encryption and is expected
    /// there on decryption. Otherwise it travels separately through AuthTag.
    /// </summary>
    private bool includeAuthTag = false;
    public bool GetIncludeAuthTag() {
        return includeAuthTag;
    }

    public void SetIncludeAuthTag(bool e) {
        includeAuthTag = e;
    }

    private bool reservedOption = false;

    private int xteaAlgorithm = 0;

    private int teaVariant = 0;
    public void SetAuthTagLength(int e) {
        authTagLength = e;
    }

    public void SetKeyPassword(string e) {
        keyPassword.v(e);
    }

    public string GetKeyPassword() {
        return keyPassword.xw();
    }

    /// <summary>
    /// Values outside 0 to 2 store the variant but leave algorithmName unchanged.
    /// </summary>
    public void SetTeaVariant(int e) {
        teaVariant = e;
        if (teaVariant == 0) {
            algorithmName = "xxtea";
        } else if (teaVariant == 1) {
            algorithmName = "xtea";
        } else if (teaVariant == 2) {
            algorithmName = "tea";
        }
    }

    public int GetTeaVariant() {
        return teaVariant;
    }

    private bool usePlatformAes = false;

    /// <summary>
    /// -1 lets InitializeCipher choose: 10 iterations, or 10000 for HMAC algorithm names.
    /// </summary>
    private int keyPasswordIterations = -1;

    private int salsa20Algorithm = 1;
    public void SetSalsa20Algorithm(int e) {
        salsa20Algorithm = e;
    }

    public int GetSalsa20Algorithm() {
        return salsa20Algorithm;
    }

    private int salsaRounds = 20;
    public void SetSalsaRounds(int e) {
        salsaRounds = e;
    }

    /// <summary>
    /// Passed to the engine as ChaChaInitialCounter, and only for ChaCha20.
    /// </summary>
    private long initialCounter = 0;
    public void SetInitialCounter(long e) {
        initialCounter = e;
    }

    public long GetInitialCounter() {
        return initialCounter;
    }

    private bool chaChaAead = false;
    public bool GetChaChaAead() {
        return chaChaAead;
    }

    public void SetChaChaAead(bool e) {
        chaChaAead = e;
    }

    /// <summary>
    /// authTagLength is in bits and Transform divides it by 8, so the default 128 means a 16-byte
    /// tag. ivLength is the ChaCha20 IV length in bytes. xtsDataUnitLength replaces the block size
    /// as Transform's processing unit in XTS mode.
    /// </summary>
    private int teaRounds = 64;
    private int authTagLength = 128;
    private int ivLength = 12;
    private int xtsDataUnitLength = 512;
    private long xtsInitialTweak = 0;

    public void SetKeyPasswordAlgorithm(string e) {
        keyPasswordAlgorithm.v(e);
    }

    public virtual void SetAuthTag(byte[] e) {
        authTag.o(e);
    }

    public virtual byte[] GetAuthTag() {
        return authTag.xg();
    }

    private ByteBuffer3 keyPasswordAlgorithm = new ByteBuffer3();
    private ByteBuffer3 keyPasswordSalt = new ByteBuffer3();
    private ByteBuffer3 keyPassword = new ByteBuffer3();
    private ByteBuffer3 additionalAuthDataBytes = new ByteBuffer3();
    /// <summary>
    /// authTag and authTagText hold the tag as bytes and as text, and the text is filled from the
    /// bytes when first read. The additional-auth-data pair works the same way, but
    /// InitializeCipher gives its text priority.
    /// </summary>
    private ByteBuffer3 authTag = new ByteBuffer3();
    private ByteBuffer3 additionalAuthDataText = new ByteBuffer3();
    private ByteBuffer3 authTagText = new ByteBuffer3();
    /// <summary>
    /// Key of the last AES-GCM encryption. InitializeCipher compares it with the current key before
    /// refusing to reuse an IV.
    /// </summary>
    private ByteBuffer2 lastGcmKey = new ByteBuffer2();
    /// <summary>
    /// Clears authTag before BufferCipher.d fills it from the given text.
    /// </summary>
    public void SetAuthTagText(string e) {
        authTag.xF();
        BufferCipher.d(e, authTag);
    }

    public string GetAuthTagText() {
        // For ChaCha20 with hex encoding, Transform stores the tag text itself in authTag, so it
        // is copied across unchanged.
        if (algorithm == 11 && this.IsHexEncoded()) {
            authTagText.Ek(authTag);
        }
        // The text form is built from the bytes only when the text is empty and bytes exist.
        if (authTagText.xu() <= 0 && authTag.xu() > 0) {
            BufferCipher.Y(authTag.xg(), authTag.xu(), authTagText);
        }
        return authTagText.xw();
    }

    public void SetAdditionalAuthData(string e) {
        additionalAuthDataText.v(e);
    }

    public string GetAdditionalAuthData() {
        // Same lazy rule as the tag: text is produced from the bytes only when no text is held.
        if (additionalAuthDataText.xu() <= 0 && additionalAuthDataBytes.xu() > 0) {
            BufferCipher.Y(additionalAuthDataBytes.xg(), additionalAuthDataBytes.xu(), additionalAuthDataText);
        }
        return additionalAuthDataText.xw();
    }

    /// <summary>
    /// Clearing the text matters because InitializeCipher prefers the text and would otherwise
    /// overwrite these bytes.
    /// </summary>
    public void SetAdditionalAuthDataBytes(byte[] e) {
        additionalAuthDataText.xF();
        additionalAuthDataBytes.o(e);
    }

    public byte[] GetAdditionalAuthDataBytes() {
        return additionalAuthDataBytes.xg();
    }

    /// <summary>
    /// These apply to caller-supplied streams only. OpenStreams copies them into the ownership
    /// flags, and it marks streams it creates itself as owned.
    /// </summary>
    private bool closeInputStream = true;
    private bool closeOutputStream = true;

    /// <summary>
    /// The stream wrappers pass true for encryption and false for decryption to the shared
    /// processing methods.
    /// </summary>
    public async Task EncryptStreamAsync() {
        await ProcessStreamAsync(true);
    }

    public void EncryptStream() {
        ProcessStream(true);
    }

    public async Task DecryptStreamAsync() {
        await ProcessStreamAsync(false);
    }

    public void DecryptStream() {
        ProcessStream(false);
    }

    /// <summary>
    /// i marks the last piece. False keeps the operation open and returns only what could be
    /// processed now; true flushes padding and tag and ends the operation. The async forms run
    /// Transform before returning their task. A null e fails on e.Length.
    /// </summary>
    public async Task<byte[]> EncryptBufferAsync(byte[] e, bool i) {
        return Transform(true, e, 0, e.Length, i);
    }

    public byte[] EncryptBuffer(byte[] e, bool i) {
        return Transform(true, e, 0, e.Length, i);
    }

    public async Task<byte[]> DecryptBufferAsync(byte[] e, bool i) {
        return Transform(false, e, 0, e.Length, i);
    }

    public byte[] DecryptBuffer(byte[] e, bool i) {
        return Transform(false, e, 0, e.Length, i);
    }

    public virtual async Task ResetAsync() {
       this.ResetState();
    }

    public virtual void Reset() {
       this.ResetState();
    }

    /// <summary>
    /// Setting a stream makes ProcessStream take its stream path, and OpenStreams takes ownership
    /// from closeInputStream or closeOutputStream.
    /// </summary>
    public async Task SetInputStreamAsync(ByteStream e) {
        inputStream = e;
    }

    public async Task SetOutputStreamAsync(ByteStream e) {
        outputStream = e;
    }

    /// <summary>
    /// For each known name, e.b() selects reading, which returns the current value as text, or
    /// writing, which stores the value taken from e and returns an empty string. Unknown names fall
    /// through to the base class.
    /// </summary>
    protected internal override async Task<string> ProcessPropertyAsync(PropertyRequest e) {
        if (e.p("CloseInputStreamAfterProcessing")) {
            if (e.b()) {
                return closeInputStream.ToString();
            }
            closeInputStream = e.c();
            return "";
        }
        if (e.p("CloseOutputStreamAfterProcessing")) {
            if (e.b()) {
                return closeOutputStream.ToString();
            }
            closeOutputStream = e.c();
            return "";
        }
        // Stream ciphers skip this branch, so the request reaches the base class.
        if (e.p("BlockSize") && !this.IsStreamCipher()) {
            if (e.b()) {
                return GetBlockSize().ToString();
            }
            SetBlockSize(e.o());
            return "";
        }
        if (e.p("KeySize")) {
            if (e.b()) {
                return GetKeySize().ToString();
            }
            SetKeySize(e.o());
            return "";
        }
        // RC4 skips this branch, so IncludeIV goes to the base class for it.
        if (e.p("IncludeIV") && algorithm != AlgRc4) {
            if (e.b()) {
                return GetIncludeIv().ToString();
            }
            SetIncludeIv(e.c());
            return "";
        }
        if (e.p("IncludeAuthTag")) {
            if (e.b()) {
                return GetIncludeAuthTag().ToString();
            }
            SetIncludeAuthTag(e.c());
            return "";
        }
        if (e.p("TeaRounds")) {
            if (e.b()) {
                return teaRounds.ToString();
            }
            teaRounds = e.o();
            return "";
        }
        if (e.p("XTEAAlgorithm")) {
            if (e.b()) {
                return xteaAlgorithm.ToString();
            }
            xteaAlgorithm = e.o();
            return "";
        }
        if (e.p("KeyPasswordAlgorithm")) {
            if (e.b()) {
                return keyPasswordAlgorithm.xw() ?? "";
            }
            SetKeyPasswordAlgorithm(e.H());
            return "";
        }
        // Reading and writing are both handed to the base class; writing returns an empty string
        // here.
        if (e.p("UseFIPSCompliantAPI")) {
            if (e.b()) {
                return await base.ProcessPropertyAsync(e);
            }
            await base.ProcessPropertyAsync(e);
            return "";
        }
        if (e.p("CipherMode")) {
            if (e.b()) {
                return GetCipherMode().ToString();
            }
            SetCipherMode(e.o());
            return "";
        }
        if (e.p("KeyPasswordSalt")) {
            if (e.b()) {
                return keyPasswordSalt.xw() ?? "";
            }
            keyPasswordSalt.v(e.H());
            return "";
        }
        // Two property names share the one iteration field.
        if (e.p("DigestPasswordIterations") || e.p("KeyPasswordIterations")) {
            if (e.b()) {
                return keyPasswordIterations.ToString();
            }
            keyPasswordIterations = e.o();
            return "";
        }
        if (e.p("AdditionalAuthData")) {
            if (e.b()) {
                return GetAdditionalAuthData();
            }
            SetAdditionalAuthData(e.H());
            return "";
        }
        if (e.p("AuthTag")) {
            if (e.b()) {
                return GetAuthTagText();
            }
            SetAuthTagText(e.H());
            return "";
        }
        if (e.p("AuthTagLength")) {
            if (e.b()) {
                return authTagLength.ToString();
            }
            authTagLength = e.o();
            return "";
        }
        if (e.p("InitialCounter")) {
            if (e.b()) {
                return GetInitialCounter().ToString();
            }
            SetInitialCounter(e.T());
            return "";
        }
        if (e.p("IVLength")) {
            if (e.b()) {
                return ivLength.ToString();
            }
            ivLength = e.o();
            return "";
        }
        if (e.p("ChaChaAEAD")) {
            if (e.b()) {
                return chaChaAead.ToString();
            }
            chaChaAead = e.c();
            return "";
        }
        if (e.p("Salsa20Algorithm")) {
            if (e.b()) {
                return GetSalsa20Algorithm().ToString();
            }
            SetSalsa20Algorithm(e.o());
            return "";
        }
        if (e.p("SalsaRounds")) {
            if (e.b()) {
                return salsaRounds.ToString();
            }
            SetSalsaRounds(e.o());
            return "";
        }
        if (e.p("UsePlatformAES")) {
            if (e.b()) {
                return usePlatformAes.ToString();
            }
            // Enabling fails with 702 when Constants.j() is false; turning the option off is
            // accepted.
            if (!Constants.j() && e.c()) {
                throw new ArchiveException(702, "UsePlatformAES is not supported on this operating system.");
            }
            usePlatformAes = e.c();
            return "";
        }
        if (e.p("XTSDataUnitLength")) {
            if (e.b()) {
                return xtsDataUnitLength.ToString();
            }
            xtsDataUnitLength = e.o();
            return "";
        }
        if (e.p("XTSInitialTweak")) {
            if (e.b()) {
                return xtsInitialTweak.ToString();
            }
            xtsInitialTweak = e.T();
            return "";
        }
        // Stores the raw integer. EncodingHex is 2, and IsEncoded treats any non-zero value as
        // encoded.
        if (e.p("EncryptedDataEncoding")) {
            if (e.b()) {
                return encoding.ToString();
            }
            encoding = e.o();
            return "";
        }
        return await base.ProcessPropertyAsync(e);
    }

    /// <summary>
    /// Clears the data, key, IV, password, tag and AAD buffers, closes owned streams and restores
    /// defaults for mode, padding, encoding, tag length, counter and the TEA and Salsa20 variants.
    /// The algorithm, blockSize, keySize, includeIv, includeAuthTag, ivLength, salsaRounds,
    /// chaChaAead, the XTS settings and the close flags are kept.
    /// </summary>
    protected internal virtual void ResetState() {
        this.ClearProcessingState();

        inputData.U();
        outputData.U();
        inputFileName.xF();
        this.outputFileName.xF();
        resultBuffer.U();
        pendingBuffer.U();
        this.keyData.U();
        this.keyBuffer.U();
        ivBuffer.U();
        lastGcmKey.U();
        keyPassword.xF();
        keyPasswordSalt.xF();
        additionalAuthDataBytes.xF();
        authTag.xF();
        additionalAuthDataText.xF();
        authTagText.xF();
        // Uses the ownership flags from the last OpenStreams. An owned MemoryOutputStream still
        // open here has its bytes copied into outputData, after outputData was cleared above.
        this.CloseStreams();
        totalBytes = 0L;
        processedBytes = 0L;
        authTagLength = 128;
        overwriteOutput = false;
        encoding = 0;
        paddingMode = 0;
        this.cipherMode = 0;
        initialCounter = 0;
        xteaAlgorithm = 0;
        teaRounds = 64;
        teaVariant = 0;
        keyPasswordIterations = -1;
        salsa20Algorithm = 1;
    }

    /// <summary>
    /// Maps the algorithm id to algorithmName for Argon2Engine, and unknown ids throw 101. For TEA
    /// the name comes from teaVariant through SetTeaVariant.
    /// </summary>
    protected internal virtual void InitializeAlgorithm() {
        Engine = new Argon2Engine();

        switch (algorithm) {
        case AlgAes:
            algorithmName = "aes";
            break;
        case AlgDes:
            algorithmName = "des";
            break;
        case AlgIdea:
            algorithmName = "idea";
            break;
        case AlgRc2:
            algorithmName = "rc2";
            break;
        case AlgRc4:
            algorithmName = "rc4";
            break;
        case AlgChaCha20:
            algorithmName = "chacha20";
            break;
        case AlgTripleDes:
            algorithmName = "3des";
            break;
        case AlgBlowfish:
            algorithmName = "blowfish";
            break;
        case AlgTwofish:
            algorithmName = "twofish";
            break;
        case AlgCast:
            algorithmName = "cast5";
            break;
        case AlgTea: {
            if (teaVariant == TeaXxtea || teaVariant == TeaXtea || teaVariant == TeaClassic) {
                this.SetTeaVariant(teaVariant);
                } else {
                    throw new ArchiveException(101, "Unsupported algorithm");
                }
            break;
        }
        case AlgRijndael:
            {
                algorithmName = "Rijndael";
            }
            break;
        case AlgSalsa20: {
            algorithmName = "salsa20";

            break;
        }
        default:
            throw new ArchiveException(101, "Unsupported algorithm");
        }
    }

    /// <summary>
    /// Gathers algorithm-specific engine options into a ByteBuffer3 and rejects settings the chosen
    /// algorithm cannot use; InitializeCipher appends further options to the result.
    /// </summary>
    private ByteBuffer3 BuildEngineOptions() {
        ByteBuffer3 e = new ByteBuffer3();
        if (algorithm == AlgTea) {
            if (Constants.x) throw new ArchiveException("TEA is not supported in FIPS compliant mode.");
            if (teaVariant == TeaXxtea) {
                // XXTEA with a block size above 2048 bits refuses PKCS7, ANSI X9.23 and ISO 10126
                // padding, leaving Zeros and None.
                if (GetBlockSize() > 2048 && (GetPaddingMode() == PadPkcs7 || GetPaddingMode() == PadAnsiX923 || GetPaddingMode() == PadIso10126)) {
                    throw new ArchiveException(119, "Invalid PaddingMode.");
                }
            } else {
                // TeaRounds applies to XTEA and classic TEA, and XTEAAlgorithm only to XTEA.
                e.p("TeaRounds=%d,", new object[] { teaRounds });
                if (teaVariant == TeaXtea) {
                    e.p("XTEAAlgorithm=%d,", new object[] { xteaAlgorithm });
                }
            }
        } else if (algorithm == AlgSalsa20) {
            if (Constants.x) throw new ArchiveException("Salsa20 is not supported in FIPS compliant mode.");
            e.p("Salsa20Algorithm=%d,", new object[] { salsa20Algorithm });
            // Only 8, 12 and 20 rounds pass; for example, 10 throws 130.
            if (salsaRounds != 8 && salsaRounds != 12 && salsaRounds != 20) {
                throw new ArchiveException(130, "The number of rounds must be 8, 12, or 20.");
            }
            e.p("SalsaRounds=%d,", new object[] { salsaRounds });
        } else if (algorithm == AlgChaCha20) {
            e.p("ChaChaInitialCounter=%lld,", new object[] { GetInitialCounter() });
        }
        return e;
    }

    /// <summary>
    /// Progress counters. A totalBytes of -1 means the input length is unknown.
    /// </summary>
    private long totalBytes = 0;
    private long processedBytes = 0;
    private ByteStream inputStream = null;
    private ByteStream outputStream = null;
    /// <summary>
    /// Set by OpenStreams and read by CloseStreams. They are true for streams created here, and for
    /// caller streams they copy the matching close flag.
    /// </summary>
    private bool ownsInputStream = false;
    private bool ownsOutputStream = false;
    /// <summary>
    /// Opens or adopts the input and output for the stream path of ProcessStream. The overwrite
    /// check runs before any stream is opened, so an existing output file is left untouched.
    /// Without an input stream it opens inputFileName, or wraps inputData in a ByteSource.
    /// </summary>
    private void OpenStreams() {
        totalBytes = processedBytes = 0;

        if (outputStream == null && this.outputFileName.xu() > 0 && !overwriteOutput && BufferCipher.d(this.outputFileName.xw())) {
            throw new ArchiveException(111, "OutputFile already exists and Overwrite is False.");
        }

        ownsInputStream = ownsOutputStream = false;
        bool i = false;
        if (inputStream == null) {
            ownsInputStream = true;
            if (inputFileName.xu() > 0) {
                i = true;
                try {
                    inputStream = new FileInputStream(inputFileName.xw());
                } catch (FileNotFoundException e) {
                    throw new ArchiveException(305, "An I/O exception has occurred: " + ArchiveException.k(e));
                }
            } else {
                inputStream = new ByteSource(inputData.m());
            }
        } else {
            ownsInputStream = closeInputStream;
        }

        // For a file the length comes from BufferCipher.Z on the name, and otherwise from
        // inputStream.Vq(). Any exception leaves -1, which turns the progress percentage off.
        try {
            if (i) {
                totalBytes = BufferCipher.Z(inputFileName.xw());
            } else {
                totalBytes = inputStream.Vq();
            }
        } catch (Exception) {
            // ignore if we cannot get the length of a non-seekable input source.
            totalBytes = -1;
        }

        if (outputStream == null) {
            ownsOutputStream = true;
            if (this.outputFileName.xu() > 0) {
                try {
                    outputStream = new ArchiveOutputStream(this.outputFileName.xw());
                } catch (FileNotFoundException e) {
                    // The input may already be open, so it is closed before reporting error 306.
                    CloseStreams();
                    throw new ArchiveException(306, "An I/O exception has occurred: " + ArchiveException.k(e));
                }
            } else {
                outputStream = new MemoryOutputStream();
            }
        } else {
            ownsOutputStream = closeOutputStream;
        }
    }

    /// <summary>
    /// Closes only owned streams and sets them to null, so a second call does nothing. Any
    /// IOException becomes error 304.
    /// </summary>
    private void CloseStreams() {
        try {
            if (ownsInputStream && inputStream != null) {
                inputStream.VF();
                inputStream = null;
            }

            if (ownsOutputStream && outputStream != null) {
                if (outputStream is MemoryOutputStream) {
                    outputData.o(((MemoryOutputStream)outputStream).c());
                }

                outputStream.VF();
                outputStream = null;
            }
        } catch (IOException) {
            throw new ArchiveException(304, "Error writing data.");
        }
    }

    /// <summary>
    /// Only the state moves; Engine and the buffers stay, and the next Transform call rebuilds the
    /// cipher from the current settings.
    /// </summary>
    private void ClearProcessingState() {
        this.state = StateReady;
    }

    /// <summary>
    /// This also resets state as a side effect. Transform sets the working state only after
    /// InitializeCipher returns, so this does not undo it.
    /// </summary>
    private int MapPaddingMode(int e) {
        this.ClearProcessingState();
        int i = -1;
        if (e == PadPkcs7) {
            i = (int)PaddingMode.PKCS7;
        } else if (e == PadZeros) {
            i = (int)PaddingMode.Zeros;
        } else if (e == PadNone) {
            i = (int)PaddingMode.None;
        } else if (e == PadAnsiX923) {
            i = (int)PaddingMode.ANSIX923;
        } else if (e == PadIso10126) {
            i = (int)PaddingMode.ISO10126;
        }
        return i;
    }

    /// <summary>
    /// GCM keeps 0. CTR and XTS have no member in CipherMode, so they get the raw values 6 and 7,
    /// which InitializeCipher casts to CipherMode and passes on. Unknown ids throw 101.
    /// </summary>
    private int MapCipherMode(int e) {
        this.ClearProcessingState();
        int i = 0;
        switch (e) {
        case ModeCbc:
            i = (int)CipherMode.CBC;
            break;
        case ModeEcb:
            i = (int)CipherMode.ECB;
            break;
        case ModeOfb:
        case ModeOfb8:
            i = (int)CipherMode.OFB;
            break;
        case ModeCfb:
        case ModeCfb8:
            i = (int)CipherMode.CFB;
            break;
        case ModeCts:
            i = (int)CipherMode.CTS;
            break;
        case ModeGcm:
            break;
        case ModeCtr:
            i = 6;
            break;
        case ModeXts:
            i = 7;
            break;
        default:
            throw new ArchiveException(101, "Invalid CipherMode.");
        }
        return i;
    }

    /// <summary>
    /// Returns the IV length in bytes, where e is a block size in bits. AES-GCM uses 12, ChaCha20
    /// uses ivLength, and Salsa20 depends on the variant. Everything else uses one block, so 128
    /// bits gives 16; a Salsa20 variant other than 0 or 1 also falls back to e / 8.
    /// </summary>
    internal int GetIvLength(int e) {
        if (this.IsAesGcm()) {
            return 12;
        } else if (algorithm == AlgChaCha20) {
            return ivLength;
        } else if (algorithm == AlgSalsa20) {
            if (salsa20Algorithm == Salsa20Classic) return 8;
            if (salsa20Algorithm == XSalsa20) return 24;
        }
        return e / 8;
    }

    private bool IsAesGcm() {
        return this.cipherMode == ModeGcm && algorithm == AlgAes;
    }

    private bool IsAesXts() {
        return this.cipherMode == ModeXts && algorithm == AlgAes;
    }

    /// <summary>
    /// A non-empty name selects the AEAD path in InitializeCipher and Transform. ChaCha20 counts
    /// only when chaChaAead is set.
    /// </summary>
    private string GetAeadAlgorithmName() {
        if (this.IsAesGcm()) {
            return "aes-gcm";
        } else if (algorithm == AlgChaCha20 && chaChaAead) {
            return "chacha20-poly1305";
        }
        return "";
    }

    /// <summary>
    /// e is true for encryption. Transform calls this at the start of each operation to validate
    /// settings and configure Engine. It throws ArchiveException for invalid mode, padding, sizes,
    /// tag length or a missing key or IV, and wraps any CryptographicException.
    /// </summary>
    private void InitializeCipher(bool e) {
        ValidateFipsCompliance();

        ByteBuffer3 i = this.BuildEngineOptions();
        bool y = this.IsAesGcm();
        // algorithmName is switched to the AEAD name when one applies and switched back otherwise,
        // so changing cipherMode or chaChaAead between runs still gives the right name.
        bool z = this.GetAeadAlgorithmName().Length > 0;
        if (z) algorithmName = this.GetAeadAlgorithmName();
        else if (algorithmName == "aes-gcm") algorithmName = "aes";
        else if (algorithmName == "chacha20-poly1305") algorithmName = "chacha20";

        int aa = MapCipherMode(this.cipherMode);
        if (aa < 0) throw new ArchiveException(101, "Invalid CipherMode.");
        int ad = MapPaddingMode(paddingMode);
        if (ad < 0) throw new ArchiveException(101, "Invalid PaddingMode.");
        // OFB8 and CFB8 use an 8-bit feedback size; plain OFB and CFB use the full block size in
        // bits.
        if (this.cipherMode == ModeOfb8 || this.cipherMode == ModeCfb8) {
            i.p("FeedbackSize=%d,", new object[] { 8 });
        } else if (this.cipherMode == ModeOfb || this.cipherMode == ModeCfb) {
            i.p("FeedbackSize=%d,", new object[] { GetBlockSize() });
        }

        // Only an explicit key size that differs from the default is checked with Argon2Engine.h.
        if (keySize > 0 && (keySize != GetDefaultKeySize())) {
            if (!Argon2Engine.h(algorithmName, keySize)) throw new ArchiveException(108, "Key size is not valid for this algorithm.");
        }

        // The block size option is sent only when it differs from the default. Both keyBuffer and
        // ivBuffer then get the IV length for that block size through S.
        if (blockSize > 0) {
            if (blockSize != this.GetDefaultBlockSize()) {
                if (!Argon2Engine.T(algorithmName, GetBlockSize())) throw new ArchiveException(107, "Block size is not valid for this algorithm.");
                i.p("BlockSize=%d,", new object[] { GetBlockSize() });
            }

            int aq = GetIvLength(blockSize);
            this.keyBuffer.S(aq);
            ivBuffer.S(aq);
        }

        // Platform AES is checked up front with the key size in bytes, the IV length, the mode,
        // the padding and the options. A GCM tag length of 0 is refused for it.
        if (algorithm == AlgAes && usePlatformAes) {
            if (y && authTagLength == 0) {
                throw new ArchiveException(105, "The platform AES implementation is not supported if AuthTagLength is set to 0.");
            }

            if (!Argon2Engine.N(algorithmName, this.GetKeySize() / 8, this.keyBuffer.v() > 0 ? this.keyBuffer.v() : GetIvLength(GetBlockSize()), (CipherMode)aa, (PaddingMode)ad, i.xw())) throw new ArchiveException(105, "The platform AES implementation is not supported with this cipher mode.");
        }

        // A GCM tag length of 0 adds the option that makes the engine skip tag verification.
        if (y && authTagLength == 0) {
            i.k("AESGCMSkipVerifyAuthTag=true,");
        }

        try {
            int az = this.GetKeySize() / 8;

            int by = GetIvLength(GetBlockSize());
            // With a password set, key and IV are derived here and replace keyData and keyBuffer.
            if (keyPassword.xu() > 0) {
                byte[] cc = new byte[az];
                byte[] ce = new byte[by];

                this.ValidateKeyPasswordAlgorithm();
                // Dashes and underscores are removed from a copy of the algorithm name before
                // ch.xP(), so HMAC-SHA256 and HMAC_SHA256 reach the later checks in the same form.
                ByteBuffer3 ch = new ByteBuffer3();
                ch.v(keyPasswordAlgorithm.xw());
                ch.U("-", "");
                ch.U("_", "");
                ch.xP();

                int ci = 0;
                // When no iteration count is set, the default is 10, or 10000 when ch.T("HMAC") is
                // non-negative.
                if (keyPasswordIterations == -1) {
                    ci = 10;
                    if (ch.T("HMAC") >= 0) {
                        ci = 10000;
                    }
                } else {
                    ci = keyPasswordIterations;
                }

                ByteBuffer2 cj = new ByteBuffer2();
                // A salt is used only when keyPasswordSalt has at least two characters and
                // BufferCipher.I accepts the first two. It is then converted with StringUtils.f(8,
                // ...); otherwise derivation runs with an empty cj.
                if (keyPasswordSalt.xu() >= 2 && BufferCipher.I(keyPasswordSalt.EU(0)) && BufferCipher.I(keyPasswordSalt.EU(1))) {
                    cj.o(StringUtils.f(8, keyPasswordSalt.xg()));
                }

                // The HMAC path asks Argon2Engine.P for key and IV in one output and splits it.
                // For a 256-bit key and a 16-byte IV, 48 bytes come back: bytes 0 to 31 become the
                // key and bytes 32 to 47 the IV.
                if (ch.T("HMAC") >= 0) {
                    byte[] cr = Argon2Engine.P(ch.xw(), keyPassword.xg(), cj.m(), ci, az + by);
                    Array.Copy((Array)cr, 0, (Array)cc, 0, cc.Length);
                    Array.Copy((Array)cr, cc.Length, (Array)ce, 0, ce.Length);
                } else {
                    // Other names take the Pbkdf1Deriver path, which is refused when Constants.x
                    // is set.
                    if (Constants.x) {
                        throw new ArchiveException(9999, "PBKDF1 is not supported in FIPS approved mode");
                    }
                    Pbkdf1Deriver o = new Pbkdf1Deriver();
                    if (cj.v() > 0) {
                        o.k(cj.m());
                    }
                    o.I(ch.xw());
                    o.W(keyPassword.xw());
                    o.k(ci, cc, ce);
                }
                this.keyBuffer.Y(ce, by);
                this.keyData.Y(cc, az);
            }

            // For GCM encryption this throws 129 when both checks match the IV and the key of the
            // last GCM encryption, as the error text states. lastGcmKey is stored on each GCM
            // encryption below.
            if (y && e && ivBuffer.v(this.keyBuffer.m(), this.keyBuffer.v()) && lastGcmKey.v(this.keyData.m(), this.keyData.v())) {
                throw new ArchiveException(129, "Cannot reuse IV for AES GCM encryption.");
            }

            if (!(this.keyData.v() > 0)) {
                throw new ArchiveException(102, "No Key specified.");
            }
            // The actual key must be a valid size in bits; for example, 24 bytes are checked as
            // 192.
            if (!Argon2Engine.h(algorithmName, this.keyData.v() * 8)) {
                throw new ArchiveException(108, "Specified key is not a valid size for this algorithm.");
            }

            // ivBuffer takes the keyBuffer contents, so a password-derived or input-read IV
            // reaches the engine.
            ivBuffer.Y(this.keyBuffer);
            // RC4, ECB and XTS do not require an IV. Other modes need one when decrypting. When
            // encrypting, a missing IV is filled from Argon2Engine.he(by), and includeIv can carry
            // it in the output.
            if (algorithm != AlgRc4 && GetCipherMode() != ModeEcb && GetCipherMode() != ModeXts) {
                if (!(ivBuffer.v() > 0)) {
                    if (!e) {
                        throw new ArchiveException(103, "IV must be specified.");
                    }
                    ivBuffer.a(Argon2Engine.he(by));
                }
            }

            if (ivBuffer.v() > 0) {
                // For AEAD ChaCha20 the IV length by must be 8 or 12 bytes.
                if (z && algorithm == AlgChaCha20 && by != 8 && by != 12) {
                    throw new ArchiveException(123, "Specified IV is not a valid size for this algorithm.");
                }

                // Outside OFB and GCM, the IV length in bits must be a valid block size for the
                // algorithm.
                if (this.cipherMode != ModeOfb && !y && !Argon2Engine.T(algorithmName, ivBuffer.v() * 8)) {
                    throw new ArchiveException(123, "Specified initialization vector (IV) does not match the block size for this algorithm.");
                }
            }

            if (z) {
                // Text AAD must pass BufferCipher.T and replaces any bytes set with
                // SetAdditionalAuthDataBytes.
                if (additionalAuthDataText.xu() > 0) {
                    if (!BufferCipher.T(additionalAuthDataText.xw())) {
                        throw new ArchiveException(127, "AdditionalAuthData must be hex encoded.");
                    }

                    additionalAuthDataBytes.xF();
                    BufferCipher.d(additionalAuthDataText.xw(), additionalAuthDataBytes);
                }
                // GCM accepts 96 to 128 bits in steps of 8, or 0; for example, 104 passes and 100
                // fails. AEAD ChaCha20 accepts only 128.
                if (authTagLength >= 0) {
                    if (y) {
                        if ((authTagLength < 96 || authTagLength > 128 || authTagLength % 8 != 0) && authTagLength != 0) {
                            throw new ArchiveException(125, "Tag length is not valid.");
                        }
                    } else if (algorithm == AlgChaCha20) {
                        if (authTagLength != 128) {
                            throw new ArchiveException(125, "Tag length is not valid.");
                        }
                    }
                }

                // The flag passed to Engine.c is false for encryption and true for decryption.
                // Engine.O then gets the IV, the tag length in bytes (16 for 128) and the AAD
                // bytes.
                if (e) {
                    if (y) {
                        lastGcmKey.o(this.keyData.m());
                    }

                    Engine.c(algorithmName, this.keyData.m(), ivBuffer.m(), false, (CipherMode)aa, (PaddingMode)ad, i.xw());
                    Engine.O(ivBuffer.m(), authTagLength / 8, additionalAuthDataBytes.xg());
                } else {
                    Engine.c(algorithmName, this.keyData.m(), ivBuffer.m(), true, (CipherMode)aa, (PaddingMode)ad, i.xw());
                    Engine.O(ivBuffer.m(), authTagLength / 8, additionalAuthDataBytes.xg());
                }
            }

            if (!z) {
                // XTS adds its initial tweak and data unit length to the options before the engine
                // is set up.
                if (IsAesXts()) {
                    i.p("AESXTSInitialTweak=%lld,", new object[] { this.xtsInitialTweak });
                    i.p("AESXTSDataUnitLength=%d,", new object[] { xtsDataUnitLength });
                }
                if (e) {
                    Engine.c(algorithmName, this.keyData.m(), ivBuffer.m(), false, (CipherMode)aa, (PaddingMode)ad, i.xw());
                } else {
                    Engine.c(algorithmName, this.keyData.m(), ivBuffer.m(), true, (CipherMode)aa, (PaddingMode)ad, i.xw());
                }
            }
        } catch (CryptographicException e2) {
            throw new ArchiveException(e2);
        }
    }

    /// <summary>
    /// Works on a copy after e.xj(), so the stored setting is unchanged. A name passes when e.T
    /// gives 0 for hmac and a non-negative result for one of the listed digests. Other names pass
    /// only when e.Q holds for sha1, md5 or md2, and everything else throws 101.
    /// </summary>
    private void ValidateKeyPasswordAlgorithm() {
        ByteBuffer3 e = new ByteBuffer3();
        e.v(keyPasswordAlgorithm.xw());
        e.xj();

        if (e.T("hmac") != 0 || (e.T("ripemd160") < 0 && e.T("sha1") < 0 && e.T("md5") < 0 && e.T("sha224") < 0 && e.T("sha256") < 0 && e.T("sha384") < 0 && e.T("sha512") < 0)) {
            if (e.Q("sha1") || e.Q("md5") || e.Q("md2")) {
                return;
            }

            throw new ArchiveException(101, "Invalid KeyPasswordAlgorithm.");
        }
    }

    /// <summary>
    /// pendingBuffer carries input not yet given to Engine from one call to the next. resultBuffer
    /// collects the output of a single Transform call.
    /// </summary>
    private ByteBuffer2 pendingBuffer = new ByteBuffer2();
    private ByteBuffer2 resultBuffer = new ByteBuffer2();
    /// <summary>
    /// e selects encryption, i from index y for z bytes is the new input, and aa marks the final
    /// call. Each call returns only the output produced so far. Non-final calls hold back bytes so
    /// that padding and tags can be handled at the end.
    /// </summary>
    private byte[] Transform(bool e, byte[] i, int y, int z, bool aa) {
        int ad, ae;
        int af = 0;
        int ai = 0;

        int aj = authTagLength / 8;
        bool am = this.IsStreamCipher();

        bool an = this.GetAeadAlgorithmName().Length > 0;

        resultBuffer.U();

        // Switching direction in the middle of an operation abandons it and starts over.
        if ((this.state == StateEncrypting || this.state == StateDecrypting) && (this.state != (e ? StateEncrypting : StateDecrypting))) {
            this.state = StateReady;
        }

        if (!e && this.state == StateStarted) {
            this.state = StateReady;
        }

        // ad is the processing unit in bytes: the block size divided by 8, or xtsDataUnitLength
        // for XTS (512 by default).
        ad = GetBlockSize() / 8;
        if (GetCipherMode() == ModeXts) {
            ad = xtsDataUnitLength;
        }

        ae = GetIvLength(GetBlockSize());

        // Start of a new operation. When decrypting with includeIv, the first ae bytes of input
        // are the IV and are moved into keyBuffer.
        if (this.state == StateReady || this.state == StateStarted) {
            if (includeIv && !e) {
                if (this.state == StateReady) {
                    this.keyBuffer.U();
                    this.state = StateStarted;
                }

                af = y;
                while (this.keyBuffer.v() < ae && af < z) {
                    this.keyBuffer.G(i[af++]);
                }

                // Not enough IV bytes yet: Constants.ajx is returned and the state stays Started.
                if (this.keyBuffer.v() < ae) {
                    return Constants.ajx;
                }

                // Skips the consumed IV bytes. With y = 0, z = 40 and a 16-byte IV, af ends at 16,
                // so z becomes 24 and y becomes 16.
                z = (z + y) - af;
                y = af;
            }

            InitializeCipher(e);

            pendingBuffer.U();

            // Encryption with includeIv puts the IV at the head of the first output.
            if (includeIv & e) {
                resultBuffer.Y(ivBuffer.m(), ivBuffer.v());
            }

            this.state = e ? StateEncrypting : StateDecrypting;
        }

        pendingBuffer.p(i, y, z);

        // ai is how much of pendingBuffer to process now. AEAD decryption with the tag inline also
        // keeps the last aj bytes back: with pendingBuffer.v() at 50 and aj and ad both 16, ai is
        // ((50 - 16) / 16 - 1) * 16 = 16.
        if (an && !e && includeAuthTag) {
            ai = (((pendingBuffer.v() - aj) / ad) - 1) * ad;
        } else if (am || (GetCipherMode() == ModeCtr && GetPaddingMode() == PadNone)) {
            ai = pendingBuffer.v();
        } else {
            // Block modes keep at least one block. With pendingBuffer.v() at 40 and ad 16, ai is
            // (2 - 1) * 16 = 16 and 24 bytes stay. Below two blocks ai is 0 or negative and
            // nothing runs.
            ai = ((pendingBuffer.v() / ad) - 1) * ad;
        }

        if (ai > 0) {
            byte[] ao;
            try {
                // AEAD uses Engine.v and Engine.u, other ciphers use Engine.G and Engine.P, and
                // the false argument marks a non-final step.
                if (an) {
                    if (e) {
                        ao = Engine.v(pendingBuffer.m(), 0, ai, false);
                    } else {
                        ao = Engine.u(pendingBuffer.m(), 0, ai, false);
                    }
                } else {
                    if (e) {
                        ao = Engine.G(pendingBuffer.m(), 0, ai, false);
                    } else {
                        ao = Engine.P(pendingBuffer.m(), 0, ai, false);
                    }
                }
            } catch (Exception e2) {
                throw new ArchiveException(105, ArchiveException.k(e2));
            }

            resultBuffer.c(ao, ao.Length);
            // The processed prefix is removed, so only the held-back bytes remain.
            pendingBuffer.T(ai);
        }

        // Final call: the tag is handled first, then everything left runs with the final flag.
        if (aa) {
            if (an && !e) {
                // With the tag inline, at least aj bytes must remain, or 128 is thrown.
                if (includeAuthTag) {
                    if (pendingBuffer.v() < aj) {
                        throw new ArchiveException(128, "No AuthTag found.");
                    }
                } else {
                    // Otherwise the stored tag is appended, so the engine gets ciphertext followed
                    // by tag; ChaCha20 in hex mode converts its text first. A missing tag is
                    // tolerated only when authTagLength is 0 or below.
                    if (authTag.xu() > 0) {
                        if (algorithm == AlgChaCha20 && this.IsHexEncoded()) {
                            pendingBuffer.a(StringUtils.f(8, StringUtils.nJ(authTag.xw())));
                        } else {
                            pendingBuffer.p(authTag.xw());
                        }
                    } else if (authTagLength > 0) {
                        throw new ArchiveException(126, "AuthTag must be specified.");
                    }
                }
            }

            ai = pendingBuffer.v();
            byte[] ao;
            try {
                if (an) {
                    if (e) {
                        ao = Engine.v(pendingBuffer.m(), 0, ai, true);
                    } else {
                        ao = Engine.u(pendingBuffer.m(), 0, ai, true);
                    }
                } else {
                    if (e) {
                        ao = Engine.G(pendingBuffer.m(), 0, ai, true);
                    } else {
                        ao = Engine.P(pendingBuffer.m(), 0, ai, true);
                    }
                }
            } catch (Exception e2) {
                // Engine error 2001 is reported as invalid cipher text with code 128; other codes
                // pass through.
                int ab = ArchiveException.m(e2);
                if (ab == 2001) {
                    throw new ArchiveException(128, "Invalid cipher text.");
                }
                throw new ArchiveException(ab, ArchiveException.k(e2));
            }

            // After AEAD encryption the last aj bytes of the output are the tag: with 48 bytes and
            // aj 16, that is bytes 32 to 47. The tag is stored in authTag, and without
            // includeAuthTag it is cut from the output, leaving 32 bytes.
            if (an & e) {
                authTag.xF();
                authTagText.xF();
                byte[] ac = new byte[aj];
                Array.Copy((Array)ao, ao.Length - aj, (Array)ac, 0, aj);
                if (algorithm == AlgChaCha20 && this.IsHexEncoded()) {
                    BufferCipher.Y(ac, aj, authTag);
                } else {
                    authTag.o(ac);
                }

                if (!includeAuthTag) {
                    byte[] ad2 = new byte[ao.Length - aj];
                    Array.Copy((Array)ao, 0, (Array)ad2, 0, ao.Length - aj);
                    ao = ad2;
                }
            }

            resultBuffer.a(ao);

            // Ends the operation, so the next call starts a new one.
            this.ClearProcessingState();
        }

        return resultBuffer.m();
    }

    /// <summary>
    /// Async counterpart of ProcessStream with the same two paths; its stream reads are awaited.
    /// </summary>
    private async Task ProcessStreamAsync(bool e) {
        int count = 0;

        if (inputStream == null && inputFileName.xu() == 0 && inputData.v() > 0 && outputStream == null && this.outputFileName.xu() == 0) {
            int offset = 0;

            outputData.U();

            byte[] source = inputData.m();
            byte[] converted;

            do {
                count = source.Length - offset > 262144 ? 262144 : source.Length - offset;
                if (count > 0) {
                    if (this.IsEncoded()) {
                        if (e) {
                            byte[] processed = Transform(e, source, offset, count, false);
                            converted = BufferCipher.p(encoding, processed, 0, processed.Length);
                            outputData.p(converted, 0, converted.Length);
                        } else {
                            converted = BufferCipher.d(encoding, source, offset, count);
                            outputData.a(Transform(e, converted, 0, converted.Length, false));
                        }
                    } else {
                        outputData.a(Transform(e, source, offset, count, false));
                    }
                    offset += count;
                }
                this.ReportProgress(count);
            } while (count > 0);

            if (!e && this.state != StateDecrypting && algorithm != AlgRc4) {
                throw new ArchiveException(112, "Input cannot be empty.");
            }

            if (this.IsEncoded() & e) {
                byte[] last = Transform(e, Constants.ajx, 0, 0, true);
                outputData.a(BufferCipher.p(encoding, last, 0, last.Length));
            } else {
                outputData.a(Transform(e, Constants.ajx, 0, 0, true));
            }
        } else {
            byte[] chunk = new byte[262144];
            this.OpenStreams();

            try {
                do {
                    count = await inputStream.Vu(chunk);
                    if (count > 0) {
                        if (this.IsEncoded()) {
                            byte[] processed;
                            if (e) {
                                processed = Transform(e, chunk, 0, count, false);
                                byte[] converted = BufferCipher.p(encoding, processed, 0, processed.Length);
                                await outputStream.BR(converted, 0, converted.Length);
                            } else {
                                processed = BufferCipher.d(encoding, chunk, 0, count);
                                outputStream.Vq(Transform(e, processed, 0, processed.Length, false));
                            }
                        } else {
                            outputStream.Vq(Transform(e, chunk, 0, count, false));
                        }
                    }
                    this.ReportProgress(count);
                } while (count > 0);

                if (!e && this.state != StateDecrypting && algorithm != AlgRc4) {
                    throw new ArchiveException(112, "Input cannot be empty.");
                }

                chunk = Transform(e, Constants.ajx, 0, 0, true);

                byte[] final;
                if (this.IsEncoded() & e) {
                    final = BufferCipher.p(encoding, chunk, 0, chunk.Length);
                } else {
                    final = chunk;
                }

                await outputStream.BR(final, 0, final.Length);
            } catch (IOException e2) {
                throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(e2));
            } finally {
                this.CloseStreams();
            }
        }
    }

    /// <summary>
    /// e is true for encryption. With only inputData set, it works in memory and fills outputData.
    /// Otherwise OpenStreams chooses files, caller streams or memory, and CloseStreams runs in
    /// finally, even after an error.
    /// </summary>
    private void ProcessStream(bool e) {
        int i = 0;

        // The in-memory path needs inputData.v() above zero and no stream or file name on either
        // side.
        if (inputStream == null && inputFileName.xu() == 0 && inputData.v() > 0 && outputStream == null && this.outputFileName.xu() == 0) {
            int y = 0;

            outputData.U();

            byte[] z = inputData.m();
            byte[] aa;

            do {
                // Chunks are at most 262144 bytes. For example, 600000 bytes go as 262144, 262144
                // and 75712, and then a count of 0 ends the loop.
                i = z.Length - y > 262144 ? 262144 : z.Length - y;
                if (i > 0) {
                    // Encryption encodes after Transform; decryption decodes with BufferCipher.d
                    // before Transform.
                    if (this.IsEncoded()) {
                        if (e) {
                            byte[] ad = Transform(e, z, y, i, false);
                            aa = BufferCipher.p(encoding, ad, 0, ad.Length);
                            outputData.p(aa, 0, aa.Length);
                        } else {
                            aa = BufferCipher.d(encoding, z, y, i);
                            outputData.a(Transform(e, aa, 0, aa.Length, false));
                        }
                    } else {
                        outputData.a(Transform(e, z, y, i, false));
                    }
                    y += i;
                }
                // The last pass reports 0, which ReportProgress ignores.
                this.ReportProgress(i);
            } while (i > 0);

            // A decryption that never reached StateDecrypting, with no data or not even a full
            // leading IV, fails with 112. RC4 is let through.
            if (!e && this.state != StateDecrypting && algorithm != AlgRc4) {
                throw new ArchiveException(112, "Input cannot be empty.");
            }

            // A final Transform with no new input flushes the held-back bytes, padding and tag.
            if (this.IsEncoded() & e) {
                byte[] ab = Transform(e, Constants.ajx, 0, 0, true);
                outputData.a(BufferCipher.p(encoding, ab, 0, ab.Length));
            } else {
                outputData.a(Transform(e, Constants.ajx, 0, 0, true));
            }
        } else {
            // The stream path reads into one reused 262144-byte array until the count from
            // inputStream.VF(y) is 0.
            byte[] y = new byte[262144];
            this.OpenStreams();

            try {
                do {
                    i = inputStream.VF(y);
                    if (i > 0) {
                        if (this.IsEncoded()) {
                            byte[] ad;
                            if (e) {
                                ad = Transform(e, y, 0, i, false);
                                byte[] aa = BufferCipher.p(encoding, ad, 0, ad.Length);
                                outputStream.A(aa, 0, aa.Length);
                            } else {
                                ad = BufferCipher.d(encoding, y, 0, i);
                                outputStream.Vq(Transform(e, ad, 0, ad.Length, false));
                            }
                        } else {
                            outputStream.Vq(Transform(e, y, 0, i, false));
                        }
                    }
                    this.ReportProgress(i);
                } while (i > 0);

                if (!e && this.state != StateDecrypting && algorithm != AlgRc4) {
                    throw new ArchiveException(112, "Input cannot be empty.");
                }

                y = Transform(e, Constants.ajx, 0, 0, true);

                byte[] z;
                if (this.IsEncoded() & e) {
                    z = BufferCipher.p(encoding, y, 0, y.Length);
                } else {
                    z = y;
                }

                outputStream.A(z, 0, z.Length);
            } catch (IOException e2) {
                throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(e2));
            } finally {
                this.CloseStreams();
            }
        }
    }

    private bool IsEncoded() {
        return encoding != EncodingNone;
    }

    /// <summary>
    /// Transform holds nothing back for these, and the BlockSize property is not offered for them.
    /// </summary>
    private bool IsStreamCipher() {
        return algorithm == AlgRc4 || algorithm == AlgChaCha20 || algorithm == AlgSalsa20;
    }

    private int GetDefaultBlockSize() {
        return Argon2Engine.hF(algorithmName);
    }

    /// <summary>
    /// Acts only when Constants.x is set. Non-AES algorithms go to BufferCipher.k, except Triple
    /// DES while Argon2Engine.nx() holds. CTS mode is refused, and a password algorithm must pass
    /// keyPasswordAlgorithm.f for one of the five listed names.
    /// </summary>
    internal void ValidateFipsCompliance() {
        if (!Constants.x) return;

        if (algorithm != AlgAes && (algorithm != AlgTripleDes || !Argon2Engine.nx())) {
            BufferCipher.k(algorithmName);
        }
        if (this.cipherMode == ModeCts) {
            throw new ArchiveException(501, "CTS mode is not supported in FIPS compliant mode.");
        }
        if (keyPassword.xu() > 0) {
            if (!keyPasswordAlgorithm.f("HMAC-SHA1") && !keyPasswordAlgorithm.f("HMAC-SHA256") && !keyPasswordAlgorithm.f("HMAC-SHA384") && !keyPasswordAlgorithm.f("HMAC-SHA512") && !keyPasswordAlgorithm.f("SHA1")) {
                ByteBuffer3 e = new ByteBuffer3();
                e.p("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. " +
                    "The supported KeyPasswordAlgorithm values are: ",
                    new object[] { keyPasswordAlgorithm.xw() });
                e.k("SHA1, ");
                e.k("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
                throw new ArchiveException(501, e.xw());
            }
        }
    }

    /// <summary>
    /// Adds e to processedBytes and raises a percentage: 50 of 200 gives 25. Values above 100 are
    /// capped, and -1 is sent when totalBytes is 0 or unknown. Counts of 0 or below are dropped.
    /// </summary>
    public virtual void ReportProgress(long e) {
        if (!(e > 0)) return;

        processedBytes += e;
        int i = -1;
        if (totalBytes > 0) {
            i = (int)((processedBytes * 100) / totalBytes);
            if (i > 100) {
                i = 100;
            }
        }
        this.RaiseProgress(processedBytes, i);
    }

    /// <summary>
    /// Errors and progress reach the EventSink only when the constructor received one.
    /// </summary>
    public override void FireError(int e, String i) {
        if (events != null) {
            events.FireError(e, i);
        }
    }

    public virtual void RaiseProgress(long e, int i) {
        if (events != null) {
            events.FireProgress(e, i);
        }
    }
}
}
