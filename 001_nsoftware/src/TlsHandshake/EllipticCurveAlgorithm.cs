/*
 * Implements elliptic-curve signing, key agreement and ECIES encryption on one
 * AsymmetricAlgorithm. The curve and key live in _parameters, which the instance methods read and
 * update. Sign and verify calls first ask _parameters whether the key is an Edwards key. If it is,
 * they go to the Ed25519 or Ed448 routines; otherwise they take an ECDSA path that prepares the
 * hash, converts curve data to FieldElement values and runs a ScalarLadder routine picked by the
 * curve's field type. Key derivation computes a raw shared secret against a peer key and then
 * applies a PRF, a hash or HMAC, or a Concat KDF. Encryption needs InitializeEcies first and then
 * the stream and finalize methods in order, because they share _cipher, _hmac, _pending and
 * _keyHeader.
 */
using System;
using System.Security.Cryptography;
using TlsHandshake;

namespace TlsHandshake {
  /// <summary>
  /// Besides the key, the instance keeps per-message encryption state in fields that persist
  /// between calls, so interleaving two messages on one instance would mix their buffers and MAC
  /// state.
  /// </summary>
  class EllipticCurveAlgorithm : AsymmetricAlgorithm {
    /// <summary>
    /// When 0, SignHashCore emits raw r followed by s. Any other value encodes them through
    /// ByteUtils._R9D. The value 1 together with _reduceHash switches the signing hash from
    /// truncation to reduction mod n.
    /// </summary>
    private int _pointFormat = 0;
    /// <summary>
    /// Passed to _O3H whenever parameters are validated, both in ImportEccParameters and in
    /// ValidateKey.
    /// </summary>
    private bool _cofactorMode;
    /// <summary>
    /// When set, a hash that _0se flags against the order n is replaced by hash mod n instead of
    /// being shifted down to the bit length of n.
    /// </summary>
    private bool _reduceHash;
    /// <summary>
    /// Read by DeriveCipherKeys: 0 to 4 pick SHA1, SHA224, SHA256, SHA384 or SHA512 for the KDF,
    /// and any other value throws.
    /// </summary>
    private int _kdfHashAlgorithm;
    /// <summary>
    /// 0 selects AES-CBC, 1 selects 3DES-CBC and 3 selects aes-gcm. 2 selects the EncryptXor and
    /// DecryptXor path, which XORs data with KDF output and uses no block cipher.
    /// </summary>
    private int _encryptionAlgorithm = 0;
    /// <summary>
    /// When positive, DeriveCipherKeys makes the MAC key _macKeyBits / 8 bytes long; otherwise it
    /// uses the tag size or the HMAC output size.
    /// </summary>
    private int _macKeyBits = 0;
    /// <summary>
    /// Byte length used both as the MAC size and as the default MAC-key length when
    /// _encryptionAlgorithm is 3.
    /// </summary>
    private const int GcmTagSize = 16;
    /// <summary>
    /// 0 makes Kdf2 count blocks from 0; any other value starts the counter at 1.
    /// </summary>
    private int _kdfCounterFlag = 0;
    private bool _cofactorMultiply = false;
    private byte[] _kdfSharedInfo;
    /// <summary>
    /// Extra bytes that ComputeMac feeds into the HMAC after the ciphertext, followed by their bit
    /// length when _extendedMode is set.
    /// </summary>
    private byte[] _macSharedInfo;
    /// <summary>
    /// CBC IV; when null or empty, DeriveCipherKeys uses a freshly allocated array one cipher block
    /// long.
    /// </summary>
    private byte[] _iv;
    private SymmetricCipher _cipher;
    /// <summary>
    /// The cipher name also drives CryptoProvider.GetBlockBitsByName, so block-size arithmetic in
    /// the stream methods depends on it being set.
    /// </summary>
    private string _cipherName;
    private HmacEngine _hmac;
    private string _hmacName = null;
    /// <summary>
    /// On encryption this holds the serialized ephemeral public key until it is written out. On
    /// decryption it accumulates incoming header bytes until _keyHeaderLength of them are present.
    /// </summary>
    private byte[] _keyHeader;
    /// <summary>
    /// Bytes carried between stream calls. For encryption this is the partial block; for decryption
    /// it is the held-back tail, which must contain the MAC.
    /// </summary>
    private byte[] _pending;
    /// <summary>
    /// Expected header size on decryption, set by InitializeEcies for the key's curve or by
    /// EncryptXor from the generated header.
    /// </summary>
    private int _keyHeaderLength = 0;
    private bool _alternateKdf;
    private bool _skipMacKey;
    /// <summary>
    /// Curve id, key material and curve lookups; every instance operation reads the key from here.
    /// </summary>
    private AlgorithmParameters _parameters = new AlgorithmParameters();
    /// <summary>
    /// Bits; the default 256 gives a 32-byte AES or aes-gcm key in DeriveCipherKeys.
    /// </summary>
    private int _keySize = 256;
    private PaddingMode _padding = PaddingMode.PKCS7;
    /// <summary>
    /// While true, DeriveCipherKeys prefixes the KDF secret with the key header and, for algorithm
    /// 2, takes the MAC key before the keystream. ComputeMac also appends the shared-info bit
    /// length.
    /// </summary>
    private bool _extendedMode = true;

    /// <summary>
    /// Ed25519 signatures are 64 bytes and Ed448 signatures 114 bytes; Ed448 scalars and encodings
    /// use 56 or 57 bytes.
    /// </summary>
    private const int Ed25519Size = 64;
    private const int Ed448SignatureSize = 114;
    private const int Ed448HashSize = 56;
    /// <summary>
    /// Buffer size for the shared secret when ComputeSharedSecret takes the _5XH branch.
    /// </summary>
    private const int X448KeySize = 56;
    /// <summary>
    /// Layout of the 144-byte secret used by the *448 helpers: 56 scalar bytes, a 56-byte public
    /// encoding, then the 32-byte sk copied in at offset 112.
    /// </summary>
    private const int SecretKeySize = 144;
    /// <summary>
    /// Two 56-byte halves make the 112-byte signature of Sign448, and 112 is also the offset of the
    /// raw sk inside a SecretKeySize secret.
    /// </summary>
    private const int CompactSignatureSize = 112;
    /// <summary>
    /// Messages shared by the Edwards routines for each kind of length check.
    /// </summary>
    private const string BadKeyLength = "Bad key parameter length";
    private const string BadPublicKeyLength = "Bad public key parameter length";
    private const string BadSecretKeyLength = "Bad secret key parameter length";
    private const string BadSignatureLength = "Bad signature parameter length";
    private const string BadHashLength = "Bad message hash length";
    private const string BadContextLength = "Bad context parameter length";

    /// <summary>
    /// Delegates to CreateByName with the only name it accepts.
    /// </summary>
    public static AsymmetricAlgorithm CreateDefault() {
      return CreateByName("ECC");
    }

    /// <summary>
    /// The comparison is exact and case-sensitive; any other name, even "ecc", throws a
    /// CryptographicException.
    /// </summary>
    public static AsymmetricAlgorithm CreateByName(string algName) {
      if ((algName).Equals("ECC")) {
        return (AsymmetricAlgorithm)new EllipticCurveAlgorithm();
      } else {
        throw new CryptographicException("ECC implementation " + algName + " is not supported.");
      }
    }

    public EllipticCurveAlgorithm() : base() { }
   
    /// <summary>
    /// The value is stored as _pointFormat and chooses the signature output format in SignHashCore.
    /// </summary>
    public void SetPointFormat(int encryptionFlag) {
      _pointFormat = encryptionFlag;
    }
    
    public void SetCofactorMode(bool cofactorAlignment) {
      _cofactorMode = cofactorAlignment;
    }

    public bool GetCofactorMode() {
      return _cofactorMode;
    }

    /// <summary>
    /// The curve id is also used by _qOE when generating keys and is copied into sender keys parsed
    /// during decryption.
    /// </summary>
    public void SetCurveType(int curveName) {
      _parameters._buI = curveName;
    }

    public int CurveType() {
      return _parameters._buI;
    }

    public override void FromXmlString(string xmlString) {
    }
    
    public override string ToXmlString(bool includePrivateParameters) {
      return "";
    }

    /// <summary>
    /// Returns the live _parameters object, not a copy, so changes the caller makes reach this
    /// instance directly.
    /// </summary>
    public AlgorithmParameters ExportEccParameters() {
      return _parameters;
    }

    /// <summary>
    /// If _dBA reports no key, _parameters is first replaced by a new _qOE set for the same curve
    /// id, the same call InitializeEcies uses for ephemeral keys. The result is copied by _bHE into
    /// a separate object, with the private part only when requested.
    /// </summary>
    public AlgorithmParameters ExportEccParameters(bool includePrivateParameters) {
      if ((_parameters._dBA()) == false) {
        _parameters = AlgorithmParameters._qOE(_parameters._buI);
      }

      AlgorithmParameters ecParams = new AlgorithmParameters();
      ecParams._bHE(_parameters, includePrivateParameters);
      return ecParams;
    }

    /// <summary>
    /// Validation runs first, so a rejected set leaves the existing _parameters untouched. _bHE
    /// then copies every field, private ones included, into the current object.
    /// </summary>
    public void ImportEccParameters(AlgorithmParameters parameters) {
      if ((parameters._O3H(_cofactorMode) == false)) {
        throw new CryptographicException("Specified ECC parameters are invalid.");
      }
      _parameters._bHE(parameters, true);
    }

    /// <summary>
    /// Edwards keys ignore the hash name and sign the raw message, not prehashed. Other keys hash
    /// with the named algorithm and sign the digest.
    /// </summary>
    public byte[] SignDataWithHash(byte[] rgb, string str) {
      if (_parameters._MpA()) {
        return EddsaSign(rgb, false, EmptyBytes);
      }
      return SignHash(HashEngine.ComputeHashByName(str, rgb));
    }

    /// <summary>
    /// Non-Edwards keys always use SHA-256 here. For example, a 32-byte digest of any input then
    /// goes through SignHash.
    /// </summary>
    public byte[] SignData(byte[] rgb) {
      if (_parameters._MpA()) {
        return EddsaSign(rgb, false, EmptyBytes);
      }
      HashAlgorithm hash = new Sha256Algorithm();
      return SignHash(hash.ComputeHash(rgb));
    }

    /// <summary>
    /// Mirrors SignData: Edwards keys verify the raw message; other keys verify a SHA-256 digest.
    /// </summary>
    public bool VerifyData(byte[] rgb, byte[] signature) {
      if (_parameters._MpA()) {
        return EddsaVerify(rgb, signature, false, EmptyBytes);
      }
      HashAlgorithm hash = new Sha256Algorithm();
      return VerifyHash(hash.ComputeHash(rgb), signature);
    }

    /// <summary>
    /// VerifyHash branches on the key type, so for an Edwards key the computed hash is checked as a
    /// prehashed input and must be 64 bytes long.
    /// </summary>
    public bool VerifyDataWithHash(byte[] rgb, byte[] rgs, HashAlgorithm hashAlgorithm) {
      return VerifyHash(hashAlgorithm.ComputeHash(rgb), rgs);
    }

    /// <summary>
    /// For Edwards keys the input is treated as a prehashed message, and the Ed25519 path then
    /// demands exactly 64 bytes.
    /// </summary>
    public byte[] SignHash(byte[] rgb) {
      if (_parameters._MpA()) {
        return EddsaSign(rgb, true, EmptyBytes);
      }
      if (rgb == null) {
        throw new ArgumentNullException("rgbHash");
      }
      // Both public coordinates must be present even to sign, in addition to the private scalar
      // checked next.
      if ((_parameters._SOJ == null) || (_parameters._GqD == null)) {
        throw new CryptographicException("Specified ECC parameters are invalid.");
      }
      if (_parameters._4ei == null) {
        throw new CryptographicException("Cannot sign without a private key.");
      }
      return SignHashCore(rgb);
    }

    /// <summary>
    /// The null and parameter checks sit after the Edwards branch, so Edwards keys skip them and
    /// rely on EddsaVerify's own checks.
    /// </summary>
    public bool VerifyHash(byte[] rgb, byte[] signature) {
      if (_parameters._MpA()) {
        return EddsaVerify(rgb, signature, true, EmptyBytes);
      }
      if (rgb == null) {
        throw new ArgumentNullException("rgbHash");
      }
      if (signature == null) {
        throw new ArgumentNullException("rgbSignature");
      }
      if ((_parameters._SOJ == null) || (_parameters._GqD == null)) {
        throw new CryptographicException("Specified ECC parameters are invalid.");
      }
      return VerifyHashCore(rgb, signature);
    }

    /// <summary>
    /// The delimiter argument reaches the core as algorithmID and label as tLabel; with derivation
    /// function 12, tLabel must be exactly 64 bytes.
    /// </summary>
    public byte[] DeriveTlsKey(AlgorithmParameters publicKey, int derivationFunction, byte[] delimiter, byte[] label, byte[] nonce) {
      return DeriveTlsKeyCore(publicKey, derivationFunction, delimiter, label, nonce);
    }

    /// <summary>
    /// A null or empty digest name falls back to SHA256 before the Concat KDF runs.
    /// </summary>
    public byte[] DeriveKeyConcat(AlgorithmParameters publicKey, string digest, byte[] algorithm, byte[] partyU, byte[] partyV, byte[] partyU_ephemeral, byte[] partyV_ephemeral) {
      if (((digest == null) || (digest.Length == 0))) {
        digest = "SHA256";
      }
      return DeriveKeyConcatCore(publicKey, digest, algorithm, partyU, partyV, partyU_ephemeral, partyV_ephemeral);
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

    ~EllipticCurveAlgorithm() {
    }

    protected override void Dispose(bool disposing) {
    }

    /// <summary>
    /// Run before every curve operation: the curve from _1iB must exist and pass _Ive, and the full
    /// parameter set must pass _O3H under the current _cofactorMode.
    /// </summary>
    private void ValidateKey() {
      if ((_parameters._1iB() == null) || !_parameters._1iB()._Ive()) {
        throw new CryptographicException("Invalid curve parameters");
      }
      if (_parameters._O3H(_cofactorMode) == false) {
        throw new CryptographicException("The key is invalid");
      }
    }

    /// <summary>
    /// Follows the two formulas noted in the body. The hash and private key become FieldElement
    /// values and a nonce k is drawn until r is non-zero. Then s is computed and both are
    /// serialized to the byte length of the order n.
    /// </summary>
    private byte[] SignHashCore(byte[] msg) {
      CurveParameters curve = _parameters._1iB();
      byte[] order = curve._5bj;
      byte[] modulus = curve._ztc;
      byte[] privateKey = _parameters._4ei;
      byte[] coefA = curve._0Fc;
      byte[] coefB = curve._4Kh;
      byte[] baseX = curve._NcB;
      byte[] baseY = curve._cA;
      int fieldDegree = curve._EQD;
      int fieldType = curve._V6j;
      // Empty arrays count as missing, so an order, modulus or private key of length zero throws
      // before any arithmetic.
      if ((order == null) || (order.Length == 0) || (modulus == null) || (modulus.Length == 0) || (privateKey == null) || (privateKey.Length == 0)) {
        throw new CryptographicException("Bad key material.");
      }
      if ((coefA == null) || (coefA.Length == 0) || (coefB == null) || (coefB.Length == 0) || (baseX == null) || (baseX.Length == 0) || (baseY == null) || (baseY.Length == 0)) {
        throw new CryptographicException("Bad key material.");
      }

      ValidateKey();
      FieldElement gx = new FieldElement();
      FieldElement gy = new FieldElement();
      FieldElement a = new FieldElement();
      FieldElement b = new FieldElement();
      FieldElement hash = new FieldElement();
      FieldElement n = new FieldElement();
      FieldElement p = new FieldElement();
      FieldElement d = new FieldElement();
      FieldElement r = new FieldElement();
      FieldElement s = new FieldElement();
      FieldElement k = new FieldElement();
      FieldElement temp = new FieldElement();
      FieldElement kInverse = new FieldElement();
      FieldElement pointX = new FieldElement();
      FieldElement pointY = new FieldElement();
      // Modulus and order are loaded directly, while coordinates and coefficients go through
      // CurveParameters._mE relative to p.
      FieldElement._tJG(modulus, 0, modulus.Length, p);
      FieldElement._tJG(order, 0, order.Length, n);
      CurveParameters._mE(baseX, p, ref gx);
      CurveParameters._mE(baseY, p, ref gy);
      CurveParameters._mE(coefA, p, ref a);
      CurveParameters._mE(coefB, p, ref b);
      // Byte length of n rounded up; a 256-bit order gives (256 + 7) >> 3 = 32, and a 521-bit
      // order gives 66.
      int byteLength = (FieldElement._DUj(n) + 7) >> 3;
      FieldElement._tJG(msg, 0, msg.Length, hash);
      FieldElement._tJG(privateKey, 0, privateKey.Length, d);
      // Either reduce the hash mod n, or cut off the bits it has beyond n. For example, a 64-byte
      // hash with a 256-bit n has 512 - 256 = 256 excess bits, passed to _iSc; a 32-byte hash with
      // that n has none and is left as is.
      if (((_pointFormat == 1) && (_reduceHash == true))) {
        if (FieldElement._0se(hash, n) == true) {
          FieldElement._0tg(hash, n, ref temp);
          FieldElement._el(ref hash, temp);
        }
      }
      else {
        int numBitsBig = msg.Length * 8 - FieldElement._DUj(n);
        if (numBitsBig > 0) {
          FieldElement._iSc(hash, numBitsBig);
        }
      }
      byte[] rBig, sBig, output;

      /* generate "k, such that 0<k<n." */
      do {
        // _SEB fills k with (byteLength + 3) >> 2 words, 8 for a 32-byte order, and k is then
        // reduced mod n.
        FieldElement._SEB(k, (byteLength + 3) >> 2);
        FieldElement._0tg(k, n, ref temp);
        // A remainder of zero is not used as k directly; it goes through _hWc with 1 so the nonce
        // satisfies 0 < k.
        if (FieldElement._PKE(temp)) {
          FieldElement._hWc(temp, 1U, k);
        }
        else {
          FieldElement._el(ref k, temp);
        }

        /* r = (k*G).x mod n */
        if (fieldType == 24577){
          ScalarLadder._c9B(gx, gy, p, a, k, fieldDegree, ref pointX, ref pointY);
        } 
        else if (fieldType == 24578){
          ScalarLadder._1Pf(gx, gy, a, b, p, k, fieldDegree, ref pointX, ref pointY);
        } 
        else{
          throw new CryptographicException("Unsupported field");
        }

        // The loop repeats with a fresh k whenever r comes out zero, since a zero r cannot form a
        // valid signature.
        FieldElement._0tg(pointX, n, ref r);
      }
      while (FieldElement._PKE(r));

      /* generate s-component "s = k^-1*(e + r*d) mod n" */
      FieldElement._7aI(k, n, ref temp, ref kInverse);
      // _7aI has just put k's inverse in kInverse. These steps form r·d, add the hash e, multiply
      // by k⁻¹ and reduce mod n, reusing pointX and pointY as scratch.
      FieldElement._UrD(d, r, ref pointY);
      FieldElement._d7I(pointY, hash, pointX);
      FieldElement._UrD(pointX, kInverse, ref pointY);
      FieldElement._0tg(pointY, n, ref s);
      // Both halves are written at the fixed width byteLength, so raw output for a 32-byte order
      // is always 32 + 32 = 64 bytes.
      rBig = ScalarLadder._fYc(r, byteLength);
      sBig = ScalarLadder._fYc(s, byteLength);
      if (_pointFormat == 0) {
        output = new byte[rBig.Length + sBig.Length];
        Array.Copy(rBig, 0, output, 0, rBig.Length);
        Array.Copy(sBig, 0, output, rBig.Length, sBig.Length);
      } else {
        output = ByteUtils._R9D(rBig, sBig);
      }
      return output;
    }

    /// <summary>
    /// Accepts either an encoded signature that _RBF can parse or a raw r‖s split in half. It
    /// recomputes u1·G + u2·Q and compares that point's x mod n with r.
    /// </summary>
    private bool VerifyHashCore(byte[] msg, byte[] sig) {
      CurveParameters curve = _parameters._1iB();
      ValidateKey();
      CipherBufferPair pair = new CipherBufferPair();
      // When decoding fails, the bytes are split with the larger half going to s. A 64-byte input
      // gives 32 and 32; a 65-byte input gives 32 for r and 33 for s.
      bool isEncoded = ByteUtils._RBF(sig, pair);
      if (isEncoded == false) {
        int half = sig.Length >> 1;
        int rest = sig.Length - half;
        // rest is zero only for an empty signature, which is rejected without throwing.
        if (rest <= 0) {
          return false;
        }
        pair.Key = new byte[half];
        pair.Nonce = new byte[rest];
        Array.Copy(sig, 0, pair.Key, 0, half);
        Array.Copy(sig, half, pair.Nonce, 0, rest);
      }

      byte[] order = curve._5bj;
      byte[] modulus = curve._ztc;
      byte[] coefA = curve._0Fc;
      byte[] coefB = curve._4Kh;
      byte[] baseX = curve._NcB;
      byte[] baseY = curve._cA;
      byte[] publicX = _parameters._SOJ;
      byte[] publicY = _parameters._GqD;
      int fieldDegree = curve._EQD;
      int fieldType = curve._V6j;
      if ((order == null) || (order.Length == 0) || (modulus == null) || (modulus.Length == 0) || (coefA == null) || (coefA.Length == 0) || (coefB == null) || (coefB.Length == 0)) {
        throw new CryptographicException("Bad key material.");
      }
      if ((baseX == null) || (baseX.Length == 0) || (baseY == null) || (baseY.Length == 0) || (publicX == null) || (publicX.Length == 0) || (publicY == null) || (publicY.Length == 0)) {
        throw new CryptographicException("Bad key material.");
      }

      FieldElement hash = new FieldElement();
      FieldElement gx = new FieldElement();
      FieldElement gy = new FieldElement();
      FieldElement a = new FieldElement();
      FieldElement b = new FieldElement();
      FieldElement n = new FieldElement();
      FieldElement p = new FieldElement();
      FieldElement qx = new FieldElement();
      FieldElement qy = new FieldElement();
      FieldElement r = new FieldElement();
      FieldElement s = new FieldElement();
      FieldElement w = new FieldElement();
      FieldElement u1x = new FieldElement();
      FieldElement u1y = new FieldElement();
      FieldElement u2x = new FieldElement();
      FieldElement u2y = new FieldElement();
      FieldElement u1 = new FieldElement();
      FieldElement u2 = new FieldElement();
      FieldElement temp = new FieldElement();
      FieldElement._tJG(modulus, 0, modulus.Length, p);
      FieldElement._tJG(order, 0, order.Length, n);
      CurveParameters._mE(baseX, p, ref gx);
      CurveParameters._mE(baseY, p, ref gy);
      CurveParameters._mE(coefA, p, ref a);
      CurveParameters._mE(coefB, p, ref b);
      // Public coordinates longer than the field byte length, for example 33 bytes against a
      // 256-bit p, are rejected as false rather than reduced.
      int byteLength = (FieldElement._DUj(p) + 7) >> 3;
      if ((publicX.Length > byteLength) || (publicY.Length > byteLength)) {
        return false;
      }
      CurveParameters._mE(publicX, p, ref qx);
      CurveParameters._mE(publicY, p, ref qy);
      FieldElement._tJG(msg, 0, msg.Length, hash);
      FieldElement._tJG(pair.Key, 0, pair.Key.Length, r);
      FieldElement._tJG(pair.Nonce, 0, pair.Nonce.Length, s);
      // The hash is prepared with the same rule as signing: reduction applies to raw signatures
      // when _reduceHash is set, otherwise excess bits beyond n are handed to _iSc.
      if (((isEncoded == false) && (_reduceHash == true))) {
        if (FieldElement._0se(hash, n) == true) {
          FieldElement._0tg(hash, n, ref temp);
          FieldElement._el(ref hash, temp);
        }
      }
      else {
        int numBitsBig = (msg.Length * 8) - FieldElement._DUj(n);
        if (numBitsBig > 0) {
          FieldElement._iSc(hash, numBitsBig);
        }
      }
      // r and s must each pass the _0se check against n and be non-zero; otherwise the signature
      // is rejected before any inversion.
      if ((FieldElement._0se(r, n)) || (FieldElement._0se(s, n)) || (FieldElement._PKE(r)) || (FieldElement._PKE(s))) {
        return false;
      }
      // w is s⁻¹ mod n; u1 = e·w mod n and u2 = r·w mod n are the scalars applied to G and the
      // public point Q.
      FieldElement._7aI(s, n, ref temp, ref w);
      FieldElement._UrD(w, hash, ref temp);
      FieldElement._0tg(temp, n, ref u1);
      FieldElement._UrD(w, r, ref temp);
      FieldElement._0tg(temp, n, ref u2);
      // Each field type uses its own ladder for the two multiplications and its own addition
      // routine, _XpF or _KqG. The sum overwrites gx and gy.
      if (fieldType == 24577) {
        ScalarLadder._c9B(gx, gy, p, a, u1, fieldDegree, ref u1x, ref u1y);
        ScalarLadder._c9B(qx, qy, p, a, u2, fieldDegree, ref u2x, ref u2y);
        ScalarLadder._XpF(u1x, u1y, u2x, u2y, p, a, fieldDegree, ref gx, ref gy);
      } else if (fieldType == 24578) {
        ScalarLadder._1Pf(gx, gy, a, b, p, u1, fieldDegree, ref u1x, ref u1y);
        ScalarLadder._1Pf(qx, qy, a, b, p, u2, fieldDegree, ref u2x, ref u2y);
        ScalarLadder._KqG(u1x, u1y, u2x, u2y, a, p, fieldDegree, ref gx, ref gy);
      } else {
        throw new CryptographicException("Unsupported field");
      }
      // A sum whose x has _fK of zero fails verification instead of being compared.
      if (gx._fK == 0) {
        return false;
      }
      // Verification succeeds only when the sum's x reduced mod n equals r under _lnJ.
      FieldElement._0tg(gx, n, ref temp);
      return FieldElement._lnJ(temp, r);
    }

    /// <summary>
    /// derivationFunction 12 runs the TLS PRF and 99 returns the raw shared secret. Any other value
    /// is passed to HashKdf, which chooses a hash or an HMAC by number.
    /// </summary>
    private byte[] DeriveTlsKeyCore(AlgorithmParameters publicKey, int derivationFunction, byte[] algorithmID, byte[] tLabel, byte[] nonce) {
      // For function 12 the seed (tLabel) must be exactly 64 bytes and algorithmID non-empty;
      // these checks run before any key work.
      if (derivationFunction == 12) {
        if ((algorithmID == null) || (tLabel == null) || (tLabel.Length == 0) || (algorithmID.Length == 0)) {
          throw new CryptographicException("TLSSeed and TLSLabel must be set.");
        }
        if (tLabel.Length != 64) {
          throw new CryptographicException("TLSSeed must be 64 bytes long.");
        }
        if ((algorithmID == null) || (algorithmID.Length == 0)) {
          throw new CryptographicException("TLSLabel must be specified.");
        }
      }

      // The own key is validated and _wEC is run against the peer key before the secret is
      // computed, so a bad key throws before any derivation.
      ValidateKey();
      _parameters._wEC(publicKey);
      // The shared secret here never uses cofactor multiplication, unlike DeriveCipherKeys, which
      // passes _cofactorMultiply.
      byte[] x = ComputeSharedSecret(_parameters._bMe(), publicKey, false);

      byte[] s;
      if (derivationFunction == 12) {
        // The output length is fixed at 48 bytes; algorithmID goes in the label slot and tLabel in
        // the seed slot.
        s = TlsPrf(x, algorithmID, tLabel, 48);
      }
      else if (derivationFunction == 99) {
        s = x;
      }
      else {
        s = HashKdf(derivationFunction, algorithmID, x, tLabel, nonce);
      }

      return s;
    }

    /// <summary>
    /// algorithm, partyU and partyV must be non-null. The two ephemeral infos are passed to _qdF as
    /// given.
    /// </summary>
    private byte[] DeriveKeyConcatCore(AlgorithmParameters recipientPublicKey, string digest, byte[] algorithm, byte[] partyU, byte[] partyV, byte[] partyU_e, byte[] partyV_e) {
      ValidateKey();
      _parameters._wEC(recipientPublicKey);
      if (algorithm == null) {
        throw new CryptographicException("AlgorithmID must be specified.");
      }
      if (partyU == null) {
        throw new CryptographicException("PartyUInfo must be specified.");
      }
      if (partyV == null) {
        throw new CryptographicException("PartyVInfo  must be specified.");

      }

      byte[] z = ComputeSharedSecret(_parameters._bMe(), recipientPublicKey, false);

      // _qdF packs the algorithm id and party infos into the otherInfo that follows the secret in
      // the hash.
      byte[] otherInfo = AlgorithmParameters._qdF(algorithm, partyU, partyV, partyU_e, partyV_e);

      return ConcatKdf(z, digest, otherInfo);
    }

    /// <summary>
    /// Single-block Concat KDF: one hash over a 4-byte counter of 1, then z, then otherInfo. The
    /// result is exactly one digest long, for example 32 bytes with SHA256.
    /// </summary>
    private static byte[] ConcatKdf(byte[] z, string digest, byte[] otherInfo) {
      HashEngine hash = new HashEngine();
      hash.SendText(digest);

      if (otherInfo == null) {
        otherInfo = EmptyBytes;
      }
      byte[] bytes = StringUtil._VTg(1, 4);
      hash.HashAll(bytes, false);
      hash.HashAll(z, false);
      hash.HashAll(otherInfo, true);

      return hash.ReadBytes();
    }

    /// <summary>
    /// The seed becomes the label followed by the seed, or the seed alone when the label is empty;
    /// Hkdf._NQg then expands the secret to keyLth bytes.
    /// </summary>
    private static byte[] TlsPrf(byte[] OSecret, byte[] TLSLabel, byte[] TLSSeed, int keyLth) {
      byte[] seed;
      if ((TLSLabel != null) && (TLSLabel.Length > 0)) {
        seed = new byte[TLSSeed.Length + TLSLabel.Length];
        Array.Copy(TLSLabel, 0, seed, 0, TLSLabel.Length);
        Array.Copy(TLSSeed, 0, seed, TLSLabel.Length, TLSSeed.Length);
      }else{
        seed = TLSSeed;
      } 

      return Hkdf._NQg(OSecret, seed, keyLth);
    }
        
    /// <summary>
    /// _KWb keys yield a 32-byte secret from _vOD and _5XH keys a 56-byte secret from _aLF, both
    /// from k and the peer's _diF. Any other key uses the x coordinate from DeriveSharedKeys.
    /// </summary>
    public static byte[] ComputeSharedSecret(byte[] k, AlgorithmParameters publicKey, bool cofactorMul) {
      if (publicKey._KWb()) {
        byte[] sharedK = new byte[32];
        EdwardsMath._vOD(k, publicKey._diF, sharedK);
        return sharedK;
      }
      else if (publicKey._5XH()) {
        byte[] sharedKR448 = new byte[X448KeySize];
        EdwardsMath._aLF(k, publicKey._diF, sharedKR448);
        return sharedKR448;
      }
      else {
        return DeriveSharedKeys(k, publicKey, cofactorMul)[0];
      }
    }

    /// <summary>
    /// Multiplies the peer point by the scalar k on the peer's curve. It returns x and y as byte
    /// arrays of the curve's byte length, with x trimmed from the front if its word form is longer.
    /// </summary>
    public static byte[][] DeriveSharedKeys(byte[] k, AlgorithmParameters publicKey, bool cofactorMul) {
      CurveParameters curve = publicKey._1iB();

      byte[] publicX = publicKey._SOJ;
      byte[] publicY = publicKey._GqD;
      byte[] scalarBytes = k;
      byte[] order = curve._5bj;
      byte[] modulus = curve._ztc;
      byte[] coefA = curve._0Fc;
      byte[] coefB = curve._4Kh;
      int fieldDegree = curve._EQD;
      int fieldType = curve._V6j;
      FieldElement qx = new FieldElement();
      FieldElement qy = new FieldElement();
      FieldElement a = new FieldElement();
      FieldElement b = new FieldElement();
      FieldElement n = new FieldElement();
      FieldElement p = new FieldElement();
      FieldElement scalar = new FieldElement();
      FieldElement x = new FieldElement();
      FieldElement y = new FieldElement();

      FieldElement._tJG(publicX, 0, publicX.Length, qx);
      FieldElement._tJG(publicY, 0, publicY.Length, qy);
      FieldElement._tJG(order, 0, order.Length, n);
      FieldElement._tJG(scalarBytes, 0, scalarBytes.Length, scalar);
      FieldElement._tJG(modulus, 0, modulus.Length, p);
      FieldElement._tJG(coefA, 0, coefA.Length, a);
      FieldElement._tJG(coefB, 0, coefB.Length, b);
      // Adds the original scalar into itself _xvF - 1 times; with a factor of 4, the loop runs for
      // i = 2, 3, 4, leaving 4·k.
      if (cofactorMul) {
        if (curve._xvF > 1) {
          FieldElement original = new FieldElement();
          FieldElement._el(ref original, scalar);
          for (int i = 2; i <= curve._xvF; i++) {
            FieldElement._d7I(scalar, original, scalar);
          }
        }
      }
      if (fieldType == 24577) {
        ScalarLadder._c9B(qx, qy, p, a, scalar, fieldDegree, ref x, ref y);
      }
      else if (fieldType == 24578) {
        ScalarLadder._1Pf(qx, qy, a, b, p, scalar, fieldDegree, ref x, ref y);
      }
      else {
        throw new CryptographicException("Unsupported field");
      }

      // x is first serialized at its word length, _fK times 4 bytes. If that exceeds z, only the
      // last z bytes are kept; for example, 9 words give 36 bytes and a 256-bit curve keeps the
      // last 32.
      int length = x._fK * 4;
      byte[] s = ScalarLadder._fYc(x, length);
      int z = curve._JLD();
      z = (z + 7) >> 3;
      byte[][] o = new byte[2][];
      if (s.Length > z) {
        o[0] = new byte[z];
        Array.Copy(s, s.Length - z, o[0], 0, z);
      }
      else {
        o[0] = ScalarLadder._fYc(x, z);
      }
      // y is always written at exactly z bytes; callers like ComputeSharedSecret use only element
      // 0.
      o[1] = ScalarLadder._fYc(y, z);
      return o;
    }
        
    /// <summary>
    /// Stores every option for one message and, unless algorithm 3 is used, chooses the HMAC. When
    /// encrypting with a block cipher, it also generates the ephemeral key and derives the cipher
    /// keys; when decrypting, it only computes the expected header size.
    /// </summary>
    public void InitializeEcies(byte[] iv, int keySize, int macKeyBits, int encryptionAlg, int hashAlg, int macAlg, byte[] macKey, int kdfCounterFlag, byte[] kdfSharedInfo, bool cofactorMultiply, bool encrypt, bool alignmentPad, bool skipMacKey) {
      // Keys for which _XdD or _5jh hold are refused before any state changes.
      if ((_parameters._XdD()) || (_parameters._5jh())) {
        throw new MailException("ECIES is not supported for this algorithm.");
      }
      // Encrypting needs _dBA to hold, decrypting needs _2FD.
      if ((encrypt == true) && (_parameters._dBA() == false)){
        throw new MailException("ECC key not set.");
      }
      if ((encrypt == false) && (_parameters._2FD() == false)) {
        throw new MailException("ECC key not set.");
      }
      _keySize = keySize;
      _macKeyBits = macKeyBits;
      _encryptionAlgorithm = encryptionAlg;
      _kdfHashAlgorithm = hashAlg;
      _kdfCounterFlag = kdfCounterFlag;
      _iv = iv;
      _macSharedInfo = macKey;
      _kdfSharedInfo = kdfSharedInfo;
      _cofactorMultiply = cofactorMultiply;
      // Clearing the header here resets leftovers from a previous message; on decryption, header
      // accumulation then restarts from zero.
      _keyHeader = null;
      _alternateKdf = alignmentPad;
      _skipMacKey = skipMacKey;
      // Algorithm 3 gets no HMAC because the cipher's 16-byte tag takes its place; any macAlg
      // outside 0 to 5 throws.
      if (encryptionAlg != 3) {
        if (macAlg == 0) {
          _hmac = new HmacEngine();
          _hmacName = "HMACSHA1";
        }
        else if (macAlg == 1) {
          _hmac = new HmacEngine();
          _hmacName = "HMACSHA224";
        }
        else if (macAlg == 2) {
          _hmac = new HmacEngine();
          _hmacName = "HMACSHA256";
        }
        else if (macAlg == 3) {
          _hmac = new HmacEngine();
          _hmacName = "HMACSHA384";
        }
        else if (macAlg == 4) {
          _hmac = new HmacEngine();
          _hmacName = "HMACSHA512";
        }
        else if (macAlg == 5) {
          _hmac = new HmacEngine();
          _hmacName = "HMACRIPEMD160";
        }
        else {
          throw new MailException("Invalid HMAC algorithm.");
        }
      }

      // Algorithm 2 skips ephemeral setup here because EncryptXor generates its own key per call.
      // Other algorithms make one ephemeral key on the same curve and keep its encoding to prefix
      // the output.
      if (encrypt) {
          if (_encryptionAlgorithm != 2) {
            AlgorithmParameters ephemeral = AlgorithmParameters._qOE(_parameters._buI);
            _keyHeader = ephemeral._Tob(false);
            DeriveCipherKeys(ephemeral._4ei, _parameters, _keyHeader, true, 0);
          }
        }
        else {
          // Header length is 2·pointLen + 1. For type 24577, pointLen is the modulus bit count
          // rounded up to bytes, so 256 bits gives 32 and 65 bytes. Otherwise one bit is
          // subtracted first.
          CurveParameters curve = _parameters._1iB();
          int pointLen;
          if (curve._V6j == 24577) {
            pointLen = CurveParameters._mFA(curve._ztc);
            pointLen = (pointLen + 7) >> 3;
            _keyHeaderLength = ((pointLen << 1) + 1);
          }
          else {
            pointLen = CurveParameters._mFA(curve._ztc);
            pointLen = ((pointLen - 1) + 7) >> 3;
            _keyHeaderLength = ((pointLen << 1) + 1);
          }
        }       
      }

    /* You must call the Init method before calling this method. */
    public byte[] EncryptData(byte[] plainText) {
      // Algorithm 2 is one-shot. Block ciphers run one stream call plus the finalize call, and
      // _ugJ joins the two outputs.
      if (_encryptionAlgorithm == 2) {
        return EncryptXor(plainText);
      }

      byte[] temp = EncryptStreamBlocks(plainText, 0, plainText.Length);
      byte[] temp2 = FinalizeEncryption();

      return StringUtil._ugJ(temp, temp2);
    }

    /* You must call the Init method before calling this method. */
    public byte[] DecryptData(byte[] encMsg) {
      // The finalize output is appended only when it is non-empty; otherwise the stream output is
      // returned on its own.
      if (_encryptionAlgorithm == 2) {
        return DecryptXor(encMsg);
      }

      byte[] temp = DecryptStreamBlocks(encMsg, 0, encMsg.Length);
      byte[] temp2 = FinalizeDecryption();
      if ((temp2 == null) || (temp2.Length == 0)) {
        return temp;
      }
      return StringUtil._ugJ(temp, temp2);
    }

    /* You must call the Init method before calling this method. */
    public byte[] EncryptStreamBlocks(byte[] buff, int startIdx, int size) {
      // Returns the key header on the first call plus whole blocks of ciphertext. The remainder is
      // kept in _pending for the next call or for FinalizeEncryption.
      bool hasKeyHeader = false;

      // Throws if DeriveCipherKeys never set a cipher, which is also the state after
      // FinalizeEncryption.
      if (_cipher == null) {
        throw new MailException("ECIES not initialized.");
      }

      if (_keyHeader != null) {
        hasKeyHeader = true;
      }

      // Only empty input with the header already written short-cuts; an empty first call still
      // returns the header.
      if (hasKeyHeader == false && size == 0) {
        return EmptyBytes;
      }

      bool isXORMode = _encryptionAlgorithm == 3;
      // Block size in bytes from the cipher name, for example 16 for AES or 8 for 3DES.
      int keyLth = CryptoProvider.GetBlockBitsByName(_cipherName) / 8;

      int prependLength = (_pending == null) ? 0 : _pending.Length;
      int maxWrittenBytes;

      // Output size is the header plus all whole blocks. For example, 40 new bytes plus 5 pending
      // with 16-byte blocks give 45 / 16 = 2 blocks, 32 bytes, and leave 13 pending.
      if (hasKeyHeader) {
        maxWrittenBytes = _keyHeader.Length + ((size + prependLength) / keyLth) * keyLth;
      }
      else {
        maxWrittenBytes = (size + prependLength) / keyLth * keyLth;
      }
      byte[] output = new byte[maxWrittenBytes];
      int outputIdx = 0;

      // The header is written once and then cleared, so later calls and FinalizeEncryption do not
      // repeat it.
      if (hasKeyHeader == true) {
        Array.Copy(_keyHeader, 0, output, outputIdx, _keyHeader.Length);
        outputIdx += _keyHeader.Length;
        _keyHeader = null;
      }

      byte[] prependedBuff;
      int prependedBuffIdx;
      int prependedBuffSize;

      // Pending bytes from the previous call are placed before the new input so block boundaries
      // stay continuous across calls.
      if (prependLength > 0) {
        prependedBuffSize = prependLength + size;
        prependedBuffIdx = 0;
        prependedBuff = new byte[prependedBuffSize];
        Array.Copy(_pending, 0, prependedBuff, 0, prependLength);
        Array.Copy(buff, startIdx, prependedBuff, prependLength, size);
        _pending = null;
      }
      else {
        prependedBuff = buff;
        prependedBuffIdx = startIdx;
        prependedBuffSize = size;
      }

      // Each pass encrypts all whole blocks still available, non-final, and advances by the bytes
      // the cipher actually returned.
      while (prependedBuffSize / keyLth > 0) {
        int written;
        try {
          byte[] encData;
          if (isXORMode) {
            encData = _cipher._adc(prependedBuff, prependedBuffIdx, ((prependedBuffSize / keyLth) * keyLth), false);
          }
          else {
            encData = _cipher._mGb(prependedBuff, prependedBuffIdx, ((prependedBuffSize / keyLth) * keyLth), false);
          }
          Array.Copy(encData, 0, output, outputIdx, encData.Length);
          written = encData.Length;
        }
        catch (Exception e) {
          throw new CryptographicException(e.Message);
        }

        // The HMAC covers the ciphertext just written; algorithm 3 skips it because the cipher
        // authenticates itself.
        if (isXORMode == false) {
          _hmac.WriteBlock(output, outputIdx, written, false);
        }
        outputIdx += written;
        prependedBuffIdx += written;
        prependedBuffSize -= written;
      }
      // Any tail shorter than one block is saved for the next call; a zero tail leaves _pending
      // null.
      if (prependedBuffSize > 0) {
        _pending = new byte[prependedBuffSize];
        Array.Copy(prependedBuff, prependedBuffIdx, _pending, 0, prependedBuffSize);
      }
      return output;
    }

    /* You must call the Init method before calling this method. */
    public byte[] FinalizeEncryption() {
      
      // The header is still set only if no stream call wrote it, so a finalize-only message gets
      // it here.
      bool hasKeyHeader = (_keyHeader != null);
      int keyLth = (CryptoProvider.GetBlockBitsByName(_cipherName) / 8);
      int prependLth = (_pending == null) ? 0 : _pending.Length;
      bool isXORMode = (_encryptionAlgorithm == 3);

      // Room for the final cipher output plus MAC: pending bytes plus the 16-byte tag for
      // algorithm 3, otherwise one block plus the HMAC size. AES with HMACSHA256 gives 16 + 32 =
      // 48.
      int macSize;
      if (isXORMode) {
        macSize = prependLth + GcmTagSize;
      }
      else {
        macSize = keyLth + CryptoProvider.GetHmacSizeByName(_hmacName);
      }

      if (hasKeyHeader) {
        macSize += _keyHeader.Length;
      }
      byte[] output = new byte[macSize];
      int outputIdx = 0;

      // prepend key header 
      if (hasKeyHeader) {
        Array.Copy(_keyHeader, 0, output, outputIdx, _keyHeader.Length);
        outputIdx += _keyHeader.Length;
      }

      // A null _pending becomes empty so the final cipher call always gets a buffer, even for zero
      // bytes.
      if (_pending == null) {
        _pending = EmptyBytes;
      }
      byte[] encText;
      try {
        if (isXORMode) {
          encText = _cipher._adc(_pending, 0, prependLth, true);
        }
        else {
          encText = _cipher._mGb(_pending, 0, prependLth, true);
        }
      }
      catch (Exception e) {
        throw new CryptographicException(e.Message);
      }
      Array.Copy(encText, 0, output, outputIdx, encText.Length);
      outputIdx += encText.Length;

      // The final ciphertext block finishes the HMAC input, then ComputeMac appends shared info
      // and returns the tag after the ciphertext.
      if (isXORMode == false) {
        _hmac.UpdateAll(encText, false);
        byte[] mac = ComputeMac(_hmac, _macSharedInfo, _extendedMode);
        Array.Copy(mac, 0, output, outputIdx, mac.Length);
      }

      // Cipher, HMAC and buffers are dropped, so the next message needs a new InitializeEcies
      // call.
      _cipher = null;
      _cipherName = null;
      _hmac = null;
      _hmacName = null;
      _pending = null;

      return output;
    }

    /* You must call the Init method before calling this method. */
    public byte[] DecryptStreamBlocks(byte[] encMsg, int location, int count) {
      
      // Collects the header first and derives keys once it is complete. It then decrypts only
      // whole blocks that leave the MAC and at least one more block in _pending for
      // FinalizeDecryption.
      if (count == 0) {
        return EmptyBytes;
      }

      int bytesProcessed;

      byte[] buf;
      int bufStartIdx;
      int bufBytes;

      // Header phase: take only as many bytes as the header still needs. For example, a 65-byte
      // header arriving over 40- and 30-byte calls takes 40 and then 25, leaving 5 bytes of data.
      if ((_keyHeader == null) || (_keyHeader.Length < _keyHeaderLength)) {
        int headerSoFar = (_keyHeader == null) ? 0 : _keyHeader.Length;
        bytesProcessed = System.Math.Min(count, _keyHeaderLength - headerSoFar);
        byte[] m = new byte[bytesProcessed + headerSoFar];
        if (headerSoFar > 0) {
          Array.Copy(_keyHeader, 0, m, 0, headerSoFar);
        }
        Array.Copy(encMsg, location, m, headerSoFar, bytesProcessed);
        location += bytesProcessed;
        _keyHeader = m;

        // Once complete, the header must start with 0x04 and the algorithm must not be 2. The
        // sender's public key is parsed on this key's curve and the cipher keys are derived with
        // our private key.
        if (_keyHeaderLength == _keyHeader.Length) {
          if (_keyHeader[0] != (byte)0x04) {
            throw new MailException("Public key not found");
          }
          if (_encryptionAlgorithm == 2) {
            throw new MailException("Stream mode is not supported for XOR.");
          }

          AlgorithmParameters senderKey = new AlgorithmParameters();
          senderKey._buI = _parameters._buI;
          senderKey._vuB(_keyHeader);
          DeriveCipherKeys(_parameters._4ei, senderKey, _keyHeader, false, 0);
        }

        // Bytes left after the header become _pending and are processed right away; if none
        // remain, the call returns empty.
        bytesProcessed = count - bytesProcessed;
        if (bytesProcessed > 0) {
          _pending = new byte[bytesProcessed];
          Array.Copy(encMsg, location, _pending, 0, bytesProcessed);
          buf = _pending;
          bufStartIdx = 0;
          bufBytes = bytesProcessed;
        }
        else {
          return EmptyBytes;
        }
      }
      else {
        // Normal phase: pending bytes are placed in front of the new input, as on the encryption
        // side.
        int prependLength = (_pending == null) ? 0 : _pending.Length;
        if (prependLength > 0) {
          bufBytes = prependLength + count;
          bufStartIdx = 0;
          buf = new byte[bufBytes];
          Array.Copy(_pending, 0, buf, 0, prependLength);
          Array.Copy(encMsg, location, buf, prependLength, count);
        }
        else {
          buf = encMsg;
          bufStartIdx = location;
          bufBytes = count;
        }
      }

      // The held-back size is the tag for algorithm 3 and the HMAC length otherwise.
      bool isXORMode = (_encryptionAlgorithm == 3);
      int macSize = isXORMode ? GcmTagSize : (CryptoProvider.GetHmacSizeByName(_hmacName));
      byte[] decMsg = EmptyBytes;
      if (bufBytes > macSize) {
        bytesProcessed = bufBytes - macSize;
        int blockLth = CryptoProvider.GetBlockBitsByName(_cipherName) / 8;

        // One block is held back beyond the MAC. With a 32-byte MAC, 16-byte blocks and 100
        // buffered bytes, 68 usable bytes give 68 / 16 - 1 = 3 blocks, so 48 are decrypted and 52
        // are kept.
        int numBlocks = (bytesProcessed / blockLth) - 1;
        if (numBlocks > 0) {
          decMsg = new byte[numBlocks * blockLth];
          int decMsgIdx = 0;
          // The HMAC is fed the ciphertext before decrypting, matching the encryption side, which
          // MACs the ciphertext it writes.
          if (isXORMode == false) {
            _hmac.WriteBlock(buf, bufStartIdx, decMsg.Length, false);
          }

          while (numBlocks > 0) {
            int written;
            try {
              byte[] decData;
              if (isXORMode) {
                decData = _cipher._jji(buf, bufStartIdx, decMsg.Length, false);
              }
              else {
                decData = _cipher._HjA(buf, bufStartIdx, decMsg.Length, false);
              }
              Array.Copy(decData, 0, decMsg, decMsgIdx, decData.Length);
              written = decData.Length;
            }
            catch (Exception e) {
              throw new CryptographicException(e.Message);
            }

            decMsgIdx += written;
            bufStartIdx += written;
            bufBytes -= written;
            bytesProcessed -= written;
            numBlocks = (bytesProcessed / blockLth) - 1;
          }
        }
      }

      // Whatever was not decrypted, including the MAC, replaces _pending for the next call or
      // FinalizeDecryption.
      _pending = new byte[bufBytes];
      Array.Copy(buf, bufStartIdx, _pending, 0, bufBytes);

      return decMsg;
    }

    /* You must call the Init method before calling this method. */

    public byte[] FinalizeDecryption() {

      // Decrypts the held-back tail with the final flag. For HMAC modes it checks the trailing MAC
      // in constant time and throws on mismatch.
      bool isXORMode = (_encryptionAlgorithm == 3);
      if ((!isXORMode) && (_hmac == null)) {
        throw new CryptographicException("Invalid cipher.");
      }

      int macSize = isXORMode ? GcmTagSize : CryptoProvider.GetHmacSizeByName(_hmacName);

      // Fewer pending bytes than one MAC means the message was truncated and cannot be
      // authenticated.
      if ((_pending == null) || (_pending.Length < macSize)) {
        throw new CryptographicException("Invalid cipher.");
      }

      int blockBytes = _pending.Length - macSize;

      // Algorithm 3 passes the whole tail, tag included, to the cipher's final call.
      if (isXORMode) {
        byte[] decMsg;
        try {
          decMsg = _cipher._jji(_pending, 0, _pending.Length, true);

        }
        catch (Exception e) {
          throw new CryptographicException(e.Message);
        }
        return decMsg;
      }
      else {
        // Everything before the MAC is the last ciphertext; it is decrypted with the final flag
        // and also added to the HMAC.
        byte[] decMsg = EmptyBytes;
        if (blockBytes > 0) {
          try {
            decMsg = _cipher._HjA(_pending, 0, blockBytes, true);
          }
          catch (Exception e) {
            throw new CryptographicException(e.Message);
          }
          _hmac.WriteBlock(_pending, 0, blockBytes, false);
        }

        // CryptographicOperations.FixedTimeEquals compares the computed MAC with the trailing
        // bytes without stopping at the first difference.
        byte[] verifyMAC = ComputeMac(_hmac, _macSharedInfo, _extendedMode);
        if (!CryptographicOperations.FixedTimeEquals(verifyMAC, new ReadOnlySpan<byte>(_pending, blockBytes, verifyMAC.Length))) {
          throw new CryptographicException("Failed to decrypt.");
        }
        return decMsg;
      }
    }

    /// <summary>
    /// Maps the hash and cipher settings to names and sizes and derives the shared secret. Kdf2 or
    /// Kdf2Truncated then yields a cipher key and a MAC key, which set up _cipher and _hmac. For
    /// algorithm 2 the key bytes are returned as a keystream.
    /// </summary>
    private byte[] DeriveCipherKeys(byte[] prvKey, AlgorithmParameters publicKey, byte[] prvKeyHeader, bool encrypt, int encryptionLth) {
      string hashAlgName;
      if (_kdfHashAlgorithm == 0) {
        hashAlgName = "SHA1";
      }
      else if (_kdfHashAlgorithm == 1) {
        hashAlgName = "SHA224";
      }
      else if (_kdfHashAlgorithm == 2) {
        hashAlgName = "SHA256";
      }
      else if (_kdfHashAlgorithm == 3) {
        hashAlgName = "SHA384";
      }
      else if (_kdfHashAlgorithm == 4) {
        hashAlgName = "SHA512";
      }
      else {
        throw new MailException("Invalid hash algorithm.");
      }

      int blockSize;

      // blockSize is the key length, not the cipher block: 24 for 3DES, _keySize / 8 for AES or
      // aes-gcm, and the message length for algorithm 2.
      if (_encryptionAlgorithm == 1) {
        _cipher = new SymmetricCipher();
        _cipherName = "3DES";
        blockSize = 24;
      }
      else if (_encryptionAlgorithm == 0) {
        _cipher = new SymmetricCipher();
        _cipherName = "AES";
        blockSize = _keySize / 8;
      }
      else if (_encryptionAlgorithm == 3) {
        _cipher = new SymmetricCipher();
        _cipherName = "aes-gcm";
        blockSize = _keySize / 8;
      }
      else if (_encryptionAlgorithm == 2) {
        _cipher = null;
        _cipherName = null;
        blockSize = encryptionLth;
      }
      else {
        throw new MailException("Unsupported encryption algorithm.");
      }

      // MAC key length: _macKeyBits / 8 when set, otherwise 16 for algorithm 3 or the HMAC output
      // size.
      int saltSize;
      if (_macKeyBits > 0) {
        saltSize = _macKeyBits / 8;
      }
      else {
        if (_encryptionAlgorithm == 3) {
          saltSize = GcmTagSize;
        }
        else {
          saltSize = CryptoProvider.GetHmacSizeByName(_hmacName);
        }
      }

      byte[] keys;
      // Encrypting passes the ephemeral private key and the recipient key; decrypting passes our
      // private key and the sender key, so both sides get the same secret.
      byte[] s = ComputeSharedSecret(prvKey, publicKey, _cofactorMultiply);

      // For algorithm 3 the key header itself is the KDF shared info and _kdfSharedInfo is not
      // used.
      if (_encryptionAlgorithm == 3) {
        keys = Kdf2(s, prvKeyHeader, hashAlgName, blockSize + saltSize, _kdfCounterFlag);
      }
      else {
        // With _extendedMode the header is placed in front of the secret, so the KDF input is
        // header‖secret.
        if (_extendedMode == true) {
          keys = new byte[prvKeyHeader.Length + s.Length];
          Array.Copy(prvKeyHeader, 0, keys, 0, prvKeyHeader.Length);
          Array.Copy(s, 0, keys, prvKeyHeader.Length, s.Length);
          s = keys;
        }

        if (_alternateKdf == true) {
          keys = Kdf2Truncated(s, _kdfSharedInfo, hashAlgName, blockSize + saltSize, _kdfCounterFlag);
        }
        else {
          keys = Kdf2(s, _kdfSharedInfo, hashAlgName, blockSize + saltSize, _kdfCounterFlag);
        }
      }

      // The KDF output has blockSize + saltSize bytes. AES-256 with HMACSHA256 gives 32 + 32 = 64,
      // two SHA256 blocks.
      byte[] key = new byte[blockSize];
      byte[] salt = new byte[saltSize];

      // Algorithm 2 in extended mode takes the MAC key first and the keystream second; every other
      // case takes the cipher key first.
      if (_encryptionAlgorithm == 2) {
        if (_extendedMode == true) {
          Array.Copy(keys, 0, salt, 0, saltSize);
          Array.Copy(keys, saltSize, key, 0, blockSize);
        }
        else {
          Array.Copy(keys, 0, key, 0, blockSize);
          Array.Copy(keys, blockSize, salt, 0, saltSize);
        }
      }
      else {
        Array.Copy(keys, 0, key, 0, blockSize);
        // With _skipMacKey the KDF bytes after the cipher key are not copied, and salt keeps the
        // array it was allocated with.
        if (_skipMacKey == false) {
          Array.Copy(keys, blockSize, salt, 0, saltSize);
        }
      }

      // For algorithm 3 the second KDF part is passed to both _6eB and _rOe along with the 16-byte
      // tag length, and no HMAC is set up.
      if (_encryptionAlgorithm == 3) {
        _cipher._6eB(_cipherName, key, salt, !encrypt, CipherMode.CBC, PaddingMode.None, "");
        _cipher._rOe(salt, GcmTagSize, new byte[0], false);
        return null;
      }

      // Algorithm 2 keys the HMAC with salt and returns the keystream to the caller, which XORs it
      // with the data.
      if (_encryptionAlgorithm == 2) {
        _hmac.WriteEntry(_hmacName, salt);
        return key;
      }
      else {
        _hmac.WriteEntry(_hmacName, salt);

        // Block-cipher modes key the HMAC, pick the configured or a fresh block-sized IV, and
        // initialise _cipher for decryption when encrypt is false.
        byte[] iv;
        if ((_iv != null) && (_iv.Length != 0)) {
          iv = _iv;
        }
        else {
          iv = new byte[((CryptoProvider.GetBlockBitsByName(_cipherName) / 8))];
        }
        _cipher._6eB(_cipherName, key, iv, !encrypt, CipherMode.CBC, _padding, "");
      }
      return null;
    }

    /// <summary>
    /// One-shot encryption with a fresh ephemeral key. The output is header, then data XORed with a
    /// same-length keystream, then the HMAC of that ciphertext.
    /// </summary>
    private byte[] EncryptXor(byte[] input) {
      int encLength = input.Length;
      AlgorithmParameters generatedKeyPair = AlgorithmParameters._qOE(_parameters._buI);
      _keyHeader = generatedKeyPair._Tob(false);
      _keyHeaderLength = _keyHeader.Length;

      byte[] stream = DeriveCipherKeys(generatedKeyPair._4ei, _parameters, _keyHeader, true, encLength);
      int macLength = CryptoProvider.GetHmacSizeByName(_hmacName);
      // For example, a 65-byte header, 10 data bytes and HMACSHA256 give 65 + 10 + 32 = 107 bytes.
      byte[] bytes = new byte[_keyHeaderLength + encLength + macLength];
      int encMsgIdx = 0;
      Array.Copy(_keyHeader, 0, bytes, encMsgIdx, _keyHeaderLength);
      encMsgIdx += _keyHeaderLength;
      for (int i = 0; i < encLength; i++) {
        bytes[encMsgIdx++] = (byte)((input[i] ^ stream[i]) & 0xFF);
      }
      _hmac.WriteBlock(bytes, _keyHeaderLength, encLength, false);
      byte[] mac = ComputeMac(_hmac, _macSharedInfo, _extendedMode);
      Array.Copy(mac, 0, bytes, encMsgIdx, mac.Length);

      // The ephemeral key is passed to _ClF and the per-message state is dropped, so a new
      // InitializeEcies is needed for the next message.
      generatedKeyPair._ClF();
      _keyHeader = null;
      _cipher = null;
      _cipherName = null;
      _hmac = null;
      _hmacName = null;
      return bytes;
    }

    /// <summary>
    /// Reverses EncryptXor: reads the header, rebuilds the sender key, derives a keystream as long
    /// as the data, then checks the HMAC before returning.
    /// </summary>
    private byte[] DecryptXor(byte[] encMsg) {
      int macLength = CryptoProvider.GetHmacSizeByName(_hmacName);
      // Data length is the total minus header and MAC, so 107 - 65 - 32 gives 10; anything shorter
      // than header plus MAC throws.
      int encLength = encMsg.Length - _keyHeaderLength - macLength;
      if (encLength < 0) {
        throw new MailException("Invalid cipher.");
      }

      _keyHeader = StringUtil._z0j(encMsg, 0, _keyHeaderLength);
      AlgorithmParameters senderKey = new AlgorithmParameters();
      senderKey._buI = _parameters._buI;
      senderKey._vuB(_keyHeader);

      byte[] stream = DeriveCipherKeys(_parameters._4ei, senderKey, _keyHeader, false, encLength);
      byte[] message = new byte[encLength];
      for (int i = 0; i < encLength; i++) {
        message[i] = (byte)((stream[i] ^ encMsg[_keyHeaderLength + i]) & 0xFF);
      }

      // The MAC covers the ciphertext as received. The plaintext is already computed but is
      // returned only if the MAC matches.
      _hmac.WriteBlock(encMsg, _keyHeaderLength, encLength, false);
      byte[] verifyMAC = ComputeMac(_hmac, _macSharedInfo, _extendedMode);
      if (!CryptographicOperations.FixedTimeEquals(new ReadOnlySpan<byte>(verifyMAC, 0, macLength), new ReadOnlySpan<byte>(encMsg, _keyHeaderLength + encLength, macLength))) {
        throw new CryptographicException("Failed to decrypt.");
      }
      return message;
    }

    /// <summary>
    /// _nXI and _diF must both exist with equal lengths. _zsE keys get a 64-byte signature and _x5B
    /// keys a 114-byte one, with the variant chosen by prehashed and context.
    /// </summary>
    public byte[] EddsaSign(byte[] msg, bool prehashed, byte[] context) {
      if ((_parameters._nXI == null) || (_parameters._diF == null) || ((_parameters._nXI.Length) != (_parameters._diF.Length))) {
        throw new CryptographicException("Bad key material.");
      }

      byte[] sig;

      if (_parameters._zsE()) {
        sig = new byte[64];
        // _diF fills the pk slot and _nXI the seed slot in every call below.
        if (prehashed) {
          Ed25519phSign(msg, 0, msg.Length, true, context, _parameters._diF, _parameters._nXI, sig);
        } else if ((context == null) || (context.Length == 0)) {
          Ed25519Sign(msg, 0, msg.Length, _parameters._diF, _parameters._nXI, sig);
        } else {
          Ed25519ctxSign(msg, 0, msg.Length, context, _parameters._diF, _parameters._nXI, sig);
        }
      } else if (_parameters._x5B()) {
        sig = new byte[114];
        if (prehashed) {
          Ed448phSign(msg, 0, msg.Length, true, context, _parameters._diF, _parameters._nXI, sig);
        } else {
          Ed448Sign(msg, 0, msg.Length, context, _parameters._diF, _parameters._nXI, sig);
        }
      } else {
        throw new CryptographicException("Bad key material.");
      }

      return sig;
    }

    /// <summary>
    /// Returns false instead of throwing for a missing key, a key length other than _r4A, a wrong
    /// signature length or an unknown key type.
    /// </summary>
    public bool EddsaVerify(byte[] msg, byte[] sig, bool prehashed, byte[] context) {
      if ((_parameters._diF == null) || ((_parameters._diF.Length) != (_parameters._r4A()))) {
        return false;
      }

      if (_parameters._zsE()) {
        if (sig.Length != 64) {
          return false;
        }
        if (prehashed) {
          return Ed25519phVerify(msg, 0, msg.Length, true, context, _parameters._diF, sig);
        } else if ((context == null) || (context.Length == 0)) {
          return Ed25519Verify(msg, 0, msg.Length, _parameters._diF, sig);
        } else {
          return Ed25519ctxVerify(msg, 0, msg.Length, context, _parameters._diF, sig);
        }
      } else if (_parameters._x5B()) {
        if (sig.Length != 114) {
          return false;
        }
        if (prehashed) {
          return Ed448phVerify(msg, 0, msg.Length, true, context, _parameters._diF, sig);
        } else {
          return Ed448Verify(msg, 0, msg.Length, context, _parameters._diF, sig);
        }
      } else {
        return false;
      }
    }

    /// <summary>
    /// Feeds non-empty shared info, then optionally its length in bits as 8 bytes, then finishes
    /// the HMAC. For example, 20 bytes of shared info give a length of 160; without shared info, an
    /// 8-byte array as allocated is fed.
    /// </summary>
    private static byte[] ComputeMac(HmacEngine hmac, byte[] sharedInfo, bool appendLength) {
      if (!(((sharedInfo) == null) || (sharedInfo.Length == 0))) {
        hmac.UpdateAll(sharedInfo, false);
      }
      if (appendLength) {
        byte[] bytes;
        if (!(((sharedInfo) == null) || (sharedInfo.Length == 0))) {
          bytes = StringUtil._oLI((long)(sharedInfo.Length * 8), 8);
        } else {
          bytes = new byte[8];
        }
        hmac.UpdateAll(bytes, false);
      }
      hmac.UpdateAll(EmptyBytes, true);
      return hmac.ReadBuffer();
    }

    /// <summary>
    /// Fills numBytes from consecutive hashes of secret‖counter‖sharedInfo with a 4-byte counter,
    /// copying only the remainder from the last hash. For example, 48 bytes with SHA256 use two
    /// blocks, counters 1 and 2 or 0 and 1 depending on lengthFlag.
    /// </summary>
    private static byte[] Kdf2(byte[] secret, byte[] sharedInfo, string hashName, int numBytes, int lengthFlag) {
      int n = CryptoProvider.GetHashSizeByName(hashName);
      int num = (numBytes - 1) / n + 1;
      int counter;
      // With a zero flag, the counter starts at 0 and the last counter is lowered by one, so the
      // block count stays the same.
      if (lengthFlag == 0) {
        counter = 0;
        num--;
      } else {
        counter = 1;
      }
      if (sharedInfo == null) {
        sharedInfo = EmptyBytes;
      }
      byte[] array = new byte[numBytes];
      int offset = 0;
      HashEngine hash = new HashEngine();
      hash.SendText(hashName);
      while (counter <= num) {
        byte[] inArray = StringUtil._VTg(counter, 4);
        // Flush resets the engine, so each block hashes from a clean state under the same
        // algorithm name.
        hash.Flush();

        hash.HashAll(secret, false);
        hash.HashAll(inArray, false);
        hash.HashAll(sharedInfo, true);

        byte[] array2 = hash.ReadBytes();
        if (counter == num) {
          Array.Copy(array2, 0, array, offset, numBytes - offset);
        } else {
          Array.Copy(array2, 0, array, offset, n);
        }
        offset += n;
        counter++;
      }
      return array;
    }

    /// <summary>
    /// Runs the same counter loop and block layout as Kdf2; DeriveCipherKeys uses it instead when
    /// _alternateKdf is set.
    /// </summary>
    private static byte[] Kdf2Truncated(byte[] secret, byte[] sharedInfo, string hashName, int numBytes, int lengthFlag) {
      int n = CryptoProvider.GetHashSizeByName(hashName);
      int num = (numBytes - 1) / n + 1;
      int counter;
      if (lengthFlag == 0) {
        counter = 0;
        num--;
      } else {
        counter = 1;
      }
      if (sharedInfo == null) {
        sharedInfo = EmptyBytes;
      }
      byte[] array = new byte[numBytes];
      int offset = 0;
      HashEngine hash = new HashEngine();
      hash.SendText(hashName);
      while (counter <= num) {
        byte[] inArray = StringUtil._VTg(counter, 4);
        hash.Flush();

        hash.HashAll(secret, false);
        hash.HashAll(inArray, false);
        hash.HashAll(sharedInfo, true);

        byte[] array2 = hash.ReadBytes();
        if (counter == num) {
          Array.Copy(array2, 0, array, offset, numBytes - offset);
        } else {
          Array.Copy(array2, 0, array, offset, n);
        }
        offset += n;
        counter++;
      }
      return array;
    }

    /// <summary>
    /// Functions 7 to 11 use an HMAC keyed with hmacKey; every other value uses a plain hash. Both
    /// take prefix‖secret‖suffix, with the algorithm name from AlgorithmParameters._5VA.
    /// </summary>
    private static byte[] HashKdf(int function, byte[] prefix, byte[] secret, byte[] suffix, byte[] hmacKey) {
      if ((function >= 7) && (function <= 11)) {
        string name;
        name = AlgorithmParameters._5VA(function);
        HmacEngine hmac = new HmacEngine();
        hmac.WriteEntry(name, hmacKey);
        hmac.WriteBlock(prefix, 0, prefix.Length, false);
        hmac.WriteBlock(secret, 0, secret.Length, false);
        hmac.WriteBlock(suffix, 0, suffix.Length, true);
        return hmac.ReadBuffer();
      }
      HashEngine hash = new HashEngine();
      string name2 = (AlgorithmParameters._5VA(function));
      hash.SendText(name2);

      hash.SendBytes(prefix, 0, prefix.Length, false);
      hash.SendBytes(secret, 0, secret.Length, false);
      hash.SendBytes(suffix, 0, suffix.Length, true);

      return hash.ReadBytes();
    }

    /// <summary>
    /// The seed is expanded with SHA-512 and clamped. A nonce is hashed from the upper half of that
    /// expansion and the message, and its point encoding fills sig[0..32). The challenge hashes
    /// that point, pk and the message, and _TAe writes the second half.
    /// </summary>
    private static void Ed25519Sign(byte[] msg, int msgOffset, int msgLen, byte[] pk, byte[] seed, byte[] sig) {
      if ((seed.Length != 32) || (pk.Length != 32)) {
        throw new CryptographicException(BadKeyLength);
      }
      if (sig.Length < 64) {
        throw new CryptographicException(BadSignatureLength);
      }

      EdwardsPoint point = new EdwardsPoint();
      HashEngine hash = new HashEngine();
      hash.SendText("SHA512");
      byte[] array = hash.ComputeHash(seed);
      // Clamping clears the low three bits of byte 0, clears the top bit of byte 31 and sets the
      // bit just below it.
      array[0] = (byte)(array[0] & 248);
      array[31] = (byte)((array[31] & 63) | 64);
      hash.Flush();
      hash.SendBytes(array, 32, 32, false);
      hash.SendBytes(msg, msgOffset, msgLen, true);
      byte[] array2 = hash.ReadBytes();
      EdwardsMath._Khe(array2);
      EdwardsMath._7NJ(ref point, array2);
      EdwardsMath._dhG(sig, point);
      // sig[0..32) must already hold the nonce point here because it is the first input to the
      // challenge hash.
      hash.Flush();
      hash.SendBytes(sig, 0, 32, false);
      hash.SendBytes(pk, 0, 32, false);
      hash.SendBytes(msg, msgOffset, msgLen, true);
      byte[] array3 = hash.ReadBytes();
      EdwardsMath._Khe(array3);
      EdwardsMath._TAe(sig, 32, array3, array, array2);
    }

    /// <summary>
    /// Same steps as Ed25519Sign, but both hashes are prefixed with Ed25519Dom0, a length byte from
    /// _lfE and the context. The context must be 1 to 255 bytes.
    /// </summary>
    private static void Ed25519ctxSign(byte[] msg, int msgOffset, int msgLen, byte[] ctx, byte[] pk, byte[] seed, byte[] sig) {
      if ((pk.Length != 32) || (seed.Length != 32)) {
        throw new CryptographicException(BadKeyLength);
      }
      if ((ctx.Length == 0) || (ctx.Length > 255)) {
        throw new CryptographicException(BadContextLength);
      }
      if (sig.Length < 64) {
        throw new CryptographicException(BadSignatureLength);
      }

      EdwardsPoint point = new EdwardsPoint();
      HashEngine hash = new HashEngine();
      hash.SendText("SHA512");
      byte[] array = hash.ComputeHash(seed);
      array[0] = (byte)(array[0] & 248);
      array[31] = (byte)((array[31] & 63) | 64);
      hash.Flush();
      hash.SendBytes(Ed25519Dom0, 0, Ed25519Dom0.Length, false);
      byte[] array2 = StringUtil._lfE(ctx.Length);
      hash.SendBytes(array2, 0, array2.Length, false);
      hash.SendBytes(ctx, 0, ctx.Length, false);
      hash.SendBytes(array, 32, 32, false);
      hash.SendBytes(msg, msgOffset, msgLen, true);
      byte[] array3 = hash.ReadBytes();
      EdwardsMath._Khe(array3);
      EdwardsMath._7NJ(ref point, array3);
      EdwardsMath._dhG(sig, point);
      hash.Flush();
      hash.SendBytes(Ed25519Dom0, 0, Ed25519Dom0.Length, false);
      hash.SendBytes(array2, 0, array2.Length, false);
      hash.SendBytes(ctx, 0, ctx.Length, false);
      hash.SendBytes(sig, 0, 32, false);
      hash.SendBytes(pk, 0, 32, false);
      hash.SendBytes(msg, msgOffset, msgLen, true);
      byte[] array4 = hash.ReadBytes();
      EdwardsMath._Khe(array4);
      EdwardsMath._TAe(sig, 32, array4, array, array3);
    }

    /// <summary>
    /// The message is replaced by its SHA-512 digest, or by the supplied 64-byte digest when
    /// prehashed, and both hashes use the Ed25519Dom1 prefix. The context may be empty but not
    /// longer than 255 bytes.
    /// </summary>
    private static void Ed25519phSign(byte[] msg, int msgOffset, int msgLen, bool prehashed, byte[] ctx, byte[] pk, byte[] seed, byte[] sig) {
      if ((seed.Length != 32) || (pk.Length != 32)) {
        throw new CryptographicException(BadKeyLength);
      }
      if (ctx.Length > 255) {
        throw new CryptographicException(BadContextLength);
      }
      if (sig.Length < 64) {
        throw new CryptographicException(BadSignatureLength);
      }

      EdwardsPoint point = new EdwardsPoint();
      HashEngine hash = new HashEngine();
      hash.SendText("SHA512");
      byte[] array;
      if (prehashed) {
        if (msgLen != 64) {
          throw new CryptographicException(BadHashLength);
        }
        array = new byte[msgLen];

        Array.Copy(msg, msgOffset, array, 0, msgLen);
      } else {
        hash.SendBytes(msg, msgOffset, msgLen, true);
        array = hash.ReadBytes();
        // The digest is read before Flush so the same engine can then hash the seed.
        hash.Flush();
      }
      byte[] array2 = hash.ComputeHash(seed);
      array2[0] = (byte)(array2[0] & 248);
      array2[31] = (byte)((array2[31] & 63) | 64);
      hash.Flush();
      hash.SendBytes(Ed25519Dom1, 0, Ed25519Dom1.Length, false);
      byte[] array3 = StringUtil._lfE(ctx.Length);
      hash.SendBytes(array3, 0, array3.Length, false);
      hash.SendBytes(ctx, 0, ctx.Length, false);
      hash.SendBytes(array2, 32, 32, false);
      hash.SendBytes(array, 0, array.Length, true);
      byte[] array4 = hash.ReadBytes();
      EdwardsMath._Khe(array4);
      EdwardsMath._7NJ(ref point, array4);
      EdwardsMath._dhG(sig, point);
      hash.Flush();
      hash.SendBytes(Ed25519Dom1, 0, Ed25519Dom1.Length, false);
      hash.SendBytes(array3, 0, array3.Length, false);
      hash.SendBytes(ctx, 0, ctx.Length, false);
      hash.SendBytes(sig, 0, 32, false);
      hash.SendBytes(pk, 0, 32, false);
      hash.SendBytes(array, 0, array.Length, true);
      byte[] array5 = hash.ReadBytes();
      EdwardsMath._Khe(array5);
      EdwardsMath._TAe(sig, 32, array5, array2, array4);
    }

    /// <summary>
    /// Rejects signatures with any of the top three bits of byte 63 set and keys that _EAF cannot
    /// decode. It then recomputes the nonce point from S, the challenge and the public point and
    /// compares it with sig[0..32).
    /// </summary>
    private static bool Ed25519Verify(byte[] msg, int msgOffset, int msgLen, byte[] pk, byte[] sig) {
      if (pk.Length != 32) {
        throw new CryptographicException(BadPublicKeyLength);
      }
      if (sig.Length != 64) {
        throw new CryptographicException(BadSignatureLength);
      }
      EdwardsPoint publicPoint = new EdwardsPoint();
      ProjectivePoint result = new ProjectivePoint();
      HashEngine hash = new HashEngine();
      byte[] array;
      hash.SendText("SHA512");
      if ((sig[63] & 224) != 0 || !EdwardsMath._EAF(ref publicPoint, pk)) {
        return false;
      }
      array = new byte[32];
      Array.Copy(sig, 32, array, 0, 32);
      hash.SendBytes(sig, 0, 32, false);
      hash.SendBytes(pk, 0, 32, false);
      hash.SendBytes(msg, msgOffset, msgLen, true);
      byte[] array2 = hash.ReadBytes();
      EdwardsMath._Khe(array2);
      EdwardsMath._mCf(ref result, array2, publicPoint, array);
      byte[] array3 = new byte[32];
      EdwardsMath._90F(array3, result);
      // The loop returns at the first differing byte; all 32 must match for success.
      for (int i = 0; i < 32; i++) {
        if (array3[i] != sig[i]) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Same check as Ed25519Verify with the Ed25519Dom0, length and context prefix in the challenge
    /// hash; the context must be 1 to 255 bytes.
    /// </summary>
    private static bool Ed25519ctxVerify(byte[] msg, int msgOffset, int msgLen, byte[] ctx, byte[] pk, byte[] sig) {
      if (pk.Length != 32) {
        throw new CryptographicException(BadPublicKeyLength);
      }
      if (sig.Length != 64) {
        throw new CryptographicException(BadSignatureLength);
      }
      if ((ctx.Length == 0) || (ctx.Length > 255)) {
        throw new CryptographicException(BadContextLength);
      }
      EdwardsPoint publicPoint = new EdwardsPoint();
      ProjectivePoint result = new ProjectivePoint();
      HashEngine hash = new HashEngine();
      byte[] array;
      byte[] array2;
      hash.SendText("SHA512");
      if ((sig[63] & 224) != 0 || !EdwardsMath._EAF(ref publicPoint, pk)) {
        return false;
      }
      array = new byte[32];
      Array.Copy(sig, 32, array, 0, 32);
      array2 = StringUtil._lfE(ctx.Length);
      hash.SendBytes(Ed25519Dom0, 0, Ed25519Dom0.Length, false);
      hash.SendBytes(array2, 0, array2.Length, false);
      hash.SendBytes(ctx, 0, ctx.Length, false);
      hash.SendBytes(sig, 0, 32, false);
      hash.SendBytes(pk, 0, 32, false);
      hash.SendBytes(msg, msgOffset, msgLen, true);
      byte[] array3 = hash.ReadBytes();
      EdwardsMath._Khe(array3);
      EdwardsMath._mCf(ref result, array3, publicPoint, array);
      byte[] array4 = new byte[32];
      EdwardsMath._90F(array4, result);
      for (int i = 0; i < 32; i++) {
        if (array4[i] != sig[i]) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Checks a signature made by Ed25519phSign: the message is first reduced to a 64-byte SHA-512
    /// digest, or taken as one, and the challenge hash uses the Ed25519Dom1 prefix.
    /// </summary>
    private static bool Ed25519phVerify(byte[] msg, int msgOffset, int msgLen, bool prehashed, byte[] ctx, byte[] pk, byte[] sig) {
      if (pk.Length != 32) {
        throw new CryptographicException(BadPublicKeyLength);
      }
      if (sig.Length != 64) {
        throw new CryptographicException(BadSignatureLength);
      }
      if (ctx.Length > 255) {
        throw new CryptographicException(BadContextLength);
      }
      EdwardsPoint publicPoint = new EdwardsPoint();
      ProjectivePoint result = new ProjectivePoint();
      if (((sig[63] & 224) != 0) || !EdwardsMath._EAF(ref publicPoint, pk)) {
        return false;
      }
      HashEngine hash = new HashEngine();
      hash.SendText("SHA512");
      byte[] array;
      if (prehashed) {
        if (msgLen != 64) {
          throw new CryptographicException(BadHashLength);
        }
        array = new byte[msgLen];
        Array.Copy(msg, msgOffset, array, 0, msgLen);
      } else {
        hash.SendBytes(msg, msgOffset, msgLen, true);
        array = hash.ReadBytes();
        hash.Flush();
      }
      byte[] array2 = new byte[32];
      Array.Copy(sig, 32, array2, 0, 32);
      byte[] array3 = StringUtil._lfE(ctx.Length);
      hash.SendBytes(Ed25519Dom1, 0, Ed25519Dom1.Length, false);
      hash.SendBytes(array3, 0, array3.Length, false);
      hash.SendBytes(ctx, 0, ctx.Length, false);
      hash.SendBytes(sig, 0, 32, false);
      hash.SendBytes(pk, 0, 32, false);
      hash.SendBytes(array, 0, array.Length, true);
      byte[] array4 = hash.ReadBytes();
      EdwardsMath._Khe(array4);
      EdwardsMath._mCf(ref result, array4, publicPoint, array2);
      byte[] array5 = new byte[32];
      EdwardsMath._90F(array5, result);
      for (int i = 0; i < 32; i++) {
        if (array5[i] != sig[i]) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Same scheme on Shake256 with a 114-byte output: 57-byte keys and seed, an Ed448Dom0 prefix
    /// plus context in both hashes, and a 114-byte signature whose last byte is zero.
    /// </summary>
    private static void Ed448Sign(byte[] msg, int msgOffset, int msgLen, byte[] ctx, byte[] pk, byte[] seed, byte[] sig) {
      if ((seed.Length != 57) || (pk.Length != 57)) {
        throw new CryptographicException(BadKeyLength);
      }
      if (ctx.Length > 255) {
        throw new CryptographicException(BadContextLength);
      }
      if (sig.Length != Ed448SignatureSize) {
        throw new CryptographicException(BadSignatureLength);
      }

      EdwardsCoordinates point = new EdwardsCoordinates();
      Shake256 hash = new Shake256();
      // The output length is set in bits, 114 · 8 = 912, and set again after each Initialize.
      hash._Sph(Ed448SignatureSize * 8);
      byte[] array = hash.ComputeHash(seed, 0, 57);
      // Clamping clears the low two bits of byte 0 and sets the top bit of byte 55 before _uZb
      // loads 14 words, 448 bits.
      array[0] = (byte)(array[0] & 252);
      array[55] = (byte)(array[55] | 128);
      UInt32[] scalar = new UInt32[14];
      EdwardsMath._uZb(ref scalar, array);
      hash.Initialize();
      hash._Sph(Ed448SignatureSize * 8);

      hash.TransformBlock(Ed448Dom0, 0, Ed448Dom0.Length, null, 0);
      byte[] array2 = StringUtil._lfE(ctx.Length);
      hash.TransformBlock(array2, 0, array2.Length, array2, 0);
      hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
      // The nonce hash uses bytes 57 to 113 of the seed expansion, the half not turned into the
      // scalar.
      hash.TransformBlock(array, 57, 57, array, 57);
      hash.TransformFinalBlock(msg, msgOffset, msgLen);
      byte[] array3 = hash.Hash;
      UInt32[] nonce = new UInt32[14];
      EdwardsMath._dCD(ref nonce, array3, array3.Length);
      // The nonce point is encoded into the first 57 bytes of sig, which the challenge hash then
      // reads.
      EdwardsMath._ljd(point, nonce);
      EdwardsMath._nnb(sig, point);

      hash.Initialize();
      hash._Sph(Ed448SignatureSize * 8);
      hash.TransformBlock(Ed448Dom0, 0, Ed448Dom0.Length, null, 0);
      hash.TransformBlock(array2, 0, array2.Length, array2, 0);
      hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
      hash.TransformBlock(sig, 0, 57, sig, 0);
      hash.TransformBlock(pk, 0, 57, pk, 0);
      hash.TransformFinalBlock(msg, msgOffset, msgLen);
      byte[] array4 = hash.Hash;
      UInt32[] challenge = new UInt32[14];
      EdwardsMath._dCD(ref challenge, array4, array4.Length);
      // _fde combines nonce, challenge and scalar into S, which _gmj writes as 56 bytes at offset
      // 57; byte 113 is set to zero.
      EdwardsMath._fde(ref nonce, 14, challenge, 14, scalar, 14, -1);
      byte[] outBytes = new byte[56];
      EdwardsMath._gmj(ref outBytes, nonce, 56);
      Array.Copy(outBytes, 0, sig, 57, 56);
      sig[113] = (byte)0;
    }

    /// <summary>
    /// Like Ed448Sign, but the message is replaced by a 64-byte Shake256 digest (512-bit output) or
    /// a supplied 64-byte hash, and the Ed448Dom1 prefix is used.
    /// </summary>
    private static void Ed448phSign(byte[] msg, int msgOffset, int msgLen, bool prehashed, byte[] ctx, byte[] pk, byte[] seed, byte[] sig) {
      if ((seed.Length != 57) || (pk.Length != 57)) {
        throw new CryptographicException(BadKeyLength);
      }
      if (ctx.Length > 255) {
        throw new CryptographicException(BadContextLength);
      }
      if (sig.Length != Ed448SignatureSize) {
        throw new CryptographicException(BadSignatureLength);
      }

      EdwardsCoordinates point = new EdwardsCoordinates();
      byte[] array;
      Shake256 hash = new Shake256();
      if (prehashed) {
        if (msgLen != 64) {
          throw new CryptographicException(BadHashLength);
        }
        array = new byte[msgLen];
        Array.Copy(msg, msgOffset, array, 0, msgLen);
      } else {
        hash._Sph(512);
        array = hash.ComputeHash(msg, msgOffset, msgLen);
      }
      // The engine is reinitialised and set back to the 912-bit output before the seed is hashed,
      // so the pre-hash length does not leak into the key expansion.
      hash.Initialize();
      hash._Sph(Ed448SignatureSize * 8);
      byte[] array2 = hash.ComputeHash(seed, 0, 57);
      array2[0] = (byte)(array2[0] & 252);
      array2[55] = (byte)(array2[55] | 128);
      UInt32[] scalar = new UInt32[14];
      EdwardsMath._uZb(ref scalar, array2);
      hash.Initialize();
      hash._Sph(Ed448SignatureSize * 8);
      hash.TransformBlock(Ed448Dom1, 0, Ed448Dom1.Length, null, 0);

      byte[] array3 = StringUtil._lfE(ctx.Length);

      hash.TransformBlock(array3, 0, array3.Length, array3, 0);
      hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
      hash.TransformBlock(array2, 57, 57, array2, 57);
      hash.TransformFinalBlock(array, 0, array.Length);
      byte[] array4 = hash.Hash;
      UInt32[] nonce = new UInt32[14];
      EdwardsMath._dCD(ref nonce, array4, array4.Length);
      EdwardsMath._ljd(point, nonce);
      EdwardsMath._nnb(sig, point);
      hash.Initialize();
      hash._Sph(Ed448SignatureSize * 8);
      hash.TransformBlock(Ed448Dom1, 0, Ed448Dom1.Length, null, 0);
      hash.TransformBlock(array3, 0, array3.Length, array3, 0);
      hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
      hash.TransformBlock(sig, 0, 57, sig, 0);
      hash.TransformBlock(pk, 0, 57, pk, 0);
      hash.TransformFinalBlock(array, 0, array.Length);
      byte[] array5 = hash.Hash;
      UInt32[] challenge = new UInt32[14];
      EdwardsMath._dCD(ref challenge, array5, array5.Length);
      EdwardsMath._fde(ref nonce, 14, challenge, 14, scalar, 14, -1);
      byte[] outBytes = new byte[56];
      EdwardsMath._gmj(ref outBytes, nonce, 56);
      Array.Copy(outBytes, 0, sig, 57, 56);
      sig[113] = (byte)0;
    }

    /// <summary>
    /// Rejects a non-zero last byte, a public key or nonce point that _tfd cannot decode, and an S
    /// that _uZb reports as zero. It then compares the S·base result with the combination of the
    /// challenge, public point and nonce point after normalising both with _swH.
    /// </summary>
    private static bool Ed448Verify(byte[] msg, int msgOffset, int msgLen, byte[] ctx, byte[] pk, byte[] sig) {
      if (pk.Length != 57) {
        throw new CryptographicException(BadPublicKeyLength);
      }
      if (sig.Length != Ed448SignatureSize) {
        throw new CryptographicException(BadSignatureLength);
      }
      if (ctx.Length > 255) {
        throw new CryptographicException(BadContextLength);
      }
      Ed448Field sumPoint = new Ed448Field();
      Ed448Field rPoint = new Ed448Field();
      Ed448Field sPoint = new Ed448Field();
      Ed448Accumulator accumulator = new Ed448Accumulator();
      EdwardsCoordinates publicPoint = new EdwardsCoordinates();
      EdwardsCoordinates noncePoint = new EdwardsCoordinates();
      if (((sig[113] != 0) || !EdwardsMath._tfd(ref publicPoint, pk)) || !EdwardsMath._tfd(ref noncePoint, sig)) {
        return false;
      }
      byte[] array = new byte[57];
      UInt32[] s = new UInt32[14];

      Array.Copy(sig, 57, array, 0, 57);
      if (EdwardsMath._uZb(ref s, array) == 0) {
        return false;
      }
      Shake256 hash = new Shake256();
      hash._Sph(Ed448SignatureSize * 8);
      hash.TransformBlock(Ed448Dom0, 0, Ed448Dom0.Length, null, 0);
      byte[] array2 = StringUtil._lfE(ctx.Length);
      hash.TransformBlock(array2, 0, array2.Length, array2, 0);
      hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
      hash.TransformBlock(sig, 0, 57, sig, 0);
      hash.TransformBlock(pk, 0, 57, pk, 0);
      hash.TransformFinalBlock(msg, msgOffset, msgLen);
      byte[] array3 = hash.Hash;
      UInt32[] challenge = new UInt32[14];
      EdwardsMath._dCD(ref challenge, array3, array3.Length);

      UInt32[] nonce = new UInt32[14];
      EdwardsMath._uZb(ref nonce, sig);
      // S is expanded over 448 bits into sPoint; the public point scaled by the challenge plus the
      // nonce point goes into sumPoint.
      EdwardsMath._WSi(ref sPoint, s, 448);
      EdwardsMath._P5E(ref sumPoint, publicPoint);
      EdwardsMath._B0h(ref sumPoint, challenge);
      EdwardsMath._P5E(ref rPoint, noncePoint);
      EdwardsMath._8Cc(ref accumulator, rPoint);
      EdwardsMath._LEH(ref sumPoint, accumulator);
      EdwardsMath._swH(sPoint);
      EdwardsMath._swH(sumPoint);

      return EdwardsMath._4KE(sumPoint, sPoint);
    }

    /// <summary>
    /// Ed448phVerify matches Ed448phSign: same decoding checks as Ed448Verify, a 64-byte pre-hash,
    /// and the Ed448Dom1 prefix in the challenge.
    /// </summary>
    private static bool Ed448phVerify(byte[] msg, int msgOffset, int msgLen, bool prehashed, byte[] ctx, byte[] pk, byte[] sig) {
      if (pk.Length != 57) {
        throw new CryptographicException(BadPublicKeyLength);
      }
      if (sig.Length != Ed448SignatureSize) {
        throw new CryptographicException(BadSignatureLength);
      }
      if (ctx.Length > 255) {
        throw new CryptographicException(BadContextLength);
      }
      Ed448Field sumPoint = new Ed448Field();
      Ed448Field rPoint = new Ed448Field();
      Ed448Field sPoint = new Ed448Field();
      Ed448Accumulator accumulator = new Ed448Accumulator();
      EdwardsCoordinates publicPoint = new EdwardsCoordinates();
      EdwardsCoordinates noncePoint = new EdwardsCoordinates();
      if (((sig[113] != 0) || !EdwardsMath._tfd(ref publicPoint, pk)) || !EdwardsMath._tfd(ref noncePoint, sig)) {
        return false;
      }
      byte[] array = new byte[57];
      UInt32[] s = new UInt32[14];
      Array.Copy(sig, 57, array, 0, 57);
      if (EdwardsMath._uZb(ref s, array) == 0) {
        return false;
      }
      byte[] array2;
      Shake256 hash = new Shake256();
      if (prehashed) {
        if (msgLen != 64) {
          throw new CryptographicException(BadHashLength);
        }
        array2 = new byte[msgLen];
        Array.Copy(msg, msgOffset, array2, 0, msgLen);
      } else {
        hash._Sph(512);
        array2 = hash.ComputeHash(msg, msgOffset, msgLen);
      }
      hash.Initialize();
      hash._Sph(Ed448SignatureSize * 8);
      hash.TransformBlock(Ed448Dom1, 0, Ed448Dom1.Length, null, 0);
      byte[] array3 = StringUtil._lfE(ctx.Length);
      hash.TransformBlock(array3, 0, array3.Length, array3, 0);
      hash.TransformBlock(ctx, 0, ctx.Length, ctx, 0);
      hash.TransformBlock(sig, 0, 57, sig, 0);
      hash.TransformBlock(pk, 0, 57, pk, 0);
      hash.TransformFinalBlock(array2, 0, array2.Length);
      byte[] array4 = hash.Hash;
      UInt32[] challenge = new UInt32[14];
      UInt32[] nonce = new UInt32[14];
      EdwardsMath._dCD(ref challenge, array4, array4.Length);
      EdwardsMath._uZb(ref nonce, sig);
      EdwardsMath._WSi(ref sPoint, s, 448);
      EdwardsMath._P5E(ref sumPoint, publicPoint);
      EdwardsMath._B0h(ref sumPoint, challenge);
      EdwardsMath._P5E(ref rPoint, noncePoint);
      EdwardsMath._8Cc(ref accumulator, rPoint);
      EdwardsMath._LEH(ref sumPoint, accumulator);
      EdwardsMath._swH(sPoint);
      EdwardsMath._swH(sumPoint);
      return EdwardsMath._4KE(sumPoint, sPoint);
    }

    /// <summary>
    /// Builds a 144-byte secret from a 32-byte sk. The raw sk goes at offset 112, a SHA-512 of
    /// DerivePkLabel‖sk is reduced to a scalar written first, and the encoding of the scalar's
    /// point fills bytes 56 to 111.
    /// </summary>
    private static void DerivePublicKey448(byte[] sk, byte[] pk) {
      if ((sk.Length != 32) || (pk.Length != SecretKeySize)) {
        throw new CryptographicException(BadKeyLength);
      }
      Ed448Field field = new Ed448Field();
      Ed448Scalar point = new Ed448Scalar();
      Array.Copy(sk, 0, pk, CompactSignatureSize, 32);

      HashEngine hash = new HashEngine();
      hash.SendText("SHA512");
      hash.SendBytes(DerivePkLabel, 0, DerivePkLabel.Length, false);
      hash.SendBytes(sk, 0, sk.Length, true);
      byte[] array = hash.ReadBytes();
      UInt32[] scalar = new UInt32[14];
      EdwardsMath._dCD(ref scalar, array, array.Length);
      EdwardsMath._gmj(ref pk, scalar, 56);
      EdwardsMath._WSi(ref field, scalar, 448);
      EdwardsMath._bBA(ref point, field);
      byte[] dst = new byte[56];
      EdwardsMath._QqA(dst, point);
      Array.Copy(dst, 0, pk, 56, dst.Length);
    }

    /// <summary>
    /// Copies bytes 56 to 111 of a 144-byte secret, the public encoding that DerivePublicKey448
    /// stored there.
    /// </summary>
    private static void ExtractPublicKey448(byte[] sk, byte[] pk) {
      if (sk.Length != SecretKeySize) {
        throw new CryptographicException(BadSecretKeyLength);
      }
      if (pk.Length != 56) {
        throw new CryptographicException(BadPublicKeyLength);
      }
      Array.Copy(sk, 56, pk, 0, 56);
    }

    /// <summary>
    /// Produces a 112-byte signature of nonce encoding followed by S. The nonce comes from SHA-512
    /// over SignNonceLabel, the raw sk, the message and the raw sk again; the challenge hashes the
    /// stored public encoding, the nonce encoding and the message.
    /// </summary>
    private static void Sign448(byte[] msg, int msgOffset, int msgLen, byte[] sk, byte[] sig) {
      if (sk.Length != SecretKeySize) {
        throw new CryptographicException(BadSecretKeyLength);
      }
      if (sig.Length < CompactSignatureSize) {
        throw new CryptographicException(BadSignatureLength);
      }
      Ed448Field field = new Ed448Field();
      Ed448Scalar point = new Ed448Scalar();
      HashEngine hash = new HashEngine();
      hash.SendText("SHA512");
      UInt32[] secret = new UInt32[14];
      UInt32[] nonce = new UInt32[14];
      UInt32[] challenge = new UInt32[14];
      // A secret whose stored scalar _uZb rejects with 0 throws instead of signing.
      if (EdwardsMath._uZb(ref secret, sk) == 0){
        throw new CryptographicException("Invalid secret key");
      }
      hash.SendBytes(SignNonceLabel, 0, SignNonceLabel.Length, false);
      hash.SendBytes(sk, CompactSignatureSize, 32, false);
      hash.SendBytes(msg, msgOffset, msgLen, false);
      hash.SendBytes(sk, CompactSignatureSize, 32, true);
      byte[] array = hash.ReadBytes();
      EdwardsMath._dCD(ref nonce, array, array.Length);
      EdwardsMath._WSi(ref field, nonce, 448);
      EdwardsMath._swH(field);
      EdwardsMath._bBA(ref point, field);
      byte[] array2 = new byte[56];
      EdwardsMath._QqA(array2, point);

      hash.Flush();
      hash.SendBytes(sk, 56, 56, false);
      hash.SendBytes(array2, 0, array2.Length, false);
      hash.SendBytes(msg, msgOffset, msgLen, true);
      array = hash.ReadBytes();
      EdwardsMath._dCD(ref challenge, array, array.Length);
      EdwardsMath._H1G(ref challenge, 14);
      EdwardsMath._fde(ref nonce, 14, challenge, 14, secret, 14, -1);
      // The carry from _bXF is folded back by _5Kb before S is serialized into sig[56..112).
      UInt32 carry = (UInt32)EdwardsMath._bXF(ref nonce, nonce, 14, nonce, 0, 14, -1);
      EdwardsMath._5Kb(ref nonce, 14, carry);

      Array.Copy(array2, 0, sig, 0, 56);
      EdwardsMath._gmj(ref array2, nonce, 56);
      Array.Copy(array2, 0, sig, 56, 56);

    }

    /// <summary>
    /// Decodes the 56-byte key and the nonce half with _bjd and rejects an S that _uZb reports as
    /// zero. The challenge is SHA-512 of pk‖R‖message, and _Rdj then combines the public point,
    /// challenge and S over 446 bits.
    /// </summary>
    private static bool Verify448(byte[] msg, int msgOffset, int msgLen, byte[] pk, byte[] sig) {
      if (pk.Length != 56) {
        throw new CryptographicException(BadPublicKeyLength);
      }
      if (sig.Length < CompactSignatureSize) {
        throw new CryptographicException(BadSignatureLength);
      }
      Ed448Scalar publicPoint = new Ed448Scalar();
      Ed448Scalar noncePoint = new Ed448Scalar();
      Ed448Field field = new Ed448Field();
      HashEngine hash = new HashEngine();
      hash.SendText("SHA512");
      if (!EdwardsMath._bjd(ref publicPoint, pk)) {
        return false;
      }
      UInt32[] s = new UInt32[14];
      UInt32[] challenge = new UInt32[14];
      byte[] array = new byte[56];
      Array.Copy(sig, 56, array, 0, 56);
      if (EdwardsMath._uZb(ref s, array) == 0) {
        return false;
      }
      hash.SendBytes(pk, 0, pk.Length, false);
      hash.SendBytes(sig, 0, 56, false);
      hash.SendBytes(msg, msgOffset, msgLen, true);
      byte[] array2 = hash.ReadBytes();
      EdwardsMath._dCD(ref challenge, array2, array2.Length);
      if (!EdwardsMath._bjd(ref noncePoint, sig)) {
        return false;
      }
      if (EdwardsMath._s3C(ref field, publicPoint) == 0) {
        return false;
      }
      EdwardsMath._Rdj(field, challenge, 446, s, 446);
      EdwardsMath._bBA(ref publicPoint, field);

      // Accepts only when _9vE reports the recomputed point equal to the decoded nonce point.
      return EdwardsMath._9vE(noncePoint, publicPoint) != 0;
    }

    /// <summary>
    /// Shared empty input, used for absent contexts, shared info and zero-length results.
    /// </summary>
    private static byte[] EmptyBytes = new byte[0];
    /// <summary>
    /// Domain prefix for the Ed25519 ctx variants; it differs from Ed25519Dom1 only in its final
    /// byte.
    /// </summary>
    private static byte[] Ed25519Dom0 = new byte[] {
            83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32,
            69, 100, 50, 53, 53, 49, 57, 32, 99, 111, 108,
            108, 105, 115, 105, 111, 110, 115, 0 };
        /// <summary>
        /// Domain prefix for the Ed25519 prehash variants.
        /// </summary>
        private static byte[] Ed25519Dom1 = new byte[] {
            83, 105, 103, 69, 100, 50, 53, 53, 49, 57, 32, 110, 111, 32,
            69, 100, 50, 53, 53, 49, 57, 32, 99, 111, 108,
            108, 105, 115, 105, 111, 110, 115, 1 };
        /// <summary>
        /// Ed448Dom0 prefixes the Ed448 plain-mode hashes and Ed448Dom1 the prehash-mode ones; they
        /// too differ only in the last byte.
        /// </summary>
        private static byte[] Ed448Dom0 = new byte[] { 83, 105, 103, 69, 100, 52, 52, 56, 0 };
        private static byte[] Ed448Dom1 = new byte[] { 83, 105, 103, 69, 100, 52, 52, 56, 1 };
        /// <summary>
        /// Hash prefix used by DerivePublicKey448 when turning sk into a scalar.
        /// </summary>
        private static byte[] DerivePkLabel = new byte[] { 100, 101, 114, 105, 118, 101, 112, 107 };
        /// <summary>
        /// Hash prefix used by Sign448 for the nonce hash.
        /// </summary>
        private static byte[] SignNonceLabel = new byte[] { 115, 105, 103, 110, 111, 110, 99, 101 };
  }
}
