/*
 * Protects a key container's master key and its elements with a password. Keys are stretched from
 * a password or from the master key by an iterated keyed-hash construction. Content is wrapped as
 * random-padded, length-prefixed, MAC-tagged plaintext and encrypted in CBC mode. An hTp is read
 * from ASN.1 by j and written back by k. Protection type 2 keeps its own password-encrypted master
 * key, type 1 defers key questions to a parent hTp, and type 0 needs no key. Callers unlock with c
 * or n, which fill MasterKey, then call m for per-element keys. Passwords are requested, retried
 * and replaced through callbacks on the container file object.
 */
using System;
using sbx240G;

namespace sbx240G
{
	/// <summary>
	/// Holds one protection record of a key container; the constructors, Destroy, M and j all call
	/// f first, so every instance starts from the same empty state.
	/// </summary>
	internal sealed class hTp : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Only 0, 1 and 2 are accepted by j, m, Y, n, c and Q; any other value makes them throw
		/// "Unsupported protection" (88126).
		/// </summary>
		protected internal int ProtectionType;
		/// <summary>
		/// Parameters for stretching a password into the keys that wrap MasterKey, passed to
		/// DeriveKey by UnlockPassword and SetPassword.
		/// </summary>
		protected internal sbx240G.hTh MasterKeyDerivation;
		/// <summary>
		/// Parameters for stretching MasterKey into per-element keys, used only by m.
		/// </summary>
		protected internal sbx240G.hTh ElementKeyDerivation;
		/// <summary>
		/// Cipher identifier bytes; they are looked up with GetAlgorithmByOID for key and block
		/// lengths and given to CreateInstance, always in CBC mode with PKCS5 padding.
		/// </summary>
		protected internal byte[] EncryptionAlgorithm;
		protected internal byte[] EncryptionAlgorithmParams;
		/// <summary>
		/// Hash identifier for the content MAC; its digest size in bytes is the length of every MAC
		/// key derived and of the tag appended to encrypted content.
		/// </summary>
		protected internal byte[] MacAlgorithm;
		/// <summary>
		/// Only two members are used here: C receives the random salt and s receives the encrypted
		/// master key in SetPassword, and UnlockPassword reads both back.
		/// </summary>
		protected internal sbx240G.hTd KeyInfo;
		protected internal string PasswordHint;
		/// <summary>
		/// For type 2 a non-empty MasterKey is what Q reports as unlocked; f resets it to an empty
		/// array, which locks the record again.
		/// </summary>
		protected internal byte[] MasterKey;
		/// <summary>
		/// Consulted only when ProtectionType is 1; a null parent then makes m, Y, n, c and Q throw
		/// 88128.
		/// </summary>
		protected internal sbx240G.hTp ParentProtection;
		protected internal SBCryptoProv.TElCustomCryptoProvider CryptoProvider;
		/// <summary>
		/// Source of the password callbacks; when it is null the three Request/Retry helpers answer
		/// false.
		/// </summary>
		protected internal sbx240G.hKz ContainerFile;
		/// <summary>
		/// Passed unchanged to each container callback; both constructors set it to null.
		/// </summary>
		protected internal sbx240G.hKY UserData;

		/// <summary>
		/// Thin adapter that only reorders arguments for DeriveKeyBytes, so size comes before label
		/// and salt at the call sites.
		/// </summary>
		protected internal byte[] DeriveKey(sbx240G.hTh derivation, byte[] secret, int size, string label, byte[] salt)
		{
			return DeriveKeyBytes(derivation, secret, label, salt, size);
		}
		
		/// <summary>
		/// Decrypts the stored master key into MasterKey, looping until one candidate password
		/// works. When usePassword is true the given password is tried first; each later try asks
		/// RequestPassword for a new one. A false answer from RequestPassword leaves the loop with
		/// unlocked still false, and that ends in "Invalid password".
		/// </summary>
		protected internal void UnlockPassword(string password, bool usePassword)
		{
			string candidate =  null;
			int keyLength =  0;
			int blockLength =  0;
			// The factory is created only to look up key and block lengths for
			// EncryptionAlgorithm, and it is freed at once in the finally block.
			sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = new sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(sbx240G.SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
			object obj;
			try
			{
				if (!factory.GetDefaultKeyAndBlockLengths(sbx240G.SBConstants.__Global.GetAlgorithmByOID(EncryptionAlgorithm, false), ref keyLength, ref blockLength))
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", sbx240G.SBStrUtils.__Global.OIDToStr(EncryptionAlgorithm)));
				}
				
			}
			finally
			{
				obj = factory;
				sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
				factory = (sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)obj;
			}

			// Converts the MAC digest size from bits to bytes, for example 256 bits >> 3 = 32
			// bytes of MAC key.
			int macSize =  sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(MacAlgorithm) >> 3;
			bool unlocked =  false;
			byte[] passwordBytes =  null, derived =  null;
			do
			{
				if (usePassword)
				{
					candidate =  password;
					// Cleared so that a failed first try falls through to RequestPassword on the
					// next pass instead of reusing the same password forever.
					usePassword =  false;
				}
				else if (!RequestPassword(ref candidate))
				{
					break;
				}
				
				try
				{
					try
					{
						passwordBytes = sbx240G.SBStrUtils.__Global.StrToUTF8(candidate);
						// One derivation covers both key and IV: with a 32-byte key and a 16-byte
						// block, 48 bytes are derived, bytes 0..31 become the key and bytes 32..47
						// the IV.
						derived = DeriveKey(MasterKeyDerivation, passwordBytes, keyLength + blockLength, "masterkey", KeyInfo.C);
						byte[] key = sbx240G.SBBufferUtils.__Global.CloneArray(derived, 0, keyLength);
						byte[] iv = sbx240G.SBBufferUtils.__Global.CloneArray(derived, keyLength, blockLength);
						// The MAC key comes from a separate derivation with a different label but
						// the same password and salt, so it is independent of the cipher key.
						byte[] macKey = DeriveKey(MasterKeyDerivation, passwordBytes, macSize, "mastermdc", KeyInfo.C);
						// A wrong password shows up as an exception from DecryptContent, because a
						// failed MAC or a malformed layout throws 88130 there, and the catch below
						// turns that into a retry decision.
						MasterKey = DecryptMasterKey(key, iv, macKey);
						unlocked = true;
					}
					finally
					{
						// The password bytes and the derived buffer are released on every pass,
						// whether or not that pass succeeded.
						sbx240G.SBUtils.__Global.ReleaseArray(ref passwordBytes, true);
						sbx240G.SBUtils.__Global.ReleaseArray(ref derived, true);
					}

				}
				catch (Exception ex)
				{
					// Any failure inside the try, not only a wrong password, is logged here when a
					// dumper is active and then handled as an invalid password.
					if ((sbx240G.SBDumper.__Global.Dumper() != null) && (sbx240G.SBDumper.__Global.Dumper().Level != sbx240G.SBDumper.TSBDumperDetailLevel.ddlNone))
					{
						sbx240G.SBDumper.__Global.Dumper().WriteException(sbx240G.SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileProtectionInfo", "UnlockPassword", ex);
					}
					
					// RetryOnInvalidPassword decides between another attempt and giving up; when
					// no container file is attached it answers false, so the first failure throws.
					if (!RetryOnInvalidPassword())
					{
						throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88139, "Invalid password");
					}
					
				}
				
			}
			while (!(unlocked));
			// Reached only after RequestPassword returned false, since the success path sets
			// unlocked and the failure path either retries or throws.
			if (!unlocked)
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88139, "Invalid password");
			}
			
		}
		
		/// <summary>
		/// Re-wraps the current MasterKey under a new password. It does not create a master key, so
		/// MasterKey must already hold the key to keep; Y checks this through Q before calling.
		/// </summary>
		protected internal void SetPassword(string password, string hint)
		{
			int keyLength =  0;
			int blockLength =  0;
			byte[] salt =  null;
			byte[] passwordBytes =  null;
			sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = null;
			object obj;
			int macSize;
			byte[] derived =  null;
			try
			{
				passwordBytes = sbx240G.SBStrUtils.__Global.StrToUTF8(password);
				factory = new sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(sbx240G.SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
				try
				{
					if (!factory.GetDefaultKeyAndBlockLengths(sbx240G.SBConstants.__Global.GetAlgorithmByOID(EncryptionAlgorithm, false), ref keyLength, ref blockLength))
					{
						throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", sbx240G.SBStrUtils.__Global.OIDToStr(EncryptionAlgorithm)));
					}
					
				}
				finally
				{
					obj = factory;
					sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
					factory = (sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)obj;
				}

				macSize = sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(MacAlgorithm) >> 3;
				// A fresh 16-byte random salt is made on each call, so setting the same password
				// twice still yields different stored ciphertext.
				sbx240G.SBUtils.__Global.SetLength(ref salt, 16);
				sbx240G.SBRandom.__Global.SBRndGenerate(salt, 0, (salt != null) ? salt.Length : 0);
				derived = DeriveKey(MasterKeyDerivation, passwordBytes, keyLength + blockLength, "masterkey", salt);
				byte[] key = sbx240G.SBBufferUtils.__Global.CloneArray(derived, 0, keyLength);
				byte[] iv = sbx240G.SBBufferUtils.__Global.CloneArray(derived, keyLength, blockLength);
				byte[] macKey = DeriveKey(MasterKeyDerivation, passwordBytes, macSize, "mastermdc", salt);
				// The ciphertext is stored before the salt, and both are written only after every
				// derivation and the encryption succeeded, so a throw leaves KeyInfo unchanged.
				KeyInfo.s = EncryptMasterKey(key, iv, macKey);
				KeyInfo.C = salt;
				PasswordHint = hint;
			}
			finally
			{
				sbx240G.SBUtils.__Global.ReleaseArray(ref passwordBytes, true);
				sbx240G.SBUtils.__Global.ReleaseArray(ref derived, true);
			}
		}
		
		/// <summary>
		/// Asks the container file for a new password and hint; when no container file is attached
		/// the answer is false, which makes Y throw "No password".
		/// </summary>
		protected internal bool RequestNewPassword(ref string password, ref string hint)
		{
			if (ContainerFile != null)
			{
				return ContainerFile.r(UserData, this, ref password, ref hint);
			}
			else
			{
				return false;
			}
			
		}
		
		/// <summary>
		/// Asks the container file for a password to try; returning false makes UnlockPassword stop
		/// asking and throw.
		/// </summary>
		protected internal bool RequestPassword(ref string password)
		{
			if (ContainerFile != null)
			{
				return ContainerFile.v(UserData, this, ref password);
			}
			else
			{
				return false;
			}
			
		}
		
		/// <summary>
		/// Asks the container file whether to keep trying after a failed unlock.
		/// </summary>
		protected internal bool RetryOnInvalidPassword()
		{
			if (ContainerFile != null)
			{
				return ContainerFile.n(UserData, this);
			}
			else
			{
				return false;
			}
			
		}
		
		/// <summary>
		/// Encrypts MasterKey with the given password-derived key, IV and MAC key; DecryptMasterKey
		/// is its inverse.
		/// </summary>
		protected internal byte[] EncryptMasterKey(byte[] key, byte[] iv, byte[] macKey)
		{
			return EncryptContent(MasterKey, key, iv, macKey);
		}
		
		/// <summary>
		/// Reverses EncryptContent. It decrypts with CBC and PKCS5, splits off the trailing MAC and
		/// checks it, then parses the zero-terminated prefix and the big-endian length to extract
		/// the payload. Every failure, including a cipher error, is reported as the same "Element
		/// unprotection failed" (88130), so callers cannot tell a bad key from a damaged record.
		/// </summary>
		protected internal byte[] DecryptContent(byte[] data, byte[] key, byte[] iv, byte[] macKey)
		{
			byte[] plain =  null;
			sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = null;
			sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto crypto = null;
			object obj;
			sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey symmetricKey = null;
			int outSize;
			try
			{
				factory = new sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(sbx240G.SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
				try
				{
					// A null instance means the algorithm is not supported; the factory is freed
					// either way because only the created instance is needed afterwards.
					crypto = factory.CreateInstance(EncryptionAlgorithm, sbx240G.SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC);
					if (crypto == null)
					{
						throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", sbx240G.SBStrUtils.__Global.OIDToStr(EncryptionAlgorithm)));
					}
					
				}
				finally
				{
					obj = factory;
					sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
					factory = (sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)obj;
				}

				try
				{
					symmetricKey = new sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey(CryptoProvider);
					try
					{
						symmetricKey.Value = key;
						symmetricKey.IV = iv;
						crypto.KeyMaterial = symmetricKey;
						crypto.Padding = sbx240G.SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpPKCS5;
						outSize = 0;
						int dataLength = (data != null) ? data.Length : 0;
						// The first call is made with no output buffer and its outSize is used to
						// size the buffer; the second call fills it, and the length is then
						// trimmed to the count it reports.
						crypto.Decrypt(data, 0, dataLength, ref plain, 0, ref outSize);
						sbx240G.SBUtils.__Global.SetLength(ref plain, outSize);
						crypto.Decrypt(data, 0, dataLength, ref plain, 0, ref outSize);
						sbx240G.SBUtils.__Global.SetLength(ref plain, outSize);
					}
					finally
					{
						obj = symmetricKey;
						sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
						symmetricKey = (sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey)obj;
					}

				}
				finally
				{
					obj = crypto;
					sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
					crypto = (sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto)obj;
				}

			}
			catch (Exception ex)
			{
				if ((sbx240G.SBDumper.__Global.Dumper() != null) && (sbx240G.SBDumper.__Global.Dumper().Level != sbx240G.SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					sbx240G.SBDumper.__Global.Dumper().WriteException(sbx240G.SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileProtectionInfo", "DecryptContent", ex);
				}
				
				// Replaces the original exception after logging, so cipher errors such as bad
				// padding look the same as a MAC mismatch.
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}

			int macSize = sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(MacAlgorithm) >> 3;
			int plainLength = (plain != null) ? plain.Length : 0;
			// The decrypted data must at least hold a full MAC; with a 32-byte MAC, anything
			// shorter than 32 bytes is rejected before slicing.
			if (macSize > plainLength)
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			
			byte[] content = sbx240G.SBBufferUtils.__Global.CloneArray(plain, 0, plainLength - macSize);
			byte[] storedMac = sbx240G.SBBufferUtils.__Global.CloneArray(plain, plainLength - macSize, macSize);
			// Requires CryptoProvider to be a TElBuiltInCryptoProvider whose Options are
			// TElBuiltInCryptoProviderOptions, because the hardware policy is read through those
			// casts.
			sbx240G.SBCryptoProvBuiltInHash.TElBuiltInMACKey macKeyObject = new sbx240G.SBCryptoProvBuiltInHash.TElBuiltInMACKey(CryptoProvider);
			sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction hash;
			byte[] computedMac;
			try
			{
				macKeyObject.Value = macKey;
				hash = new sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction(MacAlgorithm, ((CryptoProvider as sbx240G.SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as sbx240G.SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, macKeyObject);
				try
				{
					hash.Update(content, 0, (content != null) ? content.Length : 0);
					computedMac = hash.Finish();
				}
				finally
				{
					obj = hash;
					sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
					hash = (sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction)obj;
				}

			}
			finally
			{
				obj = macKeyObject;
				sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
				macKeyObject = (sbx240G.SBCryptoProvBuiltInHash.TElBuiltInMACKey)obj;
			}

			// The MAC covers prefix, length, data and suffix, so any change to the framing is
			// caught here before parsing.
			if (!sbx240G.SBBufferUtils.__Global.CompareContent(computedMac, storedMac))
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			
			int contentLength = (content != null) ? content.Length : 0;
			int position =  0;
			// EncryptContent makes the last prefix byte the only zero in the prefix, so the first
			// zero found marks the end of the prefix.
			while ((position < contentLength) && (content[position] != 0))
			{
				++position;
			}
			
			if (position >= contentLength)
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			
			++position;
			// After the terminator at least eight more bytes must remain for the length field. For
			// example, a 10-byte prefix leaves position 10, the length is read from bytes 10..17
			// and the payload starts at 18.
			if (position >= (contentLength - 8))
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			
			long size = sbx240G.SBBufferUtils.__Global.GetInt64FromByteArrayBE(content, position);
			// The stated length must fit in the content minus the length field and may not exceed
			// 8,388,608 bytes (8 MiB), which bounds the allocation below.
			if (size > contentLength - 8)
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			
			if (size > 8388608L)
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			
			byte[] result =  null;
			sbx240G.SBUtils.__Global.SetLength(ref result, (int)size);
			sbx240G.SBBufferUtils.__Global.SBMove(content, position + 8, result, 0, (int)size);
			return result;
		}
		
		/// <summary>
		/// Builds the plaintext as a random prefix, an 8-byte big-endian data length, the data and
		/// a random suffix, appends a keyed-hash MAC of all of that, and encrypts the result in CBC
		/// mode with PKCS5 padding. The random padding gives equal inputs different ciphertexts,
		/// and DecryptContent depends on this exact layout.
		/// </summary>
		protected internal byte[] EncryptContent(byte[] data, byte[] key, byte[] iv, byte[] macKey)
		{
			byte[] prefix =  null;
			byte[] suffix =  null;
			// Each padding length is 8 plus a value from SBRndGenerate(32u), so neither the prefix
			// nor the suffix is ever shorter than 8 bytes.
			int prefixLength =  (int)(8u + sbx240G.SBRandom.__Global.SBRndGenerate(32u));
			int suffixLength =  (int)(8u + sbx240G.SBRandom.__Global.SBRndGenerate(32u));
			sbx240G.SBUtils.__Global.SetLength(ref prefix, prefixLength);
			sbx240G.SBRandom.__Global.SBRndGenerate(prefix, 0, (prefix != null) ? prefix.Length : 0);
			int prefixSize = (prefix != null) ? prefix.Length : 0;
			// Zero bytes in the random prefix are replaced with 1, so after the next step the
			// final prefix byte is its only zero, which DecryptContent uses as the terminator.
			for (int index = 0; index < prefixSize; index++)
			{
				if (prefix[index] == 0)
				{
					prefix[index] = 1;
				}
				
			}
			
			prefix[prefixSize - 1] = 0;
			sbx240G.SBUtils.__Global.SetLength(ref suffix, suffixLength);
			sbx240G.SBRandom.__Global.SBRndGenerate(suffix, 0, (suffix != null) ? suffix.Length : 0);
			// The length is written as a big-endian 64-bit value; a null data array is recorded as
			// length 0.
			byte[] lengthBytes = sbx240G.SBBufferUtils.__Global.GetByteArrayFromInt64BE((data != null) ? data.Length : 0);
			byte[] content = sbx240G.SBBufferUtils.__Global.SBConcatArrays(sbx240G.SBBufferUtils.__Global.SBConcatArrays(prefix, lengthBytes, data), suffix);
			sbx240G.SBCryptoProvBuiltInHash.TElBuiltInMACKey macKeyObject = new sbx240G.SBCryptoProvBuiltInHash.TElBuiltInMACKey(CryptoProvider);
			sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction hash;
			byte[] mac;
			object obj;
			try
			{
				macKeyObject.Value = macKey;
				hash = new sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction(MacAlgorithm, ((CryptoProvider as sbx240G.SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as sbx240G.SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, macKeyObject);
				try
				{
					hash.Update(content, 0, (content != null) ? content.Length : 0);
					mac = hash.Finish();
				}
				finally
				{
					obj = hash;
					sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
					hash = (sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction)obj;
				}

			}
			finally
			{
				obj = macKeyObject;
				sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
				macKeyObject = (sbx240G.SBCryptoProvBuiltInHash.TElBuiltInMACKey)obj;
			}

			// The MAC is appended after the suffix; DecryptContent takes exactly MAC-size bytes
			// from the end to recover it.
			content = sbx240G.SBBufferUtils.__Global.SBConcatArrays(content, mac);
			sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = new sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(sbx240G.SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
			sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto crypto;
			try
			{
				crypto = factory.CreateInstance(EncryptionAlgorithm, sbx240G.SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC);
				if (crypto == null)
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", sbx240G.SBStrUtils.__Global.OIDToStr(EncryptionAlgorithm)));
				}
				
			}
			finally
			{
				obj = factory;
				sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
				factory = (sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)obj;
			}

			sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey symmetricKey;
			int outSize;
			byte[] encrypted =  null;
			try
			{
				symmetricKey = new sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey(CryptoProvider);
				try
				{
					symmetricKey.Value = key;
					symmetricKey.IV = iv;
					crypto.KeyMaterial = symmetricKey;
					crypto.Padding = sbx240G.SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCipherPadding.cpPKCS5;
					outSize = 0;
					int contentLength = (content != null) ? content.Length : 0;
					// Same two-call pattern as in DecryptContent: the first call's outSize sizes
					// the buffer and the second call fills it.
					crypto.Encrypt(content, 0, contentLength, ref encrypted, 0, ref outSize);
					sbx240G.SBUtils.__Global.SetLength(ref encrypted, outSize);
					crypto.Encrypt(content, 0, contentLength, ref encrypted, 0, ref outSize);
					sbx240G.SBUtils.__Global.SetLength(ref encrypted, outSize);
				}
				finally
				{
					obj = symmetricKey;
					sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
					symmetricKey = (sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoKey)obj;
				}

			}
			finally
			{
				obj = crypto;
				sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
				crypto = (sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto)obj;
			}

			return encrypted;
		}
		
		/// <summary>
		/// Stretches secret into size bytes. For each block index starting at 1, the first MAC
		/// input is derivation.h, the label and the salt followed by the index as four big-endian
		/// bytes; each of derivation.K rounds MACs the previous output, and all round outputs are
		/// XORed into that block. Blocks are joined and cut to size; for example, size 48 with a
		/// 32-byte digest gives (47 / 32) + 1 = 2 blocks, 64 bytes cut to 48.
		/// </summary>
		protected internal byte[] DeriveKeyBytes(sbx240G.hTh derivation, byte[] secret, string label, byte[] salt, int size)
		{
			byte[] block =  null;
			byte[] accumulator =  null;
			int digestSize, blockCount;
			byte[] seed, result =  null;
			try
			{
				digestSize = sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(derivation.F) >> 3;
				// For size 0 the integer division gives (-1 / 32) + 1 = 1, so one block is still
				// computed and then cut to an empty result.
				blockCount = (size - 1) / digestSize + 1;
				seed = sbx240G.SBBufferUtils.__Global.SBConcatArrays(derivation.h, sbx240G.SBStrUtils.__Global.StrToUTF8(label), salt);
				sbx240G.SBUtils.__Global.SetLength(ref result, 0);
				for (int blockIndex = 1; blockIndex <= blockCount; blockIndex++)
				{
					sbx240G.SBUtils.__Global.SetLength(ref accumulator, digestSize);
					// The accumulator is zeroed for each block, so with derivation.K equal to 0
					// every block comes out as all zeros.
					sbx240G.SBBufferUtils.__Global.FillChar(accumulator, digestSize, (byte)0, 0);
					block = sbx240G.SBBufferUtils.__Global.SBConcatArrays(seed, sbx240G.SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)blockIndex));
					for (int iteration = 0; iteration < derivation.K; iteration++)
					{
						// Each round feeds the previous MAC output back in, so after the first
						// round the seed and block index no longer enter directly.
						block = ComputeMac(derivation, secret, block);
						int blockLength = (block != null) ? block.Length : 0;
						for (int index = 0; index < blockLength; index++)
						{
							accumulator[index] = (byte)(accumulator[index] ^ block[index]);
						}
						
					}
					
					result = sbx240G.SBBufferUtils.__Global.SBConcatArrays(result, accumulator);
				}
				
				sbx240G.SBUtils.__Global.SetLength(ref result, size);
			}
			finally
			{
				// The work buffers are released even when a MAC fails.
				sbx240G.SBUtils.__Global.ReleaseArrays(ref block, ref accumulator);
			}

			return result;
		}
		
		/// <summary>
		/// Computes a keyed hash of data with the algorithm in derivation.F and key as the MAC key;
		/// it has the same provider-cast requirement as the content MAC.
		/// </summary>
		protected internal byte[] ComputeMac(sbx240G.hTh derivation, byte[] key, byte[] data)
		{
			sbx240G.SBCryptoProvBuiltInHash.TElBuiltInMACKey macKeyObject = new sbx240G.SBCryptoProvBuiltInHash.TElBuiltInMACKey(CryptoProvider);
			sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction hash;
			object obj;
			try
			{
				macKeyObject.Value = key;
				hash = new sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction(derivation.F, ((CryptoProvider as sbx240G.SBCryptoProvBuiltIn.TElBuiltInCryptoProvider).Options as sbx240G.SBCryptoProvBuiltIn.TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, null, macKeyObject);
				try
				{
					hash.Update(data, 0, (data != null) ? data.Length : 0);
					return hash.Finish();
				}
				finally
				{
					obj = hash;
					sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
					hash = (sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction)obj;
				}

			}
			finally
			{
				obj = macKeyObject;
				sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
				macKeyObject = (sbx240G.SBCryptoProvBuiltInHash.TElBuiltInMACKey)obj;
			}

		}

		/// <summary>
		/// Binds the record to a crypto provider and a container file and builds empty key info and
		/// derivation objects; f needs those objects, so they must exist before it runs.
		/// </summary>
		public hTp(SBCryptoProv.TElCustomCryptoProvider provider, sbx240G.hKz file):base()
		{
			CryptoProvider = provider;
			ContainerFile = file;
			UserData = null;
			KeyInfo = new sbx240G.hTd();
			MasterKeyDerivation = new sbx240G.hTh();
			ElementKeyDerivation = new sbx240G.hTh();
			f();
		}
		
		/// <summary>
		/// Same as the first constructor but attaches a parent. ParentProtection is assigned after
		/// f because f resets it to null.
		/// </summary>
		public hTp(SBCryptoProv.TElCustomCryptoProvider provider, sbx240G.hKz file,
			sbx240G.hTp parent):base()
		{
			CryptoProvider = provider;
			ContainerFile = file;
			UserData = null;
			KeyInfo = new sbx240G.hTd();
			MasterKeyDerivation = new sbx240G.hTh();
			ElementKeyDerivation = new sbx240G.hTh();
			f();
			ParentProtection = parent;
		}
		/// <summary>
		/// Calls f first so that MasterKey is emptied and the parent link is dropped before the
		/// owned objects are freed.
		/// </summary>
		public override void Destroy()
		{
			f();
			object obj = KeyInfo;
			sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
			KeyInfo = (sbx240G.hTd)obj;
			obj = MasterKeyDerivation;
			sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
			MasterKeyDerivation = (sbx240G.hTh)obj;
			obj = ElementKeyDerivation;
			sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
			ElementKeyDerivation = (sbx240G.hTh)obj;
			base.Destroy();
		}
		
		/// <summary>
		/// Copies protection settings from source after a reset. Arrays are duplicated with
		/// CloneArray, but ParentProtection is shared by reference, and the provider, container
		/// file and user data are left as they are.
		/// </summary>
		public void M(sbx240G.hTp source)
		{
			f();
			this.ProtectionType = source.ProtectionType;
			MasterKeyDerivation.A(source.MasterKeyDerivation);
			ElementKeyDerivation.A(source.ElementKeyDerivation);
			EncryptionAlgorithm = sbx240G.SBBufferUtils.__Global.CloneArray(source.EncryptionAlgorithm);
			EncryptionAlgorithmParams = sbx240G.SBBufferUtils.__Global.CloneArray(source.EncryptionAlgorithmParams);
			MacAlgorithm = sbx240G.SBBufferUtils.__Global.CloneArray(source.MacAlgorithm);
			PasswordHint = source.PasswordHint;
			KeyInfo.Q(source.KeyInfo);
			MasterKey = sbx240G.SBBufferUtils.__Global.CloneArray(source.MasterKey);
			ParentProtection = source.ParentProtection;
		}
		
		/// <summary>
		/// Resets every protection setting to an empty type-0 state, which also locks a type-2
		/// record by emptying MasterKey.
		/// </summary>
		public void f()
		{
			this.ProtectionType = 0;
			MasterKeyDerivation.A();
			ElementKeyDerivation.A();
			EncryptionAlgorithm = sbx240G.SBUtils.__Global.EmptyArray();
			EncryptionAlgorithmParams = sbx240G.SBUtils.__Global.EmptyArray();
			MacAlgorithm = sbx240G.SBUtils.__Global.EmptyArray();
			KeyInfo.v();
			PasswordHint = "";
			MasterKey = sbx240G.SBUtils.__Global.EmptyArray();
			ParentProtection = null;
		}
		
		/// <summary>
		/// Loads the record from ASN.1 and is the reader for k's layout. The tag must have exactly
		/// two fields with an INTEGER protection type first. Type 2 needs a constrained tag-48
		/// second field with at least five constrained tag-48 children plus an optional tag-12
		/// hint. Type 0 needs a simple tag-5 second field. Type 1 is accepted only when a parent is
		/// supplied, and its second field is not checked.
		/// </summary>
		public void j(sbx240G.SBASN1Tree.TElASN1ConstrainedTag tag, sbx240G.hTp parent)
		{
			byte[] algorithm =  null;
			byte[] parameters =  null;
			f();
			if ((tag.Count != 2) || !tag.GetField(0).CheckType(2, false))
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			}
			
			this.ProtectionType = sbx240G.SBASN1Tree.__Global.ASN1ReadInteger(tag.GetField(0));
			if (this.ProtectionType == 2)
			{
				if (!tag.GetField(1).CheckType(48, true))
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				
				sbx240G.SBASN1Tree.TElASN1ConstrainedTag sequence = tag.GetField(1);
				if ((sequence.Count < 5)
					|| !sequence.GetField(0).CheckType(48, true)
					|| !sequence.GetField(1).CheckType(48, true)
					|| !sequence.GetField(2).CheckType(48, true)
					|| !sequence.GetField(3).CheckType(48, true)
					|| !sequence.GetField(4).CheckType(48, true))
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				
				MasterKeyDerivation.W(sequence.GetField(0));
				ElementKeyDerivation.W(sequence.GetField(1));
				// The encryption algorithm keeps its parameters, while the MAC algorithm's
				// parameters read next are discarded, matching k, which writes an empty parameter
				// array for the MAC.
				if (sbx240G.SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(sequence.GetField(2), ref algorithm, ref parameters, false) != 0)
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				
				EncryptionAlgorithm = algorithm;
				EncryptionAlgorithmParams = parameters;
				if (sbx240G.SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(sequence.GetField(3), ref algorithm, ref parameters, false) != 0)
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				
				MacAlgorithm = algorithm;
				KeyInfo.f(sequence.GetField(4));
				// The hint is optional: it is read only when a sixth field exists and is a simple
				// tag 12, decoded as UTF-8.
				if ((sequence.Count >= 6) && sequence.GetField(5).CheckType(12, false))
				{
					sbx240G.SBASN1Tree.TElASN1SimpleTag hintTag = sequence.GetField(5);
					PasswordHint = sbx240G.SBStrUtils.__Global.UTF8ToStr(hintTag.Content);
				}
				
			}
			else if (this.ProtectionType == 0)
			{
				if (!tag.GetField(1).CheckType(5, false))
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				
			}
			else if ((this.ProtectionType == 1) && (parent != null))
			{
				ParentProtection = parent;
			}
			else
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			
		}
		
		/// <summary>
		/// Writes the record as a tag-48 sequence whose first field is the protection type. Type 2
		/// adds the five constrained fields and, when the hint is non-empty, a tag-12 UTF-8 hint;
		/// types 0 and 1 add a simple tag-5 field; any other type gets only the integer.
		/// </summary>
		public void k(sbx240G.SBASN1Tree.TElASN1ConstrainedTag tag)
		{
			tag.Clear();
			tag.TagId = 48;
			sbx240G.SBASN1Tree.TElASN1SimpleTag simpleTag;
			simpleTag = tag.GetField(tag.AddField(false));
			sbx240G.SBASN1Tree.__Global.ASN1WriteInteger(simpleTag, this.ProtectionType);
			if (this.ProtectionType == 2)
			{
				byte[] encryptedKey = KeyInfo.s;
				// A type-2 record with no encrypted master key cannot be saved as is; when cT on
				// the container file returns true, Y first asks for a new password and encrypts
				// the key, otherwise saving fails with 88135.
				if (((encryptedKey != null) ? encryptedKey.Length : 0) == 0)
				{
					if (ContainerFile.cT())
					{
						Y();
					}
					else
					{
						throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88135, "Protection not locked");
					}
					
				}
				
				sbx240G.SBASN1Tree.TElASN1ConstrainedTag sequence;
				sequence = tag.GetField(tag.AddField(true));
				sequence.TagId = 48;
				sbx240G.SBASN1Tree.TElASN1ConstrainedTag field;
				field = sequence.GetField(sequence.AddField(true));
				field.TagId = 48;
				MasterKeyDerivation.i(field);
				field = sequence.GetField(sequence.AddField(true));
				field.TagId = 48;
				ElementKeyDerivation.i(field);
				field = sequence.GetField(sequence.AddField(true));
				field.TagId = 48;
				sbx240G.SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(field, EncryptionAlgorithm, EncryptionAlgorithmParams, 0, true);
				field = sequence.GetField(sequence.AddField(true));
				field.TagId = 48;
				sbx240G.SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(field, MacAlgorithm, sbx240G.SBUtils.__Global.EmptyArray(), 0, true);
				field = sequence.GetField(sequence.AddField(true));
				field.TagId = 48;
				KeyInfo.A(field);
				if (((PasswordHint != null) ? PasswordHint.Length : 0) > 0)
				{
					simpleTag = sequence.GetField(sequence.AddField(false));
					simpleTag.TagId = 12;
					simpleTag.Content = sbx240G.SBStrUtils.__Global.StrToUTF8(PasswordHint);
				}
				
			}
			else if ((this.ProtectionType == 0) || (this.ProtectionType == 1))
			{
				simpleTag = tag.GetField(tag.AddField(false));
				simpleTag.TagId = 5;
			}
			
		}
		
		/// <summary>
		/// Produces the per-element key, IV and MAC key for a salt. Type 0 returns three empty
		/// arrays, type 1 asks the parent, and type 2 derives them from MasterKey with
		/// ElementKeyDerivation. Type 2 must be unlocked first, otherwise it throws "Protection
		/// locked".
		/// </summary>
		public void m(byte[] salt, ref byte[] key, ref byte[] iv, ref byte[] macKey)
		{
			int keyLength =  0;
			int blockLength =  0;
			key = sbx240G.SBUtils.__Global.EmptyArray();
			iv = sbx240G.SBUtils.__Global.EmptyArray();
			macKey = sbx240G.SBUtils.__Global.EmptyArray();
			if (this.ProtectionType == 0)
			{
				return;
			}
			else if (this.ProtectionType == 1)
			{
				sbx240G.hTp parent = ParentProtection;
				if (parent != null)
				{
					parent.m(salt, ref key, ref iv, ref macKey);
				}
				else
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
				
			}
			else if (this.ProtectionType == 2)
			{
				if (!Q())
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88129, "Protection locked");
				}
				
				sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory factory = new sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory(sbx240G.SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
				object obj;
				try
				{
					if (!factory.GetDefaultKeyAndBlockLengths(sbx240G.SBConstants.__Global.GetAlgorithmByOID(EncryptionAlgorithm, false), ref keyLength, ref blockLength))
					{
						throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", sbx240G.SBStrUtils.__Global.OIDToStr(EncryptionAlgorithm)));
					}
					
				}
				finally
				{
					obj = factory;
					sbx240G.SBUtils.__Global.FreeAndNil(ref obj);
					factory = (sbx240G.SBCryptoProvBuiltInSym.TElBuiltInSymmetricCryptoFactory)obj;
				}

				int macSize = sbx240G.SBCryptoProvBuiltInHash.TElBuiltInHashFunction.GetDigestSizeBits(MacAlgorithm) >> 3;
				// Uses the same split as the master-key unlock, keyLength bytes of key followed by
				// blockLength bytes of IV, but with the labels "encryption" and "mdc" and the
				// caller's salt.
				byte[] derived = DeriveKey(ElementKeyDerivation, MasterKey, keyLength + blockLength, "encryption", salt);
				key = sbx240G.SBBufferUtils.__Global.CloneArray(derived, 0, keyLength);
				iv = sbx240G.SBBufferUtils.__Global.CloneArray(derived, keyLength, blockLength);
				macKey = DeriveKey(ElementKeyDerivation, MasterKey, macSize, "mdc", salt);
			}
			else
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			
		}
		
		/// <summary>
		/// Replaces the password of an unlocked record. Type 0 needs nothing, type 1 passes the
		/// request to its parent, and type 2 asks RequestNewPassword and re-encrypts MasterKey
		/// through SetPassword. Q runs before the type check, so an unsupported type throws from Q.
		/// </summary>
		public void Y()
		{
			string password =  null;
			string hint =  null;
			if (!Q())
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88129, "Protection locked");
			}
			
			if (this.ProtectionType == 0)
			{
				return;
			}
			else if (this.ProtectionType == 1)
			{
				sbx240G.hTp parent = ParentProtection;
				if (parent != null)
				{
					parent.Y();
				}
				else
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
				
			}
			else if (this.ProtectionType == 2)
			{
				if (RequestNewPassword(ref password, ref hint))
				{
					SetPassword(password, hint);
				}
				else
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88131, "No password");
				}
				
			}
			else
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			
		}
		
		/// <summary>
		/// Unlocks through the container's password prompt alone: an empty password with
		/// usePassword false means the first try already comes from RequestPassword. It does
		/// nothing if already unlocked.
		/// </summary>
		public void n()
		{
			if (Q())
			{
				return;
			}
			
			if (this.ProtectionType == 1)
			{
				sbx240G.hTp parent = ParentProtection;
				if (parent != null)
				{
					parent.n();
				}
				else
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
				
			}
			else if (this.ProtectionType == 2)
			{
				UnlockPassword("", false);
			}
			else
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			
		}
		
		/// <summary>
		/// Unlocks by trying the given password first; if it fails and the container allows a
		/// retry, later attempts come from RequestPassword. It does nothing if already unlocked.
		/// </summary>
		public void c(string password)
		{
			if (Q())
			{
				return;
			}
			
			if (this.ProtectionType == 1)
			{
				sbx240G.hTp parent = ParentProtection;
				if (parent != null)
				{
					parent.c(password);
				}
				else
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
				
			}
			else if (this.ProtectionType == 2)
			{
				UnlockPassword(password, true);
			}
			else
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			
		}
		
		/// <summary>
		/// Reports whether keys are available: always true for type 0, the parent's answer for type
		/// 1, and a non-empty MasterKey for type 2. A type-1 record without a parent throws instead
		/// of returning false.
		/// </summary>
		public bool Q()
		{
			if (this.ProtectionType == 0)
			{
				return true;
			}
			else if (this.ProtectionType == 1)
			{
				sbx240G.hTp parent = ParentProtection;
				if (parent != null)
				{
					return parent.Q();
				}
				else
				{
					throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
				
			}
			else if (this.ProtectionType == 2)
			{
				byte[] masterKey = MasterKey;
				return ((masterKey != null) ? masterKey.Length : 0) > 0;
			}
			else
			{
				throw new sbx240G.SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
			
		}
		public int h() => this.ProtectionType;

		/// <summary>
		/// Decrypts the master key ciphertext that SetPassword stored in KeyInfo.s, using keys
		/// derived from a candidate password.
		/// </summary>
		private byte[] DecryptMasterKey(byte[] key, byte[] iv, byte[] macKey)
		{
			return DecryptContent(KeyInfo.s, key, iv, macKey);
		}
		
	} // TElBuiltInCryptoKeyContainerFileProtectionInfo
	
}
