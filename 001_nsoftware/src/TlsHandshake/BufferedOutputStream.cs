/*
 * Collects everything written to it in an in-memory byte buffer instead of passing it on, and its
 * owner drains that buffer with TakeBuffer. Sync and async writes both append to the same buffer,
 * and after Close any write throws IOException.
 */
using System.IO;
using System.Threading.Tasks;

namespace TlsHandshake {
    class BufferedOutputStream : Common.StreamAdapter {
        ByteBuffer buffer = new ByteBuffer();
        private bool closed;

        public override void WriteByte(int b) {
            if (closed) { throw new IOException("Output stream was already closed."); }
            buffer.AppendByte((byte)(b & 0xFF));
        }

        public override void WriteBytes(byte[] b, int off, int len) {
            if (closed) { throw new IOException("Output stream was already closed."); }
            buffer.AppendRange(b, off, len);
        }

        public async override Task WriteAsyncCore(byte[] buf, int off, int len, System.Threading.CancellationToken cancellationToken) {
            if (closed) { throw new IOException("Output stream was already closed."); }
            buffer.AppendRange(buf, off, len);
        }

        /// <summary>
        /// Only blocks further writes; bytes already buffered can still be read through TakeBuffer.
        /// </summary>
        public override void Close() {
            closed = true;
        }

        public long BufferLength() {
            return buffer.GetLength();
        }

        /// <summary>
        /// The buffer is reset after it is read, so each call returns just the bytes written since
        /// the previous call.
        /// </summary>
        public byte[] TakeBuffer() {
            byte[] rslt = buffer.ToArray();
            buffer.ResetBuffer();
            return rslt;
        }
    }
}
