using System;
using System.Threading.Tasks;

namespace Archiving
{
    internal sealed class BitReader
    {
        /// <summary>
        /// Holds raw input, with the read position kept in bits and not in bytes.
        /// </summary>
        internal byte[] buffer = new byte[65536];
        internal int bitPosition = 0;
        internal int bufferLength = 0;
        public BitReader() { }

        /// <summary>
        /// Discards the fully consumed bytes and moves the remaining data to the start of the buffer.
        /// </summary>
        public void Compact()
        {
            // Whole bytes before the bit position are dropped, and only the offset within the
            // current byte is kept.
            var newByteCnt = (bitPosition / 8);
            bufferLength -= newByteCnt;
            Array.Copy(buffer, newByteCnt, buffer, 0, bufferLength);
            bitPosition %= 8;
        }
        /// <summary>
        /// Checks whether the bit position has reached the end of the whole groups of codes held in the buffer.
        /// </summary>
        /// <param name="e">The code size in bits.</param>
        /// <returns>True if yes, false if no.</returns>
        public bool CanReadCode(int e)
        {
            // e bytes hold exactly eight e-bit codes, so the whole groups end at a multiple of e
            // bytes. For example, with e = 9 and 100 buffered bytes, the limit is 99 bytes, which
            // is 792 bits.
            int b = ((this.bufferLength / e) * e) << 3;

            return bitPosition >= b;
        }


        /// <summary>
        /// Fills the bit buffer with data from the input stream.
        /// </summary>
        /// <param name="inputStream">The stream to copy the data from.</param>
        /// <returns>Returns the number of bytes written to the bit buffer.</returns>
        public int ReadFrom(StreamWrapper inputStream)
        {

            this.Compact();


            // One byte is left free at the end of the buffer.
            int r = inputStream.a(this.buffer, this.bufferLength, this.buffer.Length - this.bufferLength - 1);

            if (r <= 0)
            {
                return r;
            }

            this.bufferLength += r;
            return r;
        }

        public async Task<int> ReadFromAsync(StreamWrapper inputStream)
        {
            this.Compact();
            int r = await inputStream.d(this.buffer, this.bufferLength, this.buffer.Length - this.bufferLength - 1);
            if (r <= 0)
            {
                return r;
            }

            this.bufferLength += r;
            return r;
        }

        public int BitsAvailable()
        {
            int num_bytes = bufferLength - (bitPosition / 8);
            // This equals bufferLength * 8 - bitPosition.
            return (num_bytes * 8) - (bitPosition % 8);

        }



        /// <summary>
        /// Reads the next s bits from the buffer.
        /// </summary>
        /// <param name="s">The amount of bits to take.</param>
        public int ReadBits(int s)
        {
            /* Combine the three bytes starting at the current bit position */
            int ret = this.buffer[bitPosition / 8 + 2] & 0xFF;
            // Three bytes cover up to 7 bits of offset plus a code of up to 16 bits.
            ret <<= 8;
            ret |= this.buffer[bitPosition / 8 + 1] & 0xFF;
            ret <<= 8;
            ret |= this.buffer[bitPosition / 8] & 0xFF;


            ret >>= bitPosition % 8; // Pick just s bits from the combined integer 
            ret = (int)(ret & ~(-1 << s));

            this.bitPosition += s;
            return ret;

        }
        /// <summary>
        /// Advances the bit position to the next boundary of eight codes of l bits each.
        /// </summary>
        /// <param name="l">The code size in bits.</param>
        public void AlignToCodeSize(int l)
        {
            // Rounds up to a multiple of l * 8 bits. For example, with l = 9, position 100 becomes
            // 144, while 144 and 0 stay unchanged.
            int j = l * 8;
            int r = (this.bitPosition - 1) + j;
            int v = r % j;
            this.bitPosition = r - v;
        }


    }
}
