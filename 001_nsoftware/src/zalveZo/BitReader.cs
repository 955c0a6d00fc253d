/*
 * Buffers input bytes and reads little-endian bit fields from them for the LZW decoder.
 * bitPosition counts bits from the buffer's start and length counts valid bytes. Fill and
 * FillAsync compact first, then append new input after length.
 */
using System;
using System.Security;
using System.Threading.Tasks;

namespace zalveZo {
    internal sealed class BitReader {
        private const int BufferSize = 65536;

        internal byte[] buffer = new byte[BufferSize];
        internal int bitPosition = 0;
        internal int length = 0;

        public BitReader() {
        }

        public void Compact() {
            // Drops whole bytes already consumed but keeps the bit offset, so bitPosition 21
            // becomes 5 and length shrinks by 2.
            int start = bitPosition / 8;
            length -= start;
            System.Array.Copy(buffer, start, buffer, 0, length);
            bitPosition %= 8;
        }
        public bool NeedsData(int bitSize) {
            // bitSize bytes hold exactly eight codes, so this is the bit count of the whole code
            // groups in the buffer. For example, length 100 and bitSize 9 give 792.
            int rounded = (length - length % bitSize) << 3;
            return bitPosition >= rounded;
        }
        public int Fill(COS fs) {
            Compact();
            int l;
            // -1 error; 0 close
            if ((l = fs.j(buffer, length, buffer.Length - length - 1)) <= 0) {
                return l;
            }

            length += l;
            return l;
        }
        public async Task<int> FillAsync(COS fs) {
            Compact();
            int l = await fs.qq(buffer, length, buffer.Length - length - 1);
            if (l > 0) {
                length += l;
            }
            return l;
        }
        public int AvailableBits() {
            int start = bitPosition / 8;
            return (length - start) * 8 - bitPosition % 8;
        }
        public int ReadBits(int bitSize) {
            int start = bitPosition / 8;
            // Three bytes cover any field of up to 17 bits at offsets 0 to 7. The mask keeps only
            // the low bitSize bits.
            int ret = (int)((long)((long)(((buffer[start] & 0xFF) | ((buffer[start + 1] & 0xFF) << 8) | (buffer[start + 2] & 0xFF) << 16) >> bitPosition % 8) & ~(-1 << bitSize)));
            bitPosition += bitSize;
            return ret;
        }
        public void AlignTo(int round) {
            int roundUp = round * 8;
            // Rounds up to a multiple of round bytes, so round 9 moves bitPosition 100 to 144,
            // while 0 stays 0.
            bitPosition = (bitPosition - 1 + roundUp) - (bitPosition - 1 + roundUp) % roundUp;
        }
    }
}
