/*
 * Read-only stream that replays one byte array over and over and ends after 1048576 bytes in
 * total. This lets a hash run over a long repeated input without building it in memory.
 */
using System;
using System.IO;

namespace nsoftware.core
{
    internal class ipn80bc : Stream
    {
        private byte[] data;

        /// <summary>
        /// Bytes left in the current pass over data; it is reset to data.Length when it reaches 0.
        /// </summary>
        private int remaining;

        /// <summary>
        /// Bytes still allowed in total; once it reaches 0, Read returns 0 and the stream ends.
        /// </summary>
        private int budget = 1048576;

        internal ipn80bc(byte[] data)
        {
            this.data = data;
            remaining = data.Length;
        }

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override void Flush()
        {
        }

        public override long Seek(long position, SeekOrigin so)
        {
            return 0;
        }

        /// <summary>
        /// Reports the fixed total rather than data.Length.
        /// </summary>
        public override long Length
        {
            get
            {
                return 1048576;
            }
        }

        public override void SetLength(long length)
        {
        }

        public override long Position
        {
            get
            {
                // Bytes delivered so far.
                return 1048576 - budget;
            }
            set
            {
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
        }

        /// <summary>
        /// Each call stops at the end of the array even if count is larger. For example, with
        /// 4096-byte data and count 10000 it returns 4096 and starts the next pass at index 0.
        /// Empty data returns 0 at once.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int length = count;
            if (length > remaining)
            {
                length = remaining;
            }

            if (length > budget)
            {
                length = budget;
            }

            Array.Copy(data, data.Length - remaining, buffer, offset, length);
            remaining -= length;
            budget -= length;
            if (remaining == 0)
            {
                remaining = data.Length;
            }

            return length;
        }

    }

}
