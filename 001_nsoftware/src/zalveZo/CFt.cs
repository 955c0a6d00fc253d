/*
 * Collects decompressed output in the growable buffer v and lets a reader drain it. M sets how
 * many more bytes may be produced from the current position. SO appends literals, s is a 16-byte
 * fast path for short literals, and w copies earlier output forward by a back-reference distance.
 * Writes go through WriteAt and advance outputPosition, while Sr consumes from readPosition, so X
 * is the count produced but not yet read.
 */
using System;
using System.Net.Sockets;

namespace zalveZo
{
    /// @cond OMIT

    internal sealed class CFt
    {
        internal static int E = 5;
        internal static int m = 10;
        private long outputBase;

        private long outputPosition;

        private long outputLimit;

        private long readPosition = 0;

        internal Cpb v = new Cpb();

        public CFt() 
        {
            outputBase = 0;
            outputPosition = 0;
        }

        public void M(long length)
        {
            outputLimit = outputPosition + length;
        }

        public int X()
        {
            return (int)(outputPosition - readPosition);
        }

        /// <summary>
        /// The end is clamped to outputPosition, so asking for more than X returns only the unread
        /// bytes.
        /// </summary>
        public int Sr(byte[] buffer, int offset, int count)
        {
            int end = (int)(readPosition + count);
            if (end > outputPosition)
            {
                end = (int)outputPosition;
            }
            byte[] chunk = v.tk((int)readPosition, end);
            Array.Copy(chunk, 0, buffer, offset, chunk.Length);
            readPosition += chunk.Length;
            return chunk.Length;
        }

        /// <summary>
        /// Refuses the whole literal, writing nothing, when it would pass outputLimit.
        /// </summary>
        public bool SO(byte[] input, int offset, int length)
        {
            int position = (int)outputPosition;
            long remaining = outputLimit - position;
            if (remaining < length)
            {
                return false;
            }
            WriteAt(position, input, offset, length);
            outputPosition = position + length;
            return true;
        }

        private static void CopyBytes(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int count)
        {
            for (int index = 0; index < count; index++)
            {
                destination[destinationIndex + index] = source[sourceIndex + index];
            }
        }

        private static void Assert(bool condition)
        {
            if (!condition)
            {
                throw new Exception("assert error");
            }
        }

        /// <summary>
        /// Positions below v.V() are overwritten in the array from v.Q(). Positions at or beyond it
        /// are appended one byte at a time with v.T.
        /// </summary>
        private void WriteAt(int position, byte[] source, int offset, int count)
        {
            for (int index = 0; index < count; index++)
            {
                byte value = source[offset + index];
                int target = position + index;
                if (target >= v.V())
                {
                    v.T(value);
                }
                else
                {
                    v.Q()[target] = value;
                }
            }
        }

        public bool w(int offset, int length)
        {
            int position = (int)outputPosition;
            long remaining = outputLimit - position;
            Assert(position >= outputBase);
            long written = position - outputBase;
            // The distance may not reach back past the first written byte: with 10 bytes written,
            // offset 10 is accepted and offset 11 returns false.
            if (written <= (offset - 1))
            {
                return false;
            }

            // The fast path copies a full 16 bytes in two 8-byte blocks but advances only by
            // length; later writes overwrite the extra bytes. The second block is read after the
            // first is written, so with offset 8 it repeats the bytes just copied.
            if (length <= 16 && offset >= 8 && remaining >= 16)
            {
                byte[] block = new byte[8];
                byte[] data = v.Q();
                CopyLong(data, position - offset, block, 0);
                WriteAt(position, block, 0, block.Length);
                data = v.Q();
                CopyLong(data, position - offset + 8, block, 0);
                WriteAt(position + 8, block, 0, block.Length);
            }
            else
            {
                // The slow path pads v with zeros to cover the copy, then copies forward byte by
                // byte, so overlaps repeat a pattern. For example, offset 1 with length 5 writes
                // the previous byte five times.
                byte[] data = v.Q();
                int missing = position + length - v.V();
                if (missing > 0)
                {
                    v.p(new byte[missing]);
                    data = v.Q();
                }
                if (remaining >= (length + m))
                {
                    CopyBytes(data, position - offset, data, position, length);
                }
                else
                {
                    if (remaining < length)
                    {
                        return false;
                    }
                    i(data, position - offset, data, position, length);
                }
            }
            outputPosition = position + length;
            return true;
        }

        /// <summary>
        /// Forward copy with the same overlap behaviour; count must be positive, or Assert throws.
        /// </summary>
        internal static void i(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int count)
        {
            Assert(count > 0);
            do
            {
                destination[destinationIndex++] = source[sourceIndex++];
            }
            while (--count > 0);
        }

        /// <summary>
        /// Copies 16 input bytes only when the literal is at most 16 long, at least 16 + E input
        /// bytes remain and the limit allows 16. Otherwise it writes nothing and returns false.
        /// </summary>
        public bool s(byte[] input, int inputIndex, int inputRemaining, int length)
        {
            int position = (int)outputPosition;
            long remaining = outputLimit - position;
            if (length <= 16 && inputRemaining >= 16 + E && remaining >= 16)
            {
                byte[] block = new byte[8];
                CopyLong(input, inputIndex, block, 0);
                WriteAt(position, block, 0, block.Length);
                CopyLong(input, inputIndex + 8, block, 0);
                WriteAt(position + 8, block, 0, block.Length);
                outputPosition = position + length;
                return true;
            }
            return false;
        }

        private static void CopyLong(byte[] source, int sourceIndex, byte[] destination, int destinationIndex)
        {
            Array.Copy(source, sourceIndex, destination, destinationIndex, 8);
        }
    }
    /// @endcond
}
