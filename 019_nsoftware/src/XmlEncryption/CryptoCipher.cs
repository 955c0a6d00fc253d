/*
 * Encrypts and decrypts data with a selectable symmetric algorithm, either in caller-driven chunks
 * through EncryptBytes/DecryptBytes or in one pass over a byte array, file or caller stream
 * through EncryptStreams/DecryptStreams. Both paths go through ProcessData, which on its first
 * call lazily runs InitializeCipher to check the settings, derive a key from a password if one is
 * set, pick or read the IV and configure CipherEngine2. ProcessData then buffers input so a tail
 * is held back until the call marked last. The processingState field ties these calls together:
 * setters that change key, IV or input reset it so the next call reinitializes. Named settings are
 * read and written through GetOrSetSetting, and progress and errors go to the IKeyEvents listener
 * when one was given.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace XmlEncryption {
/// <summary>
/// Holds one cipher configuration plus the working state of an operation in progress: the pending
/// tail of unprocessed input, the result of the current call, owned streams and the last AES-GCM
/// key used for encryption.
/// </summary>
internal class CryptoCipher : CharsetProvider {
	/// <summary>
	/// The order matters: algorithm must be set before InitializeAlgorithm chooses algorithmName,
	/// and ResetState then clears per-operation data. Defaults assigned only here, such as ivLength
	/// 12, salsaRounds 20 and xtsDataUnitLength 512, are not touched by a later Reset.
	/// </summary>
	public CryptoCipher(object listener, object owner, int algorithmId) : base(owner)
	{
		if (listener is IKeyEvents) {
			events = (IKeyEvents) listener;
		}
		// A listener that does not implement IKeyEvents leaves events null, so FireError and
		// RaiseProgress then do nothing.
		algorithm = algorithmId;
		includeIv = false;
		includeAuthTag = false;
		usePlatformAes = false;
		chaChaAead = false;
		closeInputStream = true;
		closeOutputStream = true;
		blockSize = 0;
		keySize = 0;
		ivLength = 12;
		salsaRounds = 20;
		xtsDataUnitLength = 512;
		xtsInitialTweak = 0L;
		SetKeyPasswordAlgorithm("MD5");
		// For algorithm 7, teaVariant still holds its initializer 0 here, so algorithmName starts
		// as "xxtea"; an unknown algorithm number throws 101 from the constructor.
		InitializeAlgorithm();
		ResetState();
		SetPaddingMode(0);
	}

	/// <summary>
	/// Prefers the IV the caller supplied or that was read from the input; otherwise returns iv,
	/// which InitializeCipher filled from suppliedIv or from CipherEngine2.dQ during encryption.
	/// </summary>
	public byte[] GetIv()
	{
		if (suppliedIv.c() > 0) {
			return suppliedIv.Y();
		} else {
			return iv.Y();
		}
	}

	/// <summary>
	/// Resetting processingState makes the next ProcessData call run InitializeCipher again, so the
	/// new IV takes effect instead of the cipher continuing with the old one.
	/// </summary>
	public void SetIv(byte[] value)
	{
		ResetProcessingState();
		suppliedIv.l(value);
	}

	public byte[] GetKey()
	{
		return this.key.Y();
	}

	public void SetKey(byte[] value)
	{
		ResetProcessingState();
		this.key.l(value);
	}

	public int GetCipherMode()
	{
		return cipherMode;
	}

	public void SetCipherMode(int value)
	{
		cipherMode = value;
	}

	public int GetPaddingMode()
	{
		return this.paddingMode;
	}

	public void SetPaddingMode(int value)
	{
		this.paddingMode = value;
	}

	public int GetBlockSize()
	{
		// Sizes are in bits; zero means "not set" and falls back to the algorithm default from
		// CipherEngine2.dp, so InitializeCipher can tell an explicit size from the default.
		return blockSize == 0 ? GetDefaultBlockSize() : blockSize;
	}

	public void SetBlockSize(int value)
	{
		blockSize = value;
	}

	public int GetKeySize()
	{
		return keySize == 0 ? GetDefaultKeySize() : keySize;
	}

	public void SetKeySize(int value)
	{
		keySize = value;
	}

	public virtual int GetDefaultKeySize()
	{
		return CipherEngine2.dX(algorithmName);
	}

	public byte[] GetInputData()
	{
		return this.inputData.Y();
	}

	public void SetInputData(byte[] value)
	{
		ResetProcessingState();
		this.inputData.l(value);
	}

	public byte[] GetOutput()
	{
		return outputData.Y();
	}

	public string GetInputFileName()
	{
		return inputFileName.c();
	}

	public void SetInputFileName(string value)
	{
		ResetProcessingState();
		inputFileName.l(value);
	}

	public string GetOutputFileName()
	{
		return outputFileName.c();
	}

	public void SetOutputFileName(string value)
	{
		ResetProcessingState();
		outputFileName.l(value);
	}

	/// <summary>
	/// Only stores the number; algorithmName keeps whatever InitializeAlgorithm or SetTeaVariant
	/// last chose.
	/// </summary>
	public void SetAlgorithm(int value)
	{
		algorithm = value;
	}

	public int GetAlgorithm()
	{
		return algorithm;
	}

	public bool IsTextEncoded()
	{
		return dataEncoding == 2;
	}

	/// <summary>
	/// Clearing only resets dataEncoding when it is 2, so another encoding set through the
	/// EncryptedDataEncoding setting survives SetTextEncoded(false).
	/// </summary>
	public void SetTextEncoded(bool value)
	{
		if (value) {
			dataEncoding = 2;
		} else if (IsTextEncoded()) {
			dataEncoding = 0;
		}
	}

	public bool GetOverwriteOutput()
	{
		return overwriteOutput;
	}

	public void SetOverwriteOutput(bool value)
	{
		overwriteOutput = value;
	}

	public bool GetIncludeIv()
	{
		return includeIv;
	}

	public void SetIncludeIv(bool value)
	{
		includeIv = value;
	}

	public bool GetIncludeAuthTag()
	{
		return includeAuthTag;
	}

	public void SetIncludeAuthTag(bool value)
	{
		includeAuthTag = value;
	}

	public void SetAuthTagLength(int value)
	{
		authTagLength = value;
	}

	public void SetKeyPassword(string value)
	{
		keyPassword.l(value);
	}

	public string GetKeyPassword()
	{
		return keyPassword.c();
	}

	/// <summary>
	/// Variants 0, 1 and 2 pick xxtea, xtea and tea; any other value is stored but leaves
	/// algorithmName unchanged.
	/// </summary>
	public void SetTeaVariant(int value)
	{
		teaVariant = value;
		if (teaVariant == 0) {
			algorithmName = "xxtea";
		} else if (teaVariant == 1) {
			algorithmName = "xtea";
		} else if (teaVariant == 2) {
			algorithmName = "tea";
		}
	}

	public int GetTeaVariant()
	{
		return teaVariant;
	}

	public void SetSalsaAlgorithm(int value)
	{
		this.salsaAlgorithm = value;
	}

	public int GetSalsaAlgorithm()
	{
		return this.salsaAlgorithm;
	}

	public void SetSalsaRounds(int value)
	{
		salsaRounds = value;
	}

	public void SetInitialCounter(long value)
	{
		initialCounter = value;
	}

	public long GetInitialCounter()
	{
		return initialCounter;
	}

	public void SetKeyPasswordAlgorithm(string value)
	{
		keyPasswordAlgorithm.l(value);
	}

	public virtual void SetAuthTag(byte[] value)
	{
		authTag.e(value);
	}

	public virtual byte[] GetAuthTag()
	{
		return authTag.f();
	}

	/// <summary>
	/// Clears authTag first, then fills it through Base64Codec.c from the given text; authTagHex is
	/// left as it was.
	/// </summary>
	public void SetAuthTagHex(string value)
	{
		authTag.G();
		Base64Codec.c(value, authTag);
	}

	/// <summary>
	/// For ChaCha20 with text encoding, ProcessData stores the tag in authTag already passed
	/// through Base64Codec.U, so authTagHex is taken from authTag as is. Otherwise the text form is
	/// produced from authTag only while authTagHex is still empty, and that result is kept for
	/// later calls.
	/// </summary>
	public string GetAuthTagHex()
	{
		if (algorithm == 11 && IsTextEncoded()) {
			authTagHex.Aw(authTag);
		}
		if (authTagHex.l() <= 0 && authTag.l() > 0) {
			Base64Codec.U(authTag.f(), authTag.l(), authTagHex);
		}
		return authTagHex.c();
	}

	public void SetAdditionalAuthData(string value)
	{
		additionalAuthDataHex.l(value);
	}

	/// <summary>
	/// Same lazy pattern as GetAuthTagHex: the text form is made from the byte form only when no
	/// text form is held yet.
	/// </summary>
	public string GetAdditionalAuthData()
	{
		if (additionalAuthDataHex.l() <= 0 && additionalAuthData.l() > 0) {
			Base64Codec.U(additionalAuthData.f(), additionalAuthData.l(), additionalAuthDataHex);
		}
		return additionalAuthDataHex.c();
	}

	/// <summary>
	/// Clearing the text form matters because InitializeCipher rebuilds additionalAuthData from
	/// additionalAuthDataHex whenever the latter is non-empty, which would overwrite these bytes.
	/// </summary>
	public void SetAdditionalAuthDataBytes(byte[] value)
	{
		additionalAuthDataHex.G();
		additionalAuthData.e(value);
	}

	public byte[] GetAdditionalAuthDataBytes()
	{
		return additionalAuthData.f();
	}

	public bool GetChaChaAead()
	{
		return chaChaAead;
	}

	public void SetChaChaAead(bool value)
	{
		chaChaAead = value;
	}

	public void EncryptStreams()
	{
		ProcessStreams(true);
	}

	public void DecryptStreams()
	{
		ProcessStreams(false);
	}

	/// <summary>
	/// Pass last as false for every chunk but the final one; only the last call flushes the
	/// held-back tail, applies padding and produces or checks the auth tag.
	/// </summary>
	public byte[] EncryptBytes(byte[] data, bool last)
	{
		return ProcessData(true, data, 0, data.Length, last);
	}

	public byte[] DecryptBytes(byte[] data, bool last)
	{
		return ProcessData(false, data, 0, data.Length, last);
	}

	public virtual void Reset()
	{
		ResetState();
	}

	public void SetInputStream(StreamAdapter stream)
	{
		inputStream = stream;
	}

	public void SetOutputStream(StreamAdapter stream)
	{
		outputStream = stream;
	}

	/// <summary>
	/// Each branch returns the current value as a string when setting.b() is true and otherwise
	/// stores the incoming value and returns the empty string. A name that matches no branch, or
	/// matches one whose extra condition fails, goes to the base class.
	/// </summary>
	protected internal override string GetOrSetSetting(ConfigReader setting)
	{
		if (setting.S("CloseInputStreamAfterProcessing")) {
			if (setting.b()) return closeInputStream.ToString() ?? "";
			closeInputStream = setting.l();
		} else if (setting.S("CloseOutputStreamAfterProcessing")) {
			if (setting.b()) return closeOutputStream.ToString() ?? "";
			closeOutputStream = setting.l();
		} else if (setting.S("BlockSize") && !IsStreamCipher()) {
			if (setting.b()) return GetBlockSize().ToString() ?? "";
			SetBlockSize(setting.n());
		} else if (setting.S("KeySize")) {
			if (setting.b()) return this.GetKeySize().ToString() ?? "";
			SetKeySize(setting.n());
		} else if (setting.S("IncludeIV") && !(algorithm == 6)) {
			if (setting.b()) return GetIncludeIv().ToString() ?? "";
			SetIncludeIv(setting.l());
		} else if (setting.S("IncludeAuthTag")) {
			if (setting.b()) return GetIncludeAuthTag().ToString() ?? "";
			SetIncludeAuthTag(setting.l());
		} else if (setting.S("TeaRounds")) {
			if (setting.b()) return teaRounds.ToString() ?? "";
			teaRounds = setting.n();
		} else if (setting.S("XTEAAlgorithm")) {
			if (setting.b()) return xteaAlgorithm.ToString() ?? "";
			xteaAlgorithm = setting.n();
		} else if (setting.S("KeyPasswordAlgorithm")) {
			if (setting.b()) return keyPasswordAlgorithm.c() ?? "";
			SetKeyPasswordAlgorithm(setting.f());
		} else if (setting.S("UseFIPSCompliantAPI")) {
			if (setting.b()) return base.GetOrSetSetting(setting);
			base.GetOrSetSetting(setting);
		} else if (setting.S("CipherMode")) {
			if (setting.b()) return this.GetCipherMode().ToString() ?? "";
			SetCipherMode(setting.n());
		} else if (setting.S("KeyPasswordSalt")) {
			if (setting.b()) return this.keyPasswordSalt.c() ?? "";
			this.keyPasswordSalt.l(setting.f());
		} else if (setting.S("DigestPasswordIterations") || setting.S("KeyPasswordIterations")) {
			if (setting.b()) return keyPasswordIterations.ToString() ?? "";
			keyPasswordIterations = setting.n();
		} else if (setting.S("AdditionalAuthData")) {
			if (setting.b()) return GetAdditionalAuthData();
			SetAdditionalAuthData(setting.f());
		} else if (setting.S("AuthTag")) {
			if (setting.b()) return GetAuthTagHex();
			SetAuthTagHex(setting.f());
		} else if (setting.S("AuthTagLength")) {
			if (setting.b()) return authTagLength.ToString() ?? "";
			authTagLength = setting.n();
		} else if (setting.S("InitialCounter")) {
			if (setting.b()) return GetInitialCounter().ToString() ?? "";
			SetInitialCounter(setting.S());
		} else if (setting.S("IVLength")) {
			if (setting.b()) return ivLength.ToString() ?? "";
			ivLength = setting.n();
		} else if (setting.S("ChaChaAEAD")) {
			if (setting.b()) return chaChaAead.ToString() ?? "";
			chaChaAead = setting.l();
		} else if (setting.S("Salsa20Algorithm")) {
			if (setting.b()) return GetSalsaAlgorithm().ToString() ?? "";
			SetSalsaAlgorithm(setting.n());
		} else if (setting.S("SalsaRounds")) {
			if (setting.b()) return salsaRounds.ToString() ?? "";
			SetSalsaRounds(setting.n());
		} else if (setting.S("UsePlatformAES")) {
			if (setting.b()) return usePlatformAes.ToString() ?? "";
			if (!CharsetProvider.W() && setting.l()) {
				throw new EngineException(702, "UsePlatformAES is not supported on this operating system.");
			}
			usePlatformAes = setting.l();
		} else if (setting.S("XTSDataUnitLength")) {
			if (setting.b()) return xtsDataUnitLength.ToString() ?? "";
			xtsDataUnitLength = setting.n();
		} else if (setting.S("XTSInitialTweak")) {
			if (setting.b()) return xtsInitialTweak.ToString() ?? "";
			xtsInitialTweak = setting.S();
		} else if (setting.S("EncryptedDataEncoding")) {
			if (setting.b()) return dataEncoding.ToString() ?? "";
			dataEncoding = setting.n();
		} else {
			return base.GetOrSetSetting(setting);
		}
		return "";
	}

	/// <summary>
	/// Clears data, key material, file names and AEAD values and restores most options, but keeps
	/// algorithm, algorithmName, block and key sizes, IncludeIV, IncludeAuthTag and the
	/// stream-closing options.
	/// </summary>
	protected internal virtual void ResetState()
	{
		ResetProcessingState();
		this.inputData.b();
		outputData.b();
		inputFileName.G();
		outputFileName.G();
		resultBuffer.b();
		pendingBuffer.b();
		this.key.b();
		suppliedIv.b();
		iv.b();
		lastGcmKey.b();
		keyPassword.G();
		this.keyPasswordSalt.G();
		additionalAuthData.G();
		authTag.G();
		additionalAuthDataHex.G();
		authTagHex.G();
		// Closes only streams this object opened or was told to close, and captures in-memory
		// output into outputData before dropping it.
		CloseStreams();
		totalBytes = 0L;
		processedBytes = 0L;
		authTagLength = 128;
		overwriteOutput = false;
		dataEncoding = 0;
		this.paddingMode = 0;
		cipherMode = 0;
		initialCounter = 0L;
		xteaAlgorithm = 0;
		teaRounds = 64;
		teaVariant = 0;
		keyPasswordIterations = -1;
		this.salsaAlgorithm = 1;
	}

	/// <summary>
	/// Creates a fresh CipherEngine2 and maps the algorithm number to the name passed to it;
	/// numbers outside 0 to 12 throw 101.
	/// </summary>
	protected internal virtual void InitializeAlgorithm()
	{
		this.engine = new CipherEngine2();
		switch (algorithm) {
			case 0:
				algorithmName = "aes";
				break;
			case 3:
				algorithmName = "des";
				break;
			case 4:
				algorithmName = "idea";
				break;
			case 5:
				algorithmName = "rc2";
				break;
			case 6:
				algorithmName = "rc4";
				break;
			case 11:
				algorithmName = "chacha20";
				break;
			case 8:
				algorithmName = "3des";
				break;
			case 1:
				algorithmName = "blowfish";
				break;
			case 9:
				algorithmName = "twofish";
				break;
			case 2:
				algorithmName = "cast5";
				break;
			case 7:
				// The condition is true for teaVariant 0, 1 and 2, so valid variants set the TEA
				// name and anything else throws 101.
				if (!(teaVariant != 0 && teaVariant != 1) || teaVariant == 2) {
					SetTeaVariant(teaVariant);
				} else {
					throw new EngineException(101, "Unsupported algorithm");
				}
				break;
			case 10:
				algorithmName = "Rijndael";
				break;
			case 12:
				algorithmName = "salsa20";
				break;
			default:
				throw new EngineException(101, "Unsupported algorithm");
		}
	}

	/// <summary>
	/// Collects algorithm-specific options as comma-terminated "Name=value," entries that
	/// InitializeCipher extends and hands to the engine; TEA and Salsa20 are refused outright when
	/// jhu is set.
	/// </summary>
	private ByteBuffer BuildAlgorithmParams()
	{
		ByteBuffer parameters = new ByteBuffer();
		if (algorithm == 7) {
			if (jhu)
				throw new EngineException("TEA is not supported in FIPS compliant mode.");
			if (teaVariant == 0) {
				// For xxtea, block sizes above 2048 bits are refused with padding modes 0, 3 or 4,
				// which map to PKCS7, ANSIX923 and ISO10126 in MapPaddingMode.
				if (GetBlockSize() > 2048 && (!(GetPaddingMode() != 0 && GetPaddingMode() != 3) || GetPaddingMode() == 4)) {
					throw new EngineException(119, "Invalid PaddingMode.");
				}
			} else {
				parameters.I("TeaRounds=%d,", teaRounds);
				if (teaVariant == 1) {
					parameters.I("XTEAAlgorithm=%d,", xteaAlgorithm);
				}
			}
		} else if (algorithm == 12) {
			if (jhu)
				throw new EngineException("Salsa20 is not supported in FIPS compliant mode.");
			parameters.I("Salsa20Algorithm=%d,", this.salsaAlgorithm);
			// Only 8, 12 or 20 rounds are accepted, so the value set through SalsaRounds is
			// checked here rather than when it is set.
			if (salsaRounds != 8 && salsaRounds != 12 && salsaRounds != 20) {
				throw new EngineException(130, "The number of rounds must be 8, 12, or 20.");
			}
			parameters.I("SalsaRounds=%d,", salsaRounds);
		} else if (algorithm == 11) {
			parameters.I("ChaChaInitialCounter=%lld,", GetInitialCounter());
		}
		return parameters;
	}

	/// <summary>
	/// Picks input and output: caller streams first, then file names, then inputData and a memory
	/// stream. Byte counters restart for each operation.
	/// </summary>
	private void OpenStreams()
	{
		totalBytes = 0L;
		processedBytes = 0L;
		// The existence check only applies when the output goes to a file this object creates.
		if (outputStream == null && outputFileName.l() > 0 && !overwriteOutput &&
			Base64Codec.b(outputFileName.c())) {
			throw new EngineException(111, "OutputFile already exists and Overwrite is False.");
		}
		ownsInputStream = false;
		ownsOutputStream = false;
		bool fromFile = false;
		if (inputStream == null) {
			ownsInputStream = true;
			if (inputFileName.l() > 0) {
				fromFile = true;
				try {
					inputStream = new FileReadStream(inputFileName.c());
				} catch (FileNotFoundException ex) {
					throw new EngineException(305, "An I/O exception has occurred: " + EngineException.c(ex));
				}
			} else {
				inputStream = new MemoryReadStream(inputData.Y());
			}
		} else {
			// A caller's stream is closed afterwards only if CloseInputStreamAfterProcessing is
			// on; created streams are always owned.
			ownsInputStream = closeInputStream;
		}
		try {
			if (fromFile) {
				totalBytes = Base64Codec.X(inputFileName.c());
			} else {
				totalBytes = inputStream.Og();
			}
		} catch (Exception) {
			totalBytes = -1L;
		}
		if (outputStream == null) {
			ownsOutputStream = true;
			if (outputFileName.l() > 0) {
				try {
					outputStream = new FileWriteStream(outputFileName.c());
				} catch (FileNotFoundException ex) {
					// Closing here releases an input file that was already opened before the
					// output failed.
					CloseStreams();
					throw new EngineException(306, "An I/O exception has occurred: " + EngineException.c(ex));
				} catch (Exception) {
					CloseStreams();
					throw;
				}
			} else {
				outputStream = new MemoryWriteStream();
			}
		} else {
			ownsOutputStream = closeOutputStream;
		}
	}

	/// <summary>
	/// An IOException while closing is reported as 304 because closing a write stream can flush
	/// pending output.
	/// </summary>
	private void CloseStreams()
	{
		try {
			if (ownsInputStream && inputStream != null) {
				inputStream.OF();
				inputStream = null;
			}
			if (ownsOutputStream && outputStream != null) {
				// Reading the memory stream's contents before closing it is what makes the output
				// of an in-memory run available through GetOutput.
				if ((object) outputStream is MemoryWriteStream) {
					outputData.l(((MemoryWriteStream) (object) outputStream).a());
				}
				outputStream.OF();
				outputStream = null;
			}
		} catch (IOException) {
			throw new EngineException(304, "Error writing data.");
		}
	}

	/// <summary>
	/// Validates the whole configuration in order: FIPS rules, algorithm options, mode and padding,
	/// sizes, then key derivation, IV selection and AEAD values. Only after all of that does it
	/// configure the engine, and any CryptographicException is wrapped as EngineException.
	/// </summary>
	private void InitializeCipher(bool encrypt)
	{
		ValidateFipsSettings();
		ByteBuffer parameters = BuildAlgorithmParams();
		bool isGcm = IsAesGcm();
		bool isAead = GetAeadAlgorithmName().Length > 0;
		// algorithmName persists between runs, so an earlier AEAD run leaves "aes-gcm" or
		// "chacha20-poly1305" behind; a non-AEAD run must switch it back to the base name.
		if (isAead) algorithmName = GetAeadAlgorithmName();
		else if (algorithmName == "aes-gcm") algorithmName = "aes";
		else if (algorithmName == "chacha20-poly1305") algorithmName = "chacha20";
		// The mapped values are System.Security.Cryptography CipherMode and PaddingMode numbers,
		// cast when passed to the engine.
		int cipherModeValue = MapCipherMode(cipherMode);
		if (cipherModeValue < 0) throw new EngineException(101, "Invalid CipherMode.");
		int paddingValue = MapPaddingMode(this.paddingMode);
		if (paddingValue < 0) throw new EngineException(101, "Invalid PaddingMode.");
		// Modes 5 and 7 map to the same OFB and CFB values as 2 and 3 but with an 8-bit feedback
		// size instead of the full block size.
		if (cipherMode == 5 || cipherMode == 7) {
			parameters.I("FeedbackSize=%d,", 8);
		} else if (cipherMode == 2 || cipherMode == 3) {
			parameters.I("FeedbackSize=%d,", GetBlockSize());
		}
		// An explicit key size equal to the default needs no check; any other value must be
		// accepted by CipherEngine2.VX for the algorithm.
		if (keySize > 0 && keySize != GetDefaultKeySize()) {
			if (!CipherEngine2.VX(algorithmName, keySize)) throw new EngineException(108, "Key size is not valid for this algorithm.");
		}
		// only set block size when it is explicitly set.
		if (blockSize > 0) {
			// BlockSize goes into the options only when it differs from the default. The IV
			// buffers take the size derived from it in either case, for example 16 bytes for a
			// 128-bit block.
			if (blockSize != GetDefaultBlockSize()) {
				if (!CipherEngine2.Vs(algorithmName, GetBlockSize())) throw new EngineException(107, "Block size is not valid for this algorithm.");
				parameters.I("BlockSize=%d,", GetBlockSize());
			}
			int ivSize = GetIvSizeBytes(blockSize);
			suppliedIv.Y(ivSize);
			iv.Y(ivSize);
		}
		// The platform AES path is checked up front so that unsupported modes and a GCM tag length
		// of 0 fail clearly instead of inside the engine.
		if (algorithm == 0 && usePlatformAes) {
			if (isGcm && authTagLength == 0) {
				throw new EngineException(105, "The platform AES implementation is not supported if AuthTagLength is set to 0.");
			}
			if (!CipherEngine2.s(algorithmName, this.GetKeySize()/8, suppliedIv.c() > 0 ? suppliedIv.c() : GetIvSizeBytes(GetBlockSize()), (CipherMode)cipherModeValue, (PaddingMode)paddingValue, parameters.c())) throw new EngineException(105, "The platform AES implementation is not supported with this cipher mode.");
		}
		// A tag length of 0 on GCM makes the engine skip tag verification.
		if (isGcm && authTagLength == 0) {
			parameters.S("AESGCMSkipVerifyAuthTag=true,");
		}
		try {
			// Sizes in bytes, for example 32 and 16 for a 256-bit AES key with 128-bit blocks;
			// when a password is set, these decide how much key and IV material is derived.
			int keyBytes = this.GetKeySize()/8;
			int ivBytes = GetIvSizeBytes(GetBlockSize());
			// A password overrides any key and IV set directly, since the derived values replace
			// both.
			if (keyPassword.l() > 0)
			{
				byte[] derivedKey = new byte[keyBytes];
				byte[] derivedIv = new byte[ivBytes];
				ValidateKeyPasswordAlgorithm();
				ByteBuffer hashName = new ByteBuffer();
				hashName.l(keyPasswordAlgorithm.c());
				hashName.b("-", "");
				hashName.b("_", "");
				hashName.v();
				int iterations = 0;
				// With no explicit count, names containing "HMAC" get 10000 iterations and other
				// hash names get 10.
				if (keyPasswordIterations == -1)
				{
					iterations = 10;
					if (hashName.Af("HMAC") >= 0)
					{
						iterations = 10000;
					}
				}
				else
				{
					iterations = keyPasswordIterations;
				}
				ByteBuffer2 salt = new ByteBuffer2();
				// The salt is used only when keyPasswordSalt passes the check on its first two
				// characters; otherwise derivation runs with an empty salt or no salt.
				if (this.keyPasswordSalt.l() >= 2 && Base64Codec.f(this.keyPasswordSalt.AP(0)) && Base64Codec.f(this.keyPasswordSalt.AP(1)))
				{
					salt.l(ByteArrayHelper.f(8, this.keyPasswordSalt.f()));
				}
				// HMAC names derive through CipherEngine2.Q, which is asked for keyBytes + ivBytes
				// bytes at once, 48 in the AES example. Other hash names use Pbkdf1KeyDeriver,
				// which is refused when jhu is set.
				if (hashName.Af("HMAC") >= 0)
				{
					byte[] derived = CipherEngine2.Q(hashName.c(), keyPassword.f(), salt.Y(), iterations, keyBytes + ivBytes);
					ArrayHelper.H(derived, 0, derivedKey, 0, derivedKey.Length);
					ArrayHelper.H(derived, derivedKey.Length, derivedIv, 0, derivedIv.Length);
				}
				else
				{
					if (jhu)
					{
						throw new EngineException(9999, "PBKDF1 is not supported in FIPS approved mode");
					}
					Pbkdf1KeyDeriver deriver = new Pbkdf1KeyDeriver();
					if (salt.c() > 0)
					{
						deriver.d(salt.Y());
					}
					deriver.S(hashName.c());
					deriver.k(keyPassword.c());
					deriver.Y(iterations, derivedKey, derivedIv);
				}
				suppliedIv.T(derivedIv, ivBytes);
				this.key.T(derivedKey, keyBytes);
			}
			// Refuses GCM encryption when both the IV and the key equal those of the previous GCM
			// encryption by this object, because lastGcmKey is recorded only on that path.
			if (isGcm && encrypt && iv.b(suppliedIv.Y(), suppliedIv.c()) && lastGcmKey.b(this.key.Y(), this.key.c())) {
				throw new EngineException(129, "Cannot reuse IV for AES GCM encryption.");
			}
			// The key size is checked again after derivation because a directly set key may have
			// any length; 16 bytes is tested as 128 bits.
			if (this.key.c() <= 0) {
				throw new EngineException(102, "No Key specified.");
			}
			if (!CipherEngine2.VX(algorithmName, this.key.c() * 8)) {
				throw new EngineException(108, "Specified key is not a valid size for this algorithm.");
			}
			// suppliedIv is copied into iv, and iv is what the engine receives from here on.
			iv.T(suppliedIv);
			// RC4, ECB (mode 1) and XTS (mode 9) may run without an IV. Any other encryption
			// without one gets a fresh IV of ivBytes from CipherEngine2.dQ, while decryption
			// without one throws 103.
			if (algorithm != 6) {
				if (this.GetCipherMode() != 1 && this.GetCipherMode() != 9) {
					if (iv.c() <= 0) {
						if (!encrypt) {
							throw new EngineException(103, "IV must be specified.");
						}
						iv.m(CipherEngine2.dQ(ivBytes));
					}
				}
			}
			if (iv.c() > 0) {
				// The ChaCha20-Poly1305 nonce length comes from IVLength, and only 8 or 12 is
				// accepted.
				if (isAead && algorithm == 11 && ivBytes != 8 && ivBytes != 12) {
					throw new EngineException(123, "Specified IV is not a valid size for this algorithm.");
				}
				// OFB (mode 2) and GCM are exempt; for other modes, a 16-byte IV is tested as a
				// 128-bit block size.
				if (cipherMode != 2 && !isGcm && !CipherEngine2.Vs(algorithmName, iv.c() * 8)) {
					throw new EngineException(123, "Specified initialization vector (IV) does not match the block size for this algorithm.");
				}
			}
			if (isAead)
			{
				// Text AAD is checked and decoded into additionalAuthData here, so text set later
				// wins over bytes set earlier.
				if (additionalAuthDataHex.l() > 0)
				{
					if (!Base64Codec.k(additionalAuthDataHex.c())) {
						throw new EngineException(127, "AdditionalAuthData must be hex encoded.");
					}
					additionalAuthData.G();
					Base64Codec.c(additionalAuthDataHex.c(), additionalAuthData);
				}
				// Tag lengths are in bits. For GCM, 96 to 128 in steps of 8 or 0 are accepted, so
				// 104 passes and 100 fails; ChaCha20-Poly1305 requires exactly 128.
				if (authTagLength >= 0) {
					if (isGcm) {
						if ((authTagLength < 96 || authTagLength > 128 || authTagLength % 8 != 0) && authTagLength != 0) {
							throw new EngineException(125, "Tag length is not valid.");
						}
					} else if (algorithm == 11) {
						if (authTagLength != 128) {
							throw new EngineException(125, "Tag length is not valid.");
						}
					}
				}
				// lastGcmKey is recorded only for GCM encryption, and it feeds the reuse check on
				// the next call.
				if (encrypt)
				{
					if (isGcm) {
						lastGcmKey.l(this.key.Y());
					}
					engine.M(algorithmName, this.key.Y(), iv.Y(), false, (CipherMode)cipherModeValue, (PaddingMode)paddingValue, parameters.c());
					engine.G(iv.Y(), authTagLength / 8, additionalAuthData.f());
				}
				else
				{
					engine.M(algorithmName, this.key.Y(), iv.Y(), true, (CipherMode)cipherModeValue, (PaddingMode)paddingValue, parameters.c());
					engine.G(iv.Y(), authTagLength / 8, additionalAuthData.f());
				}
			}
			if (!isAead)
			{
				// XTS tweak and data-unit options are added only on the non-AEAD path, after the
				// AEAD branch has returned its engine setup.
				if (IsAesXts()) {
					parameters.I("AESXTSInitialTweak=%lld,", xtsInitialTweak);
					parameters.I("AESXTSDataUnitLength=%d,", xtsDataUnitLength);
				}
				if (encrypt)
				{
					engine.M(algorithmName, this.key.Y(), iv.Y(), false, (CipherMode)cipherModeValue, (PaddingMode)paddingValue, parameters.c());
				}
				else
				{
					engine.M(algorithmName, this.key.Y(), iv.Y(), true, (CipherMode)cipherModeValue, (PaddingMode)paddingValue, parameters.c());
				}
			}
		} catch (CryptographicException ex) {
			throw new EngineException(ex);
		}
	}

	/// <summary>
	/// Returns the output produced by this call only. Input is added to pendingBuffer, and all but
	/// a held-back tail is processed; the tail is flushed when last is true. processingState is 0
	/// when not started, 1 while reading an IV prefix for decryption, 2 during encryption and 3
	/// during decryption.
	/// </summary>
	private byte[] ProcessData(bool encrypt, byte[] data, int offset, int length, bool last)
	{
		int blockBytes;
		int ivBytes;
		int position = 0;
		int count = 0;
		int tagBytes = authTagLength/8;
		bool streamCipher = IsStreamCipher();
		bool isAead = GetAeadAlgorithmName().Length > 0;
		resultBuffer.b();
		// Switching between encrypting and decrypting mid-operation drops back to state 0, so the
		// engine is reinitialized for the new direction.
		if ((processingState == 2 || processingState == 3) && processingState != (encrypt ? 2 : 3)) {
			processingState = 0;
		}
		if (!encrypt && processingState == 1) {
			processingState = 0;
		}
		blockBytes = GetBlockSize()/8;
		// XTS holds back whole data units instead of cipher blocks, 512 bytes by default.
		if (GetCipherMode() == 9) {
			blockBytes = xtsDataUnitLength;
		}
		ivBytes = GetIvSizeBytes(GetBlockSize());
		if (processingState == 0 || processingState == 1) {
			// With IncludeIV on decryption, the leading bytes of the input are moved into
			// suppliedIv until ivBytes are collected. If the data runs out first, the call returns
			// jhr without initializing the cipher.
			if (includeIv && !encrypt) {
				if (processingState == 0) {
					suppliedIv.b();
					processingState = 1;
				}
				position = offset;
				while (suppliedIv.c() < ivBytes && position < length) {
					suppliedIv.k(data[position++]);
				}
				if (suppliedIv.c() < ivBytes) {
					return jhr;
				}
				// For example, with offset 0, length 30 and a 16-byte IV, position ends at 16,
				// leaving offset 16 and length 14 of ciphertext.
				length = length + offset - position;
				offset = position;
			}
			InitializeCipher(encrypt);
			pendingBuffer.b();
			// When encrypting with IncludeIV, the IV chosen during initialization is emitted ahead
			// of the first ciphertext.
			if (includeIv && encrypt) {
				resultBuffer.T(iv.Y(), iv.c());
			}
			processingState = encrypt ? 2 : 3;
		}
		pendingBuffer.H(data, offset, length);
		// At least one block, plus the tag when it is carried in the data, stays pending. With
		// 16-byte blocks, a 16-byte tag and 50 pending bytes, (34/16 - 1) * 16 = 16 bytes are
		// processed now.
		if (isAead && !encrypt && includeAuthTag) {
			count = ((pendingBuffer.c() - tagBytes)/blockBytes - 1) * blockBytes;
		} else if (streamCipher || (GetCipherMode() == 8 && GetPaddingMode() == 2)) {
			count = pendingBuffer.c();
		} else {
			// Keeps the last full block for the final call so padding can be added or removed
			// there; with 50 pending bytes and 16-byte blocks, 32 are processed and 18 stay
			// pending.
			count = (pendingBuffer.c()/blockBytes - 1) * blockBytes;
		}
		byte[] processed;
		if (count > 0) {
			try {
				if (isAead) {
					if (encrypt) {
						processed = engine.v(pendingBuffer.Y(), 0, count, false);
					} else {
						processed = engine.e(pendingBuffer.Y(), 0, count, false);
					}
				} else {
					if (encrypt) {
						processed = engine.p(pendingBuffer.Y(), 0, count, false);
					} else {
						processed = engine.I(pendingBuffer.Y(), 0, count, false);
					}
				}
			} catch (Exception ex) {
				throw new EngineException(105, EngineException.c(ex));
			}
			resultBuffer.n(processed, processed.Length);
			pendingBuffer.S(count);
		}
		if (last) {
			// When the tag is not part of the data, the stored authTag is appended to the pending
			// bytes so the final engine call sees ciphertext followed by tag. A missing tag is an
			// error unless the tag length is 0.
			if (isAead && !encrypt) {
				if (includeAuthTag) {
					if (pendingBuffer.c() < tagBytes) {
						throw new EngineException(128, "No AuthTag found.");
					}
				} else {
					if (authTag.l() > 0) {
						if (algorithm == 11 && IsTextEncoded()) {
							pendingBuffer.m(ByteArrayHelper.f(8, ByteArrayHelper.nL(authTag.c())));
						} else {
							pendingBuffer.m(authTag.f());
						}
					} else if (authTagLength > 0) {
						throw new EngineException(126, "AuthTag must be specified.");
					}
				}
			}
			count = pendingBuffer.c();
			try {
				if (isAead) {
					if (encrypt) {
						processed = engine.v(pendingBuffer.Y(), 0, count, true);
					} else {
						processed = engine.e(pendingBuffer.Y(), 0, count, true);
					}
				} else {
					if (encrypt) {
						processed = engine.p(pendingBuffer.Y(), 0, count, true);
					} else {
						processed = engine.I(pendingBuffer.Y(), 0, count, true);
					}
				}
			} catch (Exception ex) {
				// Engine code 2001 on the final step is reported as 128, invalid cipher text,
				// which is how a failed decryption or tag check reaches the caller.
				int code = EngineException.Y(ex);
				if (code == 2001) {
					throw new EngineException(128, "Invalid cipher text.");
				}
				throw new EngineException(code, EngineException.c(ex));
			}
			// The engine's final AEAD output ends with the tag. For example, 100 bytes with a
			// 16-byte tag gives authTag from bytes 84 to 99, and without IncludeAuthTag the output
			// is cut to 84 bytes.
			if (isAead & encrypt) {
				authTag.G();
				authTagHex.G();
				byte[] tag = new byte[tagBytes];
				ArrayHelper.H(processed, processed.Length - tagBytes, tag, 0, tagBytes);
				if (algorithm == 11 && IsTextEncoded()) {
					Base64Codec.U(tag, tagBytes, authTag);
				} else {
					authTag.e(tag);
				}
				if (!includeAuthTag) {
					byte[] trimmed = new byte[processed.Length - tagBytes];
					ArrayHelper.H(processed, 0, trimmed, 0, processed.Length - tagBytes);
					processed = trimmed;
				}
			}
			resultBuffer.m(processed);
			// After the final call, the next call starts from state 0 and runs InitializeCipher
			// again, which is where GCM IV reuse is caught.
			ResetProcessingState();
		}
		return resultBuffer.Y();
	}

	/// <summary>
	/// Drives ProcessData over the whole input in 262144-byte chunks and then once more with last
	/// set. When dataEncoding is not 0, encryption output and decryption input pass through
	/// Base64Codec.
	/// </summary>
	private void ProcessStreams(bool encrypt)
	{
		byte[] encoded;
		int read = 0;
		// With no streams or file names and non-empty inputData, the work stays in memory and
		// outputData is built directly; otherwise the stream path is taken.
		if (inputStream == null && inputFileName.l() == 0 && inputData.c() > 0 && outputStream == null && outputFileName.l() == 0) {
			int offset = 0;
			outputData.b();
			byte[] input = inputData.Y();
			do {
				// A 600000-byte input is processed as 262144, 262144 and 75712 bytes; the
				// following pass reads 0 and ends the loop.
				read = input.Length - offset > 262144 ? 262144 : input.Length - offset;
				if (read > 0) {
					if (IsEncoded()) {
						if (encrypt) {
							byte[] chunk = ProcessData(encrypt, input, offset, read, false);
							encoded = Base64Codec.v(dataEncoding, chunk, 0, chunk.Length);
							outputData.H(encoded, 0, encoded.Length);
						} else {
							encoded = Base64Codec.G(dataEncoding, input, offset, read);
							outputData.m(ProcessData(encrypt, encoded, 0, encoded.Length, false));
						}
					} else {
						outputData.m(ProcessData(encrypt, input, offset, read, false));
					}
					offset += read;
				}
				UpdateProgress(read);
			} while (read > 0);
			// If decryption never reached state 3 because there was no input, it fails with 112,
			// except for RC4.
			if (!encrypt && processingState != 3 && algorithm != 6) {
				throw new EngineException(112, "Input cannot be empty.");
			}
			// Final output is encoded only when encrypting; decrypted output is always raw.
			if (IsEncoded() & encrypt) {
				byte[] final = ProcessData(encrypt, jhr, 0, 0, true);
				outputData.m(Base64Codec.v(dataEncoding, final, 0, final.Length));
			} else {
				outputData.m(ProcessData(encrypt, jhr, 0, 0, true));
			}
		} else {
			byte[] buffer = new byte[262144];
			// OpenStreams must come before the read loop, and the finally block closes owned
			// streams even when processing throws.
			OpenStreams();
			try {
				do {
					read = inputStream.Cu(buffer);
					if (read > 0) {
						if (IsEncoded()) {
							if (encrypt) {
								byte[] chunk = ProcessData(encrypt, buffer, 0, read, false);
								encoded = Base64Codec.v(dataEncoding, chunk, 0, chunk.Length);
								outputStream.Bz(encoded, 0, encoded.Length);
							} else {
								encoded = Base64Codec.G(dataEncoding, buffer, 0, read);
								outputStream.sy(ProcessData(encrypt, encoded, 0, encoded.Length, false));
							}
						} else {
							outputStream.sy(ProcessData(encrypt, buffer, 0, read, false));
						}
					}
					UpdateProgress(read);
				} while (read > 0);
				if (!encrypt && processingState != 3 && algorithm != 6) {
					throw new EngineException(112, "Input cannot be empty.");
				}
				buffer = ProcessData(encrypt, jhr, 0, 0, true);
				if (IsEncoded() & encrypt) {
					encoded = Base64Codec.v(dataEncoding, buffer, 0, buffer.Length);
				} else {
					encoded = buffer;
				}
				outputStream.Bz(encoded, 0, encoded.Length);
			} catch (IOException ex) {
				throw new EngineException(104, "An I/O exception has occurred: " + EngineException.c(ex));
			} finally {
				// Closing here also moves in-memory output into outputData for GetOutput.
				CloseStreams();
			}
		}
	}

	private void ResetProcessingState()
	{
		// State 0 makes the next ProcessData call reinitialize the cipher.
		processingState = 0;
	}

	/// <summary>
	/// Maps 0 to 4 onto PaddingMode PKCS7, Zeros, None, ANSIX923 and ISO10126; any other value
	/// gives -1. The reset here runs inside InitializeCipher, before ProcessData sets state 2 or 3.
	/// </summary>
	private int MapPaddingMode(int mode)
	{
		ResetProcessingState();
		int result = -1;
		if (mode == 0) {
			result = 2;
		} else if (mode == 1) {
			result = 3;
		} else if (mode == 2) {
			result = 1;
		} else if (mode == 3) {
			result = 4;
		} else if (mode == 4) {
			result = 5;
		}
		return result;
	}

	/// <summary>
	/// Maps 0 to CBC, 1 to ECB, 2 and 5 to OFB, 3 and 7 to CFB and 4 to CTS. Mode 6, used for GCM,
	/// gives 0, and modes 8 and 9 give 6 and 7; these three fall outside the named CipherMode
	/// members and reach the engine as cast values.
	/// </summary>
	private int MapCipherMode(int mode)
	{
		ResetProcessingState();
		int result = 0;
		switch (mode) {
			case 0:
				result = 1;
				break;
			case 1:
				result = 2;
				break;
			case 2:
			case 5:
				result = 3;
				break;
			case 3:
			case 7:
				result = 4;
				break;
			case 4:
				result = 5;
				break;
			case 6:
				break;
			case 8:
				result = 6;
				break;
			case 9:
				result = 7;
				break;
			default:
				throw new EngineException(101, "Invalid CipherMode.");
		}
		return result;
	}

	private void ValidateKeyPasswordAlgorithm()
	{
		ByteBuffer name = new ByteBuffer();
		name.l(keyPasswordAlgorithm.c());
		name.AS();
		// Accepts HMAC forms naming ripemd160, sha1, md5, sha224, sha256, sha384 or sha512, and
		// plain sha1, md5 or md2; anything else throws 101.
		if (name.Af("hmac") == 0 && (name.Af("ripemd160") >= 0 || name.Af("sha1") >= 0 || name.Af("md5") >= 0 ||
			name.Af("sha224") >= 0 || name.Af("sha256") >= 0 || name.Af("sha384") >= 0 || name.Af("sha512") >= 0)) {
		} else if (name.AA("sha1") || name.AA("md5") || name.AA("md2")) {
		} else {
			throw new EngineException(101, "Invalid KeyPasswordAlgorithm.");
		}
	}

	/// <summary>
	/// Takes a block size in bits. GCM always uses 12 bytes, ChaCha20 uses IVLength, and Salsa20
	/// uses 8 or 24 for salsaAlgorithm 0 or 1; every other case is bits / 8, so 128 gives 16.
	/// </summary>
	internal int GetIvSizeBytes(int bits)
	{
		if (IsAesGcm()) {
			return 12;
		} else if (algorithm == 11) {
			return ivLength;
		} else if (algorithm == 12) {
			if (this.salsaAlgorithm == 0) return 8;
			else if (this.salsaAlgorithm == 1) return 24;
		}
		return bits/8;
	}

	private bool IsAesGcm()
	{
		return cipherMode == 6 && algorithm == 0;
	}

	private bool IsAesXts()
	{
		return cipherMode == 9 && algorithm == 0;
	}

	/// <summary>
	/// Only AES with mode 6 and ChaCha20 with the AEAD flag count as AEAD; an empty name means the
	/// plain cipher path.
	/// </summary>
	private string GetAeadAlgorithmName()
	{
		if (IsAesGcm()) {
			return "aes-gcm";
		} else if (algorithm == 11 && chaChaAead) {
			return "chacha20-poly1305";
		} else
			return "";
	}

	private bool IsEncoded()
	{
		return dataEncoding != 0;
	}

	/// <summary>
	/// RC4, ChaCha20 and Salsa20 process every pending byte at once and do not take the BlockSize
	/// setting.
	/// </summary>
	private bool IsStreamCipher()
	{
		return algorithm == 6 || algorithm == 11 || algorithm == 12;
	}

	private int GetDefaultBlockSize()
	{
		return CipherEngine2.dp(algorithmName);
	}

	/// <summary>
	/// Does nothing unless jhu is set. In that case, algorithms other than AES go to Base64Codec.Y,
	/// except 3DES when CipherEngine2.Vl() allows it; CTS mode is refused; and only SHA1 and
	/// HMAC-SHA1/256/384/512 may derive keys from a password.
	/// </summary>
	internal void ValidateFipsSettings()
	{
		if (!jhu)
		{
			return;
		}
		if (algorithm != 0 && (algorithm != 8 || !CipherEngine2.Vl()))
		{
			Base64Codec.Y(algorithmName);
		}
		if (cipherMode == 4)
		{
			throw new EngineException(501, "CTS mode is not supported in FIPS compliant mode.");
		}
		if (keyPassword.l() > 0) {
			if (!keyPasswordAlgorithm.AK("HMAC-SHA1") && !keyPasswordAlgorithm.AK("HMAC-SHA256") && !keyPasswordAlgorithm.AK("HMAC-SHA384") && !keyPasswordAlgorithm.AK("HMAC-SHA512") && !keyPasswordAlgorithm.AK("SHA1")) {
				ByteBuffer message = new ByteBuffer();
				message.I("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", keyPasswordAlgorithm.c());
				message.S("SHA1, ");
				message.S("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
				throw new EngineException(501, message.c());
			}
		}
	}

	/// <summary>
	/// A zero count, sent when a read loop ends, is ignored. Percent is processedBytes * 100 /
	/// totalBytes, capped at 100, so 300 of 1000 gives 30; an unknown total gives -1.
	/// </summary>
	public virtual void UpdateProgress(long count)
	{
		if (count <= 0L) {
			return;
		}
		processedBytes += count;
		int percent = -1;
		if (totalBytes > 0L) {
			percent = (int) (processedBytes*100L/totalBytes);
			if (percent > 100) {
				percent = 100;
			}
		}
		RaiseProgress(processedBytes, percent);
	}

	public override void FireError(int code, string description)
	{
		if (events != null) {
			events.FireError(code, description);
		}
	}

	public virtual void RaiseProgress(long bytes, int percent)
	{
		if (events != null) {
			events.FireProgress(bytes, percent);
		}
	}

	private int algorithm;
	protected internal CipherEngine2 engine;
	protected internal ByteBuffer2 suppliedIv = new ByteBuffer2();
	protected internal ByteBuffer2 iv = new ByteBuffer2();
	private string algorithmName = "";
	private ByteBuffer2 key = new ByteBuffer2();
	private ByteBuffer2 inputData = new ByteBuffer2();
	private ByteBuffer2 outputData = new ByteBuffer2();
	private ByteBuffer inputFileName = new ByteBuffer();
	private ByteBuffer outputFileName = new ByteBuffer();
	private ByteBuffer keyPassword = new ByteBuffer();
	private int paddingMode;
	private int cipherMode;
	private StreamAdapter inputStream = null;
	private StreamAdapter outputStream = null;
	private ByteBuffer2 resultBuffer = new ByteBuffer2();
	/// <summary>
	/// Values 0 to 3 as described at ProcessData; the setters for key, IV, input and file names
	/// reset it to 0.
	/// </summary>
	private int processingState;
	/// <summary>
	/// Input received but not yet given to the engine, carried between ProcessData calls until last
	/// is set.
	/// </summary>
	private ByteBuffer2 pendingBuffer = new ByteBuffer2();
	private int teaVariant = 0;
	private long totalBytes;
	private long processedBytes;
	private bool overwriteOutput;
	private ByteBuffer additionalAuthData = new ByteBuffer();
	private long initialCounter;
	private ByteBuffer authTag = new ByteBuffer();
	private ByteBuffer additionalAuthDataHex = new ByteBuffer();
	private ByteBuffer authTagHex = new ByteBuffer();
	/// <summary>
	/// Key of the most recent GCM encryption, compared with the current key to refuse a repeated
	/// IV.
	/// </summary>
	private ByteBuffer2 lastGcmKey = new ByteBuffer2();
	private int teaRounds;
	private int xteaAlgorithm;
	/// <summary>
	/// In bits, 128 after reset; ProcessData divides by 8 for the tag's byte count.
	/// </summary>
	private int authTagLength;
	private bool chaChaAead;
	private IKeyEvents events = null;
	private int salsaAlgorithm;
	private int salsaRounds;
	/// <summary>
	/// True when CloseStreams must close and release the stream: always for streams opened here,
	/// and for caller streams only when the matching close option is on.
	/// </summary>
	private bool ownsInputStream = false;
	private bool ownsOutputStream = false;
	private bool closeInputStream;
	private bool closeOutputStream;
	private int blockSize;
	private int keySize;
	private int xtsDataUnitLength;
	private long xtsInitialTweak;
	private bool includeIv;
	private bool includeAuthTag;
	/// <summary>
	/// -1 selects the default iteration count in InitializeCipher.
	/// </summary>
	private int keyPasswordIterations;
	/// <summary>
	/// 0 means raw output, 2 is the text encoding toggled by SetTextEncoded, and any non-zero value
	/// makes ProcessStreams encode or decode.
	/// </summary>
	private int dataEncoding;
	private bool usePlatformAes;
	private int ivLength;
	private ByteBuffer keyPasswordAlgorithm = new ByteBuffer();
	private ByteBuffer keyPasswordSalt = new ByteBuffer();
}

}
