/*
 * Adds zlib framing around the deflate decoder and encoder: a two-byte header before the
 * compressed data and an Adler-32 checksum of the uncompressed bytes after it. On reading, the
 * header is validated once, in the constructor or on the first Read, and each returned byte feeds
 * the checksum that VerifyChecksum compares with the four trailing bytes. On writing, each byte
 * passed to Write feeds the checksum, and the WriteHeader and WriteTrailer overrides emit the
 * fixed header and the checksum through the buffered output.
 */
using Common;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
    internal class ZlibDecompressStream : InflateStreamBase {
        /// <summary>
        /// Read and ReadAsync parse the header while this is false; SetHeaderRead can mark it as
        /// already consumed.
        /// </summary>
        private bool headerRead;

        private Adler32Checksum checksum;

        public ZlibDecompressStream(StreamAdapter stream) : this(stream, true) {
        }

        public ZlibDecompressStream(StreamAdapter stream, bool readHeader) : base(stream, new InflateContext(), 4096) {
            checksum = new Adler32Checksum();
            if (readHeader)
                ReadHeader();
        }

        public void ReadHeader() {
            int CMF_ns32 = input.ReadByte();
            if (CMF_ns32 == -1)
            {
                throw new IOException("The ZLIB header is invalid.");
            }
            int Flags_ns32 = input.ReadByte();
            if (Flags_ns32 == -1)
            {
                throw new IOException("The ZLIB header is invalid.");
            }

            // The low four bits of the first byte hold the method, and only 8, deflate, is
            // accepted.
            if ((CMF_ns32 & 0xf) != 8) {
                throw new IOException(
                    "Unsupported compression algorithm, or stream is not in zlib format.");
            }
            // A value above 127 means the upper four bits, the window size field, exceed 7.
            if (CMF_ns32 > 127) {
                throw new IOException("Unsupported LZ77 window size.");
            }
            // This flag bit marks a preset dictionary, which this reader cannot supply.
            if ((Flags_ns32 & 0x20) == 0x20) {
                throw new IOException("Dictionaries are not supported.");
            }
            // The zlib standard requires the two bytes, read as a big-endian 16-bit number, to be
            // a multiple of 31.
            if ((((CMF_ns32 << 8) + Flags_ns32) % 31) != 0) {
                throw new IOException("FCHECK value is incorrect.");
            }

            // Counts the two header bytes as consumed input.
            totalIn += 2;

            headerRead = true;
        }

        public void SetHeaderRead(bool value) => headerRead = value;

        public override int Read(byte[] buffer, int offset, int count) {
            if (!headerRead)
                ReadHeader();
            int read = base.Read(buffer, offset, count);
            // Only bytes actually returned are checksummed, so a 0 result at end of data leaves
            // the checksum unchanged.
            if (read > 0)
                checksum.Write(buffer, offset, read);
            return read;
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count,
            CancellationToken token) {
            if (!headerRead)
                ReadHeader();
            int read = await base.ReadAsync(buffer, offset, count, token).ConfigureAwait(false);
            if (read > 0)
                checksum.Write(buffer, offset, read);
            return read;
        }

        protected internal override void VerifyChecksum() {
            byte[] expected = ReadBytes(ChecksumLength);
            byte[] actual = checksum.Read();
            // Compares the 4 trailer bytes one by one; the first mismatch throws.
            for (int i = 0; i < expected.Length; i++) {
                if (expected[i] != actual[i]) {
                    throw new MailException(127,
                        "The Adler-32 checksum is incorrect.");
                }
            }
        }

        private static int ChecksumLength = 4;
    }

    internal class ZlibCompressStream : DeflateEncoder {
        private Adler32Checksum checksum = new Adler32Checksum();

        public ZlibCompressStream(StreamAdapter stream) : base(stream) {
        }

        public ZlibCompressStream(StreamAdapter stream, bool writeHeader) : base(stream) {
            SetWriteHeader(writeHeader);
        }

        private static byte[] ZlibHeader = new byte[] { 0x78, 0x9c };

        public override void Write(byte[]? buffer, int offset, int count) {
            base.Write(buffer, offset, count);
            checksum.Write(buffer, offset, count);
        }

        public override async Task WriteAsync(byte[] buffer, int offset, int count,
            CancellationToken token) {
            await base.WriteAsync(buffer, offset, count, token).ConfigureAwait(false);
            checksum.Write(buffer, offset, count);
        }

        /// <summary>
        /// Sent through WriteThrough, so any bytes already buffered in the output go out first.
        /// </summary>
        protected internal override void WriteHeader() => output.WriteThrough(ZlibHeader, 0, 2);

        protected internal override void WriteTrailer() {
            byte[] trailer = checksum.Read();
            output.WriteThrough(trailer, 0, trailer.Length);
        }
    }
}
