using System;
using System.Threading.Tasks;

namespace pellelor {
    /// <summary>
    /// Writes framed Snappy: identifier frame first, then compressed chunks of at most 65536 input
    /// bytes each.
    /// </summary>
    internal sealed class rKy {
        public static byte[] t = new byte[] {
              (byte) 0xff,
              0x06, 0x00,
              0x00,
              0x73, 0x4e, 0x61, 0x50, 0x70, 0x59
            }; // "\xff\x06\x00\x00sNaPpY";
        private rmU output = null;
        private rpp options = null;
        private rKp compressor = null;

        private rQN pending = new rQN();

        public rKy(rmU target, rpp settings) {
            output = target;
            options = settings;
        }

        /// <summary>
        /// Must be written once before any chunk so readers accept the stream.
        /// </summary>
        public void k() {
            output.S(t, 0, t.Length);
        }

        // asynchronous version of k
        public async Task R() {
            await output.yS(t, 0, t.Length);
        }

        public async Task f(byte[] data, int offset, int count) {
            pending.h(data, offset, count);
            // Data is held until 65536 bytes are pending, then chunks are flushed while that many
            // remain; smaller writes produce no output yet.
            while (pending.h() >= 65536) {
                await WriteChunkAsync();
            }
        }

        private async Task WriteChunkAsync() {
            byte[] chunk;
            // Only the first 65536 bytes go out per chunk; the rest stays pending for the next
            // flush.
            if (pending.h() > 65536) {
                chunk = pending.b(0, 65536);
            }
            else {
                chunk = pending.s();
            }

            var sink = new rmZ();
            // A compressor is built for each chunk, so it writes into this chunk's own sink.
            compressor = new rKp(sink, options, chunk.Length);
            compressor.Y();
            await compressor.J(chunk, 0, chunk.Length);
            byte[] compressed = sink.M();
            output.wN(0x00);
            // The length field counts the 4 checksum bytes plus the compressed body, written as
            // 24-bit little-endian.
            var chunkLength = 4 + compressed.Length;
            output.wN((chunkLength) & 0xff);
            output.wN((chunkLength >> 8) & 0xff);
            output.wN((chunkLength >> 16) & 0xff);
            var crc = compressor.E();
            output.wN((int) ((crc) & 0xFF));
            output.wN((int) ((crc >> 8) & 0xFF));
            output.wN((int) ((crc >> 16) & 0xFF));
            output.wN((int) ((crc >> 24) & 0xFF));
            output.wN(compressed);
            pending.k(0, chunk.Length);
        }

        /// <summary>
        /// Flushes whatever is pending in chunks of at most 65536 bytes, at least one even when
        /// empty, before closing the output.
        /// </summary>
        public async Task n() {
            do {
                await WriteChunkAsync();
            } while (pending.h() > 0);
            output.wy();
        }
    }
}
