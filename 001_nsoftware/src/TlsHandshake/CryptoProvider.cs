/*
 * Selects and drives one cryptographic engine per instance for hashing, MACs, RSA, DSA,
 * elliptic-curve and post-quantum operations, symmetric ciphers, key derivation and random data,
 * choosing between platform-backed and managed implementations. A setup call records an algorithm
 * id and builds an engine. It validates the algorithm name and picks the engine from
 * LicenseChecker's FIPS flag and provider mode. Later calls cast that engine back to the interface
 * their operation needs. Static helpers cover one-shot digests, key generation, key agreement and
 * random numbers under the same FIPS and provider rules. Name-to-id tables, size tables and a
 * cached platform-support probe back all of these choices.
 */
using System;
using System.Security.Cryptography;

namespace TlsHandshake
{
  /// <summary>
  /// An instance is stateful: the id and engine left by the last setup call decide which interface
  /// every later call uses, so operations of one family must follow the matching setup call on the
  /// same instance.
  /// </summary>
  internal class CryptoProvider
  {
    #region Algorithm identifiers

    /// <summary>
    /// Ids sit in contiguous ranges bounded by the First and Last constants, which alias real
    /// entries (Aes is also SymmetricFirst, Blake2s is also HashLast); the range tests in
    /// FinishOperation and IsAeadMode depend on this ordering. Hash, HMAC and CMAC ids also index
    /// the 64-entry support cache, so they must stay below 64.
    /// </summary>
    public const int Aes =  0;
    public const int SymmetricFirst =  0;
    public const int Des =  1;
    public const int TripleDes =  2;
    public const int Cast5 =  3;
    public const int Blowfish =  4;
    public const int Twofish =  5;
    public const int Idea =  6;
    public const int Rc4 =  7;
    public const int Rc2 =  8;
    public const int Tea =  9;
    public const int Xtea = 10;
    public const int Xxtea = 11;
    public const int Rijndael = 12;
    public const int ChaCha20 = 13;
    public const int Salsa20 = 14;
    public const int SymmetricLast = 14;
    public const int AesGcm = 15;
    public const int AeadFirst = 15;
    public const int ChaCha20Poly1305 = 16;
    public const int AeadLast = 16;
    public const int Rsa = 17;
    public const int Dsa = 18;
    public const int Ecc = 22;
    public const int HashFirst = 23;
    public const int Sha1 = 23;
    public const int Md5 = 24;
    public const int Sha256 = 25;
    public const int Sha224 = 26;
    public const int Sha512 = 27;
    public const int Sha512_224 = 28;
    public const int Sha512_256 = 29;
    public const int Sha384 = 30;
    public const int Ripemd160 = 31;
    public const int Md4 = 32;
    public const int Md2 = 33;
    public const int Md5Sha1 = 34;
    public const int Sha3_224 = 35;
    public const int Sha3_256 = 36;
    public const int Sha3_384 = 37;
    public const int Sha3_512 = 38;
    public const int Shake128 = 39;
    public const int Shake256 = 40;
    public const int Keccak224 = 41;
    public const int Keccak256 = 42;
    public const int Keccak384 = 43;
    public const int Keccak512 = 44;
    public const int Blake2b = 45;
    public const int HashLast = 46;
    public const int Blake2s = 46;
    public const int HmacFirst = 47;
    public const int HmacSha1 = 47;
    public const int HmacMd5 = 48;
    public const int HmacSha256 = 49;
    public const int HmacSha224 = 50;
    public const int HmacSha512 = 51;
    public const int HmacSha384 = 52;
    public const int HmacRipemd160 = 53;
    public const int HmacLast = 54;
    public const int HmacBlake2s = 54;
    public const int Umac = 55;
    public const int RandomGenerator = 56;
    public const int AesCmacId = 60;
    /// <summary>
    /// None marks an instance with no algorithm; ProviderPlatform is compared with
    /// LicenseChecker.ProviderMode, while the managed mode is tested as the literal 2 in
    /// IsManagedProvider, and any other mode value takes the automatic branches.
    /// </summary>
    public const int None = -1;
    public const int ProviderAuto =  0;
    public const int ProviderPlatform =  1;
    /// <summary>
    /// SetRandomAlgorithm forwards whatever name it is given, such as these, to
    /// SecureRandomSource.SelectAlgorithm.
    /// </summary>
    public const string RandomAlgorithmRng = "rng";
    public const string RandomAlgorithmHashDrbg = "hash_drbg";

    /// <summary>
    /// CipherMode has no named members with these values; the casts give distinct values that
    /// IsPlatformCipherSupported compares against to accept CTR and GCM requests on Windows.
    /// </summary>
    private const CipherMode CipherModeCtr = (CipherMode)6;
    private const CipherMode CipherModeGcm = (CipherMode)7;

    /// <summary>
    /// _algorithm stays None and _engine null until a setup call; each As* accessor below is a
    /// plain cast, so an operation from a different family than the one set up throws
    /// InvalidCastException, and one made before any setup fails on the null engine.
    /// </summary>
    private int _algorithm = None;
    private object _engine;
    private IBufferStream AsHash()
    {
      return (IBufferStream)_engine;
    }

    private IStreamAdapter AsMac()
    {
      return (IStreamAdapter)_engine;
    }

    private ICryptoProvider AsRsa()
    {
      return (ICryptoProvider)_engine;
    }

    private CngAlgorithmBase AsDsa()
    {
      return (CngAlgorithmBase)_engine;
    }

    private EdDsaEngine AsEcc()
    {
      return (EdDsaEngine)_engine;
    }

    private ICipherOps AsCipher()
    {
      return (ICipherOps)_engine;
    }

    private UmacTransform AsUmac()
    {
      return (UmacTransform)_engine;
    }

    private HashProvider AsBlake2()
    {
      return (HashProvider)_engine;
    }

    private SecureRandomSource AsRandom()
    {
      return (SecureRandomSource)_engine;
    }

    #endregion

    #region General

    public CryptoProvider()
    {
    }

    /// <summary>
    /// True when no id has been recorded or no engine exists; the non-short-circuit | evaluates
    /// both operands every time.
    /// </summary>
    public bool IsEmpty()
    {
      return ((_algorithm == None) | (_engine == null));
    }

    /// <summary>
    /// True only for ids 15 and 16, which GetSymmetricId gives to aes-gcm and chacha20-poly1305.
    /// </summary>
    public bool IsAeadMode()
    {
      if ((_algorithm >= AeadFirst) && (_algorithm <= AeadLast))
        return true;
      return false;
    }

    public int GetAlgorithmId()
    {
      return _algorithm;
    }

    /// <summary>
    /// Resets or flushes the current engine so the instance can be reused: RSA, DSA and ECC engines
    /// reset key state, hash ids 23–46 flush, and HMAC ids 47–54 and AES-CMAC finish. Symmetric,
    /// UMAC, random and None ids get no call. Any CryptographicException from the engine is
    /// swallowed, so a failed reset is silent; other exception types still propagate.
    /// </summary>
    public void FinishOperation()
    {
      try
      {
        if (_algorithm == Rsa)
        {
          AsRsa().Reset();
        }
        else
        if (_algorithm == Dsa)
        {
          AsDsa().ResetState();
        }
        else
        if (_algorithm == Ecc)
        {
          AsEcc().ResetKey();
        }
        else
        if ((_algorithm >= HashFirst) && (_algorithm <= HashLast))
        {
          AsHash().Flush();
        }
        else
        if (((_algorithm >= HmacFirst) && (_algorithm <= HmacLast)) || (_algorithm == AesCmacId))
        {
          AsMac().Finish();
        }
      }
      catch (CryptographicException)
      {
      }
    }

    /// <summary>
    /// These flags read process-wide settings from LicenseChecker on every call, so engine choices
    /// below follow whatever those settings hold at the moment of setup.
    /// </summary>
    public static bool IsFipsEnforced()
    {
      return LicenseChecker.FipsMode;
    }

    public static bool IsPlatformProvider()
    {
      return LicenseChecker.ProviderMode == ProviderPlatform;
    }

    public static bool IsManagedProvider()
    {
      return LicenseChecker.ProviderMode == 2;
    }

    public static void ResetEntropy()
    {
      SecureRandomSource.ResetSharedGenerator();
    }

    #endregion

    #region Hash

    /// <summary>
    /// One-shot digest on a throwaway instance: set up, feed all data as the final chunk, read out.
    /// Every exception, including unknown names and FIPS rejections, is rethrown wrapped in
    /// MailException, so callers see one exception type.
    /// </summary>
    public static byte[] ComputeHash(string algorithm, byte[] data)
    {
      CryptoProvider provider = new CryptoProvider();
      try
      {
        provider.SetAlgorithm(algorithm);
        provider.AppendData(data, true);
        return provider.FinalizeHash();
      }
      catch (System.Exception ex)
      {
        throw new MailException(ex);
      }
    }

    /// <summary>
    /// Reads the digest from the hash engine after AppendData or AppendDataRange has passed a chunk
    /// with final set to true, as ComputeHash and ComputeFinalHash do.
    /// </summary>
    public byte[] FinalizeHash()
    {
      return AsHash().ReadBytes();
    }

    /// <summary>
    /// SetAlgorithm and SetAlgorithmChecked never pass allowCng, so outside FIPS mode only a direct
    /// SetAlgorithmCore call reaches the Windows CNG branch.
    /// </summary>
    public void SetAlgorithm(string algorithm)
    {
      SetAlgorithmChecked(algorithm, false);
    }

    public void SetAlgorithmChecked(string algorithm, bool managedOnly)
    {
      SetAlgorithmCore(algorithm, managedOnly, false);
    }

    /// <summary>
    /// The name is lowercased with the invariant culture, validated and its id recorded before any
    /// engine is built, so _algorithm already holds the new id if engine selection then throws.
    /// </summary>
    public void SetAlgorithmCore(string algorithm, bool managedOnly, bool allowCng)
    {
      string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      ValidateHashAlgorithm(name);
      _algorithm = GetHashId(name);

      // Order of choice: FIPS, then Windows with allowCng, then forced platform mode, then forced
      // managed mode, then automatic mode. In automatic mode a name the cached probe supports goes
      // to PlatformHash unless managedOnly is set; a name the platform lacks falls to HashEngine,
      // where forced platform mode throws instead. The FIPS and allowCng branches build a
      // CngSha1Hash for every name that passed validation.
      if (IsFipsEnforced())
      {
        _engine = new CngSha1Hash();
      }
      else if (LicenseChecker.IsWindows() && allowCng)
      {
        _engine = new CngSha1Hash();
      }
      else if (IsPlatformProvider())
      {
        if (!IsHashSupported(name) || managedOnly)
        {
          throw new CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
        }
        _engine = new PlatformHash();
      }
      else if (IsManagedProvider())
      {
        _engine = new HashEngine();
      }
      else if (IsHashSupported(name) && !managedOnly)
      {
        _engine = new PlatformHash();
      }
      else
      {
        _engine = new HashEngine();
      }

      // Each engine is told the algorithm only after construction, by its lowercased name.
      AsHash().SendText(name);
    }

    /// <summary>
    /// Reuse path: FinishOperation first clears state left from earlier input, then the new data is
    /// hashed as one final chunk, so one set-up instance can produce several independent digests in
    /// turn.
    /// </summary>
    public byte[] ComputeFinalHash(byte[] data)
    {
      FinishOperation();
      AppendData(data, true);
      return FinalizeHash();
    }

    /// <summary>
    /// Whole-array convenience; a null array throws at data.Length before the engine is reached.
    /// </summary>
    public void AppendData(byte[] data, bool final)
    {
      AppendDataRange(data, 0, data.Length, final);
    }
    /// <summary>
    /// Data may arrive over several calls with final marking the last chunk; offset and count go to
    /// the engine unchanged, so range checking is left to it.
    /// </summary>
    public void AppendDataRange(byte[] data, int offset, int count, bool final)
    {
      AsHash().SendBytes(data, offset, count, final);
    }

    // This routine is not thread safe.
    public int GetHashSize()
    {
      // Byte size from the recorded id, e.g. 32 after sha256; -1 if the instance holds a non-hash
      // id.
      return GetHashSizeById(_algorithm);
    }

    // This routine is not thread safe.
    public CryptoProvider CloneProvider()
    {
      // Copies the id and gives the clone the engine returned by Duplicate, leaving this
      // instance's engine in place; it relies on _engine being a hash engine.
      CryptoProvider r = new CryptoProvider();
      r._algorithm = this._algorithm;
      r._engine = AsHash().Duplicate();
      return r;
    }

    /// <summary>
    /// Rejects names GetHashId does not know, then under FIPS allows only SHA-1, SHA-256, SHA-384
    /// and SHA-512; e.g. "sha224" passes outside FIPS but throws inside it.
    /// </summary>
    private void ValidateHashAlgorithm(string algorithm)
    {
      int id = GetHashId(algorithm);

      if (id == -1)
      {
        throw new CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" not supported.");
      }
      
      if (IsFipsEnforced())
      {
        if ((id != Sha1) && (id != Sha256) && (id != Sha384) && (id != Sha512))
        {
          throw new CryptographicException("Hash algorithm \"" + algorithm + "\" is not supported in FIPS compliance mode.");
        }
      }
    }

    /// <summary>
    /// An unrecognised name yields id -1, which falls to the default case and returns -1.
    /// </summary>
    public static int GetHashSizeByName(string algorithm)
    {
      return GetHashSizeById(GetHashId(algorithm));
    }

    /// <summary>
    /// Digest lengths in bytes. SHAKE128 and SHAKE256 are given fixed lengths of 32 and 64, and
    /// md5sha1 returns 36, the sum of MD5's 16 and SHA-1's 20.
    /// </summary>
    public static int GetHashSizeById(int id)
    {
      switch (id)
      {
        case Sha1:
          return 20;
        case Md5:
          return 16;
        case Sha256:
          return 32;
        case Sha224:
          return 28;
        case Sha512:
          return 64;
        case Sha512_224:
          return 28;
        case Sha512_256:
          return 32;
        case Sha384:
          return 48;
        case Sha3_224:
          return 28;
        case Sha3_256:
          return 32;
        case Sha3_384:
          return 48;
        case Sha3_512:
          return 64;
        case Keccak224:
          return 28;
        case Keccak256:
          return 32;
        case Keccak384:
          return 48;
        case Keccak512:
          return 64;
        case Shake128:
          return 32;
        case Shake256:
          return 64;
        case Md4:
          return 16;
        case Md2:
          return 16;
        case Md5Sha1:
          return 36;
        case Blake2b:
          return 64;
        case Blake2s:
          return 32;
        case Ripemd160:
          return 20;
        default:
          return -1;
      }
    }

    /// <summary>
    /// KMAC skips the engine machinery: after the FIPS and platform-mode rejections it calls the
    /// static Kmac code directly, in automatic and managed modes alike.
    /// </summary>
    public static byte[] ComputeKmac(byte[] key, byte[] data, int outputLength, byte[] customization)
    {
      if (IsFipsEnforced())
      {
        throw new MailException("KMAC is not supported in FIPS compliant mode.");
      }
      if (IsPlatformProvider())
      {
        throw new MailException("KMAC is not supported in the platform implementation.");
      }

      return Kmac.ComputeKmac(key, data, outputLength, customization);
    }

    #endregion

    #region MAC

    /// <summary>
    /// One-shot HMAC in the style of ComputeHash; any failure, including an unknown name, comes
    /// back wrapped in MailException.
    /// </summary>
    public static byte[] ComputeHmac(string algorithm, byte[] key, byte[] data)
    {
      CryptoProvider r = new CryptoProvider();
      try
      {
        r.SetHmacAlgorithm(algorithm, key);
        r.AppendHmacData(data, true);
        return r.FinalizeHmac();
      }
      catch (System.Exception ex)
      {
        throw new MailException(ex);
      }
    }

    public byte[] FinalizeHmac()
    {
      return AsMac().ReadBuffer();
    }

    /// <summary>
    /// Same pattern as SetAlgorithmCore: lowercase, validate, record the id, choose an engine, then
    /// hand it algorithm and key. WriteEntry receives the caller's original algorithm string, not
    /// the lowercased name.
    /// </summary>
    public void SetHmacAlgorithm(string algorithm, byte[] key)
    {
      string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      ValidateHmacAlgorithm(name);
      _algorithm = GetHmacId(name);

      if (IsFipsEnforced())
      {
        _engine = new CngHmac();
      }
      else if (IsPlatformProvider())
      {
        // In forced platform mode the PlatformHmac is built before the support check, so an
        // unsupported name throws with _algorithm and _engine already replaced.
        _engine = new PlatformHmac();
        if (!IsHashSupported(name))
        {
          throw new CryptographicException("Could not create HMAC algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
        }
      }
      else if (IsManagedProvider())
      {
        _engine = new HmacEngine();
      }
      else
      if (IsHashSupported(name))
      {
        _engine = new PlatformHmac();
      }
      else
      {
        _engine = new HmacEngine();
      }

      AsMac().WriteEntry(algorithm, key);
    }

    public void AppendHmacData(byte[] data, bool final)
    {
      AppendHmacDataRange(data, 0, data.Length, final);
    }

    /// <summary>
    /// Data may be fed over several calls; final marks the last chunk before FinalizeHmac reads the
    /// tag.
    /// </summary>
    public void AppendHmacDataRange(byte[] data, int offset, int count, bool final)
    {
      AsMac().WriteBlock(data, offset, count, final);
    }

    // This routine is not thread safe.
    public int GetHmacSize()
    {
      // Tag size in bytes from the recorded id; -1 when the instance is not set up for HMAC.
      return GetHmacSizeById(_algorithm);
    }

    /// <summary>
    /// Names are matched after hyphens are removed, so "HMAC-SHA256" and "hmacsha256" share an id.
    /// Under FIPS only the SHA-1, SHA-256, SHA-384 and SHA-512 variants pass, and a rejected name
    /// gets the same message as an unknown one.
    /// </summary>
    private void ValidateHmacAlgorithm(string algorithm)
    {
      int id = GetHmacId(algorithm);

      if (id == -1)
      {
        throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
      }
      
      if (IsFipsEnforced())
      {
        if ((id != HmacSha1) && (id != HmacSha256) && (id != HmacSha384) && (id != HmacSha512))
        {
          throw new CryptographicException("Could not create keyed hash algorithm: \"" + algorithm + "\" not supported.");
        }
      }
    }

    public static int GetHmacSizeByName(string algorithm)
    {
      return GetHmacSizeById(GetHmacId(algorithm));
    }

    /// <summary>
    /// Each tag length equals the output size of its digest, e.g. 32 bytes for HmacSha256 and
    /// HmacBlake2s; any other id gives -1.
    /// </summary>
    public static int GetHmacSizeById(int id)
    {
      switch (id)
      {
        case HmacSha1:
          return 20;
        case HmacMd5:
          return 16;
        case HmacSha256:
          return 32;
        case HmacSha224:
          return 28;
        case HmacSha512:
          return 64;
        case HmacSha384:
          return 48;
        case HmacRipemd160:
          return 20;
        case HmacBlake2s:
          return 32;
        default:
          return -1;
      }
    }

    #endregion

    #region CMAC

    /// <summary>
    /// Engine choice follows the HMAC rules, except that under FIPS the platform engine is used
    /// without a support probe. The probe uses the literal "AESCMAC", which IsHashSupported matches
    /// exactly and caches in slot 60.
    /// </summary>
    public void SetCmacKey(byte[] key)
    {
      _algorithm = AesCmacId;

      if (IsFipsEnforced())
      {
        _engine = new PlatformCmac();
      }
      else if (IsPlatformProvider())
      {
        _engine = new PlatformCmac();
        if (!IsHashSupported("AESCMAC"))
        {
          throw new CryptographicException("Could not create CMAC algorithm: AES CMAC is not supported in platform implementations.");
        }
      }
      else if (IsManagedProvider())
      {
        _engine = new AesCmac();
      }
      else
      if (IsHashSupported("AESCMAC"))
      {
        _engine = new PlatformCmac();
      }
      else
      {
        _engine = new AesCmac();
      }
      AsMac().WriteEntry("AESCMAC", key);
    }

    /// <summary>
    /// Data may be given in several ranges; final marks the last one.
    /// </summary>
    public void AppendCmacData(byte[] data, int offset, int count, bool final)
    {
      AsMac().WriteBlock(data, offset, count, final);
    }

    public byte[] FinalizeCmac()
    {
      return AsMac().ReadBuffer();
    }

    /// <summary>
    /// AES-CMAC tags are one AES block, 16 bytes, whatever key was set.
    /// </summary>
    public int GetCmacSize()
    {
      return 16;
    }
    #endregion

    #region RSA

    public void SetRsaKeyHandle(System.IntPtr handle)
    {
      SetRsaKeyHandle(handle, "");
    }

    /// <summary>
    /// Adopting an existing key handle always uses the CNG engine, whatever the mode; the engine is
    /// assigned before LoadKeyHandle, so a failing load leaves the instance holding an unloaded
    /// engine.
    /// </summary>
    public void SetRsaKeyHandle(System.IntPtr handle, string container)
    {
      _engine = new CngRsaAlgorithm();
      _algorithm = Rsa;
      ((CngRsaAlgorithm)_engine).LoadKeyHandle(handle, container);
    }

    /// <summary>
    /// Under FIPS or forced platform mode, a key on Windows with both primes but any missing CRT
    /// value (DP, DQ or InverseQ) goes to CngRsaAlgorithm, and other keys use PlatformRsa.
    /// Automatic and managed modes both use ManagedRsa.
    /// </summary>
    public void SetRsaParameters(System.Security.Cryptography.RSAParameters parameters)
    {
      _algorithm = Rsa;

      if (IsFipsEnforced() || IsPlatformProvider())
      {
        if (LicenseChecker.IsWindows() && (parameters.P != null) && (parameters.Q != null) &&
            ((parameters.DP == null) || (parameters.DQ == null) || (parameters.InverseQ == null)))
        {
          _engine = new CngRsaAlgorithm();
        }
        else
        {
          _engine = new PlatformRsa();
        }
      }
      else
      {
        _engine = new ManagedRsa();
      }
      AsRsa().ImportKey(parameters);
    }

    /// <summary>
    /// PKCS #1 v1.5 encryption: useOaep is false and all OAEP arguments are null.
    /// </summary>
    public byte[] RsaEncrypt(byte[] data)
    {
      return RsaEncryptWithPadding(data, false, null, null, null);
    }

    /// <summary>
    /// Outside FIPS the request goes straight to the engine. Under FIPS, both OAEP hash names must
    /// pass ValidateRsaHash. A non-empty oaepParams or any hash other than SHA1 then needs
    /// EnsurePlatformRsa to move the key into CNG, and throws when that fails off Windows. Without
    /// OAEP, PKCS #1 v1.5 must be allowed by LicenseChecker.
    /// </summary>
    public byte[] RsaEncryptWithPadding(byte[] data, bool useOaep, byte[] oaepParams, string hashAlgorithm, string mgfHashAlgorithm)
    {
      if (IsFipsEnforced())
      {
        if (useOaep)
        {
          ValidateRsaHash(hashAlgorithm);
          ValidateRsaHash(mgfHashAlgorithm);
          if (((oaepParams.Length != 0) || !hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1") || !mgfHashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) && !EnsurePlatformRsa())
          {
              if (oaepParams.Length != 0)
                  throw new CryptographicException("RSA error: Could not encrypt with RSA: OAEP parameters are not supported in .NET FIPS mode.");
              else
                  throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
          }
        }
        else
        {
          if (!IsPkcs1v15Allowed())
          {
            throw new CryptographicException("RSA error: Could not encrypt with RSA: PKCS #1 v1.5 padding scheme is disallowed in FIPS compliance mode.");
          }
        }
      }
      return AsRsa().Encrypt(data, useOaep, oaepParams, hashAlgorithm, mgfHashAlgorithm);
    }

    public byte[] RsaDecrypt(byte[] data)
    {
      return RsaDecryptWithPadding(data, false, null, null, null);
    }

    /// <summary>
    /// Applies the same OAEP checks as RsaEncryptWithPadding under FIPS, with no PKCS #1 v1.5 gate.
    /// </summary>
    public byte[] RsaDecryptWithPadding(byte[] data, bool useOaep, byte[] oaepParams, string hashAlgorithm, string mgfHashAlgorithm)
    {
      if (IsFipsEnforced())
      {
        if (useOaep)
        {
          ValidateRsaHash(hashAlgorithm);
          ValidateRsaHash(mgfHashAlgorithm);
          if (((oaepParams.Length != 0) || !hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1") || !mgfHashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) && !EnsurePlatformRsa())
          {
            if (oaepParams.Length != 0)
              throw new CryptographicException("RSA error: Could not encrypt with RSA: OAEP parameters are not supported in .NET FIPS mode.");
            else
              throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
          }
        }
        
        // Under FIPS the ciphertext is resized to the modulus byte length whatever the padding:
        // for a 2048-bit key a 255-byte input gains one leading zero byte, and a 257-byte input
        // keeps its last 256 bytes.
        if (data.Length != (GetRsaKeySize() / 8))
        {
          data = PadOrTrimBytes(GetRsaKeySize() / 8, data);
        }
      }
      return AsRsa().Decrypt(data, useOaep, oaepParams, hashAlgorithm, mgfHashAlgorithm);
    }

    /// <summary>
    /// Raw input^e mod n with no padding, allowed only in automatic or managed mode. Input bytes
    /// are read with sign 1 as a positive number, and the result comes from BigNumber.ToByteArray
    /// without being padded to the modulus length here.
    /// </summary>
    public byte[] RsaEncryptPrimitive(byte[] data)
    {
      if (IsFipsEnforced())
      {
        throw new CryptographicException("RSA Primitive Encrypt is not supported in FIPS mode");
      }
      if (IsPlatformProvider())
      {
        throw new CryptographicException("RSA Primitive Encrypt is not supported in the platform implementation");
      }

      if ((AsRsa().ExportPublicKey().Modulus == null) ||
          (AsRsa().ExportPublicKey().Exponent == null))
      {
        throw new CryptographicException("RSA parameters not set (public key data missing).");
      }

      BigNumber modulus = new BigNumber(1, AsRsa().ExportPublicKey().Modulus);
      BigNumber exponent = new BigNumber(1, AsRsa().ExportPublicKey().Exponent);
      BigNumber input = new BigNumber(1, data);

      return input.ModPow(exponent, modulus).ToByteArray();
    }

    /// <summary>
    /// Raw private-key operation without padding. It needs either D with the modulus, or P, Q and
    /// InverseQ; otherwise it throws before any arithmetic.
    /// </summary>
    public byte[] RsaDecryptPrimitive(byte[] data)
    {
      if (IsFipsEnforced())
      {
        throw new CryptographicException("RSA Primitive Decrypt is not supported in FIPS mode");
      }
      if (IsPlatformProvider())
      {
        throw new CryptographicException("RSA Primitive Decrypt is not supported in the platform implementation");
      }

      if ((AsRsa().ExportPublicKey().D == null) || (AsRsa().ExportPublicKey().Modulus == null))
      {
        if ((AsRsa().ExportPublicKey().P == null) || (AsRsa().ExportPublicKey().Q == null) || (AsRsa().ExportPublicKey().InverseQ == null))
        {
          throw new CryptographicException("RSA parameters not set (private key data missing).");
        }
      }

      BigNumber input = new BigNumber(1, data);

      // CRT path, used when all five CRT values exist: m1 = c^dp mod p, m2 = c^dq mod q, h = (m1 −
      // m2)·qInv mod p, result m2 + q·h. E.g. p = 11, q = 13, d = 103, c = 3: dp = 3, dq = 7, qInv
      // = 6, m1 = 5, m2 = 3, h = 12 mod 11 = 1, result 3 + 13 = 16, which equals 3^103 mod 143.
      if ((AsRsa().ExportPublicKey().DP != null) && (AsRsa().ExportPublicKey().DQ != null) &&
          (AsRsa().ExportPublicKey().P != null) && (AsRsa().ExportPublicKey().Q != null) && (AsRsa().ExportPublicKey().InverseQ != null))
      {
        BigNumber dp = new BigNumber(1, AsRsa().ExportPublicKey().DP);
        BigNumber dq = new BigNumber(1, AsRsa().ExportPublicKey().DQ);
        BigNumber p = new BigNumber(1, AsRsa().ExportPublicKey().P);
        BigNumber q = new BigNumber(1, AsRsa().ExportPublicKey().Q);
        BigNumber inverseQ = new BigNumber(1, AsRsa().ExportPublicKey().InverseQ);

        BigNumber m1 = input.ModPow(dp, p);
        BigNumber m2 = input.ModPow(dq, q);

        BigNumber h = m1.Subtract(m2).Multiply(inverseQ).Mod(p);
        BigNumber qh = q.Multiply(h);
        return m2.Add(qh).ToByteArray();
      }
      else
      if ((AsRsa().ExportPublicKey().D != null) && (AsRsa().ExportPublicKey().Modulus != null))
      {
        BigNumber d = new BigNumber(1, AsRsa().ExportPublicKey().D);
        BigNumber modulus = new BigNumber(1, AsRsa().ExportPublicKey().Modulus);

        return input.ModPow(d, modulus).ToByteArray();
      }
      else
      {
        throw new CryptographicException("RSA parameters not set (private key data missing).");
      }
    }

    #endregion

    #region Digital signatures

    #region RSA

    /// <summary>
    /// PKCS #1 v1.5 signing with DigestInfo wrapping; the MGF hash argument repeats hashAlgorithm
    /// and saltLength is -1.
    /// </summary>
    public byte[] RsaSignHash(byte[] hash, string hashAlgorithm)
    {
      return RsaSignHashWithPadding(hash, hashAlgorithm, false, hashAlgorithm, -1);
    }

    public byte[] RsaSignHashWithPadding(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength)
    {
      return RsaSignHashCore(hash, hashAlgorithm, usePss, mgfHashAlgorithm, saltLength, true);
    }

    /// <summary>
    /// Under FIPS the first unmet rule throws: the modulus must be at least 2048 bits, SHA1 needs
    /// LicenseChecker's exception, and the hash must pass ValidateRsaHash. PSS, an unwrapped digest
    /// or any hash other than SHA1 also needs EnsurePlatformRsa to move the key to CNG.
    /// </summary>
    public byte[] RsaSignHashCore(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool wrapDigestInfo)
    {
      if (IsFipsEnforced())
      {
        if (GetRsaKeySize() < 2048)
        {
          throw new CryptographicException("RSA error: Could not generate signature: FIPS mode requires that the RSA modulus size for signature generation must be 2048 bits or more, but the size is only " + GetRsaKeySize() + " bits.");
        }

        if (!IsSha1SigningAllowed() && hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1"))
        {
          throw new CryptographicException("RSA error: Could not generate signature: SHA1 is disallowed in digital signature generation in FIPS compliant mode.");
        }

        ValidateRsaHash(hashAlgorithm);
        if ((usePss || !wrapDigestInfo || !hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) && !EnsurePlatformRsa())
        {
          if (usePss)
            throw new CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
          else if (!wrapDigestInfo)
            throw new CryptographicException("RSA error: FIPS crypto implementation requires wrapping DigestInfo.");
          else
            throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
        }
      }

      return AsRsa().Sign(hash, hashAlgorithm, usePss, mgfHashAlgorithm, saltLength, wrapDigestInfo);
    }

    public bool RsaVerifyHash(byte[] signature, byte[] hash, string hashAlgorithm)
    {
      return RsaVerifyHashCore(signature, hash, hashAlgorithm, false, hashAlgorithm, -1, true);
    }

    /// <summary>
    /// FIPS verification sets no minimum key size, unlike signing, but applies the same hash and
    /// CNG rules.
    /// </summary>
    public bool RsaVerifyHashCore(byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength, bool checkDigestInfo)
    {
      if (IsFipsEnforced())
      {
        ValidateRsaHash(hashAlgorithm);
        if ((usePss || !checkDigestInfo || !hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) && !EnsurePlatformRsa())
        {
          if (usePss)
            throw new CryptographicException("RSA error: RSA PSS is not supported in FIPS mode.");
          else if (!checkDigestInfo)
            throw new CryptographicException("RSA error: FIPS crypto implementation requires checking DigestInfo.");
          else
            throw new CryptographicException("RSA error: The RSA hash algorithm is not supported in .NET FIPS mode. Only SHA1 is supported.");
        }

        // The signature is then resized to the modulus byte length by PadOrTrimBytes, with short
        // signatures gaining leading zeros.
        if (signature.Length != (GetRsaKeySize() / 8))
        {
          signature = PadOrTrimBytes(GetRsaKeySize() / 8, signature);
        }
      }
      return AsRsa().Verify(signature, hash, hashAlgorithm, usePss, mgfHashAlgorithm, saltLength, checkDigestInfo);
    }

    /// <summary>
    /// Strips leading zero bytes, rounds the byte count up to a multiple of 8 bytes, and converts
    /// to bits. E.g. a 257-byte modulus starting with 0x00 counts as 256 bytes, giving 2048; a
    /// 255-byte value rounds to 256 and also gives 2048. An all-zero modulus keeps its full length.
    /// </summary>
    public static int GetRsaModulusBits(RSAParameters parameters)
    {
      int length = parameters.Modulus.Length;
      for (int i = 0; i < length; i++)
      {
        if (parameters.Modulus[i] != 0)
        {
          length = length - i;
          break;
        }
      }
      return ((length + 7) / 8) * 8 * 8;
    }

    public int GetRsaKeySize()
    {
      // Reads the modulus from the engine's exported parameters on every call, so a key must
      // already be loaded.
      return GetRsaModulusBits(AsRsa().ExportPublicKey());
    }

    /// <summary>
    /// True if the engine already is, or can be made, a CNG RSA engine. On Windows the parameters
    /// returned by ExportPublicKey are imported into a new CngRsaAlgorithm that replaces _engine
    /// for this and every later call; elsewhere it returns false and leaves the engine alone.
    /// </summary>
    private bool EnsurePlatformRsa()
    {
      if (_engine is CngRsaAlgorithm)
        return true;
      
      if (LicenseChecker.IsWindows())
      {
        CngRsaAlgorithm rsa = new CngRsaAlgorithm();
        rsa.ImportKey(AsRsa().ExportPublicKey());

        _engine = rsa;

        return true;
      }

      return false;
    }

    /// <summary>
    /// FIPS and forced platform mode generate with PlatformRsa, and FIPS rejects sizes below 2048
    /// bits; automatic and managed modes use ManagedRsa.
    /// </summary>
    public static RSAParameters GenerateRsaKey(int bits)
    {
      if (IsFipsEnforced() || IsPlatformProvider())
      {
        PlatformRsa rsa = new PlatformRsa();
        if (IsFipsEnforced() && (bits < 2048))
        {
          throw new CryptographicException("RSA error: Could not create RSA parameters: FIPS mode requires that the RSA modulus size must be 2048 bits or more, but the size is only " + bits + " bits.");
        }
        return rsa.GenerateKey(bits);
      }
      else
      {
        ManagedRsa rsa = new ManagedRsa();
        return rsa.GenerateKey(bits);
      }
    }

    /// <summary>
    /// Null or empty names pass, as do SHA1, SHA256, SHA384, SHA512 and RAW in any letter case;
    /// anything else throws, including hyphenated forms such as "SHA-256" that GetHashId accepts.
    /// The RSA methods here call it only inside their FIPS branches.
    /// </summary>
    public static void ValidateRsaHash(string hashAlgorithm)
    {
      if (hashAlgorithm == null || hashAlgorithm.Length == 0)
      {
        return;
      }

      hashAlgorithm = hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      if (hashAlgorithm.Equals("SHA1") || hashAlgorithm.Equals("SHA256") || hashAlgorithm.Equals("SHA384") || hashAlgorithm.Equals("SHA512") || hashAlgorithm.Equals("RAW"))
      {
        return;
      }

      throw new CryptographicException("RSA error: The hash algorithm is not supported in FIPS mode: " + hashAlgorithm);
    }

    #endregion

    #region DSA

    /// <summary>
    /// FIPS and forced platform mode use CngDsa; automatic and managed modes use DsaSigner.
    /// GetDsaKeySize and GetDsaParameters later read the parameters back through
    /// GetCachedParameters.
    /// </summary>
    public void SetDsaParameters(System.Security.Cryptography.DSAParameters parameters)
    {
      _algorithm = Dsa;

      if (IsFipsEnforced() || IsPlatformProvider())
      {
        _engine = new CngDsa();
      }
      else
      {
        _engine = new DsaSigner();
      }

      AsDsa().ImportParameters(parameters);
    }

    public byte[] DsaSign(byte[] hash, string hashAlgorithm)
    {
      return DsaSignWithOptions(hash, hashAlgorithm, 0);
    }

    /// <summary>
    /// Under FIPS, signing accepts only 2048- or 3072-bit keys, and SHA1 only with LicenseChecker's
    /// exception; signatureFormat goes to the engine unchanged, with DsaSign passing 0.
    /// </summary>
    public byte[] DsaSignWithOptions(byte[] hash, string hashAlgorithm, int signatureFormat)
    {
      if (IsFipsEnforced())
      {
        if (GetDsaKeySize() != 2048 && GetDsaKeySize() != 3072)
        {
          throw new CryptographicException("DSA error: Could not generate signature: FIPS mode requires that the DSA key size for signature generation must be 2048 or 3072 bits, but the size is " + GetDsaKeySize() + " bits.");
        }

        if (!IsSha1SigningAllowed() && hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1"))
        {
            throw new CryptographicException("RSA error: Could not generate signature: SHA1 is disallowed in digital signature generation in FIPS compliant mode.");
        }
      }

      return AsDsa().SignHash(hash, hashAlgorithm, signatureFormat);
    }

    /// <summary>
    /// FIPS verification accepts 1024-bit keys in addition to the two signing sizes.
    /// </summary>
    public bool DsaVerify(byte[] hash, byte[] signature, string hashAlgorithm)
    {
      if (IsFipsEnforced())
      {
        if (GetDsaKeySize() != 1024 && GetDsaKeySize() != 2048 && GetDsaKeySize() != 3072)
        {
          throw new CryptographicException("DSA error: Could not verify signature: FIPS mode requires that the DSA key size for signature verification must be 1024, 2048 or 3072 bits, but the size is " + GetDsaKeySize() + " bits.");
        }
      }

      return AsDsa().VerifySignature(hash, signature, hashAlgorithm);
    }

    public int GetDsaKeySize()
    {
      // Size from the byte length of P, rounded down to a multiple of 64 bits after adding 8: a
      // 256-byte P gives (2048 + 8)/64·64 = 2048, and a 257-byte P with a leading zero gives (2056
      // + 8)/64·64 = 2048 as well.
      return ((AsDsa().GetCachedParameters().P.Length*8)+8)/64*64;
    }

    public System.Security.Cryptography.DSAParameters GetDsaParameters()
    {
      return AsDsa().GetCachedParameters();
    }

    /// <summary>
    /// Engine choice matches SetDsaParameters; bits goes to ExportParameters on a fresh engine, and
    /// no FIPS size check is made here.
    /// </summary>
    public static System.Security.Cryptography.DSAParameters GenerateDsaKey(int bits)
    {
      if (IsFipsEnforced() || IsPlatformProvider())
      {
        CngDsa dsa = new CngDsa();
        return dsa.ExportParameters(bits);
      }
      else
      {
        DsaSigner dsa = new DsaSigner();
        return dsa.ExportParameters(bits);
      }
    }
    #endregion

    #region ECDSA
    public void SetEccKeyHandle(System.IntPtr handle)
    {
      // An empty string stands for no container name, as in the RSA handle overload.
      SetEccKeyHandle(handle, "");
    }

    public void SetEccKeyHandle(System.IntPtr handle, string container)
    {
      // Like the RSA handle setter, this always uses CngECDsa whatever the mode.
      _engine = new CngECDsa();
      _algorithm = Ecc;
      ((CngECDsa)_engine).LoadKeyHandle(handle, container);
    }

    // private key
    public void SetEccPrivateKey(AlgorithmParameters key)
    {
      // The id is set before any check, so a FIPS rejection of an EdDSA key leaves _algorithm as
      // Ecc. FIPS and forced platform mode load the key into CngECDsa; automatic and managed modes
      // use RsaWrapper.
      _algorithm = Ecc;

      if (IsFipsEnforced() || IsPlatformProvider())
      {
        if (IsFipsEnforced() && key.IsEdDsa())
        {
          throw new CryptographicException("EdDSA is unsupported in FIPS mode.");
        }
        _engine = new CngECDsa();
      }
      else
      {
        _engine = new RsaWrapper();
      }
      AsEcc().LoadKey(key);
    }

    // public key
    public void SetEccPublicKey(AlgorithmParameters key)
    {
      // Public keys always go to CngECDsa, so curve values 3 and 4, which the messages here treat
      // as EdDSA, are refused in every mode before any state changes.
      if ((key.Curve == 3) || (key.Curve == 4))
      {
        throw new CryptographicException("EdDSA is unsupported in CNG.");
      }

      _algorithm = Ecc;
      _engine = new CngECDsa();
      AsEcc().LoadKey(key);
    }

    public AlgorithmParameters GetEdDsaKey()
    {
      return AsEcc().GetKey();
    }

    public int SetEdDsaCurve(int curve)
    {
      // Writes the curve onto the object returned by GetKey and returns the same value unchanged.
      AsEcc().GetKey().Curve = curve;
      return curve;
    }

    public byte[] SignEdDsa(byte[] data)
    {
      return SignEdDsaWithKeySize(data, 0);
    }

    public byte[] SignEdDsaWithKeySize(byte[] data, int keySize)
    {
      // The key size is set on the engine before signing; SignEdDsa passes 0.
      AsEcc().SetKeySize(keySize);
      return AsEcc().EncryptData(data);
    }

    public bool VerifyEdDsaSignature(byte[] data, byte[] signature)
    {
      return AsEcc().VerifySignature(data, signature);
    }

    public byte[] SignData(byte[] data)
    {
      // Plain signing and verification pass prehashed as false with an empty context.
      return SignDataWithContext(data, false, new byte[0]);
    }

    public byte[] SignDataWithContext(byte[] data, bool prehashed, byte[] context)
    {
      return AsEcc().SignData(data, prehashed, context);
    }

    public bool VerifyData(byte[] data, byte[] signature)
    {
      return VerifyDataWithContext(data, signature, false, new byte[0]);
    }

    public bool VerifyDataWithContext(byte[] data, byte[] signature, bool prehashed, byte[] context)
    {
      return AsEcc().VerifySignatureWithPadding(data, signature, prehashed, context);
    }

    /// <summary>
    /// One-shot agreement on a temporary instance: engine choice follows SetEccPrivateKey, then
    /// AgreeKey runs with kdf type 99 and empty info arrays. Only CryptographicException is wrapped
    /// in MailException; other failures propagate unchanged.
    /// </summary>
    public static byte[] ComputeSharedSecret(AlgorithmParameters privateKey, AlgorithmParameters publicKey)
    {
      try
      {
        CryptoProvider provider = new CryptoProvider();
        provider.SetEccPrivateKey(privateKey);
        return provider.AgreeKey(publicKey, 99, new byte[0], new byte[0], new byte[0]);
      }
      catch (CryptographicException ce)
      {
        throw new MailException(ce);
      }
    }

    public byte[] AgreeKey(AlgorithmParameters publicKey, int kdfType, byte[] otherInfo, byte[] partyUInfo, byte[] partyVInfo)
    {
      return AsEcc().EncryptPadded(publicKey, kdfType, otherInfo, partyUInfo, partyVInfo);
    }

    public byte[] AgreeKeyWithKdf(AlgorithmParameters publicKey, string hashAlgorithm, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo)
    {
      // A null or empty hash name becomes SHA256 before the engine's EncryptOaep call receives the
      // peer key and all info arrays.
      if ((hashAlgorithm == null) || (hashAlgorithm.Length == 0)) hashAlgorithm = "SHA256";
      return AsEcc().EncryptOaep(publicKey, hashAlgorithm, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
    }

    // ECDH uses private key and public key of another private key
    public byte[][] RawKeyAgreement(AlgorithmParameters publicKey)
    {
      // Raw agreement runs only in automatic or managed mode and only for non-EdDSA keys; it
      // passes the engine's private key bytes and the peer key to
      // EllipticCurveAlgorithm.DeriveSharedKeys with false as the last argument.
      if (IsFipsEnforced() || IsPlatformProvider())
        throw new CryptographicException("ECDH error: The raw agreement is not supported in platform implementations.");

      if (GetEdDsaKey().IsEdDsa())
      {
        throw new CryptographicException("ECDH error: The raw agreement is not supported for EdDSA.");
      }

      return EllipticCurveAlgorithm.DeriveSharedKeys(GetEdDsaKey().GetPrivateKeyBytes(), publicKey, false);
    }

    public static AlgorithmParameters GenerateEdDsaKey(int curve)
    {
      // FIPS refuses curves 3 and 4; FIPS and forced platform mode generate with CngECDsa, other
      // modes with RsaWrapper.
      if (IsFipsEnforced() || IsPlatformProvider())
      {
        if (IsFipsEnforced())
        {
          if ((curve == 3) || (curve == 4))
          {
            throw new CryptographicException("EdDSA is unsupported in FIPS mode.");
          }
        }
        CngECDsa ecc = new CngECDsa();
        return ecc.GenerateKey(curve);
      }
      else
      {
        RsaWrapper ecc = new RsaWrapper();
        return ecc.GenerateKey(curve);
      }
    }
    #endregion

    #region ML-DSA

    public static byte[] SignMlDsa(byte[] key, byte[] message)
    {
      return SignMlDsaWithContext(key, message, null, null);
    }

    /// <summary>
    /// ML-DSA exists here only as the managed MlDsa code, so both FIPS and forced platform mode
    /// reject it; plain signing passes null context and prehash name.
    /// </summary>
    public static byte[] SignMlDsaWithContext(byte[] key, byte[] message, byte[] context, string prehashAlgorithm)
    {
      if (IsFipsEnforced())
      {
        throw new CryptographicException("MLDSA is not supported in FIPS compliant mode.");
      }

      if (IsPlatformProvider())
      {
        throw new CryptographicException("MLDSA is not supported in the platform implementation.");
      }

      return MlDsa.Sign(key, message, context, prehashAlgorithm);
    }

    public static bool VerifyMlDsa(byte[] key, byte[] signature, byte[] message)
    {
      return VerifyMlDsaWithContext(key, signature, message, null, null);
    }

    public static bool VerifyMlDsaWithContext(byte[] key, byte[] signature, byte[] message, byte[] context, string prehashAlgorithm)
    {
      if (IsFipsEnforced())
      {
        throw new CryptographicException("MLDSA is not supported in FIPS compliant mode.");
      }

      if (IsPlatformProvider())
      {
        throw new CryptographicException("MLDSA is not supported in the platform implementation.");
      }

      // The arguments are reordered for MlDsa.Verify, which takes the signature last.
      return MlDsa.Verify(key, message, context, prehashAlgorithm, signature);
    }

    public static byte[][] GenerateMlDsaKey(int parameterSet)
    {
      // A fresh 32-byte random seed is drawn and the seeded variant does all checks.
      return GenerateMlDsaKeyFromSeed(parameterSet, GenerateRandomBytes(32));
    }

    public static byte[][] GenerateMlDsaKeyFromSeed(int parameterSet, byte[] seed)
    {
      switch (parameterSet)
      {
        //ML-DSA-44
        case 44:
        //ML-DSA-65
        case 65:
        //ML-DSA-87
        case 87:
          // Sets 44, 65 and 87 reach here; the seed length is checked before the mode checks, so a
          // wrong-length seed reports "Invalid seed" even in FIPS mode, while any other set throws
          // before the seed is examined.
          if (seed.Length != 32)
          {
            throw new CryptographicException("Invalid seed");
          }

          if (IsFipsEnforced())
          {
            throw new CryptographicException("MLDSA is not supported in FIPS compliant mode.");
          }

          if (IsPlatformProvider())
          {
            throw new CryptographicException("MLDSA is not supported in the platform implementation.");
          }

          return MlDsa.GenerateKeyPair(parameterSet, seed);
        default:
          throw new CryptographicException("Invalid parameter set");
      }
    }

    #endregion

    #endregion

    #region Symmetric encryption

    public void InitializeSymmetric(string algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding)
    {
      InitializeSymmetricWithOptions(algorithm, key, iv, encrypt, mode, padding, "");
    }

    /// <summary>
    /// Validates name, mode and options, records the id, then picks an engine. Under FIPS it uses
    /// SymmetricCipherProvider. Forced platform mode refuses the AES-GCM skip-verify option and
    /// unsupported combinations. In automatic mode that option forces the managed SymmetricCipher,
    /// and supported combinations use SymmetricAlgorithmTransform when it handles the name and
    /// mode, otherwise CngSymmetricCipher.
    /// </summary>
    public void InitializeSymmetricWithOptions(string algorithm, byte[] key, byte[] iv, bool encrypt, CipherMode mode, PaddingMode padding, string options)
    {
      string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      // key and iv are read for their lengths here, so a null key or null IV throws, whatever the
      // mode.
      ValidateSymmetric(name, key.Length, iv.Length, mode, padding, options);
      _algorithm = GetSymmetricId(name);

      if (IsFipsEnforced())
      {
        _engine = new SymmetricCipherProvider();
      }
      else if (IsPlatformProvider())
      {
        if (options.Contains("AESGCMSkipVerifyAuthTag=true"))
        {
          throw new CryptographicException("Cloud not skip verifying the authentication tag of AES-GCM in platform implementations.");
        }
        if (!IsSymmetricSupported(name, key.Length, iv.Length, mode, padding, options))
        {
          throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" is not supported in platform implementations.");
        }

        if (!SymmetricAlgorithmTransform.IsSupported(name, mode))
        {
          _engine = new CngSymmetricCipher();
        }
        else
        {
          _engine = new SymmetricAlgorithmTransform();
        }
      }
      else if (IsManagedProvider())
      {
        _engine = new SymmetricCipher();
      }
      else if (options.Contains("AESGCMSkipVerifyAuthTag=true"))
      {
        _engine = new SymmetricCipher();
      }
      else if (IsSymmetricSupported(name, key.Length, iv.Length, mode, padding, options))
      {
        if (!SymmetricAlgorithmTransform.IsSupported(name, mode))
        {
          _engine = new CngSymmetricCipher();
        }
        else
        {
          _engine = new SymmetricAlgorithmTransform();
        }
      }
      else
      {
        _engine = new SymmetricCipher();
      }

      // Every engine receives the lowercased name with the key, IV, direction, mode, padding and
      // options as given.
      AsCipher().InitializeCipher(name, key, iv, encrypt, mode, padding, options);
    }

    /// <summary>
    /// Each call processes a range of the buffer and returns its output; final marks the last
    /// range.
    /// </summary>
    public byte[] EncryptSymmetric(byte[] data, int offset, int count, bool final)
    {
      return AsCipher().Encrypt(data, offset, count, final);
    }

    public byte[] DecryptSymmetric(byte[] data, int offset, int count, bool final)
    {
      return AsCipher().Decrypt(data, offset, count, final);
    }

    public void ProcessAead(byte[] nonce, int tagLength, byte[] associatedData)
    {
      ProcessAead(nonce, tagLength, associatedData, false);
    }

    /// <summary>
    /// For the FIPS engine, AES-GCM nonces must be exactly 12 bytes; other engines receive any
    /// nonce length, and ProcessBlock decides. The three-argument overload passes last as false.
    /// </summary>
    public void ProcessAead(byte[] nonce, int tagLength, byte[] associatedData, bool last)
    {
      if (AsCipher() is SymmetricCipherProvider)
      {
        if( (_algorithm == AesGcm) && (nonce.Length != 12))
        {
          throw new CryptographicException("Invalid IV size: Windows CNG requires that the IV size for AES-GCM must be 96 bits.");
        }
      }

      AsCipher().ProcessBlock(nonce, tagLength, associatedData, last);
    }

    /// <summary>
    /// Block-oriented counterparts that call the engine's EncryptBlock and DecryptBlock with the
    /// same range and final flag.
    /// </summary>
    public byte[] EncryptCbc(byte[] data, int offset, int count, bool final)
    {
      return AsCipher().EncryptBlock(data, offset, count, final);
    }

    public byte[] DecryptCbc(byte[] data, int offset, int count, bool final)
    {
      return AsCipher().DecryptBlock(data, offset, count, final);
    }

    /// <summary>
    /// XTS bypasses id-based selection and leaves _algorithm unchanged: on Windows the CNG engine
    /// is used even under FIPS; elsewhere FIPS throws and other modes use XtsTransform.
    /// </summary>
    public void InitializeXts(byte[] key, int sectorSize)
    {
      if (LicenseChecker.IsWindows())
      {
        _engine = new CngCipherEngine();
        ((CngCipherEngine)_engine).Initialize(key, sectorSize);
      }
      else
      {
        if (IsFipsEnforced())
        {
          throw new CryptographicException("CipherMode XTS is not supported in Java FIPS compliance mode.");
        }
        else
        {
          _engine = new XtsTransform(key);
          ((XtsTransform)_engine).SetSectorSize(sectorSize);
        }
      }
    }

    public void EncryptXtsSector(byte[] data, long sectorNumber)
    {
      // Dispatches on the engine's runtime type; any engine other than CngCipherEngine is cast to
      // XtsTransform, so InitializeXts must run first. The buffer is handed over as one sector
      // identified by sectorNumber, with no return value.
      if (_engine is CngCipherEngine)
      {
        ((CngCipherEngine)_engine).EncryptSector(data, sectorNumber);
      }
      else
      {
        ((XtsTransform)_engine).EncryptSector(data, sectorNumber);
      }
    }

    public void DecryptXtsSector(byte[] data, long sectorNumber)
    {
      if (_engine is CngCipherEngine)
      {
        ((CngCipherEngine)_engine).DecryptSector(data, sectorNumber);
      }
      else
      {
        ((XtsTransform)_engine).DecryptSector(data, sectorNumber);
      }
    }

    /// <summary>
    /// Unknown names throw, and DES needs LicenseChecker.AllowDes in every mode. Under FIPS the
    /// skip-verify option is refused; ids other than Aes and AesGcm pass only as allowed Triple
    /// DES; OFB (8-bit feedback gets its own message) and CTS throw. Since aes-ccm and aes-ocb map
    /// to the Aes id, they pass the FIPS algorithm check.
    /// </summary>
    private void ValidateSymmetric(string algorithm, int keyLength, int ivLength, CipherMode mode, PaddingMode padding, string options)
    {
      bool skipVerify = options.Contains("AESGCMSkipVerifyAuthTag=true");
      int id = GetSymmetricId(algorithm);

      if (id == -1)
      {
        throw new CryptographicException("Could not create symmetric algorithm: \"" + algorithm + "\" not supported.");
      }
      if ((id == Des) && !IsDesAllowed())
      {
        throw new CryptographicException("DES is deprecated.");
      }

      if (IsFipsEnforced())
      {
        if (skipVerify)
        {
          throw new CryptographicException("Cloud not skip verifying the authentication tag of AES-GCM in FIPS compliance mode.");
        }

        switch (id)
        {
          case Aes:
          case AesGcm:
            break;
          default:
            if (id != TripleDes || !IsTripleDesAllowed())
            {
              throw new CryptographicException("Symmetric algorithm \"" + algorithm + "\" is not supported in FIPS compliance mode.");
            }
            break;
        }

        if (mode == CipherMode.OFB && options.Contains("FeedbackSize=8"))
        {
          throw new CryptographicException("CipherMode 8OFB is not supported in FIPS compliance mode.");
        }

        if (mode == CipherMode.OFB)
        {
          throw new CryptographicException("CipherMode OFB is not supported in .NET FIPS compliance mode.");
        }

        if (mode == CipherMode.CTS)
        {
          throw new CryptographicException("CipherMode CTS is not supported in .NET FIPS compliance mode.");
        }
      }
    }

    // This routine is not thread safe.
    public int GetSymmetricBlockSize()
    {
      // Block size in bits via the id's name, e.g. 128 for AES; -1 for ids with no symmetric name.
      return GetSymmetricBlockBits(_algorithm);
    }

    #endregion

    #region Diffie-Hellman

    /// <summary>
    /// Finite-field Diffie-Hellman pair as [private, public]. Outside FIPS and platform mode the
    /// private value is bits/8 random bytes read as a positive number, e.g. 256 bytes for bits
    /// 2048, and the public value is generator^private mod prime. Other modes delegate to
    /// CngKeyBlobHelper.
    /// </summary>
    public static BigNumber[] ComputeKeyPair(BigNumber generator, BigNumber prime, int bits)
    {
      if (IsFipsEnforced() || IsPlatformProvider())
      {
        return CngKeyBlobHelper.GenerateKeyPair(generator, prime, bits);
      }
      else
      {
        BigNumber[] r = new BigNumber[2];
        r[0] = new BigNumber(1,  GenerateRandomBytes(bits / 8));
        r[1] = generator.ModPow(r[0], prime);
        return r;
      }
    }

    /// <summary>
    /// The managed path returns peerPublic^private mod prime; the CNG path also takes ownPublic and
    /// wraps the exported bytes as a positive number.
    /// </summary>
    public static BigNumber ComputeSharedValue(BigNumber peerPublic, BigNumber privateValue, BigNumber prime, BigNumber ownPublic)
    {
      if (IsFipsEnforced() || IsPlatformProvider())
      {
        return new BigNumber(1, CngKeyBlobHelper.ExportKeyBlob(peerPublic, privateValue, prime, ownPublic));
      }
      else
      {
        return peerPublic.ModPow(privateValue, prime);
      }
    }
    #endregion

    #region ML-KEM

    public static byte[][] GenerateMlKemKey(int parameterSet)
    {
      // Sets 512, 768 and 1024 only. FIPS refuses ML-KEM, and forced platform mode needs
      // MlKemKeyBlob. Managed mode, and automatic mode without MlKemKeyBlob, derive the pair from
      // 64 random bytes; otherwise MlKemKeyBlob generates it.
      switch (parameterSet)
      {
        case 512:
        case 768:
        case 1024:
          if (IsFipsEnforced())
          {
            throw new CryptographicException("MLKEM is not supported in FIPS compliant mode.");
          }

          if (IsPlatformProvider() && !MlKemKeyBlob.IsAvailable())
          {
            throw new CryptographicException("MLKEM is not supported in the platform implementation.");
          }

          if (IsManagedProvider())
          {
            return GenerateMlKemKeyFromSeed(parameterSet, GenerateRandomBytes(64));
          }

          if (MlKemKeyBlob.IsAvailable())
          {
            return MlKemKeyBlob.GenerateKeyPair(parameterSet);
          }

          return GenerateMlKemKeyFromSeed(parameterSet, GenerateRandomBytes(64));
        default:
          throw new CryptographicException("Invalid parameter set");
      }
    }

    public static byte[][] GenerateMlKemKeyFromSeed(int parameterSet, byte[] seed)
    {
      switch (parameterSet)
      {
        case 512:
        case 768:
        case 1024:
          // The seed must be 64 bytes, checked before the mode checks. Seeded generation always
          // uses MlKemApi, so forced platform mode throws here even when MlKemKeyBlob is
          // available.
          if (seed.Length != 64)
          {
            throw new CryptographicException("Invalid seed");
          }

          if (IsFipsEnforced())
          {
            throw new CryptographicException("MLKEM is not supported in FIPS compliant mode.");
          }

          if (IsPlatformProvider())
          {
            throw new CryptographicException("MLKEM is not supported in the platform implementation.");
          }

          return MlKemApi.GenerateKeyPairFromSeed(parameterSet, seed);
        default:
          throw new CryptographicException("Invalid parameter set");
      }
    }

    /// <summary>
    /// Same selection as GenerateMlKemKey: managed mode always uses MlKemApi; other allowed modes
    /// use MlKemKeyBlob when available and fall back to MlKemApi.
    /// </summary>
    public static byte[][] EncapsulateMlKem(byte[] publicKey)
    {
      if (IsFipsEnforced())
      {
        throw new CryptographicException("MLKEM is not supported in FIPS compliant mode.");
      }

      if (IsPlatformProvider() && !MlKemKeyBlob.IsAvailable())
      {
        throw new CryptographicException("MLKEM is not supported in the platform implementation.");
      }

      if (IsManagedProvider())
      {
        return MlKemApi.Encapsulate(publicKey);
      }

      if (MlKemKeyBlob.IsAvailable())
      {
        return MlKemKeyBlob.Encapsulate(publicKey);
      }

      return MlKemApi.Encapsulate(publicKey);
    }

    /// <summary>
    /// Decapsulation follows the same selection as EncapsulateMlKem.
    /// </summary>
    public static byte[] DecapsulateMlKem(byte[] privateKey, byte[] ciphertext)
    {
      if (IsFipsEnforced())
      {
        throw new CryptographicException("MLKEM is not supported in FIPS compliant mode.");
      }

      if (IsPlatformProvider() && !MlKemKeyBlob.IsAvailable())
      {
        throw new CryptographicException("MLKEM is not supported in the platform implementation.");
      }

      if (IsManagedProvider())
      {
        return MlKemApi.Decapsulate(privateKey, ciphertext);
      }

      if (MlKemKeyBlob.IsAvailable())
      {
        return MlKemKeyBlob.Decapsulate(privateKey, ciphertext);
      }

      return MlKemApi.Decapsulate(privateKey, ciphertext);
    }

    #endregion

    #region Random

    public void FillNonZeroRandom(byte[] buffer, int offset, int count)
    {
      // Uses this instance's own SecureRandomSource, so SetRandomAlgorithm must run first; the
      // static helpers below do not need it.
      AsRandom().FillNonZero(buffer, offset, count);
    }

    public void SetRandomAlgorithm(string algorithm)
    {
      // Replaces any previous engine with a new SecureRandomSource and passes the name through
      // unchanged, e.g. RandomAlgorithmRng or RandomAlgorithmHashDrbg.
      _algorithm = RandomGenerator;
      _engine = new SecureRandomSource();
      AsRandom().SelectAlgorithm(algorithm);
    }

    public static byte[] GenerateRandomBytes(int count)
    {
      // Static helpers go straight to SecureRandomSource and ignore instance state.
      return SecureRandomSource.GenerateRandomBytes(count);
    }

    public static void FillRandom(byte[] buffer)
    {
      FillRandom(buffer, 0, buffer.Length);
    }

    public static void FillRandom(byte[] buffer, int offset, int count)
    {
      SecureRandomSource.FillRandom(buffer, offset, count);
    }

    public static int GenerateRandomInt()
    {
      // Builds an int from four random bytes, first byte most significant, then clears the sign
      // bit so the result is in 0..int.MaxValue. E.g. bytes FF 00 00 01 give 0xFF000001, masked to
      // 0x7F000001.
      byte[] bytes = GenerateRandomBytes(4);
      int value = 0;
      for (int i = 0; i < 4; i++)
      {
        value = (value << 8) + (bytes[i] & 0xFF);
      }
      return value & int.MaxValue;
    }

    /// <summary>
    /// Gives a value in 0..bound−1. For a power of two the 31-bit draw is scaled: bound 8 with
    /// value 2^30 gives (8·2^30)&gt;&gt;31 = 4. Otherwise it redraws while bits − (bits % bound) +
    /// (bound − 1) wraps negative in unchecked arithmetic, which rejects draws in the last partial
    /// block below 2^31; e.g. bound 10 with bits int.MaxValue gives remainder 7 and a sum past
    /// int.MaxValue, so it draws again.
    /// </summary>
    public static int GenerateRandomBelow(int bound)
    {
      int value = GenerateRandomInt();
      int mask = bound - 1;
      if ((bound & mask) == 0)
      {
        value = (int)(((long)bound * (long)value) >> 31);
      }
      else
      {
        for (int bits = value; bits - (value = bits % bound) + mask < 0; bits = GenerateRandomInt())
        {
        }
      }
      return value;
    }

    #endregion

    #region Password-based key derivation

    public static byte[] DeriveKeyPbkdf2(string hashAlgorithm, byte[] password, byte[] salt, int iterations, int keyLength)
    {
      // The hash name is uppercased first. FIPS requires at least 16 bytes of salt; FIPS and
      // forced platform mode then need Windows for Pbkdf2Fips and throw elsewhere. Other modes
      // configure the managed deriver with keyLength converted from bytes to bits, e.g. 32 becomes
      // 256.
      hashAlgorithm = hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
      if (IsFipsEnforced() || IsPlatformProvider())
      {
        if (IsFipsEnforced() && salt.Length < 16)
        {
          throw new CryptographicException("Salt too short. FIPS mode requires that salt must be at least 16 bytes (128 bits), but the salt is only " + salt.Length + " bytes.");
        }
        if (LicenseChecker.IsWindows())
        {
          return Pbkdf2Fips.DeriveKey(iterations, hashAlgorithm, password, salt, keyLength);
        }
        throw new CryptographicException("FIPS compliant PBKDF2 is supported for Windows only.");
      }

      Pbkdf2Deriver deriver = new Pbkdf2Deriver();
      deriver.SetAlgorithmName(hashAlgorithm);
      deriver.SetKeyBits(keyLength * 8);
      deriver.SetPassword(password);
      deriver.SetIterationCount(iterations);
      deriver.SetSalt(salt);
      return deriver.DeriveKey();
    }

    public static byte[] DeriveKeyArgon2(int type, byte[] input, byte[] password, int passes, int memoryCost, int lanes, int hashLength)
    {
      // The shorter overload supplies an empty salt and empty associated data.
      return DeriveKeyArgon2(type, input, password, passes, memoryCost, lanes, hashLength, new byte[0], new byte[0]);
    }

    /// <summary>
    /// Argon2 exists here only as managed code, so FIPS and forced platform mode reject it; type is
    /// the 0, 1 or 2 from GetArgon2Type, and the whole input array is hashed.
    /// </summary>
    public static byte[] DeriveKeyArgon2(int type, byte[] input, byte[] password, int passes, int memoryCost, int lanes, int hashLength, byte[] salt, byte[] associatedData)
    {
      if (IsFipsEnforced())
      {
        throw new CryptographicException("Argon2 is not supported in FIPS mode.");
      }
      if (IsPlatformProvider())
      {
        throw new CryptographicException("Argon2 is not supported in this implementation.");
      }

      Argon2Hasher hasher = new Argon2Hasher();
      hasher.SetVariant(type);
      hasher.SetPasses(passes);
      hasher.SetMemoryCost(memoryCost);
      hasher.SetLanes(lanes);
      hasher.SetHashLength(hashLength);
      hasher.SetPassword(password);
      hasher.SetSalt(salt);
      hasher.SetAssociatedData(associatedData);
      return hasher.DeriveKey(input, 0, input.Length);
    }

    /// <summary>
    /// Case-insensitive: Argon2d is 0, Argon2i is 1, Argon2id is 2; other names throw.
    /// </summary>
    public static int GetArgon2Type(string name)
    {
      if (StringUtil.EqualsIgnoreCase(name, "Argon2d"))
      {
        return 0;
      }
      if (StringUtil.EqualsIgnoreCase(name, "Argon2i"))
      {
        return 1;
      }
      if (StringUtil.EqualsIgnoreCase(name, "Argon2id"))
      {
        return 2;
      }

      throw new CryptographicException("Unsupported Argon2 type.");
    }

    #endregion

    #region UMAC

    public byte[] GetUmacTag()
    {
      // Reads the tag from the UMAC engine that InitializeUmac created.
      return AsUmac().GetTag();
    }

    public void InitializeUmac(byte[] key)
    {
      InitializeUmac(key, 128);
    }

    /// <summary>
    /// UMAC is refused under FIPS and in forced platform mode, with the message naming which. A new
    /// engine is made only when the instance is not already set for UMAC; otherwise the existing
    /// engine is re-initialised with the new key and tag length, 128 bits by default.
    /// </summary>
    public void InitializeUmac(byte[] key, int tagBits)
    {
      if(!IsUmacAllowed())
      {
        throw new CryptographicException("UMAC is not supported in " + (IsFipsEnforced() ? "FIPS mode." : "this implementation."));
      }

      if (_algorithm != Umac)
      {
        _engine = new UmacTransform();
      }
      _algorithm = Umac;
      AsUmac().Initialize(key, tagBits);
    }

    public void UpdateUmac(byte[] data)
    {
      AsUmac().Update(data);
    }

    public void UpdateUmac(byte[] data, int offset, int count)
    {
      AsUmac().UpdateSegment(data, offset, count);
    }

    public void SetUmacNonce(byte[] nonce)
    {
      AsUmac().SetNonce(nonce);
    }

    #endregion

    #region BLAKE2s

    public static byte[] ComputeBlake2s(string algorithm, byte[] key, int outputBits, byte[] data)
    {
      // The algorithm name is passed on, so both blake2b and blake2s are accepted; every failure
      // comes back wrapped in MailException.
      CryptoProvider r = new CryptoProvider();
      try
      {
        // outputBits sets the digest length.
        r.SetBlake2Key(algorithm, key, outputBits);
        r.AppendBlake2Data(data, true);
        return r.FinalizeBlake2();
      }
      catch (System.Exception ex)
      {
        throw new MailException(ex);
      }
    }

    public void SetBlake2Key(string algorithm, byte[] key)
    {
      SetBlake2Key(algorithm, key, 256);
    }

    // This routine is not thread safe.
    public void SetBlake2Key(string algorithm, byte[] key, int outputBits)
    {
      // GetBlake2Type throws for names other than blake2b and blake2s before any engine exists;
      // HashProvider then gets the original name, the key and the output length in bits, 256 by
      // default.
      _algorithm = GetBlake2Type(algorithm);

      _engine = new HashProvider();
      AsBlake2().CreateHash(algorithm, key, outputBits);
    }

    public static int GetBlake2Type(string algorithm)
    {
      if (StringUtil.EqualsIgnoreCase(algorithm, "blake2b"))
      {
        return Blake2b;
      }
      if (StringUtil.EqualsIgnoreCase(algorithm, "blake2s"))
      {
        return Blake2s;
      }

      throw new CryptographicException("Unsupported BLAKE2 type.");
    }

    public void AppendBlake2Data(byte[] data, bool final)
    {
      // The whole array goes in as one chunk; final marks the last.
      AsBlake2().HashData(data, 0, data.Length, final);
    }

    public byte[] FinalizeBlake2()
    {
      return AsBlake2().GetHash();
    }
    #endregion

    #region Algorithm support

    /// <summary>
    /// Tri-state cache of platform support per id: 0 not yet probed, 1 supported, 2 unsupported.
    /// Hash ids 23–46, HMAC ids 47–54 and AesCmacId 60 share the array, which also serves as the
    /// lock object.
    /// </summary>
    private static readonly byte[] _supportCache = new byte[64];

    /// <summary>
    /// Tries the name as a hash, then as an HMAC, then as the exact string "AESCMAC"; the first
    /// match probes its platform class once under the lock and caches the answer for later calls. A
    /// name matching none throws MailException; the hash and HMAC setup methods validate names
    /// before they call it.
    /// </summary>
    public static bool IsHashSupported(string algorithm)
    {
      int id = GetHashId(algorithm);

      // hash algorithm
      if (id != -1)
      {
        lock (_supportCache)
        {
          if (_supportCache[id] == 0)
          {
            _supportCache[id] = PlatformHash.IsSupported(algorithm) ? (byte)1 : (byte)2;
          }
          return _supportCache[id] == 1;
        }
      }
      else
      {
        // keyed hash algorithm
        id = GetHmacId(algorithm);
        if (id != -1)
        {
          lock (_supportCache)
          {
            if (_supportCache[id] == 0)
            {
              _supportCache[id] = PlatformHmac.IsSupported(algorithm) ? (byte)1 : (byte)2;
            }
            return _supportCache[id] == 1;
          }
        }
        else
        if (algorithm.Equals("AESCMAC"))
        {
          id = AesCmacId;

          lock (_supportCache)
          {
            if (_supportCache[id] == 0)
            {
              _supportCache[id] = PlatformCmac.IsSupported(algorithm) ? (byte)1 : (byte)2;
            }
            return _supportCache[id] == 1;
          }
        }
      }
      throw new MailException(algorithm + " is not supported.");
    }

    /// <summary>
    /// True when SymmetricAlgorithmTransform handles the name and mode, otherwise whatever
    /// IsPlatformCipherSupported reports; key length and padding are not consulted. Unknown names
    /// throw MailException.
    /// </summary>
    public static bool IsSymmetricSupported(string algorithm, int keyLength, int ivLength, CipherMode mode, PaddingMode padding, string options)
    {
      int id = GetSymmetricId(algorithm);
      if (id != -1)
      {
        if (SymmetricAlgorithmTransform.IsSupported(algorithm, mode))
        {
          return true;
        }

        return IsPlatformCipherSupported(algorithm, ivLength, mode, options);
      }

      throw new MailException(algorithm + " is not supported.");
    }

    private static bool IsPlatformCipherSupported(string algorithm, int ivLength, CipherMode mode, string options)
    {
      // CCM and OCB names are refused outright although they map to the Aes id. On Windows,
      // AES-GCM needs a 12-byte IV, and AES accepts ECB, CBC, CTR and GCM, plus CFB with the 8-bit
      // feedback option or when CngCipherEngine.CfbSupported is true. Every other case, and every
      // non-Windows system, returns false.
      if (algorithm.Equals("aes-ccm") || algorithm.Equals("aes-ocb"))
      {
        return false;
      }

      int id = GetSymmetricId(algorithm);
      if (LicenseChecker.IsWindows())
      {
        if ((id == AesGcm) && (ivLength == 12))
        {
          return true;
        }
        else if ((id == Aes))
        {
          if ((mode == CipherMode.ECB) || (mode == CipherMode.CBC) || (mode == CipherModeCtr) || (mode == CipherModeGcm))
          {
            return true;
          }
          if (mode == CipherMode.CFB)
          {
            if (options.Contains("FeedbackSize=8"))
            {
              return true;
            }
            else
            {
              return CngCipherEngine.CfbSupported;
            }
          }
        }
      }
      return false;
    }

    public static bool IsNotFips()
    {
      return !IsFipsEnforced();
    }

    /// <summary>
    /// These gates read only the FIPS flag and provider mode: X25519, key wrap, SipHash and UMAC
    /// need automatic or managed mode, while key agreement, AEAD and authenticated encryption are
    /// blocked only by FIPS.
    /// </summary>
    public static bool IsX25519Allowed()
    {
      return !IsFipsEnforced() && !IsPlatformProvider();
    }
    
    public static bool IsKeyWrapAllowed()
    {
      return !IsFipsEnforced() && !IsPlatformProvider();
    }

    public static bool IsKeyAgreementAllowed()
    {
      return !IsFipsEnforced();
    }

    public static bool IsAeadAllowed()
    {
      return !IsFipsEnforced();
    }

    public static bool IsSipHashAllowed()
    {
      return !IsFipsEnforced() && !IsPlatformProvider();
    }

    /// <summary>
    /// DES depends solely on LicenseChecker.AllowDes, whatever the FIPS flag; Triple DES, PKCS #1
    /// v1.5 and SHA-1 signing are open outside FIPS, and inside it only with their LicenseChecker
    /// exceptions.
    /// </summary>
    public static bool IsDesAllowed()
    {
      return LicenseChecker.AllowDes;
    }

    public static bool IsTripleDesAllowed()
    {
      return !IsFipsEnforced() || LicenseChecker.AllowTripleDesInFips;
    }

    public static bool IsAuthenticatedEncryptionAllowed()
    {
      return !IsFipsEnforced();
    }

    public static bool IsUmacAllowed()
    {
      return !IsFipsEnforced() && !IsPlatformProvider();
    }

    public static bool IsPkcs1v15Allowed()
    {
      return !IsFipsEnforced() || LicenseChecker.AllowPkcs1v15InFips;
    }

    public static bool IsSha1SigningAllowed()
    {
      return !IsFipsEnforced() || LicenseChecker.AllowSha1SignaturesInFips;
    }
    #endregion

    #region Algorithm name to internal number conversion

    /// <summary>
    /// Accepts SHA names with or without a hyphen and truncated SHA-512 names with slash, hyphen or
    /// underscore; input is lowercased here as well. Unknown names give -1.
    /// </summary>
    private static int GetHashId(string algorithm)
    {
      algorithm = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      
      if (algorithm.Equals("sha1") || algorithm.Equals("sha-1"))
      {
        return Sha1;
      }
      else if (algorithm.Equals("md5"))
      {
        return Md5;
      }
      else if (algorithm.Equals("sha256") || algorithm.Equals("sha-256"))
      {
        return Sha256;
      }
      else if (algorithm.Equals("sha224") || algorithm.Equals("sha-224"))
      {
        return Sha224;
      }
      else if (algorithm.Equals("sha512") || algorithm.Equals("sha-512"))
      {
        return Sha512;
      }
      else if (algorithm.Equals("sha512/224") || algorithm.Equals("sha-512/224") || algorithm.Equals("sha512_224"))
      {
        return Sha512_224;
      }
      else if (algorithm.Equals("sha512/256") || algorithm.Equals("sha-512/256") || algorithm.Equals("sha512_256"))
      {
        return Sha512_256;
      }
      else if (algorithm.Equals("sha384") || algorithm.Equals("sha-384"))
      {
        return Sha384;
      }
      else if (algorithm.Equals("sha3_224") || algorithm.Equals("sha3-224"))
      {
        return Sha3_224;
      }
      else if (algorithm.Equals("sha3_256") || algorithm.Equals("sha3-256"))
      {
        return Sha3_256;
      }
      else if (algorithm.Equals("sha3_384") || algorithm.Equals("sha3-384"))
      {
        return Sha3_384;
      }
      else if (algorithm.Equals("sha3_512") || algorithm.Equals("sha3-512"))
      {
        return Sha3_512;
      }
      else if (algorithm.Equals("keccak224"))
      {
        return Keccak224;
      }
      else if (algorithm.Equals("keccak256"))
      {
        return Keccak256;
      }
      else if (algorithm.Equals("keccak384"))
      {
        return Keccak384;
      }
      else if (algorithm.Equals("keccak512"))
      {
        return Keccak512;
      }
      else if (algorithm.Equals("shake128"))
      {
        return Shake128;
      }
      else if (algorithm.Equals("shake256"))
      {
        return Shake256;
      }
      else if (algorithm.Equals("md4"))
      {
        return Md4;
      }
      else if (algorithm.Equals("md2"))
      {
        return Md2;
      }
      else if (algorithm.Equals("md5sha1"))
      {
        return Md5Sha1;
      }
      else if (algorithm.Equals("blake2b"))
      {
        return Blake2b;
      }
      else if (algorithm.Equals("blake2s"))
      {
        return Blake2s;
      }
      else if (algorithm.Equals("ripemd160") || algorithm.Equals("ripemd-160") || algorithm.Equals("md160"))
      {
        return Ripemd160;
      }
      return -1;
    }

    private static int GetHmacId(string algorithm)
    {
      string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      // Hyphens are removed after lowercasing, so "HMAC-SHA-256" becomes "hmacsha256"; unknown
      // names give -1.
      name = name.Replace("-", "");

      if (name.Equals("hmacsha1"))
      {
        return HmacSha1;
      }
      else if (name.Equals("hmacmd5"))
      {
        return HmacMd5;
      }
      else if (name.Equals("hmacsha256"))
      {
        return HmacSha256;
      }
      else if (name.Equals("hmacsha224"))
      {
        return HmacSha224;
      }
      else if (name.Equals("hmacsha384"))
      {
        return HmacSha384;
      }
      else if (name.Equals("hmacsha512"))
      {
        return HmacSha512;
      }
      else if (name.Equals("hmacripemd160"))
      {
        return HmacRipemd160;
      }
      else if (name.Equals("hmacblake2s"))
      {
        return HmacBlake2s;
      }

      return -1;
    }

    private static int GetSymmetricId(string algorithm)
    {
      string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);

      // aes-ccm and aes-ocb share the Aes id, so later code must check the name itself to tell
      // them apart; unknown names give -1.
      if (name.Equals("aes") || name.Equals("aes-ccm") || name.Equals("aes-ocb"))
      {
        return Aes;
      }
      else if (name.Equals("3des") || name.Equals("tripledes"))
      {
        return TripleDes;
      }
      else if (name.Equals("des"))
      {
        return Des;
      }
      else if (name.Equals("rc2"))
      {
        return Rc2;
      }
      else if (name.Equals("cast5") || name.Equals("cast128"))
      {
        return Cast5;
      }
      else if (name.Equals("blowfish"))
      {
        return Blowfish;
      }
      else if (name.Equals("twofish"))
      {
        return Twofish;
      }
      else if (name.Equals("idea"))
      {
        return Idea;
      }
      else if (name.Equals("rc4") || name.Equals("arcfour"))
      {
        return Rc4;
      }
      else if (name.Equals("tea"))
      {
        return Tea;
      }
      else if (name.Equals("xtea") || name.Equals("blocktea"))
      {
        return Xtea;
      }
      else if (name.Equals("xxtea") || name.Equals("correctedblocktea"))
      {
        return Xxtea;
      }
      else if (name.Equals("rijndael"))
      {
        return Rijndael;
      }
      else if (name.Equals("chacha20"))
      {
        return ChaCha20;
      }
      else if (name.Equals("salsa20"))
      {
        return Salsa20;
      }
      else if (name.Equals("aes-gcm"))
      {
        return AesGcm;
      }
      else if (name.Equals("chacha20-poly1305"))
      {
        return ChaCha20Poly1305;
      }

      return -1;
    }

    /// <summary>
    /// Reverse of GetSymmetricId with one canonical name per id; unknown ids give the empty string,
    /// which GetBlockBitsByName then maps to -1.
    /// </summary>
    private static string GetSymmetricName(int id)
    {
      if (id == Aes)
      {
        return "aes";
      }
      else if (id == TripleDes)
      {
        return "3des";
      }
      else if (id == Des)
      {
        return "des";
      }
      else if (id == Rc2)
      {
        return "rc2";
      }
      else if (id == Cast5)
      {
        return "cast5";
      }
      else if (id == Blowfish)
      {
        return "blowfish";
      }
      else if (id == Twofish)
      {
        return "twofish";
      }
      else if (id == Idea)
      {
        return "idea";
      }
      else if (id == Rc4)
      {
        return "rc4";
      }
      else if (id == Tea)
      {
        return "tea";
      }
      else if (id == Xtea)
      {
        return "xtea";
      }
      else if (id == Xxtea)
      {
        return "xxtea";
      }
      else if (id == Rijndael)
      {
        return "rijndael";
      }
      else if (id == ChaCha20)
      {
        return "chacha20";
      }
      else if (id == Salsa20)
      {
        return "salsa20";
      }
      else if (id == AesGcm)
      {
        return "aes-gcm";
      }
      else if (id == ChaCha20Poly1305)
      {
        return "chacha20-poly1305";
      }

      return "";
    }

    /// <summary>
    /// Key size in bits per name, e.g. 256 for aes and 128 for 3des; -1 for unknown names.
    /// </summary>
    public static int GetSymmetricKeySize(string algorithm)
    {
      string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      
      if (name.Equals("aes") || name.Equals("aes-ccm") || name.Equals("aes-ocb"))
      {
        return 256;
      }
      else if (name.Equals("3des") || name.Equals("tripledes"))
      {
        return 128;
      }
      else if (name.Equals("des"))
      {
        return 64;
      }
      else if (name.Equals("rc2"))
      {
        return 64;
      }
      else if (name.Equals("cast5") || name.Equals("cast128"))
      {
        return 128;
      }
      else if (name.Equals("blowfish"))
      {
        return 128;
      }
      else if (name.Equals("twofish"))
      {
        return 256;
      }
      else if (name.Equals("idea"))
      {
        return 128;
      }
      else if (name.Equals("rc4") || name.Equals("arcfour"))
      {
        return 128;
      }
      else if (name.Equals("tea"))
      {
        return 128;
      }
      else if (name.Equals("xtea") || name.Equals("blocktea"))
      {
        return 128;
      }
      else if (name.Equals("xxtea") || name.Equals("correctedblocktea"))
      {
        return 128;
      }
      else if (name.Equals("rijndael"))
      {
        return 256;
      }
      else if (name.Equals("chacha20"))
      {
        return 256;
      }
      else if (name.Equals("salsa20"))
      {
        return 256;
      }
      else if (name.Equals("aes-gcm"))
      {
        return 256;
      }
      else if (name.Equals("chacha20-poly1305"))
      {
        return 256;
      }

      return -1;
    }

    public static int GetSymmetricBlockBits(int id)
    {
      return GetBlockBitsByName(GetSymmetricName(id));
    }

    /// <summary>
    /// Block size in bits per name; chacha20 and salsa20 report 512, rc4 reports 64, and the AEAD
    /// names report 128.
    /// </summary>
    public static int GetBlockBitsByName(string algorithm)
    {
      string name = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);

      if (name.Equals("aes") || name.Equals("aes-ccm") || name.Equals("aes-ocb"))
      {
        return 128;
      }
      else if (name.Equals("3des") || name.Equals("tripledes"))
      {
        return 64;
      }
      else if (name.Equals("des"))
      {
        return 64;
      }
      else if (name.Equals("rc2"))
      {
        return 64;
      }
      else if (name.Equals("cast5") || name.Equals("cast128"))
      {
        return 64;
      }
      else if (name.Equals("blowfish"))
      {
        return 64;
      }
      else if (name.Equals("twofish"))
      {
        return 128;
      }
      else if (name.Equals("idea"))
      {
        return 64;
      }
      else if (name.Equals("rc4") || name.Equals("arcfour"))
      {
        return 64;
      }
      else if (name.Equals("tea"))
      {
        return 64;
      }
      else if (name.Equals("xtea") || name.Equals("blocktea"))
      {
        return 64;
      }
      else if (name.Equals("xxtea") || name.Equals("correctedblocktea"))
      {
        return 64;
      }
      else if (name.Equals("rijndael"))
      {
        return 128;
      }
      else if (name.Equals("chacha20"))
      {
        return 512;
      }
      else if (name.Equals("salsa20"))
      {
        return 512;
      }
      else if (name.Equals("aes-gcm"))
      {
        return 128;
      }
      else if (name.Equals("chacha20-poly1305"))
      {
        return 128;
      }

      return -1;
    }

    #endregion

    #region Key size checking

    public static bool IsSymmetricKeySizeValid(string algorithm, int bits)
    {
      return IsSymmetricKeySizeValidById(GetSymmetricId(algorithm), bits);
    }

    /// <summary>
    /// Checks bits against a per-id minimum, maximum and step, with step 0 meaning no step test.
    /// Rijndael accepts 128, 192 or 256, and XXTEA any multiple of 32 from 64 up. An unknown id
    /// (-1) keeps all three at 0, so only 0 bits passes.
    /// </summary>
    public static bool IsSymmetricKeySizeValidById(int id, int bits)
    {
      int min = 0;
      int max = 0;
      int step = 0;
      if ((id == Aes) || (id == AesGcm))
      {
        min = 128;
        max = 128;
        step = 0;
      }
      else
      if (id == Des)
      {
        min = 64;
        max = 64;
        step = 0;
      }
      else
      if (id == Idea)
      {
        min = 64;
        max = 64;
        step = 0;
      }
      else
      if (id == Rc2)
      {
        min = 64;
        max = 64;
        step = 0;
      }
      else
      if (id == Rc4)
      {
        min = 8;
        max = 2048;
        step = 8;
      }
      else
      if (id == TripleDes)
      {
        min = 64;
        max = 64;
        step = 0;
      }
      else
      if (id == Blowfish)
      {
        min = 64;
        max = 64;
        step = 0;
      }
      else
      if (id == Twofish)
      {
        min = 128;
        max = 128;
        step = 0;
      }
      else
      if (id == Cast5)
      {
        min = 64;
        max = 64;
        step = 0;
      }
      else
      if (id == Tea)
      {
        min = 64;
        max = 64;
        step = 0;
      }
      else
      if (id == Xtea)
      {
        min = 64;
        max = 64;
        step = 0;
      }
      else
      if (id == Xxtea)
      {
        min = 64;
        max = int.MaxValue;
        step = 32;
      }
      else
      if (id == Rijndael)
      {
        min = 128;
        max = 256;
        step = 64;
      }
      else
      if ((id == ChaCha20) || (id == ChaCha20Poly1305))
      {
        min = 512;
        max = 512;
        step = 0;
      }
      else
      if (id == Salsa20)
      {
        min = 512;
        max = 512;
        step = 0;
      }

      // RC4 and both ChaCha ids are exempted in the switch and Salsa20 in the default branch, so
      // these four always return true and their ranges above are never tested.
      switch (id)
      {
        case Rc4:
          break;
        case ChaCha20:
          break;
        case ChaCha20Poly1305:
          break;
        default:
          if (id != Salsa20)
          {
            if ((bits < min) || (bits > max) || ((step != 0) && ((bits % step) != 0)))
            {
              return false;
            }
          }
          break;
      }
      return true;
    }

    public static bool IsCipherSizeValid(string algorithm, int bits)
    {
      return IsCipherSizeValidById(GetSymmetricId(algorithm), bits);
    }

    /// <summary>
    /// Same min/max/step test with different ranges and no exemptions. AES and Rijndael accept 128,
    /// 192 or 256 (160 fails since 160 % 64 is 32); Triple DES accepts 128 or 192; AES-GCM any
    /// multiple of 8 from 128 to 256. RC2, RC4, Blowfish and CAST5 raise their minimum to 112
    /// unless LicenseChecker.AllowWeakKeys is set; Blowfish's step of 1 allows any bit count in
    /// range.
    /// </summary>
    public static bool IsCipherSizeValidById(int id, int bits)
    {
      int min = 0;
      int max = 0;
      int step = 0;
      if ((id == Aes) || (id == Rijndael))
      {
        min = 128;
        max = 256;
        step = 64;
      }
      else
      if (id == AesGcm)
      {
        min = 128;
        max = 256;
        step = 8;
      }
      else
      if (id == Des)
      {
        min = 64;
        max = 64;
        step = 0;
      }
      else
      if (id == Idea)
      {
        min = 128;
        max = 128;
        step = 0;
      }
      else
      if (id == Rc2)
      {
        min = LicenseChecker.AllowWeakKeys ? 8 : 112;
        max = 128;
        step = 8;
      }
      else
      if (id == Rc4)
      {
        min = LicenseChecker.AllowWeakKeys ? 8 : 112;
        max = 2048;
        step = 8;
      }
      else
      if (id == TripleDes)
      {
        min = 128;
        max = 192;
        step = 64;
      }
      else
      if (id == Blowfish)
      {
        min = LicenseChecker.AllowWeakKeys ? 32 : 112;
        max = 448;
        step = 1;
      }
      else
      if (id == Twofish)
      {
        min = 128;
        max = 256;
        step = 8;
      }
      else
      if (id == Cast5)
      {
        min = LicenseChecker.AllowWeakKeys ? 40 : 112;
        max = 128;
        step = 8;
      }
      else
      if ((id == Tea) || (id == Xtea) || (id == Xxtea))
      {
        min = 128;
        max = 128;
        step = 0;
      }
      else
      if ((id == ChaCha20) || (id == ChaCha20Poly1305))
      {
        min = 256;
        max = 256;
        step = 0;
      }
      else
      if (id == Salsa20)
      {
        min = 128;
        max = 256;
        step = 128;
      }

      if ((bits < min) || (bits > max) || ((step != 0) && ((bits % step) != 0)))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Shorter input is left-padded with zero bytes and longer input keeps its last length bytes:
    /// for length 4, 01 02 gives 00 00 01 02 and 01 02 03 04 05 gives 02 03 04 05. Empty or
    /// already-sized input is returned as the same array, not a copy.
    /// </summary>
    public static byte[] PadOrTrimBytes(int length, byte[] data)
    {
      if (data.Length == 0)
      {
        return data;
      }
      if (data.Length == length)
      {
        return data;
      }
      if (data.Length < length)
      {
        byte[] result = new byte[length];
        System.Array.Copy(data, 0, result, length - data.Length, data.Length);
        return result;
      }
      else
      {
        byte[] result = new byte[length];
        System.Array.Copy(data, data.Length - length, result, 0, length);
        return result;
      }
    }
    #endregion
  }
}
