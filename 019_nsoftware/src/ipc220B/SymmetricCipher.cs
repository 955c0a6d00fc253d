/*
 * Encrypts or decrypts a byte array, a file or a caller-supplied stream with a .NET
 * SymmetricAlgorithm. It is configured by algorithm, cipher mode, padding, a password-derived key,
 * IV handling and the authenticated (AEAD) modes. Encrypt and Decrypt run ProcessFile, which opens
 * input and output in OpenFiles, feeds 256 KiB chunks through Transform, makes one final empty
 * Transform call, and closes everything in CloseFiles from a finally block. Transform is a small
 * state machine kept in mTransformStep: its first call builds mCryptoTransform through
 * InitializeDataTransform, and later calls reuse it until ClearInputs resets the step. Named
 * settings are read or written through wX.
 */
namespace ipc220B {
using System;
using System.Security.Cryptography;

internal class SymmetricCipher: jAQ {
  /// <summary>
  /// Numeric algorithm codes switched on by InitializeSymmetricAlgorithm; IsStreamCipher treats
  /// ARC4, CHACHA20 and SALSA20 as stream ciphers, which are processed without holding back a
  /// block.
  /// </summary>
  private const int ALG_AES = 0;
  private const int ALG_BLOWFISH = 1;
  private const int ALG_CAST5 = 2;
  private const int ALG_DES = 3;
  private const int ALG_IDEA = 4;
  private const int ALG_RC2 = 5;
  private const int ALG_ARC4 = 6;
  private const int ALG_TEA = 7;
  private const int ALG_TRIPLEDES = 8;
  private const int ALG_TWOFISH = 9;
  private const int ALG_RIJNDAEL = 10;
  private const int ALG_CHACHA20 = 11;
  private const int ALG_SALSA20 = 12;

  /// <summary>
  /// Cipher mode codes. ApplyCipherMode maps OFB8 and CFB8 to the same CipherMode as OFB and CFB,
  /// and ApplyFeedbackSize then sets an 8-bit feedback size for them; GCM is handled by swapping
  /// the algorithm instance instead.
  /// </summary>
  private const int MODE_CBC = 0;
  private const int MODE_ECB = 1;
  private const int MODE_OFB = 2;
  private const int MODE_CFB = 3;
  private const int MODE_CTS = 4;
  private const int MODE_OFB8 = 5;
  private const int MODE_GCM = 6;
  private const int MODE_CFB8 = 7;
  private const int MODE_CTR = 8;
  private const int MODE_XTS = 9;

  /// <summary>
  /// Padding codes translated to System.Security.Cryptography.PaddingMode in ApplyPaddingMode.
  /// </summary>
  private const int PAD_PKCS7 = 0;
  private const int PAD_ZEROS = 1;
  private const int PAD_NONE = 2;
  private const int PAD_ANSIX923 = 3;
  private const int PAD_ISO10126 = 4;

  /// <summary>
  /// TEA variant codes used by SetTeaAlgorithm to pick the instance that replaces
  /// mSymmetricAlgorithm.
  /// </summary>
  private const int TEA_XXTEA = 0;
  private const int TEA_XTEA = 1;
  private const int TEA_TEA = 2;

  /// <summary>
  /// States of mTransformStep: READY builds a new transform on the next Transform call, READING_IV
  /// collects a leading IV during decryption, and the last two mark an operation in progress in one
  /// direction.
  /// </summary>
  private const int STEP_READY = 0;
  private const int STEP_READING_IV = 1;
  private const int STEP_ENCRYPTING = 2;
  private const int STEP_DECRYPTING = 3;

  /// <summary>
  /// Results of GetAEADMode; anything other than AEAD_NONE routes setup and tag handling through
  /// the AEAD paths.
  /// </summary>
  private const int AEAD_GCM = 0;
  private const int AEAD_CHACHA20_POLY1305 = 1;
  private const int AEAD_NONE = 2;

  /// <summary>
  /// SetUseHex switches only between these two values, but wX stores any integer here, and
  /// ProcessFile passes that integer on to Qvj.N and Qvj.a.
  /// </summary>
  private const int ENCODING_NONE = 0;
  private const int ENCODING_HEX = 2;

  private int mAlgorithm;
  protected internal SymmetricAlgorithm mSymmetricAlgorithm;
  private int mPaddingMode;
  private int mCipherMode;
  private ICryptoTransform mCryptoTransform;
  /// <summary>
  /// Holds one of the STEP_ values; setters that call ClearInputs put it back to STEP_READY so that
  /// the next Transform re-initializes.
  /// </summary>
  private int mTransformStep;
  /// <summary>
  /// Progress counters: mBytesTotal is -1 when the input length could not be read, which turns off
  /// percentage reporting.
  /// </summary>
  private long mBytesTotal;
  private long mBytesWritten;
  private bool mOverwrite;
  private long mInitialCounter;
  private int mTeaRounds;
  private int mXTEAAlgorithm;
  private int mAuthTagLength;
  private bool mChaChaAEAD;
  private int mSalsa20Algorithm;
  private int mSalsaRounds;
  private int mXTSDataUnitLength;
  private long mXTSInitialTweak;
  private bool mCloseInputStreamAfterProcessing;
  private bool mCloseOutputStreamAfterProcessing;
  private int mBlockSize;
  private int mKeySize;
  private bool mIncludeIV;
  private bool mIncludeAuthTag;
  /// <summary>
  /// -1 means that InitializeDataTransform chooses the iteration count itself.
  /// </summary>
  private int mKeyPasswordIterations;
  private bool mUsePlatformAES;
  private int mIVLength;
  private int mEncryptedDataEncoding;
  /// <summary>
  /// mIV is the IV the caller set or that a password derived; mIVInUse is the IV actually applied,
  /// and it survives so that GetIV can return a generated IV.
  /// </summary>
  protected internal jEW mIV = new jEW();
  protected internal jEW mIVInUse = new jEW();
  private jEW mKey = new jEW();
  private jEW mInputData = new jEW();
  private jEW mOutputData = new jEW();
  private jEW mInputFile = new jEW();
  private jEW mOutputFile = new jEW();
  private jEW mKeyPassword = new jEW();
  private QEE mInputStream = null;
  private QEE mOutputStream = null;
  private jEY mOutputBuffer = new jEY();
  private jEY mInputBuffer = new jEY();
  private int mTeaAlgorithm = 0;
  private jEW mAdditionalAuthData = new jEW();
  private jEW mAuthTag = new jEW();
  private jEW mAdditionalAuthDataStr = new jEW();
  private jEW mAuthTagStr = new jEW();
  /// <summary>
  /// Key of the last GCM encryption; together with mIVInUse it lets InitializeDataTransform reject
  /// a repeated key and IV pair.
  /// </summary>
  private jEW mLastGCMKey = new jEW();
  private Qvz mProcessor = null;
  /// <summary>
  /// Whether CloseFiles closes each stream; OpenFiles sets these flags for every run.
  /// </summary>
  private bool mClosingInputStream = false;
  private bool mClosingOutputStream = false;
  private jEW mKeyPasswordAlgorithm = new jEW();
  private jEW mKeyPasswordSalt = new jEW();

  /// <summary>
  /// Defaults set before InitializeSymmetricAlgorithm; mIVLength of 12 is the ChaCha20 IV size used
  /// by GetRequiredIVBytes. ClearAll runs after the instance exists, and CloseFiles closes nothing
  /// yet because both closing flags start false.
  /// </summary>
  public SymmetricCipher(object processor, object config, int algorithm) : base(config) {

    mProcessor = (processor as Qvz);
    mAlgorithm = algorithm;
    mIncludeIV = false;
    mIncludeAuthTag = false;
    mUsePlatformAES = false;
    mChaChaAEAD = false;
    mCloseInputStreamAfterProcessing = true;
    mCloseOutputStreamAfterProcessing = true;
    mBlockSize = 0;
    mKeySize = 0;
    mIVLength = 12;
    mSalsaRounds = 20;
    mXTSDataUnitLength = 512;
    mXTSInitialTweak = 0;

    SetKeyPasswordAlgorithm("MD5");

    InitializeSymmetricAlgorithm();

    ClearAll();
    SetPaddingMode(0);
  }

  /// <summary>
  /// Prefers the explicitly set or password-derived IV; otherwise it returns the IV applied by the
  /// last operation, such as one generated during encryption.
  /// </summary>
  public byte[] GetIV() {
    if (mIV.N() > 0) return mIV.H();
    return mIVInUse.H();
  }
  /// <summary>
  /// ClearInputs forces the next Transform to rebuild the transform with the new IV; SetKey,
  /// SetInputBytes and the file setters follow the same rule.
  /// </summary>
  public void SetIV(byte[] value) {
    ClearInputs();
    mIV.p(value);
  }

  public byte[] GetKey() { return mKey.H(); }
  public void SetKey(byte[] value) {
    ClearInputs();
    mKey.p(value);
  }

  public int GetCipherMode() { return mCipherMode; }
  public void SetCipherMode(int value) { mCipherMode = value; }

  public int GetPaddingMode() { return mPaddingMode; }
  public void SetPaddingMode(int value) { mPaddingMode = value; }

  /// <summary>
  /// A stored size of 0 means the algorithm's own default block size, in bits.
  /// </summary>
  public int GetBlockSize() {
    return (mBlockSize == 0) ? GetDefaultBlockSize() : mBlockSize;
  }
  public void SetBlockSize(int value) { mBlockSize = value; }

  /// <summary>
  /// Writes straight to the current algorithm instance, so a later swap of mSymmetricAlgorithm
  /// drops it; InitializeDataTransform reapplies it through ApplyBlockSize and ApplyFeedbackSize.
  /// </summary>
  public void SetFeedbackSize(int value) {
    mSymmetricAlgorithm.FeedbackSize = value;
  }

  /// <summary>
  /// A stored size of 0 means the size reported by the current algorithm instance.
  /// </summary>
  public int GetKeySize() {
    return (mKeySize == 0) ? GetSymmetricAlgorithmKeySize() : mKeySize;
  }
  public void SetKeySize(int value) { mKeySize = value; }

  public int GetSymmetricAlgorithmKeySize() {
    try {
      return jvY.e(mSymmetricAlgorithm);
    } catch (CryptographicException) {
      throw new jAv(108, "Key size is not valid for this algorithm.");
    }
  }

  /// <summary>
  /// Invalid sizes surface as error 108 rather than as a CryptographicException.
  /// </summary>
  public void SetSymmetricAlgorithmKeySize(int value) {
    try {
      mSymmetricAlgorithm.KeySize = value;
    } catch (CryptographicException) {
      throw new jAv(108, "Key size is not valid for this algorithm.");
    }
  }

  public byte[] GetInputBytes() { return mInputData.H(); }
  public void SetInputBytes(byte[] value) {
    ClearInputs();
    mInputData.p(value);
  }

  public byte[] GetOutputBytes() { return mOutputData.H(); }

  public string GetInputFile() { return mInputFile.Q(); }
  public void SetInputFile(string value) {
    ClearInputs();
    mInputFile.W(value);
  }

  public string GetOutputFile() { return mOutputFile.Q(); }
  public void SetOutputFile(string value) {
    ClearInputs();
    mOutputFile.W(value);
  }

  public void SetAlgorithm(int value) { mAlgorithm = value; }
  public int GetAlgorithm() { return mAlgorithm; }

  public bool GetUseHex() { return mEncryptedDataEncoding == ENCODING_HEX; }
  /// <summary>
  /// Passing false clears the encoding only when it is hex, so another encoding set through wX
  /// survives.
  /// </summary>
  public void SetUseHex(bool value) {
    if (value) {
      mEncryptedDataEncoding = ENCODING_HEX;
    } else {
      if (GetUseHex()) mEncryptedDataEncoding = ENCODING_NONE;
    }
  }

  public bool GetOverwrite() { return mOverwrite; }
  public void SetOverwrite(bool value) { mOverwrite = value; }

  public bool GetIncludeIV() { return mIncludeIV; }
  public void SetIncludeIV(bool value) { mIncludeIV = value; }

  public bool GetIncludeAuthTag() { return mIncludeAuthTag; }
  public void SetIncludeAuthTag(bool value) { mIncludeAuthTag = value; }

  public void SetAuthTagLength(int value) { mAuthTagLength = value; }

  public void SetKeyPassword(string value) {
    mKeyPassword.W(value);
  }
  public string GetKeyPassword() { return mKeyPassword.Q(); }

  /// <summary>
  /// Replaces mSymmetricAlgorithm at once, even when mAlgorithm is not TEA; a value outside 0 to 2
  /// is stored but leaves the instance unchanged.
  /// </summary>
  public void SetTeaAlgorithm(int value) {
    mTeaAlgorithm = value;
    try {
      if (mTeaAlgorithm == TEA_XXTEA)
        mSymmetricAlgorithm = jvY.M("xxtea");
      else if (mTeaAlgorithm == TEA_XTEA)
        mSymmetricAlgorithm = jvY.M("xtea");
      else if (mTeaAlgorithm == TEA_TEA)
        mSymmetricAlgorithm = jvY.M("tea");
    }
    catch (CryptographicException cre) {
      throw new jAv(101, cre.Message);
    }
  }

  public int GetTeaAlgorithm() { return mTeaAlgorithm; }

  /// <summary>
  /// Fails whenever jAQ.kvn is set, which the messages treat as FIPS-compliant mode. Rounds are
  /// passed on only for the TEA and XTEA instances; XXTEA keeps just the stored value.
  /// </summary>
  public void SetTeaRounds(int value) {
    if (jAQ.kvn) throw new jAv("TEA is not supported in FIPS compliant mode.");
    mTeaRounds = value;
    if (mTeaAlgorithm == TEA_TEA)
      ((jDY) mSymmetricAlgorithm).T(mTeaRounds);
    else if (mTeaAlgorithm == TEA_XTEA)
      ((jkk) mSymmetricAlgorithm).G(mTeaRounds);
  }

  public void SetSalsa20Algorithm(int value) { mSalsa20Algorithm = value; }
  public int GetSalsa20Algorithm() { return mSalsa20Algorithm; }
  public void SetSalsaRounds(int value) { mSalsaRounds = value; }

  // InitialCounter -- Int64
  public void SetInitialCounter(long value) { mInitialCounter = value; }
  public long GetInitialCounter() { return mInitialCounter; }

  // *** KeyPasswordAlgorithm ***
  public void SetKeyPasswordAlgorithm(string value) {
    mKeyPasswordAlgorithm.W(value);
  }

  public virtual void SetAuthTag(byte[] value) { mAuthTag.p(value); }
  public virtual byte[] GetAuthTag() { return mAuthTag.H(); }

  // *** AuthTag ***
  public void SetAuthTagString(string value) {
    mAuthTag.a();
    Qvj.M(value, mAuthTag);
  }

  /// <summary>
  /// Rebuilt from mAuthTag on every call, so it reflects the tag produced by the last encryption.
  /// </summary>
  public string GetAuthTagAsString() {
    mAuthTagStr.a();
    if (mAuthTag.N() > 0) {
      Qvj.p(mAuthTag.H(), mAuthTag.N(), mAuthTagStr);
    }
    return mAuthTagStr.Q();
  }

  // *** AdditionalAuthData ***
  public void SetAdditionalAuthDataString(string value) {
    mAdditionalAuthDataStr.W(value);
  }

  /// <summary>
  /// Derives and caches the string only when no string was set; a string set through wX is returned
  /// unchanged.
  /// </summary>
  public string GetAdditionalAuthDataAsString() {
    if (mAdditionalAuthDataStr.N() <= 0 && mAdditionalAuthData.N() > 0) {
      Qvj.p(mAdditionalAuthData.H(), mAdditionalAuthData.N(), mAdditionalAuthDataStr);
    }
    return mAdditionalAuthDataStr.Q();
  }

  public void SetAdditionalAuthData(byte[] value) {
    // Drops the cached string, because InitializeDataTransform gives a non-empty string priority
    // over these bytes.
    mAdditionalAuthDataStr.a();
    mAdditionalAuthData.p(value);
  }

  public byte[] GetAdditionalAuthData() {
    return mAdditionalAuthData.H();
  }

  public bool GetChaChaAEAD() { return mChaChaAEAD; }
  public void SetChaChaAEAD(bool value) {
    mChaChaAEAD = value;
  }

  public void Encrypt() {
    ProcessFile(true);
  }

  public void Decrypt() {
    ProcessFile(false);
  }

  /// <summary>
  /// Incremental use: call repeatedly with finalBlock false, then once with true to flush padding
  /// or the tag; data must not be null.
  /// </summary>
  public byte[] EncryptBlock(byte[] data, bool finalBlock) {
    return Transform(true, data, data.Length, finalBlock);
  }

  public byte[] DecryptBlock(byte[] data, bool finalBlock) {
    return Transform(false, data, data.Length, finalBlock);
  }

  /// <summary>
  /// Keeps the algorithm, block and key sizes, IncludeIV and IncludeAuthTag, the stream references
  /// and the close settings; see ClearAll.
  /// </summary>
  public virtual void Reset() {
    ClearAll();
  }

  /// <summary>
  /// A caller-supplied stream is closed after processing only when CloseInputStreamAfterProcessing
  /// is true, and it otherwise stays set for later runs.
  /// </summary>
  public void SetInputStream(QEE value) {
    mInputStream = value;
  }

  public void SetOutputStream(QEE value) {
    mOutputStream = value;
  }

  /// <summary>
  /// When setting.H() is true, a branch returns the current value as a string; otherwise it stores
  /// the parsed value and the method returns "". Unknown names fall through to the base class, as
  /// do BlockSize for stream ciphers and IncludeIV for ARC4.
  /// </summary>
  protected internal override string wX(jAT setting) {
    if (setting.B("CloseInputStreamAfterProcessing")) {
      if (setting.H()) return mCloseInputStreamAfterProcessing.ToString();
      mCloseInputStreamAfterProcessing = setting.Y();
    } else if (setting.B("CloseOutputStreamAfterProcessing")) {
      if (setting.H()) return mCloseOutputStreamAfterProcessing.ToString();
      mCloseOutputStreamAfterProcessing = setting.Y();
    } else if (setting.B("BlockSize") && !IsStreamCipher()) {
      if (setting.H()) return GetBlockSize().ToString();
      SetBlockSize(setting.e());
    } else if (setting.B("KeySize")) {
      if (setting.H()) return GetKeySize().ToString();
      SetKeySize(setting.e());
    } else if (setting.B("IncludeIV") && mAlgorithm != ALG_ARC4) {
      if (setting.H()) return GetIncludeIV().ToString();
      SetIncludeIV(setting.Y());
    } else if (setting.B("IncludeAuthTag")) {
      if (setting.H()) return GetIncludeAuthTag().ToString();
      SetIncludeAuthTag(setting.Y());
    } else if (setting.B("TeaRounds")) {
      if (setting.H()) return mTeaRounds.ToString();
      SetTeaRounds(setting.e());
    } else if (setting.B("XTEAAlgorithm")) {
      if (setting.H()) return mXTEAAlgorithm.ToString();
      mXTEAAlgorithm = setting.e();
    } else if (setting.B("KeyPasswordAlgorithm")) {
      if (setting.H()) return mKeyPasswordAlgorithm.Q() ?? "";
      SetKeyPasswordAlgorithm(setting.N());
    } else if (setting.B("UseFIPSCompliantAPI")) {
      // Only a changed value reaches the base class and re-creates mSymmetricAlgorithm; setting
      // the current value does nothing.
      if (setting.H()) return base.wX(setting);
      if (jAQ.kvn != setting.Y()) {
        base.wX(setting);
        InitializeSymmetricAlgorithm();
      }
    } else if (setting.B("CipherMode")) {
      if (setting.H()) return GetCipherMode().ToString();
      SetCipherMode(setting.e());
    } else if (setting.B("KeyPasswordSalt")) {
      if (setting.H()) return mKeyPasswordSalt.Q() ?? "";
      mKeyPasswordSalt.W(setting.N());
    } else if (setting.B("DigestPasswordIterations") || setting.B("KeyPasswordIterations")) {
      if (setting.H()) return mKeyPasswordIterations.ToString();
      mKeyPasswordIterations = setting.e();
    } else if (setting.B("AdditionalAuthData")) {
      if (setting.H()) return GetAdditionalAuthDataAsString();
      SetAdditionalAuthDataString(setting.N());
    } else if (setting.B("AuthTag")) {
      if (setting.H()) return GetAuthTagAsString();
      SetAuthTagString(setting.N());
    } else if (setting.B("AuthTagLength")) {
      if (setting.H()) return mAuthTagLength.ToString();
      mAuthTagLength = setting.e();
    } else if (setting.B("InitialCounter")) {
      if (setting.H()) return GetInitialCounter().ToString();
      SetInitialCounter(setting.s());
    } else if (setting.B("IVLength")) {
      if (setting.H()) return mIVLength.ToString();
      mIVLength = setting.e();
    } else if (setting.B("ChaChaAEAD")) {
      if (setting.H()) return mChaChaAEAD.ToString();
      mChaChaAEAD = setting.Y();
    } else if (setting.B("Salsa20Algorithm")) {
      if (setting.H()) return GetSalsa20Algorithm().ToString();
      SetSalsa20Algorithm(setting.e());
    } else if (setting.B("SalsaRounds")) {
      if (setting.H()) return mSalsaRounds.ToString();
      SetSalsaRounds(setting.e());
    } else if (setting.B("UsePlatformAES")) {
      if (setting.H()) return mUsePlatformAES.ToString();
      // Enabling is refused with error 702 when jAQ.I() is false; disabling is always accepted.
      if (!jAQ.I() && setting.Y()) {
        throw new jAv(702, "UsePlatformAES is not supported on this operating system.");
      }
      mUsePlatformAES = setting.Y();
    } else if (setting.B("XTSDataUnitLength")) {
      if (setting.H()) return mXTSDataUnitLength.ToString();
      mXTSDataUnitLength = setting.e();
    } else if (setting.B("XTSInitialTweak")) {
      if (setting.H()) return mXTSInitialTweak.ToString();
      mXTSInitialTweak = setting.s();
    } else if (setting.B("EncryptedDataEncoding")) {
      if (setting.H()) return mEncryptedDataEncoding.ToString();
      mEncryptedDataEncoding = setting.e();
    } else {
      return base.wX(setting);
    }
    return "";
  }

  /// <summary>
  /// Returns buffers and most options to their defaults and closes only the streams this object
  /// opened. Settings it leaves alone include mAlgorithm, mBlockSize, mKeySize, mIncludeIV,
  /// mIncludeAuthTag, mChaChaAEAD, mIVLength, mSalsaRounds, the XTS values and
  /// mKeyPasswordAlgorithm.
  /// </summary>
  protected internal virtual void ClearAll() {
    ClearInputs();
    mInputData.a();
    mOutputData.a();
    mInputFile.a();
    mOutputFile.a();
    mOutputBuffer.a();
    mInputBuffer.a();
    mKey.a();
    mIV.a();
    mIVInUse.a();
    mLastGCMKey.a();
    mKeyPassword.a();
    mKeyPasswordSalt.a();
    mAdditionalAuthData.a();
    mAuthTag.a();
    mAdditionalAuthDataStr.a();
    mAuthTagStr.a();
    CloseFiles();

    mBytesTotal = 0;
    mBytesWritten = 0;
    // Measured in bits; Transform divides by 8, so 128 gives a 16-byte tag.
    mAuthTagLength = 128;
    mOverwrite = false;
    mEncryptedDataEncoding = ENCODING_NONE;
    mPaddingMode = 0;
    mCipherMode = 0;
    mInitialCounter = 0;
    mXTEAAlgorithm = 0;
    mTeaRounds = 64;
    // Resets the variant code without rebuilding mSymmetricAlgorithm, so a TEA instance already
    // created remains in place.
    mTeaAlgorithm = 0;
    mKeyPasswordIterations = -1;
    // Variant 1 makes GetRequiredIVBytes ask for a 24-byte Salsa20 IV, and variant 0 for 8.
    mSalsa20Algorithm = 1;
  }

  /// <summary>
  /// Builds the instance for mAlgorithm; both unknown codes and creation failures surface as error
  /// 101.
  /// </summary>
  protected internal virtual void InitializeSymmetricAlgorithm() {
    try {
      switch (mAlgorithm) {
        case ALG_AES:
          mSymmetricAlgorithm = jvY.M("aes");
          break;
        case ALG_DES:
          mSymmetricAlgorithm = jvY.M("des");
          break;
        case ALG_IDEA:
          mSymmetricAlgorithm = jvY.M("idea");
          break;
        case ALG_RC2:
          mSymmetricAlgorithm = jvY.M("rc2");
          break;
        case ALG_ARC4:
          mSymmetricAlgorithm = jvY.M("rc4");
          break;
        case ALG_CHACHA20:
          mSymmetricAlgorithm = jvY.M("chacha20");
          break;
        case ALG_TRIPLEDES:
          mSymmetricAlgorithm = jvY.M("3des");
          break;
        case ALG_BLOWFISH:
          mSymmetricAlgorithm = jvY.M("blowfish");
          break;
        case ALG_TWOFISH:
          mSymmetricAlgorithm = jvY.M("twofish");
          break;
        case ALG_CAST5:
          mSymmetricAlgorithm = jvY.M("cast5");
          break;
        case ALG_TEA:
          // TEA delegates to SetTeaAlgorithm, so the current variant decides the instance.
          if (mTeaAlgorithm == TEA_XXTEA ||
            mTeaAlgorithm == TEA_XTEA ||
            mTeaAlgorithm == TEA_TEA)
              SetTeaAlgorithm(mTeaAlgorithm);
          else
              throw new jAv(101, "Unsupported algorithm");
          break;
        case ALG_RIJNDAEL:
          mSymmetricAlgorithm = jvY.M("Rijndael");
          break;
        case ALG_SALSA20:
          mSymmetricAlgorithm = jvY.M("salsa20");
          break;
        default :
          throw new jAv(101, "Unsupported algorithm");
      }
    } catch (CryptographicException cre) {
      throw new jAv(101, cre.Message);
    }
  }

  /// <summary>
  /// Runs at the start of every InitializeDataTransform to push the TEA or Salsa20 options into the
  /// current instance.
  /// </summary>
  protected internal virtual void SetAlgorithmProperties(bool encrypt) {
    if (mAlgorithm == ALG_TEA) {
      if (jAQ.kvn) throw new jAv("TEA is not supported in FIPS compliant mode.");
      if (mTeaAlgorithm == TEA_XXTEA) {
        // XXTEA with a block size above 2048 bits rejects the PKCS7, ANSIX923 and ISO10126
        // paddings with error 119.
        if (GetBlockSize() > 2048 && (GetPaddingMode() == PAD_PKCS7 || GetPaddingMode() == PAD_ANSIX923 || GetPaddingMode() == PAD_ISO10126)) {
          throw new jAv(119, "Invalid PaddingMode.");
        }
      }
      // Reapplied because SetTeaAlgorithm may have replaced the instance after the rounds were
      // set.
      SetTeaRounds(mTeaRounds);
      if (mTeaAlgorithm == TEA_XTEA)
        ((jkk) mSymmetricAlgorithm).Q(mXTEAAlgorithm);
    } else if (mAlgorithm == ALG_SALSA20) {
      if (jAQ.kvn) throw new jAv("Salsa20 is not supported in FIPS compliant mode.");

      ((jDH) mSymmetricAlgorithm).wg(GetSalsa20Algorithm());
      try {
        ((jDH) mSymmetricAlgorithm).wD(mSalsaRounds);
      } catch (CryptographicException) {
        throw new jAv(130, "The number of rounds must be 8, 12, or 20.");
      }
    }
  }

  /// <summary>
  /// Input comes from a caller stream if set, else InputFile, else InputBytes through QEG. Output
  /// goes to a caller stream, else OutputFile, else an in-memory QEA whose bytes CloseFiles copies
  /// into mOutputData. Streams opened here are always marked for closing.
  /// </summary>
  private void OpenFiles() {
    mBytesTotal = mBytesWritten = 0;
    // The overwrite check runs before any stream is opened, so a refusal leaves nothing open.
    if (mOutputStream == null && mOutputFile.N() > 0 && !mOverwrite && Qvj.W(mOutputFile.Q())) {
      throw new jAv(111, "OutputFile already exists and Overwrite is False.");
    }
    mClosingInputStream = false;
    mClosingOutputStream = false;
    bool inputFileIsSet = false;
    if (mInputStream == null) {
      mClosingInputStream = true;
      if (mInputFile.N() > 0) {
        inputFileIsSet = true;
        try {
          mInputStream = new QES(mInputFile.Q());
        } catch (System.IO.FileNotFoundException e) {
          throw new jAv(305, "An I/O exception has occurred: " + jAv.d(e));
        }
      } else {
        mInputStream = new QEG(mInputData.H());
      }
    } else {
      mClosingInputStream = mCloseInputStreamAfterProcessing;
    }

    try {
      if (inputFileIsSet) {
        // The size is taken from the file or from the stream; any failure stores -1, and
        // UpdateProgress then reports -1 percent.
        mBytesTotal = Qvj.s(mInputFile.Q());
      } else {
        mBytesTotal = mInputStream.vg();
      }
    } catch (Exception) {
      mBytesTotal = -1;
    }

    if (mOutputStream == null) {
      mClosingOutputStream = true;
      if (mOutputFile.N() > 0) {
        try {
          mOutputStream = new QEX(mOutputFile.Q());
        } catch (System.IO.FileNotFoundException e) {
          // The input stream is already open at this point, so it is released before the error
          // propagates.
          CloseFiles();
          throw new jAv(306, "An I/O exception has occurred: " + jAv.d(e));
        } catch (Exception) {
          CloseFiles();
          throw;
        }
      } else {
        mOutputStream = new QEA();
      }
    } else {
      mClosingOutputStream = mCloseOutputStreamAfterProcessing;
    }
  }

  /// <summary>
  /// Closes only the streams flagged in OpenFiles and nulls them so the next run opens fresh ones;
  /// an IOException becomes error 304.
  /// </summary>
  private void CloseFiles() {
    try {
      if (mClosingInputStream && (mInputStream != null)) {
        mInputStream.vP();
        mInputStream = null;
      }
      if (mClosingOutputStream && (mOutputStream != null)) {
        // Closing QEA is the point at which the results of an in-memory run become visible through
        // GetOutputBytes.
        if (mOutputStream is QEA) {
          mOutputData.p(((QEA) mOutputStream).T());
        }
        mOutputStream.vP();
        mOutputStream = null;
      }
    } catch (System.IO.IOException) {
      throw new jAv(304, "Error writing data.");
    }
  }

  /// <summary>
  /// Fixed order: FIPS check, algorithm options, instance choice, mode and padding, sizes, password
  /// derivation, key, IV, feedback, AEAD data, then the encryptor or decryptor. Mode, padding and
  /// sizes come after the instance swap, because a new instance would lose them.
  /// </summary>
  private void InitializeDataTransform(bool encrypt) {
    CheckFIPSAPI();
    SetAlgorithmProperties(encrypt);
    bool isGCM = IsGCM();
    int aeadMode = GetAEADMode();
    bool isAEAD = aeadMode != AEAD_NONE;
    if (isAEAD) {
      // A CryptographicException while creating the GCM instance is swallowed, so the previous
      // instance stays.
      if (isGCM) {
        try {
          if (!jAQ.kvn && mUsePlatformAES) {
            mSymmetricAlgorithm = jvY.d("aes-gcm", 4);
            // Platform GCM is set to a 256-bit key here; HasKeySize below can still change that.
            SetSymmetricAlgorithmKeySize(256);
          } else {
            mSymmetricAlgorithm = jvY.M("aes-gcm");
          }
        }
        catch (CryptographicException) { }
      } else {
        try
        {
          mSymmetricAlgorithm = jvY.M("chacha20-poly1305");
        }
        catch (CryptographicException) { }
      }
    } else if (mAlgorithm == ALG_AES) {
      // && binds tighter than ||, so this matches CFB with any padding, or CFB8 only with no
      // padding.
      if (jAQ.kvn && (MODE_CFB == mCipherMode || MODE_CFB8 == mCipherMode && PAD_NONE == mPaddingMode)) {
        mSymmetricAlgorithm = new jHv();
      } else if (mUsePlatformAES && !(mSymmetricAlgorithm is jHv)) {
        mSymmetricAlgorithm = jvY.d("aes", 4);
      } else if (!mUsePlatformAES && mSymmetricAlgorithm is jHv) {
        mSymmetricAlgorithm = jvY.M("aes");
      }
    }

    ApplyCipherMode(mCipherMode);
    ApplyPaddingMode(mPaddingMode);

    // Sizes are pushed only when they differ from the instance's own, which avoids needless
    // property writes.
    if (HasKeySize()) SetSymmetricAlgorithmKeySize(mKeySize);
    if (HasBlockSize()) ApplyBlockSize(mBlockSize);

    try {
      // AES with a 256-bit key and a 128-bit block gives 32 key bytes and 16 IV bytes; GCM asks
      // for 12 IV bytes instead.
      int requiredKeyBytes = GetKeySize() / 8;
      int requiredIVBytes = GetRequiredIVBytes(GetBlockSize());

      if (mKeyPassword.N() > 0) {
        byte[] keyBytes = new byte[requiredKeyBytes];
        byte[] ivBytes = new byte[requiredIVBytes];

        // Throws error 101 when the KeyPasswordAlgorithm name is not accepted.
        InitDigest();

        jEW alg = new jEW();
        alg.W(mKeyPasswordAlgorithm.Q());
        alg.B("-", "");
        alg.B("_", "");
        alg.e();

        int iterations = 0;
        // The default of -1 becomes 10 iterations, or 10000 when the QL("HMAC") check on the
        // normalized name succeeds.
        if (mKeyPasswordIterations == -1) {
          iterations = 10;
          if (alg.QL("HMAC") >= 0)
            iterations = 10000;
        } else {
          iterations = mKeyPasswordIterations;
        }

        jEW salt = new jEW();
        // The salt is used only when the configured salt has at least two characters and both pass
        // Qvj.V; otherwise derivation runs without a salt.
        if (mKeyPasswordSalt.N() >= 2 && Qvj.V(mKeyPasswordSalt.QG(0)) && Qvj.V(mKeyPasswordSalt.QG(1))) {
          salt.p(jAU.L(8, mKeyPasswordSalt.H()));
        }

        jNL pdb = new jNL();
        if (salt.N() > 0) {
          pdb.wP(salt.H());
        }
        pdb.wD(alg.Q());
        pdb.wg(mKeyPassword.Q());
        pdb.d(iterations, keyBytes, ivBytes);

        // Derived values overwrite mKey and mIV, so a key password overrides SetKey and SetIV.
        mIV.c(ivBytes, requiredIVBytes);
        mKey.c(keyBytes, requiredKeyBytes);
      }

      if (isGCM && encrypt && mIVInUse.W(mIV.H(), mIV.N()) && mLastGCMKey.W(mKey.H(), mKey.N())) {
        throw new jAv(129, "Cannot reuse IV for AES GCM encryption.");
      }

      if (!(mKey.N() > 0)) {
        throw new jAv(102, "No Key specified.");
      }

      jvY.U(mSymmetricAlgorithm, mKey.H());
      mIVInUse.QB(mIV);
      // ARC4, ECB and XTS need no IV. Elsewhere, a missing IV fails decryption with error 103,
      // while encryption fills mIVInUse through Qvj.G with the required length, which GetIV then
      // returns.
      if (mAlgorithm != ALG_ARC4 && GetCipherMode() != MODE_ECB && GetCipherMode() != MODE_XTS) {
        if (!(mIVInUse.N() > 0)) {
          if (!encrypt) {
            throw new jAv(103, "IV must be specified.");
          }
          Qvj.G(mIVInUse, requiredIVBytes);
        }
      }

      if (mIVInUse.N() > 0) {
        if (isAEAD) {
          if (!((jvH) mSymmetricAlgorithm).M(mIVInUse.H()))
            throw new jAv(123, "Specified IV is not a valid size for this algorithm.");
        } else
          mSymmetricAlgorithm.IV = mIVInUse.H();
      }

      ApplyFeedbackSize();

      if (isAEAD) {
        // A non-empty hex string takes priority over the byte form and is decoded into it each
        // time.
        if (mAdditionalAuthDataStr.N() > 0) {
          if (!Qvj.p(mAdditionalAuthDataStr.Q())) {
            throw new jAv(127, "AdditionalAuthData must be hex encoded.");
          }
          mAdditionalAuthData.a();
          Qvj.M(mAdditionalAuthDataStr.Q(), mAdditionalAuthData);
        }
        ((jvH) mSymmetricAlgorithm).G(mAdditionalAuthData.H());

        if (encrypt) {
          if (isGCM) {
            // Remembered for the reuse check in the next GCM encryption.
            mLastGCMKey.W(mKey.Q());
          }
        } else {
          // Decryption needs an expected tag set beforehand, a tag carried in the data
          // (IncludeAuthTag), or an AuthTagLength of 0 or less; otherwise error 126.
          if (mAuthTag.N() > 0) {
            try {
              ((jvH) mSymmetricAlgorithm).O(mAuthTag.H());
            }
            catch (CryptographicException e) {
              throw new jAv(125, jAv.d(e));
            }
          } else if (!mIncludeAuthTag && mAuthTagLength > 0) {
            throw new jAv(126, "AuthTag must be specified.");
          }
        }

        // A negative tag length leaves the instance's own tag length in place.
        if (!(mAuthTagLength < 0)) {
          try {
            ((jvH) mSymmetricAlgorithm).p(mAuthTagLength);
          } catch (CryptographicException e) {
            throw new jAv(125, jAv.d(e));
          }
        }
      }

      if (!isAEAD) {
        if (mAlgorithm == ALG_CHACHA20) {
          if (jAQ.kvn) throw new jAv("ChaCha is not supported in FIPS compliant mode.");
          ((jvX) mSymmetricAlgorithm).d(GetInitialCounter());
        }

        if (encrypt) {
          mCryptoTransform = mSymmetricAlgorithm.CreateEncryptor();
        } else {
          mCryptoTransform = mSymmetricAlgorithm.CreateDecryptor();
        }

        // Data unit length and initial tweak go to whichever of the two XTS transform types was
        // returned.
        if (IsXTS()) {
          if (mCryptoTransform is jHb) {
            jHb xtsCryptoTransform = (jHb) mCryptoTransform;
            xtsCryptoTransform.G(mXTSDataUnitLength);
            xtsCryptoTransform.O(mXTSInitialTweak);
          } else {
            if (jAQ.kvn) throw new jAv("AES_XTS is not supported in FIPS compliant mode.");
            jvi xtsCryptoTransform = (jvi) mCryptoTransform;
            xtsCryptoTransform.G(mXTSDataUnitLength);
            xtsCryptoTransform.d(mXTSInitialTweak);
          }
        }
      } else {
        if (mChaChaAEAD) {
          if (jAQ.kvn) throw new jAv("ChaCha20Poly1305 is not supported in FIPS compliant mode.");
          ((jvS) mSymmetricAlgorithm).Q(GetInitialCounter());
        }

        if (encrypt) {
          mCryptoTransform = ((jvH) mSymmetricAlgorithm).CreateEncryptor();
        } else {
          mCryptoTransform = ((jvH) mSymmetricAlgorithm).CreateDecryptor();
        }
      }
    }
    catch (CryptographicException cre) {
      throw new jAv(cre);
    }
  }

  /// <summary>
  /// Buffers input and, unless the cipher streams, holds back at least one block (or the tag) so
  /// that TransformFinalBlock can pad, unpad or verify. With 16-byte CBC blocks and 40 bytes
  /// buffered, (40/16 − 1)·16 = 16 bytes are processed and 24 wait; with 10 bytes the result is −16
  /// and nothing is processed.
  /// </summary>
  private byte[] Transform(bool encrypt, byte[] data, int dataLength, bool finalBlock) {
    int inputBufferSize, inputBufferOffset;
    int dataAvailable = 0, bytesProcessed = 0;
    int authTagLength = mAuthTagLength / 8;

    bool isGCM = IsGCM();
    bool isStreamCipher = IsStreamCipher();
    int aeadMode = GetAEADMode();
    bool isAEAD = aeadMode != AEAD_NONE;

    mOutputBuffer.a();
    // Switching direction in the middle of an operation discards it and starts a fresh one.
    if ((mTransformStep == STEP_ENCRYPTING || mTransformStep == STEP_DECRYPTING) &&
      mTransformStep != (encrypt ? STEP_ENCRYPTING : STEP_DECRYPTING)) {
      mTransformStep = STEP_READY;
    }

    // READING_IV belongs to decryption only, so an encrypt call after a partial IV read starts
    // over.
    if (encrypt && mTransformStep == STEP_READING_IV) {
      mTransformStep = STEP_READY;
    }

    inputBufferSize = GetBlockSize() / 8;
    // XTS processes in data units, 512 bytes by default, instead of cipher blocks.
    if (GetCipherMode() == MODE_XTS) inputBufferSize = mXTSDataUnitLength;

    inputBufferOffset = GetRequiredIVBytes(GetBlockSize());

    if (mTransformStep == STEP_READY || mTransformStep == STEP_READING_IV) {
      if (mIncludeIV && !encrypt) {
        if (mTransformStep == STEP_READY) {
          mIV.a();
          mTransformStep = STEP_READING_IV;
        }
        bytesProcessed = 0;
        // IV bytes may arrive across several calls: with a 16-byte IV and a 10-byte first call,
        // jAQ.A is returned, the step stays READING_IV, and the next call supplies the remaining
        // 6.
        while (mIV.N() < inputBufferOffset && bytesProcessed < dataLength) {
          mIV.I(data[bytesProcessed++]);
        }

        if (mIV.N() < inputBufferOffset) {
          return jAQ.A;
        }

        // The consumed IV bytes are cut off so that only ciphertext reaches the buffer.
        dataLength -= bytesProcessed;
        byte[] remainingData = new byte[dataLength];
        jAb.d(data, bytesProcessed, remainingData, 0, dataLength);
        data = remainingData;
      }

      // Runs once per operation; later calls skip this block until the step returns to READY.
      InitializeDataTransform(encrypt);

      mInputBuffer.a();
      // The IV used is emitted before any ciphertext, matching the leading IV that decryption
      // reads with IncludeIV.
      if (mIncludeIV && encrypt) {
        mOutputBuffer.to(mIVInUse.H(), mIVInUse.N());
      }

      mTransformStep = encrypt ? STEP_ENCRYPTING : STEP_DECRYPTING;
    }
    mInputBuffer.tm(data, dataLength);

    // Keeps the trailing tag plus one block back. With a 16-byte tag and block, 100 bytes give
    // (84/16 − 1)·16 = 64 processed and 36 held.
    if (isGCM && !encrypt && mIncludeAuthTag) {
      bytesProcessed = (((mInputBuffer.U() - authTagLength)/inputBufferSize - 1)*inputBufferSize);
    }
    else if (isAEAD && !encrypt && mIncludeAuthTag) {
      bytesProcessed = (((mInputBuffer.U() - (mAuthTagLength / 8))/inputBufferSize - 1)*inputBufferSize);
    }
    else if (isStreamCipher || GetCipherMode() == MODE_CTR && GetPaddingMode() == PAD_NONE) {
      // Stream ciphers and unpadded CTR have no final block to protect, so everything buffered is
      // processed at once.
      bytesProcessed = mInputBuffer.U();
    }
    else {
      bytesProcessed = (((mInputBuffer.U()/inputBufferSize) - 1)*inputBufferSize);
    }

    // Encrypt or decrypt all but last block.
    if (bytesProcessed > 0) {
      try {
        byte[] processedData = new byte[bytesProcessed];
        dataAvailable = mCryptoTransform.TransformBlock(mInputBuffer.p(), 0, bytesProcessed, processedData, 0);
        mOutputBuffer.tm(processedData, dataAvailable);
      }
      catch (Exception e) {
        throw new jAv(105, jAv.d(e));
      }
      mInputBuffer.G(bytesProcessed);
    }

    if (finalBlock) {
      bytesProcessed = mInputBuffer.U();

      if (isAEAD && !encrypt && mIncludeAuthTag) {
        // The last authTagLength bytes are the tag: they are handed to the transform, and only the
        // bytes before them are decrypted.
        if (bytesProcessed < authTagLength) {
          throw new jAv(128, "No AuthTag found!");
        }
        bytesProcessed -= authTagLength;
        ((jmX) mCryptoTransform).mu(mInputBuffer.c(bytesProcessed));
      }

      try {
        byte[] processedData = mCryptoTransform.TransformFinalBlock(mInputBuffer.p(), 0, bytesProcessed);
        mOutputBuffer.tm(processedData, processedData.Length);
      } catch (Exception e) {
        int code = jAv.L(e);
        // Error code 2001 from the final block is reported as invalid cipher text (128).
        if (code == 2001) {
          throw new jAv(128, "Invalid cipher text.");
        }
        throw new jAv(code, jAv.d(e));
      }
      // Resets the step so that the next call builds a new transform, and with it a new IV check.
      ClearInputs();

      // The produced tag is appended after the final output when IncludeAuthTag is set, and it is
      // always kept for GetAuthTag.
      if (isAEAD && encrypt) {
        mAuthTag.a();
        mAuthTagStr.a();
        byte[] authTag = ((jmX) mCryptoTransform).wb();
        if (mIncludeAuthTag) {
          mOutputBuffer.U(authTag);
        }
        mAuthTag.c(authTag, authTag.Length);
      }
    }
    return mOutputBuffer.p();
  }

  #region "public functions"

  /// <summary>
  /// With an encoding set, encryption encodes each chunk's output and decryption decodes each chunk
  /// before Transform. The loop ends when a read returns 0 or less.
  /// </summary>
  private void ProcessFile(bool encrypt) {
    byte[] buffer = new byte[256 * 1024];
    byte[] fileData;
    int bytesRead = 0;
    OpenFiles();

    try {
      do {
        bytesRead = mInputStream.ow(buffer);
        if (bytesRead > 0) {
          if (UsesEncoding()) {
            if (encrypt) {
              byte[] encData = Transform(encrypt, buffer, bytesRead, false);
              fileData = Qvj.N(mEncryptedDataEncoding, encData, 0, encData.Length);
              mOutputStream.Fk(fileData, 0, fileData.Length);
            } else {
              fileData = Qvj.a(mEncryptedDataEncoding, buffer, 0, bytesRead);
              mOutputStream.oC(Transform(encrypt, fileData, fileData.Length, false));
            }
          } else {
            mOutputStream.oC(Transform(encrypt, buffer, bytesRead, false));
          }
        }
        UpdateProgress(bytesRead);
      } while (bytesRead > 0);

      // Decryption other than ARC4 must have reached STEP_DECRYPTING; empty input, or input
      // shorter than a leading IV, fails with error 112.
      if (!(bytesRead > 0) && !encrypt && !(mAlgorithm == ALG_ARC4)) {
        if (mTransformStep != STEP_DECRYPTING) {
          throw new jAv(112, "Input cannot be empty.");
        }
      }
      // The final empty call flushes the held-back bytes, the padding and any tag.
      buffer = Transform(encrypt, jAQ.A, 0, true);

      if (UsesEncoding() && encrypt) {
        fileData = Qvj.N(mEncryptedDataEncoding, buffer, 0, buffer.Length);
      } else {
        fileData = buffer;
      }
      mOutputStream.Fk(fileData, 0, fileData.Length);
    }
    catch (System.IO.IOException e) {
      throw new jAv(104, "An I/O exception has occurred: " + jAv.d(e));
    } finally {
      CloseFiles();
    }
  }

  /// <summary>
  /// Only the step is reset; mInputBuffer is emptied later, when Transform re-initializes.
  /// </summary>
  private void ClearInputs() {
    mTransformStep = STEP_READY;
  }

  private void ApplyPaddingMode(int value) {
    ClearInputs();
    // An unknown code passes (PaddingMode)(-1) to jvY.N unchanged.
    PaddingMode mode = (PaddingMode)(-1);
    switch (value) {
      case PAD_PKCS7:
        mode = PaddingMode.PKCS7;
        break;
      case PAD_ZEROS:
        mode = PaddingMode.Zeros;
        break;
      case PAD_NONE:
        mode = PaddingMode.None;
        break;
      case PAD_ANSIX923:
        mode = PaddingMode.ANSIX923;
        break;
      case PAD_ISO10126:
        mode = PaddingMode.ISO10126;
        break;
    }

    jvY.N(mSymmetricAlgorithm, mode);
  }

  private void ApplyCipherMode(int value) {
    ClearInputs();
    CipherMode mode;
    switch (value) {
      case MODE_CBC:
        mode = CipherMode.CBC;
        break;
      case MODE_ECB:
        mode = CipherMode.ECB;
        break;
      case MODE_OFB:
      case MODE_OFB8:
        mode = CipherMode.OFB;
        break;
      case MODE_CFB:
      case MODE_CFB8:
        mode = CipherMode.CFB;
        break;
      case MODE_CTS:
        mode = CipherMode.CTS;
        break;
      case MODE_GCM:
        // GCM leaves the instance's mode untouched, because InitializeDataTransform swaps in a GCM
        // instance instead.
        return;
      case MODE_CTR:
        // CTR and XTS use values with no named System.Security.Cryptography.CipherMode member,
        // which jvY.L receives as they are.
        mode = (CipherMode)6;
        break;
      case MODE_XTS:
        mode = (CipherMode)7;
        break;
      default:
        throw new jAv(101, "Invalid CipherMode.");
    }
    jvY.L(mSymmetricAlgorithm, mode);
  }

  /// <summary>
  /// Accepted when QL("hmac") returns 0 and QL finds one of the listed digests, or when U matches
  /// sha1, md5 or md2; any other name gives error 101.
  /// </summary>
  private void InitDigest() {
    jEW tmpv = new jEW();
    tmpv.W(mKeyPasswordAlgorithm.Q());
    tmpv.s();

    if (tmpv.QL("hmac") == 0 && (tmpv.QL("ripemd160") >= 0 || tmpv.QL("sha1") >= 0 || tmpv.QL("md5") >= 0 ||
    tmpv.QL("sha224") >= 0 || tmpv.QL("sha256") >= 0 || tmpv.QL("sha384") >= 0 || tmpv.QL("sha512") >= 0)) {
      return;
    }

    if (tmpv.U("sha1") || tmpv.U("md5") || tmpv.U("md2")) {
      return;
    }
    throw new jAv(101, "Invalid KeyPasswordAlgorithm.");
  }

  /// <summary>
  /// In bytes: GCM 12, ChaCha20 mIVLength, Salsa20 8 or 24 by variant, otherwise the block size in
  /// bits divided by 8, for example 128 bits to 16.
  /// </summary>
  internal int GetRequiredIVBytes(int blockSize) {
    if (IsGCM())
      return 12;
    if (mAlgorithm == ALG_CHACHA20)
      return mIVLength;
    if (mAlgorithm == ALG_SALSA20) {
      if (jAQ.kvn) throw new jAv("Salsa20 is not supported in FIPS compliant mode.");
      if (mSalsa20Algorithm == 0)
        return 8;
      if (mSalsa20Algorithm == 1)
        return 24;
    }
    return blockSize / 8;
  }

  /// <summary>
  /// GCM mode with a non-AES algorithm is not treated as GCM and gets no AEAD handling.
  /// </summary>
  private bool IsGCM() {
    return mCipherMode == MODE_GCM && mAlgorithm == ALG_AES;
  }

  private bool IsXTS() {
    return mCipherMode == MODE_XTS && mAlgorithm == ALG_AES;
  }

  private int GetAEADMode() {
    if (IsGCM())
      return AEAD_GCM;

    if (mAlgorithm == ALG_CHACHA20 && mChaChaAEAD)
      return AEAD_CHACHA20_POLY1305;

    return AEAD_NONE;
  }

  private bool UsesEncoding() {
    return mEncryptedDataEncoding != ENCODING_NONE;
  }

  private bool IsStreamCipher() {
    return mAlgorithm == ALG_ARC4 || mAlgorithm == ALG_CHACHA20 || mAlgorithm == ALG_SALSA20;
  }

  /// <summary>
  /// Zero, or a value equal to the default, means nothing to apply.
  /// </summary>
  private bool HasBlockSize() { return mBlockSize > 0 && mBlockSize != GetDefaultBlockSize(); }

  private bool HasKeySize() {
    return mKeySize > 0 && mKeySize != GetSymmetricAlgorithmKeySize();
  }

  private int GetDefaultBlockSize() {
    return jvY.s(mSymmetricAlgorithm);
  }

  /// <summary>
  /// After the block size changes, both IV buffers receive the new IV length through QJ, and
  /// feedback is set to the full block; ApplyFeedbackSize later narrows it for the 8-bit modes.
  /// </summary>
  private void ApplyBlockSize(int value) {
    int newIVLength;
    try {
      mSymmetricAlgorithm.BlockSize = value;
    }
    catch (CryptographicException) {
      throw new jAv(107, "Block size is not valid for this algorithm.");
    }
    newIVLength = GetRequiredIVBytes(value);
    mIV.QJ(newIVLength);
    mIVInUse.QJ(newIVLength);

    SetFeedbackSize(value);
  }

  /// <summary>
  /// Other modes leave the instance's feedback size unchanged.
  /// </summary>
  private void ApplyFeedbackSize() {
    if (mCipherMode == MODE_OFB8 || mCipherMode == MODE_CFB8) {
      SetFeedbackSize(8);
    } else if (mCipherMode == MODE_OFB || mCipherMode == MODE_CFB) {
      SetFeedbackSize(GetBlockSize());
    }
  }

  // Check if using FIPS compliant config.
  internal void CheckFIPSAPI() {
    if (!jAQ.kvn)
      return;
    // In FIPS mode only AES passes; CTS and OFB are also rejected, though OFB8 is not.
    if (mAlgorithm != ALG_AES) {
      throw new jAv(501, "This algorithm is not FIPS compliant.");
    }
    if (mCipherMode == MODE_CTS || mCipherMode == MODE_OFB) {
      throw new jAv(501, "CTS and OFB are not supported in FIPS compliant mode.");
    }

    // Only the listed key password algorithms are allowed, and the message names the rejected
    // value.
    if (mKeyPassword.N() > 0) {
      if (!mKeyPasswordAlgorithm.Qm("HMAC-SHA1") && !mKeyPasswordAlgorithm.Qm("HMAC-SHA256") &&
           !mKeyPasswordAlgorithm.Qm("HMAC-SHA384") && !mKeyPasswordAlgorithm.Qm("HMAC-SHA512") && !mKeyPasswordAlgorithm.Qm("SHA1")) {
        jEW tmpStr = new jEW();
        tmpStr.U("The KeyPasswordAlgorithm %s is not supported in FIPS compliant mode. The supported KeyPasswordAlgorithm values are: ", new object[] { mKeyPasswordAlgorithm.Q() });
        tmpStr.Q("SHA1, ");
        tmpStr.Q("HMAC-SHA1, HMAC-SHA256, HMAC-SHA384, and HMAC-SHA512.");
        throw new jAv(501, tmpStr.Q());
      }
    }
  }

  /// <summary>
  /// Counts input bytes read. For example, 512 KiB of a 2 MiB input reports 25; the value is capped
  /// at 100 and is -1 when the total is unknown or zero.
  /// </summary>
  public virtual void UpdateProgress(long bytesRead) {
    if (!(bytesRead > 0)) {
      return;
    }
    mBytesWritten += bytesRead;
    int pctDone = -1;
    if (mBytesTotal > 0) {
      pctDone = (int) (mBytesWritten * 100 / mBytesTotal);
      if (pctDone > 100) {
        pctDone = 100;
      }
    }
    FireProgress(mBytesWritten, pctDone);
  }

  /// <summary>
  /// Events are forwarded only when a processor was passed to the constructor; otherwise they are
  /// dropped.
  /// </summary>
  public override void FireError(int errorCode, string description) {
    if (mProcessor != null) mProcessor.FireError(errorCode, description);
  }

  public virtual void FireProgress(long bytesWritten, int pct) {
    if (mProcessor != null) mProcessor.FireProgress(bytesWritten, pct);
  }
  #endregion "public functions"
}

}//end namespace
