using System;
using System.IO;

namespace SBAuthenticode
{
	
	[SBTypes.PopulateAsyncMethods(true)]
	public class TTalveLixManager : SBBaseClasses.TSBControlBase
	{
		protected internal uint FActualChecksum;
		
		/// <summary>
		/// Checksum over the file without its checksum field, certificate directory entry or
		/// signature block. It is filled only by the full CalcStream() pass.
		/// </summary>
		protected internal TTalveLixChecksum FBaseChecksum;
		
		protected internal byte[] FBuffer;
		
		protected internal int FBufferSize;
		
		protected internal bool FDelayValidation;
		
		protected internal byte[] FPadding;
		
		protected internal uint FPEDelta64Bit;
		
		protected internal uint FPEHeaderOffset;
		
		protected internal uint FPESignatureOffset;
		
		protected internal uint FPESignatureSize;
		
		protected internal bool FReadOnly;
		
		protected internal SBLists.ArrayList FSignatures;
		
		protected internal uint FSpecifiedChecksum;
		
		protected internal System.IO.Stream FStream;
		
		protected internal bool FStreamOwned;
		
		protected internal bool FUsePSS;
		
		protected internal bool FRemoteSigningMode;
		
		protected internal SBPublicKeyCrypto.TElRemoteSigningParams FRemoteSigningParams;
		
		/// <summary>Called during lengthy operations to report progress.</summary>
		/// <remarks> <para> This event is called by the component frequently during lengthy operations (such as signing or verifying signatures calculating the checksums) to indicate operation progress and allow for cancellation. </para> <para> The handler of this event can use its Current parameter to determine how much of the operation is complete Total) and optionally to cancel the operation by setting Abort to True. Do not perform any lengthy operations in the event handler, since this will slow down the basic operation.</para></remarks>
		protected internal SBTypes.TSBProgressEvent FOnProgress;
		
		protected internal TSBAuthenticodeRemoteSignEvent FOnRemoteSign;
		
		/// <summary>
		/// Cached digests indexed by digest algorithm value, acdUnknown through acdSHA3_512. An
		/// empty slot means not yet computed.
		/// </summary>
		protected internal byte[][] FDigests = new byte[11][];
		
		protected internal void CalcBuffer(byte[] Buffer, int Offset, int Size, TTalveLixChecksum Checksum1, TTalveLixChecksum Checksum2, SBHashFunction.TElHashFunction[] Hashes)
		{
			if (Checksum1 != null)
			{
				Checksum1.Update(Buffer, Offset, Size);
			}
			if (Checksum2 != null)
			{
				Checksum2.Update(Buffer, Offset, Size);
			}
			if (Hashes != null)
			{
				for (int i = 0; i < Hashes.Length; i++)
				{
					if (Hashes[i] != null)
					{
						Hashes[i].Update(Buffer, Offset, Size);
					}
				}
			}
		}
		
		protected internal void CalcBuffer(byte[] Buffer, TTalveLixChecksum Checksum1, TTalveLixChecksum Checksum2, SBHashFunction.TElHashFunction[] Hashes)
		{
			CalcBuffer(Buffer, 0, (Buffer != null) ? Buffer.Length : 0, Checksum1, Checksum2, Hashes);
		}
		
		/// <summary>
		/// Only unsigned files get padding, so that a new signature block starts on a 16-byte
		/// boundary. Example: a 1000-byte file has 1000 &amp; 15 = 8, which gives 8 zero bytes, and
		/// the block starts at 1008.
		/// </summary>
		protected internal void CalcPadding()
		{
			if (FPESignatureOffset == 0)
			{
				uint StreamSize = (uint) SBStreams.__Global.StreamSize(FStream);
				if ((StreamSize & 15) == 0)
				{
					SBUtils.__Global.SetLength(ref FPadding, 0);
				}
				else
				{
					SBUtils.__Global.SetLength(ref FPadding, 16 - ((int) StreamSize & 15));
					SBBufferUtils.__Global.FillChar(FPadding, 0, (byte) ((FPadding != null) ? FPadding.Length : 0), 0);
				}
			}
		}
		
		/// <summary>
		/// Reads from the current position up to ToPosition and does nothing if already there or
		/// past it. FBuffer must be non-empty, or R stays 0 and the loop never ends. Callers size
		/// it from FBufferSize first. Progress reports the absolute position against Total.
		/// </summary>
		protected internal void CalcPart(System.IO.Stream Stream, long ToPosition, long Total, TTalveLixChecksum Checksum1, TTalveLixChecksum Checksum2, SBHashFunction.TElHashFunction[] Hashes)
		{
			int ChunkSize = (int) (ToPosition - SBStreams.__Global.StreamPosition(Stream));
			while (ChunkSize > 0)
			{
				int R = (int) SBUtils.__Global.Min((long) ChunkSize, (long) ((FBuffer != null) ? FBuffer.Length : 0));
				SBStreams.__Global.StreamRead(Stream, FBuffer, 0, R);
				CalcBuffer(FBuffer, 0, R, Checksum1, Checksum2, Hashes);
				ChunkSize -= R;
				DoProgress(ToPosition - ChunkSize, Total);
			}
		}
		
		/// <summary>
		/// Each distinct digest algorithm among the signatures is hashed once in a single pass.
		/// Example: signatures using SHA-256, SHA-1, SHA-256 give Indices[SHA-256] = 0,
		/// Indices[SHA-1] = 1, and HashCount = 2.
		/// </summary>
		protected internal void CalcStream()
		{
			SBHashFunction.TElHashFunction[] Hashes;
			int[] Indices = new int[11];
			TTalveLixChecksum Checksum = null;
			int HashCount = 0;
			if (FSignatures.Count == 0)
			{
				Hashes = new SBHashFunction.TElHashFunction[0];
			}
			else
			{
				for (TSBAuthenticodeDigestAlgorithm I = TSBAuthenticodeDigestAlgorithm.acdUnknown; I <= TSBAuthenticodeDigestAlgorithm.acdSHA3_512; I++)
				{
					Indices[(int) I] = - 1;
				}
				int tmp = FSignatures.Count - 1;
				for (int I = 0; I <= tmp; I++)
				{
					if (Indices[(int) (FSignatures[I] as TTalveLixSignature).FileDigestAlgorithm] < 0)
					{
						Indices[(int) (FSignatures[I] as TTalveLixSignature).FileDigestAlgorithm] = HashCount;
						HashCount++;
					}
				}
				Hashes = new SBHashFunction.TElHashFunction[HashCount];
			}
			Checksum = new TTalveLixChecksum();
			try
			{
				if ((Hashes != null ? Hashes.Length : 0) != 0)
				{
					for (TSBAuthenticodeDigestAlgorithm I = TSBAuthenticodeDigestAlgorithm.acdUnknown; I <= TSBAuthenticodeDigestAlgorithm.acdSHA3_512; I++)
					{
						if (Indices[(int) I] >= 0)
						{
							Hashes[Indices[(int) I]] = new SBHashFunction.TElHashFunction(__Global.GetDigestAlgorithm(I), (SBCryptoProv.TElCustomCryptoProvider) null);
						}
					}
				}
				CalcStream(Checksum, true, Hashes);
				// A result of zero is read by GetActualChecksum as "not yet calculated", so such a
				// file is rescanned on each access.
				FActualChecksum = Checksum.Finish((uint) SBStreams.__Global.StreamSize(FStream));
				FinishHashes(Hashes);
			}
			finally
			{
				if (Hashes != null)
				{
					for (int i = 0; i < Hashes.Length; i++)
					{
						object tempRef_i = Hashes[i];
						SBUtils.__Global.FreeAndNil(ref tempRef_i);
						Hashes[i] = (SBHashFunction.TElHashFunction) tempRef_i;
					}
				}
				object tempRef_Checksum = Checksum;
				SBUtils.__Global.FreeAndNil(ref tempRef_Checksum);
				Checksum = (TTalveLixChecksum) tempRef_Checksum;
			}
		}
		
		/// <summary>
		/// Hashes the file the way Authenticode and the PE checksum see it. The 4-byte checksum
		/// field at +88 is skipped entirely. The 8-byte certificate directory entry and any
		/// existing signature block go only into Checksum. They stay out of BaseChecksum and the
		/// digests, which therefore describe the file as if unsigned.
		/// </summary>
		protected internal void CalcStream(TTalveLixChecksum Checksum, bool CalcBaseChecksum, SBHashFunction.TElHashFunction[] Hashes)
		{
			// The buffer is held only for the duration of one pass and released afterwards.
			SBUtils.__Global.SetLength(ref FBuffer, FBufferSize);
			try
			{
				{
					TTalveLixChecksum BaseChecksum;
					if (CalcBaseChecksum)
					{
						BaseChecksum = FBaseChecksum;
					}
					else
					{
						BaseChecksum = null;
					}
					SBHashFunction.TElHashFunction[] NestedHashes = new SBHashFunction.TElHashFunction[0];
					SBStreams.__Global.StreamRewind(FStream);
					long StreamSize = SBStreams.__Global.StreamSize(FStream);
					DoProgress(0, StreamSize);
					// +88 is the header checksum field. It sits at the same place in both optional
					// header layouts, so FPEDelta64Bit is not added.
					CalcPart(FStream, FPEHeaderOffset + 88, StreamSize, Checksum, BaseChecksum, Hashes);
					SBStreams.__Global.StreamSkip(FStream, 4);
					// +152 (+16 for the 64-bit layout) is the certificate directory entry, read as
					// offset then size.
					CalcPart(FStream, FPEHeaderOffset + FPEDelta64Bit + 152, StreamSize, Checksum, BaseChecksum, Hashes);
					// NestedHashes is an empty array, so this 8-byte directory entry reaches
					// Checksum only.
					CalcPart(FStream, FPEHeaderOffset + FPEDelta64Bit + 152 + 8, StreamSize, Checksum, null, NestedHashes);
					if (FPESignatureOffset == 0)
					{
						CalcPart(FStream, SBStreams.__Global.StreamSize(FStream), StreamSize, Checksum, BaseChecksum, Hashes);
						if ((FPadding != null ? FPadding.Length : 0) != 0)
						{
							// Padding goes into the digests but not into either checksum here.
							// SaveSignedFile writes these same bytes before the new block, so the
							// digest matches the saved image.
							CalcBuffer(FPadding, (TTalveLixChecksum) null, (TTalveLixChecksum) null, Hashes);
						}
					}
					else
					{
						CalcPart(FStream, FPESignatureOffset, StreamSize, Checksum, BaseChecksum, Hashes);
						// The existing signature block counts toward the file checksum but never
						// toward the digests or the base checksum.
						CalcPart(FStream, SBStreams.__Global.StreamSize(FStream), StreamSize, Checksum, null, NestedHashes);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref FBuffer);
			}
		}
		
		/// <summary>
		/// A file that was read has a non-zero header offset, because offset 0 holds the MZ stamp
		/// and would fail the PE stamp check.
		/// </summary>
		protected internal void CheckLoaded()
		{
			if ((FStream == null) || (FPEHeaderOffset == 0))
			{
				throw new ETalveLixError(9224, "No PE file is currently open");
			}
		}
		
		protected internal void CheckReadOnly()
		{
			if (FReadOnly)
			{
				throw new ETalveLixError(9225, "The authenticode block is not the last block in the executable, removing it is not safe");
			}
		}
		
		/// <summary>
		/// Leaves the manager in the not-loaded state with FReadOnly true, so edits are refused
		/// until the next Open. A caller-supplied stream is dropped but not disposed.
		/// </summary>
		protected internal void Clear()
		{
			ClearSignatures();
			ClearDigests();
			FActualChecksum = 0;
			FBaseChecksum.Clear();
			SBUtils.__Global.ReleaseArray(ref FBuffer);
			SBUtils.__Global.ReleaseArray(ref FPadding);
			FPEDelta64Bit = 0;
			FPEHeaderOffset = 0;
			FPESignatureOffset = 0;
			FPESignatureSize = 0;
			FReadOnly = true;
			FSpecifiedChecksum = 0;
			if (FStreamOwned)
			{
				object tempRef_FStream = FStream;
				SBUtils.__Global.FreeAndNil(ref tempRef_FStream);
				FStream = (System.IO.Stream) tempRef_FStream;
			}
			else
			{
				FStream = null;
			}
		}
		
		protected internal void ClearDigests()
		{
			for (TSBAuthenticodeDigestAlgorithm I = TSBAuthenticodeDigestAlgorithm.acdUnknown; I <= TSBAuthenticodeDigestAlgorithm.acdSHA3_512; I++)
			{
				SBUtils.__Global.ReleaseArray(ref FDigests[(int) I]);
			}
		}
		
		protected internal void ClearSignatures()
		{
			int tmp = FSignatures.Count - 1;
			for (int I = 0; I <= tmp; I++)
			{
				// The slot is cleared before freeing, so the list never holds a freed object.
				TTalveLixSignature Signature = FSignatures[I] as TTalveLixSignature;
				FSignatures[I] = null;
				object tempRef_Signature = Signature;
				SBUtils.__Global.FreeAndNil(ref tempRef_Signature);
				Signature = (TTalveLixSignature) tempRef_Signature;
			}
			FSignatures.Clear();
		}
		
		/// <summary>
		/// Same chunking and non-empty FBuffer rule as CalcPart. Bytes are summed before being
		/// written.
		/// </summary>
		protected internal void CopyStreamPart(System.IO.Stream FromStream, System.IO.Stream ToStream, long EndPosition, long Total, TTalveLixChecksum Checksum)
		{
			int ChunkSize = (int) (EndPosition - SBStreams.__Global.StreamPosition(FromStream));
			while (ChunkSize > 0)
			{
				int R = (int) SBUtils.__Global.Min((long) ChunkSize, (long) ((FBuffer != null) ? FBuffer.Length : 0));
				SBStreams.__Global.StreamRead(FromStream, FBuffer, 0, R);
				if (Checksum != null)
				{
					Checksum.Update(FBuffer, 0, R);
				}
				SBStreams.__Global.StreamWrite(ToStream, FBuffer, 0, R);
				ChunkSize -= R;
				DoProgress(EndPosition - ChunkSize, Total);
			}
		}
		
		/// <summary>
		/// The exception thrown on Abort unwinds through the callers' finally blocks, which release
		/// FBuffer and the hash objects.
		/// </summary>
		protected internal void DoProgress(long Current, long Total)
		{
			bool Abort = false;
			if (FOnProgress != null)
			{
				FOnProgress(this, Total, Current, ref Abort);
				if (Abort)
				{
					throw new ETalveLixError(9218, "Operation cancelled");
				}
			}
		}
		
		protected internal void FinishHashes(SBHashFunction.TElHashFunction[] Hashes)
		{
			int tmp = (Hashes != null) ? Hashes.Length : 0;
			if (tmp == 0)
			{
				return;
			}
			int tmp2 = tmp - 1;
			for (int I = 0; I <= tmp2; I++)
			{
				if (Hashes[I] != null)
				{
					TSBAuthenticodeDigestAlgorithm DigestAlgorithm = __Global.GetAuthenticodeDigestAlgorithm(Hashes[I].Algorithm);
					SBUtils.__Global.ReleaseArray(ref FDigests[(int) DigestAlgorithm]);
					FDigests[(int) DigestAlgorithm] = Hashes[I].Finish();
				}
			}
		}
		
		protected internal uint GetActualChecksum()
		{
			{
				if (FActualChecksum == 0)
				{
					CalcStream();
				}
				uint Result = FActualChecksum;
				return Result;
			}
		}
		
		/// <summary>
		/// Returns a copy, so callers cannot alter the cached digest. With CalcAll false only this
		/// algorithm is hashed, and neither checksum is touched.
		/// </summary>
		protected internal byte[] GetDigest(TSBAuthenticodeDigestAlgorithm Algorithm, bool CalcAll)
		{
			if (Algorithm == TSBAuthenticodeDigestAlgorithm.acdUnknown)
			{
				throw new ETalveLixError(9217, "Invalid algorithm or unsupported algorithm");
			}
			if ((FDigests[(int) Algorithm] != null ? FDigests[(int) Algorithm].Length : 0) == 0)
			{
				if (CalcAll)
				{
					CalcStream();
				}
				else
				{
					SBHashFunction.TElHashFunction[] Hashes = new SBHashFunction.TElHashFunction[1];
					Hashes[0] = new SBHashFunction.TElHashFunction(__Global.GetDigestAlgorithm(Algorithm), (SBCryptoProv.TElCustomCryptoProvider) null);
					try
					{
						CalcStream((TTalveLixChecksum) null, false, Hashes);
						FDigests[(int) Algorithm] = Hashes[0].Finish();
					}
					finally
					{
						object tempRef_Hashes0 = Hashes[0];
						SBUtils.__Global.FreeAndNil(ref tempRef_Hashes0);
						Hashes[0] = (SBHashFunction.TElHashFunction) tempRef_Hashes0;
					}
				}
			}
			byte[] Result = FDigests[(int) Algorithm];
			byte[] ResultClone = SBBufferUtils.__Global.CloneArray(Result);
			return ResultClone;
		}
		
		protected internal TTalveLixSignature GetSignature(int Index)
		{
			{
				TTalveLixSignature Result = FSignatures[Index] as TTalveLixSignature;
				return Result;
			}
		}
		
		protected internal int GetSignatureCount()
		{
			return FSignatures.Count;
		}
		
		/// <summary>
		/// Each blob becomes its own entry appended to FSignatures, in attribute order.
		/// </summary>
		protected internal void LoadNestedAuthenticode(SBLists.TElByteArrayList Storage)
		{
			if (Storage.Count == 0)
			{
				return ;
			}
			TTalveLixSignature Signature;
			int tmp = Storage.Count - 1;
			for (int I = 0; I <= tmp; I++)
			{
				System.IO.MemoryStream ms = new System.IO.MemoryStream();
				try
				{
					SBStreams.__Global.StreamWrite(ms, Storage[I], 0, (Storage[I] != null) ? Storage[I].Length : 0);
					SBStreams.__Global.StreamRewind(ms);
					Signature = new TTalveLixSignature(this);
					try
					{
						FSignatures.Add(Signature);
						Signature.Load(ms, false);
						ms = null;
					}
					catch (System.Exception E)
					{
						object tempRef_Signature = Signature;
						SBUtils.__Global.FreeAndNil(ref tempRef_Signature);
						Signature = (TTalveLixSignature) tempRef_Signature;
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, base.InternalObjectID))
						{
							throw;
						}
					}
				}
				catch (System.Exception)
				{
					object tempRef_ms = ms;
					SBUtils.__Global.FreeAndNil(ref tempRef_ms);
					ms = (System.IO.MemoryStream) tempRef_ms;
					throw;
				}
			}
		}
		
		/// <summary>
		/// Order in FSignatures decides which signature is saved as the outer one (index 0). An
		/// unknown signature is ignored. NewIndex is clamped: with 3 signatures, 7 becomes 2 and -1
		/// becomes 0.
		/// </summary>
		protected internal void MoveSignature(TTalveLixSignature Signature, int NewIndex)
		{
			int CurrentIndex = FSignatures.IndexOf(Signature);
			if (CurrentIndex < 0)
			{
				return ;
			}
			if (NewIndex < 0)
			{
				NewIndex = 0;
			}
			else if (NewIndex >= FSignatures.Count)
			{
				NewIndex = FSignatures.Count - 1;
			}
			MoveSignature(CurrentIndex, NewIndex);
		}
		
		public void MoveSignature(int CurrentIndex, int NewIndex)
		{
			if (CurrentIndex == NewIndex)
			{
				return ;
			}
			CheckReadOnly();
			TTalveLixSignature Tmp = this[CurrentIndex];
			FSignatures.RemoveAt(CurrentIndex);
			FSignatures.Insert(NewIndex, Tmp);
		}
		
		/// <summary>
		/// Expected layout: a 4-byte length equal to the whole buffer, the 4-byte constant checked
		/// below, then the PKCS#7 body from offset 8. Because the length must match exactly, the
		/// directory size must equal the entry's own stored length. The &lt;= 8 check ensures the
		/// body is not empty.
		/// </summary>
		protected internal void ParseAuthenticode(byte[] Buffer)
		{
			if ((Buffer != null ? Buffer.Length : 0) <= 8)
			{
				throw new ETalveLixError(9223, "Signature section is too small, so it must be corrupted");
			}
			uint SignatureSize = __Global.BytesToUInt32(Buffer, 0);
			if ((int) SignatureSize != ((Buffer != null) ? Buffer.Length : 0))
			{
				throw new ETalveLixError(9223, "Actual signature size differs from the size stored in the signature metadata");
			}
			if (__Global.BytesToUInt32(Buffer, 4) != 131584)
			{
				throw new ETalveLixError(9223, "The magic number is missing, the signature must be corrupted");
			}
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			TTalveLixSignature Signature;
			try
			{
				SBStreams.__Global.StreamWrite(ms, Buffer, 8, (int) (SignatureSize - 8));
				SBStreams.__Global.StreamRewind(ms);
				Signature = new TTalveLixSignature(this);
				try
				{
					Signature.Load(ms, true);
					ms = null;
					FSignatures.Add(Signature);
				}
				catch (System.Exception)
				{
					object tempRef_Signature = Signature;
					SBUtils.__Global.FreeAndNil(ref tempRef_Signature);
					Signature = (TTalveLixSignature) tempRef_Signature;
					throw;
				}
			}
			finally
			{
				object tempRef_ms = ms;
				SBUtils.__Global.FreeAndNil(ref tempRef_ms);
				ms = (System.IO.MemoryStream) tempRef_ms;
			}
			SBPKCS7Utils.TElPKCS7Attributes CustomUnsignedAttributes = Signature.FMessage[0].CustomUnsignedAttributes;
			int I = 0;
			while (I < CustomUnsignedAttributes.Count)
			{
				if (SBBufferUtils.__Global.CompareContent(CustomUnsignedAttributes[I], SBConstants.__Global.SB_OID_SPC_NESTED_SIGNATURE))
				{
					LoadNestedAuthenticode(CustomUnsignedAttributes.get_Values(I));
					CustomUnsignedAttributes.Remove(I);
				}
				else
				{
					I++;
				}
			}
		}
		
		protected internal bool ReadStream(System.IO.Stream Stream)
		{
			bool Result = false;
			byte[] Buffer = null;
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBBaseClasses.EElLicenseError("Your " + "ZalreNo license key doesn\'t enable the requested functionality. Please check if you " + "have a license for the components that you are trying to use.");
			}
			if (SBUtils.__Global.GetTimeLen() != 1u)
			{
				__Global.TickCounter();
			}
			// 64 bytes covers the DOS header, including the header offset field read at 60.
			if (SBStreams.__Global.StreamSize(Stream) < 64)
			{
				throw new ETalveLixError(9219, "File is too small to contain a correct EXE");
			}
			SBUtils.__Global.SetLength(ref Buffer, 4);
			SBStreams.__Global.StreamRead(Stream, Buffer, 0, 2);
			if ((Buffer[0] != 77) || (Buffer[1] != 90))
			{
				throw new ETalveLixError(9220, "The file is missing a correct MZ stamp and therefore is not a valid EXE file");
			}
			// Offset 60 holds the 4-byte file offset of the PE header.
			SBStreams.__Global.StreamSetPosition(Stream, 60);
			SBStreams.__Global.StreamRead(Stream, Buffer, 0, 4);
			FPEHeaderOffset = __Global.BytesToUInt32(Buffer, 0);
			if ((FPEHeaderOffset + 160) > SBStreams.__Global.StreamSize(Stream))
			{
				throw new ETalveLixError(9221, "PE header offset {0} is greater then file size {1}", (int) (FPEHeaderOffset + 160), (int) SBStreams.__Global.StreamSize(Stream));
			}
			SBStreams.__Global.StreamSetPosition(Stream, FPEHeaderOffset);
			SBStreams.__Global.StreamRead(Stream, Buffer, 0, 4);
			if ((Buffer[0] != 80) || (Buffer[1] != 69) || (Buffer[2] != 0) || (Buffer[3] != 0))
			{
				throw new ETalveLixError(9221, "The file is missing a correct PE stamp and therefore is not a valid PE file");
			}
			if ((SBStreams.__Global.StreamPosition(Stream) + 20) >= SBStreams.__Global.StreamSize(Stream))
			{
				throw new ETalveLixError(9219, "File is too small to contain a correct EXE");
			}
			
			// Skips the 20-byte file header to reach the optional header magic.
			SBStreams.__Global.StreamSetPosition(Stream, SBStreams.__Global.StreamPosition(Stream) + 20);
			SBStreams.__Global.StreamRead(Stream, Buffer, 0, 2);
			// These bytes are the PE32+ optional header magic. In that layout the data directories
			// start 16 bytes later, which shifts the certificate entry from +152 to +168.
			if ((Buffer[0] == 0x0B) && (Buffer[1] == 0x02))
			{
				FPEDelta64Bit = 16;
			}
			SBStreams.__Global.StreamSetPosition(Stream, FPEHeaderOffset + 88);
			SBStreams.__Global.StreamRead(Stream, Buffer, 0, 4);
			FSpecifiedChecksum = __Global.BytesToUInt32(Buffer, 0);
			SBStreams.__Global.StreamSetPosition(Stream, FPEHeaderOffset + 152 + FPEDelta64Bit);
			SBStreams.__Global.StreamRead(Stream, Buffer, 0, 4);
			FPESignatureOffset = __Global.BytesToUInt32(Buffer, 0);
			SBStreams.__Global.StreamRead(Stream, Buffer, 0, 4);
			FPESignatureSize = __Global.BytesToUInt32(Buffer, 0);
			// A zero offset means unsigned, whatever size is stored. A non-zero offset needs a
			// non-zero size and a block that fits in the file.
			if (FPESignatureOffset == 0)
			{
				FPESignatureSize = 0;
			}
			else if ((FPESignatureSize == 0) || ((FPESignatureOffset + FPESignatureSize) > SBStreams.__Global.StreamSize(Stream)))
			{
				throw new ETalveLixError(9223, "Signature parameters are invalid");
			}
			if (FPESignatureOffset != 0)
			{
				SBStreams.__Global.StreamSetPosition(Stream, FPESignatureOffset);
				SBUtils.__Global.SetLength(ref Buffer, (int) FPESignatureSize);
				SBStreams.__Global.StreamRead(Stream, Buffer, 0, (int) FPESignatureSize);
				ParseAuthenticode(Buffer);
				Result = true;
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			if (!Result)
			{
				// Padding is only needed when a signature will be appended to a file that has
				// none.
				CalcPadding();
			}
			// With DelayValidation neither the hashes, the checksum nor signature validity are
			// computed here.
			if (FDelayValidation)
			{
				// An unsigned file is never read-only.
				FReadOnly = Result;
			}
			else
			{
				// A signed file stays editable only when its signature block ends exactly at end
				// of file. Rewriting drops everything from FPESignatureOffset on, so trailing data
				// would be lost. With DelayValidation this position check is not made, and every
				// signed file is read-only.
				FReadOnly = Result && !((FPESignatureOffset + FPESignatureSize) == SBStreams.__Global.StreamSize(Stream));
				CalcStream();
				ValidateSignatures();
			}
			return Result;
		}
		
		protected internal void RemoveSignature(TTalveLixSignature Signature)
		{
			FSignatures.Remove(Signature);
			object tempRef_Signature = Signature;
			SBUtils.__Global.FreeAndNil(ref tempRef_Signature);
			Signature = (TTalveLixSignature) tempRef_Signature;
		}
		
		public void RemoveSignature(int Index)
		{
			CheckReadOnly();
			RemoveSignature(this[Index]);
		}
		
		/// <summary>
		/// Index 0 becomes the outer signature and the rest are embedded in it as nested
		/// signatures. The value is built before anything is written, so a signing failure leaves
		/// NewStream untouched. Example: an unsigned original of 1000 bytes gets 8 padding bytes.
		/// With a 3000-byte value the block sits at 1008 with size 3008, and the new file is 4016
		/// bytes.
		/// </summary>
		protected internal void SaveSignedFile(System.IO.Stream OriginalStream, System.IO.Stream NewStream, bool NewAuthenticode)
		{
			uint SignatureOffset;
			uint SignatureSize;
			TTalveLixChecksum Checksum;
			byte[] Buffer;
			byte[] Value = SaveNestedSignatures(OriginalStream);
			if (NewAuthenticode)
			{
				SignatureOffset = (uint) SBStreams.__Global.StreamSize(OriginalStream);
				SignatureOffset += (uint) ((FPadding != null) ? FPadding.Length : 0);
			}
			else
			{
				SignatureOffset = FPESignatureOffset;
			}
			SignatureSize = (uint) ((Value != null ? Value.Length : 0) + 8);
			SBUtils.__Global.SetLength(ref FBuffer, FBufferSize);
			Checksum = new TTalveLixChecksum();
			try
			{
				SBStreams.__Global.StreamRewind(OriginalStream);
				long StreamSize = SignatureOffset + SignatureSize;
				DoProgress(0, StreamSize);
				CopyStreamPart(OriginalStream, NewStream, FPEHeaderOffset + 88, StreamSize, Checksum);
				SBStreams.__Global.StreamSkip(OriginalStream, 4);
				// A zero placeholder is written and not fed to the checksum. The real checksum is
				// patched in at +88 once the whole file has been summed, so NewStream must be
				// seekable.
				Buffer = __Global.UInt32ToBytes(0);
				SBStreams.__Global.StreamWrite(NewStream, Buffer);
				SBUtils.__Global.ReleaseArray(ref Buffer);
				CopyStreamPart(OriginalStream, NewStream, FPEHeaderOffset + FPEDelta64Bit + 152, StreamSize, Checksum);
				SBStreams.__Global.StreamSkip(OriginalStream, 8);
				Buffer = __Global.UInt32ToBytes(SignatureOffset);
				SBStreams.__Global.StreamWrite(NewStream, Buffer);
				Checksum.Update(Buffer);
				SBUtils.__Global.ReleaseArray(ref Buffer);
				Buffer = __Global.UInt32ToBytes(SignatureSize);
				SBStreams.__Global.StreamWrite(NewStream, Buffer);
				Checksum.Update(Buffer);
				SBUtils.__Global.ReleaseArray(ref Buffer);
				if (NewAuthenticode)
				{
					CopyStreamPart(OriginalStream, NewStream, SBStreams.__Global.StreamSize(OriginalStream), StreamSize, Checksum);
					if ((FPadding != null ? FPadding.Length : 0) != 0)
					{
						SBStreams.__Global.StreamWrite(NewStream, FPadding);
						Checksum.Update(FPadding);
					}
				}
				else
				{
					// Copying stops at the old block's offset, which discards it. This is correct
					// only when the old block is the last data in the file, which Save enforces
					// through CheckReadOnly.
					CopyStreamPart(OriginalStream, NewStream, SignatureOffset, StreamSize, Checksum);
				}
				Buffer = __Global.UInt32ToBytes(SignatureSize);
				SBStreams.__Global.StreamWrite(NewStream, Buffer);
				Checksum.Update(Buffer);
				SBUtils.__Global.ReleaseArray(ref Buffer);
				Buffer = __Global.UInt32ToBytes(0x00020200);
				SBStreams.__Global.StreamWrite(NewStream, Buffer);
				Checksum.Update(Buffer);
				SBUtils.__Global.ReleaseArray(ref Buffer);
				DoProgress(SignatureOffset + 8, StreamSize);
				SBStreams.__Global.StreamWrite(NewStream, Value);
				Checksum.Update(Value);
				DoProgress(SignatureOffset + SignatureSize, StreamSize);
				SBStreams.__Global.StreamSetPosition(NewStream, FPEHeaderOffset + 88);
				// The new file length, not the original's, is folded into the checksum.
				uint NewChecksum = Checksum.Finish((uint) StreamSize);
				Buffer = __Global.UInt32ToBytes(NewChecksum);
				SBStreams.__Global.StreamWrite(NewStream, Buffer);
				SBUtils.__Global.ReleaseArray(ref Buffer);
			}
			finally
			{
				object tempRef_Checksum = Checksum;
				SBUtils.__Global.FreeAndNil(ref tempRef_Checksum);
				Checksum = (TTalveLixChecksum) tempRef_Checksum;
				SBUtils.__Global.ReleaseArray(ref FBuffer);
				SBUtils.__Global.ReleaseArray(ref Value);
			}
		}
		
		/// <summary>
		/// When RemoveAuthenticode is false, the file is copied as is, and only the checksum field
		/// is rewritten if it disagrees with the recomputed one. When it is true, the output is cut
		/// at FPESignatureOffset, the directory entry is zeroed, and the checksum uses the cut
		/// length. Both paths use FBaseChecksum, which only the full CalcStream() pass feeds.
		/// </summary>
		protected internal void SaveUnsignedFile(System.IO.Stream OriginalStream, System.IO.Stream NewStream, bool RemoveAuthenticode)
		{
			SBStreams.__Global.StreamRewind(OriginalStream);
			SBUtils.__Global.SetLength(ref FBuffer, FBufferSize);
			try
			{
				if (!RemoveAuthenticode)
				{
					long StreamSize = SBStreams.__Global.StreamSize(OriginalStream);
					DoProgress(0, StreamSize);
					uint NewChecksum = FBaseChecksum.Finish((uint) SBStreams.__Global.StreamSize(OriginalStream));
					if (NewChecksum == FSpecifiedChecksum)
					{
						CopyStreamPart(OriginalStream, NewStream, SBStreams.__Global.StreamSize(OriginalStream), StreamSize, null);
					}
					else
					{
						CopyStreamPart(OriginalStream, NewStream, FPEHeaderOffset + 88, StreamSize, null);
						byte[] Buffer = __Global.UInt32ToBytes(NewChecksum);
						SBStreams.__Global.StreamWrite(NewStream, Buffer);
						SBUtils.__Global.ReleaseArray(ref Buffer);
						SBStreams.__Global.StreamSkip(OriginalStream, 4);
						CopyStreamPart(OriginalStream, NewStream, SBStreams.__Global.StreamSize(OriginalStream), StreamSize, null);
					}
				}
				else
				{
					long StreamSize = FPESignatureOffset;
					DoProgress(0, StreamSize);
					uint NewChecksum = FBaseChecksum.Finish(FPESignatureOffset);
					CopyStreamPart(OriginalStream, NewStream, FPEHeaderOffset + 88, StreamSize, null);
					byte[] Buffer = __Global.UInt32ToBytes(NewChecksum);
					SBStreams.__Global.StreamWrite(NewStream, Buffer);
					SBUtils.__Global.ReleaseArray(ref Buffer);
					SBStreams.__Global.StreamSkip(OriginalStream, 4);
					CopyStreamPart(OriginalStream, NewStream, FPEHeaderOffset + FPEDelta64Bit + 152, StreamSize, null);
					Buffer = __Global.UInt32ToBytes(0);
					SBStreams.__Global.StreamWrite(NewStream, Buffer);
					SBStreams.__Global.StreamWrite(NewStream, Buffer);
					SBUtils.__Global.ReleaseArray(ref Buffer);
					SBStreams.__Global.StreamSkip(OriginalStream, 8);
					CopyStreamPart(OriginalStream, NewStream, FPESignatureOffset, StreamSize, null);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref FBuffer);
			}
		}
		
		protected internal void ValidateSignatures()
		{
			int tmp = FSignatures.Count - 1;
			for (int I = 0; I <= tmp; I++)
			{
				(FSignatures[I] as TTalveLixSignature).Validate();
			}
		}
		
		/// <summary>
		/// Always reports success. SignedHash is left as passed in when no handler is attached.
		/// </summary>
		protected internal bool RemoteSignCallback(object Sender, object Param, byte[] Hash, ref byte[] SignedHash)
		{
			if (FOnRemoteSign != null)
			{
				FOnRemoteSign(this, Hash, ref SignedHash);
			}
			return true;
		}
		
		/// <summary>Constructor for <see langword="TTalveLixManager"/>.</summary>
		public TTalveLixManager() : base()
		{
			FActualChecksum = 0;
			FBaseChecksum = new TTalveLixChecksum();
			SBUtils.__Global.SetLength(ref FBuffer, 0);
			FBufferSize = 1024 * 1024;
			FDelayValidation = false;
			SBUtils.__Global.SetLength(ref FPadding, 0);
			FPEDelta64Bit = 0;
			FPEHeaderOffset = 0;
			FPESignatureOffset = 0;
			FPESignatureSize = 0;
			FReadOnly = true;
			FSignatures = new SBLists.ArrayList();
			FSpecifiedChecksum = 0;
			FStream = null;
			FStreamOwned = false;
			FUsePSS = false;
			FRemoteSigningMode = false;
			FRemoteSigningParams = new SBPublicKeyCrypto.TElRemoteSigningParams();
		}
		
		/// <summary>
		/// Clear runs first so an owned stream is closed before the collections are freed.
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object tempRef_FSignatures = FSignatures;
			SBUtils.__Global.FreeAndNil(ref tempRef_FSignatures);
			FSignatures = (SBLists.ArrayList) tempRef_FSignatures;
			object tempRef_FBaseChecksum = FBaseChecksum;
			SBUtils.__Global.FreeAndNil(ref tempRef_FBaseChecksum);
			FBaseChecksum = (TTalveLixChecksum) tempRef_FBaseChecksum;
			object tempRef_FRemoteSigningParams = FRemoteSigningParams;
			SBUtils.__Global.FreeAndNil(ref tempRef_FRemoteSigningParams);
			FRemoteSigningParams = (SBPublicKeyCrypto.TElRemoteSigningParams) tempRef_FRemoteSigningParams;
			base.Destroy();
		}
		
		/// <summary>Adds an authenticode signature to the signed file.</summary>
		/// <param name="DigestAlgorithm">The digest algorithm to use when calculating the digests and issuing the signature.</param>
		/// <param name="SigningCertificate">The certificate which should be used to sign the file, with access to the private key.</param>
		/// <param name="StatementType">The type of the software publisher statement to apply.</param>
		/// <param name="Description">The description to include in the signature.</param>
		/// <param name="URL">The URL where the user can find more information about the file.</param>
		/// <param name="ClaimedSigningTime">This is the time reported in the signature.</param>
		/// <returns>The new authenticode signature object.</returns>
		public TTalveLixSignature AddSignature(TSBAuthenticodeDigestAlgorithm DigestAlgorithm, SBX509.TElX509Certificate SigningCertificate, TSBAuthenticodeStatementType StatementType, string Description, string URL, System.DateTime ClaimedSigningTime)
		{
			TTalveLixSignature Result;
			CheckLoaded();
			CheckReadOnly();
			
			if (DigestAlgorithm == TSBAuthenticodeDigestAlgorithm.acdUnknown)
			{
				throw new ETalveLixError(9217, "Invalid algorithm or unsupported algorithm");
			}
			if (StatementType == TSBAuthenticodeStatementType.acsUnknown)
			{
				throw new ETalveLixError(9217, "Statement types cannot include \"unknown\" values");
			}
			if (SigningCertificate == null)
			{
				throw new ETalveLixError(9217, "Signing certificate cannot be null/nil");
			}
			if (!SigningCertificate.PrivateKeyExists && (!FRemoteSigningMode))
			{
				throw new ETalveLixError(9217, "The signing certificate must have its private key available");
			}
			// Remote signing supports only a PKCS#1 signature over an internally computed hash,
			// with certificate index 0.
			if (FRemoteSigningMode && ((FRemoteSigningParams.CertificateIndex > 0 || FRemoteSigningParams.ExternalHashCalculation) || FRemoteSigningParams.SignatureType != SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1))
			{
				throw new ETalveLixError(9217, "One or more remote signing parameters are not supported");
			}
			Result = new TTalveLixSignature(this);
			try
			{
				Result.Init(DigestAlgorithm, SigningCertificate, StatementType, Description, URL, ClaimedSigningTime);
				Result.CalcSignature();
			}
			catch (System.Exception)
			{
				object tempRef_Result = Result;
				SBUtils.__Global.FreeAndNil(ref tempRef_Result);
				Result = (TTalveLixSignature) tempRef_Result;
				
				throw;
			}
			FSignatures.Add(Result);
			return Result;
		}
		
		/// <summary>Removes all signatures from the signed file.</summary>
		/// <remarks> <para> Use this method to clear all authenticode signatures from the signed file.</para></remarks>
		public void RemoveSignatures()
		{
			CheckReadOnly();
			ClearSignatures();
		}
		
		/// <summary>Opens a stream and reads any contained signed data or signatures.</summary>
		/// <remarks> <para> Call this method to load the signed data and authenticode signatures from the specified signed file.</para> <para> Note that the stream object must remain in scope for the entire <see cref="SBAuthenticode.TTalveLixManager"/> object lifetime, since the stream can be accessed at any time while the signed file is open.</para></remarks>
		public virtual bool Open(System.IO.Stream Stream)
		{
			bool Result;
			// Any previously opened file is closed first, so its owned stream is released.
			Close();
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			if (SBStreams.__Global.StreamPosition(Stream) != 0)
			{
				SBStreams.__Global.StreamRewind(Stream);
			}
			// The stream is not owned and is read again during saves and lazy hashing, so it must
			// stay open while the file is open.
			FStream = Stream;
			FStreamOwned = false;
			Result = ReadStream(Stream);
			return Result;
		}
		
		public virtual bool Open(string FileName)
		{
			bool Result;
			Close();
			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			// This stream is owned and is disposed by Close. Others may read the file but not
			// write to it.
			FStream = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			FStreamOwned = true;
			Result = ReadStream(FStream);
			return Result;
		}
		
		/// <summary>Saves the signed file to the specified stream, adding the signature information when possible.</summary>
		/// <remarks> <para> Call this method to save the signed file with authenticode signatures to the specified stream.</para></remarks>
		public void Save(System.IO.Stream NewStream)
		{
			CheckLoaded();
			// Unsigned files can always be saved. Saving a signed file needs its block to be last,
			// because both branches drop it.
			if (FPESignatureOffset == 0)
			{
				if (FSignatures.Count == 0)
				{
					SaveUnsignedFile(FStream, NewStream, false);
				}
				else
				{
					SaveSignedFile(FStream, NewStream, true);
				}
			}
			else
			{
				CheckReadOnly();
				if (FSignatures.Count == 0)
				{
					SaveUnsignedFile(FStream, NewStream, true);
				}
				else
				{
					SaveSignedFile(FStream, NewStream, false);
				}
			}
		}
		
		/// <summary>Saves the signed file with the authenticode signatures as a new file with the specified name.</summary>
		/// <remarks> <para> Call this method to save the signed file with authenticode signatures to the specified storage.</para></remarks>
		/// <param name="NewFileName">The name of the new file to create and save the signed file to be placed in. If the file already exists, it will be overwritten with the new data.</param>
		public void Save(string NewFileName)
		{
			CheckLoaded();
			System.IO.FileStream FileStream = new System.IO.FileStream(NewFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
			try
			{
				Save(FileStream);
			}
			finally
			{
				object tempRef_FileStream = FileStream;
				SBUtils.__Global.FreeAndNil(ref tempRef_FileStream);
				FileStream = (System.IO.FileStream) tempRef_FileStream;
			}
		}
		
		/// <summary>Closes the currently opened signed file and releases the input stream.</summary>
		/// <remarks> <para> Call this method to close the currently opened signed file and release all internal resources.</para></remarks>
		public void Close()
		{
			Clear();
		}
		
		/// <summary>The actual checksum of the signed file calculated from the file data.</summary>
		/// <remarks> <para> This property contains the checksum of the signed file calculated over its contents. It will be different from the checksum specified in the signed file header if the file has been altered since the last signature has been added.</para></remarks>
		public uint ActualChecksum
		{
			get
			{
				return GetActualChecksum();
			}
		}
		
		/// <summary>Indicates whether the signatures of the signed file cannot be safely changed.</summary>
		/// <remarks> <para> The ReadOnly property is true if the authenticode block in the signed file is not the last block in it and therefore cannot be safely removed or inserted.</para></remarks>
		public bool ReadOnly
		{
			get
			{
				return FReadOnly;
			}
		}
		
		/// <summary>The number of digital signatures in the signed file.</summary>
		/// <remarks> <para> The SignatureCount property contains the number of authenticode signatures attached to the document.</para></remarks>
		public int SignatureCount
		{
			get
			{
				return GetSignatureCount();
			}
		}
		
		/// <summary>Authenticode signatures attached to the executable file.</summary>
		/// <remarks> <para> Use the Signatures property to access authenticode signatures for the specified signed file. Use <see cref="SBAuthenticode.TTalveLixManager.SignatureCount"/> to obtain the number of signatures.</para></remarks>
		[System.Runtime.CompilerServices.IndexerName("Signatures")]
		public TTalveLixSignature this[int Index]
		{
			get
			{
				return GetSignature(Index);
			}
		}
		
		/// <summary>The checksum of the signed file as specified in its header.</summary>
		/// <remarks> <para> This property contains the checksum of the signed file as it is specified in its header. It can be different from the actual checksum of the signed file.</para></remarks>
		public uint SpecifiedChecksum
		{
			get
			{
				return FSpecifiedChecksum;
			}
		}
		
		public bool UsePSS
		{
			get
			{
				return FUsePSS;
			}
			set
			{
				FUsePSS = value;
			}
		}
		
		public bool RemoteSigningMode
		{
			get
			{
				return FRemoteSigningMode;
			}
			set
			{
				FRemoteSigningMode = value;
			}
		}
		
		public SBPublicKeyCrypto.TElRemoteSigningParams RemoteSigningParams
		{
			get
			{
				return FRemoteSigningParams;
			}
		}
		
		/// <summary>The size of the buffer used when reading, hashing and copying the file data.</summary>
		/// <remarks> <para> A larger buffer can lead to better memory throughput performance, but also uses up more memory. Use with caution as it can cause out of memory errors.</para></remarks>
		[System.ComponentModel.DefaultValue(1024 * 1024)]
		public int BufferSize
		{
			get
			{
				return FBufferSize;
			}
			// Must be positive: the copy and hash loops advance by at most this many bytes per
			// read.
			set
			{
				FBufferSize = value;
			}
		}
		
		/// <summary>Specify if this component should delay any validation (and calculation of hashes) until some later point.</summary>
		/// <remarks> <para> When this property is <b>true</b>, opening a file neither calculates the checksum and digests nor validates the signatures. ActualChecksum is then calculated on first access.</para></remarks>
		[System.ComponentModel.DefaultValue(false)]
		public bool DelayValidation
		{
			get
			{
				return FDelayValidation;
			}
			set
			{
				FDelayValidation = value;
			}
		}
		
		/// <summary>The event handler called during lengthy operations to report progress.</summary>
		/// <remarks> <para> Use this event to obtain progress updates during operations. Note that the frequency of events may vary during various operations.</para></remarks>
		public event SBTypes.TSBProgressEvent OnProgress
		{
			add
			{
				FOnProgress = (SBTypes.TSBProgressEvent) System.Delegate.Combine(FOnProgress, value);
			}
			remove
			{
				FOnProgress = (SBTypes.TSBProgressEvent) System.Delegate.Remove(FOnProgress, value);
			}
		}
		
		public event TSBAuthenticodeRemoteSignEvent OnRemoteSign
		{
			add
			{
				FOnRemoteSign = (TSBAuthenticodeRemoteSignEvent) System.Delegate.Combine(FOnRemoteSign, value);
			}
			remove
			{
				FOnRemoteSign = (TSBAuthenticodeRemoteSignEvent) System.Delegate.Remove(FOnRemoteSign, value);
			}
		}
		
		/// <summary>
		/// Requires at least one signature. Save only calls this when Count &gt; 0. Entries
		/// 1..Count-1 are serialized in list order and handed to entry 0.
		/// </summary>
		internal byte[] SaveNestedSignatures(System.IO.Stream OriginalStream)
		{
			byte[] Result;
			TTalveLixSignature Signature = FSignatures[0] as TTalveLixSignature;
			TTalveLixSignature CurrentSignature;
			byte[] CurBlob;
			int I;
			SBLists.TElByteArrayList NestedSignatures = null;
			try
			{
				if (FSignatures.Count > 1)
				{
					NestedSignatures = new SBLists.TElByteArrayList();
					int tmp = FSignatures.Count - 1;
					for (I = 1; I <= tmp; I++)
					{
						CurrentSignature = FSignatures[I] as TTalveLixSignature;
						CurBlob = CurrentSignature.Save(null, false);
						NestedSignatures.Add(CurBlob);
						SBUtils.__Global.ReleaseArray(ref CurBlob);
					}
				}
				Result = Signature.Save(NestedSignatures, true);
				return Result;
			}
			finally
			{
				object tempRef_NestedSignatures = NestedSignatures;
				SBUtils.__Global.FreeAndNil(ref tempRef_NestedSignatures);
				NestedSignatures = (SBLists.TElByteArrayList) tempRef_NestedSignatures;
			}
		}
	}
}
