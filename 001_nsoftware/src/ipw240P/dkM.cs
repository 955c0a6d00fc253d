/*
 * Reads, extracts, writes, appends to and deletes from tar archives, either plain or wrapped in
 * gzip (ndh) or bzip2 (L), with each entry preceded by a 512-byte header. Opening (Ef/Ea) runs
 * ReadCatalog, which first decompresses to a temp file when needed, then parses headers into ndg
 * and projects them into the entry list O at the same indices. Extraction (Cy/CB) and deletion
 * (gI) depend on that index alignment. Writing (Er/EG) streams each selected O entry through
 * WriteEntry into the target or a compressing wrapper, i appends one file in place, and gI
 * rebuilds the archive through a temp copy. Shared state includes ndf, the ndk snapshot and the W
 * and ndj flags managed by EL, EI and R, the mtn flag checked by the copy and write loops, and Q,
 * which is set to 2 while gI, i, EG and Er run.
 */
using System;
using System.IO;

namespace ipw240P
{
    internal sealed partial class dkM : dPe, dWJ, dWe, dkL
    {
        /// <summary>
        /// Calls CN("") and ignores any exception it throws, so the temp-file removal after it
        /// still runs. It then calls c() on each file that CreateTempFile recorded in ndn and
        /// empties the list, so a second call finds nothing left. The value argument is not read.
        /// </summary>
        public override void S(bool value)
        {
            try
            {
                CN("");
            }

            catch (System.Exception)
            {
            }


            foreach (dxL tempFile in ndn) tempFile.c();
            ndn.Clear();
        }


        /// <summary>
        /// Forwards count bytes of buffer to Mr, together with mud and the running mub total. The
        /// offset argument is not passed on.
        /// </summary>
        public void yf(byte[] buffer, int offset, int count)
        {
            this.Mr(buffer, count, mud, mub);
        }


        /// <summary>
        /// Collects bytes while ndf.w() returns a positive value and stops at the first zero,
        /// keeping the low 8 bits of each value. A -1 seen before any zero raises IOException. An
        /// immediate zero gives an empty name, which ReadHeader turns into a null header.
        /// </summary>
        private string ReadNullTerminatedString()
        {
            dxo bytes = new dxo();
            int value;
            while ((value = ndf.w()) > 0)
            {
                bytes.l((byte)(value & 255));
            }

            if (value == -1) throw new System.IO.IOException("Expected null character not found.");


            return this.DecodeName(bytes.Dj());
        }


        /// <summary>
        /// Parses a fixed-width tar octal field of length bytes at headerStart + offset. ASCII
        /// '0'–'7' (48–55) accumulate in base 8, while spaces and NULs are skipped wherever they
        /// fall, so both leading padding and trailing terminators are accepted. Example: " 0001750
        /// \0" gives 1×512 + 7×64 + 5×8 = 1000. Any other byte throws dxQ 103, naming the entry
        /// position and the field offset.
        /// </summary>
        private long ReadOctalField(long headerStart, long offset, int length)
        {
            long result = 0;
            long position = headerStart + offset;

            ndf.CH(position);


            for (int index = 0; index < length; index++)
            {
                byte digit = (byte)ndf.w();
                if (digit >= 48 && !(digit > 55))
                {
                    result = result * 8 + (digit - 48);
                }

                else if (digit != 32 && digit != 0)
                {
                    throw new dxQ(103, "A numeric field in the header contains non-numeric data. The file entry starts at pos:" + headerStart + ", off=" + offset);
                }
            }

            return result;
        }


        /// <summary>
        /// Builds the digits by repeated division by 8, prepending each remainder. Zero is handled
        /// up front because the loop would otherwise give an empty string. Example: 100 leaves
        /// remainders 4, 4 and 1, which gives "144".
        /// </summary>
        private string ToOctalString(long value)
        {
            if (value == 0) return "0"; else
            {
                string result = "";
                long quotient;
                for (; value != 0; value = quotient)
                {
                    quotient = value / 8;
                    result = (value - quotient * 8) + "" + result;
                }

                return result;
            }
        }


        /// <summary>
        /// The next header follows this 512-byte header plus dataSize bytes, rounded up to a
        /// multiple of 512. Example: headerStart 0 and dataSize 1000 give end 1512 and remainder
        /// 488, so next is 1536. A result at or past ndf.X() returns -1, which ReadCatalog uses as
        /// its stop marker. With dataSize 0 the result is headerStart + 512, which is the "one
        /// block over" retry.
        /// </summary>
        private long NextHeaderOffset(long headerStart, long dataSize)
        {
            long next;
            long end = headerStart + 512 + dataSize;
            long remainder = end % 512;
            if (remainder == 0) next = end; else next = end + (512 - remainder);
            if (!(next < ndf.X())) return -1; else return next;
        }


        /// <summary>
        /// Produces a zero-valued numeric field: spaces, then '0' at length-3, a space at length-2
        /// and a NUL last. For length 8 this gives "     0 \0". The length must be at least 3.
        /// BuildHeader uses it for the two fields at 108 and 116.
        /// </summary>
        private byte[] BuildZeroOctalField(int length)
        {
            byte[] field = new byte[length];

            for (int index = 0; index < length; index++) field[index] = 32;


            field[length - 3] = 48;
            field[length - 1] = 0;

            return field;
        }


        /// <summary>
        /// Right-aligns the octal digits so they end at index length-2 and leaves the last byte a
        /// space. Example: 1000 in 12 bytes gives seven spaces, then "1750" at indices 7–10, then a
        /// space. Values that need more than length-1 digits throw IOException. BuildHeader avoids
        /// this by switching to FormatBinaryNumber at 8^11.
        /// </summary>
        private byte[] FormatOctalField(long value, int length)
        {
            byte[] field = new byte[length];


            for (int index = 0; index < length - 1; index++) field[index] = 32;


            field[length - 1] = 32;

            string digits = this.ToOctalString(value);

            if (digits.Length > length - 1) throw new System.IO.IOException("Value too large");


            System.Array.Copy(dxa.so(digits), 0, field, length - 1 - digits.Length, digits.Length);

            return field;
        }


        /// <summary>
        /// Tar checksum layout: up to six octal digits ending at index 5, a NUL at index 6 and a
        /// space at index 7. Six digits reach 262143, above the largest sum m can return for a
        /// 512-byte block with a zero checksum field (512 × 255 + 256 = 130816).
        /// </summary>
        private byte[] FormatChecksum(long checksum)
        {
            byte[] field = new byte[8];

            for (int index = 0; index < 8; index++) field[index] = 32;

            field[6] = 0;

            string digits = this.ToOctalString(checksum);

            if (digits.Length > 6) throw new System.IO.IOException("Checksum too large");

            System.Array.Copy(dxa.so(digits), 0, field, 6 - digits.Length, digits.Length);

            return field;
        }


        /// <summary>
        /// Sums every byte as unsigned and adds 256, the value the eight checksum bytes have when
        /// counted as spaces (8 × 32), as tar requires. BuildHeader calls this while the checksum
        /// field is still zero. On a block whose checksum field is already filled, that field would
        /// be counted a second time.
        /// </summary>
        internal long m(byte[] header)
        {
            long sum = 0;
            for (int index = 0; index < header.Length; index++) sum += header[index];
            return sum + 256;
        }


        /// <summary>
        /// Base-256 form for values that do not fit in 11 octal digits: first byte 0x80, three zero
        /// bytes, then the 64-bit value big-endian in bytes 4–11. Example: 8589934592 puts 0x02 in
        /// byte 7 and zero in every other value byte. IsBinaryNumber and ReadBinaryNumber read this
        /// exact shape back.
        /// </summary>
        private byte[] FormatBinaryNumber(long value)
        {
            byte[] field = new byte[12];

            field[0] = (byte)128;
            field[1] = (field[2] = field[3] = (byte)0);

            for (int index = 0; index < 8; index++)
            {
                field[11 - index] = (byte)(value & 255);
                value >>= 8;
            }

            return field;
        }


        /// <summary>
        /// Chooses dxa.so or dxa.sg(name, mtm) by the result of dxa.RR(mtm). DecodeName makes the
        /// same choice with the matching calls, so names are written and read the same way for a
        /// given mtm.
        /// </summary>
        private byte[] EncodeName(string name)
        {
            return dxa.RR(mtm) ? dxa.so(name) : dxa.sg(name, mtm);
        }


        /// <summary>
        /// Lays out a 512-byte tar header: name at 0, mode at 100 (copied from entry.nde, which
        /// therefore needs at least 8 bytes), zero fields at 108 and 116, size at 124, timestamp at
        /// 136, checksum at 148, type at 156 and link name at 157. The checksum is computed last,
        /// over the otherwise finished block.
        /// </summary>
        private byte[] BuildHeader(dkd entry)
        {
            byte[] header = new byte[512];

            // Bytes that are never written stay zero. This NUL-terminates the name and link fields
            // and leaves the checksum field zero for m().
            for (int index = 0; index < 512; index++) header[index] = 0;

            byte[] nameBytes = EncodeName(entry.U);
            // The 99-byte limit keeps at least one NUL inside the 100-byte name field. The test
            // counts encoded bytes, not characters, so multi-byte encodings reach it sooner.
            if (nameBytes.Length > 99)
            {
                k(103, "Compressed name of file is too long for tar header.");
            }

            System.Array.Copy(nameBytes, 0, header, 0, nameBytes.Length);

            System.Array.Copy(entry.nde, 0, header, 100, 8);
            System.Array.Copy(BuildZeroOctalField(8), 0, header, 108, 8);
            System.Array.Copy(BuildZeroOctalField(8), 0, header, 116, 8);

            // 8589934592 is 8^11, the first value that needs a twelfth octal digit, so sizes from
            // there up use the base-256 form. Example: 8589934591 is written as octal
            // "77777777777", while 8589934592 takes the binary branch.
            if (!(entry.C < 8589934592L))
            {
                byte[] sizeBytes = FormatBinaryNumber(entry.C);
                System.Array.Copy(sizeBytes, 0, header, 124, 12);
            }

            else
            {
                System.Array.Copy(FormatOctalField(entry.C, 12), 0, header, 124, 12);
            }

            // The header stores J divided by 1000 using integer division, so a J of 5999 is stored
            // as 5. ReadCatalog multiplies by 1000 when reading, so the remainder is lost.
            long modified = entry.J / 1000;
            if (!(modified < 8589934592L))
            {
                byte[] modifiedBytes = FormatBinaryNumber(modified);
                System.Array.Copy(modifiedBytes, 0, header, 136, 12);
            }

            else
            {
                System.Array.Copy(FormatOctalField(modified, 12), 0, header, 136, 12);
            }

            // A symlink target takes precedence over a hard-link target when both are set. Type
            // bytes: ASCII '2' (50) for a symlink, '1' (49) for a hard link, '5' (53) for a
            // directory. A plain file keeps type byte 0.
            if (!entry.j.Equals(""))
            {
                header[156] = 50;
                byte[] symlinkBytes = EncodeName(entry.j);
                if (symlinkBytes.Length > 99)
                {
                    k(103, "SymLink name of file is too long for tar header.");
                }


                System.Array.Copy(symlinkBytes, 0, header, 157, symlinkBytes.Length);
            }

            else if (!entry.M.Equals(""))
            {
                header[156] = 49;

                byte[] hardlinkBytes = EncodeName(entry.M);
                if (hardlinkBytes.Length > 99)
                {
                    k(103, "HardLink name of file is too long for tar header.");
                }


                System.Array.Copy(hardlinkBytes, 0, header, 157, hardlinkBytes.Length);
            }

            else if (entry.F) header[156] = 53; // dir


            // This must run after every other field is placed; copying the result in afterwards
            // does not invalidate it, because m already counted the checksum field as spaces.
            long checksum = m(header);

            System.Array.Copy(FormatChecksum(checksum), 0, header, 148, 8);

            return header;
        }


        /// <summary>
        /// Returns O, the entry list that the catalog and write code index in parallel with ndg.
        /// </summary>
        public override dSJ Ev()
        {
            return O;
        }


        /// <summary>
        /// For compressed archives only W is set. For a plain archive on disk (mts null), ndf.m()
        /// is called, ndj is set, and ndk records dxL(mud).q() so EI and ArchiveChanged can compare
        /// against it later. A plain archive read from mts changes nothing here.
        /// </summary>
        protected internal override void EL()
        {
            if (ndh || L)
            {
                W = true;
            }

            else if (mts == null)
            {
                ndf.m();
                ndj = true;
                ndk = (new dxL(mud)).q();
            }
        }


        /// <summary>
        /// When ndj is set and W is not, only ndj is cleared, because EL already called ndf.m().
        /// Otherwise ndf.m() is called here and W is cleared, so ndf must be non-null on that path.
        /// ndk is reset to 0, so a later comparison against q() matches only if q() returns 0.
        /// </summary>
        protected internal void R()
        {
            if (ndj && !W)
            {
                ndj = false;
            }

            else
            {
                ndf.m();
                W = false;
            }

            ndk = 0;
        }


        /// <summary>
        /// Has three cases. If W is set, nothing happens. For a plain archive from mts, ndf goes
        /// back to position 0. Otherwise ndf is reopened on j (the decompressed temp copy, for gzip
        /// or bzip2) or on mud, and the catalog is rebuilt unless Q is 1 or ndk still equals
        /// archive.q().
        /// </summary>
        protected internal override void EI()
        {
            ndj = false;

            if ((W))
            {
            }

            else if (!ndh && !L && mts != null)
            {
                ndf.CH(0); // seek to beginning of file
            }

            else
            {
                dxL archive = new dxL(ndh || L ? j : mud);


                ndf = new dTB(archive, "r");

                if (((dPu)this).Q != 1 && !(ndk == archive.q()))
                {
                    try
                    {
                        this.ReadCatalog();
                    }

                    catch (System.IO.IOException ex)
                    {
                        // The freshly opened ndf gets m() before the IOException is passed on.
                        ndf.m();
                        throw ex;
                    }
                }
            }
        }

        /// <summary>
        /// Async twin of EI: same three cases, with ReadCatalogAsync for the rebuild.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task EK()
        {
            ndj = false;

            if ((W))
            {
            }

            else if (!ndh && !L && mts != null)
            {
                ndf.CH(0); // seek to beginning of file
            }

            else
            {
                dxL archive = new dxL(ndh || L ? j : mud);


                ndf = new dTB(archive, "r");

                if (((dPu)this).Q != 1 && !(ndk == archive.q()))
                {
                    try
                    {
                        await this.ReadCatalogAsync();
                    }

                    catch (System.IO.IOException ex)
                    {
                        ndf.m();
                        throw ex;
                    }
                }
            }
        }


        /// <summary>
        /// Returns false while W is set; otherwise returns true when dxL(mud).q() differs from the
        /// ndk value recorded by EL. Because R sets ndk to 0, after R this reports a change unless
        /// q() is 0, which makes i reread the catalog.
        /// </summary>
        private bool ArchiveChanged()
        {
            if ((W)) return false; else return !(ndk == (new dxL(mud)).q());
        }


        /// <summary>
        /// Returns L, the flag the error texts and DecompressToTempFile treat as bzip2 mode.
        /// </summary>
        public bool c()
        {
            return L;
        }


        /// <summary>
        /// Changing L is refused through k(125) while s() reports the component busy.
        /// </summary>
        public void o(bool value)
        {
            if (((dPu)this).s()) k(125, "Component is busy.");


            L = value;
        }


        public int b()
        {
            return U;
        }


        /// <summary>
        /// U, exposed as the BlockSize setting in H, is passed to dyL when a bzip2 archive is
        /// written. Changes are refused while busy.
        /// </summary>
        public void A(int value)
        {
            if (((dPu)this).s()) k(125, "Component is busy.");


            U = value;
        }


        public bool F()
        {
            return f;
        }


        /// <summary>
        /// Only false can be stored: true throws dxQ 131 before f changes. This setter therefore
        /// never enables the SetFilePermissions calls in Cy and CB.
        /// </summary>
        public void z(bool value)
        {
            if (value) throw new dxQ(131, "Tar permissions not supported in .NET.");

            f = value;
        }


        public string m()
        {
            return ndi;
        }


        /// <summary>
        /// ndi is the replacement text ReplaceInvalidChars substitutes, exposed as the
        /// InvalidCharReplacement setting.
        /// </summary>
        public void gf(string value)
        {
            ndi = value;
        }


        /// <summary>
        /// Writes the header, data and 512-byte padding for O[index] to output (when non-null) and,
        /// depending on W and compression, to Mr. Directories get a header only. Link entries get a
        /// header only and return before the skip check.
        /// </summary>
        private void WriteEntry(int index, dSy output)
        {

            dke entry = (dke)O[index];
            string path = entry.e();
            dkd header = new dkd();


            header.U = c(entry.s());

            // Link entries are written with size 0 and the time from dxS.V(). No data or padding
            // follows, and P and u(index) are not called for them.
            if (!entry.tK().Equals("") || !entry.tY().Equals(""))
            {

                header.C = 0;
                header.J = dxS.V();
                header.j = entry.tK();
                header.M = entry.tY();

                byte[] linkHeader = BuildHeader(header);
                if (output != null)
                {
                    output.yC(linkHeader);
                }

                if ((W))
                {
                    this.Mr(linkHeader, linkHeader.Length, mud, mub);
                }

                return;
            }

            // skip is a one-element array so P can change it in place. If l(index) is false, skip
            // is forced to true and error 136 is reported through V before P runs.
            bool[] skip = new[] { s(path, index) };

            if (!l(index))
            {
                skip[0] = true;
                V("File has relative path outside the root folder.", 136, index, ((dPH)O[index]).s(), true);
            }


            this.P(index, skip);

            if (skip[0]) return;

            dxL file = new dxL(path);
            dSy input = entry.tb();
            byte[] mode = entry.tm();
            // When entry.tm() supplies mode bytes they replace the dkd default in nde, which
            // BuildHeader copies at offset 100.
            if (mode != null)
            {
                header.nde = mode;
            }


            // Size and time come from one of three sources. Directories get size 0 and F. Entries
            // with a stream from entry.tb() use the stream's yE() and the time converted from
            // entry.m(). All others use the file's o() and q().
            if (file.LG())
            {
                // directory
                header.C = 0;
                header.g();
                header.F = true;
                header.J = file.q();
            }

            else if (input != null)
            {
                header.C = input.yE();
                header.J = dxI.i(entry.m());
            }

            else
            {
                header.C = file.o();
                header.J = file.q();
            }

            // A negative time is clamped to 0, so BuildHeader is never given a negative timestamp
            // here.
            if (header.J < 0)
            {
                header.J = 0;
            }

            // The size written into the header is also stored on the entry through g and R.
            entry.g(header.C);
            entry.R(header.C);

            // The existence check is made only when no stream was supplied, so a stream entry's
            // path need not exist on disk.
            if (input == null && !file.n())
            {
                throw new dxQ(111, "File not found: " + path);
            }

            byte[] headerBytes = BuildHeader(header);
            if (output != null)
            {
                output.yC(headerBytes);
            }


            // Mr receives the raw header only for uncompressed output with W set. For compressed
            // output, EG and Er passed this object to the wrapper when W is set.
            if (!ndh && !L && (W))
            {
                this.Mr(headerBytes, headerBytes.Length, mud, mub);
            }

            // a directory
            if (file.LG())
            {
                return;
            }

            byte[] buffer = new byte[dPu.mtw];
            int read = 0;
            if (input == null)
            {
                input = new dST(path);
            }


            // padding holds how many bytes are still needed to reach the next 512-byte boundary of
            // everything read so far.
            int padding = 0;

            // The loop also ends when mtn is set. The padding for whatever was read is still
            // written, and u(index) still runs.
            while ((read = input.a(buffer, 0, dPu.mtw)) != -1 && !mtn)
            {
                mub += read;
                if (!W)
                {
                    this.Mr(null, 0, mud, mub);
                }

                else if (!ndh && !L)
                {
                    this.Mr(buffer, read, mud, mub);
                }

                if (output != null)
                {
                    output.I(buffer, 0, read);
                }


                // Trace for reads of 1000 then 100 bytes: first 512 − ((512 − 0 + 1000) % 512) =
                // 24 (1000 → 1024), then 512 − ((512 − 24 + 100) % 512) = 436 (1100 → 1536). An
                // exact multiple yields 512, which is reset to 0 below. An empty file never enters
                // the loop and keeps 0.
                padding = 512 - ((512 - padding + read) % 512);

                ((Nr)this).V(0);

            }

            input.yD();


            // add padding
            if (padding == 512)
            {
                padding = 0;
            }


            byte[] paddingBytes = new byte[padding];
            for (int position = 0; position < padding; position++)
            {
                paddingBytes[position] = 0;
            }


            if (output != null)
            {
                output.yC(paddingBytes);
            }


            if (!ndh && !L && (W))
            {
                this.Mr(paddingBytes, padding, mud, mub);
            }


            // Only entries that reached the data stage get here; links, skipped entries and
            // directories return earlier.
            u(index);
        }

        /// <summary>
        /// Async twin of WriteEntry. Headers and padding still go through the synchronous
        /// output.yC, while data goes through the awaited BB, Bj and jr calls.
        /// </summary>
        private async System.Threading.Tasks.Task WriteEntryAsync(int index, dSy output)
        {

            dke entry = (dke)O[index];
            string path = entry.e();
            dkd header = new dkd();


            header.U = c(entry.s());

            if (!entry.tK().Equals("") || !entry.tY().Equals(""))
            {

                header.C = 0;
                header.J = dxS.V();
                header.j = entry.tK();
                header.M = entry.tY();

                byte[] linkHeader = BuildHeader(header);
                if (output != null)
                {
                    output.yC(linkHeader);
                }

                if ((W))
                {
                    this.Mr(linkHeader, linkHeader.Length, mud, mub);
                }

                return;
            }

            bool[] skip = new[] { s(path, index) };

            if (!l(index))
            {
                skip[0] = true;
                V("File has relative path outside the root folder.", 136, index, ((dPH)O[index]).s(), true);
            }


            this.P(index, skip);

            if (skip[0]) return;

            dxL file = new dxL(path);
            dSy input = entry.tb();
            byte[] mode = entry.tm();
            if (mode != null)
            {
                header.nde = mode;
            }


            if (file.LG())
            {
                // directory
                header.C = 0;
                header.g();
                header.F = true;
                header.J = file.q();
            }

            else if (input != null)
            {
                header.C = input.yE();
                header.J = dxI.i(entry.m());
            }

            else
            {
                header.C = file.o();
                header.J = file.q();
            }

            if (header.J < 0)
            {
                header.J = 0;
            }

            entry.g(header.C);
            entry.R(header.C);

            if (input == null && !file.n())
            {
                throw new dxQ(111, "File not found: " + path);
            }

            byte[] headerBytes = BuildHeader(header);
            if (output != null)
            {
                output.yC(headerBytes);
            }


            if (!ndh && !L && (W))
            {
                this.Mr(headerBytes, headerBytes.Length, mud, mub);
            }

            // a directory
            if (file.LG())
            {
                return;
            }

            byte[] buffer = new byte[dPu.mtw];
            int read = 0;
            if (input == null)
            {
                input = new dST(path);
            }


            int padding = 0;

            while ((read = await input.BB(buffer, 0, dPu.mtw)) != -1 && !mtn)
            {
                mub += read;
                if (!W)
                {
                    this.Mr(null, 0, mud, mub);
                }

                else if (!ndh && !L)
                {
                    this.Mr(buffer, read, mud, mub);
                }

                if (output != null)
                {
                    await output.Bj(buffer, 0, read);
                }


                padding = 512 - ((512 - padding + read) % 512);

                await this.jr(0);
            }

            input.yD();


            // add padding
            if (padding == 512)
            {
                padding = 0;
            }


            byte[] paddingBytes = new byte[padding];
            for (int position = 0; position < padding; position++)
            {
                paddingBytes[position] = 0;
            }


            if (output != null)
            {
                output.yC(paddingBytes);
            }

            if (!ndh && !L && (W))
            {
                this.Mr(paddingBytes, padding, mud, mub);
            }


            u(index);
        }

        /// <summary>
        /// Name given to dkI for the tar stored inside a .tar.gz. Examples, after kk: "a.tar.gz"
        /// gives "a.tar", "a.tgz" gives "a.tar", "a.zip" gives "a.zip.temp.tar", and an empty path
        /// gives "temp.tar". The suffix tests are ordinal, so ".TGZ" falls to the last case.
        /// </summary>
        private string GetInnerTarName(string archivePath)
        {
            if (archivePath.Equals("")) return "temp.tar"; else
            {
                archivePath = this.kk(archivePath);

                if (archivePath.EndsWith(".tar.gz", System.StringComparison.Ordinal)) return dxa.t(archivePath, 0, (archivePath.Length - (3))); else if (archivePath.EndsWith(".tgz", System.StringComparison.Ordinal)) return dxa.t(archivePath, 0, (archivePath.Length - (4))) + ".tar"; else return archivePath + ".temp.tar";
            }
        }


        /// <summary>
        /// Deletes entries whose names match filter and not mrv. Every other entry's
        /// header-plus-data span is copied into a temp file, which then replaces mud. Only plain
        /// tar files qualify. Ea and EK make ndg current and ndf open. The loop walks O and ndg
        /// together, relying on ReadCatalog having built them one-to-one.
        /// </summary>
        public async System.Threading.Tasks.Task gI(string filter)
        {
            if (((dPu)this).s()) k(125, "Component is busy.");

            if (ndh) k(122, ".tar.gz files cannot be deleted from.");


            if (L) k(122, ".bz2 files cannot be deleted from.");

            try
            {
                mtn = false;

                await Ea();

                await EK();

                ((dPu)this).Q = 2;

                dxL tempFile = dxL.e("ipwz", "tmp");
                dSx output = new dSx(tempFile);

                ndf.CH(0);

                byte[] buffer = new byte[1024];
                for (int index = 0; index < O.Count; index++)
                {
                    long entryLength;
                    // Since b is the data start (header + 512), the gap between consecutive b
                    // values covers header, data and padding. Example: headers at 0 and 1536 give
                    // b values 512 and 2048, so the span is 1536. The last span runs from its
                    // header to the end of the file, so any trailing blocks go with it.
                    if (index == ndg.Count - 1) entryLength = ndf.X() - ((dkd)ndg[index]).b + 512; else entryLength = ((dkd)ndg[index + 1]).b - ((dkd)ndg[index]).b;

                    string name = ((dke)O[index]).s();
                    // An mrv match overrides the filter match. Skipped spans are passed to Cx in
                    // int-sized steps so that spans above int.MaxValue are covered.
                    if (X(name, filter, false) && !X(name, mrv, false))
                    {
                        long toSkip = entryLength;
                        while (toSkip > 0)
                        {
                            int step = (int)Math.Min(toSkip, (long)int.MaxValue);
                            ndf.Cx(step);
                            toSkip -= step;
                        }
                        continue;
                    }

                    long remaining = entryLength;
                    while (remaining > 0 && !mtn)
                    {
                        int count = remaining < 1024 ? (int)remaining : 1024;
                        await ndf.J(buffer, 0, count);

                        await output.Bj(buffer, 0, count);

                        remaining -= count;

                        await this.jr(0);
                    }

                    // When mtn is set, the temp output is closed and deleted, the original stays
                    // untouched, mtn is cleared and Q goes back to 1.
                    if (mtn)
                    {
                        output.yD();
                        tempFile.c();
                        mtn = false;
                        ((dPu)this).Q = 1;
                        return;
                    }
                }


                output.yD();

                // The order matters. R releases ndf before the original is removed with c() and
                // the temp file is handed to V with mud's dxL. ndf is then reopened, and Ea
                // rereads the catalog so O and ndg describe the new content.
                R();

                new dxL(mud).c();

                tempFile.V(new dxL(mud));

                ndf = new dTB(mud, "r");


                ((dPu)this).Q = 1;
                await Ea();
            }

            catch (System.IO.IOException ex)
            {
                e(ex);
            }
        }


        /// <summary>
        /// Appends the file at path under name to a plain tar. The end of the existing content is
        /// found by scanning backwards for the last nonzero byte, and the new header goes at the
        /// next 512-byte boundary after it, overwriting trailing zero blocks. mub restarts at 0 and
        /// muc holds the file's size for the Mr calls.
        /// </summary>
        public async System.Threading.Tasks.Task i(string path, string name)
        {
            if (((dPu)this).s()) k(125, "Component is busy.");

            if (ndh) k(121, ".tar.gz files cannot be appended to.");


            if (L) k(121, ".bz2 files cannot be appended to.");

            mtn = false;

            try
            {
                try
                {
                    mub = 0;

                    muc = (new dxL(path)).o();


                    // The catalog is reread when it was not loaded by an open (Q not 1) or when
                    // ArchiveChanged reports a new q() value.
                    if (((dPu)this).Q != 1 || ArchiveChanged())
                    {
                        await Ea();
                    }


                    ((dPu)this).Q = 2;

                    ndf = new dTB(mud, "rw");

                    dkd header = new dkd();
                    header.U = name;

                    dxL file = new dxL(path);

                    header.J = file.q();
                    if (header.J < 0) header.J = 0;


                    if (fv(path)) header.C = 0; else header.C = file.o();


                    if (!(new dxL(path).n())) throw new dxQ(111, "File not found: " + path);

                    byte[] headerBytes = BuildHeader(header);

                    long position = ndf.X();
                    // Example: if the last nonzero byte is at 1535, (1535 + 512) / 512 × 512 =
                    // 1536. An archive of only zero bytes leaves position at -1, which gives 0.
                    while (--position >= 0)
                    {
                        ndf.CH(position);
                        if (ndf.k() != 0) break;
                    }

                    position = (position + 512) / 512 * 512;

                    // position is kept so the cancel branch can pass the same value to CG again.
                    ndf.CG(position);
                    ndf.CH(position);

                    ndf.Cv(headerBytes);
                    if (W) Mr(headerBytes, headerBytes.Length, mud, mub);

                    if (fv(path)) return;

                    dSy input = new dST(path);


                    byte[] buffer = new byte[dPu.mtw];
                    int read = 0;

                    while ((read = await input.BB(buffer, 0, dPu.mtw)) != -1 && !mtn)
                    {
                        mub += read;
                        if (W) Mr(buffer, read, mud, mub);
                        else Mr(null, 0, mud, mub);


                        await ndf.w(buffer, 0, read);

                        await this.jr(0);
                    }

                    input.yD();

                    if (mtn)
                    {
                        // cancelled, need to undo changes
                        ndf.CG(position);
                        R();
                        ((dPu)this).Q = 0;
                        return;
                    }

                    // The padding comes from the file's o() modulo 512, plus ndl extra zero bytes.
                    // Example: a 1000-byte file with ndl 1024 writes 24 + 1024 zeros. Mr is told
                    // only about the 24.
                    int padding = (int)(512 - file.o() % 512);
                    if (padding == 512) padding = 0;

                    byte[] paddingBytes = new byte[padding + ndl];
                    for (int index = 0; index < (padding + ndl); index++) paddingBytes[index] = 0;


                    ndf.Cv(paddingBytes);
                    if (W) Mr(paddingBytes, padding, mud, mub);

                    R();

                    ((dPu)this).Q = 0;
                    await Ea();
                }

                catch (System.IO.IOException ex)
                {
                    e(ex);
                }
            }

            finally
            {
                // Any state other than 1 is put back to 0. This covers the early return, the
                // cancel path and the exception path.
                if (((dPu)this).Q != 1) ((dPu)this).Q = 0;
            }
        }


        /// <summary>
        /// Writes each entry flagged in base.V, in O order. The target is mtr if set, else a new
        /// dSx on mud, or null when mud is empty; with a null target nothing goes to an output, and
        /// headers and data reach only Mr when W is set. A false EH() ends the call before Q
        /// changes. Once mtn is set, the remaining entries are skipped and the file at mud is
        /// deleted afterwards.
        /// </summary>
        public override async System.Threading.Tasks.Task EG()
        {
            if (((dPu)this).s()) k(125, "Component is busy.");


            dSy output = null;
            try
            {
                try
                {
                    if (!EH()) return;

                    ((dPu)this).Q = 2;

                    dSy target;
                    if (mtr != null)
                    {
                        target = mtr;
                    }

                    else
                    {
                        target = mud.Equals("") ? null : new dSx(mud);
                    }


                    if (ndh)
                    {
                        // h receives the same condition later used to decide whether output.yD()
                        // is called, so a caller-supplied mtr is closed only when C is true.
                        output = new dkI(target, mtm, (dWJ)(W ? this : null));

                        ((dkI)output).k(this.GetInnerTarName(mud));
                        ((dkI)output).t(base.g());

                        ((dkI)output).h(mtr == null || ((dPu)this).C);
                    }

                    else if (L)
                    {
                        output = new dyL(target, U, W ? this : null);

                        ((dyL)output).h(mtr == null || ((dPu)this).C);
                    }

                    else output = target;

                    for (int index = 0; index < O.Count; index++)
                    {
                        if (base.V[index] && !mtn) await this.WriteEntryAsync(index, output);
                    }


                    // Only the ndl zero bytes are added after the last entry, so the
                    // extranullbytes setting decides what follows the entries. For example, 1024
                    // adds two zero blocks.
                    if (ndl > 0)
                    {
                        byte[] nullBytes = new byte[ndl];
                        for (int position = 0; position < ndl; position++) nullBytes[position] = 0;


                        if (output != null)
                        {
                            await output.Bj(nullBytes, 0, ndl);
                        }

                        if (!ndh && !L && (W)) this.Mr(nullBytes, ndl, ((dPu)this).e(), mub);
                    }

                    if ((ndh || L || mtr == null || ((dPu)this).C) && output != null) output.yD();
                }

                catch (System.Exception ex)
                {
                    // Close failures on the error path are swallowed so that e receives the
                    // original exception.
                    try
                    {
                        if ((ndh || L || mtr == null || ((dPu)this).C) && output != null) output.yD();
                    }

                    catch (System.Exception)
                    {
                    }


                    this.e(ex);
                }
            }

            finally
            {
                ((dPu)this).Q = 0;
            }

            // After cancellation the partial file at mud is deleted, ignoring errors, before QU
            // runs.
            if ((mtn))
            {
                try
                {
                    new dxL(mud).c();
                }

                catch (System.Exception)
                {
                }

                await QU();
            }
        }


        /// <summary>
        /// Synchronous twin of EG. Its cancel path ends with Qj instead of QU.
        /// </summary>
        public override void Er()
        {
            if (((dPu)this).s()) k(125, "Component is busy.");


            dSy output = null;
            try
            {
                try
                {
                    if (!EH()) return;

                    ((dPu)this).Q = 2;

                    dSy target;
                    if (mtr != null)
                    {
                        target = mtr;
                    }

                    else
                    {
                        target = mud.Equals("") ? null : new dSx(mud);
                    }


                    if (ndh)
                    {
                        output = new dkI(target, mtm, (dWJ)(W ? this : null));

                        ((dkI)output).k(this.GetInnerTarName(mud));
                        ((dkI)output).t(base.g());

                        ((dkI)output).h(mtr == null || ((dPu)this).C);
                    }

                    else if (L)
                    {
                        output = new dyL(target, U, W ? this : null);

                        ((dyL)output).h(mtr == null || ((dPu)this).C);
                    }

                    else output = target;

                    for (int index = 0; index < O.Count; index++)
                    {
                        if (base.V[index] && !mtn) this.WriteEntry(index, output);
                    }


                    if (ndl > 0)
                    {
                        byte[] nullBytes = new byte[ndl];
                        for (int position = 0; position < ndl; position++) nullBytes[position] = 0;


                        if (output != null)
                        {
                            output.I(nullBytes, 0, ndl);
                        }

                        // Unlike the other Mr calls, this one passes ((dPu)this).e() rather than
                        // mud.
                        if (!ndh && !L && (W)) this.Mr(nullBytes, ndl, ((dPu)this).e(), mub);
                    }

                    if ((ndh || L || mtr == null || ((dPu)this).C) && output != null) output.yD();
                }

                catch (System.Exception ex)
                {
                    try
                    {
                        if ((ndh || L || mtr == null || ((dPu)this).C) && output != null) output.yD();
                    }

                    catch (System.Exception)
                    {
                    }


                    this.e(ex);
                }
            }

            finally
            {
                ((dPu)this).Q = 0;
            }

            if ((mtn))
            {
                try
                {
                    new dxL(mud).c();
                }

                catch (System.Exception)
                {
                }

                Qj();
            }
        }


        /// <summary>
        /// Progress callback: forwards position and percent to mtx.MG when mtx is set, then calls
        /// V(0) on the Nr view. A dxQ thrown there is stored in ndo instead of propagating;
        /// DecompressToTempFile rethrows it after the decompressor returns.
        /// </summary>
        public void Ef(long position, int percent)
        {
            if (mtx != null) mtx.MG(null, "", position, percent);

            try
            {
                ((Nr)this).V(0);
            }

            catch (dxQ ex)
            {
                ndo = ex;
            }

        }


        /// <summary>
        /// Same body as Ef(long, int): reports through mtx.MG and stores a dxQ from V(0) in ndo.
        /// </summary>
        public void EI(long position, int percent)
        {
            if (mtx != null) mtx.MG(null, "", position, percent);

            try
            {
                ((Nr)this).V(0);
            }

            catch (dxQ ex)
            {
                ndo = ex;
            }

        }


        /// <summary>
        /// Uses dxL.e when dxa.RR(e()) is true, otherwise dxL.b inside the TempPath folder. Each
        /// file is recorded in ndn so S can remove it.
        /// </summary>
        private dxL CreateTempFile(string prefix, string suffix)
        {
            dxL tempFile = null;
            if (dxa.RR(this.e()))
            {
                tempFile = dxL.e(prefix, suffix);
            }

            else
            {
                dxL tempFolder = new dxL(this.e());
                tempFile = dxL.b(prefix, suffix, tempFolder);
            }

            ndn.Add(tempFile);

            return tempFile;
        }


        protected internal override void EZ()
        {
            // Add another blank entry in the list
            O.Add(new dke());
        }


        /// <summary>
        /// For gzip (ndh) or bzip2 (L) archives, expands mts or the file at mud into a new temp
        /// file whose path is stored in j. ReadCatalog and EI then open j. The decompressor is held
        /// in C or Q while it runs so QB and Qy can reach it, and is cleared afterwards. When
        /// neither flag is set, only the temp file is created.
        /// </summary>
        private void DecompressToTempFile()
        {

            // 1. create a new file in the temp directory
            dxL tempFile = CreateTempFile("tmp", ".tmp");
            j = tempFile.LW();

            // ndo is cleared first so that only a dxQ stored by the progress callbacks during this
            // run is rethrown at the end.
            ndo = null;

            // get our input stream.
            dSy input = mts;
            if (input == null)
            {
                input = new dST(mud);
            }


            if (ndh)
            {
                // a gzip'd file
                dku handler = new dku(this);

                C = new dPB(handler, this);

                C.CQ(input);

                C.Qv();

                C.P(j);
                C.QO();
                C.CN("");
                C = null;
            }

            else if (L)
            {
                // bzip2 file
                dkV handler = new dkV(this);

                Q = new dPV(handler, this);

                Q.CQ(input);

                Q.t();

                Q.CD(j);
                Q.X();
                Q.CN("");

                Q = null;
            }

            if (ndo != null)
            {
                throw ndo;
            }
        }


        /// <summary>
        /// Async twin of DecompressToTempFile, with the same field handling and the same rethrow of
        /// ndo.
        /// </summary>
        private async System.Threading.Tasks.Task DecompressToTempFileAsync()
        {

            // 1. create a new file in the temp directory
            dxL tempFile = CreateTempFile("tmp", ".tmp");
            j = tempFile.LW();

            ndo = null;

            // get our input stream.
            dSy input = mts;
            if (input == null)
            {
                input = new dST(mud);
            }


            if (ndh)
            {
                // a gzip'd file
                dku handler = new dku(this);

                C = new dPB(handler, this);

                await C.CE(input);

                await C.Qx();

                C.P(j);
                await C.QS();
                C.CN("");
                C = null;
            }

            else if (L)
            {
                // bzip2 file
                dkV handler = new dkV(this);

                Q = new dPV(handler, this);

                await Q.CE(input);

                await Q.P();

                Q.CD(j);
                await Q.V();
                Q.CN("");

                Q = null;
            }

            if (ndo != null)
            {
                throw ndo;
            }
        }


        /// <summary>
        /// Runs the base Qy first, then Qy on whichever decompressor is currently held in C or Q.
        /// </summary>
        public override async System.Threading.Tasks.Task Qy()
        {
            await BaseQyAsync();

            if (C != null) await C.Qy();

            if (Q != null) await Q.Qy();
        }


        /// <summary>
        /// Runs the base QB, then QB on whichever decompressor is currently held in C or Q.
        /// </summary>
        public override void QB()
        {
            base.QB();

            if (C != null) C.QB();
            if (Q != null) Q.QB();
        }


        /// <summary>
        /// Opens the decompressed temp copy, mts, or mud, then walks the headers from offset 0 into
        /// a new ndg. After that, O is cleared and refilled from ndg. If mtn is set after
        /// decompression, the method returns before ndf or ndg change.
        /// </summary>
        private void ReadCatalog()
        {
            long position = 0;
            string longName = null;

            if (ndh || L)
            {
                this.DecompressToTempFile();

                if ((mtn))
                {
                    return;
                }
                // and open that file
                ndf = new dTB(j, "r");
            }

            else if (mts != null)
            {
                ndf = new dTB(mts);
            }

            else
            {
                ndf = new dTB(mud, "r");
            }


            ndg = new dSJ();

            // A zero-length archive skips the loop, leaving ndg and O empty.
            if (ndf.X() == 0)
            {
                position = -1;
            }


            // get a catalog of all the files from the TAR fil
            while (!(position == -1))
            {
                dkd header = null;
                try
                {
                    header = this.ReadHeader(position);
                }

                catch (dxQ ex)
                {
                    // A dxQ from ReadHeader is reported through MG with the index the entry would
                    // have had, and parsing continues.
                    MG(ex.J(), ex.b(), ndg.Count, "");
                }


                // A null header (empty name, as in a zero block) or a failed read gets one retry
                // 512 bytes further on. Two failures in a row end the catalog, which is how the
                // end blocks stop the walk.
                if (header == null)
                {
                    // try one block over
                    position = NextHeaderOffset(position, 0);
                    if (!(position == -1))
                    {
                        try
                        {
                            header = this.ReadHeader(position);
                        }

                        catch (dxQ ex)
                        {
                            MG(ex.J(), ex.b(), ndg.Count, "");
                        }
                    }
                }

                if (header == null)
                {
                    break;
                }


                // An 'L' header carries a long name that replaces the name of the next non-L
                // header; the L header itself is not added to ndg. Example: an L header holding a
                // 150-byte path followed by a file header with a cut-down name yields one ndg
                // entry with the full path.
                if (header.u)
                {
                    longName = header.U;
                }

                else
                {
                    if (!dxa.RR(longName))
                    {
                        header.U = longName;
                        longName = null;
                    }

                    ndg.Add(header);
                }

                // Advances past this header's data by its size; a long-name header's data is
                // skipped the same way.
                position = NextHeaderOffset(position, header.C);
            }


            // now get the information ready to send to the user.
            O.Clear();

            // Index i in O describes ndg[i], which Cy, CB and gI depend on. Times are multiplied
            // by 1000, names pass through c and t, and the size goes to both g and R.
            for (int index = 0; index < ndg.Count; index++)
            {
                dkd entry = (dkd)ndg[index];

                O.Add(new dke());
                ((dke)O.m(index)).X(dxI.F(entry.J * 1000));
                ((dke)O[index]).A(c(entry.U));
                ((dke)O[index]).c(t(entry.U));
                ((dke)O[index]).g(entry.C);
                ((dke)O[index]).R(((dke)O[index]).b());

                ((dke)O[index]).w(0);
                ((dke)O[index]).kV(entry.nde);

                ((dke)O[index]).kw(entry.j);
                ((dke)O[index]).kk(entry.M);
            }
        }


        /// <summary>
        /// Async twin of ReadCatalog, using DecompressToTempFileAsync and ReadHeaderAsync.
        /// </summary>
        private async System.Threading.Tasks.Task ReadCatalogAsync()
        {
            long position = 0;
            string longName = null;

            if (ndh || L)
            {
                await this.DecompressToTempFileAsync();

                if ((mtn))
                {
                    return;
                }
                // and open that file
                ndf = new dTB(j, "r");
            }

            else if (mts != null)
            {
                ndf = new dTB(mts);
            }

            else
            {
                ndf = new dTB(mud, "r");
            }


            ndg = new dSJ();

            if (ndf.X() == 0)
            {
                position = -1;
            }


            // get a catalog of all the files from the TAR fil
            while (!(position == -1))
            {
                dkd header = null;
                try
                {
                    header = await this.ReadHeaderAsync(position);
                }

                catch (dxQ ex)
                {
                    MG(ex.J(), ex.b(), ndg.Count, "");
                }


                if (header == null)
                {
                    // try one block over
                    position = NextHeaderOffset(position, 0);
                    if (!(position == -1))
                    {
                        try
                        {
                            header = await this.ReadHeaderAsync(position);
                        }

                        catch (dxQ ex)
                        {
                            MG(ex.J(), ex.b(), ndg.Count, "");
                        }
                    }
                }

                if (header == null)
                {
                    break;
                }


                if (header.u)
                {
                    longName = header.U;
                }

                else
                {
                    if (!dxa.RR(longName))
                    {
                        header.U = longName;
                        longName = null;
                    }

                    ndg.Add(header);
                }

                position = NextHeaderOffset(position, header.C);
            }


            // now get the information ready to send to the user.
            O.Clear();

            for (int index = 0; index < ndg.Count; index++)
            {
                dkd entry = (dkd)ndg[index];

                O.Add(new dke());
                ((dke)O.m(index)).X(dxI.F(entry.J * 1000));
                ((dke)O[index]).A(c(entry.U));
                ((dke)O[index]).c(t(entry.U));
                ((dke)O[index]).g(entry.C);
                ((dke)O[index]).R(((dke)O[index]).b());

                ((dke)O[index]).w(0);
                ((dke)O[index]).kV(entry.nde);

                ((dke)O[index]).kw(entry.j);
                ((dke)O[index]).kk(entry.M);
            }
        }


        /// <summary>
        /// True only for the 0x80, 0, 0, 0 prefix that FormatBinaryNumber writes; any other start
        /// means the field is parsed as octal.
        /// </summary>
        private bool IsBinaryNumber(long position)
        {
            ndf.CH(position);

            if (ndf.w() == 128 && (byte)ndf.w() == 0 && (byte)ndf.w() == 0 && (byte)ndf.w() == 0) return true; else return false;
        }


        /// <summary>
        /// Reads eight bytes big-endian, starting 4 bytes into the field. Example: 00 00 00 02 00
        /// 00 00 00 gives 8589934592.
        /// </summary>
        private long ReadBinaryNumber(long position)
        {
            ndf.CH(position);

            long result = 0;
            for (int index = 0; index < 8; index++)
            {
                result <<= 8;
                result |= ndf.w();
            }


            return result;
        }


        private string DecodeName(byte[] bytes)
        {
            return dxa.RR(mtm) ? dxa.sy(bytes) : dxa.sh(bytes, mtm);
        }


        /// <summary>
        /// If dxa.RR(m()) is true the name is returned unchanged. Otherwise '*' and each of \ / : ?
        /// " &lt; &gt; | is replaced with the ndi string. Example with "_": "a/b:c*" becomes
        /// "a_b_c_". Because '/' is in the set, path separators in archived names are replaced as
        /// well.
        /// </summary>
        private string ReplaceInvalidChars(string name)
        {
            if (dxa.RR(m())) return name;
            else
            {
                name = name.Replace("*", m());

                string invalidChars = "\\/:?\"<>|";

                for (int index = 0; index < invalidChars.Length; index++)
                {
                    name = name.Replace("" + invalidChars[index], m());
                }

                return name;
            }
        }


        /// <summary>
        /// Parses the header block at position. b is set to position + 512, the data start that
        /// ReadCatalog, gI and Cy build on. An empty name returns null, which ReadCatalog treats as
        /// a gap or as the end of the archive.
        /// </summary>
        private dkd ReadHeader(long position)
        {
            ndf.CH(position);

            dkd header = new dkd();
            header.b = position + 512;
            header.U = ReplaceInvalidChars(ReadNullTerminatedString());
            if (header.U.Equals("")) return null;

            if (IsBinaryNumber(position + 124))
            {
                header.C = ReadBinaryNumber(position + 124 + 4);
            }

            else
            {
                header.C = this.ReadOctalField(position, 124, 12);
            }


            if (IsBinaryNumber(position + 136))
            {
                header.J = ReadBinaryNumber(position + 136 + 4);
            }

            else
            {
                header.J = this.ReadOctalField(position, 136, 12);
            }


            // The stored checksum is kept in w.
            header.w = this.ReadOctalField(position, 148, 8);

            ndf.CH(position + 156);
            byte typeFlag = ndf.k();
            // Link targets are read byte by byte from offset 157 until a zero byte; k() yields a
            // byte, so > 0 means nonzero. For link types, F, u and the mode bytes keep their dkd
            // defaults.
            if (typeFlag == 50)
            {
                // Read symbolic (soft) link information
                dxo linkBytes = new dxo();
                while ((typeFlag = ndf.k()) > 0)
                {
                    linkBytes.A((int)typeFlag);
                }

                header.j = this.DecodeName(linkBytes.Dj());
            }

            else if (typeFlag == 49)
            {
                // Read hard link information
                dxo linkBytes = new dxo();
                while ((typeFlag = ndf.k()) > 0)
                {
                    linkBytes.A((int)typeFlag);
                }

                header.M = this.DecodeName(linkBytes.Dj());
            }

            else
            {
                header.F = typeFlag == 53;
                header.u = typeFlag == 76;

                ndf.CH(position + 100);

                if (ndf.b(header.nde, 0, 8) < 8) throw new dxQ(103, "Unable to read Tar headers.");


                // For 'L', the size must be at least 1, must fit in an int after dropping one
                // byte, and must fit between the data start and the end of the file. The name is
                // read without its last byte, the NUL that ends it. Example: size 120 gives 119
                // name bytes. A read of 0 bytes keeps the short name.
                if (typeFlag == 76)
                {
                    if (header.C < 1 || header.C - 1 > int.MaxValue || header.C > ndf.X() - header.b)
                    {
                        throw new dxQ(103, "Invalid long name size in Tar header. The file entry starts at pos:" + position);
                    }

                    ndf.CH(header.b);

                    byte[] nameBytes = new byte[(int)header.C - 1];


                    int read = ndf.CS(nameBytes);
                    if (read > 0)
                    {
                        header.U = this.DecodeName(nameBytes);
                    }
                }
            }


            return header;
        }


        /// <summary>
        /// Async twin of ReadHeader; only the mode and long-name reads are awaited.
        /// </summary>
        private async System.Threading.Tasks.Task<dkd> ReadHeaderAsync(long position)
        {
            ndf.CH(position);

            dkd header = new dkd();
            header.b = position + 512;
            header.U = ReplaceInvalidChars(ReadNullTerminatedString());
            if (header.U.Equals("")) return null;

            if (IsBinaryNumber(position + 124))
            {
                header.C = ReadBinaryNumber(position + 124 + 4);
            }

            else
            {
                header.C = this.ReadOctalField(position, 124, 12);
            }


            if (IsBinaryNumber(position + 136))
            {
                header.J = ReadBinaryNumber(position + 136 + 4);
            }

            else
            {
                header.J = this.ReadOctalField(position, 136, 12);
            }


            header.w = this.ReadOctalField(position, 148, 8);

            ndf.CH(position + 156);
            byte typeFlag = ndf.k();
            if (typeFlag == 50)
            {
                // Read symbolic (soft) link information
                dxo linkBytes = new dxo();
                while ((typeFlag = ndf.k()) > 0)
                {
                    linkBytes.A((int)typeFlag);
                }

                header.j = this.DecodeName(linkBytes.Dj());
            }

            else if (typeFlag == 49)
            {
                // Read hard link information
                dxo linkBytes = new dxo();
                while ((typeFlag = ndf.k()) > 0)
                {
                    linkBytes.A((int)typeFlag);
                }

                header.M = this.DecodeName(linkBytes.Dj());
            }

            else
            {
                header.F = typeFlag == 53;
                header.u = typeFlag == 76;

                ndf.CH(position + 100);

                if (await ndf.J(header.nde, 0, 8) < 8) throw new dxQ(103, "Unable to read Tar headers.");


                if (typeFlag == 76)
                {
                    if (header.C < 1 || header.C - 1 > int.MaxValue || header.C > ndf.X() - header.b)
                    {
                        throw new dxQ(103, "Invalid long name size in Tar header. The file entry starts at pos:" + position);
                    }

                    ndf.CH(header.b);

                    byte[] nameBytes = new byte[(int)header.C - 1];


                    int read = await ndf.CO(nameBytes);
                    if (read > 0)
                    {
                        header.U = this.DecodeName(nameBytes);
                    }
                }
            }


            return header;
        }


        /// <summary>
        /// Checks the busy state, then requires either mts or an existing file at mud (k 119). It
        /// releases any previous ndf, sets Q to 1, reads the catalog and releases ndf again with R.
        /// On IOException, O is emptied, m() is called on the dPu view and the exception is passed
        /// to e.
        /// </summary>
        public override async System.Threading.Tasks.Task Ea()
        {
            mtn = false;

            if (((dPu)this).s()) k(125, "Component is busy.");


            if (mts == null && mud.Equals("")) k(119, "A valid archive filename must be specified.");

            if (mts == null && !(new dxL(mud)).n()) k(119, "Archive does not exist. Please specify a valid archive filename.");


            try
            {
                if (ndf != null) this.R();

                ((dPu)this).Q = 1;
                mtn = false;

                await this.ReadCatalogAsync();

                this.R();
            }

            catch (System.IO.IOException ex)
            {
                O.Clear();
                ((dPu)this).m();
                this.e(ex);
            }
        }


        /// <summary>
        /// Synchronous twin of Ea, using ReadCatalog.
        /// </summary>
        public override void Ef()
        {
            mtn = false;

            if (((dPu)this).s()) k(125, "Component is busy.");


            if (mts == null && mud.Equals("")) k(119, "A valid archive filename must be specified.");

            if (mts == null && !(new dxL(mud)).n()) k(119, "Archive does not exist. Please specify a valid archive filename.");


            try
            {
                if (ndf != null) this.R();

                ((dPu)this).Q = 1;
                mtn = false;

                this.ReadCatalog();

                this.R();
            }

            catch (System.IO.IOException ex)
            {
                O.Clear();
                ((dPu)this).m();
                this.e(ex);
            }
        }


        /// <summary>
        /// Handles named settings. When Dj() is true, the current value is returned as text;
        /// otherwise the value is applied through the matching setter and "" is returned. Names not
        /// matched fall through to the base H.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task<string> H(dxV setting)
        {
            if (setting.u("setfilepermissions"))
            {
                if (setting.Dj())
                {
                    return F().ToString() ?? "";
                }

                // Passing true here reaches z, which throws dxQ 131.
                z(setting.DB());
                return "";
            }


            if (setting.u("writetoprogressevent"))
            {
                if (setting.Dj())
                {
                    return ((dPu)this).o().ToString() ?? "";
                }

                i(setting.DB());
                return "";
            }


            if (setting.u("extranullbytes"))
            {
                if (setting.Dj())
                {
                    return ndl.ToString() ?? "";
                }

                // ndl is read with Dp. EG, Er and i then append that many zero bytes.
                ndl = setting.Dp();
                return "";
            }


            if (setting.u("UseBzip2Compression"))
            {
                if (setting.Dj())
                {
                    return c().ToString() ?? "";
                }

                o(setting.DB());
                return "";
            }


            if (setting.u("BlockSize"))
            {
                if (setting.Dj())
                {
                    return b().ToString() ?? "";
                }

                A(setting.Dp());
                return "";
            }


            if (setting.u("TempPath"))
            {
                if (setting.Dj())
                {
                    return e() ?? "";
                }

                gH(setting.Dy());
                return "";
            }


            if (setting.u("SymlinkAction"))
            {
                if (setting.Dj())
                {
                    return V().ToString() ?? "";
                }

                gX(setting.Dp());
                return "";
            }


            if (setting.u("CompressionLevel"))
            {
                if (setting.Dj())
                {
                    return ((dPu)this).g().ToString() ?? "";
                }

                q(setting.Dp());
                return "";
            }


            if (setting.u("InvalidCharReplacement"))
            {
                if (setting.Dj())
                {
                    return m() ?? "";
                }

                gf(setting.Dy());
                return "";
            }


            return await BaseConfigAsync(setting);
        }


        /// <summary>
        /// Throws dxQ 131 for every index.
        /// </summary>
        private void SetFilePermissions(int index)
        {
            throw new dxQ(131, "Tar permissions are not supported in .NET.");
        }


        /// <summary>
        /// Extracts entry index using ndg[index], so the catalog must be current and aligned with
        /// O. Directories are created under base.Q plus the entry path and checked afterwards.
        /// Symlinks are reported through V, passing ndm == 0, and hard links through MG. Regular
        /// files are streamed from ndf through dTW, starting at b for C bytes, with the time
        /// multiplied by 1000.
        /// </summary>
        protected internal override void Cy(int index)
        {
            dkd header = (dkd)ndg[index];

            if (header.F)
            {
                string path = base.Q + ((dke)O[index]).e();

                // this is a directory, create it
                dxL directory = new dxL(path);
                directory.LV();

                if (!directory.LG()) k(113, "Failed to create necessary directories.");
            }

            else if (header.j.Length > 0)
            {
                V("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.U, ndm == 0);
            }

            else if (header.M.Length > 0)
            {
                this.MG("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.U);
            }

            else
            {
                // a regular file
                dSy input = new dTW(ndf, header.b, header.C);
                b(((dke)O[index]).e(), ((dke)O[index]).s(), input, header.J * 1000, index, (dSy)null);
            }

            if (f)
            {
                SetFilePermissions(index);
            }
        }


        /// <summary>
        /// Async twin of Cy; regular files go through the awaited J instead of b.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task CB(int index)
        {
            dkd header = (dkd)ndg[index];

            if (header.F)
            {
                string path = base.Q + ((dke)O[index]).e();

                // this is a directory, create it
                dxL directory = new dxL(path);
                directory.LV();

                if (!directory.LG()) k(113, "Failed to create necessary directories.");
            }

            else if (header.j.Length > 0)
            {
                V("The current file is a symlink, and extracting symlinked files is not supported on the current platform.", 134, index, header.U, ndm == 0);
            }

            else if (header.M.Length > 0)
            {
                this.MG("The current file is a hardlink, and extracting hardlinked files is not supported on the current platform.", 135, index, header.U);
            }

            else
            {
                // a regular file
                dSy input = new dTW(ndf, header.b, header.C);
                await J(((dke)O[index]).e(), ((dke)O[index]).s(), input, header.J * 1000, index, (dSy)null);
            }

            if (f)
            {
                SetFilePermissions(index);
            }
        }


        /// <summary>
        /// Releases ndf and drops ndg, so Cy and CB need a freshly read catalog afterwards.
        /// </summary>
        protected internal override void QN()
        {
            if (ndf != null) this.R();

            ndg = null;
        }


        /// <summary>
        /// Returns M, the TempPath folder that CreateTempFile uses when it is set.
        /// </summary>
        public string e()
        {
            return M;
        }


        public void gH(string value)
        {
            M = value;
        }


        /// <summary>
        /// Stores ndm, the SymlinkAction value. Cy and CB pass true to V exactly when it is 0.
        /// </summary>
        public void gX(int value)
        {
            ndm = value;
        }


        public int V()
        {
            return ndm;
        }


        /// <summary>
        /// Lets the async Qy override await the base implementation.
        /// </summary>
        async System.Threading.Tasks.Task BaseQyAsync() => await base.Qy();


        /// <summary>
        /// Lets H pass unmatched setting names to the base H with await.
        /// </summary>
        async System.Threading.Tasks.Task<string> BaseConfigAsync(dxV setting) => await base.H(setting);
    }

}
