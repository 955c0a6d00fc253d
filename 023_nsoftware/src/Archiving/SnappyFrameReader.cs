/*
 * Reads a framed Snappy stream from an inner stream and hands out the decoded bytes. Read and
 * ReadAsync pull whole frames into pending until it holds the requested count or inner.BU() is no
 * longer positive, then copy from the front of pending. Each frame begins with a type byte and a
 * 3-byte little-endian length. Type 0 frames are decoded and checked against a masked checksum,
 * type 1 frames are checked and queued as they are, and identifier and 0x80–0xfe frames are
 * skipped. Types 0x02–0x7f throw. Flush reaches the inner stream only when enabled.
 */
using Archiving;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
namespace Archiving
{
	internal sealed class SnappyFrameReader : Archiving.StreamWrapper
	{
		public static byte[] StreamIdentifier = new byte[]{255,6,0,0,115,78,97,80,112,89};

		private bool flushInner = false;
		private Archiving.StreamWrapper inner = null;
		private Archiving.ByteBuffer pending = new Archiving.ByteBuffer();
		public SnappyFrameReader(Archiving.StreamWrapper source)
		{
			inner = source;
		}

		/// <summary>
		/// Single-byte reads are not supported; only the array overloads return data.
		/// </summary>
		public override int ReadByte()
		{
			throw new Archiving.ArchiveException("not implemented read()");
		}

		/// <summary>
		/// A short return means inner.BU() stopped being positive before count bytes were decoded,
		/// and 0 means both sources are empty. When pending holds count bytes or fewer, all of them
		/// are returned; otherwise exactly count bytes are returned and pending.M(0, count) is
		/// called.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			while (pending.q() < count && inner.BU() > 0)
			{
				ReadChunk();
			}
			byte[] data = pending.h();
			if (count >= pending.q())
			{
				int available = pending.q();
				Array.Copy(data, 0, buffer, offset, available);
				pending.M();
				return available;
			}
			Array.Copy(data, 0, buffer, offset, count);
			pending.M(0, count);
			return count;
		}

		/// <summary>
		/// Same logic as Read, but frames are decoded with ReadChunkAsync.
		/// </summary>
		public async override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
            while (pending.q() < count && inner.BU() > 0)
            {
                await ReadChunkAsync();
            }
            byte[] data = pending.h();
            if (count >= pending.q())
            {
                int available = pending.q();
                Array.Copy(data, 0, buffer, offset, available);
                pending.M();
                return available;
            }
            Array.Copy(data, 0, buffer, offset, count);
            pending.M(0, count);
            return count;
		}

		/// <summary>
		/// Reads exactly StreamIdentifier.Length bytes and throws ArchiveException on the first
		/// differing byte, or earlier if the stream ends.
		/// </summary>
		public async Task VerifyIdentifierAsync()
		{
			byte[] bytes = new byte[StreamIdentifier.Length];
			await FillBufferAsync(bytes);
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] != StreamIdentifier[i])
                    throw new Archiving.ArchiveException("Invalid Identifier frame.");
            }
		}

		/// <summary>
		/// Flush does nothing unless this is set to true.
		/// </summary>
		public void SetFlushUnderlying(bool flush)
		{
			flushInner = flush;
		}

		public override void Flush()
		{
			if (!flushInner)
			{
				return;
			}
			try
			{
				inner.Flush();
			}
			catch (System.IO.IOException ex)
			{
				throw new Archiving.ArchiveException(ex);
			}
		}

		/// <summary>
		/// Decodes one frame and appends its bytes to pending. The length is 3 bytes little-endian;
		/// e.g. bytes 0x10, 0x27, 0x00 give 10000.
		/// </summary>
		private async Task ReadChunkAsync()
		{
			int chunkType = inner.ReadByte();
			byte[] bytes = new byte[3];
			await FillBufferAsync(bytes);

			int size = (bytes[0] & 0xff);
			size |= ((bytes[1] & 0xff)<<8);
			size |= ((bytes[2] & 0xff)<<16);

			if (chunkType == 0xff)
			{
				// Stream identity block
				inner.Bg(size);
			}
			else if (chunkType == 0)
			{
				// Compressed block with checksum.
				byte[] checksum = new byte[4];
				// The stored checksum is read as a 4-byte little-endian value before the payload.
				// size includes these 4 bytes, so it must be at least 4.
				await FillBufferAsync(checksum);

				long ckhigh = checksum[0] & 0xff;
				ckhigh |= ((checksum[1] & 0xff)<<8);
				ckhigh |= ((long)(checksum[2] & 0xff)<<16);
				ckhigh |= ((long)(checksum[3] & 0xff)<<24);

				if (size < checksum.Length)
				{
					throw new Archiving.ArchiveException("Snappy format error, invalid block size");
				}
				// The payload length is size minus the 4 checksum bytes.
				byte[] cmpdata = new byte[size - checksum.Length];
				await FillBufferAsync(cmpdata);

				Archiving.MemoryPartStream ras = new Archiving.MemoryPartStream(cmpdata);
				SnappyDecoder snladec = new SnappyDecoder(ras);

				// The declared uncompressed length is masked to 32 bits and rejected above 64 KiB
				// before any buffer is allocated for it.
				snladec.q(); // read uncompressed size
				long ulsz = snladec.h();

				if ((ulsz & 0xFFFFFFFFL) > 64 * 1024)
				{
					throw new Archiving.ArchiveException("Snappy format error, invalid block size");
				}
				byte[] uncompdata = new byte[(int)(ulsz & 0xFFFFFFFFL)];
				// The checksum covers only the uncomplen bytes the decoder returns, not the
				// declared length.
				int uncomplen = await snladec.BN(uncompdata);

				ChecksumCalculator cs = new ChecksumCalculator();
				cs.q(uncompdata, 0, uncomplen);
				long crct = cs.y();

				// The calculator's value goes through MaskChecksum before it is compared with the
				// stored value.
				long compchk = MaskChecksum(crct);
				if (compchk != ckhigh)
				{
					throw new Archiving.ArchiveException("CRC failed.");
				}

				pending.M(uncompdata, 0, uncomplen);
			}
			else if (chunkType == 0x01)
			{
				// Uncompressed block with checksum
				byte[] checksum = new byte[4];
				await FillBufferAsync(checksum);

				long ckhigh = checksum[0] & 0xff;
				ckhigh |= ((checksum[1] & 0xff)<<8);
				ckhigh |= ((long)(checksum[2] & 0xff)<<16);
				ckhigh |= ((long)(checksum[3] & 0xff)<<24);

				if (size < checksum.Length)
				{
					throw new Archiving.ArchiveException("Snappy format error, invalid block size");
				}
				byte[] uncmpdata = new byte[size - checksum.Length];
				await FillBufferAsync(uncmpdata);
				
				ChecksumCalculator cs = new ChecksumCalculator();
				cs.q(uncmpdata, 0, uncmpdata.Length);
				long crct = cs.y();

				long uncompchk = MaskChecksum(crct);
				if (uncompchk != ckhigh)
				{
					throw new Archiving.ArchiveException("CRC failed.");
				}

				// The payload is queued whole once its checksum matches.
				pending.s(uncmpdata);
			}
			else if (chunkType >= 0x80 && chunkType <= 0xfe)
			{
				// Skip. Reserved-skippable.
				inner.Bg(size);
			}
			else if (chunkType >= 0x02 && chunkType <= 0x7f)
			{
				// ERROR: unskippable, invalid.
				throw new Archiving.ArchiveException("Snappy format error, unskippable block");
			}
		}

		/// <summary>
		/// Synchronous twin of ReadChunkAsync with the same frame rules, using FillBuffer and the
		/// decoder's Bl.
		/// </summary>
		private void ReadChunk()
		{
			int chunkType = inner.ReadByte();
			byte[] bytes = new byte[3];
			FillBuffer(bytes);

			int size = (bytes[0] & 0xff);
			size |= ((bytes[1] & 0xff)<<8);
			size |= ((bytes[2] & 0xff)<<16);

			if (chunkType == 0xff)
			{
				// Stream identity block
				inner.Bg(size);
			}
			else if (chunkType == 0)
			{
				// Compressed block with checksum.
				byte[] checksum = new byte[4];
				FillBuffer(checksum);

				long ckhigh = checksum[0] & 0xff;
				ckhigh |= ((checksum[1] & 0xff)<<8);
				ckhigh |= ((long)(checksum[2] & 0xff)<<16);
				ckhigh |= ((long)(checksum[3] & 0xff)<<24);

				if (size < checksum.Length)
				{
					throw new Archiving.ArchiveException("Snappy format error, invalid block size");
				}
				byte[] cmpdata = new byte[size - checksum.Length];
				FillBuffer(cmpdata);

				Archiving.MemoryPartStream ras = new Archiving.MemoryPartStream(cmpdata);
				SnappyDecoder snladec = new SnappyDecoder(ras);

				snladec.q(); // read uncompressed size
				long ulsz = snladec.h();

				if ((ulsz & 0xFFFFFFFFL) > 64 * 1024)
				{
					throw new Archiving.ArchiveException("Snappy format error, invalid block size");
				}
				byte[] uncompdata = new byte[(int)(ulsz & 0xFFFFFFFFL)];
				int uncomplen = snladec.Bl(uncompdata);

				ChecksumCalculator cs = new ChecksumCalculator();
				cs.q(uncompdata, 0, uncomplen);
				long crct = cs.y();

				long compchk = MaskChecksum(crct);
				if (compchk != ckhigh)
				{
					throw new Archiving.ArchiveException("CRC failed.");
				}

				pending.M(uncompdata, 0, uncomplen);
			}
			else if (chunkType == 0x01)
			{
				// Uncompressed block with checksum
				byte[] checksum = new byte[4];
				FillBuffer(checksum);

				long ckhigh = checksum[0] & 0xff;
				ckhigh |= ((checksum[1] & 0xff)<<8);
				ckhigh |= ((long)(checksum[2] & 0xff)<<16);
				ckhigh |= ((long)(checksum[3] & 0xff)<<24);

				if (size < checksum.Length)
				{
					throw new Archiving.ArchiveException("Snappy format error, invalid block size");
				}
				byte[] uncmpdata = new byte[size - checksum.Length];
				FillBuffer(uncmpdata);

				ChecksumCalculator cs = new ChecksumCalculator();
				cs.q(uncmpdata, 0, uncmpdata.Length);
				long crct = cs.y();

				long uncompchk = MaskChecksum(crct);
				if (uncompchk != ckhigh)
				{
					throw new Archiving.ArchiveException("CRC failed.");
				}

				pending.s(uncmpdata);
			}
			else if (chunkType >= 0x80 && chunkType <= 0xfe)
			{
				// Skip. Reserved-skippable.
				inner.Bg(size);
			}
			else if (chunkType >= 0x02 && chunkType <= 0x7f)
			{
				// ERROR: unskippable, invalid.
				throw new Archiving.ArchiveException("Snappy format error, unskippable block");
			}
		}

		/// <summary>
		/// Keeps the low 32 bits, rotates them right by 15 bits and adds a fixed constant. The sum
		/// is cut back to 32 bits, and stored frame checksums are compared in this masked form.
		/// </summary>
		public long MaskChecksum(long crc)
		{
			long result = crc & 0xFFFFFFFFL;
			long deltac = 0xa282ead8L & 0xFFFFFFFFL;
			return (((result >> 15) | (result << 17)) + deltac) & 0xFFFFFFFFL;
		}

		/// <summary>
		/// Loops until the whole buffer is filled, since inner.d may return fewer bytes than asked.
		/// A result of zero or less throws "stream end", so a cut-off frame never yields a partly
		/// filled buffer.
		/// </summary>
		private async Task FillBufferAsync(byte[] buffer)
		{
			int i = 0;
			int len = buffer.Length;
			while (len > 0)
			{
				int j = await inner.d(buffer, i, len);
				if (j <= 0)
				{
					throw new Archiving.ArchiveException("stream end");
				}
				i += j;
				len -= j;
			}		
		}

		/// <summary>
		/// Blocking twin of FillBufferAsync that reads through inner.Read.
		/// </summary>
		private void FillBuffer(byte[] buffer)
		{
			int i = 0;
			int len = buffer.Length;
			while (len > 0)
			{
				int j = inner.Read(buffer, i, len);
				if (j <= 0)
				{
					throw new Archiving.ArchiveException("stream end");
				}
				i += j;
				len -= j;
			}		
		}
	}

}
