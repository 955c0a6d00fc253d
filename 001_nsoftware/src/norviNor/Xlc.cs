/*
 * Writes a ZIP archive to a wrapped stream. Each entry gets a local file header, then its data
 * (stored, compressed through kxh, or encrypted), then its CRC and sizes, either put back into the
 * header or written as a data descriptor; finishing writes the central directory and the end
 * records. Y or i(Xlj) opens an entry, fo or fL take its bytes, c or x close it, and na or nf
 * finish, and opening an entry closes any open one first. The running offset u is shared by all of
 * these: every header, data block and descriptor advances it, so entries record their header
 * offsets and the central directory knows where it starts. After finishing, entries is null and no
 * further entry can be added.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
namespace norviNor {

    internal sealed class Xlc : Xsh, Xwm {
        /// <summary>
        /// Set through O. It selects 8-byte sizes in data descriptors (24 bytes instead of 16) and
        /// the Zip64 end records, and CheckZip64 requires it for any value above 4294967294.
        /// </summary>
        private bool useZip64 = false;
        private string archiveComment = "";
        /// <summary>
        /// Created for the first entry that takes the Xlr path and reused for later ones, so a w
        /// value set by one entry stays for later entries whose Xn() is empty.
        /// </summary>
        private Xir cipherSettings = null;
        private Xlj currentEntry = null;
        /// <summary>
        /// Closed entries in the order written. It becomes null once the archive is finished, which
        /// is how Y, i(Xlj), na and nf detect a finished stream.
        /// </summary>
        private XQV entries = new XQV();
        /// <summary>
        /// CRC over the plain bytes of the current entry; the opening methods reset it and closing
        /// reads it through GB().
        /// </summary>
        private ri crc = new ri();

        /// <summary>
        /// Counts the bytes handed to fo or fL for the open entry; h then reuses it to hold the
        /// entry's j() value.
        /// </summary>
        internal long a;
        /// <summary>
        /// Offset of the next byte in the archive. d sets its start, and closing an entry adds the
        /// data size, the 30-byte local header, name, extras, Zip64 extra and any descriptor bytes.
        /// </summary>
        internal long u;
        /// <summary>
        /// The 12-byte encryption header of the current entry, already encrypted; c adds its length
        /// to the entry's data size.
        /// </summary>
        internal byte[] P;
        /// <summary>
        /// Name of the text encoding used for names and comments; when it is empty, Xas.DT is used
        /// instead of Xas.bP.
        /// </summary>
        internal string leo = "";
        public Xlc(XaV stream, Xsb owner, String encoding) : base(stream, owner) {
                leo = encoding;
                // Registers this writer with an owner of type Xwn.
                if (owner is Xwn)
                    ((Xwn)owner).IH(this);
        }
        public void k(String comment) {
                archiveComment = comment;
            }

        /// <summary>
        /// Appends entries that were not written through Y, so na lists them before any entry
        /// closed later. u is not changed, so their offsets must already fit the output.
        /// </summary>
        public void E(Xlj[] existing) {
                for (int index = 0; index < existing.Length; index++) entries.Add(existing[index]);
            }

        public void O(bool enabled) {
                useZip64 = enabled;
            }

        /// <summary>
        /// Sets the starting offset u; with d(1000), the first entry's header offset and every
        /// later offset count from 1000.
        /// </summary>
        public void d(long offset) {
                u = offset;
            }
        /// <summary>
        /// Builds the general purpose flag field; an Xi() value other than -1 is returned as is and
        /// skips every rule below.
        /// </summary>
        private int GetFlags(Xlj entry) {
                if (entry.Xi() != -1) return entry.Xi();
                int flags = 0;
                // Bit 0 of the ZIP flags marks an encrypted entry.
                if (entry.P()) flags |= 0x01;
                // Bit 3 announces that the CRC and sizes follow the data; it comes from r.ny(),
                // not from the entry.
                if (r.ny()) flags |= 0x8;
                // Bit 11 declares names and comments as UTF-8; the name is compared ignoring case,
                // so "utf-8" and "UTF8" both set it.
                if (!Xas.DJ(leo) && (leo.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("UTF8") || leo.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("UTF-8"))) flags |= 0x800;
                // For deflate (8) and deflate64 (9), bits 1 and 2 hold the compression option: s()
                // of 1 gives super fast (0x6), 2 gives fast (0x4), 6 gives maximum (0x2), and any
                // other value leaves normal (0).
                if (entry.i() == 8 || entry.i() == 9) {
                    if (entry.s() == 1)
                        flags |= 0x6;
                    else if (entry.s() == 2)
                        flags |= 0x4;
                    else if (entry.s() == 6)
                        flags |= 0x2;
                }
                return flags;
            }
        /// <summary>
        /// Builds the 12-byte header of traditional ZIP encryption: random bytes with check bytes
        /// at the end, so a reader can test the password before decrypting the data.
        /// </summary>
        private void CreateEncryptionHeader(byte[] password, long crcValue, int time, bool useTime) {
                base.u = new Xlk(password);
                P = new byte[12];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                    rng.GetBytes(P);
                }
                // With useTime, the single check byte is the high byte of the packed time.
                // Otherwise bytes 10 and 11 hold the top two bytes of the CRC, so the CRC must be
                // known before any data is written.
                if (useTime)
                    P[11] = (byte)(time >> 8);
                else {
                    P[10] = (byte)(crcValue >> 16);
                    P[11] = (byte)(crcValue >> 24);
                }
                // Each byte is XORed with base.u.m() before base.u.i gets the plain byte. fo
                // repeats this order for the data, and swapping the two steps would change every
                // later byte.
                for (int index = 0; index < 12; index++) {
                    byte encrypted = (byte)(P[index] ^ base.u.m());
                    base.u.i(P[index]);
                    P[index] = encrypted;
                }
            }
        /// <summary>
        /// Sets the "restore" label on the stream when it is an Xlz; F needs that label later.
        /// </summary>
        public void i() {
                if (r is Xlz)
                    ((Xlz)r).Iq("restore");
            }

        /// <summary>
        /// Goes back to the "restore" label and finishes the archive there. The open entry is
        /// dropped without being closed, and an Xal 199 is thrown if r is not an Xlz or the label
        /// can't be reached.
        /// </summary>
        public async Task F() {
            currentEntry = null;
            if (r is Xlz) {
                if (!((Xlz)r).Io("restore")) throw new Xal(199, "Unable to restore file.");
                ((Xlz)r).j();
                await nf();
            } else {
                throw new Xal(199, "No restore point marked.");
            }
        }

        /// <summary>
        /// Opens an entry and writes its local file header. An entry still open is first closed
        /// through c, so callers may call this again without closing.
        /// </summary>
        public void Y(Xlj entry) {
                if (entries == null) throw new Xal(199, "Can't put another zip entry -- stream was finished!");
                int method = entry.i();
                // For stored entries, the value that closing later fills with the written size is
                // preset from j().
                if (method == 0) entry.c(entry.j());
                if (currentEntry != null) this.c();
                // Records the current offset u on the entry; the central directory later writes it
                // from Xs() as the header offset.
                entry.UE(u);
                entry.x(method);
                // 67324752 is the ZIP local file header signature 0x04034b50.
                this.i(67324752);
                this.b(entry.XQ());
                this.b(GetFlags(entry));
                this.b(entry.w());
                this.i(entry.Xj());
                // The label is set just before the CRC and two size slots, which are written as
                // zero here. h tests the same label through r.Io and, when it can go back, puts
                // the real values there.
                r.Iq("descriptor");
                this.i(0);
                this.i(0);
                this.i(0);
                byte[] nameBytes = this.EncodeText(entry.d());
                // Xk() runs before Xf() is read, so whatever it adds to the extras is counted in
                // the length written below.
                if (entry.O()) entry.Xk();
                int extraLength = entry.Xf().Length;
                // The 20 bytes reserve the Zip64 extra field: 4 for its tag and length, then 8 for
                // each of the two sizes. h fills them under the "zip64header" label.
                int zip64Length = entry.m() ? 20 : 0;
                this.b(nameBytes.Length);
                this.b(extraLength + zip64Length);
                r.fz(nameBytes, 0, nameBytes.Length);
                if (entry.m()) {
                    r.Iq("zip64header");
                    this.i(0);
                    N(0L);
                    N(0L);
                }
                r.fz(entry.Xf(), 0, extraLength);
                // Resets the byte count and CRC for the new entry; methods 8, 98 and 12 also call
                // kxh.nV() before any data arrives.
                this.a = 0;
                currentEntry = entry;
                crc.v();
                if (method == 8 || method == 98 || method == 12) kxh.nV();
                // When O() is true, r is wrapped in an Xlr built from XV(), the password and
                // cipherSettings, and base.u is cleared; c unwraps r again. Otherwise the
                // encryption header is built and written right after the extras.
                if (entry.P()) {
                    if (entry.O()) {
                        if (this.cipherSettings == null) {
                            this.cipherSettings = new Xir();
                            this.cipherSettings.l(!entry.Xm());
                        }
                        // A non-empty Xn() overrides the shared settings' w and forces l(true).
                        if (entry.Xn() != null && entry.Xn().Length != 0) {
                            this.cipherSettings.w = entry.Xn();
                            this.cipherSettings.l(true);
                        }
                        this.r = new Xlr(this.r, entry.XV(), entry.Xd(), this.cipherSettings);
                        base.u = null;
                    } else {
                        CreateEncryptionHeader(entry.Xd(), entry.Q(), entry.Xj(), entry.k());
                        r.fz(P, 0, P.Length);
                    }
                } else base.u = null;
            }

        /// <summary>
        /// Async twin of Y with the same header layout; it closes an open entry through x and
        /// writes through r.Mr.
        /// </summary>
        public async Task i(Xlj entry) {
            if (entries == null) throw new Xal(199, "Can't put another zip entry -- stream was finished!");
            int method = entry.i();
            if (method == 0) entry.c(entry.j());
            if (currentEntry != null)
                await this.x();
            entry.UE(u);
            entry.x(method);
            this.i(67324752);
            this.b(entry.XQ());
            this.b(GetFlags(entry));
            this.b(entry.w());
            this.i(entry.Xj());
            r.Iq("descriptor");
            this.i(0);
            this.i(0);
            this.i(0);
            byte[] nameBytes = this.EncodeText(entry.d());
            if (entry.O()) entry.Xk();
            int extraLength = entry.Xf().Length;
            int zip64Length = entry.m() ? 20 : 0;
            this.b(nameBytes.Length);
            this.b(extraLength + zip64Length);
            await r.Mr(nameBytes, 0, nameBytes.Length);
            if (entry.m()) {
                r.Iq("zip64header");
                this.i(0);
                N(0L);
                N(0L);
            }
            await r.Mr(entry.Xf(), 0, extraLength);
            this.a = 0;
            currentEntry = entry;
            crc.v();
            if (method == 8 || method == 98 || method == 12) kxh.nV();
            if (entry.P()) {
                if (entry.O()) {
                    if (cipherSettings == null) {
                        cipherSettings = new Xir();
                        cipherSettings.l(!entry.Xm());
                    }
                    if (entry.Xn() != null && entry.Xn().Length != 0) {
                        cipherSettings.w = entry.Xn();
                        cipherSettings.l(true);
                    }
                    r = new Xlr(r, entry.XV(), entry.Xd(), cipherSettings);
                    base.u = null;
                } else {
                    CreateEncryptionHeader(entry.Xd(), entry.Q(), entry.Xj(), entry.k());
                    await r.Mr(P, 0, P.Length);
                }
            } else base.u = null;
        }
        /// <summary>
        /// Closes the open entry: it ends compression, works out the data size, sets the CRC and
        /// sizes on the entry, advances u past the entry and lets h place the values. It throws Xal
        /// 199 when no entry is open.
        /// </summary>
        public void c() {
                if (currentEntry == null) throw new Xal(199, "current entry is null");
                if (currentEntry.i() == 8 || currentEntry.i() == 98 || currentEntry.i() == 12) base.na();
                // Compressed methods take the size from kxh.g(); other entries use a, the count of
                // bytes passed to fo.
                long size = currentEntry.i() == 8 || currentEntry.i() == 98 || currentEntry.i() == 12 ? kxh.g() : a;
                // With the 12-byte encryption header, those bytes count toward the data size. The
                // running CRC is stored only when k() is true, because otherwise fo skipped it and
                // the entry's own CRC was used for the check bytes. On the Xlr path, r is
                // unwrapped, the wrapper's P() is added and the CRC becomes 0.
                if (currentEntry.Xd().Length != 0 && currentEntry.P()) {
                    if (!currentEntry.O()) {
                        if (currentEntry.k()) currentEntry.b(crc.GB());
                        size += this.P.Length;
                    } else {
                        Xlr encryptor = (Xlr)r;
                        this.r = encryptor.h();
                        size += encryptor.P();
                        currentEntry.b(0L);
                    }
                } else currentEntry.b(crc.GB());
                currentEntry.t(a);
                currentEntry.c(size);
                u += size;
                // Example: a stored 100-byte entry named "a.txt", with no extras and no Zip64,
                // moves u by 100 + 30 + 5 = 135, before any descriptor bytes that h adds.
                u += 30 + EncodeText(currentEntry.d()).Length + currentEntry.Xf().Length + (currentEntry.m() ? 20 : 0);
                // h must run before currentEntry is cleared, because it reads currentEntry.
                h();
                entries.Add(currentEntry);
                currentEntry = null;
            }

        /// <summary>
        /// Async twin of c; it ends compression with nf, unwraps Xlr through E() and finishes with
        /// R.
        /// </summary>
        public async Task x() {
            if (currentEntry == null) throw new Xal(199, "current entry is null");
            if (currentEntry.i() == 8 || currentEntry.i() == 98 || currentEntry.i() == 12)
                await base.nf();
            long size = currentEntry.i() == 8 || currentEntry.i() == 98 || currentEntry.i() == 12 ? kxh.g() : a;
            if (currentEntry.Xd().Length != 0 && currentEntry.P()) {
                if (!currentEntry.O()) {
                    if (currentEntry.k()) currentEntry.b(crc.GB());
                    size += this.P.Length;
                } else {
                    Xlr encryptor = (Xlr)this.r;
                    this.r = await encryptor.E();
                    size += encryptor.P();
                    currentEntry.b(0L);
                }
            } else currentEntry.b(crc.GB());
            currentEntry.t(a);
            currentEntry.c(size);
            u += size;
            u += 30 + EncodeText(currentEntry.d()).Length + currentEntry.Xf().Length + (currentEntry.m() ? 20 : 0);
            await R();
            entries.Add(currentEntry);
            currentEntry = null;
        }
        /// <summary>
        /// Places the CRC and sizes of the entry being closed. When k() is false and r can go back
        /// to the "descriptor" label, they go into the local header slots; otherwise they go into a
        /// data descriptor after the data.
        /// </summary>
        public void h() {
                bool hasDescriptor = !currentEntry.k() && r.Io("descriptor");
                long compressedSize = currentEntry.b();
                a = currentEntry.j();
                // The descriptor is the signature 0x08074b50, the CRC and two sizes: 16 bytes, or
                // 24 with Zip64 sizes. That length is added to u and recorded on the entry through
                // Ut.
                if (currentEntry.k() || !hasDescriptor) {
                    this.i(134695760);
                    this.i((int)currentEntry.Q());
                    if (useZip64) {
                        N(compressedSize);
                        N(a);
                    } else {
                        this.i((int)compressedSize);
                        this.i((int)a);
                    }
                    u += 16;
                    if (useZip64) {
                        u += 8;
                    }
                    r.nu();
                    currentEntry.Ut(useZip64 ? 24 : 16);
                } else if (hasDescriptor) {
                    this.i((int)currentEntry.Q());
                    // For Zip64 entries, the header size slots become 0xFFFFFFFF. The real values
                    // go into the reserved extra as tag 1, length 16, then uncompressed size and
                    // compressed size.
                    if (!currentEntry.m()) {
                        this.i((int)compressedSize);
                        this.i((int)a);
                    } else {
                        this.i(-1);
                        this.i(-1);
                        r.nS();
                        r.Io("zip64header");
                        this.b(1);
                        this.b(16);
                        N(a);
                        N(compressedSize);
                    }
                    r.nS();
                }
            }

        /// <summary>
        /// Async twin of h; only the descriptor branch's r.np() is awaited.
        /// </summary>
        public async Task R() {
            bool hasDescriptor = !currentEntry.k() && r.Io("descriptor");
            long compressedSize = currentEntry.b();
            a = currentEntry.j();
            if (currentEntry.k() || !hasDescriptor) {
                this.i(134695760);
                this.i((int)currentEntry.Q());
                if (useZip64) {
                    N(compressedSize);
                    N(a);
                } else {
                    this.i((int)compressedSize);
                    this.i((int)a);
                }
                u += 16;
                if (useZip64) {
                    u += 8;
                }
                await r.np();
                currentEntry.Ut(useZip64 ? 24 : 16);
            } else if (hasDescriptor) {
                this.i((int)currentEntry.Q());
                if (!currentEntry.m()) {
                    this.i((int)compressedSize);
                    this.i((int)a);
                } else {
                    this.i(-1);
                    this.i(-1);
                    r.nS();
                    r.Io("zip64header");
                    this.b(1);
                    this.b(16);
                    N(a);
                    N(compressedSize);
                }
                r.nS();
            }
        }
        /// <summary>
        /// Takes the entry's plain bytes: it updates the CRC, encrypts or compresses them and adds
        /// count to a. It throws Xal 199 when no entry is open.
        /// </summary>
        public override void fo(byte[] buffer, int offset, int count) {
                if (currentEntry == null) throw new Xal(199, "current entry is null");
                // The CRC is kept only when there is no password or k() is true, matching the
                // cases in which c stores it.
                if (currentEntry.Xd().Length == 0 || currentEntry.k()) crc.en(buffer, offset, count);
                if (currentEntry.i() == 0) {
                    // When c() is true, stored bytes are XORed with base.u as in
                    // CreateEncryptionHeader, so the caller's buffer is changed in place.
                    if (currentEntry.c())
                        for (int index = offset; index < offset + count; index++) {
                            byte encrypted = (byte)(buffer[index] ^ base.u.m());
                            base.u.i(buffer[index]);
                            buffer[index] = encrypted;
                        }
                    r.fz(buffer, offset, count);
                } else if (currentEntry.i() == 12)
                    WriteChunked(buffer, offset, count);
                else
                    base.fo(buffer, offset, count);
                a += count;
            }

        /// <summary>
        /// Async twin of fo, writing through r.Mr, WriteChunkedAsync and base.fL.
        /// </summary>
        public override async Task fL(byte[] buffer, int offset, int count) {
            if (currentEntry == null) throw new Xal(199, "current entry is null");
            if (currentEntry.Xd().Length == 0 || currentEntry.k()) crc.en(buffer, offset, count);
            if (currentEntry.i() == 0) {
                if (currentEntry.c())
                    for (int index = offset; index < offset + count; index++) {
                        byte encrypted = (byte)(buffer[index] ^ base.u.m());
                        base.u.i(buffer[index]);
                        buffer[index] = encrypted;
                    }
                await r.Mr(buffer, offset, count);
            } else if (currentEntry.i() == 12)
                await this.WriteChunkedAsync(buffer, offset, count);
            else
                await base.fL(buffer, offset, count);
            a += count;
        }

            /// <summary>
            /// Feeds kxh at most 1000 bytes at a time, each followed by kxh.fK(null, 0, 0). For
            /// example, 2500 bytes go as 1000, 1000 and 500, and a count of 0 sends nothing.
            /// </summary>
            private void WriteChunked(byte[] buffer, int offset, int count) {
                while (count > 0) {
                    int chunk = (count < 1000) ? (count) : (1000);
                    kxh.Y(buffer, offset, chunk);
                    kxh.fK(null, 0, 0);
                    offset += chunk;
                    count -= chunk;
                }
            }

            private async Task WriteChunkedAsync(byte[] buffer, int offset, int count) {
                while (count > 0) {
                    int chunk = (count < 1000) ? (count) : (1000);
                    kxh.Y(buffer, offset, chunk);
                    await kxh.fq(null, 0, 0);
                    offset += chunk;
                    count -= chunk;
                }
            }
        /// <summary>
        /// Passes buffer and count to base.P; any exception is caught and dropped, so callers see
        /// no failure.
        /// </summary>
        public void fy(byte[] buffer, int offset, int count) {
                try {
                    base.P(buffer, count);
                } catch (Exception e) {}
            }
        /// <summary>
        /// Turns text into bytes with the encoding in leo, or with Xas.DT when leo is empty. An Xal
        /// from the encoder becomes an IOException naming the encoding.
        /// </summary>
        private byte[] EncodeText(string text) {
                try {
                    if (leo.Equals(""))
                        return Xas.DT(text);
                    return Xas.bP(text,leo);
                } catch (Xal e) {
                    throw new System.IO.IOException("Invalid encoding " + leo + ".");
                }
            }
        /// <summary>
        /// A value above 4294967294 is allowed only when both the entry's m() and the writer's
        /// Zip64 mode are on; if either is off, an IOException is thrown.
        /// </summary>
        private void CheckZip64(Xlj entry) {
                if (!entry.m()) throw new System.IO.IOException("Expected to be writing Zip64 format archive.");
                if (!useZip64) throw new System.IO.IOException("Expected to be writing Zip64 format archive.");
            }
        /// <summary>
        /// Writes the Zip64 end of central directory record (0x06064b50, with 44 as its length
        /// after the size field) and its locator (0x07064b50). u must still be the central
        /// directory's start, which holds because na and nf leave u unchanged while writing it. The
        /// locator therefore points at u + directorySize.
        /// </summary>
        public void WH(int entryCount,int directorySize) {
                i(101075792); N(44); b(45); b(45); N(0); N(entryCount); N(entryCount); N(directorySize); N(u); i(117853008); i(0); N(u + directorySize); i(1);
            }
        /// <summary>
        /// Finishes the archive: it closes an open entry, writes one central directory header per
        /// entry, then the end records, and sets entries to null so later calls return at once.
        /// </summary>
        public override void na() {
            if (entries == null) return;
            if (currentEntry != null)
                this.c();
            byte[] commentBytes = EncodeText(archiveComment);
            int directorySize = 0;
            for (int index = 0; index < entries.Count; index++) {
                Xlj entry = (Xlj)entries[index];
                int extraLength = 0;
                int versionNeeded = entry.w();
                // 33639248 is the central directory header signature 0x02014b50; XQ() fills both
                // version fields and w() takes the method slot, as in the local header.
                i(33639248);
                b(entry.XQ());
                b(entry.XQ());
                b(GetFlags(entry));
                b((short)versionNeeded);
                i(entry.Xj());
                i((int)entry.Q());
                long compressedSize = entry.b();
                // Values above 4294967294 are written as 0xFFFFFFFF and moved to the Zip64 extra.
                // For example, compressed 5,000,000,000 and uncompressed 6,000,000,000 with a
                // small offset give extraLength 8 + 8 + 4 = 20.
                if (compressedSize > 4294967294L) {
                    CheckZip64(entry);
                    i(-1);
                    extraLength += 8;
                } else i((int)compressedSize);
                long uncompressedSize = entry.j();
                if (uncompressedSize > 4294967294L) {
                    CheckZip64(entry);
                    i(-1);
                    extraLength += 8;
                } else i((int)uncompressedSize);
                long headerOffset = entry.Xs();
                if (headerOffset > 4294967294L) {
                    CheckZip64(entry);
                    extraLength += 8;
                }
                // The 4 bytes are the extra field's tag and length, added only when at least one
                // value moved there.
                if (extraLength > 0) extraLength += 4;
                byte[] nameBytes = EncodeText(entry.d());
                b(nameBytes.Length);
                byte[] extraBytes = entry.Xf();
                b(extraBytes.Length + extraLength);
                byte[] entryComment = EncodeText(entry.Xa());
                b(entryComment.Length);
                // Disk number start is 0; then come the internal attributes, where Xl() sets bit
                // 0.
                b(0);
                b(entry.Xl() ? 1 : 0);
                // A name ending in "/" needs the directory bit 0x10 in Xw(). Otherwise an
                // IOException is thrown after part of this header is already written.
                if (entry.d().EndsWith("/", StringComparison.Ordinal) && (entry.Xw() & 0x10) == 0) throw new System.IO.IOException("Mismatch in directory attribute.");
                i(entry.Xw());
                if (headerOffset > 4294967294L) i(-1);
                else i((int)headerOffset);
                r.fz(nameBytes, 0, nameBytes.Length);
                if (extraLength > 0) {
                    b(0x1);
                    b(extraLength - 4);
                    // The Zip64 values follow the ZIP order (uncompressed, compressed, then
                    // offset), which differs from the order they were tested above.
                    if (uncompressedSize > 4294967294L) N(uncompressedSize);
                    if (compressedSize > 4294967294L) N(compressedSize);
                    if (headerOffset > 4294967294L) N(headerOffset);
                }
                r.fz(extraBytes, 0, extraBytes.Length);
                r.fz(entryComment, 0, entryComment.Length);
                // 46 is the fixed size of a central directory header.
                directorySize += 46 + nameBytes.Length + extraLength + extraBytes.Length + entryComment.Length;
            }

            // The Zip64 records come before the classic end record, which starts with 0x06054b50.
            if (useZip64) WH(entries.Count, directorySize);
            i(101010256);
            b(0); b(0);
            // From 65534 entries on, both count fields become 0xFFFF, and an offset above
            // 4200000000 becomes 0xFFFFFFFF. The real values then appear only in the Zip64
            // records, which WH writes only when useZip64 is set.
            int entryCount = entries.Count >= 65534 ? -1 : entries.Count;
            b((short)entryCount); b((short)entryCount); i(directorySize);
            int directoryOffset = u > 4200000000L ? -1 : (int)u;
            i(directoryOffset);
            b(commentBytes.Length);
            r.fz(commentBytes, 0, commentBytes.Length);
            r.nu();
            entries = null;
        }

        /// <summary>
        /// Async twin of na; it closes an open entry with x and ends with r.np().
        /// </summary>
        public override async Task nf() {
            if (entries == null) return;
            if (currentEntry != null)
                await x();
            byte[] commentBytes = EncodeText(archiveComment);
            int directorySize = 0;
            for (int index = 0; index < entries.Count; index++) {
                Xlj entry = (Xlj)entries[index];
                int extraLength = 0;
                int versionNeeded = entry.w();
                i(33639248);
                b(entry.XQ());
                b(entry.XQ());
                b(GetFlags(entry));
                b((short)versionNeeded);
                i(entry.Xj());
                i((int)entry.Q());
                long compressedSize = entry.b();
                if (compressedSize > 4294967294L) {
                    CheckZip64(entry);
                    i(-1);
                    extraLength += 8;
                } else i((int)compressedSize);
                long uncompressedSize = entry.j();
                if (uncompressedSize > 4294967294L) {
                    CheckZip64(entry);
                    i(-1);
                    extraLength += 8;
                } else i((int)uncompressedSize);
                long headerOffset = entry.Xs();
                if (headerOffset > 4294967294L) {
                    CheckZip64(entry);
                    extraLength += 8;
                }
                if (extraLength > 0) extraLength += 4;
                byte[] nameBytes = EncodeText(entry.d());
                b(nameBytes.Length);
                byte[] extraBytes = entry.Xf();
                b(extraBytes.Length + extraLength);
                byte[] entryComment = EncodeText(entry.Xa());
                b(entryComment.Length);
                b(0);
                b(entry.Xl() ? 1 : 0);
                if (entry.d().EndsWith("/", StringComparison.Ordinal) && (entry.Xw() & 0x10) == 0) throw new System.IO.IOException("Mismatch in directory attribute.");
                i(entry.Xw());
                if (headerOffset > 4294967294L) i(-1);
                else i((int)headerOffset);
                await r.Mr(nameBytes, 0, nameBytes.Length);
                if (extraLength > 0) {
                    b(0x1);
                    b(extraLength - 4);
                    if (uncompressedSize > 4294967294L) N(uncompressedSize);
                    if (compressedSize > 4294967294L) N(compressedSize);
                    if (headerOffset > 4294967294L) N(headerOffset);
                }
                await r.Mr(extraBytes, 0, extraBytes.Length);
                await r.Mr(entryComment, 0, entryComment.Length);
                directorySize += 46 + nameBytes.Length + extraLength + extraBytes.Length + entryComment.Length;
            }

            if (useZip64) WH(entries.Count, directorySize);
            i(101010256);
            b(0); b(0);
            int entryCount = entries.Count >= 65534 ? -1 : entries.Count;
            b((short)entryCount); b((short)entryCount); i(directorySize);
            int directoryOffset = u > 4200000000L ? -1 : (int)u;
            i(directoryOffset);
            b(commentBytes.Length);
            await r.Mr(commentBytes, 0, commentBytes.Length);
            await r.np();
            entries = null;
        }

        /// <summary>
        /// Finishes with nf and then calls r.nX() in a finally block, so nX runs even when
        /// finishing throws.
        /// </summary>
        public override async Task nM() {
            try {
                await nf();
            } finally {
                r.nX();
            }
        }
    }
}
