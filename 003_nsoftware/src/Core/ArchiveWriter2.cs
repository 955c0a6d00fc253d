/*
 * Builds new zip, tar, gzip and bzip2 archives, or modifies existing zip and tar archives, through
 * an underlying writer object held in FArchive. Opening or creating an archive fills the Files
 * list. The Add, Update and Remove methods then queue changes on Files, with each entry carrying a
 * data source code and an action code. Save, SaveStream and SaveBytes apply encryption settings,
 * replay the queued entries into the writer through WriteEntries, and compress. During compression
 * the writer calls back into the handlers here, which supply data from InputStream or InputBytes
 * and pass events on to Listener.
 */
namespace Core {
    using System;
    using System.Collections;
    using System.IO;

    /// <summary>
    /// Holds at most one open writer at a time in FArchive, together with the pending Files list
    /// and all settings. Every open or create method refuses to run while FArchive is set, so
    /// CloseArchive must run between two archives.
    /// </summary>
    [TypeInfoAttribute("ArchiveWriter", 8706, "")]
    public class ArchiveWriter2 : ProviderSettings {
        /// <summary>
        /// These handler fields sit behind the public events at the end of the class, whose add and
        /// remove accessors combine into them. The callbacks in this class raise their
        /// notifications through Listener.
        /// </summary>
        protected internal FileDataSourceEvent PrepareFileHandler;
        protected internal FileSizeEvent BeforeCompressFileHandler;
        protected internal FileDataSourceEventHandler AfterCompressFileHandler;
        protected internal OverallProgressEventHandler ProgressHandler;
        protected internal RecipientFoundEvent RecipientFoundHandler;
        protected internal PasswordNeededEventHandler DecryptionPasswordHandler;
        /// <summary>
        /// Listener is set in the constructor only when the owner implements IArchiveEvents. While
        /// it is null, every event relay below is skipped, and values a listener could change, such
        /// as cancel flags, user actions and passwords, keep the values the writer passed in.
        /// </summary>
        protected internal IArchiveEvents Listener;
        /// <summary>
        /// FArchive is the current writer, or null when no archive is open. Its concrete type
        /// follows ArchiveKind, and the as-casts throughout assume the pairing set in
        /// CreateArchiveInstance.
        /// </summary>
        protected internal SBArcBase.TElBaseArchive FArchive;
        /// <summary>
        /// ArchiveKind is the format code used across the class: 1 zip, 2 gzip, 3 bzip2, 4 tar, 5
        /// tar with gzip and 6 tar with bzip2, as built in CreateArchiveInstance. It is 0 when no
        /// writer has been built.
        /// </summary>
        protected internal int ArchiveKind;
        /// <summary>
        /// Level and algorithm are copied into the writer only when CreateArchiveInstance builds
        /// it, so changing them while an archive is open does not reach that writer. Only zip
        /// writers receive the algorithm. ResetState restores level 6 and algorithm 8.
        /// </summary>
        protected internal uint CompressionLevel;
        protected internal uint CompressionAlgorithm;
        /// <summary>
        /// EncryptionType is a code from 0 to 4, checked by SetEncryptionType. Only the zip writer
        /// acts on 2, 3 and 4 (see ApplyEncryptionSettings), and Save and SaveStream reject those
        /// codes for every other kind.
        /// </summary>
        protected internal int EncryptionType;
        protected internal string EncryptionAlgorithmName;
        /// <summary>
        /// A KeyLength of 0 means the size is derived. For type 3 the key size then comes from
        /// EncryptionAlgorithmName; for type 4 the writer's own key length is left unchanged.
        /// </summary>
        protected internal uint KeyLength;
        /// <summary>
        /// EncryptionPassword is used for entries written on save. For types 2 to 4,
        /// ApplyEncryptionSettings writes it over the ArchivePassword that the zip writer received
        /// at creation.
        /// </summary>
        protected internal string EncryptionPassword;
        protected internal string Comment;
        protected internal CertificateEntry RecipientCertificate;
        /// <summary>
        /// IgnoreOlderFiles is passed to ShouldUpdateFromDisk for loaded entries marked for update.
        /// It is exposed as the config name IgnoreOlderFilesWhenUpdating and is true after
        /// ResetState.
        /// </summary>
        protected internal bool IgnoreOlderFiles;
        /// <summary>
        /// ArchiveFileName is the path given to OpenFile; it is empty after CreateNewArchive,
        /// OpenStream and OpenBytes. A save compresses in place only when its target equals this
        /// path, ignoring case.
        /// </summary>
        protected internal string ArchiveFileName;
        /// <summary>
        /// InputStream is the single data source for every entry whose DataSource is 1, so all such
        /// entries in one save read from this same object.
        /// </summary>
        protected internal System.IO.Stream InputStream;
        /// <summary>
        /// InputBytes is the single data source for entries with DataSource 2. ResetState sets it
        /// to an empty array rather than null.
        /// </summary>
        protected internal byte[] InputBytes;
        protected internal CertificateEntry SigningCertificate;
        /// <summary>
        /// EncryptRecipientList is the list this class owns. EncryptRecipients is the public view:
        /// it points at that list, or is null after SetEncryptRecipients(null).
        /// </summary>
        protected internal CertificateList2 EncryptRecipientList;
        protected internal CertificateList2 EncryptRecipients;
        /// <summary>
        /// ArchivePassword is handed to the zip writer when it is built. OnZipPasswordNeeded also
        /// returns it when the writer asks for a password.
        /// </summary>
        protected internal string ArchivePassword;
        /// <summary>
        /// DecryptRecipientList is the owned list and DecryptRecipients its public view, following
        /// the same rule as the encrypt pair. tsbZipPrivateKeyNeededEventCallback searches the
        /// owned list.
        /// </summary>
        protected internal CertificateList2 DecryptRecipientList;
        protected internal CertificateList2 DecryptRecipients;
        /// <summary>
        /// OpenedStream is the memory stream OpenBytes builds over the caller's bytes. It is the
        /// only stream CloseArchive disposes; a stream given to OpenStream is never stored here.
        /// </summary>
        protected internal System.IO.Stream OpenedStream;
        /// <summary>
        /// Files is the pending view of the archive: loaded entries plus queued additions, updates
        /// and removals. Its ForceWrite flag is raised around Clear and around the action changes
        /// in UpdateFiles, and lowered in finally blocks.
        /// </summary>
        protected internal ArchivedFileList2 Files;
        /// <summary>
        /// The three tar format flags are copied into tar writers at creation. They are set and
        /// read through config names of the same spelling.
        /// </summary>
        protected internal bool UsePax;
        protected internal bool UseUStar;
        protected internal bool ForceUStar;
        /// <summary>
        /// SkipPrompts becomes the starting answer, through BoolToFlag, that each user-action
        /// callback hands to the listener.
        /// </summary>
        protected internal bool SkipPrompts;
        protected internal string TempPath;
        /// <summary>
        /// FilenamesCharset is applied to zip, tar and gzip writers at creation, and only when it
        /// is non-empty. The bzip2 writer never receives it.
        /// </summary>
        protected internal string FilenamesCharset;

        /// <summary>
        /// Returns the component to its defaults. Any open archive is closed first, because
        /// CloseArchive clears Files and releases the writer. It then drops both certificates,
        /// empties both recipient lists, and restores the format flags, passwords and codes. The
        /// recipient lists and Files must already exist, which is why the constructor creates them
        /// before calling this.
        /// </summary>
        internal void ResetState() {
            if (FArchive != null) {
                CloseArchive();
            }
            SetRecipientCertificate(null);
            SetSigningCertificate(null);
            InputStream = null;
            EncryptRecipientList.Clear();
            DecryptRecipientList.Clear();
            ArchiveKind = 0;
            EncryptionType = 0;
            CompressionAlgorithm = 8;
            CompressionLevel = 6;
            KeyLength = 0;
            ArchiveFileName = "";
            EncryptionAlgorithmName = "";
            Comment = "";
            EncryptionPassword = "";
            ArchivePassword = "";
            SkipPrompts = false;
            TempPath = "";
            InputBytes = SBUtils.__Global.EmptyArray();
            UsePax = true;
            UseUStar = true;
            ForceUStar = false;
            FilenamesCharset = "";
            IgnoreOlderFiles = true;
        }

        /// <summary>
        /// Builds the writer for a kind code and copies the current settings and callbacks into it.
        /// ArchiveKind is reset to 0 first and set to kind only at the very end, so an exception
        /// while building leaves it at 0. A writer already in FArchive would be replaced without
        /// being closed, so every caller checks that FArchive is null first.
        /// </summary>
        protected internal void CreateArchiveInstance(int kind) {
            ArchiveKind = 0;
            switch (kind) {
                case 1:
                    // The zip writer receives level, algorithm and ArchivePassword, plus handlers
                    // for compression start and finish, progress, password, private key and user
                    // action. ApplyEncryptionSettings may later replace the password with
                    // EncryptionPassword.
                    FArchive = new SBArcZip.TElZipWriter((SBBaseClasses.TSBComponentBase)null);
                    (FArchive as SBArcZip.TElZipWriter).CompressionLevel = CompressionLevel;
                    (FArchive as SBArcZip.TElZipWriter).CompressionAlgorithm = CompressionAlgorithm;
                    (FArchive as SBArcZip.TElZipWriter).Password = ArchivePassword;
                    (FArchive as SBArcZip.TElZipWriter).OnCompressionStart += new SBArcZip.TSBZipCompressionStartEvent(
                        tsbZipCompressionStartEventCallback);
                    (FArchive as SBArcZip.TElZipWriter).OnCompressionFinished += new SBArcZip.TSBZipCompressionFinishedEvent(
                        tsbZipCompressionFinishedEventCallback);
                    (FArchive as SBArcZip.TElZipWriter).OnProgress += new SBArcZip.TSBZipProgressEvent(
                        OnZipProgress);
                    (FArchive as SBArcZip.TElZipWriter).OnPasswordNeeded += new SBArcZip.TSBZipPasswordNeededEvent(
                        OnZipPasswordNeeded);
                    (FArchive as SBArcZip.TElZipWriter).OnPrivateKeyNeeded += new SBArcZip.TSBZipPrivateKeyNeededEvent(
                        tsbZipPrivateKeyNeededEventCallback);
                    (FArchive as SBArcZip.TElZipWriter).OnUserActionNeeded += new SBArcZip.TSBZipUserActionNeededEvent(
                        tsbZipUserActionNeededEventCallback);
                    // A null or empty charset leaves the writer's own default in place.
                    if ((FilenamesCharset != null && FilenamesCharset.Length > 0)) {
                        (FArchive as SBArcZip.TElZipWriter).FilenamesCharset = FilenamesCharset;
                    }
                    break;
                case 4:
                    // Kinds 4, 5 and 6 build the same tar writer with identical settings and
                    // callbacks; they differ only in CompressionMethod, which is none, gzip or
                    // bzip2 respectively.
                    FArchive = new SBArcTar.TElTarWriter((SBBaseClasses.TSBComponentBase)null);
                    (FArchive as SBArcTar.TElTarWriter).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmNone;
                    (FArchive as SBArcTar.TElTarWriter).CompressionLevel = CompressionLevel;
                    (FArchive as SBArcTar.TElTarWriter).UsePax = UsePax;
                    (FArchive as SBArcTar.TElTarWriter).UseUStar = UseUStar;
                    (FArchive as SBArcTar.TElTarWriter).ForceUStar = ForceUStar;
                    (FArchive as SBArcTar.TElTarWriter).OnCompressionStart += new SBArcTar.TSBTarCompressionStartEvent(
                        tsbTarCompressionStartEventCallback);
                    (FArchive as SBArcTar.TElTarWriter).OnCompressionFinished += new SBArcTar.TSBTarCompressionFinishedEvent(
                        tsbTarCompressionFinishedEventCallback);
                    (FArchive as SBArcTar.TElTarWriter).OnProgress += new SBArcTar.TSBTarProgressEvent(
                        OnTarProgress);
                    (FArchive as SBArcTar.TElTarWriter).OnUserActionNeeded += new SBArcTar.TSBTarUserActionNeededEvent(
                        OnTarUserActionNeeded);
                    if ((FilenamesCharset != null && FilenamesCharset.Length > 0)) {
                        (FArchive as SBArcTar.TElTarWriter).FilenamesCharset = FilenamesCharset;
                    }
                    break;
                case 5:
                    FArchive = new SBArcTar.TElTarWriter((SBBaseClasses.TSBComponentBase)null);
                    (FArchive as SBArcTar.TElTarWriter).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmGZip;
                    (FArchive as SBArcTar.TElTarWriter).CompressionLevel = CompressionLevel;
                    (FArchive as SBArcTar.TElTarWriter).UsePax = UsePax;
                    (FArchive as SBArcTar.TElTarWriter).UseUStar = UseUStar;
                    (FArchive as SBArcTar.TElTarWriter).ForceUStar = ForceUStar;
                    (FArchive as SBArcTar.TElTarWriter).OnCompressionStart += new SBArcTar.TSBTarCompressionStartEvent(
                        tsbTarCompressionStartEventCallback);
                    (FArchive as SBArcTar.TElTarWriter).OnCompressionFinished += new SBArcTar.TSBTarCompressionFinishedEvent(
                        tsbTarCompressionFinishedEventCallback);
                    (FArchive as SBArcTar.TElTarWriter).OnProgress += new SBArcTar.TSBTarProgressEvent(
                        OnTarProgress);
                    (FArchive as SBArcTar.TElTarWriter).OnUserActionNeeded += new SBArcTar.TSBTarUserActionNeededEvent(
                        OnTarUserActionNeeded);
                    if ((FilenamesCharset != null && FilenamesCharset.Length > 0)) {
                        (FArchive as SBArcTar.TElTarWriter).FilenamesCharset = FilenamesCharset;
                    }
                    break;
                case 6:
                    FArchive = new SBArcTar.TElTarWriter((SBBaseClasses.TSBComponentBase)null);
                    (FArchive as SBArcTar.TElTarWriter).CompressionMethod = SBArcTar.TSBTarCompressMethod.cmBZip2;
                    (FArchive as SBArcTar.TElTarWriter).CompressionLevel = CompressionLevel;
                    (FArchive as SBArcTar.TElTarWriter).UsePax = UsePax;
                    (FArchive as SBArcTar.TElTarWriter).UseUStar = UseUStar;
                    (FArchive as SBArcTar.TElTarWriter).ForceUStar = ForceUStar;
                    (FArchive as SBArcTar.TElTarWriter).OnCompressionStart += new SBArcTar.TSBTarCompressionStartEvent(
                        tsbTarCompressionStartEventCallback);
                    (FArchive as SBArcTar.TElTarWriter).OnCompressionFinished += new SBArcTar.TSBTarCompressionFinishedEvent(
                        tsbTarCompressionFinishedEventCallback);
                    (FArchive as SBArcTar.TElTarWriter).OnProgress += new SBArcTar.TSBTarProgressEvent(
                        OnTarProgress);
                    (FArchive as SBArcTar.TElTarWriter).OnUserActionNeeded += new SBArcTar.TSBTarUserActionNeededEvent(
                        OnTarUserActionNeeded);
                    if ((FilenamesCharset != null && FilenamesCharset.Length > 0)) {
                        (FArchive as SBArcTar.TElTarWriter).FilenamesCharset = FilenamesCharset;
                    }
                    break;
                case 2:
                    // The gzip and bzip2 writers get only the level, progress and user-action
                    // callbacks. They hold a single stream, and WriteEntries drives their
                    // compression directly instead of relying on start and finish callbacks.
                    FArchive = new SBArcGZip.TElGZipWriter((SBBaseClasses.TSBComponentBase)null);
                    (FArchive as SBArcGZip.TElGZipWriter).CompressionLevel = CompressionLevel;
                    (FArchive as SBArcGZip.TElGZipWriter).OnProgress += new SBArcGZip.TSBGZipProgressEvent(
                        OnGZipProgress);
                    (FArchive as SBArcGZip.TElGZipWriter).OnUserActionNeeded += new SBArcGZip.TSBGZipUserActionNeededEvent(
                        OnGZipUserActionNeeded);
                    if ((FilenamesCharset != null && FilenamesCharset.Length > 0)) {
                        (FArchive as SBArcGZip.TElGZipWriter).FilenamesCharset = FilenamesCharset;
                    }
                    break;
                case 3:
                    // Unlike the gzip branch, no FilenamesCharset is set on the bzip2 writer.
                    FArchive = new SBArcBZip2.TElBZip2Writer((SBBaseClasses.TSBComponentBase)null);
                    (FArchive as SBArcBZip2.TElBZip2Writer).CompressionLevel = CompressionLevel;
                    (FArchive as SBArcBZip2.TElBZip2Writer).OnProgress += new SBArcBZip2.TSBBzip2ProgressEvent(
                        OnBZip2Progress);
                    (FArchive as SBArcBZip2.TElBZip2Writer).OnUserActionNeeded += new SBArcBZip2.TSBBzip2UserActionNeededEvent(
                        OnBZip2UserActionNeeded);
                    break;
                default:
                    // Any other code, including 0, is rejected here, before ArchiveKind is
                    // assigned.
                    ValueUtilities.ThrowWithCode(40894467, "Unsupported archive type");
                    break;
            }
            ArchiveKind = kind;
        }

        /// <summary>
        /// Rebuilds Files from what the writer currently holds and marks every loaded entry with
        /// ActionType 1. It runs after each open and after each save, so pending actions from
        /// before a save are dropped and replaced by the writer's state.
        /// </summary>
        protected internal void LoadFiles() {
            // ForceWrite is raised only for the Clear and is always lowered in finally, even if
            // Clear throws.
            Files.ForceWrite = true;
            try {
                Files.Clear();
            }
            finally {
                Files.ForceWrite = false;
            }
            // A kind of 0 matches no case and leaves Files empty.
            switch (ArchiveKind) {
                case 1:
                    LoadFilesFromArchive((FArchive as SBArcZip.TElZipWriter).Directory);
                    break;
                case 4:
                case 5:
                case 6:
                    LoadFilesFromArchive((FArchive as SBArcTar.TElTarWriter).Directory);
                    break;
                case 2:
                    LoadFilesFromArchive((FArchive as SBArcGZip.TElGZipWriter));
                    break;
                case 3:
                    // A bzip2 stream stores no entry name, so the single entry is named after the
                    // last path component of ArchiveFileName.
                    LoadFilesFromArchive((FArchive as SBArcBZip2.TElBZip2Writer), ArchiveFileName);
                    break;
            }
        }

        /// <summary>
        /// Adds folder entries for path and each of its ancestors that are not yet in Files,
        /// comparing paths while ignoring case. It walks upward by recursion and stops at the first
        /// path already present, taking that path's ancestors as present too. Example: with Files
        /// empty, "a/b/c" adds "a/b/c", then "a/b", then "a", and the walk ends when an empty path
        /// comes back.
        /// </summary>
        protected internal void EnsureDirectoryEntry(string path) {
            // An empty path denotes the archive root and needs no entry.
            if (!SBStrUtils.__Global.StringIsEmpty(path)) {
                bool found = false;
                int last = (Files.Count - 1);
                // This is a linear scan, so each call costs one pass over Files for the path and
                // one more for every ancestor it adds.
                for (int i = 0; i <= last; i++) {
                    if (SBStrUtils.__Global.StringEquals(Files.GetItem3(i).FullPath, path, true)) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    // The local entry is disposed when the block ends, right after Files.Add. By
                    // contrast, AddFile passes its instance to AppendReference and does not
                    // dispose it.
                    using (var entry = new ArchivedFile2()) {
                        entry.FilePath = path;
                        entry.DataSource = 0;
                        entry.ActionType = 0;
                        entry.IsDirectory = true;
                        entry.ActionRulesEnabled = true;
                        Files.Add(entry);
                    }
                    // The recursion runs only after the child has been added, so entries land
                    // deepest first, for example "a/b/c" before "a/b".
                    EnsureDirectoryEntry(SBStrUtils.__Global.PathCutLastComponent(path));
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose FullPath equals path, using the two-argument StringEquals
        /// rather than the ignore-case form used in EnsureDirectoryEntry and the compression
        /// callbacks. It returns null when nothing matches. Callers pass paths through
        /// ZipPathNormalizeSlashes first so that separators agree.
        /// </summary>
        protected internal ArchivedFile2 FindFileEntry(string path) {
            ArchivedFile2 result = null;
            int last = (Files.Count - 1);
            for (int i = 0; i <= last; i++) {
                if (SBStrUtils.__Global.StringEquals(Files.GetItem3(i).FullPath, path)) {
                    result = Files.GetItem3(i);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Walks a zip directory depth-first, adding each child before descending into it, so Files
        /// lists a folder ahead of its contents, for example a, a/x, a/y, b. Loaded entries get
        /// ActionType 1, which the removeMissing pass of UpdateFiles and the read-only branch of
        /// WriteEntries later rely on.
        /// </summary>
        protected internal void LoadFilesFromArchive(SBArcZip.TElZipArchiveDirectoryEntry RootEntry) {
            int last = (RootEntry.EntriesCount - 1);
            for (int i = 0; i <= last; i++) {
                using (ArchivedFile2 file = new ArchivedFile2()) {
                    file.AssignFile(RootEntry[i]);
                    file.ActionType = 1;
                    file.ActionRulesEnabled = true;
                    Files.Add(file);
                }
                if (RootEntry[i].IsDirectory) {
                    LoadFilesFromArchive(RootEntry[i]);
                }
            }
        }

        /// <summary>
        /// Performs the same depth-first walk as the zip overload, here over tar directory entries.
        /// </summary>
        protected internal void LoadFilesFromArchive(SBArcTar.TElTarArchiveDirectoryEntry RootEntry) {
            int last = (RootEntry.EntriesCount - 1);
            for (int i = 0; i <= last; i++) {
                using (ArchivedFile2 file = new ArchivedFile2()) {
                    file.AssignFile(RootEntry[i]);
                    file.ActionType = 1;
                    file.ActionRulesEnabled = true;
                    Files.Add(file);
                }
                if (RootEntry[i].IsDirectory) {
                    LoadFilesFromArchive(RootEntry[i]);
                }
            }
        }

        /// <summary>
        /// A gzip archive yields exactly one entry, built from the writer's Attributes. When
        /// Attributes is missing, the archive is reported as invalid and nothing is added.
        /// </summary>
        protected internal void LoadFilesFromArchive(SBArcGZip.TElGZipWriter Archive) {
            if (Archive.Attributes != null) {
                using (ArchivedFile2 file = new ArchivedFile2()) {
                    file.AssignFile(Archive.Attributes);
                    file.ActionType = 1;
                    file.ActionRulesEnabled = true;
                    Files.Add(file);
                }
            }
            else {
                ValueUtilities.ThrowWithCode(40894477, "Invalid archive");
            }
        }

        /// <summary>
        /// Always adds one entry, because a bzip2 writer has no directory to walk.
        /// </summary>
        protected internal void LoadFilesFromArchive(SBArcBZip2.TElBZip2Writer Archive, string ArchiveName) {
            using (ArchivedFile2 file = new ArchivedFile2()) {
                file.AssignFile(Archive, SBStrUtils.__Global.PathLastComponent(ArchiveName));
                file.ActionType = 1;
                file.ActionRulesEnabled = true;
                Files.Add(file);
            }
        }

        /// <summary>
        /// Pushes EncryptionType and its companion settings into the zip writer just before entries
        /// are written. Other kinds match no case and stay unencrypted; Save and SaveStream back
        /// this up by rejecting types 2 to 4 for them.
        /// </summary>
        protected internal void ApplyEncryptionSettings() {
            switch (ArchiveKind) {
                case 1:
                    switch (EncryptionType) {
                        // Types 0 and 1 both switch encryption off.
                        case 0:
                        case 1:
                            (FArchive as SBArcZip.TElZipWriter).Encrypt = false;
                            break;
                        // Type 2 is plain password encryption: Encrypt is on, and neither
                        // WinZipEncryption nor StrongEncryption is set.
                        case 2:
                            (FArchive as SBArcZip.TElZipWriter).Encrypt = true;
                            (FArchive as SBArcZip.TElZipWriter).WinZipEncryption = false;
                            (FArchive as SBArcZip.TElZipWriter).StrongEncryption = false;
                            (FArchive as SBArcZip.TElZipWriter).Password = EncryptionPassword;
                            break;
                        // Type 3 uses the WinZipEncryption path. An explicit KeyLength takes
                        // precedence; otherwise EncryptionAlgorithmName is parsed and GetKeySize
                        // supplies the size for that algorithm.
                        case 3:
                            (FArchive as SBArcZip.TElZipWriter).Encrypt = true;
                            (FArchive as SBArcZip.TElZipWriter).WinZipEncryption = true;
                            (FArchive as SBArcZip.TElZipWriter).StrongEncryption = false;
                            if (KeyLength > 0) {
                                (FArchive as SBArcZip.TElZipWriter).WinZipAesKeySize = KeyLength;
                            }
                            else {
                                (FArchive as SBArcZip.TElZipWriter).WinZipAesKeySize = AlgorithmConverter.GetKeySize(AlgorithmConverter.ParseAlgorithm(EncryptionAlgorithmName));
                            }
                            (FArchive as SBArcZip.TElZipWriter).Password = EncryptionPassword;
                            break;
                        // Type 4 uses the StrongEncryption path. The algorithm always comes from
                        // EncryptionAlgorithmName, and KeyLength is written only when it is
                        // positive.
                        case 4:
                            (FArchive as SBArcZip.TElZipWriter).Encrypt = true;
                            (FArchive as SBArcZip.TElZipWriter).WinZipEncryption = false;
                            (FArchive as SBArcZip.TElZipWriter).StrongEncryption = true;
                            (FArchive as SBArcZip.TElZipWriter).StrongEncryptionInfo.EncryptionAlgorithm = AlgorithmConverter.ParseAlgorithm(EncryptionAlgorithmName);
                            if (KeyLength > 0) {
                                (FArchive as SBArcZip.TElZipWriter).StrongEncryptionInfo.KeyLength = KeyLength;
                            }
                            (FArchive as SBArcZip.TElZipWriter).Password = EncryptionPassword;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Replays the pending Files list into the writer. Entries are copied into a separate list
        /// and sorted, then each is offered to the listener's PrepareFile event, which may change
        /// its source, disk path or action, before it is applied. Loaded entries (IsReadOnly) are
        /// removed for ActionType 3 or replaced for ActionType 2; other entries are added unless
        /// their action is 3 or 5. For zip and tar this only stages entries and the caller
        /// compresses; for gzip and bzip2 compression happens here, to fileName or, when fileName
        /// is empty, to output.
        /// </summary>
        protected internal void WriteEntries(string fileName, System.IO.Stream output) {
            MemoryStream stream;
            // Both checks run before anything is touched. An empty Files list is treated as an
            // error, not as an empty archive.
            if (FArchive == null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
            }
            if (Files.Count == 0) {
                ValueUtilities.ThrowWithCode(40894472, "Not set files for archive");
            }
            int i;
            int last;
            SBLists.ArrayList sorted;
            SBArcZip.TElZipArchiveDirectoryEntry zipEntry;
            SBArcTar.TElTarArchiveDirectoryEntry tarEntry;
            SBArcZip.TElZipArchiveDirectoryEntry zipDir;
            ArchivedFile2 file;
            // Sorting is done on a separate list, so Files keeps its own order for callers.
            sorted = new SBLists.ArrayList();
            try {
                last = (Files.Count - 1);
                for (i = 0; i <= last; i++) {
                    sorted.Add(Files.GetItem3(i));
                }
                // The order comes from ReverseNameComparer. The folder removals below depend on
                // it, because a folder is removed only if the writer shows it as empty at the
                // moment it is reached.
                sorted.Sort(new ReverseNameComparer() as IComparer);
                last = (sorted.Count - 1);
                for (i = 0; i <= last; i++) {
                    file = sorted[i] as ArchivedFile2;
                    // The one-element arrays from PackInt and PackString let the listener write
                    // back new values, which are unpacked into the entry after the event returns.
                    if (Listener != null) {
                        int[] dataSource = ValueUtilities.PackInt(file.DataSource);
                        string[] diskPath = ValueUtilities.PackString(file.DiskPath);
                        int[] action = ValueUtilities.PackInt(file.ActionType);
                        Listener.FirePrepareFile(file.FullPath, file.Size, dataSource, diskPath, action);
                        file.DataSource = ValueUtilities.UnpackInt(dataSource);
                        file.DiskPath = ValueUtilities.UnpackString(diskPath);
                        file.ActionType = ValueUtilities.UnpackInt(action);
                    }
                    // IsReadOnly marks entries that came from the loaded archive. Only actions 3
                    // and 2 do anything for them; any other action leaves them in the writer
                    // unchanged.
                    if (file.IsReadOnly) {
                        switch (file.ActionType) {
                            case 3:
                                switch (ArchiveKind) {
                                    case 1:
                                        // A folder is removed only when the writer's directory
                                        // shows no children under it. A folder that still holds
                                        // entries, or one the writer cannot find, stays.
                                        if (file.IsFolder) {
                                            zipEntry = (FArchive as SBArcZip.TElZipWriter).Directory.EntryWithPath(file.FullPath);
                                            if ((zipEntry != null && zipEntry.EntriesCount == 0)) {
                                                (FArchive as SBArcZip.TElZipWriter).Remove(file.FullPath);
                                            }
                                        }
                                        else {
                                            (FArchive as SBArcZip.TElZipWriter).Remove(file.FullPath);
                                        }
                                        break;
                                    case 4:
                                    case 5:
                                    case 6:
                                        if (file.IsFolder) {
                                            tarEntry = (FArchive as SBArcTar.TElTarWriter).Directory.EntryWithPath(file.FullPath);
                                            if ((tarEntry != null && tarEntry.EntriesCount == 0)) {
                                                (FArchive as SBArcTar.TElTarWriter).Remove(file.FullPath);
                                            }
                                        }
                                        else {
                                            (FArchive as SBArcTar.TElTarWriter).Remove(file.FullPath);
                                        }
                                        break;
                                }
                                break;
                            case 2:
                                // Replacement happens only for files, and only when
                                // ShouldUpdateFromDisk agrees given IgnoreOlderFiles. The old
                                // entry is removed first, and a new one is added in the same
                                // folder.
                                if (!file.IsFolder && file.ShouldUpdateFromDisk(IgnoreOlderFiles)) {
                                    switch (ArchiveKind) {
                                        case 1:
                                            (FArchive as SBArcZip.TElZipWriter).Remove(file.FullPath);
                                            // An empty DirectoryName means the archive root;
                                            // otherwise MakeDir supplies the folder entry that the
                                            // file is added under.
                                            if (SBStrUtils.__Global.StringIsEmpty(file.DirectoryName)) {
                                                zipDir = (FArchive as SBArcZip.TElZipWriter).Directory;
                                            }
                                            else {
                                                zipDir = (FArchive as SBArcZip.TElZipWriter).MakeDir(file.DirectoryName);
                                            }
                                            switch (file.DataSource) {
                                                // For DataSource 1, an empty placeholder stream is
                                                // added and disposed at once. The real content is
                                                // attached from InputStream when the writer raises
                                                // its compression-start callback.
                                                case 1:
                                                    stream = new MemoryStream();
                                                    try {
                                                        zipEntry = (FArchive as SBArcZip.TElZipWriter).Add(zipDir, stream, file.FileName);
                                                    }
                                                    finally {
                                                        stream.Dispose();
                                                    }
                                                    break;
                                                // For DataSource 2, an empty byte array serves as
                                                // the placeholder, and the compression-start
                                                // callback later supplies InputBytes.
                                                case 2:
                                                    zipEntry = (FArchive as SBArcZip.TElZipWriter).Add(zipDir, SBUtils.__Global.EmptyArray(), 0, 0, file.FileName);
                                                    break;
                                                // Any other source reads the disk file. The entry is
                                                // then renamed to the last component of FullPath, so
                                                // the stored name follows the archive path rather
                                                // than the disk file's name.
                                                default:
                                                    zipEntry = (FArchive as SBArcZip.TElZipWriter).Add(zipDir, file.DiskPath);
                                                    zipEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(file.FullPath);
                                                    break;
                                            }
                                            if (zipEntry != null) {
                                                file.CopyZipAttrsTo(zipEntry);
                                            }
                                            break;
                                        case 4:
                                        case 5:
                                        case 6:
                                            (FArchive as SBArcTar.TElTarWriter).Remove(file.FullPath);
                                            if (SBStrUtils.__Global.StringIsEmpty(file.DirectoryName)) {
                                                tarEntry = (FArchive as SBArcTar.TElTarWriter).Directory;
                                            }
                                            else {
                                                tarEntry = (FArchive as SBArcTar.TElTarWriter).MakeDir(file.DirectoryName);
                                            }
                                            switch (file.DataSource) {
                                                case 1:
                                                    stream = new MemoryStream();
                                                    try {
                                                        (FArchive as SBArcTar.TElTarWriter).Add(tarEntry, stream, file.FileName, 0, null);
                                                    }
                                                    finally {
                                                        stream.Dispose();
                                                    }
                                                    break;
                                                case 2:
                                                    (FArchive as SBArcTar.TElTarWriter).Add(tarEntry, SBUtils.__Global.EmptyArray(), 0, 0, file.FileName, 0, null);
                                                    break;
                                                default:
                                                    tarEntry = (FArchive as SBArcTar.TElTarWriter).Add(tarEntry, file.DiskPath, 0, null);
                                                    tarEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(file.FullPath);
                                                    break;
                                            }
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                    else if (!(file.ActionType == 5 || file.ActionType == 3)) {
                        // New entries reach this branch unless their action is 3 or 5, and entries
                        // with those actions are not written at all. Folders become directory
                        // entries, and files are added under their folder.
                        if (file.IsFolder) {
                            switch (ArchiveKind) {
                                case 1:
                                    // A zip folder gets a directory entry carrying the pending
                                    // entry's time and attributes, while a tar folder gets only
                                    // MakeDir.
                                    zipEntry = (FArchive as SBArcZip.TElZipWriter).MakeDir(file.FullPath);
                                    // A time is copied only when ModifiedTimeText is non-empty;
                                    // otherwise the entry keeps whatever the writer assigned.
                                    if (!SBStrUtils.__Global.StringIsEmpty(file.ModifiedTimeText)) {
                                        zipEntry.FileDateModified = file.ModifiedTime;
                                    }
                                    if (zipEntry != null) {
                                        file.CopyZipAttrsTo(zipEntry);
                                    }
                                    break;
                                case 4:
                                case 5:
                                case 6:
                                    (FArchive as SBArcTar.TElTarWriter).MakeDir(file.FullPath);
                                    break;
                            }
                        }
                        else {
                            // New files are staged with the same source choices as the
                            // replacements above, but without a preceding Remove. Zip entries also
                            // receive the pending entry's attributes.
                            switch (ArchiveKind) {
                                case 1:
                                    if (SBStrUtils.__Global.StringIsEmpty(file.DirectoryName)) {
                                        zipDir = (FArchive as SBArcZip.TElZipWriter).Directory;
                                    }
                                    else {
                                        zipDir = (FArchive as SBArcZip.TElZipWriter).MakeDir(file.DirectoryName);
                                    }
                                    switch (file.DataSource) {
                                        case 1:
                                            stream = new MemoryStream();
                                            try {
                                                zipEntry = (FArchive as SBArcZip.TElZipWriter).Add(zipDir, stream, file.FileName);
                                            }
                                            finally {
                                                stream.Dispose();
                                            }
                                            break;
                                        case 2:
                                            zipEntry = (FArchive as SBArcZip.TElZipWriter).Add(zipDir, SBUtils.__Global.EmptyArray(), 0, 0, file.FileName);
                                            break;
                                        default:
                                            zipEntry = (FArchive as SBArcZip.TElZipWriter).Add(zipDir, file.DiskPath);
                                            zipEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(file.FullPath);
                                            break;
                                    }
                                    if (!SBStrUtils.__Global.StringIsEmpty(file.ModifiedTimeText)) {
                                        zipEntry.FileDateModified = file.ModifiedTime;
                                    }
                                    if (zipEntry != null) {
                                        file.CopyZipAttrsTo(zipEntry);
                                    }
                                    break;
                                case 4:
                                case 5:
                                case 6:
                                    if (SBStrUtils.__Global.StringIsEmpty(file.DirectoryName)) {
                                        tarEntry = (FArchive as SBArcTar.TElTarWriter).Directory;
                                    }
                                    else {
                                        tarEntry = (FArchive as SBArcTar.TElTarWriter).MakeDir(file.DirectoryName);
                                    }
                                    switch (file.DataSource) {
                                        case 1:
                                            stream = new MemoryStream();
                                            try {
                                                tarEntry = (FArchive as SBArcTar.TElTarWriter).Add(tarEntry, stream, file.FileName, 0, null);
                                            }
                                            finally {
                                                stream.Dispose();
                                            }
                                            break;
                                        case 2:
                                            tarEntry = (FArchive as SBArcTar.TElTarWriter).Add(tarEntry, SBUtils.__Global.EmptyArray(), 0, 0, file.FileName, 0, null);
                                            break;
                                        default:
                                            tarEntry = (FArchive as SBArcTar.TElTarWriter).Add(tarEntry, file.DiskPath, 0, null);
                                            tarEntry.FileName = SBStrUtils.__Global.ZipPathLastComponent(file.FullPath);
                                            break;
                                    }
                                    if (!SBStrUtils.__Global.StringIsEmpty(file.ModifiedTimeText)) {
                                        tarEntry.FileDateModified = file.ModifiedTime;
                                    }
                                    break;
                                // gzip holds one file, so this entry is compressed immediately.
                                // The call is bracketed by BeforeCompressFile and
                                // AfterCompressFile here, because no per-entry callbacks are wired
                                // to the gzip writer.
                                case 2:
                                    if (Listener != null) {
                                        Listener.FireBeforeCompressFile(file.FullPath, file.Size, file.DataSource);
                                    }
                                    switch (file.DataSource) {
                                        case 1:
                                            // A virtual entry requires InputStream to be set by
                                            // save time. The stream is given to the writer
                                            // together with FullPath as the stored name.
                                            if (InputStream == null) {
                                                ValueUtilities.ThrowWithCode(1048577, "No file stream provided");
                                            }
                                            (FArchive as SBArcGZip.TElGZipWriter).Add(InputStream, file.FullPath);
                                            break;
                                        case 2:
                                            // The bytes are copied into a temporary stream, which
                                            // is rewound to position 0 so that reading starts at
                                            // the first byte.
                                            stream = new MemoryStream();
                                            try {
                                                SBStreams.__Global.StreamWrite(stream, InputBytes);
                                                SBStreams.__Global.SetStreamPosition(stream, 0L);
                                                (FArchive as SBArcGZip.TElGZipWriter).Add(stream, file.FullPath);
                                            }
                                            finally {
                                                stream.Dispose();
                                            }
                                            break;
                                        default:
                                            (FArchive as SBArcGZip.TElGZipWriter).Add(file.DiskPath);
                                            break;
                                    }
                                    // The gzip header's modify time follows the entry's time only
                                    // when one has been set.
                                    if (!SBStrUtils.__Global.StringIsEmpty(file.ModifiedTimeText)) {
                                        (FArchive as SBArcGZip.TElGZipWriter).Attributes.ModifyTime = file.ModifiedTime;
                                    }
                                    // The target is chosen here. A fileName equal to
                                    // ArchiveFileName, ignoring case, compresses in place with the
                                    // no-argument call; any other name writes a new file; an empty
                                    // name, which is what SaveStream passes, writes to output.
                                    if (!SBStrUtils.__Global.StringIsEmpty(fileName)) {
                                        if (SBStrUtils.__Global.StringEquals(fileName, ArchiveFileName, true)) {
                                            (FArchive as SBArcGZip.TElGZipWriter).Compress();
                                        }
                                        else {
                                            (FArchive as SBArcGZip.TElGZipWriter).Compress(fileName);
                                        }
                                    }
                                    else {
                                        (FArchive as SBArcGZip.TElGZipWriter).Compress(output);
                                    }
                                    if (Listener != null) {
                                        Listener.FireAfterCompressFile(file.FullPath, file.Size, file.DataSource);
                                    }
                                    break;
                                // This follows the same single-file flow as gzip, except that the
                                // bzip2 writer takes no stored name and no modified time.
                                case 3:
                                    if (Listener != null) {
                                        Listener.FireBeforeCompressFile(file.FullPath, file.Size, file.DataSource);
                                    }
                                    switch (file.DataSource) {
                                        case 1:
                                            if (InputStream == null) {
                                                ValueUtilities.ThrowWithCode(1048577, "No file stream provided");
                                            }
                                            (FArchive as SBArcBZip2.TElBZip2Writer).Add(InputStream);
                                            break;
                                        case 2:
                                            stream = new MemoryStream();
                                            try {
                                                SBStreams.__Global.StreamWrite(stream, InputBytes);
                                                SBStreams.__Global.SetStreamPosition(stream, 0L);
                                                (FArchive as SBArcBZip2.TElBZip2Writer).Add(stream);
                                            }
                                            finally {
                                                stream.Dispose();
                                            }
                                            break;
                                        default:
                                            (FArchive as SBArcBZip2.TElBZip2Writer).Add(file.DiskPath);
                                            break;
                                    }
                                    if (!SBStrUtils.__Global.StringIsEmpty(fileName)) {
                                        if (SBStrUtils.__Global.StringEquals(fileName, ArchiveFileName, true)) {
                                            (FArchive as SBArcBZip2.TElBZip2Writer).Compress();
                                        }
                                        else {
                                            (FArchive as SBArcBZip2.TElBZip2Writer).Compress(fileName);
                                        }
                                    }
                                    else {
                                        (FArchive as SBArcBZip2.TElBZip2Writer).Compress(output);
                                    }
                                    if (Listener != null) {
                                        Listener.FireAfterCompressFile(file.FullPath, file.Size, file.DataSource);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            finally {
                // The sorted list is disposed whether or not writing an entry failed.
                object disposable = sorted;
                ValueUtilities.DisposeAndNull(ref disposable);
            }
        }

        /// <summary>
        /// The zip writer calls this as it reaches each entry, so that entries staged with
        /// placeholders get their data. Directories need nothing. An entry with an InputPath reads
        /// from disk (source 0). Otherwise the matching Files entry, compared ignoring case, gives
        /// the source, and an entry absent from Files is skipped by setting Compress to false. For
        /// sources 1 and 2, the shared InputStream or InputBytes is attached and FileSize is set
        /// from it.
        /// </summary>
        protected internal void tsbZipCompressionStartEventCallback(object Sender, SBArcZip.TElZipArchiveDirectoryEntry Entry, ref bool Compress) {
            if (Entry.IsDirectory) {
                return;
            }
            int dataSource;
            if (SBStrUtils.__Global.StringIsEmpty(Entry.InputPath)) {
                ArchivedFile2 file = null;
                int last = (Files.Count - 1);
                for (int i = 0; i <= last; i++) {
                    if (SBStrUtils.__Global.StringEquals(Files.GetItem3(i).FullPath, Entry.Path, true)) {
                        file = Files.GetItem3(i);
                        break;
                    }
                }
                if (file == null) {
                    Compress = false;
                    return;
                }
                else {
                    dataSource = file.DataSource;
                }
            }
            else {
                dataSource = 0;
            }
            // InputStream and InputBytes are read only after BeforeCompressFile fires, so a value
            // set during that event is the one this entry receives.
            if (Listener != null) {
                Listener.FireBeforeCompressFile(Entry.Path, (long)(Entry.FileSize), dataSource);
            }
            switch (dataSource) {
                case 1:
                    if (InputStream == null) {
                        ValueUtilities.ThrowWithCode(1048578, "Neither output filename nor output stream have been provided");
                    }
                    // Every source-1 entry is handed the same InputStream object, and FileSize
                    // takes that stream's full Length.
                    Entry.InputStream = InputStream;
                    Entry.FileSize = (ulong)(Entry.InputStream.Length);
                    break;
                case 2:
                    Entry.InputData = InputBytes;
                    // A null InputBytes gives a size of 0, and so does the empty array that
                    // ResetState sets.
                    Entry.FileSize = (ulong)(InputBytes != null ? InputBytes.Length : 0);
                    break;
            }
        }

        /// <summary>
        /// Works out the source code for AfterCompressFile from the entry rather than from Files:
        /// an input path means 0, an attached stream means 1, and anything else means 2.
        /// </summary>
        protected internal void tsbZipCompressionFinishedEventCallback(object Sender, SBArcZip.TElZipArchiveDirectoryEntry Entry) {
            if (Entry.IsDirectory) {
                return;
            }
            int dataSource;
            if (Listener != null) {
                if (!SBStrUtils.__Global.StringIsEmpty(Entry.InputPath)) {
                    dataSource = 0;
                }
                else if (Entry.InputStream != null) {
                    dataSource = 1;
                }
                else {
                    dataSource = 2;
                }
                Listener.FireAfterCompressFile(Entry.Path, (long)(Entry.FileSize), dataSource);
            }
        }

        /// <summary>
        /// cancel is boxed in a one-element array so the listener can set it, then copied back into
        /// the writer's ref parameter.
        /// </summary>
        protected internal void OnZipProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel) {
            if (Listener != null) {
                bool[] flag = ValueUtilities.PackBool(cancel);
                Listener.FireProgress(processed, total, overallProcessed, overallTotal, flag);
                cancel = ValueUtilities.UnpackBool(flag);
            }
        }

        /// <summary>
        /// The returned password is ArchivePassword, read after DecryptionPasswordNeeded fires, so
        /// a handler supplies a password by setting ArchivePassword during the event. An entry that
        /// is not a zip directory entry is reported with an empty path.
        /// </summary>
        protected internal void OnZipPasswordNeeded(object sender, object entry, ref string password, ref bool cancel) {
            if (Listener != null) {
                string path;
                if (entry is SBArcZip.TElZipArchiveDirectoryEntry) {
                    path = (entry as SBArcZip.TElZipArchiveDirectoryEntry).Path;
                }
                else {
                    path = "";
                }
                bool[] flag = ValueUtilities.PackBool(cancel);
                Listener.FireDecryptionPasswordNeeded(path, flag);
                password = ArchivePassword;
                cancel = ValueUtilities.UnpackBool(flag);
            }
        }

        /// <summary>
        /// Matches the recipient hashes reported by the zip writer against DecryptRecipientList,
        /// using each certificate's ZIP identifier. For each hash in turn, RecipientFound fires
        /// with the hash as text and whether a match exists. The list is then searched again, so
        /// certificates added by the handler count, and the first match is cloned into Certificate
        /// before returning. Example: for hashes H1 and H2 with only H2 known, H1 fires false, then
        /// H2 fires true and is cloned. Without a listener nothing is matched.
        /// </summary>
        protected internal void tsbZipPrivateKeyNeededEventCallback(object Sender, object Param, SBLists.TElByteArrayList
        RecipientHashes, SBX509.TElX509Certificate Certificate) {
            if (Listener != null) {
                int last = (RecipientHashes.Count - 1);
                for (int i = 0; i <= last; i++) {
                    bool found = false;
                    int count = (DecryptRecipientList.Count - 1);
                    for (int j = 0; j <= count; j++) {
                        if (SBBufferUtils.__Global.CompareMem(DecryptRecipientList.GetItem2(j).NativeCertificate.GetZIPCertIdentifier(), RecipientHashes[i])) {
                            found = true;
                            break;
                        }
                    }
                    Listener.FireRecipientFound(SBBufferUtils.__Global.BinaryToString(RecipientHashes[i]), found);
                    count = (DecryptRecipientList.Count - 1);
                    for (int j = 0; j <= count; j++) {
                        if (SBBufferUtils.__Global.CompareMem(DecryptRecipientList.GetItem2(j).NativeCertificate.GetZIPCertIdentifier(), RecipientHashes[i])) {
                            DecryptRecipientList.GetItem2(j).NativeCertificate.Clone(Certificate, true);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The answer starts at BoolToFlag(SkipPrompts), FireActionNeeded may change it, and
        /// MapOpenMode converts the result for the zip writer. A null Param is reported with an
        /// empty entry path.
        /// </summary>
        protected internal void tsbZipUserActionNeededEventCallback(object Sender, int ForEvent, string Description, SBArcZip.TElZipArchiveDirectoryEntry Param, string Path, ref int UserAction) {
            if (Listener != null) {
                int[] action = ValueUtilities.PackInt(AlgorithmConverter.BoolToFlag(SkipPrompts));
                string entryPath;
                if (Param != null) {
                    entryPath = Param.Path;
                }
                else {
                    entryPath = "";
                }
                Listener.FireActionNeeded(ForEvent, entryPath, Path, Description, action);
                UserAction = AlgorithmConverter.MapOpenMode(ValueUtilities.UnpackInt(action));
            }
        }

        /// <summary>
        /// Unlike the zip callback, every non-directory tar entry, including one read from disk,
        /// needs a Files entry with the same path, ignoring case. Without one, Compress is set to
        /// false and the entry is skipped. With one, that entry's DataSource chooses where the data
        /// comes from.
        /// </summary>
        protected internal void tsbTarCompressionStartEventCallback(object Sender, SBArcTar.TElTarArchiveDirectoryEntry Entry, ref bool Compress) {
            if (Entry.IsDirectory) {
                return;
            }
            ArchivedFile2 file = null;
            int last = (Files.Count - 1);
            for (int i = 0; i <= last; i++) {
                if (SBStrUtils.__Global.StringEquals(Files.GetItem3(i).FullPath, Entry.Path, true)) {
                    file = Files.GetItem3(i);
                    break;
                }
            }
            if (file == null) {
                Compress = false;
                return;
            }
            if (Listener != null) {
                Listener.FireBeforeCompressFile(Entry.Path, (long)(Entry.FileSize), file.DataSource);
            }
            switch (file.DataSource) {
                case 1:
                    if (InputStream == null) {
                        ValueUtilities.ThrowWithCode(1048578, "Neither output filename nor output stream have been provided");
                    }
                    // The whole of InputStream, from offset 0 to its Length, is copied into a
                    // fresh memory stream. That copy is rewound so the writer reads it from the
                    // start, and FileSize is taken from its length.
                    Entry.InputStream = new MemoryStream();
                    SBStreams.__Global.CopyStream(InputStream, Entry.InputStream, 0L, InputStream.Length, true);
                    Entry.InputStream.Position = 0L;
                    Entry.FileSize = (ulong)(Entry.InputStream.Length);
                    break;
                case 2:
                    // InputBytes is written into the stream already attached to the entry. A null
                    // array writes nothing and gives a size of 0.
                    Entry.InputStream.Write(InputBytes, 0, (InputBytes != null ? InputBytes.Length : 0));
                    Entry.FileSize = (ulong)(InputBytes != null ? InputBytes.Length : 0);
                    break;
            }
        }

        /// <summary>
        /// Reports the Files entry's Size and DataSource rather than the entry's own FileSize. If
        /// no Files entry matches, no event fires.
        /// </summary>
        protected internal void tsbTarCompressionFinishedEventCallback(object Sender, SBArcTar.TElTarArchiveDirectoryEntry Entry) {
            if (Entry.IsDirectory) {
                return;
            }
            if (Listener != null) {
                int last = (Files.Count - 1);
                for (int i = 0; i <= last; i++) {
                    if (SBStrUtils.__Global.StringEquals(Files.GetItem3(i).FullPath, Entry.Path, true)) {
                        Listener.FireAfterCompressFile(Entry.Path, Files.GetItem3(i).Size, Files.GetItem3(i).DataSource);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the cancel flag through a one-element array exactly as the zip progress relay
        /// does.
        /// </summary>
        protected internal void OnTarProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel) {
            if (Listener != null) {
                bool[] flag = ValueUtilities.PackBool(cancel);
                Listener.FireProgress(processed, total, overallProcessed, overallTotal, flag);
                cancel = ValueUtilities.UnpackBool(flag);
            }
        }

        /// <summary>
        /// This is the tar form of the user-action relay. param is reported by its path only when
        /// it is a tar directory entry, and MapExtractMode converts the answer.
        /// </summary>
        protected internal void OnTarUserActionNeeded(object sender, int forEvent, string description, object param, string path, ref int userAction) {
            if (Listener != null) {
                int[] action = ValueUtilities.PackInt(AlgorithmConverter.BoolToFlag(SkipPrompts));
                string entryPath;
                if (param is SBArcTar.TElTarArchiveDirectoryEntry) {
                    entryPath = (param as SBArcTar.TElTarArchiveDirectoryEntry).Path;
                }
                else {
                    entryPath = "";
                }
                Listener.FireActionNeeded(forEvent, entryPath, path, description, action);
                userAction = AlgorithmConverter.MapExtractMode(ValueUtilities.UnpackInt(action));
            }
        }

        /// <summary>
        /// The gzip writer reports a single stream, so processed and total are passed as both the
        /// per-file and the overall figures.
        /// </summary>
        protected internal void OnGZipProgress(object sender, long processed, long total, ref bool cancel) {
            if (Listener != null) {
                bool[] flag = ValueUtilities.PackBool(cancel);
                Listener.FireProgress(processed, total, processed, total, flag);
                cancel = ValueUtilities.UnpackBool(flag);
            }
        }

        /// <summary>
        /// No entry path is available here, so an empty one is passed, and MapAppendMode converts
        /// the answer.
        /// </summary>
        protected internal void OnGZipUserActionNeeded(object sender, int forEvent, string description, string path, ref int userAction) {
            if (Listener != null) {
                int[] action = ValueUtilities.PackInt(AlgorithmConverter.BoolToFlag(SkipPrompts));
                Listener.FireActionNeeded(forEvent, "", path, description, action);
                userAction = AlgorithmConverter.MapAppendMode(ValueUtilities.UnpackInt(action));
            }
        }

        /// <summary>
        /// Uses the same doubling of figures as the gzip progress relay.
        /// </summary>
        protected internal void OnBZip2Progress(object sender, long processed, long total, ref bool cancel) {
            if (Listener != null) {
                bool[] flag = ValueUtilities.PackBool(cancel);
                Listener.FireProgress(processed, total, processed, total, flag);
                cancel = ValueUtilities.UnpackBool(flag);
            }
        }

        /// <summary>
        /// MapCreateMode converts the answer for the bzip2 writer.
        /// </summary>
        protected internal void OnBZip2UserActionNeeded(object sender, int forEvent, string description, string path, ref int userAction) {
            if (Listener != null) {
                int[] action = ValueUtilities.PackInt(AlgorithmConverter.BoolToFlag(SkipPrompts));
                Listener.FireActionNeeded(forEvent, "", path, description, action);
                userAction = AlgorithmConverter.MapCreateMode(ValueUtilities.UnpackInt(action));
            }
        }



        public int GetArchiveKind() {
            return ArchiveKind;
        }

        public int GetCompressionLevel() {
            return (int)(CompressionLevel);
        }

        /// <summary>
        /// The value is stored as uint, so a negative number wraps: -1 becomes 4294967295, and
        /// GetCompressionLevel casts it back to -1.
        /// </summary>
        public void SetCompressionLevel(int value) {
            CompressionLevel = (uint)(value);
        }

        public int GetEncryptionType() {
            return EncryptionType;
        }

        /// <summary>
        /// Accepts only codes 0 to 4; any other value raises before the field changes. Non-zip
        /// archives additionally reject 2 to 4 at save time.
        /// </summary>
        public void SetEncryptionType([LabelAttribute("ArchiveEncryptionType")] int value) {
            if (!(value == 0 || value == 1 || value == 2 || value == 3 || value == 4)) {
                ValueUtilities.ThrowWithCode(40894479, "Unsupported encryption type");
            }
            EncryptionType = value;
        }

        public string GetEncryptionAlgorithmName() {
            return EncryptionAlgorithmName;
        }

        public void SetEncryptionAlgorithmName(string value) {
            EncryptionAlgorithmName = value;
        }

        public string GetEncryptionPassword() {
            return EncryptionPassword;
        }

        public void SetEncryptionPassword(string value) {
            EncryptionPassword = value;
        }

        public CertificateEntry GetRecipientCertificate() {
            return RecipientCertificate;
        }

        public void SetRecipientCertificate(CertificateEntry value) {
        }

        public System.IO.Stream GetInputStream() {
            return InputStream;
        }

        /// <summary>
        /// The stream is stored as given and is not disposed anywhere in this class. It is read
        /// during saves for entries with DataSource 1.
        /// </summary>
        public void SetInputStream(System.IO.Stream value) {
            InputStream = value;
        }

        public byte[] GetInputBytes() {
            return InputBytes;
        }

        /// <summary>
        /// Stores the result of CloneArray rather than the caller's array reference.
        /// </summary>
        public void SetInputBytes(byte[] value) {
            InputBytes = SBBufferUtils.__Global.CloneArray(value);
        }

        public CertificateEntry GetSigningCertificate() {
            return SigningCertificate;
        }

        /// <summary>
        /// Disposes the previous certificate entry first. For a non-null value, it builds a new
        /// CertificateEntry and clones the value's native certificate into it, so the caller keeps
        /// its own object. Passing null only clears the field.
        /// </summary>
        public void SetSigningCertificate(CertificateEntry value) {
            object disposable = SigningCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningCertificate = null;
            if (StreamUtils.IsNotNull(value)) {
                SigningCertificate = new CertificateEntry();
                value.NativeCertificate.Clone((SBX509.TElX509Certificate)SigningCertificate.NativeCertificate, true);
            }
        }

        public CertificateList2 GetEncryptRecipients() {
            return EncryptRecipients;
        }

        /// <summary>
        /// A non-null value is copied into the owned EncryptRecipientList, and EncryptRecipients is
        /// pointed at that list. Null empties the list and sets EncryptRecipients to null. Passing
        /// the object already exposed does nothing.
        /// </summary>
        public void SetEncryptRecipients(CertificateList2 value) {
            if (value != EncryptRecipients) {
                if (StreamUtils.IsNotNull(value)) {
                    EncryptRecipientList.CopyFrom(value);
                    EncryptRecipients = EncryptRecipientList;
                }
                else {
                    EncryptRecipientList.Clear();
                    EncryptRecipients = null;
                }
            }
        }

        public string GetArchivePassword() {
            return ArchivePassword;
        }

        public void SetArchivePassword(string value) {
            ArchivePassword = value;
        }

        public CertificateList2 GetDecryptRecipients() {
            return DecryptRecipients;
        }

        /// <summary>
        /// Works like SetEncryptRecipients, but also ignores the owned list itself, so that list is
        /// never copied onto itself. The list filled here is the one the private-key callback
        /// searches.
        /// </summary>
        public void SetDecryptRecipients(CertificateList2 value) {
            if (!(value == DecryptRecipients || value == DecryptRecipientList)) {
                if (StreamUtils.IsNotNull(value)) {
                    DecryptRecipientList.CopyFrom(value);
                    DecryptRecipients = DecryptRecipientList;
                }
                else {
                    DecryptRecipientList.Clear();
                    DecryptRecipients = null;
                }
            }
        }

        /// <summary>
        /// Reports false when no writer exists; otherwise reads NewArchive from whichever of the
        /// four writer types FArchive holds.
        /// </summary>
        public bool IsNewArchive() {
            bool result = false;
            if (FArchive != null) {
                if (FArchive is SBArcZip.TElZipWriter) {
                    result = (FArchive as SBArcZip.TElZipWriter).NewArchive;
                }
                else if (FArchive is SBArcTar.TElTarWriter) {
                    result = (FArchive as SBArcTar.TElTarWriter).NewArchive;
                }
                else if (FArchive is SBArcBZip2.TElBZip2Writer) {
                    result = (FArchive as SBArcBZip2.TElBZip2Writer).NewArchive;
                }
                else if (FArchive is SBArcGZip.TElGZipWriter) {
                    result = (FArchive as SBArcGZip.TElGZipWriter).NewArchive;
                }
            }
            return result;
        }

        public bool IsOpened() {
            bool result = false;
            if (FArchive != null) {
                if (FArchive is SBArcZip.TElZipWriter) {
                    result = (FArchive as SBArcZip.TElZipWriter).Opened;
                }
                else if (FArchive is SBArcTar.TElTarWriter) {
                    result = (FArchive as SBArcTar.TElTarWriter).Opened;
                }
                else if (FArchive is SBArcBZip2.TElBZip2Writer) {
                    result = (FArchive as SBArcBZip2.TElBZip2Writer).Opened;
                }
                else if (FArchive is SBArcGZip.TElGZipWriter) {
                    result = (FArchive as SBArcGZip.TElGZipWriter).Opened;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the live list, so callers see pending entries directly and can change them.
        /// </summary>
        public ArchivedFileList2 GetFiles() {
            return Files;
        }

        public int GetCompressionAlgorithm() {
            return (int)(CompressionAlgorithm);
        }

        public void SetCompressionAlgorithm(int value) {
            CompressionAlgorithm = (uint)(value);
        }

        public int GetKeyLength() {
            return (int)(KeyLength);
        }

        /// <summary>
        /// Applies the same uint wrap as SetCompressionLevel. A value of 0 means the key size is
        /// derived, as described in ApplyEncryptionSettings.
        /// </summary>
        public void SetKeyLength(int value) {
            KeyLength = (uint)(value);
        }

        public string GetComment() {
            return Comment;
        }

        public void SetComment(string value) {
            Comment = value;
        }

        public bool GetSkipPrompts() {
            return SkipPrompts;
        }

        public void SetSkipPrompts(bool value) {
            SkipPrompts = value;
        }

        /// <summary>
        /// Answers the archive-specific configuration names, compared ignoring case, and hands
        /// every other name to the base class. Values are formatted through GetConverter, which
        /// returns the factory singleton.
        /// </summary>
        protected internal override string GetConfig(string name) {
            string result;
            if (ValueUtilities.EqualsIgnoreCase(name, "EncryptionKeyLength")) {
                result = GetConverter().FormatLong(GetKeyLength());
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "UsePax")) {
                result = GetConverter().FormatBool(UsePax);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "UseUStar")) {
                result = GetConverter().FormatBool(UseUStar);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "ForceUStar")) {
                result = GetConverter().FormatBool(ForceUStar);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
                result = GetConverter().FormatString(TempPath);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "FilenamesCharset")) {
                if (FArchive is SBArcZip.TElZipReader) {
                    result = (FArchive as SBArcZip.TElZipReader).FilenamesCharset;
                }
                else if (FArchive is SBArcTar.TElTarReader) {
                    result = (FArchive as SBArcTar.TElTarReader).FilenamesCharset;
                }
                else if (FArchive is SBArcGZip.TElGZipReader) {
                    result = (FArchive as SBArcGZip.TElGZipReader).FilenamesCharset;
                }
                else {
                    result = GetConverter().FormatString(FilenamesCharset);
                }
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreOlderFilesWhenUpdating")) {
                result = GetConverter().FormatBool(IgnoreOlderFiles);
            }
            else {
                result = base.GetConfig(name);
            }
            return result;
        }

        /// <summary>
        /// UsePax, UseUStar, ForceUStar and FilenamesCharset reach a writer only when
        /// CreateArchiveInstance builds one, so they must be set before opening or creating an
        /// archive. EncryptionKeyLength and IgnoreOlderFilesWhenUpdating are read at save time.
        /// Unknown names go to the base class.
        /// </summary>
        protected internal override void SetConfig(string name, string value) {
            if (ValueUtilities.EqualsIgnoreCase(name, "EncryptionKeyLength")) {
                // EncryptionKeyLength goes through SetKeyLength, so the same uint conversion
                // applies.
                SetKeyLength(GetConverter().ParseIntValue(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "UsePax")) {
                UsePax = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "UseUStar")) {
                UseUStar = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "ForceUStar")) {
                ForceUStar = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath")) {
                TempPath = GetConverter().FormatRaw(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "FilenamesCharset")) {
                FilenamesCharset = GetConverter().FormatRaw(value);
                if (FArchive is SBArcZip.TElZipReader) {
                    (FArchive as SBArcZip.TElZipReader).FilenamesCharset = FilenamesCharset;
                }
                else if (FArchive is SBArcTar.TElTarReader) {
                    (FArchive as SBArcTar.TElTarReader).FilenamesCharset = FilenamesCharset;
                }
                else if (FArchive is SBArcGZip.TElGZipReader) {
                    (FArchive as SBArcGZip.TElGZipReader).FilenamesCharset = FilenamesCharset;
                }
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreOlderFilesWhenUpdating")) {
                IgnoreOlderFiles = GetConverter().ParseBoolValue(value);
            }
            else {
                base.SetConfig(name, value);
            }
        }

        /// <summary>
        /// The base state is cleared first; ResetState then closes any archive and restores this
        /// class's defaults.
        /// </summary>
        protected internal override void ClearState() {
            base.ClearState();
            ResetState();
        }


        /// <summary>
        /// The owner becomes Listener only if it implements IArchiveEvents. FArchive is nulled and
        /// Files and both recipient lists are created before ResetState runs, because ResetState
        /// clears those lists and closes an archive only when FArchive is set.
        /// </summary>
        public ArchiveWriter2(object owner, object settings) : base(owner, settings) {
            if (owner is IArchiveEvents) {
                Listener = (IArchiveEvents)owner;
            }
            FArchive = null;
            OpenedStream = null;
            Files = new ArchivedFileList2();
            Files.UnicodeNames = false;
            RecipientCertificate = null;
            SigningCertificate = null;
            EncryptRecipientList = new CertificateList2();
            EncryptRecipients = EncryptRecipientList;
            DecryptRecipientList = new CertificateList2();
            DecryptRecipients = DecryptRecipientList;
            ResetState();
        }

        /// <summary>
        /// Closes the archive before Files is disposed, because CloseArchive clears Files. It then
        /// disposes the certificates and lists this class owns and nulls each field before the base
        /// class runs.
        /// </summary>
        public override void DisposeManaged() {
            if (FArchive != null) {
                CloseArchive();
            }
            object disposable = SigningCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningCertificate = null;
            disposable = EncryptRecipientList;
            ValueUtilities.DisposeAndNull(ref disposable);
            EncryptRecipientList = null;
            disposable = DecryptRecipientList;
            ValueUtilities.DisposeAndNull(ref disposable);
            DecryptRecipientList = null;
            disposable = RecipientCertificate;
            ValueUtilities.DisposeAndNull(ref disposable);
            RecipientCertificate = null;
            disposable = Files;
            ValueUtilities.DisposeAndNull(ref disposable);
            Files = null;
            base.DisposeManaged();
        }

        /// <summary>
        /// Registration goes through the shared factory singleton Instance65.
        /// </summary>
        public static void RegisterFactory() {
            RegisterProvider(ArchiveWriterFactory.Instance65);
        }
        public static void UnregisterFactory() {
            UnregisterProvider(ArchiveWriterFactory.Instance65);
        }

        /// <summary>
        /// Creates ArchiveWriter2 instances and also serves as their value converter, since
        /// GetConverter returns Instance65. Its constructor is protected internal, so code outside
        /// the assembly reaches it through the static instance.
        /// </summary>
        public class ArchiveWriterFactory : ProviderSettings.ProviderFactory {
            public static readonly ArchiveWriter2.ArchiveWriterFactory Instance65 = new ArchiveWriter2.ArchiveWriterFactory();

            protected internal ArchiveWriterFactory() {
            }

            public override Type GetComponentType() {
                return typeof(ArchiveWriter2);
            }

            public override object CreateComponent(object owner, object settings) {
                return new ArchiveWriter2(owner, settings);
            }
            /// <summary>
            /// Open2 and Close2 route to the static RegisterProvider and UnregisterProvider methods
            /// of ArchiveWriter2.
            /// </summary>
            public override void Open2() {
                ArchiveWriter2.RegisterProvider(this);
            }
            public override void Close2() {
                ArchiveWriter2.UnregisterProvider(this);
            }
        }

        /// <summary>
        /// Starts an empty archive of the given kind and fails if an archive is already open. Files
        /// is cleared, the writer's CreateArchive runs, and ArchiveFileName becomes empty, so the
        /// first Save writes to its fileName argument rather than in place. On any failure, the
        /// partly built state is closed and the error is rethrown with an added message.
        /// </summary>
        [MethodInfoAttribute("CreateNew")]
        public void CreateNewArchive(int kind) {
            if (FArchive != null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is already open");
            }
            CreateArchiveInstance(kind);
            Files.ForceWrite = true;
            try {
                Files.Clear();
            }
            finally {
                Files.ForceWrite = false;
            }
            try {
                switch (ArchiveKind) {
                    case 1:
                        (FArchive as SBArcZip.TElZipWriter).CreateArchive();
                        break;
                    case 4:
                    case 5:
                    case 6:
                        (FArchive as SBArcTar.TElTarWriter).CreateArchive();
                        break;
                    case 2:
                        (FArchive as SBArcGZip.TElGZipWriter).CreateArchive();
                        break;
                    case 3:
                        (FArchive as SBArcBZip2.TElBZip2Writer).CreateArchive();
                        break;
                }
                ArchiveFileName = "";
            }
            catch (Exception ex) {
                CloseArchive();
                StreamUtils.ThrowWithMessage(ex, "Failed to create the archive");
            }
        }
        /// <summary>
        /// Opens an existing zip or tar file for modification; kinds 2 and 3 are refused. The
        /// checks run in order: nothing already open, then kind, then a non-empty name, then an
        /// existing file. After the writer opens, ArchiveFileName is recorded and Files is loaded.
        /// A failure in either step closes everything, so FArchive is null again for the next
        /// attempt.
        /// </summary>
        [MethodInfoAttribute("Open")]
        public void OpenFile(int kind, string fileName) {
            if (FArchive != null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is already open");
            }
            if (kind == 2 || kind == 3) {
                ValueUtilities.ThrowWithCode(40894473, "This type of archive is not modifying");
            }
            if (ValueUtilities.IsNullOrEmptyString(fileName)) {
                ValueUtilities.ThrowWithCode(1048577, "The filename is not set");
            }
            if (!File.Exists(fileName)) {
                ValueUtilities.ThrowWithCode(40894465, "The archive file does not exist");
            }
            CreateArchiveInstance(kind);
            try {
                FArchive.Open(fileName, false);
                ArchiveFileName = fileName;
                LoadFiles();
            }
            catch (Exception ex) {
                CloseArchive();
                StreamUtils.ThrowWithMessage(ex, "Failed to open the archive");
            }
        }
        /// <summary>
        /// Works like OpenFile but for a stream owned by the caller. The stream is not kept in
        /// OpenedStream, so CloseArchive leaves it open. ArchiveFileName becomes empty, so any
        /// later Save writes to a separate file.
        /// </summary>
        [MethodInfoAttribute("OpenStream")]
        public void OpenStream(int kind, System.IO.Stream stream) {
            if (FArchive != null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is already open");
            }
            if (kind == 2 || kind == 3) {
                ValueUtilities.ThrowWithCode(40894473, "This type of archive is not modifying");
            }
            if (stream == null) {
                ValueUtilities.ThrowWithCode(1048577, "No input stream provided");
            }
            CreateArchiveInstance(kind);
            try {
                FArchive.Open(stream);
                ArchiveFileName = "";
                LoadFiles();
            }
            catch (Exception ex) {
                CloseArchive();
                StreamUtils.ThrowWithMessage(ex, "Failed to open the archive");
            }
        }
        /// <summary>
        /// Wraps the byte array in a memory stream that is kept in OpenedStream for the archive's
        /// lifetime and disposed by CloseArchive. Null and empty arrays are both refused.
        /// </summary>
        [MethodInfoAttribute("OpenBytes")]
        public void OpenBytes(int kind, byte[] data) {
            if (FArchive != null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is already open");
            }
            if (kind == 2 || kind == 3) {
                ValueUtilities.ThrowWithCode(40894473, "This type of archive is not modifying");
            }
            if ((data != null ? data.Length : 0) == 0) {
                ValueUtilities.ThrowWithCode(1048577, "No input stream provided");
            }
            CreateArchiveInstance(kind);
            OpenedStream = StreamUtils.CreateMemoryStream(data);
            try {
                FArchive.Open(OpenedStream);
                ArchiveFileName = "";
                LoadFiles();
            }
            catch (Exception ex) {
                CloseArchive();
                StreamUtils.ThrowWithMessage(ex, "Failed to open the archive");
            }
        }
        /// <summary>
        /// Queues a disk file under archivePath with DataSource 0 and ActionType 0, and returns the
        /// index from AppendReference. gzip and bzip2 archives accept only one entry; other kinds
        /// first get folder entries for each missing parent of archivePath. Adding the same archive
        /// path twice is not checked here.
        /// </summary>
        [MethodInfoAttribute("AddFile")]
        public int AddFile(string archivePath, string localPath) {
            ArchivedFile2 file;
            if (FArchive == null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
            }
            if (!File.Exists(localPath)) {
                ValueUtilities.ThrowWithCode(40894465, "The source file does not exist");
            }
            if ((ArchiveKind == 2 || ArchiveKind == 3) && Files.Count > 0) {
                ValueUtilities.ThrowWithCode(40894474, "This type of archive can contain only one file");
            }
            if (!(ArchiveKind == 2 || ArchiveKind == 3)) {
                // For "docs/sub/a.txt", this adds "docs/sub" and then "docs" if they are absent.
                EnsureDirectoryEntry(SBStrUtils.__Global.ZipPathCutLastComponent(archivePath));
            }
            file = new ArchivedFile2();
            try {
                file.FilePath = SBStrUtils.__Global.ZipPathNormalizeSlashes(archivePath);
                file.DiskPath = localPath;
                file.DataSource = 0;
                file.ActionType = 0;
                file.ActionRulesEnabled = true;
            }
            catch (Exception) {
                file.Dispose();
                throw;
            }
            return Files.AppendReference(file);
        }
        /// <summary>
        /// Queues an entry with DataSource 1, whose bytes come from InputStream when the archive is
        /// saved. No stream is checked at this point, so a missing InputStream surfaces only during
        /// the save.
        /// </summary>
        [MethodInfoAttribute("AddVirtual")]
        public int AddVirtual(string archivePath) {
            ArchivedFile2 file;
            if (FArchive == null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
            }
            if (ValueUtilities.IsNullOrEmptyString(archivePath)) {
                ValueUtilities.ThrowWithCode(1048578, "The source filename is empty");
            }
            if ((ArchiveKind == 2 || ArchiveKind == 3) && Files.Count > 0) {
                ValueUtilities.ThrowWithCode(40894474, "This type of archive can contain only one file");
            }
            if (!(ArchiveKind == 2 || ArchiveKind == 3)) {
                EnsureDirectoryEntry(SBStrUtils.__Global.ZipPathCutLastComponent(archivePath));
            }
            file = new ArchivedFile2();
            try {
                file.FilePath = SBStrUtils.__Global.ZipPathNormalizeSlashes(archivePath);
                file.DataSource = 1;
                file.ActionType = 0;
                file.ActionRulesEnabled = true;
            }
            catch (Exception) {
                file.Dispose();
                throw;
            }
            return Files.AppendReference(file);
        }
        /// <summary>
        /// Queues the disk files that match localPath. A wildcard in localPath splits it into a
        /// directory and a mask. Otherwise localPath itself is enumerated with mask "*", and when
        /// it is a folder it first becomes a folder entry whose name is appended to the archive
        /// prefix.
        /// </summary>
        [MethodInfoAttribute("AddFiles")]
        public void AddFiles(string archivePath, string localPath, bool recursive) {
            SBDiskFSAdapter.TElDiskFileSystemAdapter adapter;
            string directory = null, mask, prefix;
            SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
            if (FArchive == null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
            }
            if ((ArchiveKind == 2 || ArchiveKind == 3) && Files.Count > 0) {
                ValueUtilities.ThrowWithCode(40894474, "This type of archive can contain only one file");
            }
            // The leading slash is trimmed so entries are stored relative to the archive root.
            prefix = SBStrUtils.__Global.ZipTrimLeadingSlash(archivePath);
            adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            try {
                // Example, with a backslash separator: "C:\data\*.txt" splits at the last
                // separator into directory "C:\data\" and mask "*.txt". "*.txt" alone, with no
                // separator, gives an empty directory and the whole string as the mask.
                if (SBStrUtils.__Global.StringIndexOf(localPath, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(localPath, '?') >= 0) {
                    int separator = SBStrUtils.__Global.StringLastIndexOf(localPath, StreamUtils.GetDirectorySeparator());
                    if (separator >= 0) {
                        directory = SBStrUtils.__Global.StringSubstring(localPath, 0, separator + 1);
                        mask = SBStrUtils.__Global.StringSubstring(localPath, (separator + 1));
                    }
                    else {
                        directory = "";
                        mask = localPath;
                    }
                }
                else {
                    if (!(ArchiveKind == 2 || ArchiveKind == 3)) {
                        // Example: archivePath "/backup" and the folder "C:\data" give the prefix
                        // "backup" joined with "data" and one folder entry for it. The enumerated
                        // contents are then placed under that prefix.
                        if (adapter.DirectoryExists(localPath)) {
                            using (ArchivedFile2 folder = new ArchivedFile2()) {
                                prefix = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(archivePath), SBStrUtils.__Global.PathLastComponent(localPath));
                                folder.FilePath = prefix;
                                folder.DiskPath = directory;
                                folder.DataSource = 0;
                                folder.ActionType = 0;
                                folder.IsDirectory = true;
                                folder.ActionRulesEnabled = true;
                                Files.Add(folder);
                            }
                        }
                    }
                    directory = localPath;
                    mask = new string('*', 1);
                }
                // A non-zero result from the enumeration is raised with that code, and the finally
                // block still disposes the list and the adapter.
                int result = adapter.EnumDirectoryEntries(directory, mask, recursive, out entries);
                if (result != 0) {
                    ValueUtilities.ThrowWithCode(result, "Failed to enumerate directory");
                }
                int last = (entries.Count - 1);
                for (int i = 0; i <= last; i++) {
                    bool accepted;
                    // Files are always accepted. Directories are accepted only for kinds other
                    // than gzip and bzip2, and any other file type is ignored.
                    if (entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftFile) {
                        accepted = true;
                    }
                    else if (entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory) {
                        accepted = !(ArchiveKind == 2 || ArchiveKind == 3);
                    }
                    else {
                        accepted = false;
                    }
                    if (accepted) {
                        if (!recursive && entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory) {
                            continue;
                        }
                        // With a narrowing mask, each match's parent folders are added through
                        // EnsureDirectoryEntry; with "*" or "*.*" that step is skipped.
                        if (!((mask == new string('*', 1)) || mask == "*.*")) {
                            if (!(ArchiveKind == 2 || ArchiveKind == 3)) {
                                EnsureDirectoryEntry(SBStrUtils.__Global.ZipPathConcatenate(prefix, SBStrUtils.__Global.PathCutLastComponent(entries[i].FullName)));
                            }
                        }
                        // FilePath joins the enumerated relative name to the archive prefix, and
                        // DiskPath joins the same name to the local directory.
                        using (ArchivedFile2 file = new ArchivedFile2()) {
                            file.FilePath = SBStrUtils.__Global.ZipPathConcatenate(prefix, entries[i].FullName);
                            file.DiskPath = SBStrUtils.__Global.PathConcatenate(directory, entries[i].FullName);
                            file.DataSource = 0;
                            file.ActionType = 0;
                            file.ActionRulesEnabled = true;
                            if (entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory) {
                                file.IsDirectory = true;
                            }
                            Files.Add(file);
                            // gzip and bzip2 stop after the first accepted entry, keeping their
                            // one-file rule.
                            if (ArchiveKind == 2 || ArchiveKind == 3) {
                                return;
                            }
                        }
                    }
                }
            }
            finally {
                if (entries != null) {
                    entries.Dispose();
                }
                if (adapter != null) {
                    adapter.Dispose();
                }
            }
        }
        /// <summary>
        /// Queues a folder entry and returns the index from AppendReference. It is refused for gzip
        /// and bzip2, and entries for any missing parents are added first.
        /// </summary>
        [MethodInfoAttribute("AddEmptyDir")]
        public int AddEmptyDir(string archivePath) {
            ArchivedFile2 folder;
            if (FArchive == null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
            }
            if (ValueUtilities.IsNullOrEmptyString(archivePath)) {
                ValueUtilities.ThrowWithCode(1048578, "The source folder name is empty");
            }
            if (ArchiveKind == 2 || ArchiveKind == 3) {
                ValueUtilities.ThrowWithCode(40894480, "This type of archive cannot contain folders");
            }
            if (!(ArchiveKind == 2 || ArchiveKind == 3)) {
                EnsureDirectoryEntry(SBStrUtils.__Global.ZipPathCutLastComponent(archivePath));
            }
            folder = new ArchivedFile2();
            try {
                folder.FilePath = SBStrUtils.__Global.ZipPathNormalizeSlashes(archivePath);
                folder.DataSource = 0;
                folder.ActionType = 0;
                folder.IsDirectory = true;
                folder.ActionRulesEnabled = true;
            }
            catch (Exception) {
                folder.Dispose();
                throw;
            }
            return Files.AppendReference(folder);
        }
        /// <summary>
        /// Marks an existing loaded entry for replacement from localPath by setting DataSource 0
        /// and ActionType 2. Entries added since loading are refused, as are unknown paths and gzip
        /// or bzip2 archives. Whether the replacement actually happens is decided in WriteEntries
        /// by ShouldUpdateFromDisk with IgnoreOlderFiles.
        /// </summary>
        [MethodInfoAttribute("UpdateFile")]
        public void UpdateFile(string archivePath, string localPath) {
            ArchivedFile2 file;
            if (FArchive == null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
            }
            if (!File.Exists(localPath)) {
                ValueUtilities.ThrowWithCode(40894465, "The source file does not exist");
            }
            if (ArchiveKind == 2 || ArchiveKind == 3) {
                ValueUtilities.ThrowWithCode(40894473, "This type of archive is not modifying");
            }
            // The path is normalised before the lookup so that its separators match the stored
            // names.
            file = FindFileEntry(SBStrUtils.__Global.ZipPathNormalizeSlashes(archivePath));
            if (file != null) {
                if (!file.IsReadOnly) {
                    ValueUtilities.ThrowWithCode(40894476, "Cannot update new file in archive");
                }
                file.DiskPath = localPath;
                file.DataSource = 0;
                file.ActionType = 2;
            }
            else {
                ValueUtilities.ThrowWithCode(40894475, "The specified file was not found in archive");
            }
        }
        /// <summary>
        /// Works like UpdateFile, but the new content comes from InputStream at save time, and
        /// DiskPath keeps its earlier value.
        /// </summary>
        [MethodInfoAttribute("UpdateVirtual")]
        public void UpdateVirtual(string archivePath) {
            ArchivedFile2 file;
            if (FArchive == null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
            }
            if (ArchiveKind == 2 || ArchiveKind == 3) {
                ValueUtilities.ThrowWithCode(40894473, "This type of archive is not modifying");
            }
            file = FindFileEntry(SBStrUtils.__Global.ZipPathNormalizeSlashes(archivePath));
            if (file != null) {
                if (!file.IsReadOnly) {
                    ValueUtilities.ThrowWithCode(40894476, "Cannot update new file in archive");
                }
                file.DataSource = 1;
                file.ActionType = 2;
            }
            else {
                ValueUtilities.ThrowWithCode(40894475, "The specified file was not found in archive");
            }
        }
        /// <summary>
        /// Brings part of the archive in line with a disk folder. Each enumerated file or folder
        /// already among the loaded entries is marked for update along with its disk time. Items
        /// not found are added when addMissing is set. Afterwards, with removeMissing set,
        /// untouched loaded entries under the prefix are marked for removal.
        /// </summary>
        [MethodInfoAttribute("UpdateFiles")]
        public void UpdateFiles(string archivePath, string localPath, bool addMissing, bool removeMissing, bool recursive) {
            SBDiskFSAdapter.TElDiskFileSystemAdapter adapter;
            string directory, mask, prefix;
            SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
            ArchivedFile2 file;
            if (FArchive == null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
            }
            if (ArchiveKind == 2 || ArchiveKind == 3) {
                ValueUtilities.ThrowWithCode(40894473, "This type of archive is not modifying");
            }
            prefix = SBStrUtils.__Global.ZipTrimLeadingSlash(archivePath);
            adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            try {
                if (SBStrUtils.__Global.StringIndexOf(localPath, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(localPath, '?') >= 0) {
                    int separator = SBStrUtils.__Global.StringLastIndexOf(localPath, StreamUtils.GetDirectorySeparator());
                    if (separator >= 0) {
                        directory = SBStrUtils.__Global.StringSubstring(localPath, 0, separator + 1);
                        mask = SBStrUtils.__Global.StringSubstring(localPath, (separator + 1));
                    }
                    else {
                        directory = "";
                        mask = localPath;
                    }
                }
                else {
                    if (!(ArchiveKind == 2 || ArchiveKind == 3)) {
                        if (adapter.DirectoryExists(localPath)) {
                            // Unlike AddFiles, no folder entry is added for the source folder;
                            // only the prefix is extended with its name.
                            prefix = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(archivePath), SBStrUtils.__Global.PathLastComponent(localPath));
                        }
                    }
                    directory = localPath;
                    mask = new string('*', 1);
                }
                int result = adapter.EnumDirectoryEntries(directory, mask, recursive, out entries);
                if (result != 0) {
                    ValueUtilities.ThrowWithCode(result, "Failed to enumerate directory");
                }
                int last = (entries.Count - 1);
                for (int i = 0; i <= last; i++) {
                    if (!(entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftFile || entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory)) {
                        continue;
                    }
                    // Without recursion, directories are skipped but files still count.
                    if (!recursive && entries[i].FileType == SBCustomFSAdapter.TSBFileType.sftDirectory) {
                        continue;
                    }
                    // Matching uses archive slashes, as new entries are named, and a case-sensitive
                    // lookup, so entries whose stored path differs in case count as missing.
                    file = FindFileEntry(SBStrUtils.__Global.ZipPathConcatenate(prefix, entries[i].FullName));
                    if (file != null) {
                        // Only loaded entries are repointed; an entry queued earlier in this
                        // session keeps its settings. DiskModifiedTime is taken from the
                        // enumeration.
                        if (file.IsReadOnly) {
                            file.DiskPath = SBStrUtils.__Global.PathConcatenate(directory, entries[i].FullName);
                            file.DataSource = 0;
                            file.ActionType = 2;
                            file.DiskModifiedTime = entries[i].DateModified;
                        }
                    }
                    else if (addMissing) {
                        // This applies the same narrowing-mask rule as AddFiles for creating
                        // parent folders.
                        if (!((mask == new string('*', 1)) || mask == "*.*")) {
                            EnsureDirectoryEntry(SBStrUtils.__Global.ZipPathConcatenate(prefix, SBStrUtils.__Global.PathCutLastComponent(entries[i].FullName)));
                        }
                        using (file = new ArchivedFile2()) {
                            file.FilePath = SBStrUtils.__Global.ZipPathConcatenate(prefix, entries[i].FullName);
                            file.DiskPath = SBStrUtils.__Global.PathConcatenate(directory, entries[i].FullName);
                            file.DataSource = 0;
                            file.ActionType = 0;
                            file.ActionRulesEnabled = true;
                            Files.Add(file);
                        }
                    }
                }
            }
            finally {
                if (entries != null) {
                    entries.Dispose();
                }
                if (adapter != null) {
                    adapter.Dispose();
                }
            }
            // Only entries still at ActionType 1 are candidates, so anything the loop above marked
            // with 2 survives, as does anything queued by other calls. Folders need a path match
            // that ignores case. Files are judged by their parent folder, and in the recursive
            // case also by the mask.
            if (removeMissing) {
                Files.ForceWrite = true;
                try {
                    int last = (Files.Count - 1);
                    for (int i = 0; i <= last; i++) {
                        if (Files.GetItem3(i).ActionType == 1) {
                            if (Files.GetItem3(i).IsFolder) {
                                // The separator appended to prefix keeps a sibling such as "docs2"
                                // from matching the recursive starts-with test for the prefix
                                // "docs".
                                if ((!recursive && SBStrUtils.__Global.StringEquals(Files.GetItem3(i).FullPath, prefix, true)) || (recursive && SBStrUtils.__Global.StringStartsWith(Files.GetItem3(i).FullPath, SBStrUtils.__Global.ZipPathNormalizeSlashes(prefix + "\\"), true))) {
                                    Files.GetItem3(i).ActionType = 3;
                                }
                            }
                            else {
                                string parent = SBStrUtils.__Global.ZipPathCutLastComponent(Files.GetItem3(i).FullPath);
                                if ((!recursive && SBStrUtils.__Global.StringEquals(parent, prefix, false)) || (recursive && SBStrUtils.__Global.StringStartsWith(parent, SBStrUtils.__Global.ZipPathNormalizeSlashes(prefix + "\\"), false) && SBStrUtils.__Global.ZipPathMatchesMask(SBStrUtils.__Global.ZipPathLastComponent(Files.GetItem3(i).FullPath), mask, false))) {
                                    Files.GetItem3(i).ActionType = 3;
                                }
                            }
                        }
                    }
                }
                finally {
                    Files.ForceWrite = false;
                }
            }
        }
        /// <summary>
        /// Applies mask to every entry's FullPath. Matching entries that report IsModifiable are
        /// dropped from Files outright; the other matches are marked ActionType 3, so WriteEntries
        /// removes them from the archive.
        /// </summary>
        [MethodInfoAttribute("Remove")]
        public void RemoveMatching(string mask) {
            if (FArchive == null) {
                ValueUtilities.ThrowWithCode(1048579, "The archive is not opened");
            }
            if (ValueUtilities.IsNullOrEmptyString(mask)) {
                ValueUtilities.ThrowWithCode(1048578, "The source filename is empty");
            }
            int i = 0;
            // The index advances only when nothing was removed, because RemoveAt shifts later
            // entries down. Example: for [a.txt (modifiable), b.txt (loaded)] with "*.txt", i=0
            // removes a.txt; b.txt moves to index 0 and is marked 3; then i=1 ends the loop.
            while (i < Files.Count) {
                if (SBStrUtils.__Global.PathMatchesMask(Files.GetItem3(i).FullPath, mask, false)) {
                    if (Files.GetItem3(i).IsModifiable) {
                        Files.RemoveAt(i);
                        continue;
                    }
                    Files.GetItem3(i).ActionType = 3;
                }
                i++;
            }
        }
        /// <summary>
        /// Writes the archive to fileName. It checks the name and that non-zip kinds use encryption
        /// type 0 or 1, applies encryption to the zip writer, and replays Files through
        /// WriteEntries. It then compresses zip or tar in place when fileName equals
        /// ArchiveFileName ignoring case, or to fileName otherwise. gzip and bzip2 match no case
        /// here because WriteEntries has already compressed them.
        /// </summary>
        [MethodInfoAttribute("Save")]
        public void Save(string fileName) {
            if (SigningCertificate != null) {
                throw new SecureBlackboxErrorBase("Archive signing not yet implemented");
            }
            if (ValueUtilities.IsNullOrEmptyString(fileName)) {
                ValueUtilities.ThrowWithCode(1048577, "The filename is not set");
            }
            if (ArchiveKind != 1 && EncryptionType != 0 && EncryptionType != 1) {
                ValueUtilities.ThrowWithCode(1048577, "Unsupported encryption type");
            }
            ApplyEncryptionSettings();
            WriteEntries(fileName, null);
            if (SBStrUtils.__Global.StringEquals(fileName, ArchiveFileName, true)) {
                switch (ArchiveKind) {
                    case 1:
                        (FArchive as SBArcZip.TElZipWriter).Compress();
                        break;
                    case 4:
                    case 5:
                    case 6:
                        (FArchive as SBArcTar.TElTarWriter).Compress();
                        break;
                }
            }
            else {
                switch (ArchiveKind) {
                    case 4:
                    case 5:
                    case 6:
                        (FArchive as SBArcTar.TElTarWriter).Compress(fileName);
                        break;
                    case 1:
                        (FArchive as SBArcZip.TElZipWriter).Compress(fileName);
                        break;
                }
            }
            // Reloading replaces the pending list with the writer's current entries, all at
            // ActionType 1.
            LoadFiles();
        }
        /// <summary>
        /// This is the stream form of Save. Passing an empty name to WriteEntries makes gzip and
        /// bzip2 compress into output inside that method.
        /// </summary>
        [MethodInfoAttribute("SaveStream")]
        public void SaveStream(System.IO.Stream output) {
            if (SigningCertificate != null) {
                throw new SecureBlackboxErrorBase("Archive signing not yet implemented");
            }
            if (ArchiveKind != 1 && EncryptionType != 0 && EncryptionType != 1) {
                ValueUtilities.ThrowWithCode(1048577, "Unsupported encryption type");
            }
            ApplyEncryptionSettings();
            WriteEntries("", output);
            switch (ArchiveKind) {
                case 1:
                    (FArchive as SBArcZip.TElZipWriter).Compress(output);
                    break;
                case 4:
                case 5:
                case 6:
                    (FArchive as SBArcTar.TElTarWriter).Compress(output);
                    break;
            }
            LoadFiles();
        }
        /// <summary>
        /// Saves into a new memory stream and returns its bytes through ReadStreamToBytes; the
        /// stream is disposed when the method returns.
        /// </summary>
        [MethodInfoAttribute("SaveBytes")]
        public byte[] SaveBytes() {
            using (System.IO.MemoryStream output = new System.IO.MemoryStream()) {
                SaveStream(output);
                return StreamUtils.ReadStreamToBytes(output);
            }
        }
        /// <summary>
        /// Empties Files, disposes the stream that OpenBytes created, and closes then disposes the
        /// writer. Files is cleared even when no writer is open. Settings and passwords are kept,
        /// unlike in ResetState.
        /// </summary>
        [MethodInfoAttribute("Close")]
        public void CloseArchive() {
            Files.ForceWrite = true;
            try {
                Files.Clear();
            }
            finally {
                Files.ForceWrite = false;
            }
            if (OpenedStream != null) {
                OpenedStream.Dispose();
                OpenedStream = null;
            }
            if (FArchive != null) {
                FArchive.Close();
                FArchive.Dispose();
                FArchive = null;
            }
        }
        /// <summary>
        /// Subscriptions are kept in the handler fields declared at the top of the class.
        /// </summary>
        [EventInfoAttribute("PrepareFile")]
        public event FileDataSourceEvent PrepareFile {
            add {
                PrepareFileHandler = (FileDataSourceEvent)Delegate.Combine(PrepareFileHandler, value);
            }
            remove {
                PrepareFileHandler = (FileDataSourceEvent)Delegate.Remove(PrepareFileHandler, value);
            }
        }
        [EventInfoAttribute("BeforeCompressFile")]
        public event FileSizeEvent BeforeCompressFile {
            add {
                BeforeCompressFileHandler = (FileSizeEvent)Delegate.Combine(BeforeCompressFileHandler, value);
            }
            remove {
                BeforeCompressFileHandler = (FileSizeEvent)Delegate.Remove(BeforeCompressFileHandler, value);
            }
        }
        [EventInfoAttribute("AfterCompressFile")]
        public event FileDataSourceEventHandler AfterCompressFile {
            add {
                AfterCompressFileHandler = (FileDataSourceEventHandler)Delegate.Combine(AfterCompressFileHandler, value);
            }
            remove {
                AfterCompressFileHandler = (FileDataSourceEventHandler)Delegate.Remove(AfterCompressFileHandler, value);
            }
        }
        [EventInfoAttribute("Progress")]
        public event OverallProgressEventHandler Progress {
            add {
                ProgressHandler = (OverallProgressEventHandler)Delegate.Combine(ProgressHandler, value);
            }
            remove {
                ProgressHandler = (OverallProgressEventHandler)Delegate.Remove(ProgressHandler, value);
            }
        }
        [EventInfoAttribute("RecipientFound")]
        public event RecipientFoundEvent RecipientFound {
            add {
                RecipientFoundHandler = (RecipientFoundEvent)Delegate.Combine(RecipientFoundHandler, value);
            }
            remove {
                RecipientFoundHandler = (RecipientFoundEvent)Delegate.Remove(RecipientFoundHandler, value);
            }
        }
        [EventInfoAttribute("DecryptionPasswordNeeded")]
        public event PasswordNeededEventHandler DecryptionPasswordNeeded {
            add {
                DecryptionPasswordHandler = (PasswordNeededEventHandler)Delegate.Combine(DecryptionPasswordHandler, value);
            }
            remove {
                DecryptionPasswordHandler = (PasswordNeededEventHandler)Delegate.Remove(DecryptionPasswordHandler, value);
            }
        }

        /// <summary>
        /// The factory singleton doubles as the value converter that GetConfig and SetConfig use.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter() {
            return ArchiveWriterFactory.Instance65;
        }

        public static void RegisterProvider(ComponentBase.ValueConverter provider) {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }

        public static void UnregisterProvider(ComponentBase.ValueConverter provider) {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }
    }
}
