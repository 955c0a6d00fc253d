/*
 * LZW-compresses and expands streams in a format whose magic number is 0x1F9D. Compress writes a
 * three-byte header and hashes each pair of prefix code and next byte into open-addressed tables;
 * when a pair is new, it emits the prefix code, packing codes least significant bit first.
 * Decompress checks that header and reads codes through BitBuffer, widening them from 9 bits, then
 * rebuilds strings from a dictionary of byte arrays. Both pass written data to the optional
 * progress object with a percentage of total.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
    internal class UnixCompress {
        public static void Compress(nsoftware.core.j2cs.ipz82g input, nsoftware.core.j2cs.ipz82g output, ipz82a0 progress, long total) {
            // These are the magic bytes that Decompress reads back as 8093, then 144, which sets
            // block mode (128) and a 16-bit maximum (16).
            output.b0(31);
            output.b0(157);
            output.b0(144);
            
            // hashKeys holds the packed pair, with -1 meaning empty, and hashCodes holds the code
            // assigned to that slot.
            int[] hashKeys = new int[69019];
            int[] hashCodes = new int[69019];
            for (int index = 0; index < 69019; index++) hashKeys[index] = -1;

            int bitCount = 9;
            int maxCode = 1 << bitCount;
            int nextCode = 257;
            bool tableFull = false;
            long bytesRead = 0;
            long shifted = 0;
            long bitBuffer = 0;
            int bitsPending = 0;
            int prefix = 0;

            int readValue;
            while ((readValue = input.a1()) != -1) {
                short current = (short)(readValue & 255);
                bytesRead++;
                // The first byte only seeds the prefix; nothing is emitted until a second byte
                // arrives.
                if (bytesRead <= 1) {
                    prefix = current;
                }
                else {
                    // Widens codes once nextCode passes maxCode. At 16 bits maxCode becomes 65535,
                    // and the next overflow freezes the table, so later pairs are emitted but not
                    // added.
                    if (!tableFull && nextCode > maxCode) {
                        if (bitCount < 16) {
                            if (++bitCount < 16) maxCode = 1 << bitCount;
                            else maxCode = (1 << bitCount) - 1;
                        }
                        else tableFull = true;
                    }

                    // The prefix fits in 16 bits and current in 8, so the index stays below 65536
                    // and the key packs both without overlap.
                    int hashIndex = (current << 8) ^ prefix;
                    int key = (current << 16) | prefix;
                    int entry = hashKeys[hashIndex];

                    if (entry != -1 && entry != key) {
                        // Probes backwards by a fixed step, wrapping at the table size, until it
                        // finds the key or an empty slot; index 100 steps by 68918 and lands on
                        // 201.
                        int step = 69019 - hashIndex - 1;
                        do {
                            if ((hashIndex -= step) < 0) hashIndex += 69019;
                            if ((entry = hashKeys[hashIndex]) == key) {
                                break;
                            }
                        } while (entry != -1);
                    }

                    if (entry == -1) {
                        shifted = ((long)prefix) << bitsPending;
                        bitBuffer |= shifted;
                        bitsPending += bitCount;

                        // Up to 48 bits can be pending; the low 32 go out as four little-endian
                        // bytes.
                        if (bitsPending > 32) {
                            byte[] chunk = ToBytes(bitBuffer);
                            if (progress != null) {
                                progress.ar(chunk, "", bytesRead, (int)(100 * bytesRead / total));
                            }
                            output.b5(chunk, 0, chunk.Length);

                            bitBuffer >>= 32;
                            bitsPending -= 32;
                        }

                        if (!tableFull) {
                            hashKeys[hashIndex] = key;
                            hashCodes[hashIndex] = nextCode++;
                        }

                        prefix = current;
                    }
                    else {
                        // A known pair extends the current string by switching to its code,
                        // without writing anything.
                        prefix = hashCodes[hashIndex];
                    }
                }
            }

            // The last prefix is still unwritten at this point; it is packed the same way, then
            // leftover bits go out a byte at a time, with the final byte padded with zeros.
            if (bytesRead > 0) {
                shifted = ((long)prefix) << bitsPending;
                bitBuffer |= shifted;
                bitsPending += bitCount;

                if (bitsPending > 32) {
                    byte[] chunk = ToBytes(bitBuffer);
                    if (progress != null) {
                        progress.ar(chunk, "", bytesRead, (int)(100 * bytesRead / total));
                    }
                    output.b5(chunk, 0, chunk.Length);

                    bitBuffer >>= 32;
                    bitsPending -= 32;
                }

                for (int index = 0; bitsPending > 0 && index < 4; index++) {
                    byte lastByte = (byte)(bitBuffer & 255);
                    if (progress != null) {
                        progress.ar(new byte[] { lastByte }, "", bytesRead, (int)(100 * bytesRead / total));
                    }
                    output.b0(lastByte);
                    bitBuffer >>= 8;
                    bitsPending -= 8;
                }
            }
        }

        private static byte[] ToBytes(long value) {
            byte[] result = new byte[4];
            for (int index = 0; index < 4; index++) {
                byte part = (byte)(value & 255);
                result[index] = part;
                value >>= 8;
            }
            return result;
        }

        public static void Decompress(nsoftware.core.j2cs.ipz82g input, nsoftware.core.j2cs.ipz82g output, ipz82a0 progress, long total) {
            long position = 1;
            int readValue = input.a1();
            if (readValue < 0) {
                throw new ipz82b(102, "Unable to read magic number");
            }
            position++;
            int magic = (readValue & 255) << 8;
            readValue = input.a1();
            if (readValue < 0) {
                throw new ipz82b(102, "Unable to read magic number");
            }
            magic += readValue & 255;
            // 8093 is 0x1F9D, the bytes 31 and 157 that Compress writes.
            if (magic != 8093) {
                throw new ipz82b(102, "Invalid input magic number was 0x.");
            }
            position++;
            int header = input.a1();
            if (header < 0) {
                throw new ipz82b(102, "Unable to read header");
            }
            // Bit 7 selects block mode, which reserves code 256 for clearing the dictionary; the
            // low five bits give the widest code.
            bool blockMode = (header & 128) > 0;
            int maxBits = header & 31;
            if (maxBits > 16) {
                throw new ipz82b(102, "Data compressed with " + maxBits + " but can only handle 16.");
            }
            if ((header & 32) > 0) {
                throw new ipz82b(102, "Header extension bit set");
            }
            if ((header & 64) > 0) {
                throw new ipz82b(102, "Header bit 6 set");
            }
            int bitCount = 9;
            // maxCode is the largest code at the current width, so widening maps 511 to 1023, then
            // 2047, and so on.
            int maxCode = 511;
            bool moreInput = true;
            byte[] previous = null;
            // Slots 0 to 255 stay empty; those codes decode to their own byte.
            byte[][] dictionary = new byte[1 << maxBits][];
            int nextCode = blockMode ? 257 : 256;
            BitBuffer bits = new BitBuffer();

            while (moreInput || bits.Available() >= bitCount) {
                // Before widening, skips to the next boundary of eight codes at the old width and
                // discards the consumed bytes.
                if (nextCode > maxCode && bitCount < maxBits) {
                    bits.Align(bitCount);
                    bits.Compact();
                    bitCount++;
                    maxCode = (1 + maxCode) * 2 - 1;
                }

                // Refills only at such a boundary; a read of zero or less marks the input as
                // ended.
                if (moreInput && bits.NeedsInput(bitCount)) {
                    int bytesRead = bits.Fill(input);
                    position += bytesRead > 0 ? bytesRead : 0;
                    moreInput = bytesRead > 0;
                }

                // Stops when fewer bits remain than one code needs, so trailing padding is
                // ignored.
                if (!moreInput && bits.Available() < bitCount) {
                    return;
                }

                int code = bits.Read(bitCount);
                // The clear code skips to the group boundary and restarts with 9-bit codes and an
                // empty dictionary.
                if (blockMode && code == 256) {
                    bits.Align(bitCount);
                    bits.Compact();
                    dictionary = new byte[1 << maxBits][];
                    nextCode = 257;
                    bitCount = 9;
                    maxCode = 511;
                    previous = null;
                }
                else {
                    byte[] entry = null;
                    bool known = code > 255 && code < dictionary.Length && dictionary[code] != null && dictionary[code].Length > 0;
                    if (known) {
                        entry = dictionary[code];
                    }
                    else if (previous != null && code > 255) {
                        entry = Append(previous, previous[0]);
                    }
                    else {
                        entry = new byte[] { (byte)code };
                    }

                    if (progress != null) {
                        progress.ar(entry, "", position, (int)(100 * position / total));
                    }
                    if (output != null) {
                        output.o(entry);
                    }
                    // After the first string, each decoded string defines previous plus its own
                    // first byte at nextCode, until the dictionary is full.
                    if (previous != null && nextCode < dictionary.Length) {
                        dictionary[nextCode++] = Append(previous, entry[0]);
                    }

                    previous = entry;
                }
            }
        }

        private static byte[] Append(byte[] source, byte value) {
            byte[] result = new byte[source.Length + 1];
            for (int index = 0; index < source.Length; index++) {
                result[index] = source[index];
            }
            result[source.Length] = value;
            return result;
        }
    }
}
