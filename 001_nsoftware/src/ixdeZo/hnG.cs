/*
 * Decodes a chunked stream and hands the decoded bytes out through i (blocking) and b (async).
 * Each chunk has a type byte, a three-byte length and a body. Both read paths call ReadChunk or
 * ReadChunkAsync until the shared buffer holds enough bytes, then copy from its front. Each data
 * chunk's stored checksum must equal H of the hnC checksum of its payload. Compressed payloads are
 * expanded through hnB first.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace ixdezo
{
	internal sealed class hnG: hap
	{
		private bool closeInner = false;
		/// <summary>
		/// Expected identifier frame. A reads exactly this many bytes and requires each one to
		/// match, in order.
		/// </summary>
		public static byte[] qbt = new byte[] {(byte)255, (byte)6, (byte)0, (byte)0, (byte)115, (byte)78, (byte)97, (byte)80, (byte)112, (byte)89};
        private hap inner = null;
        /// <summary>
        /// Holds decoded bytes between calls. Chunks are appended to its end and reads take from
        /// its front, so a request smaller than a chunk leaves the rest for later calls.
        /// </summary>
        private huT buffer = (new huT());
		
		public hnG(hap _stream): base()
		{
			inner = _stream;
		}
		
		public override int CW()
		{
			throw new hua("not implemented read()");
		}

        public override int i(byte [] _array, int _offset, int _length)
        {
            // Chunks are pulled until the buffer can cover the request or inner.Ch() reaches zero.
            // One call may decode several chunks, or none if enough bytes are already buffered.
            while ((buffer.k() < _length) && (inner.Ch() > 0))
                ReadChunk();

            // read from the buffer
            byte[] temp = buffer.x();
            // Example: with 10 bytes buffered, a request for 16 copies all 10, calls buffer.l()
            // and returns 10. A request for 4 takes the path below instead.
            if (_length >= buffer.k())
            {
                // this is the last bit of data from the buffer.
                int copied = buffer.k();
                System.Array.Copy(temp, 0, _array, _offset, copied);
                buffer.l();
                return copied;
            }
            System.Array.Copy(temp, 0, _array, _offset, _length);
            // Only the first _length bytes were handed out, so buffer.ha(0, _length) is applied to
            // that leading range before returning the full count.
            buffer.ha(0, _length);
            return _length;
        }

		public override async Task<int> b(byte[] _array, int _offset, int _length, CancellationToken _param4)
		{
			while ((buffer.k() < _length) && (inner.Ch() > 0))
				await ReadChunkAsync();

			// read from the buffer
			byte[] temp = buffer.x();
			if (_length >= buffer.k())
			{
				// this is the last bit of data from the buffer.
				int copied = buffer.k();
				System.Array.Copy(temp, 0, _array, _offset, copied);
				buffer.l();
				return copied;
			}
			System.Array.Copy(temp, 0, _array, _offset, _length);
			buffer.ha(0, _length);
			return _length;
		}


		public async Task A()
        {
            byte[] b = new byte[qbt.Length];
            await ReadFullyAsync(b);

            for (int i = 0; i < b.Length; i++)
            {
                if (b[i] != qbt[i])
                {
                    throw new hua("Invalid Identifier frame.");
                }
            }
        }

        public void l(bool _param1)
        {
            closeInner = _param1;
        }
		
		public override void Cm()
		{
			// The wrapped stream is closed only when the last l call passed true. An IOException
			// from it is rethrown wrapped in hua.
			if (closeInner)
			{
				try
				{
					inner.Cm();
				}
				catch (IOException e)
				{
					throw new hua(e);
				}
			}
		}

        private async Task ReadChunkAsync()
        {
            int chunk_type = inner.CW();
            byte[] b3 = new byte[3];
            await ReadFullyAsync(b3);
            // The length is little-endian: bytes 0x10, 0x02, 0x00 give 16 + (2 << 8) = 528, and
            // the largest value is 16777215.
            int len = (((int)(b3[0] & 0xff)) +
                       (((int)(b3[1] & 0xff)) << 8) +
                       (((int)(b3[2] & 0xff)) << 16));

            // For type 0xff the length goes to inner.CW(len), and nothing is added to the buffer.
            if (chunk_type == 0xff)
            {
                inner.CW(len);
            }
            else if (chunk_type == 0x00)
            {
                // compressed data
                byte[] checksumbytes = new byte[4];
                await ReadFullyAsync(checksumbytes);
                // Built as a long so a high top byte cannot make it negative. Bytes 0x01, 0x00,
                // 0x00, 0x80 give 2147483649.
                long crc32 = (((long)(checksumbytes[0] & 0xff)) +
                              (((long)(checksumbytes[1] & 0xff)) << 8) +
                              (((long)(checksumbytes[2] & 0xff)) << 16) +
                              (((long)(checksumbytes[3] & 0xff)) << 24));
                // len includes the four checksum bytes, so a value below 4 would give a negative
                // array size. For len 20, 16 payload bytes follow.
                if (len < checksumbytes.Length)
                {
                    throw new hua("Snappy format error, invalid chunk length");
                }
                byte[] comp_data = new byte[len - checksumbytes.Length];
                await ReadFullyAsync(comp_data);
                haJ input = new haJ(comp_data);
                hnB ds = new hnB(input);
                // ds.w() runs before ds.s(), which supplies the decoded size. Sizes outside 0 to
                // 65536 are rejected before allocation.
                ds.w();
                long lead = ds.s();
                if ((lead < 0) || (lead > 65536))
                {
                    throw new hua("Snappy format error, invalid uncompressed length");
                }
                byte[] uncomp_data = new byte[(int)(lead & 0xffffffff)];
                // Only the count that CL reports is checksummed and appended, so a shorter decode
                // adds no trailing zero bytes to the buffer.
                int count = await ds.CL(uncomp_data);
                hnC check_sum = new hnC();
                check_sum.l(uncomp_data, 0, count);
                long crc32check = check_sum.l();

                long pass1 = H(crc32check);
                if (pass1 != crc32)
                {
                    throw new hua("CRC failed.");
                }

                buffer.I(uncomp_data, 0, count);
            }
            else if (chunk_type == 0x01)
            {
                // non-compressed data
                byte[] checksumbytes = new byte[4];
                await ReadFullyAsync(checksumbytes);
                long crc32 = (((long)(checksumbytes[0] & 0xff)) +
                              (((long)(checksumbytes[1] & 0xff)) << 8) +
                              (((long)(checksumbytes[2] & 0xff)) << 16) +
                              (((long)(checksumbytes[3] & 0xff)) << 24));
                if (len < checksumbytes.Length)
                {
                    throw new hua("Snappy format error, invalid chunk length");
                }
                byte[] uncomp_data = new byte[len - checksumbytes.Length];
                await ReadFullyAsync(uncomp_data);
                hnC check_sum = new hnC();
                check_sum.l(uncomp_data, 0, uncomp_data.Length);
                long crc32check = check_sum.l();

                long pass1 = H(crc32check);
                if (pass1 != crc32)
                {
                    throw new hua("CRC failed.");
                }

                // The whole payload is checksummed and appended through buffer.k, whereas the
                // compressed branch appends only count bytes through I.
                buffer.k(uncomp_data);
            }
            else if ((chunk_type >= 0x80) && (chunk_type <= 0xfe))
            {
                // Types 0x80 to 0xfe are treated like 0xff: the length goes to inner.CW(len) and
                // the buffer is unchanged.
                inner.CW(len);
            }
            else if ((chunk_type >= 0x02) && (chunk_type <= 0x7f))
            {
                throw new hua("Snappy format error, unskippable block");
            }

        }

        /// <summary>
        /// Blocking twin of ReadChunkAsync with the same branches and checks, using ReadFully and
        /// ds.CC.
        /// </summary>
        private void ReadChunk()
        {
            int chunk_type = inner.CW();
            byte[] b3 = new byte[3];
            ReadFully(b3);
            int len = (((int)(b3[0] & 0xff)) +
                       (((int)(b3[1] & 0xff)) << 8) +
                       (((int)(b3[2] & 0xff)) << 16));

            if (chunk_type == 0xff)
            {
                inner.CW(len);
            }
            else if (chunk_type == 0x00)
            {
                // compressed data
                byte[] checksumbytes = new byte[4];
                ReadFully(checksumbytes);
                long crc32 = (((long)(checksumbytes[0] & 0xff)) +
                              (((long)(checksumbytes[1] & 0xff)) << 8) +
                              (((long)(checksumbytes[2] & 0xff)) << 16) +
                              (((long)(checksumbytes[3] & 0xff)) << 24));
                if (len < checksumbytes.Length)
                {
                    throw new hua("Snappy format error, invalid chunk length");
                }
                byte[] comp_data = new byte[len - checksumbytes.Length];
                ReadFully(comp_data);
                haJ input = new haJ(comp_data);
                hnB ds = new hnB(input);
                ds.w();
                long lead = ds.s();
                if ((lead < 0) || (lead > 65536))
                {
                    throw new hua("Snappy format error, invalid uncompressed length");
                }
                byte[] uncomp_data = new byte[(int)(lead & 0xffffffff)];
                int count = ds.CC(uncomp_data);
                hnC check_sum = new hnC();
                check_sum.l(uncomp_data, 0, count);
                long crc32check = check_sum.l();

                long pass1 = H(crc32check);
                if (pass1 != crc32)
                {
                    throw new hua("CRC failed.");
                }

                buffer.I(uncomp_data, 0, count);
            }
            else if (chunk_type == 0x01)
            {
                // non-compressed data
                byte[] checksumbytes = new byte[4];
                ReadFully(checksumbytes);
                long crc32 = (((long)(checksumbytes[0] & 0xff)) +
                              (((long)(checksumbytes[1] & 0xff)) << 8) +
                              (((long)(checksumbytes[2] & 0xff)) << 16) +
                              (((long)(checksumbytes[3] & 0xff)) << 24));
                if (len < checksumbytes.Length)
                {
                    throw new hua("Snappy format error, invalid chunk length");
                }
                byte[] uncomp_data = new byte[len - checksumbytes.Length];
                ReadFully(uncomp_data);
                hnC check_sum = new hnC();
                check_sum.l(uncomp_data, 0, uncomp_data.Length);
                long crc32check = check_sum.l();

                long pass1 = H(crc32check);
                if (pass1 != crc32)
                {
                    throw new hua("CRC failed.");
                }

                buffer.k(uncomp_data);
            }
            else if ((chunk_type >= 0x80) && (chunk_type <= 0xfe))
            {
                inner.CW(len);
            }
            else if ((chunk_type >= 0x02) && (chunk_type <= 0x7f))
            {
                throw new hua("Snappy format error, unskippable block");
            }

        }

        /// <summary>
        /// Takes the low 32 bits, rotates them right by 15, adds the fixed constant and truncates
        /// to 32 bits. For input 1, the rotation gives 0x20000 and the result is 0xa284ead8.
        /// </summary>
        public long H(long _param1)
        {
            long num1 = (_param1 & ((long)((long)uint.MaxValue)));
            long val1 = 0xa282ead8L;
            return ((((num1 >> 15) | ((num1 << 17) & uint.MaxValue))) + val1) & uint.MaxValue;
        }
		
		/// <summary>
		/// Loops because a single inner read can return fewer bytes than asked. For a 4-byte array,
		/// reads of 3 then 1 fill it, and a read of 0 or less throws.
		/// </summary>
		private async Task ReadFullyAsync(byte[] b)
        {
            int off = 0;
            int len = b.Length;
            while (len > 0)
            {
                int r = await inner.l(b, off, len);
                if (r <= 0)
                    throw new hua("stream end");
                off += r;
                len -= r;
            }
        }

        /// <summary>
        /// Blocking twin of ReadFullyAsync, with the same fill loop and end-of-stream rule.
        /// </summary>
        private void ReadFully(byte[] b)
        {
            int off = 0;
            int len = b.Length;
            while (len > 0)
            {
                int r = inner.i(b, off, len);
                if (r <= 0)
                    throw new hua("stream end");
                off += r;
                len -= r;
            }
        }
    }
}
