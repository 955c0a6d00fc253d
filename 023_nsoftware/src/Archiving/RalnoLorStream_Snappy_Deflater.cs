/*
 * Buffers bytes for Snappy-style framing. SlidingWindow keeps an output history with a write
 * position (currpos), a read position (readpos) and a write limit (safeheadl) set by ExtendLimit.
 * Literal writes and back-reference copies append at currpos, and Read drains from readpos.
 * SnappyFrameWriter collects caller bytes in pending and cuts them into chunks of at most 64 KiB.
 * It encodes each chunk with a fresh ChunkEncoder and writes one frame per chunk; the identifier
 * bytes are written by a separate call.
 */
using Archiving;
using System;
using System.Threading.Tasks;
namespace Archiving
{
	internal sealed class SlidingWindow
	{
		private long safel2;
		private long currpos = 0;
		private long safeheadl;
		private long readpos = 0;


		public SlidingWindow()
		{
			safel2 = 0;
			currpos = 0; 
		}

		/// <summary>
		/// Sets the limit relative to the current write position, so later writes and copies may
		/// advance currpos by at most input_ bytes from here; e.g. currpos 100 and input_ 50 give a
		/// limit of 150.
		/// </summary>
		public void ExtendLimit(long input_)
		{
			safeheadl = currpos + input_;
		}

		internal ByteBuffer buffer = new ByteBuffer();

		public int AvailableToRead()
		{
			return (int)(currpos - readpos) ;
		}


		public int Read(byte[] output, int offset, int maxLen) 
		{          
			// The end index is readpos + maxLen, capped at currpos so nothing unwritten is
			// returned; readpos then advances by the bytes actually copied, which is also the
			// return value.
			int length = (int)(readpos + maxLen);
			if (length > currpos) { // don't read past end of input
				length = (int)currpos;
			}
			byte[] readbytes = buffer.s((int)readpos, length);
			Array.Copy(readbytes,0,output,offset,readbytes.Length) ;
			readpos += readbytes.Length;
			return readbytes.Length;
		}

		/// <summary>
		/// All or nothing: if maxLen exceeds the room left before safeheadl, nothing is written and
		/// false is returned.
		/// </summary>
		public bool Write(byte[] buffer, int offset, int maxLen)
		{
			int writeOffset = (int)currpos;
			long available = safeheadl - writeOffset;
			if(available < maxLen){
				return false;
			}
			WriteAt(writeOffset , buffer , offset , maxLen);
			currpos = writeOffset + maxLen;
			return true;
		}

		/// <summary>
		/// Copies byte by byte, front to back, so when the source lies just before an overlapping
		/// destination, bytes written early are read again later and the pattern repeats.
		/// </summary>
		private static void CopyForward(byte[] dst, int srcI, byte[] dstArr, int dst2, int sz)
		{
			for (int src = 0; src < sz; src++)
			{
				dstArr[dst2 + src] = dst[srcI + src];
			}
		}

		private static void Assert(bool data)
		{
			if (!data)
			{
				throw new Exception("assert error");
			}
		}

		/// <summary>
		/// Indexes below buffer.q() are overwritten in place through buffer.h(); indexes at or past
		/// it go through buffer.h(b) one byte at a time.
		/// </summary>
		private void WriteAt(int dst, byte[] bytes, int offset, int sz)
		{
			for (int i = 0; i < sz; i++)
			{
				byte b = bytes[offset + i];
				int j = dst + i;
				if (j >= buffer.q())
				{
					buffer.h(b);
				}
				else
				{
                    buffer.h()[j] = b;
				}
			}
		}

		/// <summary>
		/// Copies length_ bytes from copyOffset_ bytes back to currpos, and returns false without
		/// moving currpos when the offset reaches before safel2 or the limit leaves too little
		/// room.
		/// </summary>
		public bool CopyFromHistory(int copyOffset_, int length_)
		{
			int currpos = (int)this.currpos;
			long remain = safeheadl - currpos;
			Assert((currpos >= safel2));

			long readeble = currpos - safel2;
			// copyOffset_ may not exceed the bytes written since safel2; e.g. 10 bytes written
			// allows offsets 1 through 10.
			if (readeble <= (copyOffset_ - 1))
			{
				return false;
			}

			// This path copies 16 bytes in two 8-byte steps but advances currpos by length_ only,
			// so later writes overwrite the extra bytes. The second 8 bytes are read after the
			// first 8 are written, so with offset 8 they repeat the bytes just copied.
			if ((length_ <= 16) && (copyOffset_ >= 8) && (remain >= 16))
			{
				// copy 16 bytes
				byte[] arr = new byte[8];
                byte[] outputarr = buffer.h();
				Copy8(outputarr, currpos - copyOffset_, arr, 0);

				WriteAt(currpos, arr, 0, arr.Length);
                outputarr = buffer.h();
				Copy8(outputarr, (currpos - copyOffset_) + 8, arr, 0);
				WriteAt(currpos + 8, arr, 0, arr.Length);
			}
			else 
			{
                byte[] array = buffer.h();
                int random = currpos + length_ - buffer.q();
                if (random > 0)
                {
                    buffer.s(new byte[random]);
                    array = buffer.h();
                }

                // do the copy
				if (remain >= length_ + OverlapMargin)
				{
					CopyForward(array, currpos - copyOffset_, array, currpos, length_);
				}
				else
				{
					if (remain < length_)
					{
						return false;
					}
					CopyRepeating(array, currpos - copyOffset_, array, currpos, length_);
				}
			}
			this.currpos = currpos + length_;
			return true;

		}


		/// <summary>
		/// Same front-to-back copy as CopyForward, written as a countdown; a sz of zero or less
		/// fails the assert and throws.
		/// </summary>
		internal static void CopyRepeating(byte[] dst, int srcI, byte[] dstArr, int dst2, int sz)
		{
			Assert((sz > 0));
			while (true)
			{
				dstArr[dst2++] = dst[srcI++];
				int i = sz - 1;
				sz = i;
				if (i <= 0)
				{
					break;
				}
			}
		}

		internal static int FastPathMinimum = 5;

		internal static int OverlapMargin = 10;


		/// <summary>
		/// Copies 16 source bytes but advances currpos by tagvalue, which is at most 16 here. It
		/// needs at least 21 source bytes and 16 bytes of room; otherwise it writes nothing and
		/// returns false.
		/// </summary>
		public bool TryWriteBlock(byte[] buffer, int srcOffset, int length, int tagvalue)
		{
			int offset = (int)currpos;
			long available = safeheadl - offset;

			if (tagvalue <= 16 && length >= 16 + FastPathMinimum && available >= 16)
			{
				byte[] arr1 = new byte[8];

				Copy8(buffer, srcOffset, arr1, 0);
				WriteAt(offset, arr1, 0, arr1.Length);
				Copy8(buffer, srcOffset + 8, arr1, 0);
				WriteAt(offset + 8, arr1, 0, arr1.Length);
				currpos =  offset + tagvalue;
				return true;
			}
			return false;
		}

		private static void Copy8(byte[] src, int srcOffset, byte[] dst, int dstOffset)
		{
			Array.Copy(src, srcOffset, dst, dstOffset, 8);
		}
	}

	internal sealed class SnappyFrameWriter
	{
		private Archiving.StreamWrapper output = null;
		private Archiving.IByteSink com = null;
		private ChunkEncoder snladef = null;  //compressor

		public SnappyFrameWriter(Archiving.StreamWrapper os, Archiving.IByteSink compressor)
		{
			output = os;
			com = compressor;
		}

		public void WriteIdentifier()
		{
			output.E(Archiving.SnappyFrameWriter.StreamIdentifier, 0, Archiving.SnappyFrameWriter.StreamIdentifier.Length);
		}

		private ByteBuffer pending = new ByteBuffer();

		/// <summary>
		/// Bytes are queued in pending, and a chunk is encoded each time pending holds 64 KiB or
		/// more; the rest waits for FlushAsync.
		/// </summary>
		public async Task WriteAsync(byte[] buffer, int offset, int writeLength)
		{
			pending.M(buffer, offset, writeLength);
			while (pending.q() >= 64*1024)
			{
				await CompressChunkAsync();
			}
		}

		public async Task WriteIdentifierAsync()
		{
			await output.k(StreamIdentifier, 0, StreamIdentifier.Length);
		}

		/// <summary>
		/// Takes at most 64 KiB from pending and encodes it with a new ChunkEncoder, calling u() on
		/// the previous one first. The frame is type byte 0, a 3-byte little-endian length, a
		/// 4-byte little-endian checksum from G(), then the encoded bytes.
		/// </summary>
		private async Task CompressChunkAsync()
		{
			byte[] inputarray = null;
			if (pending.q() > 64*1024)
			{
				inputarray = pending.s(0, (64*1024));
			}
			else
			{
				inputarray = pending.s();
			}

			Archiving.ByteBuffer2 sink = new Archiving.ByteBuffer2();
			if (snladef == null)
			{
				snladef = new ChunkEncoder(sink, com, inputarray.Length);
			}
			else
			{
				snladef.u();
				snladef = new ChunkEncoder(sink, com, inputarray.Length);
			}

			snladef.t();
			await snladef.U(inputarray, 0, inputarray.Length);

			byte[] @out = sink.y();
			output.BE(0);

			// The length counts the checksum too; e.g. 1000 encoded bytes give 1004, written as
			// 0xEC, 0x03, 0x00.
			int rawsz = 4 + @out.Length; // 4 is the CheckSum
			output.BE(rawsz & 0xff);
			output.BE(rawsz>>8 & 0xff);
			output.BE(rawsz>>16  & 0xff);

			long ck = snladef.G();
			output.BE((int)(ck & 0xff) );
			output.BE((int)(ck >>  8 & 0xff));
			output.BE((int)(ck >> 16 & 0xff));
			output.BE((int)(ck >> 24 & 0xff));
			output.BE(@out);
		}

		/// <summary>
		/// Encodes whatever remains in pending as a final chunk, then flushes the output.
		/// </summary>
		public async Task FlushAsync()
		{
			await CompressChunkAsync();
			output.Flush();
		}

		public static byte[] StreamIdentifier = new byte[]{255,6,0,0,115,78,97,80,112,89};
	}
}
