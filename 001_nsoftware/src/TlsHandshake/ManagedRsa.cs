/*
 * Performs RSA encryption, decryption, signing and verification in managed code on BigNumber key
 * values held in this class's fields. The public entry points only choose a padding scheme: OAEP
 * or PKCS#1 v1.5 for encryption, and PKCS#1 v1.5 with a DigestInfo prefix or PSS for signatures.
 * Each scheme method builds or parses a block of the modulus byte length. It then passes that
 * block to ApplyPublicKey or ApplyPrivateKey, which do the arithmetic and left-pad or trim leading
 * zeros. The key fields are filled by ImportParameters or by one of two generators, and
 * ExportParameters creates a key if none is loaded, so a specific key must be imported before any
 * operation meant to use it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;

namespace TlsHandshake
{
	/// <summary>
	/// Managed RSA implementation.
	/// </summary>
	internal class ManagedRsa : RSA
	{
		/// <summary>
		/// Maps a hash name to its DigestInfo prefix table, comparing case-insensitively after an
		/// invariant-culture upper-casing. A null name selects the SHA1 table, both "RIPEMD160" and
		/// "RIPEMD-160" are accepted, and any other name throws. The returned arrays are the shared
		/// static instances, not copies. Pkcs1Sign and Pkcs1Verify recognise the MD5SHA1 case by
		/// reference equality with Md5Sha1Marker, so copying or wrapping the result would silently
		/// route it down the normal prefix branch.
		/// </summary>
		private static byte[] GetDigestInfoPrefix(string hashName)
		{
			if (hashName != null)
			{
				hashName = hashName.ToUpper(CultureInfo.InvariantCulture);
			}
			if (hashName == null || hashName.Equals("SHA1"))
			{
				return Sha1Prefix;
			}
			if (hashName.Equals("MD5"))
			{
				return Md5Prefix;
			}
			if (hashName.Equals("MD2"))
			{
				return Md2Prefix;
			}
			if (hashName.Equals("SHA256"))
			{
				return Sha256Prefix;
			}
			if (hashName.Equals("SHA384"))
			{
				return Sha384Prefix;
			}
			if (hashName.Equals("SHA512"))
			{
				return Sha512Prefix;
			}
			if (hashName.Equals("SHA224"))
			{
				return Sha224Prefix;
			}
			if (hashName.Equals("RIPEMD160") || hashName.Equals("RIPEMD-160"))
			{
				return Ripemd160Prefix;
			}
			if (hashName.Equals("MD5SHA1"))
			{
				return Md5Sha1Marker;
			}
			throw new CryptographicException("Unsupported hash.");
		}

		/// <summary>
		/// Builds the DigestInfo prefix variant that omits the NULL algorithm parameters.
		/// </summary>
		private static byte[] StripNullParameters(byte[] prefix)
		{
			// The result is two bytes shorter than the input: the bytes at the last-but-three and
			// last-but-two positions are dropped, and the bytes at indices 1 and 3 are each stored
			// lowered by 2. For a 19-byte prefix, indices 15 and 16 are skipped and a 17-byte
			// array is returned. Pkcs1Verify uses this form when the run of 255 padding bytes ends
			// two bytes later than the full prefix would allow.
			ByteBuffer buffer = new ByteBuffer();
			for (Int32 i = 0; i < prefix.Length; i++)
			{
				if (i != 1 && i != 3)
				{
					if (i != prefix.Length - 4 && i != prefix.Length - 3)
					{
						buffer.AppendByte(prefix[i]);
						continue;
					}
					continue;
				}
				// Only indices 1 and 3 reach this line; every other index is either copied
				// unchanged or skipped above.
				buffer.AppendByte((byte)(prefix[i] - 2));
			}
			return buffer.ToArray();
		}

		/// <summary>
		/// Construct new RSA object with default key size (1024 bits).
		/// </summary>
		public ManagedRsa()
		{
			// Key sizes from 384 to 4096 in steps of 8 are declared legal and KeySizeValue starts
			// at 1024. No key material is created here, so _modulus stays null until
			// ImportParameters or a generator runs.
			LegalKeySizesValue = new KeySizes[1]
			{
				new KeySizes(384, 4096, 8)
			};
			KeySizeValue = 1024;
		}

		/// <summary>
		/// RSA encrypt the input data block with the public key; result in output block.
		/// </summary>
		/// <param name="data">Data to be encrypted.</param>
		/// <returns>Encrypted data</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException"></exception>
		private byte[] ApplyPublicKey(byte[] data)
		{
			// Both _modulus and _publicExponent must be set, so a key imported with only D can
			// decrypt and sign but cannot encrypt or verify.
			if (_modulus == null || _publicExponent == null)
			{
				throw new CryptographicException("RSA parameters not set (public key data missing).");
			}
			BigNumber input = new BigNumber(1, data);
			byte[] output = ByteUtils._XXD(input._OcH(_publicExponent, _modulus));
			// The result is left-padded with zeros to KeySizeValue / 8 bytes. Because the division
			// floors, a KeySizeValue of 2047 pads only to 255 bytes, while keyLength elsewhere is
			// (2047 + 7) / 8 = 256. Pkcs1Verify and PssVerify therefore pad the output again to
			// their own keyLength.
			if (output.Length < KeySizeValue / 8)
			{
				byte[] padded = new byte[KeySizeValue / 8];
				NetworkHelpers.CopyBytes(output, 0, padded, padded.Length - output.Length, output.Length);
				output = padded;
			}
			return output;
		}

		/// <summary>
		/// RSA decrypt the encrypted data block with the private key; result in output block.
		/// </summary>
		/// <param name="data">Data to be decrypted.</param>
		/// <returns>Decrypted data</returns>
		private byte[] ApplyPrivateKey(byte[] data)
		{
			// The guard throws only when neither the exponent pair (_privateExponent with
			// _modulus) nor the trio _p, _q, _inverseQ is present. Which arithmetic path runs is
			// decided again below.
			if (_privateExponent == null || _modulus == null)
			{
				if (_p == null || _q == null || _inverseQ == null)
				{
					throw new CryptographicException("RSA parameters not set (private key data missing).");
				}
			}
			BigNumber input = new BigNumber(1, data);
			byte[] result = null;
			// When all five CRT values are present this branch is used, even if _privateExponent
			// is also set. It combines results computed against _p and _q separately instead of
			// doing one operation against _modulus. If _dp or _dq is missing, the exponent path
			// below is used instead.
			if (_dp != null && _dq != null && _p != null && _q != null && _inverseQ != null)
			{
				BigNumber m1 = input._OcH(_dp, _p);
				BigNumber m2 = input._OcH(_dq, _q);
				BigNumber h = m1._qWE(m2)._ftD(_inverseQ)._nhD(_p);
				BigNumber hq = _q._ftD(h);
				result = m2._yGb(hq)._eYA();
			}
			else
			{
				// Reached when the CRT values are incomplete; a key holding only _p, _q and
				// _inverseQ passes the first guard but fails here.
				if (_privateExponent == null || _modulus == null)
				{
					throw new CryptographicException("RSA parameters not set (private key data missing).");
				}
				result = input._OcH(_privateExponent, _modulus)._eYA();
			}
			// A single leading zero byte is removed, so the returned array can be shorter than the
			// key length. OaepDecrypt right-aligns it again, while Pkcs1Decrypt parses it as
			// returned.
			if (result[0] == 0)
			{
				byte[] trimmed = new byte[result.Length - 1];
				Array.Copy(result, 1, trimmed, 0, trimmed.Length);
				result = trimmed;
			}
			return result;
		}

		/// <summary>
		/// RSAES-OAEP decode
		/// </summary>
		/// <param name="data">Encoded message.</param>
		/// <param name="label">Encoding param whose hash is checked.</param>
		/// <param name="hashAlgorithm">Hash algorithm for OAEP padding.</param>
		/// <param name="mgfHashAlgorithm">Hash algorithm for MGF1.</param>
		/// <returns>Decoded message.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException"></exception>
		internal byte[] OaepDecrypt(byte[] data, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
		{
			if (data == null)
			{
				throw new ArgumentNullException("rgb");
			}
			if (_modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}
			// hashLength defaults to 20 when no hash algorithm is named. Otherwise the HashEngine
			// configured with that name supplies it, and the same engine later hashes a non-empty
			// label.
			int hashLength = 20;
			HashEngine hash = null;
			if (hashAlgorithm != null)
			{
				hash = new HashEngine();
				hash.SendText(hashAlgorithm);
				hashLength = hash.GetHashSize();
			}
			// keyLength rounds the modulus _ppC() value up to whole bytes; for example, 2047 gives
			// (2047 + 7) / 8 = 256. The block needs a leading byte, a seed, a label hash and a 1
			// separator, hence at least 2 * hashLength + 2 bytes: 42 for a 20-byte hash.
			int keyLength = (_modulus._ppC() + 7) / 8;
			if (keyLength < 2 * hashLength + 2)
			{
				throw new CryptographicException("RSA key too short.");
			}
			byte[] decrypted = ApplyPrivateKey(data);
			// The decrypted value must fit in keyLength bytes. Shorter results are right-aligned
			// into encoded, which restores the leading zeros ApplyPrivateKey dropped.
			if (decrypted.Length > keyLength)
			{
				throw new CryptographicException("Invalid cipher text length.");
			}
			byte[] encoded = new byte[keyLength];
			Array.Copy(decrypted, 0, encoded, keyLength - decrypted.Length, decrypted.Length);
			MaskGenerator mgf = new MaskGenerator();
			// The MaskGenerator is configured with mgfHashAlgorithm only when StringUtil._Hch
			// returns false for it. Any error from that configuration is rethrown as a
			// CryptographicException carrying the same message.
			if (!StringUtil._Hch(mgfHashAlgorithm))
			{
				try
				{
					mgf._gHC(mgfHashAlgorithm);
				}
				catch (Exception ex)
				{
					throw new CryptographicException(ex.Message);
				}
			}
			// After the leading byte, the block splits into a hashLength-byte masked seed followed
			// by maskedDb of keyLength - hashLength - 1 bytes; for keyLength 256 and hashLength 20
			// that is 20 and 235 bytes. The seed is unmasked first, using a mask derived from
			// maskedDb. maskedDb is then unmasked in place, using a mask derived from the
			// recovered seed, which reverses OaepEncrypt's order.
			byte[] maskedDb = new byte[keyLength - hashLength - 1];
			Array.Copy(encoded, hashLength + 1, maskedDb, 0, keyLength - hashLength - 1);
			byte[] seedMask = mgf._AH(maskedDb, hashLength);
			byte[] seed = new byte[hashLength];
			for (int i = 0; i < hashLength; i++)
			{
				seed[i] = (byte)(encoded[i + 1] ^ seedMask[i]);
			}
			byte[] dbMask = mgf._AH(seed, maskedDb.Length);
			for (int i = 0; i < maskedDb.Length; i++)
			{
				maskedDb[i] ^= dbMask[i];
			}
			// check gathers every failure as non-zero bits. The first byte must be zero, the first
			// hashLength bytes of the unmasked block must equal labelHash, and the first non-zero
			// byte after them must be 1. All three are evaluated before the single throw, so every
			// failure produces the same message.
			int check = encoded[0];
			byte[] labelHash = null;
			// A null or empty label selects a stored empty-label hash by hashLength, falling back
			// to the 20-byte table for unrecognised lengths. A non-empty label is hashed only when
			// a hash algorithm was named; otherwise the 20-byte table is used as well.
			if (label == null || label.Length == 0)
			{
				if (hashLength == 20)
				{
					labelHash = EmptySha1Hash;
				}
				else if (hashLength == 28)
				{
					labelHash = EmptySha224Hash;
				}
				else if (hashLength == 32)
				{
					labelHash = EmptySha256Hash;
				}
				else if (hashLength == 48)
				{
					labelHash = EmptySha384Hash;
				}
				else if (hashLength == 64)
				{
					labelHash = EmptySha512Hash;
				}
				else
				{
					labelHash = EmptySha1Hash;
				}
			}
			else if (hash != null)
			{
				labelHash = hash.ComputeHash(label);
			}
			else
			{
				labelHash = EmptySha1Hash;
			}
			for (int i = 0; i < hashLength; i++)
			{
				check |= maskedDb[i] ^ labelHash[i];
			}
			// The scan skips the zero padding after the label hash. It stops at the first non-zero
			// byte or at the last index of maskedDb (keyLength - hashLength - 2), so position
			// always stays inside the array.
			int position = hashLength;
			for (; position < keyLength - hashLength - 2; position++)
			{
				if (maskedDb[position] != 0)
				{
					break;
				}
			}
			check |= maskedDb[position] ^ 1;
			if (check != 0)
			{
				throw new CryptographicException("Invalid cipher text length.");
			}
			// position moves past the 1 separator; the rest of maskedDb is the message, which is
			// empty when the separator is the last byte.
			position++;
			byte[] message = new byte[maskedDb.Length - position];
			Array.Copy(maskedDb, position, message, 0, maskedDb.Length - position);
			return message;
		}

		/// <summary>
		/// PKCS#1 v1.5 decryption. See PKCS#1 v2.0 section 7.2.2
		/// </summary>
		/// <param name="data">Encrypted data</param>
		/// <returns>Decrypted data. The padding will be removed.</returns>
		/// <exception cref="T:System.ArgumentNullException">if data is a null reference.</exception>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA key is not set or data length is incorrect or the padding is invalid.
		/// </exception>
		internal byte[] Pkcs1Decrypt(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("rgb");
			}
			if (_modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}
			// Eleven bytes is the smallest block that holds the two leading bytes, eight padding
			// bytes and a separator with an empty message.
			int keyLength = (_modulus._ppC() + 7) / 8;
			if (keyLength < 11)
			{
				throw new CryptographicException("RSA key too short to decrypt message.");
			}
			byte[] decrypted = ApplyPrivateKey(data);
			if (decrypted.Length > keyLength)
			{
				throw new CryptographicException("Invalid cipher text length.");
			}
			// Because ApplyPrivateKey dropped the leading zero byte, decrypted[0] here is the byte
			// that followed it, and any value above 2 is rejected.
			if ((decrypted[0] & 0xFF) > 2)
			{
				throw new CryptographicException(InvalidCipherTextMessage);
			}
			// The scan starts at index 1 and finds the first zero byte, which separates the
			// padding from the message. A zero before index 9 means fewer than eight non-zero
			// padding bytes, and no zero at all means there is no separator. Both cases throw the
			// same message. For a separator at index 20 of a 128-byte array, the message is the
			// 107 bytes from index 21.
			int i = 1;
			while (i < decrypted.Length && decrypted[i] != 0)
			{
				i++;
			}
			if (i < 9)
			{
				throw new CryptographicException(InvalidCipherTextMessage);
			}
			if (i == decrypted.Length)
			{
				throw new CryptographicException(InvalidCipherTextMessage);
			}
			byte[] message = new byte[decrypted.Length - i - 1];
			Array.Copy(decrypted, i + 1, message, 0, message.Length);
			return message;
		}

		/// <summary>
		/// RSA decrypt with OAEP or PKCS#1 v1.5 padding.
		/// </summary>
		/// <param name="data">Encoded message.</param>
		/// <param name="useOaep">true for OAEP padding; false for PKCS#1 v1.5.</param>
		/// <returns>Decrypted message.</returns>
		public byte[] Decrypt(byte[] data, bool useOaep)
		{
			// Passes a null label and null hash names, so OAEP runs with a 20-byte hash length,
			// the stored 20-byte empty-label hash and no MGF1 hash name.
			return DecryptWithOptions(data, useOaep, null, null, null);
		}

		/// <summary>
		/// RSA decrypt with OAEP or PKCS#1 v1.5 padding.
		/// </summary>
		/// <param name="data">Encoded message.</param>
		/// <param name="useOaep">true for OAEP padding; false for PKCS#1 v1.5.</param>
		/// <param name="label">OAEP encoding param.</param>
		/// <param name="hashAlgorithm">Hash algorithm for OAEP padding.</param>
		/// <param name="mgfHashAlgorithm">Hash algorithm for MGF1.</param>
		/// <returns>Decrypted message.</returns>
		public byte[] DecryptWithOptions(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
		{
			// The label and both hash names are ignored on the PKCS#1 v1.5 path.
			if (useOaep)
			{
				return OaepDecrypt(data, label, hashAlgorithm, mgfHashAlgorithm);
			}
			return Pkcs1Decrypt(data);
		}

		/// <summary>
		/// PKCS#1 v1.5 decryption
		/// </summary>
		/// <param name="rgb">Encoded message.</param>
		/// <returns>Decrypted message.</returns>
		public override byte[] DecryptValue(byte[] rgb)
		{
			// On this class DecryptValue strips PKCS#1 v1.5 padding instead of returning the raw
			// private-key result.
			return Pkcs1Decrypt(rgb);
		}

		/// <summary>
		/// RSAES-OAEP encode
		/// </summary>
		/// <param name="data">Message to be encrypted.</param>
		/// <param name="filler">Optional bytes placed in the padding area.</param>
		/// <param name="label">Encoding param whose hash is embedded.</param>
		/// <param name="hashAlgorithm">Hash algorithm for OAEP padding.</param>
		/// <param name="mgfHashAlgorithm">Hash algorithm for MGF1.</param>
		/// <returns>Encrypted message.</returns>
		/// <exception cref="T:System.ArgumentNullException">
		/// if data is a null reference.</exception>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA key is not set or data length is incorrect or other encoding errors.
		/// </exception>
		internal byte[] OaepEncrypt(byte[] data, byte[] filler, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
		{
			if (data == null)
			{
				throw new ArgumentNullException("rgb");
			}
			if (_modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}
			int hashLength = 20;
			HashEngine hash = null;
			if (hashAlgorithm != null)
			{
				hash = new HashEngine();
				hash.SendText(hashAlgorithm);
				hashLength = hash.GetHashSize();
			}
			int keyLength = (_modulus._ppC() + 7) / 8;
			// For keyLength 128 and a 20-byte hash, the message may be at most 128 - 40 - 2 = 86
			// bytes.
			if (data.Length > keyLength - 2 * hashLength - 2)
			{
				throw new CryptographicException("Message too long.");
			}
			// db holds the label hash, the padding area, a 1 byte and the message, filling
			// keyLength - hashLength - 1 bytes. For keyLength 128, hashLength 20 and a 10-byte
			// message, paddingLength is 128 - 10 - 40 - 2 = 76 and db is 20 + 76 + 1 + 10 = 107
			// bytes.
			byte[] db = new byte[keyLength - hashLength - 1];
			byte[] labelHash = null;
			// This selection must stay identical to the one in OaepDecrypt for the same label and
			// hashLength, or the label comparison there fails.
			if (label == null || label.Length == 0)
			{
				if (hashLength == 20)
				{
					labelHash = EmptySha1Hash;
				}
				else if (hashLength == 28)
				{
					labelHash = EmptySha224Hash;
				}
				else if (hashLength == 32)
				{
					labelHash = EmptySha256Hash;
				}
				else if (hashLength == 48)
				{
					labelHash = EmptySha384Hash;
				}
				else if (hashLength == 64)
				{
					labelHash = EmptySha512Hash;
				}
				else
				{
					labelHash = EmptySha1Hash;
				}
			}
			else if (hash != null)
			{
				labelHash = hash.ComputeHash(label);
			}
			else
			{
				labelHash = EmptySha1Hash;
			}
			int position = 0;
			Array.Copy(labelHash, 0, db, position, labelHash.Length);
			position += hashLength;
			int paddingLength = keyLength - data.Length - 2 * hashLength - 2;
			// The padding area stays zero unless filler is given. In that case up to paddingLength
			// of its bytes are copied in and any remainder stays zero. EncryptWithOptions always
			// passes null.
			if (paddingLength > 0 && filler != null)
			{
				if (filler.Length <= paddingLength)
				{
					Array.Copy(filler, 0, db, position, filler.Length);
				}
				else
				{
					Array.Copy(filler, 0, db, position, paddingLength);
				}
			}
			// position advances by the full padding length whatever filler supplied, so the 1
			// separator always sits directly before the message.
			position += paddingLength;
			db[position++] = 1;
			Array.Copy(data, 0, db, position, data.Length);
			MaskGenerator mgf = new MaskGenerator();
			if (!StringUtil._Hch(mgfHashAlgorithm))
			{
				try
				{
					mgf._gHC(mgfHashAlgorithm);
				}
				catch (Exception ex)
				{
					throw new CryptographicException(ex.Message);
				}
			}
			// A fresh random seed of hashLength bytes masks db on every call, and the masked db
			// then produces the mask for the seed. OaepDecrypt undoes these two steps in reverse
			// order.
			byte[] seed = SecureRandomSource.GenerateRandomBytes(hashLength);
			byte[] dbMask = mgf._AH(seed, db.Length);
			for (int l = 0; l < db.Length; l++)
			{
				db[l] ^= dbMask[l];
			}
			byte[] seedMask = mgf._AH(db, hashLength);
			for (int l = 0; l < hashLength; l++)
			{
				seed[l] ^= seedMask[l];
			}
			// encoded[0] stays zero, the masked seed fills indices 1 to hashLength and the masked
			// db follows, giving exactly keyLength bytes.
			byte[] encoded = new byte[keyLength];
			Array.Copy(seed, 0, encoded, 1, hashLength);
			Array.Copy(db, 0, encoded, hashLength + 1, db.Length);
			return ApplyPublicKey(encoded);
		}

		/// <summary>
		/// PKCS#1 v1.5 encryption. See PKCS#1 v2.0 section 7.2.1
		/// </summary>
		/// <param name="data">Data to be encrypted.</param>
		/// <returns>Encrypted message.</returns>
		/// <exception cref="T:System.ArgumentNullException">
		/// if data is a null reference.</exception>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA key is not set or data length is incorrect.
		/// </exception>
		internal byte[] Pkcs1Encrypt(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("rgb");
			}
			if (_modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}
			int keyLength = (_modulus._ppC() + 7) / 8;
			// With keyLength 128, at most 117 message bytes fit.
			if (data.Length > keyLength - 11)
			{
				throw new CryptographicException("Message too long.");
			}
			// The block is laid out as 0, 2, random padding, 0, message. For keyLength 128 and a
			// 16-byte message, 109 random bytes fill indices 2 to 110, index 111 stays zero as the
			// separator, and the message occupies 112 to 127.
			byte[] block = new byte[keyLength];
			block[1] = 2;
			SecureRandomSource.FillRandom(block, 2, keyLength - data.Length - 3);
			// Zero bytes in the random run are replaced by 1, so the first zero after index 1 is
			// the separator that Pkcs1Decrypt searches for.
			for (int i = 2; i < block.Length - data.Length - 1; i++)
			{
				if (block[i] == 0)
				{
					block[i] = 1;
				}
			}
			Array.Copy(data, 0, block, keyLength - data.Length, data.Length);
			return ApplyPublicKey(block);
		}

		/// <summary>
		/// RSA encrypt with OAEP or PKCS#1 v1.5 padding.
		/// </summary>
		/// <param name="data">Message to be encrypted.</param>
		/// <param name="useOaep">true for OAEP padding; false for PKCS#1 v1.5.</param>
		/// <returns>Encrypted message.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException"></exception>
		/// <exception cref="T:System.ArgumentNullException"></exception>
		public byte[] Encrypt(byte[] data, bool useOaep)
		{
			// Uses the same null defaults as Decrypt, so both sides pick the same hash length and
			// label hash.
			return EncryptWithOptions(data, useOaep, null, null, null);
		}

		/// <summary>
		/// RSA encrypt with OAEP or PKCS#1 v1.5 padding.
		/// </summary>
		/// <param name="data">Message to be encrypted.</param>
		/// <param name="useOaep">true for OAEP padding; false for PKCS#1 v1.5.</param>
		/// <param name="label">OAEP encoding param.</param>
		/// <param name="hashAlgorithm">Hash algorithm for OAEP padding.</param>
		/// <param name="mgfHashAlgorithm">Hash algorithm for MGF1.</param>
		/// <returns>Encrypted message.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException"></exception>
		/// <exception cref="T:System.ArgumentNullException"></exception>
		public byte[] EncryptWithOptions(byte[] data, bool useOaep, byte[] label, string hashAlgorithm, string mgfHashAlgorithm)
		{
			if (useOaep)
			{
				// OAEP is called with a null filler, so the padding area is always zero here.
				return OaepEncrypt(data, null, label, hashAlgorithm, mgfHashAlgorithm);
			}
			return Pkcs1Encrypt(data);
		}

		/// <summary>
		/// PKCS#1 v1.5 encryption
		/// </summary>
		/// <param name="rgb">Message to be encrypted.</param>
		/// <returns>Encrypted message.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA key is not set or rgb length is incorrect.
		/// </exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// if rgb is a null reference.</exception>
		public override byte[] EncryptValue(byte[] rgb)
		{
			// EncryptValue applies PKCS#1 v1.5 padding rather than performing a raw public-key
			// operation.
			return Pkcs1Encrypt(rgb);
		}

		/// <returns>Returns the current set of RSA key parameters.</returns>
		/// <param name="includePrivateParameters">
		/// true to return the private exponent; otherwise, false.</param>
		/// <param name="useDefaultGeneration">
		/// true to generate a missing key with the default generator; otherwise, false.</param>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA key is invalid or some error occurs.</exception>
		/// <summary>
		/// Gets RSA key parameters from the object.
		/// </summary>
		public RSAParameters ExportKeyParameters(bool includePrivateParameters, bool useDefaultGeneration)
		{
			// GenerateKeyPairInRange runs here only when no key is loaded and useDefaultGeneration
			// is false. Otherwise the call falls through to ExportParameters, which generates with
			// GenerateKeyPair if _modulus is still null.
			if (_modulus == null && !useDefaultGeneration)
			{
				GenerateKeyPairInRange();
			}
			return ExportParameters(includePrivateParameters);
		}

		/// <returns>Returns the current set of RSA key parameters.</returns>
		/// <param name="includePrivateParameters">
		/// true to return the private exponent; otherwise, false.</param>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA key is invalid or some error occurs.</exception>
		public override RSAParameters ExportParameters(bool includePrivateParameters)
		{
			// Exporting with no key loaded creates and keeps a new key pair of KeySizeValue, so
			// this call can change the object's state.
			if (_modulus == null)
			{
				GenerateKeyPair();
			}
			// The modulus is converted with _eYA and every other value with ByteUtils._XXD. The
			// private values are added only when includePrivateParameters is true.
			RSAParameters parameters = new RSAParameters
			{
				Modulus = _modulus._eYA(),
				Exponent = ByteUtils._XXD(_publicExponent)
			};
			if (includePrivateParameters)
			{
				parameters.P = ByteUtils._XXD(_p);
				parameters.Q = ByteUtils._XXD(_q);
				parameters.DP = ByteUtils._XXD(_dp);
				parameters.DQ = ByteUtils._XXD(_dq);
				parameters.InverseQ = ByteUtils._XXD(_inverseQ);
				parameters.D = ByteUtils._XXD(_privateExponent);
			}
			return parameters;
		}

		/// <param name="parameters">The RSA key parameters.</param>
		/// <summary>
		/// Imports RSA key parameters into the object.
		/// </summary>
		public override void ImportParameters(RSAParameters parameters)
		{
			BigNumber modulus = null;
			BigNumber exponent = null;
			BigNumber d = null;
			// Modulus is required and must be non-zero, at least one of Exponent and D must be
			// given, and any value given must be non-zero. All validation finishes before any
			// field is assigned, so a rejected import leaves the previously loaded key intact.
			if (parameters.Modulus == null)
			{
				throw new CryptographicException("Missing RSA parameter: Modulus.");
			}
			modulus = new BigNumber(1, parameters.Modulus);
			if (modulus.Equals(BigNumber._0yb))
			{
				throw new CryptographicException("Invalid RSA parameter: Modulus cannot be zero.");
			}
			if (parameters.Exponent == null && parameters.D == null)
			{
				throw new CryptographicException("Missing RSA parameters: Public or Private exponent must be present.");
			}
			if (parameters.Exponent != null)
			{
				exponent = new BigNumber(1, parameters.Exponent);
				if (exponent.Equals(BigNumber._0yb))
				{
					throw new CryptographicException("Invalid RSA parameter: Exponent cannot be zero.");
				}
			}
			if (parameters.D != null)
			{
				d = new BigNumber(1, parameters.D);
				if (d.Equals(BigNumber._0yb))
				{
					throw new CryptographicException("Invalid RSA parameter: D cannot be zero.");
				}
			}
			// KeySizeValue follows the imported modulus directly, without consulting the legal key
			// size list. A missing Exponent or D leaves the matching field null.
			KeySizeValue = modulus._ppC();
			_modulus = modulus;
			_publicExponent = exponent;
			_privateExponent = d;
			// All CRT fields are cleared first so nothing from a previously loaded key survives.
			// Empty arrays for P, Q, DP, DQ or InverseQ count as absent.
			_p = null;
			_q = null;
			_dp = null;
			_dq = null;
			_inverseQ = null;
			if (parameters.P != null && parameters.P.Length != 0)
			{
				_p = new BigNumber(1, parameters.P);
			}
			if (parameters.Q != null && parameters.Q.Length != 0)
			{
				_q = new BigNumber(1, parameters.Q);
			}
			// When DP is absent but D and P are present, _dp is derived from D and P; _dq is
			// derived from D and Q in the same way below. Without D and the matching prime the
			// value stays null, and ApplyPrivateKey then uses the exponent path.
			if (parameters.DP != null && parameters.DP.Length != 0)
			{
				_dp = new BigNumber(1, parameters.DP);
			}
			else if (_privateExponent != null && _p != null)
			{
				_dp = _privateExponent._nhD(_p._qWE(BigNumber._dhb));
			}
			if (parameters.DQ != null && parameters.DQ.Length != 0)
			{
				_dq = new BigNumber(1, parameters.DQ);
			}
			else if (_privateExponent != null && _q != null)
			{
				_dq = _privateExponent._nhD(_q._qWE(BigNumber._dhb));
			}
			// A supplied InverseQ ends the import; otherwise it is derived from _q and _p when
			// both primes are known.
			if (parameters.InverseQ != null && parameters.InverseQ.Length != 0)
			{
				_inverseQ = new BigNumber(1, parameters.InverseQ);
				return;
			}
			if (_p != null && _q != null)
			{
				_inverseQ = _q._qRe(_p);
			}
		}

		/// <summary>
		/// Builds the PKCS#1 v1.5 block with the ASN.1 structure around the hash and signs it.
		/// </summary>
		/// <param name="hash">The hash.</param>
		/// <param name="prefix">DigestInfo prefix of the hash algorithm.</param>
		/// <returns>Signature.</returns>
		private byte[] Pkcs1Sign(byte[] hash, byte[] prefix)
		{
			if (hash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			// The prefix's last byte must equal the hash length. An empty prefix, as passed by
			// SignRawData, skips this check, so raw data of any fitting length can be signed.
			if (prefix.Length != 0 && hash.Length != prefix[prefix.Length - 1])
			{
				throw new CryptographicException("Hash size invalid.");
			}
			if (_modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}
			int keyLength = (_modulus._ppC() + 7) / 8;
			// The block needs room for the prefix, the hash and 11 more bytes; a 19-byte prefix
			// with a 32-byte hash needs keyLength of at least 62.
			if (keyLength < prefix.Length + hash.Length + 11)
			{
				throw new CryptographicException("RSA key too short to sign message.");
			}
			// The block starts with 0 and 1. With keyLength 256, a 19-byte prefix and a 32-byte
			// hash, num is 205. Bytes of 255 fill indices 2 to 203, index 204 stays zero as the
			// separator, the prefix fills 205 to 223 and the hash fills 224 to 255.
			byte[] block = new byte[keyLength];
			block[1] = 1;
			if (prefix != Md5Sha1Marker)
			{
				int num = keyLength - prefix.Length - hash.Length;
				for (int i = 2; i < num - 1; i++)
				{
					block[i] = byte.MaxValue;
				}
				Array.Copy(prefix, 0, block, num, prefix.Length);
				Array.Copy(hash, 0, block, num + prefix.Length, hash.Length);
			}
			else
			{
				// For Md5Sha1Marker no prefix bytes are written. With keyLength 128 and an n-byte
				// hash, num is 125 - n. Bytes of 255 fill indices 2 to 126 - n, index 127 - n
				// stays zero, and the hash starts at 128 - n.
				int num = keyLength - hash.Length - 3;
				for (int i = 2; i < num + 2; i++)
				{
					block[i] = byte.MaxValue;
				}
				Array.Copy(hash, 0, block, num + 3, hash.Length);
			}
			byte[] signature = ApplyPrivateKey(block);
			// ApplyPrivateKey may drop a leading zero, and PadLeft restores the fixed keyLength
			// width of the signature.
			return PadLeft(signature, keyLength);
		}

		/// <summary>
		/// Pad with null on the left side, if length is less than size.
		/// </summary>
		/// <param name="data">Byte array to be null padded, if needed.</param>
		/// <param name="length">Size with null padding.</param>
		/// <returns>Byte array is null bit padded.</returns>
		private byte[] PadLeft(byte[] data, Int32 length)
		{
			// An array already at or above the requested length is returned unchanged, as the same
			// instance, and is never truncated.
			if (data.Length < length)
			{
				byte[] padded = new byte[length];
				Array.Copy(data, 0, padded, length - data.Length, data.Length);
				data = padded;
			}
			return data;
		}

		/// <summary>
		/// RSASSA-PSS sign (see PKCS#1 v2.1 section 8.1)
		/// </summary>
		/// <param name="hash">Hashed message.</param>
		/// <param name="hashAlgorithm">Hash algorithm.</param>
		/// <param name="mgfHashAlgorithm">The mgf1 hash alg.</param>
		/// <param name="saltLength">Salt length; negative for the hash size.</param>
		/// <returns>Signature.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException"></exception>
		/// <exception cref="T:System.ArgumentNullException"></exception>
		private byte[] PssSign(byte[] hash, string hashAlgorithm, String mgfHashAlgorithm, Int32 saltLength)
		{
			// An MGF1 hash name is mandatory for PSS, unlike OAEP, where an empty name is simply
			// not applied.
			if (mgfHashAlgorithm == null || mgfHashAlgorithm.Length == 0)
			{
				throw new ArgumentNullException("mgf1HashAlg");
			}
			if (hash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (_modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}
			// The encoded message covers one bit fewer than the modulus _ppC() value. The
			// signature is padded back to the modulus byte length rounded up.
			byte[] encoded = PssEncode(hash, hashAlgorithm, mgfHashAlgorithm, _modulus._ppC() - 1, saltLength);
			byte[] signature = ApplyPrivateKey(encoded);
			int num = (_modulus._ppC() + 7) / 8;
			return PadLeft(signature, num);
		}

		/// <summary>
		/// EMSA-PSS encode (see PKCS#1 v2.1 section 9.1.1)
		/// </summary>
		/// <param name="hash">Hashed message.</param>
		/// <param name="hashAlgorithm">Hash algorithm.</param>
		/// <param name="mgfHashAlgorithm">Hash algorithm for MGF1.</param>
		/// <param name="emBits">Bit length of the encoded message.</param>
		/// <param name="saltLength">Salt length; negative for the hash size.</param>
		/// <returns>Encoded message.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if the key is too short.</exception>
		private byte[] PssEncode(byte[] hash, string hashAlgorithm, string mgfHashAlgorithm, Int32 emBits, Int32 saltLength)
		{
			HashEngine digest = new HashEngine();
			digest.SendText(hashAlgorithm);
			// For a modulus _ppC() of 2048, emBits is 2047 and emLength is 256. A negative
			// saltLength becomes the digest size, so SHA-256 with saltLength -1 uses 32 salt
			// bytes.
			int emLength = (emBits + 7) / 8;
			if (saltLength < 0)
			{
				saltLength = digest.GetHashSize();
			}
			// The encoding needs room for the hash, the salt, the 1 separator and the final byte.
			// At emLength 64 with a 32-byte hash, the largest allowed salt is 30 bytes.
			if (emLength < hash.Length + saltLength + 2)
			{
				throw new CryptographicException("RSA key too short to sign message.");
			}
			byte[] salt = new byte[0];
			if (saltLength > 0)
			{
				salt = SecureRandomSource.GenerateRandomBytes(saltLength);
			}
			// h is the digest of eight zero bytes, then the given hash, then the salt, fed in that
			// order, with true passed only on the last HashAll call before ReadBytes.
			byte[] zeros = new byte[8];
			digest.HashAll(zeros, false);
			digest.HashAll(hash, false);
			digest.HashAll(salt, true);
			byte[] h = digest.ReadBytes();
			// db takes every byte except h and the final byte. It holds zeros, a 1 at dbLength -
			// saltLength - 1, then the salt, and is XORed with a mask derived from h. With
			// emLength 256 and a 32-byte hash and salt, dbLength is 223 and the 1 sits at index
			// 190.
			int dbLength = emLength - hash.Length - 1;
			MaskGenerator mgf = new MaskGenerator();
			try
			{
				mgf._gHC(mgfHashAlgorithm);
			}
			catch (Exception ex)
			{
				throw new CryptographicException(ex.Message);
			}
			byte[] dbMask = mgf._AH(h, dbLength);
			byte[] db = new byte[dbLength];
			db[dbLength - saltLength - 1] = 1;
			Array.Copy(salt, 0, db, dbLength - saltLength, saltLength);
			for (int i = 0; i < dbLength; i++)
			{
				db[i] ^= dbMask[i];
			}
			// topBits is the modulus _ppC() minus one, taken modulo 8. For 2048 it is 7, so db[0]
			// is ANDed with 255 >> 1 = 127, clearing the highest bit so the encoded value stays
			// below the modulus.
			int topBits = _modulus._ppC() - 1 & 7;
			if (topBits > 0)
			{
				db[0] &= (byte)(255 >> 8 - topBits);
			}
			// The output is the masked db, then h, then the fixed final byte 188 that
			// PssVerifyEncoding requires. Its length equals emLength when h and hash have the same
			// length.
			byte[] encoded = new byte[dbLength + h.Length + 1];
			Array.Copy(db, 0, encoded, 0, dbLength);
			Array.Copy(h, 0, encoded, dbLength, h.Length);
			encoded[encoded.Length - 1] = 188;
			return encoded;
		}

		/// <summary>
		/// PKCS #1 v1.5 signature
		/// </summary>
		/// <param name="data">Data to be signed.</param>
		/// <param name="hashAlgorithm">Hash algorithm.</param>
		/// <returns>Signature.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA parameters are not set; or message is too long.</exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// if data is a null reference.</exception>
		public byte[] SignData(byte[] data, string hashAlgorithm)
		{
			// Hashes the whole array by name and signs it with the matching prefix;
			// GetDigestInfoPrefix throws for names it does not list.
			return Pkcs1Sign(HashEngine.ComputeHashByName(hashAlgorithm, data), GetDigestInfoPrefix(hashAlgorithm));
		}

		/// <summary>
		/// PKCS #1 v1.5 signature over a range of a buffer
		/// </summary>
		/// <param name="data">Data buffer.</param>
		/// <param name="offset">Start of data.</param>
		/// <param name="count">Length of data.</param>
		/// <param name="hashAlgorithm">Hash algorithm.</param>
		/// <returns>Signature.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA parameters are not set; or message is too long.</exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// if data is a null reference.</exception>
		public byte[] SignRange(byte[] data, int offset, int count, string hashAlgorithm)
		{
			// Always PKCS#1 v1.5; the empty MGF1 name and the zero salt length are not used on
			// that path.
			return SignRangeInternal(data, offset, count, hashAlgorithm, false, "", 0);
		}

		/// <summary>
		/// PKCS #1 v1.5 or v2 PSS signature over a range of a buffer
		/// </summary>
		/// <param name="data">Data buffer.</param>
		/// <param name="offset">Start of data.</param>
		/// <param name="count">Length of data.</param>
		/// <param name="hashAlgorithm">Hash algorithm.</param>
		/// <param name="usePss">true for a PSS signature; false for PKCS#1 v1.5.</param>
		/// <param name="mgfHashAlgorithm">Hash algorithm for MGF1.</param>
		/// <returns>Signature.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA parameters are not set; or message is too long.</exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// if data is a null reference.</exception>
		public byte[] SignRangeWithPadding(byte[] data, int offset, int count, string hashAlgorithm, bool usePss, string mgfHashAlgorithm)
		{
			// A salt length of -1 makes PssEncode use the digest size. The MGF1 name matters only
			// when usePss is true, and PssSign then rejects a null or empty name.
			return SignRangeInternal(data, offset, count, hashAlgorithm, usePss, mgfHashAlgorithm, -1);
		}

		/// <summary>
		/// Hashes count bytes from offset with the named algorithm, then signs them with PSS or
		/// with the PKCS#1 v1.5 DigestInfo prefix; saltLength matters only for PSS.
		/// </summary>
		public byte[] SignRangeInternal(byte[] data, int offset, int count, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, Int32 saltLength)
		{
			if (usePss)
			{
				return PssSign(HashEngine.ComputeHashRange(hashAlgorithm, data, offset, count), hashAlgorithm, mgfHashAlgorithm, saltLength);
			}
			return Pkcs1Sign(HashEngine.ComputeHashRange(hashAlgorithm, data, offset, count), GetDigestInfoPrefix(hashAlgorithm));
		}

		/// <summary>
		/// PKCS #1 v1.5 signature for hash
		/// </summary>
		/// <param name="hash">Hash of the data.</param>
		/// <param name="hashAlgorithm">Hash algorithm.</param>
		/// <returns>Signature.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA parameters are not set; or message is too long.</exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// if hash is a null reference.</exception>
		public byte[] SignHash(byte[] hash, string hashAlgorithm)
		{
			// The hash must already have the length the prefix expects, or Pkcs1Sign throws "Hash
			// size invalid."
			return Pkcs1Sign(hash, GetDigestInfoPrefix(hashAlgorithm));
		}

		/// <summary>
		/// PKCS #1 v1.5 or v2 PSS signature for hash
		/// </summary>
		/// <param name="hash">Hash of the data.</param>
		/// <param name="hashAlgorithm">Hash algorithm.</param>
		/// <param name="usePss">true for a PSS signature; false for PKCS#1 v1.5.</param>
		/// <param name="mgfHashAlgorithm">Hash algorithm for MGF1.</param>
		/// <param name="saltLength">Salt length; negative for the hash size.</param>
		/// <returns>Signature.</returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA parameters are not set; or message is too long.</exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// if hash is a null reference.</exception>
		public byte[] SignHashWithPadding(byte[] hash, string hashAlgorithm, bool usePss, string mgfHashAlgorithm, Int32 saltLength)
		{
			if (usePss)
			{
				return PssSign(hash, hashAlgorithm, mgfHashAlgorithm, saltLength);
			}
			return Pkcs1Sign(hash, GetDigestInfoPrefix(hashAlgorithm));
		}

		/// <summary>
		/// PKCS #1 v1.5 signature of raw data without a DigestInfo structure.
		/// </summary>
		/// <param name="data">Data to be signed.</param>
		/// <param name="usePss">Must be false; PSS requires a hash.</param>
		/// <param name="mgfHashAlgorithm">Unused.</param>
		/// <param name="saltLength">Unused.</param>
		/// <returns>Signature.</returns>
		public byte[] SignRawData(byte[] data, bool usePss, string mgfHashAlgorithm, Int32 saltLength)
		{
			// PSS is refused because it works on a hash. With EmptyPrefix, Pkcs1Sign writes no
			// prefix and places data right after the zero separator, so data may be at most
			// keyLength - 11 bytes.
			if (usePss)
			{
				throw new ArgumentException("RSA requires a hash.");
			}
			return Pkcs1Sign(data, EmptyPrefix);
		}

		public byte[] SignRawDataSimple(byte[] data)
		{
			// usePss is false, so the MGF1 name and the salt length passed here are never read.
			return SignRawData(data, false, "", -1);
		}

		/// <summary>
		/// Verifies an RSASSA-PSS signature over a hash.
		/// </summary>
		private bool PssVerify(byte[] hash, string hashAlgorithm, string mgfHashAlgorithm, byte[] signature, int saltLength)
		{
			if (hash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (signature == null)
			{
				throw new ArgumentNullException("rgbSignature");
			}
			if (mgfHashAlgorithm == null || mgfHashAlgorithm.Length == 0)
			{
				throw new ArgumentNullException("mgf1HashAlg");
			}
			if (_modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}
			// The signature must be exactly keyLength bytes. ApplyPublicKey pads only to
			// KeySizeValue / 8, so its output is padded again to keyLength before decoding, and
			// emBits is one less than the modulus _ppC() value, as in PssSign.
			int keyLength = (_modulus._ppC() + 7) / 8;
			if (signature.Length != keyLength)
			{
				throw new CryptographicException("Invalid signature.");
			}
			byte[] decrypted = ApplyPublicKey(signature);
			return PssVerifyEncoding(hash, PadLeft(decrypted, keyLength), hashAlgorithm, mgfHashAlgorithm, _modulus._ppC() - 1, saltLength);
		}

		/// <summary>
		/// EMSA-PSS verification (see PKCS#1 v2.1 section 9.1.2).
		/// </summary>
		private bool PssVerifyEncoding(byte[] hash, byte[] encoded, string hashAlgorithm, string mgfHashAlgorithm, int emBits, int saltLength)
		{
			HashEngine digest = new HashEngine();
			digest.SendText(hashAlgorithm);
			// hashLength comes from the given hash rather than the digest, and a negative
			// saltLength becomes the digest size, mirroring PssEncode.
			int hashLength = hash.Length;
			int emLength = (emBits + 7) / 8;
			if (saltLength < 0)
			{
				saltLength = digest.GetHashSize();
			}
			// Malformed encodings return false instead of throwing; only MGF1 configuration errors
			// are rethrown.
			if (emLength < hash.Length + saltLength + 2)
			{
				return false;
			}
			if (encoded[encoded.Length - 1] != 188)
			{
				return false;
			}
			// For a modulus _ppC() of 2048, topBits is 7 and 255 << 7 tests bit 7 and above. The
			// first byte's highest bit must therefore be clear, matching the bit PssEncode clears.
			int topBits = _modulus._ppC() - 1 & 7;
			if ((encoded[0] & 255 << topBits) != 0)
			{
				return false;
			}
			int dbLength = emLength - hashLength - 1;
			byte[] maskedDb = new byte[dbLength];
			byte[] h = new byte[hashLength];
			Array.Copy(encoded, 0, maskedDb, 0, maskedDb.Length);
			Array.Copy(encoded, maskedDb.Length, h, 0, hashLength);
			MaskGenerator mgf = new MaskGenerator();
			try
			{
				mgf._gHC(mgfHashAlgorithm);
			}
			catch (Exception ex)
			{
				throw new CryptographicException(ex.Message);
			}
			// The mask is recomputed from h and XORed in, and the top bits are cleared as in
			// encoding, which recovers the zeros, the 1 and the salt.
			byte[] dbMask = mgf._AH(h, dbLength);
			byte[] db = new byte[dbLength];
			for (int i = 0; i < dbLength; i++)
			{
				db[i] = (byte)(maskedDb[i] ^ dbMask[i]);
			}
			if (topBits > 0)
			{
				db[0] &= (byte)(255 >> 8 - topBits);
			}
			// The scan stops at the first non-zero byte or at the last index, and that byte must
			// be 1. With a positive saltLength, exactly saltLength bytes must follow it. With a
			// 32-byte salt and dbLength 223, the 1 must sit at index 190.
			int position = 0;
			for (; db[position] == 0 && position < dbLength - 1; position++)
			{
			}
			if (db[position++] != 1)
			{
				return false;
			}
			if (saltLength > 0 && dbLength - position != saltLength)
			{
				return false;
			}
			// The salt is taken from the end of db and h is recomputed exactly as in PssEncode. It
			// is then compared byte by byte with the h read from the signature.
			byte[] salt = new byte[saltLength];
			Array.Copy(db, dbLength - saltLength, salt, 0, saltLength);
			byte[] zeros = new byte[8];
			digest.HashAll(zeros, false);
			digest.HashAll(hash, false);
			digest.HashAll(salt, true);
			byte[] computed = digest.ReadBytes();
			for (position = 0; position < h.Length; position++)
			{
				if (h[position] != computed[position])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Verifies a PKCS #1 v1.5 signature over a hash.
		/// </summary>
		/// <param name="hash">Hashed message.</param>
		/// <param name="prefix">DigestInfo prefix of the hash algorithm.</param>
		/// <param name="signature">Signature to be verified.</param>
		/// <param name="checkPrefix">true to compare the DigestInfo prefix; otherwise it is skipped.</param>
		private bool Pkcs1Verify(byte[] hash, byte[] prefix, byte[] signature, bool checkPrefix)
		{
			if (hash == null)
			{
				throw new ArgumentNullException("rgbHash");
			}
			if (signature == null)
			{
				throw new ArgumentNullException("rgbSignature");
			}
			// The hash length is checked against the prefix's last byte, so the prefix must be
			// non-empty; every caller passes a GetDigestInfoPrefix result.
			if (hash.Length != prefix[prefix.Length - 1])
			{
				throw new CryptographicException("Invalid hash size.");
			}
			if (_modulus == null)
			{
				throw new CryptographicException("RSA parameters not set.");
			}
			int keyLength = (_modulus._ppC() + 7) / 8;
			if (keyLength < prefix.Length + hash.Length + 11)
			{
				throw new CryptographicException("RSA key too short to decrypt message.");
			}
			// The recovered block is padded to keyLength and must begin with 0 and 1, followed by
			// a run of 255 bytes whose end is found next.
			byte[] decrypted = ApplyPublicKey(signature);
			decrypted = PadLeft(decrypted, keyLength);
			if (decrypted[0] != 0 || decrypted[1] != 1)
			{
				return false;
			}
			int position = 2;
			for (; position < decrypted.Length && decrypted[position] == 255; position++)
			{
			}
			// offset is where the zero separator sits for the full prefix; with keyLength 256, a
			// 19-byte prefix and a 32-byte hash it is 204. If the 255 run ends at 206 instead, the
			// shorter prefix from StripNullParameters is used and offset moves to 206. A run
			// ending before offset fails.
			int offset = keyLength - prefix.Length - hash.Length - 1;
			if (prefix != Md5Sha1Marker && position == offset + 2)
			{
				prefix = StripNullParameters(prefix);
				offset += 2;
			}
			else if (position < offset)
			{
				return false;
			}
			// With checkPrefix, the byte at offset must be zero and the prefix must follow it
			// exactly. In the 256-byte example the prefix is compared at 205 to 223, leaving the
			// hash at 224 to 255.
			if (checkPrefix && prefix != Md5Sha1Marker)
			{
				if (decrypted[offset++] != 0)
				{
					return false;
				}
				for (int i = 0; i < prefix.Length; i++)
				{
					if (prefix[i] != decrypted[offset + i])
					{
						return false;
					}
				}
			}
			else
			{
				// The 255 run must end exactly at the separator: at offset + 1 for Md5Sha1Marker,
				// whose block has no prefix bytes, or at offset for other prefixes, whose bytes
				// are then skipped unchecked. Adding the prefix length below leaves offset at the
				// first hash byte in both cases.
				int separator = prefix == Md5Sha1Marker ? offset + 1 : offset;
				if (position != separator || decrypted[separator] != 0)
				{
					return false;
				}
				offset++;
			}
			offset += prefix.Length;
			// The hash must occupy the final bytes of the block exactly.
			int index = 0;
			while (index < hash.Length)
			{
				if (decrypted[offset] != hash[index])
				{
					return false;
				}
				index++;
				offset++;
			}
			return true;
		}

		/// <summary>
		/// Verifies a PKCS #1 v1.5 signature over data.
		/// </summary>
		/// <returns>Signature verification status.</returns>
		/// <param name="data">Signed data.</param>
		/// <param name="hashAlgorithm">Hash algorithm.</param>
		/// <param name="signature">PKCS#1 v1.5 signature.</param>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException"></exception>
		/// <exception cref="T:System.ArgumentNullException">
		/// if data or signature is null.</exception>
		public bool VerifyData(byte[] data, string hashAlgorithm, byte[] signature)
		{
			// usePss is false, so the zero salt length is ignored, and the DigestInfo prefix is
			// always compared.
			return VerifyDataCore(data, hashAlgorithm, signature, false, null, 0, true);
		}

		public bool VerifyDataWithPadding(byte[] data, string hashAlgorithm, byte[] signature, bool usePss, string mgfHashAlgorithm)
		{
			// A salt length of -1 means PSS expects a salt of the digest size.
			return VerifyDataCore(data, hashAlgorithm, signature, usePss, mgfHashAlgorithm, -1, true);
		}

		public bool VerifyDataWithSalt(byte[] data, string hashAlgorithm, byte[] signature, bool usePss, string mgfHashAlgorithm, Int32 saltLength)
		{
			return VerifyDataCore(data, hashAlgorithm, signature, usePss, mgfHashAlgorithm, saltLength, true);
		}

		/// <summary>
		/// Hashes the whole array with the named algorithm, then dispatches; checkPrefix affects
		/// only the PKCS#1 v1.5 path.
		/// </summary>
		public bool VerifyDataCore(byte[] data, string hashAlgorithm, byte[] signature, bool usePss, string mgfHashAlgorithm, Int32 saltLength, bool checkPrefix)
		{
			if (usePss)
			{
				return PssVerify(HashEngine.ComputeHashByName(hashAlgorithm, data), hashAlgorithm, mgfHashAlgorithm, signature, saltLength);
			}
			return Pkcs1Verify(HashEngine.ComputeHashByName(hashAlgorithm, data), GetDigestInfoPrefix(hashAlgorithm), signature, checkPrefix);
		}

		/// <summary>
		/// Verify PKCS #1 v1.5 signature on raw hash buffer
		/// </summary>
		/// <param name="hash">Hashed message.</param>
		/// <param name="hashAlgorithm">The hash algorithm.</param>
		/// <param name="signature">Signature to be verified.</param>
		/// <returns>Signature verification status.
		/// </returns>
		/// <exception cref="T:System.Security.Cryptography.CryptographicException">
		/// if RSA parameters are not set; or message is too long.</exception>	
		/// <exception cref="T:System.ArgumentNullException">
		/// if hash is null.</exception>
		/// <remarks>
		/// Signatures whose DigestInfo omits the NULL algorithm parameters are also accepted.
		/// </remarks>
		public bool VerifyHash(byte[] hash, string hashAlgorithm, byte[] signature)
		{
			// hashAlgorithm is also passed as the MGF1 name, but usePss is false, so that name is
			// not read.
			return VerifyHashWithPadding(hash, hashAlgorithm, signature, false, hashAlgorithm, 0);
		}

		public bool VerifyHashWithPadding(byte[] hash, string hashAlgorithm, byte[] signature, bool usePss, string mgfHashAlgorithm, Int32 saltLength)
		{
			// checkPrefix is forced to true, so PKCS#1 v1.5 verification through this method
			// always compares the prefix bytes.
			return VerifyHashCore(hash, hashAlgorithm, signature, usePss, mgfHashAlgorithm, saltLength, true);
		}

		public bool VerifyHashCore(byte[] hash, string hashAlgorithm, byte[] signature, bool usePss, string mgfHashAlgorithm, Int32 saltLength, bool checkPrefix)
		{
			if (usePss)
			{
				return PssVerify(hash, hashAlgorithm, mgfHashAlgorithm, signature, saltLength);
			}
			return Pkcs1Verify(hash, GetDigestInfoPrefix(hashAlgorithm), signature, checkPrefix);
		}

		/// <summary>
		/// Defines the cleanup actions for this object.
		/// </summary>
		~ManagedRsa()
		{
			// Dispose(bool) below is empty, so neither finalization nor disposal clears the key
			// fields; ClearKeys is the only method that drops them.
			Dispose(false);
		}

		/// <summary>
		/// Clears the RSA key parameters.
		/// </summary>
		public void ClearKeys()
		{
			// After clearing, operations that need a key throw a CryptographicException, and
			// ExportParameters generates a new pair. KeySizeValue keeps its last value.
			_modulus = null;
			_publicExponent = null;
			_privateExponent = null;
			_p = null;
			_q = null;
			_inverseQ = null;
			_dp = null;
			_dq = null;
		}

		private void GenerateKeyPairInRange()
		{
			// The public exponent is fixed at 65537. _p is drawn once through ByteUtils._3j
			// between bounds derived from KeySizeValue / 2, and only _q is redrawn on each pass.
			// The loop ends when the product's _ppC() equals KeySizeValue and
			// _publicExponent._zbc(phi) equals BigNumber._dhb.
			_publicExponent = new BigNumber("65537");
			RandomSource2 random = new RandomSource2();
			BigNumber two = BigNumber._jsc(2L);
			BigNumber lower = BigNumber._jsc(182L)._PMc(KeySizeValue / 2 - 8);
			BigNumber upper = two._SPJ(KeySizeValue / 2)._qWE(BigNumber._dhb);
			_p = ByteUtils._3j(lower, upper, BigNumber._0yb, BigNumber._dhb, random);
			BigNumber pMinusOne;
			BigNumber qMinusOne;
			BigNumber phi;
			while (true)
			{
				_q = new BigNumber(KeySizeValue / 2, 100, random);
				// After a swap, _p._yFF(_q) is not negative. Because _q is overwritten on the next
				// pass, after a swap the value first drawn into _p is the one replaced if the loop
				// retries.
				if (_p._yFF(_q) < 0)
				{
					BigNumber swap = _p;
					_p = _q;
					_q = swap;
				}
				_modulus = _p._ftD(_q);
				if (_modulus._ppC() == KeySizeValue)
				{
					pMinusOne = _p._qWE(BigNumber._dhb);
					qMinusOne = _q._qWE(BigNumber._dhb);
					phi = pMinusOne._ftD(qMinusOne);
					if (_publicExponent._zbc(phi).Equals(BigNumber._dhb))
					{
						break;
					}
				}
			}
			// The remaining key values are derived from _publicExponent with phi, pMinusOne and
			// qMinusOne, and _inverseQ from _q and _p.
			_privateExponent = _publicExponent._qRe(phi);
			_dp = _publicExponent._qRe(pMinusOne);
			_dq = _publicExponent._qRe(qMinusOne);
			_inverseQ = _q._qRe(_p);
		}

		private void GenerateKeyPair()
		{
			// Both primes are redrawn on every pass. The loop exits only when the product's _ppC()
			// equals KeySizeValue and the private exponent's rounded-up byte length equals
			// KeySizeValue / 8; for KeySizeValue 1024 that is 128 bytes.
			_publicExponent = new BigNumber("65537");
			RandomSource2 random = new RandomSource2();
			while (true)
			{
				_p = new BigNumber(KeySizeValue / 2, 100, random);
				_q = new BigNumber(KeySizeValue / 2, 100, random);
				if (_p._yFF(_q) < 0)
				{
					BigNumber swap = _p;
					_p = _q;
					_q = swap;
				}
				_modulus = _p._ftD(_q);
				if (_modulus._ppC() == KeySizeValue)
				{
					BigNumber pMinusOne = _p._qWE(BigNumber._dhb);
					BigNumber qMinusOne = _q._qWE(BigNumber._dhb);
					BigNumber phi = pMinusOne._ftD(qMinusOne);
					// The private values are assigned only when the _zbc test passes; otherwise
					// the pass continues to the byte-length check and usually retries.
					if (_publicExponent._zbc(phi).Equals(BigNumber._dhb))
					{
						_privateExponent = _publicExponent._qRe(phi);
						_dp = _publicExponent._qRe(pMinusOne); 
						_dq = _publicExponent._qRe(qMinusOne);
						_inverseQ = _q._qRe(_p);
					}
					if (_privateExponent != null && (_privateExponent._ppC() + 7) / 8 == KeySizeValue / 8)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the same fixed identifier whatever hash algorithm was used for signing.
		/// </summary>
		public override string SignatureAlgorithm
		{
			get
			{
				return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
			}
		}

		/// <summary>
		/// A fixed name, independent of whether OAEP or PKCS#1 v1.5 is used.
		/// </summary>
		public override string KeyExchangeAlgorithm
		{
			get
			{
				return "RSA-PKCS1-KeyEx";
			}
		}

		/// <summary>
		/// Nothing is released here, for either value of disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Label hashes used by OaepEncrypt and OaepDecrypt when the label is null or empty, picked
		/// by hashLength (20, 28, 32, 48 or 64). This 20-byte table is also the fallback for other
		/// lengths.
		/// </summary>
		private static byte[] EmptySha1Hash = new byte[20]
		{
			218, 57, 163, 238, 94, 107, 75, 13, 50, 85,
			191, 239, 149, 96, 24, 144, 175, 216, 7, 9
		};

		private static byte[] EmptySha224Hash = new byte[28]
		{
			209, 74, 2, 140, 42, 58, 43, 201, 71, 97,
			2, 187, 40, 130, 52, 196, 21, 162, 176, 31,
			130, 142, 166, 42, 197, 179, 228, 47
		};

		private static byte[] EmptySha256Hash = new byte[32]
		{
			227, 176, 196, 66, 152, 252, 28, 20, 154, 251,
			244, 200, 153, 111, 185, 36, 39, 174, 65, 228,
			100, 155, 147, 76, 164, 149, 153, 27, 120, 82,
			184, 85
		};

		private static byte[] EmptySha384Hash = new byte[48]
		{
			56, 176, 96, 167, 81, 172, 150, 56, 76, 217,
			50, 126, 177, 177, 227, 106, 33, 253, 183, 17,
			20, 190, 7, 67, 76, 12, 199, 191, 99, 246,
			225, 218, 39, 78, 222, 191, 231, 111, 101, 251,
			213, 26, 210, 241, 72, 152, 185, 91
		};

		private static byte[] EmptySha512Hash = new byte[64]
		{
			207, 131, 225, 53, 126, 239, 184, 189, 241, 84,
			40, 80, 214, 109, 128, 7, 214, 32, 228, 5,
			11, 87, 21, 220, 131, 244, 169, 33, 211, 108,
			233, 206, 71, 208, 209, 60, 93, 133, 242, 176,
			255, 131, 24, 210, 135, 126, 236, 47, 99, 185,
			49, 189, 71, 65, 122, 129, 165, 56, 50, 122,
			249, 39, 218, 62
		};

		/// <summary>
		/// DigestInfo prefix tables returned by GetDigestInfoPrefix. Pkcs1Sign writes one directly
		/// before the hash, and signing and verification compare its last byte with the hash
		/// length.
		/// </summary>
		private static byte[] Md2Prefix = new byte[18]
		{
			48, 32, 48, 12, 6, 8, 42, 134, 72, 134,
			247, 13, 2, 2, 5, 0, 4, 16
		};

		private static byte[] Md5Prefix = new byte[18]
		{
			48, 32, 48, 12, 6, 8, 42, 134, 72, 134,
			247, 13, 2, 5, 5, 0, 4, 16
		};

		/// <summary>
		/// Also returned for a null hash name.
		/// </summary>
		private static byte[] Sha1Prefix = new byte[15]
		{
			48, 33, 48, 9, 6, 5, 43, 14, 3, 2,
			26, 5, 0, 4, 20
		};

		private static byte[] Sha256Prefix = new byte[19]
		{
			48, 49, 48, 13, 6, 9, 96, 134, 72, 1,
			101, 3, 4, 2, 1, 5, 0, 4, 32
		};

		private static byte[] Sha384Prefix = new byte[19]
		{
			48, 65, 48, 13, 6, 9, 96, 134, 72, 1,
			101, 3, 4, 2, 2, 5, 0, 4, 48
		};

		private static byte[] Sha512Prefix = new byte[19]
		{
			48, 81, 48, 13, 6, 9, 96, 134, 72, 1,
			101, 3, 4, 2, 3, 5, 0, 4, 64
		};

		private static byte[] Sha224Prefix = new byte[19]
		{
			48, 45, 48, 13, 6, 9, 96, 134, 72, 1,
			101, 3, 4, 2, 4, 5, 0, 4, 28
		};

		private static byte[] Ripemd160Prefix = new byte[15]
		{
			48, 33, 48, 9, 6, 5, 43, 36, 3, 2,
			1, 5, 0, 4, 20
		};

		/// <summary>
		/// Identified by reference, not by content. GetDigestInfoPrefix returns this instance for
		/// "MD5SHA1", and Pkcs1Sign and Pkcs1Verify then write or expect no prefix bytes, while its
		/// single byte is still compared with the hash length.
		/// </summary>
		private static byte[] Md5Sha1Marker = new byte[1] { 36 };

		/// <summary>
		/// Used by SignRawData; its zero length makes Pkcs1Sign skip the hash length check and
		/// write no prefix.
		/// </summary>
		private static byte[] EmptyPrefix = new byte[0];

		/// <summary>
		/// Shared by every Pkcs1Decrypt padding failure, so those failures cannot be told apart by
		/// message.
		/// </summary>
		private const string InvalidCipherTextMessage = "Invalid cipher text. The data may not have been encrypted with the public key corresponding to the specified private key data.";

		/// <summary>
		/// Null means no key is loaded: most operations throw, and ExportParameters generates a
		/// pair.
		/// </summary>
		private BigNumber _modulus;

		/// <summary>
		/// Null after importing only D; ApplyPublicKey then throws.
		/// </summary>
		private BigNumber _publicExponent;

		/// <summary>
		/// Null after importing only Exponent; ApplyPrivateKey can still work from the CRT values
		/// if all five are present.
		/// </summary>
		private BigNumber _privateExponent;

		/// <summary>
		/// _p, _q and _inverseQ are set only by import or generation; ApplyPrivateKey uses them
		/// only together with _dp and _dq.
		/// </summary>
		private BigNumber _p;

		private BigNumber _q;

		private BigNumber _inverseQ;

		/// <summary>
		/// May be derived from D and P during import when DP itself is not supplied.
		/// </summary>
		private BigNumber _dp;

		/// <summary>
		/// May be derived from D and Q during import when DQ itself is not supplied.
		/// </summary>
		private BigNumber _dq;
	}
}
