/*
 * Compresses one file or stream into an archive through CompressionWriter, and extracts archive
 * entries through an ArchiveReader that is opened lazily and shared across calls; when
 * archiveFormat is 1, every operation goes through LzwDecoder instead. Reader-based extraction
 * runs in a fixed order. OpenReader picks a source, a header read fills fileComment,
 * originalFileName, targetFileName and entrySize and sets headerRead, and an extract call consumes
 * that entry, advances entryIndex and clears headerRead so the next header can be read. Reset
 * repeats this for every readable entry. Compression and append share a copy loop that moves
 * buffers from the source into the writer, updating BytesDone and progress and stopping once
 * Aborted is set. Most operations come as an async method with a synchronous twin.
 */
#pragma warning disable 1591

using System;

namespace XmlEncryption
{
    /// <summary>
    /// Implements IProgressListener so that it can pass itself to CompressionWriter as the progress
    /// target when StreamingEnabled is set.
    /// </summary>
    internal sealed class CompressionArchive : ArchiverBase, IProgressListener
    {
        // args for callbacks
        private int entryIndex = 0;

        // process states
        private bool headerRead = false;
        /// <summary>
        /// Null until OpenReader creates it; SetArchivePath, ExecuteCore and header I/O failures
        /// close it and set it back to null.
        /// </summary>
        private ArchiveReader reader = null;
        ////////////////////////////////////
        // Configuration properties
        ////////////////////////////////////
        #region Public Properties

        protected internal string BaseDirectory = "";


        /// <summary>
        /// A value of 1 routes compression, extraction and header reads to the LZW path;
        /// GetArchivePath sets it back to 0.
        /// </summary>
        int archiveFormat = 0;
        /// <summary>
        /// When non-null, compression reads from this stream instead of opening targetFileName and
        /// writes no file timestamp.
        /// </summary>
        ByteStream inputSource = null;
        /// <summary>
        /// In-memory archive, used only when there is no InputStream and no ArchivePath; append
        /// refuses to run while it holds data.
        /// </summary>
        byte[] archiveBytes = null;
        byte[] extraField = Constants.ajx;
        /// <summary>
        /// When set, a header read replaces a stored name accepted by StringUtils.ny with
        /// GetDefaultCompressedName.
        /// </summary>
        bool suggestCompressedName = false;
        string fileComment = "";
        /// <summary>
        /// Name written into the header when compressing, and the name read back from the header
        /// when extracting.
        /// </summary>
        string originalFileName = "";
        /// <summary>
        /// File to compress, or the name an entry is extracted to (prefixed with BaseDirectory).
        /// </summary>
        string targetFileName = "";
        long entrySize = 0;
        #endregion
        ////////////////////////////////////
        // Constructors
        ////////////////////////////////////
        #region Constructors

        public CompressionArchive(object listener, object owner) : base(owner)
        {
            // Only an IArchiveOptions is kept; any other object leaves Listener untouched by this
            // constructor.
            if (listener is IArchiveOptions)
            {
                Listener = (IArchiveOptions)listener;
            }
        }

        #endregion 

        #region Public methods
        /// <summary>
        /// Forwards a block to ReportProgress, tagged with ArchivePath and the running BytesDone.
        /// CompressionWriter gets this object as its listener only when StreamingEnabled is set.
        /// </summary>
        public void WriteBlock(byte[] buffer, int offset, int count) {
          this.ReportProgress(buffer, count, this.ArchivePath, BytesDone);
        }
        

        /// <summary>
        /// Returns targetFileName as SetTargetName or the last header read left it; IsAborted uses
        /// it as a file path.
        /// </summary>
        public string IsBusy() {
            return targetFileName;
        }
        /// <summary>
        /// Rejected while State is 2, the value compression and append hold during their run; the
        /// stored path uses native separators.
        /// </summary>
        public void SetTargetName(string name) {
            if (State == 2) Fail(125, "Component is busy.");
            targetFileName = this.ToNativeSeparators(name);
        }

        /// <summary>
        /// Gives the decompressed size: from the reader once a header is read and the reader is
        /// open, otherwise the length of the file named by targetFileName, or -1 if ArchiveFile.o()
        /// rejects it. The FileDecompressedSize option reads this.
        /// </summary>
        public long IsAborted()
        {
            if (headerRead && reader != null)
            {
                return reader.J();
            }
            else
            {
                ArchiveFile f = new ArchiveFile(IsBusy());
                if (f.o()) return f.b();
                else return -1;
            }
        }

        /// <summary>
        /// Does nothing when a reader already exists, so repeated calls keep reading from the same
        /// position. The source priority is InputStream, then ArchivePath, then a non-empty
        /// archiveBytes; with none of them the reader stays null.
        /// </summary>
        private void OpenReader() {
            if (reader == null) {
                try {
                    if (base.InputStream != null) {
                        reader = new ArchiveReader(base.InputStream);
                        reader.X(base.CloseStreamAfterExtract);
                    }
                    else if (ArchivePath.Length > 0) {
                        reader = new ArchiveReader(new FileInputStream(ArchivePath));
                    }
                    else if (archiveBytes != null && archiveBytes.Length != 0) {
                        reader = new ArchiveReader(new ByteSource(archiveBytes));
                    }
                }
                catch (System.IO.IOException ioe) {
                    // A reader that was already assigned is closed, any error from that close is
                    // dropped, and the original I/O error is rethrown wrapped in ArchiveException.
                    try {
                        if(reader != null) {
                            reader.VF();
                        }
                    } catch (System.IO.IOException) {}
                    throw new ArchiveException((Exception)ioe);
                }
                
                // Runs whenever no reader existed before the call, so counting and header parsing
                // restart at the first entry.
                entryIndex = 0;
                headerRead = false;
            }
        }

        /// <summary>
        /// Errors from opening are swallowed, so a missing source gives false. Otherwise the result
        /// is false when reader.H() is true, else reader.S().
        /// </summary>
        public bool IsArchiveReadable() {
            try {
                OpenReader();
            } catch (ArchiveException) {}
            return reader == null || reader.H() ? false : reader.S();
        }

        /// <summary>
        /// For each matched option, when et.b() is true the current value is returned as text;
        /// otherwise the value from et.c() or et.W() is stored and an empty string returned.
        /// FileDecompressedSize only handles the et.b() case, and a set request for it falls
        /// through to the base class, as does any unmatched name.
        /// </summary>
        protected internal override async System.Threading.Tasks.Task<string> HandleOptionAsync(
            PropertyRequest et) {
            if (et.p("writetoprogressevent")) {
                if (et.b()) return ((ArchiverBase)this).IsStreamingEnabled().ToString() ?? "";
                else SetStreamingEnabled(et.c()); return "";
            }
            else if (et.p("FileComment")) {
                if (et.b()) return fileComment;
                else
                    fileComment = et.W(); return "";
            }
            else if (et.p("FileDecompressedSize") && et.b()) {
                return IsAborted().ToString() ?? "";
            }
            else if (et.p("SuggestCompressedName")) {
                if (et.b()) return suggestCompressedName.ToString() ?? "";
                else
                    suggestCompressedName = et.c(); return "";
            }
            else {
                return await base.HandleOptionAsync(et);
            }
        }

        /// <summary>
        /// Clears archiveBytes and closes any open reader so the next OpenReader reopens from the
        /// new path. The reader is set to null in finally even when the close fails; that failure
        /// is rethrown as ArchiveException.
        /// </summary>
        public override void SetArchivePath(string path) {
            base.SetArchivePath(path);
            archiveBytes = null;

            if (reader != null) {
                try {
                    reader.VF();
                } catch (System.IO.IOException ioe) {
                    throw new ArchiveException((Exception)ioe);
                }
                finally {
                    reader = null;
                }
            }
        }

        /// <summary>
        /// Example: "out" becomes "out" plus DirectorySeparatorChar, "out/" is kept as it is, and
        /// "" stays empty so extraction uses targetFileName alone.
        /// </summary>
        public void SetBaseDirectory(string v) {
          BaseDirectory = this.ToNativeSeparators(v);
          if (!v.Equals("") && !EndsWithSeparator(v)) BaseDirectory += DirectorySeparatorChar.ToString();
        }

        /// <summary>
        /// Accepts both '/' and '\\' on any platform; an empty path returns false.
        /// </summary>
        protected internal bool EndsWithSeparator(string path) {
          if (path.Length == 0) return false;
          char last = path[path.Length - 1];
          return last == '/' || last == '\\';
        }

        /// <summary>
        /// Stores the stream without reading it; GetStreamAsync and AppendAsync use it in place of
        /// targetFileName.
        /// </summary>
        public async System.Threading.Tasks.Task SetInputSourceAsync(
            ByteStream es) {
            inputSource = es;
        }

        public async System.Threading.Tasks.Task GetStreamAsync() {
            // The LZW path returns before the busy check, the self-compression check and
            // RequestDecision.
            if (archiveFormat == 1) { // Unix Compress format
                await CompressUnixAsync();
                return;
            }

            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }

            ByteStream inp = OutputStream;
            CompressionWriter comp = null;
            ByteStream tarIn = inputSource;
            
            try {
                // When ValidateOutput returns false, the method returns silently with nothing
                // opened.
                if(!ValidateOutput()) {
                    return;
                }

                // We must not overwrite the compressed file with the uncompressed file. Compare the full pathnames.
                if(ArchivePath != "") {
                    // The comparison only has a real source path when no inputSource is set; with
                    // a stream, sourceFullPath is "".
                    string archiveFullPath = new ArchiveFile(ArchivePath).G();
                    string sourceFullPath = tarIn == null ? new ArchiveFile(this.targetFileName).G() : "";
                    if(archiveFullPath.Equals(sourceFullPath)) {
                        Fail(112, "File cannot be compressed to itself.");
                    }
                    archiveFullPath = null;
                    sourceFullPath = null;
                }

                // RequestDecision fills flags[0]; true cancels the whole compression before
                // TotalBytes or State change.
                bool[] flags = new bool[1];
                RequestDecision(0, flags);
                if(flags[0]) {
                    return;
                }

                // TotalBytes comes from the file length, or from Vq() on a caller stream; any
                // exception from Vq() leaves it at 0.
                if(tarIn == null) {
                    TotalBytes = new ArchiveFile(targetFileName).b();
                } else {
                    try {
                        TotalBytes = tarIn.Vq();
                    } catch (Exception eentry) {
                        TotalBytes = 0;
                    }
                }
                
                // Set before the output is opened so SetTargetName and busy checks refuse changes
                // mid-run; the outer finally sets it back to 1.
                State = 2;

                if (inp == null) {
                    // With no OutputStream and an empty ArchivePath, inp stays null and the writer
                    // gets null.
                    inp = (this.ArchivePath == "") ? (ByteStream) null : new ArchiveOutputStream(ArchivePath);
                }
                
                // When streaming, the writer reports through WriteBlock; otherwise the loop below
                // reports each buffer itself with null data.
                comp = new CompressionWriter(inp, TextEncoding, StreamingEnabled ? this : null);

                if (tarIn == null) {
                  tarIn = new FileInputStream(targetFileName);
                }
                // The computed default is kept in the field, so later compressions reuse it until
                // a header read or GetArchivePath replaces it.
                if(originalFileName == "") originalFileName = GetDefaultCompressedName();

                // Comment, name, timestamp (file sources only) and compression level all reach the
                // writer before any data is written.
                comp.a(fileComment);
                comp.e(originalFileName);

                // re -create the file metadata for compressing: the file timestamp entry is used in compression
                if(inputSource == null) comp.p(new ArchiveFile(targetFileName).r());
                comp.m(Compression);

                byte[] tempbuf = new byte[ArchiverBase.BufferSize];
                int r;
                // The read runs before Aborted is tested, so on abort the last buffer read is
                // dropped unwritten and the loop ends.
                while((r = await tarIn.S(tempbuf, 0, ArchiverBase.BufferSize)) > 0 && !Aborted) {
                    BytesDone = BytesDone + r;
                    if(!StreamingEnabled) ReportProgress((byte[])null, 0, ArchivePath, BytesDone);
                    await comp.BR(tempbuf, 0, r);
                    await BO(0);
                }
                tarIn.VF(); // might as well close the input stream ASAP
                comp.VF(); // flush out the compressed Stream to the original Stream / file

                // Close the output stream early, in case there was some problem and we need to delete it.
                if(this.OutputStream == null || CloseStreamAfterCompress) inp.VF();

                // The partial file is deleted and Aborted cleared only when DeleteOnAbort is set;
                // otherwise Aborted stays true.
                if(Aborted && DeleteOnAbort) {
                    // We didn't write the compressed file successfully, so delete it since it might be corrupt.
                    new ArchiveFile(ArchivePath).I();
                    Aborted = false;
                }

                State = 1;
                ReportStatus(0);
                await BO(0);
                tempbuf = null;
            } catch (Exception e) {
                try {
                    if(tarIn != null) tarIn.VF();
                    if(comp != null) comp.VF();
                    if(inp != null) inp.VF();
                    if(reader != null) reader.VF();
                } catch (Exception ee) {}
                finally {
                    ThrowError(e);
                }
            } finally {
                this.State = 1;
            }
        }

        /// <summary>
        /// Unlike the writer path, this one checks neither busy state nor self-compression. Errors
        /// map to 112 when the output cannot be opened, 111 when the source file is missing and 150
        /// for I/O failures while compressing.
        /// </summary>
        private async System.Threading.Tasks.Task CompressUnixAsync() {

            ByteStream output = OutputStream;
            ByteStream source = null;

            if(output == null) {
                try {
                    output = new ArchiveOutputStream(ArchivePath);
                } catch (System.IO.IOException) {
                    throw new ArchiveException(112, "Unable to write to specified archive file.");
                }
            }

            source = inputSource;
            if(source == null) {
                try {
                    source = new FileInputStream(targetFileName);
                } catch (System.IO.IOException) {
                    throw new ArchiveException(111, "File " + targetFileName + " not found.");
                }
            }

            try {
                try {
                    // We set the entry size here right before we read it to give BytesRead more accuracy.
                    TotalBytes = source.Vq();
                } catch(Exception) {
                    TotalBytes = 0;
                }
                // TotalBytes is passed with Listener so the encoder can report progress against
                // it; a failed Vq() leaves it at 0.
                await LzwDecoder.CompressAsync(source, output, Listener, TotalBytes);
            } catch(System.IO.IOException ie) {
                throw new ArchiveException(150, ie.Message);
            } finally {
                try {
                    // The output is closed only if it was opened here or CloseStreamAfterCompress
                    // is set; the source is closed even when it is the caller's inputSource.
                    if (output != null && (OutputStream == null || CloseStreamAfterCompress)) {
                        output.VF();
                    }
                    if (source != null) {
                        source.VF();
                    }
                }
                catch (System.IO.IOException) {}
            }
        }

        // Walks along the archive extracting each entry as we go.
        public async System.Threading.Tasks.Task Reset() {
            ((Constants)this).G();
            // In LZW mode there is one decompression and no entry loop.
            if (archiveFormat == 1) { // Unix Compress format
                await DecompressUnixAsync();
                return;
            }

            // Each loop pass reads a header and then extracts that entry; extraction clears
            // headerRead, so the next pass parses the following header.
            OpenReader();
            ((Constants)this).G();
            try {
                while (IsArchiveReadable()) {
                    await GetCompression();
                    await IsCaseSensitive();
                }
            } catch (ArchiveException ae) {
                // Once at least one entry has been extracted, an ArchiveException whose H() is 102
                // is reported through ReportError with code 154 instead of thrown. On the first
                // entry it propagates.
                if (entryIndex > 0 && ae.H() == 102) {
                    ReportError("Trailing garbage data detected.", 154, entryIndex, "");
                } else {
                    throw;
                }
            }
            try {
                // Close errors after the loop are dropped.
                if (reader != null) {
                    reader.VF();
                }
            } catch (System.IO.IOException) {}
        }

        /// <summary>
        /// Extracts the current entry asynchronously. Aborted is cleared first so an earlier abort
        /// does not stop this run, and some source must be set.
        /// </summary>
        public async System.Threading.Tasks.Task IsCaseSensitive() {
            Aborted = false;
            if (base.IsBusy()) Fail(125, "Component is busy.");
            if (base.InputStream == null && ArchivePath.Equals("") && (
              archiveBytes == null || archiveBytes.Length == 0)) {
              Fail(119, "A valid archive stream or filename must be specified.");
            }

            if (archiveFormat == 1) { // Unix Compress format
                await DecompressUnixAsync();
                return;
            }

            try {
                BytesDone = 0;
                // TotalBytes comes from the file at ArchivePath even when OpenReader reads from
                // InputStream or archiveBytes.
                TotalBytes = new ArchiveFile(ArchivePath).b();
                OpenReader();
                // Does nothing if a header was already read, so a caller can read the header,
                // change targetFileName, then extract.
                await GetCompression();

                this.State = 3;
                bool[] flags = new bool[1];
                // When RequestDecision sets flags[0], the entry's data is read and discarded so
                // the reader still ends up past it.
                RequestDecision(entryIndex, flags);
                if (flags[0]) {
                    await SkipEntryAsync(reader, 0);
                } else {
                    if (!BaseDirectory.Equals("")) new ArchiveFile(BaseDirectory).Z();
                    // Example: BaseDirectory "out/" and targetFileName "a.txt" give "out/a.txt";
                    // an empty BaseDirectory gives "a.txt".
                    String destFile = BaseDirectory.Length > 0 ? BaseDirectory + targetFileName : targetFileName;

                    // When extraction returns false, the remaining entry data is drained so the
                    // next header starts at the right place.
                    if (!await ExtractEntryAsync( /* uncompressFile= */ destFile, /* guessedOutputFile= */ originalFileName,
                        (ByteStream)reader, reader.v(), /* lastModified= */ 0, /* updateFileMetadata= */ false, null)) {
                        await SkipEntryAsync(reader, 0);
                    }
                }

                // After an abort, entryIndex is not advanced and no status is reported, but
                // headerRead is still cleared below.
                if (!Aborted) {
                    reader.xi();
                    reader.r();
                    ReportStatus(entryIndex++);
                    await BO(0);
                }
                // The outer finally then sets State to 0, so State ends at 0 after every
                // extraction, success or failure.
                this.State = 1;
                headerRead = false;
            } catch (Exception e) {
                try {
                    if(reader != null) reader.VF();
                }catch (Exception cle) {}

                finally {
                    ThrowError(e);
                }
            } finally {
              this.State = 0;
            }
        }

        /// <summary>
        /// Synchronous twin of IsCaseSensitive, with the same checks and state changes but blocking
        /// reads and H(0) in place of BO(0).
        /// </summary>
        public void GetTotalBytes() {
            Aborted = false;
            if (base.IsBusy()) Fail(125, "Component is busy.");
            if (base.InputStream == null && ArchivePath.Equals("") && (
              archiveBytes == null || archiveBytes.Length == 0)) {
              Fail(119, "A valid archive stream or filename must be specified.");
            }

            if (archiveFormat == 1) { // Unix Compress format
                DecompressUnix();
                return;
            }

            try {
                BytesDone = 0;
                TotalBytes = new ArchiveFile(ArchivePath).b();
                OpenReader();
                this.IsStreamingEnabled();

                this.State = 3;
                bool[] flags = new bool[1];
                RequestDecision(entryIndex, flags);
                if (flags[0]) {
                    SkipEntry(reader, 0);
                } else {
                    if (!BaseDirectory.Equals("")) new ArchiveFile(BaseDirectory).Z();
                    String destFile = BaseDirectory.Length > 0 ? BaseDirectory + targetFileName : targetFileName;

                    if (!ExtractEntry(destFile, originalFileName,
                        (ByteStream)reader, reader.v(), 0, false, null)) {
                        SkipEntry(reader, 0);
                    }
                }

                if (!Aborted) {
                    reader.xi();
                    reader.r();
                    ReportStatus(entryIndex++);
                    H(0);
                }
                this.State = 1;
                headerRead = false;
            } catch (Exception e) {
                try {
                    if(reader != null) reader.VF();
                }catch (Exception cle) {}

                finally {
                    ThrowError(e);
                }
            } finally {
              this.State = 0;
            }
        }

        /// <summary>
        /// Reads and discards until the data ends or Aborted is set, copying reader.RC() into
        /// BytesDone each pass. The stream must be an ArchiveReader, or the cast throws.
        /// </summary>
        private async System.Threading.Tasks.Task SkipEntryAsync(ByteStream eu,
            int depth) {
            byte[] buf = new byte[ArchiverBase.BufferSize];
            int r;
            while ((r = await eu.S(buf, 0, buf.Length)) > 0 && !Aborted) {
                BytesDone = ((ArchiveReader) eu).RC();
                await BO(0);
            }
        }

        /// <summary>
        /// Blocking twin of SkipEntryAsync with the same stop conditions.
        /// </summary>
        private void SkipEntry(ByteStream eu, int depth) {
            byte[] buf = new byte[ArchiverBase.BufferSize];
            int r;
            while ((r = eu.L(buf, 0, buf.Length)) > 0 && !Aborted) {
                BytesDone = ((ArchiveReader) eu).RC();
                H(0);
            }
        }

        /// <summary>
        /// Reads the header of the current entry once per entry; headerRead makes repeated calls do
        /// nothing.
        /// </summary>
        public async System.Threading.Tasks.Task GetCompression() {
            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }
            if (base.InputStream == null && ArchivePath.Equals("") && (
                archiveBytes == null || archiveBytes.Length == 0)) {
                Fail(119, "A valid archive filename must be specified.");
            }

            try {
                if (!headerRead) {
                    if (archiveFormat == 1) {
                        string entryName = "";
                        // In LZW mode names come from ArchivePath. Names ending in .Z go through
                        // StringUtils.ms with the index of the last ".Z", and any other name gets
                        // ".uncompressed" appended, so "data.bin" becomes "data.bin.uncompressed".
                        // With no path, archiveBytes gives "temp.uncompressed"; without bytes the
                        // method returns and headerRead stays false.
                        if (ArchivePath.Equals("")) {
                            if (archiveBytes == null || archiveBytes.Length == 0) {
                                return;
                            }
                            entryName = "temp.uncompressed";
                        } else {
                            entryName = GetFileNamePart(ArchivePath);
                            if (entryName.EndsWith(".Z", StringComparison.Ordinal)) {
                                entryName = StringUtils.ms(entryName, 0, entryName.LastIndexOf(".Z", StringComparison.Ordinal));
                            } else {
                                entryName += ".uncompressed";
                            }
                        }
                        originalFileName = entryName;
                        targetFileName = entryName;
                        headerRead = true;
                        return;
                    }
                    OpenReader();
                    // If the archive is not readable, headerRead is still set and the earlier
                    // names and comment stay as they were.
                    if (IsArchiveReadable()) {
                        // TextEncoding is given to the reader before reader.e() and before the
                        // comment and name are read back.
                        reader.Y(TextEncoding);
                        reader.e();
                        fileComment = reader.Y();
                        originalFileName = reader.m();
                        if (StringUtils.ny(originalFileName) && suggestCompressedName) {
                            originalFileName = GetDefaultCompressedName();
                        }
                        // The output name is derived from the stored name, so originalFileName
                        // decides where the entry is written.
                        targetFileName = GetDefaultExtractedName();
                        entrySize = reader.v();
                    }
                    headerRead = true;
                }
            } catch (System.IO.IOException ioe) {
                try {
                    if (reader != null) reader.VF();
                } catch (System.IO.IOException) {}
                reader = null;
                throw new ArchiveException((Exception)ioe);
            }
        }

        /// <summary>
        /// Synchronous copy of GetCompression with identical logic.
        /// </summary>
        public void IsStreamingEnabled() {
            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }
            if (base.InputStream == null && ArchivePath.Equals("") && (
                archiveBytes == null || archiveBytes.Length == 0)) {
                Fail(119, "A valid archive filename must be specified.");
            }

            try {
                if (!headerRead) {
                    if (archiveFormat == 1) {
                        string entryName = "";
                        if (ArchivePath.Equals("")) {
                            if (archiveBytes == null || archiveBytes.Length == 0) {
                                return;
                            }
                            entryName = "temp.uncompressed";
                        } else {
                            entryName = GetFileNamePart(ArchivePath);
                            if (entryName.EndsWith(".Z", StringComparison.Ordinal)) {
                                entryName = StringUtils.ms(entryName, 0, entryName.LastIndexOf(".Z", StringComparison.Ordinal));
                            } else {
                                entryName += ".uncompressed";
                            }
                        }
                        originalFileName = entryName;
                        targetFileName = entryName;
                        headerRead = true;
                        return;
                    }
                    OpenReader();
                    if (IsArchiveReadable()) {
                        reader.Y(TextEncoding);
                        reader.e();
                        fileComment = reader.Y();
                        originalFileName = reader.m();
                        if (StringUtils.ny(originalFileName) && suggestCompressedName) {
                            originalFileName = GetDefaultCompressedName();
                        }
                        targetFileName = GetDefaultExtractedName();
                        entrySize = reader.v();
                    }
                    headerRead = true;
                }
            } catch (System.IO.IOException ioe) {
                try {
                    if (reader != null) reader.VF();
                } catch (System.IO.IOException) {}
                reader = null;
                throw new ArchiveException((Exception)ioe);
            }
        }

        /// <summary>
        /// Resets configuration and per-entry state. SetArchivePath("") also closes and drops the
        /// reader, so entryIndex restarts when the next reader is opened. suggestCompressedName and
        /// Listener are not touched.
        /// </summary>
        public async System.Threading.Tasks.Task GetArchivePath() {
            SetArchivePath("");
            SetOverwriteAll(false);
            SetStreamingEnabled(false);
            SetBaseDirectory("");
            SetEncoding("");
            Aborted = false;
            archiveFormat = 0;
            inputSource = null;
            archiveBytes = null;
            extraField = Constants.ajx;
            fileComment = "";
            targetFileName = "";
            originalFileName = "";
            entrySize = 0;
            headerRead = false;
        }

        /// <summary>
        /// targetFileName wins. Otherwise an ArchivePath longer than 4 characters ending in ".gz",
        /// case-insensitively, is passed through StringUtils.ms with length minus 3. Anything else
        /// gets ".zipped" appended, so "x.gz", at exactly 4 characters, becomes "x.gz.zipped".
        /// GetFileNamePart is applied last.
        /// </summary>
        private string GetDefaultCompressedName() {
            string name = ArchivePath + ".zipped";
            if (!targetFileName.Equals("")) name = targetFileName;
            else if (ArchivePath.Length > 4) {
                string lower = ArchivePath.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (lower.EndsWith(".gz", StringComparison.Ordinal)) name = StringUtils.ms(ArchivePath, 0, ArchivePath.Length - 3);
            }
            return GetFileNamePart(name);
        }

        /// <summary>
        /// originalFileName wins. Otherwise the ".gz" branch adds "." plus entryIndex only after
        /// the first entry. The fallback embeds the index, so "a.bin" at entry 0 gives
        /// "a.bin.0.unzipped" before GetFileNamePart.
        /// </summary>
        private string GetDefaultExtractedName() {
            string name = ArchivePath + "." + entryIndex.ToString() + ".unzipped";
            if (!originalFileName.Equals("")) name = originalFileName;
            else if (ArchivePath.Length > 4) {
                string lower = ArchivePath.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (lower.EndsWith(".gz", StringComparison.Ordinal)) name = StringUtils.ms(ArchivePath, 0, ArchivePath.Length - 3) + (entryIndex > 0 ? "." + entryIndex.ToString() : "");
            }
            name = GetFileNamePart(name);
            return name;
        }

        private async System.Threading.Tasks.Task DecompressUnixAsync() {

            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }
            // This check ignores InputStream, so a caller stream alone does not pass it even
            // though the source chosen below prefers it.
            if(ArchivePath.Equals("") && (archiveBytes == null || archiveBytes.Length == 0)) {
                Fail(119, "A valid archive filename must be specified.");
            }

            // A State other than 1 triggers a header read, which derives targetFileName from
            // ArchivePath.
            if (this.State != 1) await GetCompression();

            ByteStream source = null;
            ByteStream output = null;
            bool closeSource = true;

            try {
                if (base.InputStream != null) {
                    source = base.InputStream;
                    closeSource = base.CloseStreamAfterExtract;
                }
                else if (!(ArchivePath.Equals(""))) {
                    source = new FileInputStream(ArchivePath);
                }
                else {
                    source = new ByteSource(archiveBytes);
                }
                // Any I/O error opening the source or the output is reported as 119 "not found",
                // even when the output file was the one that failed.
                output = new ArchiveOutputStream(BaseDirectory + targetFileName);
            }
            catch (System.IO.IOException) {
                throw new ArchiveException(119, "Archive file " + ArchivePath + " was not found.");
            }

            try {
                try {
                    // We set the entry size here right before we read it to give BytesRead more accuracy.
                    TotalBytes = source.Vq();
                } catch(Exception tse) {
                    TotalBytes = 0;
                }
                
                // I/O errors while decoding are wrapped in ArchiveException; the finally always
                // closes the output, and closes the source only when closeSource allows it.
                await LzwDecoder.DecompressAsync(source, output, Listener, TotalBytes);
            } catch (System.IO.IOException ie) {
                throw new ArchiveException((Exception)ie);
            } finally {
                try {
                    //We can't close an externally-provided stream.
                    if (closeSource && source != null) {
                        source.VF();
                    }
                    if (output != null) {
                        output.VF();
                    }
                } catch (System.IO.IOException) {}
            }
      }

        /// <summary>
        /// Blocking twin of DecompressUnixAsync using IsStreamingEnabled for the header and
        /// LzwDecoder.Decompress.
        /// </summary>
        private void DecompressUnix() {

            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }
            if(ArchivePath.Equals("") && (archiveBytes == null || archiveBytes.Length == 0)) {
                Fail(119, "A valid archive filename must be specified.");
            }

            if (this.State != 1) this.IsStreamingEnabled();

            ByteStream source = null;
            ByteStream output = null;
            bool closeSource = true;

            try {
                if (base.InputStream != null) {
                    source = base.InputStream;
                    closeSource = base.CloseStreamAfterExtract;
                }
                else if (!(ArchivePath.Equals(""))) {
                    source = new FileInputStream(ArchivePath);
                }
                else {
                    source = new ByteSource(archiveBytes);
                }
                output = new ArchiveOutputStream(BaseDirectory + targetFileName);
            }
            catch (System.IO.IOException) {
                throw new ArchiveException(119, "Archive file " + ArchivePath + " was not found.");
            }

            try {
                try {
                    // We set the entry size here right before we read it to give BytesRead more accuracy.
                    TotalBytes = source.Vq();
                } catch(Exception tse) {
                    TotalBytes = 0;
                }
                
                LzwDecoder.Decompress(source, output, Listener, TotalBytes);
            } catch (System.IO.IOException ie) {
                throw new ArchiveException((Exception)ie);
            } finally {
                try {
                    //We can't close an externally-provided stream.
                    if (closeSource && source != null) {
                        source.VF();
                    }
                    if (output != null) {
                        output.VF();
                    }
                } catch (System.IO.IOException) {}
            }
      }

        /// <summary>
        /// Appends another compressed member to the file at ArchivePath. The LZW format is refused
        /// with 702, then in-memory archives with 121, a missing path with 119 and a busy state
        /// with 125, in that order.
        /// </summary>
        public async System.Threading.Tasks.Task AppendAsync() {
            if (archiveFormat == 1) {
                throw new ArchiveException(702, "Append is not supported by the UnixCompress compression method.");
            }
            if (archiveBytes != null && archiveBytes.Length != 0) {
                Fail(121, "Append not supported for in-memory archives.");
            }
            if (ArchivePath.Length == 0) {
                Fail(119, "A valid archive filename must be specified.");
            }
            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }

            bool[] flags = new bool[1];
            RequestDecision(0, flags);
            if(flags[0]) {
                return;
            }

            ByteStream outs = null;
            CompressionWriter comp = null;
            ByteStream source = inputSource;

            try {
                BytesDone = 0;
                // We must not overwrite the compressed file with the uncompressed file. Compare the full pathnames.
                if(!ArchivePath.Equals("")) {
                    string archiveFullPath = new ArchiveFile(ArchivePath).G();
                    string sourceFullPath = source == null ? new ArchiveFile(this.targetFileName).G() : "";
                    if(archiveFullPath.Equals(sourceFullPath)) {
                        Fail(112, "File cannot be compressed to itself.");
                    }
                    archiveFullPath = null;
                    sourceFullPath = null;
                }

                if(source == null) {
                    TotalBytes = new ArchiveFile(targetFileName).b();
                } else {
                    try {
                        TotalBytes = source.Vq();
                    } catch (Exception eentry) {
                        TotalBytes = 0;
                    }
                }

                State = 2;

                // Recorded before opening in append mode so an aborted append can be undone; -1
                // means the file did not exist.
                long originalLength = new ArchiveFile(ArchivePath).o() ? new ArchiveFile(ArchivePath).b() : -1;

                // The second argument opens the file for appending, so existing members are kept
                // and the new one follows them.
                outs = ArchivePath.Equals("") ? null : new ArchiveOutputStream(ArchivePath, true);

                comp = new CompressionWriter(outs, TextEncoding, StreamingEnabled ? this : null);

                if (source == null) {
                    source = new FileInputStream(targetFileName);
                }
                if(originalFileName.Equals("")) {
                    originalFileName = GetDefaultCompressedName();
                }

                comp.a(fileComment);
                comp.e(originalFileName);

                if(inputSource == null) comp.p(new ArchiveFile(targetFileName).r());
                comp.m(Compression);

                byte[] tempbuf = new byte[ArchiverBase.BufferSize];
                int r;
                // Same copy loop as GetStreamAsync; an abort leaves the last buffer read
                // unwritten.
                while((r = await source.S(tempbuf, 0, ArchiverBase.BufferSize)) > 0 && !Aborted) {
                    BytesDone = BytesDone + r;
                    if(!StreamingEnabled) ReportProgress((byte[])null, 0, ArchivePath, BytesDone);
                    await comp.BR(tempbuf, 0, r);
                    await BO(0);
                }
                source.VF();
                comp.VF();
                // outs is always opened here, so it is always closed; the append path ignores
                // OutputStream.
                outs.VF();

                // Example: a 1000-byte archive cut short while appending is truncated back to 1000
                // bytes. A file the append created is deleted instead.
                if(Aborted && DeleteOnAbort) {
                    // We didn't write the new member successfully, so remove it since it might be corrupt.
                    if (originalLength < 0) new ArchiveFile(ArchivePath).I();
                    else using (System.IO.FileStream fs = new System.IO.FileStream(ArchivePath, System.IO.FileMode.Open)) fs.SetLength(originalLength);
                    Aborted = false;
                }

                State = 1;
                ReportStatus(0);
                tempbuf = null;
            } catch (Exception e) {
                try {
                    if(source != null) source.VF();
                    if(comp != null) comp.VF();
                    if(outs != null) outs.VF();
                    if(reader != null) reader.VF();
                } catch (Exception ee) {}
                finally {
                    ThrowError(e);
                }
            } finally {
                this.State = 1;
            }
        }

        #endregion

        #region ArchiverBase overrides

        /// <summary>
        /// Closes and drops the reader. Any exception from the close is wrapped in
        /// ArchiveException, and the field is set to null in finally either way.
        /// </summary>
        protected internal override void ExecuteCore() {
            if (reader != null) {
                try {
                    reader.VF();
                } catch (System.Exception e) {
                    throw new ArchiveException(e);
                }
                finally {
                    reader = null;
                }
            }
        }
        #endregion ArchiverBase overrides
    }  // CompressionArchive
}    // namespace
#pragma warning restore 1591
