/*
 * Reads a Zip archive's end records and central directory into an array of entries, opens decoding
 * streams over single entries, and rewrites the archive to drop or replace entries. Parsing (N
 * synchronously, g asynchronously) finds the end record near the end of the input, follows the
 * Zip64 records when 32-bit fields hold placeholder values, then walks the central directory to
 * fill lbt, lbz, lbu and lbw. The rewriting methods E and d stream the old archive through the
 * reader y into a temporary file, patching offsets and sizes on the way. They then replace the
 * archive file and call g again so that lbt matches the new layout. All multi-byte values are
 * little-endian and are read through m, A, w and P, which advance y.
 */
using System.Threading.Tasks;

namespace norviNor
{
    internal class XlG
    {
        // Fields
        internal XlQ y;
        /// <summary>
        /// Entries in central-directory order, indexed by entry number. MH sets it to null, and i
        /// then refuses to open streams.
        /// </summary>
        internal Xlj[] lbt;
        private Xsz owner;
        private byte[] copyBuffer;
        /// <summary>
        /// Zip64 mode. It is set when Hf() of the path exceeds 0xffffffff, when an end-record field
        /// holds a placeholder, or when any entry's size or offset does. Nothing here resets it,
        /// and while it is set the rewriters emit Zip64 end-record fields.
        /// </summary>
        protected internal bool lbs = false;
        private bool multiPartArchive = false;
        internal Xir x = null;
        /// <summary>
        /// Offset of the first central header. It comes from the end record or the Zip64 end
        /// record, or from the backward recovery scan in N and g.
        /// </summary>
        internal long lbu = 0L;
        /// <summary>
        /// Name of the encoding used for names and comments without the UTF-8 flag. An empty string
        /// selects the default coders in Q, s and EncodeName.
        /// </summary>
        internal string lbv = "";
        /// <summary>
        /// Archive comment read from the end record; empty when the record has none.
        /// </summary>
        internal string lbw = "";
        /// <summary>
        /// Path of the archive file. The buffer and stream constructors leave it empty.
        /// </summary>
        internal string D = "";
        private bool caseSensitivePaths = false;
        /// <summary>
        /// Password bytes. A zero length means no password has been set, and i then rejects
        /// encrypted entries.
        /// </summary>
        protected internal byte[] lby = new byte[0];
        /// <summary>
        /// Entry count taken from the end records; it stays -1 until a parse runs.
        /// </summary>
        public int lbz = -1;
        /// <summary>
        /// Scratch extra-field buffer shared with FindExtraField. ApplyZip64Extra and
        /// ParseLocalZip64Extra load it, and a removal rebuilds it without the Zip64 record.
        /// </summary>
        internal byte[] lcb = null;
        /// <summary>
        /// File timestamp recorded by l. The methods t, s and b compare it with the file's current
        /// HM() to decide whether to reparse.
        /// </summary>
        private long lastModified = 0L;
        /// <summary>
        /// True from l until the next t, s or j call. It means y is already closed, so MH must not
        /// close it again.
        /// </summary>
        private bool released = false;

        // Methods
        public virtual void j(byte[] password)
        {
            this.lby = password;
        }

        public XlG(Xsz owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Opens the archive at path p for reading. Zip64 handling is switched on before any record
        /// is read when Hf() exceeds 0xffffffff. No parsing happens here, so N or g must run before
        /// entries are used.
        /// </summary>
        public XlG(string p, string encoding, Xsz owner, bool multiPartArchive) : this(owner)
        {
            this.multiPartArchive = multiPartArchive;
            this.lbv = encoding;
            this.D = p;
            XQu _uri = new XQu(p);
            if (_uri.Hf() > 0xffffffffL)
            {
                this.lbs = true;
            }
            this.y = new XlQ(_uri, "r");
        }

        /// <summary>
        /// Reads the archive from a byte buffer. D stays empty.
        /// </summary>
        public XlG(byte[] buf, string encoding, Xsz owner, bool multiPartArchive) : this(owner)
        {
            this.multiPartArchive = multiPartArchive;
            this.lbv = encoding;
            this.D = "";
            this.y = new XlQ(buf);
        }

        /// <summary>
        /// Reads the archive from a stream. D stays empty.
        /// </summary>
        public XlG(XQP stream, string encoding, Xsz owner, bool multiPartArchive) : this(owner)
        {
            this.multiPartArchive = multiPartArchive;
            this.lbv = encoding;
            this.D = "";
            this.y = new XlQ(stream);
        }

        public void R(bool caseSensitivePaths)
        {
            this.caseSensitivePaths = caseSensitivePaths;
        }

        /// <summary>
        /// Builds a value from count bytes at offset, least significant byte first. It walks from
        /// the last byte down and shifts left by 8 at each step: for bytes 34 12, index 1 gives
        /// 0x12 and index 0 then gives 0x1234. Reading past the end raises an IOException rather
        /// than an index error, which is how truncated extra fields come to the surface.
        /// </summary>
        private static long ParseLittleEndian(byte[] buf, int offset, int count)
        {
            if (offset > (buf.Length - count))
            {
                throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
            }
            long num = 0L;
            int index = count - 1;
            while (index >= 0)
            {
                num = (num << 8) | (buf[offset + index] & 0xffL);
                index--;
            }
            return num;
        }

        public static int j(byte[] dd, int idx)
        {
            return (int)ParseLittleEndian(dd, idx, 2);
        }

        public static long R(byte[] dd, int idx)
        {
            return ParseLittleEndian(dd, idx, 8);
        }

        /// <summary>
        /// Reads one byte from y as 0..255; the mask undoes sign extension.
        /// </summary>
        internal int m()
        {
            return (this.y.F() & 0xff);
        }

        internal int A()
        {
            // C# evaluates operands left to right, so the first m() call supplies the low byte.
            // Swapping the operands would byte-swap every value.
            return (this.m() | (this.m() << 8));
        }

        internal int w()
        {
            // Four-byte read made of two A() calls. The result is a signed int, so callers that
            // need sizes or offsets mask it with 0xffffffffL.
            return (this.A() | (this.A() << 0x10));
        }

        internal long P()
        {
            // Eight-byte read from two w() calls. Each half is masked so the low half's sign bit
            // does not spill into the high half.
            return ((((long)this.w()) & 0xffffffffL) | ((((long)this.w()) & 0xffffffffL) << 0x20));
        }

        /// <summary>
        /// Reads p bytes and decodes them as a name or comment. It uses DO when wide is true
        /// (callers pass flag bit 0x800), otherwise the encoding in lbv, or De when lbv is empty. y
        /// advances by p bytes.
        /// </summary>
        internal string Q(int p, bool wide)
        {
            byte[] buf = new byte[p];
            this.y.g(buf, 0, buf.Length);
            if (wide)
            {
                return Xas.DO(buf);
            }
            if (!this.lbv.Equals(""))
            {
                return Xas.bA(buf, this.lbv);
            }
            return Xas.De(buf);
        }

        /// <summary>
        /// Asynchronous form of Q that reads through y.U instead of y.g.
        /// </summary>
        internal async Task<string> s(int p, bool wide)
        {
            byte[] buf = new byte[p];
            await this.y.U(buf, 0, buf.Length);
            if (wide)
            {
                return Xas.DO(buf);
            }
            if (!this.lbv.Equals(""))
            {
                return Xas.bA(buf, this.lbv);
            }
            return Xas.De(buf);
        }

        /// <summary>
        /// Reads the Zip64 end records, given the position of the ordinary end record's signature.
        /// The 20-byte Zip64 locator sits just before that record, so the search moves backwards
        /// one byte at a time from there. It gives up below zero or more than 65557 bytes (a
        /// 22-byte end record plus a 65535-byte comment) from the end. It sets lbz and lbu from the
        /// Zip64 end record.
        /// </summary>
        internal void Q(long EOCD_Start)
        {
            // The +1 offsets the decrement at the top of the loop, so the first probe is exactly
            // EOCD_Start - 20.
            long num = EOCD_Start - 20L + 1L;
            do
            {
                num -= 1L;
                if (num < 0L || (this.y.s() - num) > 0x10015L)
                {
                    throw new Xal(0x65, "The central directory was not found.");
                }
                this.y.A(num);
            }
            while (this.w() != 0x7064b50);
            // The locator's disk holding the Zip64 end record must be 0. That record's 8-byte
            // offset follows.
            if (this.w() != 0)
            {
                throw new Xal(0x65, "Archives spanning multiple disks are not supported.");
            }
            long zOC = this.P();
            // The total disk count must be 1 unless the archive was opened as multi-part.
            if (!this.multiPartArchive && (this.w() != 1))
            {
                throw new Xal(0x65, "Archives spanning multiple disks are not supported.");
            }
            this.y.A(zOC);
            int num5 = this.w();
            if (num5 != 0x6064b50)
            {
                throw new Xal(0x65, "The Zip64 central directory was not found.");
            }
            // Skips the record size and version-made-by. The version needed is then checked
            // against 45 for single-part archives.
            this.P();
            this.A();
            int vERSION = this.A();
            if (!this.multiPartArchive && (vERSION > 0x2d))
            {
                throw new Xal(0x65, "The archive was created using an unsupported version of Zip.");
            }
            // One 8-byte read covers both 4-byte disk numbers, so a nonzero value in either one
            // fails.
            long num2 = this.P();
            if (num2 != 0L)
            {
                throw new Xal(0x65, "Archives spanning multiple disks are not supported.");
            }
            // Skips the entries-on-this-disk count; the total count follows.
            this.P();
            long entryCount = this.P();
            // Each central header needs at least 46 bytes, so a count above length/46 cannot fit.
            // For example, a 4600-byte input allows at most 100 entries.
            if ((entryCount < 0L) || (entryCount > int.MaxValue) || (entryCount > (this.y.s() / 46L)))
            {
                throw new Xal(0x65, "Invalid number of entries in the Zip64 central directory.");
            }
            this.lbz = (int)entryCount;
            // Skips the central directory size. The last field read is the directory offset.
            this.P();
            this.lbu = this.P();
        }

        /// <summary>
        /// Tag 1 is the Zip64 extended-information record. It is removed from lcb as it is
        /// returned.
        /// </summary>
        private byte[] ExtractZip64Extra() => this.FindExtraField(this.lcb, 1, true);

        /// <summary>
        /// Walks extra-field records, each a 2-byte tag plus a 2-byte length, and returns a copy of
        /// the data of the first record whose tag matches. It returns an empty array when nothing
        /// matches or b is empty. With remove set, lcb is rebuilt as b minus that record, header
        /// included. Example: for b = 01 00 08 00 followed by 8 data bytes and tag 1, it returns
        /// the 8 bytes and leaves lcb empty.
        /// </summary>
        private byte[] FindExtraField(byte[] b, int tag, bool remove)
        {
            int num;
            if (b.Length == 0)
            {
                return new byte[0];
            }
            if (b.Length < 4)
            {
                throw new Xal(0x65, "Invalid format for extra data.");
            }

            // Each step adds the 4-byte header to the stored length, so the loop ends exactly on
            // b.Length only for well-formed data. An overshoot trips the header check below.
            for (num = 0; num != b.Length; num += (4 + j(b, num + 2)))
            {
                if (b.Length < (num + 4))
                {
                    throw new Xal(0x65, "Invalid format for extra data.");
                }
                int num2 = j(b, num);
                int count = j(b, num + 2);
                if (num2 == tag)
                {
                    byte[] destinationArray = new byte[count];
                    if (((num + 4) + count) > b.Length)
                    {
                        throw new Xal(0x65, "Unexpected end to extra data.");
                    }
                    System.Array.Copy(b, num + 4, destinationArray, 0, destinationArray.Length);
                    if (!remove)
                    {
                        return destinationArray;
                    }
                    // Copies the bytes before the record, then the bytes after it, closing the
                    // gap.
                    this.lcb = new byte[b.Length - (destinationArray.Length + 4)];
                    System.Array.Copy(b, 0, this.lcb, 0, num);
                    System.Array.Copy(b, (num + 4) + destinationArray.Length, this.lcb, num, this.lcb.Length - num);
                    return destinationArray;
                }
            }

            return new byte[0];
        }

        /// <summary>
        /// Moves an entry's Zip64 values from its extra field into the entry and strips the record
        /// from the stored extra data, so the rewriters can emit a freshly sized Zip64 record. Only
        /// fields whose 32-bit copy holds 0xffffffff are read, in the order uncompressed size,
        /// compressed size, header offset, each taking 8 bytes. Example: if only the offset is
        /// saturated, it comes from bytes 0..7. A placeholder with no record makes R throw an
        /// IOException.
        /// </summary>
        private void ApplyZip64Extra(Xlj e)
        {
            byte[] sourceArray = e.Xf();
            this.lcb = sourceArray;
            byte[] buffer = this.ExtractZip64Extra();
            sourceArray = this.lcb;
            e.UJ(sourceArray);

            if (buffer.Length != 0)
            {
                // Marks the entry as carrying Zip64 data whenever the record exists, whether or
                // not any field uses it.
                e.g(true);
            }
            int startIndex = 0;
            if (e.j() == 0xffffffffL)
            {
                e.t(R(buffer, startIndex));
                startIndex += 8;
            }
            if (e.b() == 0xffffffffL)
            {
                e.c(R(buffer, startIndex));
                startIndex += 8;
            }
            if (e.Xs() == 0xffffffffL)
            {
                e.UE(R(buffer, startIndex));
                startIndex += 8;
            }
        }

        /// <summary>
        /// Reads a local header's Zip64 record, which must hold exactly two 8-byte values: the
        /// uncompressed size, then the compressed size. Any other length throws. The values are
        /// returned in a placeholder entry.
        /// </summary>
        private Xlj ParseLocalZip64Extra(byte[] buf)
        {
            Xlj xlj = new Xlj("dummy");
            this.lcb = buf;
            byte[] dd = this.ExtractZip64Extra();
            int startIndex = 0;
            xlj.t(R(dd, startIndex));
            startIndex += 8;
            xlj.c(R(dd, startIndex));
            startIndex += 8;
            if (startIndex != dd.Length)
            {
                throw new Xal(0x65, "Invalid Zip64 Local Extra Data Header. [" + startIndex.ToString() + "]");
            }
            return xlj;
        }

        /// <summary>
        /// Scans backwards byte by byte from lCdOffset for a central header signature and returns
        /// its position, or -1 when none is found at or above 0. y is left after the last four
        /// bytes tested.
        /// </summary>
        internal long E(long lCdOffset)
        {
            long offset = lCdOffset;
            while (offset >= 0L)
            {
                this.y.A(offset);
                if (this.w() == 0x2014b50)
                {
                    return offset;
                }
                offset -= 1L;
            }
            return -1L;
        }

        /// <summary>
        /// Returns the offset of the jFileIndex-th local header signature, counting from zero, or
        /// -1 when there are too few. It scans from the start of the input up to 4 bytes short of
        /// y's position on entry. After a match it skips 4 more bytes (plus the loop's own step) so
        /// the matched signature cannot be counted again. The scan moves y, so callers save and
        /// restore its position.
        /// </summary>
        internal long d(int jFileIndex)
        {
            long num = this.y.Q();
            int num2 = -1;
            for (long i = 0L; i < (num - 4L); i += 1L)
            {
                this.y.A(i);
                if (this.w() == 0x4034b50)
                {
                    num2++;
                    if (num2 == jFileIndex)
                    {
                        return i;
                    }
                    i += 4L;
                }
            }
            return -1L;
        }

        /// <summary>
        /// Synchronous parse. It finds the end record by scanning backwards, reads the entry count,
        /// directory offset and comment, and switches to the Zip64 records when a field is
        /// saturated. It then reads one central header per entry into lbt. g repeats the same steps
        /// asynchronously, so a change to one must be copied to the other.
        /// </summary>
        internal void N()
        {
            // An end record without a comment is 22 bytes, so its latest possible start is length
            // - 22. The search stops once even a 65535-byte comment could not explain the distance
            // from the end.
            long num = this.y.s() - 22L;
            do
            {
                if ((num < 0L) || ((this.y.s() - num) > 0x10015L))
                {
                    throw new Xal(0x65, "The central directory was not found.");
                }
                this.y.A(num--);
            }
            while (this.w() != 0x6054b50);
            // w() has moved past the 4-byte signature, so subtracting 4 gives the record's start.
            // Fixed offsets are taken from there: 4 disk number, 10 total entries, 16 directory
            // offset, 20 comment length.
            long num4 = this.y.Q() - 4L;
            if (this.A() != 0)
            {
                throw new Xal(0x65, "Archives spanning multiple disks are not supported.");
            }
            this.y.A(num4 + 10L);
            this.lbz = this.A();
            this.y.A(num4 + 16L);
            this.lbu = this.w() & 0xffffffffL;
            // The values 0xffffffff and 0xffff are placeholders that send the parse to the Zip64
            // records, which then overwrite lbz and lbu.
            if ((this.lbu == 0xffffffffL) || (this.lbz == 0xffff))
            {
                this.lbs = true;
                this.Q(num4);
            }
            this.y.A(num4 + 20L);
            int num6 = this.A();
            if (num6 > 0)
            {
                this.lbw = this.Q(num6, false);
            }
            this.y.A(this.lbu);
            this.lbt = new Xlj[this.lbz];
            bool flag = false;
            // Central headers are read one after another from lbu. Each header's 46 fixed bytes
            // are followed by the name, extra data and comment, and reading all three leaves y at
            // the next header.
            for (int i = 0; i < this.lbz; i++)
            {
                long pos = this.y.Q();
                if (this.w() != 0x2014b50)
                {
                    // On the first bad signature (once per parse), searches backwards from just
                    // before the end record for a central header, adopts it as the new lbu and
                    // retries the same index. A second bad signature throws.
                    if (!flag)
                    {
                        flag = true;
                        long num45 = this.E(num);
                        if (num45 >= 0L)
                        {
                            this.lbu = num45;
                            this.y.A(this.lbu);
                            i--;
                            continue;
                        }
                    }
                    throw new Xal(0x65, "Wrong central directory signature.");
                }
                // Fixed header offsets: 6 version needed and 8 flags. Then come the method, the
                // DOS date-time, the CRC, the compressed and uncompressed sizes, the name, extra
                // and comment lengths, two skipped 2-byte fields, the external attributes, and at
                // 42 the local header offset.
                this.y.A(pos + 6L);
                int num9 = this.A();
                this.y.A(pos + 8L);
                int num11 = this.A();
                // Flag bit 0 marks encryption, and bit 11 (0x800) marks a UTF-8 name and comment.
                bool flag2 = (num11 & 1) == 1;
                bool flag3 = ((num11 & 0x800) == 0x800);
                int num13 = this.A();
                int num15 = this.w();
                int num16 = this.w();
                long num18 = this.w() & 0xffffffffL;
                long num19 = this.w() & 0xffffffffL;
                int num20 = this.A();
                int num22 = this.A();
                int num24 = this.A();
                this.A();
                this.A();
                int num27 = this.w();
                this.y.A(pos + 42L);
                long num29 = this.w() & 0xffffffffL;
                // A saturated 32-bit size or offset means the extra field holds the real value, so
                // Zip64 handling is switched on for the rest of the archive.
                if (((num29 == 0xffffffffL) || (num18 == 0xffffffffL)) || (num19 == 0xffffffffL))
                {
                    this.lbs = true;
                }
                // A zero local offset is expected only for the first entry. For later entries, or
                // after the signature recovery, the offset is found by counting local header
                // signatures from the start of the input.
                if ((num29 == 0L) && (flag || (i > 0)))
                {
                    long num30 = this.y.Q();
                    long num31 = this.d(i);
                    if (num31 >= 0L)
                    {
                        num29 = num31;
                    }
                    this.y.A(num30);
                }

                string fileName = this.Q(num20, flag3);
                Xlj e = new Xlj(fileName);
                // Method 0x63 is recorded through R(true) rather than x, so the method number is
                // not set from this field.
                if (num13 == 0x63)
                {
                    e.R(true);
                }
                else
                {
                    e.x(num13);
                }

                e.b(num16 & 0xffffffffL);
                e.t(num19);
                e.c(num18);
                e.Uc(num15);
                e.i(flag2);
                e.Ua(num11);
                e.UO(num9);
                e.UQ(num27);
                e.Ux(i);
                e.UE(num29);
                // The raw extra data is stored first. In Zip64 mode ApplyZip64Extra replaces it
                // with a stripped copy, but the tag searches below still use the unstripped
                // buffer.
                if (num22 > 0)
                {
                    byte[] buffer = new byte[num22];
                    this.y.g(buffer, 0, num22);
                    e.UJ(buffer);
                    if (this.lbs)
                    {
                        this.ApplyZip64Extra(e);
                    }
                    // When flag bit 6 (0x40) is set, the entry's 0x17 extra record is attached if
                    // present.
                    bool flag4 = (num11 & 0x40) != 0;
                    if (flag4)
                    {
                        byte[] dd = this.FindExtraField(buffer, 0x17, false);
                        if ((dd != null) && (dd.Length > 0))
                        {
                            e.UV(dd);
                        }
                    }
                    // Entries reporting O() get their 0x9901 record. One Xir is created on first
                    // need and shared by all such entries through x.
                    if (e.O())
                    {
                        byte[] buf = this.FindExtraField(buffer, 0x9901, false);
                        e.Uf(buf);
                        if (this.x == null)
                        {
                            this.x = new Xir();
                        }
                    }
                }
                if (num24 > 0)
                {
                    e.Uy(this.Q(num24, flag3));
                }
                this.lbt[i] = e;
            }
        }

        /// <summary>
        /// Asynchronous twin of N with the same checks in the same order; only the name, comment
        /// and extra reads are awaited. E, d and s call it to rebuild lbt after a rewrite or
        /// reload.
        /// </summary>
        internal async Task g()
        {
            long num = this.y.s() - 22L;
            do
            {
                if ((num < 0L) || ((this.y.s() - num) > 0x10015L))
                {
                    throw new Xal(0x65, "The central directory was not found.");
                }
                this.y.A(num--);
            }
            while (this.w() != 0x6054b50);

            long num4 = this.y.Q() - 4L;
            if (this.A() != 0)
            {
                throw new Xal(0x65, "Archives spanning multiple disks are not supported.");
            }
            this.y.A(num4 + 10L);
            this.lbz = this.A();
            this.y.A(num4 + 16L);
            this.lbu = this.w() & 0xffffffffL;
            if ((this.lbu == 0xffffffffL) || (this.lbz == 0xffff))
            {
                this.lbs = true;
                this.Q(num4);
            }
            this.y.A(num4 + 20L);
            int num6 = this.A();
            if (num6 > 0)
            {
                this.lbw = await this.s(num6, false);
            }

            this.y.A(this.lbu);
            this.lbt = new Xlj[this.lbz];
            bool flag = false;
            for (int i = 0; i < this.lbz; i++)
            {
                long pos = this.y.Q();
                if (this.w() != 0x2014b50)
                {
                    if (!flag)
                    {
                        flag = true;
                        long num46 = this.E(num);
                        if (num46 >= 0L)
                        {
                            this.lbu = num46;
                            this.y.A(this.lbu);
                            i--;
                            continue;
                        }
                    }
                    throw new Xal(0x65, "Wrong central directory signature.");
                }
                this.y.A(pos + 6L);
                int num9 = this.A();
                this.y.A(pos + 8L);
                int num11 = this.A();
                bool flag2 = (num11 & 1) == 1;
                bool flag3 = ((num11 & 0x800) == 0x800);
                int num13 = this.A();
                int num15 = this.w();
                int num16 = this.w();
                long num18 = this.w() & 0xffffffffL;
                long num19 = this.w() & 0xffffffffL;
                int num20 = this.A();
                int num22 = this.A();
                int num24 = this.A();
                this.A();
                this.A();
                int num27 = this.w();
                this.y.A(pos + 42L);
                long num29 = this.w() & 0xffffffffL;
                if (((num29 == 0xffffffffL) || (num18 == 0xffffffffL)) || (num19 == 0xffffffffL))
                {
                    this.lbs = true;
                }
                // As in N, a zero offset after the first entry is resolved by counting local
                // headers through d().
                if ((num29 == 0L) && (flag || (i > 0)))
                {
                    long num30 = this.y.Q();
                    long num31 = this.d(i);
                    if (num31 >= 0L)
                    {
                        num29 = num31;
                    }
                    this.y.A(num30);
                }
                string fileName = await this.s(num20, flag3);
                Xlj e = new Xlj(fileName);
                if (num13 == 0x63)
                {
                    e.R(true);
                }
                else
                {
                    e.x(num13);
                }

                e.b(num16 & 0xffffffffL);
                e.t(num19);
                e.c(num18);
                e.Uc(num15);
                e.i(flag2);
                e.Ua(num11);
                e.UO(num9);
                e.UQ(num27);
                e.Ux(i);
                e.UE(num29);
                if (num22 > 0)
                {
                    byte[] buffer = new byte[num22];
                    await this.y.U(buffer, 0, num22);

                    e.UJ(buffer);
                    if (this.lbs)
                    {
                        this.ApplyZip64Extra(e);
                    }
                    bool flag4 = (num11 & 0x40) != 0;
                    if (flag4)
                    {
                        byte[] dd = this.FindExtraField(buffer, 0x17, false);
                        if ((dd != null) && (dd.Length > 0))
                        {
                            e.UV(dd);
                        }
                    }
                    if (e.O())
                    {
                        byte[] buf = this.FindExtraField(buffer, 0x9901, false);
                        e.Uf(buf);
                        if (this.x == null)
                        {
                            this.x = new Xir();
                        }
                    }
                }
                if (num24 > 0)
                {
                    string extraData = await this.s(num24, flag3);

                    e.Uy(extraData);
                }
                this.lbt[i] = e;
            }
        }

        /// <summary>
        /// Fails once MH has set lbt to null.
        /// </summary>
        public Xlj k(int index)
        {
            return this.lbt[index];
        }

        /// <summary>
        /// Reports error to the owner through eW with the error code, the archive path and the
        /// entry index. ignore is the default placed in a one-element array that eW may change, and
        /// the error is thrown unless the array ends up true. VerifyLocalHeader passes true only
        /// for a DOS time mismatch.
        /// </summary>
        protected internal void R(bool ignore, Xal error, int fileIndex)
        {
            bool[] ignored = new bool[1];
            ignored[0] = ignore;
            this.owner.eW(error.U(), 0, fileIndex, this.D, ignored);
            if (!ignored[0])
            {
                throw error;
            }
        }

        /// <summary>
        /// Checks the local header at the entry's offset against the central-directory values and
        /// returns the offset of the entry's data: 30 fixed bytes plus the name and extra lengths.
        /// Example: a header at 100 with a 12-byte name and no extra data gives 142. Each mismatch
        /// goes through R, so the owner may let reading continue.
        /// </summary>
        private long VerifyLocalHeader(Xlj e, int jFileIndex)
        {
            long p = e.Xs();
            this.y.A(p);
            if (this.w() != 0x4034b50)
            {
                this.R(false, new Xal(0x65, "Wrong local header signature"), jFileIndex);
            }
            this.y.A(p + 6L);
            int num2 = this.A();
            if (e.P() != ((num2 & 1) == 1))
            {
                this.R(false, new Xal(0x65, "Encryption bit mismatch"), jFileIndex);
            }
            if (e.w() != this.A())
            {
                this.R(false, new Xal(0x65, "Compression method mismatch"), jFileIndex);
            }
            // A zero DOS time in the local header is not compared.
            long num3 = this.w();
            if ((num3 != 0L) && (e.Xj() != num3))
            {
                this.R(true, new Xal(0x65, "Dos time mismatch"), jFileIndex);
            }
            this.y.A(p + 0x1aL);
            int num5 = this.A();
            int num6 = this.A();
            long num7 = (((p + 30L) + num5) + num6);
            long num = 0L;
            long num4 = 0L;
            // With flag bit 3 set, the CRC and sizes sit in a trailing data descriptor, so the
            // local values are not checked.
            if ((num2 & 8) == 8)
            {
                return num7;
            }
            this.y.A(p + 14L);
            if (e.Q() != (this.w() & 0xffffffffL))
            {
                this.R(false, new Xal(0x65, "CRC mismatch"), jFileIndex);
            }
            long num8 = this.w() & 0xffffffffL;
            long num9 = this.w() & 0xffffffffL;
            if (num8 != 0xffffffffL)
            {
                num4 = num8;
            }
            if (num9 != 0xffffffffL)
            {
                num = num9;
            }
            // If either size is saturated, both real sizes come from the local Zip64 record that
            // follows the name.
            if ((num8 == 0xffffffffL) || (num9 == 0xffffffffL))
            {
                this.y.A((p + 30L) + num5);
                byte[] destinationArray = new byte[num6];
                for (int i = 0; i < num6; i++)
                {
                    destinationArray[i] = this.y.F();
                }
                Xlj xlj = this.ParseLocalZip64Extra(destinationArray);
                num4 = xlj.b();
                num = xlj.j();
            }
            if (num != e.j())
            {
                this.R(false, new Xal(0x65, "Decompressed size mismatch in local header"), jFileIndex);
            }
            if (num4 != e.b())
            {
                this.R(false, new Xal(0x65, "Compressed size mismatch in local header"), jFileIndex);
            }
            return num7;
        }

        /// <summary>
        /// Writes the low count bytes of v, least significant first. With v = -1 and count 4 it
        /// writes four 0xff bytes, the 32-bit placeholder.
        /// </summary>
        private void WriteLittleEndian(XQc xout, long v, int count)
        {
            for (int i = 0; i < count; i++)
            {
                xout.Mz((int)((byte)(v >> (8 * i))));
            }
        }

        /// <summary>
        /// Copies bytesToCopy bytes from inFile's current position to xout in chunks of at most
        /// 2000 bytes, through a reused buffer. A negative count means copy until the input runs
        /// short: the chunk is always 2000 and a short read ends the loop. A short read also ends a
        /// positive-count copy early. When tProgress is given, each chunk first checks Y() and
        /// returns at once if it is true, then awaits C(0).
        /// </summary>
        private async Task CopyBytes(XlQ inFile, XQc xout, long bytesToCopy, Xsl tProgress)
        {
            if (this.copyBuffer == null)
            {
                this.copyBuffer = new byte[0x7d0];
            }
            long num = bytesToCopy;
            while (num != 0L)
            {
                if (tProgress != null)
                {
                    if (tProgress.Y())
                    {
                        return;
                    }
                    await tProgress.C(0);
                }
                // Example: 4500 bytes are copied as 2000, 2000 and 500.
                int num2 = (num <= 0x7d0L) && (num > -1L) ? ((int)num) : 0x7d0;

                int num4 = await inFile.U(this.copyBuffer, 0, num2);

                await xout.fC(this.copyBuffer, 0, num4);

                num = num4 == num2 ? (num - num2) : 0L;
            }
        }

        /// <summary>
        /// Rewrites the archive without the entries flagged in del. The first pass copies or skips
        /// each entry's local region and records new offsets in newCdir. It assumes entries lie in
        /// lbt order, each region ending at the next entry's offset and the last one ending at lbu.
        /// The second pass copies the kept central headers with new offsets and a rebuilt Zip64
        /// field. The end records are then copied with patched counts, sizes and offsets, and the
        /// file is replaced and reparsed.
        /// </summary>
        public async Task E(bool[] del, Xsl tProgress)
        {
            // Only archives for which y.l() is true are rewritten, since the result replaces the
            // file at D.
            if (!this.y.l())
            {
                throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
            }
            XQu uri = XQu.A("ipwz", "tmp");
            XQc xout = new XQc(uri);
            this.y.A(0L);
            long[] newCdir = new long[this.lbt.Length];
            long newCdoff = 0L;
            int loEntriesWritten = 0;
            for (int j = 0; j < this.lbt.Length; j++)
            {
                long count;
                // Example: entries at offsets 0 and 500 with lbu at 900 give regions of 500 and
                // 400 bytes.
                if (j == (this.lbt.Length - 1))
                {
                    count = this.lbu - this.lbt[j].Xs();
                }
                else
                {
                    count = this.lbt[j + 1].Xs() - this.lbt[j].Xs();
                }
                // When m() is true, w may change the deletion choice for entry j before it is
                // applied.
                if (tProgress.m())
                {
                    bool[] deleted = new bool[] { del[j] };
                    tProgress.w(j, deleted);
                    del[j] = deleted[0];
                }
                if (!del[j])
                {
                    loEntriesWritten++;
                    await this.CopyBytes(this.y, xout, count, tProgress);
                    // If Y() turned true during the copy, the partial output is closed and Ha() is
                    // called on the temporary file. The archive at D has not been written at this
                    // point.
                    if (tProgress.Y())
                    {
                        xout.MH();
                        uri.Ha();
                        return;
                    }
                    else
                    {
                        newCdir[j] = newCdoff;
                        newCdoff += count;
                    }
                }
                else
                {
                    // Deleted data is skipped rather than read, in steps of at most 1000000000
                    // because E takes an int.
                    long num5 = count;
                    int num6 = 1000000000;
                    while (num5 > num6)
                    {
                        this.y.E(num6);
                        num5 -= num6;
                    }
                    this.y.E((int)num5);
                }
                if (tProgress.m())
                {
                    ((Xff)tProgress).t(j);
                }
            }
            // After the first pass y sits at lbu, the first central header. num2 adds up the new
            // central directory's size.
            int num2 = 0;
            for (int i = 0; i < this.lbt.Length; i++)
            {
                long pos = this.y.Q();
                // The name, comment and extra lengths sit at header offsets 28, 32 and 30. y is
                // returned to the header start before copying.
                this.y.A(pos + 0x1cL);
                int num19 = this.A();
                this.y.A(pos + 0x20L);
                int num20 = this.A();
                this.y.A(pos + 30L);
                int num21 = this.A();
                this.y.A(pos);
                if (del[i])
                {
                    // A deleted entry's header is skipped: 46 fixed bytes plus its three variable
                    // parts.
                    this.y.E(0x2e);
                    this.y.E((num19 + num20) + num21);
                }
                else
                {
                    // Size of the new Zip64 field: 8 bytes for each value above 0xfffffffe, plus a
                    // 4-byte tag-and-length header. Example: if only the new offset is large, the
                    // field takes 8 + 4 = 12 bytes.
                    int count = 0;
                    if (this.lbt[i].b() > 0xfffffffeL)
                    {
                        count += 8;
                    }
                    if (this.lbt[i].j() > 0xfffffffeL)
                    {
                        count += 8;
                    }
                    if (newCdir[i] > 0xfffffffeL)
                    {
                        count += 8;
                    }
                    if (count > 0)
                    {
                        count += 4;
                    }

                    // Copies the 30 bytes from the signature through the name length. It then
                    // writes an extra length that counts the new Zip64 field plus the stored extra
                    // data, which ApplyZip64Extra has already stripped of the old field.
                    await this.CopyBytes(this.y, xout, 30L, null);
                    this.WriteLittleEndian(xout, count + this.lbt[i].Xf().Length, 2);

                    // Skips the old extra length, copies the comment length, disk number and both
                    // attribute fields, and then writes the new 4-byte local offset.
                    this.y.E(2);
                    await this.CopyBytes(this.y, xout, 10L, null);
                    if (newCdir[i] > 0xfffffffeL)
                    {
                        this.WriteLittleEndian(xout, -1L, 4);
                    }
                    else
                    {
                        this.WriteLittleEndian(xout, newCdir[i], 4);
                    }

                    this.y.E(4);
                    await this.CopyBytes(this.y, xout, num19, null);

                    // Zip64 values go in the order uncompressed size, compressed size, offset,
                    // each written only when it is above 0xfffffffe.
                    if (count > 0)
                    {
                        this.WriteLittleEndian(xout, 1L, 2);
                        this.WriteLittleEndian(xout, count - 4, 2);
                        if (this.lbt[i].j() > 0xfffffffeL)
                        {
                            this.WriteLittleEndian(xout, this.lbt[i].j(), 8);
                        }
                        if (this.lbt[i].b() > 0xfffffffeL)
                        {
                            this.WriteLittleEndian(xout, this.lbt[i].b(), 8);
                        }
                        if (newCdir[i] > 0xfffffffeL)
                        {
                            this.WriteLittleEndian(xout, newCdir[i], 8);
                        }
                    }
                    xout.Mz(this.lbt[i].Xf());
                    this.y.E(num21);
                    await this.CopyBytes(this.y, xout, num20, null);
                    // Counts 46 fixed bytes plus the name, comment, stored extra data and the new
                    // Zip64 field.
                    num2 += ((0x2e + num19) + num20) + this.lbt[i].Xf().Length + count;
                }
            }
            // The record after the central directory is either a Zip64 end record or the ordinary
            // end record. Finding the Zip64 one turns Zip64 writing on.
            int num3 = this.w();
            if (num3 == 0x6064b50)
            {
                this.lbs = true;
            }
            // Writes the signature and copies 20 bytes (record size, versions, disk numbers). It
            // then writes the entry counts, directory size and offset, and skips the old 32 bytes.
            // Next it copies the locator's signature and disk field, writes the new end-record
            // position right after the new directory, copies the disk total, and reads the next
            // signature.
            if (this.lbs)
            {
                this.v(num3, xout);
                await this.CopyBytes(this.y, xout, 0x14L, null);
                this.WriteLittleEndian(xout, loEntriesWritten, 8);
                this.WriteLittleEndian(xout, loEntriesWritten, 8);
                this.WriteLittleEndian(xout, num2, 8);
                this.WriteLittleEndian(xout, newCdoff, 8);
                this.y.E(0x20);
                await this.CopyBytes(this.y, xout, 8L, null);
                this.WriteLittleEndian(xout, newCdoff + num2, 8);
                this.y.E(8);
                await this.CopyBytes(this.y, xout, 4L, null);
                num3 = this.w();
            }
            // Writes the ordinary end record: signature, copied disk fields, entry counts capped
            // at 0xffff, directory size, and the offset (0xffffffff in Zip64 mode). The old 12
            // bytes of counts, size and offset are skipped, and the rest, including the comment,
            // is copied to the end.
            this.v(num3, xout);
            await this.CopyBytes(this.y, xout, 4L, null);
            int _v1 = loEntriesWritten;
            if (_v1 > 0xfffe)
            {
                _v1 = 0xffff;
            }
            for (int i = 0; i < 2; i++)
            {
                this.WriteLittleEndian(xout, _v1, 2);
            }
            this.WriteLittleEndian(xout, num2, 4);
            if (this.lbs)
            {
                this.WriteLittleEndian(xout, -1L, 4);
            }
            else
            {
                this.WriteLittleEndian(xout, newCdoff, 4);
            }
            this.y.E(12);
            await this.CopyBytes(this.y, xout, -1L, null);
            // y is closed before the file at D is replaced. When tProgress.l() is false, Ha() on
            // the target must return true, or an IOException is thrown with the temporary file
            // left in place.
            xout.MH();
            this.y.i();
            bool flag = tProgress.l();
            XQu file = new XQu(this.D);
            if (!flag && !file.Ha())
            {
                throw new System.IO.IOException(string.Concat("Unable to overwrite file ", this.D, "."));
            }
            // Reopens the new file and reparses it so that lbt, lbu and lbz describe the new
            // layout.
            this.ReplaceFile(uri, file, flag);
            this.y = new XlQ(file, "r");
            await this.g();
        }

        /// <summary>
        /// Rewrites the archive, replacing each entry flagged in modified with data described by
        /// files[j]; unflagged entries are copied as in E. A flagged entry whose name matches keeps
        /// its compressed bytes under a new local header built from the file's metadata. Otherwise
        /// tProgress.O produces the new entry through the writer. The central directory is then
        /// written from the entries rather than copied, and the end records are patched as in E.
        /// </summary>
        public async Task d(bool[] modified, XQV files, Xsl tProgress)
        {
            if (!this.y.l())
            {
                throw new System.IO.IOException("Delete is not currently supported for in-memory archives.");
            }
            XQu uri = XQu.A("ipwz", "tmp");
            XQc xout = new XQc(uri);
            this.y.A(0L);
            long[] newCdir = new long[this.lbt.Length];
            long newCdoff = 0L;
            int entriesWritten = 0;
            for (int j = 0; j < this.lbt.Length; j++)
            {
                long count;
                if (j == (this.lbt.Length - 1))
                {
                    count = this.lbu - this.lbt[j].Xs();
                }
                else
                {
                    count = this.lbt[j + 1].Xs() - this.lbt[j].Xs();
                }
                if (!modified[j])
                {
                    entriesWritten++;
                    await this.CopyBytes(this.y, xout, count, tProgress);
                    if (tProgress.Y())
                    {
                        xout.MH();
                        uri.Ha();
                        return;
                    }
                    newCdir[j] = newCdoff;
                    newCdoff += count;
                    continue;
                }
                entriesWritten++;
                // The old local region is skipped in steps of 100000000 before new data is written
                // in its place.
                long remaining = count;
                int step = 100000000;
                while (remaining > step)
                {
                    this.y.E(step);
                    remaining -= step;
                }
                this.y.E((int)remaining);
                // A new writer is created for each replaced entry and writes straight into the
                // temporary output. IJ(true) is forced when k() exceeds 4200000000 or the WH()
                // list reaches 65534 items, which are just under the 32-bit and 16-bit limits.
                Xly writer = new Xly((XQP)xout, tProgress.b(), this.lbv);
                writer.IT(false);
                if (((Xff)tProgress).k() > 4200000000L)
                {
                    writer.IJ(true);
                }
                if (tProgress.WH().Count >= 65534)
                {
                    writer.IJ(true);
                }
                bool recompress = false;
                // A different name forces the full O() path, while an equal name reuses the
                // compressed data.
                if (!((Xfa)files[j]).nH().Equals(this.lbt[j].d()))
                {
                    recompress = true;
                }
                Xlj entry = null;
                if (!recompress)
                {
                    Xsa source = (Xsa)files[j];
                    // The entry handed to the writer comes from XP() on the old entry, with the
                    // source record's metadata applied by CopyEntryInfo.
                    entry = (Xlj)this.lbt[j].XP();
                    this.CopyEntryInfo(source, entry);
                    long headerOffset = this.lbt[j].Xs();
                    long compressedSize = this.lbt[j].b();
                    // The data follows the local header, its name and extra field.
                    this.y.A(headerOffset + 26);
                    long dataOffset = headerOffset + 30 + this.A() + this.A();
                    await writer.Ip(entry);
                    this.y.A(dataOffset);
                    await this.CopyBytes(this.y, xout, compressedSize, tProgress);
                    // Moves y to the end of the old region, since the raw copy leaves it right
                    // after the compressed data.
                    this.y.A(headerOffset + count);
                    await writer.c();
                }
                else
                {
                    entry = await tProgress.O(((Xfa)files[j]).nB(), ((Xfa)files[j]).nH(), ((Xfa)files[j]).na(), ((Xfa)files[j]).nf(), ((Xfa)files[j]).nK(), Xac.F(((Xfa)files.s(j)).nM()), (Xle)writer, ((Xfa)files[j]).nJ(), ((Xfa)files[j]).np(), ((Xfa)files[j]).nV(), ((Xfa)files[j]).nW(), ((Xfa)files[j]).nr(), ((Xfa)files[j]).nS());
                    if (entry != null) ((Xfa)tProgress.WH()[j]).s(entry.Q());
                }
                // newCdoff advances by the compressed size, the 30-byte local header with its name
                // and extra data, 20 more bytes when m() is true, and the entry's Xs() and XT()
                // values.
                if (!tProgress.Y())
                {
                    this.lbt[j] = entry;
                    newCdir[j] = newCdoff;
                    newCdoff += entry.b();
                    newCdoff += 30 + this.EncodeName(this.lbt[j].d()).Length + this.lbt[j].Xf().Length + (this.lbt[j].m() ? 20 : 0);
                    newCdoff += entry.Xs();
                    newCdoff += entry.XT();
                }
                else
                {
                    xout.MH();
                    uri.Ha();
                    return;
                }
            }
            int cdSize = 0;
            // Each central header is written from the entry's fields. y is still moved across the
            // old header, so that it ends at the record after the old directory, where the end
            // records are copied from.
            for (int i = 0; i < this.lbt.Length; i++)
            {
                Xlj entry = this.lbt[i];
                int extraLength = 0;
                int method = entry.w();
                this.v(0x2014b50, xout);
                this.k(entry.XQ(), xout);
                this.k(entry.XQ(), xout);
                this.k(this.GetFlags(entry), xout);
                this.k(method, xout);
                // The DOS date-time and CRC come next, then the sizes, each written as 0xffffffff
                // when above 0xfffffffe.
                this.v(entry.Xj(), xout);
                this.v((int)entry.Q(), xout);
                long compressedSize = entry.b();
                if (compressedSize > 0xfffffffeL)
                {
                    this.v(-1, xout);
                    extraLength += 8;
                }
                else
                {
                    this.v((int)compressedSize, xout);
                }
                long uncompressedSize = entry.j();
                if (uncompressedSize > 0xfffffffeL)
                {
                    this.v(-1, xout);
                    extraLength += 8;
                }
                else
                {
                    this.v((int)uncompressedSize, xout);
                }
                if (newCdir[i] > 0xfffffffeL)
                {
                    extraLength += 8;
                }
                if (extraLength > 0)
                {
                    extraLength += 4;
                }
                byte[] name = this.EncodeName(entry.d());
                this.k(name.Length, xout);
                byte[] extra = entry.Xf();
                this.k(extra.Length + extraLength, xout);
                byte[] comment = this.EncodeName(entry.Xa());
                this.k(comment.Length, xout);
                // Disk number 0, then internal attributes of 1 or 0 from Xl().
                this.k(0, xout);
                this.k(entry.Xl() ? 1 : 0, xout);
                // A name ending in '/' must have attribute bit 0x10 set. Otherwise the rewrite
                // stops with an IOException before the file is replaced.
                if (entry.d().EndsWith("/", System.StringComparison.Ordinal) && (entry.Xw() & 16) == 0)
                {
                    throw new System.IO.IOException("Mismatch in directory attribute.");
                }
                this.v(entry.Xw(), xout);
                if (newCdir[i] > 0xfffffffeL)
                {
                    this.v(-1, xout);
                }
                else
                {
                    this.v((int)newCdir[i], xout);
                }
                await xout.fC(name, 0, name.Length);
                // Reads the old header's name, comment and extra lengths and steps past its fixed
                // part and name, keeping pace with what was written.
                long pos = this.y.Q();
                this.y.A(pos + 28L);
                int oldNameLength = this.A();
                this.y.A(pos + 32L);
                int oldCommentLength = this.A();
                this.y.A(pos + 30L);
                int oldExtraLength = this.A();
                this.y.A(pos + 42L);
                this.y.E(4);
                this.y.E(oldNameLength);
                if (extraLength > 0)
                {
                    this.WriteLittleEndian(xout, 1L, 2);
                    this.WriteLittleEndian(xout, extraLength - 4, 2);
                    if (this.lbt[i].j() > 0xfffffffeL)
                    {
                        this.WriteLittleEndian(xout, this.lbt[i].j(), 8);
                    }
                    if (this.lbt[i].b() > 0xfffffffeL)
                    {
                        this.WriteLittleEndian(xout, this.lbt[i].b(), 8);
                    }
                    if (newCdir[i] > 0xfffffffeL)
                    {
                        this.WriteLittleEndian(xout, newCdir[i], 8);
                    }
                }
                xout.Mz(this.lbt[i].Xf());
                this.y.E(oldExtraLength);
                this.y.E(oldCommentLength);
                xout.Mz(comment);
                // Uses the same size arithmetic as E: 46 fixed bytes plus the name, comment,
                // stored extra data and Zip64 field.
                cdSize += 46 + name.Length + comment.Length + this.lbt[i].Xf().Length + extraLength;
            }
            // Unlike in E, the 24 copied bytes include the Zip64 end record's signature. The
            // fields written after them match E's.
            if (this.lbs)
            {
                await this.CopyBytes(this.y, xout, 24L, null);
                this.WriteLittleEndian(xout, entriesWritten, 8);
                this.WriteLittleEndian(xout, entriesWritten, 8);
                this.WriteLittleEndian(xout, cdSize, 8);
                this.WriteLittleEndian(xout, newCdoff, 8);
                this.y.E(32);
                await this.CopyBytes(this.y, xout, 8L, null);
                this.WriteLittleEndian(xout, newCdoff + cdSize, 8);
                this.y.E(8);
                await this.CopyBytes(this.y, xout, 4L, null);
            }
            // Copies the end record's signature and disk fields (8 bytes) before the patched
            // counts are written.
            await this.CopyBytes(this.y, xout, 8L, null);
            int entryCount = entriesWritten;
            if (entryCount > 0xfffe)
            {
                entryCount = 0xffff;
            }
            for (int i = 0; i < 2; i++)
            {
                this.WriteLittleEndian(xout, entryCount, 2);
            }
            this.WriteLittleEndian(xout, cdSize, 4);
            if (this.lbs)
            {
                this.WriteLittleEndian(xout, -1L, 4);
            }
            else
            {
                this.WriteLittleEndian(xout, newCdoff, 4);
            }
            this.y.E(12);
            await this.CopyBytes(this.y, xout, -1L, null);
            xout.MH();
            this.y.i();
            XQu file = new XQu(this.D);
            bool flag = tProgress.l();
            if (!flag && !file.Ha())
            {
                throw new System.IO.IOException(string.Concat("Unable to overwrite file ", this.D, "."));
            }
            // Replaces the file and reparses, as in E.
            this.ReplaceFile(uri, file, flag);
            this.y = new XlQ(file, "r");
            await this.g();
        }

        /// <summary>
        /// Overwrites the entry's metadata with the values held by the source record, so the
        /// rewritten headers show them while the compressed data is reused unchanged.
        /// </summary>
        private void CopyEntryInfo(Xsa fsrc, Xlj xe)
        {
            xe.b(fsrc.nn());
            xe.t(fsrc.nI());
            xe.c(fsrc.nG());
            xe.Up(Xac.F(fsrc.nM()));
            xe.U(fsrc.nB());
            xe.UQ(fsrc.na());
            xe.Uy(fsrc.nf());
            xe.E(fsrc.nW());
            xe.d(fsrc.nJ());
        }

        /// <summary>
        /// With doMove set, the temporary file is copied over the destination and then deleted;
        /// otherwise fuSrc.b(fuDest) is used.
        /// </summary>
        private void ReplaceFile(XQu fuSrc, XQu fuDest, bool doMove)
        {
            if (doMove)
            {
                System.IO.File.Copy(fuSrc.HJ(), fuDest.HJ(), true);
                System.IO.File.Delete(fuSrc.HJ());
            }
            else
            {
                fuSrc.b(fuDest);
            }
        }

        /// <summary>
        /// Returns the entry's stored flags when Xi() holds them. A value of -1 means none are
        /// stored, and then only bit 0 is set, for encrypted entries.
        /// </summary>
        private int GetFlags(Xlj xe)
        {
            if (xe.Xi() != -1)
            {
                return xe.Xi();
            }
            int num = 0;
            if (xe.P())
            {
                num |= 1;
            }
            return num;
        }

        /// <summary>
        /// Writes the low 16 bits of v, low byte first.
        /// </summary>
        protected internal void k(int v, XQc xout)
        {
            xout.Mz((int)((byte)v));
            xout.Mz((int)((byte)(v >> 8)));
        }

        /// <summary>
        /// Writes 32 bits as two 16-bit halves, so 0x12345678 goes out as 78 56 34 12.
        /// </summary>
        protected internal void v(int v, XQc xout)
        {
            this.k(v, xout);
            this.k(v >> 0x10, xout);
        }

        /// <summary>
        /// Encodes a name or comment for writing, using the encoding in lbv or DT when lbv is
        /// empty. An Xal from the encoder becomes an IOException that names the encoding.
        /// </summary>
        private byte[] EncodeName(string str)
        {
            try
            {
                if (this.lbv.Equals(""))
                {
                    return Xas.DT(str);
                }
                return Xas.bP(str, this.lbv);
            }
            catch (Xal)
            {
                throw new System.IO.IOException("Invalid encoding " + this.lbv + ".");
            }
        }

        /// <summary>
        /// Opens a stream yielding an entry's decompressed bytes. After the local header check, an
        /// XlO over y covers exactly the compressed size from the data start. An encrypted entry is
        /// wrapped in one of three decryptors, chosen by O() and XX(). The method number from i()
        /// then selects the decoding wrapper, and each wrapper is given the CRC with the high bits
        /// masked off.
        /// </summary>
        public XQP i(int index)
        {
            if (this.lbt == null)
            {
                throw new Xal(0xc7, "Zip file has closed");
            }
            Xlj xlj = this.k(index);
            long num = this.VerifyLocalHeader(xlj, index);
            int num2 = xlj.i();
            XQP stream = new XlO(this.y, num, xlj.b());
            if (xlj.P())
            {
                // The password must be set through j beforehand; an empty one fails here, before
                // any decryption starts.
                if (this.lby.Length == 0)
                {
                    throw new Xal(0x69, "A password is required, but was not supplied.");
                }
                if (xlj.O())
                {
                    stream = new Xiy(stream, this.lby, xlj.XV(), xlj.b(), this.x);
                }
                else if (xlj.XX())
                {
                    stream = new XlX(stream, this.lby, xlj.b(), xlj.Q(), xlj.j());
                }
                else
                {
                    stream = new Xlb(stream, this.lby, xlj.Q(), xlj.Xj());
                }
            }
            // readAhead is passed to every decoder below as the opposite of h().
            bool readAhead = !xlj.h();
            switch (num2)
            {
                case 0:
                    return new XlP(stream, (int)(xlj.Q() & 0xffffffffL), readAhead);

                case 8:
                    return new XwT(stream, new Xwf(), 0x1000, (int)(xlj.Q() & 0xffffffffL), readAhead);

                case 9:
                    return new XwT(stream, new Xws(), 0x1000, (int)(xlj.Q() & 0xffffffffL), readAhead);

                case 0x62:
                    return new XwT(stream, new XwG(xlj.b()), 0x1000, (int)(xlj.Q() & 0xffffffffL), readAhead);

                case 12:
                    return new Xwk(stream, new Xww(), 0x1000, (int)(xlj.Q() & 0xffffffffL), readAhead);
            }
            // Any method number other than 0, 8, 9, 12 or 0x62 is refused.
            throw new Xal(0xc7, "Unsupported compression method");
        }

        /// <summary>
        /// Closes y unless l already has, and clears lbt so that later i calls fail.
        /// </summary>
        public virtual void MH()
        {
            if (!this.released)
            {
                this.y.i();
            }
            this.lbt = null;
        }

        /// <summary>
        /// Closes y while keeping the entries in memory, and records the file's HM() value. t or s
        /// can later reopen the file and reparse only if that value has changed. When y.l() is
        /// false, no timestamp is recorded.
        /// </summary>
        public void l()
        {
            this.y.i();
            this.released = true;
            if (!this.y.l())
            {
                return;
            }
            this.lastModified = new XQu(this.D).HM();
        }

        /// <summary>
        /// Ends the released state without reopening; if y was not released, it is closed instead.
        /// lastModified is cleared either way.
        /// </summary>
        public void j()
        {
            if (this.released)
            {
                this.released = false;
            }
            else
            {
                this.y.i();
            }
            this.lastModified = 0L;
        }

        /// <summary>
        /// Reopens the file at D and reparses it with N when its HM() differs from the recorded
        /// value. On IOException the new reader is closed before the exception is rethrown. Nothing
        /// happens when y.l() is false.
        /// </summary>
        public void t()
        {
            if (!this.y.l())
            {
                return;
            }
            this.released = false;
            XQu uri = new XQu(this.D);
            this.y = new XlQ(uri, "r");
            if (this.lastModified != new XQu(this.D).HM())
            {
                this.lbt = null;
                try
                {
                    this.N();
                }
                catch (System.IO.IOException)
                {
                    this.y.i();
                    throw;
                }
            }
        }

        /// <summary>
        /// Asynchronous form of t that reparses through g.
        /// </summary>
        public async Task s()
        {
            if (!this.y.l())
            {
                return;
            }
            this.released = false;
            XQu uri = new XQu(this.D);
            this.y = new XlQ(uri, "r");
            if (this.lastModified != new XQu(this.D).HM())
            {
                this.lbt = null;
                try
                {
                    await this.g();
                }
                catch (System.IO.IOException)
                {
                    this.y.i();
                    throw;
                }
            }
        }

        /// <summary>
        /// True when the archive file's HM() differs from the value l recorded. Always false when
        /// y.l() is false.
        /// </summary>
        public bool b()
        {
            if (!this.y.l())
            {
                return false;
            }
            return (this.lastModified != new XQu(this.D).HM());
        }
    }
}
