using System;
using System.Windows.Forms;

namespace ipc200E
{
    /// <summary>
    /// Decodes a chunked byte stream read from inner. Each size line ends at a carriage return and
    /// is followed by that many data bytes and then two separator bytes. The stream ends at a size
    /// of zero or less, or when inner returns -1.
    /// </summary>
    sealed class wEp : CB
    {
        /// <summary>
        /// 0 means the next bytes form a size line; 1 means data bytes of the current chunk are
        /// being returned.
        /// </summary>
        int state = 0;
        CB inner = null;
        long chunkSize = 0;
        /// <summary>
        /// Counts the bytes of the current chunk already returned, and also serves as the index
        /// into buffer.
        /// </summary>
        long position = 0;
        bool finished = false;
        /// <summary>
        /// Holds the first bytes of the current chunk, at most ReadAheadSize of them; null when
        /// none are held.
        /// </summary>
        byte[] buffer = null;
        const int ReadAheadSize = 8192;

        public wEp(CB stream)
        {
            inner = stream;
        }

        /// <summary>
        /// Inside buffer this only peeks, because only wg advances position, so the same byte comes
        /// back until then. Once position passes the end of buffer, buffer is dropped and bytes
        /// come straight from inner.
        /// </summary>
        int ReadNext()
        {
            if (buffer == null || this.position >= buffer.Length)
            {
                buffer = null;
                return inner.wg();
            }
            int value = buffer[(int)this.position] & 0xFF;
            return value;
        }

        public override int wg()
        {
            if (finished)
                return -1;

            for (; ; )
            {
                switch (state)
                {
                    case 0:
                        {
                            String line = "";
                            // Line feeds are skipped, so a line ending in carriage return plus
                            // line feed reads the same as one ending in a carriage return alone.
                            for (; ; )
                            {
                                int ch;
                                ch = ReadNext();
                                if (ch == -1)
                                {
                                    finished = true;
                                    return -1;
                                }
                                if (ch == 13)
                                {
                                    // Discards the byte after the carriage return.
                                    ch = ReadNext();
                                    chunkSize = Ld.dg(line);
                                    // A size of zero or less ends the stream for good.
                                    if (chunkSize <= 0)
                                    {
                                        finished = true;
                                        buffer = null;
                                        return -1;
                                    }
                                    this.position = 0;
                                    // Example: a 20000-byte chunk puts 8192 bytes here, and
                                    // ReadNext takes the other 11808 from inner one at a time.
                                    buffer = new byte[(int)Math.Min(chunkSize, (long)ReadAheadSize)];
                                    int read;
                                    read = inner.ws(buffer);
                                    // If no bytes arrive, the whole chunk is then read from inner.
                                    if (read <= 0)
                                    {
                                        buffer = null;
                                    }
                                    else if (read != buffer.Length)
                                    {
                                        buffer = Ld.v(buffer, 0, read);
                                    }
                                    state = 1;
                                    // Leaves the line loop, and the outer loop then runs state 1.
                                    break;
                                }
                                else if (ch != 10)
                                    line += ((char)ch);
                            }
                        }
                        break;

                    case 1:
                        {
                            // Clearing buffer first makes ReadNext take the two separator bytes
                            // from inner instead of from leftover buffered bytes.
                            if (this.position >= chunkSize)
                            {
                                buffer = null;
                                ReadNext();
                                ReadNext();
                                state = 0;
                            }
                            else
                            {
                                int ch;
                                ch = ReadNext();
                                // Input that ends mid-chunk also ends the stream.
                                if (ch < 0)
                                {
                                    finished = true;
                                    return ch;
                                }
                                this.position++;
                                return ch;
                            }
                        }
                        break;
                    default:
                        return -1;
                }
            }
        }

        /// <summary>
        /// Drops the buffer before passing the call on to inner.
        /// </summary>
        public override void wm()
        {
            buffer = null;
            inner.wm();
        }

        /// <summary>
        /// Returns 0 once the stream has ended, without asking inner.
        /// </summary>
        public override int wB()
        {
            if (finished)
                return 0;
            return inner.wB();
        }

        /// <summary>
        /// Fills target one byte at a time through wg, so the chunk framing is removed. Returns
        /// fewer than target.Length, possibly 0, only when the stream ends.
        /// </summary>
        public override int ws(byte[] target)
        {
            int i;
            i = 0;
            while (i < target.Length)
            {
                int ch;
                ch = this.wg();
                if (ch < 0)
                    return i;
                target[i] = (byte)(0xFF & ch);
                i++;
            }
            return target.Length;
        }
    }
}
