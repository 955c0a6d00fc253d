/*
 * Wraps another stream and passes each property and call to it unchanged, so the wrapper reports
 * the same capabilities, length and position as the inner stream and reads and writes through it.
 */
using System.IO;

namespace Asn1Support {
    /// <summary>
    /// A stream that passes every operation on to an inner stream.
    /// </summary>
    internal class ForwardingStream : Stream {

        private Stream inner_stream;

        /// <summary>
        /// The inner stream is stored as given; a null inner makes every member except Close throw
        /// a NullReferenceException when used.
        /// </summary>
        public ForwardingStream(Stream inner) {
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
            get { return inner_stream.Position; }
            set { inner_stream.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            return inner_stream.Read(buffer, offset, count);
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
        /// Closes the base Stream first and then the inner one; the inner reference is kept, so a
        /// later call to Close reaches the inner stream again.
        /// </summary>
        public override void Close() {
            base.Close();
            if (inner_stream != null) {
                inner_stream.Close();
            }
        }
    }
}
