/*
 * Reads and writes tar archives: entries are 512-byte headers followed by data padded to the next
 * 512-byte boundary. Reading walks the headers through the gsn stream into WWB records in gso,
 * then rebuilds the gma entry list from them, so gso[i] and gma[i] describe the same entry. When
 * useGzip or useBzip2 is set, the archive is first decompressed to a temporary file and read from
 * there. Writing builds each header, streams the data and padding into a sink, optionally through
 * a gzip or bzip2 wrapper, and ends with extraNullBytes zeros. Deleting and appending work only on
 * uncompressed archives and re-read the archive afterwards. MC, u and MI share resumePending,
 * closedForUpdate and lastModified to decide whether a reopen must parse the archive again.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace ipc220m {
    // Internal Tar component
    internal class WWe : WWW, WTD, WTe, WTP {
        /// <summary>
        /// Stream over the archive bytes, opened with mode "r", or "rw" when appending. It is
        /// opened on the file named by goo, on the temporary decompressed file f, or on the
        /// supplied WWA.f stream. Header parsing, deletion, appending and extraction all go through
        /// it, so it is replaced on every reopen.
        /// </summary>
        internal WAV gsn;
        /// <summary>
        /// One WWB per real entry, in archive order and indexed like gma once ReadArchive has run.
        /// Long-name records are not stored here. It is null before the first read and after MR; z
        /// and L use the v and f values stored here to find entry boundaries.
        /// </summary>
        internal WJJ gso;
        /// <summary>
        /// Stored by fr and the SymlinkAction setting; extraction passes whether it equals 0 to S
        /// when it meets a symlink entry.
        /// </summary>
        private int symlinkAction = 0;
        /// <summary>
        /// When set, reads go through DecompressToTemp, writes go through a WTI sink, and z and L
        /// refuse to run.
        /// </summary>
        private bool useGzip = false;
        /// <summary>
        /// Like useGzip, but selects the WOx sink with bzip2BlockSize for writing and WWT for
        /// reading.
        /// </summary>
        private bool useBzip2 = false;
        /// <summary>
        /// Passed to the WOx sink on write; it is set through i or the BlockSize setting and cannot
        /// be changed while the component is busy.
        /// </summary>
        private int bzip2BlockSize = 9;
        /// <summary>
        /// Set by MC for compressed archives. MI and Mx then leave gsn as it is, and u performs the
        /// closing work instead.
        /// </summary>
        private bool resumePending = false;
        /// <summary>
        /// Stays false in practice, because e throws for true; ApplyPermissions runs only when this
        /// is set.
        /// </summary>
        private bool setPermissions = false;
        /// <summary>
        /// Text that ReplaceInvalidChars puts in place of each character it filters from names read
        /// out of headers.
        /// </summary>
        private string invalidCharReplacement = "";
        /// <summary>
        /// Path of the temporary file holding the decompressed tar. DecompressToTemp sets it, and
        /// ReadArchive, MI and Mx open it when compression is on.
        /// </summary>
        internal string f = "";
        /// <summary>
        /// Directory for CreateTempFile, set through fW or the TempPath setting. When WIf.fY holds
        /// for it, the default temp location call is used.
        /// </summary>
        private string tempPath = "";
        /// <summary>
        /// Set when MC has already called gsn.u() on a plain archive, so the next u only clears the
        /// flag and does not call gsn.u() again.
        /// </summary>
        private bool closedForUpdate = false;
        /// <summary>
        /// Value of WJA(goo).P() recorded in MC. MI, Mx and ArchiveChanged compare the current
        /// value against it to decide whether to parse the archive again. u resets it to 0, which
        /// makes a later comparison differ unless the current value is also 0.
        /// </summary>
        private long lastModified = 0L;
        /// <summary>
        /// Zero bytes written after the last entry. The default of 1024 equals two 512-byte blocks,
        /// which is the tar end-of-archive marker. It is settable through the extranullbytes
        /// setting.
        /// </summary>
        private int extraNullBytes = 1024;
        /// <summary>
        /// Every temporary file made by CreateTempFile. x passes each one to v() and then empties
        /// the list.
        /// </summary>
        private ArrayList tempFiles = new ArrayList();
        /// <summary>
        /// WIQ caught in bV or qZ instead of being thrown there. DecompressToTemp clears it before
        /// decompressing and throws it afterwards.
        /// </summary>
        internal WIQ gsv = null;
        /// <summary>
        /// Non-null only while DecompressToTemp runs gzip decompression, so that Mf and Mn can
        /// reach it.
        /// </summary>
        internal WWP gsw = null;
        /// <summary>
        /// Non-null only while bzip2 decompression runs, for the same forwarding in Mf and Mn.
        /// </summary>
        internal WWT gsx = null;

        //class constructor
        public WWe(Object x, Object y): base(y) {
            // Only an x of type WTH is kept in goe, which bV and qZ use for progress; any other
            // object is ignored.
            if (x is WTH) {
                goe = (WTH)x;
            }
            god = true;
            this.symlinkAction = 0;
        }

        ///<summary>Cleans up the component.</summary>
        public override void x(bool unused) {
            // Errors from MV("") are swallowed so that the temporary-file cleanup below still
            // runs.
            try {
                MV("");
            } catch(Exception) {
            }
            // Each file created by CreateTempFile during this object's life is handed to v() here.
            foreach (WJA file in tempFiles) file.v();
            tempFiles.Clear();
        }

        public void qV(byte[] data, int offset, int len) {
            // Passes the whole buffer on together with the current goo and the gom count.
            v(data, len, goo, gom); // Just send all the data to the outgoing stream
        }

        private string ReadNullTerminatedString() {
            // Collects bytes until the first zero byte and decodes them with DecodeName. A -1 from
            // gsn.d() means the data ended before a terminator, which is reported as an
            // IOException. The name field is written with at most 99 bytes, so a well-formed
            // header always has a terminator.
            WIs cb = new WIs();
            int c;
            while((c = gsn.d()) > 0) {
                cb.H((byte)(c & 0xFF));
            }
            if(c == -1) throw new IOException("Expected null character not found.");
            return this.DecodeName(cb.K());
        }

        /// <summary>
        /// Parses len bytes starting at pos + off as an octal number. Digits may be padded with
        /// spaces and zeros in any position; for example "0000644 \0" gives 6*64 + 4*8 + 4 = 420.
        /// Any other byte raises WIQ 103, naming the entry start pos and the offset.
        /// </summary>
        private long ReadOctalField(long pos, long off, int len) {
            long result = 0L;
            long start = pos + off;
            gsn.o(start);
            for(int loop = 0; loop < len; loop++) {
                byte ch = (byte)gsn.d();
                // The checksum field is filled with spaces at first, and updated
                // at the end, so ignore spaces and nulls.
                if(ch >= '0' && ch <= '7') {
                    // Each octal digit shifts the total left by one octal place: "17" gives 1*8 +
                    // 7 = 15.
                    result = result * 8L + (ch - '0');
                } else if(ch != ' ' && ch != '\0') {
                    throw new WIQ(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + pos.ToString() + ", off=" + off.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the octal digits by repeated division by 8, prepending each remainder. For
        /// example, 420 gives remainders 4, 4, 6 and the string "644". Zero is handled on its own
        /// because the loop would otherwise return an empty string.
        /// </summary>
        private string ToOctalString(long val) {
            if(val == 0L) return "0";
            string result = "";
            long small;
            while(val != 0L) {
                small = val / 8L;
                result = (val - (small * 8L)) + result;
                val = small;
            }
            return result;
        }

        /// <summary>
        /// Returns where the header after an entry of the given data size starts. The data begins
        /// 512 bytes after pos and is rounded up to a 512-byte boundary. For example, pos 0 and
        /// size 100 give curr 612, rem 100 and 1024, while size 0 gives pos + 512. It returns -1
        /// when that position is not below gsn.S(), which ReadArchive treats as the end of the
        /// archive.
        /// </summary>
        private long NextHeaderPosition(long pos, long size) {
            long curr = pos + 512 + size;
            long rem = (curr) % 512;
            long result = 0L;
            if(rem == 0L) result = curr; else result = curr + (512 - rem);
            if(result < gsn.S()) {
                return result;
            } else {
                return -1L;
            }
        }
        
        /// <summary>
        /// Fills a field with spaces, puts '0' three bytes from the end and a zero byte last. For
        /// length 8 this gives five spaces, '0', a space and a zero byte. BuildHeader uses it for
        /// the two fields at offsets 108 and 116, the uid and gid fields of the tar header.
        /// </summary>
        private byte[] CreateIdField(int val) {
            byte[] result = new byte[val];
            for(int i = 0; i < val; i++) result[i] = 0x20;
            result[val - 3] = (byte)0x30;
            result[val - 1] = 0;
            return result;
        }
        
        /// <summary>
        /// Right-aligns the octal digits before a trailing space, with spaces on the left. For
        /// example, 420 with len 12 gives eight spaces, "644" and a space. ReadOctalField skips
        /// spaces, so the value reads back the same. A len of 12 holds at most 11 digits; longer
        /// values throw IOException.
        /// </summary>
        private byte[] ToOctalField(long val, int len) {
            byte[] result = new byte[len];
            for(int i = 0; i < len - 1; i++) result[i] = (byte)' ';
            result[len - 1] = (byte)' ';

            string oct = ToOctalString(val);
            if(oct.Length > len - 1) throw new IOException("Value too large");

            Array.Copy(WIf.fT(oct), 0, result, len - 1 - oct.Length, oct.Length);
            return result;
        }
        
        /// <summary>
        /// Lays out the tar checksum field: up to six octal digits right-aligned ending at index 5,
        /// then a zero byte, then a space. Values above octal 777777 throw IOException.
        /// </summary>
        private byte[] ToChecksumField(long val) {
            byte[] result = new byte[8];
            for(int i = 0; i < 8; i++) result[i] = 0x20;
            result[6] = (byte)'\0';

            string oct = ToOctalString(val);
            if(oct.Length > 6) throw new IOException("Checksum too large");

            Array.Copy(WIf.fT(oct), 0, result, 6 - oct.Length, oct.Length);
            return result;
        }
        
        /// <summary>
        /// Adds up all header bytes and then adds 256. BuildHeader calls this while the 8-byte
        /// checksum field is still all zeros, and tar counts that field as eight spaces, 8 * 0x20 =
        /// 256. The result therefore matches the checksum tar expects.
        /// </summary>
        internal long K(byte[] buffer) {
            long result = 0L;
            for(int i = 0; i < buffer.Length; i++) result += buffer[i];
            return result + 256;
        }
        
        /// <summary>
        /// Base-256 numeric field: 0x80 and three zero bytes, then the value as 8 big-endian bytes
        /// in bytes 4 to 11. For example, 8589934592 (0x200000000) puts 0x02 at index 7 and zeros
        /// elsewhere. ReadBinaryField reverses this.
        /// </summary>
        private byte[] ToBinaryField(long val) {
            byte[] result = new byte[12];
            result[0] = 0x80;
            result[1] = result[2] = result[3] = 0;
            for(int i = 0; i < 8; i++) {
                result[11 - i] = (byte)(val & 0xffL);
                val >>= 8;
            }
            return result;
        }

        private byte[] EncodeName(string val) {
            // Which WIf encoding call is used depends on gnw. DecodeName makes the same choice, so
            // names read back with the same gnw setting they were written with.
            return WIf.fY(gnw) ? WIf.fT(val) : WIf.fW(val, gnw);
        }

        /// <summary>
        /// Builds one 512-byte header from a WWB. The name goes at 0, the 8 raw bytes of gsi at
        /// 100, the id fields at 108 and 116, the f value at 124, P/1000 at 136, the type byte at
        /// 156 and a link name at 157. The checksum is filled in last.
        /// </summary>
        private byte[] BuildHeader(WWB file) {
            byte[] header = new byte[512];
            for(int i = 0; i < 512; i++) header[i] = 0;

            byte[] temp = EncodeName(file.K);
            // The name field is 100 bytes. A limit of 99 leaves at least one zero byte, which
            // ReadNullTerminatedString needs to stop.
            if(temp.Length > 99) {
                m(103, "Compressed name of file is too long for tar header.");
            }
            Array.Copy(temp, 0, header, 0, temp.Length);
            // gsi holds the 8 raw bytes of the mode field, which ReadHeader reads back from the
            // same offset, so mode bytes pass through unchanged.
            Array.Copy(file.gsi, 0, header, 100, 8);
            Array.Copy(CreateIdField(8), 0, header, 108, 8);
            Array.Copy(CreateIdField(8), 0, header, 116, 8);
            // 8589934592 is 8^11, the smallest value that needs 12 octal digits. The 12-byte octal
            // field holds only 11 digits, so such values use the base-256 form.
            if(file.f >= 8589934592L) {
                byte[] bin = ToBinaryField(file.f);
                Array.Copy(bin, 0, header, 124, 12);
            } else {
                Array.Copy(ToOctalField(file.f, 12), 0, header, 124, 12);
            }
            // Only P divided by 1000 is stored. ReadArchive and extraction multiply the read value
            // by 1000 again, so sub-thousand parts are lost.
            long mod = file.P / 1000L;
            if(mod >= 8589934592L) {
                byte[] bin = ToBinaryField(mod);
                Array.Copy(bin, 0, header, 136, 12);
            } else {
                Array.Copy(ToOctalField(mod, 12), 0, header, 136, 12);
            }
            // The type byte is '2' when a symlink target is set, '1' when a hardlink target is
            // set, and '5' for a directory. Otherwise it stays zero, which tar reads as a regular
            // file. A symlink target wins over a hardlink target when both are set.
            if(!file.gsj.Equals("")) {
                header[156] = (byte) '2';
                byte[] temp2 = EncodeName(file.gsj);
                // The link name field at 157 is also 100 bytes, so the same 99-byte limit keeps a
                // zero terminator for ReadHeader's loop.
                if(temp2.Length > 99) {
                    m(103, "SymLink name of file is too long for tar header.");
                }
                Array.Copy(temp2, 0, header, 157, temp2.Length);
            } else if(!file.gsk.Equals("")) {
                header[156] = (byte) '1';
                byte[] temp3 = EncodeName(file.gsk);
                if(temp3.Length > 99) {
                    m(103, "HardLink name of file is too long for tar header.");
                }
                Array.Copy(temp3, 0, header, 157, temp3.Length);
            } else if(file.gsl) header[156] = (byte) '5'; // directory
            // This must come after every other field is written, because the checksum covers the
            // whole block.
            long checks = K(header);
            Array.Copy(ToChecksumField(checks), 0, header, 148, 8);
            return header;
        }

        public override WJJ Cy() {
            // Returns the gma list, which ReadArchive rebuilds and which MV and z walk by index.
            return gma;
        }

        /// <summary>
        /// For compressed archives this only marks resumePending and leaves gsn open. For a plain
        /// archive without a supplied stream, it calls gsn.u() and records the file's P() in
        /// lastModified so that MI can later tell whether the file changed. When a stream is
        /// supplied, nothing happens.
        /// </summary>
        protected internal override void MC() {
            if(useGzip || useBzip2) {
                resumePending = true;
            } else if(((WWA)this).f == null) {
                gsn.u();
                closedForUpdate = true;
                lastModified = (new WJA(goo)).P();
            }
        }

        protected internal void u() {
            // If MC already called gsn.u() and no resume is pending, only the flag is cleared.
            // Otherwise gsn.u() runs here and the resume state ends.
            if(closedForUpdate && !resumePending) closedForUpdate = false; else {
                gsn.u();
                resumePending = false;
            }
            lastModified = 0L;
        }

        /// <summary>
        /// Reopens the archive before an operation. With a pending resume, gsn is reused as it is.
        /// A plain archive from a supplied stream is only reset to offset 0. Otherwise a fresh gsn
        /// is opened on the decompressed temp file or on goo. The headers are parsed again only
        /// when base.E is not 1 and the file's P() differs from lastModified.
        /// </summary>
        protected internal override void MI() {
            closedForUpdate = false;
            if(resumePending) {
                // We are continuing with an interrupted stream.
            } else if(!useGzip && !useBzip2 && ((WWA)this).f != null) {
                gsn.o(0L);
            } else {
                WJA tarFile = new WJA(!(!useGzip && !useBzip2) ? this.f : goo);
                gsn = new WAV(tarFile, "r");
                if(base.E != 1 && lastModified != tarFile.P()) {
                    // something has changed
                    try {
                        ReadArchive();
                    } catch(IOException e) {
                        // Calls gsn.u() on the just-opened gsn before the read error propagates.
                        gsn.u();
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Async twin of MI with the same three paths; it awaits ReadArchiveAsync instead of
        /// ReadArchive.
        /// </summary>
        async protected internal override Task Mx() {
            closedForUpdate = false;
            if(resumePending) {
                // We are continuing with an interrupted stream.
            } else if(!useGzip && !useBzip2 && ((WWA)this).f != null) {
                gsn.o(0L);
            } else {
                WJA tarFile = new WJA(!(!useGzip && !useBzip2) ? this.f : goo);
                gsn = new WAV(tarFile, "r");
                if(base.E != 1 && lastModified != tarFile.P()) {
                    // something has changed
                    try {
                        await ReadArchiveAsync();
                    } catch(IOException e) {
                        gsn.u();
                        throw e;
                    }
                }
            }
        }
        
        /// <summary>
        /// Reports no change while a resume is pending. Otherwise it compares the current P() of
        /// goo with the value MC recorded; after u has reset lastModified to 0, any nonzero value
        /// counts as a change.
        /// </summary>
        private bool ArchiveChanged() {
            if(resumePending) return false;
            return lastModified != (new WJA(goo)).P();
        }

        public bool c() {
            return useBzip2;
        }

        public void m(bool i) {
            // The value cannot change while the WWA.d() check reports busy; the check goes through
            // m(125).
            if(((WWA)this).d()) m(125, "Component is busy.");
            this.useBzip2 = i;
        }

        public int m() {
            return bzip2BlockSize;
        }

        public void i(int i) {
            // The same busy check as the bzip2 switch guards the block size.
            if(((WWA)this).d()) m(125, "Component is busy.");
            bzip2BlockSize = i;
        }

        public bool v() {
            return setPermissions;
        }

        public void e(bool o) {
            // Any request to turn permissions on throws WIQ 131, so setPermissions can only be set
            // to false.
            if(o) throw new WIQ(131, "Tar permissions not supported in .NET.");
            setPermissions = o;
        }

        public string F() {
            return invalidCharReplacement;
        }

        public void Y(string o) {
            // No busy check here, unlike the compression setters; the value is applied to names at
            // the next header read.
            invalidCharReplacement = o;
        }

        /// <summary>
        /// Writes entry i to os, and for uncompressed output with gol set, also passes the bytes to
        /// v. Link entries get only a header with size 0 and the time from WJW.K(). Other entries
        /// may be skipped through the d/S callbacks. Otherwise the code writes the header, streams
        /// the data, and pads it with zeros to a 512-byte boundary.
        /// </summary>
        private void WriteEntry(int i, WJV os) {
            WWf file = (WWf)gma[i];
            String FileFullPath = file.qi();
            WWB header = new WWB();
            header.K = L(file.qa());

            if(!file.ha().Equals("") || !file.hq().Equals("")){
                header.f = 0;
                header.P = WJW.K();
                header.gsj = file.ha();
                header.gsk = file.hq();

                byte[] data2 = BuildHeader(header);
                if(os != null) {
                    os.xV(data2);
                }
                if(!useGzip && !useBzip2 && gol) {
                    v(data2, data2.Length, goo, gom);
                }
            }else{
                // d gives the initial skip value. S receives the array so it can change skip[0],
                // and the array is then read back.
                bool[] skip = new bool[] {d(FileFullPath, i)};
                S(i, skip);
                if(skip[0]) {
                    return;
                }

                WJA entryFile = new WJA(FileFullPath);
                WJV fs = file.hw();
                byte[] mask2 = file.hg();
                if(mask2 != null) {
                    header.gsi = mask2;
                }

                // Directories get size 0 and the directory type. Entries with a supplied stream
                // take their size from fs.Ip() and their time from file.t(). Plain files take both
                // from the file on disk.
                if(entryFile.u()) {
                    header.f = 0L;
                    header.o();
                    header.gsl = true;
                    header.P = entryFile.P();
                } else if(fs != null) {
                    header.f = fs.Ip();
                    header.P = WJT.P(file.t());
                } else {
                    header.f = entryFile.o();
                    header.P = entryFile.P();
                }

                // Negative times are clamped to 0 before the header is built.
                if(header.P < 0L) {
                    header.P = 0L;
                }

                // The size written into the header is also stored back on the gma entry.
                file.i(header.f);
                file.z(header.f);

                // A missing file is an error only when no stream was supplied for the entry.
                if(fs == null && !entryFile.S()) {
                    throw new WIQ(111, "File not found: " + FileFullPath);
                }

                byte[] cb = BuildHeader(header);
                if(os != null) {
                    os.xV(cb);
                }
                if(!useGzip && !useBzip2 && gol) {
                    v(cb, cb.Length, goo, gom);
                }
                // Directories end after the header, with no data and no padding.
                if(entryFile.u()) {
                    return;
                }

                byte[] bufin = new byte[WWA.q];
                int len2 = 0;
                if(fs == null) {
                    fs = new WJx(FileFullPath);
                }
                int bytes_written = 0;
                // Reading stops at -1 or when gnx becomes true. In both cases the padding below is
                // still written for the bytes already sent.
                while((len2 = fs.R(bufin, 0, WWA.q)) != -1 && !gnx) {
                    gom += len2;
                    if(!gol) {
                        v(null, 0, goo, gom);
                    } else if(!useGzip && !useBzip2) {
                        v(bufin, len2, goo, gom);
                    }
                    if(os != null) {
                        os.f(bufin, 0, len2);
                    }

                    // Tracks how many zero bytes would finish the current 512-byte block. For
                    // example, 100 bytes give 512 - 100 = 412, and another 500 bytes give 512 -
                    // (600 % 512) = 424, so 600 + 424 = 1024. An exact multiple of 512 yields 512,
                    // which the check below turns into 0.
                    bytes_written = 512 - ((512 - bytes_written + len2) % 512);
                    ((l)this).j(0);
                }
                fs.ID();
                if(bytes_written == 512) bytes_written = 0;

                // These zero bytes keep the next header on a 512-byte boundary, which
                // NextHeaderPosition relies on when reading.
                byte[] tempstore = new byte[bytes_written];
                for(int index = 0; index < bytes_written; index++) {
                    tempstore[index] = 0;
                }
                if(os != null) {
                    os.xV(tempstore);
                }
                if(!useGzip && !useBzip2 && gol) {
                    v(tempstore, bytes_written, goo, gom);
                }
                base.v(i);
            }
        }

        /// <summary>
        /// Async twin of WriteEntry. It reads with fs.K, writes data with os.qM and awaits V(0) per
        /// block; headers and padding still go through os.xV.
        /// </summary>
        async private Task WriteEntryAsync(int i, WJV os) {
            WWf file = (WWf)gma[i];
            String FileFullPath = file.qi();
            WWB header = new WWB();
            header.K = L(file.qa());

            if(!file.ha().Equals("") || !file.hq().Equals("")){
                header.f = 0;
                header.P = WJW.K();
                header.gsj = file.ha();
                header.gsk = file.hq();

                byte[] data2 = BuildHeader(header);
                if(os != null) {
                    os.xV(data2);
                }
                if(!useGzip && !useBzip2 && gol) {
                    v(data2, data2.Length, goo, gom);
                }
            }else{
                bool[] skip = new bool[] {d(FileFullPath, i)};
                S(i, skip);
                if(skip[0]) {
                    return;
                }

                WJA entryFile = new WJA(FileFullPath);
                WJV fs = file.hw();
                byte[] mask2 = file.hg();
                if(mask2 != null) {
                    header.gsi = mask2;
                }

                if(entryFile.u()) {
                    header.f = 0L;
                    header.o();
                    header.gsl = true;
                    header.P = entryFile.P();
                } else if(fs != null) {
                    header.f = fs.Ip();
                    header.P = WJT.P(file.t());
                } else {
                    header.f = entryFile.o();
                    header.P = entryFile.P();
                }

                if(header.P < 0L) {
                    header.P = 0L;
                }

                file.i(header.f);
                file.z(header.f);

                if(fs == null && !entryFile.S()) {
                    throw new WIQ(111, "File not found: " + FileFullPath);
                }

                byte[] cb = BuildHeader(header);
                if(os != null) {
                    os.xV(cb);
                }
                if(!useGzip && !useBzip2 && gol) {
                    v(cb, cb.Length, goo, gom);
                }
                if(entryFile.u()) {
                    return;
                }

                byte[] bufin = new byte[WWA.q];
                int len2 = 0;
                if(fs == null) {
                    fs = new WJx(FileFullPath);
                }
                int bytes_written = 0;
                while((len2 = await fs.K(bufin, 0, WWA.q)) != -1 && !gnx) {
                    gom += len2;
                    if(!gol) {
                        v(null, 0, goo, gom);
                    } else if(!useGzip && !useBzip2) {
                        v(bufin, len2, goo, gom);
                    }
                    if(os != null) {
                        await os.qM(bufin, 0, len2);
                    }

                    // Same padding count as in WriteEntry. A total that is an exact multiple of
                    // 512 becomes 0 below.
                    bytes_written = 512 - ((512 - bytes_written + len2) % 512);
                    await V(0);
                }
                fs.ID();
                if(bytes_written == 512) bytes_written = 0;

                byte[] tempstore = new byte[bytes_written];
                for(int index = 0; index < bytes_written; index++) {
                    tempstore[index] = 0;
                }
                if(os != null) {
                    os.xV(tempstore);
                }
                if(!useGzip && !useBzip2 && gol) {
                    v(tempstore, bytes_written, goo, gom);
                }
                base.v(i);
            }
        }

        /// <summary>
        /// Chooses the name handed to the gzip sink. An empty name gives "temp.tar". Names ending
        /// in .tar.gz or .tgz go through WIf.Y with a length three or four characters shorter, the
        /// .tgz case followed by ".tar". Any other name gets ".temp.tar" appended, so "data"
        /// becomes "data.temp.tar". The name first passes through WWA.S.
        /// </summary>
        private string GetInnerTarName(string i) {
            if(i.Equals("")) return "temp.tar";

            i = ((WWA)this).S(i);
            if(i.EndsWith(".tar.gz", StringComparison.Ordinal)) return WIf.Y(i, 0, i.Length - 3);
            if(i.EndsWith(".tgz", StringComparison.Ordinal)) return WIf.Y(i, 0, i.Length - 4) + ".tar";
            return i + ".temp.tar";
        }

        /// <summary>
        /// Removes entries whose names match x by copying every other entry's bytes into a
        /// temporary file, which then takes the archive's place at goo. Compressed archives are
        /// refused. Mq and Mx run first so that gma, gso and gsn reflect the file on disk.
        /// Cancelling through gnx leaves the original archive as it was.
        /// </summary>
        async public Task z(string x) {
            if(((WWA)this).d()) m(125, "Component is busy.");
            if(useGzip) m(122, ".tar.gz files cannot be deleted from.");
            if(useBzip2) m(122, ".bz2 files cannot be deleted from.");

            try {
                gnx = false;
                await this.Mq();
                await this.Mx();

                base.E = 2;
                WJA tempFile = WJA.v("ipwz", "tmp");
                WJH tempStream = new WJH(tempFile);
                gsn.o(0L);
                byte[] buffer = new byte[1024];

                for(int i = 0; i < gma.Count; i++) {
                    long entryLength;
                    // Each span runs from one header start to the next. Because v is header start
                    // + 512, the difference between the v values equals that distance. The last
                    // span runs to the end of the stream, so the trailing zero blocks are copied
                    // too.
                    if(i == gso.Count - 1) entryLength = gsn.S() - ((WWB)gso[i]).v + 512L;
                    else entryLength = ((WWB)gso[i + 1]).v - ((WWB)gso[i]).v;

                    string name = ((WWf)gma[i]).qa();
                    // An entry is dropped when v(name, x, false) holds and v(name, gmc, false)
                    // does not.
                    bool remove = v(name, x, false) && !v(name, gmc, false);
                    if(remove) {
                        long toSkip = entryLength;
                        while(toSkip > 0) {
                            // gsn.S takes an int, so long spans are passed in pieces no larger
                            // than int.MaxValue.
                            int step = (int)Math.Min(toSkip, (long)int.MaxValue);
                            gsn.S(step);
                            toSkip -= step;
                        }
                        continue;
                    }

                    long remaining = entryLength;
                    while(remaining > 0 && !gnx) {
                        // Copies in 1024-byte pieces. For example, a 1536-byte span takes one full
                        // piece and then 512 bytes.
                        int count = remaining < 1024 ? (int)remaining : 1024;
                        await gsn.c(buffer, 0, count);
                        await tempStream.qM(buffer, 0, count);
                        remaining -= count;
                        await V(0);
                    }
                    // On cancellation, the temporary stream is closed and the temp file is passed
                    // to v(). The code returns with base.E set to 1, so the finally block leaves
                    // it unchanged.
                    if(gnx) {
                        tempStream.ID();
                        tempFile.v();
                        gnx = false;
                        base.E = 1;
                        return;
                    }
                }

                tempStream.ID();
                // gsn is released through u before the files at goo are touched. A new gsn is then
                // opened on goo, and Mq rebuilds gma and gso from the result.
                u();
                new WJA(goo).v();
                tempFile.o(new WJA(goo));
                gsn = new WAV(goo, "r");
                base.E = 1;
                await Mq();
            } catch(IOException ioe) {
                t(ioe);
            } finally {
                // Any exit that did not set base.E to 1 leaves it at 0.
                if(base.E != 1) base.E = 0;
            }
        }

        /// <summary>
        /// When a replacement is set, each of * \ / : ? " &lt; &gt; | in x becomes that text; for
        /// example, "a:b" with "_" becomes "a_b". Because / and \ are included, "dir/file" becomes
        /// "dir_file", so folder structure in names is flattened. When WIf.fY holds for the
        /// replacement, x is returned unchanged.
        /// </summary>
        private string ReplaceInvalidChars(string x) {
            if(WIf.fY(F())) {
                return x;
            } else {
                x = x.Replace("*", F());
                string chars = "\\/:?\"<>|";
                for(int i = 0; i < chars.Length; i++) {
                    x = x.Replace(chars[i].ToString(), F());
                }
            }
            return x;
        }

        /// <summary>
        /// Parses the header block at pos. It returns null when the name is empty, which is the
        /// case for an all-zero end-of-archive block. v is set to the data start, pos + 512. Size
        /// and time fields may be octal or base-256, and the checksum is stored in Q.
        /// </summary>
        private WWB ReadHeader(long pos) {
            gsn.o(pos);
            WWB result = new WWB();
            result.v = pos + 512;
            result.K = ReplaceInvalidChars(ReadNullTerminatedString());
            if(result.K.Equals("")) {
                return null;
            }
            // The base-256 marker sits in the first 4 bytes of the 12-byte field, so the value is
            // read from the remaining 8 bytes.
            if(this.IsBinaryField(pos + 124)) {
                result.f = this.ReadBinaryField(pos + 124 + 4);
            } else {
                result.f = ReadOctalField(pos, 124, 12);
            }
            if(this.IsBinaryField(pos + 136)) {
                result.P = this.ReadBinaryField(pos + 136 + 4);
            } else {
                result.P = ReadOctalField(pos, 136, 12);
            }
            result.Q = ReadOctalField(pos, 148, 8);
            gsn.o(pos + 156);
            // This reads the type byte at offset 156. For link types, the following bytes up to
            // the first zero are read as the link name at 157.
            byte next = gsn.K();
            if(next == '2') {
                WIs sb = new WIs();
                while((next = gsn.K()) > 0) {
                    sb.N((int)next);
                }
                result.gsj = this.DecodeName(sb.K());
            } else if(next == '1') {
                WIs sb = new WIs();
                while((next = gsn.K()) > 0) {
                    sb.N((int)next);
                }
                result.gsk = this.DecodeName(sb.K());
            } else {
                // For a 'L' record, the long name of the next entry is stored as this record's
                // data. Its size counts a trailing zero byte, so f - 1 bytes are read.
                result.gsl = (next == '5');
                result.gsm = (next == 'L');
                gsn.o(pos + 100);
                // The 8 mode bytes at offset 100 are read only for non-link entries; link entries
                // keep the default gsi.
                if(gsn.F(result.gsi, 0, 8) < 8) throw new WIQ(103, "Unable to read Tar headers.");
                if(next == 'L') {
                    // Rejects a long-name size below 1, or one extending past the end of the
                    // stream, before it is used to size the buffer.
                    if(result.f < 1L || result.f - 1L > gsn.S() - result.v) throw new WIQ(103, "Unable to read Tar headers.");
                    gsn.o(result.v);
                    byte[] store = new byte[(int)result.f - 1];
                    int count = gsn.F(store);
                    if(count > 0) {
                        result.K = this.DecodeName(store);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Async twin of ReadHeader; only the mode and long-name reads are awaited.
        /// </summary>
        async private Task<WWB> ReadHeaderAsync(long pos) {
            gsn.o(pos);
            WWB result = new WWB();
            result.v = pos + 512;
            result.K = ReplaceInvalidChars(ReadNullTerminatedString());
            if(result.K.Equals("")) {
                return null;
            }
            if(this.IsBinaryField(pos + 124)) {
                result.f = this.ReadBinaryField(pos + 124 + 4);
            } else {
                result.f = ReadOctalField(pos, 124, 12);
            }
            if(this.IsBinaryField(pos + 136)) {
                result.P = this.ReadBinaryField(pos + 136 + 4);
            } else {
                result.P = ReadOctalField(pos, 136, 12);
            }
            result.Q = ReadOctalField(pos, 148, 8);
            gsn.o(pos + 156);
            byte next = gsn.K();
            if(next == '2') {
                WIs sb = new WIs();
                while((next = gsn.K()) > 0) {
                    sb.N((int)next);
                }
                result.gsj = this.DecodeName(sb.K());
            } else if(next == '1') {
                WIs sb = new WIs();
                while((next = gsn.K()) > 0) {
                    sb.N((int)next);
                }
                result.gsk = this.DecodeName(sb.K());
            } else {
                result.gsl = (next == '5');
                result.gsm = (next == 'L');
                gsn.o(pos + 100);
                if(await gsn.c(result.gsi, 0, 8) < 8) throw new WIQ(103, "Unable to read Tar headers.");
                if(next == 'L') {
                    if(result.f < 1L || result.f - 1L > gsn.S() - result.v) throw new WIQ(103, "Unable to read Tar headers.");
                    gsn.o(result.v);
                    byte[] store = new byte[(int)result.f - 1];
                    int count = await gsn.c(store);
                    if(count > 0) {
                        result.K = this.DecodeName(store);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Forwards progress to goe when one was given to the constructor. A WIQ from the j(0) call
        /// is kept in gsv instead of propagating, and DecompressToTemp throws it after
        /// decompression finishes.
        /// </summary>
        public void bV(long pe, int va) {
            if(goe != null) goe.qx(null, "", pe, va);
            try {
                ((l)this).j(0);
            } catch(WIQ ex) {
                gsv = ex;
            }
        }

        /// <summary>
        /// Same as bV, for the other callback interface this class implements.
        /// </summary>
        public void qZ(long pe, int va) {
            if(goe != null) goe.qx(null, "", pe, va);
            try {
                ((l)this).j(0);
            } catch(WIQ ex) {
                gsv = ex;
            }
        }

        public void fr(int v) {
            this.symlinkAction = v;
        }

        public int X() {
            return this.symlinkAction;
        }

        /// <summary>
        /// Creates the temp file in tempPath when one is set, and otherwise through the default
        /// WJA.v call. Recording it in tempFiles means x will later pass it to v().
        /// </summary>
        private WJA CreateTempFile(string t, string x) {
            WJA m = null;
            if(WIf.fY(N())) {
                m = WJA.v(t, x);
            } else {
                WJA b = new WJA(N());
                m = WJA.P(t, x, b);
            }
            tempFiles.Add(m);
            return m;
        }

        protected internal override void MM() {
            // Adds a fresh WWf to gma.
            gma.Add(new WWf());
        }

        /// <summary>
        /// Decompresses the archive into a new temp file and stores its path in f for ReadArchive.
        /// Input is the supplied stream, or the file at goo when none is given. gsw or gsx is set
        /// only during the call sequence, so Mf and Mn can forward to it. A WIQ collected in gsv
        /// meanwhile is thrown at the end.
        /// </summary>
        private void DecompressToTemp() {
            WJA temp = CreateTempFile("tmp", ".tmp");
            this.f = temp.d();
            gsv = null;
            WJV cb = ((WWA)this).f;
            if(cb == null) {
                cb = new WJx(goo); // Read it
            }
            if(useGzip) {
                WWQ fir_call = new WWQ(this);
                gsw = new WWP(fir_call, this);
                // The decompressor is given the input, then told to write to f, and is finished
                // with MV(""). It is left null afterwards so that Mf and Mn stop forwarding.
                gsw.MC(cb);
                gsw.K();
                gsw.m(f);
                gsw.B();
                gsw.MV("");
                gsw = null;
            } else if(useBzip2) {
                WWy fir_call = new WWy(this);
                gsx = new WWT(fir_call, this);
                gsx.MC(cb);
                gsx.r();
                gsx.c(f);
                gsx.B();
                gsx.MV("");
                gsx = null;
            }
            if(gsv != null) {
                throw gsv;
            }
        }

        /// <summary>
        /// Async twin of DecompressToTemp, using the decompressors' awaited calls in the same
        /// order.
        /// </summary>
        async private Task DecompressToTempAsync() {
            WJV cb;
            WJA temp = CreateTempFile("tmp", ".tmp");
            this.f = temp.d();
            gsv = null;
            cb = ((WWA)this).f;
            if(cb == null) {
                cb = new WJx(goo);
            }
            if(useGzip) {
                WWQ fir_call = new WWQ(this);
                gsw = new WWP(fir_call, this);
                await gsw.Mx(cb);
                await gsw.o();
                gsw.m(f);
                await gsw.d();
                gsw.MV("");
                gsw = null;
            } else if(useBzip2) {
                WWy fir_call = new WWy(this);
                gsx = new WWT(fir_call, this);
                await gsx.Mx(cb);
                await gsx.G();
                gsx.c(f);
                await gsx.m();
                gsx.MV("");
                gsx = null;
            }
            if(gsv != null) {
                throw gsv;
            }
        }

        /// <summary>
        /// Refuses while busy, runs base.d() and WWA.j(), and passes x to r. goo is then set to "",
        /// so later operations do not use the earlier archive name. An IOException goes to t.
        /// </summary>
        public void fv(byte[] x) {
            if(((WWA)this).d()) m(125, "Component is busy.");

            try {
                base.d();
                ((WWA)this).j();
                r(x);
                goo = "";
            } catch(IOException ioe) {
                t(ioe);
            }
        }
        
        /// <summary>
        /// Writes the whole archive. Entries whose gmb flag is set are written in gma order to a
        /// sink, followed by extraNullBytes zeros. The sink is goc when set, otherwise a new WJH on
        /// goo, optionally wrapped by the gzip or bzip2 writer. base.E is 2 while writing and is
        /// always reset to 0.
        /// </summary>
        public override void MV() {
            if(((WWA)this).d()) m(125, "Component is busy.");

            WJV sink = null;
            try {
                if(!Ch()) return;
                
                base.E = 2;

                WJV chain;
                // When goc is null and goo is empty, chain is null. Entries are then only passed
                // to v for uncompressed output with gol set.
                if(goc != null) chain = goc; else chain = goo.Equals("") ? null : new WJH(goo);

                if(useGzip) {
                    // The gzip writer receives the inner tar name, the value of i(), and whether
                    // it should close chain. That flag is the same condition used below to close
                    // sink.
                    sink = new WTI((WJV)chain, gnw, (gol ? this : null));
                    ((WTI)sink).G(GetInnerTarName(goo));
                    ((WTI)sink).v(i());                
                    ((WTI)sink).K(goc == null || gnz);
                } else if(useBzip2) {
                    sink = new WOx((WJV)chain, bzip2BlockSize, (gol ? this : null));
                    ((WOx)sink).K(goc == null || gnz);
                } else sink = chain;

                // The loop stops at the first entry after gnx becomes true.
                for(int entry = 0; entry < gma.Count && !gnx; entry++) {
                    if(gmb[entry]) this.WriteEntry(entry, sink);
                }
                if(extraNullBytes > 0) {
                    byte[] tempstore = new byte[extraNullBytes];
                    for(int index = 0; index < extraNullBytes; index++) {
                        tempstore[index] = 0;
                    }
                    if(sink != null) {
                        sink.f(tempstore, 0, extraNullBytes);
                    }

                    // For uncompressed output with gol set, the trailing zeros are reported with
                    // Ed() rather than goo.
                    if(!useGzip && !useBzip2 && gol) v(tempstore, extraNullBytes, Ed(), gom);
                }
                // A compressed wrapper is always closed. Plain output is closed only when it was
                // opened here from goo, or when gnz is set, so a caller's goc stays open
                // otherwise.
                if((useGzip || useBzip2 || goc == null || gnz) && sink != null) sink.ID();
            } catch(Exception e) {
                try {
                    // On failure the sink is closed under the same rule, and close errors are
                    // swallowed so that t reports the first error.
                    if((useGzip || useBzip2 || goc == null || gnz) && sink != null) sink.ID();
                } catch(Exception) {
                }

                t(e);
            } finally {
                base.E = 0;
            }

            // After cancellation, the output at goo is handed to v() with errors swallowed, and
            // Mg() runs.
            if(gnx) {
                try {
                    (new WJA(goo)).v();
                } catch(Exception) {
                }
                Mg();
            }
        }

        /// <summary>
        /// Async twin of MV, using WriteEntryAsync and an awaited write of the trailing zeros, and
        /// ending with Mw() after cancellation.
        /// </summary>
        async public override Task CZ() {
            if(((WWA)this).d()) m(125, "Component is busy.");

            WJV sink = null;
            try {
                if(!Ch()) return;
                
                base.E = 2;

                WJV chain;
                if(goc != null) chain = goc; else chain = goo.Equals("") ? null : new WJH(goo);

                if(useGzip) {
                    sink = new WTI((WJV)chain, gnw, (gol ? this : null));
                    ((WTI)sink).G(GetInnerTarName(goo));
                    ((WTI)sink).v(i());                
                    ((WTI)sink).K(goc == null || gnz);
                } else if(useBzip2) {
                    sink = new WOx((WJV)chain, bzip2BlockSize, (gol ? this : null));
                    ((WOx)sink).K(goc == null || gnz);
                } else sink = chain;

                for(int entry = 0; entry < gma.Count && !gnx; entry++) {
                    if(gmb[entry]) await this.WriteEntryAsync(entry, sink);
                }
                if(extraNullBytes > 0) {
                    byte[] tempstore = new byte[extraNullBytes];
                    for(int index = 0; index < extraNullBytes; index++) {
                        tempstore[index] = 0;
                    }
                    if(sink != null) {
                        await sink.qM(tempstore, 0, extraNullBytes);
                    }

                    if(!useGzip && !useBzip2 && gol) v(tempstore, extraNullBytes, Ed(), gom);
                }
                if((useGzip || useBzip2 || goc == null || gnz) && sink != null) sink.ID();
            } catch(Exception e) {
                try {
                    if((useGzip || useBzip2 || goc == null || gnz) && sink != null) sink.ID();
                } catch(Exception) {
                }

                t(e);
            } finally {
                base.E = 0;
            }

            if(gnx) {
                try {
                    (new WJA(goo)).v();
                } catch(Exception) {
                }
                await Mw();
            }
        }

        async public override Task Mf() {
            // The base runs first; a decompressor in progress is reached through gsw or gsx, which
            // are null otherwise.
            await base.Mf();
            if(gsw != null) await gsw.Mf();
            if(gsx != null) await gsx.Mf();
        }

        public override void Mn() {
            // The same forwarding for the synchronous path.
            base.Mn();
            if(gsw != null) gsw.Mn();
            if(gsx != null) gsx.Mn();
        }

        /// <summary>
        /// Appends the file at x as an entry named r to an uncompressed archive, writing in place
        /// through an "rw" stream. The new header is placed at the first 512-byte boundary after
        /// the last entry's data, overwriting the old end zeros. After the data, padding and
        /// extraNullBytes zeros are written, and Mq re-reads the result.
        /// </summary>
        async public Task L(string x, string r) {
            if(((WWA)this).d()) m(125, "Component is busy.");
            if(useGzip) m(121, ".tar.gz files cannot be appended to.");
            if(useBzip2) m(121, ".bz2 files cannot be appended to.");
            gnx = false;

            try {
                gom = 0L;
                // gon is set from the source file before anything is written.
                gon = (new WJA(x)).o();

                // Re-reads first when no list is loaded (base.E is not 1) or the file changed
                // since MC, so gso describes the current file.
                if(base.E != 1 || ArchiveChanged()) {
                    await Mq();
                }

                base.E = 2;

                gsn = new WAV(goo, "rw");

                WWB file = new WWB();
                file.K = r;
                WJA att = new WJA(x);
                file.P = att.P();
                if(file.P < 0L) file.P = 0L;
                // Directories, as decided by XF, get size 0 and the directory type. Everything
                // else takes its size from the file.
                if(XF(x)) { file.f = 0L; file.gsl = true; } else file.f = att.o();

                if(!(new WJA(x)).S()) throw new WIQ(111, "File not found: " + x);

                byte[] DataHeader = BuildHeader(file);

                long headerPos = gsn.S();
                // The last data byte of the last stored entry is taken from its header, so data
                // blocks of zeros are kept. Without entries, walks back from the end to the last
                // nonzero byte, skipping the old end-of-archive zeros.
                if(gso != null && gso.Count > 0) {
                    WWB last = (WWB)gso[gso.Count - 1];
                    // Last data byte of the stored last entry. For example, v 512 and f 100 give
                    // 611, and the rounding below gives (611 + 512) / 512 * 512 = 1024. With f 0,
                    // this gives v - 1 and rounds to v, directly after that header.
                    headerPos = last.v + last.f - 1;
                } else
                while(--headerPos >= 0) {
                    gsn.o(headerPos);
                    if(gsn.K() != 0) break;
                }

                // If the backward walk found only zeros, headerPos is -1 and rounds to (-1 + 512)
                // / 512 * 512 = 0, so the header goes at the start.
                headerPos = (headerPos + 512) / 512 * 512;
                gsn.P(headerPos);
                gsn.o(headerPos);
                gsn.v(DataHeader);

                if(gol) v(DataHeader, DataHeader.Length, goo, gom);

                // Directories end after the header.
                if(XF(x)) return;

                WJx fp = new WJx(x);

                byte[] bufin = new byte[WWA.q];
                int len = 0;

                while((len = await fp.K(bufin, 0, WWA.q)) != -1 && !gnx) {
                    gom += len;
                    if(gol) v(bufin, len, goo, gom);
                    else v(null, 0, goo, gom);
                    
                    await gsn.S(bufin, 0, len);
                    await V(0);
                }
                fp.ID();

                // On cancellation, headerPos is given to gsn.P again and gsn is released through
                // u. The code returns without re-reading the archive.
                if(gnx) {
                    gsn.P(headerPos);
                    u();
                    base.E = 0;
                    return;
                }

                // Padding to the next 512-byte boundary, from the source file's size. For example,
                // 100 bytes need 412, and exact multiples of 512 need 0.
                int bytes_written = (int)(512L - (att.o() % 512L));
                if(bytes_written == 512) bytes_written = 0;
                // Padding and the end-of-archive zeros are written in one block. Progress is
                // reported only for the padding count.
                byte[] tempstore = new byte[bytes_written + extraNullBytes];
                for(int index = 0; index < (bytes_written + extraNullBytes); index++) tempstore[index] = 0;
                gsn.v(tempstore);
                if(gol) v(tempstore, bytes_written, goo, gom);

                u();
                base.E = 0;

                await Mq();
            } catch(IOException ioe) {
                t(ioe);
            } finally {
                if(base.E != 1) base.E = 0;
            }
        }

        /// <summary>
        /// Releases gsn through u, when it exists, and drops the parsed headers so the next read
        /// starts fresh.
        /// </summary>
        protected internal override void MR() {
            if(gsn != null) u();
            gso = null;
        }

        /// <summary>
        /// Parses the whole archive into gso and rebuilds gma. Headers are read at 512-byte steps.
        /// An unreadable or empty header gets one more try at the next block, and a second failure
        /// ends the listing, which matches tar's two-zero-block end marker. A 'L' record's name
        /// replaces the name of the next real entry.
        /// </summary>
        private void ReadArchive() {
            long length = 0;
            string LngName = null;

            if(useGzip || useBzip2) {
                DecompressToTemp();
                // After a cancelled decompression, gso and gma are left as they were.
                if(gnx) {
                    // shortcut if we'll end up overwriting this file anyway
                    return;
                }
                gsn = new WAV(f, "r");
            } else if(((WWA)this).f != null) {
                gsn = new WAV(((WWA)this).f);
            } else {
                gsn = new WAV(goo, "r");
            }
            gso = new WJJ();

            // An empty stream skips the loop, leaving gso and gma empty.
            if(gsn.S() == 0L) {
                length = -1L;
            }
            
            while(length != -1L) {
                WWB nextFile = null;
                try {
                    nextFile = ReadHeader(length);
                } catch(WIQ e) {
                    // Errors are reported through K with the count of entries read so far, and the
                    // loop continues as if the block were empty.
                    K(e.K(), e.j(), gso.Count, "");
                }
                if(nextFile == null && (length = NextHeaderPosition(length, 0L)) != -1L) {
                    try {
                        nextFile = ReadHeader(length);
                    } catch(WIQ e) {
                        K(e.K(), e.j(), gso.Count, "");
                    }
                }
                if(nextFile == null) {
                    break;
                } else if(nextFile.gsm) {
                    LngName = nextFile.K;
                } else {
                    if(!WIf.fY(LngName)) {
                        nextFile.K = LngName;
                        LngName = null;
                    }
                    gso.Add(nextFile);
                }
                // Advancing by the record's size also skips a 'L' record's name data.
                length = NextHeaderPosition(length, nextFile.f);
                nextFile = null;
            }
            gma.Clear();
            // Each WWf is filled from its header: the time is multiplied by 1000, the name is
            // split through L and G, the size goes to both i and z, and the mode bytes and link
            // names are copied.
            for(int i = 0; i < gso.Count; i++) {
                WWB file = (WWB)gso[i];
                gma.Add(new WWf());
                ((WWf)gma[i]).u(WJT.j(file.P * 1000L));
                ((WWf)gma[i]).m(L(file.K));
                ((WWf)gma[i]).X(G(file.K));
                ((WWf)gma[i]).i(file.f);
                ((WWf)gma[i]).z(((WWf)gma[i]).qu());
                ((WWf)gma[i]).W(0);
                ((WWf)gma[i]).fC(file.gsi);
                ((WWf)gma[i]).fO(file.gsj);
                ((WWf)gma[i]).ff(file.gsk);
            }
        }

        /// <summary>
        /// Async twin of ReadArchive, awaiting DecompressToTempAsync and ReadHeaderAsync.
        /// </summary>
        async private Task ReadArchiveAsync() {
            long length = 0;
            string LngName = null;

            if(useGzip || useBzip2) {
                await DecompressToTempAsync();
                if(gnx) {
                    // shortcut if we'll end up overwriting this file anyway
                    return;
                }
                gsn = new WAV(f, "r");
            } else if(((WWA)this).f != null) {
                gsn = new WAV(((WWA)this).f);
            } else {
                gsn = new WAV(goo, "r");
            }
            gso = new WJJ();

            if(gsn.S() == 0L) {
                length = -1L;
            }
            
            while(length != -1L) {
                WWB nextFile = null;
                try {
                    nextFile = await ReadHeaderAsync(length);
                } catch(WIQ e) {
                    K(e.K(), e.j(), gso.Count, "");
                }
                if(nextFile == null && (length = NextHeaderPosition(length, 0L)) != -1L) {
                    try {
                        nextFile = await ReadHeaderAsync(length);
                    } catch(WIQ e) {
                        K(e.K(), e.j(), gso.Count, "");
                    }
                }
                if(nextFile == null) {
                    break;
                } else if(nextFile.gsm) {
                    LngName = nextFile.K;
                } else {
                    if(!WIf.fY(LngName)) {
                        nextFile.K = LngName;
                        LngName = null;
                    }
                    gso.Add(nextFile);
                }
                length = NextHeaderPosition(length, nextFile.f);
                nextFile = null;
            }
            gma.Clear();
            for(int i = 0; i < gso.Count; i++) {
                WWB file = (WWB)gso[i];
                gma.Add(new WWf());
                ((WWf)gma[i]).u(WJT.j(file.P * 1000L));
                ((WWf)gma[i]).m(L(file.K));
                ((WWf)gma[i]).X(G(file.K));
                ((WWf)gma[i]).i(file.f);
                ((WWf)gma[i]).z(((WWf)gma[i]).qu());
                ((WWf)gma[i]).W(0);
                ((WWf)gma[i]).fC(file.gsi);
                ((WWf)gma[i]).fO(file.gsj);
                ((WWf)gma[i]).ff(file.gsk);
            }
        }

        /// <summary>
        /// Detects the base-256 marker ToBinaryField writes: 0x80 followed by three zero bytes.
        /// </summary>
        private bool IsBinaryField(long loc) {
            gsn.o(loc);
            if(gsn.d() == 0x80 && (byte)gsn.d() == 0 && (byte)gsn.d() == 0 && (byte)gsn.d() == 0) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads 8 bytes as one big-endian number, the inverse of ToBinaryField's bytes 4 to 11.
        /// </summary>
        private long ReadBinaryField(long pos) {
            gsn.o(pos);
            long result = 0L;
            for(int i = 0; i < 8; i++) {
                result <<= 8;
                result |= gsn.d();
            }
            return result;
        }

        private string DecodeName(byte[] field) {
            // Mirrors EncodeName's choice on gnw, so names decode with the same WIf encoding they
            // were written with.
            return WIf.fY(gnw) ? WIf.fr(field) : WIf.fO(field, gnw);
        }

        /// <summary>
        /// Lists the archive. Without a supplied stream it requires a non-empty goo naming an
        /// existing file. Any old gsn is released, base.E is set to 1, and the headers are parsed
        /// and released through u. On IOException, gma is cleared, WWA.j() runs, and the error goes
        /// to t.
        /// </summary>
        async public override Task Mq() {
            gnx = false;
            if(((WWA)this).d()) {
                m(125, "Component is busy.");
            }
            if(((WWA)this).f == null && goo.Equals("")) {
                m(119, "A valid archive filename must be specified.");
            }
            if(((WWA)this).f == null && !new WJA(goo).S()) {
                m(119, "Archive does not exist. Please specify a valid archive filename.");
            }
            try {
                if(gsn != null) {
                    u();
                }
                base.E = 1;
                gnx = false;
                await ReadArchiveAsync();
                u();
            } catch(IOException ioe) {
                gma.Clear();
                ((WWA)this).j();
                t(ioe);
            }
        }

        /// <summary>
        /// Synchronous twin of Mq, using ReadArchive.
        /// </summary>
        public override void Mb() {
            gnx = false;
            if(((WWA)this).d()) {
                m(125, "Component is busy.");
            }
            if(((WWA)this).f == null && goo.Equals("")) {
                m(119, "A valid archive filename must be specified.");
            }
            if(((WWA)this).f == null && !new WJA(goo).S()) {
                m(119, "Archive does not exist. Please specify a valid archive filename.");
            }
            try {
                if(gsn != null) {
                    u();
                }
                base.E = 1;
                gnx = false;
                ReadArchive();
                u();
            } catch(IOException ioe) {
                gma.Clear();
                ((WWA)this).j();
                t(ioe);
            }
        }

        /// <summary>
        /// Always throws WIQ 131; it is reached only through setPermissions, which e never sets to
        /// true.
        /// </summary>
        private void ApplyPermissions(int i) { throw new WIQ(131, "Tar permissions are not supported in .NET."); }

        /// <summary>
        /// Extracts entry i using gso[i], so the archive must have been read with gso still aligned
        /// to gma and gsn open. Directories are created under glz and checked. Symlinks and
        /// hardlinks are reported through S or K with codes 134 and 135. Regular files are handed
        /// to v as a WAU over gsn from the data start for f bytes, with the time multiplied by
        /// 1000.
        /// </summary>
        protected internal override void Mq(int i) {
            WWB file = (WWB)gso[i];
            if(file.gsl) {
                // This is a directory.
                string DirName = glz + ((WWf)gma[i]).qi();
                WJA em_dee_fee_dot = new WJA(DirName);
                em_dee_fee_dot.e();
                if(!em_dee_fee_dot.u()) m(113, "Failed to create necessary directories.");
            } else if(file.gsj.Length > 0) {
                S("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, i, file.K, this.symlinkAction == 0);
                /* Symlinks not supported by .NET */
            } else if(file.gsk.Length > 0) {
                K("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, i, file.K);
                /* Hardlinks not supported by .NET */
            } else {
                WJV foo = new WAU(gsn, file.v, file.f);
                v(((WWf)gma[i]).qi(), ((WWf)gma[i]).qa(), foo, file.P * 1000L, i, null);
            }
            if(setPermissions) ApplyPermissions(i);
        }

        /// <summary>
        /// Async twin of Mq(int), handing regular files to base.f.
        /// </summary>
        async protected internal override Task Mb(int i) {
            WWB file = (WWB)gso[i];
            if(file.gsl) {
                // This is a directory.
                string DirName = glz + ((WWf)gma[i]).qi();
                WJA em_dee_fee_dot = new WJA(DirName);
                em_dee_fee_dot.e();
                if(!em_dee_fee_dot.u()) m(113, "Failed to create necessary directories.");
            } else if(file.gsj.Length > 0) {
                S("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, i, file.K, this.symlinkAction == 0);
                /* Symlinks not supported by .NET */
            } else if(file.gsk.Length > 0) {
                K("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, i, file.K);
                /* Hardlinks not supported by .NET */
            } else {
                WJV foo = new WAU(gsn, file.v, file.f);
                await base.f(((WWf)gma[i]).qi(), ((WWf)gma[i]).qa(), foo, file.P * 1000L, i, null);
            }
            if(setPermissions) ApplyPermissions(i);
        }

        public string N() {
            // Read by CreateTempFile to choose between the default temp location and this
            // directory.
            return tempPath;
        }

        public void fW(string x) {
            tempPath = x;
        }

        /// <summary>
        /// Handles the named settings. x.K() selects a read, which returns the current value as
        /// text. Otherwise the value from x.P(), x.i() or x.o() is applied through the matching
        /// setter, with that setter's busy or support checks. extranullbytes is stored directly
        /// with no check. Names not handled here go to base.b.
        /// </summary>
        protected internal async override Task<string> b(WIB x) {
            if(x.m("setfilepermissions")) {
                if(x.K()) return v().ToString() ?? "";
                e(x.P());
                return "";
            }

            if(x.m("writetoprogressevent")) {
                if(x.K()) return z().ToString() ?? "";
                c(x.P());
                return "";
            }

            if(x.m("extranullbytes")) {
                if(x.K()) return extraNullBytes.ToString() ?? "";
                // No check is made on this value before it is stored. MV and L size their trailing
                // zero buffers from it.
                extraNullBytes = x.i();
                return "";
            }

            if(x.m("UseBzip2Compression")) {
                if(x.K()) return c().ToString() ?? "";
                m(x.P());
                return "";
            }

            if(x.m("BlockSize")) {
                if(x.K()) return m().ToString() ?? "";
                i(x.i());
                return "";
            }

            if(x.m("TempPath")) {
                if(x.K()) return N() ?? "";
                fW(x.o());
                return "";
            }
            
            if(x.m("SymlinkAction")) {
                if(x.K()) return X().ToString() ?? "";
                fr(x.i());
                return "";
            }
            
            if(x.m("CompressionLevel")) {
                if(x.K()) return i().ToString() ?? "";
                ((WWA)this).Y(x.i());
                return "";
            }

            if(x.m("InvalidCharReplacement")) {
                if(x.K()) return F() ?? "";
                Y(x.o());
                return "";
            }

            string chain = await base.b(x);
            return chain;
        }
    }
}
