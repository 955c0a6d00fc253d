/*
 * Streams SAML payloads through raw DEFLATE compression or decompression, with an optional gzip
 * header and trailer around the data. A caller sets CompressionLevel and Gzipped, calls Initialize
 * to pick encoder or decoder mode, then passes chunks to EncodeData or DecodeData. When encoding,
 * a final EncodeData call with Size 0 flushes the compressor and, when gzipped, appends the CRC-32
 * and length trailer. Decoding keeps unconsumed compressed input in FZLibBuffer between calls. A
 * gzipped decode first routes input through SkipHeader, which holds a partial header in FGZBuffer
 * until the whole header has passed.
 */
using SBDumper;
using System;

namespace SBXMLSAMLBind
{
	public partial class TElSAMLCompressedProcessor : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		/// Gives the output size reserved for one Compress call: the input, plus about 1/4096 and
		/// 1/16384 of it, plus 11 bytes. For Sz = 16384 this is 16384 + 4 + 1 + 11 = 16400; checked
		/// arithmetic throws OverflowException near int.MaxValue instead of wrapping.
		/// </summary>
		internal static int GetCompressedBufferSize(int Sz)
		{
			int result;
			checked
			{
				result = Sz + (Sz >> 12) + (Sz >> 14) + 11;
			}
			return result;
		}

		protected internal long FBytesEncoded = 0L;

		protected internal bool FIsEncoder;

		protected internal SBZCommonUnit.TZStreamRec FZLibStream;

		/// <summary>
		/// Holds compressed input that inflate has not consumed yet; DecodeData appends each new
		/// chunk here and keeps the leftover at the front between calls.
		/// </summary>
		protected internal byte[] FZLibBuffer;

		protected internal byte FGZipFlags = 0x0;

		/// <summary>
		/// Tracks progress through the gzip header on decode; SkipHeader does nothing more once it
		/// reaches gzAll.
		/// </summary>
		protected internal TSAMLGZHeaderSkipped FGZHeaderSkipped;

		/// <summary>
		/// Counts header bytes still to be skipped that have not arrived yet; set through
		/// SkipGZHeader and counted down against later input by SkipHeader.
		/// </summary>
		protected internal int FGZSkipBytes = 0x0;

		/// <summary>
		/// Gathers input while the gzip header is incomplete, so a header split over several
		/// DecodeData calls can still be parsed.
		/// </summary>
		protected internal byte[] FGZBuffer;

		protected internal bool FGZipped;

		protected internal bool FDeflated;

		protected internal int FCompLevel;

		protected internal bool FInitialized = false;

		/// <summary>
		/// True while no zlib engine is live. Initialize clears it; Reset or the closing EncodeData
		/// call sets it, so the engine is finalized at most once.
		/// </summary>
		protected internal bool FFinalized = true;

		/// <summary>
		/// Stays true until the first EncodeData call ends (its finally block clears it), so the
		/// gzip header is written once. A Size 0 call also uses it to tell whether anything was
		/// produced before finalizing.
		/// </summary>
		protected internal bool FFirstCall;

		/// <summary>
		/// Running CRC-32 of the uncompressed input for the gzip trailer; it starts at 0xFFFFFFFF
		/// and is inverted once when the trailer is written.
		/// </summary>
		protected internal uint FCRC32Res;

		protected internal uint FSize;

		protected internal SBZlib.TZlibContext FCtx;

		/// <summary>
		/// Strips the gzip header from the front of Buffer and returns true once the whole header
		/// is past. Buffer is then cut to the bytes after the header, or to nothing while the
		/// header is still incomplete. SkipGZHeader reports in num how many buffered bytes it
		/// consumed, and the loop repeats while that count is non-zero. num5 is the offset of the
		/// first unconsumed input byte and num2 the count left.
		/// </summary>
		protected internal bool SkipHeader(ref byte[] Buffer)
		{
			TElSAMLCompressedProcessor tElSAMLCompressedProcessor = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "SkipHeader", "Buffer:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "SkipHeader", Buffer, 0, Buffer?.Length ?? 0);
			}
			int num = 0;
			int num2 = Buffer?.Length ?? 0;
			int num5 = 0;
			int num3 = default(int);
			int num4 = default(int);
			do
			{
				if (FGZHeaderSkipped == TSAMLGZHeaderSkipped.gzAll)
				{
					break;
				}
				// A skip owed from an earlier call is taken straight from this input; if the input
				// runs out first, the rest stays in FGZSkipBytes and all input is dropped.
				if (FGZSkipBytes > 0)
				{
					if (num2 >= FGZSkipBytes)
					{
						checked
						{
							num5 += FGZSkipBytes;
							num2 -= FGZSkipBytes;
							FGZSkipBytes = 0;
						}
					}
					else
					{
						FGZSkipBytes -= num2;
						num5 = 0;
						num2 = 0;
					}
				}
				// With skip bytes still owed, continue jumps to the while test; num is still 0
				// there, so the loop ends.
				if (FGZSkipBytes != 0)
				{
					continue;
				}
				checked
				{
					// The unconsumed input is appended only on the first pass (num is 0); later
					// passes reparse what FGZBuffer already holds.
					if (num == 0)
					{
						num3 = (FGZBuffer?.Length ?? 0);
						SBUtils.__Global.SetLength(ref FGZBuffer, num3 + num2);
						SBBufferUtils.__Global.SBMove(Buffer, num5, FGZBuffer, num3, num2);
					}
					if ((FGZBuffer?.Length ?? 0) > 0)
					{
						FGZHeaderSkipped = tElSAMLCompressedProcessor.SkipGZHeader(FGZBuffer, ref num, ref FGZSkipBytes, FGZHeaderSkipped);
					}
					else
					{
						num = 0;
					}
					// Nothing could be parsed yet. The input now lives only in FGZBuffer, so none
					// of it is returned to the caller.
					if (num == 0 && FGZHeaderSkipped != TSAMLGZHeaderSkipped.gzAll)
					{
						num5 = 0;
						num2 = 0;
						continue;
					}
					// num4 is the number of consumed bytes that came from this call's input rather
					// than from earlier buffered bytes. Example: 4 old bytes plus 20 new give
					// FGZBuffer a length of 24; if 10 are consumed, num4 = 10 - (24 - 20) = 6, so
					// num5 moves to 6 and num2 falls to 14.
					num4 = num - ((FGZBuffer?.Length ?? 0) - num2);
					SBBufferUtils.__Global.SBMove(FGZBuffer, num, FGZBuffer, 0, (FGZBuffer?.Length ?? 0) - num);
					SBUtils.__Global.SetLength(ref FGZBuffer, (FGZBuffer?.Length ?? 0) - num);
					if (num4 > 0)
					{
						num2 -= num4;
						num5 += num4;
					}
				}
			}
			while (num != 0);
			bool result = FGZHeaderSkipped == TSAMLGZHeaderSkipped.gzAll;
			// Keeps only the last num2 bytes of Buffer, which are the data after the header.
			SBBufferUtils.__Global.SBMove(Buffer, (Buffer?.Length ?? 0) - num2, Buffer, 0, num2);
			SBUtils.__Global.SetLength(ref Buffer, num2);
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "SkipHeader", "Result: " + SBUtils.__Global.SBBoolToStr(result));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "SkipHeader", "Buffer:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "SkipHeader", Buffer, 0, Buffer?.Length ?? 0);
			}
			return result;
		}

		public TElSAMLCompressedProcessor()
			: base()
		{
			FInitialized = false;
			FFinalized = true;
		}

		/// <summary>
		/// Reset runs first; it already finalizes any live zlib state and clears FInitialized.
		/// Exceptions in the block below go to DefaultExceptionHandler and are rethrown only when
		/// it returns true.
		/// </summary>
		public override void Destroy()
		{
			TElSAMLCompressedProcessor tElSAMLCompressedProcessor = this;
			uint sZSize = default(uint);
			byte[] array = default(byte[]);
			tElSAMLCompressedProcessor.Reset();
			try
			{
				if (FInitialized)
				{
					FInitialized = false;
					if (!FFinalized)
					{
						if (FIsEncoder)
						{
							sZSize = 65535u;
							SBUtils.__Global.SetLength(ref array, (int)sZSize);
							SBZlib.__Global.FinalizeCompressionEx(ref FCtx, ref array, ref sZSize);
						}
						else
						{
							SBZUncompressUnit.__Global.inflateEnd(ref FZLibStream);
						}
					}
				}
			}
			catch (Exception e)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e, tElSAMLCompressedProcessor.InternalObjectID))
				{
					throw;
				}
			}
			SBUtils.__Global.ReleaseArray(ref FGZBuffer);
			SBUtils.__Global.ReleaseArray(ref FZLibBuffer);
			base.Destroy();
		}

		/// <summary>
		/// Calling this again on an initialized object first runs Reset, which finalizes the old
		/// engine but also clears Gzipped and Deflated, so set those again afterwards.
		/// CompressionLevel is read here, so set it before this call.
		/// </summary>
		public void Initialize(bool AsEncoder)
		{
			TElSAMLCompressedProcessor tElSAMLCompressedProcessor = this;
			if (FInitialized)
			{
				tElSAMLCompressedProcessor.Reset();
			}
			FIsEncoder = AsEncoder;
			FGZHeaderSkipped = TSAMLGZHeaderSkipped.gzNone;
			SBUtils.__Global.SetLength(ref FZLibBuffer, 0);
			SBUtils.__Global.SetLength(ref FGZBuffer, 0);
			if (FIsEncoder)
			{
				// Raw DEFLATE for compression (the written SBZlib takes negative window bits for it).
				SBZlib.__Global.InitializeCompressionEx(ref FCtx, FCompLevel, -15);
				FFirstCall = true;
				FCRC32Res = uint.MaxValue;
				FSize = 0u;
			}
			else
			{
				FZLibStream = new SBZCommonUnit.TZStreamRec();
				// Negative window bits select raw inflate with a 32 KiB window, matching the
				// encoder; SkipHeader handles the gzip framing separately.
				SBZUncompressUnit.__Global.inflateInit2_(ref FZLibStream, -15, SBZCommonUnit.__Global.zlibVersion());
			}
			FInitialized = true;
			FFinalized = false;
		}

		/// <summary>
		/// Clears all stream state and finalizes a live engine. FInitialized is false afterwards,
		/// so Initialize must run again before more encoding or decoding.
		/// </summary>
		public void Reset()
		{
			uint sZSize = default(uint);
			byte[] array = default(byte[]);
			SBUtils.__Global.SetLength(ref FGZBuffer, 0);
			SBUtils.__Global.SetLength(ref FZLibBuffer, 0);
			FGZipped = false;
			FDeflated = false;
			FGZHeaderSkipped = TSAMLGZHeaderSkipped.gzNone;
			FGZSkipBytes = 0;
			FFirstCall = true;
			FCRC32Res = uint.MaxValue;
			FSize = 0u;
			if (FInitialized)
			{
				FInitialized = false;
				if (!FFinalized)
				{
					if (FIsEncoder)
					{
						// Flushing an encoder needs an output array; it gets 65535 bytes, and the
						// flushed output is discarded.
						sZSize = 65535u;
						SBUtils.__Global.SetLength(ref array, (int)sZSize);
						SBZlib.__Global.FinalizeCompressionEx(ref FCtx, ref array, ref sZSize);
					}
					else
					{
						SBZUncompressUnit.__Global.inflateEnd(ref FZLibStream);
					}
					FFinalized = true;
				}
			}
		}

		/// <summary>
		/// Inflates one chunk of compressed input and returns the plain bytes. It returns null when
		/// the gzip header is not yet complete or nothing is left after it. Processed is taken from
		/// zlib's total_out, which counts all output since Initialize, not just this call.
		/// EndReached is only ever raised, never cleared, and becomes true when inflate reports the
		/// end of the stream.
		/// </summary>
		public byte[] DecodeData(byte[] Buffer, int Position, int Size, ref int Processed, ref bool EndReached)
		{
			TElSAMLCompressedProcessor tElSAMLCompressedProcessor = this;
			int num2 = default(int);
			int num = default(int);
			int num3 = default(int);
			byte[] array = default(byte[]);
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "DecodeData", "Buffer:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "DecodeData", Buffer, Position, Size);
			}
			if (!EndReached)
			{
				EndReached = false;
			}
			checked
			{
				Processed = 0;
				byte[] array2 = SBStrUtils.__Global.SBCopy(Buffer, Position, Size);
				byte[] result = default(byte[]);
				if (FGZipped && !tElSAMLCompressedProcessor.SkipHeader(ref array2))
				{
					return result;
				}
				if ((array2?.Length ?? 0) == 0)
				{
					return result;
				}
				SBUtils.__Global.SetLength(ref result, 0);
				num = (FZLibBuffer?.Length ?? 0);
				SBUtils.__Global.SetLength(ref FZLibBuffer, (FZLibBuffer?.Length ?? 0) + (array2?.Length ?? 0));
				SBBufferUtils.__Global.SBMove(array2, 0, FZLibBuffer, num, array2?.Length ?? 0);
				// Output is drained in 128 KiB windows; a larger result takes several loop passes.
				num2 = 131072;
				SBUtils.__Global.SetLength(ref array, num2);
				FZLibStream.next_in = FZLibBuffer;
				FZLibStream.next_in_index = 0u;
				FZLibStream.avail_in = FZLibBuffer?.Length ?? 0;
				FZLibStream.next_out = array;
				FZLibStream.next_out_index = 0u;
				FZLibStream.avail_out = num2;
				while (true)
				{
					// Flush mode 2 is zlib's Z_SYNC_FLUSH; return code 0 is Z_OK and 1 is
					// Z_STREAM_END.
					num3 = SBZUncompressUnit.__Global.inflate(ref FZLibStream, 2);
					if ((num3 == 0 || num3 == 1) && FZLibStream.avail_out < (array?.Length ?? 0))
					{
						num = (result?.Length ?? 0);
						SBUtils.__Global.SetLength(ref result, num + (array?.Length ?? 0) - FZLibStream.avail_out);
						SBBufferUtils.__Global.SBMove(array, 0, result, num, (array?.Length ?? 0) - FZLibStream.avail_out);
					}
					// Unconsumed input moves to the front of FZLibBuffer and carries over to the
					// next pass or the next call.
					if (FZLibStream.avail_in > 0)
					{
						SBBufferUtils.__Global.SBMove(FZLibBuffer, (FZLibBuffer?.Length ?? 0) - FZLibStream.avail_in, FZLibBuffer, 0, FZLibStream.avail_in);
						SBUtils.__Global.SetLength(ref FZLibBuffer, FZLibStream.avail_in);
					}
					else
					{
						SBUtils.__Global.SetLength(ref FZLibBuffer, 0);
					}
					// After Z_OK with input left, the output window and input pointers are rewound
					// to the compacted buffer before inflating again. The loop exits on any other
					// code or once the input is used up.
					if (num3 == 0)
					{
						if (FZLibStream.avail_in > 0)
						{
							FZLibStream.next_out = array;
							FZLibStream.avail_out = num2;
							FZLibStream.next_out_index = 0u;
							FZLibStream.next_in = FZLibBuffer;
							FZLibStream.next_in_index = 0u;
						}
						else
						{
							SBUtils.__Global.SetLength(ref FZLibBuffer, 0);
						}
					}
					if (num3 != 0 || FZLibStream.avail_in == 0)
					{
						break;
					}
				}
				SBUtils.__Global.ReleaseArray(ref array);
				SBUtils.__Global.ReleaseArray(ref array2);
				// Any code other than Z_OK or Z_STREAM_END, such as a data error, ends the call
				// with EElSAMLError.
				if (num3 != 0 && num3 != 1)
				{
					throw new SBXMLSAMLCore.EElSAMLError("Cannot inflate compressed data.");
				}
				if (!EndReached)
				{
					EndReached = num3 == 1;
				}
				Processed = FZLibStream.total_out;
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "DecodeData", "Processed: " + SBStrUtils.__Global.IntToStr(Processed));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "DecodeData", "EndReached: " + SBUtils.__Global.SBBoolToStr(EndReached));
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "DecodeData", "Result:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "DecodeData", result, 0, result?.Length ?? 0);
				}
				return result;
			}
		}

		/// <summary>
		/// Compresses one chunk and returns the bytes to emit; a call with Size 0 ends the stream.
		/// For gzip, the first call with data prepends the 10-byte header and the closing call
		/// appends the CRC-32 and length. A Size 0 call on a fresh stream returns just the header
		/// when gzipped, and an empty array otherwise.
		/// </summary>
		public byte[] EncodeData(byte[] Buffer, int Position, int Size)
		{
			byte[] byteArray = null;
			TElSAMLCompressedProcessor tElSAMLCompressedProcessor = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (Size == 0)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "EncodeData", "Size: 0");
				}
				else
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "EncodeData", "Buffer:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "EncodeData", Buffer, Position, Size);
				}
			}
			checked
			{
				byte[] a = SBUtils.__Global.EmptyArray();
				byte[] result = SBUtils.__Global.EmptyArray();
				try
				{
					if (Size == 0)
					{
						if (!FFirstCall)
						{
							uint sZSize = 65535u;
							SBUtils.__Global.SetLength(ref result, (int)sZSize);
							// Closing output is limited to 65535 bytes; sZSize comes back as the
							// number actually written, and the array is trimmed to it.
							SBZlib.__Global.FinalizeCompressionEx(ref FCtx, ref result, ref sZSize);
							FFinalized = true;
							SBUtils.__Global.SetLength(ref result, (int)sZSize);
							if (FGZipped)
							{
								SBUtils.__Global.SetLength(ref result, (int)(sZSize + 8));
								// XOR with 0xFFFFFFFF completes the CRC-32 that began at
								// 0xFFFFFFFF. BitConverter writes in host byte order, which gives
								// gzip's little-endian order on little-endian machines.
								FCRC32Res ^= uint.MaxValue;
								SBBufferUtils.__Global.SBMove(BitConverter.GetBytes(FCRC32Res), 0, result, (int)sZSize, 4);
								SBBufferUtils.__Global.SBMove(BitConverter.GetBytes(FSize), 0, result, (int)(sZSize + 4), 4);
							}
						}
						else if (FGZipped)
						{
							// Gzip header: magic bytes 0x1F 0x8B, method 8 for deflate, no flags,
							// zero modification time, no extra flags, and 255 for an unknown OS.
							SBUtils.__Global.SetLength(ref result, 10);
							result[0] = 31;
							result[1] = 139;
							result[2] = 8;
							result[3] = 0;
							result[4] = 0;
							result[5] = 0;
							result[6] = 0;
							result[7] = 0;
							result[8] = 0;
							result[9] = byte.MaxValue;
						}
					}
					else
					{
						a = SBStrUtils.__Global.SBCopy(Buffer, Position, Size);
						if ((a?.Length ?? 0) == 0)
						{
							return result;
						}
						SBUtils.__Global.SetLength(ref result, 0);
						if (FGZipped)
						{
							// CRC and size cover the uncompressed input. FSize is updated under
							// checked arithmetic, so a total above uint.MaxValue throws
							// OverflowException.
							FCRC32Res = SBCRC.__Global.CRC32(a, 0, a?.Length ?? 0, FCRC32Res);
							FSize += (uint)(a?.Length ?? 0);
							if (FFirstCall)
							{
								SBUtils.__Global.SetLength(ref result, 10);
								result[0] = 31;
								result[1] = 139;
								result[2] = 8;
								result[3] = 0;
								result[4] = 0;
								result[5] = 0;
								result[6] = 0;
								result[7] = 0;
								result[8] = 0;
								result[9] = byte.MaxValue;
							}
						}
						// Compress updates num2 to the number of bytes it wrote, and only those
						// are appended after any header already in result.
						uint num2 = (uint)GetCompressedBufferSize(a?.Length ?? 0);
						SBUtils.__Global.SetLength(ref byteArray, (int)num2);
						SBZlib.__Global.Compress(ref FCtx, a, (uint)(a?.Length ?? 0), ref byteArray, ref num2);
						uint num = (uint)(result?.Length ?? 0);
						SBUtils.__Global.SetLength(ref result, (int)(num + num2));
						SBBufferUtils.__Global.SBMove(byteArray, 0, result, (int)num, (int)num2);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseArrays(ref a, ref byteArray);
					// FFirstCall is cleared here even when compression throws.
					if (FFirstCall)
					{
						FFirstCall = false;
					}
				}
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "EncodeData", "Result:");
					SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, tElSAMLCompressedProcessor.InternalObjectID, "SAMLCommon", "SBXMLSAMLBind", "TElSAMLCompressedProcessor", "EncodeData", result, 0, result?.Length ?? 0);
				}
				return result;
			}
		}

		public long BytesEncoded
		{
			get
			{
				return FBytesEncoded;
			}
		}

		public bool Deflated
		{
			get
			{
				return FDeflated;
			}
			set
			{
				FDeflated = value;
			}
		}

		/// <summary>
		/// Read on every EncodeData and DecodeData call; Reset clears it.
		/// </summary>
		public bool Gzipped
		{
			get
			{
				return FGZipped;
			}
			set
			{
				FGZipped = value;
			}
		}

		/// <summary>
		/// Passed to the compressor only in Initialize, so a change takes effect at the next
		/// Initialize.
		/// </summary>
		public int CompressionLevel
		{
			get
			{
				return FCompLevel;
			}
			set
			{
				FCompLevel = value;
			}
		}
	}
}
