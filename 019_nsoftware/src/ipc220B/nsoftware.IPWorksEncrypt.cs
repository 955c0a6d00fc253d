/*
 * Holds a variable-width LZW coder plus several small helpers: an iterated-HMAC key deriver,
 * tar-style archive entry metadata, a progress forwarder and a byte-staged header parser.
 * CompressAsync writes three header bytes and packs codes little-endian into 32-bit chunks.
 * DecompressAsync and Decompress validate that header and rebuild the dictionary as codes arrive;
 * they differ only in how input is pulled. StagedParser collects bytes until a requested count is
 * available, then hands them to OnStage. GzipHeaderParser's OnStage sets each next count, so the
 * parser walks an optional-field header one stage at a time.
 */
namespace ipc220B {
    /// <summary>
    /// Compression and decompression keep all their state in locals, so the static methods share
    /// nothing between calls.
    /// </summary>
    internal sealed class LzwCodec {
        /// <summary>
        /// Each call builds its own hash tables, so compressions running at the same time stay apart.
        /// </summary>
        public static async System.Threading.Tasks.Task CompressAsync(jUN input, jUN output, jjW progress, long total) {
            // These three bytes are what the decompressors check first: two magic bytes, then a
            // header byte where 144 & 128 turns block mode on and 144 & 31 gives a 16-bit maximum
            // width.
            output.iA(31);
            output.iA(157);
            output.iA(144);
            // Open-addressed dictionary of (prefix code, next byte) pairs; a key of -1 marks an
            // empty slot, so every slot must be cleared before use.
            int[] HashKeys = new int[69019];
            int[] HashCodes = new int[69019];
            for (int i = 0; i < 69019; i++) {
                HashKeys[i] = -1;
            }
            int bits = 9;
            int maxCode = 1 << bits;
            // Codes 0-255 are the single bytes and 256 stays reserved, so new entries start at
            // 257; no 256 code is ever written here.
            int nextCode = 257;
            // Once set, the dictionary is frozen: codes stay 16 bits wide and later strings are
            // only looked up, never added.
            bool full = false;
            long count = 0L;
            long bitBuffer = 0L;
            int bitCount = 0;
            int prefix = 0;
            int value;
            // Only the low 8 bits of each read are used; a return of -1 ends the stream.
            while ((value = input.El()) != -1) {
                short current = (short)(value & 255);
                count++;
                // The first byte just seeds the prefix, because a code can only be emitted once a
                // following byte fails to extend it.
                if (count <= 1L) {
                    prefix = current;
                    continue;
                }
                // Width grows when the next code would not fit, e.g. nextCode 513 > maxCode 512
                // moves from 9 to 10 bits; at 16 bits maxCode is capped at 65535, and the next
                // overflow sets full.
                if (!full && nextCode > maxCode) {
                    if (bits < 16) {
                        bits++;
                        if (bits < 16) {
                            maxCode = 1 << bits;
                        } else {
                            maxCode = (1 << bits) - 1;
                        }
                    } else {
                        full = true;
                    }
                }
                // With current at most 255 and prefix at most 65535, the XOR stays below 65536 and
                // so inside the table, while key keeps both parts apart so distinct pairs never
                // share a key.
                int index = current << 8 ^ prefix;
                int key = current << 16 | prefix;
                int found = HashKeys[index];
                // On a collision the probe steps backwards by a stride based on the start slot,
                // wrapping below zero, until it finds the key or an empty slot.
                if (found != -1 && found != key) {
                    int step = 69019 - index - 1;
                    do {
                        index -= step;
                        if (index < 0) {
                            index += 69019;
                        }
                        found = HashKeys[index];
                        if (found == key) {
                            break;
                        }
                    } while (found != -1);
                }
                // A hit means prefix+byte is already a known string, so the longer string's code
                // becomes the new prefix and nothing is emitted yet.
                if (found != -1) {
                    prefix = HashCodes[index];
                    continue;
                }
                // Codes are appended above the bits already pending, so the stream is
                // least-significant-bit first.
                bitBuffer |= (long)prefix << bitCount;
                bitCount += bits;
                // At most 32 + 16 bits are pending, which fits the long; the low 4 bytes are
                // written out and the rest shifted down.
                if (bitCount > 32) {
                    byte[] chunk = ToBytes(bitBuffer);
                    if (progress != null) {
                        int percent = 0;
                        if (total != 0L) {
                            // Progress is bytes read against total, e.g. 50 of 200 gives 25; a
                            // total of 0 reports 0 instead of dividing by zero.
                            percent = (int)(100L * count / total);
                        }
                        progress.Fi(chunk, "", count, percent);
                    }
                    await output.Fm(chunk, 0, chunk.Length);
                    bitBuffer >>= 32;
                    bitCount -= 32;
                }
                // A miss always lands on an empty slot, so the new string takes that slot until
                // the dictionary is full.
                if (!full) {
                    HashKeys[index] = key;
                    HashCodes[index] = nextCode++;
                }
                prefix = current;
            }
            // Empty input writes only the header; otherwise the final prefix is emitted and the
            // leftover bits are flushed.
            if (count > 0L) {
                bitBuffer |= (long)prefix << bitCount;
                bitCount += bits;
                if (bitCount > 32) {
                    byte[] chunk = ToBytes(bitBuffer);
                    if (progress != null) {
                        int percent = 0;
                        if (total != 0L) {
                            percent = (int)(100L * count / total);
                        }
                        progress.Fi(chunk, "", count, percent);
                    }
                    await output.Fm(chunk, 0, chunk.Length);
                    bitBuffer >>= 32;
                    bitCount -= 32;
                }
                // Up to four single bytes drain the rest; a partial last byte is padded with the
                // zero bits above it.
                for (int i = 0; bitCount > 0 && i < 4; i++) {
                    byte last = (byte)(bitBuffer & 255L);
                    if (progress != null) {
                        int percent = 0;
                        if (total != 0L) {
                            percent = (int)(100L * count / total);
                        }
                        progress.Fi(new byte[] { last }, "", count, percent);
                    }
                    output.iA((int)last);
                    bitBuffer >>= 8;
                    bitCount -= 8;
                }
            }
        }

        /// <summary>
        /// Reads the header, then turns codes into byte strings, writing each one to output if
        /// output is given and passing it to progress.
        /// </summary>
        public static async System.Threading.Tasks.Task DecompressAsync(jUN input, jUN output, jjW progress, long total) {
            long position = 1L;
            int value = input.El();
            if (value < 0) {
                throw new jiv(102, "Unable to read magic number");
            }
            ++position;
            // The two magic bytes are combined big-endian and must equal 8093.
            int magic = (value & 255) << 8;
            value = input.El();
            if (value < 0) {
                throw new jiv(102, "Unable to read magic number");
            }
            magic = magic + (value & 255);
            if (magic != 8093) {
                throw new jiv(102, "Invalid input magic number.");
            }
            ++position;
            int header = input.El();
            if (header < 0) {
                throw new jiv(102, "Unable to read header");
            }
            // Bit 128 turns on block mode, where code 256 clears the table; the low five bits cap
            // the width, and bits 32 and 64 must be zero.
            bool blockMode = (header & 128) > 0;
            int maxBits = header & 31;
            if (maxBits > 16) {
                throw new jiv(102, "Data compressed with " + maxBits.ToString() + " but can only handle 16.");
            }
            if ((header & 32) > 0) {
                throw new jiv(102, "Header extension bit set");
            }
            if ((header & 64) > 0) {
                throw new jiv(102, "Header bit 6 set");
            }
            int bits = 9;
            int maxCode = 511;
            bool more = true;
            byte[] previous = null;
            // One slot per possible code at the maximum width; slots 0-255 are never filled
            // because single bytes are built directly.
            byte[][] table = new byte[1 << maxBits][];
            // Without block mode there is no reserved clear code, so new entries begin at 256.
            int nextCode = blockMode ? 257 : 256;
            jjj reader = new jjj();
            // Decoding goes on while input may remain or mg() is not below the current width.
            while (more || !(reader.mg() < bits)) {
                // Width grows by one bit before a code is read, doubling the code space (511
                // becomes 1023), but never past the header's maximum.
                if (nextCode > maxCode && bits < maxBits) {
                    reader.M(bits);
                    reader.mD();
                    ++bits;
                    maxCode = (1 + maxCode) * 2 - 1;
                }
                // More input is pulled only when d(bits) asks for it; a read of 0 or less marks
                // the input as finished.
                if (more && reader.d(bits)) {
                    int read = await reader.x(input);
                    position += read > 0 ? read : 0L;
                    more = read > 0;
                }
                if (!more && reader.mg() < bits) {
                    break;
                }
                int code = reader.c(bits);
                // A clear code resets the table, width and code counter, and drops the previous
                // string so no entry links across the reset.
                if (blockMode && code == 256) {
                    reader.M(bits);
                    reader.mD();
                    table = new byte[1 << maxBits][];
                    nextCode = 257;
                    bits = 9;
                    maxCode = 511;
                    previous = null;
                } else {
                    byte[] entry = null;
                    // Codes already in the table expand to their stored string.
                    if (code > 255 && table[code] != null && table[code].Length != 0) {
                        entry = table[code];
                    } else if (previous != null && code > 255 && (table[code] == null || table[code].Length == 0)) {
                        entry = Append(previous, previous[0]);
                    } else {
                        entry = new byte[1] { (byte)code };
                    }
                    if (progress != null) {
                        int percent = 0;
                        if (total != 0L) {
                            percent = (int)(100L * position / total);
                        }
                        progress.Fi(entry, "", position, percent);
                    }
                    if (output != null) {
                        output.iA(entry);
                    }
                    // Each decoded string after the first adds previous + its first byte, until
                    // the table is full.
                    if (previous != null && nextCode < table.Length) {
                        table[nextCode++] = Append(previous, entry[0]);
                    }
                    previous = entry;
                }
            }
        }

        /// <summary>
        /// Returns the low four bytes of value, least significant first, e.g. 258 gives {2, 1, 0,
        /// 0}.
        /// </summary>
        private static byte[] ToBytes(long value) {
            byte[] result = new byte[4];
            for (int i = 0; i < 4; i++) {
                byte low = (byte)(value & 255L);
                result[i] = low;
                value >>= 8;
            }
            return result;
        }

        /// <summary>
        /// Does the same work as DecompressAsync but reads input through L without awaiting, and
        /// returns at end of data instead of breaking.
        /// </summary>
        public static void Decompress(jUN input, jUN output, jjW progress, long total) {
            long position = 1L;
            int value = input.El();
            if (value < 0) {
                throw new jiv(102, "Unable to read magic number");
            }
            ++position;
            int magic = (value & 255) << 8;
            value = input.El();
            if (value < 0) {
                throw new jiv(102, "Unable to read magic number");
            }
            magic += value & 255;
            if (magic != 8093) {
                throw new jiv(102, "Invalid input magic number.");
            }
            ++position;
            int header = input.El();
            if (header < 0) {
                throw new jiv(102, "Unable to read header");
            }
            bool blockMode = (header & 128) > 0;
            int maxBits = header & 31;
            if (maxBits > 16) {
                throw new jiv(102, "Data compressed with " + maxBits.ToString() + " but can only handle 16.");
            }
            if ((header & 32) > 0) {
                throw new jiv(102, "Header extension bit set");
            }
            if ((header & 64) > 0) {
                throw new jiv(102, "Header bit 6 set");
            }
            int bits = 9;
            int maxCode = 511;
            bool more = true;
            byte[] previous = null;
            byte[][] table = new byte[1 << maxBits][];
            int nextCode = blockMode ? 257 : 256;
            jjj reader = new jjj();
            while (more || !(reader.mg() < bits)) {
                if (nextCode > maxCode && bits < maxBits) {
                    reader.M(bits);
                    reader.mD();
                    ++bits;
                    maxCode = (1 + maxCode) * 2 - 1;
                }
                if (more && reader.d(bits)) {
                    int read = reader.L(input);
                    position += read > 0 ? read : 0L;
                    more = read > 0;
                }
                if (!more && reader.mg() < bits) {
                    return;
                }
                int code = reader.c(bits);
                if (blockMode && code == 256) {
                    reader.M(bits);
                    reader.mD();
                    table = new byte[1 << maxBits][];
                    nextCode = 257;
                    bits = 9;
                    maxCode = 511;
                    previous = null;
                } else {
                    byte[] entry = null;
                    if (code > 255 && table[code] != null && table[code].Length != 0) {
                        entry = table[code];
                    } else if (previous != null && code > 255 && (table[code] == null || table[code].Length == 0)) {
                        entry = Append(previous, previous[0]);
                    } else {
                        entry = new byte[1] { (byte)code };
                    }
                    if (progress != null) {
                        int percent = 0;
                        if (total != 0L) {
                            percent = (int)(100L * position / total);
                        }
                        progress.Fi(entry, "", position, percent);
                    }
                    if (output != null) {
                        output.iA(entry);
                    }
                    if (previous != null && nextCode < table.Length) {
                        table[nextCode++] = Append(previous, entry[0]);
                    }
                    previous = entry;
                }
            }
        }

        /// <summary>
        /// Returns a new array one longer than source with value at the end; source itself is not
        /// changed.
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
    /// <summary>
    /// Derives key bytes from password, salt and iteration count by XORing repeated HMAC outputs in
    /// 20-byte blocks.
    /// </summary>
    internal sealed class Pbkdf2 {
        internal byte[] Password = null;
        internal byte[] Salt = null;
        internal int Iterations = 0;
        public Pbkdf2() {
        }
        public Pbkdf2(byte[] password, byte[] salt, int iterations) {
            this.Password = password;
            Salt = salt;
            Iterations = iterations;
        }

        private byte[] Hmac(byte[] key, byte[] data) {
            return iR.P("hmacsha1", key, data);
        }

        /// <summary>
        /// Computes one block: the first HMAC runs over salt plus a four-byte block number, each
        /// later one over the previous output, and all outputs are XORed into result.
        /// </summary>
        private byte[] DeriveBlock(byte[] key, byte[] salt, int blockIndex) {
            byte[] input = new byte[salt.Length + 4];
            System.Array.Copy(salt, 0, input, 0, salt.Length);
            // Only the last of the four index bytes is set, so the index is written big-endian for
            // values up to 255.
            input[salt.Length + 3] = (byte)blockIndex;
            byte[] block = input;
            byte[] result = new byte[20];
            // Runs Iterations rounds, counting from 1, so an Iterations of 0 or less runs none.
            for (int round = 1; !(round > Iterations); round++) {
                block = Hmac(key, block);
                for (int i = 0; i < block.Length; i++) result[i] ^= block[i];
            }
            return result;
        }

        /// <summary>
        /// Joins as many blocks as needed and trims the last, e.g. length 32 gives 2 blocks,
        /// padding 8, so 12 bytes come from block 2.
        /// </summary>
        public byte[] GetBytes(int length) {
            int blockSize = 20;
            // Integer division rounds up here; a length of 0 still gives one block but copies 0
            // bytes from it.
            int blockCount = 1 + (length - 1) / blockSize;
            int padding = blockSize * blockCount - length;
            int lastSize = blockSize - padding;
            byte[] result = new byte[length];
            for (int i = 0; i < blockCount; i++) {
                byte[] block = DeriveBlock(this.Password, Salt, i + 1);
                int size = blockSize;
                if (i + 1 == blockCount) size = lastSize;
                System.Array.Copy(block, 0, result, 20 * i, size);
            }
            return result;
        }
    }
    /// <summary>
    /// Metadata for one archive member: name, size, data and header offsets, modification time,
    /// owner, group and type flags, with the mode kept as an 8-byte field.
    /// </summary>
    internal sealed class ArchiveEntry {
        public string Name;
        public long Size;
        public long Offset;
        public long ModifiedTime;
        public long HeaderOffset;
        public byte[] Mode;
        public string Owner = "";
        public string Group = "";
        public bool IsDirectory = false;
        public bool IsLink = false;
        /// <summary>
        /// Mode is allocated before SetMode because SetMode writes into the existing array.
        /// </summary>
        public ArchiveEntry() {
            Mode = new byte[8];
            byte[] mode = new byte[3];
            mode[0] = 54;
            mode[1] = 52;
            mode[2] = 52;
            SetMode(mode);
        }

        internal void SetMode(byte[] mode) {
            jCY.I(mode, Mode);
        }
        /// <summary>
        /// Treats Mode bytes 4-6 as digit characters and sets the low bit of each nonzero digit,
        /// e.g. the digit 6 becomes 7 and 4 becomes 5, while 0 stays 0.
        /// </summary>
        internal void AddExecutePermission() {
            if (Mode[4] - 48 > 0) Mode[4] = (byte)(48 + (Mode[4] - 48 | 1));
            if (Mode[5] - 48 > 0) Mode[5] = (byte)(48 + (Mode[5] - 48 | 1));
            if (Mode[6] - 48 > 0) Mode[6] = (byte)(48 + (Mode[6] - 48 | 1));
        }
    }
    /// <summary>
    /// Data is static, so a single array is shared by every user of the class.
    /// </summary>
    internal sealed class SharedData : jCY {
        internal static byte[] Data;
    }
    /// <summary>
    /// Adapts progress calls to a jjz listener; only position and percent are passed on.
    /// </summary>
    internal sealed class ProgressForwarder : jjY, jjW {
        internal jjz Listener;
        public ProgressForwarder(jjz listener) {
            Listener = listener;
        }

        /// <summary>
        /// The chunk bytes and name are dropped; with no listener the call does nothing.
        /// </summary>
        public void Fi(byte[] data, string name, long position, int percent) {
            if (Listener != null) Listener.tA(position, percent);
        }

        /// <summary>
        /// The remaining interface members are empty and ignore their arguments.
        /// </summary>
        public void tF(string[] a, bool[] b) {
        }
        public void h(string a, int b, int c, string d, bool[] e) {
        }
        public void tt(int a, bool[] b) {
        }
        public void mm(int a) {
        }
    }
    /// <summary>
    /// Collects input across calls and calls OnStage each time the size set by Expect is available;
    /// a subclass moves on by calling Expect inside OnStage.
    /// </summary>
    internal class StagedParser {
        private jik buffer = new jik();
        private int pending;
        /// <summary>
        /// Offset in the buffer where the next unhandled stage starts; it only grows until Reset.
        /// </summary>
        private int consumed;
        public StagedParser() {
            Reset();
        }

        public bool IsComplete() {
            return (pending == 0);
        }

        public void Reset() {
            buffer.B();
            pending = 0;
            consumed = 0;
        }

        public void Expect(int size) {
            pending = size;
        }

        /// <summary>
        /// Returns how many of this call's count bytes were consumed, so a caller can tell where
        /// the data after a finished header begins.
        /// </summary>
        public int Process(byte[] data, int offset, int count) {
            int position = offset;
            byte[] input = new byte[count];
            System.Array.Copy(data, offset, input, 0, count);
            buffer.p(input, count);
            // Stops when no stage is pending (the subclass called Expect(0)) or this call's bytes
            // are used up; if OnStage leaves pending alone, another stage of the same size is
            // read.
            while (pending > 0 && count > 0) {
                int available = buffer.L() - consumed;
                if (pending <= available) {
                    // Only the bytes of this call that finished the stage count here; bytes from
                    // earlier calls were already counted then.
                    int used = count + pending + consumed - buffer.L();
                    position += used;
                    count -= used;
                    int size = pending;
                    OnStage(buffer.N(), consumed, size);
                    consumed += size;
                } else {
                    position += count;
                    count = 0;
                    break;
                }
            }
            return (position - offset);
        }

        /// <summary>
        /// Does nothing by default, so the base parser only advances consumed in steps of the
        /// expected size.
        /// </summary>
        public virtual void OnStage(byte[] data, int offset, int length) {
        }

    }
    /// <summary>
    /// Walks a header with a fixed 10-byte start followed by optional fields chosen by bits of the
    /// fourth byte: 4, then 8, then 16, then 2.
    /// </summary>
    internal sealed class GzipHeaderParser : StagedParser {
        internal int Flags = 0;
        internal int State = 100;
        internal jik Buffer = new jik();
        /// <summary>
        /// The first stage takes three bytes, which are passed over without being checked.
        /// </summary>
        public GzipHeaderParser() {
            Expect(3);
            State = 100;
        }

        /// <summary>
        /// Each state handles one finished stage and then picks the next state and size with
        /// Expect; Expect(0) ends parsing.
        /// </summary>
        public override void OnStage(byte[] data, int offset, int length) {
            switch (State) {
            case 100:
                State = 110;
                Expect(1);
                break;
            // The fourth byte holds the flags that pick which optional fields follow the six fixed
            // bytes.
            case 110:
                Flags = data[offset];
                State = 120;
                Expect(6);
                break;
            // After the fixed bytes, goes to the first field whose flag is set, or ends.
            case 120:
                if ((Flags & 4) != 0) {
                    State = 130;
                    Expect(2);
                } else if ((Flags & 8) != 0) {
                    State = 140;
                    Expect(1);
                } else if ((Flags & 16) != 0) {
                    State = 150;
                    Expect(1);
                } else if ((Flags & 2) != 0) {
                    State = 160;
                    Expect(2);
                } else {
                    Expect(0);
                }
                break;
            case 130: {
                int low = data[offset] & 255;
                int high = data[offset + 1] & 255;
                // The extra-field length is little-endian, e.g. low 10 and high 1 give 266; a
                // length of 0 skips straight to the next flagged field.
                int extraLength = low + (high << 8);
                if (extraLength > 0) {
                    State = 131;
                    Expect(extraLength);
                } else {
                    if ((Flags & 8) != 0) {
                        State = 140;
                        Expect(1);
                    } else if ((Flags & 16) != 0) {
                        State = 150;
                        Expect(1);
                    } else if ((Flags & 2) != 0) {
                        State = 160;
                        Expect(2);
                    } else {
                        Expect(0);
                    }
                }
                break;
            }
            // The extra-field bytes are skipped; the Expect(0) is replaced by any later Expect.
            case 131:
                Expect(0);
                if ((Flags & 8) != 0) {
                    State = 140;
                    Expect(1);
                } else if ((Flags & 16) != 0) {
                    State = 150;
                    Expect(1);
                } else if ((Flags & 2) != 0) {
                    State = 160;
                    Expect(2);
                } else {
                    Expect(0);
                }
                break;
            // Zero-terminated field read one byte per stage: a nonzero byte leaves pending at 1,
            // so the next byte is read in the same state.
            case 140: {
                byte nameByte = (byte)(data[offset] & 255);
                if (nameByte == 0) {
                    if ((Flags & 16) != 0) {
                        State = 150;
                        Expect(1);
                    } else if ((Flags & 2) != 0) {
                        State = 160;
                        Expect(2);
                    } else {
                        Expect(0);
                    }
                }
                break;
            }
            case 150: {
                byte commentByte = (byte)(data[offset] & 255);
                if (commentByte == 0) {
                    if ((Flags & 2) != 0) {
                        State = 160;
                        Expect(2);
                    } else {
                        Expect(0);
                    }
                }
                break;
            }
            // The two-byte field is skipped unchecked and ends the header.
            case 160:
                Expect(0);
                break;
            }
        }
    }
}
