/*
 * Parses an archive header from a DkS stream: it checks the 32-byte start header, loads the next
 * header (decoding it first when it is packed), and reads folders, pack stream entries and file
 * entries into E, Y and eiw. Every reader helper pulls bytes through ReadByte, which serves
 * headerBuffer while it holds data and otherwise reads the stream, so SetHeaderBuffer redirects
 * all later parsing. m() must run before DpQ can list or extract anything. The static o and G
 * methods prepare a folder's coders and then run a DNe over it.
 */
using System;
using ipz220c;
namespace ipz220c {
    internal sealed class DpG {
        private byte majorVersion;
        private byte minorVersion;
        private DkS stream;
        /// <summary>
        /// These six bytes are compared one by one with the start of the stream, and any mismatch
        /// throws.
        /// </summary>
        private byte[] signature = new byte[]{(byte) 55, (byte) 122, (byte) 188, (byte) 175, (byte) 39, (byte) 28};
        /// <summary>
        /// headerBuffer, headerPosition and headerLength form the in-memory cursor for ReadByte; a
        /// null or empty buffer sends reads to the stream.
        /// </summary>
        private byte[] headerBuffer = null;
        private int headerPosition = 0;
        private int headerLength = 0;
        private string password = null;
        public Dpk E = new Dpk();
        public Dpp eiw = new Dpp();
        public DpN Y = new DpN();
        /// <summary>
        /// m() sets this to false when the first id is 1, and to true when the header goes through
        /// ReadEncodedHeader.
        /// </summary>
        public bool eix = false;
        /// <summary>
        /// Holds B() of the encoded header's folder; m() resets it to false on the plain-header
        /// path.
        /// </summary>
        public bool g = false;

        public DpG(DkS input, string pwd) {
            password = pwd;
            stream = input;
        }

        public string f() {
            return password;
        }

        /// <summary>
        /// Wraps the shared stream in a DNt built from packStream's e and J, which m() fills with
        /// an absolute start offset and a length.
        /// </summary>
        public DNt Q(Dpy packStream) {
            DNt result = new DNt(stream, packStream.e, packStream.J);

            return result;
        }

        /// <summary>
        /// IOException from d() is rethrown as Zy; y() behaves the same but does nothing when
        /// stream is null.
        /// </summary>
        public void i() {
            try {
                stream.d();
            } catch (System.IO.IOException ex) {
                throw new Zy(ex);
            }
        }

        /// <summary>
        /// Replaces the stream that later calls to Q, i() and y() use.
        /// </summary>
        public void i(DkS input) {
            stream = input;
        }

        public void y() {
            if ((object) stream != null) {
                try {
                    stream.d();
                } catch (System.IO.IOException ex) {
                    throw new Zy(ex);
                }
            }
        }

        /// <summary>
        /// Runs a new DNe over the folder: pwd goes to L, then aP(), then o() from input to output,
        /// then i(). Callers run DpG.o on the folder first so that folder.O holds the prepared
        /// coders.
        /// </summary>
        public static void G(DpC folder, DpN packStreams, string pwd, DkS input, Dbk output) {
            DNe decoder = new DNe();
            decoder.L(pwd);
            decoder.aP();
            decoder.o(folder, packStreams, input, output);
            decoder.i();
        }

        /// <summary>
        /// Builds one DNp per entry of V, in order, and appends each to folder.O. A null from DNp.G
        /// throws Zy 250. Entries whose Ma() is true need a password:
        /// passwordSource.MY(folderIndex) is used unless useDefault is set or the source is null,
        /// in which case defaultPassword is used. A null or empty password throws Zy 105.
        /// </summary>
        public static void o(DpC folder, int folderIndex, DNV passwordSource, bool useDefault, string defaultPassword) {
            folder.O.H();
            for (int index = 0; index < folder.V.k(); index++) {
                DNk coderInfo = folder.V.Mv(index);
                DNp coder = DNp.G(coderInfo, false);
                if (coder == null) {
                    throw (new Zy(250, "Unsupported method: " + coderInfo.V));
                }
                if (coder.Ma()) {
                    String pwd = defaultPassword;
                    if (!useDefault && (object) passwordSource != null) {
                        pwd = passwordSource.MY(folderIndex);
                    }
                    if ((object) pwd != null && pwd.Length > 0) {
                        coder.k(pwd);
                        // For a DNw, a non-empty key from passwordSource.Mj(pwd) is used directly.
                        // Otherwise t() runs, and its L() result is passed back to the source
                        // through IU for that password.
                        if ((object) coder is DNw) {
                            DNw cipher = (DNw) coder;
                            byte[] key = null;
                            if (!useDefault && (object) passwordSource != null) {
                                key = passwordSource.Mj(pwd);
                            }
                            if (key != null && key.Length != 0) {
                                cipher.o(key);
                            } else {
                                try {
                                    cipher.t();
                                } catch (System.Security.Cryptography.CryptographicException ex) {
                                    throw new Zy(ex);
                                }
                                if (!useDefault && (object) passwordSource != null) {
                                    passwordSource.IU(pwd, cipher.L());
                                }
                            }
                        }
                    } else {
                        throw new Zy(105, "A password is required, but was not supplied.");
                    }
                }
                folder.O.x(coder);
            }
        }

        /// <summary>
        /// Feeds count bytes from offset into a new CZ and returns o() cast to int, the same form
        /// ReadUInt32 gives, so stored and computed values compare directly.
        /// </summary>
        private static int ComputeCrc(byte[] data, int offset, int count) {
            CZ crc = new CZ();
            crc.V(data, (uint) offset, (uint) count);
            return ((int) crc.o());
        }

        private static int ComputeCrc(byte[] data) {
            int result = ComputeCrc(data, 0, data.Length);

            return result;
        }

        /// <summary>
        /// Reads the fixed 32-byte start: six signature bytes, two version bytes, a 4-byte check
        /// value, then the next header's offset (8 bytes), size (8 bytes) and check value (4
        /// bytes), all little-endian.
        /// </summary>
        private void ReadSignatureHeader() {
            byte[] header = new byte[32];
            int read = this.ReadBytes(header, 0, 32);
            if (!((read == 32))) {
                throw (new Zy("Stream length is too short"));
            }
            int pos = 0;
            while (pos < signature.Length) {
                if (!((header[pos] == signature[pos]))) {
                    throw (new Zy("Invalid signature"));
                }
                ++pos;
            }
            majorVersion = header[pos];
            pos++;
            minorVersion = header[pos];
            pos++;
            int startHeaderCrc = ReadUInt32(header, pos);
            pos += 4;
            long nextHeaderOffset = ReadUInt64(header, pos);
            pos += 8;
            long nextHeaderSize = ReadUInt64(header, pos);
            pos += 8;
            int nextHeaderCrc = ReadUInt32(header, pos);
            pos += 4;
            // When all four fields are zero, the next header is located in the last 500 bytes (or
            // fewer). The search runs backward from the second-to-last byte for the pair 23,6 or
            // 1,4, and everything from that pair to the end is taken as the header, with its check
            // value computed rather than read.
            if ((startHeaderCrc == 0) && (nextHeaderOffset == 0L) && (nextHeaderSize == 0L) && (nextHeaderCrc == 0)) {
                try {
                    // Measured from the current position, which is just past the 32 start bytes.
                    long available = stream.A() - stream.m();
                    int tailSize = 500;
                    if (available < tailSize) {
                        tailSize = (int) available;
                    }
                    byte[] tail = new byte[tailSize];
                    stream.H(stream.A() - tailSize);
                    stream.x(tail, 0, tailSize);
                    int found = 0;
                    found = tailSize - 2;
                    while (found >= 0) {
                        if (((tail[found] == 23) && (tail[found + 1] == 6)) || ((tail[found] == 0x01) && (tail[found + 1] == 0x04))) {
                            break;
                        }
                        --found;
                    }
                    if (found < 0) {
                        // A stream of exactly 32 bytes has nothing after the start header, so the
                        // method returns without loading one.
                        if ((stream.A() == 32L)) {
                            return;
                        }
                        ThrowFormatInvalid("Cannot find next header.");
                    }
                    // Example: with 500 tail bytes and the pair found at 480, the size is 20 and
                    // the offset is available minus 20, so the seek below lands on those 20 bytes
                    // at length minus 20.
                    nextHeaderSize = tailSize - found;
                    nextHeaderOffset = available - nextHeaderSize;
                    nextHeaderCrc = ComputeCrc(tail, found, (int) nextHeaderSize);
                } catch (System.IO.IOException ex) {
                    throw new Zy(ex);
                }
            } else {
                // The stored start value covers bytes 12 through 31, which are the three
                // next-header fields.
                int computedCrc = ComputeCrc(header, 12, 20);
                if ((computedCrc != startHeaderCrc)) {
                    ThrowFormatInvalid("Header invalid");
                }
            }
            try {
                // The offset counts from the end of the 32-byte start header.
                stream.H(header.Length + nextHeaderOffset);
            } catch (System.IO.IOException ex) {
                throw new Zy(ex);
            }
            // Arrays are indexed by int, so sizes above int.MaxValue are rejected before
            // allocation.
            if ((nextHeaderSize > 2147483647L)) {
                throw new Zy("The header size is:" + nextHeaderSize.ToString() + ",This version does not support huge array.");
            }
            byte[] nextHeader = new byte[(int) nextHeaderSize];
            this.ReadBytes(nextHeader, 0, (int) nextHeaderSize);
            int crc = ComputeCrc(nextHeader);
            if ((crc != nextHeaderCrc)) {
                ThrowFormatInvalid("Next header invalid");
            }
            // From here on, ReadByte serves these bytes instead of the stream.
            SetHeaderBuffer(nextHeader, (int) nextHeaderSize);
        }

        private void SetHeaderBuffer(byte[] buffer, int length) {
            headerPosition = 0;
            headerLength = length;
            headerBuffer = buffer;
        }

        /// <summary>
        /// Reads the loaded header in id order: an optional 2 block, 3 for an encoded header, 4 for
        /// streams info, then 5 for files info, where id 0 ends parsing early. A first id other
        /// than 1 sends parsing through ReadEncodedHeader, which installs decoded bytes as the new
        /// header buffer.
        /// </summary>
        public void m() {
            this.ReadSignatureHeader();
            int id = ReadId();
            if (id == -1) {
                return;
            }
            DpO external = new DpO();
            if (!(id != 1)) {
                eix = false;
                g = false;
            } else {
                eix = true;
                ReadEncodedHeader(32L, 0L, external);
                id = ReadId();
            }
            id = ReadId();
            if (id == 2) {
                ReadArchiveProperties();
                id = ReadId();
            }
            if (id == 3) {
                ReadEncodedHeader(0L, 0L, external);
                id = ReadId();
            }
            DpV unpackSizes = new DpV();
            DpD digestsDefined = new DpD();
            DkZ digests = new DkZ();
            DpV packSizes = new DpV();
            DpD packDigestsDefined = new DpD();
            DkZ packDigests = new DkZ();
            DkZ unpackStreamCounts = new DkZ();
            if (id == 4) {
                this.ReadStreamsInfo(external, 0L, packSizes, packDigestsDefined, packDigests, E, unpackStreamCounts, unpackSizes, digestsDefined, digests);
                // Pack streams lie back to back after the 32-byte start header; for example, sizes
                // 100 and 50 give offsets 32 and 132.
                long offset = 32L;
                for (int index = 0; index < packSizes.k(); index++) {
                    Dpy packStream = new Dpy();
                    packStream.e = offset;
                    packStream.J = packSizes.t(index);
                    packStream.V = packDigests.t(index);
                    offset += packStream.J;
                    Y.x(packStream);
                }
                // Each folder takes the next ejb.k() entries of Y in order; for example, folder 0
                // with two takes entries 0 and 1, and folder 1 starts at entry 2.
                int packIndex = 0;
                for (int folderIndex = 0; folderIndex < E.k(); folderIndex++) {
                    DpC folder = E.P(folderIndex);
                    folder.N = unpackStreamCounts.t(folderIndex);
                    folder.e = new DpN();
                    for (int packOffset = 0; packOffset < folder.ejb.k(); packOffset++) {
                        folder.e.x(Y.k(packIndex + packOffset));
                    }
                    packIndex += folder.ejb.k();
                }
                id = ReadId();
            }
            DkZ properties = new DkZ();
            if (id == 0) {
                return;
            }
            // After streams info, only id 5 (files info) is accepted here; any other id throws.
            if (!(id != 5)) {
            } else {
                this.ThrowFormatInvalid();
            }
            // Records which property ids were seen: 6 when pack sizes exist and 10 when digests
            // exist. ReadFilesInfo adds 9 and each known file property.
            if (!packSizes.n()) {
                properties.x(6);
            }
            if (!digests.n()) {
                properties.x(10);
            }
            ReadFilesInfo(eiw, properties, unpackSizes, digests, digestsDefined, external);
            // Assigns files to folders in order. Each folder takes N files for which f() is true
            // and records their indexes in eiz; a file with f() false is passed over without using
            // a slot. Example: N of 2 and f() values true, false, true put 0 and 2 in eiz.
            int fileIndex = 0;
            for (int folderIndex = 0; folderIndex < E.k() && fileIndex < eiw.k(); folderIndex++) {
                DpC folder = E.P(folderIndex);
                for (int streamIndex = 0; streamIndex < folder.N && fileIndex < eiw.k(); ) {
                    DNS file = eiw.i(fileIndex);
                    file.k = fileIndex;
                    file.V = folder.B();
                    if (file.f()) {
                        folder.eiz.x(fileIndex);
                        streamIndex++;
                        fileIndex++;
                    } else {
                        fileIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Reads ids until 0 and calls SkipData after each one.
        /// </summary>
        private void ReadArchiveProperties() {
            int type = ReadId();
            while (type != 0) {
                SkipData();
                type = ReadId();
            }
        }

        /// <summary>
        /// A nonzero flag byte means the data comes from an entry of external; the index must be at
        /// least 1 and below external.k(), and that entry becomes the header buffer.
        /// </summary>
        private void ReadExternal(DpO external) {
            bool isExternal = ReadByte() != 0;
            if (isExternal) {
                int dataIndex = this.ReadNum();
                if (dataIndex <= 0 || !((dataIndex < external.k()))) {
                    ThrowFormatInvalid("Read External part data error");
                }
                SetHeaderBuffer(external.C(dataIndex), external.C(dataIndex).Length);
            }
        }

        /// <summary>
        /// Creates fileCount DNS entries, then reads records of id and size until id 0, filling
        /// file fields per id. It then maps unpack sizes and digests onto the files that have
        /// streams.
        /// </summary>
        private void ReadFilesInfo(Dpp files, DkZ properties, DpV unpackSizes, DkZ digests, DpD digestsDefined, DpO external) {
            files.H();
            int fileCount = this.ReadNum();
            // The count may not exceed the number of unpack sizes plus 8 per remaining byte; for
            // example, 3 sizes with 10 bytes left allow at most 83.
            if (fileCount < 0 || (long) fileCount > (long) unpackSizes.k() + 8L * AvailableBytes()) {
                ThrowFormatInvalid("File count out of range");
            }
            for (int index = 0; index < fileCount; index++) {
                DNS file = new DNS();
                files.x(file);
            }
            properties.x(9);
            DpD emptyStreams = new DpD();
            // emptyStreams starts all false, so without a 14 record every file takes an unpack
            // size.
            FillBools(emptyStreams, fileCount, false);
            DpD emptyFiles = new DpD();
            DpD antiFiles = new DpD();
            int emptyStreamCount = 0;
            while (true) {
                int type = ReadId();
                if (type == 0) {
                    break;
                }
                long size = ReadNumber();
                bool addProperty;
                bool known;
                addProperty = known = true;
                // Ids above 2^30 are treated as unknown, and their size bytes are skipped.
                if (type > 1073741824) {
                    known = false;
                } else {
                    switch (type) {
                        case 17:
                            ReadExternal(external);
                            for (int index = 0; index < files.k(); index++) {
                                files.i(index).T = ReadName();
                            }
                            break;
                        case 21:
                            DpD attributesDefined = new DpD();
                            ReadOptionalBoolVector(files.k(), attributesDefined);
                            ReadExternal(external);
                            for (int index = 0; index < fileCount; index++) {
                                DNS file = files.i(index);
                                file.eko = attributesDefined.i(index);
                                if (file.eko) {
                                    file.ekp = this.ReadInt32();
                                }
                            }
                            break;
                        case 14:
                            // Counts the set bits. emptyFiles and antiFiles are sized to that
                            // count, so 15 and 16 records read that many bits and give nothing
                            // useful unless 14 came first.
                            ReadBoolVector(fileCount, emptyStreams);
                            for (int index = 0; index < emptyStreams.k(); index++) {
                                if (emptyStreams.i(index)) {
                                    emptyStreamCount++;
                                }
                            }
                            FillBools(emptyFiles, emptyStreamCount, false);
                            FillBools(antiFiles, emptyStreamCount, false);
                            break;
                        case 15:
                            ReadBoolVector(emptyStreamCount, emptyFiles);
                            break;
                        case 16:
                            ReadBoolVector(emptyStreamCount, antiFiles);
                            break;
                        case 24:
                            DpV startPositions = new DpV();
                            ReadInt64Vector(external, startPositions, fileCount);
                            for (int index = 0; index < fileCount; index++) {
                                DNS file = files.i(index);
                                file.j = startPositions.t(index);
                            }
                            break;
                        case 18:
                            DpV creationTimes = new DpV();
                            ReadInt64Vector(external, creationTimes, fileCount);
                            for (int index = 0; index < fileCount; index++) {
                                DNS file = files.i(index);
                                file.R = DNS.L(creationTimes.t(index));
                            }
                            break;
                        case 19:
                            DpV accessTimes = new DpV();
                            ReadInt64Vector(external, accessTimes, fileCount);
                            for (int index = 0; index < fileCount; index++) {
                                DNS file = files.i(index);
                                file.N = DNS.L(accessTimes.t(index));
                            }
                            break;
                        case 20:
                            DpV modificationTimes = new DpV();
                            ReadInt64Vector(external, modificationTimes, fileCount);
                            for (int index = 0; index < fileCount; index++) {
                                DNS file = files.i(index);
                                file.B = DNS.L(modificationTimes.t(index));
                            }
                            break;
                        case 25:
                            // Every byte of this record must be zero, and the id is not added to
                            // properties.
                            for (long index = 0L; index < size; index++) {
                                if (ReadByte() != 0) {
                                    this.ThrowFormatInvalid();
                                }
                            }
                            addProperty = false;
                            break;
                        default:
                            addProperty = known = false;
                            break;
                    }
                }
                if (known) {
                    if (addProperty) {
                        properties.x(type);
                    }
                } else {
                    SkipBytes((long) size);
                }
            }
            // A file with a stream takes the next unpack size, digest and defined flag. A file
            // without one takes the next emptyFiles bit, gets Q set to its inverse and a size of
            // 0. Example: emptyStreams false, true, false gives files 0 and 2 the unpack sizes at
            // positions 0 and 1.
            int emptyIndex = 0;
            int nonEmptyIndex = 0;
            for (int index = 0; index < fileCount; index++) {
                DNS file = files.i(index);
                bool hasStream = !emptyStreams.i(index);
                if (hasStream) {
                    file.Q = false;
                    file.a = unpackSizes.t(nonEmptyIndex);
                    file.l = digests.t(nonEmptyIndex);
                    file.h = digestsDefined.i(nonEmptyIndex);
                    nonEmptyIndex++;
                } else {
                    file.Q = !emptyFiles.i(emptyIndex);
                    emptyIndex++;
                    file.a = 0L;
                    file.h = false;
                }
            }
        }

        private void ThrowFormatInvalid() {
            throw (new Zy("Format invalid"));
        }

        /// <summary>
        /// Both overloads throw Zy, and this one appends the detail after a colon.
        /// </summary>
        private void ThrowFormatInvalid(string detail) {
            throw (new Zy("Format invalid:" + detail));
        }

        /// <summary>
        /// Handles records until id 0: 6 is pack info, 7 is folder info and 8 is substream info;
        /// any other id throws. Returns the position from the last 6 record, or 0 when there was
        /// none.
        /// </summary>
        private long ReadStreamsInfo(DpO external, long dataOffset, DpV packSizes, DpD packDigestsDefined, DkZ packDigests, Dpk folders, DkZ unpackStreamCounts, DpV unpackSizes, DpD digestsDefined, DkZ digests) {
            long packPos = 0L;
            do {
                int type = ReadId();
                if (type > 1073741824) {
                    this.ThrowFormatInvalid();
                }
                switch ((type)) {
                    case 0:
                        return packPos;
                    case 6:
                        packPos = this.ReadPackInfo(dataOffset, packSizes, packDigestsDefined, packDigests);
                        break;
                    case 7:
                        ReadUnpackInfo(external, folders);
                        break;
                    case 8:
                        ReadSubStreamsInfo(folders, unpackStreamCounts, unpackSizes, digestsDefined, digests);
                        break;
                    default:
                        this.ThrowFormatInvalid();
                        break;
                }
            } while (true);
        }

        /// <summary>
        /// Reads per-folder stream counts from a 13 record, defaulting to one per folder. When id 9
        /// is present, it reads sizes for all but the last stream of each folder, and the last size
        /// is the folder's m() minus the others. Example: m() of 1000 with three streams and listed
        /// sizes 300 and 200 gives a last size of 500.
        /// </summary>
        private void ReadSubStreamsInfo(Dpk folders, DkZ unpackStreamCounts, DpV unpackSizes, DpD digestsDefined, DkZ digests) {
            unpackStreamCounts.H();
            int type;
            while (true) {
                type = ReadId();
                if (type == 13) {
                    for (int index = 0; index < folders.k(); index++) {
                        unpackStreamCounts.x(this.ReadNum());
                    }
                } else {
                    if (type == 10 || type == 9) {
                        break;
                    }
                    if (type == 0) {
                        break;
                    }
                    SkipData();
                }
            }
            if (unpackStreamCounts.n()) {
                for (int index = 0; index < folders.k(); index++) {
                    unpackStreamCounts.x(1);
                }
            }
            for (int folderIndex = 0; folderIndex < unpackStreamCounts.k(); folderIndex++) {
                int streamCount = unpackStreamCounts.t(folderIndex);
                if ((streamCount == 0)) {
                    continue;
                }
                long sum = 0L;
                for (int index = 1; index < streamCount; index++) {
                    if ((type == 9)) {
                        long size = ReadNumber();
                        unpackSizes.x(size);
                        sum += size;
                    }
                }
                unpackSizes.x(folders.P(folderIndex).m() - sum);
            }
            if ((type == 9)) {
                type = ReadId();
            }
            // A folder with exactly one stream and eja set reuses its L, so only the remaining
            // streams have values stored in the 10 record.
            int digestCount = 0, totalStreams = 0;
            for (int folderIndex = 0; folderIndex < folders.k(); folderIndex++) {
                int streamCount = unpackStreamCounts.t(folderIndex);
                if (!((streamCount == 1)) || !folders.P(folderIndex).eja) {
                    digestCount += streamCount;
                }
                totalStreams += streamCount;
            }
            while (true) {
                if (type == 10) {
                    DpD defined = new DpD();
                    DkZ values = new DkZ();
                    ReadDigests(digestCount, defined, values);
                    int digestIndex = 0;
                    for (int folderIndex = 0; folderIndex < folders.k(); folderIndex++) {
                        int streamCount = unpackStreamCounts.t(folderIndex);
                        DpC folder = folders.P(folderIndex);
                        if (streamCount == 1 && folder.eja) {
                            digestsDefined.x(true);
                            digests.x(folder.L);
                        } else {
                            for (int index = 0; index < streamCount; index++, digestIndex++) {
                                digestsDefined.x(defined.i(digestIndex));
                                digests.x(values.t(digestIndex));
                            }
                        }
                    }
                } else {
                    // Without a 10 record, every stream gets false and 0, so these lists line up
                    // with unpackSizes by index.
                    if (type == 0) {
                        if (digestsDefined.n()) {
                            FillBools(digestsDefined, totalStreams, false);
                            digests.H();
                            for (int index = 0; index < totalStreams; index++) {
                                digests.x(0);
                            }
                        }
                        break;
                    }
                    SkipData();
                }
                type = ReadId();
            }
        }

        /// <summary>
        /// Reads the pack position and count, waits for id 9, then reads one size per pack stream.
        /// An optional 10 record fills the digests; otherwise all packCount entries become
        /// undefined with value 0.
        /// </summary>
        private long ReadPackInfo(long packPos, DpV packSizes, DpD digestsDefined, DkZ digests) {
            packPos = ReadNumber();
            int packCount = this.ReadNum();
            this.WaitAttribute(9);
            packSizes.H();
            for (int index = 0; index < packCount; index++) packSizes.x(ReadNumber());
            int type;
            while (true) {
                type = ReadId();
                if (type == 0) {
                    break;
                }
                if (type == 10) {
                    ReadDigests(packCount, digestsDefined, digests);
                    continue;
                }
                SkipData();
            }
            if (digestsDefined.n()) {
                FillBools(digestsDefined, packCount, false);
                digests.H();
                for (int index = 0; index < packCount; index++) digests.x(0);
            }
            return packPos;
        }

        /// <summary>
        /// An optional bool vector marks which entries carry a stored 4-byte value; the others get
        /// 0, so values always ends with count entries.
        /// </summary>
        private void ReadDigests(int count, DpD defined, DkZ values) {
            ReadOptionalBoolVector(count, defined);
            values.H();
            for (int index = 0; index < count; index++) {
                int crc = 0;
                if (defined.i(index)) {
                    crc = this.ReadInt32();
                }
                values.x(crc);
            }
        }

        /// <summary>
        /// Expects id 11 and a folder count, then reads each folder's layout with ReadFolder. After
        /// id 12 it reads x() numbers per folder into o, and an optional 10 record sets each
        /// folder's eja and L.
        /// </summary>
        private void ReadUnpackInfo(DpO external, Dpk folders) {
            this.WaitAttribute(11);
            int folderCount = this.ReadNum();
            ReadExternal(external);
            folders.H();
            for (int index = 0; index < folderCount; index++) {
                DpC folder = new DpC();
                folders.x(folder);
                ReadFolder(folder);
            }
            this.WaitAttribute(12);
            for (int index = 0; index < folderCount; index++) {
                DpC folder = folders.P(index);
                for (int outCount = folder.x(), outIndex = 0; outIndex < outCount; outIndex++) folder.o.x(ReadNumber());
            }
            while (true) {
                int type = ReadId();
                if (type == 0) {
                    return;
                }
                if ((type != 10)) {
                    SkipData();
                    continue;
                }
                DpD defined = new DpD();
                DkZ values = new DkZ();
                ReadDigests(folderCount, defined, values);
                for (int index = 0; index < folderCount; index++) {
                    DpC folder = folders.P(index);
                    folder.eja = defined.i(index);
                    folder.L = values.t(index);
                }
            }
        }

        /// <summary>
        /// Reads a streams-info block that describes the packed header and uses folder 0 and the
        /// first pack size. It reads that many bytes at baseOffset plus the pack position, decodes
        /// them with o and G using the stored password, checks the result against L when eja is
        /// set, and installs the decoded bytes as the header buffer.
        /// </summary>
        private long ReadEncodedHeader(long baseOffset, long dataOffset, DpO external) {
            DpV packSizes = new DpV();
            DpD packDigestsDefined = new DpD();
            DkZ packDigests = new DkZ();
            Dpk folders = new Dpk();
            DkZ unpackStreamCounts = new DkZ();
            DpV unpackSizes = new DpV();
            DpD digestsDefined = new DpD();
            DkZ digests = new DkZ();
            long packPos = this.ReadStreamsInfo(null, dataOffset, packSizes, packDigestsDefined, packDigests, folders, unpackStreamCounts, unpackSizes, digestsDefined, digests);
            DpC folder = folders.P(0);
            DpN packStreams = new DpN();
            long offset = 0;
            for (int index = 0; index < packSizes.k(); index++) {
                Dpy packStream = new Dpy();
                packStream.e = offset;
                packStream.J = packSizes.t(index);
                packStream.V = packDigests.t(index);
                offset += packStream.J;
                packStreams.x(packStream);
            }
            g = folder.B();
            folder.N = 1;
            long packedSize = packSizes.t(0);
            long streamLength;
            try {
                streamLength = stream.A();
            } catch (System.IO.IOException ex) {
                throw new Zy(ex);
            }
            // The block must fit in an int-sized array and inside the stream; for example, a
            // 1000-byte stream with base 32 and position 900 allows at most 68 bytes.
            if (packPos < 0L || packedSize < 0L || packedSize > 2147483647L || packedSize > streamLength - baseOffset - packPos) {
                ThrowFormatInvalid("Packed header size out of range");
            }
            byte[] packed = new byte[(int) packedSize];
            DNt packedStream = new DNt(stream, baseOffset + packPos, packedSize);
            packedStream.Read(packed, 0, packed.Length);
            DkS input = null;
            try {
                input = new DkS(packed);
            } catch (System.IO.IOException ex) {
                throw new Zy(ex);
            }
            // With useDefault true and no source, the stored password is used as given; a coder
            // needing one when that password is null or empty throws Zy 105.
            o(folder, 0, null, true, password);
            DNA output = new DNA("");
            G(folder, packStreams, "", input, output);
            byte[] decoded = output.i();
            if (folder.eja) {
                CZ crc = new CZ();
                crc.P();
                crc.k(decoded, 0, (int) output.Mh());
                int value = (int) ((long) crc.o());
                // Only the low 32 bits of L are compared with the computed value.
                if (!(value == (int) (folder.L & 4294967295L))) {
                    throw (new Zy(253, "Decompressed header CRC failed."));
                }
            }
            SetHeaderBuffer(decoded, decoded.Length);
            return packPos;
        }

        /// <summary>
        /// Each coder record starts with a flag byte. The low four bits give the id length, bit 16
        /// adds explicit in and out counts (otherwise 1 and 1), bit 32 adds a property blob, and
        /// bit 128 throws. Ids longer than 8 bytes throw.
        /// </summary>
        private void ReadFolder(DpC folder) {
            int coderCount = this.ReadNum();
            folder.V.H();
            int inStreams = 0;
            int outStreams = 0;
            int index;
            for (index = 0; index < coderCount; index++) {
                int flags = ReadByte();
                int idSize = flags & 15;
                byte[] idBytes = new byte[15];
                this.ReadBytes(idBytes, 0, idSize);
                if ((idSize > 8)) {
                    this.ThrowFormatInvalid();
                }
                long methodId = 0;
                // Id bytes are big-endian; for example, bytes 0A 0B give 0x0A0B.
                for (int k = 0; k < idSize; k++) {
                    long part = idBytes[(idSize - 1) - k] & 255;
                    methodId |= part << (8 * k);
                }
                DNk coder = DNk.C(methodId);
                folder.V.x(coder);
                if ((flags & 16) != 0) {
                    coder.r = this.ReadNum();
                    coder.g = this.ReadNum();
                } else {
                    coder.r = 1;
                    coder.g = 1;
                }
                if ((flags & 32) != 0) {
                    int propertiesSize = this.ReadNum();
                    // The property blob cannot claim more bytes than remain.
                    if (propertiesSize < 0 || (long) propertiesSize > AvailableBytes()) {
                        this.ThrowFormatInvalid();
                    }
                    coder.ejr = new byte[propertiesSize];
                    this.ReadBytes(coder.ejr, 0, propertiesSize);
                }
                if (((flags & 128) != 0)) {
                    this.ThrowFormatInvalid();
                }
                inStreams += coder.r;
                outStreams += coder.g;
            }
            // There is one pair for every out stream beyond the first, so an out total of 3 reads
            // two (V, D) pairs.
            int bindPairCount = outStreams - 1;
            folder.E.H();
            for (index = 0; index < bindPairCount; index++) {
                Dpr bindPair = new Dpr();
                bindPair.V = this.ReadNum();
                bindPair.D = this.ReadNum();
                folder.E.x(bindPair);
            }
            if ((inStreams < bindPairCount)) {
                this.ThrowFormatInvalid();
            }
            // In indexes not bound by a pair are pack streams. With exactly one, it is the first
            // in index that t() does not match; for example, 3 in streams with pair V values 0 and
            // 2 give 1. Otherwise the indexes are read explicitly.
            int packedCount = inStreams - bindPairCount;
            folder.ejb.H();
            if ((packedCount == 1)) {
                for (index = 0; index < inStreams; index++) {
                    if ((folder.t(index) < 0)) {
                        folder.ejb.x(index);
                        break;
                    }
                }
                if (!((folder.ejb.k() == 1))) {
                    this.ThrowFormatInvalid();
                }
            } else {
                for (index = 0; index < packedCount; index++) {
                    folder.ejb.x(this.ReadNum());
                }
            }
        }

        private static void FillBools(DpD vector, int count, bool value) {
            vector.H();
            for (int index = 0; index < count; index++) {
                vector.x(value);
            }
        }

        private static int ReadUInt16(byte[] data, int offset) {
            int result = 0;
            for (int index = 0; index < 2; index++) {
                int value = (int) data[offset + index];
                result |= ((value & 255) << (index * 8));
            }
            return result;
        }

        /// <summary>
        /// Little-endian: bytes 01 00 00 80 give 0x80000001, which is negative as an int, so
        /// callers that need an unsigned value mask it.
        /// </summary>
        private static int ReadUInt32(byte[] data, int offset) {
            int result = 0;
            for (int index = 0; index < 4; index++) {
                int value = (int) data[offset + index];
                result |= ((value & 255) << (index * 8));
            }
            return result;
        }

        private static long ReadUInt64(byte[] data, int offset) {
            // The high half comes from offset+4; the low half is masked so that a negative int
            // does not set the upper bits.
            long result = 4294967295L & ReadUInt32(data, offset + 4);
            result <<= 32;
            result |= (4294967295L & ((long) ReadUInt32(data, offset)));
            return result;
        }

        /// <summary>
        /// Reads an optional bool vector, then an optional external redirect, then 8 bytes for each
        /// defined entry; undefined entries get 0.
        /// </summary>
        private void ReadInt64Vector(DpO external, DpV values, int count) {
            DpD defined = new DpD();
            ReadOptionalBoolVector(count, defined);
            ReadExternal(external);
            for (int index = 0; index < count; index++) {
                long value = 0;
                if (defined.i(index)) value = ReadInt64();
                values.x(value);
            }
        }

        /// <summary>
        /// Bits are read most-significant first, with a new byte every 8 entries; for example, byte
        /// 0xA0 with count 3 gives true, false, true.
        /// </summary>
        private void ReadBoolVector(int count, DpD vector) {
            vector.H();
            int current = 0;
            int mask = 0;
            for (int index = 0; index < count; index++) {
                if (mask == 0) {
                    current = ReadByte();
                    mask = 128;
                }
                vector.x((current & mask) != 0);
                mask >>= 1;
            }
        }

        /// <summary>
        /// A nonzero first byte means all count entries are true and no bitmap follows.
        /// </summary>
        private void ReadOptionalBoolVector(int count, DpD vector) {
            int allDefined = ReadByte();
            if (allDefined == 0) {
                ReadBoolVector(count, vector);
            } else {
                vector.H();
                for (int index = 0; index < count; index++) {
                    vector.x(true);
                }
            }
        }

        /// <summary>
        /// Reads ids until the requested one appears; reaching id 0 first throws.
        /// </summary>
        private void WaitAttribute(int attribute) {
            while (true) {
                int type = ReadId();
                if ((type == attribute)) {
                    return;
                }
                if ((type == 0)) {
                    this.ThrowFormatInvalid();
                }
                ReadByte();
            }
        }

        private void SkipData() {
        }

        /// <summary>
        /// Gives what remains in the header buffer while it is active, otherwise the stream's
        /// remaining length. Only the size checks in ReadFilesInfo and ReadFolder use it.
        /// </summary>
        private long AvailableBytes() {
            if (headerBuffer != null && headerBuffer.Length != 0) {
                return headerLength - headerPosition;
            }
            try {
                return stream.A() - stream.m();
            } catch (System.IO.IOException ex) {
                throw new Zy(ex);
            }
        }

        private void SkipBytes(long count) {
            for (long index = 0L; index < count; index++) {
                ReadByte();
            }
        }

        /// <summary>
        /// Reads two-byte little-endian code units until a zero unit, appending each unit as one
        /// char.
        /// </summary>
        private string ReadName() {
            DGf builder = new DGf();
            byte[] pair = new byte[2];
            while (true) {
                this.ReadBytes(pair, 0, 2);
                int ch = ReadUInt16(pair, 0);
                if ((ch == 0)) {
                    string name = builder.L();
                    return name;
                }
                builder.MZ((char) ch);
            }
        }

        private int ReadId() {
            int id = (int) ReadNumber();
            return id;
        }

        private int ReadNum() {
            int value = (int) ReadNumber();
            return value;
        }

        /// <summary>
        /// The leading 1 bits of the first byte say how many extra little-endian bytes follow, and
        /// the first byte's remaining low bits form the top part. Examples: 0x05 gives 5, bytes 81
        /// 23 give 0x123, and C0 34 12 give 0x1234.
        /// </summary>
        private long ReadNumber() {
            int first = ReadByte();
            int mask = 0x80;
            long value = 0L;
            for (int index = 0; index < 8; index++) {
                long next;
                if ((first & mask) == 0) {
                    long high = first & (mask - 1);
                    value += high << (index * 8);
                    return value;
                }
                next = ReadByte();
                value |= (next << (8 * index));
                mask >>= 1;
            }
            return value;
        }

        private int ReadInt32() {
            byte[] data = new byte[4];
            this.ReadBytes(data, 0, 4);
            return ReadUInt32(data, 0);
        }

        private long ReadInt64() {
            byte[] data = new byte[8];
            this.ReadBytes(data, 0, 8);
            return ReadUInt64(data, 0);
        }

        /// <summary>
        /// Stops at the end of buffer instead of throwing and returns the number of bytes stored.
        /// </summary>
        private int ReadBytes(byte[] buffer, int offset, int count) {
            int read = 0;
            for (int index = 0; index < count; index++) {
                int pos = offset + index;
                if (!((pos < buffer.Length))) {
                    break;
                }
                buffer[pos] = (byte) ReadByte();
                read++;
            }
            return read;
        }

        /// <summary>
        /// While headerBuffer is non-empty, returns its next byte and drops the buffer once
        /// headerPosition reaches headerLength or the array end, so the next call reads the stream.
        /// </summary>
        private int ReadByte() {
            if (headerBuffer != null && headerBuffer.Length != 0) {
                int value = headerBuffer[headerPosition];
                headerPosition++;
                if ((headerPosition >= headerBuffer.Length) || !((headerPosition < headerLength))) {
                    headerBuffer = null;
                    headerPosition = 0;
                    headerLength = 0;
                }
                return ((value & 255));
            } else {
                try {
                    int value = stream.n() & 255;
                    return value;
                } catch (System.IO.IOException ex) {
                    throw new Zy(ex);
                }
            }
        }
    }
}
