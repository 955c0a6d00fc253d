/*
 * Implements LZW compression and decompression in the Unix compress stream layout: a three-byte
 * header, then variable-width codes packed least significant bit first. CompressAsync finds each
 * longest known string through an open-addressed hash table keyed on prefix code and next byte. It
 * emits that string's code and stores the string extended by one byte under the next free code,
 * widening codes from 9 to 16 bits as the table grows. Decompress and DecompressAsync check the
 * header, pull codes through a BitReader and rebuild the same string table from the decoded
 * output, honouring the CLEAR code when the header's blocking flag is set. Both directions pass
 * output chunks to an optional progress listener, with a percentage of the caller-supplied total.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Archiving
{
    /// <summary>
    /// Introduces Lzw compression object.
    /// </summary>
    internal sealed class LzwCodec2
    {

        /* This Compression routine is loosely based on the work done by Lempel-Zev Welch.
         */
        /// <summary>
        /// The HashTable size.
        /// </summary>
        private const int TABLE_SIZE = 69019;

        /// <summary>
        /// Codes start 9 bits wide and may grow to 16 bits.
        /// </summary>
        private const int MIN_BITS = 9;
        private const int MAX_BITS = 16;
        /// <summary>
        /// Code 256 resets the table in blocking mode, so string entries begin at 257.
        /// </summary>
        private const int CLEAR = 256;
        private const int FIRST = 257;

        /// <summary>
        /// Each byte is tried as an extension of the current string held in CodeValue. If that pair
        /// is in the table, its code becomes the current string. Otherwise the current code is
        /// emitted, the pair is stored under code l, and the byte starts a new string. Example for
        /// input ABAB: 65 and 66 are emitted while AB becomes 257 and BA becomes 258, then the
        /// final AB is emitted as 257.
        /// </summary>
        public static async Task CompressAsync(StreamWrapper inputStream, StreamWrapper outputStream, IProgressListener evt, long total)
        {
            long CodeValue = 0, InChar, HashValue;
            int CodeSize, MaxCode;

            // Header: two magic bytes, then a flags byte whose 0x80 bit is the blocking flag and
            // whose low five bits give 16 as the maximum code width, which is how Decompress
            // parses it.
            outputStream.BE(0x1F);
            outputStream.BE(0x9D);
            outputStream.BE(0x90);

            // CodeTable holds the key stored in each slot and RootTable the code assigned to it.
            // -1 marks an empty slot, and keys are never negative, so it cannot match a real key.
            int[] CodeTable = new int[TABLE_SIZE];
            int[] RootTable = new int[TABLE_SIZE];
            var table_index = 0;
            for (; table_index < TABLE_SIZE; table_index++)
            {
                CodeTable[table_index] = -1;
            }

            // MaxCode is the code number past which the width grows: 512 at 9 bits, 1024 at 10,
            // and 65535 at 16.
            CodeSize = MIN_BITS;
            MaxCode = 1 << CodeSize;

            bool tableFull = false;
            byte[] hash;
            long hash_digest = 0;
            // l is the next free code and p counts input bytes consumed. hash_digest and
            // bitsWritten form a bit accumulator holding codes not yet written.
            int l = FIRST;
            long p = 0;
            int j = 0;
            int bitsWritten = 0;
            InChar = inputStream.Bg();
            while (InChar != -1)
            {
                // Only the low 8 bits are used; the loop ends when -1 is returned.
                int character = (short)(InChar & 0xFF);
                p++;

                // The first byte just becomes the current string, since there is no pair to look
                // up yet.
                if (p > 1)
                {
                    // The width grows before the next code is emitted, once l passes MaxCode.
                    // After l passes 65535 at 16 bits the table is frozen: matching continues, but
                    // no entries are added.
                    if (!tableFull && l > MaxCode)
                    {
                        if (CodeSize < MAX_BITS)
                        {
                            if (++CodeSize < MAX_BITS)
                                MaxCode = 1 << CodeSize;
                            else
                                MaxCode = (1 << CodeSize) - 1;
                        }
                        else
                        {
                            tableFull = true;
                        }

                    }
                    // Slot index and key for the pair (current code, byte). With B after code 65,
                    // the index is (66<<8)^65 = 16961 and the key is (66<<16)|65 = 4325441. The
                    // index is at most 65535, so it fits the 69019-slot table. The key, at most 24
                    // bits, identifies the pair exactly.
                    HashValue = (character << 8) ^ CodeValue;
                    long hashupper16 = (character << 16) | CodeValue;
                    int lastQuickHash = CodeTable[HashValue];
                    // On a collision, probe backwards by a step of TABLE_SIZE - index - 1,
                    // wrapping below zero, until the key or an empty slot is found.
                    if (lastQuickHash != -1 && lastQuickHash != hashupper16)
                    {
                        int increment = TABLE_SIZE - (int)HashValue - 1;
                        do
                        {
                            HashValue -= increment;
                            if (HashValue < 0)
                            {
                                HashValue += TABLE_SIZE;
                            }
                            lastQuickHash = CodeTable[HashValue];
                            if (lastQuickHash == hashupper16)
                            {
                                break;
                            }
                        } while (lastQuickHash != -1);
                    }

                    // The pair is not in the table, so emit the current code into the accumulator
                    // at bit offset bitsWritten.
                    if (lastQuickHash == -1)
                    {
                        long NewValue = CodeValue << bitsWritten;
                        hash_digest |= NewValue;
                        bitsWritten += CodeSize;
                        // Flush once more than 32 bits are pending: the low four bytes go out and
                        // at most 16 bits carry over, so the long never overflows. Example: four
                        // 9-bit codes make 36 bits; 32 are written and 4 stay.
                        if (bitsWritten > 32)
                        {
                            hash = LongToBytes(hash_digest);
                            if (evt != null)
                            {
                                var percentDone = 0;
                                // Progress is input bytes consumed against total; a zero total
                                // reports 0 percent instead of dividing by zero.
                                if (total != 0)
                                    percentDone = (int)((100 * p) / total);
                                evt.FireProgress(hash, "", p, percentDone);
                            }
                            await outputStream.k(hash, 0, hash.Length);
                            hash_digest >>= 32;
                            bitsWritten -= 32;
                            hash = null;
                        }

                        // Record the pair under the next code, then restart the string at the
                        // unmatched byte.
                        if (!tableFull)
                        {
                            CodeTable[HashValue] = (int)hashupper16;
                            RootTable[HashValue] = l++;
                        }
                        CodeValue = character;
                    }
                    else
                    {
                        // The pair is found, so its code becomes the current string and nothing is
                        // emitted yet.
                        CodeValue = RootTable[HashValue];
                    }
                }
                else
                {
                    CodeValue = character;
                }

                InChar = inputStream.Bg();
            }

            // Empty input writes only the header. Otherwise the pending string's code is emitted,
            // then at most four leftover bytes are written one at a time, the last padded with
            // zero high bits. Example: 9 pending bits give two bytes.
            if (p > 0)
            {
                long NewValue = CodeValue << bitsWritten;
                hash_digest |= NewValue;
                bitsWritten += CodeSize;
                if (bitsWritten > 32)
                {
                    hash = LongToBytes(hash_digest);
                    if (evt != null)
                    {
                        var percentDone = 0;
                        if (total != 0)
                            percentDone = (int)((100 * p) / total);
                        evt.FireProgress(hash, "", p, percentDone);
                    }
                    await outputStream.k(hash, 0, hash.Length);

                    hash_digest >>= 32;
                    bitsWritten -= 32;
                    hash = null;
                }

                j = 0;
                while (bitsWritten > 0 && j < 8 / 2)
                {

                    byte b12 = (byte)((hash_digest & 255));
                    if (evt != null)
                    {
                        var percentDone = 0;
                        if (total != 0)
                            percentDone = (int)((100 * p) / total);
                        evt.FireProgress(new byte[] { b12 }, "", p, percentDone);
                    }
                    outputStream.BE((int)b12);
                    hash_digest >>= 8;
                    bitsWritten -= 8;
                    j++;
                }
            }
        }

        /// <summary>
        /// Returns the low four bytes of value, least significant first, matching the accumulator's
        /// bit order.
        /// </summary>
        private static byte[] LongToBytes(long value)
        {
            byte[] b = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                byte digit = (byte)(value & 0XFF);
                b[i] = digit;
                value >>= 8;
            }
            return b;
        }




        /* This Decompression algorithm is loosely based on the work of LZW and the Unix compress algorithm.
         */
        /// <summary>
        /// Decompresses data an inputStream and writes the uncompressed data to &lt;outputStream&gt;.
        /// </summary>
        /// <param name="inputStream">The InputStream to read the compressed data from.</param>
        /// <param name="outputStream">The OutputStream to write the decompressed data to.</param>
        /// <param name="evt">The event to fire.</param>
        public static void Decompress(StreamWrapper inputStream, StreamWrapper outputStream, IProgressListener evt, long total)
        {
            // p counts compressed bytes for progress. It reaches 3 after the header, one per
            // header byte, then grows by each block read into the BitReader.
            long p = 1;
            int next_code_limit, next_code;

            int uic = inputStream.Bg();
            if (uic < 0)
            {
                throw new ArchiveException(102, "Unable to read magic number");
            }
            p++;
            // The two magic bytes are combined high byte first and must equal 0x1F9D, the pair
            // CompressAsync writes.
            int temp = (uic & 0xFF) << 8;

            uic = inputStream.Bg();
            if (uic < 0)
            {
                throw new ArchiveException(102, "Unable to read magic number");
            }
            temp += uic & 0xFF;

            int magic_number = (temp);
            if (magic_number != 0x1F9D)
            {
                throw new ArchiveException(102, "Invalid input magic number.");
            }


            p++;
            uic = inputStream.Bg();
            if (uic < 0)
            {
                throw new ArchiveException(102, "Unable to read header");
            }
            // In the flags byte, 0x80 enables the CLEAR code and the low five bits give the
            // maximum width, which may be at most 16. Bits 0x20 and 0x40 must be clear.
            bool blocking = ((uic & 0x80) > 0);
            int max_code_size = uic & 0x1F;
            if (max_code_size > MAX_BITS)
            {
                throw new ArchiveException(102, "Data compressed with " + (max_code_size).ToString() + " but can only handle " + (MAX_BITS).ToString() + ".");
            }
            bool extension_bit = ((uic & 0x20) > 0);
            if (extension_bit)
            {
                throw new ArchiveException(102, "Header extension bit set");
            }
            bool six_bit = ((uic & 0x40) > 0);
            if (six_bit)
            {
                throw new ArchiveException(102, "Header bit 6 set");
            }

            // Decoding starts with 9-bit codes. 511 is the highest 9-bit code, and the width grows
            // once next_code passes it.
            int initial_bits = MIN_BITS;
            next_code_limit = 511;

            bool firstCall = true;

            byte[] temporary_buffer = null;

            // There is one slot per possible code. Slots 0 to 255 stay null because literals are
            // decoded directly, and without blocking 256 is an ordinary entry.
            byte[][] code_table = new byte[1 << max_code_size][]; /* Allocate and initialize string table */

            next_code = blocking ? FIRST : 0x100;

            BitReader bits = new BitReader();
            // firstCall stays true while reads keep returning data, so the loop runs until input
            // is exhausted and fewer bits than one code remain.
            while (firstCall || !(bits.BitsAvailable() < initial_bits))
            {
                // Widening skips to the next boundary of eight codes at the old width and drops
                // consumed bytes. It then adds one bit and doubles the limit (511, 1023, 2047),
                // never going past max_code_size. Example at 9 bits: position 100 rounds up to
                // 144, the next multiple of 72.
                if (next_code > next_code_limit)
                {
                    if (initial_bits < max_code_size)
                    {
                        bits.AlignToCodeSize(initial_bits);
                        bits.Compact();
                        initial_bits++;
                        next_code_limit = (1 + next_code_limit) * 2 - 1;
                    }
                }

                // Refill only after each whole group of eight codes in the buffer has been
                // consumed; the empty buffer on the first pass qualifies. A read of zero or less
                // marks end of input.
                if (firstCall && bits.CanReadCode(initial_bits))
                {
                    int read = bits.ReadFrom(inputStream);
                    p += read > 0 ? read : 0;
                    firstCall = read > 0;
                }

                // Once input is gone, a tail shorter than one code is padding and ends decoding.
                if (!firstCall)
                {
                    if (bits.BitsAvailable() < initial_bits)
                    {
                        return;
                    }
                }


                // ReadBits combines three bytes, so a code of up to 16 bits is covered at any bit
                // offset.
                int outbytes = bits.ReadBits(initial_bits);

                // CLEAR realigns as a width change does, then resets the table, width and limit.
                // It also forgets the previous string so the next code starts fresh.
                if (blocking && outbytes == CLEAR)
                {
                    bits.AlignToCodeSize(initial_bits);
                    bits.Compact();
                    code_table = new byte[1 << max_code_size][];
                    next_code = FIRST;
                    initial_bits = MIN_BITS;
                    next_code_limit = 511;
                    temporary_buffer = null;
                    continue;
                }

                // Reject codes that would index past the table. This happens when the header's
                // maximum width is below the current width, e.g. 8 bits gives a 256-slot table but
                // 9-bit codes.
                if (outbytes > 255 && outbytes >= code_table.Length)
                {
                    throw new ArchiveException(102, "Invalid code in compressed data.");
                }

                byte[] out_buffer = null;
                // A known code reuses its stored string. A code above 255 with no entry yet is the
                // code being defined now, whose string is the previous string plus its own first
                // byte. Otherwise the code is a literal byte.
                if (outbytes > 255 && code_table[outbytes] != null && code_table[outbytes].Length > 0)
                {
                    out_buffer = code_table[outbytes];
                }
                else if (temporary_buffer != null && outbytes > 255 && (code_table[outbytes] == null || code_table[outbytes].Length == 0))
                {
                    out_buffer = code_string(temporary_buffer, temporary_buffer[0]);
                }
                else
                {
                    out_buffer = new byte[] { (byte)outbytes };
                }

                if (evt != null)
                {
                    var percentDone = 0;
                    if (total != 0)
                        percentDone = (int)((100 * p) / total);
                    evt.FireProgress(out_buffer, "", p, percentDone);
                }

                // Without an output stream, decoded bytes reach only the progress listener.
                if (outputStream != null)
                {
                    outputStream.BE(out_buffer);
                }

                // Define the next code as the previous string plus the first byte of this output;
                // once the table is full, no entries are added. Example: after A then B, code 257
                // becomes AB.
                if (temporary_buffer != null && next_code < code_table.Length)
                {
                    code_table[next_code++] = code_string(temporary_buffer, out_buffer[0]);
                }
                temporary_buffer = out_buffer;


            }
        }
        /// <summary>
        /// Decompresses data an inputStream and writes the uncompressed data to &lt;outputStream&gt;.
        /// </summary>
        /// <param name="inputStream">The InputStream to read the compressed data from.</param>
        /// <param name="outputStream">The OutputStream to write the decompressed data to.</param>
        /// <param name="evt">The event to fire.</param>
        public static async Task DecompressAsync(StreamWrapper inputStream, StreamWrapper outputStream, IProgressListener evt, long total)
        {
            // Decodes exactly as Decompress does, except that refills use ReadFromAsync and
            // running out of data breaks the loop instead of returning.
            long p = 1;
            int next_code_limit, next_code;

            int uic = inputStream.Bg();
            if (uic < 0)
            {
                throw new ArchiveException(102, "Unable to read magic number");
            }
            p++;
            int temp = (uic & 0xFF) << 8;

            uic = inputStream.Bg();
            if (uic < 0)
            {
                throw new ArchiveException(102, "Unable to read magic number");
            }
            temp += uic & 0xFF;

            int magic_number = (temp);
            if (magic_number != 0x1F9D)
            {
                throw new ArchiveException(102, "Invalid input magic number.");
            }


            p++;
            uic = inputStream.Bg();
            if (uic < 0)
            {
                throw new ArchiveException(102, "Unable to read header");
            }
            bool blocking = ((uic & 0x80) > 0);
            int max_code_size = uic & 0x1F;
            if (max_code_size > MAX_BITS)
            {
                throw new ArchiveException(102, "Data compressed with " + (max_code_size).ToString() + " but can only handle " + (MAX_BITS).ToString() + ".");
            }
            bool extension_bit = ((uic & 0x20) > 0);
            if (extension_bit)
            {
                throw new ArchiveException(102, "Header extension bit set");
            }
            bool six_bit = ((uic & 0x40) > 0);
            if (six_bit)
            {
                throw new ArchiveException(102, "Header bit 6 set");
            }

            int initial_bits = MIN_BITS;
            next_code_limit = 511;

            bool firstCall = true;

            byte[] temporary_buffer = null;

            byte[][] code_table = new byte[1 << max_code_size][]; /* Allocate and initialize string table */

            next_code = blocking ? FIRST : 0x100;

            BitReader bits = new BitReader();
            while (firstCall || !(bits.BitsAvailable() < initial_bits))
            {
                if (next_code > next_code_limit)
                {
                    if (initial_bits < max_code_size)
                    {
                        bits.AlignToCodeSize(initial_bits);
                        bits.Compact();
                        initial_bits++;
                        next_code_limit = (1 + next_code_limit) * 2 - 1;
                    }
                }

                if (firstCall && bits.CanReadCode(initial_bits))
                {
                    // The refill is the only awaited call in this loop.
                    int read = await bits.ReadFromAsync(inputStream);
                    p += read > 0 ? read : 0;
                    firstCall = read > 0;
                }

                if (!firstCall)
                {
                    if (bits.BitsAvailable() < initial_bits)
                    {
                        break;
                    }
                }


                int outbytes = bits.ReadBits(initial_bits);

                if (blocking && outbytes == CLEAR)
                {
                    bits.AlignToCodeSize(initial_bits);
                    bits.Compact();
                    code_table = new byte[1 << max_code_size][];
                    next_code = FIRST;
                    initial_bits = MIN_BITS;
                    next_code_limit = 511;
                    temporary_buffer = null;
                    continue;
                }

                if (outbytes > 255 && outbytes >= code_table.Length)
                {
                    throw new ArchiveException(102, "Invalid code in compressed data.");
                }

                byte[] out_buffer = null;
                if (outbytes > 255 && code_table[outbytes] != null && code_table[outbytes].Length > 0)
                {
                    out_buffer = code_table[outbytes];
                }
                else if (temporary_buffer != null && outbytes > 255 && (code_table[outbytes] == null || code_table[outbytes].Length == 0))
                {
                    out_buffer = code_string(temporary_buffer, temporary_buffer[0]);
                }
                else
                {
                    out_buffer = new byte[] { (byte)outbytes };
                }

                if (evt != null)
                {
                    var percentDone = 0;
                    if (total != 0)
                        percentDone = (int)((100 * p) / total);
                    evt.FireProgress(out_buffer, "", p, percentDone);
                }

                if (outputStream != null)
                {
                    outputStream.BE(out_buffer);
                }

                if (temporary_buffer != null && next_code < code_table.Length)
                {
                    code_table[next_code++] = code_string(temporary_buffer, out_buffer[0]);
                }
                temporary_buffer = out_buffer;


            }
        }
        /// <summary>
        /// Combines a given byte array with a byte.
        /// </summary>
        /// <param name="stringA">The byte[] to combine.</param>
        /// <param name="b">The byte to combine.</param>
        private static byte[] code_string(byte[] stringA, byte b)
        {
            // Builds a new array one byte longer, so neither the previous string nor a stored
            // table entry is modified.
            byte[] c = new byte[stringA.Length + 1];
            for (int i = 0; i < stringA.Length; i++)
            {
                c[i] = (stringA[i]);
            }
            c[stringA.Length] = b;
            return c;
        }

    }
}
