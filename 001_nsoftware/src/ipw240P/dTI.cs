/*
 * Writes a ZIP archive as a stream. Starting an entry writes its local file header, the entry's
 * data passes through this class's write overrides, and closing the entry records its CRC and
 * sizes and moves the running offset C past it. Finishing writes one central directory record for
 * each collected entry, the optional Zip64 end records and the end-of-central-directory record,
 * then sets the entry list to null so any later put fails. Most write paths exist twice, once
 * synchronous and once async, with the same logic, and the two must be changed together. Across
 * calls the methods share currentEntry, entries, C, nqz, the CRC accumulator and the cipher
 * objects, and starting a new entry first closes any open one.
 */
namespace ipw240P {
using System.Threading.Tasks;
internal sealed class dTI : dkW, dWJ
    {
        /// <summary>
        /// Holds the 12-byte encryption header built by InitEncryptionHeader; b() and q() later add
        /// its length to the entry's compressed size.
        /// </summary>
        internal byte[] O;
        /// <summary>
        /// The stored text is encoded and written at the very end of the end-of-central-directory
        /// record by QD/QC, so it must be set before finishing.
        /// </summary>
        public void h(string comment)
        {
            this.archiveComment = comment;
        }
        /// <summary>
        /// useZip64 chooses 8-byte sizes in data descriptors, writing of the Zip64 end records, and
        /// whether RequireZip64 accepts oversized values; i() reads it each time an entry closes.
        /// </summary>
        public void t(bool zip64)
        {
            this.useZip64 = zip64;
        }
        /// <summary>
        /// Builds the 12-byte header used by standard ZIP encryption. FN.r fills it first, then the
        /// last byte, or the last two, is replaced by a check value: the high byte of the DOS time
        /// when useTime is set, else the top two CRC bytes. Example: CRC 0xAABBCCDD gives
        /// O[10]=0xBB and O[11]=0xAA; time 0x1234 gives O[11]=0x12.
        /// </summary>
        private void InitEncryptionHeader(byte[] password, long crcValue, int modTime, bool useTime)
        {
            // A new dTo is built from the password for every such entry, so each entry's key state
            // starts over.
            this.U = new dTo(password);
            this.O = new byte[12];
            this.FN.r(this.O, 0, this.O.Length);
            if (useTime)
            {
                this.O[11] = (byte)((modTime >> 8));
            }
            else
            {
                this.O[10] = (byte)((crcValue >> 16));
                this.O[11] = (byte)((crcValue >> 24));
            }
            // Each output byte is the plain byte XORed with U.b(), and U.X receives the plain byte
            // before it is overwritten; yZ and BU repeat this order for stored data, so header and
            // data form one sequence.
            for (int i = 0; i < 12; i++)
            {
                byte encrypted = (byte)((this.O[i] ^ this.U.b()));
                this.U.X(this.O[i]);
                this.O[i] = encrypted;
            }
        }

        private bool useZip64 = false;
        private string archiveComment = "";
        /// <summary>
        /// Created on the first entry that takes the dTS path and reused for every later such
        /// entry.
        /// </summary>
        private dyS cipher = null;
        /// <summary>
        /// Non-null between starting an entry (m/s) and closing it (b/q); yZ and BU throw without
        /// it.
        /// </summary>
        private dTr currentEntry = null;
        /// <summary>
        /// Closed entries in the order their data was written; QD/QC set it to null, which marks
        /// the stream finished.
        /// </summary>
        private dSJ entries = new dSJ();
        private dML crc = new dML();
        /// <summary>
        /// Count of bytes handed to yZ/BU for the current entry, before compression; reset when an
        /// entry starts.
        /// </summary>
        internal long nqz = 0L;
        /// <summary>
        /// Running output offset: each closed entry adds its header, data and descriptor lengths,
        /// so at finish it is the central directory's start.
        /// </summary>
        internal long C = 0L;
        /// <summary>
        /// Encoding name for entry names and comments; empty means dxa.so is used, and
        /// "UTF8"/"UTF-8" sets flag bit 2048.
        /// </summary>
        internal string nra = "";
        public dTI(dxJ stream, dky owner, string encoding) : base(stream, owner)
        {
            this.nra = encoding;
            // An owner that is a dWd receives this writer through CT.
            if ((object)owner is dWd)
            {
                ((dWd)(object)owner).CT(this);
            }
        }
        /// <summary>
        /// Appends ready-made entries before any that are put later; QD/QC write their stored sizes
        /// and offsets unchanged.
        /// </summary>
        public void Y(dTr[] newEntries)
        {
            for (int i = 0; i < newEntries.Length; i++ )
            {
                this.entries.Add(newEntries[i]);
            }
        }
        /// <summary>
        /// C becomes the next entry's header offset and finally the central directory offset, so it
        /// must match the real output position.
        /// </summary>
        public void g(long offset)
        {
            this.C = offset;
        }
        /// <summary>
        /// A QV() value other than -1 is returned as is. Otherwise flags are built: 1 when i()
        /// holds, 8 when the output's QL() holds or when A() is 0 and P() holds, 2048 for a UTF-8
        /// encoding name, and bits 1-2 from R() for codes 8 and 9. Example: i() true, "utf-8", code
        /// 8, R() 2 gives 1|2048|4 = 2053. It is called again for the central directory.
        /// </summary>
        private int GetFlags(dTr entry)
        {
            if (!(entry.QV() == -1))
            {
                return entry.QV();
            }
            else
            {
                int flags = 0;
                if (entry.i())
                {
                    flags |= 1;
                }
                if (this.njf.QL())
                {
                    flags |= 8;
                }
                if (entry.A() == 0 && entry.P())
                {
                    flags |= 8;
                }
                // The encoding name is upper-cased with the invariant culture, so "utf8" and
                // "Utf-8" both match.
                if (!dxa.RR(this.nra) && (this.nra.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("UTF8") || this.nra.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("UTF-8")))
                {
                    flags |= 2048;
                }
                // R() values 1, 2 and 6 map to bit patterns 6, 4 and 2; any other value leaves
                // bits 1-2 clear.
                if (entry.b() == 8 || entry.b() == 9)
                {
                    if (entry.R() == 1)
                    {
                        flags |= 6;
                    }
                    else if (entry.R() == 2)
                    {
                        flags |= 4;
                    }
                    else if (entry.R() == 6)
                    {
                        flags |= 2;
                    }
                }
                return flags;
            }
        }
        /// <summary>
        /// Only a dTg output gets the "restore" mark; for any other output this does nothing and
        /// X() later throws.
        /// </summary>
        public void V()
        {
            if (this.njf is dTg)
            {
                ((dTg)this.njf).CI(("restore"));
            }
        }
        /// <summary>
        /// Abandons the open entry, calls CK("restore") on a dTg output and then finishes the
        /// archive through QC with the entries closed so far. It throws dxQ 199 when the output is
        /// not a dTg or CK returns false.
        /// </summary>
        public async System.Threading.Tasks.Task X()
        {
            // Clearing currentEntry first stops QC from closing the abandoned entry through q(),
            // so that entry never reaches the central directory.
            this.currentEntry = null;
            if (this.njf is dTg)
            {
                if (!((dTg)this.njf).CK(("restore")))
                {
                    throw new dxQ(199, ("Unable to restore file."));
                }
                ((dTg)this.njf).s();
                await this.QC();
            }
            else
            {
                throw new dxQ(199, ("No restore point marked."));
            }
        }
        /// <summary>
        /// Starts an entry: closes any open one, writes the local header with the CRC and size
        /// fields zeroed, resets the CRC and compressor, sets up encryption and makes the entry
        /// current. gH receives C as the header offset, so C must be exact when this runs.
        /// </summary>
        public void m(dTr entry)
        {
            // entries is null only after QD/QC, so no entry can follow a finished archive.
            if (this.entries == null)
            {
                throw new dxQ(199, ("Cannot put another zip entry -- stream was finished."));
            }
            int method = entry.b();
            // For code 0, A receives X() before the header is built; GetFlags reads A() when
            // deciding on bit 8.
            if (method == 0)
            {
                entry.A(entry.X());
            }
            // Closing the previous entry first moves C past its data and descriptor before this
            // header's offset is taken.
            if (this.currentEntry != null)
            {
                this.b();
            }
            entry.gH(this.C);
            entry.Y(method);
            // Local file header signature 0x04034B50, followed by the version, flags, method and
            // DOS time/date fields in ZIP order.
            this.m(67324752);
            this.J(entry.Qi());
            this.J(this.GetFlags(entry));
            this.J(entry.V());
            this.m(entry.Qk());
            // The "descriptor" mark is placed on the CRC and two size fields, which are zeros for
            // now; i() later passes the same name to CK and, when CK returns true, writes the real
            // values there.
            this.njf.CI(("descriptor"));
            this.m(0);
            this.m(0);
            this.m(0);
            byte[] nameBytes = this.EncodeString(entry.J());
            if (entry.Y())
            {
                entry.QH();
            }
            int extraLength = entry.Qe().Length;
            // Room for a Zip64 extra block: the zero placeholder and two 0L values fill 20 bytes,
            // which i() later overwrites with ID 1, size 16 and both sizes through the
            // "zip64header" mark.
            int zip64Length = entry.g() ? 20 : 0;
            this.J(nameBytes.Length);
            this.J(extraLength + zip64Length);
            this.njf.BM(nameBytes, 0, nameBytes.Length);
            if (entry.g())
            {
                this.njf.CI(("zip64header"));
                this.m(0);
                this.F(0L);
                this.F(0L);
            }
            this.njf.BM(entry.Qe(), 0, extraLength);
            // The byte count and the CRC start over for the new entry's data.
            this.nqz = 0L;
            this.currentEntry = entry;
            this.crc.e();
            // Codes 8, 98 and 12 send data through base.Q, which QQ prepares here; b() later takes
            // the compressed size from Q.V().
            if (method == 8 || method == 98 || method == 12)
            {
                base.Q.QQ();
            }

            // Encrypted entries take one of two paths. Y() entries wrap the output in a dTS that
            // shares one dyS, and b() unwraps it later. Other encrypted entries get the 12-byte
            // header written now, and yZ encrypts stored data through U.
            if (entry.i())
            {
                if (entry.Y())
                {
                    if (this.cipher == null)
                    {
                        this.cipher = new dyS();
                        // cipher.s gets !QJ() only when the cipher is created. Any entry with a
                        // non-empty Qb() overwrites mpp and calls s(true), and that state carries
                        // over to later entries because the object persists.
                        this.cipher.s(!(entry.QJ()));
                    }
                    if (entry.Qb() != null && entry.Qb().Length != 0)
                    {
                        this.cipher.mpp = entry.Qb();
                        this.cipher.s(true);
                    }
                    this.njf = new dTS(this.njf, entry.Qf(), entry.QR(), this.cipher);
                    this.U = null;
                }
                else
                {
                    // When QL() or P() holds, the check byte comes from the DOS time rather than
                    // from l(), because such entries record their CRC after the data.
                    this.InitEncryptionHeader(entry.QR(), entry.l(), entry.Qk(), this.njf.QL() || entry.P());
                    this.njf.BM(this.O, 0, this.O.Length);
                }

            }
            else
            {
                this.U = null;
            }
        }
        /// <summary>
        /// Async twin of m(dTr): same header layout and setup, but the name, extra field and
        /// encryption header go out through BN, and an open entry is closed with q().
        /// </summary>
        public async System.Threading.Tasks.Task s(dTr entry)
        {
            if (this.entries == null)
            {
                throw new dxQ(199, ("Cannot put another zip entry -- stream was finished."));
            }
            int method = entry.b();
            if (method == 0)
            {
                entry.A(entry.X());
            }
            if (this.currentEntry != null)
            {
                await this.q();
            }

            entry.gH(this.C);
            entry.Y(method);
            this.m(67324752);
            this.J(entry.Qi());
            this.J(this.GetFlags(entry));
            this.J(entry.V());
            this.m(entry.Qk());
            this.njf.CI(("descriptor"));
            this.m(0);
            this.m(0);
            this.m(0);
            byte[] nameBytes = this.EncodeString(entry.J());
            if (entry.Y())
            {
                entry.QH();
            }
            int extraLength = entry.Qe().Length;
            int zip64Length = entry.g() ? 20 : 0;
            this.J(nameBytes.Length);
            this.J(extraLength + zip64Length);

            await this.njf.BN(nameBytes, 0, nameBytes.Length);
            if (entry.g())
            {
                this.njf.CI(("zip64header"));
                this.m(0);
                this.F(0L);
                this.F(0L);
            }

            await this.njf.BN(entry.Qe(), 0, extraLength);
            this.nqz = 0L;
            this.currentEntry = entry;
            this.crc.e();
            if (method == 8 || method == 98 || method == 12)
            {
                base.Q.QQ();
            }

            if (entry.i())
            {
                if (entry.Y())
                {
                    if (this.cipher == null)
                    {
                        this.cipher = new dyS();
                        this.cipher.s(!(entry.QJ()));
                    }
                    if (entry.Qb() != null && entry.Qb().Length != 0)
                    {
                        this.cipher.mpp = entry.Qb();
                        this.cipher.s(true);
                    }
                    this.njf = new dTS(this.njf, entry.Qf(), entry.QR(), this.cipher);
                    this.U = null;
                }
                else
                {
                    this.InitEncryptionHeader(entry.QR(), entry.l(), entry.Qk(), this.njf.QL() || entry.P());
                    await this.njf.BN(this.O, 0, this.O.Length);
                }

            }
            else
            {
                this.U = null;
            }
        }
        /// <summary>
        /// Closes the current entry: flushes the compressor, works out the stored size, records the
        /// CRC and sizes, advances C past header and data, writes the descriptor through i(), and
        /// moves the entry into entries.
        /// </summary>
        public void b()
        {
            if (this.currentEntry == null)
            {
                throw new dxQ(199, ("current entry is null"));
            }
            if (this.currentEntry.b() == 8 || this.currentEntry.b() == 98 || this.currentEntry.b() == 12)
            {
                base.QD();
            }

            // Compressed codes use the compressor's output count from Q.V(); all others use nqz,
            // the raw byte count. Example: 5000 bytes written with code 0 gives 5000.
            long compressedSize = this.currentEntry.b() == 8 || this.currentEntry.b() == 98 || this.currentEntry.b() == 12 ? base.Q.V() : this.nqz;
            // For an encrypted entry with a non-empty QR(), the header path adds 12 bytes (5000
            // becomes 5012) and sets the CRC only for P() entries; other entries keep the CRC they
            // already had, whose top bytes went into the header. The dTS path restores the wrapped
            // output from J(), adds dTS.b() and sets the CRC to 0.
            if (this.currentEntry.QR().Length != 0 && this.currentEntry.i())
            {
                if (!this.currentEntry.Y())
                {
                    if (this.currentEntry.P())
                    {
                        this.currentEntry.s((this.crc.pE()));
                    }
                    compressedSize += this.O.Length;
                }
                else
                {
                    dTS encryptingStream = (dTS)((object)this.njf);
                    this.njf = encryptingStream.J();
                    compressedSize += encryptingStream.b();
                    this.currentEntry.s(0L);
                }

            }
            else
            {
                // Every other entry takes the CRC that yZ/BU accumulated.
                this.currentEntry.s((this.crc.pE()));
            }

            this.currentEntry.o(this.nqz);

            this.currentEntry.A(compressedSize);
            this.C += compressedSize;
            // C moves past the local header: 30 fixed bytes plus the name, the extra field and 20
            // more when g() holds. Re-encoding the name must give the same length that was
            // written. Example: name "a.txt", no extra field, no Zip64 and 5012 data bytes add
            // 5012 + 35.
            this.C += 30 + this.EncodeString(this.currentEntry.J()).Length + this.currentEntry.Qe().Length + (this.currentEntry.g() ? 20 : 0);
            // i() reads the sizes back through s() and X(), so the setters above must run first;
            // i() also adds the descriptor length to C.
            this.i();
            this.entries.Add(this.currentEntry);
            this.currentEntry = null;
        }
        public async System.Threading.Tasks.Task q()
        {
            if (this.currentEntry == null)
            {
                throw new dxQ(199, ("current entry is null"));
            }
            if (this.currentEntry.b() == 8 || this.currentEntry.b() == 98 || this.currentEntry.b() == 12)
            {
                await base.QC();
            }

            long compressedSize = this.currentEntry.b() == 8 || this.currentEntry.b() == 98 || this.currentEntry.b() == 12 ? base.Q.V() : this.nqz;
            if (this.currentEntry.QR().Length != 0 && this.currentEntry.i())
            {
                if (!this.currentEntry.Y())
                {
                    if (this.currentEntry.P())
                    {
                        this.currentEntry.s((this.crc.pE()));
                    }
                    compressedSize += this.O.Length;
                }
                else
                {
                    dTS encryptingStream = (dTS)((object)this.njf);
                    this.njf = await encryptingStream.w();
                    compressedSize += encryptingStream.b();
                    this.currentEntry.s(0L);
                }

            }
            else
            {
                this.currentEntry.s((this.crc.pE()));
            }

            this.currentEntry.o(this.nqz);

            this.currentEntry.A(compressedSize);
            this.C += compressedSize;
            this.C += 30 + this.EncodeString(this.currentEntry.J()).Length + this.currentEntry.Qe().Length + (this.currentEntry.g() ? 20 : 0);
            await this.w();
            this.entries.Add(this.currentEntry);
            this.currentEntry = null;
        }
        /// <summary>
        /// Writes the CRC and sizes either into the local header's "descriptor" slot or as a
        /// trailing data descriptor. P() entries never try the slot; other entries try
        /// CK("descriptor") and fall back to a descriptor when it returns false.
        /// </summary>
        public void i()
        {
            bool dTgResult = false;
            if (!this.currentEntry.P())
            {
                dTgResult = this.njf.CK(("descriptor"));
            }
            long compressedSize = this.currentEntry.s();
            this.nqz = this.currentEntry.X();
            if (this.currentEntry.P() || !dTgResult)
            {
                // Data descriptor signature 0x08074B50 and the CRC, then both sizes as 8-byte
                // values when useZip64 is set, or as truncated 4-byte values otherwise. C grows by
                // 24 or 16 to match, and gQ records that same length.
                this.m(((int)(134695760)));
                this.m((int)(this.currentEntry.l()));
                if (this.useZip64)
                {
                    this.F(compressedSize);
                    this.F(this.nqz);
                }
                else
                {
                    this.m((int)(compressedSize));
                    this.m((int)(this.nqz));
                }
                this.C += 16L;
                if (this.useZip64)
                {
                    this.C += 8L;
                }
                this.njf.Qa();
                this.currentEntry.gQ(this.useZip64 ? 24 : 16);
            }
            else if (dTgResult)
            {
                // In the header slot, the CRC is followed by the compressed and uncompressed
                // sizes. A g() entry gets 0xFFFFFFFF for both sizes, and the real values go into
                // its reserved Zip64 block as ID 1, size 16, uncompressed then compressed. The QK
                // calls come before the move to "zip64header" and again at the end of this branch.
                this.m((int)(this.currentEntry.l()));
                if (!this.currentEntry.g())
                {
                    this.m((int)(compressedSize));
                    this.m((int)(this.nqz));
                }
                else
                {
                    this.m(((int)(-1)));
                    this.m(((int)(-1)));
                    this.njf.QK();
                    this.njf.CK(("zip64header"));
                    this.J(1);
                    this.J(16);
                    this.F(this.nqz);
                    this.F(compressedSize);
                }
                this.njf.QK();
            }
        }
        /// <summary>
        /// Async twin of i(); the only difference is that the descriptor path awaits Qf instead of
        /// calling Qa.
        /// </summary>
        public async System.Threading.Tasks.Task w()
        {
            bool dTgResult = false;
            if (!this.currentEntry.P())
            {
                dTgResult = this.njf.CK(("descriptor"));
            }
            long compressedSize = this.currentEntry.s();
            this.nqz = this.currentEntry.X();
            if (this.currentEntry.P() || !dTgResult)
            {
                this.m(((int)(134695760)));
                this.m((int)(this.currentEntry.l()));
                if (this.useZip64)
                {
                    this.F(compressedSize);
                    this.F(this.nqz);
                }
                else
                {
                    this.m((int)(compressedSize));
                    this.m((int)(this.nqz));
                }
                this.C += 16L;
                if (this.useZip64)
                {
                    this.C += 8L;
                }
                await this.njf.Qf();

                this.currentEntry.gQ(this.useZip64 ? 24 : 16);
            }
            else if (dTgResult)
            {
                this.m((int)(this.currentEntry.l()));
                if (!this.currentEntry.g())
                {
                    this.m((int)(compressedSize));
                    this.m((int)(this.nqz));
                }
                else
                {
                    this.m(((int)(-1)));
                    this.m(((int)(-1)));
                    this.njf.QK();
                    this.njf.CK(("zip64header"));
                    this.J(1);
                    this.J(16);
                    this.F(this.nqz);
                    this.F(compressedSize);
                }
                this.njf.QK();
            }
        }
        /// <summary>
        /// Entry data path. The CRC is updated only when it will be used (no password, or P()).
        /// Code 0 goes straight to the output, encrypted in place first when z() holds; code 12 is
        /// written in blocks; every other code goes to the base writer. nqz counts the bytes
        /// received, before compression.
        /// </summary>
        public override void yZ(byte[] buffer, int offset, int count)
        {
            if (this.currentEntry == null)
            {
                throw new dxQ(199, ("current entry is null"));
            }
            if (this.currentEntry.QR().Length == 0 || this.currentEntry.P())
            {
                this.crc.jv(buffer, offset, count);
            }
            if (this.currentEntry.b() == 0)
            {
                if (this.currentEntry.z())
                {
                    // Encryption overwrites the caller's buffer in place, so after the call it
                    // holds ciphertext; the CRC was taken from the plain bytes above.
                    for (int i = offset; i < offset + count; i++ )
                    {
                        byte encrypted = (byte)((buffer[i] ^ this.U.b()));
                        this.U.X(buffer[i]);
                        buffer[i] = encrypted;
                    }
                }
                this.njf.BM(buffer, offset, count);
            }
            else if (this.currentEntry.b() == 12)
            {
                this.WriteBlocks(buffer, offset, count);
            }
            else
            {
                base.yZ(buffer, offset, count);
            }
            this.nqz += count;
        }
        /// <summary>
        /// Async twin of yZ with the same CRC, encryption and routing rules.
        /// </summary>
        public async override System.Threading.Tasks.Task BU(byte[] buffer, int offset, int count)
        {
            if (this.currentEntry == null)
            {
                throw new dxQ(199, ("current entry is null"));
            }
            if (this.currentEntry.QR().Length == 0 || this.currentEntry.P())
            {
                this.crc.jv(buffer, offset, count);
            }
            if (this.currentEntry.b() == 0)
            {
                if (this.currentEntry.z())
                {
                    for (int i = offset; i < offset + count; i++ )
                    {
                        byte encrypted = (byte)((buffer[i] ^ this.U.b()));
                        this.U.X(buffer[i]);
                        buffer[i] = encrypted;
                    }
                }
                await this.njf.BN(buffer, offset, count);
            }
            else if (this.currentEntry.b() == 12)
            {
                await this.WriteBlocksAsync(buffer, offset, count);
            }
            else
            {
                await base.BU(buffer, offset, count);
            }
            this.nqz += count;
        }
        /// <summary>
        /// Feeds Q at most 1000 bytes at a time and calls yK with an empty buffer after each chunk.
        /// Example: 2500 bytes go in as 1000, 1000 and 500; a count of 0 writes nothing.
        /// </summary>
        private void WriteBlocks(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int chunk = count < 1000 ? count : 1000;
                base.Q.Y(buffer, offset, chunk);
                base.Q.yK(null, 0, 0);
                offset += chunk;
                count -= chunk;
            }
        }
        private async System.Threading.Tasks.Task WriteBlocksAsync(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int chunk = count < 1000 ? count : 1000;
                base.Q.Y(buffer, offset, chunk);
                await base.Q.yL(null, 0, 0);
                offset += chunk;
                count -= chunk;
            }
        }
        /// <summary>
        /// Any exception from F is caught and dropped, and offset is not passed on.
        /// </summary>
        public void yf(byte[] buffer, int offset, int count)
        {
            try
            {
                this.F(buffer, count);
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// An empty nra uses dxa.so; otherwise dxa.sg uses the named encoding, and a dxQ from it
        /// becomes an IOException naming that encoding. Names are encoded again in b()/q() and for
        /// the central directory, so the result must be the same each time.
        /// </summary>
        private byte[] EncodeString(string text)
        {
            try
            {
                if (this.nra.Equals(""))
                {
                    return dxa.so(text);
                }
                return dxa.sg(text, this.nra);
            }
            catch (dxQ)
            {
                throw new System.IO.IOException(("Invalid encoding " + this.nra + ("."))) ;
            }
        }
        /// <summary>
        /// Throws unless both the entry's g() and the writer's useZip64 are set; the central
        /// directory calls it for each value above 0xFFFFFFFE.
        /// </summary>
        private void RequireZip64(dTr entry)
        {
            if (!entry.g())
            {
                throw new System.IO.IOException("Expected to be writing Zip64 format archive.");
            }
            if (!this.useZip64)
            {
                throw new System.IO.IOException(("Expected to be writing Zip64 format archive."));
            }
        }
        /// <summary>
        /// Writes the Zip64 end-of-central-directory record: signature 0x06064B50, remaining size
        /// 44, versions 45, zero disk numbers, the entry count twice, the directory size and its
        /// start offset C. The locator follows it with 0x07064B50, disk 0, the record's offset C +
        /// centralDirSize, and 1 disk in total.
        /// </summary>
        public void h(int entryCount, int centralDirSize)
        {
            this.m(((int)(101075792)));
            this.F(44L);
            this.J(45);
            this.J(45);
            this.F(0L);
            this.F(((long)(entryCount)));
            this.F(((long)(entryCount)));
            this.F(((long)(centralDirSize)));
            this.F(this.C);
            this.m(((int)(117853008)));
            this.m(0);
            this.F(this.C + centralDirSize);
            this.m(1);
        }

        /// <summary>
        /// Finishes the archive once: closes an open entry, writes a central directory header for
        /// each entry in list order, then the optional Zip64 records, the end record and the
        /// archive comment. Setting entries to null makes any second call return at once.
        /// </summary>
        public override void QD()
        {
            if (this.entries == null)
            {
                return;
            }
            if (this.currentEntry != null)
            {
                this.b();
            }
            byte[] commentBytes = this.EncodeString(this.archiveComment);
            int centralDirSize = 0;
            for (int index = 0; index < this.entries.Count; index++)
            {
                dTr entry = (dTr)this.entries[index];
                int zip64Length = 0;
                int method = entry.V();
                this.m(((int)(33639248)));
                this.J(entry.Qi());
                this.J(entry.Qi());
                this.J(this.GetFlags(entry));
                this.J(((short)(method)));
                this.m(entry.Qk());
                this.m((int)(entry.l()));
                long compressedSize = entry.s();
                // A value above 0xFFFFFFFE is written as 0xFFFFFFFF and reserves 8 bytes in the
                // Zip64 block, which needs Zip64 on both the entry and the writer. Example: a
                // compressed size of 5,000,000,000 with the other values small gives zip64Length 8
                // + 4 = 12.
                if (compressedSize > 4294967294L)
                {
                    this.RequireZip64(entry);
                    this.m(((int)(-1)));
                    zip64Length += 8;
                }
                else
                {
                    this.m((int)(compressedSize));
                }
                long uncompressedSize = entry.X();
                if (uncompressedSize > 4294967294L)
                {
                    this.RequireZip64(entry);
                    this.m(((int)(-1)));
                    zip64Length += 8;
                }
                else
                {
                    this.m((int)(uncompressedSize));
                }
                long headerOffset = entry.Ql();
                if (headerOffset > 4294967294L)
                {
                    this.RequireZip64(entry);
                    zip64Length += 8;
                }
                if (zip64Length > 0)
                {
                    // The extra 4 bytes cover the block's ID and size fields.
                    zip64Length += 4;
                }
                byte[] nameBytes = this.EncodeString(entry.J());
                this.J(nameBytes.Length);
                byte[] extra = entry.Qe();
                this.J(extra.Length + zip64Length);
                byte[] entryComment = this.EncodeString(entry.Qs());
                this.J(entryComment.Length);
                this.J(0);
                // Internal attributes come next, with bit 0 set when QX() holds.
                this.J(entry.QX() ? 1 : 0);
                // A name ending in "/" must have bit 16 (the DOS directory attribute) in QP();
                // otherwise the IOException stops the finish partway through the directory.
                if (entry.J().EndsWith("/", System.StringComparison.Ordinal) && (entry.QP() & 16) == 0)
                {
                    throw new System.IO.IOException("Mismatch in directory attribute.");
                }
                this.m(entry.QP());
                if (headerOffset > 4294967294L)
                {
                    this.m(((int)(-1)));
                }
                else
                {
                    this.m((int)(headerOffset));
                }
                this.njf.BM(nameBytes, 0, nameBytes.Length);
                // Only the values that overflowed are written, in uncompressed, compressed, offset
                // order, which matches the count kept in zip64Length.
                if (zip64Length > 0)
                {
                    this.J(1);
                    this.J(zip64Length - 4);
                    if (uncompressedSize > 4294967294L)
                    {
                        this.F(uncompressedSize);
                    }
                    if (compressedSize > 4294967294L)
                    {
                        this.F(compressedSize);
                    }
                    if (headerOffset > 4294967294L)
                    {
                        this.F(headerOffset);
                    }
                }

                this.njf.BM(extra, 0, extra.Length);
                this.njf.BM(entryComment, 0, entryComment.Length);
                // 46 is the fixed header size; this total must equal the bytes actually written,
                // because the end records store it.
                centralDirSize += 46 + nameBytes.Length + zip64Length + extra.Length + entryComment.Length;
            }
            if (this.useZip64)
            {
                this.h(this.entries.Count, centralDirSize);
            }
            this.m(((int)(101010256)));
            this.J(0);
            this.J(0);
            // 65534 or more entries are written as -1, which becomes 0xFFFF as a short and points
            // readers to the Zip64 record.
            int entryCount = this.entries.Count >= 65534 ? -1 : this.entries.Count;

            this.J(((short)(entryCount)));

            this.J(((short)(entryCount)));
            this.m(centralDirSize);
            // C has been advanced past every entry, so it is the directory's start here; values
            // above 4,200,000,000 are written as 0xFFFFFFFF.
            int centralDirOffset = this.C > 4200000000L ? -1 : (int)(this.C);
            this.m(centralDirOffset);
            this.J(commentBytes.Length);
            this.njf.BM(commentBytes, 0, commentBytes.Length);

            this.njf.Qa();
            this.entries = null;
        }

        /// <summary>
        /// Async twin of QD: the fixed-size fields are still written without awaiting, while the
        /// byte arrays and the final Qf are awaited.
        /// </summary>
        public async override System.Threading.Tasks.Task QC()
        {
            if (this.entries == null)
            {
                return;
            }
            if (this.currentEntry != null)
            {
                await this.q();
            }
            byte[] commentBytes = this.EncodeString(this.archiveComment);
            int centralDirSize = 0;
            for (int index = 0; index < this.entries.Count; index++)
            {
                dTr entry = (dTr)this.entries[index];
                int zip64Length = 0;
                int method = entry.V();
                this.m(((int)(33639248)));
                this.J(entry.Qi());
                this.J(entry.Qi());
                this.J(this.GetFlags(entry));
                this.J(((short)(method)));
                this.m(entry.Qk());
                this.m((int)(entry.l()));
                long compressedSize = entry.s();
                if (compressedSize > 4294967294L)
                {
                    this.RequireZip64(entry);
                    this.m(((int)(-1)));
                    zip64Length += 8;
                }
                else
                {
                    this.m((int)(compressedSize));
                }
                long uncompressedSize = entry.X();
                if (uncompressedSize > 4294967294L)
                {
                    this.RequireZip64(entry);
                    this.m(((int)(-1)));
                    zip64Length += 8;
                }
                else
                {
                    this.m((int)(uncompressedSize));
                }
                long headerOffset = entry.Ql();
                if (headerOffset > 4294967294L)
                {
                    this.RequireZip64(entry);
                    zip64Length += 8;
                }
                if (zip64Length > 0)
                {
                    zip64Length += 4;
                }
                byte[] nameBytes = this.EncodeString(entry.J());
                this.J(nameBytes.Length);
                byte[] extra = entry.Qe();
                this.J(extra.Length + zip64Length);
                byte[] entryComment = this.EncodeString(entry.Qs());
                this.J(entryComment.Length);
                this.J(0);
                this.J(entry.QX() ? 1 : 0);
                if (entry.J().EndsWith("/", System.StringComparison.Ordinal) && (entry.QP() & 16) == 0)
                {
                    throw new System.IO.IOException("Mismatch in directory attribute.");
                }
                this.m(entry.QP());
                if (headerOffset > 4294967294L)
                {
                    this.m(((int)(-1)));
                }
                else
                {
                    this.m((int)(headerOffset));
                }
                await this.njf.BN(nameBytes, 0, nameBytes.Length);
                if (zip64Length > 0)
                {
                    this.J(1);
                    this.J(zip64Length - 4);
                    if (uncompressedSize > 4294967294L)
                    {
                        this.F(uncompressedSize);
                    }
                    if (compressedSize > 4294967294L)
                    {
                        this.F(compressedSize);
                    }
                    if (headerOffset > 4294967294L)
                    {
                        this.F(headerOffset);
                    }
                }

                await this.njf.BN(extra, 0, extra.Length);
                await this.njf.BN(entryComment, 0, entryComment.Length);
                centralDirSize += 46 + nameBytes.Length + zip64Length + extra.Length + entryComment.Length;
            }
            if (this.useZip64)
            {
                this.h(this.entries.Count, centralDirSize);
            }
            this.m(((int)(101010256)));
            this.J(0);
            this.J(0);
            int entryCount = this.entries.Count >= 65534 ? -1 : this.entries.Count;

            this.J(((short)(entryCount)));

            this.J(((short)(entryCount)));
            this.m(centralDirSize);
            int centralDirOffset = this.C > 4200000000L ? -1 : (int)(this.C);
            this.m(centralDirOffset);
            this.J(commentBytes.Length);
            await this.njf.BN(commentBytes, 0, commentBytes.Length);

            await this.njf.Qf();
            this.entries = null;
        }

        /// <summary>
        /// Finishes through QC and calls njf.QI even when finishing throws.
        /// </summary>
        public async override System.Threading.Tasks.Task QT()
        {
            try
            {
                await this.QC();
            }
            finally
            {
                this.njf.QI();
            }
        }
    } //dTI
} // namespace ipw240P
