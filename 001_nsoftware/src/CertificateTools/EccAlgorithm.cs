/*
 * Provides elliptic-curve signing, verification, key agreement and hybrid encryption for one key
 * held in keyParameters. The ECDSA entry points hash the data where needed and call SignHashCore
 * or VerifyHashCore. Keys for which _v3 is true go instead to SignWithCurve or VerifyWithCurve,
 * which dispatch to the Ed25519 or Ed448 routines. Key agreement runs through ComputeSharedSecret,
 * then a TLS PRF, a concatenation KDF, or a hash or HMAC. Encryption must start with
 * ConfigureEncryption, which stores the KDF, cipher and MAC choices and keys the cipher through
 * InitializeCipher; the stream and Final methods then share pendingData, ephemeralPublicKey,
 * cipher and hmac between calls.
 */
namespace CertificateTools  {
 using System;
 using System.Security.Cryptography;

 /// <summary>
 /// Each instance keeps one key plus per-message encryption state in fields, so one instance should
 /// run only one encryption or decryption at a time.
 /// </summary>
 internal class EccAlgorithm : AsymmetricAlgorithm {

  /// <summary>
  /// 0 writes the signature as r followed by s, each padded to the order's byte length; any other
  /// value hands r and s to BigNumberConverter._Fjd. On signing, only value 1 lets
  /// reduceHashModOrder take effect.
  /// </summary>
  private int formatMode;
  /// <summary>
  /// Passed to CurveParameters._IYd by ImportParameters and ValidateKey.
  /// </summary>
  private bool strictValidation;
  /// <summary>
  /// When set, a hash that FieldElement._Pig flags against the order is reduced modulo the order
  /// instead of losing its excess bits. Signing applies this only when formatMode is 1;
  /// verification applies it only to signatures that were split into raw halves.
  /// </summary>
  private bool reduceHashModOrder;
  /// <summary>
  /// InitializeCipher maps 0 to 4 onto SHA1, SHA224, SHA256, SHA384 and SHA512; any other value
  /// throws.
  /// </summary>
  private int kdfHashAlgorithm;
  /// <summary>
  /// 0 is AES-CBC, 1 is 3DES-CBC, 2 is XOR with a derived keystream, and 3 is AES-GCM; the stream
  /// methods test for GCM by comparing against 3.
  /// </summary>
  private int encryptionAlgorithm;
  /// <summary>
  /// MAC key size in bits. Zero or less makes InitializeCipher fall back to 16 bytes for GCM or to
  /// the HMAC output size otherwise.
  /// </summary>
  private int macKeySize;
  /// <summary>
  /// The stream methods reserve these bytes for the GCM tag at the end of the ciphertext;
  /// InitializeCipher also uses it as the fallback GCM MAC key length.
  /// </summary>
  private const int GcmTagLength = 16;
  /// <summary>
  /// 0 runs the X9.63 counter from 0 to one below the block count; any other value runs it from 1
  /// to the block count, so both give the same number of digests.
  /// </summary>
  private int kdfCounterStart;
  /// <summary>
  /// Passed as the cofactor flag to ComputeSharedSecret during ECIES key setup; only
  /// ComputeSharedPoints reads it.
  /// </summary>
  private bool useCofactor;
  /// <summary>
  /// Fed into every X9.63 digest for the non-GCM ciphers; GCM uses the ephemeral key in this
  /// position instead.
  /// </summary>
  private byte[] kdfSharedInfo;
  /// <summary>
  /// ComputeMac adds these bytes to the HMAC after the ciphertext and before the optional
  /// bit-length field.
  /// </summary>
  private byte[] macSharedInfo;
  /// <summary>
  /// CBC IV; when null or empty, InitializeCipher uses a new zero-filled array one block long.
  /// </summary>
  private byte[] initVector;
  /// <summary>
  /// Set by InitializeCipher and cleared by EncryptFinal and EncryptXor; EncryptStreamBlocks throws
  /// while it is null.
  /// </summary>
  private SymmetricCipher cipher;
  private string cipherName;
  /// <summary>
  /// Builds up over ciphertext across stream calls. ConfigureEncryption creates it for every
  /// algorithm except GCM, and InitializeCipher keys it.
  /// </summary>
  private HmacFunction hmac;
  private string hmacName;
  /// <summary>
  /// On encryption, the encoded ephemeral public key still waiting to be written out, nulled once
  /// emitted. On decryption, the leading ciphertext bytes collected so far, until
  /// ephemeralKeyLength of them are present.
  /// </summary>
  private byte[] ephemeralPublicKey;
  /// <summary>
  /// Bytes carried between stream calls. On encryption this is the tail shorter than one block; on
  /// decryption it is the held-back last block plus the tag.
  /// </summary>
  private byte[] pendingData;
  /// <summary>
  /// Byte length of the ephemeral public key that starts every ciphertext. ConfigureEncryption
  /// computes it for decryption, and EncryptXor takes it from the generated key.
  /// </summary>
  private int ephemeralKeyLength;
  /// <summary>
  /// Selects DeriveKeyX963Truncated, whose final digest copies length % hashLength bytes rather
  /// than the rest of the buffer.
  /// </summary>
  private bool useTruncatedKdf;
  /// <summary>
  /// When set, non-XOR ciphers skip copying the MAC slice of the key material, so macKey stays
  /// zero-filled when it is used.
  /// </summary>
  private bool omitMacKey;
  /// <summary>
  /// 32 bytes of encoded R followed by 32 bytes of S.
  /// </summary>
  private const int Ed25519SignatureLength = 64;
  /// <summary>
  /// 57 bytes of R, then 56 bytes of S, then a final byte that signing sets to zero and
  /// verification requires to be zero.
  /// </summary>
  private const int Ed448SignatureLength = 114;
  private const string BadKeyLength = "Bad key parameter length";
  private const string BadPublicKeyLength = "Bad public key parameter length";
  private const string BadSignatureLength = "Bad signature parameter length";
  private const string BadHashLength = "Bad message hash length";
  private const string BadContextLength = "Bad context parameter length";

  /// <summary>
  /// Returns the only implementation that CreateByName accepts.
  /// </summary>
  public static AsymmetricAlgorithm Create() {
   return CreateByName("ECC");
  }

  /// <summary>
  /// The comparison is ordinal and case-sensitive, so "ecc" throws. A null name throws
  /// NullReferenceException from the Equals call.
  /// </summary>
  public static AsymmetricAlgorithm CreateByName(string name) {
   if (name.Equals("ECC")) {
    return new EccAlgorithm();
   }
   throw new CryptographicException("ECC implementation " + name + " is not supported.");
  }

  /// <summary>
  /// Starts without key material; the key size stored in _FdD is used when ExportParameters or the
  /// encryption paths generate keys.
  /// </summary>
  private CurveParameters keyParameters = new CurveParameters();
  /// <summary>
  /// AES key size in bits; 256 gives a 32-byte key in InitializeCipher. ConfigureEncryption
  /// overwrites it.
  /// </summary>
  private int symmetricKeySize = 256;
  /// <summary>
  /// Padding for the CBC ciphers; the GCM setup passes PaddingMode.None instead.
  /// </summary>
  private PaddingMode paddingMode = PaddingMode.PKCS7;
  /// <summary>
  /// Starts as true. While true, InitializeCipher prefixes the ephemeral key to the secret before
  /// the KDF, ComputeMac appends an 8-byte bit length, and XOR takes the MAC key from the front of
  /// the key material.
  /// </summary>
  private bool prependEphemeralKey = true;

  public EccAlgorithm() {

  }

  /// <summary>
  /// Read by SignHashCore on the next signature. Verification ignores it and detects the layout
  /// from the signature itself.
  /// </summary>
  public void SetFormatMode(int mode) {
   formatMode = mode;
  }

  public void SetStrictValidation(bool strict) {
   strictValidation = strict;
  }

  public bool IsStrictValidation() {
   return strictValidation;
  }

  /// <summary>
  /// Sets the size used by ExportParameters, ConfigureEncryption and EncryptXor when they generate
  /// a key pair.
  /// </summary>
  public void SetKeySize(int size) {
   keyParameters._FdD = size;
  }

  public int GetKeySize() {
   return keyParameters._FdD;
  }

  public override void FromXmlString(string xmlString) {

  }

  public override string ToXmlString(bool includePrivateParameters) {
   return "";
  }

  public CurveParameters GetParameters() {
   return keyParameters;
  }

  /// <summary>
  /// If _Zfb reports no key yet, a key pair of the configured size is generated first, so the first
  /// export can create the key. The result is a separate CurveParameters filled by _FZD, including
  /// private parts only on request.
  /// </summary>
  public CurveParameters ExportParameters(bool includePrivateParameters) {
   if (!keyParameters._Zfb())
   {
    keyParameters = CurveParameters._xxg(keyParameters._FdD);
   }
   CurveParameters exported = new CurveParameters();
   exported._FZD(keyParameters, includePrivateParameters);
   return exported;
  }

  /// <summary>
  /// The stored key is overwritten only after _IYd accepts the input, so a rejected import leaves
  /// the previous key in place; the copy keeps the private parts.
  /// </summary>
  public void ImportParameters(CurveParameters parameters) {
   if (!parameters._IYd(strictValidation))
   {
    throw new CryptographicException("Specified ECC parameters are invalid.");
   }
   keyParameters._FZD(parameters, true);
  }

  /// <summary>
  /// For _v3 keys the raw data goes unhashed to SignWithCurve with an empty context. Other keys are
  /// hashed with the named algorithm and signed through SignHash.
  /// </summary>
  public byte[] SignDataWithHashName(byte[] data, string hashName) {
   if (keyParameters._v3())
   {
    return SignWithCurve(data, false, EmptyBytes);
   }
   return SignHash(HashFunction.ComputeHash(hashName, data));
  }

  /// <summary>
  /// Same split as SignDataWithHashName, but non-_v3 keys are hashed with DefaultHashAlgorithm.
  /// </summary>
  public byte[] SignData(byte[] data) {
   if (keyParameters._v3())
   {
    return SignWithCurve(data, false, EmptyBytes);
   }
   HashAlgorithm hasher = new DefaultHashAlgorithm();
   return SignHash(hasher.ComputeHash(data));
  }

  /// <summary>
  /// Must use the same hash as SignData, so a signature made through SignDataWithHashName with
  /// another hash will not verify here.
  /// </summary>
  public bool VerifyData(byte[] data, byte[] signature) {
   if (keyParameters._v3())
   {
    return VerifyWithCurve(data, signature, false, EmptyBytes);
   }
   HashAlgorithm hasher = new DefaultHashAlgorithm();
   return VerifyHash(hasher.ComputeHash(data), signature);
  }

  /// <summary>
  /// Makes no _v3 check of its own. VerifyHash does, so for such keys the computed hash is verified
  /// as a prehashed message.
  /// </summary>
  public bool VerifyDataWithHash(byte[] data, byte[] signature, HashAlgorithm hashAlgorithm) {
   return VerifyHash(hashAlgorithm.ComputeHash(data), signature);
  }

  /// <summary>
  /// For _v3 keys the input is treated as prehashed, so the Ph routines require exactly 64 bytes.
  /// Other keys need both public coordinates and the private scalar before SignHashCore runs.
  /// </summary>
  public byte[] SignHash(byte[] hash) {
   if (keyParameters._v3())
   {
    return SignWithCurve(hash, true, EmptyBytes);
   }
   if (hash == null)
   {
    throw new ArgumentNullException("rgbHash");
   }
   if (keyParameters._spF == null || keyParameters._zqB == null)
   {
    throw new CryptographicException("Specified ECC parameters are invalid.");
   }
   if (keyParameters._tnF == null)
   {
    throw new CryptographicException("Cannot sign without a private key.");
   }
   return SignHashCore(hash);
  }

  /// <summary>
  /// The null checks follow the _v3 branch, so they apply only to the ECDSA path.
  /// </summary>
  public bool VerifyHash(byte[] hash, byte[] signature) {
   if (keyParameters._v3())
   {
    return VerifyWithCurve(hash, signature, true, EmptyBytes);
   }
   if (hash == null)
   {
    throw new ArgumentNullException("rgbHash");
   }
   if (signature == null)
   {
    throw new ArgumentNullException("rgbSignature");
   }
   if (keyParameters._spF == null || keyParameters._zqB == null)
   {
    throw new CryptographicException("Specified ECC parameters are invalid.");
   }
   return VerifyHashCore(hash, signature);
  }

  /// <summary>
  /// kdf selects the path in DeriveKeyMaterialCore: 12 is the TLS PRF, 99 the raw secret, and
  /// anything else goes to HashSharedSecret.
  /// </summary>
  public byte[] DeriveKeyMaterial(CurveParameters peerKey, int kdf, byte[] prepend, byte[] append, byte[] hmacKey) {
   return DeriveKeyMaterialCore(peerKey, kdf, prepend, append, hmacKey);
  }

  /// <summary>
  /// A null or empty hash name becomes SHA256 before the concatenation KDF runs.
  /// </summary>
  public byte[] DeriveKeyConcat(CurveParameters peerKey, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo) {
   if ((hashName == null) || (hashName.Length == 0))
   {
    hashName = "SHA256";
   }
   return DeriveKeyConcatCore(peerKey, hashName, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
  }

  public override string SignatureAlgorithm {
   get {
    return "ECDsa";
   }
  }

  public override string KeyExchangeAlgorithm {
   get {
    return null;
   }
  }

  ~EccAlgorithm() {
  }

  protected override void Dispose(bool disposing) {

  }

  /// <summary>
  /// Runs before every ECDSA signature, verification and key derivation. A missing or rejected
  /// domain and a rejected key raise different messages.
  /// </summary>
  private void ValidateKey() {
   if ((keyParameters._4NF() == null) || !keyParameters._4NF()._E8I())
   {
    throw new CryptographicException("Invalid curve parameters");
   }
   if (!keyParameters._IYd(strictValidation))
   {
    throw new CryptographicException("The key is invalid");
   }
  }

  /// <summary>
  /// ECDSA signing over the domain of keyParameters: pick a nonce k, set r to the x coordinate of
  /// k·G mod n, and set s to k⁻¹(h + d·r) mod n.
  /// </summary>
  private byte[] SignHashCore(byte[] hash) {
   CurveDomain domain = keyParameters._4NF();
   byte[] orderBytes      = domain._cD;
   byte[] primeBytes      = domain._8PC;
   byte[] privateKeyBytes = keyParameters._tnF;
   byte[] coefABytes      = domain._JDF;
   byte[] coefBBytes      = domain._dzB;
   byte[] baseXBytes      = domain._r0G;
   byte[] baseYBytes      = domain._u5H;
   int curveFlags         = domain._SgH;
   int fieldType          = domain._FlJ;
   // Every domain value and the private scalar must be present and non-empty; otherwise the method
   // throws before any arithmetic.
   if (orderBytes == null || orderBytes.Length == 0 ||
    primeBytes == null || primeBytes.Length == 0 ||
    privateKeyBytes == null || privateKeyBytes.Length == 0 ||
    coefABytes == null || coefABytes.Length == 0 ||
    coefBBytes == null || coefBBytes.Length == 0 ||
    baseXBytes == null || baseXBytes.Length == 0 ||
    baseYBytes == null || baseYBytes.Length == 0)
   {
    throw new CryptographicException("Bad key material.");
   }
   ValidateKey();
   FieldElement hashValue = new FieldElement();
   FieldElement baseX = new FieldElement();
   FieldElement baseY = new FieldElement();
   FieldElement coefA = new FieldElement();
   FieldElement coefB = new FieldElement();
   FieldElement order = new FieldElement();
   FieldElement prime = new FieldElement();
   FieldElement privateKey = new FieldElement();
   FieldElement r = new FieldElement();
   FieldElement s = new FieldElement();
   FieldElement pointX = new FieldElement();
   FieldElement pointY = new FieldElement();
   FieldElement nonce = new FieldElement();
   FieldElement nonceInverse = new FieldElement();
   FieldElement temp = new FieldElement();
   // The prime and order are parsed as plain integers; the coordinates and coefficients go through
   // CurveDomain._iZA together with the prime.
   FieldElement._ixF(primeBytes, 0, primeBytes.Length, prime);
   FieldElement._ixF(orderBytes, 0, orderBytes.Length, order);
   CurveDomain._iZA(baseXBytes, prime, ref baseX);
   CurveDomain._iZA(baseYBytes, prime, ref baseY);
   CurveDomain._iZA(coefABytes, prime, ref coefA);
   CurveDomain._iZA(coefBBytes, prime, ref coefB);
   // Byte length of the order, rounded up from its bit count: a 256-bit order gives (256+7)>>3 =
   // 32, and a 521-bit order gives 66.
   int orderLength = FieldElement._M3j(order) + 7 >> 3;
   FieldElement._ixF(hash, 0, hash.Length, hashValue);
   FieldElement._ixF(privateKeyBytes, 0, privateKeyBytes.Length, privateKey);
   // Either reduce an oversized hash modulo the order, or hand the count of excess hash bits to
   // FieldElement._s2h.
   if (formatMode == 1 && reduceHashModOrder)
   {
    if (FieldElement._Pig(hashValue, order))
    {
     FieldElement._oVG(hashValue, order, ref temp);
     FieldElement._GAA(ref hashValue, temp);
    }
   }
   else
   {
    // Example: a 64-byte hash against a 256-bit order gives 512−256 = 256 excess bits; a 32-byte
    // hash against the same order gives 0 and is left unchanged.
    int excessBits = (hash.Length << 3) - FieldElement._M3j(order);
    if (excessBits > 0)
    {
     FieldElement._s2h(hashValue, excessBits);
    }
   }
   byte[] rBytes;
   byte[] sBytes;
   byte[] signature;
   // Retries with a new nonce until r is non-zero, since r = 0 is not a valid signature.
   do
   {
    // The size argument comes from the order length: a 32-byte order gives (32+3)>>2 = 8.
    FieldElement._q3c(nonce, orderLength + 3 >> 2);
    FieldElement._oVG(nonce, order, ref temp);
    // When the nonce reduced mod n is zero, _thc builds the nonce from that zero and the constant
    // 1, so a zero result is never used as the nonce.
    if (FieldElement._F8G(temp))
    {
     FieldElement._thc(temp, 1U, nonce);
    }
    else
    {
     FieldElement._GAA(ref nonce, temp);
    }
    // One of two field-type codes chooses the point multiplication routine; any other code throws.
    if (fieldType == 24577)
    {
     PointArithmetic._Lti(baseX, baseY, prime, coefA, nonce, curveFlags, ref pointX, ref pointY);
    }
    else if (fieldType == 24578)
    {
     PointArithmetic._vie(baseX, baseY, coefA, coefB, prime, nonce, curveFlags, ref pointX, ref pointY);
    }
    else
    {
     throw new CryptographicException("Unsupported field");
    }
    FieldElement._oVG(pointX, order, ref r);
   }
   while (FieldElement._F8G(r));
   // s is computed with pointX and pointY reused as scratch: invert k mod n, multiply d by r, add
   // h, multiply by k⁻¹, and reduce mod n.
   FieldElement._aAh(nonce, order, ref temp, ref nonceInverse);
   FieldElement._c2D(privateKey, r, ref pointY);
   FieldElement._1lI(pointY, hashValue, pointX);
   FieldElement._c2D(pointX, nonceInverse, ref pointY);
   FieldElement._oVG(pointY, order, ref s);
   // Each half is padded to orderLength, so with a 32-byte order the raw form is always 64 bytes.
   rBytes = PointArithmetic._Cah(r, orderLength);
   sBytes = PointArithmetic._Cah(s, orderLength);
   if (formatMode == 0)
   {
    signature = new byte[rBytes.Length + sBytes.Length];
    Array.Copy(rBytes, 0, signature, 0            , rBytes.Length);
    Array.Copy(sBytes, 0, signature, rBytes.Length, sBytes.Length);
   }
   else
   {
    signature = BigNumberConverter._Fjd(rBytes, sBytes);
   }
   return signature;
  }

  /// <summary>
  /// ECDSA verification: accept when u1·G + u2·Q has an x coordinate that equals r mod n, where u1
  /// = h·s⁻¹ and u2 = r·s⁻¹ mod n.
  /// </summary>
  private bool VerifyHashCore(byte[] hash, byte[] signature) {
   CurveDomain domain = keyParameters._4NF();
   ValidateKey();
   BytePair parts = new BytePair();
   // If BigNumberConverter._yLg cannot parse the signature, it is split into two raw halves
   // instead. A 64-byte input gives 32 and 32 bytes; a 65-byte input gives 32 and 33.
   bool isEncoded = BigNumberConverter._yLg(signature, parts);
   if (!isEncoded)
   {
    int firstLength = signature.Length >> 1;
    int secondLength = signature.Length - firstLength;
    // Only an empty signature makes the second half zero bytes long; it is rejected rather than
    // thrown on.
    if (secondLength <= 0)
    {
     return false;
    }
    parts.FirstBytes = new byte[firstLength];
    parts.SecondBytes = new byte[secondLength];
    Array.Copy(signature, 0, parts.FirstBytes, 0, firstLength);
    Array.Copy(signature, firstLength, parts.SecondBytes, 0, secondLength);
   }
   byte[] orderBytes   = domain._cD;
   byte[] primeBytes   = domain._8PC;
   byte[] coefABytes   = domain._JDF;
   byte[] coefBBytes   = domain._dzB;
   byte[] baseXBytes   = domain._r0G;
   byte[] baseYBytes   = domain._u5H;
   byte[] publicXBytes = keyParameters._spF;
   byte[] publicYBytes = keyParameters._zqB;
   int curveFlags      = domain._SgH;
   int fieldType       = domain._FlJ;
   if (orderBytes == null || orderBytes.Length == 0 ||
    primeBytes == null || primeBytes.Length == 0 ||
    coefABytes == null || coefABytes.Length == 0 ||
    coefBBytes == null || coefBBytes.Length == 0 ||
    baseXBytes == null || baseXBytes.Length == 0 ||
    baseYBytes == null || baseYBytes.Length == 0 ||
    publicXBytes == null || publicXBytes.Length == 0 ||
    publicYBytes == null || publicYBytes.Length == 0)
   {
    throw new CryptographicException("Bad key material.");
   }
   FieldElement hashValue = new FieldElement();
   FieldElement baseX = new FieldElement();
   FieldElement baseY = new FieldElement();
   FieldElement coefA = new FieldElement();
   FieldElement coefB = new FieldElement();
   FieldElement order = new FieldElement();
   FieldElement prime = new FieldElement();
   FieldElement publicX = new FieldElement();
   FieldElement publicY = new FieldElement();
   FieldElement r = new FieldElement();
   FieldElement s = new FieldElement();
   FieldElement sInverse = new FieldElement();
   FieldElement point1X = new FieldElement();
   FieldElement point1Y = new FieldElement();
   FieldElement point2X = new FieldElement();
   FieldElement point2Y = new FieldElement();
   FieldElement u1 = new FieldElement();
   FieldElement u2 = new FieldElement();
   FieldElement temp = new FieldElement();
   FieldElement._ixF(primeBytes, 0, primeBytes.Length, prime);
   FieldElement._ixF(orderBytes, 0, orderBytes.Length, order);
   CurveDomain._iZA(baseXBytes, prime, ref baseX);
   CurveDomain._iZA(baseYBytes, prime, ref baseY);
   CurveDomain._iZA(coefABytes, prime, ref coefA);
   CurveDomain._iZA(coefBBytes, prime, ref coefB);
   // A public coordinate longer than the prime's byte length is rejected; with a 256-bit prime the
   // limit is 32 bytes.
   int primeLength = FieldElement._M3j(prime) + 7 >> 3;
   if (publicXBytes.Length > primeLength || publicYBytes.Length > primeLength)
   {
    return false;
   }
   CurveDomain._iZA(publicXBytes, prime, ref publicX);
   CurveDomain._iZA(publicYBytes, prime, ref publicY);
   FieldElement._ixF(hash, 0, hash.Length, hashValue);
   FieldElement._ixF(parts.FirstBytes, 0, parts.FirstBytes.Length, r);
   FieldElement._ixF(parts.SecondBytes, 0, parts.SecondBytes.Length, s);
   // Hash adjustment mirrors signing, but the reduction choice depends on the signature having
   // been split raw rather than on formatMode.
   if (!isEncoded && reduceHashModOrder)
   {
    if (FieldElement._Pig(hashValue, order))
    {
     FieldElement._oVG(hashValue, order, ref temp);
     FieldElement._GAA(ref hashValue, temp);
    }
   }
   else
   {
    int excessBits = (hash.Length << 3) - FieldElement._M3j(order);
    if (excessBits > 0)
    {
     FieldElement._s2h(hashValue, excessBits);
    }
   }
   // r and s must both be non-zero and not flagged by _Pig against the order before any point
   // arithmetic is done.
   if (FieldElement._Pig(r, order) || FieldElement._Pig(s, order) || FieldElement._F8G(r) || FieldElement._F8G(s))
   {
    return false;
   }
   // u1 = h·s⁻¹ mod n and u2 = r·s⁻¹ mod n, with temp reused between the two products.
   FieldElement._aAh(s, order, ref temp, ref sInverse);
   FieldElement._c2D(sInverse, hashValue, ref temp);
   FieldElement._oVG(temp, order, ref u1);
   FieldElement._c2D(sInverse, r, ref temp);
   FieldElement._oVG(temp, order, ref u2);
   // The two scalar multiplications and the point addition write their sum over baseX and baseY,
   // which are no longer needed as the generator.
   if (fieldType == 24577)
   {
    PointArithmetic._Lti(baseX, baseY, prime, coefA, u1, curveFlags, ref point1X, ref point1Y);
    PointArithmetic._Lti(publicX, publicY, prime, coefA, u2, curveFlags, ref point2X, ref point2Y);
    PointArithmetic._JLd(point1X, point1Y, point2X, point2Y, prime, coefA, curveFlags, ref baseX, ref baseY);
   }
   else if (fieldType == 24578)
   {
    PointArithmetic._vie(baseX, baseY, coefA, coefB, prime, u1, curveFlags, ref point1X, ref point1Y);
    PointArithmetic._vie(publicX, publicY, coefA, coefB, prime, u2, curveFlags, ref point2X, ref point2Y);
    PointArithmetic._8sD(point1X, point1Y, point2X, point2Y, coefA, prime, curveFlags, ref baseX, ref baseY);
   }
   else
   {
    throw new CryptographicException("Unsupported field");
   }
   // A sum whose _d9h is zero is rejected before the comparison.
   if (baseX._d9h == 0)
   {
    return false;
   }
   // Reduces the x coordinate mod n and compares it with r through FieldElement._qyj.
   FieldElement._oVG(baseX, order, ref temp);
   return FieldElement._qyj(temp, r);
  }

  /// <summary>
  /// ECDH derivation: checks the KDF inputs, computes the shared secret with the stored private
  /// key, then applies the KDF chosen by kdf.
  /// </summary>
  private byte[] DeriveKeyMaterialCore(CurveParameters peerKey, int kdf, byte[] prepend, byte[] append, byte[] hmacKey) {
   // For kdf 12, prepend is the label and append the seed. Both must be non-empty and the seed
   // exactly 64 bytes, and the checks run before any key work.
   if (kdf == 12)
   {
    if ((prepend == null) || (append == null) || (append.Length == 0) || (prepend.Length == 0))
    {
     throw new CryptographicException("TLSSeed and TLSLabel must be set.");
    }
    if (append.Length != 64)
    {
     throw new CryptographicException("TLSSeed must be 64 bytes long.");
    }
    if ((prepend == null) || (prepend.Length == 0))
    {
     throw new CryptographicException("TLSLabel must be specified.");
    }
   }
   ValidateKey();
   // Runs _jCf on the peer key after the stored key passes ValidateKey and before the secret is
   // computed.
   keyParameters._jCf(peerKey);
   // Cofactor multiplication is off for this path; ComputeSharedSecret receives the private key
   // bytes from _dHH.
   byte[] sharedSecret = ComputeSharedSecret(keyParameters._dHH(), peerKey, false);
   if (kdf == 12)
   {
    // The TLS PRF output is fixed at 48 bytes.
    return TlsPrf(sharedSecret, prepend, append, 48);
   }
   else if (kdf == 99)
   {
    // kdf 99 returns the shared secret without any KDF.
    return sharedSecret;
   }
   // prepend and append must be non-null here, since HashSharedSecret reads their lengths.
   return HashSharedSecret(kdf, prepend, sharedSecret, append, hmacKey);
  }

  /// <summary>
  /// AlgorithmID, PartyUInfo and PartyVInfo must be non-null, though empty arrays pass. The
  /// supplementary public and private info may be null and are passed to _taF as they are.
  /// </summary>
  private byte[] DeriveKeyConcatCore(CurveParameters peerKey, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo) {
   ValidateKey();
   keyParameters._jCf(peerKey);
   if (algorithmId == null)
   {
    throw new CryptographicException("AlgorithmID must be specified.");
   }
   if (partyUInfo == null)
   {
    throw new CryptographicException("PartyUInfo must be specified.");
   }
   if (partyVInfo == null)
   {
    throw new CryptographicException("PartyVInfo  must be specified.");
   }
   byte[] sharedSecret = ComputeSharedSecret(keyParameters._dHH(), peerKey, false);
   byte[] otherInfo = CurveParameters._taF(algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
   return ConcatKdf(sharedSecret, hashName, otherInfo);
  }

  /// <summary>
  /// Hashes a single block (counter 1, then the secret, then otherInfo), so the output is one
  /// digest long, for example 32 bytes for SHA256.
  /// </summary>
  private static byte[] ConcatKdf(byte[] sharedSecret, string hashName, byte[] otherInfo) {
   HashFunction hasher = new HashFunction();
   hasher.WriteText(hashName);
   if (otherInfo == null)
   {
    otherInfo = EmptyBytes;
   }
   // The counter is passed to StringUtil._UXb as the value 1 with a size of 4.
   byte[] counter = StringUtil._UXb(1, 4);
   hasher.Write(counter, false);
   hasher.Write(sharedSecret, false);
   hasher.Write(otherInfo, true);
   return hasher.ReadBlock();
  }

  /// <summary>
  /// The label is placed before the seed; a null or empty label uses the seed alone. A 13-byte
  /// label and a 64-byte seed make 77 bytes of PRF seed.
  /// </summary>
  private static byte[] TlsPrf(byte[] secret, byte[] label, byte[] seed, int length) {
   byte[] labelAndSeed = seed;
   if (label != null && label.Length != 0)
   {
    labelAndSeed = new byte[seed.Length + label.Length];
    Array.Copy(label, 0, labelAndSeed, 0, label.Length);
    Array.Copy(seed, 0, labelAndSeed, label.Length, seed.Length);
   }
   return _jcj._kAj(secret, labelAndSeed, length);
  }

  /// <summary>
  /// Peer keys that report _cwg produce a fixed 32-byte secret, and those that report _jcB a
  /// 56-byte secret. All others use the x coordinate from ComputeSharedPoints.
  /// </summary>
  public static byte[] ComputeSharedSecret(byte[] privateKey, CurveParameters peerKey, bool cofactor) {
   if (peerKey._cwg()) {
    byte[] secret = new byte[32];
    CurveMath._7Ne(privateKey, peerKey._iVf, secret);
    return secret;
   }
   else if (peerKey._jcB())
   {
    byte[] secret = new byte[56];
    CurveMath._gZG(privateKey, peerKey._iVf, secret);
    return secret;
   }
   
   return ComputeSharedPoints(privateKey, peerKey, cofactor)[0];
  }

  /// <summary>
  /// Multiplies the peer's public point by the private scalar (times the cofactor when asked) and
  /// returns the x and y coordinates, each sized to the field's byte length.
  /// </summary>
  public static byte[][] ComputeSharedPoints(byte[] privateKey, CurveParameters peerKey, bool cofactor) {
   CurveDomain domain   = peerKey._4NF();
   byte[] publicXBytes  = peerKey._spF;
   byte[] publicYBytes  = peerKey._zqB;
   byte[] scalarBytes   = privateKey;
   byte[] orderBytes    = domain._cD;
   byte[] primeBytes    = domain._8PC;
   byte[] coefABytes    = domain._JDF;
   byte[] coefBBytes    = domain._dzB;
   int curveFlags       = domain._SgH;
   int fieldType        = domain._FlJ;
   FieldElement publicX = new FieldElement();
   FieldElement publicY = new FieldElement();
   FieldElement coefA   = new FieldElement();
   FieldElement coefB   = new FieldElement();
   FieldElement order   = new FieldElement();
   FieldElement prime   = new FieldElement();
   FieldElement scalar  = new FieldElement();
   FieldElement resultX = new FieldElement();
   FieldElement resultY = new FieldElement();
   FieldElement._ixF(publicXBytes, 0, publicXBytes.Length, publicX);
   FieldElement._ixF(publicYBytes, 0, publicYBytes.Length, publicY);
   FieldElement._ixF(orderBytes, 0, orderBytes.Length, order);
   FieldElement._ixF(scalarBytes, 0, scalarBytes.Length, scalar);
   FieldElement._ixF(primeBytes, 0, primeBytes.Length, prime);
   FieldElement._ixF(coefABytes, 0, coefABytes.Length, coefA);
   FieldElement._ixF(coefBBytes, 0, coefBBytes.Length, coefB);
   // Repeated addition multiplies the scalar by the cofactor. For a cofactor of 4 the loop adds
   // the original in three times, leaving 4·d.
   if (cofactor && domain._gdb > 1)
   {
    FieldElement original = new FieldElement();
    FieldElement._GAA(ref original, scalar);
    for (int multiple = 2; multiple <= domain._gdb; multiple++)
    {
     FieldElement._1lI(scalar, original, scalar);
    }
   }
   if (fieldType == 24577)
   {
    PointArithmetic._Lti(publicX, publicY, prime, coefA, scalar, curveFlags, ref resultX, ref resultY);
   }
   else if (fieldType == 24578)
   {
    PointArithmetic._vie(publicX, publicY, coefA, coefB, prime, scalar, curveFlags, ref resultX, ref resultY);
   }
   else
   {
    throw new CryptographicException("Unsupported field");
   }
   // The raw x encoding is _d9h times 4 bytes long. If that exceeds the field length, only the
   // rightmost bytes are kept: 36 raw bytes with a 32-byte field are copied from offset 4.
   int resultLength = resultX._d9h * 4;
   byte[] resultXBytes = PointArithmetic._Cah(resultX, resultLength);
   int fieldLength = domain._ucA();
   fieldLength = fieldLength + 7 >> 3;
   byte[][] points = new byte[2][];
   if (resultXBytes.Length > fieldLength)
   {
    points[0] = new byte[fieldLength];
    Array.Copy(resultXBytes, resultXBytes.Length - fieldLength, points[0], 0, fieldLength);
   }
   else
   {
    points[0] = PointArithmetic._Cah(resultX, fieldLength);
   }
   // y is always padded or encoded to the field length, without the trimming branch used for x.
   points[1] = PointArithmetic._Cah(resultY, fieldLength);
   return points;
  }

  /// <summary>
  /// Must run before Encrypt, Decrypt or the stream methods. It stores every per-message setting in
  /// fields, selects the HMAC, and for non-XOR encryption creates the ephemeral key and keys the
  /// cipher at once.
  /// </summary>
  public void ConfigureEncryption(byte[] iv, int keySize, int macKeyBits, int algorithm, int kdfHash, int macAlgorithm, byte[] macInfo, int counterStart, byte[] kdfInfo, bool cofactor, bool forEncryption, bool truncatedKdf, bool skipMacKey) {
   // Key types that report _4AA or _rSH are refused for ECIES.
   if (keyParameters._4AA() || keyParameters._rSH())
   {
    throw new NativeException("ECIES is not supported for this algorithm.");
   }
   // Encryption needs the recipient's public key, which _Zfb checks; decryption needs the private
   // key, which _D7g checks.
   if (forEncryption && !keyParameters._Zfb())
   {
    throw new NativeException("ECC key not set.");
   }
   if (!forEncryption && !keyParameters._D7g())
   {
    throw new NativeException("ECC key not set.");
   }
   symmetricKeySize = keySize;
   macKeySize = macKeyBits;
   encryptionAlgorithm = algorithm;
   kdfHashAlgorithm = kdfHash;
   kdfCounterStart = counterStart;
   initVector = iv;
   macSharedInfo = macInfo;
   kdfSharedInfo = kdfInfo;
   useCofactor = cofactor;
   // Clearing this means decryption starts collecting the ephemeral key from nothing, and
   // encryption emits only a key generated below.
   ephemeralPublicKey = null;
   useTruncatedKdf = truncatedKdf;
   omitMacKey = skipMacKey;
   // GCM authenticates with its own tag, so no HMAC is selected for algorithm 3.
   if (algorithm != 3)
   {
    if (macAlgorithm == 0)
    {
     hmac = new HmacFunction();
     hmacName = "HMACSHA1";
    }
    else if (macAlgorithm == 1)
    {
     hmac = new HmacFunction();
     hmacName = "HMACSHA224";
    }
    else if (macAlgorithm == 2)
    {
     hmac = new HmacFunction();
     hmacName = "HMACSHA256";
    }
    else if (macAlgorithm == 3)
    {
     hmac = new HmacFunction();
     hmacName = "HMACSHA384";
    }
    else if (macAlgorithm == 4)
    {
     hmac = new HmacFunction();
     hmacName = "HMACSHA512";
    }
    else if (macAlgorithm == 5)
    {
     hmac = new HmacFunction();
     hmacName = "HMACRIPEMD160";
    }
    else
    {
     throw new NativeException("Invalid HMAC algorithm.");
    }
   }
   // XOR derives a keystream as long as the data, so its key setup waits until EncryptXor knows
   // the length.
   if (forEncryption)
   {
    if (encryptionAlgorithm != 2)
    {
     // A new ephemeral key pair on the recipient's domain. Its encoded public half is sent first,
     // and its private half is combined with the recipient's public key.
     CurveParameters ephemeralKey = CurveParameters._xxg(keyParameters._FdD);
     ephemeralPublicKey = ephemeralKey._lBd(false);
     InitializeCipher(ephemeralKey._tnF, keyParameters, ephemeralPublicKey, true, 0);
    }
   }
   else
   {
    CurveDomain domain = keyParameters._4NF();
    if (domain._FlJ == 24577)
    {
     // Expected size of the ephemeral key: 1 plus twice the coordinate byte length. If _LSe gives
     // 256, (256+7)>>3 = 32, so 65 bytes. The other field type rounds with +6 instead of +7, so
     // 163 bits gives 21 bytes and 43 in total.
     ephemeralKeyLength = (CurveDomain._LSe(domain._8PC) + 7 >> 3 << 1) + 1;
    }
    else
    {
     ephemeralKeyLength = (CurveDomain._LSe(domain._8PC) + 7 - 1 >> 3 << 1) + 1;
    }
   }
  }

  /// <summary>
  /// One-shot encryption. XOR goes through its own path; other ciphers run one stream call and the
  /// final call, and the two outputs are joined by StringUtil._JJA.
  /// </summary>
  public byte[] Encrypt(byte[] data) {
   if (encryptionAlgorithm == 2)
   {
    return EncryptXor(data);
   }
   byte[] body = EncryptStreamBlocks(data, 0, data.Length);
   byte[] tail = EncryptFinal();
   return StringUtil._JJA(body, tail);
  }

  /// <summary>
  /// One-shot counterpart of Encrypt. An empty tail from DecryptFinal returns the streamed body
  /// alone.
  /// </summary>
  public byte[] Decrypt(byte[] data) {
   if (encryptionAlgorithm == 2)
   {
    return DecryptXor(data);
   }
   byte[] body = DecryptStreamBlocks(data, 0, data.Length);
   byte[] tail = DecryptFinal();
   if (tail == null || tail.Length == 0)
   {
    return body;
   }
   return StringUtil._JJA(body, tail);
  }

  /// <summary>
  /// Encrypts all whole blocks available from pendingData plus the new input, writes the ephemeral
  /// key first on the first call, feeds the ciphertext into the HMAC, and keeps the leftover bytes
  /// for later.
  /// </summary>
  public byte[] EncryptStreamBlocks(byte[] data, int offset, int count) {
   bool hasEphemeralKey = false;
   if (cipher == null)
   {
    throw new NativeException("ECIES not initialized.");
   }
   if (ephemeralPublicKey != null)
   {
    hasEphemeralKey = true;
   }
   // With nothing to emit and no input, an empty array is returned and pendingData stays
   // untouched.
   if (!hasEphemeralKey && count == 0)
   {
    return EmptyBytes;
   }
   bool isGcm = encryptionAlgorithm == 3;
   // The block size is looked up in bits and converted to bytes: 128 for AES gives 16.
   int blockSize = CryptoFacade.GetSymmetricBlockSizeByName(cipherName) / 8;
   int pendingLength = pendingData == null ? 0 : pendingData.Length;
   int outputLength;
   byte[] output;
   if (hasEphemeralKey)
   {
    // Example: a 65-byte ephemeral key, 5 pending bytes, 30 new bytes and 16-byte blocks give 65 +
    // 32 = 97 output bytes, with 3 bytes carried forward.
    outputLength = ephemeralPublicKey.Length + (count + pendingLength) / blockSize * blockSize;
   }
   else
   {
    outputLength = (count + pendingLength) / blockSize * blockSize;
   }
   output = new byte[outputLength];
   int outputOffset = 0;
   if (hasEphemeralKey)
   {
    Array.Copy(ephemeralPublicKey, 0, output, outputOffset, ephemeralPublicKey.Length);
    outputOffset += ephemeralPublicKey.Length;
    // Nulled so later stream calls and EncryptFinal do not write the key a second time.
    ephemeralPublicKey = null;
   }
   byte[] input;
   int processed;
   int inputOffset;
   int remaining;
   // Merges the earlier leftover with the new input so that block boundaries continue across
   // calls.
   if (pendingLength > 0)
   {
    remaining = pendingLength + count;
    inputOffset = 0;
    input = new byte[remaining];
    Array.Copy(pendingData, 0, input, 0, pendingLength);
    Array.Copy(data, offset, input, pendingLength, count);
    pendingData = null;
   }
   else
   {
    input = data;
    inputOffset = offset;
    remaining = count;
   }
   while (remaining / blockSize > 0)
   {
    try
    {
     byte[] block;
     if (isGcm)
     {
      block = cipher._qSc(input, inputOffset, remaining / blockSize * blockSize, false);
     }
     else
     {
      block = cipher._o9C(input, inputOffset, remaining / blockSize * blockSize, false);
     }
     Array.Copy(block, 0, output, outputOffset, block.Length);
     processed = block.Length;
    }
    catch (Exception ex)
    {
     throw new CryptographicException(ex.Message);
    }
    // For the CBC ciphers the HMAC covers the ciphertext just written (encrypt then MAC); GCM
    // produces its own tag instead.
    if (!isGcm)
    {
     hmac.UpdateRange(output, outputOffset, processed, false);
    }
    outputOffset += processed;
    inputOffset += processed;
    remaining -= processed;
   }
   // Fewer than blockSize bytes remain; they are kept for the next call or for EncryptFinal.
   if (remaining > 0)
   {
    pendingData = new byte[remaining];
    Array.Copy(input, inputOffset, pendingData, 0, remaining);
   }
   return output;
  }

  /// <summary>
  /// Pads and encrypts the leftover bytes, appends the HMAC or carries the GCM output, then drops
  /// the cipher state, so a new message needs ConfigureEncryption again.
  /// </summary>
  public byte[] EncryptFinal() {
   bool hasEphemeralKey = false;
   if (ephemeralPublicKey != null)
   {
    hasEphemeralKey = true;
   }
   int blockSize = CryptoFacade.GetSymmetricBlockSizeByName(cipherName) / 8;
   int pendingLength = pendingData == null ? 0 : pendingData.Length;
   bool isGcm = encryptionAlgorithm == 3;
   int outputLength;
   // GCM needs the leftover bytes plus a 16-byte tag. CBC needs at most one padded block plus the
   // MAC: AES with HMACSHA256 reserves 16 + 32 = 48 bytes.
   if (isGcm)
   {
    outputLength = pendingLength + GcmTagLength;
   }
   else
   {
    outputLength = blockSize + CryptoFacade.GetHmacOutputSizeByName(hmacName);
   }
   // If no stream call has emitted the ephemeral key yet, for example on an empty message, it goes
   // at the front here.
   if (hasEphemeralKey)
   {
    outputLength += ephemeralPublicKey.Length;
   }
   byte[] output = new byte[outputLength];
   int outputOffset = 0;
   if (hasEphemeralKey)
   {
    Array.Copy(ephemeralPublicKey, 0, output, outputOffset, ephemeralPublicKey.Length);
    outputOffset += ephemeralPublicKey.Length;
   }
   // The cipher's final call always receives an array, even when nothing was left over.
   if (pendingData == null)
   {
    pendingData = EmptyBytes;
   }
   byte[] finalBlock;
   try
   {
    if (isGcm)
    {
     finalBlock = cipher._qSc(pendingData, 0, pendingLength, true);
    }
    else
    {
     finalBlock = cipher._o9C(pendingData, 0, pendingLength, true);
    }
   }
   catch (Exception ex)
   {
    throw new CryptographicException(ex.Message);
   }
   Array.Copy(finalBlock, 0, output, outputOffset, finalBlock.Length);
   outputOffset += finalBlock.Length;
   // The final ciphertext block joins the HMAC before ComputeMac adds the shared info and length
   // and writes the MAC after it.
   if (!isGcm)
   {
    hmac.Write(finalBlock, false);
    byte[] mac = ComputeMac(hmac, macSharedInfo, prependEphemeralKey);
    Array.Copy(mac, 0, output, outputOffset, mac.Length);
   }
   cipher = null;
   cipherName = null;
   hmac = null;
   hmacName = null;
   pendingData = null;
   return output;
  }

  /// <summary>
  /// Collects the ephemeral key, keys the cipher from it, and decrypts whole blocks. It always
  /// holds back the tag and one more block so that DecryptFinal can check the MAC and remove the
  /// padding.
  /// </summary>
  public byte[] DecryptStreamBlocks(byte[] data, int offset, int count) {
   if (count == 0)
   {
    return EmptyBytes;
   }
   int processed, available, inputOffset;
   byte[] input;
   bool isGcm;
   int tagLength;
   byte[] output;
   // The key may arrive split across calls. Each call takes only enough bytes to reach
   // ephemeralKeyLength and keeps what it has in ephemeralPublicKey.
   if (ephemeralPublicKey == null || ephemeralPublicKey.Length < ephemeralKeyLength)
   {
    int existingLength = ephemeralPublicKey == null ? 0 : ephemeralPublicKey.Length;
    processed = Math.Min(count, ephemeralKeyLength - existingLength);
    byte[] keyBuffer = new byte[processed + existingLength];
    if (existingLength > 0)
    {
     Array.Copy(ephemeralPublicKey, 0, keyBuffer, 0, existingLength);
    }
    Array.Copy(data, offset, keyBuffer, existingLength, processed);
    offset += processed;
    ephemeralPublicKey = keyBuffer;
    if (ephemeralKeyLength == ephemeralPublicKey.Length)
    {
     // A complete key whose first byte is not 4 is refused.
     if (ephemeralPublicKey[0] != 4)
     {
      throw new NativeException("Public key not found");
     }
     // XOR cannot be streamed because its keystream length depends on the whole message length.
     if (encryptionAlgorithm == 2)
     {
      throw new NativeException("Stream mode is not supported for XOR.");
     }
     // The sender's ephemeral key is parsed on the stored key's size, so the cipher is keyed with
     // the local private key and the sender's public key.
     CurveParameters peerKey = new CurveParameters();
     peerKey._FdD = keyParameters._FdD;
     peerKey._8EI(ephemeralPublicKey);
     InitializeCipher(keyParameters._tnF, peerKey, ephemeralPublicKey, false, 0);
    }
    // Bytes after the key become the first pending data. If none remain, nothing can be decrypted
    // yet.
    processed = count - processed;
    if (processed > 0)
    {
     pendingData = new byte[processed];
     Array.Copy(data, offset, pendingData, 0, processed);
     input = pendingData;
     inputOffset = 0;
     available = processed;
    }
    else
    {
     return EmptyBytes;
    }
   }
   else
   {
    int pendingLength = pendingData == null ? 0 : pendingData.Length;
    if (pendingLength > 0)
    {
     available = pendingLength + count;
     inputOffset = 0;
     input = new byte[available];
     Array.Copy(pendingData, 0, input, 0, pendingLength);
     Array.Copy(data, offset, input, pendingLength, count);
    }
    else
    {
     input = data;
     inputOffset = offset;
     available = count;
    }
   }
   isGcm = encryptionAlgorithm == 3;
   // The MAC or tag length decides how much of the end of the stream must stay undecrypted.
   tagLength = isGcm ? GcmTagLength : CryptoFacade.GetHmacOutputSizeByName(hmacName);
   output = EmptyBytes;
   if (available > tagLength)
   {
    int decryptable = available - tagLength;
    int blockSize = CryptoFacade.GetSymmetricBlockSizeByName(cipherName) / 8;
    // One block less than fits is decrypted. With a 32-byte MAC, 16-byte blocks and 100 bytes
    // available, 68 are decryptable and 3 blocks (48 bytes) are decrypted, leaving 52 held back.
    int blockCount = decryptable / blockSize - 1;
    if (blockCount > 0)
    {
     output = new byte[blockCount * blockSize];
     int outputOffset = 0;
     if (!isGcm)
     {
      // The HMAC covers the ciphertext before it is decrypted, in the same order the encrypt side
      // used.
      hmac.UpdateRange(input, inputOffset, output.Length, false);
     }
     while (blockCount > 0)
     {
      try
      {
       byte[] block;
       if (isGcm)
       {
        block = cipher._Ki(input, inputOffset, output.Length, false);
       }
       else
       {
        block = cipher._2RG(input, inputOffset, output.Length, false);
       }
       Array.Copy(block, 0, output, outputOffset, block.Length);
       processed = block.Length;
      }
      catch (Exception ex)
      {
       throw new CryptographicException(ex.Message);
      }
      outputOffset += processed;
      inputOffset += processed;
      available -= processed;
      decryptable -= processed;
      // After one pass the recalculated count reaches zero, because the whole range was handed to
      // the cipher at once.
      blockCount = decryptable / blockSize - 1;
     }
    }
   }
   // Whatever was not decrypted, including the tag, replaces pendingData.
   pendingData = new byte[available];
   Array.Copy(input, inputOffset, pendingData, 0, available);
   return output;
  }

  /// <summary>
  /// Works on the held-back bytes: ciphertext followed by a tag. For CBC the MAC is checked before
  /// the last blocks are decrypted; GCM passes the whole tail to the cipher's final call.
  /// </summary>
  public byte[] DecryptFinal() {
   bool isGcm = encryptionAlgorithm == 3;
   if (!isGcm && hmac == null)
   {
    throw new CryptographicException("Invalid cipher.");
   }
   int tagLength = isGcm ? GcmTagLength : CryptoFacade.GetHmacOutputSizeByName(hmacName);
   // Fewer pending bytes than a tag means the input was cut short; this throws rather than
   // returning partial data.
   if (pendingData == null || pendingData.Length < tagLength)
   {
    throw new CryptographicException("Invalid cipher.");
   }
   int dataLength = pendingData.Length - tagLength;
   byte[] result;
   if (isGcm)
   {
    try
    {
     result = cipher._Ki(pendingData, 0, pendingData.Length, true);
    }
    catch (Exception ex)
    {
     throw new CryptographicException(ex.Message);
    }
   }
   else
   {
    byte[] plain = EmptyBytes;
    if (dataLength > 0)
    {
     hmac.UpdateRange(pendingData, 0, dataLength, false);
    }
    byte[] mac = ComputeMac(hmac, macSharedInfo, prependEphemeralKey);
    // The received MAC is read at offset dataLength, right after the ciphertext. A mismatch throws
    // before anything is decrypted.
    if (!MacMatches(mac, pendingData, dataLength))
    {
     throw new CryptographicException("Failed to decrypt.");
    }
    if (dataLength > 0)
    {
     try
     {
      plain = cipher._2RG(pendingData, 0, dataLength, true);
     }
     catch (Exception ex)
     {
      throw new CryptographicException(ex.Message);
     }
    }
    return plain;
   }
   return result;
  }

  /// <summary>
  /// Computes the shared secret, stretches it with an X9.63-style KDF into an encryption key and a
  /// MAC key, then keys the cipher and the HMAC. Only the XOR algorithm returns anything: the raw
  /// key bytes used as its keystream.
  /// </summary>
  private byte[] InitializeCipher(byte[] privateKey, CurveParameters peerKey, byte[] ephemeralKey, bool encrypt, int xorLength) {
   string hashName;
   if (kdfHashAlgorithm == 0)
   {
    hashName = "SHA1";
   }
   else if (kdfHashAlgorithm == 1)
   {
    hashName = "SHA224";
   }
   else if (kdfHashAlgorithm == 2)
   {
    hashName = "SHA256";
   }
   else if (kdfHashAlgorithm == 3)
   {
    hashName = "SHA384";
   }
   else if (kdfHashAlgorithm == 4)
   {
    hashName = "SHA512";
   }
   else
   {
    throw new NativeException("Invalid hash algorithm.");
   }
   // 3DES always uses 24 bytes and AES symmetricKeySize/8; XOR takes the message length, so its
   // key is as long as the data.
   int encryptionKeyLength;
   if (encryptionAlgorithm == 1)
   {
    cipher = new SymmetricCipher();
    cipherName = "3DES";
    encryptionKeyLength = 24;
   }
   else if (encryptionAlgorithm == 0)
   {
    cipher = new SymmetricCipher();
    cipherName = "AES";
    encryptionKeyLength = symmetricKeySize / 8;
   }
   else if (encryptionAlgorithm == 3)
   {
    cipher = new SymmetricCipher();
    cipherName = "aes-gcm";
    encryptionKeyLength = symmetricKeySize / 8;
   }
   else if (encryptionAlgorithm == 2)
   {
    cipher = null;
    cipherName = null;
    encryptionKeyLength = xorLength;
   }
   else
   {
    throw new NativeException("Unsupported encryption algorithm.");
   }
   int macKeyLength;
   // Example: AES-256 with HMACSHA256 and no MAC size set derives 32 + 32 = 64 bytes, which takes
   // two SHA256 blocks.
   if (macKeySize > 0)
   {
    macKeyLength = macKeySize / 8;
   }
   else if (encryptionAlgorithm == 3)
   {
    macKeyLength = GcmTagLength;
   }
   else
   {
    macKeyLength = CryptoFacade.GetHmacOutputSizeByName(hmacName);
   }
   byte[] keyMaterial;
   byte[] sharedSecret = ComputeSharedSecret(privateKey, peerKey, useCofactor);
   // GCM feeds the ephemeral key to the KDF as shared info and never prefixes it to the secret.
   if (encryptionAlgorithm == 3)
   {
    keyMaterial = DeriveKeyX963(sharedSecret, ephemeralKey, hashName, encryptionKeyLength + macKeyLength, kdfCounterStart);
   }
   else
   {
    // The other ciphers hash the ephemeral key followed by the secret, so both sides must put the
    // same encoded key bytes in the KDF.
    if (prependEphemeralKey)
    {
     keyMaterial = new byte[ephemeralKey.Length + sharedSecret.Length];
     Array.Copy(ephemeralKey, 0, keyMaterial, 0, ephemeralKey.Length);
     Array.Copy(sharedSecret, 0, keyMaterial, ephemeralKey.Length, sharedSecret.Length);
     sharedSecret = keyMaterial;
    }
    if (useTruncatedKdf)
    {
     keyMaterial = DeriveKeyX963Truncated(sharedSecret, kdfSharedInfo, hashName, encryptionKeyLength + macKeyLength, kdfCounterStart);
    }
    else
    {
     keyMaterial = DeriveKeyX963(sharedSecret, kdfSharedInfo, hashName, encryptionKeyLength + macKeyLength, kdfCounterStart);
    }
   }
   byte[] encryptionKey = new byte[encryptionKeyLength];
   byte[] macKey = new byte[macKeyLength];
   // With the prefix setting, XOR takes the MAC key from the front and the keystream after it; all
   // other cases take the encryption key first.
   if (encryptionAlgorithm == 2)
   {
    if (prependEphemeralKey)
    {
     Array.Copy(keyMaterial, 0, macKey, 0, macKeyLength);
     Array.Copy(keyMaterial, macKeyLength, encryptionKey, 0, encryptionKeyLength);
    }
    else
    {
     Array.Copy(keyMaterial, 0, encryptionKey, 0, encryptionKeyLength);
     Array.Copy(keyMaterial, encryptionKeyLength, macKey, 0, macKeyLength);
    }
   }
   else
   {
    Array.Copy(keyMaterial, 0, encryptionKey, 0, encryptionKeyLength);
    if (!omitMacKey)
    {
     Array.Copy(keyMaterial, encryptionKeyLength, macKey, 0, macKeyLength);
    }
   }
   if (encryptionAlgorithm == 3)
   {
    // GCM setup passes macKey where the CBC setup passes its IV, then passes macKey again with the
    // 16-byte tag length and an empty array.
    cipher._pw(cipherName, encryptionKey, macKey, !encrypt, CipherMode.CBC, PaddingMode.None, "");
    cipher._23e(macKey, GcmTagLength, new byte[0], false);
    return null;
   }
   else if (encryptionAlgorithm == 2)
   {
    // For XOR the caller applies the returned key bytes itself; only the HMAC is keyed here.
    hmac.Update(hmacName, macKey);
    return encryptionKey;
   }
   hmac.Update(hmacName, macKey);
   byte[] iv;
   if (initVector != null && initVector.Length != 0)
   {
    iv = initVector;
   }
   else
   {
    iv = new byte[CryptoFacade.GetSymmetricBlockSizeByName(cipherName) / 8];
   }
   cipher._pw(cipherName, encryptionKey, iv, !encrypt, CipherMode.CBC, paddingMode, "");
   return null;
  }

  /// <summary>
  /// One-shot XOR encryption with a new ephemeral key. Output is the ephemeral key, then data XOR
  /// keystream, then an HMAC over the ciphertext part. Afterwards the cipher, HMAC and ephemeral
  /// state are cleared.
  /// </summary>
  private byte[] EncryptXor(byte[] data) {
   int dataLength = data.Length;
   CurveParameters ephemeralKey = CurveParameters._xxg(keyParameters._FdD);
   ephemeralPublicKey = ephemeralKey._lBd(false);
   ephemeralKeyLength = ephemeralPublicKey.Length;
   byte[] keyStream = InitializeCipher(ephemeralKey._tnF, keyParameters, ephemeralPublicKey, true, dataLength);
   int macLength = CryptoFacade.GetHmacOutputSizeByName(hmacName);
   // Example: a 65-byte key, 10 data bytes and HMACSHA256 make 65 + 10 + 32 = 107 bytes.
   byte[] output = new byte[ephemeralKeyLength + dataLength + macLength];
   int outputOffset = 0;
   Array.Copy(ephemeralPublicKey, 0, output, outputOffset, ephemeralKeyLength);
   outputOffset += ephemeralKeyLength;
   for (int index = 0; index < dataLength; index++)
   {
    output[outputOffset++] = Convert.ToByte((data[index] ^ keyStream[index]) & 255);
   }
   // The MAC covers only the XORed bytes, not the leading ephemeral key.
   hmac.UpdateRange(output, ephemeralKeyLength, dataLength, false);
   byte[] mac = ComputeMac(hmac, macSharedInfo, prependEphemeralKey);
   Array.Copy(mac, 0, output, outputOffset, mac.Length);
   // _MYE is called on the ephemeral key pair once its public half has been written and the
   // keystream derived.
   ephemeralKey._MYE();
   ephemeralPublicKey = null;
   cipher = null;
   cipherName = null;
   hmac = null;
   hmacName = null;
   return output;
  }

  /// <summary>
  /// Needs ephemeralKeyLength from the decrypt branch of ConfigureEncryption. It splits the input
  /// into key, ciphertext and MAC, rebuilds the keystream, and returns the plaintext only if the
  /// MAC matches.
  /// </summary>
  private byte[] DecryptXor(byte[] data) {
   int macLength = CryptoFacade.GetHmacOutputSizeByName(hmacName);
   // Example: 107 bytes with a 65-byte key and a 32-byte MAC leave 10 data bytes; anything shorter
   // than key plus MAC throws.
   int dataLength = data.Length - ephemeralKeyLength - macLength;
   if (dataLength < 0)
   {
    throw new NativeException("Invalid cipher.");
   }
   ephemeralPublicKey = StringUtil._cQj(data, 0, ephemeralKeyLength);
   CurveParameters peerKey = new CurveParameters();
   peerKey._FdD = keyParameters._FdD;
   peerKey._8EI(ephemeralPublicKey);
   byte[] keyStream = InitializeCipher(keyParameters._tnF, peerKey, ephemeralPublicKey, false, dataLength);
   byte[] output = new byte[dataLength];
   for (int index = 0; index < dataLength; index++)
   {
    output[index] = Convert.ToByte((keyStream[index] ^ data[ephemeralKeyLength + index]) & 255);
   }
   hmac.UpdateRange(data, ephemeralKeyLength, dataLength, false);
   byte[] mac = ComputeMac(hmac, macSharedInfo, prependEphemeralKey);
   // The expected MAC sits right after the ciphertext, at ephemeralKeyLength + dataLength.
   if (!MacMatches(mac, data, ephemeralKeyLength + dataLength))
   {
    throw new CryptographicException("Failed to decrypt.");
   }
   return output;
  }

  /// <summary>
  /// Compares mac with the same number of bytes of data starting at offset, ORing every byte
  /// difference with no early exit; callers must make sure that many bytes exist.
  /// </summary>
  private static bool MacMatches(byte[] mac, byte[] data, int offset) {
   int difference = 0;
   for (int index = 0; index < mac.Length; index++)
   {
    difference |= mac[index] ^ data[offset + index];
   }
   return difference == 0;
  }

  /// <summary>
  /// Signs with the Edwards-curve routine chosen by the key kind. The public and private fields
  /// must be present and the same length, and the output is sized for that curve.
  /// </summary>
  public byte[] SignWithCurve(byte[] data, bool prehashed, byte[] context) {
   if (keyParameters._XvG == null
    || keyParameters._iVf == null
    || keyParameters._XvG.Length != keyParameters._iVf.Length)
   {
    throw new CryptographicException("Bad key material.");
   }
   byte[] signature;
   if (keyParameters._PIF())
   {
    signature = new byte[Ed25519SignatureLength];
    if (prehashed)
    {
     SignEd25519Ph(data, 0, data.Length, true, context, keyParameters._iVf, keyParameters._XvG, signature);
    }
    else if ((context == null) || (context.Length == 0))
    {
     SignEd25519(data, 0, data.Length, keyParameters._iVf, keyParameters._XvG, signature);
    }
    else
    {
     SignEd25519Ctx(data, 0, data.Length, context, keyParameters._iVf, keyParameters._XvG, signature);
    }
   }
   else if (keyParameters._jgg())
   {
    signature = new byte[Ed448SignatureLength];
    if (prehashed)
    {
     SignEd448Ph(data, 0, data.Length, true, context, keyParameters._iVf, keyParameters._XvG, signature);
    }
    else
    {
     // The 57-byte variant always carries the context, so it must not be null; callers here pass
     // EmptyBytes.
     SignEd448(data, 0, data.Length, context, keyParameters._iVf, keyParameters._XvG, signature);
    }
   }
   else
   {
    throw new CryptographicException("Bad key material.");
   }
   return signature;
  }

  /// <summary>
  /// Returns false, rather than throwing, for a missing or wrongly sized public key, an unknown key
  /// kind, or a signature of the wrong length.
  /// </summary>
  public bool VerifyWithCurve(byte[] data, byte[] signature, bool prehashed, byte[] context) {
   if (keyParameters._iVf == null || keyParameters._iVf.Length != keyParameters._hlD())
   {
    return false;
   }
   if (keyParameters._PIF())
   {
    if (signature.Length != Ed25519SignatureLength)
    {
     return false;
    }
    if (prehashed)
    {
     return VerifyEd25519Ph(data, 0, data.Length, true, context, keyParameters._iVf, signature);
    }
    if (context == null || context.Length == 0)
    {
     return VerifyEd25519(data, 0, data.Length, keyParameters._iVf, signature);
    }
    return VerifyEd25519Ctx(data, 0, data.Length, context, keyParameters._iVf, signature);
   }
   else if (keyParameters._jgg())
   {
    if (signature.Length != Ed448SignatureLength)
    {
     return false;
    }
    if (prehashed)
    {
     return VerifyEd448Ph(data, 0, data.Length, true, context, keyParameters._iVf, signature);
    }
    return VerifyEd448(data, 0, data.Length, context, keyParameters._iVf, signature);
   }
   return false;
  }

  /// <summary>
  /// Finishes an HMAC: optional shared info, then, when appendLength is set, an 8-byte length
  /// field, then an empty final write before reading the digest.
  /// </summary>
  private static byte[] ComputeMac(HmacFunction mac, byte[] sharedInfo, bool appendLength) {
   if (sharedInfo != null && sharedInfo.Length != 0)
   {
    mac.Write(sharedInfo, false);
   }
   if (appendLength)
   {
    byte[] lengthBytes;
    if (sharedInfo != null && sharedInfo.Length != 0)
    {
     // The length is in bits: 10 bytes of shared info give 80, which StringUtil._vEG formats into
     // 8 bytes. Without shared info, 8 zero bytes are written.
     lengthBytes = StringUtil._vEG(sharedInfo.Length * 8L, 8);
    }
    else
    {
     lengthBytes = new byte[8];
    }
    mac.Write(lengthBytes, false);
   }
   mac.Write(EmptyBytes, true);
   return mac.GetDigest();
  }

  /// <summary>
  /// X9.63-style KDF. Each block hashes the secret, a 4-byte counter and the shared info, and the
  /// blocks are concatenated and cut to length.
  /// </summary>
  private static byte[] DeriveKeyX963(byte[] secret, byte[] sharedInfo, string hashName, int length, int counterStart) {
   int hashLength = CryptoFacade.GetHashOutputSizeByName(hashName);
   // Example: 64 bytes from SHA256 (32 per digest) give (63/32)+1 = 2 blocks, counters 1 and 2, or
   // 0 and 1 when counterStart is 0.
   int lastCounter = (length - 1) / hashLength + 1;
   int counter;
   if (counterStart == 0)
   {
    counter = 0;
    lastCounter--;
   }
   else
   {
    counter = 1;
   }
   if (sharedInfo == null)
   {
    sharedInfo = EmptyBytes;
   }
   byte[] output = new byte[length];
   int outputOffset = 0;
   HashFunction hasher = new HashFunction();
   hasher.WriteText(hashName);
   for (; counter <= lastCounter; counter++)
   {
    byte[] counterBytes = StringUtil._UXb(counter, 4);
    hasher.Reset();
    hasher.Write(secret, false);
    hasher.Write(counterBytes, false);
    hasher.Write(sharedInfo, true);
    byte[] digest = hasher.ReadBlock();
    // The last digest fills only the rest of the buffer: a 48-byte request takes 16 bytes from the
    // second digest.
    if (counter == lastCounter)
    {
     Array.Copy(digest, 0, output, outputOffset, length - outputOffset);
    }
    else
    {
     Array.Copy(digest, 0, output, outputOffset, hashLength);
    }
    outputOffset += hashLength;
   }
   return output;
  }

  /// <summary>
  /// Same loop as DeriveKeyX963, but the last digest copies length % hashLength bytes; for a
  /// 48-byte request with SHA256 that is also 16.
  /// </summary>
  private static byte[] DeriveKeyX963Truncated(byte[] secret, byte[] sharedInfo, string hashName, int length, int counterStart) {
   int hashLength = CryptoFacade.GetHashOutputSizeByName(hashName);
   int lastCounter = (length - 1) / hashLength + 1;
   int counter;
   if (counterStart == 0)
   {
    counter = 0;
    lastCounter--;
   }
   else
   {
    counter = 1;
   }
   if (sharedInfo == null)
   {
    sharedInfo = EmptyBytes;
   }
   byte[] output = new byte[length];
   int outputOffset = 0;
   HashFunction hasher = new HashFunction();
   hasher.WriteText(hashName);
   for (; counter <= lastCounter; counter++)
   {
    byte[] counterBytes = StringUtil._UXb(counter, 4);
    hasher.Reset();
    hasher.Write(secret, false);
    hasher.Write(counterBytes, false);
    hasher.Write(sharedInfo, true);
    byte[] digest = hasher.ReadBlock();
    if (counter == lastCounter)
    {
     Array.Copy(digest, 0, output, outputOffset, length % hashLength);
    }
    else
    {
     Array.Copy(digest, 0, output, outputOffset, hashLength);
    }
    outputOffset += hashLength;
   }
   return output;
  }

  /// <summary>
  /// kdf values 7 to 11 compute an HMAC keyed with hmacKey, all other values a plain hash, in both
  /// cases over prepend, then the secret, then append; CurveParameters._Y8g picks the algorithm
  /// name.
  /// </summary>
  private static byte[] HashSharedSecret(int kdf, byte[] prepend, byte[] secret, byte[] append, byte[] hmacKey) {
   if (kdf >= 7 && kdf <= 11)
   {
    HmacFunction mac = new HmacFunction();
    string macName = CurveParameters._Y8g(kdf);
    mac.Update(macName, hmacKey);
    mac.UpdateRange(prepend, 0, prepend.Length, false);
    mac.UpdateRange(secret, 0, secret.Length, false);
    mac.UpdateRange(append, 0, append.Length, true);
    return mac.GetDigest();
   }
   HashFunction hasher = new HashFunction();
   string hashName = CurveParameters._Y8g(kdf);
   hasher.WriteText(hashName);
   hasher.WriteBlock(prepend, 0, prepend.Length, false);
   hasher.WriteBlock(secret, 0, secret.Length, false);
   hasher.WriteBlock(append, 0, append.Length, true);
   return hasher.ReadBlock();
  }

  /// <summary>
  /// Ed25519 signing. The key is expanded with SHA512 and clamped, the nonce is hashed from the
  /// second key half and the message, R is encoded into bytes 0 to 31, and S from the challenge
  /// hash goes into bytes 32 to 63.
  /// </summary>
  private static void SignEd25519(byte[] message, int offset, int count, byte[] publicKey, byte[] privateKey, byte[] signature) {
   if (privateKey.Length != 32 || publicKey.Length != 32)
   {
    throw new CryptographicException(BadKeyLength);
   }
   if (signature.Length < Ed25519SignatureLength)
   {
    throw new CryptographicException(BadSignatureLength);
   }
   ScalarValue noncePoint = new ScalarValue();
   HashFunction hasher = new HashFunction();
   hasher.WriteText("SHA512");
   byte[] expandedKey = hasher.Compute(privateKey);
   // Clamping clears the low three bits of byte 0, clears the top bit of byte 31 and sets the bit
   // below it.
   expandedKey[0] = Convert.ToByte(expandedKey[0] & 248);
   expandedKey[31] = Convert.ToByte((expandedKey[31] & 63) | 64);
   hasher.Reset();
   hasher.WriteBlock(expandedKey, 32, 32, false);
   hasher.WriteBlock(message, offset, count, true);
   byte[] nonce = hasher.ReadBlock();
   // The 64-byte hash is turned into a scalar by CurveMath._twC before the point multiplication.
   CurveMath._twC(nonce);
   CurveMath._lw(ref noncePoint, nonce);
   CurveMath._LBD(signature, noncePoint);
   hasher.Reset();
   // The challenge hashes R, which was just written to the signature, then the public key, then
   // the message, so R must be encoded before this step.
   hasher.WriteBlock(signature, 0, 32, false);
   hasher.WriteBlock(publicKey, 0, 32, false);
   hasher.WriteBlock(message, offset, count, true);
   byte[] challenge = hasher.ReadBlock();
   CurveMath._twC(challenge);
   CurveMath._54E(signature, 32, challenge, expandedKey, nonce);
  }

  /// <summary>
  /// Same as SignEd25519, but both hashes start with the domain prefix, a length byte from
  /// StringUtil._GhC and the context, which ties the signature to that context.
  /// </summary>
  private static void SignEd25519Ctx(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature) {
   if (privateKey.Length != 32 || publicKey.Length != 32)
   {
    throw new CryptographicException(BadKeyLength);
   }
   // The context must be 1 to 255 bytes; empty contexts use SignEd25519 instead.
   if (context.Length == 0 || context.Length > 255)
   {
    throw new CryptographicException(BadContextLength);
   }
   if (signature.Length < Ed25519SignatureLength)
   {
    throw new CryptographicException(BadSignatureLength);
   }
   ScalarValue noncePoint = new ScalarValue();
   HashFunction hasher = new HashFunction();
   hasher.WriteText("SHA512");
   byte[] expandedKey = hasher.Compute(privateKey);
   expandedKey[0] = Convert.ToByte(expandedKey[0] & 248);
   expandedKey[31] = Convert.ToByte((expandedKey[31] & 63) | 64);
   hasher.Reset();
   hasher.WriteBlock(Ed25519DomainPrefix, 0, Ed25519DomainPrefix.Length, false);
   byte[] contextLength = StringUtil._GhC(context.Length);
   hasher.WriteBlock(contextLength, 0, contextLength.Length, false);
   hasher.WriteBlock(context, 0, context.Length, false);
   hasher.WriteBlock(expandedKey, 32, 32, false);
   hasher.WriteBlock(message, offset, count, true);
   byte[] nonce = hasher.ReadBlock();
   CurveMath._twC(nonce);
   CurveMath._lw(ref noncePoint, nonce);
   CurveMath._LBD(signature, noncePoint);
   hasher.Reset();
   hasher.WriteBlock(Ed25519DomainPrefix, 0, Ed25519DomainPrefix.Length, false);
   hasher.WriteBlock(contextLength, 0, contextLength.Length, false);
   hasher.WriteBlock(context, 0, context.Length, false);
   hasher.WriteBlock(signature, 0, 32, false);
   hasher.WriteBlock(publicKey, 0, 32, false);
   hasher.WriteBlock(message, offset, count, true);
   byte[] challenge = hasher.ReadBlock();
   CurveMath._twC(challenge);
   CurveMath._54E(signature, 32, challenge, expandedKey, nonce);
  }

  /// <summary>
  /// Prehash variant. The message is first reduced to a 64-byte SHA512 digest, or supplied as one,
  /// and that digest takes the message's place under the prehash domain prefix.
  /// </summary>
  private static void SignEd25519Ph(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature) {
   if (privateKey.Length != 32 || publicKey.Length != 32)
   {
    throw new CryptographicException(BadKeyLength);
   }
   // Unlike the context variant, an empty context is allowed here.
   if (context.Length > 255)
   {
    throw new CryptographicException(BadContextLength);
   }
   if (signature.Length < Ed25519SignatureLength)
   {
    throw new CryptographicException(BadSignatureLength);
   }
   ScalarValue noncePoint = new ScalarValue();
   byte[] expandedKey;
   HashFunction hasher = new HashFunction();
   hasher.WriteText("SHA512");
   byte[] messageHash;
   if (prehashed)
   {
    // A supplied prehash must be exactly 64 bytes.
    if (count != 64)
    {
     throw new CryptographicException(BadHashLength);
    }
    messageHash = new byte[count];
    Array.Copy(message, offset, messageHash, 0, count);
   }
   else
   {
    hasher.WriteBlock(message, offset, count, true);
    messageHash = hasher.ReadBlock();
    hasher.Reset();
   }
   expandedKey = hasher.Compute(privateKey);
   expandedKey[0] = Convert.ToByte(expandedKey[0] & 248);
   expandedKey[31] = Convert.ToByte((expandedKey[31] & 63) | 64);
   hasher.Reset();
   hasher.WriteBlock(Ed25519phDomainPrefix, 0, Ed25519phDomainPrefix.Length, false);
   byte[] contextLength = StringUtil._GhC(context.Length);
   hasher.WriteBlock(contextLength, 0, contextLength.Length, false);
   hasher.WriteBlock(context, 0, context.Length, false);
   hasher.WriteBlock(expandedKey, 32, 32, false);
   hasher.WriteBlock(messageHash, 0, messageHash.Length, true);
   byte[] nonce = hasher.ReadBlock();
   CurveMath._twC(nonce);
   CurveMath._lw(ref noncePoint, nonce);
   CurveMath._LBD(signature, noncePoint);
   hasher.Reset();
   hasher.WriteBlock(Ed25519phDomainPrefix, 0, Ed25519phDomainPrefix.Length, false);
   hasher.WriteBlock(contextLength, 0, contextLength.Length, false);
   hasher.WriteBlock(context, 0, context.Length, false);
   hasher.WriteBlock(signature, 0, 32, false);
   hasher.WriteBlock(publicKey, 0, 32, false);
   hasher.WriteBlock(messageHash, 0, messageHash.Length, true);
   byte[] challenge = hasher.ReadBlock();
   CurveMath._twC(challenge);
   CurveMath._54E(signature, 32, challenge, expandedKey, nonce);
  }

  /// <summary>
  /// Ed25519 verification. The signature is rejected if S has any of the top three bits of its last
  /// byte set or if the public key does not decode; otherwise a point is recomputed from the
  /// challenge, the public key and S and compared with R.
  /// </summary>
  private static bool VerifyEd25519(byte[] message, int offset, int count, byte[] publicKey, byte[] signature) {
   if (publicKey.Length != 32)
   {
    throw new CryptographicException(BadPublicKeyLength);
   }
   if (signature.Length != Ed25519SignatureLength)
   {
    throw new CryptographicException(BadSignatureLength);
   }
   ScalarValue publicPoint = new ScalarValue();
   PointValue checkPoint = new PointValue();
   byte[] sValue;
   byte[] checkBytes;
   byte[] challenge;
   HashFunction hasher = new HashFunction();
   hasher.WriteText("SHA512");
   if (((signature[63] & 224) != 0) || !CurveMath._4ZE(ref publicPoint, publicKey))
   {
    return false;
   }
   sValue = new byte[32];
   Array.Copy(signature, 32, sValue, 0, 32);
   hasher.WriteBlock(signature, 0, 32, false);
   hasher.WriteBlock(publicKey, 0, 32, false);
   hasher.WriteBlock(message, offset, count, true);
   challenge = hasher.ReadBlock();
   CurveMath._twC(challenge);
   // The check point built from the challenge, the decoded public key and S is encoded into 32
   // bytes.
   CurveMath._rCc(ref checkPoint, challenge, publicPoint, sValue);
   checkBytes = new byte[32];
   CurveMath._GSI(checkBytes, checkPoint);
   // The recomputed encoding must equal the R half of the signature byte for byte.
   for (int index = 0; index < 32; index++)
   {
    if (checkBytes[index] != signature[index])
    {
     return false;
    }
   }
   return true;
  }

  /// <summary>
  /// Context version of VerifyEd25519. It hashes the same prefix, length byte and context that
  /// SignEd25519Ctx used, and rejects empty contexts by throwing.
  /// </summary>
  private static bool VerifyEd25519Ctx(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature) {
   if (publicKey.Length != 32)
   {
    throw new CryptographicException(BadPublicKeyLength);
   }
   if (signature.Length != Ed25519SignatureLength)
   {
    throw new CryptographicException(BadSignatureLength);
   }
   if (context.Length == 0 || context.Length > 255)
   {
    throw new CryptographicException(BadContextLength);
   }
   ScalarValue publicPoint = new ScalarValue();
   PointValue checkPoint = new PointValue();
   byte[] sValue;
   byte[] checkBytes;
   byte[] challenge;
   HashFunction hasher = new HashFunction();
   hasher.WriteText("SHA512");
   if (((signature[63] & 224) != 0) || !CurveMath._4ZE(ref publicPoint, publicKey))
   {
    return false;
   }
   sValue = new byte[32];
   Array.Copy(signature, 32, sValue, 0, 32);
   byte[] contextLength = StringUtil._GhC(context.Length);
   hasher.WriteBlock(Ed25519DomainPrefix, 0, Ed25519DomainPrefix.Length, false);
   hasher.WriteBlock(contextLength, 0, contextLength.Length, false);
   hasher.WriteBlock(context, 0, context.Length, false);
   hasher.WriteBlock(signature, 0, 32, false);
   hasher.WriteBlock(publicKey, 0, 32, false);
   hasher.WriteBlock(message, offset, count, true);
   challenge = hasher.ReadBlock();
   CurveMath._twC(challenge);
   CurveMath._rCc(ref checkPoint, challenge, publicPoint, sValue);
   checkBytes = new byte[32];
   CurveMath._GSI(checkBytes, checkPoint);
   for (int index = 0; index < 32; index++)
   {
    if (checkBytes[index] != signature[index])
    {
     return false;
    }
   }
   return true;
  }

  /// <summary>
  /// Prehash version. The input is a 64-byte digest or is hashed here with SHA512; the digest is
  /// then checked under the prehash domain prefix, with an empty context allowed.
  /// </summary>
  private static bool VerifyEd25519Ph(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature) {
   if (publicKey.Length != 32)
   {
    throw new CryptographicException(BadPublicKeyLength);
   }
   if (signature.Length != Ed25519SignatureLength)
   {
    throw new CryptographicException(BadSignatureLength);
   }
   if (context.Length > 255)
   {
    throw new CryptographicException(BadContextLength);
   }
   ScalarValue publicPoint = new ScalarValue();
   PointValue checkPoint = new PointValue();
   byte[] sValue;
   byte[] checkBytes;
   byte[] challenge;
   byte[] messageHash;
   HashFunction hasher = new HashFunction();
   hasher.WriteText("SHA512");
   if (((signature[63] & 224) != 0) || !CurveMath._4ZE(ref publicPoint, publicKey))
   {
    return false;
   }
   if (prehashed)
   {
    if (count != 64)
    {
     throw new CryptographicException(BadHashLength);
    }
    messageHash = new byte[count];
    Array.Copy(message, offset, messageHash, 0, count);
   }
   else
   {
    hasher.WriteBlock(message, offset, count, true);
    messageHash = hasher.ReadBlock();
    hasher.Reset();
   }
   sValue = new byte[32];
   Array.Copy(signature, 32, sValue, 0, 32);
   byte[] contextLength = StringUtil._GhC(context.Length);
   hasher.WriteBlock(Ed25519phDomainPrefix, 0, Ed25519phDomainPrefix.Length, false);
   hasher.WriteBlock(contextLength, 0, contextLength.Length, false);
   hasher.WriteBlock(context, 0, context.Length, false);
   hasher.WriteBlock(signature, 0, 32, false);
   hasher.WriteBlock(publicKey, 0, 32, false);
   hasher.WriteBlock(messageHash, 0, messageHash.Length, true);
   challenge = hasher.ReadBlock();
   CurveMath._twC(challenge);
   CurveMath._rCc(ref checkPoint, challenge, publicPoint, sValue);
   checkBytes = new byte[32];
   CurveMath._GSI(checkBytes, checkPoint);
   for (int index = 0; index < 32; index++)
   {
    if (checkBytes[index] != signature[index])
    {
     return false;
    }
   }
   return true;
  }

  /// <summary>
  /// Ed448 signing with SHAKE. The key is expanded into two 57-byte halves, R comes from a nonce
  /// over the second half and the message, and S = nonce + challenge·secret is written as 56 bytes
  /// after R.
  /// </summary>
  private static void SignEd448(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature) {
   if (privateKey.Length != 57 || publicKey.Length != 57)
   {
    throw new CryptographicException(BadKeyLength);
   }
   if (context.Length > 255)
   {
    throw new CryptographicException(BadContextLength);
   }
   if (signature.Length != Ed448SignatureLength)
   {
    throw new CryptographicException(BadSignatureLength);
   }
   uint[] secretScalar;
   uint[] challengeScalar;
   uint[] nonceScalar;
   PointState noncePoint = new PointState();
   ShakeHash shake = new ShakeHash();
   // 912 bits is 114 bytes, enough for both 57-byte halves read below.
   shake._7yf(912);
   byte[] expandedKey = shake.ComputeHash(privateKey, 0, 57);
   // Clamping clears the low two bits of byte 0 and sets the top bit of byte 55.
   expandedKey[0] = Convert.ToByte(expandedKey[0] & 252);
   expandedKey[55] = Convert.ToByte(expandedKey[55] | 128);
   secretScalar = new uint[14];
   CurveMath._RnG(ref secretScalar, expandedKey);
   shake.Initialize();
   shake._7yf(912);
   shake.TransformBlock(Ed448DomainPrefix, 0, Ed448DomainPrefix.Length, null, 0);
   byte[] contextLength = StringUtil._GhC(context.Length);
   shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
   shake.TransformBlock(context, 0, context.Length, context, 0);
   // The second half of the expanded key, bytes 57 to 113, seeds the nonce hash.
   shake.TransformBlock(expandedKey, 57, 57, expandedKey, 57);
   shake.TransformFinalBlock(message, offset, count);
   byte[] nonceHash = shake.Hash;
   nonceScalar = new uint[14];
   // The 114-byte hash is folded into a 14-word scalar (14 × 32 = 448 bits) before R is computed
   // from it.
   CurveMath._pkf(ref nonceScalar, nonceHash, nonceHash.Length);
   CurveMath._jWG(noncePoint, nonceScalar);
   CurveMath._Z9c(signature, noncePoint);
   shake.Initialize();
   shake._7yf(912);
   shake.TransformBlock(Ed448DomainPrefix, 0, Ed448DomainPrefix.Length, null, 0);
   shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
   shake.TransformBlock(context, 0, context.Length, context, 0);
   shake.TransformBlock(signature, 0, 57, signature, 0);
   shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
   shake.TransformFinalBlock(message, offset, count);
   byte[] challengeHash = shake.Hash;
   challengeScalar = new uint[14];
   CurveMath._pkf(ref challengeScalar, challengeHash, challengeHash.Length);
   // CurveMath._oqH combines the nonce, challenge and secret scalars into S, reusing nonceScalar
   // as the output.
   CurveMath._oqH(ref nonceScalar, 14, challengeScalar, 14, secretScalar, 14, ~0);
   byte[] sBytes = new byte[56];
   CurveMath._a6h(ref sBytes, nonceScalar, 56);
   Array.Copy(sBytes, 0, signature, 57, 56);
   // The last signature byte is always zero; verification rejects any other value.
   signature[113] = 0;
  }

  /// <summary>
  /// Prehash variant of SignEd448. The message becomes a 64-byte SHAKE digest, or is supplied as
  /// one, and is hashed under the prehash domain prefix.
  /// </summary>
  private static void SignEd448Ph(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] privateKey, byte[] signature) {
   if (privateKey.Length != 57 || publicKey.Length != 57)
   {
    throw new CryptographicException(BadKeyLength);
   }
   if (context.Length > 255)
   {
    throw new CryptographicException(BadContextLength);
   }
   if (signature.Length != Ed448SignatureLength)
   {
    throw new CryptographicException(BadSignatureLength);
   }
   uint[] secretScalar;
   uint[] challengeScalar;
   uint[] nonceScalar;
   PointState noncePoint = new PointState();
   byte[] expandedKey, contextLength, sBytes;
   byte[] nonceHash;
   byte[] messageHash;
   ShakeHash shake = new ShakeHash();
   if (prehashed)
   {
    if (count != 64)
    {
     throw new CryptographicException(BadHashLength);
    }
    messageHash = new byte[count];
    Array.Copy(message, offset, messageHash, 0, count);
   }
   else
   {
    // The prehash output is set to 512 bits, so the digest is 64 bytes, the same size a caller
    // must supply.
    shake._7yf(512);
    messageHash = shake.ComputeHash(message, offset, count);
   }
   shake.Initialize();
   shake._7yf(912);
   expandedKey = shake.ComputeHash(privateKey, 0, 57);
   expandedKey[0] = Convert.ToByte(expandedKey[0] & 252);
   expandedKey[55] = Convert.ToByte(expandedKey[55] | 128);
   secretScalar = new uint[14];
   CurveMath._RnG(ref secretScalar, expandedKey);
   shake.Initialize();
   shake._7yf(912);
   shake.TransformBlock(Ed448phDomainPrefix, 0, Ed448phDomainPrefix.Length, null, 0);
   contextLength = StringUtil._GhC(context.Length);
   shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
   shake.TransformBlock(context, 0, context.Length, context, 0);
   shake.TransformBlock(expandedKey, 57, 57, expandedKey, 57);
   shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
   nonceHash = shake.Hash;
   nonceScalar = new uint[14];
   CurveMath._pkf(ref nonceScalar, nonceHash, nonceHash.Length);
   CurveMath._jWG(noncePoint, nonceScalar);
   CurveMath._Z9c(signature, noncePoint);
   shake.Initialize();
   shake._7yf(912);
   shake.TransformBlock(Ed448phDomainPrefix, 0, Ed448phDomainPrefix.Length, null, 0);
   shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
   shake.TransformBlock(context, 0, context.Length, context, 0);
   shake.TransformBlock(signature, 0, 57, signature, 0);
   shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
   shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
   byte[] challengeHash = shake.Hash;
   challengeScalar = new uint[14];
   CurveMath._pkf(ref challengeScalar, challengeHash, challengeHash.Length);
   CurveMath._oqH(ref nonceScalar, 14, challengeScalar, 14, secretScalar, 14, ~0);
   sBytes = new byte[56];
   CurveMath._a6h(ref sBytes, nonceScalar, 56);
   Array.Copy(sBytes, 0, signature, 57, 56);
   signature[113] = 0;
  }

  /// <summary>
  /// Ed448 verification. R and the public key must decode and the last byte must be zero; then a
  /// point from S is compared with the public key scaled by the challenge plus R.
  /// </summary>
  private static bool VerifyEd448(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature) {
   if (publicKey.Length != 57)
   {
    throw new CryptographicException(BadPublicKeyLength);
   }
   if (signature.Length != Ed448SignatureLength)
   {
    throw new CryptographicException(BadSignatureLength);
   }
   if (context.Length > 255)
   {
    throw new CryptographicException(BadContextLength);
   }
   FieldScalar sum = new FieldScalar();
   FieldScalar rScaled = new FieldScalar();
   FieldScalar sPoint = new FieldScalar();
   ReducedValue reduced = new ReducedValue();
   PointState publicPoint = new PointState();
   PointState signaturePoint = new PointState();
   // The zero final byte and successful decoding of both points are checked before any hashing.
   if (signature[113] != 0 || !CurveMath._h6D(ref publicPoint, publicKey) || !CurveMath._h6D(ref signaturePoint, signature))
   {
    return false;
   }
   uint[] decodedSignature;
   uint[] challenge;
   uint[] sValue;
   byte[] sBytes = new byte[57];
   sValue = new uint[14];
   Array.Copy(signature, 57, sBytes, 0, 57);
   // S is read from bytes 57 to 113; a zero result from _RnG rejects the signature.
   if (CurveMath._RnG(ref sValue, sBytes) == 0)
   {
    return false;
   }
   ShakeHash shake = new ShakeHash();
   shake._7yf(912);
   shake.TransformBlock(Ed448DomainPrefix, 0, Ed448DomainPrefix.Length, null, 0);
   byte[] contextLength = StringUtil._GhC(context.Length);
   shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
   shake.TransformBlock(context, 0, context.Length, context, 0);
   shake.TransformBlock(signature, 0, 57, signature, 0);
   shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
   shake.TransformFinalBlock(message, offset, count);
   byte[] challengeHash = shake.Hash;
   challenge = new uint[14];
   CurveMath._pkf(ref challenge, challengeHash, challengeHash.Length);
   decodedSignature = new uint[14];
   CurveMath._RnG(ref decodedSignature, signature);
   // sPoint is built from S over 448 bits, and sum from the public point scaled by the challenge
   // and then combined with the value reduced from R. _que is applied to both before _E5f compares
   // them.
   CurveMath._iEf(ref sPoint, sValue, 448);
   CurveMath._4yh(ref sum, publicPoint);
   CurveMath._qSB(ref sum, challenge);
   CurveMath._4yh(ref rScaled, signaturePoint);
   CurveMath._Weh(ref reduced, rScaled);
   CurveMath._mwG(ref sum, reduced);
   CurveMath._que(sPoint);
   CurveMath._que(sum);
   return CurveMath._E5f(sum, sPoint);
  }

  /// <summary>
  /// Prehash version of VerifyEd448, using the same 64-byte digest rule and prehash prefix as
  /// SignEd448Ph.
  /// </summary>
  private static bool VerifyEd448Ph(byte[] message, int offset, int count, bool prehashed, byte[] context, byte[] publicKey, byte[] signature) {
   if (publicKey.Length != 57)
   {
    throw new CryptographicException(BadPublicKeyLength);
   }
   if (signature.Length != Ed448SignatureLength)
   {
    throw new CryptographicException(BadSignatureLength);
   }
   if (context.Length > 255)
   {
    throw new CryptographicException(BadContextLength);
   }
   FieldScalar sum = new FieldScalar();
   FieldScalar rScaled = new FieldScalar();
   FieldScalar sPoint = new FieldScalar();
   ReducedValue reduced = new ReducedValue();
   PointState publicPoint = new PointState();
   PointState signaturePoint = new PointState();
   if (signature[113] != 0 || !CurveMath._h6D(ref publicPoint, publicKey) || !CurveMath._h6D(ref signaturePoint, signature))
   {
    return false;
   }
   uint[] decodedSignature, challenge, sValue;
   byte[] sBytes = new byte[57];
   sValue = new uint[14];
   Array.Copy(signature, 57, sBytes, 0, 57);
   if (CurveMath._RnG(ref sValue, sBytes) == 0)
   {
    return false;
   }
   byte[] challengeHash, contextLength, messageHash;
   ShakeHash shake = new ShakeHash();
   if (prehashed)
   {
    if (count != 64)
    {
     throw new CryptographicException(BadHashLength);
    }
    messageHash = new byte[count];
    Array.Copy(message, offset, messageHash, 0, count);
   }
   else
   {
    shake._7yf(512);
    messageHash = shake.ComputeHash(message, offset, count);
   }
   shake.Initialize();
   shake._7yf(912);
   shake.TransformBlock(Ed448phDomainPrefix, 0, Ed448phDomainPrefix.Length, null, 0);
   contextLength = StringUtil._GhC(context.Length);
   shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
   shake.TransformBlock(context, 0, context.Length, context, 0);
   shake.TransformBlock(signature, 0, 57, signature, 0);
   shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
   shake.TransformFinalBlock(messageHash, 0, messageHash.Length);
   challengeHash = shake.Hash;
   challenge = new uint[14];
   decodedSignature = new uint[14];
   CurveMath._pkf(ref challenge, challengeHash, challengeHash.Length);
   CurveMath._RnG(ref decodedSignature, signature);
   CurveMath._iEf(ref sPoint, sValue, 448);
   CurveMath._4yh(ref sum, publicPoint);
   CurveMath._qSB(ref sum, challenge);
   CurveMath._4yh(ref rScaled, signaturePoint);
   CurveMath._Weh(ref reduced, rScaled);
   CurveMath._mwG(ref sum, reduced);
   CurveMath._que(sPoint);
   CurveMath._que(sum);
   return CurveMath._E5f(sum, sPoint);
  }

  /// <summary>
  /// A shared zero-length array used wherever an empty input or context is needed.
  /// </summary>
  private static byte[] EmptyBytes = new byte[0];
  /// <summary>
  /// Hashed first by the Ed25519 context variants. It ends in a flag byte that differs from the
  /// prehash prefix below, so context and prehash signatures cannot be swapped.
  /// </summary>
  private static byte[] Ed25519DomainPrefix = new byte[] {
   83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100,
   50, 53, 53, 49, 57, 32, 99, 111, 108, 108, 105, 115, 105, 111, 110, 115,
   0
  };
  /// <summary>
  /// Hashed first by the Ed25519 prehash variants; it equals the prefix above except for its last
  /// byte.
  /// </summary>
  private static byte[] Ed25519phDomainPrefix = new byte[] {
   83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32, 69, 100,
   50, 53, 53, 49, 57, 32, 99, 111, 108, 108, 105, 115, 105, 111, 110, 115,
   1
  };
  /// <summary>
  /// Starts every Ed448 nonce and challenge hash in the non-prehash routines, even when the context
  /// is empty.
  /// </summary>
  private static byte[] Ed448DomainPrefix = new byte[] {
   83, 105, 103, 69, 100, 52, 52, 56, 0
  };
  /// <summary>
  /// Starts the Ed448 prehash hashes and differs from the prefix above only in its last byte.
  /// </summary>
  private static byte[] Ed448phDomainPrefix = new byte[] {
   83, 105, 103, 69, 100, 52, 52, 56, 1
  };
 }
}
