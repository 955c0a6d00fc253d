/*
 * Implements RSA encryption, decryption, signing and verification on the
 * System.Security.Cryptography.RSA base class, keeping its key in its own BigIntValue fields. Each
 * public operation builds or checks a padded block of (_modulus._OGB() + 7) / 8 bytes and passes
 * it through one of two raw transforms: PublicTransform for encryption and verification,
 * PrivateTransform for decryption and signing. Encryption uses either a block with type byte 2 and
 * random padding, or OAEP-style masking through Mgf1Generator. Signing uses either a block filled
 * with byte.MaxValue plus a prefix table, or PSS. Key fields are set by ImportParameters or
 * generated by ExportParameters or ExportKeyMaterial when no modulus exists, and ClearKeys resets
 * them; encrypt, decrypt, sign and verify throw instead of generating.
 */
namespace CertificateTools
{
	using System;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;

	/// <summary>
	/// Holds the key in eight BigIntValue fields that stay null until a key is imported or
	/// generated. Public operations need _modulus and _exponent. Private operations accept either
	/// _d with _modulus, or the set _p, _q, _dp, _dq and _inverseQ.
	/// </summary>
	internal class RsaPkcs1Provider : RSA
	{
	    /// <summary>
	    /// Pkcs1Decode throws this one message both for a wrong first byte and for a missing or
	    /// early zero separator, so the two failures cannot be told apart.
	    /// </summary>
	    private const string InvalidCipherTextMessage =
	      "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";

	    /// <summary>
	    /// _modulus also serves as the key-present test: every encrypt, decrypt, sign and verify
	    /// path checks it for null first, and ExportParameters generates a key when it is null.
	    /// </summary>
	    private BigIntValue _modulus;
	    private BigIntValue _exponent;
	    private BigIntValue _d;
	    /// <summary>
	    /// _p, _q, _dp, _dq and _inverseQ are optional. PrivateTransform takes its split path only
	    /// when all five are non-null, and ImportParameters derives _dp, _dq and _inverseQ when
	    /// they are omitted but _d, _p and _q allow it.
	    /// </summary>
	    private BigIntValue _p;
	    private BigIntValue _q;
	    private BigIntValue _inverseQ;
	    private BigIntValue _dp;
	    private BigIntValue _dq;

	    private static byte[] GetPrefixForHash(HashAlgorithm hash)
	    {
	        if (hash is Md5Hash)
	            return Md5Prefix;
	        if (hash is Md2Hash)
	            return Md2Prefix;
	        if (hash is DefaultHashAlgorithm)
	            return Sha1Prefix;
	        if (hash is Sha224Hash)
	            return Sha224Prefix;
	        if (hash is Sha256Hash)
	            return Sha256Prefix;
	        if (hash is Sha384Hash)
	            return Sha384Prefix;
	        if (hash is Sha512Hash)
	            return Sha512Prefix;
	        if (hash is Md5Sha1Hash)
	            return Md5Sha1Prefix;
	        if (hash is Ripemd160Hash)
	            return Ripemd160Prefix;

	        throw new CryptographicException("Unsupported hash.");
	    }

	    /// <summary>
	    /// Upper-cases the name with the invariant culture, so "sha256" and "SHA256" match. Null
	    /// selects Sha1Prefix, both "RIPEMD160" and "RIPEMD-160" are accepted, and any other name
	    /// throws. The shared static array is returned, which matters because Pkcs1Sign and
	    /// Pkcs1Verify test for Md5Sha1Prefix by reference.
	    /// </summary>
	    private static byte[] GetPrefixForAlgorithm(string algorithm)
	    {
	        if (algorithm != null)
	            algorithm = algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

	        if (algorithm == null || algorithm.Equals("SHA1"))
	            return Sha1Prefix;
	        else if (algorithm.Equals("MD5"))
	            return Md5Prefix;
	        else if (algorithm.Equals("MD2"))
	            return Md2Prefix;

	        else if (algorithm.Equals("SHA256"))
	            return Sha256Prefix;
	        else if (algorithm.Equals("SHA384"))
	            return Sha384Prefix;

	        else if (algorithm.Equals("SHA512"))
	            return Sha512Prefix;

	        else if (algorithm.Equals("SHA224"))
	            return Sha224Prefix;

	        else if (algorithm.Equals("RIPEMD160") || algorithm.Equals("RIPEMD-160"))
	            return Ripemd160Prefix;

	        else if (algorithm.Equals("MD5SHA1"))
	            return Md5Sha1Prefix;

	        throw new CryptographicException("Unsupported hash.");
	    }

	    /// <summary>
	    /// Builds a copy of a prefix table that is two bytes shorter, for Pkcs1Verify. The bytes at
	    /// indexes 1 and 3 are each lowered by 2, the bytes at Length - 4 and Length - 3 are
	    /// dropped, and all other bytes are copied in order. The 19-byte Sha256Prefix yields 17
	    /// bytes whose last byte, the expected hash length, is unchanged.
	    /// </summary>
	    private static byte[] StripNullParameters(byte[] prefix)
	    {
	        ByteBuffer2 buffer = new ByteBuffer2();

	        for (int index = 0; index < prefix.Length; index++)
	        {
	            if (index == 1 || index == 3) {
	                buffer._dmE((byte)(prefix[index] - 2));
	                continue;
	            }
	            if (index == prefix.Length - 4 || index == prefix.Length - 3) {
	                continue;
	            }

	            buffer._dmE(prefix[index]);
	        }

	        return buffer._abG();
	    }

	    /// <summary>
	    /// Legal key sizes run from 384 to 4096 in steps of 8. The default 1024 is the size
	    /// GenerateKey and GenerateKeyFromRange aim for when no key has been imported.
	    /// </summary>
	    public RsaPkcs1Provider()
	    {
	        LegalKeySizesValue = new KeySizes[]
	            {new KeySizes(384, 4096, 8)};
	        KeySizeValue = 1024;
	    }

	    /// <summary>
	    /// Builds BigIntValue(1, data), passes it to _08F with _exponent and _modulus, converts it
	    /// back with BigNumberConverter._jJc, and left-pads with zeros to KeySizeValue / 8 bytes. A
	    /// key imported with D but no Exponent fails here.
	    /// </summary>
	    private byte[] PublicTransform(byte[] data)
	    {
	        if (_modulus == null || _exponent == null)
	            throw new CryptographicException("RSA parameters not set (public key data missing).");

	        BigIntValue value = new BigIntValue(1, data);
	        byte[] result = BigNumberConverter._jJc(value._08F(_exponent, _modulus));
	        // With KeySizeValue 1024, a 127-byte result gets one leading zero, so Pkcs1Verify,
	        // PssVerify and the encoders always receive 128 bytes. ImportParameters keeps
	        // KeySizeValue equal to _modulus._OGB().
	        if (result.Length < KeySizeValue / 8)
	        {
	            byte[] padded = new byte[KeySizeValue / 8];
	            ThreadWaiter._bob(result, 0, padded, padded.Length - result.Length, result.Length);
	            result = padded;
	        }
	        return result;
	    }

	    /// <summary>
	    /// The first check lets a key through when it has _p, _q and _inverseQ but no _d. If _dp or
	    /// _dq is also missing, that key then fails in the else branch below because _d is null.
	    /// </summary>
	    private byte[] PrivateTransform(byte[] data)
	    {
	        if (_d == null || _modulus == null)
	        {
	            if (_p == null || _q == null || _inverseQ == null)
	                throw new CryptographicException("RSA parameters not set (private key data missing).");
	        }
	        BigIntValue value = new BigIntValue(1, data);
	        byte[] result = null;
	        // The split path needs all five of _dp, _dq, _p, _q and _inverseQ. Otherwise _d and
	        // _modulus are required, so a key imported with only some of the five falls back to
	        // _d.
	        if (_dp != null && _dq != null && _p != null && _q != null && _inverseQ != null)
	        {
	            BigIntValue m1 = value._08F(_dp, _p);
	            BigIntValue m2 = value._08F(_dq, _q);
	            BigIntValue h = m1._00f(m2)._b5c(_inverseQ)._NlJ(_p);
	            BigIntValue qh = _q._b5c(h);
	            result = m2._QqI(qh)._gBg();
	        }
	        else
	        {
	            if (_d == null || _modulus == null)
	                throw new CryptographicException("RSA parameters not set (private key data missing).");
	            result = value._08F(_d, _modulus)._gBg();
	        }
	        // Exactly one leading zero byte is removed, so the result can be shorter than the key.
	        // For this reason Pkcs1Decode expects its first byte to be 2, and the signers restore
	        // the full length with PadLeft.
	        if (result[0] == 0)
	        {
	            byte[] trimmed = new byte[result.Length - 1];
	            Array.Copy(result, 1, trimmed, 0, trimmed.Length);
	            result = trimmed;
	        }
	        return result;
	    }

	    /// <summary>
	    /// Reverses OaepEncode. The ciphertext goes through PrivateTransform and is left-padded to
	    /// keyLength. The masked seed after byte 0 and the masked data block after it are unmasked
	    /// with Mgf1Generator, and the bytes after the 1 that follows the label hash and the zero
	    /// padding are returned. hashLength is 20 unless hashAlgorithm names another hash through
	    /// HashFunction.
	    /// </summary>
	    internal byte[] OaepDecode(byte[] data, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
	    {
	        if (data == null)
	            throw new ArgumentNullException("rgb");
	        if (_modulus == null)
	            throw new CryptographicException("RSA parameters not set.");
	        int hashLength = 20;
	        HashFunction hash = null;
	        if (hashAlgorithm != null)
	        {
	            hash = new HashFunction();
	            hash.WriteText(hashAlgorithm);
	            hashLength = hash.GetHashSize();
	        }
	        // keyLength is the modulus size rounded up to whole bytes: 1024 gives 128 and 1025
	        // gives 129. Room is needed for the seed, the label hash and two more bytes, so a
	        // 20-byte hash requires at least 42.
	        int keyLength = (_modulus._OGB() + 7) / 8;
	        if (keyLength < 2 * hashLength + 2)
	            throw new CryptographicException("RSA key too short.");

	        // A result longer than keyLength cannot be right-aligned into encoded, so it is
	        // refused.
	        byte[] decrypted = PrivateTransform(data);
	        if (decrypted.Length > keyLength)
	            throw new CryptographicException("Invalid cipher text length.");
	        byte[] encoded = new byte[keyLength];
	        Array.Copy(decrypted, 0, encoded, keyLength - decrypted.Length, decrypted.Length);
	        Mgf1Generator mgf = new Mgf1Generator();
	        // mgfHashAlgorithm goes to mgf._N8G only when StringUtil._jEb returns false for it;
	        // otherwise the generator keeps its own setting. Any exception from _N8G is rethrown
	        // as a CryptographicException with the same message.
	        if (!StringUtil._jEb(mgfHashAlgorithm))
	        {
	            try
	            {
	                mgf._N8G(mgfHashAlgorithm);
	            }
	            catch (Exception ex)
	            {
	                throw new CryptographicException(ex.Message);
	            }
	        }
	        // Layout of encoded: byte 0, then hashLength masked seed bytes, then keyLength -
	        // hashLength - 1 masked data bytes. For keyLength 128 and hashLength 20 that is 1 + 20
	        // + 107.
	        byte[] maskedDb = new byte[keyLength - hashLength - 1];
	        Array.Copy(encoded, hashLength + 1, maskedDb, 0, keyLength - hashLength - 1);
	        // The seed mask comes from the still-masked block, and the seed must be unmasked
	        // before the block mask can be derived from it. The order of these two steps cannot
	        // change.
	        byte[] seedMask = mgf._a5H(maskedDb, hashLength);
	        byte[] seed = new byte[hashLength];

	        for (int index = 0; index < hashLength; ++index)
	            seed[index] = (byte)(encoded[index + 1] ^ seedMask[index]);
	        byte[] dbMask = mgf._a5H(seed, maskedDb.Length);
	        for (int index = 0; index < maskedDb.Length; ++index)
	            maskedDb[index] ^= dbMask[index];
	        // check collects failures with OR instead of returning early: a nonzero first byte, or
	        // any difference between the label hash and the first hashLength bytes of the unmasked
	        // block, leaves it nonzero.
	        int check = encoded[0];
	        byte[] labelHash;
	        // With no label, the label hash is taken from the static Empty tables, chosen by
	        // hashLength. A length other than 20, 28, 32, 48 or 64 falls back to EmptySha1Hash.
	        if (label == null || label.Length == 0)
	        {
	            if (hashLength == 20)
	                labelHash = EmptySha1Hash;
	            else if (hashLength == 28)
	                labelHash = EmptySha224Hash;
	            else if (hashLength == 32)
	                labelHash = EmptySha256Hash;
	            else if (hashLength == 48)
	                labelHash = EmptySha384Hash;
	            else if (hashLength == 64)
	                labelHash = EmptySha512Hash;
	            else
	                labelHash = EmptySha1Hash;
	        }
	        else if (hash != null)
	            labelHash = hash.Compute(label);
	        else
	            labelHash = EmptySha1Hash;
	        for (int index = 0; index < hashLength; ++index)
	            check |= maskedDb[index] ^ labelHash[index];
	        int position;
	        // Skips the zero padding after the label hash. The bound keyLength - hashLength - 2
	        // keeps position inside maskedDb even when every byte is zero, and the byte found must
	        // be exactly 1.
	        for (position = hashLength; position < keyLength - hashLength - 2; ++position)
	            if (maskedDb[position] != 0) break;

	        // ^ binds tighter than |, so this computes check | (maskedDb[position] ^ 1). It is
	        // zero only when every earlier test passed and the separator is 1, and both label and
	        // format failures give the same message.
	        int result = check | maskedDb[position] ^ 1;
	        if (result != 0)
	            throw new CryptographicException("Invalid cipher text length.");

	        // The message starts just after the separator. With keyLength 128, hashLength 20 and
	        // the 1 at position 96, the 107-byte block yields 10 message bytes.
	        position += 1;
	        byte[] message = new byte[maskedDb.Length - position];
	        Array.Copy(maskedDb, position, message, 0, maskedDb.Length - position);
	        return message;
	    }

	    /// <summary>
	    /// Decodes an encryption block with type byte 2. PrivateTransform has already dropped the
	    /// leading zero, so decrypted[0] must be 2, followed by nonzero padding, a zero separator
	    /// and the message.
	    /// </summary>
	    internal byte[] Pkcs1Decode(byte[] data)
	    {
	        if (data == null)
	            throw new ArgumentNullException("rgb");
	        if (_modulus == null)
	            throw new CryptographicException("RSA parameters not set.");
	        int keyLength = (_modulus._OGB() + 7) / 8;
	        // Eleven bytes is the smallest block that holds the type bytes, eight padding bytes
	        // and the separator.
	        if (keyLength < 11)
	            throw new CryptographicException("RSA key too short to decrypt message.");
	        byte[] decrypted = PrivateTransform(data);
	        if (decrypted.Length > keyLength)
	            throw new CryptographicException("Invalid cipher text length.");

	        // Each test is folded into integers instead of branching, and the exception is raised
	        // only after the whole scan.
	        int invalid = (decrypted[0] & byte.MaxValue) ^ 2;

	        int index = 0;
	        // isZero is 1 exactly when the byte is 0, since only 0 - 1 is negative for a byte.
	        // notFound is 1 while index is still 0. So index takes the position of the first zero
	        // and ignores later zeros: [2, nine nonzero bytes, 0, ...] gives index 10.
	        for (int scan = 1; scan < decrypted.Length; ++scan)
	        {
	            int isZero = (((decrypted[scan] & byte.MaxValue) - 1) >> 31) & 1;
	            int notFound = ((index - 1) >> 31) & 1;
	            index |= scan & -(isZero & notFound);
	        }
	        // Fails when the first byte is not 2, or when the separator lies before position 9,
	        // meaning fewer than eight padding bytes. A block with no zero at all leaves index at
	        // 0 and fails too.
	        if ((invalid | (index < 9 ? 1 : 0)) != 0)
	            throw new CryptographicException(InvalidCipherTextMessage);

	        // Everything after the separator is returned: 127 decrypted bytes with the zero at 10
	        // give 116 bytes.
	        byte[] message = new byte[decrypted.Length - index - 1];
	        Array.Copy(decrypted, index + 1, message, 0, message.Length);
	        return message;
	    }

	    public byte[] Decrypt(byte[] data, bool useOaep)
	    {
	        return DecryptCore(data, useOaep, null, null, null);
	    }

	    /// <summary>
	    /// label, hashAlgorithm and mgfHashAlgorithm matter only on the OAEP path; Pkcs1Decode
	    /// ignores them. Decrypt passes nulls, which gives OaepDecode a 20-byte hash length.
	    /// </summary>
	    public byte[] DecryptCore(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
	    {
	        if (useOaep)
	            return OaepDecode(data, label, hashAlgorithm, mgfHashAlgorithm);
	        return Pkcs1Decode(data);
	    }

	    /// <summary>
	    /// DecryptValue always uses the type-2 decoding, never OAEP.
	    /// </summary>
	    public override byte[] DecryptValue(byte[] rgb)
	    {
	        return Pkcs1Decode(rgb);
	    }

	    /// <summary>
	    /// Builds the data block as label hash, paddingLength bytes, a single 1 and the message. It
	    /// masks the block with MGF output from a seed from CryptoRandom._zHj, masks the seed with
	    /// output from the masked block, and places both after a zero byte before PublicTransform.
	    /// </summary>
	    internal byte[] OaepEncode(byte[] data, byte[] padding, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
	    {
	        if (data == null)
	            throw new ArgumentNullException("rgb");
	        if (_modulus == null)
	            throw new CryptographicException("RSA parameters not set.");

	        int hashLength = 20;
	        HashFunction hash = null;
	        if (hashAlgorithm != null) {
	            hash = new HashFunction();
	            hash.WriteText(hashAlgorithm);
	            hashLength = hash.GetHashSize();
	        }

	        int keyLength = (_modulus._OGB() + 7) / 8;
	        // The message may take at most keyLength - 2 * hashLength - 2 bytes: 86 for a 128-byte
	        // key with a 20-byte hash.
	        if (data.Length > keyLength - 2 * hashLength - 2)
	            throw new CryptographicException("Message too long.");

	        // db holds keyLength - hashLength - 1 bytes, which equals hashLength + paddingLength +
	        // 1 + data.Length, so the copies below fill it exactly. With keyLength 128, hashLength
	        // 20 and 10 message bytes: 20 + 76 + 1 + 10 = 107.
	        byte[] db = new byte[keyLength - hashLength - 1];
	        byte[] labelHash;
	        if (label == null || label.Length == 0)
	        {
	            if (hashLength == 20)
	                labelHash = EmptySha1Hash;
	            else if (hashLength == 28)
	                labelHash = EmptySha224Hash;
	            else if (hashLength == 32)
	                labelHash = EmptySha256Hash;
	            else if (hashLength == 48)
	                labelHash = EmptySha384Hash;
	            else if (hashLength == 64)
	                labelHash = EmptySha512Hash;
	            else
	                labelHash = EmptySha1Hash;
	        }
	        else if (hash != null)
	            labelHash = hash.Compute(label);
	        else
	            labelHash = EmptySha1Hash;
	        int destinationIndex = 0;

	        Array.Copy(labelHash, 0, db, destinationIndex, labelHash.Length);

	        destinationIndex += hashLength;
	        int paddingLength = keyLength - data.Length - 2 * hashLength - 2;
	        // The padding bytes stay zero unless a padding array is supplied. Then at most
	        // paddingLength of its bytes are copied and any shortfall stays zero. EncryptCore
	        // always passes null here.
	        if (paddingLength > 0 && padding != null)
	        {
	            if (padding.Length <= paddingLength)
	                Array.Copy(padding, 0, db, destinationIndex, padding.Length);
	            else
	                Array.Copy(padding, 0, db, destinationIndex, paddingLength);
	        }
	        destinationIndex += paddingLength;
	        db[destinationIndex++] = 1;
	        Array.Copy(data, 0, db, destinationIndex, data.Length);
	        Mgf1Generator mgf = new Mgf1Generator();
	        if (!StringUtil._jEb(mgfHashAlgorithm))
	        {
	            try
	            {
	                mgf._N8G(mgfHashAlgorithm);
	            }
	            catch (Exception ex)
	            {
	                throw new CryptographicException(ex.Message);
	            }
	        }

	        byte[] seed = CryptoRandom._zHj(hashLength);
	        byte[] dbMask = mgf._a5H(seed, db.Length);
	        // The block mask comes from the seed, then the seed mask from the already-masked
	        // block. OaepDecode undoes the two steps in reverse order.
	        for (int index = 0; index < db.Length; ++index)
	            db[index] ^= dbMask[index];

	        byte[] seedMask = mgf._a5H(db, hashLength);
	        for (int index = 0; index < hashLength; ++index)
	            seed[index] ^= seedMask[index];

	        // buffer[0] stays zero, the masked seed goes at 1 and the masked block at hashLength +
	        // 1, filling all keyLength bytes.
	        byte[] buffer = new byte[keyLength];
	        Array.Copy(seed, 0, buffer, 1, hashLength);
	        Array.Copy(db, 0, buffer, hashLength + 1, db.Length);
	        return PublicTransform(buffer);
	    }

	    /// <summary>
	    /// Lays out 0, 2, nonzero bytes, 0, message over keyLength bytes. With keyLength 128 and a
	    /// 20-byte message, CryptoRandom._IGB covers bytes 2 to 106, byte 107 stays 0 as the
	    /// separator, and the message occupies 108 to 127.
	    /// </summary>
	    internal byte[] Pkcs1Encode(byte[] data)
	    {
	        if (data == null)
	            throw new ArgumentNullException("rgb");
	        if (_modulus == null)
	            throw new CryptographicException("RSA parameters not set.");

	        int keyLength = (_modulus._OGB() + 7) / 8;
	        // Eleven bytes are reserved for the two leading bytes, eight padding bytes and the
	        // separator, so a 128-byte key carries at most 117 message bytes.
	        if (data.Length > keyLength - 11)
	            throw new CryptographicException("Message too long.");

	        byte[] block = new byte[keyLength];
	        block[1] = 2;
	        CryptoRandom._IGB(block, 2, keyLength - data.Length - 3);
	        // Any zero in the padding range becomes 1, so the first zero after byte 1 is always
	        // the separator that Pkcs1Decode searches for.
	        for (int index = 2; index < keyLength - data.Length - 1; ++index)
	            if (block[index] == 0)
	                block[index] = 1;
	        Array.Copy(data, 0, block, keyLength - data.Length, data.Length);
	        return PublicTransform(block);
	    }

	    public byte[] Encrypt(byte[] data, bool useOaep)
	    {
	        return EncryptCore(data, useOaep, null, null, null);
	    }

	    /// <summary>
	    /// EncryptCore never passes a padding array to OaepEncode, so OAEP padding bytes stay zero.
	    /// label and the hash names apply only on the OAEP path.
	    /// </summary>
	    public byte[] EncryptCore(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
	    {
	        if (useOaep)
	            return OaepEncode(data, null, label, hashAlgorithm, mgfHashAlgorithm);
	        return Pkcs1Encode(data);
	    }

	    public override byte[] EncryptValue(byte[] rgb)
	    {
	        return Pkcs1Encode(rgb);
	    }

	    /// <summary>
	    /// With no key and skipGeneration false, this generates one through GenerateKeyFromRange.
	    /// With skipGeneration true, a missing key is still generated, by GenerateKey inside
	    /// ExportParameters.
	    /// </summary>
	    public RSAParameters ExportKeyMaterial(bool includePrivateParameters, bool skipGeneration)
	    {
	        if (_modulus == null && !skipGeneration)
	            GenerateKeyFromRange();
	        return ExportParameters(includePrivateParameters);
	    }

	    /// <summary>
	    /// Generates a new key with GenerateKey if none is set, so exporting from an empty instance
	    /// creates a key. D, P, Q, DP, DQ and InverseQ are added when includePrivateParameters is
	    /// true.
	    /// </summary>
	    public override RSAParameters ExportParameters(bool includePrivateParameters)
	    {
	        if (_modulus == null)
	            GenerateKey();

	        RSAParameters parameters = new RSAParameters();

	        parameters.Modulus = _modulus._gBg();
	        parameters.Exponent = BigNumberConverter._jJc(_exponent);
	        // With includePrivateParameters false, only Modulus and Exponent are filled in. The
	        // private fields are exported as they stand, including any that ImportParameters left
	        // null.
	        if (includePrivateParameters)
	        {
	            parameters.P = BigNumberConverter._jJc(_p);
	            parameters.Q = BigNumberConverter._jJc(_q);
	            parameters.DP = BigNumberConverter._jJc(_dp);
	            parameters.DQ = BigNumberConverter._jJc(_dq);
	            parameters.InverseQ = BigNumberConverter._jJc(_inverseQ);
	            parameters.D = BigNumberConverter._jJc(_d);
	        }
	        return parameters;
	    }

	    /// <summary>
	    /// Requires a non-null, nonzero Modulus and at least one of Exponent and D, each nonzero
	    /// when present. Empty P, Q, DP, DQ or InverseQ arrays count as absent.
	    /// </summary>
	    public override void ImportParameters(RSAParameters parameters)
	    {
	        BigIntValue modulus = null;
	        BigIntValue exponent = null;
	        BigIntValue d = null;

	        if (parameters.Modulus == null)
	            throw new CryptographicException("Missing RSA parameter: Modulus.");
	        modulus = new BigIntValue(1, parameters.Modulus);
	        if (modulus.Equals(BigIntValue._anJ))
	            throw new CryptographicException("Invalid RSA parameter: Modulus cannot be zero.");
	        if (parameters.Exponent == null && parameters.D == null)
	            throw new CryptographicException("Missing RSA parameters: Public or Private exponent must be present.");
	        if (parameters.Exponent != null)
	        {
	            exponent = new BigIntValue(1, parameters.Exponent);
	            if (exponent.Equals(BigIntValue._anJ))
	                throw new CryptographicException("Invalid RSA parameter: Exponent cannot be zero.");
	        }
	        if (parameters.D != null)
	        {
	            d = new BigIntValue(1, parameters.D);
	            if (d.Equals(BigIntValue._anJ))
	                throw new CryptographicException("Invalid RSA parameter: D cannot be zero.");
	        }

	        // Every check above runs before any field changes, so an import that throws leaves the
	        // previous key in place. KeySizeValue follows the new modulus, and PublicTransform
	        // pads to that size.
	        KeySizeValue = modulus._OGB();
	        _modulus = modulus;
	        _exponent = exponent;
	        _d = d;
	        _p = null;
	        _q = null;
	        _dp = null;
	        _dq = null;
	        _inverseQ = null;

	        // P, Q, DP, DQ and InverseQ are cleared first, then assigned only when supplied or
	        // derivable. A field that is left out stays null.
	        if (parameters.P != null && parameters.P.Length != 0)
	            _p = new BigIntValue(1, parameters.P);
	        if (parameters.Q != null && parameters.Q.Length != 0)
	            _q = new BigIntValue(1, parameters.Q);
	        if (parameters.DP != null && parameters.DP.Length != 0)
	            _dp = new BigIntValue(1, parameters.DP);
	        else if (_d != null && _p != null)
	            _dp = _d._NlJ(_p._00f(BigIntValue._nEb));
	        if (parameters.DQ != null && parameters.DQ.Length != 0)
	            _dq = new BigIntValue(1, parameters.DQ);
	        else if (_d != null && _q != null)
	            _dq = _d._NlJ(_q._00f(BigIntValue._nEb));
	        if (parameters.InverseQ != null && parameters.InverseQ.Length != 0) {
	            _inverseQ = new BigIntValue(1, parameters.InverseQ);
	        } else {
	            if (_p != null && _q != null)
	                _inverseQ = _q._7rD(_p);
	        }
	    }

	    /// <summary>
	    /// Builds 0, 1, a run of byte.MaxValue, 0, prefix, hash over keyLength bytes and runs it
	    /// through PrivateTransform. The hash length must equal the last prefix byte. NoPrefix is
	    /// empty and skips that check, so SignRawData accepts any length that fits.
	    /// </summary>
	    private byte[] Pkcs1Sign(byte[] hash, byte[] prefix)
	    {
	        if (hash == null)
	            throw new ArgumentNullException("rgbHash");
	        if (prefix.Length != 0 && hash.Length != prefix[prefix.Length - 1])
	            throw new CryptographicException("Hash size invalid.");
	        if (_modulus == null)
	            throw new CryptographicException("RSA parameters not set.");
	        int keyLength = (_modulus._OGB() + 7) / 8;
	        // For keyLength 128 with Sha256Prefix (19 bytes) and a 32-byte hash, offset is 77:
	        // bytes 2 to 75 hold byte.MaxValue, byte 76 stays 0, the prefix fills 77 to 95 and the
	        // hash fills 96 to 127.
	        if (keyLength < prefix.Length + hash.Length + 11)
	            throw new CryptographicException("RSA key too short to sign message.");
	        byte[] block = new byte[keyLength];
	        block[1] = 1;
	        // Md5Sha1Prefix is tested by reference and is never written into the block; it only
	        // supplies the expected hash length.
	        if (prefix != Md5Sha1Prefix)
	        {
	            int offset = keyLength - prefix.Length - hash.Length;
	            for (int index = 2; index < offset - 1; ++index)
	                block[index] = byte.MaxValue;
	            Array.Copy(prefix, 0, block, offset, prefix.Length);
	            Array.Copy(hash, 0, block, offset + prefix.Length, hash.Length);
	        }
	        else
	        {
	            // Here the separator sits at offset + 2 and the hash ends the block. For a 36-byte
	            // hash in 128 bytes, offset is 89, the fill runs from 2 to 90, byte 91 is 0 and
	            // the hash takes 92 to 127.
	            int offset = keyLength - hash.Length - 3;
	            for (int index = 2; index < offset + 2; ++index)
	                block[index] = byte.MaxValue;
	            Array.Copy(hash, 0, block, offset + 3, hash.Length);
	        }
	        // PrivateTransform drops a leading zero byte, so PadLeft restores the full keyLength.
	        byte[] signature = PrivateTransform(block);
	        return PadLeft(signature, keyLength);
	    }

	    /// <summary>
	    /// Left-pads with zeros up to length. Longer input is returned unchanged, not truncated.
	    /// </summary>
	    private byte[] PadLeft(byte[] data, int length)
	    {
	        if (data.Length < length)
	        {
	            byte[] padded = new byte[length];
	            Array.Copy(data, 0, padded, length - data.Length, data.Length);
	            data = padded;
	        }
	        return data;
	    }

	    /// <summary>
	    /// The MGF hash name is required here. PssEncode receives one bit less than the modulus
	    /// size, and the signature is padded to the key's byte length.
	    /// </summary>
	    private byte[] PssSign(
	        byte[] hash,
	        string hashAlgorithm,
	        string mgfHashAlgorithm,
	        int saltLength)
	    {
	        if (mgfHashAlgorithm == null || mgfHashAlgorithm.Length == 0)
	            throw new ArgumentNullException("mgf1HashAlg");
	        if (hash == null)
	            throw new ArgumentNullException("rgbHash");
	        if (_modulus == null)
	            throw new CryptographicException("RSA parameters not set.");
	        byte[] encoded = PssEncode(hash, hashAlgorithm, mgfHashAlgorithm, _modulus._OGB() - 1, saltLength);
	        byte[] signature = PrivateTransform(encoded);
	        int size = (_modulus._OGB() + 7) / 8;
	        return PadLeft(signature, size);
	    }

	    /// <summary>
	    /// A negative salt length becomes the digest size. The digest covers eight zero bytes, the
	    /// given hash and the salt, in that order. The result is the masked block, then that
	    /// digest, then the final byte 188, which PssVerifyEncoding checks.
	    /// </summary>
	    private byte[] PssEncode(
	        byte[] hash,
	        string hashAlgorithm,
	        string mgfHashAlgorithm,
	        int encodedBits,
	        int saltLength)
	    {
	        HashFunction digest = new HashFunction();
	        digest.WriteText(hashAlgorithm);
	        // For a 1024-bit modulus encodedBits is 1023, so encodedLength is 128. With a 32-byte
	        // hash and a 32-byte salt, the minimum of 32 + 32 + 2 = 66 bytes fits.
	        int encodedLength = (encodedBits + 7) / 8;
	        if (saltLength < 0)
	            saltLength = digest.GetHashSize();
	        if (encodedLength < hash.Length + saltLength + 2)
	            throw new CryptographicException("RSA key too short to sign message.");

	        byte[] salt = new byte[0];
	        if (saltLength > 0)
	            salt = CryptoRandom._zHj(saltLength);

	        byte[] buffer = new byte[8];
	        digest.Write(buffer, false);
	        digest.Write(hash, false);
	        digest.Write(salt, true);

	        byte[] messageHash = digest.ReadBlock();

	        // The block gets zeros, a 1 at dbLength - saltLength - 1, and the salt at its end.
	        // With encodedLength 128 and a 32-byte hash and salt, dbLength is 95, the 1 sits at 62
	        // and the salt fills 63 to 94.
	        int dbLength = encodedLength - hash.Length - 1;
	        Mgf1Generator mgf = new Mgf1Generator();
	        try
	        {
	            mgf._N8G(mgfHashAlgorithm);
	        }
	        catch (Exception ex)
	        {
	            throw new CryptographicException(ex.Message);
	        }

	        byte[] dbMask = mgf._a5H(messageHash, dbLength);
	        byte[] maskedDb = new byte[dbLength];
	        maskedDb[dbLength - saltLength - 1] = 1;

	        Array.Copy(salt, 0, maskedDb, dbLength - saltLength, saltLength);

	        for (int index = 0; index < dbLength; ++index)
	            maskedDb[index] ^= dbMask[index];

	        // - binds tighter than >>, so the mask is byte.MaxValue >> (8 - usedBits), which
	        // clears the high bits of the first byte. A 1024-bit modulus gives usedBits 7 and mask
	        // 127; usedBits 0 masks nothing.
	        int usedBits = (_modulus._OGB() - 1) & 7;
	        if (usedBits > 0)
	            maskedDb[0] &= (byte)(byte.MaxValue >> 8 - usedBits);

	        // The output length is dbLength + digest size + 1, which equals encodedLength when the
	        // given hash is as long as the digest output.
	        byte[] encoded = new byte[dbLength + messageHash.Length + 1];
	        Array.Copy(maskedDb, 0, encoded, 0, dbLength);
	        Array.Copy(messageHash, 0, encoded, dbLength, messageHash.Length);
	        encoded[encoded.Length - 1] = 188;
	        return encoded;
	    }

	    /// <summary>
	    /// Hashes the whole array with HashFunction.ComputeHash and signs with the type-1 layout;
	    /// the one algorithm name chooses both the hash and the prefix.
	    /// </summary>
	    public byte[] SignData(byte[] data, string hashAlgorithm)
	    {
	        return Pkcs1Sign(HashFunction.ComputeHash(hashAlgorithm, data), GetPrefixForAlgorithm(hashAlgorithm));
	    }

	    /// <summary>
	    /// Always takes the non-PSS path, so the empty MGF name and the zero salt length are not
	    /// used.
	    /// </summary>
	    public byte[] SignDataRange(byte[] data, int offset, int count, string hashAlgorithm)
	    {
	        return SignDataCore(data, offset, count, hashAlgorithm, false, "", 0);
	    }

	    /// <summary>
	    /// Passes a salt length of -1, which PssEncode turns into the digest size.
	    /// </summary>
	    public byte[] SignDataPadding(
	        byte[] data,
	        int offset,
	        int count,
	        string hashAlgorithm,
	        bool usePss,
	        string mgfHashAlgorithm)
	    {
	        return SignDataCore(data, offset, count, hashAlgorithm, usePss, mgfHashAlgorithm, -1);
	    }

	    /// <summary>
	    /// The range is hashed with HashFunction.ComputeHashRange before either padding is applied.
	    /// </summary>
	    public byte[] SignDataCore(
	        byte[] data,
	        int offset,
	        int count,
	        string hashAlgorithm,
	        bool usePss,
	        string mgfHashAlgorithm,
	        int saltLength)
	    {
	        if (usePss)
	            return PssSign(HashFunction.ComputeHashRange(hashAlgorithm, data, offset, count), hashAlgorithm, mgfHashAlgorithm, saltLength);
	        return Pkcs1Sign(HashFunction.ComputeHashRange(hashAlgorithm, data, offset, count), GetPrefixForAlgorithm(hashAlgorithm));
	    }

	    /// <summary>
	    /// The hash is used as given; Pkcs1Sign only checks its length against the last prefix
	    /// byte.
	    /// </summary>
	    public byte[] SignHash(byte[] hash, string hashAlgorithm)
	    {
	        return Pkcs1Sign(hash, GetPrefixForAlgorithm(hashAlgorithm));
	    }

	    public byte[] SignHashPadding(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, int saltLength)
	    {
	        if (usePss)
	            return PssSign(hash, hashAlgorithm, mgfHashAlgorithm, saltLength);
	        return Pkcs1Sign(hash, GetPrefixForAlgorithm(hashAlgorithm));
	    }

	    /// <summary>
	    /// Signs data with no prefix, so the data must fit in keyLength - 11 bytes. PSS is refused
	    /// because it needs a hash algorithm.
	    /// </summary>
	    public byte[] SignRawData(byte[] data, bool usePss, string mgfHashAlgorithm, int saltLength)
	    {
	        if (usePss)
	            throw new ArgumentException("RSA requires a hash.");
	        return Pkcs1Sign(data, NoPrefix);
	    }

	    public byte[] SignRaw(byte[] data)
	    {
	        return SignRawData(data, false, "", -1);
	    }

	    /// <summary>
	    /// The signature must be exactly keyLength bytes. PublicTransform's output is left-padded
	    /// to that length before the encoding is checked.
	    /// </summary>
	    private bool PssVerify(
	        byte[] hash,
	        string hashAlgorithm,
	        string mgfHashAlgorithm,
	        byte[] signature,
	        int saltLength)
	    {
	        if (hash == null)
	            throw new ArgumentNullException("rgbHash");
	        if (signature == null)
	            throw new ArgumentNullException("rgbSignature");
	        if (mgfHashAlgorithm == null || mgfHashAlgorithm.Length == 0)
	            throw new ArgumentNullException("mgf1HashAlg");
	        if (_modulus == null)
	            throw new CryptographicException("RSA parameters not set.");
	        int keyLength = (_modulus._OGB() + 7) / 8;
	        if (signature.Length != keyLength)
	            throw new CryptographicException("Invalid signature.");
	        byte[] decrypted = PublicTransform(signature);
	        byte[] encoded = PadLeft(decrypted, keyLength);
	        return PssVerifyEncoding(hash, encoded, hashAlgorithm, mgfHashAlgorithm, _modulus._OGB() - 1, saltLength);
	    }

	    /// <summary>
	    /// Returns false rather than throwing for any malformed encoding; only a failing MGF hash
	    /// name throws.
	    /// </summary>
	    private bool PssVerifyEncoding(
	        byte[] hash,
	        byte[] encoded,
	        string hashAlgorithm,
	        string mgfHashAlgorithm,
	        int encodedBits,
	        int saltLength)
	    {
	        HashFunction digest = new HashFunction();
	        digest.WriteText(hashAlgorithm);
	        int length = hash.Length;
	        int encodedLength = (encodedBits + 7) / 8;
	        if (saltLength < 0)
	            saltLength = digest.GetHashSize();
	        if (encodedLength < hash.Length + saltLength + 2)
	            return false;
	        // << binds tighter than &, so with usedBits 7 only the top bit of the first byte is
	        // tested, and with usedBits 0 the whole first byte must be zero.
	        if (encoded[encoded.Length - 1] != 188)
	            return false;
	        int usedBits = (_modulus._OGB() - 1) & 7;
	        if ((encoded[0] & byte.MaxValue << usedBits) != 0)
	            return false;
	        // Splits encoded into a masked block of encodedLength - hash.Length - 1 bytes and the
	        // digest after it. The mask is derived from that digest, as in PssEncode.
	        int count = encodedLength - length - 1;
	        byte[] maskedDb = new byte[count];
	        byte[] messageHash = new byte[length];
	        Array.Copy(encoded, 0, maskedDb, 0, maskedDb.Length);
	        Array.Copy(encoded, maskedDb.Length, messageHash, 0, length);
	        Mgf1Generator mgf = new Mgf1Generator();
	        try
	        {
	            mgf._N8G(mgfHashAlgorithm);
	        }
	        catch (Exception ex)
	        {
	            throw new CryptographicException(ex.Message);
	        }
	        byte[] dbMask = mgf._a5H(messageHash, count);
	        byte[] db = new byte[count];
	        for (int index = 0; index < count; ++index)
	            db[index] = (byte)(maskedDb[index] ^ dbMask[index]);
	        if (usedBits > 0)
	            db[0] &= (byte)(byte.MaxValue >> 8 - usedBits);
	        int position;
	        // Skips zero bytes, stopping at count - 1 so the index stays inside db. The first
	        // nonzero byte must be 1, and the bytes after it are the salt, whose count must equal
	        // saltLength when saltLength is positive.
	        for (position = 0; db[position] == 0 && position < count - 1; ++position)
	        {
	        }
	        if (db[position++] != 1)
	            return false;
	        if (saltLength > 0 && count - position != saltLength)
	            return false;
	        // Rebuilds the digest from eight zero bytes, the hash and the recovered salt, the same
	        // input PssEncode uses, and compares it byte by byte with the digest in the signature.
	        byte[] salt = new byte[saltLength];
	        Array.Copy(db, count - saltLength, salt, 0, saltLength);
	        byte[] buffer = new byte[8];
	        digest.Write(buffer, false);
	        digest.Write(hash, false);
	        digest.Write(salt, true);
	        byte[] expectedHash = digest.ReadBlock();
	        for (int index = 0; index < messageHash.Length; ++index)
	            if (messageHash[index] != expectedHash[index])
	                return false;
	        return true;
	    }

	    /// <summary>
	    /// Recovers the block through PublicTransform and requires 0, 1 and a run of byte.MaxValue.
	    /// The prefix is accepted as given, or in the form two bytes shorter built by
	    /// StripNullParameters, which is detected when the run is two bytes longer.
	    /// </summary>
	    private bool Pkcs1Verify(
	        byte[] hash,
	        byte[] prefix,
	        byte[] signature,
	        bool checkPrefix)
	    {
	        if (hash == null)
	            throw new ArgumentNullException("rgbHash");
	        if (signature == null)
	            throw new ArgumentNullException("rgbSignature");
	        if (hash.Length != prefix[prefix.Length - 1])
	            throw new CryptographicException("Invalid hash size.");
	        if (_modulus == null)
	            throw new CryptographicException("RSA parameters not set.");
	        int keyLength = (_modulus._OGB() + 7) / 8;
	        if (keyLength < prefix.Length + hash.Length + 11)
	            throw new CryptographicException("RSA key too short to decrypt message.");
	        byte[] decrypted = PublicTransform(signature);
	        byte[] block = PadLeft(decrypted, keyLength);
	        if (block[0] != 0 || block[1] != 1)
	            return false;
	        int index = 2;
	        for (; index < block.Length && block[index] == byte.MaxValue; ++index)
	        {
	        }
	        // offset is where the separator must sit for the full prefix. With keyLength 128, a
	        // 19-byte prefix and a 32-byte hash, offset is 76, so the run must end at 76. For the
	        // shortened prefix it must end at 78, with that prefix starting at 79.
	        int offset = keyLength - prefix.Length - hash.Length - 1;
	        // For Md5Sha1Prefix the separator comes one byte later, directly before the hash.
	        if (prefix == Md5Sha1Prefix)
	        {
	            if (index != offset + 1)
	                return false;
	        }
	        else if (index == offset + 2)
	        {
	            prefix = StripNullParameters(prefix);
	            offset += 2;
	        }
	        else if (index != offset)
	            return false;
	        if (index >= block.Length || block[index] != 0)
	            return false;
	        // With checkPrefix false the prefix bytes are skipped without comparison, so only the
	        // run, the separator and the hash are checked. Every verify method except
	        // VerifyDataCore and VerifyHashCore passes true.
	        if (checkPrefix && prefix != Md5Sha1Prefix)
	        {
	            if (block[offset++] != 0)
	                return false;
	            for (int prefixIndex = 0; prefixIndex < prefix.Length; ++prefixIndex)
	                if (prefix[prefixIndex] != block[offset + prefixIndex])
	                    return false;
	        }
	        else
	            ++offset;
	        // In each branch offset now points at the first hash byte, keyLength - hash.Length,
	        // and the hash must match through the end of the block.
	        offset += prefix.Length;
	        int hashIndex = 0;
	        while (hashIndex < hash.Length)
	        {
	            if (block[offset] != hash[hashIndex])
	                return false;
	            ++hashIndex;
	            ++offset;
	        }
	        return true;
	    }

	    /// <summary>
	    /// Hashes the whole array and checks the type-1 layout with the prefix compared.
	    /// </summary>
	    public bool VerifyData(byte[] data, string hashAlgorithm, byte[] signature)
	    {
	        return VerifyDataCore(data, hashAlgorithm, signature, false, null, 0, true);
	    }

	    public bool VerifyDataPadding(
	        byte[] data,
	        string hashAlgorithm,
	        byte[] signature,
	        bool usePss,
	        string mgfHashAlgorithm)
	    {
	        return VerifyDataCore(data, hashAlgorithm, signature, usePss, mgfHashAlgorithm, -1, true);
	    }

	    /// <summary>
	    /// Hashes the whole data array like the other VerifyData overloads, and passes saltLength
	    /// through to PssVerify.
	    /// </summary>
	    public bool VerifyDataRange(
	        byte[] data,
	        string hashAlgorithm,
	        byte[] signature,
	        bool usePss,
	        string mgfHashAlgorithm,
	        int saltLength)
	    {
	        return VerifyDataCore(data, hashAlgorithm, signature, usePss, mgfHashAlgorithm, saltLength, true);
	    }

	    public bool VerifyDataCore(
	        byte[] data,
	        string hashAlgorithm,
	        byte[] signature,
	        bool usePss,
	        string mgfHashAlgorithm,
	        int saltLength,
	        bool checkPrefix)
	    {
	        if (usePss)
	            return PssVerify(HashFunction.ComputeHash(hashAlgorithm, data), hashAlgorithm, mgfHashAlgorithm, signature, saltLength);
	        else
	            return Pkcs1Verify(HashFunction.ComputeHash(hashAlgorithm, data), GetPrefixForAlgorithm(hashAlgorithm), signature, checkPrefix);
	    }

	    /// <summary>
	    /// Takes the non-PSS path; the hash name also fills the MGF argument, which that path does
	    /// not use.
	    /// </summary>
	    public bool VerifyHash(byte[] hash, string hashAlgorithm, byte[] signature)
	    {
	        return VerifyHashPadding(hash, hashAlgorithm, signature, false, hashAlgorithm, 0);
	    }

	    public bool VerifyHashPadding(
	        byte[] hash,
	        string hashAlgorithm,
	        byte[] signature,
	        bool usePss,
	        string mgfHashAlgorithm,
	        int saltLength)
	    {
	        return VerifyHashCore(hash, hashAlgorithm, signature, usePss, mgfHashAlgorithm, saltLength, true);
	    }

	    public bool VerifyHashCore(
	        byte[] hash,
	        string hashAlgorithm,
	        byte[] signature,
	        bool usePss,
	        string mgfHashAlgorithm,
	        int saltLength,
	        bool checkPrefix)
	    {
	        if (usePss)
	            return PssVerify(hash, hashAlgorithm, mgfHashAlgorithm, signature, saltLength);
	        return Pkcs1Verify(hash, GetPrefixForAlgorithm(hashAlgorithm), signature, checkPrefix);
	    }

	    /// <summary>
	    /// After this call, encrypt, decrypt, sign and verify throw until a key is imported, while
	    /// ExportParameters generates a new key.
	    /// </summary>
	    public void ClearKeys()
	    {
	        _modulus = null;
	        _exponent = null;
	        _d = null;
	        _p = null;
	        _q = null;
	        _inverseQ = null;
	        _dp = null;
	        _dq = null;
	    }

	    /// <summary>
	    /// Uses exponent 65537 and draws _p once from BigNumberConverter._gOA between the two
	    /// bounds. Each pass then draws a new _q and swaps the pair when _p._lrc(_q) is negative.
	    /// The loop ends only when _modulus._OGB() equals KeySizeValue and _exponent._4de(phi)
	    /// equals BigIntValue._nEb.
	    /// </summary>
	    private void GenerateKeyFromRange()
	    {
	        _exponent = new BigIntValue("65537");
	        RandomSource random = new RandomSource();
	        BigIntValue two = BigIntValue._zXi(2L);
	        BigIntValue lowerBound = BigIntValue._zXi(182L)._DvA(KeySizeValue / 2 - 8);
	        BigIntValue upperBound = two._JXf(KeySizeValue / 2)._00f(BigIntValue._nEb);
	        _p = BigNumberConverter._gOA(lowerBound, upperBound, BigIntValue._anJ, BigIntValue._nEb, random);
	        BigIntValue pMinusOne;
	        BigIntValue qMinusOne;
	        BigIntValue phi;
	        while (true)
	        {
	            _q = new BigIntValue(KeySizeValue / 2, 100, random);
	            if (_p._lrc(_q) < 0)
	            {
	                BigIntValue swap = _p;
	                _p = _q;
	                _q = swap;
	            }
	            _modulus = _p._b5c(_q);
	            if (_modulus._OGB() == KeySizeValue)
	            {
	                pMinusOne = _p._00f(BigIntValue._nEb);
	                qMinusOne = _q._00f(BigIntValue._nEb);
	                phi = pMinusOne._b5c(qMinusOne);
	                if (_exponent._4de(phi).Equals(BigIntValue._nEb))
	                    break;
	            }
	        }
	        // _d, _dp, _dq and _inverseQ are computed once, after the loop, from the pMinusOne,
	        // qMinusOne and phi of the accepted pass.
	        _d = _exponent._7rD(phi);
	        _dp = _exponent._7rD(pMinusOne);
	        _dq = _exponent._7rD(qMinusOne);
	        _inverseQ = _q._7rD(_p);
	    }

	    /// <summary>
	    /// Redraws both halves on every pass. Besides the modulus size and the _4de test, it
	    /// requires _d to take exactly KeySizeValue / 8 bytes, so a pass that yields a shorter _d
	    /// is retried.
	    /// </summary>
	    private void GenerateKey()
	    {
	        _exponent = new BigIntValue("65537");
	        RandomSource random = new RandomSource();
	        while (true)
	        {
	            _p = new BigIntValue(KeySizeValue / 2, 100, random);
	            _q = new BigIntValue(KeySizeValue / 2, 100, random);
	            if (_p._lrc(_q) < 0)
	            {
	                BigIntValue swap = _p;
	                _p = _q;
	                _q = swap;
	            }
	            _modulus = _p._b5c(_q);
	            if (_modulus._OGB() == KeySizeValue)
	            {
	                BigIntValue pMinusOne = _p._00f(BigIntValue._nEb);
	                BigIntValue qMinusOne = _q._00f(BigIntValue._nEb);
	                BigIntValue phi = pMinusOne._b5c(qMinusOne);
	                if (_exponent._4de(phi).Equals(BigIntValue._nEb))
	                {
	                    _d = _exponent._7rD(phi);
	                    _dp = _exponent._7rD(pMinusOne);
	                    _dq = _exponent._7rD(qMinusOne);
	                    _inverseQ = _q._7rD(_p);
	                }
	                if (_d != null && (_d._OGB() + 7) / 8 == KeySizeValue / 8)
	                    break;
	            }
	        }
	    }

	    public override string SignatureAlgorithm
	    {
	        get { return "RSA-PKCS1-KeyEx"; }
	    }

	    public override string KeyExchangeAlgorithm
	    {
	        get { return "http://www.w3.org/2000/09/xmldsig#rsa-sha1"; }
	    }

	    /// <summary>
	    /// Neither the finalizer nor Dispose touches the key fields; ClearKeys is the only method
	    /// here that nulls them.
	    /// </summary>
	    ~RsaPkcs1Provider()
	    {
	        Dispose(false);
	    }

	    protected override void Dispose(bool disposing)
	    {
	    }

	    /// <summary>
	    /// Label hashes that OaepEncode and OaepDecode use when no label is given, chosen by hash
	    /// length: 20, 28, 32, 48 or 64 bytes.
	    /// </summary>
	    private static byte[] EmptySha1Hash = new byte[20]
	    {
	        218,
	        57,
	        163,
	        238,
	        94,
	        107,
	        75,
	        13,
	        50,
	        85,
	        191,
	        239,
	        149,
	        96,
	        24,
	        144,
	        175,
	        216,
	        7,
	        9
	    };
	    private static byte[] EmptySha224Hash = new byte[28]
	    {
	        209,
	        74,
	        2,
	        140,
	        42,
	        58,
	        43,
	        201,
	        71,
	        97,
	        2,
	        187,
	        40,
	        130,
	        52,
	        196,
	        21,
	        162,
	        176,
	        31,
	        130,
	        142,
	        166,
	        42,
	        197,
	        179,
	        228,
	        47
	    };
	    private static byte[] EmptySha256Hash = new byte[32]
	    {
	        227,
	        176,
	        196,
	        66,
	        152,
	        252,
	        28,
	        20,
	        154,
	        251,
	        244,
	        200,
	        153,
	        111,
	        185,
	        36,
	        39,
	        174,
	        65,
	        228,
	        100,
	        155,
	        147,
	        76,
	        164,
	        149,
	        153,
	        27,
	        120,
	        82,
	        184,
	        85
	    };
	    private static byte[] EmptySha384Hash = new byte[48]
	    {
	        56,
	        176,
	        96,
	        167,
	        81,
	        172,
	        150,
	        56,
	        76,
	        217,
	        50,
	        126,
	        177,
	        177,
	        227,
	        106,
	        33,
	        253,
	        183,
	        17,
	        20,
	        190,
	        7,
	        67,
	        76,
	        12,
	        199,
	        191,
	        99,
	        246,
	        225,
	        218,
	        39,
	        78,
	        222,
	        191,
	        231,
	        111,
	        101,
	        251,
	        213,
	        26,
	        210,
	        241,
	        72,
	        152,
	        185,
	        91
	    };
	    private static byte[] EmptySha512Hash = new byte[64]
	    {
	        207,
	        131,
	        225,
	        53,
	        126,
	        239,
	        184,
	        189,
	        241,
	        84,
	        40,
	        80,
	        214,
	        109,
	        128,
	        7,
	        214,
	        32,
	        228,
	        5,
	        11,
	        87,
	        21,
	        220,
	        131,
	        244,
	        169,
	        33,
	        211,
	        108,
	        233,
	        206,
	        71,
	        208,
	        209,
	        60,
	        93,
	        133,
	        242,
	        176,
	        255,
	        131,
	        24,
	        210,
	        135,
	        126,
	        236,
	        47,
	        99,
	        185,
	        49,
	        189,
	        71,
	        65,
	        122,
	        129,
	        165,
	        56,
	        50,
	        122,
	        249,
	        39,
	        218,
	        62
	    };
	    /// <summary>
	    /// Prefix tables that Pkcs1Sign writes before the hash. The last byte of each is the hash
	    /// length that Pkcs1Sign and Pkcs1Verify require, and Pkcs1Verify also compares the full
	    /// table when checkPrefix is true.
	    /// </summary>
	    private static byte[] Md2Prefix = new byte[18]
	    {
	        48,
	        32,
	        48,
	        12,
	        6,
	        8,
	        42,
	        134,
	        72,
	        134,
	        247,
	        13,
	        2,
	        2,
	        5,
	        0,
	        4,
	        16
	    };
	    private static byte[] Md5Prefix = new byte[18]
	    {
	        48,
	        32,
	        48,
	        12,
	        6,
	        8,
	        42,
	        134,
	        72,
	        134,
	        247,
	        13,
	        2,
	        5,
	        5,
	        0,
	        4,
	        16
	    };
	    private static byte[] Sha1Prefix = new byte[15]
	    {
	        48,
	        33,
	        48,
	        9,
	        6,
	        5,
	        43,
	        14,
	        3,
	        2,
	        26,
	        5,
	        0,
	        4,
	        20
	    };
	    private static byte[] Sha256Prefix = new byte[19]
	    {
	        48,
	        49,
	        48,
	        13,
	        6,
	        9,
	        96,
	        134,
	        72,
	        1,
	        101,
	        3,
	        4,
	        2,
	        1,
	        5,
	        0,
	        4,
	        32
	    };
	    private static byte[] Sha384Prefix = new byte[19]
	    {
	        48,
	        65,
	        48,
	        13,
	        6,
	        9,
	        96,
	        134,
	        72,
	        1,
	        101,
	        3,
	        4,
	        2,
	        2,
	        5,
	        0,
	        4,
	        48
	    };
	    private static byte[] Sha512Prefix = new byte[19]
	    {
	        48,
	        81,
	        48,
	        13,
	        6,
	        9,
	        96,
	        134,
	        72,
	        1,
	        101,
	        3,
	        4,
	        2,
	        3,
	        5,
	        0,
	        4,
	        64
	    };
	    private static byte[] Sha224Prefix = new byte[19]
	    {
	        48,
	        45,
	        48,
	        13,
	        6,
	        9,
	        96,
	        134,
	        72,
	        1,
	        101,
	        3,
	        4,
	        2,
	        4,
	        5,
	        0,
	        4,
	        28
	    };
	    private static byte[] Ripemd160Prefix = new byte[15]
	    {
	        48,
	        33,
	        48,
	        9,
	        6,
	        5,
	        43,
	        36,
	        3,
	        2,
	        1,
	        5,
	        0,
	        4,
	        20
	    };
	    /// <summary>
	    /// Its single value is the expected hash length. It is never copied into a block and is
	    /// recognised by reference, so callers must pass this exact instance.
	    /// </summary>
	    private static byte[] Md5Sha1Prefix = new byte[1]{36};

	    /// <summary>
	    /// Empty prefix for SignRawData; its zero length makes Pkcs1Sign skip the hash-size check.
	    /// </summary>
	    private static byte[] NoPrefix = new byte[0];
	}
}
