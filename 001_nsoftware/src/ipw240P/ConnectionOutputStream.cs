/*
 * Adapts an eax owner to a write-only, non-seekable Stream so that stream-based code can push
 * bytes into it. Write, WriteByte, Flush and Close each forward to one owner method, and every
 * read, seek or length query throws NotSupportedException.
 */
using System.IO;

namespace ipw240P {
    internal sealed class ConnectionOutputStream : Stream {
        internal eax Owner;

        internal ConnectionOutputStream(eax owner) {
            Owner = owner;
        }

        public override bool CanRead {
            get { return false; }
        }

        public override bool CanSeek {
            get { return false; }
        }

        public override bool CanWrite {
            get { return true; }
        }

        public override long Length {
            get { throw new System.NotSupportedException("Length property not supported."); }
        }

        public override long Position {
            get { throw new System.NotSupportedException("Position property not supported."); }
            set { throw new System.NotSupportedException("Length property not supported."); }
        }

        /// <summary>
        /// Stream.Dispose calls Close, so a using block around this stream also ends in Owner.WL.
        /// </summary>
        public override void Close() {
            Owner.WL();
        }

        public override void Flush() {
            Owner.SO();
        }

        public override int Read(byte[] buffer, int offset, int count) {
            throw new System.NotSupportedException("Reading not supported.");
        }

        public override int ReadByte() {
            throw new System.NotSupportedException("Reading not supported.");
        }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new System.NotSupportedException("Seeking not supported.");
        }

        public override void SetLength(long value) {
            throw new System.NotSupportedException("SetLength not supported.");
        }

        /// <summary>
        /// buffer, offset and count go to the owner untouched; this method does no range checks of
        /// its own.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count) {
            Owner.pM(buffer, offset, count);
        }

        /// <summary>
        /// Overridden so single bytes reach Owner.xj directly rather than through the base Stream
        /// path, which wraps the byte in a one-element array and calls Write.
        /// </summary>
        public override void WriteByte(byte value) {
            Owner.xj(value);
        }
    }
}
