/*
 * Wraps a readable source stream and hands out its encrypted form through Read, pulling plaintext
 * in chunks of up to 32768 bytes and passing them through a symmetric cipher. Ciphertext that does
 * not fit the caller's buffer goes into a spool, and the next Read serves it first. The cipher is
 * set up by one of three constructors: a factory-made cipher with PKCS5 padding, a GOST 28147
 * cipher in CFB8 mode with a parameter set, or an AEAD cipher with a nonce and associated data.
 * Once the source runs dry, the cipher is finalized exactly once. For AEAD ciphers the tag is kept
 * apart in Mac, which HandleMacNeeded copies out later.
 */
using System;
using System.IO;
using SBConstants;
using SBUtils;
using SBBufferUtils;
using SBStreams;
using SBTypes;
using SBCryptoProv;
using SBRSA;
using SBSymmetricCrypto;
using SBPublicKeyCrypto;
using SBX509;
using SBPKCS7Utils;
using SBRandom;
using SBHashFunction;
using SBASN1Tree;
using SBASN1;
using SBCAdES;
using SBPKCS10;
using SBPKCS8;
using SBPEM;
using SBMIME;
using SBMessages;
using SBHTTPSClient;
using SBPKCS5;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBSHA2;
using SBDSA;


namespace SBMessages
{
	internal class TElChunkedEncryptingStream : System.IO.Stream, System.IDisposable
	{
	
		/// <summary>
		/// Plaintext source. It is read sequentially and is neither owned nor disposed here.
		/// </summary>
		internal System.IO.Stream FSourceStream;
		internal SBSymmetricCrypto.TElSymmetricCrypto FCrypto;
		internal SBSymmetricCrypto.TElSymmetricKeyMaterial FKeyMaterial;
		/// <summary>
		/// Count of source bytes consumed so far; Read never lets it pass FTotalIn.
		/// </summary>
		internal long FRead;
		/// <summary>
		/// Count of ciphertext bytes delivered to callers; Position reports it.
		/// </summary>
		internal long FWritten;
		/// <summary>
		/// AEAD tag captured at finalization. It stays empty until then, and stays empty for
		/// non-AEAD ciphers.
		/// </summary>
		internal byte[] FMac;
		/// <summary>
		/// Ciphertext produced but not yet delivered. Only the first FSpoolSize bytes are valid;
		/// the rest is spare capacity.
		/// </summary>
		internal byte[] FSpool;
		internal int FSpoolSize;
		internal int FAlgorithm;
		/// <summary>
		/// Plaintext byte budget, fixed at construction.
		/// </summary>
		internal long FTotalIn;
		/// <summary>
		/// Expected ciphertext size reported by Length. It is computed up front, so it is not
		/// measured output.
		/// </summary>
		internal long FTotalOut;
		/// <summary>
		/// Set once FinalizeEncryption has run, so finalization never repeats.
		/// </summary>
		internal bool FFinalized;
		protected internal SBTypes.TSBProgressEvent FOnProgress;

		/// <summary>
		/// Copies up to Size spooled bytes into Buffer, then shifts the remainder to the front so
		/// the spool always starts at index 0. It returns 0 when the spool is empty.
		/// </summary>
		internal int ReadFromSpool(byte[] Buffer, int StartIndex, int Size) {
			int Result = 0;
			Result = (int)SBUtils.__Global.Min((long)Size, (long)FSpoolSize);
			if (Result == 0)
			{
				return Result;
			}
			SBBufferUtils.__Global.SBMove(FSpool, 0, Buffer, StartIndex, Result);
			FSpoolSize =  FSpoolSize - Result;
			if (FSpoolSize > 0)
			{
				SBBufferUtils.__Global.SBMove(FSpool, Result, FSpool, 0, FSpoolSize);
			}
			
			return Result;
		}
		
		/// <summary>
		/// Appends bytes after the valid part of the spool, growing capacity only when needed.
		/// </summary>
		internal void WriteToSpool(byte[] Buffer, int StartIndex, int Size) {
			int Length = 0;
			Length = SBUtils.__Global.GetLength(FSpool);
			if ((FSpoolSize + Size) > Length)
			{
				// Capacity is rounded up to a multiple of 32768: with 5 bytes held and 10 added,
				// (15 + 32767) & -32768 = 32768.
				SBUtils.__Global.SetLength(ref FSpool, FSpoolSize + Size + 32767 & -32768);
			}
			SBBufferUtils.__Global.SBMove(Buffer, StartIndex, FSpool, FSpoolSize, Size);
			FSpoolSize =  FSpoolSize + Size;
			return;
		}
		
		/// <summary>
		/// Both Key and IV are cloned into the key material, so later changes to the caller's
		/// arrays have no effect. Algorithm 28673 is created in the default mode and all others in
		/// CBC; PKCS5 padding is set in both cases.
		/// </summary>
		public TElChunkedEncryptingStream(System.IO.Stream SourceStream, int Algorithm, byte[] Key, byte[] IV, int Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null) {
			SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try {
				Factory.CryptoProviderManager = Manager;
				if (Algorithm != 28673)
					FCrypto = Factory.CreateInstance(Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC); else
					FCrypto = Factory.CreateInstance(Algorithm, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
			}
			finally
			{
				object FactoryObj = Factory;
				// The factory is released whether CreateInstance succeeds or throws; FCrypto keeps
				// the created instance.
				SBUtils.__Global.FreeAndNil(ref FactoryObj);
				Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)FactoryObj;
			}
			if (FCrypto != null)
			{
				FKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Manager, (SBCryptoProv.TElCustomCryptoProvider)null);
				FKeyMaterial.Key =  SBBufferUtils.__Global.CloneArray(Key);
				FKeyMaterial.IV =  SBBufferUtils.__Global.CloneArray(IV);
				FCrypto.KeyMaterial =  FKeyMaterial;
				FCrypto.Padding =  SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
			}
			else
			{
				throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
			}
			FCrypto.InitializeEncryption();
			FSourceStream = SourceStream;
			FRead = 0;
			FWritten = 0;
			FSpool = SBUtils.__Global.EmptyArray();
			FSpoolSize = 0;
			FMac = SBUtils.__Global.EmptyArray();
			FAlgorithm = Algorithm;
			if (Count == 0)
			{
				FTotalIn = SBStreams.__Global.StreamBytesRemaining(SourceStream);
			}
			else
			{
				// A nonzero Count limits the input size to what the source still holds. It bounds
				// progress reporting, Length and what Read takes from the source.
				FTotalIn = (long)SBUtils.__Global.Min((long)Count, SBStreams.__Global.StreamBytesRemaining(SourceStream));
			}
			// For a padding block cipher, output is whole blocks plus one; with BlockSize 16, 100
			// input bytes give (6 + 1) * 16 = 112, and 32 bytes give 48, a full padding block.
			if ((FCrypto.BlockSize != 1) && (FCrypto.BlockSize != 0))
			{
				FTotalOut = ((FTotalIn / FCrypto.BlockSize) + 1) * FCrypto.BlockSize;
			}
			else
			{
				FTotalOut = FTotalIn;
			}
			FFinalized = false;
			return;
		}
		
		/// <summary>
		/// Only algorithm 28707 is accepted. The parameter set and key meshing are applied before
		/// encryption is initialized.
		/// </summary>
		public TElChunkedEncryptingStream(System.IO.Stream SourceStream, int Algorithm, byte[] Key, byte[] IV, byte[] ParamSet, int Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null) {
			if (Algorithm != 28707)
			{ 
				throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
			}
			FCrypto = new SBSymmetricCrypto.TElGOST28147SymmetricCrypto(SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8, (SBCryptoProv.TElCustomCryptoProvider)null);
			if (FCrypto != null)
			{
				(FCrypto as SBSymmetricCrypto.TElGOST28147SymmetricCrypto).ParamSet =  ParamSet;
				(FCrypto as SBSymmetricCrypto.TElGOST28147SymmetricCrypto).UseKeyMeshing =  true;
				FKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Manager, (SBCryptoProv.TElCustomCryptoProvider)null);
				FKeyMaterial.Key =  SBBufferUtils.__Global.CloneArray(Key);
				FKeyMaterial.IV =  SBBufferUtils.__Global.CloneArray(IV);
				FCrypto.KeyMaterial =  FKeyMaterial;
			}
			else
			{
				throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
			}
			FCrypto.InitializeEncryption();
			FSourceStream = SourceStream;
			FRead = 0;
			FWritten = 0;
			FSpool = SBUtils.__Global.EmptyArray();
			FSpoolSize = 0;
			FMac = SBUtils.__Global.EmptyArray();
			FAlgorithm = Algorithm;
			if (Count == 0)
			{
				FTotalIn = SBStreams.__Global.StreamBytesRemaining(SourceStream);
			}
			else
			{
				FTotalIn = (long)SBUtils.__Global.Min((long)Count, SBStreams.__Global.StreamBytesRemaining(SourceStream));
			}
			// CFB8 is a stream mode, so output length equals input length.
			FTotalOut = FTotalIn;
			FFinalized = false;
			return;
		}
		
		/// <summary>
		/// The AEAD variant uses a nonce instead of an IV, no padding and a 16-byte tag. Because
		/// the tag goes into Mac rather than the returned bytes, Length equals the plaintext size.
		/// </summary>
		public TElChunkedEncryptingStream(byte[] AssociatedData, System.IO.Stream SourceStream, int Algorithm, byte[] Key, byte[] Nonce, int Count = 0, SBCryptoProv.TElCustomCryptoProviderManager Manager = null) {
			SBSymmetricCrypto.TElSymmetricCryptoFactory Factory;
			byte[] TempBuffer = null;
			int TempLen = 0;

			if (!SBConstants.__Global.IsAEADAlgorithm(Algorithm))
			{
				throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
			}
			Factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
			try
			{
				Factory.CryptoProviderManager = Manager;
				FCrypto = (__Global.GetAEADCrypto(Factory, Algorithm));
			}
			finally
			{
				object FactoryObj = Factory;
				SBUtils.__Global.FreeAndNil(ref FactoryObj);
				Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)FactoryObj;
			}
			if (FCrypto != null)
			{
				FKeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Manager, (SBCryptoProv.TElCustomCryptoProvider)null);
				FKeyMaterial.Key =  SBBufferUtils.__Global.CloneArray(Key);
				FCrypto.KeyMaterial =  FKeyMaterial;
				FCrypto.Padding =  SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				FCrypto.TagSize =  16;
				FCrypto.Nonce =  Nonce;
			}
			else
			{
				throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
			}
			FSourceStream = SourceStream;
			FRead = 0;
			FWritten = 0;
			FSpool = SBUtils.__Global.EmptyArray();
			FSpoolSize = 0;
			FMac = SBUtils.__Global.EmptyArray();
			FAlgorithm = Algorithm;
			if (Count == 0)
			{
				FTotalIn = SBStreams.__Global.StreamBytesRemaining(SourceStream);
			}
			else
			{
				FTotalIn = (long)SBUtils.__Global.Min((long)Count, SBStreams.__Global.StreamBytesRemaining(SourceStream));
			}
			FTotalOut = FTotalIn;
			// CCM needs the associated data and payload sizes before initialization, which is why
			// FTotalIn must be known here.
			if (FCrypto.Mode == SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCCM)
			{
				FCrypto.AssociatedDataSize =  SBUtils.__Global.GetLength(AssociatedData);
				FCrypto.PayloadSize = (int)FTotalIn;
			}
			FCrypto.InitializeEncryption();
			// For 29953 the cipher is cast to the ChaCha20-Poly1305 type and given the associated
			// data as a property. Other AEAD ciphers absorb it through EncryptUpdate, into a
			// 1-byte scratch buffer, and then have AssociatedData cleared before Read's updates
			// begin.
			if (Algorithm == 29953)
			{
				(FCrypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Poly1305Mode =  SBPoly1305.TSBPoly1305Mode.pmDefault;
				(FCrypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).AAD =  AssociatedData;
			}
			else
			{
				if (SBUtils.__Global.GetLength(AssociatedData) > 0)
				{
					SBUtils.__Global.SetLength(ref TempBuffer, 1);
					TempLen = 1;
					FCrypto.EncryptUpdate(AssociatedData, 0, SBUtils.__Global.GetLength(AssociatedData), ref TempBuffer, 0, ref TempLen);
				}
				FCrypto.AssociatedData = false;
			}
			FFinalized = false;
			return;
		}
		/// <summary>
		/// Frees the cipher and key material and releases both buffers; the source stream is left
		/// open.
		/// </summary>
		public virtual void Destroy()
		{
			object Obj;
			if (FCrypto != null)
			{
				Obj = FCrypto;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)Obj;
			}
			if (FKeyMaterial != null)
			{
				Obj = FKeyMaterial;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FKeyMaterial = (SBSymmetricCrypto.TElSymmetricKeyMaterial)Obj;
			}
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FMac);
		}

		public void Dispose()
		{
			Destroy();
			base.Dispose();
		}

		public override bool CanRead
		{get {
			System.Boolean Result = false;
			Result = true;
			return Result;
		}}
		public override bool CanSeek
		{get {
			System.Boolean Result = false;
			Result = true;
			return Result;
		}}
		public override bool CanWrite
		{get {
			System.Boolean Result = false;
			Result = true;
			return Result;
		}}
		public override long Length
		{get {
			long Result = 0L;
			Result = FTotalOut;
			return Result;
		}}
		/// <summary>
		/// The setter ignores the value, so position only advances through Read.
		/// </summary>
		public override long Position
		{get {
			long Result = 0L;
			Result = FWritten;
			return Result;
		}
			set {
			return;
		}}
		public override void Flush()
		{
			return;
		}
		/// <summary>
		/// Does not move the stream. It only answers End or Current with a zero offset; every other
		/// request returns 0.
		/// </summary>
		public override long Seek(long Offset, System.IO.SeekOrigin Origin)
		{
			long Result = 0L;
			if ((Origin == System.IO.SeekOrigin.End) && (Offset == 0))
			{
				Result = FTotalOut;
			}
			else
				if ((Origin == System.IO.SeekOrigin.Current) && (Offset == 0))
			{
				Result = FWritten;
			}
			else
			{
				Result = 0;
			}
			return Result;
		}
		public override void SetLength(long Value)
		{
			return;
		}
		/// <summary>
		/// Serves spooled bytes first, then encrypts further source chunks until the request is
		/// filled or the cipher is finalized with an empty spool. It returns the number of bytes
		/// copied; 0 means the stream is exhausted.
		/// </summary>
		public override int Read(byte[] Buffer, int Offset, int Count)
		{
			TElChunkedEncryptingStream n = this;
			byte[] DecryptBuf = null;
			int Result, ReadFromCrypto;
			byte[] SourceBuf = null;
			int NumBytesRead;
			byte[] d = null;
			SBUtils.__Global.SetLength(ref SourceBuf, 32768);
			int ReadRes, i, j;
			bool Cancel1;
			Result = 0;
			NumBytesRead = Count;
			j = Offset;
			ReadRes = n.ReadFromSpool(Buffer, j, NumBytesRead);
			j += ReadRes;
			NumBytesRead -= ReadRes;
			FWritten += ReadRes;
			Result += ReadRes;
			// Even when no bytes are requested, the loop keeps running while the spool is empty
			// and finalization is pending. A zero-count Read can therefore encrypt a chunk into
			// the spool.
			while ((NumBytesRead > 0) || ((FSpoolSize == 0) && !FFinalized))
			{
				// Reading is capped at the remaining budget. Once FRead reaches FTotalIn, the read
				// asks for 0 bytes, returns 0 and triggers finalization.
				ReadRes = FSourceStream.Read(SourceBuf, 0, (int)SBUtils.__Global.Min((long)SBUtils.__Global.GetLength(SourceBuf), FTotalIn - FRead));
				FRead += ReadRes;
				Cancel1 = false;
				if (FOnProgress != null)
				{
					FOnProgress(this, FTotalIn, FRead, ref Cancel1);
				}
				if (Cancel1)
				{
					// Cancelling from the progress handler aborts the Read with an exception.
					throw new EElMessageError(8213, "Cancelled by user");
				}
				if (ReadRes > 0)
				{
					ReadFromCrypto = 0;
					// The first call passes a zero output size so the cipher can report the size
					// it needs; if it reports 0, one block is reserved. The second call does the
					// real encryption.
					FCrypto.EncryptUpdate(SourceBuf, 0, ReadRes, ref DecryptBuf, 0, ref ReadFromCrypto);
					if (ReadFromCrypto == 0)
					{
						ReadFromCrypto = FCrypto.BlockSize;
					}
					SBUtils.__Global.SetLength(ref DecryptBuf, ReadFromCrypto);
					FCrypto.EncryptUpdate(SourceBuf, 0, ReadRes, ref DecryptBuf, 0, ref ReadFromCrypto);
				}
				else
					if (!FFinalized)
				{
					// The final buffer holds one block, plus the tag for AEAD ciphers.
					ReadFromCrypto =  FCrypto.BlockSize;
					if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
					{
						ReadFromCrypto = ReadFromCrypto + FCrypto.TagSize;
					}
					SBUtils.__Global.SetLength(ref DecryptBuf, ReadFromCrypto);
					FCrypto.FinalizeEncryption(ref DecryptBuf, 0, ref ReadFromCrypto);
					if (SBConstants.__Global.IsAEADAlgorithm(FAlgorithm))
					{
						if (FAlgorithm == 29953)
						{
							SBUtils.__Global.SetLength(ref d, 16);
							d = (FCrypto as SBSymmetricCrypto.TElAEADChaCha20Poly1305SymmetricCrypto).Tag;
							SBUtils.__Global.SetLength(ref FMac, FCrypto.TagSize);
							int LastIndex = FCrypto.TagSize - 1;
							i = 0;
							
							if (i <= LastIndex) {
								LastIndex++;
							do {
								FMac[i] = d[i];
								i++;
							} while (i != LastIndex);
							
							}
						}
						else
							if (ReadFromCrypto >= FCrypto.TagSize)
						{
							SBUtils.__Global.SetLength(ref FMac, FCrypto.TagSize);
							ReadFromCrypto = ReadFromCrypto - FCrypto.TagSize;
							SBBufferUtils.__Global.SBMove(DecryptBuf, ReadFromCrypto, FMac, 0, FCrypto.TagSize);
						}
						
					}
					FFinalized = true;
				}
				else
				{
					ReadFromCrypto = 0;
				}
				ReadRes = (int)SBUtils.__Global.Min((long)ReadFromCrypto, (long)NumBytesRead);
				SBBufferUtils.__Global.SBMove(DecryptBuf, 0, Buffer, j, ReadRes);
				j += ReadRes;
				FWritten += ReadRes;
				Result += ReadRes;
				NumBytesRead -= ReadRes;
				// Output beyond what the caller asked for is spooled for the next Read.
				if (ReadFromCrypto > ReadRes)
				{
					n.WriteToSpool(DecryptBuf, ReadRes, ReadFromCrypto - ReadRes);
				}
				if (FFinalized && (FSpoolSize == 0))
				{
					break;
				}
			}
			SBUtils.__Global.ReleaseArray(ref SourceBuf);
			SBUtils.__Global.ReleaseArray(ref DecryptBuf);
			return Result;
		}
		public override  void Write(byte[] Buffer,int Offset,int Count)
		{
			return;
		}
		/// <summary>
		/// Callback that supplies the tag, copying at most MaxSize bytes; StartIndex is not used.
		/// It throws if the tag has not been captured, so it only works after Read has reached
		/// finalization on an AEAD cipher.
		/// </summary>
		public void HandleMacNeeded(object Sender, long StartIndex, byte[] Buffer, int Offset, int MaxSize, ref int Read)
		{
			if (SBUtils.__Global.GetLength(FMac) == 0)
			{
				throw new EElMessageError(8207, "Internal error");
			}
			Read = (int)SBUtils.__Global.Min((long)MaxSize, (long)SBUtils.__Global.GetLength(FMac));
			SBBufferUtils.__Global.SBMove(FMac, 0, Buffer, Offset, Read);
		}
		
		public byte[] Mac
		{
			get { return FMac; }
		}
		
		public event SBTypes.TSBProgressEvent OnProgress {
			add {
				FOnProgress += value;
			}
			remove {
				FOnProgress -= value;
			}
		}
	}
}
namespace SBMessages
{
	/// <summary>
	/// Adds no members to TElPKCS7Issuer beyond a parameterless constructor.
	/// </summary>
	internal class TElPKCS7FakedIssuer : SBPKCS7Utils.TElPKCS7Issuer
	{
		public TElPKCS7FakedIssuer()
		{
		}
	}

}
