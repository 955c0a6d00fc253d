/*
 * Holds a window of input bytes and reads variable-width codes from it, least significant bit
 * first. Callers refill it when NeedsInput says so. Compact moves the unread bytes to the front
 * and keeps only the offset within the first byte.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
    internal class BitBuffer {
        internal byte[] buffer = new byte[65536];
        internal int bitPosition = 0;
        internal int length = 0;

        public BitBuffer() {
        }

        public void Compact() {
            int consumed = bitPosition / 8;
            length -= consumed;
            ipz82a.a(buffer, consumed, buffer, 0, length);
            bitPosition %= 8;
        }

        public bool NeedsInput(int codeBits) {
            int limit = (length - (length % codeBits)) << 3;
            return bitPosition >= limit;
        }

        public int Fill(ipz82g input) {
            Compact();
            int bytesRead = input.a0(buffer, length, buffer.Length - length - 1);
            if (bytesRead <= 0) {
                return bytesRead;
            }

            length += bytesRead;
            return bytesRead;
        }

        public int Available() {
            int remaining = length - (bitPosition / 8);
            return (remaining * 8) - (bitPosition % 8);
        }

        public int Read(int codeBits) {
            int offset = bitPosition / 8;
            // Joins three bytes, which is enough for a 16-bit code at a 7-bit offset; Fill keeps
            // one byte spare for this.
            int value = (int)(((buffer[offset] & 0xff) | ((buffer[offset + 1] & 0xff) << 8) | ((buffer[offset + 2] & 0xff) << 16)) >> (bitPosition % 8) & ~(-1 << codeBits));
            bitPosition += codeBits;
            return value;
        }

        public void Align(int codeBits) {
            int blockBits = codeBits * 8;
            // Rounds up to a multiple of codeBits*8 bits; at 9 bits, position 100 becomes 144.
            bitPosition = (bitPosition - 1 + blockBits) - ((bitPosition - 1 + blockBits) % blockBits);
        }
    }
}
