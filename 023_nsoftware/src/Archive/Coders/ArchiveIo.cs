/*
 * Carries entry data between an Archiver and its compression coders, in both directions. When an
 * archive is written, UpdateCallback or ArchiveItemCallback answers questions about each entry:
 * its method id, level, password text and source stream. CoderFactory.BuildCoder uses those
 * answers to fill a Folder's coder list. When an archive is read, Coder.CreateCoder maps a
 * CoderInfo method id to a concrete coder. ExtractCallback then hands out one file sink per entry,
 * checks the CRC and restores times. OutputBuffer holds coded bytes in memory or in a temp file
 * and exposes them through the two Stream adapters. The callbacks share the Archiver's byte
 * counters and abort flag, and check that flag after every block.
 */
namespace Archive.Coders {
    /// <summary>
    /// Answers per-entry questions during an update by reading the owner's entry list. Two optional
    /// flag arrays, indexed like that list, decide which entries get an input stream.
    /// </summary>
    internal class UpdateCallback : IPropertyStore, IExtractCallback, IStreamFactory {
        private Archiver archiver;
        /// <summary>
        /// Holds the caller's own array, because arrays are references, so SetSkipped writes
        /// straight into it. A true slot makes GetStream return null.
        /// </summary>
        private bool[] skipFlags;
        private IInputStream inputStream;
        /// <summary>
        /// Set through SetWriteFlags. A true slot makes GetStream return null, and makes
        /// FillItemInfo and GetItemStream take that entry's data again from the archiver.
        /// </summary>
        private bool[] forcedFlags;
        private IOutputStream outputBuffer;
        /// <summary>
        /// Maps string keys to byte arrays. BuildCoder uses it through IStreamFactory to cache a
        /// derived AES key for each password text.
        /// </summary>
        private PropertyMap properties = new PropertyMap();
        public UpdateCallback(Archiver owner) {
            archiver = owner;
        }
        public void SetSkipFlags(bool[] flags) {
            skipFlags = flags;
        }
        public void SetInputStream(IInputStream stream) {
            inputStream = stream;
        }
        /// <summary>
        /// Checks run in order: directories, then skip flags, then forced flags, then the input
        /// stream. An index outside either array counts as unflagged. With no input stream set, the
        /// result is null.
        /// </summary>
        public ArchiveCore.ByteStream GetStream(int index, bool isDirectory) {
            if (isDirectory) {
                return null;
            }
            if (skipFlags != null && index >= 0 && index < skipFlags.Length && skipFlags[index]) {
                return null;
            }
            if (forcedFlags != null && index >= 0 && index < forcedFlags.Length && forcedFlags[index]) {
                return null;
            }
            if (inputStream != null) {
                return inputStream.GetWriteStream();
            }
            return null;
        }
        /// <summary>
        /// Does nothing, so data delivered to this callback is discarded.
        /// </summary>
        public void ReceiveData(int index, byte[] data, int offset, int count) {
        }
        public void ReportCrc(int index, int crc) {
        }
        /// <summary>
        /// Stores the inverse of selected, so SetSkipped(2, true) writes false into skipFlags[2]. A
        /// null array or an out-of-range index is ignored.
        /// </summary>
        public void SetSkipped(int index, bool selected) {
            if (skipFlags != null && index >= 0 && index < skipFlags.Length) {
                skipFlags[index] = !selected;
            }
        }
        /// <summary>
        /// Returns true when there is no array, the index is out of range, or the slot is false.
        /// For an in-range slot it is therefore true right after SetSkipped(index, true).
        /// </summary>
        public bool IsSkipped(int index) {
            return skipFlags == null || index < 0 || index >= skipFlags.Length || !skipFlags[index];
        }
        /// <summary>
        /// Returns the entry's own GetPassword value when it is non-empty. A missing entry, a null
        /// entry, or a null or empty value falls back to the archiver's GetComment. BuildCoder adds
        /// an AES coder whenever this result is non-empty.
        /// </summary>
        public string GetItemName(int index) {
            if (index >= 0 && index < archiver.GetEntries().Count) {
                ArchiveItem item = (ArchiveItem) archiver.GetEntries()[index];
                if (item != null) {
                    string password = item.GetPassword();
                    if (password != null && password.Length > 0) {
                        return password;
                    }
                }
            }
            return archiver.GetComment();
        }
        /// <summary>
        /// Accepts an entry's level only from 1 to 5. Zero, negative values and values above 5 fall
        /// back to the archiver-wide level, so an entry level of 7 yields
        /// archiver.GetCompressionLevel().
        /// </summary>
        public int GetItemSetting(int index) {
            if (index >= 0 && index < archiver.GetEntries().Count) {
                ArchiveItem item = (ArchiveItem) archiver.GetEntries()[index];
                if (item != null) {
                    int level = item.GetCompressionLevel();
                    if (level > 0 && level <= 5) {
                        return level;
                    }
                }
            }
            return archiver.GetCompressionLevel();
        }
        public void SetProperty(string key, byte[] value) {
            properties.Put(key, value);
        }
        public byte[] GetProperty(string key) {
            return properties.Get(key);
        }
        public void SetOutputBuffer(OutputBuffer buffer) {
            outputBuffer = buffer;
        }
        public void SetWriteFlags(bool[] flags) {
            forcedFlags = flags;
        }
        /// <summary>
        /// Copies size, name and converted time from the source entry only when that entry is
        /// modified or forced. Otherwise the entry keeps its current values. entry.folderIndex is
        /// used as a list index without a range check, so it must be valid.
        /// </summary>
        public void FillItemInfo(ArchiveEntry entry) {
            if (archiver != null) {
                ArchiveEntryBase source = (ArchiveEntryBase) archiver.GetEntries()[entry.folderIndex];
                if (source.IsModified() || IsForced(entry.folderIndex)) {
                    entry.size = source.GetSize();
                    entry.name = source.GetName();
                    entry.creationTime = ArchiveCore.FileTimeHelper.ConvertTime(source.GetFileTime());
                }
            }
        }
        public bool IsForced(int index) {
            return forcedFlags != null && index >= 0 && index < forcedFlags.Length && forcedFlags[index];
        }
        public void SetForced(int index, bool forced) {
            if (forcedFlags != null && index >= 0 && index < forcedFlags.Length) {
                forcedFlags[index] = forced;
            }
        }
        /// <summary>
        /// Uses the entry's GetEntryIndex value unless that value is -1 or the index is out of
        /// range; then it falls back to GetDiskNumber. With no archiver it returns 0, which
        /// BuildCoder's default branch turns into an LzmaEncoder.
        /// </summary>
        public int GetItemMethodId(int index) {
            if (archiver != null) {
                if (index >= 0 && index < archiver.GetEntries().Count) {
                    int methodId = ((ArchiveItem) archiver.GetEntries()[index]).GetEntryIndex();
                    if (methodId != -1) {
                        return methodId;
                    }
                }
                return archiver.GetDiskNumber();
            }
            return 0;
        }
        /// <summary>
        /// With no archiver this and HasSizeInfo report true and HasPendingChanges reports false.
        /// BuildCoder reads this flag to decide whether executables get a filter coder placed in
        /// front.
        /// </summary>
        public bool IsDirectOutput() {
            return archiver == null || archiver.GetEnableFilter();
        }
        public bool HasSizeInfo() {
            return archiver == null || archiver.GetEnableHeaderCompression();
        }
        public bool HasPendingChanges() {
            return archiver != null && archiver.GetHeaderEncryption();
        }
        /// <summary>
        /// Ignores the block's bytes. It only sends the archiver an empty write and a progress
        /// tick, then turns a pending abort into ArchiveError so the coder stops mid-entry.
        /// </summary>
        public void ReceiveWriteBlock(byte[] data, int offset, int count) {
            if (archiver != null) {
                archiver.WriteBytes(null, 0, 0);
                archiver.UpdateProgress(0);
                if (archiver.IsAborted()) {
                    throw new ArchiveError("User aborted.");
                }
            }
        }
        /// <summary>
        /// Behaves exactly like ReceiveWriteBlock and counts no bytes.
        /// </summary>
        public void ReportProgress(byte[] data, int offset, int count) {
            if (archiver != null) {
                archiver.WriteBytes(null, 0, 0);
                archiver.UpdateProgress(0);
                if (archiver.IsAborted()) {
                    throw new ArchiveError("User aborted.");
                }
            }
        }
        /// <summary>
        /// A forced entry is always read again from the archiver. Otherwise an attached
        /// OutputBuffer wins over the archiver, and null comes back only when neither is available.
        /// </summary>
        public ArchiveCore.ByteStream GetItemStream(int index) {
            if (forcedFlags != null && index >= 0 && index < forcedFlags.Length && forcedFlags[index] && archiver != null) {
                return archiver.OpenEntry(index);
            }
            if (outputBuffer != null) {
                return outputBuffer.GetReadStream();
            }
            if (archiver != null) {
                return archiver.OpenEntry(index);
            }
            return null;
        }
        /// <summary>
        /// True only for a non-empty GetItemName result, which may come from the entry or from the
        /// archiver fallback.
        /// </summary>
        public bool HasItemName(int index) {
            string name = GetItemName(index);
            return name != null && name.Length > 0;
        }
        /// <summary>
        /// Copies a finished stream into the file at the archiver's path, updating the byte
        /// counters as it goes. A null or empty path makes the whole call a no-op, counters
        /// included.
        /// </summary>
        public void CopyToArchive(IOutputStream source) {
            string archivePath = archiver.GetArchivePath();
            if (archivePath == null || archivePath.Length == 0) {
                return;
            }
            // The total is fixed up front from the source length, so progress runs from 0 up to
            // that length.
            archiver.SetTotalBytes(source.GetTotalLength());
            archiver.SetBytesProcessed(0L);
            byte[] buffer = new byte[2048];
            try {
                ArchiveCore.FileSink output = new ArchiveCore.FileSink(archivePath);
                int count;
                // The loop ends on a return of 0 or less. OutputBuffer.Read returns 0 once its
                // data is used up.
                while ((count = source.Read(buffer, 0, buffer.Length)) > 0) {
                    output.Write(buffer, 0, count);
                    archiver.SetBytesProcessed(archiver.GetBytesProcessed() + count);
                    // In stream-output mode each chunk is also handed to the archiver. Otherwise
                    // WriteBytes gets an empty call that still lets the archiver react.
                    if (archiver.IsStreamOutput()) {
                        archiver.WriteBytes(buffer, 0, count);
                    } else {
                        archiver.WriteBytes(null, 0, 0);
                    }
                    archiver.UpdateProgress(0);
                    // The abort check runs after every 2048-byte chunk, so at most one chunk is
                    // written after an abort is requested.
                    if (archiver.IsAborted()) {
                        throw new ArchiveError("User aborted.");
                    }
                }
                output.Close();
            } catch (System.IO.IOException ex) {
                throw new ArchiveException(ex);
            }
        }
    }
    /// <summary>
    /// Drives extraction for each entry: whether to skip it, where its file goes, progress
    /// counting, abort cleanup, and the CRC, time and attribute checks at the end. outputStream and
    /// outputFile describe the single entry currently being written.
    /// </summary>
    internal class ExtractCallback : IPropertyStore, IExtractCallback {
        private Archiver archiver;
        private ArchiveCore.ByteStream outputStream;
        private ArchiveCore.FilePath outputFile;
        private PropertyMap properties = new PropertyMap();
        /// <summary>
        /// Holds one bit per entry at construction time, all false, so nothing counts as selected
        /// until SelectAll or SetSelected marks entries.
        /// </summary>
        private BitMap selection = new BitMap();
        public ExtractCallback(Archiver owner) {
            archiver = owner;
            for (int i = 0; i < owner.GetEntries().Count; i++) {
                selection.Add(false);
            }
        }
        public void SelectAll() {
            for (int i = 0; i < archiver.GetEntries().Count; i++) {
                selection.Set(i, true);
            }
        }
        public void SetSelected(int index, bool selected) {
            selection.Set(index, selected);
        }
        public bool IsSelected(int index) {
            return selection.IsSet(index);
        }
        /// <summary>
        /// Resets both counters and sets the total to the sum of the selected entries' sizes. For
        /// example, selected sizes 100 and 250 give a total of 350. Run it after changing the
        /// selection so the total matches what GetStream and ReceiveData add.
        /// </summary>
        public void ComputeOffsets() {
            archiver.SetTotalBytes(0L);
            archiver.SetBytesProcessed(0L);
            for (int i = 0; i < archiver.GetEntries().Count; i++) {
                ArchiveItem item = (ArchiveItem) archiver.GetEntries()[i];
                if (selection.IsSet(i)) {
                    archiver.SetTotalBytes(archiver.GetTotalBytes() + item.GetSize());
                }
            }
        }
        /// <summary>
        /// Decides per entry whether to skip it, create a directory, stream to the archiver or open
        /// a file. A null return means no data sink for this entry.
        /// </summary>
        public ArchiveCore.ByteStream GetStream(int index, bool isDirectory) {
            ArchiveItem item = (ArchiveItem) archiver.GetEntries()[index];
            bool skip = !selection.IsSet(index);
            // A one-element array lets FireBeforeExtract's handler flip the skip decision in
            // place.
            bool[] skipResult = new bool[] {
                skip
            };
            archiver.FireBeforeExtract(index, skipResult);
            // When the handler skips an entry that was selected, its size is added to the
            // processed count so the total computed by ComputeOffsets can still be reached.
            if (skipResult[0]) {
                if (!skip) {
                    archiver.SetBytesProcessed(archiver.GetBytesProcessed() + item.GetSize());
                }
                return null;
            }
            // An unselected entry that the handler let through has its size counted here once,
            // before any data arrives.
            if (skip) {
                archiver.SetBytesProcessed(archiver.GetBytesProcessed() + item.GetSize());
            }
            // Mapping happens before the path checks, so the mapped path is the one that gets
            // validated and used.
            if (archiver.IsPathMapped()) {
                item.SetPath(archiver.MapPath(item.GetPath()));
            }
            // Directories never get a stream. When an extract path is set they are created under
            // it, and a creation failure raises error event 113 instead of throwing.
            if (isDirectory) {
                if (item.GetPath().Length > 0 && archiver.HasExtractPath()) {
                    if (!StaysBelowBase(item.GetPath())) {
                        throw new ArchiveException("Invalid entry path: " + item.GetPath());
                    }
                    string directory = archiver.GetExtractPath() + item.GetPath();
                    if (!new ArchiveCore.FilePath(directory).Exists() && !new ArchiveCore.FilePath(directory).CreateDirectories()) {
                        archiver.FireError(113, "Failed to create necessary directories.");
                    }
                }
            } else {
                // In stream-output mode no file is opened. ReceiveData passes the bytes to
                // WriteEntry instead.
                if (archiver.IsStreamOutput()) {
                    return null;
                }
                // A null result means ConfirmOverwrite declined, so the entry gets no sink and is
                // effectively skipped.
                outputFile = ResolveOutputFile(index);
                if (outputFile != null) {
                    try {
                        // The sink is kept in outputStream so ReceiveData can close it on abort
                        // and FinishItem can close it when the entry ends.
                        outputStream = new ArchiveCore.FileSink(outputFile);
                        archiver.WriteEntry(index, null, 0, 0);
                        return outputStream;
                    } catch (System.IO.FileNotFoundException ex) {
                        throw new ArchiveException(ex);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Builds the target file, asking the archiver's overwrite handler, which may rename or
        /// refuse. An empty path, or no extract path, leaves the path as the entry stores it.
        /// </summary>
        private ArchiveCore.FilePath ResolveOutputFile(int index) {
            string path = ((ArchiveItem) archiver.GetEntries()[index]).GetPath();
            if (!path.Equals("") && archiver.HasExtractPath()) {
                // The entry path is validated before being prefixed, so a path such as "../x" is
                // rejected rather than joined.
                if (!StaysBelowBase(path)) {
                    throw new ArchiveException("Invalid entry path: " + path);
                }
                path = archiver.GetExtractPath() + path;
            }
            archiver.SetTargetPath(path);
            // A one-element array lets ConfirmOverwrite hand back a replacement path. Whatever it
            // leaves in slot 0 becomes the file.
            string[] resolved = new string[1];
            resolved[0] = path;
            try {
                if (!archiver.ConfirmOverwrite(resolved, index, false)) {
                    return null;
                }
            } catch (System.IO.IOException ex) {
                throw new ArchiveException(ex);
            }
            path = resolved[0];
            return new ArchiveCore.FilePath(path);
        }
        /// <summary>
        /// Rejects rooted paths and any path whose ".." segments climb above its start at any
        /// point. Empty and "." segments do not change the depth. For example, "a/./b/../c" goes 1,
        /// 2, 1, 2 and passes, while "a/../../b" reaches -1 and fails.
        /// </summary>
        private static bool StaysBelowBase(string entryPath) {
            if (System.IO.Path.IsPathRooted(entryPath)) {
                return false;
            }
            int depth = 0;
            // Both slash kinds split segments, so mixed separators such as "a\..\..\b" are counted
            // the same way.
            foreach (string part in entryPath.Split('/', '\\')) {
                if (part == "..") {
                    if (--depth < 0) {
                        return false;
                    }
                } else if (part.Length > 0 && part != ".") {
                    depth++;
                }
            }
            return true;
        }
        /// <summary>
        /// Counts incoming bytes, forwards them in stream-output mode, and handles an abort by
        /// closing and deleting the partial file before throwing.
        /// </summary>
        public void ReceiveData(int index, byte[] data, int offset, int count) {
            if (archiver != null) {
                // Bytes are counted only when a file sink is open or the archiver is streaming.
                // Data for an entry without a sink adds nothing.
                if (outputStream != null || archiver.IsStreamOutput()) {
                    archiver.SetBytesProcessed(archiver.GetBytesProcessed() + count);
                }
                // Only selected entries reach WriteEntry. Outside stream-output mode the call
                // carries no payload.
                if (selection.IsSet(index)) {
                    if (archiver.IsStreamOutput()) {
                        archiver.WriteEntry(index, data, offset, count);
                    } else {
                        archiver.WriteEntry(index, null, 0, 0);
                    }
                }
                archiver.UpdateProgress(0);
                if (archiver.IsAborted()) {
                    // The open sink is flushed and closed first so that the Delete below works on
                    // a closed file.
                    if (outputStream != null) {
                        try {
                            outputStream.Flush();
                            outputStream.Close();
                        } catch (System.IO.IOException ex) {
                            throw new ArchiveException(ex);
                        }
                    }
                    // Removes the half-written file so an aborted run leaves no truncated output
                    // for the current entry.
                    if (outputFile != null) {
                        outputFile.Delete();
                    }
                    throw new ArchiveError("User aborted.");
                }
            }
        }
        /// <summary>
        /// Closes the entry's sink, then checks the CRC and restores the time and attributes, but
        /// only when a file was written and no abort is pending.
        /// </summary>
        public void FinishItem(int index, int crc) {
            if (outputStream != null) {
                try {
                    outputStream.Flush();
                    outputStream.Close();
                    // Cleared so that a later abort in ReceiveData does not touch a stream that is
                    // already closed.
                    outputStream = null;
                } catch (System.IO.IOException ex) {
                    throw new ArchiveException(ex);
                }
            }
            ArchiveItem item = (ArchiveItem) archiver.GetEntries()[index];
            if (outputFile != null && !archiver.IsAborted()) {
                // Masks the stored value to its low 32 bits and casts it to int so it compares
                // with the coder's signed CRC. For example, a stored 4294967295 becomes -1.
                int expectedCrc = (int) (item.GetCrc() & 4294967295L);
                // A stored CRC of 0 is treated as absent, so the comparison is skipped.
                if (expectedCrc != 0 && expectedCrc != crc) {
                    throw new ArchiveException("The CRC check is incorrect.");
                }
                // Any failure setting the timestamp becomes warning 128 instead of an exception,
                // so extraction continues.
                if (archiver.RestoresTimes()) {
                    try {
                        long time = item.GetFileTime();
                        // A stored time of 0 leaves the file's timestamp as the file system set
                        // it.
                        if (time != 0L) {
                            time = ArchiveCore.FileTimeHelper.ConvertTime(time);
                            if (!outputFile.SetLastModified(time)) {
                                archiver.FireWarning("Unable to set file date.", 128, index, item.GetPath());
                            }
                        }
                    } catch (System.Exception) {
                        archiver.FireWarning("Unable to set file date.", 128, index, item.GetPath());
                    }
                }
                // Attribute failures abort the entry as an ArchiveException, unlike timestamp
                // failures.
                try {
                    archiver.ApplyAttributes(outputFile, item.GetAttributes());
                } catch (System.IO.IOException ex) {
                    throw new ArchiveException(ex);
                }
                // Cleared so that a later abort does not delete this completed file.
                outputFile = null;
            }
            // Runs whether or not a file was written for this index.
            archiver.FireEndExtract(index);
        }
        /// <summary>
        /// Returns the archiver's comment for every index. No entry password is consulted here.
        /// </summary>
        public string GetItemName(int index) {
            return archiver.GetComment();
        }
        public void SetProperty(string key, byte[] value) {
            properties.Put(key, value);
        }
        public byte[] GetProperty(string key) {
            return properties.Get(key);
        }
    }
    /// <summary>
    /// A write-side factory like UpdateCallback but without flag arrays or an input buffer. Every
    /// entry's data comes from archiver.OpenEntry, and block callbacks forward real bytes in
    /// stream-output mode. Several methods dereference archiver without a null check.
    /// </summary>
    internal class ArchiveItemCallback : IStreamFactory, IExtractCallback {
        private Archiver archiver;
        private PropertyMap properties = new PropertyMap();
        public ArchiveItemCallback(Archiver owner) {
            archiver = owner;
        }
        /// <summary>
        /// Same fallback as UpdateCallback: a -1 or out-of-range value yields GetDiskNumber.
        /// </summary>
        public int GetItemMethodId(int index) {
            if (index >= 0 && index < archiver.GetEntries().Count) {
                int methodId = ((ArchiveItem) archiver.GetEntries()[index]).GetEntryIndex();
                if (methodId != -1) {
                    return methodId;
                }
            }
            return archiver.GetDiskNumber();
        }
        /// <summary>
        /// An entry level from 1 to 5 wins; anything else uses the archiver-wide level.
        /// </summary>
        public int GetItemSetting(int index) {
            if (index >= 0 && index < archiver.GetEntries().Count) {
                ArchiveItem item = (ArchiveItem) archiver.GetEntries()[index];
                if (item != null) {
                    int level = item.GetCompressionLevel();
                    if (level > 0 && level <= 5) {
                        return level;
                    }
                }
            }
            return archiver.GetCompressionLevel();
        }
        public bool IsDirectOutput() {
            return archiver.GetEnableFilter();
        }
        public bool HasSizeInfo() {
            return archiver.GetEnableHeaderCompression();
        }
        public bool HasPendingChanges() {
            return archiver.GetHeaderEncryption();
        }
        /// <summary>
        /// Unlike UpdateCallback, this passes the coded block itself to WriteBytes when the
        /// archiver streams its output.
        /// </summary>
        public void ReceiveWriteBlock(byte[] data, int offset, int count) {
            if (archiver != null) {
                if (archiver.IsStreamOutput()) {
                    archiver.WriteBytes(data, offset, count);
                } else {
                    archiver.WriteBytes(null, 0, 0);
                }
                archiver.UpdateProgress(0);
                if (archiver.IsAborted()) {
                    throw new ArchiveError("User aborted.");
                }
            }
        }
        /// <summary>
        /// The abort check runs before counting, so the block that sees the abort is not added to
        /// the processed bytes.
        /// </summary>
        public void ReportProgress(byte[] data, int offset, int count) {
            if (archiver != null) {
                if (archiver.IsAborted()) {
                    throw new ArchiveError("User aborted.");
                }
                archiver.SetBytesProcessed(archiver.GetBytesProcessed() + count);
            }
        }
        public ArchiveCore.ByteStream GetItemStream(int index) {
            if (archiver != null) {
                return archiver.OpenEntry(index);
            }
            return null;
        }
        public bool HasItemName(int index) {
            string name = GetItemName(index);
            return name != null && name.Length > 0;
        }
        /// <summary>
        /// Same rule as UpdateCallback.GetItemName: the entry's non-empty password value, otherwise
        /// the archiver's comment.
        /// </summary>
        public string GetItemName(int index) {
            if (index >= 0 && index < archiver.GetEntries().Count) {
                ArchiveItem item = (ArchiveItem) archiver.GetEntries()[index];
                if (item != null) {
                    string password = item.GetPassword();
                    if (password != null && password.Length > 0) {
                        return password;
                    }
                }
            }
            return archiver.GetComment();
        }
        public void SetProperty(string key, byte[] value) {
            properties.Put(key, value);
        }
        public byte[] GetProperty(string key) {
            return properties.Get(key);
        }
    }
    /// <summary>
    /// Builds the coder chain of a folder when writing, from the per-entry answers of an
    /// IStreamFactory.
    /// </summary>
    internal class CoderFactory {
        /// <summary>
        /// The chain is built in three steps. A compressor is chosen by method id; a filter is
        /// placed in front for executables when IsDirectOutput is true; AES is appended when the
        /// factory reports non-empty password text. A derived key is cached in the factory under
        /// that text, so later entries with the same text reuse it instead of deriving it again.
        /// </summary>
        public static void BuildCoder(ArchiveEntry entry, IStreamFactory factory, Folder folder) {
            int methodId = factory.GetItemMethodId(entry.folderIndex);
            Coder coder = null;
            // Method ids 1 to 5 pick Deflate, a filter coder, Copy, BZip2 and LzmaCoder. Any other
            // value falls to the default LzmaEncoder.
            switch (methodId) {
                case 1:
                    coder = new DeflateCoder(true);
                    break;
                case 5:
                    LzmaCoder lzma2 = new LzmaCoder();
                    lzma2.SetDictionaryLevel(factory.GetItemSetting(entry.folderIndex));
                    coder = lzma2;
                    break;
                case 3:
                    coder = new CopyCoder();
                    break;
                case 4:
                    coder = new Bzip2Coder(true);
                    break;
                case 2:
                    // The filter id 3L equals CoderIds.DeltaId.
                    coder = new FilterCoder(true, 3L);
                    break;
                case 6:
                    break;
                // The default branch also covers 0, which is what UpdateCallback returns when it
                // has no archiver.
                default:
                    LzmaEncoder lzma = new LzmaEncoder();
                    lzma.SetLevel(factory.GetItemSetting(entry.folderIndex));
                    coder = lzma;
                    break;
            }
            folder.Coders.Add(coder);
            // 50528515L equals CoderIds.BcjId. Inserting at index 0 puts this filter ahead of the
            // compressor in Coders.
            if (factory.IsDirectOutput() && IsExecutable(entry)) {
                long filterId = 50528515L;
                FilterCoder filter = new FilterCoder(true, filterId);
                folder.Coders.Insert(filter, 0);
            }
            if (factory.HasItemName(entry.folderIndex)) {
                string password = factory.GetItemName(entry.folderIndex);
                if (password != null && password.Length > 0) {
                    AesCoder aes = new AesCoder(true);
                    aes.SetFileName(password);
                    folder.Coders.Add(aes);
                    // hasAttributes is set whenever the AES coder is added, whether its key is
                    // cached or derived.
                    entry.hasAttributes = true;
                    // The password text itself is the cache key, so entries sharing the same text
                    // share one key.
                    byte[] key = factory.GetProperty(password);
                    if (key != null && key.Length != 0) {
                        aes.SetKey(key);
                        // Returning here skips derivation, because a cached key already covers
                        // this text.
                        return;
                    }
                    try {
                        aes.DeriveKey();
                    } catch (CoderException ex) {
                        throw new ArchiveException(ex);
                    }
                    // The key is stored only after DeriveKey succeeds. A failed derivation leaves
                    // the cache unchanged.
                    factory.SetProperty(password, aes.GetKey());
                }
            }
        }
        /// <summary>
        /// Matching ignores case through an invariant-culture lowercase and compares suffixes
        /// ordinally. For example, "Setup.EXE" matches, while "a.exe.txt" does not.
        /// </summary>
        private static bool IsExecutable(ArchiveEntry entry) {
            string name = entry.name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            return name.EndsWith(".exe", System.StringComparison.Ordinal) || name.EndsWith(".dll", System.StringComparison.Ordinal) || name.EndsWith(".ocx", System.StringComparison.Ordinal) || name.EndsWith(".sfx", System.StringComparison.Ordinal) || name.EndsWith(".sys", System.StringComparison.Ordinal);
        }
    }
    /// <summary>
    /// Describes one coder: its id, display name, stream counts and property bytes.
    /// </summary>
    internal class CoderInfo {
        internal string MethodName;
        internal int NumInStreams;
        internal int NumOutStreams;
        internal long MethodId;
        internal byte[] Properties;
        /// <summary>
        /// The defaults describe single-stream LZMA: 196865L equals CoderIds.LzmaId, and properties
        /// start empty.
        /// </summary>
        internal CoderInfo() {
            MethodName = "LZMA";
            NumInStreams = 1;
            NumOutStreams = 1;
            MethodId = 196865L;
            Properties = ArchiveBase.EmptyBytes;
        }
        internal bool IsSingleStream() {
            return NumInStreams == 1 && NumOutStreams == 1;
        }
        /// <summary>
        /// Only the id and name are replaced, so the stream counts stay 1 and 1 and the properties
        /// stay empty. An unknown id gets the empty name from GetMethodName.
        /// </summary>
        public static CoderInfo FromId(long id) {
            return new CoderInfo() {
                MethodId = id,
                MethodName = CoderIds.GetMethodName(id)
            };
        }
    }
    /// <summary>
    /// Base of all coders. It holds the CoderInfo and the two stream lists; subclasses implement
    /// Code and may override property and stream handling.
    /// </summary>
    internal abstract class Coder {
        private CoderInfo coderInfo;
        /// <summary>
        /// BuildCoder passes the password text to AES coders through SetFileName.
        /// </summary>
        protected internal string fileName;
        protected internal CoderStatusList outStreams = new CoderStatusList();
        protected internal ExtractSinkList inStreams = new ExtractSinkList();
        protected internal Coder(CoderInfo info) {
            SetCoderInfo(info);
        }
        protected internal Coder(long id) {
            CoderInfo info = CoderInfo.FromId(id);
            if (info == null) {
                throw new ArchiveException("Not supported coder id:" + id);
            }
            SetCoderInfo(info);
        }
        /// <summary>
        /// inStreams is sized from NumOutStreams and outStreams from NumInStreams, so a 1-in, 1-out
        /// coder gets one slot in each list.
        /// </summary>
        public void SetCoderInfo(CoderInfo info) {
            coderInfo = info;
            inStreams.SetSize(info.NumOutStreams);
            outStreams.SetSize(info.NumInStreams);
        }
        public CoderInfo GetCoderInfo() {
            return coderInfo;
        }
        public virtual void SetOutStream(int index, IOutputStream stream) {
            outStreams.Set(index, stream);
        }
        public virtual void SetInStream(int index, IInputStream stream) {
            inStreams.Set(index, stream);
        }
        public IInputStream GetInStream(int index) {
            return inStreams.GetSink(index);
        }
        public IOutputStream GetOutStream(int index) {
            return outStreams.GetStatus(index);
        }
        /// <summary>
        /// Throws when any input stream with a known positive length processed fewer bytes than
        /// that length. For example, a total of 1000 with 900 processed throws, while a total of 0
        /// is never checked.
        /// </summary>
        public void CheckSizes() {
            for (int i = 0; i < inStreams.GetCount(); i++) {
                IInputStream stream = inStreams.GetSink(i);
                long expected = stream.GetTotalLength();
                if (expected > 0L && stream.GetProcessedLength() < expected) {
                    throw new ArchiveException("Code error");
                }
            }
        }
        public abstract void Code();
        public virtual byte[] GetProperties() {
            return new byte[0];
        }
        public virtual void SetProperties(byte[] properties) {
        }
        public virtual bool SupportsReadAhead() {
            return false;
        }
        public virtual void SetFileName(string name) {
            fileName = name;
        }
        /// <summary>
        /// Falls back to 1 when the list is null.
        /// </summary>
        public int GetInStreamCount() {
            if (inStreams != null) {
                return inStreams.GetCount();
            }
            return 1;
        }
        /// <summary>
        /// Maps a method id to a concrete coder when reading or writing, then applies the stored
        /// property bytes. Unsupported ids yield null.
        /// </summary>
        public static Coder CreateCoder(CoderInfo info, bool encode) {
            Coder coder = null;
            // Plain LZMA uses LzmaEncoder or LzmaDecoder, while id 33L (Lzma2Id) uses LzmaCoder to
            // encode and Lzma2Coder to decode.
            if (196865L == info.MethodId) {
                if (encode) {
                    coder = new LzmaEncoder();
                } else {
                    coder = new LzmaDecoder();
                }
            } else if (33L == info.MethodId) {
                if (encode) {
                    coder = new LzmaCoder();
                } else {
                    coder = new Lzma2Coder();
                }
            } else if (197633L != info.MethodId) {
                if (50528515L == info.MethodId) {
                    coder = new FilterCoder(encode, info);
                } else if (3L == info.MethodId) {
                    coder = new FilterCoder(encode, info);
                } else if (262658L == info.MethodId) {
                    coder = new Bzip2Coder(encode);
                } else if (info.MethodId == 0L) {
                    coder = new CopyCoder();
                } else if (262408L == info.MethodId) {
                    coder = new DeflateCoder(encode);
                } else if (116459265L == info.MethodId) {
                    coder = new AesCoder(encode);
                } else {
                    return null;
                }
            }
            if (coder != null) {
                coder.SetProperties(info.Properties);
            }
            return coder;
        }
    }
    /// <summary>
    /// Decodes LZMA from the stream given through SetOutStream into the stream given through
    /// SetInStream.
    /// </summary>
    internal class LzmaDecoder : Coder {
        private ArchiveCore.ByteStream readStream;
        private ArchiveCore.ByteStream writeStream;
        private byte[] properties;
        public LzmaDecoder() : base(196865L) {
        }
        /// <summary>
        /// The input size is the source buffer's total length, and the output size is the
        /// destination's total length.
        /// </summary>
        public override void Code() {
            long inSize = GetOutStream(0).GetTotalLength();
            long outSize = GetInStream(0).GetTotalLength();
            try {
                LzmaCodec.LzmaDecoderEngine decoder = new LzmaCodec.LzmaDecoderEngine();
                // Property bytes are applied only when non-empty; otherwise the engine runs as
                // constructed.
                if (properties != null && properties.Length != 0) {
                    decoder.SetDecoderProperties(properties);
                }
                decoder.Code(ArchiveCore.ByteStream.ToStream(readStream), ArchiveCore.ByteStream.ToStream(writeStream), inSize, outSize, null);
            } catch (System.IO.IOException ex) {
                throw new ArchiveException(ex);
            }
        }
        public override void SetProperties(byte[] value) {
            properties = value;
        }
        /// <summary>
        /// The source of the encoded bytes is taken from this stream, even though the method is
        /// named for output.
        /// </summary>
        public override void SetOutStream(int index, IOutputStream stream) {
            base.SetOutStream(index, stream);
            readStream = stream.GetReadStream();
        }
        /// <summary>
        /// The decoded bytes are written into this stream's write view.
        /// </summary>
        public override void SetInStream(int index, IInputStream stream) {
            base.SetInStream(index, stream);
            writeStream = stream.GetWriteStream();
        }
        /// <summary>
        /// These two setters plug in raw streams directly, bypassing the stream lists, and are
        /// meant to pair with DecodeStreams.
        /// </summary>
        public void AssignOutStream(ArchiveCore.ByteStream stream) {
            readStream = stream;
        }
        public void AssignInStream(ArchiveCore.ByteStream stream) {
            writeStream = stream;
        }
        /// <summary>
        /// Same as Code, but the caller supplies both sizes instead of reading them from the stream
        /// lists.
        /// </summary>
        public void DecodeStreams(long inSize, long outSize) {
            try {
                LzmaCodec.LzmaDecoderEngine decoder = new LzmaCodec.LzmaDecoderEngine();
                if (properties != null && properties.Length != 0) {
                    decoder.SetDecoderProperties(properties);
                }
                decoder.Code(ArchiveCore.ByteStream.ToStream(readStream), ArchiveCore.ByteStream.ToStream(writeStream), inSize, outSize, null);
            } catch (System.IO.IOException ex) {
                throw new ArchiveException(ex);
            }
        }
    }
    /// <summary>
    /// Encodes with LZMA at one of five levels and records the encoder's property bytes after
    /// coding.
    /// </summary>
    internal class LzmaEncoder : Coder {
        private ArchiveCore.ByteStream readStream;
        private ArchiveCore.ByteStream writeStream;
        /// <summary>
        /// Filled only by Code, so GetProperties returns an empty array until an encode has
        /// finished.
        /// </summary>
        private byte[] encodedProperties;
        private int level = 1;
        public LzmaEncoder() : base(196865L) {
        }
        public override byte[] GetProperties() {
            if (encodedProperties != null) {
                return encodedProperties;
            }
            return new byte[0];
        }
        public void SetLevel(int value) {
            level = value;
        }
        public override void SetOutStream(int index, IOutputStream stream) {
            base.SetOutStream(index, stream);
            readStream = stream.GetReadStream();
        }
        public override void SetInStream(int index, IInputStream stream) {
            base.SetInStream(index, stream);
            writeStream = stream.GetWriteStream();
        }
        /// <summary>
        /// Reads the source through the stream set by SetOutStream and writes into the stream set
        /// by SetInStream, then captures the property bytes.
        /// </summary>
        public override void Code() {
            long inSize = GetOutStream(0).GetTotalLength();
            long outSize = GetInStream(0).GetTotalLength();
            // An unknown destination length of 0 is passed to the engine as -1 rather than 0.
            if (outSize == 0L) {
                outSize = -1L;
            }
            try {
                LzmaCodec.LzmaEncoderEngine encoder = new LzmaCodec.LzmaEncoderEngine();
                ApplyLevel(encoder);
                encoder.Code(ArchiveCore.ByteStream.ToStream(readStream), ArchiveCore.ByteStream.ToStream(writeStream), inSize, outSize, null);
                // Properties are written only after a successful encode, so a failed encode leaves
                // the old value in place.
                try {
                    ArchiveCore.ByteCollector collector = new ArchiveCore.ByteCollector();
                    encoder.WriteCoderProperties(ArchiveCore.ByteStream.ToStream(collector));
                    encodedProperties = collector.ToArray();
                } catch (System.IO.IOException ex) {
                    throw new ArchiveException(ex);
                }
            } catch (System.IO.IOException ex) {
                throw new ArchiveException(ex);
            }
        }
        /// <summary>
        /// Maps level to dictionary size and fast bytes. Level 1 or below gives 262144; 2 gives
        /// 1048576; 3 gives 16777216; 4 gives 33554432 with 64 fast bytes; 5 and above give
        /// 67108864 with 64 fast bytes.
        /// </summary>
        private void ApplyLevel(LzmaCodec.LzmaEncoderEngine encoder) {
            int dictionarySize = 131072;
            int fastBytes = 32;
            if (level <= 1) {
                dictionarySize = 262144;
            } else if (level == 2) {
                dictionarySize = 1048576;
            } else if (level == 3) {
                dictionarySize = 16777216;
            } else if (level == 4) {
                dictionarySize = 33554432;
                fastBytes = 64;
            } else {
                dictionarySize = 67108864;
                fastBytes = 64;
            }
            encoder.SetCoderProperties(new Checksums.EncoderPropId[] {
                Checksums.EncoderPropId.DictionarySize,
                Checksums.EncoderPropId.NumFastBytes
            }, new object[] {
                dictionarySize,
                fastBytes
            });
        }
    }
    /// <summary>
    /// Collects written bytes either in memory or in a lazily created temp file, then reads them
    /// back from the start. It also tracks the number of bytes written, a CRC of everything
    /// written, and an optional declared length.
    /// </summary>
    internal class OutputBuffer : IOutputStream, IInputStream {
        private long bytesWritten;
        /// <summary>
        /// Counts bytes consumed by Read and ReadSingleByte. Zero means the next read of the temp
        /// file rewinds to its start.
        /// </summary>
        private long readPosition;
        private ByteBuffer memoryBuffer;
        private ArchiveCore.FileSink2 tempFile;
        private ArchiveCore.FilePath tempFilePath;
        /// <summary>
        /// When positive, this overrides bytesWritten as the reported length.
        /// </summary>
        private long knownLength;
        private ArchiveCore.FilePath tempDirectory;
        private bool useTempFile;
        private ReadStreamAdapter readAdapter;
        private WriteStreamAdapter writeAdapter;
        private Checksums.ChecksumState crc = new Checksums.ChecksumState();
        /// <summary>
        /// A non-empty temp path selects file mode; otherwise an in-memory buffer is created and
        /// the temp fields stay null.
        /// </summary>
        public OutputBuffer(string tempPath) {
            if (tempPath != null && tempPath.Length > 0) {
                tempDirectory = new ArchiveCore.FilePath(tempPath);
                useTempFile = true;
            } else {
                memoryBuffer = new ByteBuffer();
                useTempFile = false;
            }
        }
        /// <summary>
        /// Creates the temp file on first use in file mode. In memory mode it returns null.
        /// </summary>
        public ArchiveCore.FileSink2 GetTempStream() {
            if (useTempFile && tempFile == null) {
                tempFile = CreateTempStream(tempDirectory);
            }
            return tempFile;
        }
        /// <summary>
        /// The temp file is opened for reading and writing so the same handle serves both Write and
        /// Read.
        /// </summary>
        private ArchiveCore.FileSink2 CreateTempStream(ArchiveCore.FilePath directory) {
            try {
                tempFilePath = ArchiveCore.FilePath.CreateTempFile("sevenzTemp", "tmpfile", directory);
                return new ArchiveCore.FileSink2(tempFilePath, "rw");
            } catch (System.IO.IOException ex) {
                throw new ArchiveException(ex);
            }
        }
        /// <summary>
        /// Returns the number of bytes copied, or 0 at the end of the data, never a negative value.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count) {
            long read = -1L;
            if (useTempFile) {
                try {
                    // The rewind happens only while readPosition is 0, so the first read after
                    // writing starts at the file's beginning and later reads continue from there.
                    if (readPosition <= 0L) {
                        GetTempStream().Seek(0L);
                    }
                    read = GetTempStream().Read(buffer, offset, count);
                } catch (System.IO.IOException ex) {
                    throw new ArchiveException(ex);
                }
            } else {
                // For example, with 9 bytes stored, readPosition 4 and count 10, 5 bytes are
                // available. Bytes 4 to 8 are copied, readPosition becomes 9, and the next call
                // finds nothing and returns 0.
                long available = memoryBuffer.GetCount() - readPosition;
                if (available > 0L) {
                    read = System.Math.Min(available, (long) count);
                    if (read > 0L) {
                        byte[] chunk = memoryBuffer.CopyRange((int) readPosition, (int) (readPosition + read));
                        for (int i = 0; i < read; i++) {
                            buffer[offset + i] = chunk[i];
                        }
                    }
                }
            }
            if (read > 0L) {
                readPosition += read;
            }
            if (read < 0L) {
                return 0;
            }
            return (int) read;
        }
        public void Write(byte[] buffer, int offset, int count) {
            if (useTempFile) {
                try {
                    GetTempStream().Write(buffer, offset, count);
                } catch (System.IO.IOException ex) {
                    throw new ArchiveException(ex);
                }
            } else {
                try {
                    // The third argument is the end index offset+count, not a length.
                    memoryBuffer.Append(buffer, offset, offset + count);
                } catch (System.Exception) {
                    throw new ArchiveException(153, "Out of memory, please set TempPath config.");
                }
            }
            bytesWritten += count;
            // The CRC covers every byte ever written, in both modes.
            crc.Update(buffer, (uint) offset, (uint) count);
        }
        /// <summary>
        /// Returns the next byte as 0 to 255. At the end the -1 marker is not counted in
        /// readPosition and comes back as 0.
        /// </summary>
        internal int ReadSingleByte() {
            int value = -1;
            if (useTempFile) {
                try {
                    if (readPosition <= 0L) {
                        GetTempStream().Seek(0L);
                    }
                    value = GetTempStream().ReadByte();
                } catch (System.IO.IOException ex) {
                    throw new ArchiveException(ex);
                }
            } else if (readPosition >= 0L && readPosition < memoryBuffer.GetCount()) {
                value = memoryBuffer.GetAt((int) readPosition) & 255;
            } else {
                value = -1;
            }
            if (value > -1) {
                readPosition++;
            }
            if (value < 0) {
                return 0;
            }
            return value;
        }
        /// <summary>
        /// Keeps bytesWritten and the CRC in step with the array Write.
        /// </summary>
        internal void WriteSingleByte(int value) {
            if (useTempFile) {
                try {
                    GetTempStream().WriteByte(value);
                } catch (System.IO.IOException ex) {
                    throw new ArchiveException(ex);
                }
            } else {
                memoryBuffer.AppendByte((byte) value);
            }
            bytesWritten++;
            crc.UpdateByte((byte) value);
        }
        public long GetBytesWritten() {
            return bytesWritten;
        }
        /// <summary>
        /// Both interfaces report bytesWritten as the processed length, which Coder.CheckSizes
        /// compares against the total length.
        /// </summary>
        long IOutputStream.GetProcessedLength() {
            return this.GetBytesWritten();
        }
        long IInputStream.GetProcessedLength() {
            return this.GetBytesWritten();
        }
        /// <summary>
        /// Returns the running CRC as a signed int, the form that ExtractCallback.FinishItem
        /// compares against.
        /// </summary>
        public int GetCrc() {
            return (int) crc.GetDigest();
        }
        /// <summary>
        /// Closes and deletes the temp file, empties the memory buffer and rewinds reading. A later
        /// write in file mode creates a new temp file.
        /// </summary>
        public void ResetBuffers() {
            if (tempFile != null) {
                try {
                    tempFile.Close();
                    tempFile = null;
                    tempFilePath.Delete();
                    tempFilePath = null;
                } catch (System.IO.IOException ex) {
                    throw new ArchiveException(ex);
                }
            }
            if (memoryBuffer != null) {
                memoryBuffer.Clear();
            }
            readPosition = 0L;
        }
        void IOutputStream.Reset() {
            this.ResetBuffers();
        }
        void IInputStream.Reset() {
            this.ResetBuffers();
        }
        /// <summary>
        /// A declared length wins when positive. For example, SetKnownLength(500) with 120 bytes
        /// written reports 500.
        /// </summary>
        public long GetLength() {
            if (knownLength > 0L) {
                return knownLength;
            }
            return bytesWritten;
        }
        long IInputStream.GetTotalLength() {
            return this.GetLength();
        }
        long IOutputStream.GetTotalLength() {
            return this.GetLength();
        }
        public void SetKnownLength(long length) {
            knownLength = length;
        }
        /// <summary>
        /// Returns the memory buffer's own array and throws in file mode.
        /// </summary>
        public byte[] GetBuffer() {
            if (useTempFile) {
                throw new ArchiveException("Not to support get buffer when it uses temp file.");
            }
            return memoryBuffer.GetBuffer();
        }
        /// <summary>
        /// Returns a copy of the memory contents, or null in file mode.
        /// </summary>
        public byte[] GetBufferCopy() {
            if (memoryBuffer != null) {
                return memoryBuffer.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Each adapter is created once and reused; only the ByteStream wrapper is built on every
        /// call.
        /// </summary>
        public ArchiveCore.ByteStream GetReadStream() {
            if (readAdapter == null) {
                readAdapter = new ReadStreamAdapter(this);
            }
            return ArchiveCore.ByteStream.FromStream(readAdapter);
        }
        public ArchiveCore.ByteStream GetWriteStream() {
            if (writeAdapter == null) {
                writeAdapter = new WriteStreamAdapter(this);
            }
            return ArchiveCore.ByteStream.FromStream(writeAdapter);
        }
        public long GetReadPosition() {
            return readPosition;
        }
        public void Flush() {
        }
    }
    /// <summary>
    /// A forward-only read view of an OutputBuffer, so it cannot seek, write or be resized.
    /// </summary>
    internal class ReadStreamAdapter : System.IO.Stream {
        private OutputBuffer buffer;
        internal ReadStreamAdapter(OutputBuffer source) {
            buffer = source;
        }
        public int NextByte() {
            return buffer.ReadSingleByte();
        }
        /// <summary>
        /// End of data comes back as 0, which matches what System.IO.Stream callers expect at the
        /// end.
        /// </summary>
        public override int Read(byte[] data, int offset, int count) {
            return buffer.Read(data, offset, count);
        }
        public override bool CanRead {
            get {
                return true;
            }
        }
        public override bool CanSeek {
            get {
                return false;
            }
        }
        public override bool CanWrite {
            get {
                return false;
            }
        }
        public override void Flush() {
        }
        public override long Length {
            get {
                return buffer.GetLength();
            }
        }
        public override long Position {
            get {
                return buffer.GetReadPosition();
            }
            // Assigning Position has no effect; the position only moves by reading.
            set {
            }
        }
        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            throw new System.NotSupportedException("Not Support seek");
        }
        public override void SetLength(long value) {
            throw new System.NotSupportedException("Not Support set length");
        }
        public override void Write(byte[] data, int offset, int count) {
            throw new System.NotSupportedException("Not Support write");
        }
    }
    /// <summary>
    /// A forward-only write view of an OutputBuffer that appends every write.
    /// </summary>
    internal class WriteStreamAdapter : System.IO.Stream {
        private OutputBuffer buffer;
        internal WriteStreamAdapter(OutputBuffer target) {
            buffer = target;
        }
        public void PutByte(int value) {
            buffer.WriteSingleByte(value);
        }
        public override void Write(byte[] data, int offset, int count) {
            buffer.Write(data, offset, count);
        }
        public override bool CanRead {
            get {
                return false;
            }
        }
        public override bool CanSeek {
            get {
                return false;
            }
        }
        public override bool CanWrite {
            get {
                return true;
            }
        }
        public override void Flush() {
        }
        public override long Length {
            get {
                return buffer.GetLength();
            }
        }
        /// <summary>
        /// Position reports the bytes written so far, and assigning it has no effect.
        /// </summary>
        public override long Position {
            get {
                return buffer.GetBytesWritten();
            }
            set {
            }
        }
        public override int Read(byte[] data, int offset, int count) {
            throw new System.NotSupportedException("Not support read");
        }
        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            throw new System.NotSupportedException("Not support seek");
        }
        public override void SetLength(long value) {
            throw new System.NotSupportedException("Not support set length");
        }
    }
    /// <summary>
    /// A plain holder for four integers that are set by the constructor and exposed as public
    /// fields.
    /// </summary>
    internal class SlotRange {
        public int Start;
        public int End;
        public int Step;
        public int Count;
        public SlotRange(int start, int end, int step, int count) {
            Start = start;
            End = end;
            Step = step;
            Count = count;
        }
    }
    /// <summary>
    /// Numeric method ids shared by CoderInfo, Coder.CreateCoder and the filters that BuildCoder
    /// sets up.
    /// </summary>
    internal class CoderIds {
        public const long DeltaId = 3L;
        public const long LzmaId = 196865L;
        public const long BcjId = 50528515L;
        public const long Bcj2Id = 50528539L;
        public const long PpcId = 50528773L;
        public const long AlphaId = 50529025L;
        public const long Ia64Id = 50529281L;
        public const long ArmId = 50529537L;
        public const long M68Id = 50529797L;
        public const long ArmtId = 50530049L;
        public const long SparcId = 50530309L;
        public const long PpmdId = 197633L;
        public const long ExperimentalId = 229121L;
        public const long BZip2Id = 262658L;
        public const long CopyId = 0L;
        public const long DeflateId = 262408L;
        public const long Aes256Id = 116459265L;
        public const long Lzma2Id = 33L;
        /// <summary>
        /// Returns the display name for a known id and the empty string for anything else.
        /// CoderInfo.FromId stores that result as MethodName.
        /// </summary>
        public static string GetMethodName(long id) {
            if (id == 3L) {
                return "Delta";
            }
            if (id == LzmaId) {
                return "Lzma";
            }
            if (id == BcjId) {
                return "BCJ";
            }
            if (id == Bcj2Id) {
                return "BCJ2";
            }
            if (id == PpcId) {
                return "PPC";
            }
            if (id == AlphaId) {
                return "Alpha";
            }
            if (id == Ia64Id) {
                return "IA64";
            }
            if (id == ArmId) {
                return "ARM";
            }
            if (id == M68Id) {
                return "M68";
            }
            if (id == ArmtId) {
                return "ARMT";
            }
            if (id == SparcId) {
                return "Sparc";
            }
            if (id == PpmdId) {
                return "PPMD";
            }
            if (id == ExperimentalId) {
                return "Experimental";
            }
            if (id == BZip2Id) {
                return "BZip2";
            }
            if (id == 0L) {
                return "Copy";
            }
            if (id == DeflateId) {
                return "Deflate";
            }
            if (id == Aes256Id) {
                return "AES256";
            }
            if (id == Lzma2Id) {
                return "Lzma2";
            }
            return "";
        }
    }
}
