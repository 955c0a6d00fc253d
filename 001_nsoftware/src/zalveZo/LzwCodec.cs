/*
 * Compresses and decompresses byte streams with LZW, using codes that start 9 bits wide and grow
 * to at most 16 bits. CompressAsync grows the current string a byte at a time through an
 * open-addressed hash table and emits a code whenever a pair is new. Decompress and
 * DecompressAsync run the same decoding loop, one blocking and one awaiting refills. They validate
 * the three-byte header, pull codes through a BitReader and rebuild strings in a table indexed by
 * code. In block mode, code 256 resets them to their starting state.
 */
using System;
using System.Threading.Tasks;

namespace zalveZo {
    internal sealed class LzwCodec {
        /// <summary>
        /// Every hash index stays below this size, because current &lt;&lt; 8 ^ prefix is at most
        /// 65535 and prefix codes never exceed 65535.
        /// </summary>
        private const int HashSize = 69019;

        /// <summary>
        /// Writes the three header bytes and then the LZW codes, and reports each chunk to progress
        /// before it is written. Each call has its own hash tables, so two compressions running at
        /// once do not corrupt each other.
        /// </summary>
        public static async Task CompressAsync(COS input, COS output, Cth progress, long total) {
            // Decompress reads this header back: 31 and 157 combine to 8093, and 144 sets bit 128
            // (block mode) with 16 in the low five bits as the maximum width.
            output.St(31);
            output.St(157);
            output.St(144);
            int[] hashKeys = new int[HashSize];
            int[] hashCodes = new int[HashSize];
            // Marks every slot empty.
            for (int i = 0; i < HashSize; i++) hashKeys[i] = -1;
            // maxCode is the nextCode value past which the width grows. nextCode starts at 257, so
            // code 256, the decoder's clear code in block mode, is never assigned.
            int bits = 9;
            int maxCode = 1 << bits;
            int nextCode = 257;
            bool tableFull = false;
            long count = 0L;
            long bitBuffer = 0L;
            int bitCount = 0;
            int prefix = 0;
            int read;
            while ((read = input.Sf()) != -1) {
                int current = read & 255;
                count++;
                // The first byte only starts the first string, and no code is written for it.
                if (count <= 1L) {
                    prefix = current;
                    continue;
                }
                // At 9 bits, nextCode 513 switches the width to 10 bits with maxCode 1024. At 16
                // bits maxCode is 65535, so no code needs 17 bits, and passing that value freezes
                // the table instead. The decoder adds each entry one code later, so its boundary
                // 511 falls on the same code.
                if (!tableFull && nextCode > maxCode) {
                    if (bits < 16) {
                        bits++;
                        if (bits >= 16) maxCode = (1 << bits) - 1;
                        else maxCode = 1 << bits;
                    }
                    else tableFull = true;
                }
                // key packs the pair (prefix, current) without loss because prefix fits in 16
                // bits. hash is only the first slot to probe.
                int hash = current << 8 ^ prefix;
                int key = current << 16 | prefix;
                int found = hashKeys[hash];
                if (found != -1 && found != key) {
                    // On a collision, probing steps backwards by a fixed amount and wraps past
                    // zero until it finds the key or an empty slot. From hash 0 the step is 69018.
                    int step = HashSize - hash - 1;
                    do {
                        hash -= step;
                        if (hash < 0) hash += HashSize;
                        found = hashKeys[hash];
                        if (found == key) {
                            break;
                        }
                    } while (found != -1);
                }
                // For a known pair, the string grows and prefix becomes that pair's code, and
                // nothing is written yet.
                if (found != -1) {
                    prefix = hashCodes[hash];
                    continue;
                }
                // For a new pair, the code of the longest known string is written at bit offset
                // bitCount. At most 32 bits stay pending and a code is at most 16 bits, so all 48
                // bits fit in the long. Once more than 32 bits are pending, the low 32 go out as
                // four bytes.
                bitBuffer |= (long)prefix << bitCount;
                bitCount += bits;
                if (bitCount > 32) {
                    byte[] chunk = ToBytes(bitBuffer);
                    if (progress != null) {
                        int percent = 0;
                        if (total != 0L) {
                            percent = (int)(100L * count / total);
                        }
                        progress.IY(chunk, "", count, percent);
                    }
                    await output.qm(chunk, 0, chunk.Length);
                    bitBuffer >>= 32;
                    bitCount -= 32;
                }
                // After the table freezes, new pairs are still coded but never stored.
                if (!tableFull) {
                    hashKeys[hash] = key;
                    hashCodes[hash] = nextCode++;
                }
                prefix = current;
            }
            // Empty input leaves only the three header bytes.
            if (count <= 0L) {
                return;
            }
            // Writes the code of the final string, which the loop never writes.
            bitBuffer |= (long)prefix << bitCount;
            bitCount += bits;
            if (bitCount > 32) {
                byte[] chunk = ToBytes(bitBuffer);
                if (progress != null) {
                    int percent = 0;
                    if (total != 0L) {
                        percent = (int)(100L * count / total);
                    }
                    progress.IY(chunk, "", count, percent);
                }
                await output.qm(chunk, 0, chunk.Length);
                bitBuffer >>= 32;
                bitCount -= 32;
            }
            // Writes the leftover bits low byte first, rounding up to whole bytes, so 13 pending
            // bits give two bytes.
            for (int i = 0; bitCount > 0 && i < 4; i++) {
                byte last = (byte)(bitBuffer & 255L);
                if (progress != null) {
                    int percent = 0;
                    if (total != 0L) {
                        percent = (int)(100L * count / total);
                    }
                    progress.IY(new byte[] { last }, "", count, percent);
                }
                output.St((int)last);
                bitBuffer >>= 8;
                bitCount -= 8;
            }
        }
        /// <summary>
        /// Returns the low 32 bits of value as four bytes, least significant first.
        /// </summary>
        private static byte[] ToBytes(long value) {
            byte[] result = new byte[4];
            for (int i = 0; i < 4; i++) {
                byte part = (byte)(value & 255L);
                result[i] = part;
                value >>= 8;
            }
            return result;
        }
        /// <summary>
        /// Decodes without awaiting. Output may be null, in which case progress is still reported.
        /// </summary>
        public static void Decompress(COS input, COS output, Cth progress, long total) {
            // position counts the header and buffered input bytes for the progress percentage. It
            // reaches 3 after the two magic bytes.
            long position = 1L;

            // check file header
            int header = input.Sf();
            if (header < 0)
                throw new CpJ(102, "Unable to read magic number");
            position++;
            // The first byte is the high half, so 31 and 157 give 31 * 256 + 157 = 8093.
            int magic = (header & 255) << 8;

            header = input.Sf();
            if (header < 0)
                throw new CpJ(102, "Unable to read magic number");
            magic += header & 255;
            if (magic != 8093) {
                throw new CpJ(102, "Invalid input magic number.");
            }
            position++;

            // check block settings
            header = input.Sf();
            if (header < 0) {
                throw new CpJ(102, "Unable to read header");
            }
            // Bit 128 selects block mode, the low five bits give the maximum code width, and bits
            // 32 and 64 must be clear.
            bool blockMode = (header & 128) > 0;
            int maxBits = header & 31;

            if (maxBits > 16) {
                throw new CpJ(102, "Data compressed with " + maxBits.ToString() + " but can only handle 16.");
            }
            if ((header & 32) > 0) {
                throw new CpJ(102, "Header extension bit set");
            }
            if ((header & 64) > 0) {
                throw new CpJ(102, "Header bit 6 set");
            }

            // read input
            int bits = 9; // initial codeword size
            int boundary = 511; // codeword boundary values are 1 off of the 2**q 

            // assume that there is more data. Need at least 1 codeword to be read for us
            // to end
            bool moreData = true;
            byte[] previous = null;
            // Holds one slot per code the maximum width allows, for example 65536 for 16 bits.
            // Slots 0 to 255 stay empty because those codes decode as literal bytes.
            byte[][] table = new byte[1 << maxBits][];
            // In block mode 256 is the clear code, so new strings start at 257 there and at 256
            // otherwise.
            int nextCode = blockMode ? 257 : 256;
            BitReader reader = new BitReader();
            byte[] entry;
            do {

                // read in block values starting with 9 bits and increment to the maximum
                if (nextCode > boundary && bits < maxBits) {
                    // Before widening, the reader skips to the end of the current group of eight
                    // codes and drops consumed bytes. The boundary then goes 511, 1023, 2047 and
                    // so on.
                    reader.AlignTo(bits);
                    reader.Compact(); // no more reading from the byte buffer. Shift it along
                    bits++;
                    boundary = (1 + boundary) * 2 - 1;
                }
                // Refills only once the whole code groups in the buffer are used up. A read of 0
                // or -1 stops all further reads.
                if (moreData && reader.NeedsData(bits)) {
                    int read = reader.Fill(input);

                    position += read > 0 ? read : 0;

                    // -1 is an error, 0 is eof
                    moreData = read > 0;
                }

                // if nothing new was added and we can't read a full codeword, we're done
                if (!moreData && reader.AvailableBits() < bits) {
                    return;
                }
                int code = reader.ReadBits(bits);

                // On a clear code, the reader skips to the group boundary and the table and width
                // return to their starting state. previous is null, so the next code defines no
                // entry.
                if (blockMode && code == 256) {
                    reader.AlignTo(bits);
                    reader.Compact();
                    // clear table
                    table = new byte[1 << maxBits][];
                    nextCode = 257;
                    bits = 9;
                    boundary = 511;
                    previous = null;
                    continue;
                }
                entry = null;
                // A stored code returns its string. A code above 255 that is not stored yet
                // decodes as previous plus previous's first byte, so previous ab gives aba. Any
                // other code is a literal byte.
                if (code > 255 && table[code] != null && table[code].Length != 0) {
                    entry = table[code];
                }
                else if (previous != null && code > 255 && (table[code] == null || table[code].Length == 0)) {
                    entry = Append(previous, previous[0]);
                }
                else {
                    entry = new byte[] { (byte)code };
                }

                // progress
                if (progress != null) {
                    int percent = 0;
                    if (total != 0) {
                        percent = (int)(100L * position / total);
                    }
                    progress.IY(entry, "", position, percent);
                }

                // write to output
                if (output != null) {
                    output.St(entry);
                }

                // construct new table entry
                if (previous != null && nextCode < table.Length) {
                    table[nextCode++] = Append(previous, entry[0]);
                }
                previous = entry;
            } while (moreData || !(reader.AvailableBits() < bits));
        }

        /// <summary>
        /// Decodes the same way as Decompress, but refills with FillAsync and handles the clear
        /// code in an else branch instead of with continue.
        /// </summary>
        public static async Task DecompressAsync(COS input, COS output, Cth progress, long total) {
            long position = 1L;

            // check file header
            int header = input.Sf();
            if (header < 0) {
                throw new CpJ(102, "Unable to read magic number");
            }
            position++;
            int magic = (header & 255) << 8;
            header = input.Sf();
            if (header < 0) {
                throw new CpJ(102, "Unable to read magic number");
            }
            magic += header & 255;
            if (magic != 8093) {
                throw new CpJ(102, "Invalid input magic number.");
            }
            position++;

            // check block settings
            int flags = input.Sf();
            if (flags < 0) {
                throw new CpJ(102, "Unable to read header");
            }
            bool blockMode = (flags & 128) > 0;
            int maxBits = flags & 31;
            if (maxBits > 16) {
                throw new CpJ(102, "Data compressed with " + maxBits.ToString() + " but can only handle 16.");
            }
            if ((flags & 32) > 0) {
                throw new CpJ(102, "Header extension bit set");
            }
            if ((flags & 64) > 0) {
                throw new CpJ(102, "Header bit 6 set");
            }

            int bits = 9;
            int boundary = 511;
            bool moreData = true;
            byte[] previous = null;
            byte[][] table = new byte[1 << maxBits][];
            int nextCode = blockMode ? 257 : 256;
            BitReader reader = new BitReader();
            // moreData starts true, so the body runs at least once.
            while (moreData || !(reader.AvailableBits() < bits)) {
                if (nextCode > boundary && bits < maxBits) {
                    reader.AlignTo(bits);
                    reader.Compact();
                    bits++;
                    boundary = (1 + boundary) * 2 - 1;
                }
                if (moreData && reader.NeedsData(bits)) {
                    int read = await reader.FillAsync(input);
                    position += read > 0 ? read : 0;
                    moreData = read > 0;
                }
                if (!moreData && reader.AvailableBits() < bits) {
                    return;
                }
                int code = reader.ReadBits(bits);
                if (blockMode && code == 256) {
                    reader.AlignTo(bits);
                    reader.Compact();
                    // clear table
                    table = new byte[1 << maxBits][];
                    nextCode = 257;
                    bits = 9;
                    boundary = 511;
                    previous = null;
                }
                else {
                    byte[] entry = null;
                    if (code > 255 && table[code] != null && table[code].Length != 0) {
                        entry = table[code];
                    }
                    else if (previous != null && code > 255 && (table[code] == null || table[code].Length == 0)) {
                        entry = Append(previous, previous[0]);
                    }
                    else {
                        entry = new byte[] { (byte)code };
                    }
                    if (progress != null) {
                        int percent = 0;
                        if (total != 0L) {
                            percent = (int)(100L * position / total);
                        }
                        progress.IY(entry, "", position, percent);
                    }
                    if (output != null) {
                        output.St(entry);
                    }
                    if (previous != null && nextCode < table.Length) {
                        table[nextCode++] = Append(previous, entry[0]);
                    }
                    previous = entry;
                }
            }
        }
        /// <summary>
        /// Returns a new array holding source followed by value. source is never changed, so table
        /// strings can be shared with previous and entry.
        /// </summary>
        private static byte[] Append(byte[] source, byte value) {
            byte[] result = new byte[source.Length + 1];
            for (int i = 0; i < source.Length; i++) {
                result[i] = source[i];
            }
            result[source.Length] = value;
            return result;
        }
    }
}
