/*
 * Encrypts and decrypts single OpenDocument package entries with a password. On write, each entry
 * is compressed with zlib, checksummed and encrypted. On read, it is decrypted, checked against
 * its checksum and inflated. Key material comes from ComputeStartKey, which hashes the UTF-8
 * password, and then GenerateEncryptionKey, which stretches that start key with the entry's salt
 * and iteration count in a PBKDF2-style HMAC loop. LoadFromManifest must run before
 * IsPasswordValid, because it stores the package and picks the encrypted entry that the password
 * check decrypts as a trial. EncryptStream first calls InitializeEncryptionParameters, which
 * writes a fresh IV, salt and this handler's algorithm settings into the entry, and DecryptStream
 * later reads those same manifest values back.
 */
using System;
using System.IO;
using SBZlib;
using SBStreams;
using SBUtils;
using SBRandom;
using SBOfficeCommon;
using SBOfficeXMLCore;
using SBBaseClasses;
using SBStrUtils;
using SBConstants;
using SBBufferUtils;
using SBHashFunction;
using SBCryptoProv;
using SBSymmetricCrypto;
using SBASN1Tree;
using SBOfficePackage;
using SBOffice;

namespace SBOfficeSecurity
{
	#region TElOpenOfficeEncryptionHandler

    /// <summary>
    /// The class that provides the encryption and decryption tools for OpenOffice documents.
    /// </summary>
	public class TElOpenOfficeEncryptionHandler : SBOffice.TElOpenOfficeCustomEncryptionHandler
	{
		#region MetaClass class for TElOpenOfficeEncryptionHandler

		/// <summary>
		/// Singleton factory that lets the framework create this handler type, with or without an
		/// owner component; GetMetaClass returns its Instance.
		/// </summary>
		public new class MetaClass : SBOffice.TElOpenOfficeCustomEncryptionHandler.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass() {}

			public override System.Type ActualType()
			{
				return typeof(TElOpenOfficeEncryptionHandler);
			}

			public override object @new(TSBComponentBase Owner)
			{
				return new TElOpenOfficeEncryptionHandler(Owner);
			}

			public override object @new()
			{
				return new TElOpenOfficeEncryptionHandler();
			}
		}

		#endregion

		/// <summary>
		/// Package saved by LoadFromManifest; IsPasswordValid opens and closes the sample entry's
		/// stream through it.
		/// </summary>
		internal SBOfficePackage.TElOpenOfficePackage FPackage;
		/// <summary>
		/// Encrypted manifest entry that LoadFromManifest picks as the sample IsPasswordValid
		/// decrypts; it stays null when the package holds no encrypted entry.
		/// </summary>
		internal SBOfficeXMLCore.TElOpenOfficeXMLManifestFileEntry FFileEntryToCheck;
		/// <summary>
		/// Algorithm codes used when writing. LoadFromManifest overwrites them from the sample
		/// entry, and the property setters accept only the codes listed in their checks.
		/// </summary>
		internal int FEncryptionAlgorithm;
		internal int FChecksumAlgorithm;
		internal int FStartKeyGenerationAlgorithm;
		internal string FPassword;
		/// <summary>
		/// Cache for IsPasswordValid: once FPasswordChecked is true, the stored verdict is returned
		/// without decrypting again. SetPassword and Reset clear both flags.
		/// </summary>
		internal bool FPasswordValid;
		internal bool FPasswordChecked;
		/// <summary>
		/// Derives one entry's cipher key in PBKDF2 style. For block number n = 1, 2, ... it HMACs
		/// the salt followed by n as a 4-byte big-endian integer, keyed with the start key. It then
		/// repeats the HMAC IterationCount - 1 more times, XOR-ing each output into the first. Each
		/// block fills at most 20 bytes of the KeySize-byte result. For KeySize 24, block 1 fills
		/// bytes 0-19, block 2 fills bytes 20-23, and the loop stops at I = 40.
		/// </summary>
		internal byte[] GenerateEncryptionKey(SBOfficeXMLCore.TElOpenOfficeXMLManifestFileEntry FileEntry)
		{
			byte[] Result = null;
			byte[] Multiblock = null;
			SBHashFunction.TElHashFunction Hash;
			SBHashFunction.TElHMACKeyMaterial KM;
			int I;
			int J;
			int Ss;
			uint BlockNumber;
			byte[] Block = null;
			byte[] Chunk = null;
			try 
			{
				// The start key is the HMAC key for every block; it is released in the finally
				// block once the derived key is built.
				Result = ComputeStartKey(FileEntry);
				SBUtils.__Global.SetLength(ref Multiblock, FileEntry.EncryptionData.KeyDerivation.KeySize);
				I = 0;
				BlockNumber = 1;
				while (I < ((Multiblock != null) ? Multiblock.Length : 0))
				{
					Ss = ((FileEntry.EncryptionData.KeyDerivation.Salt != null) ? FileEntry.EncryptionData.KeyDerivation.Salt.Length : 0);
					// Block must be rebuilt for every block number, because the iteration loop
					// below replaces it with hash output.
					SBUtils.__Global.SetLength(ref Block, Ss + 4);
					SBBufferUtils.__Global.SBMove(FileEntry.EncryptionData.KeyDerivation.Salt, 0, Block, 0, Ss);
					SBBufferUtils.__Global.WriteDWordToByteArrayBE(BlockNumber, Block, Ss);
					KM = new TElHMACKeyMaterial((TElCustomCryptoProvider)null);
					KM.Key = Result;
					// A new keyed HMAC is made for each block and freed in the finally block.
					// Within a block, Reset restarts the same keyed HMAC for each iteration.
					Hash = new TElHashFunction(0x7301, KM, FCryptoProviderManager);
					try 
					{
						Hash.Update(Block);
						Block = Hash.Finish();
						Chunk = SBBufferUtils.__Global.CloneArray(Block);
						// With IterationCount 1 this loop does not run, and the chunk is the first
						// HMAC output alone.
						for (J = 1; J <= (FileEntry.EncryptionData.KeyDerivation.IterationCount - 1); J++)
						{
							Hash.Reset();
							Hash.Update(Block);
							Block = Hash.Finish();
							if (Block != null)
							{
								for (Ss = 0; Ss < Block.Length; Ss++)
									Chunk[Ss] ^= Block[Ss];
							}
						}
					}
					finally
					{
						object tmpObject = Hash;
						SBUtils.__Global.FreeAndNil(ref tmpObject);
						Hash = (SBHashFunction.TElHashFunction)tmpObject;
						tmpObject = KM;
						SBUtils.__Global.FreeAndNil(ref tmpObject);
						KM = (SBHashFunction.TElHMACKeyMaterial)tmpObject;
					}
					// Min clips the last block so that only the missing bytes are copied. With
					// KeySize 16, one block is enough and only its first 16 bytes are used.
					SBBufferUtils.__Global.SBMove(Chunk, 0, Multiblock, I, (int)SBUtils.__Global.Min(Multiblock.Length - I, 20));
					I += 20;
					BlockNumber++;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Chunk);
				SBUtils.__Global.ReleaseArray(ref Result);
				SBUtils.__Global.ReleaseArray(ref Block);
			}
			return Multiblock;
		}

		/// <summary>
		/// Builds the cipher from the algorithm name stored in the entry, not from
		/// FEncryptionAlgorithm, so decryption follows the file. Code 0x7010 runs in CFB8 mode
		/// without padding; every other code runs in CBC mode with PKCS5 padding. The factory is
		/// freed here, while the returned cipher belongs to the caller, which frees it.
		/// </summary>
		internal SBSymmetricCrypto.TElSymmetricCrypto GetSymmetricCrypto(
			SBOfficeXMLCore.TElOpenOfficeXMLManifestFileEntry FileEntry)
		{
			SBSymmetricCrypto.TElSymmetricCryptoFactory Factory;
			int Algorithm;
			SBSymmetricCrypto.TElSymmetricCrypto Result;
			Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try 
			{
				Factory.CryptoProviderManager = FCryptoProviderManager;
				Algorithm = __Global.OpenOfficeEncryptionStringToAlgorithm(FileEntry.EncryptionData.Algorithm.AlgorithmName);
				if (Algorithm == 0x7010)
				{
					Result = Factory.CreateInstance(Algorithm, TSBSymmetricCryptoMode.cmCFB8);
					Result.Padding = TSBSymmetricCipherPadding.cpNone;
				}
				else
				{
					Result = Factory.CreateInstance(Algorithm, TSBSymmetricCryptoMode.cmCBC);
					Result.Padding = TSBSymmetricCipherPadding.cpPKCS5;
				}
			}
			finally
			{
				object tmpObject = Factory;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)tmpObject;
			}
			return Result;
		}

		/// <summary>
		/// Zlib output callback bound by ProcessDecryptedOutput. Param carries the destination
		/// stream, each inflated piece is written to it, and false is returned only when no stream
		/// was passed.
		/// </summary>
		internal bool HandleZlibOutput(byte[] Buffer, int Size, object Param)
		{
			bool Result;
			if (Param != null)
			{
				(Param as Stream).Write(Buffer, 0, Size);
				Result = true;
			}
			else
				Result = false;
			return Result;
		}

		/// <summary>
		/// The early return on an unchanged value skips validation, so the current value, even
		/// 0x7FFF set by LoadFromManifest, can be assigned again without an error. Otherwise only
		/// 0x7101 and 0x7104 are accepted.
		/// </summary>
		internal void SetChecksumAlgorithm(int Value)
		{
			if (Value == FChecksumAlgorithm)
				return;
			if ((Value != 0x7101) && (Value != 0x7104))
				throw new SBOfficeCommon.EElOfficeSecurityError(0xB3102, "Unsupported hash algorithm ({0})", Value);
			FChecksumAlgorithm = Value;
		}

		/// <summary>
		/// Only the four listed codes pass; any other value raises 0xB3101 and leaves the setting
		/// unchanged.
		/// </summary>
		internal void SetEncryptionAlgorithm(int Value)
		{
			if (Value == FEncryptionAlgorithm)
				return;
			if ((Value != 0x7010) && (Value != 0x7005) &&
				(Value != 0x7006) && (Value != 0x7007))
				throw new SBOfficeCommon.EElOfficeSecurityError(0xB3101, "Unsupported algorithm ({0})", Value);
			FEncryptionAlgorithm = Value;
		}

		/// <summary>
		/// Follows the same rule as SetChecksumAlgorithm: only 0x7101 or 0x7104, and an unchanged
		/// value passes unchecked.
		/// </summary>
		internal void SetStartKeyGenerationAlgorithm(int Value)
		{
			if (Value == FStartKeyGenerationAlgorithm)
				return;
			if ((Value != 0x7101) && (Value != 0x7104))
				throw new SBOfficeCommon.EElOfficeSecurityError(0xB3102, "Unsupported hash algorithm ({0})", Value);
			FStartKeyGenerationAlgorithm = Value;
		}
		
		/// <summary>
		/// Accepts 1 to 255 characters; null counts as length 0 and is refused. A new password
		/// clears any cached IsPasswordValid result.
		/// </summary>
		internal void SetPassword(string Value)
		{
			if (((Value != null) ? Value.Length : 0) <= 0)
				throw new SBOfficeCommon.EElOfficeSecurityError(0xB311A, "Password is too short");
			if (((Value != null) ? Value.Length : 0) > 255)
				throw new SBOfficeCommon.EElOfficeSecurityError(0xB311B, "Password is too long");
			FPassword = Value;
			FPasswordChecked = false;
			FPasswordValid = false;
		}
		
		/// <summary>
		/// Only OpenDocument format version 1.0 is reported as supported.
		/// </summary>
		protected internal override bool IsEncryptionVersionSupported(SBOfficeCommon.TSBOfficeVersion Version, 
			SBOfficeCommon.TSBOfficeDocumentFormat DocumentFormat)
		{
			bool Result = (DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.OpenDocument) &&
				(Version.Major == 1) && (Version.Minor == 0);
			return Result;
		}
		
		protected internal override SBOffice.TElOfficeCustomSecurityHandler NewInstance()
		{
			SBOffice.TElOfficeCustomSecurityHandler Result = new SBOfficeSecurity.TElOpenOfficeEncryptionHandler();
			return Result;
		}
		
		/// <summary>
		/// Scans every entry to pick the password-test sample. The first encrypted entry is taken;
		/// a larger one replaces it while the current size is under 64, and a smaller one replaces
		/// it when that is still over 64. For encrypted sizes 10, 500 and 100 in that order, the
		/// picks are 10, then 500, then 100, so a smaller entry means less data to decrypt on each
		/// check.
		/// </summary>
		protected internal override void LoadFromManifest(SBOfficeXMLCore.TElOpenOfficeXMLManifest Manifest, 
			SBOfficePackage.TElOpenOfficePackage Package)
		{
			FPackage = Package;
			int I;
			int BS = 0;
			for (I = 0; I <= Manifest.Count - 1; I++)
			{
				if (Manifest[I].IsEncrypted && ((FFileEntryToCheck == null) ||
					((BS < 64) && (Manifest[I].Size > BS)) || ((Manifest[I].Size > 64) && (Manifest[I].Size < BS))))
				{
					FFileEntryToCheck = Manifest[I];
					BS = Manifest[I].Size;
				}
			}
			// Both settings are marked 0x7FFF first, so they keep that value when no encrypted
			// entry exists or a name cannot be converted.
			FEncryptionAlgorithm = 0x7FFF;
			FChecksumAlgorithm = 0x7FFF;
			if (FFileEntryToCheck == null)
				return;
			try 
			{
				FEncryptionAlgorithm = 
					__Global.OpenOfficeEncryptionStringToAlgorithm(
					FFileEntryToCheck.EncryptionData.Algorithm.AlgorithmName);
				FChecksumAlgorithm = 
					__Global.OpenOfficeChecksumStringToAlgorithm(
					FFileEntryToCheck.EncryptionData.ChecksumType);
				FStartKeyGenerationAlgorithm = 
					__Global.OpenOfficeDigestStringToAlgorithm(
					FFileEntryToCheck.EncryptionData.StartKeyGeneration.StartKeyGenerationName);
			}
			catch (Exception ex) 
			{
				// DefaultExceptionHandler decides whether the conversion error propagates; when it
				// does not, whatever settings were read before the error stay in place.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
					throw;
			}
		}

		/// <summary>
		/// Works in 16384-byte chunks: read ciphertext, decrypt it into the context buffer, then
		/// let ProcessDecryptedOutput hash the still-compressed plaintext and inflate it into Dest.
		/// The checksum covers the first 1024 bytes for the 1K checksum type, and up to 2147483647
		/// bytes otherwise.
		/// </summary>
		protected internal override void DecryptStream(Stream Source, Stream Dest,
			SBOfficeXMLCore.TElOpenOfficeXMLManifestFileEntry FileEntry)
		{
			SBSymmetricCrypto.TElSymmetricCrypto SymCrypto;
			SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMat;
			byte[] InBuffer;
			long BytesLeft;
			int BytesRead;
			TElOpenOfficeEncryptionHandler.DecryptionContext Context = new TElOpenOfficeEncryptionHandler.DecryptionContext();
			Context.FileEntry = FileEntry;
			Context.Handler = this;
			Context.Dest = Dest;
			InBuffer = null;
			// This check runs before any buffer or crypto object exists, so an unencrypted entry
			// fails with nothing to clean up.
			if (!Context.FileEntry.IsEncrypted)
				throw new SBOfficeCommon.EElOfficeSecurityError(0xB311D, "File entry is not encrypted");
			try 
			{
				SBUtils.__Global.SetLength(ref InBuffer, 16384);
				SBUtils.__Global.SetLength(ref Context.OutBuffer, 16384);
				BytesLeft = SBStreams.__Global.StreamBytesRemaining(Source);
				if (__Global.OpenOfficeChecksumStringIs1K(Context.FileEntry.EncryptionData.ChecksumType))
					Context.BytesToHashLeft = 1024;
				else
					Context.BytesToHashLeft = 2147483647;
				// The zlib state lives in the context so that its progress carries across chunks;
				// the inner finally block finalizes it.
				SBZlib.__Global.InitializeDecompressionEx(ref Context.ZlibCtx, false);
				Context.HashFunc = new SBHashFunction.TElHashFunction(__Global.OpenOfficeChecksumStringToAlgorithm(Context.FileEntry.EncryptionData.ChecksumType), null, FCryptoProviderManager);
				KeyMat = new TElSymmetricKeyMaterial(FCryptoProviderManager);				
				SymCrypto = GetSymmetricCrypto(Context.FileEntry);
				try 
				{
					KeyMat.Key = GenerateEncryptionKey(Context.FileEntry);
					KeyMat.IV = Context.FileEntry.EncryptionData.Algorithm.IV;
					SymCrypto.KeyMaterial = KeyMat;
					SymCrypto.InitializeDecryption();
					while (BytesLeft > 0)
					{
						BytesRead = Source.Read(InBuffer, 0, (int)SBUtils.__Global.Min(
							16384, BytesLeft));
						BytesLeft -= BytesRead;
						// OutSize is the buffer capacity going in and the decrypted byte count
						// coming out, so it is reset before every call.
						Context.OutSize = 16384;
						SymCrypto.DecryptUpdate(InBuffer, 0, BytesRead, ref Context.OutBuffer, 0, ref Context.OutSize);
						if (Context.OutSize > 0)
							ProcessDecryptedOutput(ref Context);
					}
					Context.OutSize = 16384;
					// Finalization can still return plaintext, which goes through the same
					// hash-and-inflate step.
					SymCrypto.FinalizeDecryption(ref Context.OutBuffer, 0, ref Context.OutSize);
					if (Context.OutSize > 0)
						ProcessDecryptedOutput(ref Context);
					// Handles data shorter than the hash budget: when the budget never reached
					// zero, VerifyChecksum has not run yet, so it runs here exactly once.
					if (Context.BytesToHashLeft > 0)
						VerifyChecksum(ref Context);
				}
				finally 
				{
					object tmpObject = SymCrypto;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					SymCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tmpObject;
					tmpObject = KeyMat;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					KeyMat = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tmpObject;
					tmpObject = Context.HashFunc;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					Context.HashFunc = (TElHashFunction)tmpObject;
					SBZlib.__Global.FinalizeDecompressionEx(ref Context.ZlibCtx);
				}
				// Note: Stream must be resized because the size of a stream read
				//		 via the manifest must be accurate
				if (SBStreams.__Global.StreamSize(Context.Dest) < Context.FileEntry.Size)
					throw new SBOfficeCommon.EElOfficeSecurityError(0xB3111, "Invalid file entry size value");
				// Dest may hold more than Size bytes, so the position is pulled back and the
				// stream is cut to exactly the manifest Size. Having fewer bytes than Size has
				// already raised 0xB3111.
				if (Context.Dest.Position > Context.FileEntry.Size)
					Context.Dest.Position = (long)Context.FileEntry.Size;
				Context.Dest.SetLength((long)Context.FileEntry.Size);
			}
			finally 
			{
				SBUtils.__Global.ReleaseArray(ref InBuffer);
				SBUtils.__Global.ReleaseArray(ref Context.OutBuffer);
			}
		}

		/// <summary>
		/// Compresses Source at zlib level 6, hashes the compressed bytes up to the checksum
		/// budget, encrypts them and writes the ciphertext to Dest. Plaintext size, IV, salt and
		/// checksum are stored in FileEntry. The hash covers the same compressed data that
		/// DecryptStream hashes after decryption.
		/// </summary>
		protected internal override void EncryptStream(Stream Source, Stream Dest,
			SBOfficeXMLCore.TElOpenOfficeXMLManifestFileEntry FileEntry)
		{
			SBSymmetricCrypto.TElSymmetricCrypto SymCrypto;
			SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMat;
			SBHashFunction.TElHashFunction HashFunc;
			SBZlib.TZlibContext ZLibCtx = new SBZlib.TZlibContext();
			byte[] InBuffer, OutBuffer;
			long BytesLeft, BytesToHash;
			uint OutSize;
			int BytesRead, HashBytesCount;
			InBuffer = null;
			OutBuffer = null;
			// Every entry gets a fresh salt and IV from this handler's algorithm settings, also one
			// that already carries the parameters it was loaded with.
			InitializeEncryptionParameters(FileEntry);
			try 
			{
				// The manifest Size is the uncompressed length remaining in Source; DecryptStream
				// later cuts its output to this value.
				FileEntry.Size = (int)SBStreams.__Global.StreamBytesRemaining(Source);
				SBUtils.__Global.SetLength(ref InBuffer, 16908);
				SBUtils.__Global.SetLength(ref OutBuffer, 16908);
				BytesLeft = SBStreams.__Global.StreamBytesRemaining(Source);
				if (__Global.OpenOfficeChecksumStringIs1K(FileEntry.EncryptionData.ChecksumType))
					BytesToHash = 1024;
				else
					BytesToHash = 2147483647;
				SBZlib.__Global.InitializeCompressionEx(ref ZLibCtx, 6);
				HashFunc = new SBHashFunction.TElHashFunction(__Global.OpenOfficeChecksumStringToAlgorithm(FileEntry.EncryptionData.ChecksumType), null, FCryptoProviderManager);
				KeyMat = new TElSymmetricKeyMaterial(FCryptoProviderManager);				
				SymCrypto = GetSymmetricCrypto(FileEntry);
				try 
				{
					KeyMat.Key = GenerateEncryptionKey(FileEntry);
					KeyMat.IV = FileEntry.EncryptionData.Algorithm.IV;
					SymCrypto.KeyMaterial = KeyMat;
					SymCrypto.InitializeEncryption();
					while (BytesLeft > 0)
					{
						BytesRead = Source.Read(InBuffer, 0, (int)SBUtils.__Global.Min(
							16384, BytesLeft));
						BytesLeft -= BytesRead;
						OutSize = (uint)(OutBuffer != null ? OutBuffer.Length : 0);
						// OutSize goes in as the buffer capacity and comes back as the compressed
						// byte count for this chunk.
						SBZlib.__Global.CompressEx(ref ZLibCtx, InBuffer, (uint)BytesRead, ref OutBuffer, ref OutSize, 
							false);
						if (BytesToHash > 0)
						{
							HashBytesCount = (int)SBUtils.__Global.Min(OutSize, BytesToHash);
							HashFunc.Update(OutBuffer, 0, HashBytesCount);
							BytesToHash -= HashBytesCount;
						}
						BytesRead = (InBuffer != null ? InBuffer.Length : 0);
						// InBuffer is reused as the cipher output, since compression has already
						// consumed its bytes. BytesRead now carries the capacity in and the
						// ciphertext length out.
						SymCrypto.EncryptUpdate(OutBuffer, 0, (int)OutSize, ref InBuffer, 0, ref BytesRead);
						Dest.Write(InBuffer, 0, BytesRead);
					}
					OutSize = (uint)(OutBuffer != null ? OutBuffer.Length : 0);
					// Flushing the compressor yields the last compressed bytes, which must be
					// hashed and encrypted before the cipher is finalized.
					SBZlib.__Global.FinalizeCompressionEx(ref ZLibCtx, ref OutBuffer, ref OutSize);
					if ((BytesToHash > 0) && (OutSize != 0))
					{
						HashBytesCount = (int)SBUtils.__Global.Min(OutSize, BytesToHash);
						HashFunc.Update(OutBuffer, 0, HashBytesCount);
					}
					// The digest is finished only after the last compressed bytes, so the stored
					// checksum covers the whole budget.
					FileEntry.EncryptionData.Checksum = HashFunc.Finish();
					BytesRead = (InBuffer != null ? InBuffer.Length : 0);
					SymCrypto.EncryptUpdate(OutBuffer, 0, (int)OutSize, ref InBuffer, 0, ref BytesRead);
					Dest.Write(InBuffer, 0, BytesRead);
					BytesRead = (InBuffer != null ? InBuffer.Length : 0);
					// Final cipher output, such as the PKCS5 padding in CBC mode, is written only
					// when there is some.
					SymCrypto.FinalizeEncryption(ref InBuffer, 0, ref BytesRead);
					if (BytesRead > 0)
						Dest.Write(InBuffer, 0, BytesRead);
				}
				finally 
				{
					object tmpObject = SymCrypto;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					SymCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)tmpObject;
					tmpObject = KeyMat;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					KeyMat = (SBSymmetricCrypto.TElSymmetricKeyMaterial)tmpObject;
					tmpObject = HashFunc;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					HashFunc = (TElHashFunction)tmpObject;
				}
			} 
			finally 
			{
				SBUtils.__Global.ReleaseArray(ref InBuffer);
				SBUtils.__Global.ReleaseArray(ref OutBuffer);
			}
		}
		
		/// <summary>
		/// Defaults: checksum 0x7104, cipher 0x7010, start-key hash 0x7101, an empty password and
		/// nothing loaded. The empty password bypasses SetPassword's length check until Password is
		/// assigned.
		/// </summary>
		public TElOpenOfficeEncryptionHandler(TSBComponentBase Owner)
			: base(Owner)
		{
			FChecksumAlgorithm = 0x7104;
			FEncryptionAlgorithm = 0x7010;
			FStartKeyGenerationAlgorithm = 0x7101;
			FPassword = "";
			FPasswordChecked = false;
			FPasswordValid = false;
			FPackage = null;
			FFileEntryToCheck = null;
		}
		
		public TElOpenOfficeEncryptionHandler()
			: this(null)
		{
		}

        /// <summary>
        /// Destroys the component instance.
        /// </summary>
        public override void Destroy()
		{
			// Releases the password string and drops the package and sample references before base
			// cleanup.
			SBUtils.__Global.ReleaseString(ref FPassword, true);
			FPackage = null;
			FFileEntryToCheck = null;
			base.Destroy();
		}

        /// <summary>
        /// Returns the name of the component.
        /// </summary>
        /// <returns>The name of the component. </returns>
        public override string GetName()
		{
			string Result = "OpenOffice Encryption";
			return Result;
		}

        /// <summary>
        /// Resets the component to a default state.
        /// </summary>
        /// <remarks>
        /// Use this method to change the component state back to the state that existed right after the component was initialized.
        /// </remarks>
        public override void Reset()
		{
			// Restores the constructor's checksum and cipher codes and clears the password, cache
			// and loaded package; the start-key hash setting keeps its value.
			FChecksumAlgorithm = 0x7104;
			FEncryptionAlgorithm = 0x7010;
			FPassword = "";
			FPasswordChecked = false;
			FPasswordValid = false;
			FPackage = null;
			FFileEntryToCheck = null;
		}

        /// <summary>
        /// Checks whether the currently set password is valid.
        /// </summary>
        public bool IsPasswordValid()
		{
			bool Result;
			Stream Src;
			MemoryStream Dst;
			if (FPasswordChecked)
			{
				Result = FPasswordValid;
				return Result;
			}
			// Without an encrypted entry found by LoadFromManifest there is nothing to test, so
			// the result is false.
			if (FFileEntryToCheck == null)
			{
				Result = false;
				return Result;
			}
			Result = true;
			// FPackage must have been set by LoadFromManifest. The sample is trial-decrypted into
			// a discarded memory stream, so a wrong password shows up as an exception from
			// DecryptStream, such as the checksum error.
			Src = FPackage.GetStream(FFileEntryToCheck.FullPath);
			Dst = new System.IO.MemoryStream();
			try
			{
				DecryptStream(Src, Dst, FFileEntryToCheck);
			}
			catch (Exception ex)
			{
				// Errors that DefaultExceptionHandler lets through propagate and leave the cache
				// unset; all others mark the password invalid.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
					throw;
				Result = false;
			}
			finally
			{
				object tmpObject = Dst;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				Dst = (System.IO.MemoryStream)tmpObject;
				// The source stream is handed back to the package on both success and failure.
				FPackage.CloseStream(Src);
			}
			FPasswordValid = Result;
			FPasswordChecked = true;
			return Result;
		}

		/// <summary>
		/// The checksum algorithm to be used for the output document.
		/// </summary>
		public int ChecksumAlgorithm
		{
			get
			{
				return FChecksumAlgorithm;
			}
			set
			{
				this.SetChecksumAlgorithm(value);
			}
		}
		
		/// <summary>
		/// The encryption algorithm to be used for the output document.
		/// </summary>
		public int EncryptionAlgorithm
		{
			get
			{
				return FEncryptionAlgorithm;
			}
			set
			{
				this.SetEncryptionAlgorithm(value);
			}
		}

		/// <summary>
		/// The StartKeyGenerationAlgorithm to be used for the output document.
		/// </summary>
		public int StartKeyGenerationAlgorithm
		{
			get
			{
				return FStartKeyGenerationAlgorithm;
			}
			set
			{
				this.SetStartKeyGenerationAlgorithm(value);
			}
		}

		/// <summary>
		/// The password to be used.
		/// </summary>
		public string Password
		{
			get
			{
				return FPassword;
			}
			set
			{
				this.SetPassword(value);
			}
		}
		
		public override SBOffice.TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
		{
			return TElOpenOfficeEncryptionHandler.MetaClass.Instance;
		}
		
		
		/// <summary>
		/// Builds the start key from the UTF-8 password. When the entry names a start-key
		/// algorithm, the password is hashed with it and then resized to the entry's start-key
		/// KeySize when that is positive. With an empty name, the raw UTF-8 bytes become the HMAC
		/// key. InitializeEncryptionParameters writes KeySize 20 for 0x7101 and 32 otherwise.
		/// </summary>
		internal byte[] ComputeStartKey(SBOfficeXMLCore.TElOpenOfficeXMLManifestFileEntry FileEntry)
		{
			SBHashFunction.TElHashFunction HF;
			byte[] PassData;
			int Algorithm;
			object tmpObject;
			PassData = SBStrUtils.__Global.StrToUTF8(FPassword);
			if (((FileEntry.EncryptionData.StartKeyGeneration.StartKeyGenerationName != null) ? FileEntry.EncryptionData.StartKeyGeneration.StartKeyGenerationName.Length : 0) > 0) 
			{
				Algorithm = __Global.OpenOfficeDigestStringToAlgorithm(FileEntry.EncryptionData.StartKeyGeneration.StartKeyGenerationName);
				HF = new SBHashFunction.TElHashFunction(Algorithm, null, FCryptoProviderManager);
				try 
				{
					HF.Update(PassData);
					PassData = HF.Finish();
				}
				finally 
				{
					tmpObject = HF;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					HF = (SBHashFunction.TElHashFunction)tmpObject;
				}
				if (FileEntry.EncryptionData.StartKeyGeneration.KeySize > 0)
					SBUtils.__Global.SetLength(ref PassData, FileEntry.EncryptionData.StartKeyGeneration.KeySize);
			}
			return PassData;
		}

		/// <summary>
		/// Finishes the running digest and compares it with the manifest checksum, raising 0xB3110
		/// on a mismatch; the computed digest is released on both paths. It runs once per
		/// decryption: either when the budget reaches zero or after the last block.
		/// </summary>
		internal static void VerifyChecksum(ref TElOpenOfficeEncryptionHandler.DecryptionContext Context)
		{
			byte[] TargetHash;
			TargetHash = Context.HashFunc.Finish();
			if (!SBBufferUtils.__Global.CompareMem(TargetHash, Context.FileEntry.EncryptionData.Checksum))
			{
				SBUtils.__Global.ReleaseArray(ref TargetHash);
				throw new SBOfficeCommon.EElOfficeSecurityError(0xB3110, "Invalid checksum");
			}
			SBUtils.__Global.ReleaseArray(ref TargetHash);
		}

		/// <summary>
		/// Hashes only what the budget allows: with 1024 bytes left and 16384 decrypted, it hashes
		/// 1024 and triggers verification. It then passes the whole chunk to zlib, whose output
		/// reaches Dest through the Handler's HandleZlibOutput. Hashing comes first, so a checksum
		/// failure stops that chunk from being inflated.
		/// </summary>
		internal static void ProcessDecryptedOutput(ref TElOpenOfficeEncryptionHandler.DecryptionContext Context)
		{
			int BytesToHash;
			if (Context.BytesToHashLeft > 0)
			{
				BytesToHash = (int)SBUtils.__Global.Min(Context.OutSize, Context.BytesToHashLeft);
				Context.HashFunc.Update(Context.OutBuffer, 0, BytesToHash);
				Context.BytesToHashLeft = Context.BytesToHashLeft - BytesToHash;
				if (Context.BytesToHashLeft == 0)
					VerifyChecksum(ref Context);
			}
			SBZlib.__Global.DecompressEx(ref Context.ZlibCtx, Context.OutBuffer, (uint)Context.OutSize, 
				new SBZlib.TSBZLibOutputFunc(Context.Handler.HandleZlibOutput), Context.Dest);
		}

		/// <summary>
		/// Overwrites an entry's encryption data with this handler's settings. That means the
		/// algorithm names, a random IV (8 bytes for 0x7010, 16 otherwise), a random 16-byte salt
		/// and 1024 iterations. The key size is 24 for 0x7006, 32 for 0x7007 and 16 otherwise.
		/// GenerateEncryptionKey and GetSymmetricCrypto read these values later in the same
		/// EncryptStream call.
		/// </summary>
		internal void InitializeEncryptionParameters(SBOfficeXMLCore.TElOpenOfficeXMLManifestFileEntry FileEntry)
		{
			byte[] Rnd;
			int KeySize;
			Rnd = null;
			try 
			{
				FileEntry.EncryptionData.Algorithm.AlgorithmName = __Global.OpenOfficeEncryptionAlgorithmToString(FEncryptionAlgorithm);
				if (FEncryptionAlgorithm == 0x7006)
					KeySize = 24;
				else
					if (FEncryptionAlgorithm == 0x7007)
						KeySize = 32;
				else
						KeySize = 16;
				if (FEncryptionAlgorithm == 0x7010)
					SBUtils.__Global.SetLength(ref Rnd, 8);
				else
					SBUtils.__Global.SetLength(ref Rnd, 16);
				SBRandom.__Global.SBRndGenerate(ref Rnd, (Rnd != null ? Rnd.Length : 0));
				FileEntry.EncryptionData.Algorithm.IV = Rnd;
				FileEntry.EncryptionData.StartKeyGeneration.StartKeyGenerationName = 
					__Global.OpenOfficeDigestAlgorithmToString(FStartKeyGenerationAlgorithm);
				if (FStartKeyGenerationAlgorithm == 0x7101)
					FileEntry.EncryptionData.StartKeyGeneration.KeySize = 20;
				else
					FileEntry.EncryptionData.StartKeyGeneration.KeySize = 32;
				FileEntry.EncryptionData.KeyDerivation.KeyDerivationName = "PBKDF2";
				FileEntry.EncryptionData.KeyDerivation.IterationCount = 1024;
				FileEntry.EncryptionData.KeyDerivation.KeySize = KeySize;
				// Setting Rnd to null lets the salt get its own array instead of reusing the one
				// now stored as the IV.
				Rnd = null;
				SBUtils.__Global.SetLength(ref Rnd, 16);
				SBRandom.__Global.SBRndGenerate(ref Rnd, (Rnd != null ? Rnd.Length : 0));
				FileEntry.EncryptionData.KeyDerivation.Salt = Rnd;
				FileEntry.EncryptionData.ChecksumType = 
					__Global.OpenOfficeChecksumAlgorithmToString(FChecksumAlgorithm, true);
			}
			finally 
			{
				SBUtils.__Global.ReleaseArray(ref Rnd);
			}
		}
		
		#region Record DecryptionContext
		/// <summary>
		/// State shared by DecryptStream, ProcessDecryptedOutput and VerifyChecksum. It is a struct
		/// passed by ref, so changes to OutSize, BytesToHashLeft and the zlib context persist
		/// between calls. Handler supplies the instance whose HandleZlibOutput the static method
		/// binds as the zlib callback.
		/// </summary>
		internal struct DecryptionContext
		{
			public SBHashFunction.TElHashFunction HashFunc;
			public SBOfficeXMLCore.TElOpenOfficeXMLManifestFileEntry FileEntry;
			/// <summary>
			/// Remaining checksum budget in bytes. Reaching zero triggers verification at once, and
			/// a positive value at the end triggers it then.
			/// </summary>
			public long BytesToHashLeft;
			public int OutSize;
			public byte[] OutBuffer;
			public SBZlib.TZlibContext ZlibCtx;
			public TElOpenOfficeEncryptionHandler Handler;
			public System.IO.Stream Dest;
		}
		#endregion
	}

	#endregion
}
