/*
 * Holds the output of Snappy block decompression in a growable byte buffer, with literal runs and
 * back-reference copies appended at writeIndex and finished bytes drained from readIndex by Read.
 * Every append checks the space left before writeLimit, so SetExpectedLength must be called first.
 * A false return leaves writeIndex unchanged.
 */
using System;

namespace ipw240P
{
    sealed class SnappyDecompressBuffer
    {
        private long baseIndex;
        private long writeIndex;
        /// <summary>
        /// Absolute end position allowed for writes, which is writeIndex at the SetExpectedLength
        /// call plus the expected length.
        /// </summary>
        private long writeLimit;
        private long readIndex = 0L;
        internal ByteBuffer buffer = new ByteBuffer();

        public SnappyDecompressBuffer()
        {
            this.baseIndex = 0L;
            writeIndex = 0L;
        }

        public void SetExpectedLength(long length)
        {
            writeLimit = writeIndex + length;
        }

        public int Available()
        {
            return (int)(writeIndex - readIndex);
        }

        public int Read(byte[] b, int off, int len)
        {
            // The end is clamped to writeIndex, so the result is at most the bytes available and 0
            // when readIndex has caught up.
            int end = (int)(readIndex + len);
            if (end > writeIndex)
            {
                end = (int)writeIndex;
            }
            byte[] data = buffer.Get((int)readIndex, end);
            Array.Copy(data, 0, b, off, data.Length);
            readIndex += data.Length;
            return data.Length;
        }

        public bool AppendLiteral(byte[] b, int off, int len)
        {
            int pos = (int)writeIndex;
            long space = writeLimit - pos;
            if (space < len)
            {
                return false;
            }
            Put(pos, b, off, len);
            writeIndex = pos + len;
            return true;
        }

        private static void CopyBytes(byte[] src, int srcOff, byte[] dst, int dstOff, int len)
        {
            for (int i = 0; i < len; i++)
            {
                dst[dstOff + i] = src[srcOff + i];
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
        /// Overwrites positions already in the buffer and appends past its current end, so
        /// over-long chunk writes can later be overwritten in place.
        /// </summary>
        private void Put(int pos, byte[] b, int off, int len)
        {
            for (int i = 0; i < len; i++)
            {
                byte value = b[off + i];
                int index = pos + i;
                if (index >= buffer.Length())
                {
                    buffer.Append(value);
                }
                else
                {
                    buffer.Buffer()[index] = value;
                }
            }
        }

        public bool AppendCopy(int offset, int length)
        {
            int pos = (int)writeIndex;
            long space = writeLimit - pos;
            Assert(pos >= this.baseIndex);
            long written = pos - this.baseIndex;
            // A back-reference may reach no further back than the bytes written since baseIndex;
            // for example, offset 5 with only 4 bytes written returns false.
            if (written <= offset - 1)
            {
                return false;
            }

            // Fast path copying 16 bytes in two 8-byte chunks but advancing only by length. The
            // second chunk is read after the first is stored, so with offset 10 and length 12 it
            // takes source bytes pos-2..pos+5, which include the two bytes just written.
            if (length <= 16 && offset >= 8 && space >= 16L)
            {
                byte[] chunk = new byte[8];
                byte[] data = buffer.Buffer();
                Copy8(data, pos - offset, chunk, 0);
                Put(pos, chunk, 0, chunk.Length);
                data = buffer.Buffer();
                Copy8(data, pos - offset + 8, chunk, 0);
                Put(pos + 8, chunk, 0, chunk.Length);
            }
            else
            {
                byte[] data = buffer.Buffer();
                // Zero-fills the buffer up to pos+length so the in-place byte copies below can
                // index the destination directly.
                int missing = pos + length - buffer.Length();
                if (missing > 0)
                {
                    buffer.Append(new byte[missing]);
                    data = buffer.Buffer();
                }
                if (space >= length + MaxIncrementCopyOverflow)
                {
                    // A forward byte-by-byte copy, so with offset smaller than length it repeats
                    // the pattern, e.g. offset 1 copies one byte length times.
                    CopyBytes(data, pos - offset, data, pos, length);
                }
                else
                {
                    if (space < length)
                    {
                        return false;
                    }
                    IncrementalCopy(data, pos - offset, data, pos, length);
                }
            }
            writeIndex = pos + length;
            return true;
        }

        internal static void IncrementalCopy(byte[] src, int srcOff, byte[] dst, int dstOff, int len)
        {
            Assert(len > 0);
            do
            {
                dst[dstOff++] = src[srcOff++];
            } while (--len > 0);
        }

        /// <summary>
        /// Copies 16 literal bytes when at least 16+MaximumTagLength input bytes remain and 16
        /// bytes of space are left, then keeps only length of them. Otherwise it returns false and
        /// writes nothing.
        /// </summary>
        public bool TryFastAppend(byte[] input, int inputOff, int available, int length)
        {
            int pos = (int)writeIndex;
            long space = writeLimit - pos;
            if (length <= 16 && available >= 16 + MaximumTagLength && space >= 16L)
            {
                byte[] chunk = new byte[8];
                Copy8(input, inputOff, chunk, 0);
                Put(pos, chunk, 0, chunk.Length);
                Copy8(input, inputOff + 8, chunk, 0);
                Put(pos + 8, chunk, 0, chunk.Length);
                writeIndex = pos + length;
                return true;
            }
            return false;
        }

        private static void Copy8(byte[] src, int srcOff, byte[] dst, int dstOff)
        {
            Array.Copy(src, srcOff, dst, dstOff, 8);
        }

        internal static int MaximumTagLength = 5;
        internal static int MaxIncrementCopyOverflow = 10;
    }
}
