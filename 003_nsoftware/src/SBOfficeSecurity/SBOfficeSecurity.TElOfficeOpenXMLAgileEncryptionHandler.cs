/*
 * Encrypts and decrypts a package stream in the Office Open XML agile scheme (version 4.4) and
 * writes the XML descriptor that records its parameters. GenerateEncryptionInfo creates a random
 * salt and content key on first need and asks each key encryptor in FKeyEncryptors to wrap that
 * key. Once the salt is non-empty, the chaining, hash and salt-size setters and the encryptor-list
 * methods throw, so parameters must be set before the first save, encrypt or IV request.
 * EncryptStream writes an 8-byte length and then the data in 4096-byte chunks, each with its own
 * IV from GenerateIV. It also keyed-hashes the output and stores the encrypted HMAC key and value,
 * which SaveToStream places in the descriptor. DecryptStream reverses this: it recovers the key
 * through a key encryptor, decrypts the HMAC parts, decrypts chunk by chunk while hashing, then
 * checks the HMAC and trims the output to the recorded length.
 */
using SBBaseClasses;
using SBConstants;
using SBCryptoProv;
using SBHashFunction;
using SBLists;
using SBOffice;
using SBOfficeBinaryCore;
using SBOfficeCommon;
using SBOfficeXMLCore;
using SBRandom;
using SBStreams;
using SBSymmetricCrypto;
using SBUtils;
using SBXMLCharsets;
using SBXMLCore;
using System;
using System.IO;
using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBBufferUtils.__Global;
using static SBStreams.__Global;
using static SBOfficeBinaryCore.__Global;
using static SBConstants.__Global;
using static SBBaseClasses.__Global;
using static SBOfficeSecurity.__Global;

namespace SBOfficeSecurity
{
	/// <include file='..\Include\SBOfficeSecurity.xml' path='doc/member[@name="OpenXMLAgileEncryptionHandler"]/TElOfficeOpenXMLAgileEncryptionHandler/*'/>
	public partial class TElOfficeOpenXMLAgileEncryptionHandler : TElOfficeOpenXMLCustomEncryptionHandler
	{
		/// <summary>
		/// Key encryptors owned by this handler: Reset and DeleteKeyEncryptor free them, and each
		/// one wraps or unwraps FEncryptionKey.
		/// </summary>
		internal ArrayList FKeyEncryptors;

		/// <summary>
		/// Random salt of FSaltSize bytes; besides feeding every IV, a non-empty value is the flag
		/// that locks the parameters.
		/// </summary>
		internal Byte[] FSaltValue;

		/// <summary>
		/// HMAC key as encrypted by EncryptStream; DecryptStream decrypts it to verify the data.
		/// </summary>
		internal Byte[] FEncryptedHmacKey;

		/// <summary>
		/// Encrypted HMAC over the size header and ciphertext, written by EncryptStream and checked
		/// by DecryptStream.
		/// </summary>
		internal Byte[] FEncryptedHmacValue;

		/// <summary>
		/// Content key, FKeyBits / 8 bytes when generated here (16 for the default 128).
		/// </summary>
		internal Byte[] FEncryptionKey;

		/// <summary>
		/// Salt length in bytes, kept in 1..65536 by SetSaltSize.
		/// </summary>
		internal int FSaltSize;

		/// <summary>
		/// Digest length in bytes, derived from FHashAlgorithm; it sizes the HMAC key and is the
		/// expected HMAC length.
		/// </summary>
		internal int FHashSize;

		/// <summary>
		/// Cipher block length in bytes; IVs are cut or grown to this size and the HMAC key and
		/// value are padded to a multiple of it.
		/// </summary>
		internal int FBlockSize;

		internal int FKeyBits;

		internal int FHashAlgorithm;

		internal int FCipherAlgorithm;

		/// <summary>
		/// Only cmCBC or cmCFB8 pass SetCipherChaining.
		/// </summary>
		internal TSBSymmetricCryptoMode FCipherChaining;
		#region Protected methods

		/// <summary>
		/// Creates the salt and key, then has every key encryptor store its own wrapped copy;
		/// encryptors added afterwards never receive the key, which is why the add methods refuse
		/// once the salt exists.
		/// </summary>
		internal void GenerateEncryptionInfo()
		{
			// Buffers are sized first because SBRndGenerate fills the given number of bytes into
			// the existing array.
			SetLength(ref FSaltValue, FSaltSize);
			SetLength(ref FEncryptionKey, FKeyBits >> 3);

			SBRndGenerate(ref FSaltValue, (FSaltValue != null) ? FSaltValue.Length : 0);
			SBRndGenerate(ref FEncryptionKey, (FEncryptionKey != null) ? FEncryptionKey.Length : 0);

			for (var i = 0; i <= FKeyEncryptors.Count - 1; i++)
				((TElOfficeOpenXMLKeyEncryptor)FKeyEncryptors[i]).EncryptEncryptionKey(FEncryptionKey);
		}

		/// <summary>
		/// Derives an IV for one use: an empty BlockKey gives the salt itself, otherwise the hash
		/// of salt followed by BlockKey; either way the result is then fitted to FBlockSize.
		/// </summary>
		internal Byte[] GenerateIV(Byte[] BlockKey)
		{
			var result = default(Byte[]);
			// Asking for an IV before anything was generated creates the salt and key, which also
			// locks the parameters.
			if ((FSaltValue == null ? 0 : FSaltValue.Length) == 0)
				this.GenerateEncryptionInfo();

			if ((BlockKey == null ? 0 : BlockKey.Length) == 0)
				result = CloneArray(FSaltValue);
			else
			{
				// Example: a 20-byte digest with a 16-byte block gives an IV of the first 16
				// digest bytes.
				TElHashFunction hashFunc = new TElHashFunction(FHashAlgorithm, null, this.CryptoProviderManager, null);
				try
				{
					hashFunc.Update(FSaltValue, 0, FSaltValue != null ? FSaltValue.Length : 0);
					hashFunc.Update(BlockKey, 0, BlockKey != null ? BlockKey.Length : 0);
					result = hashFunc.Finish();
				}
				finally
				{
					FreeAndNil(hashFunc);
				}
			}

			if ((result == null ? 0 : result.Length) >= FBlockSize)
				SetLength(ref result, FBlockSize);
			else
			{
				// A result shorter than the block is lengthened to FBlockSize, and the loop writes
				// 0x36 into the added positions.
				int i;
				i = (result == null ? 0 : result.Length);
				SetLength(ref result, FBlockSize);
				while (i < (result == null ? 0 : result.Length) - 1)
				{
					result[i] = 0x36;
					i++;
				}
			}

			return result;
		}

		/// <summary>
		/// Builds a fresh cipher for each use; callers set key material and padding and must free
		/// it themselves.
		/// </summary>
		internal TElSymmetricCrypto GetSymmetricCrypto()
		{
			var result = default(TElSymmetricCrypto);
			var factory = new TElSymmetricCryptoFactory();
			try
			{
				factory.CryptoProviderManager = this.CryptoProviderManager;
				// For algorithm 28673 the chaining setting is ignored and the factory's default
				// mode is used.
				if (FCipherAlgorithm == 28673)
					result = factory.CreateInstance(FCipherAlgorithm, TSBSymmetricCryptoMode.cmDefault);
				else
					result = factory.CreateInstance(FCipherAlgorithm, FCipherChaining);
			}
			finally
			{
				FreeAndNil(factory);
			}

			return result;
		}

		/// <summary>
		/// Rejected once the salt exists, because the wrapped keys and descriptor were produced for
		/// the old settings.
		/// </summary>
		internal void SetCipherChaining(TSBSymmetricCryptoMode Value)
		{
			if ((FSaltValue == null ? 0 : FSaltValue.Length) != 0)
				throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)");

			if (!(Value == TSBSymmetricCryptoMode.cmCBC || Value == TSBSymmetricCryptoMode.cmCFB8))
				throw new EElOfficeSecurityError(733443, "Invalid cipher mode");

			FCipherChaining = Value;
		}

		/// <summary>
		/// Accepts only the identifiers listed below; anything else raises error 733442 with the
		/// value in the message.
		/// </summary>
		internal void SetHashAlgorithm(int Value)
		{
			if ((FSaltValue == null ? 0 : FSaltValue.Length) != 0)
				throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)");

			if ((Value != 28929 && Value != 28932 && Value != 28933 && Value != 28934 && Value != 28946 && Value != 28944 && Value != 28945 && Value != 28947 && Value != 28948 && Value != 28949 && Value != 28950 && Value != 28951 && Value != 28952 && Value != 28953 && Value != 28954 && Value != 28930 && Value != 28937))
				throw new EElOfficeSecurityError(733442, "Unsupported hash algorithm ({0})", Value);

			FHashAlgorithm = Value;
			// GetDigestSizeBits returns bits, so the shift turns them into bytes, e.g. 160 bits
			// gives 20.
			FHashSize = GetDigestSizeBits(FHashAlgorithm) >> 3;
		}

		/// <summary>
		/// Stored as is; the salt is only created at the next GenerateEncryptionInfo.
		/// </summary>
		internal void SetSaltSize(int Value)
		{
			if ((FSaltValue == null ? 0 : FSaltValue.Length) != 0)
				throw new EElOfficeSecurityError(733463, "Cannot modify encryption handler properties (document already encrypted)");

			if ((Value < 1 || Value > 65536))
				throw new EElOfficeSecurityError(733451, "Invalid salt size");
			FSaltSize = Value;
		}

		internal int GetKeyEncryptorCount()
		{
			var result = FKeyEncryptors.Count;
			return result;
		}

		/// <summary>
		/// Unlike Insert and Delete, this checks the index itself and raises an Office security
		/// error instead of the list's own exception.
		/// </summary>
		internal TElOfficeOpenXMLKeyEncryptor GetKeyEncryptor(int Index)
		{
			var result = default(TElOfficeOpenXMLKeyEncryptor);
			if ((Index >= 0 && Index < FKeyEncryptors.Count))
				result = FKeyEncryptors[Index] as TElOfficeOpenXMLKeyEncryptor;
			else
			{
				throw new EElOfficeSecurityError(733187, "Index out of bounds ({0})", Index);
			}

			return result;
		}

		/// <summary>
		/// Only version 4.4 of Open XML documents is handled, matching GetEncryptionVersionInfo.
		/// </summary>
		protected internal override bool IsEncryptionVersionSupported(TSBOfficeVersion Version, TSBOfficeDocumentFormat DocumentFormat)
		{
			var result = DocumentFormat == TSBOfficeDocumentFormat.OpenXML && Version.Major == 4 && Version.Minor == 4;
			return result;
		}

		/// <summary>
		/// The copy has default settings and no key encryptors; nothing is cloned from this
		/// instance.
		/// </summary>
		protected internal override TElOfficeCustomSecurityHandler NewInstance()
		{
			TElOfficeCustomSecurityHandler result = new TElOfficeOpenXMLAgileEncryptionHandler();
			return result;
		}

		/// <summary>
		/// Writes the EncryptionInfo stream: an XML descriptor with key data, HMAC fields and one
		/// entry per key encryptor, wrapped in a version 4 info record.
		/// </summary>
		protected internal override void SaveToStream(Stream Stream)
		{
			// Ensures salt and wrapped keys exist before they are serialized; the two HMAC fields
			// are filled only by EncryptStream and are written as they stand.
			if ((FSaltValue == null ? 0 : FSaltValue.Length) == 0)
				this.GenerateEncryptionInfo();

			var encInfo = new TElOfficeEncryptionInfoV4();
			var xmlDescriptor = default(Byte[]);
			try
			{
				var ms = new MemoryStream();
				var doc = new TElXMLDOMDocument();
				try
				{
					var xml = new TElOfficeXMLEncryption();
					try
					{
						xml.DataIntegrity.EncryptedHmacKey = FEncryptedHmacKey;
						xml.DataIntegrity.EncryptedHmacValue = FEncryptedHmacValue;
						xml.KeyData.SaltSize = FSaltSize;
						xml.KeyData.BlockSize = FBlockSize;
						xml.KeyData.KeyBits = FKeyBits;
						xml.KeyData.HashSize = FHashSize;
						xml.KeyData.CipherAlgorithm = AgileEncryptionCipherAlgorithmToString(FCipherAlgorithm);
						xml.KeyData.CipherChaining = AgileEncryptionCipherChainingToString(FCipherChaining);
						xml.KeyData.HashAlgorithm = AgileEncryptionHashAlgorithmToString(FHashAlgorithm);
						xml.KeyData.SaltValue = FSaltValue;
						for (var i = 0; i <= FKeyEncryptors.Count - 1; i++)
							xml.KeyEncryptors.Add(((TElOfficeOpenXMLKeyEncryptor)FKeyEncryptors[i]).CreateXMLKeyEncryptor());
						doc.AppendChild(xml.SaveToXML(doc));
					}
					finally
					{
						FreeAndNil(xml);
					}

					var codec = new TElXMLUTF8Codec();
					try
					{
						// The descriptor is written as UTF-8 without a byte order mark.
						codec.WriteBOM = false;
						doc.SaveToStream(ms, TElXMLOutputKind.okDocument, codec);
					}
					finally
					{
						FreeAndNil(codec);
					}

					// The whole serialized XML is copied out of the memory stream into one array
					// before the streams are freed.
					SetLength(ref xmlDescriptor, (int)StreamSize(ms));
					ms.Position = 0;
					ms.Read(xmlDescriptor, 0, (xmlDescriptor == null ? 0 : xmlDescriptor.Length));
				}
				finally
				{
					FreeAndNil(doc);
					FreeAndNil(ms);
				}

				encInfo.XmlEncryptionDescriptor = xmlDescriptor;
				encInfo.SaveToStream(Stream);
			}
			finally
			{
				FreeAndNil(encInfo);
				ReleaseArray(ref xmlDescriptor);
			}
		}

		protected internal override TSBOfficeVersion GetEncryptionVersionInfo()
		{
			var result = default(TSBOfficeVersion);
			result.Major = 4;
			result.Minor = 4;
			return result;
		}

		/// <summary>
		/// Writes a transform record with an empty name and zero block size and cipher mode.
		/// </summary>
		protected internal override void WriteEncryptionTransformInfo(Stream Stream)
		{
			var info = new TElOfficeEncryptionTransformInfo();
			try
			{
				info.EncryptionName = "";
				info.EncryptionBlockSize = 0;
				info.CipherMode = 0;
				info.SaveToStream(Stream);
			}
			finally
			{
				FreeAndNil(info);
			}
		}

		/// <summary>
		/// Decrypts an EncryptedPackage stream from Source into Dest and throws if the key cannot
		/// be recovered, sizes are inconsistent or the HMAC check fails.
		/// </summary>
		protected internal override void DecryptStream(Stream Source, Stream Dest)
		{
			var symCrypto = default(TElSymmetricCrypto);
			var keyMaterial = default(TElSymmetricKeyMaterial);
			var hashFunc = default(TElHashFunction);
			var hmacKey = default(TElHMACKeyMaterial);
			var encryptor = default(TElOfficeOpenXMLKeyEncryptor);
			var decryptedHmacKey = default(Byte[]);
			var decryptedHmacValue = default(Byte[]);
			var hmac = default(Byte[]);
			var buf = default(Byte[]);
			var blockKey = default(Byte[]);
			var blockIdBuf = default(Byte[]);
			try
			{
				// A key already held, for example from a just-finished encryption, is reused
				// without asking any encryptor.
				if ((FEncryptionKey == null ? 0 : FEncryptionKey.Length) == 0)
				{
					// First choice: an encryptor whose user data was already checked and found
					// valid.
					for (var i = 0; i <= FKeyEncryptors.Count - 1; i++)
					{
						encryptor = FKeyEncryptors[i] as TElOfficeOpenXMLKeyEncryptor;
						if (encryptor.FUserInfoChecked && encryptor.FUserInfoValid)
						{
							FEncryptionKey = encryptor.DecryptEncryptionKey();
							break;
						}
					}

					// Fallback: try each unchecked encryptor in turn, stopping at the first that
					// yields a non-empty key.
					if ((FEncryptionKey == null ? 0 : FEncryptionKey.Length) == 0)
					{
						for (var i = 0; i <= FKeyEncryptors.Count - 1; i++)
						{
							encryptor = FKeyEncryptors[i] as TElOfficeOpenXMLKeyEncryptor;
							if (!encryptor.FUserInfoChecked)
							{
								try
								{
									FEncryptionKey = encryptor.DecryptEncryptionKey();
									if ((FEncryptionKey == null ? 0 : FEncryptionKey.Length) > 0)
										break;
								}
								catch (Exception E)
								{
									// Failures from one encryptor are swallowed so the next can be
									// tried, unless DefaultExceptionHandler says to rethrow.
									if (DefaultExceptionHandler(E, InternalObjectID))
										throw;
								}
							}
						}

						if ((FEncryptionKey == null ? 0 : FEncryptionKey.Length) == 0)
							throw new EElOfficeSecurityError(733444, "Invalid password");
					}

					// A longer unwrapped key is cut to the configured length, e.g. 32 bytes become
					// 16 when FKeyBits is 128.
					if ((FEncryptionKey == null ? 0 : FEncryptionKey.Length) > (FKeyBits >> 3))
						SetLength(ref FEncryptionKey, FKeyBits >> 3);
				}

				// The first 8 bytes hold the plaintext length; buf keeps them until the HMAC is
				// started below.
				SetLength(ref buf, 8);
				if (Source.Read(buf, 0, 8) != 8)
					throw new EElOfficeSecurityError(733461, "Failed to read data size from EncryptedPackage");
				long dataSize = BufferToInt64(buf, 0);
				// The remaining ciphertext must be at least the declared length, since block
				// padding can only make it longer.
				if (StreamBytesRemaining(Source) < dataSize)
					throw new EElOfficeSecurityError(733445, "Invalid EncryptedPackage stream size value");
				symCrypto = this.GetSymmetricCrypto();
				keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				try
				{
					keyMaterial.Key = FEncryptionKey;
					// The HMAC key has its own IV, derived from a fixed block key, while the
					// content key is the same one used for the data.
					keyMaterial.IV = this.GenerateIV(AGILE_ENCRYPTED_HMAC_KEY_BLOCK_KEY);
					symCrypto.KeyMaterial = keyMaterial;
					symCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
					int size = 0;
					// The first call, with size 0, reports the output length in size; the buffer
					// is then sized and the call repeated.
					symCrypto.Decrypt(FEncryptedHmacKey, 0, (FEncryptedHmacKey == null ? 0 : FEncryptedHmacKey.Length), ref decryptedHmacKey, 0, ref size);
					SetLength(ref decryptedHmacKey, size);
					symCrypto.Decrypt(FEncryptedHmacKey, 0, (FEncryptedHmacKey == null ? 0 : FEncryptedHmacKey.Length), ref decryptedHmacKey, 0, ref size);
					// The decrypted key may carry block padding, so it must be at least FHashSize
					// long and is then cut to exactly that.
					if (size < FHashSize)
						throw new EElOfficeSecurityError(733455, "Invalid HMAC key size");
					SetLength(ref decryptedHmacKey, FHashSize);
					keyMaterial.IV = this.GenerateIV(AGILE_ENCRYPTED_HMAC_VALUE_BLOCK_KEY);
					size = 0;
					symCrypto.Decrypt(FEncryptedHmacValue, 0, (FEncryptedHmacValue == null ? 0 : FEncryptedHmacValue.Length), ref decryptedHmacValue, 0, ref size);
					SetLength(ref decryptedHmacValue, size);
					symCrypto.Decrypt(FEncryptedHmacValue, 0, (FEncryptedHmacValue == null ? 0 : FEncryptedHmacValue.Length), ref decryptedHmacValue, 0, ref size);
					SetLength(ref decryptedHmacValue, size);
				}
				finally
				{
					FreeAndNil(symCrypto);
					FreeAndNil(keyMaterial);
				}

				// The HMAC covers the 8-byte size header and then the ciphertext, matching the
				// order EncryptStream hashes in.
				hmacKey = new TElHMACKeyMaterial(FCryptoProviderManager, null);
				hmacKey.Key = decryptedHmacKey;
				hashFunc = new TElHashFunction(GetHMACAlgorithmByHashAlgorithm(FHashAlgorithm), hmacKey);
				try
				{
					// buf still holds the size header here; it is resized to 4096 only after this
					// update.
					hashFunc.Update(buf, 0, (buf == null ? 0 : buf.Length));
					uint blockId = 0;
					symCrypto = this.GetSymmetricCrypto();
					keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
					try
					{
						keyMaterial.Key = FEncryptionKey;
						symCrypto.KeyMaterial = keyMaterial;
						symCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
						long remaining = StreamBytesRemaining(Source);
						SetLength(ref buf, 4096);
						SetLength(ref blockKey, 4096);
						SetLength(ref blockIdBuf, 4);
						while (remaining > 0)
						{
							// Min keeps the last read from passing the end of the data.
							int numRead = Source.Read(buf, 0, (int)(Min(4096, remaining)));
							hashFunc.Update(buf, 0, numRead);
							remaining -= numRead;
							int bufSize = 4096;
							UInt32ToBuffer(ref blockIdBuf, 0, blockId);
							// Each 4096-byte chunk gets its own IV from its 4-byte index: 0 for
							// the first chunk, 1 for the next, and so on.
							keyMaterial.IV = this.GenerateIV(blockIdBuf);
							// The ciphertext is hashed before decryption because the HMAC was
							// computed over encrypted bytes.
							symCrypto.Decrypt(buf, 0, numRead, ref blockKey, 0, ref bufSize);
							Dest.Write(blockKey, 0, bufSize);
							blockId++;
						}
					}
					finally
					{
						FreeAndNil(symCrypto);
						FreeAndNil(keyMaterial);
					}

					hmac = hashFunc.Finish();
				}
				finally
				{
					FreeAndNil(hashFunc);
					FreeAndNil(hmacKey);
				}
				// The computed HMAC must have the digest length and match the start of the
				// decrypted value; trailing padding in that value is ignored.
				if ((hmac == null ? 0 : hmac.Length) != FHashSize || (decryptedHmacValue == null ? 0 : decryptedHmacValue.Length) < FHashSize || !CompareMem(decryptedHmacValue, 0, hmac, 0, (hmac == null ? 0 : hmac.Length)))
					throw new EElOfficeSecurityError(733468, "Data integrity error");
				// The decrypted output still carries block padding; e.g. a 5000-byte plaintext
				// decrypts to 5008 bytes with a 16-byte block and is cut back to 5000 here.
				if (Dest.Position > dataSize)
					Dest.Position = dataSize;
				Dest.SetLength(dataSize);
			}
			finally
			{
				ReleaseArray(ref decryptedHmacKey);
				ReleaseArray(ref decryptedHmacValue);
				ReleaseArray(ref buf);
				ReleaseArray(ref blockKey);
				ReleaseArray(ref blockIdBuf);
				ReleaseArray(ref hmac);
			}
		}

		/// <summary>
		/// Writes the EncryptedPackage form of Source into Dest and leaves the encrypted HMAC key
		/// and value in fields for SaveToStream.
		/// </summary>
		protected internal override void EncryptStream(Stream Source, Stream Dest)
		{
			var buf = default(Byte[]);
			var symCrypto = default(TElSymmetricCrypto);
			var keyMaterial = default(TElSymmetricKeyMaterial);
			var hashFunc = default(TElHashFunction);
			var hmacKey = default(TElHMACKeyMaterial);
			var plainHMACKey = default(Byte[]);
			var plainHMAC = default(Byte[]);
			var encodedSize = default(Byte[]);
			var blockKey = default(Byte[]);
			var hmac = default(Byte[]);
			try
			{
				// Encrypting locks the parameters, since the salt and wrapped keys are created
				// here if still missing.
				if ((FSaltValue == null ? 0 : FSaltValue.Length) == 0)
					this.GenerateEncryptionInfo();
				// Length is the bytes left from Source's current position, and it becomes the
				// 8-byte header DecryptStream trims to.
				long length = StreamBytesRemaining(Source);
				SetLength(ref encodedSize, 8);
				Int64ToBuffer(ref encodedSize, 0, length);
				Dest.Write(encodedSize, 0, 8);
				// A random HMAC key of digest length is created for each encryption.
				SetLength(ref plainHMACKey, FHashSize);
				SBRndGenerate(ref plainHMACKey, (plainHMACKey == null ? 0 : plainHMACKey.Length));
				hmacKey = new TElHMACKeyMaterial(FCryptoProviderManager, null);
				hmacKey.Key = plainHMACKey;
				hashFunc = new TElHashFunction(GetHMACAlgorithmByHashAlgorithm(FHashAlgorithm), hmacKey);
				try
				{
					hashFunc.Update(encodedSize, 0, (encodedSize == null ? 0 : encodedSize.Length));
					uint blockId = 0;
					symCrypto = this.GetSymmetricCrypto();
					keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
					try
					{
						keyMaterial.Key = FEncryptionKey;
						symCrypto.KeyMaterial = keyMaterial;
						long remaining = length;
						SetLength(ref buf, 4096);
						SetLength(ref blockKey, 4096);
						// hmac here holds the 4-byte chunk index that GenerateIV turns into the
						// IV, not a MAC.
						SetLength(ref hmac, 4);
						while (remaining > 0)
						{
							int numRead = Source.Read(buf, 0, (int)(Min(4096, remaining)));
							remaining -= numRead;
							UInt32ToBuffer(ref hmac, 0, blockId);
							keyMaterial.IV = this.GenerateIV(hmac);
							symCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
							// With padding off, a short final chunk is rounded up to whole blocks,
							// e.g. 1000 bytes become 1008 with a 16-byte block; the extra bytes
							// come from what is already in buf. Full 4096-byte chunks need no
							// rounding at 16-byte blocks.
							if (symCrypto.BlockSize > 0 && numRead % symCrypto.BlockSize > 0)
							{
								numRead = ((numRead + symCrypto.BlockSize - 1) / symCrypto.BlockSize) * symCrypto.BlockSize;
							}
							int bufSize = 4096;
							symCrypto.Encrypt(buf, 0, numRead, ref blockKey, 0, ref bufSize);
							Dest.Write(blockKey, 0, bufSize);
							// The HMAC is taken over the ciphertext just written, following the
							// size header.
							hashFunc.Update(blockKey, 0, bufSize);
							blockId++;
						}
					}
					finally
					{
						FreeAndNil(symCrypto);
						FreeAndNil(keyMaterial);
					}

					plainHMAC = hashFunc.Finish();
				}
				finally
				{
					FreeAndNil(hashFunc);
					FreeAndNil(hmacKey);
				}

				// A new cipher instance encrypts the HMAC key and value under the content key,
				// each with the IV from its own fixed block key.
				symCrypto = this.GetSymmetricCrypto();
				keyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				try
				{
					keyMaterial.Key = FEncryptionKey;
					keyMaterial.IV = this.GenerateIV(AGILE_ENCRYPTED_HMAC_KEY_BLOCK_KEY);
					symCrypto.KeyMaterial = keyMaterial;
					symCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
					// Padded to a block multiple because padding is off, e.g. a 20-byte key
					// becomes 32 bytes with 16-byte blocks.
					SetLength(ref plainHMACKey, ((plainHMACKey == null ? 0 : plainHMACKey.Length) + FBlockSize - 1) / FBlockSize * FBlockSize);
					int size = 0;
					// As in DecryptStream, the first call with size 0 yields the needed length;
					// the array is sized and encryption repeated.
					symCrypto.Encrypt(plainHMACKey, 0, (plainHMACKey == null ? 0 : plainHMACKey.Length), ref FEncryptedHmacKey, 0, ref size);
					SetLength(ref FEncryptedHmacKey, size);
					symCrypto.Encrypt(plainHMACKey, 0, (plainHMACKey == null ? 0 : plainHMACKey.Length), ref FEncryptedHmacKey, 0, ref size);
					SetLength(ref FEncryptedHmacKey, size);
					keyMaterial.IV = this.GenerateIV(AGILE_ENCRYPTED_HMAC_VALUE_BLOCK_KEY);
					SetLength(ref plainHMAC, ((plainHMAC == null ? 0 : plainHMAC.Length) + FBlockSize - 1) / FBlockSize * FBlockSize);
					size = 0;
					symCrypto.Encrypt(plainHMAC, 0, (plainHMAC == null ? 0 : plainHMAC.Length), ref FEncryptedHmacValue, 0, ref size);
					SetLength(ref FEncryptedHmacValue, size);
					symCrypto.Encrypt(plainHMAC, 0, (plainHMAC == null ? 0 : plainHMAC.Length), ref FEncryptedHmacValue, 0, ref size);
					SetLength(ref FEncryptedHmacValue, size);
				}
				finally
				{
					FreeAndNil(symCrypto);
					FreeAndNil(keyMaterial);
				}
			}
			finally
			{
				ReleaseArray(ref plainHMACKey);
				ReleaseArray(ref plainHMAC);
				ReleaseArray(ref encodedSize);
				ReleaseArray(ref buf);
				ReleaseArray(ref blockKey);
				ReleaseArray(ref hmac);
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Defaults: cipher 28677 in CBC, 128-bit key, 16-byte blocks, hash 28929 with a 20-byte
		/// digest and 16-byte salt; Reset restores the same values.
		/// </summary>
		public TElOfficeOpenXMLAgileEncryptionHandler(TSBComponentBase Owner) : base(Owner)
		{
			FKeyEncryptors = new ArrayList();
			FCipherAlgorithm = 28677;
			FCipherChaining = TSBSymmetricCryptoMode.cmCBC;
			FKeyBits = 128;
			FBlockSize = 16;
			FHashAlgorithm = 28929;
			FHashSize = 20;
			FSaltSize = 16;
			SetLength(ref FSaltValue, 0);
			SetLength(ref FEncryptedHmacKey, 0);
			SetLength(ref FEncryptedHmacValue, 0);
			SetLength(ref FEncryptionKey, 0);
		}

		public TElOfficeOpenXMLAgileEncryptionHandler() : this(null)
		{
		}

		/// <summary>
		/// Reset runs first so each key encryptor is freed before the list itself.
		/// </summary>
		public override void Destroy()
		{
			Reset();
			FreeAndNil(FKeyEncryptors);
			ReleaseArray(ref FSaltValue);
			ReleaseArray(ref FEncryptedHmacKey);
			ReleaseArray(ref FEncryptedHmacValue);
			ReleaseArray(ref FEncryptionKey);
			base.Destroy();
		}

		public override string GetName()
		{
			var result = "Open XML Agile Encryption";
			return result;
		}

		/// <summary>
		/// Frees all key encryptors and restores default settings; clearing the salt and key also
		/// unlocks the setters and encryptor-list methods.
		/// </summary>
		public override void Reset()
		{
			for (var i = 0; i <= FKeyEncryptors.Count - 1; i++)
			{
				(FKeyEncryptors[i] as TElOfficeOpenXMLKeyEncryptor).Free();
				FKeyEncryptors[i] = null;
			}
			FKeyEncryptors.Clear();
			FCipherAlgorithm = 28677;
			FCipherChaining = TSBSymmetricCryptoMode.cmCBC;
			FKeyBits = 128;
			FBlockSize = 16;
			FHashAlgorithm = 28929;
			FHashSize = 20;
			FSaltSize = 16;
			SetLength(ref FSaltValue, 0);
			SetLength(ref FEncryptedHmacKey, 0);
			SetLength(ref FEncryptedHmacValue, 0);
			SetLength(ref FEncryptionKey, 0);
		}

		/// <include file='..\Include\SBOfficeSecurity.xml' path='doc/member[@name="OpenXMLAgileEncryptionHandler"]/TElOfficeOpenXMLAgileEncryptionHandler.AddPasswordKeyEncryptor/*'/>
		public int AddPasswordKeyEncryptor(string Password)
		{
			var result = default(int);
			// Rejected once the salt exists, because GenerateEncryptionInfo has already handed the
			// key to the existing encryptors.
			if ((FSaltValue == null ? 0 : FSaltValue.Length) != 0)
				throw new EElOfficeSecurityError(733465, "Cannot modify key encryptors (document already encrypted)");

			// The password must have 1 to 255 characters.
			if ((Password == null ? 0 : Password.Length) <= 0)
				throw new EElOfficeSecurityError(733466, "Password is too short");

			if ((Password == null ? 0 : Password.Length) > 255)
				throw new EElOfficeSecurityError(733467, "Password is too long");
			// The new encryptor is tied to this handler and owned by the list, which frees it on
			// Reset or deletion.
			var encryptor = new TElOfficeOpenXMLPasswordKeyEncryptor(this);
			encryptor.Password = Password;
			result = FKeyEncryptors.Add(encryptor);
			return result;
		}

		/// <summary>
		/// Takes ownership: the encryptor is pointed back at this handler and will be freed by
		/// Reset or DeleteKeyEncryptor.
		/// </summary>
		public int AddKeyEncryptor(TElOfficeOpenXMLKeyEncryptor KeyEncryptor)
		{
			var result = default(int);
			if ((FSaltValue == null ? 0 : FSaltValue.Length) != 0)
				throw new EElOfficeSecurityError(733465, "Cannot modify key encryptors (document already encrypted)");
			KeyEncryptor.FHandler = this;
			result = FKeyEncryptors.Add(KeyEncryptor);
			return result;
		}

		/// <summary>
		/// The index is checked only by the list's Insert, which throws ArgumentOutOfRangeException
		/// when it is out of range.
		/// </summary>
		public void InsertKeyEncryptor(int Index, TElOfficeOpenXMLKeyEncryptor KeyEncryptor)
		{
			if ((FSaltValue == null ? 0 : FSaltValue.Length) != 0)
				throw new EElOfficeSecurityError(733465, "Cannot modify key encryptors (document already encrypted)");
			KeyEncryptor.FHandler = this;
			FKeyEncryptors.Insert(Index, KeyEncryptor);
		}

		/// <summary>
		/// Frees the encryptor before removing it, so callers must not use it afterwards.
		/// </summary>
		public void DeleteKeyEncryptor(int Index)
		{
			if ((FSaltValue == null ? 0 : FSaltValue.Length) != 0)
				throw new EElOfficeSecurityError(733465, "Cannot modify key encryptors (document already encrypted)");
			(FKeyEncryptors[Index] as TElOfficeOpenXMLKeyEncryptor).Free();
			FKeyEncryptors.RemoveAt(Index);
		}
		#endregion

		#region Public properties

		public int KeyEncryptorCount
		{
			get
			{
				var result = default(int);
				result = this.GetKeyEncryptorCount();
				return result;
			}
		}

		/// <summary>
		/// Exposes the indexer under the name KeyEncryptors; it reads through GetKeyEncryptor and
		/// its bounds check.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("KeyEncryptors")]
		public TElOfficeOpenXMLKeyEncryptor this[int Index]
		{
			get
			{
				var result = default(TElOfficeOpenXMLKeyEncryptor);
				result = this.GetKeyEncryptor(Index);
				return result;
			}
		}

		public int CipherAlgorithm
		{
			get
			{
				return FCipherAlgorithm;
			}
			set
			{
				this.SetCipherAlgorithm(value);
			}
		}

		public TSBSymmetricCryptoMode CipherChaining
		{
			get
			{
				return FCipherChaining;
			}
			set
			{
				this.SetCipherChaining(value);
			}
		}

		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
			set
			{
				this.SetHashAlgorithm(value);
			}
		}

		public int SaltSize
		{
			get
			{
				return FSaltSize;
			}
			set
			{
				this.SetSaltSize(value);
			}
		}
		#endregion

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
		public new class MetaClass : TElOfficeOpenXMLCustomEncryptionHandler.MetaClass
		{
			public static readonly MetaClass Instance;
			static MetaClass()
			{
				Instance = new MetaClass();
			}

			protected internal MetaClass() : base() {}

			public override Type ActualType()
			{
				return typeof(TElOfficeOpenXMLAgileEncryptionHandler);
			}

			public override object @new(TSBComponentBase Owner)
			{
				return new TElOfficeOpenXMLAgileEncryptionHandler(Owner);
			}

			public override object @new()
			{
				return new TElOfficeOpenXMLAgileEncryptionHandler();
			}
		}
	}
}
