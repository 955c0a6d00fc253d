/*
 * Reads a Snappy-framed stream from a source COS and serves the decoded bytes through the
 * synchronous j and asynchronous N reads. Both pull whole chunks into the shared decoded buffer
 * until it holds the requested count or source.Sv() reports nothing more, then hand out bytes from
 * its front. ReadChunk and ReadChunkAsync parse one chunk each: they check each data chunk's
 * masked checksum, append its bytes to decoded, and skip or reject other chunk types. y checks the
 * leading identifier frame, and St closes the source only after o(true).
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using nsoftware.IPWorks;
namespace zalveZo
{
    #pragma warning disable CS1591

    internal sealed class CFl : COS
    {
        public static byte[] q = new byte[] { unchecked((byte)0xff), 0x06, 0x00, 0x00, (byte)'s', (byte)'N', (byte)'a', (byte)'P', (byte)'p', (byte)'Y' };
        private bool closeSource = false;


        private COS source = null;

        /// <summary>
        /// Holds decoded bytes not yet returned to a caller; chunks append to its end and reads
        /// remove from its front.
        /// </summary>
        private Cpb decoded = new Cpb();

        public CFl(COS stream):base()
        {
            source = stream;
        }

        public override int Sf()
        {
            throw new CpJ("not implemented read()");
        }

        /// <summary>
        /// Can return fewer than count bytes, even zero, once the source reports no more data. For
        /// example, with 100 bytes decoded and count 300, it copies all 100 and empties decoded.
        /// </summary>
        public override int j(byte[] buffer, int offset, int count)
        {
            while (decoded.V() < count && source.Sv() > 0)
            {
                ReadChunk();
            }
            byte[] data = decoded.Q();
            if (count >= decoded.V())
            {
                int available = decoded.V();
                Array.Copy(data, 0, buffer, offset, available);
                decoded.s();
                return available;
            }
            // Otherwise exactly count bytes leave, and the rest stay at the front of decoded for
            // the next call.
            Array.Copy(data, 0, buffer, offset, count);
            decoded.fr(0, count);
            return count;
        }

		/// <summary>
		/// Mirrors j but awaits ReadChunkAsync for each chunk.
		/// </summary>
		public async override Task<int> N(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
			while (decoded.V() < count && source.Sv() > 0)
			{
				await ReadChunkAsync();
			}
			byte[] data = decoded.Q();
			if (count >= decoded.V())
			{
				int available = decoded.V();
				Array.Copy(data, 0, buffer, offset, available);
				decoded.s();
				return available;
			}
			Array.Copy(data, 0, buffer, offset, count);
			decoded.fr(0, count);
			return count;
		}

		/// <summary>
		/// Reads exactly as many bytes as q holds and throws CpJ at the first byte that differs.
		/// Call it before the first read so the stream is validated up front. If it is skipped, the
		/// identifier frame is still passed over as chunk type 255.
		/// </summary>
		public async Task y()
		{
			byte[] identifier = new byte[CFl.q.Length];
			await ReadFullyAsync(identifier);
			for (int index = 0; index < identifier.Length; index++)
			{
				if (identifier[index] != CFl.q[index])
				{
					throw new CpJ("Invalid Identifier frame.");
				}
			}
		}

        public void o(bool value)
        {
            closeSource = value;
        }

        /// <summary>
        /// An IOException from closing the source is rethrown wrapped in CpJ. Unless o(true) was
        /// called, the source stays open.
        /// </summary>
        public override void St()
        {
            if (closeSource)
            {
                try
                {
                    source.St();
                }
                catch (IOException exception)
                {
                    throw new CpJ(exception);
                }
            }
        }

		/// <summary>
		/// Chunk layout: one type byte from source.Sf(), a three-byte little-endian length, then
		/// that many bytes. Example: length bytes 04 01 00 give 4 + 256 = 260, which for a data
		/// chunk means four checksum bytes and a 256-byte body.
		/// </summary>
		private async Task ReadChunkAsync()
		{
			int chunkType = source.Sf();

			byte[] header = new byte[3];
			await ReadFullyAsync(header);
			int chunkLength = header[0] & 255;
			chunkLength |= (header[1] & 255) << 8;
			chunkLength |= (header[2] & 255) << 16;
			// Type 255 and the reserved range 128–254 carry no data; their length goes to
			// source.Sf(int), and nothing is added to decoded.
			if (chunkType == 255)
			{
				source.Sf(chunkLength);
			}
			else
			{
				// Type 0 is a compressed chunk: a four-byte little-endian checksum followed by
				// compressed data.
				if (chunkType == 0)
				{
                    byte[] checksumBytes = new byte[4];
					await ReadFullyAsync(checksumBytes);
					long expected = checksumBytes[0] & 255L;
					expected |= (checksumBytes[1] & 255L) << 8;
					expected |= (checksumBytes[2] & 255L) << 16;
					expected |= (checksumBytes[3] & 255L) << 24;
					// A length below four would make the body size negative, so it is rejected
					// before allocation.
					if (chunkLength < checksumBytes.Length)
					{
						throw new CpJ("Snappy format error, invalid chunk length");
					}
					byte[] compressed = new byte[chunkLength - checksumBytes.Length];
					await ReadFullyAsync(compressed);
					COE input = new COE(compressed);
					CFm decompressor = new CFm(input);
					// CFm supplies the declared uncompressed length. Its low 32 bits must not
					// exceed 65536, which bounds the buffer allocated next.
					decompressor.K();
					long uncompressedLength = decompressor.R();
					if ((uncompressedLength & 4294967295) > 65536)
					{
						throw new CpJ("Snappy format error, invalid uncompressed length");
					}
					byte[] uncompressed = new byte[(int)(uncompressedLength & 4294967295)];
					// Only the readCount bytes actually produced are checksummed and appended.
					int readCount = await decompressor.SS(uncompressed);
					int length = readCount;
					CFF crc = new CFF();
					crc.e(uncompressed, 0, length);
					long crcValue = crc.p();
					// The raw checksum is masked by p before it is compared with the stored value.
					long actual = this.p(crcValue);
					if (actual != expected)
					{
						throw new CpJ("CRC failed.");
					}
					decoded.c(uncompressed, 0, length);
				}
				else
				{
					// Type 1 stores data uncompressed. Its body after the checksum is limited to
					// 65536 bytes, so chunkLength may be at most 65540.
					if (chunkType == 1)
					{
                        byte[] checksumBytes = new byte[4];
						await ReadFullyAsync(checksumBytes);
						long expected = checksumBytes[0] & 255L;
						expected |= (checksumBytes[1] & 255L) << 8;
						expected |= (checksumBytes[2] & 255L) << 16;
						expected |= (checksumBytes[3] & 255L) << 24;
						if (chunkLength < checksumBytes.Length || chunkLength - checksumBytes.Length > 65536)
						{
							throw new CpJ("Snappy format error, invalid chunk length");
						}
						byte[] uncompressed = new byte[chunkLength - checksumBytes.Length];
						await ReadFullyAsync(uncompressed);
						CFF crc = new CFF();
						crc.e(uncompressed, 0, uncompressed.Length);
						long crcValue = crc.p();
						long actual = this.p(crcValue);
						if (actual != expected)
						{
							throw new CpJ("CRC failed.");
						}
						// The whole body is appended, since its size was already checked against
						// the chunk length.
						decoded.p(uncompressed);
					}
					else
					{
						// Types 2–127 are reserved and cannot be skipped, so the stream is
						// rejected. Any other value falls through with no effect.
						if (chunkType >= 128 && chunkType <= 254)
						{
							source.Sf(chunkLength);
						}
						else if (chunkType >= 2 && chunkType <= 127)
						{
							throw new CpJ("Snappy format error, unskippable block");
						}
					}
				}
			}
		}

        /// <summary>
        /// Blocking twin of ReadChunkAsync with the same layout and checks. In the compressed path,
        /// decompressor.Sk returns the produced length directly.
        /// </summary>
        private void ReadChunk()
        {
            int chunkType = source.Sf();

            byte[] header = new byte[3];
            ReadFully(header);
            int chunkLength = header[0] & 255;
            chunkLength |= (header[1] & 255) << 8;
            chunkLength |= (header[2] & 255) << 16;
            if (chunkType == 255)
            {
                source.Sf(chunkLength);
            }
            else
            {
                if (chunkType == 0)
                {
                    byte[] checksumBytes = new byte[4];
                    ReadFully(checksumBytes);
                    long expected = checksumBytes[0] & 255L;
                    expected |= (checksumBytes[1] & 255L) << 8;
                    expected |= (checksumBytes[2] & 255L) << 16;
                    expected |= (checksumBytes[3] & 255L) << 24;
                    if (chunkLength < checksumBytes.Length)
                    {
                        throw new CpJ("Snappy format error, invalid chunk length");
                    }
                    byte[] compressed = new byte[chunkLength - checksumBytes.Length];
                    ReadFully(compressed);
                    COE input = new COE(compressed);
                    CFm decompressor = new CFm(input);
                    decompressor.K();
                    long uncompressedLength = decompressor.R();
                    if ((uncompressedLength & 4294967295) > 65536)
                    {
                        throw new CpJ("Snappy format error, invalid uncompressed length");
                    }
                    byte[] uncompressed = new byte[(int)(uncompressedLength & 4294967295)];
                    int length = decompressor.Sk(uncompressed);
                    CFF crc = new CFF();
                    crc.e(uncompressed, 0, length);
                    long crcValue = crc.p();
                    long actual = this.p(crcValue);
                    if (actual != expected)
                    {
                        throw new CpJ("CRC failed.");
                    }
                    decoded.c(uncompressed, 0, length);
                }
                else
                {
                    if (chunkType == 1)
                    {
                        byte[] checksumBytes = new byte[4];
                        ReadFully(checksumBytes);
                        long expected = checksumBytes[0] & 255L;
                        expected |= (checksumBytes[1] & 255L) << 8;
                        expected |= (checksumBytes[2] & 255L) << 16;
                        expected |= (checksumBytes[3] & 255L) << 24;
                        if (chunkLength < checksumBytes.Length || chunkLength - checksumBytes.Length > 65536)
                        {
                            throw new CpJ("Snappy format error, invalid chunk length");
                        }
                        byte[] uncompressed = new byte[chunkLength - checksumBytes.Length];
                        ReadFully(uncompressed);
                        CFF crc = new CFF();
                        crc.e(uncompressed, 0, uncompressed.Length);
                        long crcValue = crc.p();
                        long actual = this.p(crcValue);
                        if (actual != expected)
                        {
                            throw new CpJ("CRC failed.");
                        }
                        decoded.p(uncompressed);
                    }
                    else
                    {
                        if (chunkType >= 128 && chunkType <= 254)
                        {
                            source.Sf(chunkLength);
                        }
                        else if (chunkType >= 2 && chunkType <= 127)
                        {
                            throw new CpJ("Snappy format error, unskippable block");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Masks a checksum the way the stored values are masked: rotate the low 32 bits right by
        /// 15, add a fixed constant, and keep 32 bits. Example: 0 becomes 2726488792, and 1 becomes
        /// 131072 + 2726488792 = 2726619864.
        /// </summary>
        public long p(long crc)
        {
            long value = crc & 4294967295L;
            long delta = 2726488792L;
            return (((((value >> 15) | (value << 17)) & 4294967295L) + delta) & 4294967295L);
        }

		/// <summary>
		/// Loops because one read may return fewer bytes than asked. A result of zero or less means
		/// the source ended mid-chunk and raises CpJ.
		/// </summary>
		private async Task ReadFullyAsync(byte[] buffer)
		{
			int offset = 0;
			int remaining = buffer.Length;
			while (remaining > 0)
			{
                int count = await source.qq(buffer, offset, remaining);
				if (count <= 0)
				{
					throw new CpJ("stream end");
				}
				offset += count;
				remaining -= count;
			}
		}

        /// <summary>
        /// Blocking counterpart of ReadFullyAsync, using source.j.
        /// </summary>
        private void ReadFully(byte[] buffer)
        {
            int offset = 0;
            int remaining = buffer.Length;
            while (remaining > 0)
            {
                int count = source.j(buffer, offset, remaining);
                if (count <= 0)
                {
                    throw new CpJ("stream end");
                }
                offset += count;
                remaining -= count;
            }
        }
    }
    #pragma warning restore CS1591
}
