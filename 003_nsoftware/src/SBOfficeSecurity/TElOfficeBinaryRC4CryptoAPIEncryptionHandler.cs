/*
 * Encrypts and decrypts binary Office documents with RC4, using keys derived for each block from a
 * salted hash of the password that can optionally be iterated. LoadFromStream reads and validates
 * the encryption header and verifier. SaveToStream writes them, generating a random salt and
 * verifier first if none exist. IsPasswordValid checks the password against the verifier before
 * DecryptBlock does any work. ResetBlock needs to be called before DecryptBlock or EncryptBlock:
 * it sets the block size, the starting block and the buffers, and those methods then share the
 * cached key and block counter, re-keying RC4 at block boundaries.
 */
using SBConstants;
using SBTypes;
using SBUtils;
using System;

namespace SBOfficeSecurity
{
	/// <summary>
	/// Handler state falls into three groups: verifier data read from or written to the header
	/// (salt, encrypted verifier and its hash), settings (key length, hardening, property
	/// encryption, password), and streaming state kept between ResetBlock and the EncryptBlock or
	/// DecryptBlock calls.
	/// </summary>
	public class TElOfficeBinaryRC4CryptoAPIEncryptionHandler : SBOffice.TElOfficeBinaryCustomEncryptionHandler
	{
		internal SBSymmetricCrypto.TElRC4SymmetricCrypto FCrypto;
		internal SBSymmetricCrypto.TElSymmetricKeyMaterial FKeyMaterial;
		internal SBHashFunction.TElHashFunction FHashFunc;
		/// <summary>
		/// A non-empty salt marks the handler as holding encryption info; once it is set the
		/// property setters refuse changes, and SaveToStream and EncryptBlock skip generation.
		/// </summary>
		internal byte[] FSalt;
		internal byte[] FEncryptedVerifier;
		internal byte[] FEncryptedVerifierHash;
		internal string FPassword;
		/// <summary>
		/// Key for block FBlock, cached by GenerateEncryptionKey; an empty array means the key must
		/// be derived again, which is how block changes and password changes force re-keying.
		/// </summary>
		internal byte[] FEncryptionKey;
		/// <summary>
		/// Hash of salt and password, taken after the hardening rounds when they are enabled; it
		/// does not depend on the block number, so it is computed once and reused for every block
		/// key.
		/// </summary>
		internal byte[] FEncryptionKeyIntermediateDigest;
		internal uint FBlock;
		/// <summary>
		/// Bytes still left in the current block before the cipher is re-keyed.
		/// </summary>
		internal long FBlockCount;
		internal int FBlockSize;
		internal byte[] FBlockInBuffer;
		internal byte[] FBlockOutBuffer;
		internal int FKeyLength;
		internal bool FPasswordValid;
		/// <summary>
		/// Together with FPasswordValid, caches the result of IsPasswordValid until SetPassword or
		/// Reset clears it.
		/// </summary>
		internal bool FPasswordChecked;
		internal bool FEncryptDocumentProperties;
		internal bool FHardenedKeyGeneration;
		internal bool FAutoIncrementBlock;
		internal void GenerateEncryptionInfo()
		{
			SBSymmetricCrypto.TElRC4SymmetricCrypto cryptoTmp;
			SBSymmetricCrypto.TElSymmetricKeyMaterial keyMaterialTmp;
			SBHashFunction.TElHashFunction hashFuncTmp;
			byte[] TmpBuf = null;
			byte[] Digest = null;
			try
			{
				// A fresh random 16-byte salt and 16-byte verifier are produced; the salt is
				// stored first because GenerateEncryptionKey hashes it.
				SBUtils.__Global.SetLength(ref FSalt, 16);
				SBUtils.__Global.SetLength(ref TmpBuf, 16);
				SBRandom.__Global.SBRndGenerate(ref FSalt, (FSalt != null) ? FSalt.Length : 0);
				SBRandom.__Global.SBRndGenerate(ref TmpBuf, (TmpBuf != null) ? TmpBuf.Length : 0);
				// The plain verifier is hashed, and both the verifier and its digest are then kept
				// only in encrypted form.
				hashFuncTmp = new SBHashFunction.TElHashFunction(28929, null, FCryptoProviderManager, null);
				try
				{
					hashFuncTmp.Update(TmpBuf, 0, (TmpBuf != null) ? TmpBuf.Length : 0);
					Digest = hashFuncTmp.Finish();
				}
				finally
				{
					object _1 = hashFuncTmp;
					SBUtils.__Global.FreeAndNil(ref _1);
					hashFuncTmp = (SBHashFunction.TElHashFunction)_1;
				}

				keyMaterialTmp = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				cryptoTmp = new SBSymmetricCrypto.TElRC4SymmetricCrypto(28673, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);
				try
				{
					// The block-0 key is used for the verifier, matching IsPasswordValid, which
					// derives key 0 to decrypt it.
					keyMaterialTmp.Key = GenerateEncryptionKey(0);

					cryptoTmp.KeyMaterial = keyMaterialTmp;
					cryptoTmp.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;

					cryptoTmp.InitializeEncryption();

					SBUtils.__Global.SetLength(ref FEncryptedVerifier, (TmpBuf != null) ? TmpBuf.Length : 0);
					var _2 = ((FEncryptedVerifier != null) ? (FEncryptedVerifier).Length : 0);
					// Verifier and hash go through one RC4 instance in this order, so the hash is
					// encrypted with the keystream that follows the verifier's 16 bytes;
					// IsPasswordValid decrypts in the same order.
					cryptoTmp.EncryptUpdate(TmpBuf, 0, (TmpBuf != null) ? TmpBuf.Length : 0, ref FEncryptedVerifier, 0, ref _2);

					SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, (Digest != null) ? Digest.Length : 0);
					var _3 = ((FEncryptedVerifierHash != null) ? (FEncryptedVerifierHash).Length : 0);
					cryptoTmp.EncryptUpdate(Digest, 0, (Digest != null) ? Digest.Length : 0, ref FEncryptedVerifierHash, 0, ref _3);
				}
				finally
				{
					object _4 = cryptoTmp;
					SBUtils.__Global.FreeAndNil(ref _4);
					cryptoTmp = (SBSymmetricCrypto.TElRC4SymmetricCrypto)_4;
					object _5 = keyMaterialTmp;
					SBUtils.__Global.FreeAndNil(ref _5);
					keyMaterialTmp = (SBSymmetricCrypto.TElSymmetricKeyMaterial)_5;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
				SBUtils.__Global.ReleaseArray(ref Digest);
			}
		}
		/// <summary>
		/// Returns the RC4 key for Block by hashing the cached intermediate digest with the 4-byte
		/// block number, and caches the result in FEncryptionKey.
		/// </summary>
		internal byte[] GenerateEncryptionKey(uint Block)
		{
			byte[] BlockBuf = null;
			byte[] Digest;
			byte[] Result;

			// The cached key is reused only when it is present and was made for the same block
			// number.
			if ((((FEncryptionKey != null) ? (FEncryptionKey).Length : 0) > 0) &&
				(FBlock == Block))
			{
				Result = FEncryptionKey;
				return Result;
			}

			try
			{
				if (FHashFunc == null)
					FHashFunc = new SBHashFunction.TElHashFunction(28929, null, FCryptoProviderManager, null);
				else
					FHashFunc.Reset();

				// The intermediate digest is built once per salt and password, from the salt
				// followed by the password as UTF-16LE bytes.
				if (((FEncryptionKeyIntermediateDigest != null) ? (FEncryptionKeyIntermediateDigest).Length : 0) == 0)
				{
					FHashFunc.Update(FSalt, 0, (FSalt != null) ? FSalt.Length : 0);

					BlockBuf = System.Text.Encoding.Unicode.GetBytes(FPassword);
					FHashFunc.Update(BlockBuf, 0, (BlockBuf != null) ? BlockBuf.Length : 0);
					Digest = FHashFunc.Finish();
					FHashFunc.Reset();

					if (FHardenedKeyGeneration)
					{
						SBUtils.__Global.SetLength(ref BlockBuf, 4);
						for (uint I = 0; I <= 49999; I++)
						{
							SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref BlockBuf, 0, I);
							FHashFunc.Update(BlockBuf, 0, 4);
							FHashFunc.Update(Digest);
							Digest = FHashFunc.Finish();
							FHashFunc.Reset();
						}
					}

					FEncryptionKeyIntermediateDigest = Digest;
				}
				else
				{
					Digest = FEncryptionKeyIntermediateDigest;
				}

				// The block key digest is the hash of the intermediate digest followed by the
				// 4-byte Block value; only its prefix is used as the key.
				FHashFunc.Update(Digest);
				SBUtils.__Global.SetLength(ref BlockBuf, 4);
				SBOfficeBinaryCore.__Global.UInt32ToBuffer(ref BlockBuf, 0, Block);
				FHashFunc.Update(BlockBuf, 0, (BlockBuf != null) ? BlockBuf.Length : 0);
				Digest = FHashFunc.Finish();

				// A 40-bit key is kept as 16 bytes with everything after the first five zeroed: 40
				// >> 3 = 5, so bytes 5 to 15 are cleared. Other lengths truncate the digest to
				// KeyLength / 8 bytes, so 128 gives 16 bytes.
				if (FKeyLength == 40)
				{
					SBUtils.__Global.SetLength(ref Digest, 16);
					Result = Digest;
					int LastIndex = ((Result != null) ? (Result).Length : 0) - 1;
					for (var I = FKeyLength >> 3; I <= LastIndex; I++)
						Result[I] = 0;
				}
				else
				{
					SBUtils.__Global.SetLength(ref Digest, FKeyLength >> 3);
					Result = Digest;
				}

				FEncryptionKey = Result;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref BlockBuf);
			}

			return Result;
		}
		/// <summary>
		/// This setter and the next two reject changes once a salt exists, because the setting is
		/// already part of the generated or loaded header.
		/// </summary>
		internal void SetEncryptDocumentProperties(bool Value)
		{
			if (((FSalt != null) ? (FSalt).Length : 0) != 0)
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733463 /* SB_OFFICE_ERROR_CANT_MODIFY_ENCRYPTION_HANDLER */, "Cannot modify encryption handler properties (document already encrypted)");

			FEncryptDocumentProperties = Value;
		}
		internal void SetHardenedKeyGeneration(bool Value)
		{
			if (((FSalt != null) ? (FSalt).Length : 0) != 0)
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733463 /* SB_OFFICE_ERROR_CANT_MODIFY_ENCRYPTION_HANDLER */, "Cannot modify encryption handler properties (document already encrypted)");

			FHardenedKeyGeneration = Value;
		}
		internal void SetKeyLength(int Value)
		{
			if (((FSalt != null) ? (FSalt).Length : 0) != 0)
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733463 /* SB_OFFICE_ERROR_CANT_MODIFY_ENCRYPTION_HANDLER */, "Cannot modify encryption handler properties (document already encrypted)");

			// Key length must be a multiple of 8 bits from 40 to 128 inclusive; 56 is accepted,
			// while 44 and 136 are not.
			if ((Value & 7) != 0)
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733459 /* SB_OFFICE_ERROR_INVALID_KEYLEN */, "Invalid key length");

			if ((Value < 40) || (Value > 128))
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733459 /* SB_OFFICE_ERROR_INVALID_KEYLEN */, "Invalid key length");

			FKeyLength = Value;
		}
		internal void SetPassword(string Value)
		{
			// Password length must be 1 to 255 characters; null counts as length zero.
			if (((Value != null) ? (Value).Length : 0) <= 0)
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733466 /* SB_OFFICE_ERROR_PASSWORD_TOO_SHORT */, "Password is too short");

			if (((Value != null) ? (Value).Length : 0) > 255)
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733467 /* SB_OFFICE_ERROR_PASSWORD_TOO_LONG */, "Password is too long");

			FPassword = Value;
			// A new password invalidates the cached check result, the cached key and the
			// intermediate digest, so all of them are recomputed from the new password.
			FPasswordChecked = false;
			SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
			SBUtils.__Global.SetLength(ref FEncryptionKeyIntermediateDigest, 0);
		}
		protected internal override bool IsEncryptionVersionSupported(SBOfficeCommon.TSBOfficeVersion Version,
			SBOfficeCommon.TSBOfficeDocumentFormat DocumentFormat)
		{
			// Accepts the binary format with major version 2, 3 or 4 and minor version 2;
			// GetEncryptionVersionInfo itself reports only 2.2 or 3.2.
			bool Result = DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary &&
				(Version.Major == 2 || Version.Major == 3 || Version.Major == 4) &&
				Version.Minor == 2;

			return Result;
		}
		/// <summary>
		/// Creates a handler with default settings; nothing is carried over from this instance.
		/// </summary>
		protected internal override SBOffice.TElOfficeCustomSecurityHandler NewInstance()
		{
			SBOffice.TElOfficeCustomSecurityHandler Result = new TElOfficeBinaryRC4CryptoAPIEncryptionHandler();
			return Result;
		}
		protected internal override void LoadFromStream(System.IO.Stream Stream, SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType)
		{
			SBOfficeBinaryCore.TElOfficeEncryptionInfoV2 EncrInfo =
				new SBOfficeBinaryCore.TElOfficeEncryptionInfoV2();
			try
			{
				// The verifier hash is expected to be 20 bytes, and the checks below reject any
				// header this handler cannot process.
				EncrInfo.EncryptionVerifier.ExpectedEncryptedVerifierHashSize = 20;
				EncrInfo.LoadFromStream(Stream);

				// Flag 4 must be set both in the outer flags and in the header's own flags.
				if ((EncrInfo.EncryptionHeaderFlags & 4) != 4)
					throw new SBOfficeCommon.EElOfficeSecurityError(
						733446 /* SB_OFFICE_ERROR_INVALID_ENCRINFO_HEADERFLAGS */, "Invalid EncryptionHeader flags");

				if ((EncrInfo.EncryptionHeader.Flags & 4) != 4)
					throw new SBOfficeCommon.EElOfficeSecurityError(
						733446 /* SB_OFFICE_ERROR_INVALID_ENCRINFO_HEADERFLAGS */, "Invalid EncryptionHeader flags");

				if (EncrInfo.EncryptionHeader.AlgID != 26625)
					throw new SBOfficeCommon.EElOfficeSecurityError(
						733447 /* SB_OFFICE_ERROR_INVALID_ENCRINFO_ALGID */, "Invalid encryption algorithm");

				if (EncrInfo.EncryptionHeader.AlgIDHash != 32772)
					throw new SBOfficeCommon.EElOfficeSecurityError(
						733448 /* SB_OFFICE_ERROR_INVALID_ENCRINFO_HASHALGID */, "Invalid hash algorithm");

				// A key size of 0 is accepted and treated as 40 further down; any other value must
				// lie between 40 and 128.
				if (((EncrInfo.EncryptionHeader.KeySize != 0) &&
					(EncrInfo.EncryptionHeader.KeySize < 40)) ||
					(EncrInfo.EncryptionHeader.KeySize > 128))
					throw new SBOfficeCommon.EElOfficeSecurityError(
						733449 /* SB_OFFICE_ERROR_INVALID_ENCRINFO_KEYSIZE */, "Invalid encryption algorithm key size");

				if (((EncrInfo.EncryptionVerifier.Salt != null) ? (EncrInfo.EncryptionVerifier.Salt).Length : 0) != 16)
					throw new SBOfficeCommon.EElOfficeSecurityError(
						733451 /* SB_OFFICE_ERROR_INVALID_ENCRINFO_SALTSIZE */, "Invalid salt size");

				if (EncrInfo.EncryptionVerifier.VerifierHashSize != 20)
					throw new SBOfficeCommon.EElOfficeSecurityError(
						733458 /* SB_OFFICE_ERROR_INVALID_VERIFIERHASHSIZE */, "Invalid verifier hash size");

				FSalt = EncrInfo.EncryptionVerifier.Salt;
				FEncryptedVerifier = EncrInfo.EncryptionVerifier.EncryptedVerifier;
				FEncryptedVerifierHash = EncrInfo.EncryptionVerifier.EncryptedVerifierHash;

				// Flag 8 means opposite things by document type: for a Document it means
				// properties are encrypted, for other types it means they are not. SaveToStream
				// writes it the same way.
				if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.Document)
					FEncryptDocumentProperties = (EncrInfo.EncryptionHeader.Flags & 8) == 8;
				else
					FEncryptDocumentProperties = !((EncrInfo.EncryptionHeader.Flags & 8) == 8);

				// Flag 32 selects the hardened, iterated key derivation.
				FHardenedKeyGeneration = (EncrInfo.EncryptionHeader.Flags & 32) == 32;
				FKeyLength = (int)(EncrInfo.EncryptionHeader.KeySize);
				if (FKeyLength == 0)
					FKeyLength = 40;
			}
			finally
			{
				object _1 = EncrInfo;
				SBUtils.__Global.FreeAndNil(ref _1);
				EncrInfo = (SBOfficeBinaryCore.TElOfficeEncryptionInfoV2)_1;
			}
		}
		protected internal override void SaveToStream(System.IO.Stream Stream, SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType)
		{
			// Salt and verifier are generated on the first save so the header always carries them.
			if (((FSalt != null) ? (FSalt).Length : 0) == 0)
				GenerateEncryptionInfo();

			SBOfficeBinaryCore.TElOfficeEncryptionInfoV2 EncrInfo =
				new SBOfficeBinaryCore.TElOfficeEncryptionInfoV2();
			try
			{
				EncrInfo.EncryptionHeaderFlags = 4;
				if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.Document)
				{
					if (FEncryptDocumentProperties)
						EncrInfo.EncryptionHeaderFlags |= 8;
				}
				else
				{
					if (!FEncryptDocumentProperties)
						EncrInfo.EncryptionHeaderFlags |= 8;
				}
				if (FHardenedKeyGeneration)
					EncrInfo.EncryptionHeaderFlags |= 32;

				EncrInfo.EncryptionHeader.Flags = EncrInfo.EncryptionHeaderFlags;
				EncrInfo.EncryptionHeader.AlgID = 26625;
				EncrInfo.EncryptionHeader.AlgIDHash = 32772;
				EncrInfo.EncryptionHeader.KeySize = (uint)(FKeyLength);
				// Provider type and provider name are written as fixed values.
				EncrInfo.EncryptionHeader.ProviderType = 1;
				EncrInfo.EncryptionHeader.CSPName = "Microsoft Strong Cryptographic Provider";

				EncrInfo.EncryptionVerifier.Salt = FSalt;
				EncrInfo.EncryptionVerifier.EncryptedVerifier = FEncryptedVerifier;
				EncrInfo.EncryptionVerifier.EncryptedVerifierHash = FEncryptedVerifierHash;
				EncrInfo.EncryptionVerifier.VerifierHashSize = 20;

				EncrInfo.SaveToStream(Stream);
			}
			finally
			{
				object _1 = EncrInfo;
				SBUtils.__Global.FreeAndNil(ref _1);
				EncrInfo = (SBOfficeBinaryCore.TElOfficeEncryptionInfoV2)_1;
			}
		}
		protected internal override SBOfficeCommon.TSBOfficeVersion GetEncryptionVersionInfo()
		{
			SBOfficeCommon.TSBOfficeVersion Result;
			// Hardened key generation is reported as version 3.2, plain derivation as 2.2.
			if (FHardenedKeyGeneration)
				Result.Major = 3;
			else
				Result.Major = 2;
			Result.Minor = 2;

			return Result;
		}
		protected internal override bool CanEncrypt(SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType)
		{
			// Any known document type can be encrypted.
			bool Result = DocumentType != SBOfficeCommon.TSBOfficeBinaryDocumentType.Unknown;
			return Result;
		}
		protected internal override bool IsStreamEncrypted(string Path, SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType)
		{
			bool Result;

			// Streams listed here are encrypted in place; the set depends on the document type,
			// and spreadsheet streams under /_SX_DB_CUR/ are matched by prefix.
			if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.Document)
				Result = (Path == "/1Table") || (Path == "/0Table") || (Path == "/WordDocument") || (Path == "/Data");
			else if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.Spreadsheet)
				Result = (Path == "/Workbook") ||  SBStrUtils.__Global.StringStartsWith(Path, "/_SX_DB_CUR/") || (Path == "/Revision Log");
			else if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.Presentation)
				Result = (Path == "/Pictures") || (Path == "/PowerPoint Document");
			else
				Result = false;

			return Result;
		}
		protected internal override bool IsStreamEncryptedInEncryptionStream(string Path,
			SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType)
		{
			bool Result;

			// Summary-information streams go into the encryption stream only when document
			// properties are encrypted; spreadsheets also move three fixed streams there.
			if (FEncryptDocumentProperties && ((Path == "/\u0005DocumentSummaryInformation") || (Path == "/\u0005SummaryInformation")))
				Result = true;
			else if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.Spreadsheet)
				Result = (Path == "/Ctls") || (Path == "/List Data") || (Path == "/XML");
			else
				Result = false;

			return Result;
		}
		protected internal override bool IsStorageEncryptedInEncryptionStream(
			string Path, SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType)
		{
			bool Result;

			// Only spreadsheets have storages moved into the encryption stream, matched by the
			// /MBD and /LNK path prefixes.
			if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.Spreadsheet)
				Result = SBStrUtils.__Global.StringStartsWith(Path, "/MBD") || SBStrUtils.__Global.StringStartsWith(Path, "/LNK");
			else
				Result = false;

			return Result;
		}
		/// <summary>
		/// Document data uses 512-byte blocks and other types 1024-byte blocks. The counter starts
		/// at a full block, and releasing the cached key forces the next EncryptBlock or
		/// DecryptBlock call to derive the key for BlockNumber.
		/// </summary>
		protected internal override void ResetBlock(SBOfficeCommon.TSBOfficeBinaryDocumentType DocumentType,
			uint BlockNumber = 0, bool AutoIncrementBlock = true)
		{
			FBlock = BlockNumber;
			FAutoIncrementBlock = AutoIncrementBlock;

			if (DocumentType == SBOfficeCommon.TSBOfficeBinaryDocumentType.Document)
				FBlockSize = 512;
			else
				FBlockSize = 1024;
			FBlockCount = FBlockSize;

			SBUtils.__Global.SetLength(ref FBlockInBuffer, FBlockSize);
			SBUtils.__Global.SetLength(ref FBlockOutBuffer, FBlockSize);

			SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
		}
		/// <summary>
		/// Decrypts Count bytes from Source into Dest and re-keys at block boundaries; with
		/// IgnoreData it still runs the keystream and advances the block position without reading
		/// or writing, so later data stays aligned.
		/// </summary>
		protected internal override void DecryptBlock(System.IO.Stream Source, System.IO.Stream Dest,
			long Count, bool IgnoreData = false)
		{
			// The password is checked first; IsPasswordValid throws if the handler holds no salt.
			if (!IsPasswordValid())
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733444 /* SB_OFFICE_ERROR_INVALID_PASSWORD */, "Invalid password");

			if (!IgnoreData && (SBStreams.__Global.StreamBytesRemaining(Source) < Count))
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733460 /* SB_OFFICE_ERROR_INSUFFICIENT_DATA */, "Insufficient data");

			// The RC4 object and key material are created once and reused; re-keying only replaces
			// the key and re-initializes the cipher.
			if (FCrypto == null)
			{
				FKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				FCrypto = new SBSymmetricCrypto.TElRC4SymmetricCrypto(28673, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);
				FCrypto.KeyMaterial = FKeyMaterial;
				FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
			}

			while (Count > 0)
			{
				// Re-keys when the cached key was released at a block boundary or by ResetBlock.
				if (((FEncryptionKey != null) ? (FEncryptionKey).Length : 0) == 0 || ((FKeyMaterial.Key != null) ? (FKeyMaterial.Key).Length : 0) == 0)
				{
					FKeyMaterial.Key = GenerateEncryptionKey(FBlock);
					FCrypto.InitializeDecryption();
				}

				int Len;

				// Each pass handles at most the rest of the current block. With 512-byte blocks, a
				// fresh block and Count = 700, the passes handle 512 and then 188 bytes, leaving
				// 324 in block 1.
				if (FBlockCount > Count)
					Len = (int)Count;
				else
					Len = (int)FBlockCount;

				// Source.Read may return fewer bytes than asked, so Len takes the actual count and
				// the loop goes on with the remainder.
				if (IgnoreData)
					SBBufferUtils.__Global.FillChar(FBlockInBuffer, 0, (byte)Len, 0);
				else
					Len = Source.Read(FBlockInBuffer, 0, Len);

				int OutSize = FBlockSize;
				FCrypto.DecryptUpdate(FBlockInBuffer, 0, Len, ref FBlockOutBuffer, 0, ref OutSize);

				if (!IgnoreData)
					Dest.Write(FBlockOutBuffer, 0, OutSize);

				Count -= Len;
				FBlockCount -= Len;
				// A finished block resets the counter. With auto-increment, the key is released
				// and FBlock advanced so the next pass derives a new key; otherwise the same RC4
				// keystream carries on.
				if (FBlockCount == 0)
				{
					FBlockCount = FBlockSize;
					if (FAutoIncrementBlock)
					{
						SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
						FBlock++;
					}
				}
			}
		}
		/// <summary>
		/// Encryption counterpart of DecryptBlock; it needs no password check, but it generates the
		/// salt and verifier on the first encryption.
		/// </summary>
		protected internal override void EncryptBlock(System.IO.Stream Source, System.IO.Stream Dest,
			long Count, bool IgnoreData = false)
		{
			if (((FSalt != null) ? (FSalt).Length : 0) == 0)
			{
				// Discards the keys cached while the verifier was built, so the loop below derives
				// the key for FBlock afresh.
				GenerateEncryptionInfo();
				FEncryptionKey = null;
				SBUtils.__Global.SetLength(ref FEncryptionKeyIntermediateDigest, 0);
			}

			if (!IgnoreData && (SBStreams.__Global.StreamBytesRemaining(Source) < Count))
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733460 /* SB_OFFICE_ERROR_INSUFFICIENT_DATA */, "Insufficient data");

			if (FCrypto == null)
			{
				FKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				FCrypto = new SBSymmetricCrypto.TElRC4SymmetricCrypto(28673, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);
				FCrypto.KeyMaterial = FKeyMaterial;
				FCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
			}

			while (Count > 0)
			{
				// Unlike decryption, only the cached key is tested before re-keying.
				if (((FEncryptionKey != null) ? (FEncryptionKey).Length : 0) == 0)
				{
					FKeyMaterial.Key = GenerateEncryptionKey(FBlock);
					FCrypto.InitializeEncryption();
				}

				int Len;

				if (FBlockCount > Count)
					Len = (int)Count;
				else
					Len = (int)FBlockCount;

				if (IgnoreData)
					SBBufferUtils.__Global.FillChar(FBlockInBuffer, Len, (byte)0, 0);
				else
					Len = Source.Read(FBlockInBuffer, 0, Len);

				int OutSize = FBlockSize;
				FCrypto.EncryptUpdate(FBlockInBuffer, 0, Len, ref FBlockOutBuffer, 0, ref OutSize);

				if (!IgnoreData)
					Dest.Write(FBlockOutBuffer, 0, OutSize);

				Count -= Len;
				FBlockCount -= Len;
				if (FBlockCount == 0)
				{
					FBlockCount = FBlockSize;
					if (FAutoIncrementBlock)
					{
						SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
						FBlock++;
					}
				}
			}
		}

		public TElOfficeBinaryRC4CryptoAPIEncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base((SBBaseClasses.TSBComponentBase)(Owner))
		{
			// Defaults are 128-bit keys, no property encryption and plain key derivation.
			FKeyLength = 128;
			FEncryptDocumentProperties = false;
			FHardenedKeyGeneration = false;
		}

		public TElOfficeBinaryRC4CryptoAPIEncryptionHandler() : this(null) {}

		/// <summary>
		/// Frees the hash, cipher and key material objects and releases every buffer and the
		/// password before the base class cleans up.
		/// </summary>
		public override void Destroy()
		{
			object _1 = FHashFunc;
			SBUtils.__Global.FreeAndNil(ref _1);
			FHashFunc = (SBHashFunction.TElHashFunction)_1;
			object _2 = FCrypto;
			SBUtils.__Global.FreeAndNil(ref _2);
			FCrypto = (SBSymmetricCrypto.TElRC4SymmetricCrypto)_2;
			object _3 = FKeyMaterial;
			SBUtils.__Global.FreeAndNil(ref _3);
			FKeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)_3;
			SBUtils.__Global.ReleaseArray(ref FSalt);
			SBUtils.__Global.ReleaseArray(ref FEncryptedVerifier);
			SBUtils.__Global.ReleaseArray(ref FEncryptedVerifierHash);
			SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
			SBUtils.__Global.ReleaseArray(ref FEncryptionKeyIntermediateDigest);
			SBUtils.__Global.ReleaseArray(ref FBlockInBuffer);
			SBUtils.__Global.ReleaseArray(ref FBlockOutBuffer);
			SBUtils.__Global.ReleaseString(ref FPassword, true);

			base.Destroy();
		}

		public override string GetName()
		{
			string Result = "Binary RC4 CryptoAPI Encryption";
			return Result;
		}

		/// <summary>
		/// Returns the handler to its defaults and drops the salt and verifier, which also unlocks
		/// the property setters.
		/// </summary>
		public override void Reset()
		{
			FKeyLength = 128;
			FEncryptDocumentProperties = false;
			FHardenedKeyGeneration = false;
			FPassword = "";
			FPasswordChecked = false;

			SBUtils.__Global.SetLength(ref FSalt, 0);
			SBUtils.__Global.SetLength(ref FEncryptedVerifier, 0);
			SBUtils.__Global.SetLength(ref FEncryptedVerifierHash, 0);
			SBUtils.__Global.ReleaseArray(ref FEncryptionKey, true);
			SBUtils.__Global.SetLength(ref FEncryptionKeyIntermediateDigest, 0);
		}
		/// <summary>
		/// Decrypts the stored verifier and verifier hash with the block-0 key, hashes the
		/// decrypted verifier and compares it with the decrypted hash; the result is cached until
		/// the password changes.
		/// </summary>
		public bool IsPasswordValid()
		{
			byte[] Digest = null;
			byte[] TmpBuf = null;
			byte[] Buffer1 = null;
			SBSymmetricCrypto.TElRC4SymmetricCrypto cryptoTmp;
			SBSymmetricCrypto.TElSymmetricKeyMaterial keyMaterialTmp;
			SBHashFunction.TElHashFunction hashFuncTmp;

			if (((FSalt != null) ? (FSalt).Length : 0) == 0)
				throw new SBOfficeCommon.EElOfficeSecurityError(
					733196 /* SB_OFFICE_ERROR_DOCUMENT_NOT_ENCRYPTED */, "Document is not encrypted");

			int OutLen;
			bool Result;
			try
			{
				// A cached result is returned without deriving any keys.
				if (FPasswordChecked)
				{
					Result = FPasswordValid;
					return Result;
				}

				keyMaterialTmp = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, null);
				cryptoTmp = new SBSymmetricCrypto.TElRC4SymmetricCrypto(28673, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);
				try
				{
					keyMaterialTmp.Key = GenerateEncryptionKey(0);

					cryptoTmp.KeyMaterial = keyMaterialTmp;
					cryptoTmp.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
					cryptoTmp.InitializeDecryption();

					SBUtils.__Global.SetLength(ref TmpBuf, (FEncryptedVerifier != null) ? FEncryptedVerifier.Length : 0);
					OutLen = (TmpBuf != null) ? (TmpBuf).Length : 0;
					cryptoTmp.DecryptUpdate(FEncryptedVerifier, 0, (FEncryptedVerifier != null) ? FEncryptedVerifier.Length : 0, ref TmpBuf, 0, ref OutLen);

					SBUtils.__Global.SetLength(ref Buffer1, (FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0);
					OutLen = (Buffer1 != null) ? (Buffer1).Length : 0;
					cryptoTmp.DecryptUpdate(FEncryptedVerifierHash, 0, (FEncryptedVerifierHash != null) ? FEncryptedVerifierHash.Length : 0, ref Buffer1, 0, ref OutLen);
				}
				finally
				{
					object _1 = cryptoTmp;
					SBUtils.__Global.FreeAndNil(ref _1);
					cryptoTmp = (SBSymmetricCrypto.TElRC4SymmetricCrypto)_1;
					object _2 = keyMaterialTmp;
					SBUtils.__Global.FreeAndNil(ref _2);
					keyMaterialTmp = (SBSymmetricCrypto.TElSymmetricKeyMaterial)_2;
				}

				hashFuncTmp = new SBHashFunction.TElHashFunction(28929, null, FCryptoProviderManager, null);
				try
				{
					hashFuncTmp.Update(TmpBuf, 0, (TmpBuf != null) ? TmpBuf.Length : 0);
					Digest = hashFuncTmp.Finish();
				}
				finally
				{
					object _3 = hashFuncTmp;
					SBUtils.__Global.FreeAndNil(ref _3);
					hashFuncTmp = (SBHashFunction.TElHashFunction)_3;
				}

				// Only the first Digest.Length bytes of the decrypted hash are compared.
				Result = SBBufferUtils.__Global.CompareMem(Buffer1, 0, Digest, 0, (Digest != null) ? (Digest).Length : 0);
				FPasswordValid = Result;
				FPasswordChecked = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref TmpBuf);
				SBUtils.__Global.ReleaseArray(ref Buffer1);
				SBUtils.__Global.ReleaseArray(ref Digest);
			}

			return Result;
		}

		/// <summary>
		/// These property setters route through the Set methods, which apply the validation and
		/// locking rules.
		/// </summary>
		public bool EncryptDocumentProperties
		{
			get { return FEncryptDocumentProperties; }
			set { SetEncryptDocumentProperties(value); }
		}

		public bool HardenedKeyGeneration
		{
			get { return FHardenedKeyGeneration; }
			set { SetHardenedKeyGeneration(value); }
		}

		public int KeyLength
		{
			get { return FKeyLength; }
			set { SetKeyLength(value); }
		}

		public string Password
		{
			get { return FPassword; }
			set { SetPassword(value); }
		}

		public override SBOffice.TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
		{
			return TElOfficeBinaryRC4CryptoAPIEncryptionHandler.MetaClass.Instance;
		}

		/// <summary>
		/// Lets the framework create this handler type through its class reference; Instance is one
		/// shared object built in the static constructor.
		/// </summary>
		public class MetaClass : SBOffice.TElOfficeBinaryCustomEncryptionHandler.MetaClass
		{
			public static readonly TElOfficeBinaryRC4CryptoAPIEncryptionHandler.MetaClass Instance;
			protected internal MetaClass() : base() {}
			static MetaClass()
			{
				Instance = new TElOfficeBinaryRC4CryptoAPIEncryptionHandler.MetaClass();
			}

			public override Type ActualType() { return typeof(TElOfficeBinaryRC4CryptoAPIEncryptionHandler); }
			public override object @new(SBBaseClasses.TSBComponentBase Owner) { return new TElOfficeBinaryRC4CryptoAPIEncryptionHandler(Owner); }

			public override object @new() { return new TElOfficeBinaryRC4CryptoAPIEncryptionHandler(); }
		}
	}
}
