/*
 * Writes a file or stream through a Cgr writer set up with blockSize, and reads a CgW archive part
 * by part into output files or an output stream, dropping a ".bz2" suffix when it names outputs.
 * Writing goes through M or o into CompressAsync, which reads the input in chunks. Reading opens
 * the CgW lazily in OpenArchive and prepares it with p or F. ExtractPart or ExtractPartAsync then
 * writes one part and advances partIndex, and V repeats this while X returns true. The archive,
 * partIndex and prepared fields are shared by these calls, and setting a new output through dz, Uk
 * or US drops the open reader through fO.
 */
namespace   zalveZo
{
    #region Usings
    using System;
    using System.IO;
    using System.Threading.Tasks;
    #endregion

    internal sealed class   Cgz : CFX, Ctu
    {
        #region Fields
        /// <summary>
        /// Counts parts read since the reader was last opened. OpenArchive resets it to 0 and each
        /// extraction attempt that gets past writing increments it; GetOutputFileName uses it as a
        /// name prefix for parts after the first.
        /// </summary>
        private int partIndex = 0;
        /// <summary>
        /// Passed to the Cgr writer in CompressAsync; it is read and set through the BlockSize key
        /// in Y and set back to 9 by a.
        /// </summary>
        private int blockSize = 9;
        /// <summary>
        /// Set once p or F has opened and prepared the reader. ExtractPart and ExtractPartAsync
        /// clear it in finally, and OpenArchive clears it, so each part is prepared again.
        /// </summary>
        private bool prepared = false;
        /// <summary>
        /// When true, parts after the first are appended to the same output name instead of getting
        /// a numbered prefix.
        /// </summary>
        private bool mergeExtractedData = false;
        private string dataFile = "";
        private string dataDirectory = "";
        /// <summary>
        /// Input for CompressAsync; when it is null, dataFile is opened instead.
        /// </summary>
        private COS dataStream = null;
        /// <summary>
        /// Created lazily by OpenArchive and set back to null by fO or after a failed extraction.
        /// </summary>
        private CgW archive = null;
        private byte[] defaultData = JJ.biy;
        #endregion

        /// <summary>
        /// Stores a in t only when it is a Ctp, so any other value leaves t unchanged; b goes to
        /// the base constructor.
        /// </summary>
        public Cgz(object a, object b) : base(b)
        {
            if (a is Ctp)
            {
                t = (Ctp) a;
            }
        }
        #region Methods
        #region DoConfig
        /// <summary>
        /// Three keys are handled here. When y() returns true the current value is returned as
        /// text; otherwise the argument's value is stored and the empty string is returned. Any
        /// other key goes to base.Y.
        /// </summary>
        protected internal override async Task<string> Y(Chn arg_setinputargs)
        {
            {
                string posixLineEnding;
                if (arg_setinputargs.Uj("writetoprogressevent"))
                {
                    if (arg_setinputargs.y())
                    {
                        posixLineEnding = w().ToString();
                    }
                    else
                    {
                        w(arg_setinputargs.s());
                        posixLineEnding = "";
                    }
                }
                else if (arg_setinputargs.Uj("BlockSize"))
                {
                    if (arg_setinputargs.y())
                    {
                        posixLineEnding = blockSize.ToString();
                    }
                    else
                    {
                        blockSize = arg_setinputargs.o();
                        posixLineEnding = "";
                    }
                }
                else if (arg_setinputargs.Uj("MergeExtractedData"))
                {
                    if (arg_setinputargs.y())
                    {
                        posixLineEnding = mergeExtractedData.ToString();
                    }
                    else
                    {
                        mergeExtractedData = arg_setinputargs.s();
                        posixLineEnding = "";
                    }
                }
                else
                {
                    posixLineEnding = await base.Y(arg_setinputargs);
                }
                return posixLineEnding;
            }
        }

        #endregion

        #region DoSetArchiveFile
        public  void  u(string arg_ArchiveFile)
        {
            // CompressAsync sets v to 2 while it runs, so changing the file name during that time
            // reports code 125.
            if (v == 2) s(125, "Component is busy.");
            dataFile = J(arg_ArchiveFile);
        }

        #endregion

        #region DoSetArchiveStream
		
        public async  Task e(COS arg_ArchiveStream)
        {
            dataStream                = arg_ArchiveStream;
        }
        #endregion

        #region DoSetOutputDir
        /// <summary>
        /// fO drops any open reader after the output changes, so the next extraction reopens it and
        /// OpenArchive restarts partIndex at 0.
        /// </summary>
        public override void dz(string arg_OutputDir)
        {
            base.dz(arg_OutputDir);
            fO();
        }
        #endregion

        #region DoSetOutputStreamAsync
        public override async Task     Uk(COS arg_OutputStream)
        {
            L                 = arg_OutputStream;
            fO();
        }
        #endregion

        #region DoSetOutputStream
        public override void US(COS arg_OutputStream)
        {
            L                 = arg_OutputStream;
            fO();
        }
        #endregion

        #region DoSetTempPath
        public void T(string arg_TempPath)
        {
            dataDirectory                  = J(arg_TempPath);
            // The check looks at the raw argument, so "tmp" gets CFX.E appended and "tmp/" gets
            // nothing; an empty path stays as J returns it.
            if (!arg_TempPath.Equals("") && !EndsWithSeparator(arg_TempPath)) dataDirectory                  += CFX.E;
        }
        #endregion
		
		
        #region DoAdd
        public async  Task M()
        {
            if (((CFX) this).H()) {
                s(125, "Component is busy.");
            }
            // lih is cleared first because a true value left from an earlier run would end the
            // read loop in CompressAsync at once.
            lih = false;
            await CompressAsync(false);
        }

        #endregion

        #region DoAddDirectory
        /// <summary>
        /// Same as M but passes true, which goes to the COg constructor and makes CheckDataFile
        /// skip the D rewrite of liu.
        /// </summary>
        public async  Task o()
        {
            if (((CFX) this).H()) {
                s(125, "Component is busy.");
            }
            lih = false;
            await CompressAsync(true);
        }

        #endregion

        #region DoExtractAllAsync
        /// <summary>
        /// Opens the reader and then calls p and e in turn while X returns true, each e handling
        /// one part. Errors from the final close are swallowed.
        /// </summary>
        public async  Task V()
        {
            l();
            OpenArchive();
            l();
            lih = false;
            while (X())
            {
                await p();
                await e();
            }
            try
            {
                if (archive != null) archive.St();
            }
            catch (Exception) { }
        }

        #endregion

        #region DoExtractAsync
        public async  Task e()
        {
            if (((CFX) this).H()) {
                s(125, "Component is busy.");
            }
            lih = false;
            await p();
            await ExtractPartAsync();
            // ExtractPartAsync leaves v at 1. This sets it to 0 when X returns true and otherwise
            // closes the reader.
            if (X())
            {
                v = 0;
            }
            else
            {
                v = 1;
                if (archive != null) archive.St();
            }
        }

        #endregion

        #region DoExtract
        /// <summary>
        /// Synchronous version of e: it prepares with F and extracts with ExtractPart.
        /// </summary>
        public void  D()
        {
            if (this.H()) {
                s(125, "Component is busy.");
            }
            lih = false;
            F();
            ExtractPart();
            if (X())
            {
                v = 0;
            }
            else
            {
                v = 1;
                if (archive != null) archive.St();
            }
        }

        #endregion

        #region DoReset
        /// <summary>
        /// Restores the defaults: output dir, temp path, input stream and file are cleared and
        /// blockSize goes back to 9. mergeExtractedData is not changed here.
        /// </summary>
        public async  Task a()
        {
            dz("");
            o(false);
            w(false);
            T("");
            i("");
            lih = false;
            prepared = false;
            partIndex = 0;
            dataStream = null;
            dataFile = "";
            blockSize = 9;
            defaultData = JJ.biy;
        }

        #endregion
        #endregion

        #region Archive Handling
        /// <summary>
        /// Any close error is wrapped in CpJ. The finally block clears the field even when closing
        /// throws, so a failed reader is not reused.
        /// </summary>
        protected internal override void fO()
        {
            if (archive != null)
            {
                try
                {
                    archive.St();
                }
                catch (Exception ex)
                {
                    throw new CpJ(ex);
                }
                finally
                {
                    archive = null;
                }
            }
        }

        /// <summary>
        /// Opening is tried first and CpJ is ignored, so a source that fails to open gives false
        /// instead of an error. With no reader the result is false; otherwise it is archive.w().
        /// </summary>
        public bool X()
        {
            try {
                OpenArchive();
            }
            catch(CpJ) { }
            return archive != null ? archive.w() : false;
        }

        /// <summary>
        /// Runs once per part. It opens the reader, calls archive.H() when X returns true and marks
        /// it prepared. On CpJ the reader is closed only when L is null, meaning it was built from
        /// liu; then the field is cleared and the error rethrown.
        /// </summary>
        public async  Task p()
        {
            if (((CFX) this).H()) {
                s(125, "Component is busy.");
            }
            if (L == null && liu.Equals("")) {
                s(119, "A valid archive filename must be specified.");
            }
            if (!prepared)
            {
                try
                {
                    OpenArchive();
                    if (X())
                    {
                        archive.H();
                    }
                    prepared = true;
                }
                catch (CpJ ex)
                {
                    if (archive != null)
                    {
                        if (L == null)
                        {
                            archive.St();
                        }
                        archive = null;
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Synchronous copy of p, used by D.
        /// </summary>
        public void F()
        {
            if (this.H()) {
                s(125, "Component is busy.");
            }
            if (L == null && liu.Equals("")) {
                s(119, "A valid archive filename must be specified.");
            }
            if (!prepared)
            {
                try
                {
                    OpenArchive();
                    if (X())
                    {
                        archive.H();
                    }
                    prepared = true;
                }
                catch (CpJ ex)
                {
                    if (archive != null)
                    {
                        if (L == null)
                        {
                            archive.St();
                        }
                        archive = null;
                    }
                    throw ex;
                }
            }
        }

        public void  SW(byte[] arg_ArchiveBytes, int arg_offset, int arg_ArchiveSize)
        {
            // Hands the byte count to B together with liu and lis.
            B(arg_ArchiveBytes, arg_ArchiveSize, liu, lis);
        }
        #endregion
				
        #region Helper Methods
        /// <summary>
        /// dataFile is set to the computed output name for the length of the call and restored in
        /// finally. If o(partIndex, flagArray) changes it, the output name is computed again from
        /// the new value.
        /// </summary>
        private void ExtractPart()
        {
            if (L == null && liu.Equals("")) {
                s(119, "A valid archive stream or filename must be specified.");
            }
            string previousFile = dataFile;
            string druck        = GetOutputFileName();
            dataFile                        = druck;
            try
            {
                // lis starts from 0 for each part.
                lis           = 0;
                OpenArchive();
                lit          = archive.o();
                if (X())
                {
                    archive.u(false);
                }
                v = 3;
                bool[] flagArray = new bool[] { false };
                string str2 = dataFile;
                // flagArray lets o return a flag by reference. When it comes back true, the part
                // is drained with SkipRemaining instead of being written.
                o(partIndex, flagArray);
                if (!CpX.sG(dataFile, str2))
                    druck = GetOutputFileName();
                bool flag = flagArray[0];
                if (flag)
                {
                    SkipRemaining();
                }
                else
                {
                    long num             = Cpt.F(DateTime.Now.Ticks);
                    // Append is true only for parts after the first when merging, so part 0 starts
                    // a fresh output and later parts are added to it. A false result from W sends
                    // the rest of the part through SkipRemaining.
                    if (!W(druck, druck, archive, num, 0, (partIndex != 0) && mergeExtractedData, null))
                    {
                        SkipRemaining();
                    }
                }
                // D and s(0) run only when the part was neither skipped through the flag nor ended
                // by lih.
                if (!((lih || flag)))
                {
                    D(partIndex);
                    s(0);
                }
                // partIndex also advances for skipped parts, so numbered names follow the part
                // positions.
                partIndex++;
            }
            catch (Exception exception)
            {
                try
                {
                    if (archive != null) archive.St();
                    archive                      = null;
                }
                catch (Exception) { }
                // Dropping the reader makes the next call reopen it, and OpenArchive then resets
                // partIndex; the exception itself goes to X(exception).
                X(exception);
            }
            finally
            {
                // Clearing prepared makes the next p or F call prepare the reader for the
                // following part.
                dataFile                    = previousFile;
                v                    = 1;
                prepared             = false;
            }
        }

        /// <summary>
        /// Async version of ExtractPart: it writes through s and awaits mG(0) where ExtractPart
        /// calls W and s(0).
        /// </summary>
        private async Task ExtractPartAsync()
        {
            if (L == null && liu.Equals("")) {
                s(119, "A valid archive stream or filename must be specified.");
            }
            string previousFile   = dataFile;
            string arg_archiveDir = GetOutputFileName();
            dataFile                 = arg_archiveDir;
            try
            {
                lis            = 0;
                OpenArchive();
                lit          = archive.o();
                if (X())
                {
                    archive.u(false);
                }
                v = 3;
                bool[] flagArray      = new bool[] { false };
                string currentFile    = dataFile;
                o(partIndex, flagArray);
                if (!CpX.sG(dataFile, currentFile))
                    arg_archiveDir = GetOutputFileName();
                bool flag  = flagArray[0];
                if (flag)
                {
                    SkipRemaining();
                }
                else
                {
                    long num = Cpt.F(DateTime.Now.Ticks);
                    if (!(await s(arg_archiveDir, arg_archiveDir, archive, num, 0, (partIndex != 0) && mergeExtractedData, null)))
                    {
                        SkipRemaining();
                    }
                }
                if (!lih && !flag)
                {
                    D(partIndex);
                    await mG(0);
                }
                partIndex++;
            }
            catch (Exception exception)
            {
                try
                {
                    if (archive != null) archive.St();
                    archive         = null;
                } catch(Exception) { }
                X(exception);
            }
            finally
            {
                dataFile     = previousFile;
                v            = 1;
                prepared     = false;
            }
        }

        private async Task    CompressAsync(bool arg_Directory)
        {
            lis        = 0;
            // The input is dataStream if given, else dataFile, which is opened only after
            // CheckDataFile. The output is x if set, else a COg on liu, else null when liu is
            // empty.
            COS arg_stream         = dataStream;
            COS stream          = x;
            Cgr arg_iStream = null;
            try
            {
                bool[] flagArray = new bool[] { false };
                // A true flag from o ends the run before any stream is opened, and finally still
                // sets v to 1.
                o(0, flagArray);
                if (flagArray[0])
                {
                    return;
                }
                CheckDataFile(arg_Directory);
                if (arg_stream == null)
                {
                    arg_stream                  = new COI(dataFile);
                }
                lit       = arg_stream.Sv();
                v          = 2;
                if (stream == null)
                {
                    stream                       = liu.Equals("") ? null : new COg(liu, arg_Directory);
                }
                arg_iStream = new Cgr(stream, blockSize, lir ? this : null);
                byte[] src   = new byte[lio];
                int count;
                // Reads lio bytes at a time until a read returns 0 or lih turns true. If lio were
                // 4096, a 10000-byte input would give reads of 4096, 4096 and 1808, and lis would
                // become 4096, 8192 and 10000.
                while ((count = await arg_stream.qq(src, 0, lio)) > 0 && !lih)
                {
                    lis       += count;
                    // When lir is false, progress goes through B here; when it is true, this is
                    // handed to Cgr instead.
                    if (!lir)
                    {
                        B(null, 0, liu, lis);
                    }
                    arg_iStream.p(src, 0, count);
                    await mG(0);
                }
                // The input is closed even when it came from dataStream. The Cgr writer is
                // finished before the output is closed.
                arg_stream.St();
                arg_iStream.l();
                // The output is closed when this method opened it (x null) or when S is true.
                if ((x == null) || S)
                {
                    if (stream != null) stream.St();
                }
                // After a stop with lii set, Z is called on a Cpp for liu and lih is cleared.
                if ((lih && (lii)))
                {
                    new Cpp(liu).Z();
                    lih                = false;
                }
                D(0);
                await mG(0);
            }
            catch (Exception exception)
            {
                try
                {

                    // Errors during cleanup are ignored so that the first exception reaches
                    // X(exception).
                    if (arg_stream != null) arg_stream.St();
                    if (stream != null) stream.St();
                    if (arg_iStream != null) arg_iStream.l();
                }
                catch (Exception) { }
                X(exception);
            }
            finally
            {
                v           = 1;
            }

        }

        private bool EndsWithSeparator(string path)
        {
            // An empty path counts as not ending in a separator; both '/' and '\\' are accepted.
            if (path.Length == 0) return false;
            char last = path[path.Length - 1];
            return last == '/' || last == '\\';
        }

        private void CheckDataFile(bool arg_Directory)
        {
            // Runs only when liu is set. For a single file, D may rewrite liu through the
            // one-element array. When dataStream is set the input side is empty, so the match can
            // only occur for an empty cP() of liu.
            if (!liu.Equals(""))
            {
                string str;
                string str2;
                if (!arg_Directory)
                {
                    string[] strArray = new string[] { liu };
                    bool flag          = D(strArray, 0, false);
                    liu                  = strArray[0];
                }
                str              = new Cpp(liu).cP();
                str2             = ((dataStream == null) ? new Cpp(dataFile).cP() : "");
                if (str.Equals(str2))
                {
                    s(112, "File cannot be compressed to itself.");
                }
            }
        }

        private void SkipRemaining()
        {
            // Reads and throws away data until Sf returns -1; nothing happens when no reader is
            // open.
            if (archive != null)
            {
                while (archive.Sf() != -1)
                {
                }
            }
        }

        private void OpenArchive()
        {
            // Does nothing while a reader exists. L is used before the name liu, and with neither
            // the field stays null. An IOException closes any half-built reader and is rethrown as
            // CpJ.
            if (archive == null)
            {
                try
                {
                    if (L != null)
                    {
                        archive = new CgW(L);
                        archive.e(lij);
                    }
                    else if (liu.Length > 0)
                    {
                        Cpp file = new Cpp(liu);
                        archive = new CgW(new COI(liu), file.ch());
                    }
                }
                catch (IOException ex)
                {
                    try
                    {
                        if (archive != null)
                        {
                            archive.St();
                        }
                    }
                    catch (Exception) { }
                    throw new CpJ(ex);
                }
                // These resets run whenever the field was null on entry, even if no reader was
                // created.
                partIndex = 0;
                prepared = false;
            }
        }

        private string GetOutputFileName()
        {
            // Returns "" when both are empty. With no directory, dataFile is returned as is.
            // Otherwise EX is applied to dataFile when Ec gives nothing for it, else to liu, and a
            // trailing ".bz2" is stripped whatever its case. Parts after the first get a
            // "partIndex_" prefix unless merging or using dataFile. For example, "out/" with EX
            // giving "Log.BZ2" at partIndex 2 becomes "out/2_Log".
            if (dataDirectory.Length == 0 && dataFile.Length == 0) return "";
            
            string str           = "";
            if (dataDirectory.Length > 0)
            {
                p(dataDirectory);
                str         = dataDirectory;
            }

            string str2          = Ec(dataFile);
            if ((dataDirectory.Length == 0) && (dataFile.Length > 0))
            {
                str         += dataFile;
            }
            else
            {
                bool flag         = (str2.Length == 0) && (dataFile.Length > 0);
                string str3        = EX(flag ? dataFile : liu);
                if (str3.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal))
                {
                    str3       = CpX.Z(str3, 0, str3.Length - 4);
                }
                if ((partIndex > 0) && ((!flag && !mergeExtractedData)))
                {
                    str     = (str         + (partIndex.ToString())) + "_";
                }
                str         += str3;
            }
            // "noname" is used when every piece of the name came out empty.
            if (str.Length == 0) str         = "noname";
            return str;
        }
        #endregion
    }
}
