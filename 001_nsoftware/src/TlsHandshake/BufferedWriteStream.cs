/*
 * Gathers written bytes in a 64 KiB buffer and passes the filled part to a CompressionSession
 * whenever the buffer is full or a flush is asked for. The sync and async write paths copy data
 * into the buffer in chunks and flush first when no room is left. A sync flush hands the used
 * bytes to the session via SetInput and then Decompress; the async flush uses CloseCodecAsync
 * instead. Either flush resets the count before Flush, FlushAsyncCore or Close goes on to the
 * inner adapter.
 */
using System;
using System.Runtime.InteropServices.ComTypes;

namespace TlsHandshake {
    internal class BufferedWriteStream : Common.StreamAdapter, IFlushableStream {
        private Common.StreamAdapter _inner;
        private CompressionSession _session;

        //buffering
        private int _count = 0;
        private byte[] _buffer;


        public BufferedWriteStream(Common.StreamAdapter stream, int mode) {
            _buffer = new byte[65536]; 
            _inner = stream;
            // The session is given this stream and a new Object, and its mode is set here, before
            // any write can reach FlushBuffer.
            _session = new CompressionSession(this, new Object());
            _session.SetMode(mode);

        }

        /// <summary>
        /// A full buffer is flushed only when the next byte arrives, so it may stay full until then
        /// or until Flush.
        /// </summary>
        public override void WriteByte(int i) {
            if (_count >= _buffer.Length)
                FlushBuffer();
            _buffer[_count++] = (byte)i;
        }
        public  override void WriteBuffer(byte[] data) {
            WriteBytes(data, 0, data.Length);
        }
        public  override void WriteBytes(byte[] data, int start, int size) {
            int copy = 0;
            while (copy < size) {
                //flush previous
                if (_count >= _buffer.Length) 
                    FlushBuffer();

                // Takes whichever is smaller, free space or remaining input; for example, with
                // _count 65000 and size 2000, the first pass copies 536, and the next pass flushes
                // and then copies 1464.
                int buffnew = Math.Min(_buffer.Length - _count, size - copy);

                Array.Copy(data, start, _buffer, _count, buffnew);
                _count += buffnew;
                start += buffnew;

                copy += buffnew;
            }
        }

        public override async System.Threading.Tasks.Task WriteAsyncCore(byte[] data, int start, int size, System.Threading.CancellationToken cancellationToken) {
            int copy = 0;
            while (copy < size) {
                //flush previous
                if (_count >= _buffer.Length) 
                    await FlushBufferAsync().ConfigureAwait(false);

                int buffnew = Math.Min(_buffer.Length - _count, size - copy);

                Array.Copy(data, start, _buffer, _count, buffnew);
                _count += buffnew;
                start += buffnew;

                copy += buffnew;
            }
        }

        private void FlushBuffer() {
            // Only the first _count bytes go to the session, because the rest of the array holds
            // leftover data.
            _session.SetInput(StringUtil.SubArray(_buffer, 0, _count));
            _session.Decompress();
            _count = 0;
        }

        private async System.Threading.Tasks.Task FlushBufferAsync() {
            _session.SetInput(StringUtil.SubArray(_buffer, 0, _count));
            await _session.CloseCodecAsync().ConfigureAwait(false);

            _count = 0;
        }

        /// <summary>
        /// Runs even when _count is 0, which passes an empty range to the session.
        /// </summary>
        public override void Flush() {
            FlushBuffer();
            _inner.Flush();
            return;
        }

        public override async System.Threading.Tasks.Task FlushAsyncCore(System.Threading.CancellationToken cancellationToken) {
            await FlushBufferAsync().ConfigureAwait(false);
            await _inner.FlushAsyncCore(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Any exception from Flush is swallowed, so the inner adapter is closed in every case.
        /// </summary>
        public override void Close() {
            try {
                Flush();
            } catch (Exception) {

            }
            _inner.Close();
            return;
        }

        public async System.Threading.Tasks.Task WriteBytesAsync(byte[] data, System.Threading.CancellationToken cancellationToken) {
            
        }

        public async System.Threading.Tasks.Task WriteThroughAsync(byte[] data, System.Threading.CancellationToken cancellationToken) {
            //ignore error on send
            try {
                // Goes straight to the inner adapter without using the buffer.
                await _inner.WriteAsyncCore(data, 0, data.Length, cancellationToken).ConfigureAwait(false);
            } catch (Exception) {
                return;
            }
        }

        public async System.Threading.Tasks.Task ProcessNoOpAsync(int cmd, string data, System.Threading.CancellationToken cancellationToken) {

        }
    }
}
