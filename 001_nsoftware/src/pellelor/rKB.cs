/*
 * Decodes a Snappy framed stream pulled from an rmU source and hands out the decoded bytes through
 * o, or through p asynchronously. Each read pulls whole chunks via ReadChunk or ReadChunkAsync
 * into the shared rQN buffer until enough bytes are held or input.wH() is no longer positive, then
 * copies from the front of that buffer. Headers and payloads are read with ReadFully or
 * ReadFullyAsync, which fail on a short source. Each data chunk's checksum goes through M before
 * it is compared.
 */
using System.IO;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace pellelor {
    internal sealed class rKB : rmU {
        /// <summary>
        /// Expected identifier frame checked by L: a 0xff chunk type, a three-byte little-endian
        /// length of 6, then six payload bytes, ten bytes in all.
        /// </summary>
        public static byte[] lxa = new byte[] {
            (byte) 0xff,
            0x06, 0x00,
            0x00,
            0x73, 0x4e, 0x61, 0x50, 0x70, 0x59
        }; // "\xff\x06\x00\x00sNaPpY";

        /// <summary>
        /// Set only through J; while false, wy leaves the source alone.
        /// </summary>
        private bool closeInput = false;
        private rmU input = null;
        /// <summary>
        /// Decoded bytes waiting for callers: ReadChunk adds at its end, and o and p take from its
        /// front.
        /// </summary>
        private rQN buffer = new rQN();

        public rKB(rmU source) {
            input = source;
        }

        /// <summary>
        /// Always throws, so single-byte reads must go through o or p with a count of 1.
        /// </summary>
        public override int wB() {
            throw new rQX("not implemented read()");
        }

        /// <summary>
        /// The loop keeps decoding chunks until buffer.h() reaches count or input.wH() is no longer
        /// positive, so the result can fall short of count, or be 0, when the source runs out. With
        /// 10 bytes held and count 4, four are copied and buffer.k(0, 4) is called, leaving 6.
        /// </summary>
        public override int o(byte[] data, int offset, int count) {
            while (buffer.h() < count && input.wH() > 0) {
                ReadChunk();
            }

            byte[] content = buffer.C();

            // When the caller asks for as much as is held or more, all of it is copied and
            // buffer.E() is called, so the return value is buffer.h() rather than count.
            if (count >= buffer.h()) {
                int available = buffer.h();
                System.Array.Copy(content, 0, data, offset, available);
                buffer.E();
                return available;
            }

            System.Array.Copy(content, 0, data, offset, count);
            buffer.k(0, count);
            return count;
        }

        // asynchronous version of o
        public async override Task<int> p(byte[] data, int offset, int count, CancellationToken cancellationToken) {
            while (buffer.h() < count && input.wH() > 0) {
                await ReadChunkAsync();
            }

            byte[] content = buffer.C();

            if (count >= buffer.h()) {
                int available = buffer.h();
                System.Array.Copy(content, 0, data, offset, available);
                buffer.E();
                return available;
            }

            System.Array.Copy(content, 0, data, offset, count);
            buffer.k(0, count);
            return count;
        }

        /// <summary>
        /// Reads exactly lxa.Length bytes and compares them one by one with lxa; a mismatch throws,
        /// and a source that ends first fails inside ReadFullyAsync.
        /// </summary>
        public async Task L() {
            var header = new byte[lxa.Length];
            await ReadFullyAsync(header);
            for (int i = 0; i < header.Length; ++i) {
                if (header[i] != lxa[i] ) {
                    throw new rQX("Invalid Identifier frame.");
                }
            }
        }

        public void J(bool close) {
            closeInput = close;
        }

        /// <summary>
        /// Calls input.wy() only when closeInput is true; an IOException from it is rethrown
        /// wrapped in rQX.
        /// </summary>
        public override void wy() {
            if (closeInput) {
                try {
                    input.wy();
                } catch (IOException ex) {
                    throw new rQX(ex);
                }
            }
        }

        /// <summary>
        /// Decodes one chunk: a type byte from input.wB(), a 24-bit little-endian length, then a
        /// payload handled by type. Types 0xff and 0x80 to 0xfe are skipped through input.Ki, 0x00
        /// is decompressed, 0x01 is taken as is, and 0x02 to 0x7f throw.
        /// </summary>
        private void ReadChunk() {
            int chunkType = input.wB(); // read(): read the first byte
            byte[] lengthBytes = new byte[3]; // read 24bit
            ReadFully(lengthBytes);
            // Little-endian: bytes 0x10, 0x02, 0x00 give 0x10 | 0x200 = 528.
            int chunkLength = lengthBytes[0] & 0xff;
            chunkLength |= (lengthBytes[1] & 0xFF) << 8;
            chunkLength |= (lengthBytes[2] & 0xFF) << 16;

            if (chunkType == 0xff) {
                input.Ki(chunkLength);
            }
            else if (chunkType == 0x00) {
                byte[] crcBytes = new byte[4];
                ReadFully(crcBytes);
                long expectedCrc = crcBytes[0] & 0xFFL;
                expectedCrc |= (crcBytes[1] & 0xFFL) << 8;
                expectedCrc |= (crcBytes[2] & 0xFFL) << 16;
                expectedCrc |= (crcBytes[3] & 0xFFL) << 24;

                // The length counts the four checksum bytes, so anything under 4 cannot hold them
                // and would give a negative array size below.
                if (chunkLength < crcBytes.Length) {
                    throw new rQX("Snappy format error, invalid chunk length");
                }

                byte[] compressed = new byte[chunkLength - crcBytes.Length];
                ReadFully(compressed);

                rgi source = new rgi(compressed);
                rKK decompressor = new rKK(source);
                // The value from decompressor.a() sizes the output array, so it is checked against
                // 0 and 65536 before allocating.
                decompressor.Y();
                long uncompressedLength = decompressor.a();
                if (uncompressedLength < 0 || uncompressedLength > 65536) {
                    throw new rQX("Snappy format error, invalid uncompressed length");
                }
                byte[] uncompressed = new byte[(int) (uncompressedLength & 0xFFFFFFFFL)];
                int uncompressedCount = decompressor.wH(uncompressed);

                rKr checksum = new rKr();
                checksum.P(uncompressed, 0, uncompressedCount);
                long rawCrc = checksum.J();
                long actualCrc = M(rawCrc);

                if (actualCrc != expectedCrc) {
                    throw new rQX("CRC failed.");
                }

                buffer.h(uncompressed, 0, uncompressedCount);
            }
            else if (chunkType == 0x01) {
                // After the four checksum bytes, the rest of the chunk is the data itself, checked
                // with the same masked checksum before buffer.D takes it.
                byte[] crcBytes = new byte[4];
                ReadFully(crcBytes);

                long expectedCrc = crcBytes[0] & 0xFFL;
                expectedCrc |= (crcBytes[1] & 0xFFL) << 8;
                expectedCrc |= (crcBytes[2] & 0xFFL) << 16;
                expectedCrc |= (crcBytes[3] & 0xFFL) << 24;

                if (chunkLength < crcBytes.Length) {
                    throw new rQX("Snappy format error, invalid chunk length");
                }

                byte[] content = new byte[chunkLength - crcBytes.Length];
                ReadFully(content);

                rKr checksum = new rKr();
                checksum.P(content, 0, content.Length);
                long rawCrc = checksum.J();
                long actualCrc = M(rawCrc);

                if (actualCrc != expectedCrc) {
                    throw new rQX("CRC failed.");
                }

                buffer.D(content);
            }
            else if (chunkType >= 0x80 && chunkType <= 0xfe) {
                input.Ki(chunkLength);
            }
            else if (chunkType >= 0x02 && chunkType <= 0x7f) {
                throw new rQX("Snappy format error, unskippable block");
            }
        }

        // asynchronous version of ReadChunk
        private async Task ReadChunkAsync() {
            // Mirrors ReadChunk step for step, but payload reads and decompression are awaited,
            // while the type byte is still read with input.wB().
            var chunkType = input.wB(); // read(): read the first byte
            var lengthBytes = new byte[3]; // read 24bit
            await ReadFullyAsync(lengthBytes);
            var chunkLength = lengthBytes[0] & 0xff;
            chunkLength |= (lengthBytes[1] & 0xFF) << 8;
            chunkLength |= (lengthBytes[2] & 0xFF) << 16;

            if (chunkType == 0xff) {
                input.Ki(chunkLength);
            }
            else if (chunkType == 0x00) {
                var crcBytes = new byte[4];
                await ReadFullyAsync(crcBytes);
                var expectedCrc = crcBytes[0] & 0xFFL;
                expectedCrc |= (crcBytes[1] & 0xFFL) << 8;
                expectedCrc |= (crcBytes[2] & 0xFFL) << 16;
                expectedCrc |= (crcBytes[3] & 0xFFL) << 24;

                if (chunkLength < crcBytes.Length) {
                    throw new rQX("Snappy format error, invalid chunk length");
                }

                var compressed = new byte[chunkLength - crcBytes.Length];
                await ReadFullyAsync(compressed);

                var source = new rgi(compressed);
                var decompressor = new rKK(source);
                decompressor.Y();
                var uncompressedLength = decompressor.a();
                if (uncompressedLength < 0 || uncompressedLength > 65536) {
                    throw new rQX("Snappy format error, invalid uncompressed length");
                }
                var uncompressed = new byte[(int) (uncompressedLength & 0xFFFFFFFFL)];
                var uncompressedCount = await decompressor.wB(uncompressed);

                var checksum = new rKr();
                checksum.P(uncompressed, 0, uncompressedCount);
                var rawCrc = checksum.J();
                var actualCrc = M(rawCrc);

                if (actualCrc != expectedCrc) {
                    throw new rQX("CRC failed.");
                }

                buffer.h(uncompressed, 0, uncompressedCount);
            }
            else if (chunkType == 0x01) {
                var crcBytes = new byte[4];
                await ReadFullyAsync(crcBytes);

                var expectedCrc = crcBytes[0] & 0xFFL;
                expectedCrc |= (crcBytes[1] & 0xFFL) << 8;
                expectedCrc |= (crcBytes[2] & 0xFFL) << 16;
                expectedCrc |= (crcBytes[3] & 0xFFL) << 24;

                if (chunkLength < crcBytes.Length) {
                    throw new rQX("Snappy format error, invalid chunk length");
                }

                var content = new byte[chunkLength - crcBytes.Length];
                await ReadFullyAsync(content);

                var checksum = new rKr();
                checksum.P(content, 0, content.Length);
                var rawCrc = checksum.J();
                var actualCrc = M(rawCrc);

                if (actualCrc != expectedCrc) {
                    throw new rQX("CRC failed.");
                }

                buffer.D(content);
            }
            else if (chunkType >= 0x80 && chunkType <= 0xfe) {
                input.Ki(chunkLength);
            }
            else if (chunkType >= 0x02 && chunkType <= 0x7f) {
                throw new rQX("Snappy format error, unskippable block");
            }
        }

        /// <summary>
        /// Rotates the low 32 bits right by 15, adds delta and keeps the low 32 bits. For crc 0 the
        /// rotation gives 0, so the result is 0xa282ead8.
        /// </summary>
        public long M(long crc) {
            var value = crc & 0xffffffffL;
            var delta = 0xa282ead8L;
            return (((((value >> 15) | (value << 17)) & 0xffffffffL)) + delta) & 0xffffffffL;
        }
        // asynchronous version of ReadFully
        private async Task ReadFullyAsync(byte[] data) {
            // Loops because input.J may return fewer bytes than asked; a result of 0 or less
            // throws "stream end", so a truncated chunk never yields partial data.
            int offset = 0;
            int remaining = data.Length;

            while (remaining > 0) {
                int read = await input.J(data, offset, remaining);
                if (read <= 0) {
                    throw new rQX("stream end");
                }

                offset += read;
                remaining -= read;
            }
        }

        /// <summary>
        /// Synchronous twin of ReadFullyAsync, reading through input.o with the same short-read
        /// loop and end-of-stream error.
        /// </summary>
        private void ReadFully(byte[] data) {
            int offset = 0;
            int remaining = data.Length;

            while (remaining > 0) {
                int read = input.o(data, offset, remaining);
                if (read <= 0) {
                    throw new rQX("stream end");
                }

                offset += read;
                remaining -= read;
            }
        }
    }


}
