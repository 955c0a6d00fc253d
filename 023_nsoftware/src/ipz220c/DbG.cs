using System;
using System.IO;

namespace ipz220c
{
    /// <summary>
    /// This class is used to do the underlying work for reading Zip archives.
    /// </summary>
    internal class DbG {
        internal DkS X;
        internal DbA[] elr;
        private DON owner;

        /// <summary>
        /// Sets the decryption password.
        /// </summary>
        ///
        ///
        ///	<remarks>	The password is given as an array of bytes.
        ///
        /// </remarks>
        public virtual void Q(byte[] password)
        {
            b = password;
        }

        /// <summary>
        /// Reports whether the archive has Zip64 extensions.
        /// </summary>
        protected internal bool elq = false;
        private bool allowSpanning = false;
        private byte[] copyBuffer;

        /// <summary>
        /// Used for PKWare Strong Encryption.
        /// </summary>
        internal DVy N = null;

        /// <summary>
        /// The offset of the central directory.
        /// </summary>
        internal long els = 0L;

        /// <summary>
        /// The encoding of file names.
        /// </summary>
        internal string elt = "";

        /// <summary>
        /// Archive comment.
        /// </summary>
        internal string S = "";

        /// <summary>
        /// The name of the zip file.
        /// </summary>
        internal string v = "";
        private bool strongEncryption = false;

        /// <summary>
        /// The decryption password. This is used to decrypt encrypted entries.
        /// </summary>
        protected internal byte[] b = new byte[0];

        /// <summary>
        /// Number of entries in archive.
        /// </summary>
        public int elv = -1;

        /// <summary>
        /// The extra data field currently being parsed. When a field is taken out,
        /// the remaining extra data is left here.
        /// </summary>
        internal byte[] c = null;
        private long lastModified = 0L;
        private bool suspended = false;

        /// <summary>
        /// Creates a DbG object.
        /// </summary>
        /// <param name="owner">The component that receives error events.
        /// </param>
        public DbG(DON owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Creates a DbG object and opens a file.
        /// </summary>
        /// <param name="fileName">The name of the file to open.
        /// </param>
        /// <param name="encoding">The encoding of file names and comments.
        /// </param>
        /// <param name="owner">The component that receives error events.
        /// </param>
        /// <param name="spanning">Whether the archive may span multiple disks.
        /// </param>
        public DbG(string fileName,string encoding, DON owner, bool spanning) : this(owner) {
            this.allowSpanning = spanning;
            this.elt = encoding;
            this.v = fileName;
            DGO file = new DGO(fileName);
            if (file.V() > 4294967295L) {
                this.elq = true;
            }
            this.X =  new DkS(file, "r");
            try 
            {
                this.H();
            } 
            catch(Exception ex) 
            {
                this.X.d();
                throw(ex);
            }
        }

        /// <summary>
        /// Creates a DbG object and opens an in memory zip file.
        /// </summary>
        /// <param name="data">The buffer the in memory zip is stored in.
        /// </param>
        /// <param name="encoding">The encoding of file names and comments.
        /// </param>
        /// <param name="owner">The component that receives error events.
        /// </param>
        /// <param name="spanning">Whether the archive may span multiple disks.
        /// </param>
        public DbG(byte[] data, string encoding, DON owner, bool spanning) : this(owner) {
            this.allowSpanning = spanning;
            this.elt = encoding;
            this.v = "";
            this.X = new DkS(data);
            this.H();
        }

        /// <summary>
        /// Creates a DbG object and opens a stream.
        /// </summary>
        /// <param name="stream">The stream representing the archive to open.
        /// </param>
        /// <param name="encoding">The encoding of file names and comments.
        /// </param>
        /// <param name="owner">The component that receives error events.
        /// </param>
        /// <param name="spanning">Whether the archive may span multiple disks.
        /// </param>
        public DbG(DGm stream, string encoding, DON owner, bool spanning) : this(owner) {
            this.allowSpanning = spanning;
            this.elt = encoding;
            this.v = "";
            this.X = new DkS(stream);
            this.H();
        }

        /// <summary>
        /// Sets whether strong encryption is in use.
        /// </summary>
        public void i(bool strong)
        {
            this.strongEncryption = strong;
        }

        // Parse a little endian integer of the given length.
        private static long ParseLittleEndian(byte[] buffer,int offset,int length) {
            // Rejects an offset that would let the read run past the buffer end; checking against
            // Length - length also covers a negative offset.
            if(offset < 0 || offset > buffer.Length - length) {
                throw new IOException("Internal out of bounds error in ParseLeShort.");
            }
            long value = 0;
            // Walks from the highest byte down so the first byte read ends up least significant,
            // e.g. bytes 0x34,0x12 give 0x1234.
            for(int n = length-1; n >= 0; n--) {
                value = (value << 8) | (buffer[offset+n] & 0xFF);
            }
            return value;
        }

        // Parse a 2 byte int, starting at the given position.
        public static int L(byte[] buffer,int offset) {
            return (int)ParseLittleEndian(buffer,offset,2);
        }

        // Parse an 8 byte long, starting at the given position.
        public static long B(byte[] buffer,int offset) {
            return ParseLittleEndian(buffer, offset, 8);
        }

        // Read 1 byte int
        internal int C() {
            return this.X.u() & 0xff;
        }

        // Read a 2 byte int into an integer of at least 16 bits.
        internal int x() {
            // The two C() calls run left to right in C#, so the first byte read is the low byte.
            return this.C() | (this.C() << 8);
        }

        // Read 4 byte int into an integer of at least 32 bits.
        internal int V() {
            return this.x() | ((this.x() << 16));
        }

        // Read an 8 byte int.
        internal long r() {
            // Each half is masked to 32 bits before combining, so a negative int from V() does not
            // sign-extend into the high word.
            return ((this.V()) & 0xffffffffL) | ((this.V() & 0xffffffffL) << 32);
        }

        // Consume the given number of bytes from the stream and store them in a 
        // string. If utf8 is true, do a raw encoding, otherwise use
        // the current encoding.
        internal string o(int length,bool utf8) {
            byte[] data = new byte[length];
            this.X.x(data,0,data.Length);

            if(utf8) {
                return ZG.m(data);
            }
            else 
            {
                // An empty encoding name selects the default decoder instead of a named code page.
                return this.elt.Equals("")?ZG.u(data):ZG.A(data,this.elt);
            }
        }

        // Read the zip64 end of central directory record.
        internal void e(long endRecord) {
            // The Zip64 locator is 20 bytes and sits just before the end record; the +1 offsets
            // the pre-decrement in the loop so the first probe is endRecord - 20.
            long position = endRecord - 20L + 1;

            // Find the zip64 end of central directory locator signature.
            do {
                --position;
                // Bounds the backward scan to 65557 bytes from the end (22-byte end record plus
                // the largest 65535-byte comment), so a file with no locator fails instead of
                // scanning the whole archive.
                if(position < 0L || (this.X.A() - position) > 65557L) {
                    throw new Zy(101, "The central directory was not found."); 
                }
                this.X.H(position);
            } while(this.V() != 0x07064b50);

            //
            // We are now at the correct place.
            //

            // Get disk upon which the zip64 end of cd record is located.
            if(this.V() != 0) {
                throw new Zy(101, "Archives spanning multiple disks are not supported."); 
            }

            // Offset of the Zip64 end of central directory record, read before the disk count that
            // follows it in the locator.
            long recordOffset = this.r();

            // Total number of disks.
            if(!this.allowSpanning && this.V() != 0x01) {
                throw new Zy(101, "Archives spanning multiple disks are not supported."); 
            }

            this.X.H(recordOffset);
            int signature = this.V();

            if(signature != 0x06064b50) {
                throw new Zy(101, "The Zip64 central directory was not found.");
            }

            this.r(); // Ignore size of record.

            this.x(); // Skip version MadeBy

            int versionNeeded = this.x();
            // Version 45 is the highest "version needed" accepted here; the check is skipped when
            // spanning is allowed.
            if(!this.allowSpanning && versionNeeded > 45) {
                throw new Zy(101, "The archive was created using an unsupported version of Zip."); 
            }

            long diskNumber = this.r(); // Current number of disk
            if(diskNumber != 0L) {
                throw new Zy(101, "Archives spanning multiple disks are not supported.");
            }

            // Note any archive spanning is ignored.
            long centralDirectoryDisk = this.r(); // Disk number [CDR&CD]
            long entryCount = this.r(); // No. entries in this CD

            // Each central directory record takes at least 46 bytes of the archive.
            if(entryCount < 0L || entryCount > int.MaxValue || entryCount > this.X.A() / 46L) {
                throw new Zy(101, "Invalid number of entries in the Zip64 central directory.");
            }

            this.elv = (int)entryCount;

            // The total count is skipped; the per-disk count read above is the one used.
            this.r(); // Total number of entries.
            // The Zip64 central directory offset replaces the 32-bit value from the end record.
            this.els = this.r();
        }

        // Take the Zip64 extra data field out of the current extra data.
        private byte[] TakeZip64ExtraField() {
            return this.FindExtraField(this.c,1,true);
        }

        /// <summary>
        /// Parse the extra data format.
        /// </summary>
        /// <param name="extra">The extra data buffer.
        /// </param>
        /// <param name="headerId">The header ID we are looking for.
        /// </param>
        /// <param name="remove">Whether the found field is removed, leaving the rest in c.
        /// </param>
        private byte[] FindExtraField(byte[] extra, int headerId, bool remove) 
        {
            // An empty extra field simply has no match; anything shorter than one 4-byte header is
            // malformed.
            if (extra.Length == 0) return new byte[0];

            if (extra.Length < 4) throw (new Zy(101, "Invalid format for extra data."));
            int pos = 0;

            while (true)
            {
                // Reaching the exact end means no field matched; overshooting is caught by the
                // length check below.
                if (pos == extra.Length) return new byte[0];
                if (extra.Length < pos+4) throw (new Zy(101, "Invalid format for extra data."));

                int id = L(extra, pos);
                int size = L(extra, pos+2);

                // Skips the whole field: 4 header bytes plus its declared size.
                if (id != headerId)
                    pos += 4+size;
                else 
                {
                    byte[] field = new byte[size];
                    // The declared size is checked against the buffer before copying so a
                    // truncated field fails cleanly.
                    if (pos+4+size > extra.Length) throw(new Zy(101, "Unexpected end to extra data."));
                    DGV.e(extra, pos+4, field, 0, field.Length);
                    if (!remove) return field;

                    // Rebuilds c without the removed field, e.g. a 30-byte extra holding a 20-byte
                    // field (4 + 16) leaves 14 bytes.
                    this.c = new byte[extra.Length-(field.Length+4)];
                    DGV.e(extra, 0, this.c, 0, pos);
                    DGV.e(extra, pos+4+field.Length, this.c, pos, this.c.Length-pos);
                    return field;
                }
            }		
        }

        // Process the Zip64 extra data field to find 
        // Zip64 info.
        private void ApplyZip64Extra(DbA entry) {
			
            // Takes the Zip64 field out of the extra data stored on the entry, so only the
            // remaining fields are kept on it.
            byte[] extra = entry.gw();
            this.c = extra;

            byte[] zip64 = this.TakeZip64ExtraField();

            extra = this.c;

            entry.ye(extra);
            if (zip64.Length != 0) entry.Q(true);

            int pos = 0;

            // Zip64 values appear only for fields set to 0xFFFFFFFF, in fixed order: uncompressed
            // size, compressed size, local header offset. pos advances only for present values.
            if (entry.d() == 0xffffffffL) 
            {
                entry.k(DbG.B(zip64, pos));
                pos += 8;
            }

            if (entry.e() == 0xffffffffL) 
            {
                entry.A(DbG.B(zip64, pos));
                pos += 8;
            }

            if (entry.gk() == 0xffffffffL) 
            {
                entry.yO(DbG.B(zip64, pos));
                pos += 8;
            }
        }

        // Parse the local header extra data of a file with only Zip64 extra data.
        private DbA ParseLocalZip64Extra(byte[] extra) {
            // A throwaway holder used only to carry the two sizes parsed from the local extra
            // field.
            DbA entry = new DbA("dummy");

            c = extra;
            byte[] zip64 = TakeZip64ExtraField();
            int pos = 0;

            // A local Zip64 field must hold exactly uncompressed then compressed size, 16 bytes;
            // any other length is rejected below.
            entry.k(DbG.B(zip64, pos));
            pos += 8;

            entry.A(DbG.B(zip64, pos));
            pos += 8;

            if (pos != zip64.Length) throw(new Zy(101, "Invalid Zip64 Local Extra Data Header. [" + pos + "]"));

            return entry;
        }

        // Find a crude estimate for where the central directory is stored.
        internal long P(long position) {
            // The current position is read but not restored; the seeker is left wherever the scan
            // stopped.
            long current = this.X.m();
            // Scans backward one byte at a time for a central directory header signature; returns
            // -1 if none is found down to offset 0.
            while (position >= 0) {
                this.X.H(position);
                if (this.V() == 0x02014b50) 
                    // Central directory signature
                    return position;
                position--;
            }
            return -1L;
        }
		
        // Find a crude estimate for where the i^th local header is stored.
        internal long L(int index) {
            long end = this.X.m();

            int found = -1;
            // Forward byte scan counting local header signatures; returns the offset of the
            // index-th one, or -1 if there are fewer.
            for (long pos = 0L; pos < end - 4; pos++) {
                this.X.H(pos);
                if (this.V() == 0x04034b50) {
                    found++;

                    if (found == index) 
                        return pos;

                    // Jumps past the matched signature; the loop increment adds one more byte.
                    pos += 4;
                }
            }
            return -1L;
        }

        /// <summary>
        /// Parse a Zip archive to find the entries.
        /// </summary>
        internal void H() {
            // Find central directory signature.
            // Upper bound: 22L + 0xffff is maximum
            // size of end of central directory record.
            long searchPos = this.X.A() - 22L;

            // Search backwards for the end of central directory
            // record.
            do {
                if(searchPos < 0L || (this.X.A() - searchPos) > 65557L) {
                    throw new Zy(101, "The central directory was not found."); 
                }
                // searchPos is decremented after the seek, so after the loop it sits one byte
                // before the found record. The recovery scan starts there.
                this.X.H(searchPos--);
            } while(this.V() != 0x06054b50);

            // Found the central directory structure.
            long endRecord = X.m() - 4;

            // Number of this disk
            if (this.x() != 0) {
                throw new Zy(101, "Archives spanning multiple disks are not supported."); 
            }
                    
            // Offset 10 holds the total entry count; offsets 4 through 9 are skipped.
            this.X.H(endRecord+10);

            // Number of entries in this central directory
            this.elv = this.x();

            // Position of first central directory file header
            this.X.H(endRecord+16);
            this.els = (this.V() & 0xffffffffL);

            // 0xFFFFFFFF offset or 0xFFFF count is the marker that the real values are in the
            // Zip64 records.
            if (this.els == 0xffffffffL || elv == 0xffff) {
                this.elq = true;
                this.e(endRecord);
            }

            // Comment length
            this.X.H(endRecord+20);
            int archiveCommentLength = this.x();

            if (archiveCommentLength > 0)
                this.S = this.o(archiveCommentLength, false);

            X.H(els);
            elr = new DbA[elv];
            bool recovered = false;

            // Reads central directory files.
            for (int index = 0; index < elv; index++) {

                long entryStart = this.X.m();
                if (this.V() != 0x02014b50)  // Central directory signature.
                {	
                    // Only one recovery is tried. If the stated offset is wrong, the directory is
                    // searched backward from the end record, and the loop index is rewound so this
                    // entry is read again.
                    if (!recovered) 
                    {
                        recovered = true;
                        long guess = this.P(searchPos);
                        if (guess >= 0L) 
                        {
                            this.els = guess;
                            this.X.H(this.els);
                            index--;
                            continue;
                        }
                    }
                    throw new Zy(101, "Wrong central directory signature.");
                }
                // Skips the signature and "version made by".
                this.X.H(entryStart+6);

                // Version needed to extract
                int versionNeeded = this.x();

                this.X.H(entryStart+8);
                // General purpose bit flag
                int flags = this.x();
                bool encrypted = ((flags & 0x01) == 0x01);
                bool utf8 = ((flags & 0x0800) == 0x0800);

                // Compression method
                int method = this.x();

                // Timestamp
                int dosTime = this.V();

                // CRC-32
                int crc = this.V();

                // Compressed size
                long compressedSize = this.V() & 0xffffffffL;

                // Uncompressed size
                long size = this.V() & 0xffffffffL;

                // File name length.
                int nameLength = this.x();

                // Extra field length
                int extraLength = this.x();

                // File comment length
                int commentLength = this.x();

                // Disk number start and internal attributes are ignored.
                this.x();
                this.x();
                // External attributes
                int externalAttributes = this.V();

                // relative offset of local header.
                this.X.H(entryStart+42);
                // The local header offset is read at fixed offset 42 of the record; seeking there
                // skips the ignored fields in between.
                long localOffset = this.V() & 0xffffffffL;
                // Any 0xFFFFFFFF marker means this entry needs the Zip64 extra field, which turns
                // Zip64 parsing on for the rest of the archive.
                if (localOffset == 0xffffffffL || compressedSize == 0xffffffffL || size == 0xffffffffL)
                    this.elq = true;

                // A zero offset is genuine only for the first entry, so otherwise the local header
                // is found by scanning. The position is restored so the name is read from the
                // right place.
                if (localOffset == 0L && (recovered || index > 0)) {
                    long savedPos = X.m();
                    long guess = this.L(index);
                    if (guess >= 0) {
                        localOffset = guess;
                    }
                    X.H(savedPos);
                }

                String name = this.o(nameLength, utf8);
                DbA entry = new DbA(name);

                // Method 99 marks AES; the real method is then expected to come from the AES extra
                // field.
                if (method != 99) {
                    entry.d(method);
                }
                else 
                {
                    entry.m(true);
                }

                entry.s(crc & 0xffffffffL);
                entry.k(size);
                entry.A(compressedSize);
                entry.yA(dosTime);
                entry.J(encrypted);
                entry.yd(flags);
                entry.yw(versionNeeded);
                entry.yF(externalAttributes);
                entry.yP(index);
                entry.yO(localOffset);
				
                // File extra field
                if (extraLength > 0) {	
                    byte[] extra = new byte[extraLength];
                    this.X.x(extra,0,extraLength);
                    entry.ye(extra);
                    // Zip64 parsing depends on elq, which may have been set by this entry's own
                    // markers or by an earlier one.
                    if (this.elq) {
                        this.ApplyZip64Extra(entry);
                    }

                    bool strong = ((flags & 0x40) != 0);
			
                    if (strong) {
                        // Looks up the strong encryption header in the full extra data as read,
                        // not the version with the Zip64 field removed.
                        byte[] strongData = this.FindExtraField(extra, 0x17, false);
                        if (strongData != null && strongData.Length != 0) {
                            entry.yV(strongData);
                        }
                    }

                    if (entry.Q()) {
                        byte[] aesData = this.FindExtraField(extra, 0x9901, false);
                        entry.yg(aesData);
                        if (this.N == null) {
                            this.N = new DVy();
                        }
                    }
                }

                // File comment
                if (commentLength > 0) {
                    entry.yc(o(commentLength,utf8));
                }

                this.elr[index] = entry;
            }
        }

        /// <summary>
        /// Return the i^th entry from an archive.
        /// </summary>
        ///
        ///
        ///	<param name="index">The index of the entry to access.
        /// </param>
        public DbA m(int index) {
            return this.elr[index];
        }

        /// <summary>
        /// Used to Fire the Error event.
        /// </summary>
        protected internal void t(bool canContinue,Zy error,int index) {
            bool[] cont = new bool[1];
            cont[0] = canContinue;
            this.owner.FireError(error.o(),0,index,this.v,cont);
            // The error handler can clear cont to stop; an error is thrown only when the continue
            // flag ends up false.
            if(!cont[0]) throw error;
        }

        // Check the local file header and return the position of the entry's data.
        private long SeekToEntryData(DbA entry,int index) {
            long headerOffset = entry.gk();
            // The local header is checked against the central directory before the entry's data is
            // trusted.
            this.X.H(headerOffset);
            if(this.V() != 0x04034b50) {
                this.t(false,new Zy(101,"Wrong local header signature"),index);
            }

            // Skip: version, bit flags
            this.X.H(headerOffset+6);
            int flags = this.x();
            if(entry.V() != ((flags & 0x01) == 0x01)) {
                this.t(false,new Zy(101,"Encryption bit mismatch"),index);
            }
			
            // Compression method
            if(entry.u() != this.x()) {
                this.t(false,new Zy(101,"Compression method mismatch"),index);
            }

            // timestamp
            long dosTime = this.V();
            // A zero local timestamp is accepted; a different non-zero one only raises a
            // continuable error.
            if(dosTime != 0L && entry.gd() != dosTime) {
                this.t(true,new Zy(101,"Dos time mismatch"),index);
            }

            // Go to filename length.
            this.X.H(headerOffset+26);
            int nameLength = this.x();
            int extraLength = this.x(); // Extra field length
            // The local header is 30 fixed bytes, then the name, then the extra field; e.g. name 8
            // and extra 20 give data at offset + 58.
            long dataStart = headerOffset + 30 + nameLength + extraLength; // Pointer to our compressed data.
            long size = 0L;
            long compressedSize = 0L;

            // Size are built into the data stream.
            if((flags & 0x08) == 0x08) {
                // With bit 3 set, the CRC and sizes in the local header may be zero, so they are
                // not compared.
                return dataStart;
            }

            // Goto CRC
            X.H(headerOffset+14);
            if(entry.n() != (this.V() & 0xffffffffL))
                this.t(false,new Zy(101,"CRC mismatch"),index);
			
            // Get compressed and uncompressed sizes
            long localCompressed = this.V() & 0xffffffffL;
            long localSize = this.V() & 0xffffffffL;

            if(localCompressed != 0xffffffffL)
                compressedSize = localCompressed;

            if(localSize != 0xffffffffL)
                size = localSize;
			
            // Get uncompressed and compressed sizes from the Zip64 extra data.
            if(localCompressed == 0xffffffffL || localSize == 0xffffffffL) 
            {
                // The local extra field is read directly because the fixed size fields only hold
                // the 0xFFFFFFFF marker.
                X.H(headerOffset+30+nameLength);
                byte[] extra = new byte[extraLength];
                for(int i=0;i<extraLength;i++) extra[i] = this.X.u();
                DbA local = this.ParseLocalZip64Extra(extra);
				
                compressedSize = local.e();
                size = local.d();
            }

            if(size != entry.d()) 
                this.t(false,new Zy(101,"Decompressed size mismatch in local header"),index);
            if(compressedSize != entry.e()) 
                this.t(false,new Zy(101,"Compressed size mismatch in local header"),index);

            return dataStart;
        }

        // Write an integer of the given number of bytes, in little
        // endian order.
        private void WriteLittleEndian(DGi output,long value,int count) {
            for(int i=0;i<count;i++) {
                // Writes the low count bytes, least significant first; -1 with count 4 writes FF
                // FF FF FF.
                output.YD((int)(byte)(value >> (8 * i)));
            }
        }
		
        // Copies the next count bytes from the seeker to output. A negative count copies to the end.
        private void CopyBytes(DkS source,DGi output,long count,DDm progress) 
        {
            if (copyBuffer == null) copyBuffer = new byte[2000];

            long remaining = count;
            int read = 0;
            while(remaining != 0) 
            {
                if(progress != null) {
                    if(progress.A()) {
                        // Stops quietly on cancel; callers must check progress.A() to tell this
                        // apart from a full copy.
                        return;
                    }
                    progress.V(0);
                }

                // A negative count never reaches zero by subtraction, so it copies in 2000-byte
                // chunks until a short read.
                int chunk = remaining <= 2000 && remaining > -1 ? (int)remaining : 2000;
                read = source.x(copyBuffer,0,chunk);
                output.Iq(copyBuffer,0,read);
                // A short read means end of input and stops the copy even if bytes are still
                // expected.
                remaining = read == chunk ? remaining - chunk : 0;
            }
        }

        /// <summary>
        /// Delete the marked entries from the current archive.
        /// </summary>
        /// <param name="deleted">The list of files to delete.
        /// </param>
        /// <param name="progress">The dialog used to update the progress meter.
        /// </param>
        public void k(bool[] deleted,DDm progress) 
        {
            // The rewrite ends by replacing a file on disk, so only file archives can be used.
            if(!this.X.o()) throw new IOException("Delete is not currently supported for in-memory archives.");
            DGO tempFile = DGO.Q("ipwz","tmp");

            DGi output = new DGi(tempFile);

            this.X.H(0L);
            long[] offsets = new long[this.elr.Length];
            long dataSize = 0L;
            int kept = 0;

            for(int i = 0;i<elr.Length;i++) {
                long length;
                // An entry's span reaches up to the next local header, or up to the central
                // directory for the last entry. This assumes entries are stored in offset order.
                if(i == this.elr.Length - 1) {
                    length = this.els - this.elr[i].gk();
                } else {
                    length = this.elr[i+1].gk() - this.elr[i].gk();
                }

                if(progress.o()) {
                    // Lets the progress object override the delete flag for this entry.
                    bool[] delete = new bool[]{deleted[i]};
                    progress.B(i,delete);
                    deleted[i] = delete[0];
                }

                if(!deleted[i]) {
                    kept++;

                    CopyBytes(this.X,output,length,progress);
                    if(progress.A()) // User has cancelled
                    { 
                        output.Yb();
                        tempFile.B();
                        return;
                    }

                    offsets[i] = dataSize;
                    dataSize += length;
                } else {
                    // Skip file
                    long toSkip = length;
                    // Skips in steps below int.MaxValue because the skip call takes an int.
                    int step = 1000000000;
                    while(toSkip > step) {
                        this.X.e(step);
                        toSkip -= step;
                    }
                    this.X.e((int)toSkip);
                }

                if(progress.o()) {
                    progress.L(i);
                }
            }

            // The cursor now sits at the central directory, because the entry spans end there.
            int cdSize = 0;

            for(int i=0;i<this.elr.Length;i++) {
                long recordStart = this.X.m();
                // Name, extra and comment lengths sit at offsets 28, 30 and 32 of a central
                // record; the seeks return to the start before copying.
                this.X.H(recordStart + 28);

                int nameLength = this.x();
                this.X.H(recordStart + 32);

                int commentLength = this.x();
                this.X.H(recordStart + 30);

                int extraLength = this.x();

                this.X.H(recordStart);
                if(deleted[i]) { 
                    this.X.e(46);
                    this.X.e(nameLength+commentLength+extraLength);
                }
                else
                {
                    int zip64Length = 0;


                    // Each value above 4294967294 needs 8 bytes in the Zip64 field, and 4 header
                    // bytes are added when any are present, e.g. one large offset gives 12.
                    if(this.elr[i].e() > 4294967294L) zip64Length+=8;
                    if(this.elr[i].d() > 4294967294L) zip64Length+=8;
                    if(offsets[i] > 4294967294L) zip64Length+=8; 
                    if(zip64Length > 0) zip64Length += 4;

                    // copy 30 bytes, then write the extra field length
                    this.CopyBytes(this.X,output,30,(DDm)null);
                    // The first 30 record bytes are copied, then the extra length is rewritten,
                    // and the old 2 bytes are skipped.
                    this.WriteLittleEndian(output,zip64Length+this.elr[i].gw().Length,2); 

                    this.X.e(2);
                    this.CopyBytes(this.X,output,10,(DDm)null);
                    // The local header offset is rewritten as the entry's new position in the
                    // rewritten data.
                    if(offsets[i] > 4294967294L)
                        this.WriteLittleEndian(output,-1,4);
                    else
                        this.WriteLittleEndian(output,offsets[i],4);

                    this.X.e(4);
                    this.CopyBytes(this.X,output,nameLength,(DDm)null);

                    if(zip64Length > 0) {
                        // Header ID 1 marks the Zip64 extra field, followed by its data length
                        // without the 4 header bytes.
                        this.WriteLittleEndian(output,1L,2);
                        this.WriteLittleEndian(output,zip64Length-4,2);

                        if(this.elr[i].d() > 4294967294L) this.WriteLittleEndian(output,this.elr[i].d(),8);
                        if(this.elr[i].e() > 4294967294L) this.WriteLittleEndian(output,this.elr[i].e(),8);
                        if(offsets[i] > 4294967294L) this.WriteLittleEndian(output,offsets[i],8); 
                    }
                    output.YD(this.elr[i].gw());
                    this.X.e(extraLength);
                    this.CopyBytes(this.X,output,commentLength,(DDm)null);
                    cdSize += 46 + nameLength + commentLength + this.elr[i].gw().Length + zip64Length;
                }
            }

            // The next record decides whether a Zip64 end record comes before the plain end
            // record.
            int signature = this.V();
            // Write the Zip64 CD formats, if neccessary
            if(signature == 0x06064b50) {
                this.elq = true;
            }

            if(this.elq) 
            {
                // Write the zip64 end of cd
                this.e(signature,output);

                // Copy the Z64 ECD record.
                this.CopyBytes(this.X,output,20L,(DDm)null);

                // Both entry counts are the kept entries, followed by the new directory size and
                // offset.
                this.WriteLittleEndian(output,kept,8);
                this.WriteLittleEndian(output,kept,8);
                this.WriteLittleEndian(output,cdSize,8);
                this.WriteLittleEndian(output,dataSize,8);
                this.X.e(32);

                // Copy the Z64 ECD locator record
                this.CopyBytes(this.X,output,8L,(DDm)null);
                // The locator points at the Zip64 end record, which starts right after the data
                // and the central directory.
                this.WriteLittleEndian(output,dataSize+cdSize,8);
                this.X.e(8);
                this.CopyBytes(this.X,output,4L,(DDm)null);

                signature = this.V();
            }

            // Write the non-z64 specific portion of the eCD
            this.e(signature,output);
            this.CopyBytes(this.X,output,4L,(DDm)null);

            int entryCount = kept;

            // 65535 in the 16-bit fields means the real count is in the Zip64 record.
            if(entryCount > 65534) entryCount = 65535;
            for(int n = 0;n < 2;n++) {
                this.WriteLittleEndian(output,entryCount,2);
            }

            this.WriteLittleEndian(output, cdSize, 4);
            if(this.elq) 
                this.WriteLittleEndian(output,-1L,4);
            else 
                this.WriteLittleEndian(output,dataSize,4);

            this.X.e(12);
            // Copies the archive comment length and comment through to the end of the file.
            this.CopyBytes(this.X,output,-1L,(DDm)null);
            output.Yb();
            // The source is closed before the original file is replaced.
            X.d();
			
            bool copyMode = progress.x();

            // Over write original zipfile
            DGO archiveFile = new DGO(v);
            // In rename mode the original is removed first; if that fails the method throws and
            // the temp file is kept.
            if(!copyMode && !archiveFile.B()) {
                throw(new IOException("Unable to overwrite file "+v+"."));
            }

            this.ReplaceFile(tempFile,archiveFile,copyMode);
            X = new DkS(archiveFile,"r");
            // Re-parses the rewritten file so the entries and offsets match what is now on disk.
            this.H();
        }

        /// <summary>
        /// Update an entire archive, modifying and keeping entries in a single operation.
        /// </summary>
        /// <param name="updated">Reflects which entries are to be replaced.
        /// </param>
        /// <param name="sources">An array of data sources. One for each index of updated, where it is true.
        /// </param>
        /// <param name="progress">The dialog used for providing progress feedback.
        /// </param>
        public void u(bool[] updated, DGp sources,DDm progress)
        {
            if (!this.X.o()) throw new IOException("Delete is not currently supported for in-memory archives.");
            DGO tempFile = DGO.Q("ipwz", "tmp");

            DGi output = new DGi(tempFile);

            this.X.H(0L);
            long[] offsets = new long[this.elr.Length];
            long dataSize = 0L;
            int count = 0;

            for (int i = 0; i < this.elr.Length; i++)
            {
                long length;
                if (i == this.elr.Length - 1)
                {
                    length = this.els - this.elr[i].gk();
                }
                else
                {
                    length = this.elr[i + 1].gk() - this.elr[i].gk();
                }

                // Unchanged entries are copied byte for byte, as in deletion; every entry is
                // counted either way.
                if (!updated[i]) 
                {
                    count++;

                    this.CopyBytes(this.X, output, length, progress);
                    if (progress.A()) // User has cancelled
                    { 
                        output.Yb();
                        tempFile.B();
                        return;
                    }

                    offsets[i] = dataSize;
                    dataSize += length;
                }
                else 
                {
                    count++;
                    // Skip file
                    long toSkip = length;
                    // Skips in steps below int.MaxValue because the skip call takes an int.
                    int step = 100000000;
                    while (toSkip > step)
                    {
                        this.X.e(step);
                        toSkip -= step;
                    }
                    this.X.e((int)toSkip);

                    Dbm writer = new Dbm((DGm)output, progress.lk(), this.elt);

                    writer.Mw(false);
                    // Zip64 output is forced when the total size or the entry count would overflow
                    // the 32-bit or 16-bit fields.
                    if (((DVi)progress).u() > 4200000000L) writer.ME(true);
                    if (progress.Ya().Count >= 65534) writer.ME(true);

                    bool renamed = false;
                    // A changed name means the entry is compressed again from its source instead
                    // of reusing the stored data.
                    if (!((DVS)sources[i]).y().Equals(elr[i].L()))
                    {
                        renamed = true;
                    }

                    DbA entry = null;
                    if (!renamed)
                    {
                        // Re-use the original data with updated header values.
                        DDC settings = (DDC)sources[i];
                        entry = (DbA)elr[i].gh();
                        this.ApplyEntrySettings(settings, entry);

                        long headerOffset = elr[i].gk();
                        long compressedSize = elr[i].e();
                    
                        // The compressed data follows the local header, its name and extra field.
                        this.X.H(headerOffset + 26);
                        long dataStart = headerOffset + 30 + this.x() + this.x();

                        // Write the local header
                        writer.MX(entry);

                        // Copy the file data.
                        this.X.H(dataStart);
                        this.CopyBytes(this.X, output, compressedSize, progress);
                        this.X.H(headerOffset + length);

                        writer.Q();
                    }
                    else
                    {
                        entry = progress.i(((DVS)sources[i]).r(), ((DVS)sources[i]).y(), ((DVS)sources[i]).n(), ((DVS)sources[i]).B(), ((DVS)sources[i]).cn(), DGD.MZ(((DVS)sources.B(i)).V()), (DbL)writer, ((DVS)sources[i]).P(), ((DVS)sources[i]).f(), ((DVS)sources[i]).s(), ((DVS)sources[i]).i(), ((DVS)sources[i]).x(), ((DVS)sources[i]).cx());
                        if (entry != null) ((DVS)progress.Ya()[i]).V(entry.n());
                    }
                    // Other end may have cancelled.
                    if (!progress.A())
                    {
                        elr[i] = entry;

                        offsets[i] = dataSize;
                        dataSize += entry.e();
                        // Adds the local header (30 bytes, name, extra, and 20 more bytes when r()
                        // is set) to the data size.
                        dataSize += 30 + this.EncodeName(elr[i].L()).Length + elr[i].gw().Length + (elr[i].r() ? 20 : 0);
 
                        dataSize += entry.gk();
                        dataSize += entry.gO();
                    }
                    else
                    {
                        output.Yb();
                        tempFile.B();
                        return;
                    }
                }
            }

            // Write out the CD
            long cdSize = 0;
            for(int i=0;i<this.elr.Length;i++) 
            {
                DbA entry = elr[i];
                int zip64Length = 0;

                // Writes each central record from the entry fields instead of copying the old one;
                // the old record is skipped afterward so the source cursor stays aligned.
                this.e(0x02014b50,output);
                int method = entry.u();

                this.A(entry.gn(),output);
                this.A(entry.gn(),output);
                this.A((int)this.GetFlags(entry),output);
                this.A(method,output);
                this.e(entry.gd(),output);
                this.e((int)entry.n(),output);
		
                long compressedSize = entry.e();
                if(compressedSize > 4294967294L) {
                    this.e(-1,output); 
                    zip64Length+=8;
                }
                else
                {
                    this.e((int)compressedSize,output);
                }

                long size = entry.d();
                if(size > 4294967294L) {
                    this.e(-1,output);
                    zip64Length+=8;
                }
                else
                {
                    this.e((int)size,output);
                }

                if(offsets[i] > 4294967294L) {
                    zip64Length+=8; 
                }

                if(zip64Length > 0) {
                    zip64Length+=4;
                }

                byte[] name = this.EncodeName(entry.L());
                this.A(name.Length,output);

                byte[] extra = entry.gw();
                this.A(extra.Length+zip64Length,output);

                byte[] comment = EncodeName(entry.gJ());
                this.A(comment.Length,output);
                this.A(0,output);
                this.A(entry.gb()?1:0,output);

                // A name ending in "/" must carry the directory attribute bit 0x10.
                if(entry.L().EndsWith("/",StringComparison.Ordinal) && (entry.gu() & 0x10) == 0) {
                    throw new IOException("Mismatch in directory attribute.");
                }
                this.e(entry.gu(),output);

                if(offsets[i] > 4294967294L) {
                    this.e(-1,output);
                } else {
                    this.e((int)offsets[i],output);
                }


                output.Iq(name,0,name.Length);

                // Skip the old record
                long recordStart = this.X.m();
                this.X.H(recordStart+28);
                int oldNameLength = this.x();
                this.X.H(recordStart+32);
                int oldCommentLength = this.x();
                this.X.H(recordStart+30);
                int oldExtraLength = this.x();
                this.X.H(recordStart+42);
                this.X.e(4);
                this.X.e(oldNameLength);

                if(zip64Length > 0) {
                    this.WriteLittleEndian(output,1L,2);
                    this.WriteLittleEndian(output,zip64Length-4,2);
                    if(this.elr[i].d() > 4294967294L) this.WriteLittleEndian(output,this.elr[i].d(),8);
                    if(this.elr[i].e() > 4294967294L) this.WriteLittleEndian(output,this.elr[i].e(),8);
                    if(offsets[i] > 4294967294L) this.WriteLittleEndian(output,offsets[i],8);
                }
               
                output.YD(this.elr[i].gw());
                this.X.e(oldExtraLength);
                this.X.e(oldCommentLength);
                output.YD(comment);
                cdSize += 46 + name.Length + comment.Length + this.elr[i].gw().Length + zip64Length;
            }

            if(this.elq)
            {
                // Copy the Z64 ECD record.
                this.CopyBytes(this.X,output,24L,(DDm)null);

                this.WriteLittleEndian(output,count,8);
                this.WriteLittleEndian(output,count,8);
                this.WriteLittleEndian(output,cdSize,8);
                this.WriteLittleEndian(output,dataSize,8);
                this.X.e(32);

                // Copy the Z64 ECD locator record
                this.CopyBytes(this.X,output,8L,(DDm)null);
                this.WriteLittleEndian(output,dataSize+cdSize,8);
                this.X.e(8);
                this.CopyBytes(this.X,output,4L,(DDm)null);
            }


            // Copy the rest of the eCD
            this.CopyBytes(this.X,output,8L,(DDm)null);

            int entryCount = count;

            // 65535 in the 16-bit fields means the real count is in the Zip64 record.
            if(entryCount > 65534) entryCount = 65535;
            for(int n=0;n < 2;n++) {
                this.WriteLittleEndian(output,entryCount,2);
            }

            this.WriteLittleEndian(output,cdSize,4);
            if(this.elq) 
                this.WriteLittleEndian(output,-1L,4);
            else 
                this.WriteLittleEndian(output,dataSize,4);

            this.X.e(12);
            this.CopyBytes(this.X,output,-1L,(DDm)null);
            output.Yb();
			
            this.X.d();
			
            DGO archiveFile = new DGO(v);

            // Over write original zipfile
            bool copyMode = progress.x();

            if(!copyMode && !archiveFile.B()) {
                throw(new IOException("Unable to overwrite file "+v+"."));
            }

            this.ReplaceFile(tempFile,archiveFile,copyMode);
            this.X = new DkS(archiveFile,"r");
            this.H();
        }

        private void ApplyEntrySettings(DDC settings,DbA entry) {
            entry.s(settings.H());
            entry.k(settings.d());
            entry.A(settings.k());
            entry.yk(DGD.MZ(settings.V()));

            entry.y(settings.r());
            entry.yF(settings.n());

            entry.yc(settings.B());
            entry.e(settings.i());
            entry.B(settings.P()); 
        }

        // Copy the file source to target, using copy or rename as needed.
        private void ReplaceFile(DGO source,DGO target,bool copy) 
        {
            if (copy) 
            {
                // Copy mode overwrites the target and then removes the temp file, for cases where
                // a rename cannot be used.
                File.Copy(source.P(), target.P(), true);
                File.Delete(source.P());
            }
            else 
            {
                source.u(target);
            }
        }

        // Return the general purpose flags of an entry.
        private int GetFlags(DbA entry) 
        {
            // -1 means no stored flags, so only the encryption bit is derived.
            if(entry.gt() != -1) {
                return entry.gt();
            }
            else
            {
                int flags = 0;

                if(entry.V()) {
                    flags |= 0x01;
                }
                return flags;
            }
        }

        // Writes value as a 2 byte int, little endian to the output.
        protected internal void A(int value,DGi output) {
            output.YD((int)(byte)value);
            output.YD((int)(byte)(value >> 8));
        }

        // Writes value as a 4 byte int, little endian to the output.
        protected internal void e(int value,DGi output) {
            this.A(value,output);
            // Writes the low 16 bits, then the high 16 bits, giving 4 little-endian bytes.
            this.A(value >> 16,output);
        }

        // Encode a name using the current encoding.
        private byte[] EncodeName(string name) {
            try {
                if (this.elt.Equals(""))
                {
                    return ZG.e(name);
                }
                
                return ZG.m(name, this.elt);
            }
            catch(Zy) {
                // An encoding failure is reported as an I/O error naming the encoding.
                throw new IOException("Invalid encoding " + this.elt + ".");
            }

        }


        /// <summary>
        /// Uncompress the given entry from an archive.
        /// </summary>
        public DGm C(int index) {
            if(this.elr == null) {
                throw new Zy(199, "Zip file has closed"); 
            }
            DbA entry = this.m(index);
            long dataStart = this.SeekToEntryData(entry,index);
            int method = entry.t();

            // Reading is limited to the compressed size starting at the checked data position.
            DGm stream=new Dbr(this.X,dataStart,entry.e());

            if(entry.V()) 
            {
                // An empty password is treated as no password being set.
                if(this.b.Length == 0) {
                    throw new Zy(105, "A password is required, but was not supplied.");
                }
                else if(entry.Q()) {
                    stream = new DVe(stream, this.b, entry.i(), entry.e(), this.N);
                }
                else if(entry.m()) {
                    stream = new Dke(stream, this.b, entry.e(), entry.n(), entry.d());
                } else {
                    stream = new DbQ(stream, this.b, entry.n(), entry.gd());
                }
            }

            // CRC checking is turned off when f() is set on the entry.
            bool checkCrc = !entry.f();
            switch(method) 
            { 
            case 0:
            {
                // The CRC is passed as int; the stored checksum is compared as unsigned, so values
                // above 0x7FFFFFFF still match.
                return new Dby(stream, (int)(entry.n() & 0xFFFFFFFFL), checkCrc);
            }
            case 8:
            {
                return new DOX(stream, new DOu(), 4096, (int)(entry.n() & 0xFFFFFFFFL), checkCrc);
            }
            case 9:
            {
                return new DOX(stream, new DOf(), 4096, (int)(entry.n() & 0xFFFFFFFFL), checkCrc);
            }
            case 98:
            {
                return new DOX(stream, new DOS(entry.e()), 4096, (int)(entry.n() & 0xFFFFFFFFL),checkCrc);
            }
            case 12:
            {
                return new DOi(stream, new DOm(), 4096, (int)(entry.n() & 0xFFFFFFFFL),checkCrc);
            }
            default: 
            {
                throw new Zy(199, "Unsupported compression method");
            }
            }
        }
		
        /// <summary>
        /// Close the current archive. This is always necessary.
        /// </summary>
        public virtual void Yb() {
            // A suspended archive has already closed its seeker, so it is not closed again.
            if (!this.suspended) 
            {
                this.X.d();
            }
            this.elr = null;
        }

        /// <summary>
        /// For file archives; call this function whenever we begin a long process (like a compress),
        /// to prevent the archive getting out of sync if the archive file is modified by
        /// another process.
        /// </summary>
        public void A() {
            this.X.d();
            this.suspended = true;
            // Only file archives record a modification time to compare against later.
            if (!X.o()) return;

            this.lastModified = new DGO(v).r();
        }

        /// <summary>
        /// Close the current archive, release any resources.
        /// </summary>
        public void k() {
            if (this.suspended) 
            {
                this.suspended = false;
            }
            else 
            {
                this.X.d();
            }
            this.lastModified = 0L;
        }

        /// <summary>
        /// Reset an open archive. (this in response to the file having been changed by another 
        /// process).
        /// </summary>
        public void s() {
            if(!this.X.o()) return;
            this.suspended = false;
            DGO file = new DGO(v);
            X = new DkS(file,"r");

            // We may have out of date information
            if(this.lastModified != new DGO(this.v).r()) {
                elr = null;
                try {
                    this.H();
                }
                catch(IOException ex) {
                    X.d();
                    throw(ex);
                }
            }
        }

        /// <summary>
        /// Whether or not the archive has changed.
        /// </summary>
        /// <returns> 
        /// True iff this is a disk archive, and the modification time of the archive has updated
        /// since we opened it.
        /// </returns>
        public bool P() {
            if(!this.X.o()) return false;
		
            // Memory and stream archives never report a change.
            return this.lastModified != new DGO(this.v).r();
        }

    }
}
