/*
 * Implements Kerberos encryption and key derivation for this credential cache, and formats
 * Kerberos messages for the log. RC4 work combines keys and data through StringToKey with
 * "hmacmd5", then runs RC4 through CryptoEngine. For etypes 17 to 20, AesEncrypt and AesDecrypt
 * get per-usage encryption and integrity keys from DeriveKeys and DeriveKeyPart, transform a
 * 16-byte confounder plus the data, and append or check a truncated keyed checksum. Etypes 17 and
 * 18 derive keys with ExpandKeyStream, which n-folds the label with NFoldBits and chains AES-CBC
 * blocks; 19 and 20 use HmacKeyDerive. The Format* helpers build indented text that prints
 * "Missed" for absent fields, and the Log* methods write it only when _IcI() is at least 3.
 */
using System;
using System.Security.Cryptography;
using KerberosClient;

namespace KerberosClient {
internal partial class CredentialCache3 : CredentialCacheBase
{
	/// <summary>
	/// Three StringToKey steps run with "hmacmd5": a base key from key and the mapped usage, a
	/// checksum from the base key and confounder plus data, and the RC4 key from the base key and
	/// that checksum. Output is the checksum followed by the RC4 ciphertext. Rc4HmacDecrypt reads
	/// the checksum from the front and derives the same RC4 key from it.
	/// </summary>
	private static void Rc4HmacEncrypt(ByteBuffer data, ByteBuffer key, int usage, ByteBuffer output)
	{
		ByteBuffer plain = new ByteBuffer();
		ByteBuffer usageBytes = new ByteBuffer();
		ByteBuffer baseKey = new ByteBuffer();
		ByteBuffer cipherKey = new ByteBuffer();
		ByteBuffer checksum = new ByteBuffer();
		ByteBuffer cipherText = new ByteBuffer();

		output._vQh();

        // CryptoEngine._1Ec(8) supplies an 8-byte confounder that goes ahead of the data. The
        // checksum covers it, and Rc4HmacDecrypt drops those 8 bytes only after the check passes.
        plain._bxh(CryptoEngine._1Ec(8));
		plain._eMd(data._ZIG(), data._mkB());

        // WriteUsage may replace the usage number before it is written, for example 9 becomes 8,
        // so both directions must use the same mapping.
        WriteUsage(usage, usageBytes);

		try {
			StringToKey("hmacmd5", key, usageBytes, baseKey);
			StringToKey("hmacmd5", baseKey, plain, checksum);
			// The checksum must exist before this step because it is an input to the RC4 key; the
			// decrypt side can rebuild the key only from the checksum it receives.
			StringToKey("hmacmd5", baseKey, checksum, cipherKey);

			Rc4Crypt(plain, cipherKey, true, cipherText);
		} catch (System.Exception) {
		}

		output._eMd(checksum._ZIG(), checksum._mkB());
		output._eMd(cipherText._ZIG(), cipherText._mkB());
	}

	/// <summary>
	/// Reverses Rc4HmacEncrypt. It takes the leading checksum, rebuilds the base key and the RC4
	/// key from usage and checksum, and decrypts the rest. It then recomputes the checksum over the
	/// decrypted confounder plus data and throws the integrity error when the two differ. The data
	/// buffer passed in is changed by the _wec call below.
	/// </summary>
	private static void Rc4HmacDecrypt(ByteBuffer data, ByteBuffer key, int usage, ByteBuffer output)
	{
		ByteBuffer usageBytes = new ByteBuffer();
		ByteBuffer baseKey = new ByteBuffer();
		ByteBuffer cipherKey = new ByteBuffer();
		ByteBuffer checksum = new ByteBuffer();
		ByteBuffer computed = new ByteBuffer();

		output._vQh();

		// A valid input holds at least the 16-byte checksum plus the 8-byte confounder, so
		// anything under 24 is rejected before any key work.
		if (data._mkB() < 16 + 8)
			throw new MailException(GssErrorCode, "Integrity check error.");

		checksum._eMd(data._ZIG(), 16);
		// 2 * 8 is the 16 checksum bytes just copied, so only the ciphertext is passed to
		// Rc4Crypt.
		data._wec(2 * 8);

        WriteUsage(usage, usageBytes);

		try {
			StringToKey("hmacmd5", key, usageBytes, baseKey);
			StringToKey("hmacmd5", baseKey, checksum, cipherKey);

			Rc4Crypt(data, cipherKey, false, output);
			// The checksum is recomputed over output while it still starts with the confounder,
			// because Rc4HmacEncrypt computed it over confounder plus data.
			StringToKey("hmacmd5", baseKey, output, computed);
		} catch (System.Exception) {
		}

		if (!computed._5Ug(checksum._M4C()))
			throw new MailException(GssErrorCode, "Integrity check error.");

		// The 8-byte confounder is removed only after verification, so a failed check leaves
		// output untouched by this step.
		output._wec(8);
    }

	private static void Md5Hash(ByteBuffer data, ByteBuffer output)
    {
        HashPassword("MD5", data, output);
    }

	/// <summary>
	/// Runs RC4 through CryptoEngine._LmE with the key bytes and ByteConstants._XJD. The fourth
	/// argument is the inverse of encrypt, so false selects decryption. A CryptographicException
	/// during setup becomes a MailException with the same message, and any failure during the
	/// transform is wrapped in a MailException.
	/// </summary>
	private static void Rc4Crypt(ByteBuffer data, ByteBuffer key, bool encrypt, ByteBuffer output)
	{
		CryptoEngine engine = new CryptoEngine();

        output._vQh();

		try {
			engine._LmE("RC4", key._ZIG(), ByteConstants._XJD, !encrypt, System.Security.Cryptography.CipherMode.CBC, System.Security.Cryptography.PaddingMode.None);
		} catch (System.Security.Cryptography.CryptographicException ex) {
			throw new MailException(ex.Message);
		}

		try {
			if (encrypt)
				output._Pw(engine._17f(data._ZIG(), 0, data._mkB(), true));
			else
				output._Pw(engine._cRg(data._ZIG(), 0, data._mkB(), true));
		} catch (System.Exception ex) {
			throw new MailException(ex);
		}
	}

	/// <summary>
	/// Maps usage 3 and 9 to 8 and usage 23 to 13, and keeps any other value. The result is written
	/// with WriteUInt32 and the flag false, while DeriveKeyPart writes its usage with true. For
	/// example, usage 23 writes 13 and usage 5 writes 5.
	/// </summary>
	private static void WriteUsage(int usage, ByteBuffer output)
	{
		int mapped;

		switch (usage) {
			case 3:
				mapped = 8;
			break;
			case 9:
				mapped = 8;
			break;
			case 23:
				mapped = 13;
			break;

			default:
				mapped = usage;
			break;
		}
		
		WriteUInt32((uint) mapped, false, output);
	}

	/// <summary>
	/// Turns password and salt into a base key. Etypes 17 and 18 call Encrypt with the raw salt,
	/// then ExpandKeyStream with the label "kerberos". Other etypes call Encrypt with the etype
	/// name, a 0 byte and the salt, then HmacKeyDerive with GetHmacName(etype). keySize is
	/// AuthDataTypeCode for 17 and 19 and 256 otherwise, so etype 18 yields 256 bits.
	/// </summary>
	public static void EncryptWithKey(int etype, ByteBuffer password, ByteBuffer salt, ByteBuffer parameters, ByteBuffer output)
	{
		int keySize;
        
        switch (etype) {
			case 17: case 19:
				keySize = AuthDataTypeCode;
			break;
			default:
				keySize = 256;
			break;
		}

        // The default count is 4096 for etypes 17 and 18 and DefaultBufferSize for the others. A
        // non-empty parameters buffer replaces it with the value ReadInt32BigEndian returns.
        int iterations = (etype == 17 || etype == 18) ? 4096 : DefaultBufferSize;
        string hmacName = GetHmacName(etype);
        ByteBuffer derived = new ByteBuffer();

        if (parameters._mkB() > 0)
			iterations = ReadInt32BigEndian(parameters);

        ByteBuffer label = new ByteBuffer();
        label._Fwd("kerberos");

        if (etype == 17 || etype == 18) {
            Encrypt(password, salt, iterations, keySize, hmacName, derived);
            ExpandKeyStream(derived, label, keySize, output);
        } else {
            // The etype name and the 0 byte go before the salt bytes, so the same salt gives
            // different keys for etypes 19 and 20.
            ByteBuffer typedSalt = new ByteBuffer();

            typedSalt._QPh(GetEncryptionTypeName(etype));
            typedSalt._CDb(0);
            typedSalt._bxh(salt._ZIG());

            Encrypt(password, typedSalt, iterations, keySize, hmacName, derived);
            HmacKeyDerive(hmacName, derived, label, keySize, output);
        }
    }

	/// <summary>
	/// Derives the usage keys, prefixes a 16-byte confounder, and transforms it in CTS mode with
	/// the IV built above. The checksum is appended after the transformed bytes. Etypes 17 and 18
	/// compute it over the plaintext, and any other etype computes it over IV plus ciphertext.
	/// AesDecrypt's check follows the same split, so the branch must match on both sides.
	/// </summary>
	private static void AesEncrypt(int etype, ByteBuffer data, ByteBuffer key, int usage, ByteBuffer output)
	{
		ByteBuffer encryptionKey = new ByteBuffer();
		ByteBuffer integrityKey = new ByteBuffer();
		ByteBuffer plain = new ByteBuffer();
		ByteBuffer iv = new ByteBuffer();
		ByteBuffer checksum = new ByteBuffer();

        iv._nP(16, 0);  // IV
		DeriveKeys(etype, usage, key, encryptionKey, integrityKey);
		// The confounder is 16 bytes, and AesDecrypt drops exactly 16 after verification.
		plain._bxh(CryptoEngine._1Ec(16)); // Confounder
		plain._eMd(data._ZIG(), data._mkB());
		AesCbcTransform(plain, encryptionKey, iv, CipherMode.CTS, true, output);

        if (etype == 17 || etype == 18) {
            ComputeChecksum(etype, plain, integrityKey, checksum);
        } else {
            ByteBuffer macInput = new ByteBuffer();

            macInput._bxh(iv._ZIG());
            macInput._bxh(output._ZIG());

            ComputeChecksum(etype, macInput, integrityKey, checksum);
        }

        // The appended checksum has GetChecksumLength(etype) bytes: 12 for etypes 17 and 18, 16
        // for 19 and 24 for 20.
        output._eMd(checksum._ZIG(), checksum._mkB());
	}

	/// <summary>
	/// The trailing GetChecksumLength(etype) bytes are the checksum, and everything before them is
	/// decrypted. The checksum is recomputed the same way AesEncrypt built it and compared with the
	/// trailing bytes; a mismatch throws, otherwise the 16-byte confounder is dropped. The data
	/// buffer passed in is reduced to its checksum part.
	/// </summary>
	public static void AesDecrypt(int etype, ByteBuffer data, ByteBuffer key, int usage, ByteBuffer output)
	{
		ByteBuffer encryptionKey = new ByteBuffer();
		ByteBuffer integrityKey = new ByteBuffer();
		ByteBuffer checksum = new ByteBuffer();
		ByteBuffer cipherText = new ByteBuffer();
		ByteBuffer iv = new ByteBuffer();
		int checksumLength = GetChecksumLength(etype);

		// The minimum is the checksum plus the 16-byte confounder. For etype 20 that is 24 + 16 =
		// 40; shorter input throws before any key derivation.
		if (data._mkB() < checksumLength + 16)
			throw new MailException(GssErrorCode, "Integrity check error.");

		iv._nP(16, 0);    // IV
		DeriveKeys(etype, usage, key, encryptionKey, integrityKey);
		cipherText._eMd(data._ZIG(), data._mkB() - checksumLength);
		AesCbcTransform(cipherText, encryptionKey, iv, CipherMode.CTS, false, output);
		// This runs after cipherText has copied the leading part, because data._k1c keeps only the
		// trailing checksum range for the comparison at the end.
		data._k1c(data._mkB() - checksumLength, data._mkB());

        if (etype == 17 || etype == 18) {
            ComputeChecksum(etype, output, integrityKey, checksum);
        } else {
            ByteBuffer macInput = new ByteBuffer();

            macInput._bxh(iv._ZIG()); // IV
            macInput._bxh(cipherText._ZIG());

            ComputeChecksum(etype, macInput, integrityKey, checksum);
        }

		// The recomputed checksum is tested against the trailing bytes through checksum._7kB.
		if (!checksum._7kB(data._ZIG())) {
			throw new MailException(GssErrorCode, "Integrity check error.");
		}

		output._wec(16); // Confounder
	}

	/// <summary>
	/// Computes a keyed checksum of data with a key derived using constant 0x99 and returns the
	/// matching checksum type number from the table below. For an etype outside 17 to 20 it still
	/// calls ComputeChecksum and then returns -1.
	/// </summary>
	private static int DeriveChecksumType(int etype, ByteBuffer data, ByteBuffer key, int usage, ByteBuffer output)
	{
		ByteBuffer checksumKey = new ByteBuffer();

		DeriveChecksumKey(etype, usage, key, checksumKey);
		ComputeChecksum(etype, data, checksumKey, output);

		switch (etype) {
			case 17: // AES128-CTS-HMAC-SHA1 128
				return 15;
			case 18: // AES256-CTS-HMAC-SHA1 256
				return 16;
			case 19: // AES128-CTS-HMAC-SHA256 128
				return 19;
			case 20: // AES256-CTS-HMAC-SHA384 192
				return 20;
		}

		return -1;
	}

	// AES Encryption / Decryption.
    private static void AesCbcTransform(ByteBuffer data, ByteBuffer key, ByteBuffer iv, System.Security.Cryptography.CipherMode mode, bool encrypt, ByteBuffer output)
	{
		// When the caller passes an empty iv, it is filled here, and that fill stays in the
		// caller's buffer for later calls. The direction flag is inverted as in Rc4Crypt, and any
		// failure is wrapped in a MailException.
		CryptoEngine engine = new CryptoEngine();

		output._vQh();

		if (iv._mkB() == 0)
			iv._nP(16, 0); // IV.

		try {
            engine._LmE("AES", key._ZIG(), iv._ZIG(), !encrypt, mode, System.Security.Cryptography.PaddingMode.None);

			if (encrypt)
				output._Pw(engine._17f(data._ZIG(), 0, data._mkB(), true));
			else
				output._Pw(engine._cRg(data._ZIG(), 0, data._mkB(), true));
		} catch (System.Exception ex) {
			throw new MailException(ex);
		}
	}

	// AES Key Derivation.
	private static void DeriveKeyPart(int etype, int usage, byte constant, ByteBuffer baseKey, int bits, ByteBuffer output)
	{
        // The label is the usage written by WriteUInt32 with the flag true, then the one constant
        // byte. DeriveKeys passes 0xAA and 0x55 and DeriveChecksumKey passes 0x99, so each key
        // from one base key and usage gets its own label. Etypes 17 and 18 expand with
        // ExpandKeyStream, and others use HmacSha2.
        ByteBuffer label = new ByteBuffer();

		output._vQh();
        label._vQh();

		WriteUInt32((uint) usage, true, label);
		label._CDb(constant);

        if (etype == 17 || etype == 18) {
			ExpandKeyStream(baseKey, label, bits, output);
        } else {
			HmacSha2(etype, baseKey, label, bits, output);
        }
    }

	// Key Derivations.
	private static byte[] DeriveRandomToKey(int etype, byte[] key, byte[] input)
	{
		// The "prf" key size follows the same rule as in EncryptWithKey: AuthDataTypeCode for
		// etypes 17 and 19 and 256 otherwise.
		int keySize;

		switch (etype) {
			case 17: case 19:
				keySize = AuthDataTypeCode;
			break;
			default:
				keySize = 256;
			break;
		}

		string hashName = GetHashName(etype);

		byte[] hash = CryptoEngine._iMH(hashName, input);
        // The hash is cut down to whole 16-byte blocks so EncryptBlock can process it with no
        // padding. SHA1's 20 bytes become 16, while SHA256's 32 and SHA384's 48 stay whole.
        int length = hash.Length / 16 * 16;
		byte[] truncated = StringHelper._xV(hash, 0, length);

        // A key is derived from the constant "prf" and the given key, and the truncated hash is
        // then encrypted under it with AES-CBC.
        return EncryptBlock(DeriveHmac(etype, key, StringHelper._1bH("prf"), keySize), truncated);
	}

    /// <summary>
    /// Byte-array form of DeriveKeyPart's branch, taking a ready constant in place of usage plus
    /// one byte.
    /// </summary>
    private static byte[] DeriveHmac(int etype, byte[] key, byte[] constant, int bits)
    {
        ByteBuffer keyBuffer = new ByteBuffer();
        ByteBuffer constantBuffer = new ByteBuffer();
        ByteBuffer output = new ByteBuffer();


        keyBuffer._Pw(key);
        constantBuffer._Pw(constant);

        if (etype == 17 || etype == 18) {
            ExpandKeyStream(keyBuffer, constantBuffer, bits, output);
        } else {
            HmacSha2(etype, keyBuffer, constantBuffer, bits, output);
        }

        return output._ZIG();
    }

	/// <summary>
	/// Passes an empty IV so AesCbcTransform supplies its 16-byte default, then encrypts in CBC
	/// mode with no padding.
	/// </summary>
	private static byte[] EncryptBlock(byte[] key, byte[] data)
	{
		ByteBuffer iv = new ByteBuffer();
		ByteBuffer keyBuffer = new ByteBuffer();
		ByteBuffer dataBuffer = new ByteBuffer();
		ByteBuffer output = new ByteBuffer();


		keyBuffer._Pw(key);
		dataBuffer._Pw(data);

		AesCbcTransform(dataBuffer, keyBuffer, iv, CipherMode.CBC, true, output);

		return output._ZIG();
	}

    /// <summary>
    /// Produces bits/8 bytes by encrypting the block under key, appending as many bytes as are
    /// still needed and feeding each encrypted result back as the next block. For 256 bits this
    /// takes two 16-byte rounds; for 128 bits it takes one. The same iv buffer is reused across
    /// rounds.
    /// </summary>
    private static void ExpandKeyStream(ByteBuffer key, ByteBuffer constant, int bits, ByteBuffer output)
    {
        int blockBits = 8 * 16;
        ByteBuffer block = new ByteBuffer();
        ByteBuffer encrypted = new ByteBuffer();
        ByteBuffer iv = new ByteBuffer();


        output._vQh();

        // Short labels are folded to the 128-bit block size first; the DeriveKeyPart labels,
        // "kerberos" and "prf" all have fewer bytes than 16.
        if (blockBits != (constant._mkB() * 8)) {
            NFoldBits(blockBits, constant, block);
        }

        int bytes = bits / 8;
        int produced = 0;

        while (produced < bytes) {
            AesCbcTransform(block, key, iv, CipherMode.CBC, true, encrypted);

            // count is the smaller of the encrypted length and the bytes still missing from
            // output, so the last round adds only the remainder.
            int count = (encrypted._mkB() < (bytes - output._mkB())) ? encrypted._mkB() : (bytes - output._mkB());
            output._eMd(encrypted._ZIG(), count);

            produced += count;

            // The next round encrypts the previous output, which makes each round depend on the
            // one before.
            block._BHe(encrypted._ZIG(), encrypted._mkB());
            encrypted._vQh();
        }
    }

    /// <summary>
    /// Stretches input to lcm(bits, inputBits) bits by concatenating copies rotated by 13·i bits,
    /// then adds the bits-wide chunks with OnesComplementAdd. For a 5-byte input folded to 128
    /// bits: lcm(128, 40) = 640, which gives 16 rotated copies and 5 chunks of 16 bytes. The input
    /// must not be empty, because inputBits is a divisor in the first loop bound.
    /// </summary>
    private static void NFoldBits(int bits, ByteBuffer input, ByteBuffer output)
    {
        ByteBuffer sum = new ByteBuffer();


        output._vQh();
        // The running sum starts as bits/8 zero bytes, so the first addition gives the first
        // chunk.
        sum._nP(bits / 8, 0);

        int inputBits = input._mkB() * 8;
        int lcm = LeastCommonMultiple(bits, inputBits);
        ByteBuffer expanded = new ByteBuffer();
        expanded._nP(lcm / 8, 0);
        ByteBuffer rotated = new ByteBuffer();

        for (int i = 0; i < (lcm / inputBits); i++) {
            int rotation = 13 * i;

            RotateBits(input, input._mkB(), rotation, rotated);

            for (int j = 0; j < rotated._mkB(); j++) {
                SetByteAt(expanded, i * rotated._mkB() + j, (byte) rotated._Vjb(j));
            }
        }

        ByteBuffer chunk = new ByteBuffer();
        chunk._nP(bits / 8, 0);

        for (int n = 0; n < (lcm / bits); n++) {
            for (int k = 0; k < (bits / 8); k++) {
                SetByteAt(chunk, k, (byte) expanded._Vjb(k + n * (bits / 8)));
            }

            OnesComplementAdd(sum._ZIG(), chunk._ZIG(), sum._mkB(), output);
            // Each sum is copied back into sum for the next chunk, so output holds the total after
            // the last chunk.
            sum._BHe(output._ZIG(), output._mkB());
        }
    }

    private static void HmacSha2(int etype, ByteBuffer key, ByteBuffer label, int bits, ByteBuffer output)
    {
        // Etype 19 selects HMACSHA256; any other etype, not only 20, selects HMACSHA384.
        HmacKeyDerive((etype == 19) ? "HMACSHA256" : "HMACSHA384", key, label, bits, output);
    }

	/// <summary>
	/// The HMAC message is the integer 1, the label, a 0 byte and the bit count, in that order.
	/// CryptoEngine._gSe computes it, and only the first bits/8 bytes are kept; for example, 192
	/// bits keeps 24 of SHA384's 48 bytes.
	/// </summary>
	private static void HmacKeyDerive(string hmacName, ByteBuffer key, ByteBuffer label, int bits, ByteBuffer output)
	{
        PacketBuffer packet = new PacketBuffer();

		packet.WriteInt32(1);
		packet.WriteBytes(label._ZIG());
		packet.WriteByte(0);
		packet.WriteInt32(bits);

		output._Pw(CryptoEngine._gSe(hmacName, key._ZIG(), packet.ToArray()));
		output._k1c(0, bits / 8);
	}

	// Utilities.
	private static int GetKeyLength(int etype)
	{
		return GetKeySizeBits(etype);
	}

	/// <summary>
	/// Etype 18 gives 2·8·16 = 256 and etype 20 gives 3·8·8 = 192. Etypes 17 and 19 give
	/// AuthDataTypeCode, and any other etype gives 0.
	/// </summary>
	private static int GetKeySizeBits(int etype)
	{
		switch (etype) {
			case 17: return AuthDataTypeCode;
			case 18: return 2 * 8 * 16;
			case 19: return AuthDataTypeCode;
			case 20: return 3 * 8 * 8;
		}

        return 0;
	}

    /// <summary>
    /// Etypes 17 and 19 give AuthDataTypeCode and every other etype gives 256. For etype 20 the
    /// encryption key is therefore 256 bits while its integrity key is 192.
    /// </summary>
    private static int GetSeedLength(int etype)
    {
        switch (etype) {
			case 17: case 19: return AuthDataTypeCode;
        }

        return (8 * 2 * 16);
    }

	/// <summary>
	/// Both keys come from the same base key and usage and differ only in the constant byte, 0xAA
	/// for encryption and 0x55 for integrity, and in their lengths.
	/// </summary>
	private static void DeriveKeys(int etype, int usage, ByteBuffer baseKey, ByteBuffer encryptionKey, ByteBuffer integrityKey)
	{
		DeriveKeyPart(etype, usage, 0xAA, baseKey, GetSeedLength(etype), encryptionKey);
		DeriveKeyPart(etype, usage, 0x55, baseKey, GetKeySizeBits(etype), integrityKey);
	}

	private static void DeriveChecksumKey(int etype, int usage, ByteBuffer baseKey, ByteBuffer output)
	{
		DeriveKeyPart(etype, usage, 0x99, baseKey, GetKeyLength(etype), output);
	}

	/// <summary>
	/// An unlisted etype gives an empty name, which DeriveRandomToKey passes on to
	/// CryptoEngine._iMH.
	/// </summary>
	private static string GetHashName(int etype)
	{
		switch (etype)
        {
            case 17:
            case 18:
                return "SHA1";
			case 19: return "SHA256";
			case 20: return "SHA384";
		}

        return "";
	}

	private static string GetHmacName(int etype)
	{
		switch (etype)
        {
            case 17:
                return "HMACSHA1";
            case 18:
                return "HMACSHA1";
			case 19: return "HMACSHA256";
			case 20: return "HMACSHA384";
		}

        return "";
	}

	/// <summary>
	/// Returned in bytes: 12 for etypes 17 and 18, 16 for 19 and 24 for 20; any other etype gives
	/// 0.
	/// </summary>
	private static int GetChecksumLength(int etype)
	{
		switch (etype) {
			case 17:
				return 96 / 8;
			case 18:
				return 96 / 8;
			case 19:
				return 128 / 8;
			case 20:
				return 192 / 8;
		}

        return 0;
	}

	/// <summary>
	/// Runs StringToKey with the etype's HMAC name, then keeps only the leading
	/// GetChecksumLength(etype) bytes.
	/// </summary>
	private static void ComputeChecksum(int etype, ByteBuffer data, ByteBuffer key, ByteBuffer output)
	{
		string hmacName = GetHmacName(etype);
		int length = GetChecksumLength(etype);

		StringToKey(hmacName, key, data, output);
		output._k1c(0, length);
	}

	private static bool IsHmacEtype(int etype)
	{
		return (etype == 17 || etype == 18 || etype == 19 || etype == 20);
	}

    /// <summary>
    /// Writes etype 18 and then 17 into the shared buffer field with _CDb, after clearing it with
    /// _vQh.
    /// </summary>
    private void WriteEtypeList()
    {
        buffer._vQh();
        buffer._CDb(18);
        buffer._CDb(17);
    }

	// Log helpers.
	private string OrMissing(string value)
	{
		// A value for which StringHelper._6TA is true is shown as "Missed".
		if (!StringHelper._6TA(value))
			return value;
		else
			return "Missed";
	}

	private string BytesOrMissing(byte[] value)
	{
		// A null or zero-length array is shown as "Missed"; anything else is formatted by
		// StringHelper._PJC.
		if (value != null && value.Length != 0)
			return StringHelper._PJC(value);
		else
			return "Missed";
	}

	/// <summary>
	/// Bit i of flags selects names[i], and set bits are joined with "|" from bit 0 upward. For
	/// example, flags 3 gives "Validate|Renew" and flags 0 gives "None". The array has 32 entries,
	/// so every bit, including 1 &lt;&lt; 31, has a name.
	/// </summary>
	private string FormatTicketFlags(int flags)
	{
        String[] names = { "Validate", "Renew", "Unknown(29)", "EncTktInSkey", "RenewableOk", "DisableTransitedCheck", "Unknown(25)", "Unknown(24)", "Unknown(23)", "Unknown(22)", "Unknown(21)", "Unknown(20)", "Unknown(19)", "Unknown(18)", "Unknown(17)",
                        "Anonymous", "Unknown(15)", "Unknown(14)", "Unknown(13)", "Unknown(12)", "HardwareAuth", "Unknown(10)", "Unknown(9)", "Renewable", "Unknown(7)", "Postdated", "AllowPostdate", "Proxy", "Proxiable", "Forwarded", "Forwardable", "Unknown(0)" };
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

        for (int bit = 0; bit < 32; bit++) {
			if ((flags & (1 << bit)) != 0) {
				if (builder.Length > 0)
					builder.Append("|");

				builder.Append(names[bit]);
			}
		}

		if (builder.Length != 0)
			return builder.ToString();
		else
			return "None";
	}

	/// <summary>
	/// Reduces all of flagBytes to one int with StringHelper._0Cg, then names set bits the same way
	/// FormatTicketFlags does. For example, bit 18 gives "OkAsDelegate". flagBytes must not be
	/// null, because its Length is read first.
	/// </summary>
	private string FormatEncFlags(byte[] flagBytes)
	{
        String[] names = { "Unknown(31)", "Unknown(30)", "Unknown(29)", "Unknown(28)", "Unknown(27)", "Unknown(26)", "Unknown(25)", "Unknown(24)", "Unknown(23)", "Unknown(22)", "Unknown(21)",
                        "Unknown(20)", "Unknown(19)", "Unknown(18)", "Unknown(17)", "Unknown(16)", "Unknown(15)", "Unknown(14)", "OkAsDelegate", "TransitedPolicyChecked", "HWAuthent", "PreAuthent", "Initial", "Renewable", "Invalid", "Postdated", "MayPostdate", "Proxy", "Proxiable", "Forwarded", "Forwardable", "Unknown(0)" };
		int flags = StringHelper._0Cg(flagBytes, 0, flagBytes.Length);
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

        for (int bit = 0; bit < 32; bit++) {
			if ((flags & (1 << bit)) != 0) {
				if (builder.Length > 0)
					builder.Append("|");

				builder.Append(names[bit]);
			}
		}

		if (builder.Length != 0)
			return builder.ToString();
		else
			return "None";
	}

	/// <summary>
	/// Only bits 1 and 2 are named, and any other set bit is ignored. Options 3 prints both labels
	/// joined with "|", and options 4 prints "None".
	/// </summary>
	private string FormatApOptions(int options)
    {
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		if ((options & 1) != 0) {
            builder.Append("UseSeesionKey");
		}

        if ((options & 2) != 0) {
            if (builder.Length > 0)
                builder.Append("|");

            builder.Append("MutualRequired");
        }

        if (builder.Length != 0)
            return builder.ToString();
        else
            return "None";
    }

	/// <summary>
	/// A null principal or one with no names prints "Missed". Otherwise the names are joined with
	/// "/", so Number 1 with names a and b prints "{ Type: 1, Names: a/b }".
	/// </summary>
	private string FormatPrincipal(StringArray principal)
	{
		if (principal == null || principal.Values.Length == 0)
			return "Missed";

		string result = "{ Type: " + principal.Number.ToString() + ", Names: ";

		for (int i = 0; i < principal.Values.Length; i++) {
			if (i > 0)
				result += "/";

			result += principal.Values[i];
		}

		result += " }";
		return result;
	}

	/// <summary>
	/// Etype names are joined with commas inside braces, and an empty list prints "Missed".
	/// </summary>
	private string FormatEtypes(System.Collections.Generic.List<int> etypes)
	{
		string result = "";

		for (int i = 0; i < etypes.Count; i++) {
			if (i > 0) {
				result += ",";
			}

			result += GetEncryptionTypeName(etypes[i]);
		}

		if (result.Length != 0)
			return "{ " + result + " }";
		else
			return "Missed";
	}

	/// <summary>
	/// The key bytes appear only when logKerberosKeys is set; otherwise only their count is
	/// printed, followed by a mask. A null key prints "Missed".
	/// </summary>
	private string FormatKey(KeyBlock key)
    {
        if (key != null) {
            if (logKerberosKeys) {
                return "{ Type: " + GetEncryptionTypeName(key.KeyType) + ", Value: " + StringHelper._PJC(key.Bytes) + " }";
            } else {
                return "{ Type: " + GetEncryptionTypeName(key.KeyType) + ", Value: " + key.Bytes.Length.ToString() + " ****** }";
            }
        }

        return "Missed";
	}

	private void LogKey(string name, byte[] key)
	{
		// Key bytes are written only when both conditions hold: the level _IcI() returns is at
		// least 3 and logKerberosKeys is set.
		if (_IcI() < 3 || !logKerberosKeys)
			return;

        Log(3, "[KEY] " + name + ": [" + key.Length.ToString() + "]" + StringHelper._PJC(key), "Keys");
    }

	/// <summary>
	/// Every line starts with indent, fields get two extra spaces, and lines end with _lAD. The
	/// printed labels come from fixed text, each paired with the body member on its line. Each
	/// additional ticket is listed with its index.
	/// </summary>
	private string FormatReqBody(TicketMessage body, string indent)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append(indent).Append("REQ-BODY {").Append(_lAD);
		builder.Append(indent).Append("  ").Append("KDCOptions: ").Append(FormatTicketFlags(body.MessageType)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("CName: ").Append(FormatPrincipal(body.Addresses)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Realm: ").Append(StringHelper._6TA(body.ClientRealm) ? "Missed" : body.ClientRealm).Append(_lAD);
		builder.Append(indent).Append("  ").Append("SName: ").Append(FormatPrincipal(body.ExtraValues)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("From: ").Append(StringHelper._6TA(body.ServiceName) ? "Missed" : body.ServiceName).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Till: ").Append(StringHelper._6TA(body.ServiceRealm) ? "Missed" : body.ServiceRealm).Append(_lAD);
		builder.Append(indent).Append("  ").Append("RTime: ").Append(StringHelper._6TA(body.Comment) ? "Missed" : body.Comment).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Nonce: ").Append(body.Version).Append(_lAD);
		builder.Append(indent).Append("  ").Append("ETypes: ").Append(FormatEtypes(body.Codes)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("EncAuthorizationData: ").Append(body.Signature == null ? "Missed" : StringHelper._PJC(body.Signature)).Append(_lAD);

		if (body.Chunks.Count == 0) {
			builder.Append(indent).Append("  ").Append("AdditionalTickets: Missed").Append(_lAD);
		} else {
			builder.Append(indent).Append("  ").Append("AdditionalTickets: ").Append(_lAD);

			for (int i = 0; i < body.Chunks.Count; i++) {
				builder.Append(indent).Append("  ").Append("  ").Append("[" + i.ToString() + "] ").Append(StringHelper._PJC(body.Chunks[i])).Append(_lAD);
			}
		}

		builder.Append(indent).Append("}").Append(_lAD);

		return builder.ToString();
	}

	private string FormatPaData(DataElement element, string indent)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		// A null or empty value prints "[Empty]" after the type name and the tag number.
		if (element.Value == null || element.Value.Length == 0) {
			builder.Append(indent).Append(GetPaDataTypeName(element.Tag)).Append("[" + element.Tag.ToString() + "]").Append(": [Empty]");
		} else {
			builder.Append(indent).Append(GetPaDataTypeName(element.Tag)).Append("[" + element.Tag.ToString() + "]").Append(": ").Append(StringHelper._PJC(element.Value));
		}

		return builder.ToString();
	}

	private string FormatPaDataList(ElementList list, string indent, string title)
	{
		// An empty title falls back to "PAData". Entries are indented two spaces deeper than the
		// list's braces.
		if (StringHelper._6TA(title))
			title = "PAData";

		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		builder.Append(indent).Append(title).Append(" {").Append(_lAD);

		for (int i = 0; i < list.Count(); i++) {
			builder.Append(FormatPaData(list.GetAt(i), indent + "  ")).Append(_lAD);
		}

		builder.Append(indent).Append("}").Append(_lAD);

		return builder.ToString();
	}

	/// <summary>
	/// The nested PAData list is printed only when EData is present and Elements is not empty. That
	/// list is indented four spaces past the block's own indent.
	/// </summary>
	private string FormatKrbError(ClientSettings error, string indent)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append(indent).Append("KRB-ERROR {").Append(_lAD);
		builder.Append(indent).Append("  ").Append("PVNo: ").Append(error.MaxAttempts).Append(_lAD);
		builder.Append(indent).Append("  ").Append("MsgType: ").Append(error.TimeoutSeconds).Append(_lAD);
		builder.Append(indent).Append("  ").Append("CTime: ").Append(StringHelper._6TA(error.Realm) ? "Missed" : error.Realm).Append(_lAD);
		builder.Append(indent).Append("  ").Append("CUsec: ").Append(error.Mode).Append(_lAD);
		builder.Append(indent).Append("  ").Append("STime: ").Append(StringHelper._6TA(error.Hostname) ? "Missed" : error.Hostname).Append(_lAD);
		builder.Append(indent).Append("  ").Append("SUsec: ").Append(error.Timeout).Append(_lAD);
		builder.Append(indent).Append("  ").Append("ErrorCode: ").Append(error.Port).Append(_lAD);
		builder.Append(indent).Append("  ").Append("CRealm: ").Append(StringHelper._6TA(error.ServiceName) ? "Missed" : error.ServiceName).Append(_lAD);
		builder.Append(indent).Append("  ").Append("CName: ").Append(FormatPrincipal(error.Realms)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Realm: ").Append(StringHelper._6TA(error.UserName) ? "Missed" : error.UserName).Append(_lAD);
		builder.Append(indent).Append("  ").Append("SName: ").Append(FormatPrincipal(error.Hosts)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("EText: ").Append(StringHelper._6TA(error.Password) ? "Missed" : error.Password).Append(_lAD);

		if (error.Secret == null || error.Secret.Length == 0) {
			builder.Append(indent).Append("  ").Append("EData: Missed").Append(_lAD);
		} else {
			builder.Append(indent).Append("  ").Append("EData: ").Append(StringHelper._PJC(error.Secret)).Append(_lAD);

			if (error.Elements.Count() > 0)
			{
				builder.Append(indent).Append(FormatPaDataList(error.Elements, indent + "    ", "[PAData]"));
			}
		}

		builder.Append(indent).Append("}").Append(_lAD);

		return builder.ToString();
	}

	private string FormatEncKdcRepPart(KrbMessage part, string indent)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append(indent).Append("[EncKDCRepPart] {").Append(_lAD);
		builder.Append(indent).Append("  ").Append("Key: ").Append(FormatKey(part.Key)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("LastReq: ").Append(part.Ticket == null ? "Missed" : StringHelper._PJC(part.Ticket)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Nonce: ").Append(part.Length).Append(_lAD);
		builder.Append(indent).Append("  ").Append("KeyExpiration: ").Append(StringHelper._6TA(part.ClientName) ? "Missed" : part.ClientName).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Flags: ").Append(FormatEncFlags(part.Authenticator)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("AuthTime: ").Append(StringHelper._6TA(part.ServiceName) ? "Missed" : part.ServiceName).Append(_lAD);
		builder.Append(indent).Append("  ").Append("StartTime: ").Append(StringHelper._6TA(part.Realm) ? "Missed" : part.Realm).Append(_lAD);
		builder.Append(indent).Append("  ").Append("EndTime: ").Append(StringHelper._6TA(part.Hostname) ? "Missed" : part.Hostname).Append(_lAD);
		builder.Append(indent).Append("  ").Append("RenewTill: ").Append(StringHelper._6TA(part.Domain) ? "Missed" : part.Domain).Append(_lAD);
		builder.Append(indent).Append("  ").Append("SRealm: ").Append(StringHelper._6TA(part.Comment) ? "Missed" : part.Comment).Append(_lAD);
		builder.Append(indent).Append("  ").Append("SName: ").Append(FormatPrincipal(part.Values)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("CAddr: ").Append(part.Checksum == null ? "Missed" : StringHelper._PJC(part.Checksum)).Append(_lAD);
		builder.Append(indent).Append("}").Append(_lAD);

		return builder.ToString();
	}

	/// <summary>
	/// The version line is fixed text. When CipherText is present, the subkey is printed as a type
	/// and value pair without a "SubKey" label.
	/// </summary>
	private string FormatAuthenticator(AuthenticatorInfo authenticator, string indent)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append(indent).Append("Authenticator {").Append(_lAD);
		builder.Append(indent).Append("  ").Append("AuthenticatorVNo: 5").Append(_lAD);
		builder.Append(indent).Append("  ").Append("CRealm: ").Append(OrMissing(authenticator.ClientRealm)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Checksum: ").Append(BytesOrMissing(authenticator.AuthData)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("CUsec: ").Append(authenticator.Timestamp).Append(_lAD);
		builder.Append(indent).Append("  ").Append("CTime: ").Append(OrMissing(authenticator.ServiceName)).Append(_lAD);

		if (authenticator.CipherText == null || authenticator.CipherText.Length == 0) {
			builder.Append(indent).Append("  ").Append("SubKey: Missed").Append(_lAD);
		} else {
				builder.Append(indent).Append("  ").Append("{ Type: ").Append(GetEncryptionTypeName(authenticator.Microseconds)).Append(", Value: ").Append(StringHelper._PJC(authenticator.CipherText)).Append(" }").Append(_lAD);
		}

		builder.Append(indent).Append("  ").Append("SeqNumber: ").Append(authenticator.SubkeyTime).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Authorization-Data: ").Append(BytesOrMissing(authenticator.Checksum)).Append(_lAD);
		builder.Append(indent).Append("}").Append(_lAD);

		return builder.ToString();
	}

	/// <summary>
	/// Ticket and Authenticator bytes go through BytesOrMissing, so an empty field prints "Missed".
	/// </summary>
	private string FormatApReq(EncryptionParams request, string indent)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append(indent).Append("AP-REQ {").Append(_lAD);
		builder.Append(indent).Append("  ").Append("PVNo: ").Append(request.DefaultCount).Append(_lAD);
		builder.Append(indent).Append("  ").Append("MsgType: ").Append(request.DefaultWidth).Append(_lAD);
		builder.Append(indent).Append("  ").Append("ApOptions: ").Append(FormatApOptions(request.Type)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Ticket: ").Append(BytesOrMissing(request.Iv)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Authenticator: ").Append(BytesOrMissing(request.Key._x2B)).Append(_lAD);
		builder.Append(indent).Append("}").Append(_lAD);

		return builder.ToString();
	}

	private string FormatFastReq(ClientContext request, string indent)
	{
		// State 0 prints "None". Bit 1 adds HideClientNames and bit 2 adds KdcFollowReferrals,
		// joined with "|", so state 3 shows both. A non-zero state with neither bit set prints an
		// empty string.
		string options = (request.State == 0) ? "None" : "";

		if ((request.State & 1) != 0) {
			options += "HideClientNames";
		}

		if ((request.State & 2) != 0) {
			if (options.Length > 0)
				options += "|";

			options += "KdcFollowReferrals";
		}

		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append(indent).Append("KrbFastReq {").Append(_lAD);
		builder.Append(indent).Append("  ").Append("FastOptions: ").Append(options).Append(_lAD);
		builder.Append(indent).Append(FormatPaDataList(request.Elements, indent + "  ", ""));
		builder.Append(indent).Append("  ").Append("ReqBody: ").Append(FormatReqBody(request.Message, indent + "  ")).Append(_lAD);
		builder.Append(indent).Append("}").Append(_lAD);

		return builder.ToString();
	}

	private string FormatFastFinished(TicketRequest finished, string indent)
    {
        // A null finished part prints "Missed" in place of a block.
        if (finished != null) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            builder.Append(indent).Append("KrbFastFinished {").Append(_lAD);
            builder.Append(indent).Append("  ").Append("Timestamp: ").Append(OrMissing(finished.Principal)).Append(_lAD);
            builder.Append(indent).Append("  ").Append("USec: ").Append(finished.Flags).Append(_lAD);
            builder.Append(indent).Append("  ").Append("CRealm: ").Append(OrMissing(finished.Realm)).Append(_lAD);
            builder.Append(indent).Append("  ").Append("CName: ").Append(FormatPrincipal(finished.Realms)).Append(_lAD);
            builder.Append(indent).Append("  ").Append("TicketChecksum: ").Append(StringHelper._PJC(finished.Counted._V5B)).Append(_lAD);
            builder.Append(indent).Append("}").Append(_lAD);

            return builder.ToString();
        }

        return "Missed";
    }

	private string FormatFastResponse(TicketContext response, string indent)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append(indent).Append("KrbFastResponse {").Append(_lAD);
		builder.Append(indent).Append(FormatPaDataList(response.Elements, indent + "  ", ""));
		builder.Append(indent).Append("  ").Append("StrengthKey: ").Append(FormatKey(response.Key)).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Finished: ").Append(FormatFastFinished(response.Request, indent + "  ")).Append(_lAD);
		builder.Append(indent).Append("  ").Append("Nonce: ").Append(response.Sequence).Append(_lAD);
		builder.Append(indent).Append("}").Append(_lAD);

		return builder.ToString();
	}

	private void LogKdcRequest(ApRequest request)
	{
		// Nothing is built below level 3. Options 10 is labelled AS-REQ and any other value
		// TGS-REQ.
		if (_IcI() < 3)
			return;

		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		builder.Append("KDC-REQ {").Append(_lAD);
		builder.Append("  ").Append("PVNo: ").Append(request.Attempts).Append(_lAD);
		builder.Append("  ").Append("MsgType: ");
		builder.Append((request.Options == 10) ? "AS-REQ" : "TGS-REQ").Append(_lAD);
		builder.Append(FormatPaDataList(request.Elements, "  ", "PAData"));
		builder.Append(FormatReqBody(request.Message, "  "));
		builder.Append("}").Append(_lAD);

		Log(3, builder.ToString(), "Info");
	}

	private void LogKrbError(ClientSettings error)
	{
		if (_IcI() < 3)
			return;

        Log(3, FormatKrbError(error, ""), "Info");
    }

	private void LogKdcReply(ServerSettings reply)
    {
        // Flags 11 is labelled AS-REP and any other value TGS-REP. The PVNo line is fixed text,
        // and the encrypted part is printed four spaces in.
        if (_IcI() < 3)
            return;

        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        builder.Append("KDC-REP {").Append(_lAD);
        builder.Append("  ").Append("PVNo: 5").Append(_lAD);
        builder.Append("  ").Append("MsgType: " + (reply.Flags == 11 ? "AS-REP" : "TGS-REP")).Append(_lAD);
        builder.Append(FormatPaDataList(reply.Elements, "  ", "PAData"));
        builder.Append("  ").Append("CRealm: ").Append(StringHelper._6TA(reply.Hostname) ? "Missed" : reply.Hostname).Append(_lAD);
        builder.Append("  ").Append("CName: ").Append(FormatPrincipal(reply.Names)).Append(_lAD);
        builder.Append("  ").Append("Ticket: ").Append(StringHelper._PJC(reply.Nonce)).Append(_lAD);
        builder.Append("  ").Append("EncPart: ").Append(StringHelper._PJC(reply.Key._x2B)).Append(_lAD);
        builder.Append(FormatEncKdcRepPart(reply.Message, "    "));
        builder.Append("}").Append(_lAD);

        Log(3, builder.ToString(), "Info");
    }

	private void LogPaData(int type, string label, byte[] value)
	{
		if (_IcI() < 3)
			return;

		// An empty label leaves out the bracketed label after "[PAData]".
		if (StringHelper._6TA(label)) {
			Log(3, "[PAData] " + GetPaDataTypeName(type) + ": " + StringHelper._PJC(value), "PAData");
		} else {
			Log(3, "[PAData][" + label + "] " + GetPaDataTypeName(type) + ": " + StringHelper._PJC(value), "PAData");
		}
	}
}
}
