using System;
using System.IO;

namespace Asn1Support {
    /// <summary>
    /// Represents a stream that lets you peek at the bytes before they get consumed.
    /// </summary>
    /// <remarks>
    /// To put the stream into peek mode call StartBuffering with the number of bytes
    /// you wish to support peeking at.
    /// </remarks>
    internal class RewindableStream: Stream {

        /// <summary>
        /// Peek mode is on exactly while peekBuffer is non-null. peek_buffer_len counts the bytes
        /// filled from the inner stream so far, and peek_buffer_pos counts those already handed to
        /// readers, with 0 &lt;= pos &lt;= len &lt;= peekBuffer.Length.
        /// </summary>
        Stream inner_stream;
        byte[] peekBuffer;
        int peek_buffer_len;
        int peek_buffer_pos;


        public RewindableStream(Stream inner) {
            inner_stream = inner;
        }

        public override bool CanRead {
            get { return inner_stream.CanRead; }
        }

        public override bool CanSeek {
            get { return inner_stream.CanSeek; }
        }

        public override bool CanWrite {
            get { return inner_stream.CanWrite; }
        }

        public override void Flush() {
            inner_stream.Flush();
        }

        public override long Length {
            get { return inner_stream.Length; }
        }

        public override long Position {
            get {
                if (peekBuffer != null) {
                    // The inner stream has already advanced past every buffered byte, so the
                    // logical position is the start of the buffer plus pos. For example, inner at
                    // 110 with len 10 and pos 4 gives 104.
                    return inner_stream.Position - peek_buffer_len + peek_buffer_pos;
                }
                else {
                    return inner_stream.Position;
                }
            }
            set {
                if (peekBuffer != null) {
                    // p is the inner position where the buffer starts. A target inside the
                    // buffer's capacity is served by moving pos, but only up to the bytes the
                    // inner stream actually supplied.
                    long p = inner_stream.Position - peek_buffer_len;
                    if (value >= p && value < p + peekBuffer.Length) {
                        FillPeekBuffer();
                        if (value < p + peek_buffer_len) {
                            peek_buffer_pos = (int)(value - p);
                            return;
                        }
                        else {
                            throw new Exception("Cannot set position");
                        }
                    }
                    else {
                        // A target outside the buffer ends peek mode, and the inner stream seeks
                        // directly.
                        peekBuffer = null;
                    }
                }
                inner_stream.Position = value;
            }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            if (peekBuffer != null) {
                FillPeekBuffer();
                int plen = Math.Min(count, peek_buffer_len - peek_buffer_pos);
                Array.Copy(peekBuffer, peek_buffer_pos, buffer, offset, plen);
                peek_buffer_pos += plen;
                offset += plen;
                count -= plen;
                // While the buffer is short of full, or the request is met, only buffered bytes
                // are returned. Once a full buffer has been handed out and more is wanted, peek
                // mode ends and the rest comes from the inner stream.
                if (peek_buffer_len < peekBuffer.Length || count == 0) {
                    return plen;
                }
                else {
                    peekBuffer = null;
                    int n = inner_stream.Read(buffer, offset, count);
                    return n + plen;
                }
            }
            else {
                return inner_stream.Read(buffer, offset, count);
            }
        }

        public override long Seek(long offset, SeekOrigin origin) {
            return inner_stream.Seek(offset, origin);
        }

        public override void SetLength(long value) {
            inner_stream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count) {
            inner_stream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Put the stream into peek mode.
        /// </summary>
        /// <param name="bytes">The number of bytes you need to peek at.</param>
        /// <remarks>
        /// After calling this method calls to Read() will return
        /// only bytes in the buffer until all of them are read. At this point
        /// peeking will stop and the stream will behave normally.
        /// </remarks>
        public void StartBuffering(int bytes) {
            // Zero or a negative size leaves the current mode and buffer unchanged.
            if (bytes <= 0) {
                return;
            }
            // The buffer starts at the inner stream's current position, and any bytes held by an
            // earlier call are dropped.
            peekBuffer = new byte[bytes];
            peek_buffer_pos = peek_buffer_len = 0;
        }

        public void RewindBuffer() {
            // This makes the buffered bytes readable again from the start, but only while peek
            // mode is still on.
            peek_buffer_pos = 0;
        }

        /// <summary>
        /// Fill the buffer with the needed number of bytes in peek mode.
        /// </summary>
        void FillPeekBuffer() {
            if (peekBuffer != null && peek_buffer_len < peekBuffer.Length) {
                // This is a single Read, so it may fill only part of the buffer. Later calls top
                // it up.
                int n = inner_stream.Read(peekBuffer, peek_buffer_len, peekBuffer.Length - peek_buffer_len);
                peek_buffer_len += n;
            }
        }

        public override void Close() {
            // After Close the inner reference is null, so any further member call throws.
            base.Close();
            if (inner_stream != null) {
                inner_stream.Close();
                inner_stream = null;
            }
        }
    }
}
