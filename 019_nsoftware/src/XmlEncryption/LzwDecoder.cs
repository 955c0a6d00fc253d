/*
 * Converts between raw bytes and the Unix compress LZW stream: CompressAsync writes a three-byte
 * header, then packs variable-width codes for the longest known strings into a 64-bit accumulator
 * flushed four bytes at a time, while Decompress and DecompressAsync check that header, pull codes
 * through a BitBuffer and rebuild strings from a table indexed by code. Code widths start at 9
 * bits and grow as the table fills, and decoding honours the block-mode clear code 256. All three
 * optionally pass each emitted chunk, with a byte count and percentage, to an IErrorHandler.
 */
namespace XmlEncryption {
using System;
using System.Threading.Tasks;

/// <summary>
/// Encodes and decodes data in the LZW format used by the Unix compress tool.
/// </summary>
internal sealed class LzwDecoder {
    /// <summary>
    /// Size of the compressor's open-addressed string table; it exceeds 65536, so every first probe
    /// index fits.
    /// </summary>
    private const int hashsize = 69019;
    private const int initBits = 9;
    /// <summary>
    /// Codes 0 to 255 stand for single bytes and 256 is the code Decompress treats as a clear in
    /// block mode, so new strings start here.
    /// </summary>
    private const int firstcode_p1 = 257;
    private const int maxbits = 16;

    /// <summary>
    /// This method reads from the passed in stream, compresses it using LZW, then writes it to the passed in output stream and reports progress to the listener
    /// </summary>
    /// <param name="input"></param>
    /// <param name="out"></param>
    /// <param name="sl"></param>
    /// <param name="total_bytes"></param>
    public static async Task CompressAsync(ByteStream input, ByteStream @out, IErrorHandler sl, long total_bytes) {
        // Write the compressed data header
        @out.Vq(31);
        // 31 and 157 make 0x1f9d, the value Decompress requires; 144 has bit 128 set for block
        // mode and low five bits 16 for the width limit.
        @out.Vq(157);
        @out.Vq(144);
        // block mode, 16 bit codes
        int i;
        // Create code table and initialize
        int[] hashCodes = new int[hashsize];
        int[] codeValues = new int[hashsize];
        // -1 marks an empty slot, which the probe loop relies on to stop.
        for (i = 0; i < hashsize; i++) hashCodes[i] = -1;
        int bits = initBits;
        int maxcode_p1 = (1 << bits);
        int nextcode = firstcode_p1;
        bool max_alloced = false;
        long count_p1 = 0;
        long bits_p1 = 0;
        long temp = 0;
        int bits_used = 0;
        int next = 0;
        // while (not at end of file)
        short ch = 0;
        while ((i = input.Vg()) != -1) {
            ch = (short)(i & 0xFF);
            count_p1++;
            // The first byte only starts the current string; nothing can be emitted before a
            // second byte arrives.
            if (!(count_p1 > 1)) {
                next = ch;
                continue;
            }
            // Width grows once nextcode passes the limit; at 16 bits the limit becomes 65535, and
            // passing that sets max_alloced, so later strings are still emitted but never added.
            if (!max_alloced && nextcode > maxcode_p1) {
                if (bits < maxbits) {
                    bits++;
                    maxcode_p1 = (bits < maxbits) ? (1 << bits) : ((1 << bits) - 1);
                } else {
                    max_alloced = true;
                }
            }
            // Find the hash value for the string
            int index = (ch << 8) ^ next;
            // fcode packs the new character and the prefix code into one key so a slot matches
            // only that pair, and index mixes the same two values into the first probe slot, e.g.
            // ch 0x61 and next 0x62 give index 0x6162 and key 0x610062.
            int fcode = ((int)ch << 16) | next;
            int hash_entry = hashCodes[index];
            // It could be already in the table
            if (hash_entry != -1 && !(hash_entry == fcode)) {
                // If not, probe the table
                int disp = hashsize - index - 1;
                do {
                    // Wrap around the end of the table if necessary
                    index -= disp;
                    if (index < 0)
                        index += hashsize;
                    if ((hash_entry = hashCodes[index]) == fcode) {
                        break;
                    }
                } while (!(hash_entry == -1));
            }
            // If the string is not found there
            if (hash_entry == -1) {
                // Emits the prefix code above the bits_used pending bits; at most 32 pending plus
                // 16 new bits fit in the long.
                temp = (long)(next) << bits_used;
                bits_p1 |= temp;
                bits_used += bits;
                // once more than 32 bits are pending, write four bytes
                if (bits_used > 32) {
                    byte[] v = Write_bytes_from_long(bits_p1);
                    if (sl != null) {
                        int percent = 0;
                        if (total_bytes != 0) {
                            // Percent is input bytes seen over total_bytes, e.g. 50 of 200 gives
                            // 25; a zero total leaves it at 0 instead of dividing.
                            percent = (int)(100 * count_p1 / total_bytes);
                        }
                        sl.ReportProgress(v, "", count_p1, percent);
                    }
                    await @out.BR(v, 0, v.Length);
                    bits_p1 >>= 32;
                    bits_used -= 32;
                }
                // Add this sequence to the hash table
                if (!max_alloced) {
                    // indicates not full, so add to table
                    hashCodes[index] = fcode;
                    codeValues[index] = nextcode;
                    nextcode++;
                }
                // Start a new string with the last char
                next = ch;
            } else {
                // The pair is known, so the string grows and its code becomes the new prefix
                // without emitting anything.
                next = codeValues[index];
            }
        }
        // Write the final code for the last string
        if (count_p1 > 0) {
            // Push last code bits to the bits pattern
            temp = (long)(next) << bits_used;
            bits_p1 |= temp;
            bits_used += bits;
            if (bits_used > 32) {
                byte[] v = Write_bytes_from_long(bits_p1);
                if (sl != null) {
                    int percent = 0;
                    if (total_bytes != 0) {
                        percent = (int)(100 * count_p1 / total_bytes);
                    }
                    sl.ReportProgress(v, "", count_p1, percent);
                }
                await @out.BR(v, 0, v.Length);
                bits_p1 >>= 32;
                bits_used -= 32;
            }
            // Write the remaining bits one byte at a time
            int j = 0;
            // Flushes one byte per started group of eight pending bits, low byte first, at most
            // four; 20 pending bits give three bytes, the last filled with zero bits.
            while (bits_used > 0 && j < 4) {
                byte b = (byte)(bits_p1 & 0xFF);
                if (sl != null) {
                    int percent = 0;
                    if (total_bytes != 0) {
                        percent = (int)(100 * count_p1 / total_bytes);
                    }
                    sl.ReportProgress(new byte[1] { b }, "", count_p1, percent);
                }
                @out.Vq(b);
                bits_p1 >>= 8;
                bits_used -= 8;
                j++;
            }
        }
    }

    /// <summary>
    /// This method reads from the passed in stream, decompresses it using LZW, then writes it to the passed in output stream and reports progress to the listener
    /// </summary>
    /// <param name="input"></param>
    /// <param name="out"></param>
    /// <param name="sl"></param>
    /// <param name="total_bytes"></param>
    /// <exception cref="ArchiveException"></exception>
    public static void Decompress(ByteStream input, ByteStream @out, IErrorHandler sl, long total_bytes) {
        // count bytes
        long count_bytes = 1;
        // magic number check
        int i = input.Vg();
        // count_bytes, starting at 1 and bumped twice, stands at 3 once the two magic bytes and
        // the header byte are taken, then grows by each refill's size.
        if (i < 0) {
            throw new ArchiveException(102, "Unable to read magic number");
        }
        count_bytes++;
        i = (i & 255) << 8;
        int low = input.Vg();
        if (low < 0) {
            throw new ArchiveException(102, "Unable to read magic number");
        }
        i += low & 255;
        // The two bytes are joined high byte first, so only 31 followed by 157 passes, the pair
        // CompressAsync writes.
        if (i != 0x1f9d) {
            throw new ArchiveException(102, "Invalid input magic number.");
        }
        // count bytes
        count_bytes++;
        int header = input.Vg();
        if (header < 0) {
            throw new ArchiveException(102, "Unable to read header");
        }
        // Bit 128 selects block mode, the low five bits give the largest code width, and bits 32
        // and 64 must be clear; a header of 144 means block mode with 16-bit codes.
        bool block_mode = (header & 128) > 0;
        int max_bits = header & 31;
        if (max_bits > 16) {
            throw new ArchiveException(102, "Data compressed with " + max_bits + " but can only handle 16.");
        }
        if (max_bits < 9) {
            throw new ArchiveException(102, "Data compressed with " + max_bits + " but needs at least 9.");
        }
        if ((header & 32) > 0) {
            throw new ArchiveException(102, "Header extension bit set");
        }
        if ((header & 64) > 0) {
            throw new ArchiveException(102, "Header bit 6 set");
        }
        int bits = 9;
        int max_code_value = 511;
        bool first_code = true;
        byte[] prev_data = null;
        int code;
        byte[] data = null;
        // set max table size and allocate memory
        byte[][] string_table = new byte[1 << max_bits][];
        // Without block mode code 256 is an ordinary table entry, so new strings start one lower.
        int next_available = block_mode ? 257 : 256;
        BitBuffer bits_ioInputStream = new BitBuffer();
        // first_code stays true while refills still return data; once one returns nothing, the
        // loop only drains whole codes left in the buffer.
        while (first_code || !(bits_ioInputStream.AvailableBits() < bits)) {
            // should we switch to the next number of bits?
            if (next_available > max_code_value && bits < max_bits) {
                // codes are written in groups, so skip to the end of the current group
                bits_ioInputStream.AlignTo(bits);
                bits_ioInputStream.Compact();
                bits++;
                max_code_value = (1 + max_code_value) * 2 - 1;
            }
            // Refills once the read position reaches the last whole group of codes in the buffer;
            // ReadFrom compacts first, so unread bits move to the front.
            if (first_code && bits_ioInputStream.CanReadCode(bits)) {
                int read_bytes = bits_ioInputStream.ReadFrom(input);
                count_bytes += read_bytes > 0 ? read_bytes : 0;
                first_code = read_bytes > 0;
            }
            // if the input is exhausted and not enough bits are left
            if (!first_code && bits_ioInputStream.AvailableBits() < bits) {
                break;
            }
            code = bits_ioInputStream.ReadBits(bits);
            // Clear code: the rest of its group is padding, and the table, width and previous
            // string are reset so decoding restarts as at the beginning.
            if (block_mode && code == 256) {
                // table clear: skip to the end of the current group and start over
                bits_ioInputStream.AlignTo(bits);
                bits_ioInputStream.Compact();
                // reallocate
                string_table = new byte[1 << max_bits][];
                next_available = 257;
                bits = 9;
                max_code_value = 511;
                prev_data = null;
            } else {
                data = null;
                // build the data array
                if (code > 255 && string_table[code] != null && string_table[code].Length != 0) {
                    data = string_table[code];
                } else if (prev_data != null && code > 255 && (string_table[code] == null || string_table[code].Length == 0)) {
                    data = AppendByte(prev_data, prev_data[0]);
                } else // a code < 256 stands for itself
                {
                    data = new byte[1] { (byte)(code) };
                }
                if (sl != null) {
                    int percent = 0;
                    if (total_bytes != 0) {
                        percent = (int)(100 * count_bytes / total_bytes);
                    }
                    sl.ReportProgress(data, "", count_bytes, percent);
                }
                // store the data
                if (@out != null) @out.Vq(data);
                // add the previous data plus the first byte of this data to the table
                if (prev_data != null && next_available < string_table.Length) {
                    string_table[next_available++] = AppendByte(prev_data, data[0]);
                }
                // prepare for the next iteration
                prev_data = data;
            }
        }
    }

    /// <summary>
    /// This method reads from the passed in stream, decompresses it using LZW, then writes it to the passed in output stream and reports progress to the listener
    /// </summary>
    /// <param name="input"></param>
    /// <param name="out"></param>
    /// <param name="sl"></param>
    /// <param name="total_bytes"></param>
    /// <exception cref="ArchiveException"></exception>
    public static async Task DecompressAsync(ByteStream input, ByteStream @out, IErrorHandler sl, long total_bytes) {
        // count bytes
        long count_bytes = 1;
        // magic number check
        int i = input.Vg();
        // Matches Decompress step for step except that refills await FillAsync; the two decode the
        // same input identically only while their steps stay the same.
        if (i < 0) {
            throw new ArchiveException(102, "Unable to read magic number");
        }
        count_bytes++;
        i = (i & 255) << 8;
        int low = input.Vg();
        if (low < 0) {
            throw new ArchiveException(102, "Unable to read magic number");
        }
        i += low & 255;
        if (i != 0x1f9d) {
            throw new ArchiveException(102, "Invalid input magic number.");
        }
        // count bytes
        count_bytes++;
        int header = input.Vg();
        if (header < 0) {
            throw new ArchiveException(102, "Unable to read header");
        }
        bool block_mode = (header & 128) > 0;
        int max_bits = header & 31;
        if (max_bits > 16) {
            throw new ArchiveException(102, "Data compressed with " + max_bits + " but can only handle 16.");
        }
        if (max_bits < 9) {
            throw new ArchiveException(102, "Data compressed with " + max_bits + " but needs at least 9.");
        }
        if ((header & 32) > 0) {
            throw new ArchiveException(102, "Header extension bit set");
        }
        if ((header & 64) > 0) {
            throw new ArchiveException(102, "Header bit 6 set");
        }
        int bits = 9;
        int max_code_value = 511;
        bool first_code = true;
        byte[] prev_data = null;
        int code;
        byte[] data = null;
        // set max table size and allocate memory
        byte[][] string_table = new byte[1 << max_bits][];
        int next_available = block_mode ? 257 : 256;
        BitBuffer bits_ioInputStream = new BitBuffer();
        while (first_code || !(bits_ioInputStream.AvailableBits() < bits)) {
            // should we switch to the next number of bits?
            if (next_available > max_code_value && bits < max_bits) {
                // codes are written in groups, so skip to the end of the current group
                bits_ioInputStream.AlignTo(bits);
                bits_ioInputStream.Compact();
                bits++;
                max_code_value = (1 + max_code_value) * 2 - 1;
            }
            if (first_code && bits_ioInputStream.CanReadCode(bits)) {
                int read_bytes = await bits_ioInputStream.FillAsync(input);
                count_bytes += read_bytes > 0 ? read_bytes : 0;
                first_code = read_bytes > 0;
            }
            // if the input is exhausted and not enough bits are left
            if (!first_code && bits_ioInputStream.AvailableBits() < bits) {
                break;
            }
            code = bits_ioInputStream.ReadBits(bits);
            if (block_mode && code == 256) {
                // table clear: skip to the end of the current group and start over
                bits_ioInputStream.AlignTo(bits);
                bits_ioInputStream.Compact();
                // reallocate
                string_table = new byte[1 << max_bits][];
                next_available = 257;
                bits = 9;
                max_code_value = 511;
                prev_data = null;
            } else {
                data = null;
                // build the data array
                if (code > 255 && string_table[code] != null && string_table[code].Length != 0) {
                    data = string_table[code];
                } else if (prev_data != null && code > 255 && (string_table[code] == null || string_table[code].Length == 0)) {
                    data = AppendByte(prev_data, prev_data[0]);
                } else // a code < 256 stands for itself
                {
                    data = new byte[1] { (byte)(code) };
                }
                if (sl != null) {
                    int percent = 0;
                    if (total_bytes != 0) {
                        percent = (int)(100 * count_bytes / total_bytes);
                    }
                    sl.ReportProgress(data, "", count_bytes, percent);
                }
                // store the data
                if (@out != null) @out.Vq(data);
                // add the previous data plus the first byte of this data to the table
                if (prev_data != null && next_available < string_table.Length) {
                    string_table[next_available++] = AppendByte(prev_data, data[0]);
                }
                // prepare for the next iteration
                prev_data = data;
            }
        }
    }

    /// <summary>
    /// Returns the four low bytes of x, least significant first.
    /// </summary>
    /// <param name="x"></param>
    private static byte[] Write_bytes_from_long(long x) {
        // x 0x0102030405 gives 05 04 03 02; bits above the low 32 are dropped.
        byte[] v = new byte[4];
        for (int i = 0; i < 4; i++) {
            byte b = (byte)(x & 0xff);
            v[i] = b;
            x >>= 8;
        }
        return v;
    }

    /// <summary>
    /// Returns a new byte array with the passed in byte appended at the end of the passed in array.
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    private static byte[] AppendByte(byte[] a, byte b) {
        // Builds a new array one byte longer and leaves a unchanged, so strings already stored in
        // the decoder's table keep their contents.
        byte[] retval = new byte[a.Length + 1];
        for (int i = 0; i < a.Length; i++) {
            retval[i] = a[i];
        }
        retval[a.Length] = b;
        return retval;
    }
}
}
