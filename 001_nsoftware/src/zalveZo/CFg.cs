/*
 * Compresses a single source (the stream in los, or else the file named in lor) into one archive
 * written to base.x or to the file named in liu, and extracts entries from an archive read from
 * stream L or file liu. F runs CompressAsync; D calls Q, which opens the reader in lot, then
 * ExtractNextAsync, which names, writes and counts one entry. The state value v is set to 2 while
 * compressing and 3 while extracting, and goes back to 1 in a finally block. The lih flag, cleared
 * at each start, stops the copy loop, and W counts entries so that output names can be numbered.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using zalveZo;

namespace zalveZo
{
    internal sealed partial class CFg : CFX, zalveZo.Ctu
    {
        /// <summary>
        /// Handles two settings before falling back to the base class. When setting.y() is true the
        /// current value is returned as text. Otherwise setting.s() is stored and an empty string
        /// is returned.
        /// </summary>
        protected internal override async Task<string> Y(Chn setting)
        {
            if (setting.Uj("writetoprogressevent"))
            {
                if (setting.y())
                    return this.w().ToString();
                
                this.w(setting.s());
                return "";
            }
            if (setting.Uj("MergeExtractedData"))
            {
                if (setting.y())
                    return this.q.ToString();
                
                // q feeds both the merge argument passed to s during extraction and the rule in
                // GetExtractFileName that drops the numeric prefix.
                this.q = setting.s();
                return "";
            }
            return await base.Y(setting);
        }
        public override void dz(string value)
        {
            // The reader in lot is closed after the base update, so the next Q opens a new one.
            base.dz(value);
            fO();
        }
        /// <summary>
        /// Replacing the archive input stream discards any reader still bound to the previous
        /// source.
        /// </summary>
        public override async Task Uk(COS stream)
        {
            this.L = stream;
            this.fO();
        }
        public override async Task Uq(COS stream)
        {
            base.x = stream;
        }
        public async Task F()
        {
            if (H())
            {
                s(125, "Component is busy.");
            }
            // lih is the stop flag tested inside the copy loop, so it is reset before each run.
            lih = false;
            try
            {
                await CompressAsync(false);
            }
            catch (Exception e)
            {
                // Any failure surfaces to the caller as a CpJ.
                throw new CpJ(e);
            }
        }
        public async Task D()
        {
            if (H())
            {
                s(125, "Component is busy.");
            }
            lih = false;

            // Q opens the reader only when x is false. ExtractNextAsync then handles one entry and
            // resets x in its finally block.
            await Q();
            await ExtractNextAsync();
            v = 0;
        }
        /// <summary>
        /// Closes and forgets the current archive reader. lot is set to null even if St throws, and
        /// that error is rethrown wrapped in CpJ.
        /// </summary>
        protected internal override void fO()
        {
            if (lot != null)
            {
                try
                {
                    lot.St();
                }
                catch (Exception e)
                {
                    throw new CpJ(e);
                }
                finally
                {
                    lot = null;
                }
            }
        }
        public async Task Q()
        {
            if (H())
            {
                s(125, "Component is busy.");
            }
            // An archive must come either from stream L or from a non-empty file name in liu.
            if (L == null && liu.Equals(""))
            {
                s(119, "A valid archive filename must be specified.");
            }

            // x records that the reader has already run its opening step, lot.s(), so repeated
            // calls skip it.
            if (!x)
            {
                try
                {
                    OpenArchiveReader();
                    try
                    {
                        await lot.s();
                    }
                    catch (Exception e)
                    {
                        throw new CpJ(e);
                    }
                    x = true;
                }
                catch (CpJ e)
                {
                    // On failure, the reader is closed only when it was built over a file it
                    // opened itself. A caller-supplied stream L is left open, but lot is cleared
                    // in both cases.
                    if (lot != null)
                    {
                        if (L == null)
                        {
                            try
                            {
                                lot.St();
                            }
                            catch (Exception e2)
                            {
                                throw new CpJ(e2);
                            }
                        }

                        lot = null;
                    }

                    throw;
                }
            }
        }
        /// <summary>
        /// Passes count and the running byte total lis to B, together with the archive name.
        /// CompressAsync only skips its own per-read B call when lir is set and the writer is given
        /// this object instead.
        /// </summary>
        public void SW(byte[] data, int offset, int count)
        {
            B(data, count, liu, lis);
        }
        /// <summary>
        /// keepArchiveName is passed on to CheckArchiveName and to the COg file output. When it is
        /// false, CheckArchiveName may rename the archive through D first.
        /// </summary>
        async private Task CompressAsync(bool keepArchiveName)
        {
            lis = 0L;
            var input = los;
            var output = base.x;
            CFO writer = null;

            var size = 0L;

            if (input != null)
            {
                size = input.Sv();
            }

            try
            {
                try
                {
                    // The one-element array lets the handler behind o set a cancel flag. Returning
                    // here still runs the finally block, which resets v.
                    var cancel = new bool[1];
                    o(0, cancel);
                    if (cancel[0]) return;

                    CheckArchiveName(keepArchiveName);

                    if (input == null)
                    {
                        input = new COI(lor);
                        // With no input stream, the size is taken from the file named in lor
                        // before reading it.
                        size = new Cpp(lor).ch();
                    }

                    lit = size;

                    v = 2;

                    if (output == null)
                        output = liu.Equals("") ? null : new COg(liu, keepArchiveName);

                    // The writer gets this as a target only when lir is set.
                    writer = new CFO(output, lir ? this : null, size, s);

                    var buffer = new byte[lio];
                    var read = 0;
                    while (true)
                    {
                        read = await input.qq(buffer, 0, lio);
                        // A zero or negative read ends the input, and a set lih ends the loop
                        // early.
                        if (read <= 0 || lih) break;

                        lis = lis + read;

                        if (!lir)
                            B(null, 0, liu, lis);

                        await writer.M(buffer, 0, read);

                        // mG(0) is awaited after every chunk, between writes.
                        await mG(0);
                    }

                    input.St();
                    await writer.tE();

                    // The output is closed when it was created here, because base.x was null, or
                    // when S is set. A caller's stream is otherwise left open.
                    if ((base.x == null) || (S))
                    {
                        if (output != null)
                            output.St();
                    }

                    // After a stopped run, with lii set, Z is called on the archive path, and lih
                    // is cleared.
                    if ((lih) && (lii))
                    {
                        new Cpp(liu).Z();
                        lih = false;
                    }

                    D(0);
                    await mG(0);
                }
                catch (Exception error)
                {
                    // Cleanup errors are swallowed so that X receives the original exception.
                    try
                    {
                        if (input != null)
                            input.St();
                        if (output != null)
                            output.St();
                        if (writer != null)
                            await writer.tE();
                    }
                    catch (Exception)
                    {
                    }

                    X(error);
                }
            }
            finally
            {
                v = 1;
            }
        }
        /// <summary>
        /// Extracts the next entry from the open reader. lor is borrowed as the current entry name
        /// for the duration of the call and restored in the finally block.
        /// </summary>
        async private Task ExtractNextAsync()
        {
            if (L == null && liu.Equals(""))
            {
                s(119, "A valid archive stream or filename must be specified.");
            }

            var savedName = lor;
            var entryName = GetExtractFileName();
            lor = entryName;

            try
            {
                try
                {
                    lis = 0L;
                    OpenArchiveReader();

                    // lit holds the expected total taken from the reader, as it holds the input
                    // size when compressing.
                    lit = lot.B();
                    v = 3;

                    var skip = new bool[1];

                    var requestedName = lor;

                    // The handler behind o can set skip[0] or change lor. If lor changes, as
                    // judged by CpX.sG, the output name is computed again.
                    o(W, skip);

                    if (!CpX.sG(lor, requestedName))
                        entryName = GetExtractFileName();

                    var skipped = skip[0];

                    if (skipped)
                    {
                        SkipEntryData();
                    }
                    else
                    {
                        var time = Cpt.F(DateTime.Now.Ticks);
                        // The merge flag passed to s is true only for entries after the first, and
                        // only when q is set. A false result from s leaves the entry's data to be
                        // drained.
                        if (!(await s(entryName, entryName, lot, time, 0, ((W != 0) && (q)), null)))
                        {
                            SkipEntryData();
                        }
                    }

                    // D(W) is reported only for an entry that was written and not stopped. W still
                    // advances for skipped entries.
                    if ((!lih) && (!skipped))
                    {
                        D(W);
                        await mG(0);
                    }

                    W = W + 1;
                }
                catch (Exception error)
                {
                    try
                    {
                        if (lot != null) lot.St();
                        lot = null;
                    }
                    catch (Exception)
                    {
                    }

                    X(error);
                }
            }
            finally
            {
                // Clearing x means the next Q call runs lot.s() again on the same reader.
                lor = savedName;
                v = 1;
                x = false;
            }
        }
        /// <summary>
        /// Applies only when an archive file name is set. For example, if liu resolves by cP to the
        /// same path as the source file in lor, error 112 is raised. With an input stream in los,
        /// the source path is empty and the comparison fails.
        /// </summary>
        private void CheckArchiveName(bool keepArchiveName)
        {
            if (!liu.Equals(""))
            {
                if (!keepArchiveName)
                {
                    // D may replace the name through the one-element array, so liu is read back
                    // afterwards.
                    var names = new string[1];
                    names[0] = liu;
                    D(names, 0, false);
                    liu = names[0];
                }

                var archivePath = new Cpp(liu).cP();
                var sourcePath = los == null ? new Cpp(lor).cP() : "";
                if (archivePath.Equals(sourcePath))
                {
                    s(112, "File cannot be compressed to itself.");
                }
            }
        }
        /// <summary>
        /// Reads the reader byte by byte until Sf returns -1, consuming the entry's remaining data.
        /// </summary>
        private void SkipEntryData()
        {
            if (lot != null)
            {
                while (lot.Sf() != -1)
                {
                }
            }
        }
        /// <summary>
        /// Does nothing if a reader is already open. A stream source also gets lij applied. When
        /// neither L nor liu is set, lot stays null, but W and x are still reset.
        /// </summary>
        private void OpenArchiveReader()
        {
            if (lot == null)
            {
                try
                {
                    if (L != null)
                    {
                        lot = new CFp(L, s);
                        lot.s(lij);
                    }
                    else if (liu.Length > 0)
                    {
                        lot = new CFp(new COI(liu), s);
                    }
                }
                catch (IOException e)
                {
                    // An IOException closes any partly built reader, ignoring close errors, and is
                    // rethrown as CpJ.
                    Exception error = e;
                    try
                    {
                        if (lot != null)
                        {
                            lot.St();
                        }
                    }
                    catch (Exception)
                    {
                    }
                    throw new CpJ(error);
                }
                this.W = 0;
                x = false;
            }
        }
        /// <summary>
        /// Builds the output name from b, lor and the archive name.
        /// </summary>
        private string GetExtractFileName()
        {
            if (this.b.Length == 0 && lor.Length == 0)
                return "";

            var name = "";
            if (this.b.Length > 0)
            {
                this.p(this.b);
                name = this.b;
            }

            var directory = Ec(lor);
            // With b empty and lor set, lor is used unchanged.
            if (this.b.Length == 0 && lor.Length > 0)
            {
                name += lor;
            }
            else
            {
                // useSourceName is true when lor has no directory part. Otherwise the name is
                // taken from the archive name in liu.
                var useSourceName = directory.Length == 0 && lor.Length > 0;
                var fileName = this.EX(useSourceName ? lor : liu);
                // The suffix test is case-insensitive. If EX yields "data.BZ2", four characters
                // are removed, leaving "data".
                if (fileName.ToLower(CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal))
                {
                    fileName = CpX.Z(fileName, 0, fileName.Length - 4);
                }
                // With W = 2, q false and no usable lor, the name is b + "2_" + "data", which
                // keeps later entries from overwriting earlier ones.
                if (this.W > 0 && !useSourceName && !q)
                {
                    name = string.Concat(name, this.W.ToString(), "_");
                }
                name += fileName;
            }

            // An empty result falls back to the fixed name "noname".
            if (name.Length == 0)
                name = "noname";
            return name;
        }
    }
}
