/*
 * Decides which archive entries to extract and runs the extraction, in both a blocking and an
 * async form, leaving the per-entry work to a subclass. `entries` (each cast to TarEntryHeader)
 * and the parallel `entrySelected` flags are the shared state. ExtractCore/ExtractCoreAsync reset
 * the byte counters, optionally select entries by pattern and sum TotalBytes, then ExtractSelected
 * loops over the entries and calls the abstract ExtractEntry for each entry that is not skipped.
 * ExtractMatchingAsync → ProcessPattern → CollectMatches/CollectEntries walks the file system and
 * appends new entries for paths matching '|'-separated patterns. Most setters refuse to run while
 * IsBusy() is true.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace XmlEncryption
{
	internal abstract class ArchiveExtractor : ArchiverBase {
        /* Fields */
        protected internal String rootFolder = "";
        /// <summary>
        /// Every element is cast to TarEntryHeader wherever it is read, so AddEntry overrides must
        /// add that type or a subclass.
        /// </summary>
        protected internal EntryList entries = new EntryList();
        /// <summary>
        /// Indexed in step with entries. It is replaced only when shorter than entries and never
        /// shrunk, so it can be longer than the current entry count.
        /// </summary>
        protected internal bool[] entrySelected = new bool[0];
        /// <summary>
        /// A '|'-separated list of patterns. ShouldExtract and ExtractCore treat a match against it
        /// as a reason to leave an entry out.
        /// </summary>
        protected internal String filePattern = "";
        /// <summary>
        /// Bit mask over an entry's GetUserId value (H=0x2, S=0x4, A=0x20, R=0x1). An entry sharing
        /// any bit with it is skipped.
        /// </summary>
        protected internal int attributeFilter = 0;
        protected internal bool recurseSubfolders;
        /// <summary>
        /// When true, ExtractSelected extracts each entry under its bare file name and restores the
        /// full link name afterwards.
        /// </summary>
        private bool extractFilesOnly = false;

        /* Protected abstract methods */
        protected internal abstract void ExtractEntry(int i);
        protected internal abstract Task ExtractEntryAsync(int i);
        public abstract Task OpenAsync();
        public abstract void CloseStream();
        public abstract Task PrepareAsync();
        public abstract void Stop();
        /// <summary>
        /// ExtractCore calls BeginExtraction before computing totals and EndExtraction after the
        /// entry loop. ExtractCoreAsync uses PrepareAsync/FinishAsync at the start instead but
        /// still finishes with EndExtraction.
        /// </summary>
        protected internal abstract void BeginExtraction();
        protected internal abstract Task FinishAsync();
        protected internal abstract void EndExtraction();

        /* Public and internal methods */
        /* Constructors */
        public ArchiveExtractor(Object i) : base(i) {
            // These are the same defaults that Reset2 and ResetAsync restore through
            // SetQuiet(true) and SetRecurseSubfolders(true).
            this.ConfirmOverwrite = true;
            this.recurseSubfolders = true;
        }

        public virtual EntryList GetEntries() {
            return entries;
        }

        public override void SetArchivePath(String i) {
            if (IsBusy()) Fail(125, "Component is busy.");
            try {
                // Sets every current entry's stored and real sizes to -1 before the path changes.
                // An IOException from here, Reset or the base setter is passed to ThrowError.
                this.GetTotalBytes();
                Reset();
                base.SetArchivePath(i);
            } catch (IOException z) {
                this.ThrowError((Exception) z);
            }
        }

        /// <summary>
        /// Computes no total. It only writes -1L into both size fields of each entry and does
        /// nothing when there are no entries.
        /// </summary>
        protected internal void GetTotalBytes() {
            for (int i = 0; i < entries.Count; i++) {
                ((TarEntryHeader) entries[i]).SetStoredSize(-1L);
                ((TarEntryHeader) entries[i]).SetRealSize(-1L);
            }
        }

        public void FilePattern(String i) {
            if (IsBusy()) Fail(125, "Component is busy.");
            filePattern = i;
        }

        private void SetAttributeFilter(int i) {
            if (IsBusy()) Fail(125, "Component is busy.");
            attributeFilter = i;
        }

        /// <summary>
        /// First tries the numeric or encoded form through AttributeCode.Parse. Any exception from
        /// that falls through to letter parsing, e.g. "hr" → "HR" → 0x2|0x1 = 0x3. Letters other
        /// than H, S, A and R are ignored, so an empty or unmatched string clears the filter to 0.
        /// </summary>
        private void ParseExcludedAttributes(String i) {
            try {
                int z = AttributeCode.Parse(i);
                SetAttributeFilter(z);
                return;
            } catch (Exception e) {
            }
            
            int y = 0;
            i = i.ToUpper(CultureInfo.InvariantCulture);
            if (!(i.IndexOf('H') == -1)) {
                y |= 0x2;
            }
            if (!(i.IndexOf('S') == -1)) {
                y |= 0x4;
            }
            if (!(i.IndexOf('A') == -1)) {
                y |= 0x20;
            }
            if (!(i.IndexOf('R') == -1)) {
                y |= 0x1;
            }
            SetAttributeFilter(y);
        }

        /// <summary>
        /// Inverse of the letter parsing, always in the order H, S, A, R. For example 0x23 gives
        /// "HAR". Bits outside these four are not shown.
        /// </summary>
        public String ExcludedAttributes() {
            String i = "";
            if ((attributeFilter & 0x2) == 0x2) {
                i += "H";
            }
            if ((attributeFilter & 0x4) == 0x4) {
                i += "S";
            }
            if ((attributeFilter & 0x20) == 0x20) {
                i += "A";
            }
            if ((attributeFilter & 0x1) == 0x1) {
                i += "R";
            }
            return i;
        }

        /// <summary>
        /// Runs synchronously and returns the extractFilesOnly flag. HandleOptionAsync uses it to
        /// read the "ExtractFilesOnly" option.
        /// </summary>
        public bool GetStreamAsync() {
            return extractFilesOnly;
        }

        public void ExtractFilesOnly(bool i) {
            extractFilesOnly = i;
        }

        /// <summary>
        /// Stores the argument straight into ConfirmOverwrite.
        /// </summary>
        public void SetQuiet(bool i) {
            this.ConfirmOverwrite = i;
        }

        /// <summary>
        /// Also controls whether CollectMatches descends into subdirectories and whether
        /// ProcessPattern recurses for literal paths.
        /// </summary>
        public void SetRecurseSubfolders(bool i) {
            if (IsBusy()) Fail(125, "Component is busy.");
            this.recurseSubfolders = i;
        }

        public bool GetStream() {
            return this.recurseSubfolders;
        }

        /// <summary>
        /// Root folder is prefixed to entry names in WriteEntry and IsWithinRootFolder, so a
        /// trailing separator is appended. For example, "out" becomes "out" plus the platform
        /// separator, while "" stays empty so that no prefix is added.
        /// </summary>
        public virtual void SetRootFolder(String i) {
            rootFolder = this.ToNativeSeparators(i);
            if (!i.Equals("") && !EndsWithSeparator(i)) rootFolder += ArchiverBase.DirectorySeparatorChar;
        }

        /// <summary>
        /// Handles three option names itself and passes any other to the base class. A get returns
        /// the value as a string, and a set returns "".
        /// </summary>
        protected internal override async Task<String> HandleOptionAsync(PropertyRequest i) {
            String y = "";
            if (i.Is("excludedattributes")) {
                if (i.IsGet()) {
                    y = this.ExcludedAttributes();
                } else {
                    ParseExcludedAttributes(i.GetValue());
                }
            } else if (i.Is("GuiAvailable")) {
                if (i.IsGet()) {
                    y = this.IsGuiAvailable().ToString();
                } else {
                    SetGuiAvailable(i.GetBoolValue());
                }
            } else if (i.Is("ExtractFilesOnly")) {
                if (i.IsGet()) {
                    y = this.GetStreamAsync().ToString();
                } else {
                    ExtractFilesOnly(i.GetBoolValue());
                }
            } else {
                String z = await base.HandleOptionAsync(i);
                y = z;
            }
            return y;
        }

        /// <summary>
        /// When writing to disk without an output stream (ae null) and with a non-empty name, the
        /// name is prefixed with rootFolder and its parent directories are created first. If the
        /// target already exists as a directory, the entry must be a directory entry (y ends in
        /// "/"), or error 112 is thrown. In that case only its modification time may be set and
        /// true is returned without calling ExtractEntry.
        /// </summary>
        protected internal bool WriteEntry(String i, String y, ByteStream z, long aa, int ad, ByteStream ae) {
            if (!i.Equals("") && WriteToFile && ae == null) {
                i = rootFolder + i;
                CreateParentDirectories(i);
                if (IsDirectoryPath(i)) {
                    if (!y.EndsWith("/", StringComparison.Ordinal)) {
                        throw new ArchiveException(112, "Can't write file " + i + ": a directory of that name already exists.");
                    }
                    if (PreserveModifiedTime) new ArchiveFile(i).SetLastModified(aa);
                    return true;
                }
            }
            // Delegates the write to the seven-argument ExtractEntry overload with its flag set to
            // false. An IOException goes to ThrowError and yields false.
            try {
                return ExtractEntry(i, y, z, aa, ad, false, ae);
            } catch (IOException v) {
                this.ThrowError((Exception) v);
                return false;
            }
        }

        /// <summary>
        /// Async mirror of WriteEntry, with the same directory check, error 112 and IOException
        /// handling.
        /// </summary>
        protected internal async Task<bool> WriteEntryAsync(String i, String y, ByteStream z, long aa, int ad, ByteStream ae) {
            if (!i.Equals("") && WriteToFile && ae == null) {
                i = rootFolder + i;
                CreateParentDirectories(i);
                if (IsDirectoryPath(i)) {
                    if (!y.EndsWith("/", StringComparison.Ordinal)) {
                        throw new ArchiveException(112, "Can't write file " + i + ": a directory of that name already exists.");
                    }
                    if (PreserveModifiedTime) new ArchiveFile(i).SetLastModified(aa);
                    return true;
                }
            }
            try {
                return await ExtractEntryAsync(i, y, z, aa, ad, false, ae);
            } catch (IOException v) {
                this.ThrowError((Exception) v);
                return false;
            }
        }

        /// <summary>
        /// A true result means the entry is left out: SelectEntries stores the negation in
        /// entrySelected.
        /// </summary>
        protected internal bool ShouldExtract(int i) {
            // An entry with no link name is never excluded here.
            if (((TarEntryHeader) entries[i]).GetLinkName().Equals("")) return false;
            // The attribute filter is checked before the path tests, so a filtered entry is
            // excluded even if it matches nothing.
            if ((attributeFilter & ((TarEntryHeader) entries[i]).GetUserId()) != 0) return true;
            // Excludes the archive's own file when it appears among the source paths, comparing
            // canonical forms.
            if (!ArchivePath.Equals("")) {
                String v = new ArchiveFile(((TarEntryHeader) entries[i]).GetLinkName()).GetCanonicalPath();
                String y = new ArchiveFile(ArchivePath).GetCanonicalPath();
                if (v.Equals(y)) {
                    return true;
                }
            }
            // Passes true so that parent directories of both the pattern and the path are
            // canonicalized before comparison.
            return this.MatchesAnyPattern(((TarEntryHeader) entries[i]).GetLinkName(), this.filePattern, true);
        }

        /// <summary>
        /// Returns true for an empty path or for a file that cannot be opened (after reporting
        /// error 111). Returns false for stream-backed entries, directories and readable files.
        /// </summary>
        protected internal bool ValidateInput(String i, int y) {
            // A stream-backed entry has no file to name it, so a group (archive) name is required,
            // or error 124 is thrown.
            if (((TarEntryHeader) entries[y]).GetReadStream() != null) {
                if (((TarEntryHeader) entries[y]).GetGroupName().Length == 0) {
                    throw new ArchiveException(124, "Must specify a compressed name when using the InputStream functionality.");
                }
                return false;
            }
            if (i.Equals("")) return true;
            if (new ArchiveFile(i).IsDirectory()) return false;

            try {
                if (CheckForFileLocks) {
                    // FileShare.Read makes the open fail while another handle has the file open
                    // for writing, which turns a locked file into error 111.
                    FileStream v = new FileStream(i, FileMode.Open, FileAccess.Read, FileShare.Read);
                    v.Close();
                } else {
                    FileInputStream file = new FileInputStream(i);
                    file.Close();
                }
            } catch (IOException e) {
                this.ReportError("Could not open file for read.", 111, y, i);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Recomputes the selection and TotalBytes from scratch. It always returns true, and
        /// failures surface as exceptions.
        /// </summary>
        protected internal bool SelectEntries() {
            if (IsBusy()) Fail(125, "Component is busy.");
            Reset();
            BytesDone = 0L;
            TotalBytes = 0L;
            // The array is regrown only when too short, so stale flags past entries.Count are left
            // in place.
            if (entrySelected.Length < entries.Count) entrySelected = new bool[entries.Count];
            for (int y = 0; y < entries.Count; y++) {
                // An entry with no archive name gets the file-name part of its source path, e.g.
                // "dir/a.txt" → "a.txt".
                if (((TarEntryHeader) entries[y]).GetGroupName().Equals("")) ((TarEntryHeader) entries[y]).SetGroupName(GetFileNamePart(((TarEntryHeader) entries[y]).GetLinkName()));

                bool z = ShouldExtract(y);
                entrySelected[y] = (!z);
                if (!z) {
                    // Stream-backed entries are counted by their data length, and the others by
                    // GetRealSize, which is -1 after GetTotalBytes has run.
                    if (((TarEntryHeader) entries[y]).GetReadStream() != null) TotalBytes += ((TarEntryHeader) entries[y]).GetReadStream().Data.Length;
                    else TotalBytes += ((TarEntryHeader) entries[y]).GetRealSize();
                }
            }
            return true;
        }

        protected internal override bool ValidateOutput() {
            if (IsBusy()) Fail(125, "Component is busy.");
            Reset();
            if (!base.ValidateOutput()) return false;
            return this.SelectEntries();
        }

        /// <summary>
        /// The argument chooses selection mode. When false, every entry starts as a candidate. When
        /// true, only entries flagged in entrySelected do. State is 3 during the loop and 1
        /// afterwards.
        /// </summary>
        private void ExtractSelected(bool i) {
            State = 3;
            for (int y = 0; y < this.entries.Count; y++) {
                if (Aborted) {
                    break;
                }
                // A one-element array so that RequestDecision can overwrite the skip flag. For
                // example, with i=true and entrySelected[y]=false, the entry starts as skipped.
                bool[] z = new bool[1] {(!i ? false : !entrySelected[y])};
                // Outside streaming mode, an entry whose path would resolve outside rootFolder is
                // forced to be skipped and reported with code 136 before the decision callback
                // sees it.
                if (!StringUtils.IsNullOrEmpty(this.rootFolder) && !StreamingEnabled) {
                    if (!this.IsWithinRootFolder(y)) {
                        z[0] = true;
                        this.ReportErrorChecked("File has relative path outside the root folder.", 136, y, ((TarEntryHeader) this.entries[y]).GetLinkName(), true);
                    }
                }
                // The decision callback runs after the root-folder check and can still change the
                // skip flag either way.
                this.RequestDecision(y, z);
                if (z[0]) {
                    continue;
                }
                // Entries whose attributes intersect the filter are skipped after the decision,
                // without an error or status report.
                if ((((TarEntryHeader) this.entries[y]).GetUserId() & attributeFilter) != 0)
                    continue;

                this.OnEntryStarting(y);
                String fileToExtract = ((TarEntryHeader) this.entries[y]).GetLinkName();
                try {
                    // The link name is replaced only for the duration of ExtractEntry. The finally
                    // block restores it even when extraction throws.
                    if (this.GetStreamAsync()) {
                        // Any exceptions will be caught below
                        ((TarEntryHeader) this.entries[y]).SetLinkName(GetFileNamePart(((TarEntryHeader) this.entries[y]).GetLinkName()));
                    }
                    this.ExtractEntry(y);
                } catch (ArchiveException e) {
                    // An ArchiveException is reported with State temporarily set to 1, and the
                    // loop then continues with the next entry. Other exceptions propagate out of
                    // the loop.
                    State = 1;
                    this.ReportError(e.GetMessage(), e.GetCode(), y, ((TarEntryHeader) this.entries[y]).GetLinkName());
                    State = 3;
                } finally {
                    ((TarEntryHeader) this.entries[y]).SetLinkName(fileToExtract);
                }
                base.ReportStatus(y);
            }

            State = 1;
        }

        /// <summary>
        /// Async mirror of ExtractSelected, with the same skip order, link-name swap and error
        /// handling around ExtractEntryAsync.
        /// </summary>
        private async Task ExtractSelectedAsync(bool i) {
            State = 3;
            for (int y = 0; y < this.entries.Count; y++) {
                if (Aborted) {
                    break;
                }
                // Same initial skip flag as in the blocking loop: false for every entry when i is
                // false, otherwise the negation of entrySelected[y].
                bool[] z = new bool[1] {(!i ? false : !entrySelected[y])};
                if (!StringUtils.IsNullOrEmpty(this.rootFolder) && !StreamingEnabled) {
                    if (!this.IsWithinRootFolder(y)) {
                        z[0] = true;
                        this.ReportErrorChecked("File has relative path outside the root folder.", 136, y, ((TarEntryHeader) this.entries[y]).GetLinkName(), true);
                    }
                }
                this.RequestDecision(y, z);
                if (z[0]) {
                    continue;
                }
                if ((((TarEntryHeader) this.entries[y]).GetUserId() & attributeFilter) != 0)
                    continue;

                this.OnEntryStarting(y);
                String fileToExtract = ((TarEntryHeader) this.entries[y]).GetLinkName();
                try {
                    // The inner try reports ArchiveException, and the outer finally restores the
                    // link name whatever happens.
                    try {
                        if (this.GetStreamAsync()) {
                            ((TarEntryHeader) this.entries[y]).SetLinkName(GetFileNamePart(((TarEntryHeader) this.entries[y]).GetLinkName()));
                        }
                        await this.ExtractEntryAsync(y);
                    } catch (ArchiveException e) {
                        State = 1;
                        this.ReportError(e.GetMessage(), e.GetCode(), y, ((TarEntryHeader) this.entries[y]).GetLinkName());
                        State = 3;
                    }
                } finally {
                    ((TarEntryHeader) this.entries[y]).SetLinkName(fileToExtract);
                }
                base.ReportStatus(y);
            }

            State = 1;
        }

        /// <summary>
        /// Joins rootFolder and the link name and checks that the canonical result stays under
        /// rootFolder. For example, root "out/" with link "../x" resolves outside it and gives
        /// false. An empty link name always passes.
        /// </summary>
        private bool IsWithinRootFolder(int i) {
            TarEntryHeader y = (TarEntryHeader) this.entries[i];
            String z = y.GetLinkName();
            if (!StringUtils.IsNullOrEmpty(z)) {
                z = rootFolder + z;
                if (!PathStartsWith(rootFolder, z)) return false;
            }
            return true;
        }

        /// <summary>
        /// Same containment test for the archive name, relative to the current directory "."
        /// instead of rootFolder.
        /// </summary>
        protected internal bool IsWithinCurrentFolder(int i) {
            TarEntryHeader z = (TarEntryHeader) entries[i];
            String aa = z.GetGroupName();
            if (!StringUtils.IsNullOrEmpty(aa)) {
                aa = "./" + aa;
                if (!PathStartsWith(".", aa)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Case-insensitivity here follows only the operating system, unlike PathsEqual, which uses
        /// IsCaseSensitive().
        /// </summary>
        public static bool IsCaseInsensitive() {
            return Constants.IsWindows();
        }

        /// <summary>
        /// Compares canonical paths, lower-cased on Windows. Any IOException from canonicalization
        /// yields false.
        /// </summary>
        public static bool PathStartsWith(String i, String y) {
            ArchiveFile z = new ArchiveFile(i);
            ArchiveFile aa = new ArchiveFile(y);
            try {
                String ab = z.GetCanonicalPath();
                String ac = aa.GetCanonicalPath();
                if (IsCaseInsensitive()) {
                    ab = ab.ToLower(CultureInfo.InvariantCulture);
                    ac = ac.ToLower(CultureInfo.InvariantCulture);
                }
                if (ac.Equals(ab)) return true;
                // The separator is appended before the prefix test so that "/a/bc" is not counted
                // as inside "/a/b".
                if (!ab.EndsWith("/", StringComparison.Ordinal) && !ab.EndsWith("\\", StringComparison.Ordinal)) ab += ArchiverBase.DirectorySeparatorChar;
                return ac.StartsWith(ab, StringComparison.Ordinal);
            } catch (IOException v) {
                return false;
            }
        }

        protected internal virtual void OnEntryStarting(int i) {}

        /// <summary>
        /// The flag picks pattern mode. When true, an entry is selected when its archive name
        /// matches y and does not match filePattern, and TotalBytes counts only selected entries.
        /// When false, every entry's real size is counted. Any exception clears entries, resets the
        /// component and is rethrown through ThrowError.
        /// </summary>
        private void ExtractCore(bool i, String y) {
            try {
                Aborted = false;
                if (IsBusy()) Fail(125, "Component is busy.");
                // An extractor not in State 1 is stopped before a new run begins.
                if (State != 1) Stop();
                BeginExtraction();
                BytesDone = 0L;
                TotalBytes = 0L;
                if (i) {
                    if (entrySelected.Length < entries.Count) entrySelected = new bool[entries.Count];
                    for (int z = 0; z < entries.Count; z++) {
                        // Passes false, so archive names are compared as plain strings without
                        // canonicalization.
                        entrySelected[z] = this.MatchesAnyPattern(((TarEntryHeader) entries[z]).GetGroupName(), y, false) && !this.MatchesAnyPattern(((TarEntryHeader) entries[z]).GetGroupName(), filePattern, false);
                        if (entrySelected[z]) {
                            TotalBytes += ((TarEntryHeader) entries[z]).GetRealSize();
                        }
                    }
                } else {
                    for (int aa = 0; aa < entries.Count; aa++) TotalBytes += ((TarEntryHeader) entries[aa]).GetRealSize();
                }
                ExtractSelected(i);
                EndExtraction();
            } catch (Exception v) {
                entries.Clear();
                Reset();
                this.ThrowError(v);
            }
        }

        /// <summary>
        /// Async mirror of ExtractCore. It uses PrepareAsync when State is not 1 and FinishAsync in
        /// place of BeginExtraction.
        /// </summary>
        private async Task ExtractCoreAsync(bool i, String y) {
            try {
                int z = 1;
                Aborted = false;
                if (IsBusy()) Fail(125, "Component is busy.");
                if (State != 1) await PrepareAsync();
                await FinishAsync();
                this.BytesDone = 0L;
                this.TotalBytes = 0L;
                if (i) {
                    if (this.entrySelected.Length < this.entries.Count) this.entrySelected = new bool[this.entries.Count];
                    for (z = 0; z < this.entries.Count; z++) {
                        this.entrySelected[z] = this.MatchesAnyPattern(((TarEntryHeader) this.entries[z]).GetGroupName(), y, false) && !this.MatchesAnyPattern(((TarEntryHeader) this.entries[z]).GetGroupName(), this.filePattern, false);
                        if (this.entrySelected[z]) this.TotalBytes += ((TarEntryHeader) this.entries[z]).GetRealSize();
                    }
                } else {
                    for (z = 0; z < this.entries.Count; z++) this.TotalBytes += ((TarEntryHeader) this.entries[z]).GetRealSize();
                }
                await this.ExtractSelectedAsync(i);
                EndExtraction();
            } catch (Exception v) {
                entries.Clear();
                Reset();
                this.ThrowError(v);
            }
        }

        /// <summary>
        /// Extracts without pattern selection. Entries can still be skipped by the root-folder
        /// check, the decision callback or the attribute filter.
        /// </summary>
        public virtual async Task ExtractCurrentAsync() {
            await this.ExtractCoreAsync(false, "");
        }

        /// <summary>
        /// Blocking counterpart of ExtractCurrentAsync. It runs a full extraction despite its name
        /// and void return.
        /// </summary>
        public virtual void IsStreamingEnabled() {
            this.ExtractCore(false, "");
        }

        /// <summary>
        /// Pattern-mode extraction: the '|'-separated argument selects entries by archive name, and
        /// filePattern excludes them.
        /// </summary>
        public virtual async Task ExtractFilesAsync(String i) {
            await this.ExtractCoreAsync(true, i);
        }

        /// <summary>
        /// Arguments: source path i, archive name y, list z of canonical paths already seen,
        /// optional file object aa with its directory flag ad, and recursion flag ae. The path is
        /// recorded in z so that a later pattern does not add it again.
        /// </summary>
        protected internal void CollectEntries(String i, String y, EntryList z, ArchiveFile aa, bool ad, bool ae) {
            // When no file object is supplied, the directory flag argument is ignored and
            // recomputed from the file system.
            if (aa == null) {
                aa = new ArchiveFile(i);
                ad = aa.IsDirectory();
            }
            String af = aa.GetCanonicalPath();
            if (!this.ArchivePath.Equals("")) {
                String ai = new ArchiveFile(this.ArchivePath).GetCanonicalPath();
                if (af.Equals(ai)) {
                    return;
                }
            }
            bool ag = z.Contains(af);
            // A path already seen is skipped, except a directory being recursed, so that its
            // children are still visited.
            if (ag && !(ad && ae)) {
                return;
            }
            if (!ag) z.Add(af);
            // Files always get an entry, but a directory gets one only when it has a non-empty
            // archive name. For example, recursing "docs" with name "docs" adds "docs/" and then
            // "docs/a.txt".
            if (!ag && (!ad || y.Length > 0)) {
                this.AddEntry();
                if (ad && !EndsWithSeparator(y)) {
                    y = y + "/";
                }
                ((TarEntryHeader) this.entries[this.entries.Count - 1]).SetGroupName(y);
                ((TarEntryHeader) this.entries[this.entries.Count - 1]).SetLinkName(i);
                // The attribute code stored in UserId is what ShouldExtract and ExtractSelected
                // compare with attributeFilter.
                var aj = GetAttributes(aa, ad);
                ((TarEntryHeader) this.entries[this.entries.Count - 1]).SetUserId(new AttributeCode(aj).GetValue());
            }
            if (ad && ae) {
                ArchiveFile ak = aa.GetAbsoluteFile();
                String[] al = ak.List();
                // A directory that cannot be listed (null) just ends the walk for that branch.
                if (al == null) {
                    return;
                }
                // Children get a null file object, so each is checked afresh for being a directory
                // and recursed with the same flag.
                for (int am = 0; am < al.Length; am = am + 1) {
                    String an = AppendSeparator(i) + al[am];
                    String ao = AppendSeparator(y) + al[am];
                    this.CollectEntries(an, ao, z, null, false, ae);
                }
            }
        }

        protected internal virtual void AddEntry() {
            entries.Add(new TarEntryHeader());
        }

        /// <summary>
        /// An empty string stays empty so that top-level children are not given a leading
        /// separator.
        /// </summary>
        static String AppendSeparator(String i) {
            if (i.Length == 0) {
                return "";
            }
            char y = i[i.Length - (int) (1)];
            if (y == ArchiverBase.DirectorySeparatorChar || y == '/') {
                return i;
            }
            return i + ArchiverBase.DirectorySeparatorChar;
        }

        protected internal void CollectMatches(String i, String y, String z, EntryList aa) {
            ArchiveFile ad;
            // Mapping "" to "." also guarantees y is non-empty when its last character is read
            // below.
            if (y.Equals("")) {
                y = ".";
            }
            ad = new ArchiveFile(y).GetAbsoluteFile();
            String[] ae = ad.List();
            String af = "";
            if (ae == null) {
                return;
            }
            for (int am = 0; am < ae.Length; am = am + 1) {
                // Abort is checked before each listed item, and ProcessEvents runs on each
                // iteration of the walk.
                if (this.Aborted) {
                    return;
                }
                this.ProcessEvents(0);
                af = y;
                char an = y[y.Length - (int) (1)];
                if (an != ArchiverBase.DirectorySeparatorChar && an != '/') {
                    af = af + ArchiverBase.DirectorySeparatorChar;
                }
                af = af + ae[am];
                ArchiveFile ao = new ArchiveFile(af);
                bool ap = ao.IsDirectory();
                if (ap) {
                    // Subdirectories are visited only when recursion is on. A directory whose name
                    // matches is added without recursion, and its contents are then filtered by
                    // the same pattern.
                    if (this.recurseSubfolders) {
                        if (this.WildcardMatches(ae[am], i)) {
                            this.CollectEntries(af, z + ae[am] + "/", aa, ao, ap, false);
                        }
                        this.CollectMatches(i, af, z + ae[am] + "/", aa);
                    }
                } else {
                    if (this.WildcardMatches(ae[am], i)) {
                        this.CollectEntries(af, z + ae[am], aa, ao, ap, false);
                    }
                }
            }
        }

        /// <summary>
        /// A literal path is added under its file name, with bracket escapes removed, recursing
        /// into directories per recurseSubfolders. A wildcard pattern splits into its directory and
        /// file-name parts for CollectMatches.
        /// </summary>
        protected internal void ProcessPattern(String i, EntryList y) {
            if (!ContainsWildcard(i)) {
                CollectEntries(UnescapeBrackets(i), GetFileNamePart(UnescapeBrackets(i)), y, null, false, this.recurseSubfolders);
            } else {
                this.CollectMatches(GetFileNamePart(i), this.GetParentPath(i), "", y);
            }
        }

        /// <summary>
        /// Seeds the seen-path list with canonical source paths of existing entries so that
        /// collecting does not add them twice.
        /// </summary>
        private EntryList GetEntryPaths() {
            EntryList i = new EntryList();
            for (int y = 0; y < entries.Count; y++) i.Add(new ArchiveFile(((TarEntryHeader) entries[y]).GetLinkName()).GetCanonicalPath());
            return i;
        }

        /// <summary>
        /// Collects new entries for each trimmed '|'-separated pattern rather than extracting them.
        /// Stopping early on Abort also runs ResetAsync, which clears everything collected.
        /// </summary>
        public async Task ExtractMatchingAsync(String i) {
            DelimitedList z;
            if (IsBusy()) Fail(125, "Component is busy.");
            try {
                Reset();
                EntryList aa = GetEntryPaths();
                z = new DelimitedList(i, "|");
                while (z.HasMoreTokens() && !Aborted) {
                    ProcessPattern(z.NextToken().Trim(), aa);
                }
                if (Aborted) await ResetAsync();
            } catch (IOException y) {
                this.ThrowError((Exception) y);
            }
        }

        /// <summary>
        /// Contains no await, so it finishes synchronously. SetArchivePath("") runs first and fails
        /// with code 125 while busy.
        /// </summary>
        public virtual async Task ResetAsync() {
            SetArchivePath("");
            entries.Clear();

            SetAttributeFilter(0);
            SetOverwriteAll(false);
            SetStreamingEnabled(false);
            FilePattern("");
            SetRootFolder("");
            SetQuiet(true);
            SetRecurseSubfolders(true);

            SetEncoding("");
            Aborted = false;
        }

        /// <summary>
        /// Same steps as ResetAsync, in the same order.
        /// </summary>
        public virtual void Reset2() {
            SetArchivePath("");
            entries.Clear();

            SetAttributeFilter(0);
            SetOverwriteAll(false);
            SetStreamingEnabled(false);
            FilePattern("");
            SetRootFolder("");
            SetQuiet(true);
            SetRecurseSubfolders(true);

            SetEncoding("");
            Aborted = false;
        }


        /// <summary>
        /// The component's settings and entries are reset before the base class disposes.
        /// </summary>
        public override void Dispose (bool cancel) {
            Reset2();
            base.Dispose(cancel);
        }

        /// <summary>
        /// Arguments: path i, '|'-separated patterns y, and canonicalize flag z. Returns true on
        /// the first pattern that matches. With z set, a token whose parent directories cannot be
        /// canonicalized is skipped rather than failing the call.
        /// </summary>
        protected internal bool MatchesAnyPattern(String i, String y, bool z) {
            DelimitedList ad = new DelimitedList(y, "|");
            while (ad.HasMoreTokens()) {
                String ae = ad.NextToken().Trim();
                // Empty tokens, such as those from "a||b" or a trailing '|', are ignored.
                if (ae.Length == 0) {
                    continue;
                }
                if (z) {
                    if (!this.GetParentPath(ae).Equals("")) {
                        try {
                            String am = new ArchiveFile(this.GetParentPath(ae)).GetCanonicalPath();
                            if (!EndsWithSeparator(am)) am += ArchiverBase.DirectorySeparatorChar;
                            ae = am + GetFileNamePart(ae);
                        } catch (System.IO.IOException ex) {
                            continue;
                        }
                    }
                    if (!this.GetParentPath(i).Equals("")) {
                        try {
                            String an = new ArchiveFile(this.GetParentPath(i)).GetCanonicalPath();
                            if (!EndsWithSeparator(an)) an += ArchiverBase.DirectorySeparatorChar;
                            // The canonicalized path replaces i, so later tokens are compared
                            // against the canonical form.
                            i = an + GetFileNamePart(i);
                        } catch (System.IO.IOException ex) {
                            continue;
                        }
                    }
                }
                if (this.PathsEqual(i, ae)) {
                    return true;
                }
                // A pattern ending in a separator matches everything beneath it. For example,
                // "docs/" against "docs/a.txt" compares the first 5 characters and matches. The
                // shorter path "docs" matches when a slash or backslash is appended.
                if (EndsWithSeparator(ae)) {
                    if (!(ae.Length > i.Length)) {
                        if (this.PathsEqual(StringUtils.Substring(i, 0, ae.Length), ae)) {
                            return true;
                        }
                    } else if (!EndsWithSeparator(i)) {
                        if (this.PathsEqual(i + "\\", ae) || this.PathsEqual(i + "/", ae)) {
                            return true;
                        }
                    }
                }
                String ao = GetFileNamePart(ae);
                if (!ao.Equals(ae)) {
                    // A pattern with a directory part matches when the parents are equal, or, with
                    // recursion and a wildcard, when the path's parent starts with the pattern's
                    // parent. Only the file-name parts are then wildcard-matched.
                    if (this.PathsEqual(this.GetParentPath(ae), this.GetParentPath(i)) || (this.recurseSubfolders && this.IsSubpathOf(this.GetParentPath(i), this.GetParentPath(ae)) && ContainsWildcard(ae))) {
                        String ap = GetFileNamePart(i);
                        if (ap.Length > 0) if (this.WildcardMatches(ap, ao)) return true;
                    }
                } else {
                    // A bare pattern without a wildcard only matches through exact equality above.
                    // A bare wildcard pattern is tested against the path's file name, e.g. "*.txt"
                    // against "a/b.txt" → "b.txt".
                    if (ContainsWildcard(ae)) {
                        if (this.WildcardMatches(GetFileNamePart(i), ae)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Converts the platform separator to '/' first, so "a\b" and "a/b" compare equal on
        /// Windows, then upper-cases both when not case sensitive.
        /// </summary>
        protected internal bool PathsEqual(String i, String y) {
            i = i.Replace(ArchiverBase.DirectorySeparatorChar, '/');
            y = y.Replace(ArchiverBase.DirectorySeparatorChar, '/');
            if (!IsCaseSensitive()) {
                i = i.ToUpper(CultureInfo.InvariantCulture);
                y = y.ToUpper(CultureInfo.InvariantCulture);
            }
            return i.Equals(y);
        }

        /// <summary>
        /// A plain string prefix test, with no separator normalization or boundary check.
        /// </summary>
        protected internal bool IsSubpathOf(String i, String y) {
            if (!IsCaseSensitive()) {
                i = i.ToUpper(CultureInfo.InvariantCulture);
                y = y.ToUpper(CultureInfo.InvariantCulture);
            }
            return i.StartsWith(y, StringComparison.Ordinal);
        }

        protected internal bool WildcardMatches(String i, String y) {
            if (!IsCaseSensitive()) {
                i = i.ToUpper(CultureInfo.InvariantCulture);
                y = y.ToUpper(CultureInfo.InvariantCulture);
            }
            return WildcardMatcher.Matches(i, y);
        }

        /// <summary>
        /// '?' and '*' always count as wildcards. '[' counts unless a backslash directly precedes
        /// it, e.g. "a[1]" → true and "a\[1]" → false.
        /// </summary>
        protected internal bool ContainsWildcard(String i) {
            for (int y = 0; y < i.Length; y++) {
                char z = i[y];
                if ((z == '?' || z == '*')) {
                    return true;
                }
                if (z == '[') {
                    if (y == 0 || !(i[y - (int) (1)] == '\\')) {
                        return true;
                    }
                }
            }
            return false;
        }

        protected internal bool IsDirectoryPath(String i) {
            return new ArchiveFile(i).IsDirectory();
        }

        /// <summary>
        /// Both '/' and '\' count on every platform, and an empty string counts as not ending in a
        /// separator.
        /// </summary>
        protected internal bool EndsWithSeparator(String i) {
            if (i.Length == 0) return false;
            char y = i[i.Length - 1];
            return (y == '/' || y == '\\');
        }

        protected internal override bool UsesPositionProgress() {
            return true;
        }

        protected internal static int BufferSize2 = 256;
    }
}
