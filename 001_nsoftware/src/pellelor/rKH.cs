/*
 * Holds decoded output in lwz between a read cursor and a write cursor, with limit capping how far
 * writes may go. a sets that cap relative to the current write position. T appends literal bytes,
 * HQ copies a short literal run in two 8-byte blocks, and J repeats earlier output from a distance
 * back. On failure each of them returns false with writePosition unchanged, and G hands out the
 * bytes between readPosition and writePosition.
 */
using System;

namespace pellelor {
    internal sealed class rKH {
        private long start;

        private long writePosition;

        /// <summary>
        /// Zero until a is called, so until then any write of positive length finds no space.
        /// </summary>
        private long limit; /* available buffer  limit */

        private long readPosition = 0; /* last read location */

        internal rQN lwz = new rQN();

        public rKH() {
            start = 0;
            writePosition = 0;
        }

        public void a(long size) {
            limit = writePosition + size;
        }

        public int R() {
            return (int) (writePosition - readPosition);
        }

        /// <summary>
        /// Copies at most count bytes, clamped to writePosition: readPosition 0, writePosition 5
        /// and count 8 give 5 bytes.
        /// </summary>
        public int G(byte[] buffer, int offset, int count) {
            int end = (int) (readPosition + count);

            if (end > writePosition) {
                end = (int) writePosition;
            }

            byte[] chunk = lwz.b((int) readPosition, end);
            System.Array.Copy(chunk, 0, buffer, offset, chunk.Length);
            readPosition += chunk.Length;

            return chunk.Length;
        }

        public bool T(byte[] data, int offset, int count) {
            int position = (int) writePosition;
            long space = limit - position; /* available buffer space */

            if (space < count) {
                return false;
            }

            WriteBytes(position, data, offset, count);
            writePosition = position + count;
            return true;
        }

        /// <summary>
        /// lwy is the slack HQ needs beyond 16 source bytes, and M is the spare space J needs
        /// before using CopyForward.
        /// </summary>
        internal static int lwy = 5;
        internal static int M = 10;

        private static void CopyForward(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int length) {
            for (int index = 0; index < length; index++) {
                destination[destinationOffset + index] = source[sourceOffset + index];
            }
        }

        private static void Assert(bool condition) {
            if (!condition) {
                throw new System.Exception("assert error");
            }
        }

        /// <summary>
        /// Targets at or past lwz.h() go through lwz.W, and earlier ones are stored in lwz.C() in
        /// place.
        /// </summary>
        private void WriteBytes(int position, byte[] data, int offset, int count) {
            for (int index = 0; index < count; index++) {
                byte value = data[offset + index];
                int target = position + index;

                if (target >= lwz.h()) {
                    lwz.W(value);
                    continue;
                }

                lwz.C()[target] = value;
            }
        }

        /// <summary>
        /// Fails when distance exceeds the bytes written since start.
        /// </summary>
        public bool J(int distance, int length) {
            int position = (int) writePosition;
            long space = limit - position;
            Assert(position >= start);

            long written = position - start;

            if (written <= distance - 1) {
                return false;
            }

            // Writes 16 bytes but advances only by length; the extra bytes lie past writePosition,
            // so G never returns them. The second block is reread from lwz.C() after the first
            // lands, so distance 8 with length 16 repeats the first 8 bytes twice.
            if (length <= 16 && distance >= 8 && space >= 16) {
                byte[] block = new byte[8];
                byte[] data = lwz.C();
                Copy8(data, position - distance, block, 0);
                WriteBytes(position, block, 0, block.Length);

                data = lwz.C();
                Copy8(data, (position - distance) + 8, block, 0);
                WriteBytes(position + 8, block, 0, block.Length);
            } else {
                byte[] data = lwz.C();
                // When position + length passes lwz.h(), lwz.D gets a zeroed array of the missing
                // size and data is refetched, because the copies below index the array directly.
                int missing = (position + length) - lwz.h();

                if (missing > 0) {
                    lwz.D(new byte[missing]);
                    data = lwz.C();
                }

                // Both copies go forward one byte at a time, so an overlapping run repeats:
                // distance 1 and length 4 after 'a' writes 'aaaa'.
                if (space >= length + M) {
                    CopyForward(data, position - distance, data, position, length);
                } else if (space >= length) {
                    E(data, position - distance, data, position, length);
                } else {
                    return false;
                }
            }

            writePosition = position + length;
            return true;
        }

        internal static void E(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int length) {
            Assert(length > 0);

            int remaining;

            do {
                destination[destinationOffset++] = source[sourceOffset++];
                remaining = length - 1;
                length = remaining;
            }
            while (remaining > 0);
        }

        public bool HQ(byte[] source, int offset, int sourceAvailable, int length) {
            int position = (int) writePosition;
            long space = limit - position;

            // Requiring 21 source bytes keeps the 16-byte read inside sourceAvailable; on false
            // nothing is written.
            if (length <= 16 && sourceAvailable >= (16 + lwy) && space >= 16) {
                byte[] block = new byte[8];
                Copy8(source, offset, block, 0);
                WriteBytes(position, block, 0, block.Length);

                Copy8(source, offset + 8, block, 0);
                WriteBytes(position + 8, block, 0, block.Length);

                writePosition = position + length;
                return true;
            }

            return false;
        }

        private static void Copy8(byte[] source, int sourceOffset, byte[] destination, int destinationOffset) {
            System.Array.Copy(source, sourceOffset, destination, destinationOffset, 8);
        }
    }
}
