/*
 * Buffers bytes written to it and sends them in chunks through the CryptoProvider's symmetric
 * transform, then writes the result to an inner StreamAdapter. The sync and async write paths fill
 * one shared buffer and flush it only when it is full and more data arrives. Flush and Close push
 * the rest as a final chunk. The provider is told which chunk is last, so Flush or Close must run
 * after the last write.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
    internal class EncryptingStream : Common.StreamAdapter {
        private Common.StreamAdapter innerStream;
        private CryptoProvider cryptoProvider;
        private byte[] buffer;
        /// <summary>
        /// Count of buffered bytes not yet transformed; it returns to 0 only after a flush
        /// succeeds.
        /// </summary>
        private int bufferCount;

        public EncryptingStream(Common.StreamAdapter stream, CryptoProvider provider) {
            innerStream = stream;
            cryptoProvider = provider;
            // The size is the provider's block size in bytes times 10000. For example, a 128-bit
            // block gives 16 × 10000 = 160000 bytes, so a full buffer holds whole blocks.
            buffer = new byte[CryptoProvider.GetSymmetricBlockBits(provider.GetAlgorithmId())/8*10000];
        }

        /// <summary>
        /// Sends the buffered bytes as the final chunk, even when the buffer is full, before
        /// flushing the inner stream.
        /// </summary>
        public override void Flush() {
            FlushBuffer(true);
            innerStream.Flush();
        }

        public override async Task FlushAsyncCore(CancellationToken cancellationToken) {
            await FlushBufferAsync(true).ConfigureAwait(false);
            await innerStream.FlushAsyncCore(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// A full buffer is flushed only when another byte arrives, so data that exactly fills it
        /// can still go out as the final chunk from Flush or Close.
        /// </summary>
        public override void WriteByte(int value) {
            if (bufferCount >= buffer.Length) {
                FlushBuffer(false);
            }

            buffer[bufferCount++] = (byte) value;
        }

        public override void WriteBuffer(byte[] data) => WriteBytes(data, 0, data.Length);

        /// <summary>
        /// Example with a 160000-byte buffer holding 159990 bytes and a 30-byte write: the first
        /// chunk copies 10 bytes and fills the buffer, the next pass flushes it as non-final, then
        /// the last 20 bytes are copied. A count of 0 does nothing.
        /// </summary>
        public override void WriteBytes(byte[] data, int offset, int count) {
            int remainingLen = 0;
            while (remainingLen < count) {
                if (bufferCount >= buffer.Length) {
                    FlushBuffer(false);
                }

                int chunk = System.Math.Min(count - remainingLen, buffer.Length - bufferCount);
                System.Array.Copy(data, offset + remainingLen, buffer, bufferCount, chunk);
                remainingLen += chunk;
                bufferCount += chunk;
            }
        }

        /// <summary>
        /// Same loop as WriteBytes, but it awaits FlushBufferAsync when the buffer fills.
        /// </summary>
        public override async Task WriteAsyncCore(byte[] data, int offset, int count, CancellationToken cancellationToken) {
            int remainingLen = 0;
            while (remainingLen < count) {
                if (bufferCount >= buffer.Length) {
                    await FlushBufferAsync(false).ConfigureAwait(false);
                }

                int chunk = System.Math.Min(count - remainingLen, buffer.Length - bufferCount);
                System.Array.Copy(data, offset + remainingLen, buffer, bufferCount, chunk);
                remainingLen += chunk;
                bufferCount += chunk;
            }
        }

        /// <summary>
        /// final is true unless the buffer is completely full and more data is expected. For
        /// example, a flush of 160000 bytes from a write passes false, while a flush of 500 bytes,
        /// or any flush from Flush, passes true.
        /// </summary>
        public void FlushBuffer(bool final) {
            if (bufferCount == 0) {
                return;
            }

            try {
                if (bufferCount == buffer.Length && !final) {
                    // more coming
                    innerStream.WriteBuffer(cryptoProvider.DecryptSymmetric(buffer, 0, bufferCount, false));
                }
                else {
                    // last chunk
                    innerStream.WriteBuffer(cryptoProvider.DecryptSymmetric(buffer, 0, bufferCount, true));
                }
            }
            catch (System.Exception ex) {
                // Any failure in the provider or the inner write becomes MailException 2801.
                // bufferCount is left as it was, so the bytes stay buffered.
                throw new MailException(2801, "Error Encrypting data: " + MailException.GetMessage(ex));
            }

            bufferCount = 0;
        }

        /// <summary>
        /// Mirrors FlushBuffer, with the same final-chunk rule and error wrapping, so both paths
        /// split chunks alike.
        /// </summary>
        public async Task FlushBufferAsync(bool final) {
            if (bufferCount == 0) {
                return;
            }

            try {
                if (bufferCount == buffer.Length && !final) {
                    // more coming
                    innerStream.WriteBuffer(cryptoProvider.DecryptSymmetric(buffer, 0, bufferCount, false));
                }
                else {
                    // last chunk
                    innerStream.WriteBuffer(cryptoProvider.DecryptSymmetric(buffer, 0, bufferCount, true));
                }
            }
            catch (System.Exception ex) {
                throw new MailException(2801, "Error Encrypting data: " + MailException.GetMessage(ex));
            }

            bufferCount = 0;
        }

        /// <summary>
        /// Flushing first makes the final chunk reach the inner stream before it is closed.
        /// </summary>
        public override void Close() {
            Flush();
            innerStream.Close();
        }
    }
}
