/*
 * Manages how a key container file protects its contents. There are three schemes: no protection
 * (type 0), protection taken from a parent instance (type 1), or a master key wrapped under a
 * password (type 2). For type 2, RunKeyDerivation stretches the password with a stored salt into a
 * cipher key, an IV and a MAC key, and these unwrap the master key. GetElementKeys then derives
 * per-element keys from that master key and a salt supplied by the caller. EncryptContent and
 * DecryptContent share one framing, which is CBC-encrypted with PKCS5 padding: a random nonzero
 * prefix ending in a zero byte, an 8-byte big-endian length, the data, a random suffix, then a
 * MAC. Type 2 must be unlocked before GetElementKeys or ChangePassword, type 1 calls are forwarded
 * up the ParentProtection chain, and LoadFromTag and SaveToTag read and write the settings as
 * ASN.1.
 */
namespace velsaNo
{
	using System;
	using SBASN1Tree;
	using SBCryptoProvBuiltIn;
	using SBCryptoProvBuiltInHash;
	using SBCryptoProvBuiltInSym;

	/// <summary>
	/// Owns the two derivation objects and the master key info created in the constructors, and
	/// Destroy frees all three.
	/// </summary>
	internal sealed class JwU : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Selects the scheme: 0 is none, 1 forwards to ParentProtection, 2 is a password-wrapped
		/// master key; for any other value IsUnlocked, Unlock and GetElementKeys throw 88126.
		/// </summary>
		protected internal int ProtectionType;

		/// <summary>
		/// Parameters for stretching the password into the keys that wrap the master key;
		/// UnlockPassword and SetPassword pass them to RunKeyDerivation.
		/// </summary>
		protected internal JNz MasterKeyDerivation;

		/// <summary>
		/// Parameters for deriving per-element keys from MasterKey in GetElementKeys.
		/// </summary>
		protected internal JNz ElementKeyDerivation;

		/// <summary>
		/// Cipher OID, always run in CBC mode; its default key and block lengths set how many bytes
		/// of key and IV are derived.
		/// </summary>
		protected internal byte[] EncryptionAlgorithm;

		protected internal byte[] EncryptionAlgorithmParams;

		/// <summary>
		/// Keyed-hash OID; its digest size in bytes is both the MAC key length and the length of
		/// the MAC appended to encrypted content.
		/// </summary>
		protected internal byte[] MacAlgorithm;

		protected internal JNa MasterKeyInfo;

		protected internal string PasswordHint;

		/// <summary>
		/// Plaintext master key. For type 2, an empty array means locked (see IsUnlocked);
		/// UnlockPassword fills it.
		/// </summary>
		protected internal byte[] MasterKey;

		/// <summary>
		/// Read only when ProtectionType is 1. It is not owned, so Reset and Destroy only drop the
		/// reference.
		/// </summary>
		protected internal JwU ParentProtection;

		protected internal SBCryptoProv.TElCustomCryptoProvider CryptoProvider;

		protected internal JNX Callbacks;

		/// <summary>
		/// Passed to every callback; both constructors set it to null and this class never assigns
		/// it otherwise.
		/// </summary>
		protected internal JNo Owner;

		/// <summary>
		/// Reorders the arguments for RunKeyDerivation. The label separates outputs drawn from the
		/// same secret and salt, e.g. "masterkey" and "mastermdc" from one password.
		/// </summary>
		protected internal byte[] DeriveKey(JNz derivation, byte[] secret, int length, string label, byte[] salt)
		{
			return RunKeyDerivation(derivation, secret, label, salt, length);
		}

		/// <summary>
		/// Recovers MasterKey from its wrapped copy. When usePassword is true the given password is
		/// tried first, and every later attempt comes from RequestPassword. The loop ends when a
		/// decrypt succeeds, the callback supplies no password, or RequestRetry declines.
		/// </summary>
		protected internal void UnlockPassword(string password, bool usePassword)
		{
			string currentPassword = null;
			int keyLength = 0;
			int blockLength = 0;
			TElBuiltInSymmetricCryptoFactory factory = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
			object freed;
			try
			{
				// The cipher's key and block lengths decide how much to derive: a 32-byte key with
				// a 16-byte block gives 48 derived bytes, split into key and IV.
				if (!factory.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(EncryptionAlgorithm, false), ref keyLength, ref blockLength))
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", new object[1] { SBStrUtils.__Global.OIDToStr(EncryptionAlgorithm) }));
				}
			}
			finally
			{
				freed = factory;
				SBUtils.__Global.FreeAndNil(ref freed);
				factory = (TElBuiltInSymmetricCryptoFactory)freed;
			}
			// Digest bits shifted down by 3 give bytes; a 256-bit digest gives a 32-byte MAC key.
			int macKeyLength = TElBuiltInHashFunction.GetDigestSizeBits(MacAlgorithm) >> 3;
			bool unlocked = false;
			byte[] passwordBytes = null;
			byte[] derived = null;
			do
			{
				if (usePassword)
				{
					currentPassword = password;
					// Clearing the flag sends any retry through RequestPassword instead of reusing
					// the same password.
					usePassword = false;
				}
				else if (!RequestPassword(ref currentPassword))
				{
					// With no password from the callback, or no callbacks at all, unlocked stays
					// false and the check after the loop throws.
					break;
				}
				try
				{
					try
					{
						passwordBytes = SBStrUtils.__Global.StrToUTF8(currentPassword);
						// The salt is MasterKeyInfo.C, which SetPassword fills with the salt it
						// used when wrapping.
						derived = DeriveKey(MasterKeyDerivation, passwordBytes, keyLength + blockLength, "masterkey", MasterKeyInfo.C);
						byte[] key = SBBufferUtils.__Global.CloneArray(derived, 0, keyLength);
						byte[] iv = SBBufferUtils.__Global.CloneArray(derived, keyLength, blockLength);
						// A separate label gives an independent MAC key from the same password and
						// salt.
						byte[] macKey = DeriveKey(MasterKeyDerivation, passwordBytes, macKeyLength, "mastermdc", MasterKeyInfo.C);
						// A wrong password fails DecryptContent's checks and throws into the catch
						// below; MasterKey keeps its previous value because the assignment is
						// skipped.
						MasterKey = DecryptMasterKey(key, iv, macKey);
						unlocked = true;
					}
					finally
					{
						// Password bytes and derived material are released on every path, success
						// or failure.
						SBUtils.__Global.ReleaseArray(ref passwordBytes, true);
						SBUtils.__Global.ReleaseArray(ref derived, true);
					}
				}
				catch (System.Exception ex)
				{
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNoDump)
					{
						SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileProtectionInfo", "UnlockPassword", ex);
					}
					// Declining a retry turns the failure into 88139 instead of looping again.
					if (!RequestRetry())
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88139, "Invalid password");
					}
				}
			}
			while (!unlocked);
			// Reached only through the break, when no password was obtained.
			if (!unlocked)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88139, "Invalid password");
			}
		}

		/// <summary>
		/// Rewraps the current MasterKey under a new password, using a fresh 16-byte random salt
		/// and the same two labels as UnlockPassword. The ciphertext and salt are then stored in
		/// MasterKeyInfo. MasterKey must already be loaded, which ChangePassword checks before
		/// calling.
		/// </summary>
		protected internal void SetPassword(string password, string hint)
		{
			int keyLength = 0;
			int blockLength = 0;
			byte[] salt = null;
			byte[] passwordBytes = null;
			byte[] derived = null;
			try
			{
				passwordBytes = SBStrUtils.__Global.StrToUTF8(password);
				TElBuiltInSymmetricCryptoFactory factory = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
				object freed;
				try
				{
					if (!factory.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(EncryptionAlgorithm, false), ref keyLength, ref blockLength))
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", new object[1] { SBStrUtils.__Global.OIDToStr(EncryptionAlgorithm) }));
					}
				}
				finally
				{
					freed = factory;
					SBUtils.__Global.FreeAndNil(ref freed);
					factory = (TElBuiltInSymmetricCryptoFactory)freed;
				}
				int macKeyLength = TElBuiltInHashFunction.GetDigestSizeBits(MacAlgorithm) >> 3;
				// A new salt on every call, so wrapping the same master key twice yields different
				// ciphertext.
				SBUtils.__Global.SetLength(ref salt, 16);
				SBRandom.__Global.SBRndGenerate(salt, 0, salt != null ? salt.Length : 0);
				derived = DeriveKey(MasterKeyDerivation, passwordBytes, keyLength + blockLength, "masterkey", salt);
				byte[] key = SBBufferUtils.__Global.CloneArray(derived, 0, keyLength);
				byte[] iv = SBBufferUtils.__Global.CloneArray(derived, keyLength, blockLength);
				byte[] macKey = DeriveKey(MasterKeyDerivation, passwordBytes, macKeyLength, "mastermdc", salt);
				// J and C change only after EncryptMasterKey returns, so an exception leaves the
				// old wrapped key and salt in place.
				MasterKeyInfo.J = EncryptMasterKey(key, iv, macKey);
				MasterKeyInfo.C = salt;
				PasswordHint = hint;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref passwordBytes, true);
				SBUtils.__Global.ReleaseArray(ref derived, true);
			}
		}

		/// <summary>
		/// Returns false when no callbacks object is set, which ChangePassword reports as 88131.
		/// </summary>
		protected internal bool RequestNewPassword(ref string password, ref string hint)
		{
			if (Callbacks != null)
			{
				return Callbacks.W(Owner, this, ref password, ref hint);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns false without callbacks, so UnlockPassword stops after the first attempt.
		/// </summary>
		protected internal bool RequestPassword(ref string password)
		{
			if (Callbacks != null)
			{
				return Callbacks.U(Owner, this, ref password);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns false without callbacks, so a wrong password fails at once.
		/// </summary>
		protected internal bool RequestRetry()
		{
			if (Callbacks != null)
			{
				return Callbacks.f(Owner, this);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Wraps the in-memory MasterKey with the same framing used for element content.
		/// </summary>
		protected internal byte[] EncryptMasterKey(byte[] key, byte[] iv, byte[] macKey)
		{
			return EncryptContent(MasterKey, key, iv, macKey);
		}

		/// <summary>
		/// Reverses EncryptContent: decrypts, splits off the trailing MAC and verifies it, skips
		/// the prefix up to its zero byte, then reads the 8-byte length and copies that many bytes.
		/// Example: 94 decrypted bytes with a 32-byte MAC leave 62 content bytes. A zero at index 9
		/// moves index to 10, bytes 10–17 give a length of 32, and bytes 18–49 are returned.
		/// </summary>
		protected internal byte[] DecryptContent(byte[] data, byte[] key, byte[] iv, byte[] macKey)
		{
			byte[] plain = null;
			TElBuiltInSymmetricCryptoFactory factory;
			TElBuiltInSymmetricCrypto crypto;
			object freed;
			TElBuiltInSymmetricCryptoKey cryptoKey;
			int outSize;
			int dataLength = data != null ? data.Length : 0;
			try
			{
				factory = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
				try
				{
					crypto = factory.CreateInstance(EncryptionAlgorithm, TSBBuiltInSymmetricCryptoMode.cmCBC);
					if (crypto == null)
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", new object[1] { SBStrUtils.__Global.OIDToStr(EncryptionAlgorithm) }));
					}
				}
				finally
				{
					freed = factory;
					SBUtils.__Global.FreeAndNil(ref freed);
					factory = (TElBuiltInSymmetricCryptoFactory)freed;
				}
				try
				{
					cryptoKey = new TElBuiltInSymmetricCryptoKey(CryptoProvider);
					try
					{
						cryptoKey.Value = key;
						cryptoKey.IV = iv;
						crypto.KeyMaterial = cryptoKey;
						crypto.Padding = TSBBuiltInSymmetricCipherPadding.cpPKCS5;
						outSize = 0;
						// The first call sets outSize, the array is grown to it, the second call
						// writes the plaintext, and the last SetLength trims to the bytes actually
						// produced.
						crypto.Decrypt(data, 0, dataLength, ref plain, 0, ref outSize);
						SBUtils.__Global.SetLength(ref plain, outSize);
						crypto.Decrypt(data, 0, dataLength, ref plain, 0, ref outSize);
						SBUtils.__Global.SetLength(ref plain, outSize);
					}
					finally
					{
						freed = cryptoKey;
						SBUtils.__Global.FreeAndNil(ref freed);
						cryptoKey = (TElBuiltInSymmetricCryptoKey)freed;
					}
				}
				finally
				{
					freed = crypto;
					SBUtils.__Global.FreeAndNil(ref freed);
					crypto = (TElBuiltInSymmetricCrypto)freed;
				}
			}
			catch (System.Exception ex)
			{
				// Every failure in the block above, including the unsupported-algorithm error, is
				// rethrown as 88130; the original exception only goes to the dumper.
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNoDump)
				{
					SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileProtectionInfo", "DecryptContent", ex);
				}
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			int macLength = TElBuiltInHashFunction.GetDigestSizeBits(MacAlgorithm) >> 3;
			int plainLength = plain != null ? plain.Length : 0;
			// Too short to hold even the MAC.
			if (macLength > plainLength)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			byte[] content = SBBufferUtils.__Global.CloneArray(plain, 0, plainLength - macLength);
			byte[] storedMac = SBBufferUtils.__Global.CloneArray(plain, plainLength - macLength, macLength);
			TElBuiltInMACKey macKeyObject = new TElBuiltInMACKey(CryptoProvider);
			TElBuiltInHashFunction hash;
			byte[] calculatedMac;
			try
			{
				macKeyObject.Value = macKey;
				// The MAC uses the provider's hardware policy, while the cipher factory is fixed
				// to hcupAuto.
				hash = new TElBuiltInHashFunction(MacAlgorithm, ((CryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, (SBCryptoProv.TElCPParameters)null, macKeyObject);
				try
				{
					hash.Update(content, 0, content != null ? content.Length : 0);
					calculatedMac = hash.Finish();
				}
				finally
				{
					freed = hash;
					SBUtils.__Global.FreeAndNil(ref freed);
					hash = (TElBuiltInHashFunction)freed;
				}
			}
			finally
			{
				freed = macKeyObject;
				SBUtils.__Global.FreeAndNil(ref freed);
				macKeyObject = (TElBuiltInMACKey)freed;
			}
			// A mismatch here is the usual outcome of a wrong key.
			if (!SBBufferUtils.__Global.CompareContent(calculatedMac, storedMac))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			int contentLength = content != null ? content.Length : 0;
			int index = 0;
			// The prefix holds only nonzero bytes followed by one zero, so the first zero marks
			// where the prefix ends.
			while (index < contentLength && content[index] != 0)
			{
				index++;
			}
			// No zero byte means the framing is broken.
			if (index >= contentLength)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			index++;
			// More than 8 bytes must follow the separator for the length field to fit.
			if (index >= contentLength - 8)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			long length = SBBufferUtils.__Global.GetInt64FromByteArrayBE(content, index);
			// The declared length is checked against the content size and against a cap of 8388608
			// bytes before any buffer is allocated.
			if (length > contentLength - 8)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			if (length > 8388608L)
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
			}
			byte[] result = null;
			SBUtils.__Global.SetLength(ref result, (int)length);
			// Data starts right after the 8-byte length; the random suffix behind it is dropped.
			SBBufferUtils.__Global.SBMove(content, index + 8, result, 0, (int)length);
			return result;
		}

		/// <summary>
		/// Builds prefix, length, data and suffix, appends a keyed MAC of that buffer, then
		/// encrypts it all in CBC mode with PKCS5 padding. Example: 32 data bytes, a 10-byte
		/// prefix, a 12-byte suffix and a 32-byte MAC give 94 bytes, padded to 96 for a 16-byte
		/// block.
		/// </summary>
		protected internal byte[] EncryptContent(byte[] data, byte[] key, byte[] iv, byte[] macKey)
		{
			byte[] prefix = null;
			byte[] suffix = null;
			// Each length is 8 plus a random amount from SBRndGenerate(32u), so equal inputs give
			// ciphertexts of varying size.
			int prefixLength = (int)(8u + SBRandom.__Global.SBRndGenerate(32u));
			int suffixLength = (int)(8u + SBRandom.__Global.SBRndGenerate(32u));
			SBUtils.__Global.SetLength(ref prefix, prefixLength);
			SBRandom.__Global.SBRndGenerate(prefix, 0, prefix != null ? prefix.Length : 0);
			int count = prefix != null ? prefix.Length : 0;
			// Zeros become 1 so that the terminator written next is the only zero; DecryptContent
			// relies on this to find the end of the prefix.
			for (int index = 0; index < count; index++)
			{
				if (prefix[index] == 0)
				{
					prefix[index] = 1;
				}
			}
			prefix[count - 1] = 0;
			SBUtils.__Global.SetLength(ref suffix, suffixLength);
			SBRandom.__Global.SBRndGenerate(suffix, 0, suffix != null ? suffix.Length : 0);
			// The stored data length lets the decryptor separate the data from the random suffix.
			byte[] lengthBytes = SBBufferUtils.__Global.GetByteArrayFromInt64BE(data != null ? data.Length : 0);
			byte[] buffer = SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.SBConcatArrays(prefix, lengthBytes, data), suffix);
			TElBuiltInMACKey macKeyObject = new TElBuiltInMACKey(CryptoProvider);
			TElBuiltInHashFunction hash;
			byte[] mac;
			object freed;
			try
			{
				macKeyObject.Value = macKey;
				hash = new TElBuiltInHashFunction(MacAlgorithm, ((CryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, (SBCryptoProv.TElCPParameters)null, macKeyObject);
				try
				{
					hash.Update(buffer, 0, buffer != null ? buffer.Length : 0);
					mac = hash.Finish();
				}
				finally
				{
					freed = hash;
					SBUtils.__Global.FreeAndNil(ref freed);
					hash = (TElBuiltInHashFunction)freed;
				}
			}
			finally
			{
				freed = macKeyObject;
				SBUtils.__Global.FreeAndNil(ref freed);
				macKeyObject = (TElBuiltInMACKey)freed;
			}
			// The MAC is placed inside the encryption at the very end, where DecryptContent looks
			// for it.
			buffer = SBBufferUtils.__Global.SBConcatArrays(buffer, mac);
			TElBuiltInSymmetricCryptoFactory factory = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
			TElBuiltInSymmetricCrypto crypto;
			try
			{
				crypto = factory.CreateInstance(EncryptionAlgorithm, TSBBuiltInSymmetricCryptoMode.cmCBC);
				if (crypto == null)
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", new object[1] { SBStrUtils.__Global.OIDToStr(EncryptionAlgorithm) }));
				}
			}
			finally
			{
				freed = factory;
				SBUtils.__Global.FreeAndNil(ref freed);
				factory = (TElBuiltInSymmetricCryptoFactory)freed;
			}
			TElBuiltInSymmetricCryptoKey cryptoKey;
			int outSize;
			byte[] encrypted = null;
			int bufferLength = buffer != null ? buffer.Length : 0;
			try
			{
				cryptoKey = new TElBuiltInSymmetricCryptoKey(CryptoProvider);
				try
				{
					cryptoKey.Value = key;
					cryptoKey.IV = iv;
					crypto.KeyMaterial = cryptoKey;
					crypto.Padding = TSBBuiltInSymmetricCipherPadding.cpPKCS5;
					outSize = 0;
					// Same two-call sizing as in DecryptContent: size, grow, encrypt, trim.
					crypto.Encrypt(buffer, 0, bufferLength, ref encrypted, 0, ref outSize);
					SBUtils.__Global.SetLength(ref encrypted, outSize);
					crypto.Encrypt(buffer, 0, bufferLength, ref encrypted, 0, ref outSize);
					SBUtils.__Global.SetLength(ref encrypted, outSize);
				}
				finally
				{
					freed = cryptoKey;
					SBUtils.__Global.FreeAndNil(ref freed);
					cryptoKey = (TElBuiltInSymmetricCryptoKey)freed;
				}
			}
			finally
			{
				freed = crypto;
				SBUtils.__Global.FreeAndNil(ref freed);
				crypto = (TElBuiltInSymmetricCrypto)freed;
			}
			return encrypted;
		}

		/// <summary>
		/// Produces length bytes in digest-sized blocks. Each block's input is a seed
		/// (derivation.y, label, salt) plus a 4-byte big-endian counter starting at 1. That input
		/// is keyed-hashed with secret derivation.u times, and every round's output is XORed into
		/// an accumulator. The accumulators are concatenated and cut to length.
		/// </summary>
		protected internal byte[] RunKeyDerivation(JNz derivation, byte[] secret, string label, byte[] salt, int length)
		{
			byte[] block = null;
			byte[] accumulator = null;
			int digestLength, blockCount;
			byte[] seed, result = null;
			try
			{
				digestLength = TElBuiltInHashFunction.GetDigestSizeBits(derivation.l) >> 3;
				// Ceiling division: a 32-byte digest and length 48 give 47/32+1 = 2 blocks. For
				// length 0, C# truncation gives -1/32+1 = 1, so one block is still computed and
				// then cut to nothing.
				blockCount = (length - 1) / digestLength + 1;
				// Label and salt are bound into every block input, so different labels give
				// unrelated outputs.
				seed = SBBufferUtils.__Global.SBConcatArrays(derivation.y, SBStrUtils.__Global.StrToUTF8(label), salt);
				SBUtils.__Global.SetLength(ref result, 0);
				for (int blockIndex = 1; blockIndex <= blockCount; blockIndex++)
				{
					SBUtils.__Global.SetLength(ref accumulator, digestLength);
					// The accumulator is zeroed for each block, so a block XORs only its own
					// rounds.
					SBBufferUtils.__Global.FillChar(accumulator, digestLength, (byte)0, 0);
					block = SBBufferUtils.__Global.SBConcatArrays(seed, SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)blockIndex));
					int iterations = derivation.u;
					for (int iteration = 0; iteration < iterations; iteration++)
					{
						// Each round hashes the previous round's output; the first round hashes
						// the seed plus counter.
						block = ComputeMac(derivation, secret, block);
						int blockLength = block != null ? block.Length : 0;
						for (int index = 0; index < blockLength; index++)
						{
							accumulator[index] = (byte)(accumulator[index] ^ block[index]);
						}
					}
					result = SBBufferUtils.__Global.SBConcatArrays(result, accumulator);
				}
				// Drops the surplus bytes of the last block, e.g. 64 down to 48.
				SBUtils.__Global.SetLength(ref result, length);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref block, ref accumulator);
			}
			return result;
		}

		/// <summary>
		/// Runs one keyed-hash pass over data with key, using the algorithm given by derivation.l;
		/// the key and hash objects are freed on every path.
		/// </summary>
		protected internal byte[] ComputeMac(JNz derivation, byte[] key, byte[] data)
		{
			TElBuiltInMACKey macKeyObject = new TElBuiltInMACKey(CryptoProvider);
			TElBuiltInHashFunction hash;
			object freed;
			try
			{
				macKeyObject.Value = key;
				hash = new TElBuiltInHashFunction(derivation.l, ((CryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).HardwareCryptoUsePolicy, (SBCryptoProv.TElCPParameters)null, macKeyObject);
				try
				{
					hash.Update(data, 0, data != null ? data.Length : 0);
					return hash.Finish();
				}
				finally
				{
					freed = hash;
					SBUtils.__Global.FreeAndNil(ref freed);
					hash = (TElBuiltInHashFunction)freed;
				}
			}
			finally
			{
				freed = macKeyObject;
				SBUtils.__Global.FreeAndNil(ref freed);
				macKeyObject = (TElBuiltInMACKey)freed;
			}
		}

		/// <summary>
		/// Creates the owned derivation and master-key info objects before Reset, since Reset calls
		/// into them.
		/// </summary>
		public JwU(SBCryptoProv.TElCustomCryptoProvider cryptoProvider, JNX callbacks)
		{
			CryptoProvider = cryptoProvider;
			Callbacks = callbacks;
			Owner = null;
			MasterKeyInfo = new JNa();
			MasterKeyDerivation = new JNz();
			ElementKeyDerivation = new JNz();
			Reset();
		}

		public JwU(SBCryptoProv.TElCustomCryptoProvider cryptoProvider, JNX callbacks, JwU parent)
		{
			CryptoProvider = cryptoProvider;
			Callbacks = callbacks;
			Owner = null;
			MasterKeyInfo = new JNa();
			MasterKeyDerivation = new JNz();
			ElementKeyDerivation = new JNz();
			Reset();
			// Assigned after Reset because Reset clears ParentProtection.
			ParentProtection = parent;
		}

		/// <summary>
		/// Reset first drops the master key and the parent reference, then the three owned objects
		/// are freed before the base Destroy runs.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			object freed = MasterKeyInfo;
			SBUtils.__Global.FreeAndNil(ref freed);
			MasterKeyInfo = (JNa)freed;
			freed = MasterKeyDerivation;
			SBUtils.__Global.FreeAndNil(ref freed);
			MasterKeyDerivation = (JNz)freed;
			freed = ElementKeyDerivation;
			SBUtils.__Global.FreeAndNil(ref freed);
			ElementKeyDerivation = (JNz)freed;
			base.Destroy();
		}

		/// <summary>
		/// Copies the settings and any unlocked master key from source. Byte arrays are cloned and
		/// the owned objects are filled through their own copy calls. ParentProtection is shared,
		/// not copied, and this instance keeps its own provider, callbacks and owner.
		/// </summary>
		public void Assign(JwU source)
		{
			Reset();
			ProtectionType = source.ProtectionType;
			MasterKeyDerivation.f(source.MasterKeyDerivation);
			ElementKeyDerivation.f(source.ElementKeyDerivation);
			EncryptionAlgorithm = SBBufferUtils.__Global.CloneArray(source.EncryptionAlgorithm);
			EncryptionAlgorithmParams = SBBufferUtils.__Global.CloneArray(source.EncryptionAlgorithmParams);
			MacAlgorithm = SBBufferUtils.__Global.CloneArray(source.MacAlgorithm);
			PasswordHint = source.PasswordHint;
			MasterKeyInfo.e(source.MasterKeyInfo);
			MasterKey = SBBufferUtils.__Global.CloneArray(source.MasterKey);
			ParentProtection = source.ParentProtection;
		}

		/// <summary>
		/// Returns to type 0 with empty algorithms, hint and master key; a type 2 instance set up
		/// afterwards therefore starts locked.
		/// </summary>
		public void Reset()
		{
			ProtectionType = 0;
			MasterKeyDerivation.K();
			ElementKeyDerivation.K();
			EncryptionAlgorithm = SBUtils.__Global.EmptyArray();
			EncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
			MacAlgorithm = SBUtils.__Global.EmptyArray();
			MasterKeyInfo.L();
			PasswordHint = "";
			MasterKey = SBUtils.__Global.EmptyArray();
			ParentProtection = null;
		}

		/// <summary>
		/// Expects a two-field SEQUENCE whose first field is an INTEGER protection type. For type 2
		/// the second field is a SEQUENCE of five SEQUENCEs (two derivations, cipher and MAC
		/// algorithm identifiers, wrapped master key), optionally followed by a UTF8String hint.
		/// For type 0 the second field is a NULL. MasterKey is left empty, so a loaded type 2
		/// starts locked.
		/// </summary>
		public void LoadFromTag(TElASN1ConstrainedTag tag, JwU parent)
		{
			byte[] algorithm = null;
			byte[] parameters = null;
			Reset();
			if (tag.Count != 2 || !tag.GetField(0).CheckType(2, false))
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
			}
			ProtectionType = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)tag.GetField(0));
			if (ProtectionType == 2)
			{
				if (!tag.GetField(1).CheckType(48, true))
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				TElASN1ConstrainedTag info = (TElASN1ConstrainedTag)tag.GetField(1);
				if (info.Count < 5
					|| !info.GetField(0).CheckType(48, true)
					|| !info.GetField(1).CheckType(48, true)
					|| !info.GetField(2).CheckType(48, true)
					|| !info.GetField(3).CheckType(48, true)
					|| !info.GetField(4).CheckType(48, true))
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				MasterKeyDerivation.q((TElASN1ConstrainedTag)info.GetField(0));
				ElementKeyDerivation.q((TElASN1ConstrainedTag)info.GetField(1));
				if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(info.GetField(2), ref algorithm, ref parameters, false) != 0)
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				EncryptionAlgorithm = algorithm;
				EncryptionAlgorithmParams = parameters;
				if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(info.GetField(3), ref algorithm, ref parameters, false) != 0)
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				// The MAC parameters read here are not kept; SaveToTag writes this identifier with
				// empty parameters.
				MacAlgorithm = algorithm;
				MasterKeyInfo.f((TElASN1ConstrainedTag)info.GetField(4));
				if (info.Count >= 6 && info.GetField(5).CheckType(12, false))
				{
					PasswordHint = SBStrUtils.__Global.UTF8ToStr(((TElASN1SimpleTag)info.GetField(5)).Content);
				}
			}
			else if (ProtectionType == 0)
			{
				if (!tag.GetField(1).CheckType(5, false))
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
			}
			else if (ProtectionType == 1 && parent != null)
			{
				// Type 1 keeps only the parent reference; the second field is not examined.
				ParentProtection = parent;
			}
			else
			{
				// Also reached for type 1 when no parent is passed.
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}

		/// <summary>
		/// Writes the layout that LoadFromTag reads. Types 0 and 1 get a NULL second field, and any
		/// other type writes only the INTEGER.
		/// </summary>
		public void SaveToTag(TElASN1ConstrainedTag tag)
		{
			tag.Clear();
			tag.TagId = 48;
			TElASN1SimpleTag simpleTag = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
			SBASN1Tree.__Global.ASN1WriteInteger(simpleTag, ProtectionType);
			if (ProtectionType == 2)
			{
				byte[] encryptedMasterKey = MasterKeyInfo.J;
				int encryptedLength = encryptedMasterKey != null ? encryptedMasterKey.Length : 0;
				if (encryptedLength == 0)
				{
					// When nothing is wrapped yet, Callbacks.ff decides whether ChangePassword
					// runs; that prompts for a password and fills MasterKeyInfo.J before the
					// fields below are written.
					if (Callbacks.ff())
					{
						ChangePassword();
					}
					else
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88135, "Protection not locked");
					}
				}
				TElASN1ConstrainedTag info = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
				info.TagId = 48;
				TElASN1ConstrainedTag item = (TElASN1ConstrainedTag)info.GetField(info.AddField(true));
				item.TagId = 48;
				MasterKeyDerivation.P(item);
				item = (TElASN1ConstrainedTag)info.GetField(info.AddField(true));
				item.TagId = 48;
				ElementKeyDerivation.P(item);
				item = (TElASN1ConstrainedTag)info.GetField(info.AddField(true));
				item.TagId = 48;
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(item, EncryptionAlgorithm, EncryptionAlgorithmParams, 0, true);
				item = (TElASN1ConstrainedTag)info.GetField(info.AddField(true));
				item.TagId = 48;
				SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(item, MacAlgorithm, SBUtils.__Global.EmptyArray(), 0, true);
				item = (TElASN1ConstrainedTag)info.GetField(info.AddField(true));
				item.TagId = 48;
				MasterKeyInfo.s(item);
				// The hint is written only when non-empty, matching the optional field LoadFromTag
				// accepts.
				int hintLength = PasswordHint != null ? PasswordHint.Length : 0;
				if (hintLength > 0)
				{
					simpleTag = (TElASN1SimpleTag)info.GetField(info.AddField(false));
					simpleTag.TagId = 12;
					simpleTag.Content = SBStrUtils.__Global.StrToUTF8(PasswordHint);
				}
			}
			else if (ProtectionType == 0 || ProtectionType == 1)
			{
				simpleTag = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
				simpleTag.TagId = 5;
			}
		}

		/// <summary>
		/// Derives the per-element cipher key, IV and MAC key from MasterKey and the element's
		/// salt, using the labels "encryption" and "mdc". The outputs start empty and stay empty
		/// for type 0, type 1 takes its parent's keys, and type 2 throws 88129 unless unlocked.
		/// </summary>
		public void GetElementKeys(byte[] salt, ref byte[] key, ref byte[] iv, ref byte[] macKey)
		{
			int keyLength = 0;
			int blockLength = 0;
			key = SBUtils.__Global.EmptyArray();
			iv = SBUtils.__Global.EmptyArray();
			macKey = SBUtils.__Global.EmptyArray();
			if (ProtectionType == 0)
			{
				return;
			}
			if (ProtectionType == 1)
			{
				JwU parent = ParentProtection;
				if (parent != null)
				{
					parent.GetElementKeys(salt, ref key, ref iv, ref macKey);
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (ProtectionType == 2)
			{
				if (!IsUnlocked())
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88129, "Protection locked");
				}
				TElBuiltInSymmetricCryptoFactory factory = new TElBuiltInSymmetricCryptoFactory(TSBHardwareCryptoUsePolicy.hcupAuto);
				object freed;
				try
				{
					if (!factory.GetDefaultKeyAndBlockLengths(SBConstants.__Global.GetAlgorithmByOID(EncryptionAlgorithm, false), ref keyLength, ref blockLength))
					{
						throw new EElBuiltInCryptoKeyContainerFileError(88081, string.Format("Unsupported algorithm ({0})", new object[1] { SBStrUtils.__Global.OIDToStr(EncryptionAlgorithm) }));
					}
				}
				finally
				{
					freed = factory;
					SBUtils.__Global.FreeAndNil(ref freed);
					factory = (TElBuiltInSymmetricCryptoFactory)freed;
				}
				int macKeyLength = TElBuiltInHashFunction.GetDigestSizeBits(MacAlgorithm) >> 3;
				// Same split as for the master key: keyLength bytes of key, then blockLength bytes
				// of IV.
				byte[] derived = DeriveKey(ElementKeyDerivation, MasterKey, keyLength + blockLength, "encryption", salt);
				key = SBBufferUtils.__Global.CloneArray(derived, 0, keyLength);
				iv = SBBufferUtils.__Global.CloneArray(derived, keyLength, blockLength);
				macKey = DeriveKey(ElementKeyDerivation, MasterKey, macKeyLength, "mdc", salt);
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}

		/// <summary>
		/// Requires the unlocked state because SetPassword rewraps the in-memory MasterKey. Type 2
		/// asks RequestNewPassword for a password and hint and throws 88131 on refusal; type 1
		/// forwards to the parent.
		/// </summary>
		public void ChangePassword()
		{
			string password = null;
			string hint = null;
			if (!IsUnlocked())
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88129, "Protection locked");
			}
			if (ProtectionType == 0)
			{
				return;
			}
			if (ProtectionType == 1)
			{
				JwU parent = ParentProtection;
				if (parent != null)
				{
					parent.ChangePassword();
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (ProtectionType == 2)
			{
				if (RequestNewPassword(ref password, ref hint))
				{
					SetPassword(password, hint);
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88131, "No password");
				}
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}

		/// <summary>
		/// Returns early when already unlocked, which covers type 0 as well. Type 2 goes straight
		/// to prompting because usePassword is false, so the empty string is never tried.
		/// </summary>
		public void Unlock()
		{
			if (IsUnlocked())
			{
				return;
			}
			if (ProtectionType == 1)
			{
				JwU parent = ParentProtection;
				if (parent != null)
				{
					parent.Unlock();
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (ProtectionType == 2)
			{
				UnlockPassword("", false);
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}

		/// <summary>
		/// Tries password once, then falls back to the prompt-and-retry loop in UnlockPassword.
		/// </summary>
		public void Unlock(string password)
		{
			if (IsUnlocked())
			{
				return;
			}
			if (ProtectionType == 1)
			{
				JwU parent = ParentProtection;
				if (parent != null)
				{
					parent.Unlock(password);
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (ProtectionType == 2)
			{
				UnlockPassword(password, true);
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}

		/// <summary>
		/// Type 0 always counts as unlocked, type 1 answers for its parent, and type 2 checks that
		/// MasterKey is non-empty. Type 1 without a parent throws 88128 rather than returning
		/// false.
		/// </summary>
		public bool IsUnlocked()
		{
			if (ProtectionType == 0)
			{
				return true;
			}
			else if (ProtectionType == 1)
			{
				JwU parent = ParentProtection;
				if (parent != null)
				{
					return parent.IsUnlocked();
				}
				else
				{
					throw new EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
				}
			}
			else if (ProtectionType == 2)
			{
				int masterKeyLength = MasterKey != null ? MasterKey.Length : 0;
				return masterKeyLength > 0;
			}
			else
			{
				throw new EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
			}
		}

		public int GetProtectionType()
		{
			return ProtectionType;
		}

		/// <summary>
		/// Unwraps the ciphertext that SetPassword stored in MasterKeyInfo.J.
		/// </summary>
		private byte[] DecryptMasterKey(byte[] key, byte[] iv, byte[] macKey)
		{
			return DecryptContent(MasterKeyInfo.J, key, iv, macKey);
		}
	}
}
