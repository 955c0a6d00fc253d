/*
 * Deflate-compresses data by having a DeflateEncoder write into a BufferedOutputStream and
 * draining that stream after each write, so every call returns only the output for its own input.
 * The static helpers add or remove the four-byte 00 00 FF FF marker at the end of a compressed
 * chunk.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
    class ByteCompressor {
        public ByteCompressor() {
            impStrm = new BufferedOutputStream();
            encoder = new DeflateEncoder(impStrm);
        }
        private BufferedOutputStream impStrm;
        private DeflateEncoder encoder;

        public async Task<byte[]> CompressAsync(byte[] input, int offset, int len, bool fin) {
            try {
                await encoder.WriteAsync(input, offset, len).ConfigureAwait(false);
                // When fin is set, the encoder is closed to end the stream. Otherwise FlushAsync
                // pushes the encoder's pending output into impStrm, so that TakeBuffer receives
                // it.
                if (fin) {
                    encoder.Close();
                } else {
                    await encoder.FlushAsync().ConfigureAwait(false);
                }
                return impStrm.TakeBuffer();
            } catch (Exception x) {
                throw new MailException(0, "Failed to compress the data: " + MailException.GetMessage(x));
            }
        }

        public static async Task<byte[]> CompressDataAsync(byte[] cmpMsg, int cmpOfs, int len) {
            ByteCompressor compressor = new ByteCompressor();
            return await compressor.CompressAsync(cmpMsg, cmpOfs, len, true).ConfigureAwait(false);  // Flag the final block.
        }

        private static byte[] syncMarker = new byte[] { 0x00, 0x00, 0xFF, 0xFF };
        /// <summary>
        /// If the input ends in the marker, those 4 bytes are cut, so 7 bytes become 3. Otherwise
        /// one 0x00 byte is added, so 5 bytes become 6. Null or empty input is returned as is.
        /// </summary>
        public static byte[] StripSyncMarker(byte[] input) {
            if (input == null || input.Length == 0) {
                return input;
            }

            byte[] output;
            if (ByteBuffer.HasSuffix(input, syncMarker)) {
                output = StringUtil.CopyRange(input, 0, input.Length - 4);
            } else {
                output = new byte[input.Length + 1];
                Array.Copy(input, 0, output, 0, input.Length);
                output[input.Length] = 0x00;
            }
            return output;
        }

        /// <summary>
        /// Adds the marker only when it is missing, so a 3-byte array becomes 7 bytes. Null is
        /// returned unchanged.
        /// </summary>
        public static byte[] AppendSyncMarker(byte[] input) {
            if (input != null && !ByteBuffer.HasSuffix(input, syncMarker)) {
                byte[] output = new byte[input.Length + 4];
                Array.Copy(input, 0, output, 0, input.Length);
                Array.Copy(syncMarker, 0, output, input.Length, 4);
                input = output;
            }
            return input;
        }
    }
}
