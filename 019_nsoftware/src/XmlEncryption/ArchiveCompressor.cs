/*
 * Compresses one input (a supplied stream, or else the file at the entry path) into an archive
 * file or stream, and extracts archive data one entry at a time into output names built from a
 * base path. Both directions share the inherited ArchivePath/InputStream settings and a
 * decompressor that is created on demand and dropped whenever the archive path or stream changes.
 * Extraction first runs an open step (GetHashAlgorithm or OpenArchive), then one DecompressAsync
 * or DecompressCore call per entry, with entryIndex counting entries. State is 2 while compressing
 * and 3 while extracting, then returns to 1, or to 0 when IsArchiveOpen still reports true after
 * an extraction.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace XmlEncryption {
    internal sealed class ArchiveCompressor : ArchiverBase, IProgressListener {
        /// <summary>
        /// Count of entries extracted from the current decompressor. It is passed to
        /// RequestDecision, prefixes output names after the first entry, and goes back to 0
        /// whenever EnsureDecompressor builds a new decompressor.
        /// </summary>
        private int entryIndex = 0;
        /// <summary>
        /// Handed to the EEh encoder in CompressAsync; the BlockSize option sets it and
        /// IsStreamingEnabled resets it.
        /// </summary>
        private int blockSize = 9;
        /// <summary>
        /// Records that the open step has run for the current decompressor, so
        /// GetHashAlgorithm/OpenArchive do it once; every extraction attempt clears it again in its
        /// finally block.
        /// </summary>
        private bool archiveOpened = false;
        /// <summary>
        /// When true, entries after the first are extracted with the merge flag set and get no
        /// index prefix on their names.
        /// </summary>
        private bool mergeExtractedData = false;
        /// <summary>
        /// File read when no input stream is set; during extraction it temporarily holds the output
        /// name so the listener can see and change it.
        /// </summary>
        private string sourcePath = "";
        private string basePath = "";
        private ByteStream inputSource = null;
        /// <summary>
        /// Null means no archive is open; EnsureDecompressor creates it and ExecuteCore or a
        /// failure discards it.
        /// </summary>
        private NoChecksumStream decompressor = null;
        private byte[] defaultData = Constants.ajx;
        /// <summary>
        /// The listener is kept only if it implements IArchiveListener; any other object is
        /// silently ignored.
        /// </summary>
        public ArchiveCompressor(object listener, object context) : base(context) {
            if (listener is IArchiveListener) {
                Listener=(IArchiveListener)(listener);
            }
        }
        /// <summary>
        /// Each known option acts as a getter when option.b() is true, returning the current value
        /// as text, or otherwise as a setter returning an empty string; unknown names fall through
        /// to the base class.
        /// </summary>
        protected internal override async Task<string> HandleOptionAsync(PropertyRequest option) {
           if (option.p("writetoprogressevent")) {
              if(option.b()) {
                 return base.IsStreamingEnabled().ToString();
              } else {
                 SetStreamingEnabled(option.c());
                 return "";
              }
           }
           else if (option.p("BlockSize")) {
              if(option.b()) {
                 return blockSize.ToString();
              } else {
                 blockSize = option.o();
                 return "";
              }
           }
           else if (option.p("MergeExtractedData")) {
              if(option.b()) {
                 return mergeExtractedData.ToString();
              } else {
                 mergeExtractedData = option.c();
                 return "";
              }
           }
           else return await (base.HandleOptionAsync(option));
        }
        public void SetEntryName(string name) {
            // Renaming is refused while State is 2, the value CompressAsync holds during writing.
            if (State == 2)
                Fail(125, "Component is busy.");
            sourcePath = ToNativeSeparators(name);
        }
        public async Task SetInputAsync(ByteStream stream) {
            inputSource=stream;
        }
        public override void SetArchivePath(string path) {
            // Resetting the decompressor forces the next extraction to reopen from the new path.
            base.SetArchivePath(path);
            ExecuteCore();
        }
        public override async Task SetStreamAsync(ByteStream stream) {
            // Dropping the old decompressor ensures extraction reads from the newly assigned
            // stream.
            InputStream = stream;
            ExecuteCore();
        }
        public override void SetStream(ByteStream stream) {
            InputStream = stream;
            ExecuteCore();
        }
        public void SetBasePath(string path) {
            basePath = ToNativeSeparators(path);
            // The separator check runs on the unconverted path, which works because
            // EndsWithSeparator accepts both '/' and '\\'; e.g. "out" becomes "out" plus the
            // native separator, while "" stays empty.
            if (!path.Equals("") && !EndsWithSeparator(path))
                basePath += DirectorySeparatorChar.ToString();
        }
        public async Task GetCompression() {
            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }
            Aborted = false;
            // Passing false means CheckOutputFile may prepare a new output file and
            // ArchiveOutputStream is opened without append.
            await(CompressAsync(false));
        }
        public async Task GetStreamAsync() {
            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }
            Aborted = false;
            // Passing true skips the output-file preparation and opens the archive for appending.
            await(CompressAsync(true));
        }
        public async Task FinishAsync() {
            ((Constants)this).G();
            EnsureDecompressor();
            ((Constants)this).G();
            Aborted = false;

            // Opens and then extracts entry after entry until IsArchiveOpen reports false; errors
            // from the final close are swallowed.
            while (this.IsArchiveOpen()) {
                await (GetHashAlgorithm());
                await (IsBusy());
            }

            try {
                if (decompressor != null) decompressor.VF();
            } catch (Exception) {
            }
        }
        public async Task IsBusy() {
            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }
            Aborted = false;
            // One full async extraction: the open step, then a single entry.
            await(GetHashAlgorithm());
            await(DecompressAsync());

            // State 0 signals more to read; otherwise the decompressor is closed and State becomes
            // 1.
            if (this.IsArchiveOpen()) {
                State = 0;
            } else {
                State = 1;
                if (decompressor != null) decompressor.VF();
            }
        }
        public void GetArchivePath() {
            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }

            Aborted = false; 
            // Synchronous counterpart of IsBusy, using OpenArchive and DecompressCore.
            OpenArchive();
            DecompressCore();
            
            if (this.IsArchiveOpen()) {
                State = 0;
            } else {
                State = 1;
                if (decompressor != null) decompressor.VF();
            }
            
        }
        public async Task IsStreamingEnabled() {
            // Clearing the archive path also runs ExecuteCore, so any open decompressor is closed
            // before the fields are reset.
            SetArchivePath("");
            SetOverwriteAll(false);
            SetStreamingEnabled(false);
            SetBasePath("");
            SetEncoding("");
            Aborted = false;
            archiveOpened = false;
            entryIndex = 0;
            inputSource = null;
            sourcePath = "";
            blockSize = 9;
            defaultData = Constants.ajx;
        }
        /// <summary>
        /// Closes and forgets the decompressor. Close failures are rethrown as ArchiveException,
        /// but the finally block still nulls the field.
        /// </summary>
        protected internal override void ExecuteCore() {
            if (decompressor != null) {
                try {
                    decompressor.VF();
                } catch (Exception ex) {
                    throw new ArchiveException(ex);
                } finally {
                    decompressor = null;
                }
            }
        }
        
        public bool IsArchiveOpen() {
            try {
                // A missing source (no stream and an empty path) leaves decompressor null, so this
                // returns false instead of throwing.
                EnsureDecompressor();
            } catch (ArchiveException ex) {
                //Do nothing, we're just checking for emptiness.
            }

            return (decompressor == null ? false : decompressor.k());
        }
        public async Task GetHashAlgorithm() {
            if (base.IsBusy()) {
                Fail(125, "Component is busy.");
            }
            // Extraction needs either a stream or a non-empty archive path; otherwise error 119 is
            // raised.
            if (InputStream == null && ArchivePath.Equals("")) {
                Fail(119, "A valid archive filename must be specified.");
            }

            if (!archiveOpened) {
                try {
                    EnsureDecompressor();
                    if (IsArchiveOpen()) decompressor.c();
                    archiveOpened = true;
                } catch (ArchiveException ex) {
                    if (decompressor != null) {
                        // Only a decompressor built over ArchivePath is closed; one wrapping the
                        // caller's InputStream is just dropped, leaving that stream open.
                        if (InputStream == null) decompressor.VF();
                        decompressor = null;
                    }
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Same steps as GetHashAlgorithm, used by the synchronous extraction path.
        /// </summary>
        public void OpenArchive() {
            if(base.IsBusy()) {
               Fail(125, "Component is busy.");
            }
            if (InputStream == null && ArchivePath.Equals("")) {
                Fail(119, "A valid archive filename must be specified.");
            }

            if (!archiveOpened) {
               try {
                  EnsureDecompressor();
                   if (IsArchiveOpen()) decompressor.c();
                   archiveOpened = true;
               } catch (ArchiveException ex) {
                   if (decompressor != null) {
                       if (InputStream == null) decompressor.VF();
                       decompressor = null;
                   }
                   throw ex;
               }
            }
        }

        public void WriteBuffer(byte[] buffer, int offset, int count) {
            // Forwards the bytes and count to ReportProgress together with the archive path and
            // running BytesDone. It is reached when this object was handed to EEh as its listener.
            ReportProgress(buffer, count, ArchivePath, BytesDone);
        }


        private async Task CompressAsync( bool append) {
            BytesDone = 0;
            ByteStream input=inputSource;
            ByteStream output;
            EEh encoder;

            output = OutputStream;
            encoder = null;

            try {
                bool[] skip = new bool[1];
                // A listener that sets skip[0] stops compression before any file is checked or
                // opened.
                RequestDecision(0, skip);
                if (skip[0])  {return;}
                
                CheckOutputFile(append);

                // Without a supplied stream, the file at sourcePath is read.
                if (input==null) {input=new FileInputStream(sourcePath);}
                TotalBytes = input.Vq();
                State = 2;

                // An explicit OutputStream wins; otherwise the archive path is opened, honouring
                // append, and an empty path leaves output null.
                if (output == null) {
                    output = ArchivePath.Equals("") ? ((ByteStream)null) : new ArchiveOutputStream(ArchivePath, append);
                }

                // With streaming on, this object receives the encoder output; otherwise progress
                // is reported once per read below.
                encoder = new EEh(output, blockSize, StreamingEnabled ? this : (IProgressListener)null);
                byte[] buffer = new byte[ArchiverBase.BufferSize];
                while(true) {
                    int n = await(input.S(buffer, 0, ArchiverBase.BufferSize));
                    // The loop stops at end of input (n <= 0) or once Aborted is set, and the
                    // partial data still gets flushed by encoder.c().
                    if (!((n > 0) & !Aborted)) {break;}
                    BytesDone=BytesDone + n;

                    if (!StreamingEnabled) {ReportProgress(null, 0, ArchivePath, BytesDone);}
                    encoder.S(buffer, 0, n);
                    await(BO(0));
                }

                input.VF();
                encoder.c();
                // Output is closed only when it was opened here or when CloseStreamAfterCompress
                // asks for it.
                if (OutputStream == null || CloseStreamAfterCompress) {
                    if (output != null) output.VF();
                }

                // Aborted is cleared only in this DeleteOnAbort case, after ArchiveFile.I() runs
                // on the archive path.
                if(Aborted == true && DeleteOnAbort == true) {
                   (new ArchiveFile(ArchivePath)).I();
                   Aborted = false;
                }

                ReportStatus(0);
                await(BO(0));
            } catch (Exception ex) {
                // Cleanup failures are ignored so that ThrowError reports the original exception;
                // the finally block then puts State back to 1.
                try {
                    if (input != null) { input.VF(); }
                    if (output != null) { output.VF(); }
                    if (encoder != null) { encoder.c(); }
                } catch (Exception ex0) {
                    //Absorb exceptions from cleanup.
                }

                ThrowError(ex);
            } finally {
                State = 1;
            }
        }
        private void DecompressCore() {
            if (InputStream == null && ArchivePath.Equals("")) {
                Fail(119, "A valid archive stream or filename must be specified.");
            }

            // sourcePath is borrowed to show the listener the proposed output name, and the
            // finally block restores it.
            string previousSource = sourcePath;
            string entryName = BuildOutputName();
            sourcePath = entryName;

            try {
                BytesDone = 0;

                EnsureDecompressor();
                TotalBytes = decompressor.f();
                if (IsArchiveOpen()) {
                    decompressor.X(false);
                }

                State = 3;
                bool[] skip = new bool[1];
                string requestedName = sourcePath;
                RequestDecision(entryIndex, skip);
                // If the listener changed sourcePath, which StringUtils.si detects against the
                // requested name, the output name is rebuilt from the new value.
                if (!StringUtils.si(sourcePath, requestedName)) { entryName = BuildOutputName(); }
                bool skipped = skip[0];
                if (skipped) {
                    SkipRemaining();
                } else {
                    long modified = DosTimeConverter.n(DateTime.Now.Ticks);
                    // The merge flag is set only for entries after the first when
                    // mergeExtractedData is on. A false result from ExtractEntry also drains the
                    // entry through SkipRemaining.
                    if (!ExtractEntry(entryName, entryName, decompressor, modified, 0, entryIndex != 0 && mergeExtractedData, null)) SkipRemaining();
                }

                if (!Aborted && !skipped) {
                    ReportStatus(entryIndex);
                    H(0);
                }

                // Reached only on success, so a failed entry does not advance the numbering.
                entryIndex++;
            } catch (Exception ex) {
                try {
                    if (decompressor != null) decompressor.VF();
                    decompressor = null;
                } catch (Exception ex0) {}

                ThrowError(ex);
            } finally {
                // Clearing archiveOpened makes the next extraction repeat the open step.
                sourcePath = previousSource;
                State = 1;
                archiveOpened = false;
            }
        }
        /// <summary>
        /// Async twin of DecompressCore with identical steps, except that it awaits
        /// ExtractEntryAsync and BO.
        /// </summary>
        private async Task DecompressAsync() {
            if(InputStream==null && ArchivePath.Equals("")) {
                Fail(119, "A valid archive stream or filename must be specified.");
            }

            String previousSource = sourcePath;
            string entryName = BuildOutputName();
            sourcePath = entryName;

            try {
                BytesDone = 0;

                EnsureDecompressor();
                TotalBytes = decompressor.f();
                if(IsArchiveOpen()) {
                    decompressor.X(false);
                }

                State = 3;
                bool[] skip = new bool[1];
                string requestedName=sourcePath;
                RequestDecision(entryIndex, skip);
                if (!StringUtils.si(sourcePath, requestedName)) { entryName = BuildOutputName(); }
                bool skipped = skip[0];
                if(skipped) {
                   SkipRemaining();
                } else {
                   long modified = DosTimeConverter.n(DateTime.Now.Ticks);
                   if(!(await(ExtractEntryAsync(entryName, entryName, decompressor, modified, 0, entryIndex!=0 && mergeExtractedData, null)))) SkipRemaining();
                }

                if(!Aborted && !skipped) {
                    ReportStatus(entryIndex);
                    await(BO(0));
                }

                entryIndex++;
            } catch (Exception ex) {
                try {
                    if (decompressor != null) decompressor.VF();
                    decompressor = null;
                } catch (Exception ex0) {}

                ThrowError(ex);
            } finally {
                sourcePath = previousSource;
                State = 1;
                archiveOpened = false;
            }
        }
        
        /// <summary>
        /// Both '/' and '\\' count on every platform; an empty path returns false.
        /// </summary>
        private bool EndsWithSeparator(string path) {
            if (path.Length == 0) return false;
            char last = path[path.Length-1];

            return last == '/' || last == '\\';
        }

        private void CheckOutputFile(bool append) {
            if (!ArchivePath.Equals("")) {
                if (!append) {
                    string[] paths = new string[1];
                    paths[0] = ArchivePath; 
                    // PrepareOutputFile may replace the archive path, so the possibly changed
                    // value is written back.
                    bool prepared = PrepareOutputFile(paths, 0, false);
                    ArchivePath = paths[0];
                }

                string target = new ArchiveFile(ArchivePath).G();
                string source = inputSource == null ? new ArchiveFile(sourcePath).G() : "";
                // When a stream supplies the input, source is "", so the check only fails if the
                // archive's G() value is also empty.
                if (target.Equals(source))
                    Fail(112, "File cannot be compressed to itself.");
            }
        }
        /// <summary>
        /// Calls decompressor.Vg() until it returns -1. This runs whenever an entry is skipped or
        /// ExtractEntry declines it.
        /// </summary>
        private void SkipRemaining() {
            if (decompressor != null) {
                while(true) {
                    if(decompressor.Vg()==-1) {break;}
                }
            }
        }
        private void EnsureDecompressor() {
            if (decompressor == null) {
               try {
                  // A caller's InputStream takes precedence over ArchivePath; with neither set,
                  // decompressor stays null.
                  if (this.InputStream != null) {
                     decompressor = new NoChecksumStream(this.InputStream);
                     decompressor.Y(base.CloseStreamAfterExtract);
                  } else if (ArchivePath.Length > 0) {
                     ArchiveFile archiveFile = new ArchiveFile(ArchivePath);
                     decompressor = new NoChecksumStream((ByteStream)(new FileInputStream(ArchivePath)), archiveFile.b());
                  }
               } catch (System.IO.IOException ex) {
                  try { if (decompressor != null) { decompressor.VF();} } catch (Exception ex0) {}

                  throw new ArchiveException((Exception)ex);
               }

               // A fresh decompressor restarts entry numbering and requires a new open step.
               entryIndex=0;
               archiveOpened = false;
            }
        }

        private string BuildOutputName() {
            // Examples: base "out/" with an empty entry path and archive "logs.bz2" gives
            // "out/logs" for entry 0 and "out/2_logs" for entry 2 without merging; no base path
            // with entry "a.txt" gives "a.txt".
            if(basePath.Length == 0 && sourcePath.Length == 0) return "";

            string name="";

            if(basePath.Length > 0) {
                // The base directory chain is created as a side effect of naming.
                CreateParentDirectories(basePath);
                name = basePath;
            }

            string parentPath=GetParentPath(sourcePath);
            if (basePath.Length == 0 && sourcePath.Length > 0) {
                name = name + sourcePath;
            } else {
                bool noParent=(parentPath.Length==0 && sourcePath.Length > 0);
                // The file name comes from sourcePath only when it has no parent part; otherwise
                // the archive path supplies it.
                string fileName=GetFileNamePart(noParent ? sourcePath : ArchivePath);
                // A trailing ".bz2" in any letter case is removed, e.g. "Data.BZ2" becomes "Data".
                if(fileName.ToLower(CultureInfo.InvariantCulture).EndsWith(".bz2", StringComparison.Ordinal)) {
                    fileName = StringUtils.ms(fileName, 0, fileName.Length - 4);
                }

                if(entryIndex > 0 && !noParent && !mergeExtractedData) {
                    name = name + entryIndex.ToString() + "_";
                }

                name = name + fileName;
            }

            // An empty result, possible when only a base path is set and no archive name is
            // available, falls back to "noname".
            if(name.Length == 0) name = "noname";

            return name;
        }

    }

}
