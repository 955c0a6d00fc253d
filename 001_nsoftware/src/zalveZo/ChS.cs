/*
 * Reads a ZIP archive from a path, a byte array or a stream, builds an array of entries from its
 * central directory, and opens decoding streams over single entries; it can also rewrite the
 * archive through a temporary file to drop or replace entries. The constructors only open the
 * archive; populateCentralDir or populateCentralDirAsync must run before H, qM, e or B, since all
 * of them use the entries array. Parsing reads the end-of-central-directory record, an optional
 * Zip64 locator and record, then each central header and its extra fields, all as little-endian
 * values through one shared archive position. The rewrite methods put the temporary file in place
 * of the original, then reopen and parse it again. St, y, p, Q, g and i close, suspend and reopen
 * the underlying file and detect whether it changed meanwhile.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace zalveZo {
    internal class ChS {
        /// <summary>
        /// Every read in this class goes through this one object, so each helper leaves the
        /// position where the next step expects it; e, B, Q and g replace it with a newly opened
        /// one.
        /// </summary>
        internal ChQ archive;
        /// <summary>
        /// Filled by populateCentralDir in central-directory order, index i holding the i-th
        /// header; St sets it to null, and so do Q and g before parsing again.
        /// </summary>
        internal ChY[] entries;
        /// <summary>
        /// Receives errors through mt in reportError.
        /// </summary>
        private Cth owner;
        /// <summary>
        /// Scratch buffer for readWriteTrans, allocated with 2000 bytes on the first copy and
        /// reused afterwards.
        /// </summary>
        private byte[] copyBuffer;
        /// <summary>
        /// Stores the password that qM requires for encrypted entries; the initial empty array
        /// counts as no password.
        /// </summary>
        public virtual void y(byte[] value) {
            password = value;
        }
        /// <summary>
        /// Set when a parsed size, offset or count holds a Zip64 marker, or when the file exceeds
        /// 4294967295 bytes; nothing here sets it back to false, so once set it affects every later
        /// entry and the trailers written by e and B.
        /// </summary>
        protected internal bool isZip64 = false;
        /// <summary>
        /// When true, findZip64Header skips the total-disk check and the version-needed limit of
        /// 45.
        /// </summary>
        private bool lenient = false;
        /// <summary>
        /// Created on the first entry whose 0x9901 field is read and then shared by every Cgh
        /// stream that qM builds.
        /// </summary>
        internal Cgt aesContext = null;
        /// <summary>
        /// Offset of the first central header; e and B also use it as the end of the last entry's
        /// data.
        /// </summary>
        internal long centralDirOffset = 0;
        /// <summary>
        /// Empty selects CpX.si and CpX.se; any other value is passed as the encoding to CpX.sW and
        /// CpX.sr.
        /// </summary>
        internal String encodingName = "";
        /// <summary>
        /// Archive comment from the end record; stays empty when the recorded length is zero.
        /// </summary>
        internal String comment = "";
        /// <summary>
        /// Empty for archives opened from bytes or a stream; e, B, y, Q, g and i open this path.
        /// </summary>
        internal String fileName = "";
        private bool inMemory = false;
        protected internal byte[] password = new byte[0];
        /// <summary>
        /// Entry count from the end record or the Zip64 record; -1 until one is parsed.
        /// </summary>
        public int x = -1;
        /// <summary>
        /// Scratch buffer shared by the Zip64 helpers: readZip64ExtraStuff with deleteIt replaces
        /// it with the bytes left after removing the found record.
        /// </summary>
        internal byte[] extraData = null;
        /// <summary>
        /// cc() value of the archive file recorded by y and compared by Q, g and i to tell whether
        /// the file changed; p resets it to 0.
        /// </summary>
        private long lastModified = 0;
        /// <summary>
        /// True from y until Q, g or p; while it is set, St does not close the archive again.
        /// </summary>
        private bool suspended = false;
        public ChS(Cth owner) {
            this.owner = owner;
        }
        /// <summary>
        /// A file longer than 4294967295 bytes, the largest 32-bit value, is marked Zip64 before
        /// any record is read.
        /// </summary>
        public ChS(String path, String encoding, Cth owner, bool lenient) : this(owner) {
            this.lenient = lenient;
            encodingName = encoding;
            fileName = path;
            Cpp file = new Cpp(path);
            if (file.ch() > 4294967295L) {
                isZip64 = true;
            }
            archive = new ChQ(file, "r");
        }
        /// <summary>
        /// Archives from memory or a stream keep an empty fileName; e and B refuse them through
        /// archive.M(), and Q, g and i return early.
        /// </summary>
        public ChS(byte[] data, String encoding, Cth owner, bool lenient) : this(owner) {
            this.lenient = lenient;
            encodingName = encoding;
            fileName = "";
            archive = new ChQ(data);
        }
        public ChS(COS stream, String encoding, Cth owner, bool lenient) : this(owner) {
            this.lenient = lenient;
            encodingName = encoding;
            fileName = "";
            archive = new ChQ(stream);
        }
        public void M(bool value) {
            inMemory = value;
        }
        /// <summary>
        /// Builds a little-endian value from 'bytes' bytes, reading from the highest byte down and
        /// shifting 8 bits each step: bytes 0x34, 0x12 at pos give 0x1234. Throws IOException when
        /// fewer than 'bytes' bytes remain after pos.
        /// </summary>
        private static long ParseLEShort(byte[] c, int pos, int bytes) {
            if (pos > c.Length - bytes) {
                throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
            }
            long rval = 0;
            for (int i = bytes - 1; i >= 0; i--) {
                rval = (rval << 8) | ((c[pos + i]) & 0xFF);
            }
            return (rval);
        }
        /// <summary>
        /// Two-byte little-endian value in the range 0 to 65535.
        /// </summary>
        public static int i(byte[] c, int pos) {
            return (int) ParseLEShort(c, pos, 2);
        }
        /// <summary>
        /// Eight-byte little-endian value; a top byte of 0x80 or more yields a negative long.
        /// </summary>
        public static long a(byte[] c, int pos) {
            return ParseLEShort(c, pos, 8);
        }
        /// <summary>
        /// Masks to 0-255 so the shifts in the wider readers never take in sign bits.
        /// </summary>
        internal int readbyte() {
            return (archive.X() & 0xFF);
        }
        internal int readint() {
            // C# evaluates operands left to right, so the first byte read becomes the low byte:
            // bytes 0x50, 0x4B give 0x4B50.
            return readbyte() | (readbyte() << 8);
        }
        /// <summary>
        /// Four bytes little-endian as an int; values of 0x80000000 and above come back negative,
        /// which is why callers mask with 0xFFFFFFFF.
        /// </summary>
        internal int readlong() {
            return readint() | (readint() << 16);
        }
        /// <summary>
        /// Low word first; both halves are masked to unsigned before combining so the low word's
        /// sign bit cannot spread into the high word.
        /// </summary>
        internal long readquad() {
            return ((readlong() & 0xFFFFFFFF) | ((long)(readlong() & 0xFFFFFFFF) << 32));
        }
        /// <summary>
        /// Reads exactly len bytes and decodes them as UTF-8 when the caller passes the entry's
        /// bit-11 flag, otherwise through encodingName.
        /// </summary>
        internal String readString(int len, bool asUTF8) {
            byte[] temp = new byte[len];
            archive.F(temp, 0, temp.Length);
            if (asUTF8) {
                return CpX.sO(temp);
            } else {
                return (encodingName.Equals("") ? CpX.si(temp) : CpX.sW(temp, encodingName));
            }
        }
        /// <summary>
        /// Same decoding as readString, with the bytes read through the awaited archive.s call.
        /// </summary>
        internal async Task<string> readStringAsync(int len, bool asUTF8) {
            byte[] temp = new byte[len];
            await archive.s(temp, 0, temp.Length);
            if (asUTF8) {
                return CpX.sO(temp);
            } else {
                return (encodingName.Equals("") ? CpX.si(temp) : CpX.sW(temp, encodingName));
            }
        }
        /// <summary>
        /// off is where the end record starts; the Zip64 locator is 20 bytes and normally ends
        /// there, so the search begins at off - 20 and steps back one byte at a time. It gives up
        /// below offset 0 or once the candidate lies more than 65557 bytes before archive.D(),
        /// which is the 22-byte end record plus the largest 65535-byte comment.
        /// </summary>
        internal void findZip64Header(long off) {
            long offm20p1 = off - 20 + 1;
            do {
                offm20p1--;
                if (offm20p1 < 0 || (archive.D() - offm20p1) > 65557) {
                    throw new CpJ(101, "The central directory was not found.");
                }
                archive.Uh(offm20p1);
            } while (readlong() != 0x07064B50);
            // Locator fields: the disk holding the Zip64 record, which must be 0, the record's
            // 8-byte absolute offset, then the total disk count, which must be 1 unless lenient.
            if (readlong() != 0) {
                throw new CpJ(101, "Archives spanning multiple disks are not supported.");
            }
            long nextSeek = readquad();
            if (!lenient && readlong() != 1) {
                throw new CpJ(101, "Archives spanning multiple disks are not supported.");
            }
            archive.Uh(nextSeek);
            int sig = readlong();
            if (sig != 0x06064b50) {
                throw new CpJ(101, "The Zip64 central directory was not found.");
            }
            // Skips the 8-byte record size and the 2-byte version made by; a version needed above
            // 45 (4.5, the ZIP version that introduced Zip64) is refused unless lenient.
            readquad();
            readint();
            int versionNeeded = readint();
            if (!lenient && versionNeeded > 45) {
                throw new CpJ(101, "The archive was created using an unsupported version of Zip.");
            }
            // The two 4-byte disk numbers are read as one 8-byte value, so both must be 0.
            long diskNumber = readquad();
            if (diskNumber != 0) {
                throw new CpJ(101, "Archives spanning multiple disks are not supported.");
            }
            // Entries on this disk are skipped; the total is bounded by archive.D() / 46 because a
            // central header is at least 46 bytes, so 4600 bytes allow at most 100 entries.
            readquad();
            long allCentralEntries = readquad();
            if (allCentralEntries < 0 || allCentralEntries > archive.D() / 46) {
                throw new CpJ(101, "Invalid number of entries in the Zip64 central directory.");
            }
            this.x = (int) allCentralEntries;
            // The central directory size is skipped; only its offset is kept.
            readquad();
            this.centralDirOffset = readquad();
        }
        /// <summary>
        /// Header ID 1 is the Zip64 extended information field; the record is cut out of extraData
        /// as a side effect.
        /// </summary>
        private byte[] findZip64ExtraField() {
            return readZip64ExtraStuff(this.extraData, 1, true);
        }
        /// <summary>
        /// Walks the extra data as records of a 2-byte ID and a 2-byte size followed by that many
        /// bytes, returning the payload of the first record whose ID is hid, or an empty array when
        /// eData is empty or nothing matches. Data shorter than a record header, or a matching
        /// record that runs past the end, raises error 101.
        /// </summary>
        private byte[] readZip64ExtraStuff(byte[] eData, int hid, bool deleteIt) {
            if (eData.Length == 0) {
                return new byte[0];
            }
            if (eData.Length < 4) {
                throw new CpJ(101, "Invalid format for extra data.");
            }
            int pos = 0;
            for (; ; ) {
                if (pos == eData.Length) {
                    return new byte[0];
                }
                // A skipped record whose size overruns the array leaves pos past the end, and this
                // check then throws.
                if (eData.Length < pos + 4) {
                    throw new CpJ(101, "Invalid format for extra data.");
                }
                int header = i(eData, pos);
                int dataSize = i(eData, pos + 2);
                if (header != hid) {
                    pos += 4 + dataSize;
                } else {
                    byte[] b = new byte[dataSize];
                    if (pos + 4 + dataSize > eData.Length) {
                        throw new CpJ(101, "Unexpected end to extra data.");
                    }
                    Array.Copy(eData, pos + 4, b, 0, b.Length);
                    if (!deleteIt) {
                        return b;
                    }
                    // Removes the 4-byte header and the payload: with 28 bytes of extra data and a
                    // 16-byte record at pos 0, extraData becomes the 8 bytes that followed it.
                    this.extraData = new byte[eData.Length - (b.Length + 4)];
                    Array.Copy(eData, 0, extraData, 0, pos);
                    Array.Copy(eData, pos + 4 + b.Length, this.extraData, pos, this.extraData.Length - pos);
                    return b;
                }
            }
        }
        /// <summary>
        /// Removes the Zip64 record from the entry's extra data and writes the trimmed bytes back
        /// through Co, then replaces 32-bit fields that hold the 0xFFFFFFFF marker with 8-byte
        /// values from that record.
        /// </summary>
        private void parseZip64ExtraData(ChY ze) {
            byte[] exted = ze.LK();
            this.extraData = exted;
            byte[] data = findZip64ExtraField();
            exted = this.extraData;
            ze.Co(exted);
            if (data.Length != 0) {
                ze.o(true);
            }
            // The record lists only the fields that overflowed, in the order the ZIP format fixes
            // (uncompressed size, compressed size, local header offset), so seeker advances 8
            // bytes only for each field actually read; a marker with no record makes a() throw
            // IOException from ParseLEShort.
            int seeker = 0;
            if (ze.o() == 0xffffffffL) {
                ze.n(a(data, seeker));
                seeker += 8;
            }
            if (ze.w() == 0xffffffffL) {
                ze.T(a(data, seeker));
                seeker += 8;
            }
            if (ze.LG() == 0xffffffffL) {
                ze.CK(a(data, seeker));
                seeker += 8;
            }
        }
        /// <summary>
        /// For a local header: its Zip64 record must hold exactly the uncompressed and then the
        /// compressed size, 16 bytes, else error 101 reports the byte count reached. The values
        /// come back on a placeholder entry named "dummy", and extraData is overwritten on the way.
        /// </summary>
        private ChY parseZip64Biggies(byte[] data) {
            ChY result = new ChY("dummy");
            this.extraData = data;
            byte[] exted = findZip64ExtraField();
            int seeker = 0;
            result.n(a(exted, seeker));
            seeker += 8;
            result.T(a(exted, seeker));
            seeker += 8;
            if (seeker != exted.Length) {
                throw new CpJ(101, "Invalid Zip64 Local Extra Data Header. [" + seeker.ToString() + "]");
            }
            return result;
        }
        /// <summary>
        /// Steps backward one byte at a time from curs and returns the first offset holding the
        /// central header signature 0x02014b50, or -1 when none exists down to offset 0.
        /// </summary>
        internal long findCentralHeader(long curs) {
            while (curs >= 0) {
                archive.Uh(curs);
                if (readlong() == 0x02014b50) {
                    return curs;
                }
                curs--;
            }
            return -1;
        }
        /// <summary>
        /// Scans forward from offset 0 and returns the offset of the ent-th local header signature,
        /// counting from 0, or -1 if there are fewer.
        /// </summary>
        internal long findLocalHeader(int ent) {
            long end = archive.e();
            int count = -1;
            for (long i = 0; i < end - 4; i++) {
                archive.Uh(i);
                if (readlong() == 0x04034b50) {
                    count++;
                    if (count == ent) {
                        return i;
                    }
                    // After a hit the index jumps ahead so the bytes of that signature are not
                    // scanned again.
                    i += 4;
                }
            }
            return -1;
        }
        /// <summary>
        /// Finds the end of central directory record by scanning back from 22 bytes before
        /// archive.D() (its size with no comment) for signature 0x06054B50, inside the same
        /// 65557-byte window as findZip64Header. It then reads the entry count, directory offset
        /// and comment, follows the Zip64 records when the 16- or 32-bit fields hold their markers,
        /// and parses each central header into a ChY.
        /// </summary>
        internal void populateCentralDir() {
            long loc = archive.D() - 22;
            do {
                if (loc < 0 || (archive.D() - loc) > 65557) {
                    throw new CpJ(101, "The central directory was not found.");
                }
                archive.Uh(loc--);
            } while (readlong() != 0x06054B50);
            // The signature has just been consumed, so subtracting 4 gives the record's start;
            // later fields are read from it: disk number at +4, total entries at +10, directory
            // offset at +16, comment length at +20.
            long endRecord = archive.e() - 4;
            if (readint() != 0) {
                throw new CpJ(101, "Archives spanning multiple disks are not supported.");
            }
            archive.Uh(endRecord + 10);
            this.x = readint();
            archive.Uh(endRecord + 16);
            this.centralDirOffset = (readlong() & 0xFFFFFFFF);
            // An offset of 0xFFFFFFFF or a count of 65535 are the Zip64 markers; findZip64Header
            // then overwrites x and centralDirOffset.
            if (centralDirOffset == 0xFFFFFFFF || x == 65535) {
                isZip64 = true;
                findZip64Header(endRecord);
            }
            archive.Uh(endRecord + 20);
            int commentlen = readint();
            if (commentlen > 0) {
                comment = readString(commentlen, false);
            }
            archive.Uh(centralDirOffset);
            entries = new ChY[x];
            // On the first bad signature, parsing restarts at the nearest central header signature
            // found scanning back from just before the end record and reads the same index again;
            // a second bad signature raises error 101.
            bool retried = false;
            for (int i = 0; i < x; i++) {
                long headerStart = archive.e();
                if (readlong() != 0x02014b50) {
                    if (!retried) {
                        retried = true;
                        long altLoc = findCentralHeader(loc);
                        if (altLoc >= 0) {
                            centralDirOffset = altLoc;
                            archive.Uh(centralDirOffset);
                            i--;
                            continue;
                        }
                    }
                    throw new CpJ(101, "Wrong central directory signature.");
                }
                // Central header layout: version needed at +6, flags at +8, then method, DOS time
                // and date, CRC-32, compressed and uncompressed sizes, name, extra and comment
                // lengths; disk start and internal attributes are skipped, external attributes sit
                // at +38 and the local header offset at +42. Flag bit 0 marks encryption and bit
                // 11 (0x0800) UTF-8 names.
                archive.Uh(headerStart + 6);
                int versionNeeded = readint();
                archive.Uh(headerStart + 8);
                int flags = readint();
                bool encryptFlag = (flags & 0x01) == 0x01;
                bool stringEncodedUTF8 = (flags & 0x0800) == 0x0800;
                int compressionMethod = readint();
                int dosTime = readlong();
                int crc32 = readlong();
                long compressedSize = (readlong() & 0xFFFFFFFF);
                long decompressedSize = (readlong() & 0xFFFFFFFF);
                int fileNameLength = readint();
                int extraDataLength = readint();
                int fileCommentLength = readint();
                readint();
                readint();
                int externalAttributes = readlong();
                archive.Uh(headerStart + 42);
                long offsetToLocal = (readlong() & 0xFFFFFFFF);
                // A 32-bit marker in the offset or either size turns Zip64 on for this entry and
                // all later ones.
                if (!(offsetToLocal != 0xFFFFFFFF && compressedSize != 0xFFFFFFFF) || decompressedSize == 0xFFFFFFFF) {
                    isZip64 = true;
                }
                // Offset 0 fits only the first entry, so for later ones, or after a retry, the
                // i-th local header is found by scanning and the directory position is restored
                // afterwards.
                if (offsetToLocal == 0 && (retried || i > 0)) {
                    long position = archive.e();
                    long altLoc = findLocalHeader(i);
                    if (altLoc >= 0) {
                        offsetToLocal = altLoc;
                    }
                    archive.Uh(position);
                }
                string name = readString(fileNameLength, stringEncodedUTF8);
                ChY entry = new ChY(name);
                // Method 99 is the AES marker of the ZIP format, so it is not passed to K; D(true)
                // is called instead.
                if (compressionMethod != 99) {
                    entry.K(compressionMethod);
                } else {
                    entry.D(true);
                }
                // The CRC was read as an int; masking with 0xFFFFFFFFL turns a negative value back
                // into its unsigned 32-bit form.
                entry.Q(crc32 & 0xFFFFFFFFL);
                entry.n(decompressedSize);
                entry.T(compressedSize);
                entry.CA(dosTime);
                entry.e(encryptFlag);
                entry.CC(flags);
                entry.CY(versionNeeded);
                entry.CI(externalAttributes);
                entry.CB(i);
                entry.CK(offsetToLocal);
                // Extra data directly follows the name just read. With isZip64 set, the Zip64
                // record is removed from the entry's copy, while the 0x0017 and 0x9901 lookups
                // below still search the full local array exted.
                if (extraDataLength > 0) {
                    byte[] exted = new byte[extraDataLength];
                    archive.F(exted, 0, extraDataLength);
                    entry.Co(exted);
                    if (isZip64) {
                        parseZip64ExtraData(entry);
                    }
                    // Flag bit 6 marks strong encryption, whose header lives in extra field
                    // 0x0017.
                    bool strongEncryption = (flags & (1 << 6)) != 0;
                    if (strongEncryption) {
                        byte[] data = readZip64ExtraStuff(exted, 0x0017, false);
                        if (data != null && data.Length != 0) {
                            entry.CV(data);
                        }
                    }
                    // Extra field 0x9901 carries the AES parameters; one aesContext is created for
                    // the archive on the first such entry.
                    if (entry.T()) {
                        byte[] data = readZip64ExtraStuff(exted, 0x9901, false);
                        entry.CQ(data);
                        if (aesContext == null) {
                            aesContext = new Cgt();
                        }
                    }
                    // Runs for every entry with extra data, so any Info-ZIP Unicode path field
                    // (0x7075) is passed to the entry through B.
                    readUnicodePathField(entry);
                }
                if (fileCommentLength > 0) {
                    entry.Cu(readString(fileCommentLength, stringEncodedUTF8));
                }
                entries[i] = entry;
            }
        }

        /// <summary>
        /// Same parsing as populateCentralDir; only the comment, name, extra data and entry comment
        /// reads are awaited, while fixed-size fields and the signature searches still read
        /// synchronously, so a change to one parser needs the same change in the other.
        /// </summary>
        internal async Task populateCentralDirAsync() {
            long loc = archive.D() - 22;
            do {
                if (loc < 0 || (archive.D() - loc) > 65557) {
                    throw new CpJ(101, "The central directory was not found.");
                }
                archive.Uh(loc--);
            } while (readlong() != 0x06054B50);
            long endRecord = archive.e() - 4;
            if (readint() != 0) {
                throw new CpJ(101, "Archives spanning multiple disks are not supported.");
            }
            archive.Uh(endRecord + 10);
            this.x = readint();
            archive.Uh(endRecord + 16);
            this.centralDirOffset = (readlong() & 0xFFFFFFFF);
            if (centralDirOffset == 0xFFFFFFFF || x == 65535) {
                isZip64 = true;
                findZip64Header(endRecord);
            }
            archive.Uh(endRecord + 20);
            int commentlen = readint();
            if (commentlen > 0) {
                comment = await readStringAsync(commentlen, false);
            }
            archive.Uh(centralDirOffset);
            entries = new ChY[x];
            // Same single retry from the nearest central header before the end record as in the
            // synchronous parser.
            bool retried = false;
            for (int i = 0; i < x; i++) {
                long headerStart = archive.e();
                if (readlong() != 0x02014b50) {
                    if (!retried) {
                        retried = true;
                        long altLoc = findCentralHeader(loc);
                        if (altLoc >= 0) {
                            centralDirOffset = altLoc;
                            archive.Uh(centralDirOffset);
                            i--;
                            continue;
                        }
                    }
                    throw new CpJ(101, "Wrong central directory signature.");
                }
                archive.Uh(headerStart + 6);
                int versionNeeded = readint();
                archive.Uh(headerStart + 8);
                int flags = readint();
                bool encryptFlag = (flags & 0x01) == 0x01;
                bool stringEncodedUTF8 = (flags & 0x0800) == 0x0800;
                int compressionMethod = readint();
                int dosTime = readlong();
                int crc32 = readlong();
                long compressedSize = (readlong() & 0xFFFFFFFF);
                long decompressedSize = (readlong() & 0xFFFFFFFF);
                int fileNameLength = readint();
                int extraDataLength = readint();
                int fileCommentLength = readint();
                readint();
                readint();
                int externalAttributes = readlong();
                archive.Uh(headerStart + 42);
                long offsetToLocal = (readlong() & 0xFFFFFFFF);
                if (!(offsetToLocal != 0xFFFFFFFF && compressedSize != 0xFFFFFFFF) || decompressedSize == 0xFFFFFFFF) {
                    isZip64 = true;
                }
                // As in the synchronous parser, a zero offset on a non-first entry is replaced by
                // the scanned i-th local header offset.
                if (offsetToLocal == 0 && (retried || i > 0)) {
                    long position = archive.e();
                    long altLoc = findLocalHeader(i);
                    if (altLoc >= 0) {
                        offsetToLocal = altLoc;
                    }
                    archive.Uh(position);
                }
                string name = await readStringAsync(fileNameLength, stringEncodedUTF8);
                ChY entry = new ChY(name);
                if (compressionMethod != 99) {
                    entry.K(compressionMethod);
                } else {
                    entry.D(true);
                }
                entry.Q(crc32 & 0xFFFFFFFFL);
                entry.n(decompressedSize);
                entry.T(compressedSize);
                entry.CA(dosTime);
                entry.e(encryptFlag);
                entry.CC(flags);
                entry.CY(versionNeeded);
                entry.CI(externalAttributes);
                entry.CB(i);
                entry.CK(offsetToLocal);
                if (extraDataLength > 0) {
                    byte[] exted = new byte[extraDataLength];
                    await archive.s(exted, 0, extraDataLength);
                    entry.Co(exted);
                    if (isZip64) {
                        parseZip64ExtraData(entry);
                    }
                    bool strongEncryption = (flags & (1 << 6)) != 0;
                    if (strongEncryption) {
                        byte[] data = readZip64ExtraStuff(exted, 0x0017, false);
                        if (data != null && data.Length != 0) {
                            entry.CV(data);
                        }
                    }
                    if (entry.T()) {
                        byte[] data = readZip64ExtraStuff(exted, 0x9901, false);
                        entry.CQ(data);
                        if (aesContext == null) {
                            aesContext = new Cgt();
                        }
                    }
                    readUnicodePathField(entry);
                }
                if (fileCommentLength > 0) {
                    entry.Cu(await readStringAsync(fileCommentLength, stringEncodedUTF8));
                }
                entries[i] = entry;
            }
        }

        /// <summary>
        /// Walks the entry's extra records; the Info-ZIP Unicode Path field 0x7075 holds a 1-byte
        /// version and the 4-byte CRC-32 of the header name before the UTF-8 name, so those 5 bytes
        /// are skipped and a 12-byte payload yields a 7-byte name. A record claiming more bytes
        /// than remain ends the walk without error.
        /// </summary>
        private void readUnicodePathField(ChY entry) {
            byte[] exted = entry.LK();
            int pos = 0;
            while (pos + 4 <= exted.Length) {
                int extDataID = exted[pos] & 0xFF | exted[pos + 1] << 8 & 0xFF00;
                pos += 2;
                int extDataLen = exted[pos] & 0xFF | exted[pos + 1] << 8 & 0xFF00;
                pos += 2;
                if (extDataLen > exted.Length - pos) {
                    break;
                }
                switch (extDataID) {
                    case 0x7075:
                        int versionLength = 1;
                        int crcLength = 4;
                        // A payload under 5 bytes carries no name and is skipped.
                        if (extDataLen >= versionLength + crcLength) {
                            byte[] nameData = CpX.H(exted, pos + versionLength + crcLength, extDataLen - versionLength - crcLength);
                            string unicodeName = CpX.sO(nameData);
                            entry.B(unicodeName);
                        }
                        pos += extDataLen;
                        break;
                    default:
                        pos += extDataLen;
                        break;
                }
            }
        }

        /// <summary>
        /// Has no bounds or null check: a closed archive (entries null) or a bad index throws a
        /// runtime exception rather than error 199.
        /// </summary>
        public ChY H(int num) {
            return entries[num];
        }
        /// <summary>
        /// ignore starts as ignorable and is passed to owner.mt with the error code, entry index
        /// and fileName; unless ignore[0] is true after that call, the error is thrown.
        /// </summary>
        protected internal void reportError(bool ignorable, CpJ error, int index) {
            bool[] ignore = new bool[] { ignorable };
            owner.mt(error.X(), 0, index, fileName, ignore);
            if (!ignore[0]) {
                throw error;
            }
        }
        /// <summary>
        /// Checks the local header at the entry's recorded offset against the central directory and
        /// returns where the entry's data starts. Signature, encryption bit, method, CRC and size
        /// mismatches are reported as not ignorable; a DOS time mismatch is ignorable and is
        /// checked only when the local time is nonzero.
        /// </summary>
        private long readLocalHeader(ChY entry, int index) {
            long curs = entry.LG();
            archive.Uh(curs);
            if (readlong() != 0x04034b50) {
                reportError(false, new CpJ(101, "Wrong local header signature"), index);
            }
            archive.Uh(curs + 6);
            int generalFlags = readint();
            if (entry.a() != ((generalFlags & 1) == 1)) {
                reportError(false, new CpJ(101, "Encryption bit mismatch"), index);
            }
            if (entry.u() != readint()) {
                reportError(false, new CpJ(101, "Compression method mismatch"), index);
            }
            long dosTime = readlong();
            if (dosTime != 0) {
                if (entry.LM() != dosTime) {
                    reportError(true, new CpJ(101, "Dos time mismatch"), index);
                }
            }
            // Name length sits at +26 and extra length at +28, and data follows the 30-byte fixed
            // part: an entry at 100 with an 8-byte name and a 12-byte extra field has its data at
            // 150.
            archive.Uh(curs + 26);
            int filenamelen = readint();
            int extdatalen = readint();
            long fileDataStart = curs + 30 + filenamelen + extdatalen;
            long val3 = 0;
            long compSize = 0;
            if ((generalFlags & 0x08) == 0x08) {
                // file sizes are not in the local header. Then presumably, we do not need to read 
                // file sizes from here; the central directory should have them.
                return fileDataStart;
            }
            // CRC at +14, compressed size at +18, uncompressed size at +22.
            archive.Uh(curs + 14);
            if (entry.M() != (readlong() & 0xFFFFFFFF)) reportError(false, new CpJ(101, "CRC mismatch"), index);
            long compSize4Byte = readlong() & 0xFFFFFFFF; // compressed size
            long decomSize4Byte = readlong() & 0xFFFFFFFF; // uncompressed size
            if (compSize4Byte != 0xFFFFFFFF)
                compSize = compSize4Byte;
            if (decomSize4Byte != 0xFFFFFFFF)
                val3 = decomSize4Byte;
            // When either 32-bit size holds the marker, both sizes come from the local Zip64
            // record, which parseZip64Biggies requires to hold both.
            if (compSize4Byte == 0xFFFFFFFF || decomSize4Byte == 0xFFFFFFFF) {
                archive.Uh(curs + 30 + filenamelen);
                byte[] extra = new byte[extdatalen];
                for (int i = 0; i < extdatalen; i++)
                    extra[i] = archive.X();
                ChY sizes = parseZip64Biggies(extra);
                compSize = sizes.w();
                val3 = sizes.o();
            }
            if (val3 != entry.o())
                reportError(false, new CpJ(101, "Decompressed size mismatch in local header"), index);
            if (compSize != entry.w())
                reportError(false, new CpJ(101, "Compressed size mismatch in local header"), index);
            return fileDataStart;
        }
        /// <summary>
        /// Writes the low c bytes of val little-endian; -1 with c = 4 writes the marker FF FF FF
        /// FF.
        /// </summary>
        private void writeBytesOfLong(COg o, long val, int c) {
            for (int i = 0; i < c; i++) {
                o.St((int) ((val >> (8 * i)) & 0xFF));
            }
        }
        /// <summary>
        /// Copies from ipt to opt in chunks of at most 2000 bytes and stops at the first short
        /// read. A negative count means copy until a short read: with -1 every chunk is 2000 and
        /// subtraction never reaches 0. When progress is given, its R() is checked before each
        /// chunk and a true result returns at once, so callers test R() again afterwards.
        /// </summary>
        private async Task readWriteTrans(ChQ ipt, COg opt, long bytes, CtJ progress) {
            if (copyBuffer == null) {
                copyBuffer = new byte[2000];
            }
            long remaining = bytes;
            while (remaining != 0) {
                if (progress != null) {
                    if (progress.R()) {
                        return;
                    }
                    await progress.mG(0);
                }
                int chunk = (!(remaining <= 2000 && remaining > -1)) ? 2000 : (int) remaining;
                int read = await ipt.s(copyBuffer, 0, chunk);
                await opt.qm(copyBuffer, 0, read);
                remaining = (read == chunk) ? (remaining - chunk) : 0;
            }
        }
        /// <summary>
        /// Rewrites the file without the entries whose positions[i] is true: kept data goes to a
        /// temporary file, the central directory is copied with new offsets, and the end records
        /// get new counts, sizes and offsets before the temporary file replaces the original and is
        /// parsed. Only file-backed archives are accepted, and progress must not be null since K, R
        /// and J are called on it directly.
        /// </summary>
        public async Task e(bool[] positions, CtJ progress) {
            if (!archive.M())
                throw new IOException("Delete is not currently supported for in-memory archives.");
            Cpp tempFile = Cpp.fr("ipwz", "tmp");
            COg output = new COg(tempFile);
            archive.Uh(0);
            long[] newOffsets = new long[entries.Length];
            long dataSize = 0;
            int kept = 0;
            // An entry's stored size is the distance to the next entry's local header, or to the
            // central directory for the last one, so this relies on entries being stored in
            // central-directory order.
            for (int i = 0; i < entries.Length; i++) {
                long entrySize;
                if (i == entries.Length - 1) {
                    entrySize = centralDirOffset - entries[i].LG();
                } else {
                    entrySize = entries[i + 1].LG() - entries[i].LG();
                }
                // When K() is true, progress.o may change the delete decision for entry i, and the
                // caller's positions array receives the result.
                if (progress.K()) {
                    bool[] remove = new bool[] { positions[i] };
                    progress.o(i, remove);
                    positions[i] = remove[0];
                }
                if (!positions[i]) {
                    kept++;
                    await readWriteTrans(archive, output, entrySize, progress);
                    if (progress.R()) {
                        output.St();
                        tempFile.Z();
                        return;
                    }
                    newOffsets[i] = dataSize;
                    dataSize += entrySize;
                } else {
                    // Ux takes an int, so large removed entries are skipped in steps of
                    // 1,000,000,000 bytes.
                    long toSkip = entrySize;
                    int step = 1000000000;
                    while (toSkip > step) {
                        archive.Ux(step);
                        toSkip -= step;
                    }
                    archive.Ux((int) toSkip);
                }
                if (progress.K()) {
                    ((CFX) progress).D(i);
                }
            }
            // After the data loop the archive position is at the old central directory, which is
            // copied header by header; for a removed entry its 46-byte fixed part and variable
            // fields are skipped.
            int centralSize = 0;
            for (int i = 0; i < entries.Length; i++) {
                long headerStart = archive.e();
                archive.Uh(headerStart + 28);
                int nameLength = readint();
                archive.Uh(headerStart + 32);
                int commentLength = readint();
                archive.Uh(headerStart + 30);
                int extraLength = readint();
                archive.Uh(headerStart);
                if (positions[i]) {
                    archive.Ux(46);
                    archive.Ux(nameLength + commentLength + extraLength);
                    continue;
                }
                // A field needs Zip64 once it reaches 4294967295, the 32-bit marker; each such
                // field adds 8 bytes and the record header 4, so an entry whose size and new
                // offset both overflow gets a 20-byte record.
                int zip64Length = 0;
                if (entries[i].w() > 4294967294L)
                    zip64Length += 8;
                if (entries[i].o() > 4294967294L)
                    zip64Length += 8;
                if (newOffsets[i] > 4294967294L)
                    zip64Length += 8;
                if (zip64Length > 0)
                    zip64Length += 4;
                // Copies the first 30 bytes through the name length, replaces the extra length,
                // copies the next 10 bytes (comment length, disk start, internal and external
                // attributes) and replaces the local header offset; the name, Zip64 record, the
                // entry's own extra data and the comment follow.
                await readWriteTrans(archive, output, 30, null);
                writeBytesOfLong(output, zip64Length + entries[i].LK().Length, 2);
                archive.Ux(2);
                await readWriteTrans(archive, output, 10, null);
                if (newOffsets[i] > 4294967294L)
                    writeBytesOfLong(output, -1, 4);
                else
                    writeBytesOfLong(output, newOffsets[i], 4);
                archive.Ux(4);
                await readWriteTrans(archive, output, nameLength, null);
                if (zip64Length > 0) {
                    writeBytesOfLong(output, 1, 2);
                    writeBytesOfLong(output, zip64Length - 4, 2);
                    // Values go out in the order the ZIP format requires: uncompressed size,
                    // compressed size, offset.
                    if (entries[i].o() > 4294967294L)
                        writeBytesOfLong(output, entries[i].o(), 8);
                    if (entries[i].w() > 4294967294L)
                        writeBytesOfLong(output, entries[i].w(), 8);
                    if (newOffsets[i] > 4294967294L)
                        writeBytesOfLong(output, newOffsets[i], 8);
                }
                output.St(entries[i].LK());
                archive.Ux(extraLength);
                await readWriteTrans(archive, output, commentLength, null);
                centralSize += 46 + nameLength + commentLength + entries[i].LK().Length + zip64Length;
            }
            // The next signature is either the Zip64 end record or the plain end record.
            int signature = readlong();
            if (signature == 0x06064B50) {
                isZip64 = true;
            }
            // The 20 bytes after the Zip64 record's signature (record size, versions, disk
            // numbers) are copied, counts, directory size and offset rewritten and the old 32
            // bytes skipped. In the locator that follows, signature and disk number are copied,
            // the offset to the Zip64 record becomes dataSize + centralSize, and the disk total is
            // copied.
            if (isZip64) {
                writeULong(signature, output);
                await readWriteTrans(archive, output, 20, null);
                writeBytesOfLong(output, kept, 8);
                writeBytesOfLong(output, kept, 8);
                writeBytesOfLong(output, centralSize, 8);
                writeBytesOfLong(output, dataSize, 8);
                archive.Ux(32);
                await readWriteTrans(archive, output, 8, null);
                writeBytesOfLong(output, dataSize + centralSize, 8);
                archive.Ux(8);
                await readWriteTrans(archive, output, 4, null);
                signature = readlong();
            }
            // Plain end record: disk numbers copied, both counts capped at 65535, the directory
            // size, and the marker as offset under Zip64; the old 12 bytes are skipped and the
            // comment length and comment copied to the end.
            writeULong(signature, output);
            await readWriteTrans(archive, output, 4, null);
            int entryCount = kept;
            if (entryCount > 65534)
                entryCount = 65535;
            for (int n = 0; n < 2; n++) {
                writeBytesOfLong(output, entryCount, 2);
            }
            writeBytesOfLong(output, centralSize, 4);
            if (isZip64)
                writeBytesOfLong(output, -1, 4);
            else
                writeBytesOfLong(output, dataSize, 4);
            archive.Ux(12);
            await readWriteTrans(archive, output, -1, null);
            output.St();
            archive.a();
            // When progress.J() is false, target.Z() must return true before doRenameInternal
            // runs, else IOException is thrown.
            bool copyOver = progress.J();
            Cpp target = new Cpp(fileName);
            if (!copyOver && !target.Z()) {
                throw new IOException("Unable to overwrite file " + fileName + ".");
            }
            doRenameInternal(tempFile, target, copyOver);
            // Parsing the rewritten file replaces entries and centralDirOffset with the new
            // layout.
            archive = new ChQ(target, "r");
            await populateCentralDirAsync();
        }
        /// <summary>
        /// Rewrites the archive keeping every entry: those with positions[i] false are copied byte
        /// for byte, the rest are written anew through a Chl writer on the temporary file, and a
        /// fresh central directory is built from entries. An item whose R() equals the old entry
        /// name keeps its compressed bytes under metadata set by saveOld; a different one is
        /// written through progress.q.
        /// </summary>
        public async Task B(bool[] positions, Cpm items, CtJ progress) {
            if (!archive.M())
                throw new IOException("Delete is not currently supported for in-memory archives.");
            Cpp tempFile = Cpp.fr("ipwz", "tmp");
            COg output = new COg(tempFile);
            archive.Uh(0);
            long[] newOffsets = new long[entries.Length];
            long dataSize = 0;
            int written = 0;
            for (int i = 0; i < entries.Length; i++) {
                long entrySize;
                if (i == entries.Length - 1) {
                    entrySize = centralDirOffset - entries[i].LG();
                } else {
                    entrySize = entries[i + 1].LG() - entries[i].LG();
                }
                if (!positions[i]) {
                    written++;
                    await readWriteTrans(archive, output, entrySize, progress);
                    if (progress.R()) {
                        output.St();
                        tempFile.Z();
                        return;
                    }
                    newOffsets[i] = dataSize;
                    dataSize += entrySize;
                    continue;
                }
                written++;
                long toSkip = entrySize;
                // Old bytes of rewritten entries are skipped in steps of 100,000,000 because Ux
                // takes an int.
                int step = 100000000;
                while (toSkip > step) {
                    archive.Ux(step);
                    toSkip -= step;
                }
                archive.Ux((int) toSkip);
                Chl writer = new Chl((COS) output, progress.CJ(), encodingName);
                writer.UU(false);
                // Ud(true) is called when the total from the progress object exceeds 4,200,000,000
                // bytes, near the 32-bit limit, or the item list holds 65534 or more entries, near
                // the 16-bit count limit.
                if (((CFX) progress).B() > 4200000000L)
                    writer.Ud(true);
                if (!(progress.fU().Count < 65534))
                    writer.Ud(true);
                bool replaced = false;
                if (!((CFQ) items[i]).R().Equals(entries[i].s())) {
                    replaced = true;
                }
                ChY updated = null;
                if (!replaced) {
                    CtK info = (CtK) items[i];
                    updated = (ChY) entries[i].Lo();
                    saveOld(info, updated);
                    long localStart = entries[i].LG();
                    long compressedSize = entries[i].w();
                    // The data starts after the local header, its name and extra field.
                    archive.Uh(localStart + 26);
                    // The two readint calls run back to back: name length at +26, then extra
                    // length at +28.
                    long dataStart = localStart + 30 + readint() + readint();
                    // UL is awaited before the raw compressed bytes are copied and X after them;
                    // the archive is then placed at the next old entry so the data loop stays
                    // aligned.
                    await writer.UL(updated);
                    archive.Uh(dataStart);
                    await readWriteTrans(archive, output, compressedSize, progress);
                    archive.Uh(localStart + entrySize);
                    await writer.X();
                } else {
                    CFQ item = (CFQ) items[i];
                    updated = await progress.q(item.M(), item.R(), item.u(), item.p(), item.vl(),
                        Cpt.F(((CFQ) items.X(i)).n()), writer, item.o(), item.vQ(),
                        item.Q(), item.s(), item.F(), item.vp());
                    if (updated != null) ((CFQ) progress.fU()[i]).R(updated.M());
                }
                // newOffsets[i] records where the rewritten entry starts; dataSize then advances
                // by the parts summed here, including 20 bytes more when R() is true.
                if (!progress.R()) {
                    entries[i] = updated;
                    newOffsets[i] = dataSize;
                    dataSize += updated.w();
                    dataSize += 30 + encodeString(entries[i].s()).Length
                             + entries[i].LK().Length + (entries[i].R() ? 20 : 0);
                    dataSize += updated.LG();
                    dataSize += updated.LP();
                } else {
                    output.St();
                    tempFile.Z();
                    return;
                }
            }
            // The new central directory comes from entries while the old one is walked in step, so
            // the archive ends at the old end records.
            int centralSize = 0;
            for (int i = 0; i < entries.Length; i++) {
                ChY entry = entries[i];
                int zip64Length = 0;
                int method = entry.u();
                // Fields in central-header order: signature, Lu() for both version made by and
                // version needed, flags, method, DOS time, CRC, sizes with the 0xFFFFFFFF marker
                // when needed, lengths, disk start 0, internal attributes 1 when LY() is true,
                // external attributes and offset.
                writeULong(0x02014b50, output);
                writeUShort(entry.Lu(), output);
                writeUShort(entry.Lu(), output);
                writeUShort(GPBitFlag(entry), output);
                writeUShort((short) method, output);
                writeULong(entry.LM(), output);
                writeULong((int) entry.M(), output);
                long compressedSize = entry.w();
                if (compressedSize > 4294967294L) {
                    writeULong(-1, output);
                    zip64Length += 8;
                } else {
                    writeULong((int) compressedSize, output);
                }
                long uncompressedSize = entry.o();
                if (uncompressedSize > 4294967294L) {
                    writeULong(-1, output);
                    zip64Length += 8;
                } else {
                    writeULong((int) uncompressedSize, output);
                }
                if (newOffsets[i] > 4294967294L) {
                    zip64Length += 8;
                }
                if (zip64Length > 0) {
                    zip64Length += 4;
                }
                byte[] nameBytes = encodeString(entry.s());
                writeUShort(nameBytes.Length, output);
                byte[] extra = entry.LK();
                writeUShort(extra.Length + zip64Length, output);
                byte[] commentBytes = encodeString(entry.Le());
                writeUShort(commentBytes.Length, output);
                writeUShort(0, output);
                writeUShort((entry.LY()) ? 1 : 0, output);
                // A name ending in '/' must carry the MS-DOS directory attribute bit 0x10,
                // otherwise IOException stops the rewrite before the temporary file replaces the
                // original.
                if (entry.s().EndsWith("/", System.StringComparison.Ordinal) &&
                    (entry.Ld() & 0x10) == 0) {
                    throw new IOException("Mismatch in directory attribute.");
                }
                writeULong(entry.Ld(), output);
                if (newOffsets[i] > 4294967294L) {
                    writeULong(-1, output);
                } else {
                    writeULong((int) newOffsets[i], output);
                }
                await output.qm(nameBytes, 0, nameBytes.Length);
                // These reads only move through the old header: after its lengths are read, the
                // offset field at +42 and then name, extra and comment are skipped.
                long headerStart = archive.e();
                archive.Uh(headerStart + 28);
                int nameLength = readint();
                archive.Uh(headerStart + 32);
                int commentLength = readint();
                archive.Uh(headerStart + 30);
                int extraLength = readint();
                archive.Uh(headerStart + 42);
                archive.Ux(4);
                archive.Ux(nameLength);
                if (zip64Length > 0) {
                    writeBytesOfLong(output, 1, 2);
                    writeBytesOfLong(output, zip64Length - 4, 2);
                    if (entries[i].o() > 4294967294L)
                        writeBytesOfLong(output, entries[i].o(), 8);
                    if (entries[i].w() > 4294967294L)
                        writeBytesOfLong(output, entries[i].w(), 8);
                    if (newOffsets[i] > 4294967294L)
                        writeBytesOfLong(output, newOffsets[i], 8);
                }
                output.St(entries[i].LK());
                archive.Ux(extraLength);
                archive.Ux(commentLength);
                output.St(commentBytes);
                centralSize += 46 + nameBytes.Length + commentBytes.Length + entries[i].LK().Length + zip64Length;
            }
            // Same trailer rewrite as in e, except the Zip64 record's signature is copied with its
            // next 20 bytes instead of being written, and the end record's signature and disk
            // numbers come from the copied 8 bytes.
            if (isZip64) {
                await readWriteTrans(archive, output, 24, null);
                writeBytesOfLong(output, written, 8);
                writeBytesOfLong(output, written, 8);
                writeBytesOfLong(output, centralSize, 8);
                writeBytesOfLong(output, dataSize, 8);
                archive.Ux(32);
                await readWriteTrans(archive, output, 8, null);
                writeBytesOfLong(output, dataSize + centralSize, 8);
                archive.Ux(8);
                await readWriteTrans(archive, output, 4, null);
            }
            await readWriteTrans(archive, output, 8, null);
            int entryCount = written;
            if (entryCount > 65534)
                entryCount = 65535;
            for (int n = 0; n < 2; n++) {
                writeBytesOfLong(output, entryCount, 2);
            }
            writeBytesOfLong(output, centralSize, 4);
            if (isZip64)
                writeBytesOfLong(output, -1, 4);
            else
                writeBytesOfLong(output, dataSize, 4);
            archive.Ux(12);
            await readWriteTrans(archive, output, -1, null);
            output.St();
            archive.a();
            Cpp target = new Cpp(fileName);
            bool copyOver = progress.J();
            if (!copyOver && !target.Z()) {
                throw new IOException("Unable to overwrite file " + fileName + ".");
            }
            doRenameInternal(tempFile, target, copyOver);
            archive = new ChQ(target, "r");
            await populateCentralDirAsync();
        }
        /// <summary>
        /// Copies the caller's item fields onto the cloned entry so its header carries the new
        /// metadata while its compressed data is reused; the time value passes through Cpt.F.
        /// </summary>
        private void saveOld(CtK fie, ChY fea) {
            fea.Q(fie.B());
            fea.n(fie.J());
            fea.T(fie.l());
            fea.CW(Cpt.F(fie.n()));
            fea.B(fie.M());
            fea.CI(fie.u());
            fea.Cu(fie.p());
            fea.M(fie.s());
            fea.R(fie.o());
        }


        /// <summary>
        /// With du, File.Copy overwrites the destination with the temporary file, which is then
        /// deleted; otherwise ss.p(dd) is called.
        /// </summary>
        private void doRenameInternal(Cpp ss, Cpp dd, bool du) {
            if (du) {
                System.IO.File.Copy(ss.cj(), dd.cj(), true);
                System.IO.File.Delete(ss.cj());
            } else {
                ss.p(dd);
            }
        }
        /// <summary>
        /// Uses the flags stored on the entry unless Lj() is -1; then only bit 0 can be set, and
        /// only for an encrypted entry.
        /// </summary>
        private int GPBitFlag(ChY en) {
            if (en.Lj() != -1) {
                return en.Lj();
            } else {
                int rv = 0;

                // bit-0 encrypted
                if (en.a()) {
                    rv |= (1 << 0);
                }

                return rv;
            }
        }
        /// <summary>
        /// Low byte first; bits above 16 are dropped.
        /// </summary>
        protected internal void writeUShort(int n, COg o) {
            o.St(n & 0xFF);
            o.St((n >> 8) & 0xFF);
        }
        /// <summary>
        /// Writes the low and then the high 16 bits, so 0x02014b50 comes out as 50 4B 01 02.
        /// </summary>
        protected internal void writeULong(int n, COg o) {
            writeUShort(n, o);
            writeUShort(n >> 16, o);
        }

        /// <summary>
        /// A CpJ from the encoder becomes an IOException naming the encoding.
        /// </summary>
        private byte[] encodeString(string s) {
            try {
                if (encodingName.Equals("")) {
                    return CpX.se(s);
                }
                return CpX.sr(s, encodingName);
            } catch (CpJ) {
                throw new System.IO.IOException("Invalid encoding " + encodingName + ".");
            }
        }
        /// <summary>
        /// Builds a stream of decoded data for entry num: readLocalHeader validates the local
        /// header and gives the data start, Chv covers the compressed bytes, an encrypted entry
        /// gets a decrypting layer, and the method selects the decompressor.
        /// </summary>
        public COS qM(int num) {
            if (entries == null) {
                throw new CpJ(199, "Zip file has closed");
            }
            ChY entry = H(num);
            long offset = readLocalHeader(entry, num);
            int method = entry.K();
            COS stm = new Chv(archive, offset, entry.w());
            // An encrypted entry needs a nonempty password, else error 105; T() selects Cgh with
            // the shared aesContext, LL() selects ClO, and any other gets ChA with the CRC and DOS
            // time.
            if (entry.a()) {
                if (password.Length == 0) {
                    throw new CpJ(105, "A password is required, but was not supplied.");
                }
                if (entry.T()) {
                    stm = new Cgh(stm, password, entry.Lf(), entry.w(), aesContext);
                } else if (entry.LL()) {
                    stm = new ClO(stm, password, entry.w(), entry.M(), entry.o());
                } else {
                    stm = new ChA(stm, password, entry.M(), entry.LM());
                }
            }
            // Method numbers are those of the ZIP format: 0 stored, 8 Deflate, 9 Deflate64, 12
            // BZIP2 and 98 PPMd; any other raises error 199. Every stream receives the CRC and
            // whether V() is false.
            bool hasBytesToPad = !(entry.V());
            switch (method) {
                case 0:
                    return new ChE(stm, (int) (entry.M() & 0xFFFFFFFF), hasBytesToPad);
                case 8:
                    return new Cld(stm, new Ctz(), 4096, (int) (entry.M() & 0xFFFFFFFF), hasBytesToPad);
                case 9:
                    return new Cld(stm, (Ctz) new ClX(), 4096, (int) (entry.M() & 0xFFFFFFFF), hasBytesToPad);
                case 98:
                    return new Cld(stm, (Ctz) new ClS(entry.w()),
                        4096, (int) (entry.M() & 0xFFFFFFFF), hasBytesToPad);
                case 12:
                    return new Clb(stm, new ClC(), 4096, (int) (entry.M() & 0xFFFFFFFF), hasBytesToPad);
                default:
                    throw new CpJ(199, "Unsupported compression method");
            }
        }
        /// <summary>
        /// Closes the archive unless y already did, and drops the entries so qM reports error 199
        /// afterwards.
        /// </summary>
        public virtual void St() {
            if (!suspended) {
                archive.a();
            }
            entries = null;
        }
        /// <summary>
        /// Closes the archive and, when archive.M() is true, records the file's cc() value so Q, g
        /// and i can tell whether it changed.
        /// </summary>
        public void y() {
            archive.a();
            suspended = true;
            if (!archive.M()) return;
            lastModified = (new Cpp(fileName)).cc();
        }
        /// <summary>
        /// Ends a suspension without reopening, or closes the archive when not suspended; either
        /// way the recorded value is cleared.
        /// </summary>
        public void p() {
            if (suspended) {
                suspended = false;
            } else {
                archive.a();
            }
            lastModified = 0;
        }
        /// <summary>
        /// Reopens the file at fileName; when cc() still matches the value recorded by y, the
        /// existing entries are kept, otherwise they are cleared and parsed again. An IOException
        /// while parsing closes the new archive and is rethrown; archives for which archive.M() is
        /// false are left alone.
        /// </summary>
        public void Q() {
            if (!archive.M()) return;
            suspended = false;
            Cpp csm = new Cpp(fileName);
            archive = new ChQ(csm, "r");
            if (lastModified == (new Cpp(fileName)).cc()) {
                return;
            }
            entries = null;
            try {
                populateCentralDir();

            } catch (IOException ex) {
                archive.a();
                throw ex;
            }
        }

        /// <summary>
        /// Async form of Q, parsing through populateCentralDirAsync.
        /// </summary>
        public async Task g() {
            if (!archive.M()) return;
            suspended = false;
            Cpp csm = new Cpp(fileName);
            archive = new ChQ(csm, "r");
            if (lastModified == (new Cpp(fileName)).cc()) {
                return;
            }
            entries = null;
            try {
                await populateCentralDirAsync();
            } catch (IOException ex) {
                archive.a();
                throw ex;
            }
        }


        /// <summary>
        /// True when the file's cc() differs from the value recorded by y; false when archive.M()
        /// is false.
        /// </summary>
        public bool i() {
            if (!archive.M()) return false;
            return (lastModified == (new Cpp(fileName)).cc()) ? false : true;
        }
    }
}
