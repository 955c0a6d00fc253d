/*
 * Reads, extracts, writes, appends to and deletes from tar archives held in a file, in a supplied
 * stream, or in a compressed (.tar.gz) file that is first expanded into a temporary file.
 * ReadArchive walks the 512-byte header blocks through fs, keeping each parsed ipz80al header in
 * ft and a matching ipz80f entry at the same index in dm; extraction (q), deletion (c) and append
 * (b) work from the data offsets and sizes held in ft. Writing (l) goes the other way, building a
 * header per selected entry with CreateHeader and then streaming file data and zero padding. j, k
 * and g share fs, streamClosed, keepCurrentStream and archiveTimestamp, so k re-parses the archive
 * only when the file changed after j.
 */
using System;
using nsoftware.core.j2cs;
using System.IO;
using System.Collections;
using System.Security;
#pragma warning disable 1591

namespace nsoftware.core
{
    /// <summary>
    /// Besides the archive work it implements ipz80a6, whose m method receives progress from the
    /// ipz80bh decompressor through an ipz80bu adapter.
    /// </summary>
    internal class ipz80be : ipz80bz, ipz80s, ipz80a6
    {
        /// <summary>
        /// Byte source for the archive being read, appended to or trimmed; ReadArchive, k, b and c
        /// replace it, and ReadHeader and q use it with the offsets stored in ft.
        /// </summary>
        internal ipz80m fs;

        /// <summary>
        /// Parsed headers in archive order; index i here matches entry i in dm, because ReadArchive
        /// builds dm from ft in a single loop.
        /// </summary>
        internal j2cs.ipz80a ft;

        /// <summary>
        /// Selects .tar.gz handling: reading expands the archive into fx first, and c and b refuse
        /// to run.
        /// </summary>
        private bool compressed = false;
        /// <summary>
        /// Set by j in compressed mode; k then returns without reopening fs, and the next g calls
        /// fs.d() and clears it.
        /// </summary>
        private bool keepCurrentStream = false;
        /// <summary>
        /// Read back through the setfilepermissions setting; a(bool) raises error 131 for true.
        /// </summary>
        private bool setFilePermissions = false;

        /// <summary>
        /// Path of the temporary file DecompressArchive fills; compressed reads and k open this
        /// instead of u.
        /// </summary>
        internal string fx = "";

        /// <summary>
        /// True after j has called fs.d(), so the next g does not call it a second time.
        /// </summary>
        private bool streamClosed = false;
        /// <summary>
        /// The archive file's j() value recorded by j; k and IsArchiveModified compare it with the
        /// current value, and g resets it to 0.
        /// </summary>
        private long archiveTimestamp = 0L;
        /// <summary>
        /// Number of zero bytes l appends after the last entry; set through the extranullbytes
        /// setting, and 0 adds nothing.
        /// </summary>
        private int extraNullBytes = 0;

        /// <summary>
        /// Temporary files from CreateTempFile; av calls c() on each and then empties the list.
        /// </summary>
        private ArrayList tempFiles = new ArrayList();

        /// <summary>
        /// Holds an ipz80b6 raised by g(0) inside the m callback during decompression, so
        /// DecompressArchive can throw it once gc has returned.
        /// </summary>
        internal ipz80b6 gb = null;

        /// <summary>
        /// Decompressor instance, non-null while DecompressArchive is running so that o can forward
        /// to it.
        /// </summary>
        internal ipz80bh gc = null;

        public ipz80be(object listener, object owner)
            : base(owner)
        {
            // The listener is kept in k only when it is an ipz80t; any other object leaves k
            // unchanged.
            if (listener is ipz80t)
                ((ipz80aq)this).k = (ipz80t)listener;
        }

        public override void av(bool disposing)
        {
            // Errors from @as("") are swallowed so the temporary files are still processed.
            try
            {
                @as("");
            }
            catch (Exception)
            {
            }

            foreach (j2cs.ipz80n tempFile in (IEnumerable)tempFiles)
                tempFile.c();
            tempFiles.Clear();
        }

        /// <summary>
        /// Sends count bytes from buffer to a together with the archive name u and the running byte
        /// total s.
        /// </summary>
        public void s(byte[] buffer, int offset, int count)
        {
            a(buffer, count, ((ipz80aq)this).u, ((ipz80aq)this).s);
        }

        /// <summary>
        /// Collects bytes from fs.g() up to the first zero byte, one char per byte; a zero first
        /// byte yields "", which ReadHeader treats as an empty block, and -1 before any zero raises
        /// IOException.
        /// </summary>
        private string ReadNullTerminatedString()
        {
            string result = "";
            int ch;
            while ((ch = fs.g()) > 0)
                result = result + (char)(byte)ch;
            if (ch == -1)
                throw new System.IO.IOException("Expected null character not found.");
            return result;
        }

        /// <summary>
        /// Parses a tar octal field: digits '0' to '7' accumulate in base 8, spaces and NULs are
        /// passed over, anything else raises error 103. For example "0000644" followed by a NUL
        /// gives 6*64 + 4*8 + 4 = 420.
        /// </summary>
        private long ReadOctalField(long offset, int length)
        {
            long value = 0L;

            fs.b(offset);
            for (int index = 0; index < length; index++)
            {
                byte digit = (byte)fs.g();
                if (digit >= 48 && digit <= 55)
                    value = value * 8L + (long)(digit - 48);
                else if (digit != 32 && digit != 0)
                    throw new ipz80b6(103, "A numeric field in the header contains non-numeric data.");
            }
            return value;
        }

        /// <summary>
        /// Builds base-8 digits by repeated division, prepending each remainder; 420 gives
        /// remainders 4, 4, 6 and so "644". Zero returns "0" directly, since the loop would produce
        /// an empty string.
        /// </summary>
        private string ToOctalString(long value)
        {
            string result;
            if (value == 0L)
                return "0";
            result = "";
            while (value != 0L)
            {
                long quotient = value / 8L;
                result = (value - quotient * 8L) + result;
                value = quotient;
            }
            return result;
        }

        /// <summary>
        /// Finds where the next header starts: the 512-byte header plus size bytes of data, rounded
        /// up to a multiple of 512. With offset 0 and size 1000, end is 1512, remainder 488, so
        /// next is 1536. Returns -1 once that offset is not below fs.e(), which ends the scan in
        /// ReadArchive.
        /// </summary>
        private long NextHeaderOffset(long offset, long size)
        {

            long end = offset + 512L + size;
            long remainder = end % 512L;
            long next;
            if (remainder == 0L)
                next = end;
            else
                next = end + (512L - remainder);
            if (next >= fs.e())
                return -1L;
            else
                return next;
        }

        /// <summary>
        /// Fills length bytes with spaces, puts '0' at length-3 and a NUL at the end; for 8 bytes
        /// that is five spaces, '0', a space and a NUL, an octal zero used for both id fields.
        /// </summary>
        private byte[] CreateDefaultIdField(int length)
        {
            byte[] array = new byte[length];
            for (int index = 0; index < length; index++)
                array[index] = 32;
            array[length - 3] = 48;
            array[length - 1] = 0;
            return array;
        }

        /// <summary>
        /// Right-aligns the octal digits just before a trailing space, with spaces in front: 1000
        /// becomes "1750" at indexes 7 to 10 of a 12-byte field. More than length-1 digits raise
        /// IOException, so a 12-byte field holds values below 8^11.
        /// </summary>
        private byte[] CreateOctalField(long value, int length)
        {
            byte[] array = new byte[length];
            int index = 0;
            while (index < length - 1)
            {
                array[index] = 32;
                index++;
            }
            array[length - 1] = 32;
            String val = ToOctalString(value);
            if (val.Length > (length - 1))
                throw new System.IO.IOException("Value too large");
            j2cs.ipz80b.a(ipz80a0.d(val), 0, array, length - 1 - val.Length, val.Length);
            return array;
        }
        /// <summary>
        /// Tar checksum layout: up to six octal digits right-aligned ending at index 5, then a NUL
        /// at 6 and a space at 7; seven or more digits raise IOException.
        /// </summary>
        private byte[] CreateChecksumField(long checksum)
        {
            byte[] chksum = new byte[8];
            int index = 0;
            while (index < 8)
            {
                chksum[index] = 32;
                index++;
            }
            chksum[6] = 0;
            string val = ToOctalString(checksum);
            if (val.Length > 6)
                throw new System.IO.IOException("Checksum too large");
            j2cs.ipz80b.a(ipz80a0.d(val), 0, chksum, 6 - val.Length, val.Length);
            return chksum;
        }

        /// <summary>
        /// Sums every header byte as unsigned. CreateHeader calls it while bytes 148 to 155 are
        /// still zero, and the tar checksum counts that field as eight spaces, hence the added 8 *
        /// 32 = 256.
        /// </summary>
        internal long a(byte[] header)
        {
            long sum = 0L;
            for (int index = 0; index < header.Length; index++)
                sum += (long)header[index];
            return sum + 256L;
        }

        /// <summary>
        /// Lays out the 512-byte tar header: name at 0, mode from entry.f at 100, zero owner and
        /// group ids at 108 and 116, size at 124, modification time at 136 and checksum at 148.
        /// Every other byte stays zero, including the type flag of a plain file.
        /// </summary>
        private byte[] CreateHeader(ipz80al entry)
        {
            byte[] headerBytes = new byte[512];
            int index;
            for (index = 0; index < 512; index++)
                headerBytes[index] = 0;
            byte[] nameBytes = ipz80a0.d(entry.fr);
            j2cs.ipz80b.a(nameBytes, 0, headerBytes, 0, nameBytes.Length);
            j2cs.ipz80b.a(entry.f, 0, headerBytes, 100, 8);
            j2cs.ipz80b.a(CreateDefaultIdField(8), 0, headerBytes, 108, 8);
            j2cs.ipz80b.a(CreateDefaultIdField(8), 0, headerBytes, 116, 8);
            j2cs.ipz80b.a(CreateOctalField(entry.c, 12), 0, headerBytes, 124, 12);
            // entry.d is divided by 1000 because the write path stores milliseconds there while
            // the tar field holds seconds; headers parsed by ReadHeader keep seconds, and
            // ReadArchive and q multiply them back by 1000.
            j2cs.ipz80b.a(CreateOctalField(entry.d / 1000L, 12), 0, headerBytes, 136, 12);
            // The type flag at 156 is '2' for a symlink target in g, '1' for a hardlink target in
            // h and '5' for a directory; a symlink wins if both link names are set, and the link
            // name goes at 157.
            if (!entry.g.Equals(""))
            {
                headerBytes[156] = (byte)'2';
                byte[] symlinkBytes = ipz80a0.d(entry.g);
                j2cs.ipz80b.a(symlinkBytes, 0, headerBytes, 157, symlinkBytes.Length);
            }
            else if (!entry.h.Equals(""))
            {
                headerBytes[156] = (byte)'1';
                byte[] hardlinkBytes = ipz80a0.d(entry.h);
                j2cs.ipz80b.a(hardlinkBytes, 0, headerBytes, 157, hardlinkBytes.Length);
            }
            else if (entry.i)
                headerBytes[156] = (byte)'5';
            // The checksum must be taken last, after every other field is in place and while its
            // own field is still zero.
            long checksum = a(headerBytes);
            j2cs.ipz80b.a(CreateChecksumField(checksum), 0, headerBytes, 148, 8);
            return headerBytes;
        }

        public j2cs.ipz80a h()
        {
            return dm;
        }
        /// <summary>
        /// In compressed mode this only sets keepCurrentStream. For a file archive (no input stream
        /// i) it calls fs.d(), marks streamClosed and records the file's j() value so k can tell
        /// whether the archive changed in between; with a stream nothing happens.
        /// </summary>
        protected internal override void j()
        {
            if (compressed)
                keepCurrentStream = true;
            else if (((ipz80aq)this).i == null)
            {
                fs.d();
                streamClosed = true;
                archiveTimestamp = new j2cs.ipz80n(((ipz80aq)this).u).j();
            }
        }

        /// <summary>
        /// Skips fs.d() when j already called it (streamClosed without keepCurrentStream);
        /// otherwise calls it and clears keepCurrentStream. Either way the recorded timestamp is
        /// cleared, so a later IsArchiveModified compares against 0.
        /// </summary>
        protected internal void g()
        {
            if (streamClosed && !keepCurrentStream)
                streamClosed = false;
            else
            {
                fs.d();
                keepCurrentStream = false;
            }
            archiveTimestamp = 0L;
        }

        /// <summary>
        /// Resumes after j: a kept stream is left alone, an input stream i gets fs.b(0L), and a
        /// file archive is reopened read-only from fx or u. The archive is parsed again only when
        /// the file's j() value differs from the one j recorded and dd is not 1; if parsing fails,
        /// fs.d() is called on the new fs before the exception is rethrown.
        /// </summary>
        protected internal override void k()
        {
            streamClosed = false;
            if (keepCurrentStream)
                return;
            if (((ipz80aq)this).i != null)
                fs.b(0L);
            else
            {
                j2cs.ipz80n archiveFile = new j2cs.ipz80n(compressed ? fx : ((ipz80aq)this).u);
                fs = new ipz80m(archiveFile, "r");
                if (archiveTimestamp != new j2cs.ipz80n(((ipz80aq)this).u).j() && dd != 1)
                    try
                    {
                        ReadArchive();
                    }
                    catch (System.IO.IOException ex)
                    {
                        fs.d();
                        throw ex;
                    }
            }
        }

        /// <summary>
        /// Sets the input stream i; when it is non-null, ReadArchive, k and p read from it instead
        /// of the file u.
        /// </summary>
        public void b(j2cs.ipz80f stream)
        {
            ((ipz80aq)this).i = stream;
        }

        /// <summary>
        /// Sets di, which l writes to in place of a new file on u.
        /// </summary>
        public void a(j2cs.ipz80f stream)
        {
            di = stream;
        }

        /// <summary>
        /// Always false while keepCurrentStream is set; otherwise compares the recorded value with
        /// the file's current j() value.
        /// </summary>
        private bool IsArchiveModified()
        {
            if (keepCurrentStream)
                return false;
            else
                return archiveTimestamp != new j2cs.ipz80n(((ipz80aq)this).u).j();
        }

        public bool f()
        {
            return compressed;
        }

        /// <summary>
        /// Refused with error 125 while am() is true.
        /// </summary>
        public void b(bool value)
        {
            if (am())
                a(125, "Component is busy.");
            compressed = value;
        }

        public bool e()
        {
            return setFilePermissions;
        }

        /// <summary>
        /// Only false is accepted; true raises error 131 before the field is touched.
        /// </summary>
        public void a(bool value)
        {
            if (value)
                throw new ipz80b6(131, "Tar permissions not supported in .NET.");
            setFilePermissions = value;
        }

        /// <summary>
        /// Writes entry index of dm to output when it is non-null and, when r is set, also hands
        /// each written piece to a. Link entries get a header only; other entries pass the skip
        /// check, then get a header and, for plain files, their data plus padding to the next
        /// 512-byte boundary.
        /// </summary>
        private void WriteEntry(int index, j2cs.ipz80f output)
        {
            string path = ((ipz80f)dm.a(index)).j();
            ipz80al header = new ipz80al();
            header.fr = ((ipz80f)dm.a(index)).p();

            // An entry with a symlink target g() or a hardlink target l() is written as a header
            // with size 0 and no data.
            if (!(((ipz80f)dm.a(index)).g().Equals("") && ((ipz80f)dm.a(index)).l().Equals("")))
            {
                header.c = 0L;
                header.d = j2cs.ipz80b.a();
                header.g = ((ipz80f)dm.a(index)).g();
                header.h = ((ipz80f)dm.a(index)).l();
                byte[] linkHeader = CreateHeader(header);
                if (output != null)
                {
                    output.u(linkHeader);
                }
                if (((ipz80aq)this).r)
                {
                    a(linkHeader, linkHeader.Length, ((ipz80aq)this).u, ((ipz80aq)this).s);
                }
            }
            else
            {
                // The skip flag is held in a one-element array so a(index, skip) can change the
                // value first set from a(path, index).
                bool[] skip = new bool[1];
                
                skip[0] = a(path, index);
                a(index, skip);
                if (!skip[0])
                {
                    j2cs.ipz80n file = new j2cs.ipz80n(path);
                    header.d = file.j();

                    byte[] mode = ((ipz80f)dm.a(index)).b();
                    if (mode != null)
                    {
                        header.f = mode;
                    }

                    // A negative time from file.j() is clamped to 0 so the octal time field never
                    // receives a negative value.
                    if (header.d < 0L)
                    {
                        header.d = 0L;
                    }

                    // A directory gets size 0 and type flag '5' through header.i, and header.a()
                    // is also called for it.
                    if (file.d())
                    {
                        header.c = 0L;
                        header.a();
                        header.i = true;
                    }
                    else
                    {
                        header.c = file.i();
                    }

                    ((ipz80f)dm.a(index)).d(header.c);
                    ((ipz80f)dm.a(index)).c(header.c);

                    // A missing file raises error 111 before any header bytes are written.
                    if (!file.e())
                    {
                        throw new ipz80b6(111, "File not found: " + path);
                    }

                    byte[] headerBytes = CreateHeader(header);
                    if (output != null)
                    {
                        output.u(headerBytes);
                    }
                    if (((ipz80aq)this).r)
                    {
                        a(headerBytes, headerBytes.Length, ((ipz80aq)this).u, ((ipz80aq)this).s);
                    }

                    // Only plain files copy data: chunks of ipz80aq.j bytes until input.ax returns
                    // -1 or df is set, each count added to the running total s.
                    if (!file.d())
                    {
                        byte[] buffer = new byte[ipz80aq.j];
                        int read;
                        j2cs.ipz80l input = new j2cs.ipz80l(path);
                        while ((read = input.ax(buffer, 0, ipz80aq.j)) != -1 && !df)
                        {
                            ((ipz80aq)this).s += (long)read;
                            // With r set the chunk itself goes to a; otherwise a gets null and 0
                            // with the updated total, so progress still advances.
                            if (((ipz80aq)this).r)
                            {
                                a(buffer, read, ((ipz80aq)this).u, ((ipz80aq)this).s);
                            }
                            else
                            {
                                a((byte[])null, 0, ((ipz80aq)this).u, ((ipz80aq)this).s);
                            }

                            if (output != null)
                            {
                                output.ap(buffer, 0, read);
                            }
                            g(0);
                        }
                        input.a0();
                        // Pads to the next 512-byte boundary: a 1000-byte file needs 512 - 488 =
                        // 24 zero bytes, while a 1024-byte file gives 512, which is turned into 0.
                        int paddingLength = (int)(512L - file.i() % 512L);
                        if (paddingLength == 512)
                        {
                            paddingLength = 0;
                        }

                        byte[] padding = new byte[paddingLength];
                        int k;
                        for (k = 0; k < paddingLength; k++)
                        {
                            padding[k] = 0;
                        }

                        if (output != null)
                        {
                            output.u(padding);
                        }
                        if (((ipz80aq)this).r)
                        {
                            a(padding, paddingLength, ((ipz80aq)this).u, ((ipz80aq)this).s);
                        }

                        ((ipz80aq)this).d(index);
                    }
                }
            }
        }

        /// <summary>
        /// Derives the inner tar name given to the compressed writer: "" gives "temp.tar"; after
        /// aa(), "x.tar.gz" and "x.tgz" both give "x.tar", and any other name gets ".temp.tar"
        /// appended.
        /// </summary>
        private string GetTempTarName(string archivePath)
        {
            if (archivePath.Equals("")) return "temp.tar";
            archivePath = aa(archivePath);
            if (archivePath.EndsWith(".tar.gz")) return archivePath.Substring(0, archivePath.Length - 3);
            if (archivePath.EndsWith(".tgz")) return archivePath.Substring(0, archivePath.Length - 4) + ".tar";
            return archivePath + ".temp.tar";
        }

        /// <summary>
        /// Removes entries by copying every other entry's bytes into a temporary file that then
        /// takes the archive's place. The archive is re-read first so ft matches the file;
        /// compressed archives (error 122) and busy calls (error 125) are refused.
        /// </summary>
        public void c(string pattern)
        {
            if (am()) a(125, "Component is busy.");
            if (compressed) a(122, ".tar.gz files cannot be deleted from.");
            try
            {
                df = false;
                p();
                k();
                dd = 2;
                j2cs.ipz80n tempFile = j2cs.ipz80n.a("ipwz", "tmp");
                j2cs.ipz80e tempOut = new j2cs.ipz80e(tempFile);
                fs.b(0L);
                byte[] buffer = new byte[1024];
                // Each range runs from an entry's header to the next header, so it covers header,
                // data and padding; with data offsets b of 512 and 2048 the first range is 1536
                // bytes. The last range runs to fs.e(), adding back its 512 header bytes, so any
                // trailing blocks are kept.
                for (int index = 0; index < dm.a(); ++index)
                {
                    long length;
                    if (index == ft.a() - 1)
                        length = fs.e() - ((ipz80al)ft.b(index)).b + 512L;
                    else
                        length = ((ipz80al)ft.b(index + 1)).b - ((ipz80al)ft.b(index)).b;
                    string entryName = ((ipz80f)this.dm.a(index)).p();
                    // An entry is dropped when a(name, pattern, false) holds for its name and
                    // a(name, dp, false) does not.
                    bool remove = this.a(entryName, pattern, false) && !this.a(entryName, this.dp, false);
                    if (remove)
                    {
                        // fs.a gets the dropped range's length so the next copy starts at the
                        // following entry.
                        fs.a((int)length);
                    }
                    else
                    {
                        int remaining = (int)length;
                        while (remaining > 0 && !df)
                        {
                            // Copies in 1024-byte pieces, checking df between pieces.
                            int count = remaining < 1024 ? remaining : 1024;
                            this.fs.b(buffer, 0, count);
                            tempOut.ap(buffer, 0, count);
                            remaining -= count;
                            g(0);
                        }
                        // On cancellation the partial temporary file is closed and given c(), df
                        // and dd are reset, and the archive file is not replaced.
                        if (df)
                        {
                            tempOut.a0();
                            tempFile.c();
                            df = false;
                            dd = 1;
                            return;
                        }
                    }
                }
                // Replacement order matters: the temp output is closed and g() runs on fs before
                // the archive file gets c() and tempFile.a is called with its path; fs is then
                // reopened and p() rebuilds ft and dm from the new file.
                tempOut.a0();
                g();
                new j2cs.ipz80n(((ipz80aq)this).u).c();
                tempFile.a(new j2cs.ipz80n(((ipz80aq)this).u));
                fs = new ipz80m(((ipz80aq)this).u, "r");
                dd = 1;
                p();
            }
            catch (System.IO.IOException ex)
            {
                a(ex);
            }

        }

        /// <summary>
        /// Appends one file from disk as entryName to an uncompressed archive, writing header, data
        /// and zero padding through fs opened read-write. Busy calls (125) and compressed archives
        /// (121) are refused, and the archive is re-read first unless dd is 1 and IsArchiveModified
        /// is false.
        /// </summary>
        public void b(string filePath, string entryName)
        {
            if (am()) a(125, "Component is busy.");
            if (compressed) a(121, ".tar.gz files cannot be appended to.");
            df = false;
            try
            {
                try
                {
                    ((ipz80aq)this).s = 0L;
                    dk = new j2cs.ipz80n(filePath).i();
                    if (!(dd == 1 && !IsArchiveModified())) p();
                    dd = 2;
                    fs = new ipz80m(((ipz80aq)this).u, "rw");
                    ipz80al header = new ipz80al();
                    header.fr = entryName;
                    j2cs.ipz80n file = new j2cs.ipz80n(filePath);
                    header.d = file.j();
                    if (header.d < 0L)
                        header.d = 0L;
                    // When p(filePath) is true the entry is stored as a directory: size 0, type
                    // flag '5', and no data after the header.
                    if (p(filePath))
                    {
                        header.c = 0L;
                        header.i = true;
                    }
                    else
                        header.c = file.i();
                    if (!new j2cs.ipz80n(filePath).e())
                        throw new ipz80b6(111, "File not found: " + filePath);
                    byte[] rec = CreateHeader(header);
                    // The header goes just after the last entry's padded data, so any trailing zero
                    // blocks of the archive are overwritten rather than left before it.
                    long length = fs.e();
                    if (ft != null)
                    {
                        length = 0L;
                        if (ft.a() > 0)
                        {
                            ipz80al last = (ipz80al)ft.b(ft.a() - 1);
                            // Example: a last entry with data at 512 and size 1000 puts the new
                            // header at 512 + 1024 = 1536.
                            length = last.b + (last.c + 511L) / 512L * 512L;
                        }
                    }
                    fs.b(length);
                    fs.a(rec);
                    if (((ipz80aq)this).r)
                        a(rec, rec.Length, ((ipz80aq)this).u, ((ipz80aq)this).s);
                    // Directory entries end after the header; the finally block still resets dd.
                    if (p(filePath))
                        return;

                    j2cs.ipz80l input = new j2cs.ipz80l(filePath);
                    byte[] buffer = new byte[ipz80aq.j];
                    int read;
                    while ((read = input.ax(buffer, 0, ipz80aq.j)) != -1 && !df)
                    {
                        ((ipz80aq)this).s += (long)read;
                        if (((ipz80aq)this).r)
                            a(buffer, read, ((ipz80aq)this).u, ((ipz80aq)this).s);
                        else
                            a((byte[])null, 0, ((ipz80aq)this).u, ((ipz80aq)this).s);
                        fs.a(buffer, 0, read);
                        g(0);
                    }
                    input.a0();
                    // If df was set mid-copy, fs.a(length) is called with the new header's offset
                    // and the method returns without padding or re-reading.
                    if (df)
                    {
                        fs.a(length);
                        g();
                        dd = 0;
                        return;
                    }
                    // Same padding rule as WriteEntry: 1000 bytes of data need 24 zero bytes, an
                    // exact multiple of 512 needs none.
                    int count = (int)(512L - file.i() % 512L);
                    if (count == 512)
                        count = 0;
                    byte[] buffer2 = new byte[count];
                    for (int index = 0; index < count; ++index)
                        buffer2[index] = 0;
                    fs.a(buffer2);
                    if (((ipz80aq)this).r)
                        a(buffer2, count, ((ipz80aq)this).u, ((ipz80aq)this).s);
                    // After padding, g() runs on fs and p() re-reads the archive so ft and dm
                    // include the new entry.
                    g();
                    dd = 0;
                    p();
                }
                catch (System.IO.IOException ex)
                {
                    a(ex);
                }

            }
            finally
            {
                // dd stays 1 only when p() left it there; every other path, including an
                // IOException, ends with dd 0.
                if (dd != 1)
                    dd = 0;
            }

        }
        /// <summary>
        /// Writes a new archive holding every entry flagged in dn, to di when set or else to a new
        /// file on u; in compressed mode the output is wrapped in ipz80a8 with the name from
        /// GetTempTarName. Nothing is written when au() is false.
        /// </summary>
        public override void l()
        {
            if (am())
            {
                a(125, "Component is busy.");
            }

            j2cs.ipz80f output = null;
            try
            {
                if (au())
                {
                    dd = 2;
                    j2cs.ipz80f target;
                    if (di != null)
                    {
                        target = di;
                    }
                    else
                    {
                        j2cs.ipz80e fileOutput;
                        if (!((ipz80aq)this).u.Equals(""))
                        {
                            fileOutput = new j2cs.ipz80e(((ipz80aq)this).u);
                        }
                        else
                        {
                            fileOutput = null;
                        }

                        target = fileOutput;
                    }

                    if (compressed)
                    {
                        output = new ipz80a8(target, de, (ipz80s)this);
                        ((ipz80a8)output).a(GetTempTarName(((ipz80aq)this).u));
                        ((ipz80bm)output).a(!(di != null) || dh);
                    }
                    else
                    {
                        output = target;
                    }

                    for (int index = 0; index < dm.a(); index++)
                    {
                        if (dn[index] && !df)
                        {
                            WriteEntry(index, output);
                        }
                    }

                    // These zero bytes follow the last entry, as set by the extranullbytes
                    // setting.
                    if (extraNullBytes > 0)
                    {
                        byte[] padding = new byte[extraNullBytes];
                        for (int index = 0; index < extraNullBytes; index++)
                        {
                            padding[index] = 0;
                        }
                        output.ap(padding, 0, extraNullBytes);
                    }

                    // The output gets a0() here only when uncompressed and either created by this
                    // method or allowed by dh.
                    if (!compressed && (di == null || dh) && output != null)
                    {
                        output.a0();
                    }
                }
                else
                {
                    return;
                }
            }
            catch (System.IO.IOException ex)
            {
                // The same a0() is tried on an IOException, with its own errors ignored so a(ex)
                // reports the original failure.
                try
                {
                    if (!compressed && (di == null || dh) && output != null)
                    {
                        output.a0();
                    }

                }
                catch (Exception)
                {
                }
                a(ex);
            }
            finally
            {
                dd = 0;
            }

            // After cancellation the archive file u is given c(), errors ignored, and i() is
            // called.
            if (df)
            {
                try
                {
                    new j2cs.ipz80n(((ipz80aq)this).u).c();
                }
                catch (Exception) { }
                i();
            }

        }

        /// <summary>
        /// Progress callback from the decompressor through ipz80bu: forwards the byte count and
        /// percentage to the listener k with no data and an empty name. An ipz80b6 from g(0) is
        /// stored in gb rather than thrown, so DecompressArchive can throw it after gc returns.
        /// </summary>
        public void m(long bytesProcessed, int percentDone)
        {
            if (((ipz80aq)this).k != null)
                ((ipz80aq)this).k.ab(null, "", bytesProcessed, percentDone);
            try
            {
                g(0);
            }
            catch (ipz80b6 ex)
            {
                this.gb = ex;
            }
        }

        /// <summary>
        /// Every temp file is registered so av can call c() on it.
        /// </summary>
        private j2cs.ipz80n CreateTempFile(string prefix, string suffix)
        {
            j2cs.ipz80n tempFile = j2cs.ipz80n.a(prefix, suffix);
            tempFiles.Add(tempFile);
            return tempFile;
        }

        protected internal override void n()
        {
            dm.Add(new ipz80f());
        }

        /// <summary>
        /// Uses a separate ipz80bh with an ipz80bu adapter, so its progress reaches m; fx holds the
        /// new temp file's path before gc runs, and ReadArchive opens fx afterwards. gc is cleared
        /// when done, then any error m caught in gb is thrown.
        /// </summary>
        private void DecompressArchive()
        {
            j2cs.ipz80n tempFile = null;
            tempFile = CreateTempFile("tmp", ".tmp");
            fx = tempFile.f();
            ipz80bu progressListener = new ipz80bu(this);
            gc = new ipz80bh(progressListener, this);
            gb = null;
            gc.@as(((ipz80aq)this).u);
            gc.q();
            gc.d(fx);
            gc.h();
            gc.@as("");
            gc = null;
            if (gb != null)
                throw gb;
        }

        /// <summary>
        /// Also forwards o() to gc while a decompression is running.
        /// </summary>
        public override void o()
        {
            base.o();
            if (gc != null)
                gc.o();
        }

        /// <summary>
        /// Chooses the byte source: compressed archives (refused with an input stream, error 702)
        /// are expanded to fx first, otherwise fs reads the stream i or the file u. An empty source
        /// yields no headers.
        /// </summary>
        private void ReadArchive()
        {
            long offset = 0L;
            if (compressed)
            {
                if (((ipz80aq)this).i != null)
                    throw new ipz80b6(702, "Streaming does not handle Gzip compression.");
                DecompressArchive();
                if (df)
                    return;
                fs = new ipz80m(fx, "r");
            }
            else if (((ipz80aq)this).i != null)
                fs = new ipz80m(((ipz80aq)this).i);
            else
                fs = new ipz80m(((ipz80aq)this).u, "r");

            ft = new j2cs.ipz80a();
            if (fs.e() == 0L)
                offset = -1L;
            ipz80al header;
            // After an empty header the next 512-byte block is tried once, so two empty blocks in
            // a row, or reaching the end, stop the scan; otherwise the offset moves past each
            // entry's padded data.
            while (offset != -1L)
            {
                header = ReadHeader(offset);
                if (header == null && (offset = NextHeaderOffset(offset, 0L)) != -1L)
                    header = ReadHeader(offset);

                if (header == null)
                    break;

                ft.Add(header);
                offset = NextHeaderOffset(offset, header.c);
            }

            // dm is rebuilt from ft in the same order, so index i names the same entry in both;
            // times go from seconds to milliseconds.
            dm.Clear();
            for (int index = 0; index < ft.a(); ++index)
            {
                header = (ipz80al)ft.a(index);

                dm.Add(new ipz80f());
                ((ipz80f)dm.a(index)).a(j2cs.ipz80c.a(header.d * 1000L));
                ((ipz80f)dm.a(index)).i(w(header.fr));
                ((ipz80f)dm.a(index)).f(z(header.fr));
                ((ipz80f)dm.a(index)).d(header.c);
                ((ipz80f)dm.a(index)).c(((ipz80f)dm.a(index)).h());
                ((ipz80f)dm.a(index)).b(0);
                ((ipz80f)dm.a(index)).b(header.f);
                ((ipz80f)dm.a(index)).h(header.g);
                ((ipz80f)dm.a(index)).c(header.h);
            }
        }

        /// <summary>
        /// Parses the header block at offset; b records where the entry data starts (offset + 512).
        /// Returns null for an empty name, which ReadArchive treats as an empty block.
        /// </summary>
        private ipz80al ReadHeader(long offset)
        {
            fs.b(offset);
            ipz80al header = new ipz80al();
            header.b = offset + 512L;
            header.fr = ReadNullTerminatedString();
            if (header.fr.Equals(""))
                return null;

            header.c = ReadOctalField(offset + 124L, 12);
            header.d = ReadOctalField(offset + 136L, 12);
            header.e = ReadOctalField(offset + 148L, 8);
            fs.b(offset + 156L);
            // Type flag '2' (50) reads a symlink target from byte 157 up to a zero byte into g,
            // '1' (49) a hardlink target into h; any other flag reads the 8-byte mode field at
            // 100, and '5' (53) marks a directory.
            byte typeFlag = fs.a();
            if (typeFlag == 50)
            {
                ipz80b7 linkName = new ipz80b7();
                while ((typeFlag = fs.a()) > 0)
                    linkName.b(typeFlag);
                header.g = ipz80a0.a(linkName.a());
            }
            else if (typeFlag == 49)
            {
                ipz80b7 linkName = new ipz80b7();
                while ((typeFlag = fs.a()) > 0)
                    linkName.b(typeFlag);
                header.h = ipz80a0.a(linkName.a());
            }
            else
            {
                header.i = typeFlag == 53;
                fs.b(offset + 100L);
                // Fewer than 8 mode bytes raises error 103.
                if (fs.b(header.f, 0, 8) < 8)
                    throw new ipz80b6(103, "Unable to read Tar headers.");
            }
            return header;
        }

        /// <summary>
        /// Opens and parses the archive, replacing dm. Requires an input stream i or an existing
        /// file u (error 119) and refuses busy calls (125); an existing fs goes through g() first,
        /// and g() runs again after parsing.
        /// </summary>
        public override void p()
        {
            df = false;
            if (am())
                a(125, "Component is busy.");
            if (((ipz80aq)this).i == null && ((ipz80aq)this).u.Equals(""))
                a(119, "A valid archive filename must be specified.");
            if (((ipz80aq)this).i == null && !new j2cs.ipz80n(((ipz80aq)this).u).e())
                a(119, "Archive does not exist. Please specify a valid archive filename.");
            try
            {
                if (fs != null)
                    g();
                dd = 1;
                df = false;
                ReadArchive();
                g();
            }
            catch (System.IO.IOException ex)
            {
                // On IOException the entry list is emptied and ak() is called before a(ex) reports
                // the error.
                dm.Clear();
                ak();
                a(ex);
            }
        }
        /// <summary>
        /// Handles three settings by name: when setting.a() is true the current value is returned
        /// as text, otherwise the given value is applied and "" returned. Other names go to the
        /// base class.
        /// </summary>
        protected internal override string at(ipz80ah setting)
        {
            if (setting.a("setfilepermissions"))
            {
                if (setting.a())
                    return "" + e();
                a(setting.d());
                return "";
            }
            if (setting.a("writetoprogressevent"))
            {
                if (setting.a())
                    return "" + aj();
                f(setting.d());
                return "";
            }
            if (setting.a("extranullbytes"))
            {
                if (setting.a())
                    return "" + this.extraNullBytes;
                // Any integer from setting.b() is stored; only values above 0 add bytes in l.
                this.extraNullBytes = setting.b();
                return "";
            }
            return base.at(setting);
        }

        /// <summary>
        /// Rejects names starting with / or \, names whose second character is ':' such as "C:x",
        /// and any / or \ separated part equal to ".." after trimming; "a/../b" fails, while
        /// "dir/sub" and null pass.
        /// </summary>
        private static bool StaysInsideFolder(string name)
        {
            if (name == null)
                return true;
            if (name.StartsWith("/") || name.StartsWith("\\") || (name.Length >= 2 && name[1] == ':'))
                return false;
            foreach (string part in name.Split('/', '\\'))
            {
                if (part.Trim().Equals(".."))
                    return false;
            }
            return true;
        }

        private void ApplyPermissions(int index)
        {
            throw new ipz80b6(131, "Tar permissions are not supported in .NET.");
        }
        /// <summary>
        /// Extracts entry index. Directories are created under dl only when their path passes
        /// StaysInsideFolder, with error 113 otherwise or on failure; symlinks (134) and hardlinks
        /// (135) are reported through a as unsupported; plain files get an ipz80bf over fs bounded
        /// by the entry's data offset b and size c, passed on with the time in milliseconds.
        /// </summary>
        protected internal override void q(int index)
        {
            ipz80al header = (ipz80al)ft.b(index);
            if (header.i)
            {
                string entryPath = ((ipz80f)dm.a(index)).j();
                if (!StaysInsideFolder(entryPath))
                {
                    a(113, "Directory path is outside the extraction folder: " + entryPath);
                }
                else
                {
                    string dirPath = dl + entryPath;
                    bool created = new j2cs.ipz80n(dirPath).h();
                    if (!created)
                        a(113, "Failed to create necessary directories.");
                }
            }
            else
            {
                if (header.g.Length > 0)
                {
                    a("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.fr);
                }
                else if (header.h.Length > 0)
                {
                    a("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.fr);
                }
                else
                {
                    ipz80bf stream = new ipz80bf(fs, header.b, header.c);
                    a(((ipz80f)dm.a(index)).j(), ((ipz80f)dm.a(index)).p(), stream, header.d * 1000L, index);
                }
            }

            if (setFilePermissions)
                ApplyPermissions(index);
        }

        /// <summary>
        /// Runs g() when fs is set and drops the parsed headers.
        /// </summary>
        protected internal override void t()
        {
            if (fs != null)
                g();
            ft = null;
        }
    }
}
