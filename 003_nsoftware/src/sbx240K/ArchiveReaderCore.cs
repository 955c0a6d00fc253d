/*
 * Reads ZIP (plain or self-extracting), TAR (plain, GZip or BZip2 compressed) and single-stream
 * GZip and BZip2 archives, lists their entries and extracts them to disk, to a caller stream or to
 * a byte array. Open, OpenStream or OpenBytes build a format reader through CreateArchive, hook
 * its events to this class's handlers and fill the files list. Extract and ExtractAll then drive
 * the reader, whose per-entry events come back to the Handle... methods, which pick a target and
 * pass results to the owner's event sink. The fields archive, files, outputKind,
 * extractionBasePath, extractedDirectoryPath and preservePaths are shared between the public calls
 * and those handlers. An archive must therefore be opened before extraction, and Close must run
 * before another open, because every open call refuses to run while archive is non-null.
 */
namespace sbx240K {
    /// <summary>
    /// Holds one open archive reader at a time, together with the entry list, output options,
    /// decryption and known certificates, and the outcome of the last signature check. An owner of
    /// type dCL receives the Fire... callbacks. Without one, every listed entry is extracted with
    /// the current settings, and prompts, progress and signature notices are not passed on.
    /// </summary>
    [an("ArchiveReader", 8707, "")]
    public class ArchiveReaderCore : zw {
        /// <summary>
        /// Set only when the constructor's owner is a dCL; every handler checks it for null before
        /// calling out.
        /// </summary>
        protected dCL eventSink;
        protected SBArcBase.TElBaseArchive archive;
        /// <summary>
        /// Format code chosen at open: 1 ZIP, 7 ZIP with SFX stub, 4 TAR, 5 TAR+GZip, 6 TAR+BZip2,
        /// 2 GZip, 3 BZip2. Reset sets 1, and CreateArchive holds it at 0 while the reader is being
        /// built.
        /// </summary>
        protected int archiveType;
        /// <summary>
        /// Stream wrapped around the array given to OpenBytes; kept so Close can release it.
        /// </summary>
        protected System.IO.Stream inputBytesStream;
        /// <summary>
        /// Per-entry buffer created for ZIP and TAR when outputKind is 2; it is drained into
        /// outputBytes and released when that entry finishes.
        /// </summary>
        protected System.IO.Stream outputMemoryStream;
        /// <summary>
        /// 0 writes to a disk file, 1 to outputStream, 2 to outputBytes. The event sink may change
        /// it for each entry; without a sink it keeps its last value, which is 0 after Reset.
        /// </summary>
        protected int outputKind;
        /// <summary>
        /// Flat list of the entries found when opening. The extraction handlers match against it to
        /// decide whether and where an entry is written.
        /// </summary>
        protected dCw files;
        protected System.IO.Stream outputStream;
        protected byte[] outputBytes;
        protected string tempPath;
        protected bool overwrite;
        /// <summary>
        /// Set by Extract and ExtractAll before the reader runs, and read by the extraction-start
        /// handlers to build each target path.
        /// </summary>
        protected string extractionBasePath;
        /// <summary>
        /// Archive path of the directory passed to Extract, or empty. When paths are not preserved,
        /// it is used to strip the leading part of member paths.
        /// </summary>
        protected string extractedDirectoryPath;
        protected bool preservePaths;
        protected string decryptionPassword;
        /// <summary>
        /// Each public certificate reference either points at the matching owned list or is null.
        /// The owned lists are the ones this class fills, clears and releases.
        /// </summary>
        protected ddH ownDecryptionCertificates;
        protected ddH decryptionCertificates;
        protected ddH ownKnownCertificates;
        protected ddH knownCertificates;
        protected ddf signingCertificate;
        protected string hashAlgorithm;
        /// <summary>
        /// Outcome of the most recent ZIP signature: 1 when reset or not validated, 0 when valid, 2
        /// when invalid, and 4 when validation raised an exception.
        /// </summary>
        protected int signatureValidationResult;
        /// <summary>
        /// Applied to each new ZIP, TAR or GZip reader in CreateArchive when non-empty; BZip2
        /// readers never receive it.
        /// </summary>
        protected string filenamesCharset;
        /// <summary>
        /// Returns the component to its defaults. It closes any open archive first, empties the
        /// owned certificate lists, drops the last signing certificate and the output stream, and
        /// restores the option values. Called from the constructor and from ve().
        /// </summary>
        private void Reset() {
            // Close reads archive without checking it, hence the guard.
            if (archive != null) Close();
            ownDecryptionCertificates.Clear();
            ownKnownCertificates.Clear();
            object temp = signingCertificate;
            Qe.G(ref temp);
            signingCertificate = (ddf)temp;
            outputStream = null;
            archiveType = 1;
            outputKind = 0;
            signatureValidationResult = 1;
            decryptionPassword = "";
            hashAlgorithm = "";
            tempPath = "";
            outputBytes = SBUtils.__Global.EmptyArray();
            overwrite = false;
            filenamesCharset = "";
        }
        /// <summary>
        /// Builds the reader for the given format code, wires its events to this class's handlers
        /// and copies the current password and charset onto it, then clears the entry list. Unknown
        /// codes go to Qe.y with an "Unsupported archive type" message.
        /// </summary>
        protected void CreateArchive(int type) {
            // archiveType stays 0 while the reader is being built and takes the new code only
            // after the switch.
            archiveType = 0;
            switch (type) {
            case 1: {
                SBArcZip.TElZipReader zipReader = new SBArcZip.TElZipReader((SBBaseClasses.TSBComponentBase)null);
                archive = zipReader;
                zipReader.Password = decryptionPassword;
                zipReader.OnExtractionStart += new SBArcZip.TSBZipExtractionStartEvent(HandleZipExtractionStart);
                zipReader.OnExtractionFinished += new SBArcZip.TSBZipExtractionFinishedEvent(HandleZipExtractionFinished);
                zipReader.OnProgress += new SBArcZip.TSBZipProgressEvent(HandleZipProgress);
                zipReader.OnPasswordNeeded += new SBArcZip.TSBZipPasswordNeededEvent(HandleZipPasswordNeeded);
                zipReader.OnPrivateKeyNeeded += new SBArcZip.TSBZipPrivateKeyNeededEvent(HandleZipPrivateKeyNeeded);
                zipReader.OnUserActionNeeded += new SBArcZip.TSBZipUserActionNeededEvent(HandleZipUserActionNeeded);
                // Only plain ZIP readers have attribute restoring switched off here; the SFX
                // branch leaves the reader's own setting.
                zipReader.RestoreAttributes = false;
                if (!string.IsNullOrEmpty(filenamesCharset)) zipReader.FilenamesCharset = filenamesCharset;
                break;
            }
            case 7: {
                SBArcZip.TElZipReader zipReader = new SBArcZip.TElZipReader((SBBaseClasses.TSBComponentBase)null);
                archive = zipReader;
                // Case 7 differs from case 1 by enabling SFX handling, with the stub taken from
                // resources under the name CONSOLE.
                zipReader.SFXEnabled = true;
                zipReader.StubSource = SBArcZip.TSBZIPStubSource.ssResource;
                zipReader.StubName = "CONSOLE";
                zipReader.Password = decryptionPassword;
                zipReader.OnExtractionStart += new SBArcZip.TSBZipExtractionStartEvent(HandleZipExtractionStart);
                zipReader.OnExtractionFinished += new SBArcZip.TSBZipExtractionFinishedEvent(HandleZipExtractionFinished);
                zipReader.OnProgress += new SBArcZip.TSBZipProgressEvent(HandleZipProgress);
                zipReader.OnPasswordNeeded += new SBArcZip.TSBZipPasswordNeededEvent(HandleZipPasswordNeeded);
                zipReader.OnPrivateKeyNeeded += new SBArcZip.TSBZipPrivateKeyNeededEvent(HandleZipPrivateKeyNeeded);
                zipReader.OnUserActionNeeded += new SBArcZip.TSBZipUserActionNeededEvent(HandleZipUserActionNeeded);
                if (!string.IsNullOrEmpty(filenamesCharset)) zipReader.FilenamesCharset = filenamesCharset;
                break;
            }
            case 4: {
                SBArcTar.TElTarReader tarReader = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
                archive = tarReader;
                // The three TAR codes build the same reader and differ only in CompressionMethod:
                // none, GZip or BZip2.
                tarReader.CompressionMethod = SBArcTar.TSBTarCompressMethod.cmNone;
                tarReader.OnExtractionStart += new SBArcTar.TSBTarExtractionStartEvent(HandleTarExtractionStart);
                tarReader.OnExtractionFinished += new SBArcTar.TSBTarExtractionFinishedEvent(HandleTarExtractionFinished);
                tarReader.OnProgress += new SBArcTar.TSBTarProgressEvent(HandleTarProgress);
                tarReader.OnUserActionNeeded += new SBArcTar.TSBTarUserActionNeededEvent(HandleTarUserActionNeeded);
                if (!string.IsNullOrEmpty(filenamesCharset)) tarReader.FilenamesCharset = filenamesCharset;
                break;
            }
            case 5: {
                SBArcTar.TElTarReader tarReader = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
                archive = tarReader;
                tarReader.CompressionMethod = SBArcTar.TSBTarCompressMethod.cmGZip;
                tarReader.OnExtractionStart += new SBArcTar.TSBTarExtractionStartEvent(HandleTarExtractionStart);
                tarReader.OnExtractionFinished += new SBArcTar.TSBTarExtractionFinishedEvent(HandleTarExtractionFinished);
                tarReader.OnProgress += new SBArcTar.TSBTarProgressEvent(HandleTarProgress);
                tarReader.OnUserActionNeeded += new SBArcTar.TSBTarUserActionNeededEvent(HandleTarUserActionNeeded);
                if (!string.IsNullOrEmpty(filenamesCharset)) tarReader.FilenamesCharset = filenamesCharset;
                break;
            }
            case 6: {
                SBArcTar.TElTarReader tarReader = new SBArcTar.TElTarReader((SBBaseClasses.TSBComponentBase)null);
                archive = tarReader;
                tarReader.CompressionMethod = SBArcTar.TSBTarCompressMethod.cmBZip2;
                tarReader.OnExtractionStart += new SBArcTar.TSBTarExtractionStartEvent(HandleTarExtractionStart);
                tarReader.OnExtractionFinished += new SBArcTar.TSBTarExtractionFinishedEvent(HandleTarExtractionFinished);
                tarReader.OnProgress += new SBArcTar.TSBTarProgressEvent(HandleTarProgress);
                tarReader.OnUserActionNeeded += new SBArcTar.TSBTarUserActionNeededEvent(HandleTarUserActionNeeded);
                if (!string.IsNullOrEmpty(filenamesCharset)) tarReader.FilenamesCharset = filenamesCharset;
                break;
            }
            case 2: {
                // GZip and BZip2 readers hold a single stream, so only progress and user-action
                // events are wired. Their extraction runs through ExtractGZipEntry and
                // ExtractBZip2Entry instead of start and finish events.
                SBArcGZip.TElGZipReader gzipReader = new SBArcGZip.TElGZipReader((SBBaseClasses.TSBComponentBase)null);
                archive = gzipReader;
                gzipReader.OnProgress += new SBArcGZip.TSBGZipProgressEvent(HandleGZipProgress);
                gzipReader.OnUserActionNeeded += new SBArcGZip.TSBGZipUserActionNeededEvent(HandleGZipUserActionNeeded);
                if (!string.IsNullOrEmpty(filenamesCharset)) gzipReader.FilenamesCharset = filenamesCharset;
                break;
            }
            case 3: {
                SBArcBZip2.TElBZip2Reader bzip2Reader = new SBArcBZip2.TElBZip2Reader((SBBaseClasses.TSBComponentBase)null);
                archive = bzip2Reader;
                bzip2Reader.OnProgress += new SBArcBZip2.TSBBzip2ProgressEvent(HandleBZip2Progress);
                bzip2Reader.OnUserActionNeeded += new SBArcBZip2.TSBBzip2UserActionNeededEvent(HandleBZip2UserActionNeeded);
                break;
            }
            default:
                Qe.y(40894467, "Unsupported archive type");
                break;
            }
            archiveType = type;
            // D is set around the clear and restored in finally, so it goes back to false even if
            // Clear fails.
            files.D = true;
            try {
                files.Clear();
            } finally {
                files.D = false;
            }
        }
        /// <summary>
        /// Walks a ZIP directory depth-first. Each child, directories included, is copied into a
        /// new dCB through X, marked f = 4 and y = true, and added to files before its own children
        /// are visited. The directory passed in is not itself added. Example: for a root holding a/
        /// (which contains b.txt) and c.txt, files becomes a/, a/b.txt, c.txt.
        /// </summary>
        protected void ListZipEntries(SBArcZip.TElZipArchiveDirectoryEntry directory) {
            int lastIndex = directory.EntriesCount - 1;
            for (int index = 0; index <= lastIndex; index++) {
                dCB info = new dCB();
                try {
                    info.X(directory[index]);
                    info.f = 4;
                    info.y = true;
                    files.Add(info);
                } finally {
                    object temp = info;
                    Qe.G(ref temp);
                    info = (dCB)temp;
                }
                if (directory[index].IsDirectory) ListZipEntries(directory[index]);
            }
        }
        /// <summary>
        /// Same depth-first walk as ListZipEntries, for TAR directories, filling each dCB through
        /// M.
        /// </summary>
        protected void ListTarEntries(SBArcTar.TElTarArchiveDirectoryEntry directory) {
            int lastIndex = directory.EntriesCount - 1;
            for (int index = 0; index <= lastIndex; index++) {
                dCB info = new dCB();
                try {
                    info.M(directory[index]);
                    info.f = 4;
                    info.y = true;
                    files.Add(info);
                } finally {
                    object temp = info;
                    Qe.G(ref temp);
                    info = (dCB)temp;
                }
                if (directory[index].IsDirectory) ListTarEntries(directory[index]);
            }
        }
        /// <summary>
        /// A GZip stream has one member, described by the reader's Attributes, and it becomes the
        /// single entry in files. With no attributes, Qe.y is called with an "Invalid archive"
        /// message and nothing is listed.
        /// </summary>
        protected void ListGZipEntry(SBArcGZip.TElGZipReader reader) {
            if (reader.Attributes != null) {
                dCB info = new dCB();
                try {
                    info.N(reader.Attributes);
                    info.f = 4;
                    info.y = true;
                    files.Add(info);
                } finally {
                    object temp = info;
                    Qe.G(ref temp);
                    info = (dCB)temp;
                }
            } else Qe.y(40894477, "Invalid archive");
        }
        /// <summary>
        /// The single BZip2 entry is built from the reader and the last component of the archive's
        /// own path. OpenStream and OpenBytes pass an empty path here.
        /// </summary>
        protected void ListBZip2Entry(SBArcBZip2.TElBZip2Reader reader, string archivePath) {
            dCB info = new dCB();
            try {
                info.V(reader, SBStrUtils.__Global.PathLastComponent(archivePath));
                info.f = 4;
                info.y = true;
                files.Add(info);
            } finally {
                object temp = info;
                Qe.G(ref temp);
                info = (dCB)temp;
            }
        }
        /// <summary>
        /// Decides whether targetPath resolves to a location strictly inside basePath. Both are
        /// made absolute, with empty meaning the current directory, and the base gets a trailing
        /// separator so a sibling such as /cwd/out2 does not match /cwd/out. Example: base "out"
        /// becomes "/cwd/out/"; target "out/../etc/x" resolves to "/cwd/etc/x" and fails, while
        /// "out/a/b.txt" passes. A target equal to the base fails because it lacks the trailing
        /// separator. Case is ignored, and any exception during resolution yields false.
        /// </summary>
        private static bool IsPathInsideFolder(string basePath, string targetPath) {
            try {
                string baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
                string targetFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(targetPath) ? "." : targetPath);
                if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), System.StringComparison.Ordinal)) baseFull += System.IO.Path.DirectorySeparatorChar;
                return targetFull.StartsWith(baseFull, System.StringComparison.OrdinalIgnoreCase);
            } catch (System.Exception) {
                return false;
            }
        }
        /// <summary>
        /// Extracts the single GZip member. The target is the entry's dp() value if set, otherwise
        /// defaultPath. The sink, if present, may change the output kind or the path, or skip the
        /// entry. The member then goes to outputStream (kind 1), to a temporary memory stream
        /// copied into outputBytes (kind 2), or to a disk file (any other kind), and the
        /// after-extract event fires.
        /// </summary>
        protected void ExtractGZipEntry(dCB info, string defaultPath) {
            string targetPath;
            if (SBStrUtils.__Global.StringIsEmpty(info.dp())) targetPath = defaultPath; else targetPath = info.dp();
            bool extract;
            if (eventSink != null) {
                // Skip starts false for entries still marked f = 4 from listing. The
                // single-element arrays carry kind, path and skip into the sink and are read back
                // after the call.
                bool[] skipFlag = Qe.vq(info.f != 4);
                int[] kindValue = Qe.vX(info.q_);
                string[] pathValue = Qe.vN(targetPath);
                eventSink.FireBeforeExtractFile(info.dr(), info.di(), kindValue, pathValue, skipFlag);
                outputKind = Qe.vt(kindValue);
                targetPath = Qe.va(pathValue);
                extract = !Qe.vj(skipFlag);
            } else extract = true;
            if (extract) {
                SBArcGZip.TElGZipReader reader = archive as SBArcGZip.TElGZipReader;
                // Kind 1 needs outputStream; when it is null, Qe.y is called with an error
                // message.
                if (outputKind == 1) {
                    if (outputStream == null) Qe.y(1048578, "Neither output filename nor output stream have been provided");
                    reader.Extract(outputStream);
                } else if (outputKind == 2) {
                    System.IO.Stream buffer = new System.IO.MemoryStream();
                    try {
                        reader.Extract(buffer);
                        outputBytes = SBStreams.__Global.StreamReadAll(buffer);
                    } finally {
                        object temp = buffer;
                        Qe.G(ref temp);
                        buffer = (System.IO.Stream)temp;
                    }
                } else {
                    // The GZip reader takes the directory and the file name separately, so the
                    // target is split; for example, "out/data.txt" becomes "out" and "data.txt".
                    reader.Extract(SBStrUtils.__Global.PathCutLastComponent(targetPath), SBStrUtils.__Global.PathLastComponent(targetPath));
                }
                if (eventSink != null) eventSink.FireAfterExtractFile(info.dr(), info.di(), outputKind);
            }
        }
        /// <summary>
        /// Mirrors ExtractGZipEntry for BZip2. The only difference is that disk extraction passes
        /// the whole target path to the reader in one piece.
        /// </summary>
        protected void ExtractBZip2Entry(dCB info, string defaultPath) {
            string targetPath;
            if (SBStrUtils.__Global.StringIsEmpty(info.dp())) targetPath = defaultPath; else targetPath = info.dp();
            bool extract;
            if (eventSink != null) {
                bool[] skipFlag = Qe.vq(info.f != 4);
                int[] kindValue = Qe.vX(info.q_);
                string[] pathValue = Qe.vN(targetPath);
                eventSink.FireBeforeExtractFile(info.dr(), info.di(), kindValue, pathValue, skipFlag);
                outputKind = Qe.vt(kindValue);
                targetPath = Qe.va(pathValue);
                extract = !Qe.vj(skipFlag);
            } else extract = true;
            if (extract) {
                SBArcBZip2.TElBZip2Reader reader = archive as SBArcBZip2.TElBZip2Reader;
                if (outputKind == 1) {
                    if (outputStream == null) Qe.y(1048578, "Neither output filename nor output stream have been provided");
                    reader.Extract(outputStream);
                } else if (outputKind == 2) {
                    System.IO.Stream buffer = new System.IO.MemoryStream();
                    try {
                        reader.Extract(buffer);
                        outputBytes = SBStreams.__Global.StreamReadAll(buffer);
                    } finally {
                        object temp = buffer;
                        Qe.G(ref temp);
                        buffer = (System.IO.Stream)temp;
                    }
                } else {
                    reader.Extract(targetPath);
                }
                if (eventSink != null) eventSink.FireAfterExtractFile(info.dr(), info.di(), outputKind);
            }
        }
        /// <summary>
        /// Called by the ZIP reader for each entry it is about to extract; it decides whether the
        /// entry is written and sets its destination. Directories pass with no destination set. A
        /// file is extracted only if its path matches a listed entry, compared case-insensitively.
        /// Without a preset dp() target, the target is built from extractionBasePath and the member
        /// path and is refused if it lands outside the base. It is then offered to the sink and
        /// checked against existing files and the overwrite option.
        /// </summary>
        protected void HandleZipExtractionStart(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool extract) {
            extract = true;
            if (entry.IsDirectory) return;
            dCB info = null;
            // Linear search where the first match wins; with duplicate paths in files, only the
            // first one's settings apply.
            int lastIndex = files.get_Count() - 1;
            for (int index = 0; index <= lastIndex; index++) {
                if (SBStrUtils.__Global.StringEquals(files.b(index).dr(), entry.Path, true)) {
                    info = files.b(index);
                    break;
                }
            }
            if (info == null) {
                extract = false;
                return;
            }
            string targetPath;
            if (SBStrUtils.__Global.StringIsEmpty(info.dp())) {
                // There are three ways to build the target: keep the full member path, keep only
                // the file name, or, when a directory was passed to Extract, drop the part of the
                // path before it. Example: if ZipPathCutLastComponent returns "a/" (2 characters)
                // for extractedDirectoryPath, member "a/b/c.txt" becomes "b/c.txt" under the base.
                if (preservePaths) targetPath = SBStrUtils.__Global.PathConcatenate(extractionBasePath, entry.Path);
                else if (SBStrUtils.__Global.StringIsEmpty(extractedDirectoryPath)) targetPath = SBStrUtils.__Global.PathConcatenate(extractionBasePath, SBStrUtils.__Global.ZipPathLastComponent(entry.Path));
                else {
                    string parentPath = SBStrUtils.__Global.ZipPathCutLastComponent(extractedDirectoryPath);
                    int prefixLength = parentPath != null ? parentPath.Length : 0;
                    targetPath = SBStrUtils.__Global.PathConcatenate(extractionBasePath, SBStrUtils.__Global.StringRemove(entry.Path, 0, prefixLength));
                }
                // Member paths whose ".." parts resolve outside extractionBasePath are refused
                // here by setting extract to false.
                if (!IsPathInsideFolder(extractionBasePath, targetPath)) {
                    extract = false;
                    return;
                }
            } else targetPath = info.dp();
            // The sink can redirect the entry, change its output kind or veto extraction, and its
            // answers replace the local values.
            if (eventSink != null) {
                bool[] skipFlag = Qe.vq(info.f != 4);
                int[] kindValue = Qe.vX(info.q_);
                string[] pathValue = Qe.vN(targetPath);
                eventSink.FireBeforeExtractFile(info.dr(), info.di(), kindValue, pathValue, skipFlag);
                outputKind = Qe.vt(kindValue);
                targetPath = Qe.va(pathValue);
                extract = !Qe.vj(skipFlag);
            }
            if (extract) {
                SBArcZip.TElZipReader zipReader = archive as SBArcZip.TElZipReader;
                // For disk output, an existing file is deleted first when overwrite is on;
                // otherwise the entry is skipped.
                if (outputKind == 0) {
                    if (System.IO.File.Exists(targetPath)) {
                        if (overwrite) System.IO.File.Delete(targetPath);
                        else {
                            extract = false;
                            return;
                        }
                    }
                    // Missing parent directories are created through the disk adapter. When
                    // creation returns 0, attribute restoring is on and the member has a directory
                    // parent, that parent's stored attributes are applied to the new folder.
                    SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
                    try {
                        string directoryPath = SBStrUtils.__Global.PathCutLastComponent(targetPath);
                        if (!adapter.DirectoryExists(directoryPath)) {
                            int makeResult = adapter.DirectoryMake(directoryPath);
                            if (makeResult == 0 && entry.Parent != null && entry.Parent.IsDirectory && zipReader.RestoreAttributes) zipReader.SetEntryAttributes(entry.Parent, directoryPath);
                        }
                    } finally {
                        object temp = adapter;
                        Qe.G(ref temp);
                        adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)temp;
                    }
                }
                // Both destinations are cleared before one is chosen, so a value left from an
                // earlier entry cannot carry over.
                entry.ExtractionPath = "";
                entry.ExtractionStream = null;
                if (outputKind == 1) {
                    if (outputStream == null) Qe.y(1048578, "Neither output filename nor output stream have been provided");
                    entry.ExtractionStream = outputStream;
                } else if (outputKind == 2) {
                    // A fresh buffer is made for each entry and HandleZipExtractionFinished moves
                    // it into outputBytes. With kind 2, outputBytes therefore holds only the last
                    // file extracted.
                    outputMemoryStream = new System.IO.MemoryStream();
                    entry.ExtractionStream = outputMemoryStream;
                } else {
                    entry.ExtractionPath = targetPath;
                }
            }
        }
        /// <summary>
        /// Runs after the ZIP reader finishes an entry. It moves buffered bytes into outputBytes,
        /// checks every signature on a signed entry, and reports the entry to the sink if it
        /// matches a listed path. Directories are ignored.
        /// </summary>
        protected void HandleZipExtractionFinished(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry) {
            if (entry.IsDirectory) return;
            object temp;
            if (outputMemoryStream != null) {
                outputBytes = SBStreams.__Global.StreamReadAll(outputMemoryStream);
                temp = outputMemoryStream;
                Qe.G(ref temp);
                outputMemoryStream = (System.IO.Stream)temp;
                outputMemoryStream = null;
            }
            if (entry.Signed) {
                // Each signature first resets the result and the signing certificate, so after the
                // loop the fields describe only the last one. Example: with two signatures where
                // the first validates and the second does not, signatureValidationResult ends as
                // 2.
                int lastSignature = entry.SignatureCount - 1;
                for (int index = 0; index <= lastSignature; index++) {
                    signatureValidationResult = 1;
                    temp = signingCertificate;
                    Qe.G(ref temp);
                    signingCertificate = (ddf)temp;
                    SBArcZip.TElZipStrongEncryptionSignatureInfo signature = entry.get_Signatures(index);
                    hashAlgorithm = dda.Ly((int)signature.HashAlgorithm);
                    bool validate = true;
                    if (eventSink != null) {
                        bool[] validateFlag = Qe.vq(true);
                        bool[] reservedFlag = Qe.vq(true);
                        // The sink gets the issuer DN, the serial number and whether a signing
                        // certificate is present, and can turn validation off through the first
                        // flag; the second flag is not read back.
                        eventSink.FireSignatureFound(signature.Issuer.SaveToDNString(), signature.SerialNumber, Qe.u(), signature.SigningCertificate != null, validateFlag, reservedFlag);
                        validate = Qe.vj(validateFlag);
                    }
                    // dfY.q is called with ownKnownCertificates and the reader's
                    // SigningCertificates for every signature, whether or not validation follows.
                    dfY.q(ownKnownCertificates, (archive as SBArcZip.TElZipReader).SigningCertificates, true);
                    if (validate) {
                        try {
                            // Gives 0 when ValidateSignature returns true and 2 when it returns
                            // false. An exception from validation or from copying the certificate
                            // sets 4.
                            if ((archive as SBArcZip.TElZipReader).ValidateSignature(entry, index)) signatureValidationResult = 0; else signatureValidationResult = 2;
                            if (signature.SigningCertificate != null) {
                                signingCertificate = new ddf();
                                signature.SigningCertificate.Clone(signingCertificate.fL(), false);
                            }
                        } catch (System.Exception) {
                            signatureValidationResult = 4;
                        }
                    }
                }
            }
            // The after-extract event uses the first listed entry with the same path, compared
            // case-insensitively; if none matches, no event fires.
            if (eventSink != null) {
                int lastIndex = files.get_Count() - 1;
                for (int index = 0; index <= lastIndex; index++) {
                    if (SBStrUtils.__Global.StringEquals(files.b(index).dr(), entry.Path, true)) {
                        eventSink.FireAfterExtractFile(entry.Path, files.b(index).di(), outputKind);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Forwards ZIP progress, and the sink's cancel decision goes back to the reader.
        /// </summary>
        protected void HandleZipProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel) {
            if (eventSink != null) {
                bool[] cancelFlag = Qe.vq(cancel);
                eventSink.FireProgress(processed, total, overallProcessed, overallTotal, cancelFlag);
                cancel = Qe.vj(cancelFlag);
            }
        }
        /// <summary>
        /// Asks the sink for a password, then gives the reader whatever decryptionPassword holds
        /// after the call, so a value the sink stores through SetDecryptionPassword during the call
        /// is the one used. Entries that are not directory entries are reported with an empty path.
        /// Without a sink, password and cancel stay as the reader passed them.
        /// </summary>
        protected void HandleZipPasswordNeeded(object sender, object entry, ref string password, ref bool cancel) {
            if (eventSink != null) {
                string entryPath;
                if (entry is SBArcZip.TElZipArchiveDirectoryEntry) entryPath = (entry as SBArcZip.TElZipArchiveDirectoryEntry).Path; else entryPath = "";
                bool[] flag = Qe.vq(cancel);
                eventSink.FireDecryptionPasswordNeeded(entryPath, flag);
                password = decryptionPassword;
                cancel = Qe.vj(flag);
            }
        }
        /// <summary>
        /// For each recipient id of an encrypted entry, tells the sink whether an owned decryption
        /// certificate has a matching ZIP identifier. It then copies the first matching certificate
        /// into the reader's certificate object and returns, so later recipients are never
        /// reported. If nothing matches, every recipient is reported and certificate is left
        /// untouched. Runs only when a sink exists.
        /// </summary>
        protected void HandleZipPrivateKeyNeeded(object sender, object entry, SBLists.TElByteArrayList recipientIds, SBX509.TElX509Certificate certificate) {
            if (eventSink != null) {
                int lastRecipient = recipientIds.Count - 1;
                for (int recipient = 0; recipient <= lastRecipient; recipient++) {
                    bool certificateFound = false;
                    int lastCertificate = ownDecryptionCertificates.get_Count() - 1;
                    for (int index = 0; index <= lastCertificate; index++) {
                        if (SBBufferUtils.__Global.CompareMem(ownDecryptionCertificates.A(index).fL().GetZIPCertIdentifier(), recipientIds[recipient])) {
                            certificateFound = true;
                            break;
                        }
                    }
                    eventSink.FireRecipientFound(SBBufferUtils.__Global.BinaryToString(recipientIds[recipient]), certificateFound);
                    lastCertificate = ownDecryptionCertificates.get_Count() - 1;
                    for (int index = 0; index <= lastCertificate; index++) {
                        if (SBBufferUtils.__Global.CompareMem(ownDecryptionCertificates.A(index).fL().GetZIPCertIdentifier(), recipientIds[recipient])) {
                            ownDecryptionCertificates.A(index).fL().Clone(certificate, true);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Relays a reader prompt to the sink. The proposed answer comes from dCi.gS(overwrite),
        /// and the sink's answer passes through dCi.go before it returns to the reader. A null
        /// entry is reported with an empty path.
        /// </summary>
        protected void HandleZipUserActionNeeded(object sender, int forWhat, string description, SBArcZip.TElZipArchiveDirectoryEntry entry, string extraInfo, ref int userAction) {
            if (eventSink != null) {
                int[] actionValue = Qe.vX(dCi.gS(overwrite));
                string entryPath;
                if (entry != null) entryPath = entry.Path; else entryPath = "";
                eventSink.FireActionNeeded(forWhat, entryPath, extraInfo, description, actionValue);
                userAction = dCi.go(Qe.vt(actionValue));
            }
        }
        /// <summary>
        /// TAR counterpart of HandleZipExtractionStart, with the same matching, path rules,
        /// inside-base check and sink step. The differences: an existing file is never deleted
        /// here, the entry is skipped only when that file exists and overwrite is off, and no
        /// directory attributes are applied after the parent folder is created.
        /// </summary>
        protected void HandleTarExtractionStart(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry, ref bool extract) {
            extract = true;
            if (entry.IsDirectory) return;
            dCB info = null;
            int lastIndex = files.get_Count() - 1;
            for (int index = 0; index <= lastIndex; index++) {
                if (SBStrUtils.__Global.StringEquals(files.b(index).dr(), entry.Path, true)) {
                    info = files.b(index);
                    break;
                }
            }
            if (info == null) {
                extract = false;
                return;
            }
            string targetPath;
            if (SBStrUtils.__Global.StringIsEmpty(info.dp())) {
                if (preservePaths) targetPath = SBStrUtils.__Global.PathConcatenate(extractionBasePath, entry.Path);
                else if (SBStrUtils.__Global.StringIsEmpty(extractedDirectoryPath)) targetPath = SBStrUtils.__Global.PathConcatenate(extractionBasePath, SBStrUtils.__Global.ZipPathLastComponent(entry.Path));
                else {
                    string parentPath = SBStrUtils.__Global.ZipPathCutLastComponent(extractedDirectoryPath);
                    int prefixLength = parentPath != null ? parentPath.Length : 0;
                    targetPath = SBStrUtils.__Global.PathConcatenate(extractionBasePath, SBStrUtils.__Global.StringRemove(entry.Path, 0, prefixLength));
                }
                if (!IsPathInsideFolder(extractionBasePath, targetPath)) {
                    extract = false;
                    return;
                }
            } else targetPath = info.dp();
            if (eventSink != null) {
                bool[] skipFlag = Qe.vq(info.f != 4);
                int[] kindValue = Qe.vX(info.q_);
                string[] pathValue = Qe.vN(targetPath);
                eventSink.FireBeforeExtractFile(info.dr(), info.di(), kindValue, pathValue, skipFlag);
                outputKind = Qe.vt(kindValue);
                targetPath = Qe.va(pathValue);
                extract = !Qe.vj(skipFlag);
            }
            if (extract) {
                if (outputKind == 0) {
                    if (System.IO.File.Exists(targetPath) && !overwrite) {
                        extract = false;
                        return;
                    }
                    SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
                    try {
                        if (!adapter.DirectoryExists(SBStrUtils.__Global.PathCutLastComponent(targetPath))) adapter.DirectoryMake(SBStrUtils.__Global.PathCutLastComponent(targetPath));
                    } finally {
                        object temp = adapter;
                        Qe.G(ref temp);
                        adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)temp;
                    }
                }
                entry.ExtractionPath = "";
                entry.ExtractionStream = null;
                if (outputKind == 1) {
                    if (outputStream == null) Qe.y(1048578, "Neither output filename nor output stream have been provided");
                    entry.ExtractionStream = outputStream;
                } else if (outputKind == 2) {
                    // Kind 2 buffers each entry separately, and HandleTarExtractionFinished moves
                    // the buffer into outputBytes.
                    outputMemoryStream = new System.IO.MemoryStream();
                    entry.ExtractionStream = outputMemoryStream;
                } else {
                    entry.ExtractionPath = targetPath;
                }
            }
        }
        /// <summary>
        /// Moves any buffered bytes into outputBytes, releases the buffer and reports the finished
        /// file to the sink under the first listed entry with the same path. TAR entries have no
        /// signature handling.
        /// </summary>
        protected void HandleTarExtractionFinished(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry) {
            if (entry.IsDirectory) return;
            if (outputMemoryStream != null) {
                outputBytes = SBStreams.__Global.StreamReadAll(outputMemoryStream);
                object temp = outputMemoryStream;
                Qe.G(ref temp);
                outputMemoryStream = (System.IO.Stream)temp;
                outputMemoryStream = null;
            }
            if (eventSink != null) {
                int lastIndex = files.get_Count() - 1;
                for (int index = 0; index <= lastIndex; index++) {
                    if (SBStrUtils.__Global.StringEquals(files.b(index).dr(), entry.Path, true)) {
                        eventSink.FireAfterExtractFile(entry.Path, files.b(index).di(), outputKind);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Forwards TAR progress and passes the sink's cancel decision back.
        /// </summary>
        protected void HandleTarProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel) {
            if (eventSink != null) {
                bool[] cancelFlag = Qe.vq(cancel);
                eventSink.FireProgress(processed, total, overallProcessed, overallTotal, cancelFlag);
                cancel = Qe.vj(cancelFlag);
            }
        }
        /// <summary>
        /// Same prompt relay as the ZIP version. Entries that are not TAR directory entries are
        /// reported with an empty path, and the answer passes through dCi.gm.
        /// </summary>
        protected void HandleTarUserActionNeeded(object sender, int forWhat, string description, object entry, string extraInfo, ref int userAction) {
            if (eventSink != null) {
                int[] actionValue = Qe.vX(dCi.gS(overwrite));
                string entryPath;
                if (entry is SBArcTar.TElTarArchiveDirectoryEntry) entryPath = (entry as SBArcTar.TElTarArchiveDirectoryEntry).Path; else entryPath = "";
                eventSink.FireActionNeeded(forWhat, entryPath, extraInfo, description, actionValue);
                userAction = dCi.gm(Qe.vt(actionValue));
            }
        }
        /// <summary>
        /// GZip reports one stream, so processed and total serve as both the per-file and the
        /// overall figures.
        /// </summary>
        protected void HandleGZipProgress(object sender, long processed, long total, ref bool cancel) {
            if (eventSink != null) {
                bool[] cancelFlag = Qe.vq(cancel);
                eventSink.FireProgress(processed, total, processed, total, cancelFlag);
                cancel = Qe.vj(cancelFlag);
            }
        }
        /// <summary>
        /// GZip prompts carry no entry, so the path is always empty; the answer goes back through
        /// dCi.gU.
        /// </summary>
        protected void HandleGZipUserActionNeeded(object sender, int forWhat, string description, string extraInfo, ref int userAction) {
            if (eventSink != null) {
                int[] actionValue = Qe.vX(dCi.gS(overwrite));
                eventSink.FireActionNeeded(forWhat, "", extraInfo, description, actionValue);
                userAction = dCi.gU(Qe.vt(actionValue));
            }
        }
        /// <summary>
        /// Same relay as the GZip progress handler, for BZip2.
        /// </summary>
        protected void HandleBZip2Progress(object sender, long processed, long total, ref bool cancel) {
            if (eventSink != null) {
                bool[] cancelFlag = Qe.vq(cancel);
                eventSink.FireProgress(processed, total, processed, total, cancelFlag);
                cancel = Qe.vj(cancelFlag);
            }
        }
        /// <summary>
        /// BZip2 variant of the prompt relay, using dCi.gn for the answer.
        /// </summary>
        protected void HandleBZip2UserActionNeeded(object sender, int forWhat, string description, string extraInfo, ref int userAction) {
            if (eventSink != null) {
                int[] actionValue = Qe.vX(dCi.gS(overwrite));
                eventSink.FireActionNeeded(forWhat, "", extraInfo, description, actionValue);
                userAction = dCi.gn(Qe.vt(actionValue));
            }
        }
        public int GetArchiveType() => archiveType;
        /// <summary>
        /// False when no reader exists; otherwise the Opened state is read from the concrete reader
        /// type, checked type by type.
        /// </summary>
        public bool GetOpened() {
            bool opened = false;
            if (archive != null) {
                if (archive is SBArcZip.TElZipReader) opened = (archive as SBArcZip.TElZipReader).Opened;
                else if (archive is SBArcTar.TElTarReader) opened = (archive as SBArcTar.TElTarReader).Opened;
                else if (archive is SBArcBZip2.TElBZip2Reader) opened = (archive as SBArcBZip2.TElBZip2Reader).Opened;
                else if (archive is SBArcGZip.TElGZipReader) opened = (archive as SBArcGZip.TElGZipReader).Opened;
            }
            return opened;
        }
        /// <summary>
        /// Returns the live list itself; Close and the next open clear it.
        /// </summary>
        public dCw GetFiles() => files;
        public System.IO.Stream GetOutputStream() => outputStream;
        public void SetOutputStream(System.IO.Stream value) => outputStream = value;
        public byte[] GetOutputBytes() => outputBytes;
        /// <summary>
        /// Stores the result of CloneArray on the input, not the caller's array reference.
        /// </summary>
        public void SetOutputBytes(byte[] value) => outputBytes = SBBufferUtils.__Global.CloneArray(value);
        public bool GetOverwrite() => overwrite;
        public void SetOverwrite(bool value) => overwrite = value;
        public string GetDecryptionPassword() => decryptionPassword;
        /// <summary>
        /// Also read by HandleZipPasswordNeeded during extraction; it is copied onto a ZIP reader
        /// only when CreateArchive runs.
        /// </summary>
        public void SetDecryptionPassword(string value) => decryptionPassword = value;
        public ddH GetDecryptionCertificates() => decryptionCertificates;
        /// <summary>
        /// Assigning the current list or the owned list does nothing. Otherwise, when zs.dB(value)
        /// holds, the value goes to ownDecryptionCertificates.Ya and the public reference points at
        /// the owned list. When it does not hold, the owned list is emptied and the reference
        /// becomes null. HandleZipPrivateKeyNeeded searches the owned list.
        /// </summary>
        public void SetDecryptionCertificates(ddH value) {
            if ((object)value != (object)decryptionCertificates && (object)value != (object)ownDecryptionCertificates) {
                if (zs.dB(value)) {
                    ownDecryptionCertificates.Ya((QC)value);
                    decryptionCertificates = ownDecryptionCertificates;
                } else {
                    ownDecryptionCertificates.Clear();
                    decryptionCertificates = null;
                }
            }
        }
        public ddH GetKnownCertificates() => knownCertificates;
        /// <summary>
        /// Same pattern as SetDecryptionCertificates, except that only the current public reference
        /// is treated as a no-op.
        /// </summary>
        public void SetKnownCertificates(ddH value) {
            if ((object)value != (object)knownCertificates) {
                if (zs.dB(value)) {
                    ownKnownCertificates.Ya((QC)value);
                    knownCertificates = ownKnownCertificates;
                } else {
                    ownKnownCertificates.Clear();
                    knownCertificates = null;
                }
            }
        }
        /// <summary>
        /// These hold the last signature processed in HandleZipExtractionFinished; Reset restores
        /// result 1 and clears the certificate.
        /// </summary>
        public ddf GetSigningCertificate() => signingCertificate;
        public string GetHashAlgorithm() => hashAlgorithm;
        public int GetSignatureValidationResult() => signatureValidationResult;
        /// <summary>
        /// Reads named settings. RestoreAttributes and FilenamesCharset come from the live reader
        /// when one of a matching type exists. Without a ZIP reader, RestoreAttributes reads as
        /// false. FilenamesCharset falls back to the stored field only with a BZip2 reader or no
        /// reader. Unknown names go to the base class.
        /// </summary>
        protected override string Yi(string name) {
            if (Qe.d(name, "TempPath")) return vl().vo(tempPath);
            if (Qe.d(name, "RestoreAttributes")) {
                if (archive is SBArcZip.TElZipReader) return vl().vo((archive as SBArcZip.TElZipReader).RestoreAttributes);
                return vl().vo(false);
            }
            if (Qe.d(name, "FilenamesCharset")) {
                if (archive is SBArcZip.TElZipReader) return (archive as SBArcZip.TElZipReader).FilenamesCharset;
                if (archive is SBArcTar.TElTarReader) return (archive as SBArcTar.TElTarReader).FilenamesCharset;
                if (archive is SBArcGZip.TElGZipReader) return (archive as SBArcGZip.TElGZipReader).FilenamesCharset;
                return vl().vo(filenamesCharset);
            }
            return base.Yi(name);
        }
        /// <summary>
        /// Writes named settings. FilenamesCharset is stored so the next CreateArchive applies it,
        /// and is also pushed onto an open ZIP, TAR or GZip reader. RestoreAttributes reaches only
        /// an existing ZIP reader and is otherwise dropped; a later CreateArchive for type 1 sets
        /// it false again.
        /// </summary>
        protected override void q(string name, string value) {
            if (Qe.d(name, "TempPath")) tempPath = vl().E(value);
            else if (Qe.d(name, "RestoreAttributes")) {
                if (archive is SBArcZip.TElZipReader) (archive as SBArcZip.TElZipReader).RestoreAttributes = vl().V(value);
            } else if (Qe.d(name, "FilenamesCharset")) {
                filenamesCharset = vl().E(value);
                if (archive is SBArcZip.TElZipReader) (archive as SBArcZip.TElZipReader).FilenamesCharset = vl().E(value);
                else if (archive is SBArcTar.TElTarReader) (archive as SBArcTar.TElTarReader).FilenamesCharset = vl().E(value);
                else if (archive is SBArcGZip.TElGZipReader) (archive as SBArcGZip.TElGZipReader).FilenamesCharset = vl().E(value);
            } else base.q(name, value);
        }
        /// <summary>
        /// The base reset runs first, then this class's own defaults.
        /// </summary>
        protected override void ve() {
            base.ve();
            Reset();
        }
        /// <summary>
        /// Creates the owned lists and points the public certificate references at them before
        /// Reset, which clears those lists and so needs them to exist.
        /// </summary>
        public ArchiveReaderCore(object owner, object context) : base(owner, context) {
            if (owner is dCL) eventSink = (dCL)owner;
            archive = null;
            files = new dCw();
            files.E = true;
            ownDecryptionCertificates = new ddH();
            decryptionCertificates = ownDecryptionCertificates;
            ownKnownCertificates = new ddH();
            knownCertificates = ownKnownCertificates;
            signingCertificate = null;
            Reset();
        }
        /// <summary>
        /// Closes any open archive before releasing the entry list, because Close clears files. It
        /// then releases the owned certificate lists and the signing certificate, and finally the
        /// base.
        /// </summary>
        public override void vo() {
            if (archive != null) Close();
            object temp = files;
            Qe.G(ref temp);
            files = (dCw)temp;
            temp = ownDecryptionCertificates;
            Qe.G(ref temp);
            ownDecryptionCertificates = (ddH)temp;
            temp = ownKnownCertificates;
            Qe.G(ref temp);
            ownKnownCertificates = (ddH)temp;
            temp = signingCertificate;
            Qe.G(ref temp);
            signingCertificate = (ddf)temp;
            base.vo();
        }
        /// <summary>
        /// Opens an archive file of the given format code and lists its entries. Qe.y is called
        /// when an archive is already open or the file does not exist. Exceptions from opening or
        /// listing are handed to zs.u with a message. BZip2 takes its single entry's name from this
        /// file name.
        /// </summary>
        [aJ("Open")]
        public void Open(int type, string fileName) {
            if (archive != null) Qe.y(1048579, "The archive is already open");
            if (!System.IO.File.Exists(fileName)) Qe.y(40894465, "The archive file does not exist");
            CreateArchive(type);
            try {
                archive.Open(fileName, true);
                files.D = true;
                try {
                    // The switch reads archiveType, which CreateArchive has just set to type.
                    switch (archiveType) {
                    case 1:
                    case 7:
                        ListZipEntries((archive as SBArcZip.TElZipReader).Directory);
                        break;
                    case 4:
                    case 5:
                    case 6:
                        ListTarEntries((archive as SBArcTar.TElTarReader).Directory);
                        break;
                    case 2:
                        ListGZipEntry(archive as SBArcGZip.TElGZipReader);
                        break;
                    case 3:
                        ListBZip2Entry(archive as SBArcBZip2.TElBZip2Reader, fileName);
                        break;
                    }
                } finally {
                    files.D = false;
                }
            } catch (System.Exception error) {
                zs.u(error, "Failed to open the archive");
            }
        }
        /// <summary>
        /// Like Open, but reads from a caller stream; the BZip2 entry gets its name from an empty
        /// path.
        /// </summary>
        [aJ("OpenStream")]
        public void OpenStream(int type, System.IO.Stream stream) {
            if (archive != null) Qe.y(1048579, "The archive is already open");
            CreateArchive(type);
            try {
                archive.Open(stream);
                files.D = true;
                try {
                    switch (archiveType) {
                    case 1:
                    case 7:
                        ListZipEntries((archive as SBArcZip.TElZipReader).Directory);
                        break;
                    case 4:
                    case 5:
                    case 6:
                        ListTarEntries((archive as SBArcTar.TElTarReader).Directory);
                        break;
                    case 2:
                        ListGZipEntry(archive as SBArcGZip.TElGZipReader);
                        break;
                    case 3:
                        ListBZip2Entry(archive as SBArcBZip2.TElBZip2Reader, "");
                        break;
                    }
                } finally {
                    files.D = false;
                }
            } catch (System.Exception error) {
                zs.u(error, "Failed to open the archive");
            }
        }
        /// <summary>
        /// Like OpenStream, over a stream built from bytes by zs.X; that stream stays in
        /// inputBytesStream until Close releases it.
        /// </summary>
        [aJ("OpenBytes")]
        public void OpenBytes(int type, byte[] bytes) {
            if (archive != null) Qe.y(1048579, "The archive is already open");
            CreateArchive(type);
            inputBytesStream = zs.X(bytes);
            try {
                archive.Open(inputBytesStream);
                files.D = true;
                try {
                    switch (archiveType) {
                    case 1:
                    case 7:
                        ListZipEntries((archive as SBArcZip.TElZipReader).Directory);
                        break;
                    case 4:
                    case 5:
                    case 6:
                        ListTarEntries((archive as SBArcTar.TElTarReader).Directory);
                        break;
                    case 2:
                        ListGZipEntry(archive as SBArcGZip.TElGZipReader);
                        break;
                    case 3:
                        ListBZip2Entry(archive as SBArcBZip2.TElBZip2Reader, "");
                        break;
                    }
                } finally {
                    files.D = false;
                }
            } catch (System.Exception error) {
                zs.u(error, "Failed to open the archive");
            }
        }
        /// <summary>
        /// Extracts one member, or a directory with everything under it, into outputPath. For ZIP
        /// and TAR the member is looked up by path, the reader extracts it, and the start and
        /// finish handlers do the per-file work, with keepPaths deciding the layout. GZip and BZip2
        /// have a single member, so path only names the output file under outputPath.
        /// </summary>
        [aJ("Extract")]
        public void Extract(string path, string outputPath, bool keepPaths) {
            if (archive == null) Qe.y(1048579, "The archive is not opened");
            extractionBasePath = outputPath;
            extractedDirectoryPath = "";
            preservePaths = keepPaths;
            switch (archiveType) {
            case 1:
            case 7:
                SBArcZip.TElZipArchiveDirectoryEntry zipEntry = (archive as SBArcZip.TElZipReader).Directory.EntryWithPath(path);
                if (zipEntry == null) Qe.y(1048579, "Invalid path");
                // Remembering the directory lets the start handlers cut member paths relative to
                // it when keepPaths is false.
                if (zipEntry.IsDirectory) extractedDirectoryPath = zipEntry.Path;
                // Clearing the entry's own destination leaves the start handler to set one for
                // each file.
                zipEntry.ExtractionPath = "";
                zipEntry.ExtractionStream = null;
                (archive as SBArcZip.TElZipReader).Extract(zipEntry, "");
                break;
            case 4:
            case 5:
            case 6:
                SBArcTar.TElTarArchiveDirectoryEntry tarEntry = (archive as SBArcTar.TElTarReader).Directory.EntryWithPath(path);
                if (tarEntry == null) Qe.y(1048579, "Invalid path");
                if (tarEntry.IsDirectory) extractedDirectoryPath = tarEntry.Path;
                tarEntry.ExtractionPath = "";
                tarEntry.ExtractionStream = null;
                (archive as SBArcTar.TElTarReader).Extract(tarEntry, "");
                break;
            case 2:
                // files.b(0) is the only listed entry for these formats.
                ExtractGZipEntry(files.b(0), SBStrUtils.__Global.PathConcatenate(outputPath, path));
                break;
            case 3:
                ExtractBZip2Entry(files.b(0), SBStrUtils.__Global.PathConcatenate(outputPath, path));
                break;
            }
        }
        /// <summary>
        /// Extracts every member under outputPath with full paths kept. GZip takes its file name
        /// from the listed entry and is refused by IsPathInsideFolder if that name points outside
        /// outputPath.
        /// </summary>
        [aJ("ExtractAll")]
        public void ExtractAll(string outputPath) {
            if (archive == null) Qe.y(1048579, "The archive is not opened");
            extractionBasePath = outputPath;
            extractedDirectoryPath = "";
            preservePaths = true;
            switch (archiveType) {
            case 1:
            case 7:
                SBArcZip.TElZipReader zipReader = archive as SBArcZip.TElZipReader;
                zipReader.Directory.ExtractionPath = "";
                zipReader.Directory.ExtractionStream = null;
                zipReader.Extract(zipReader.Directory, "");
                break;
            case 4:
            case 5:
            case 6:
                SBArcTar.TElTarReader tarReader = archive as SBArcTar.TElTarReader;
                tarReader.Directory.ExtractionPath = "";
                tarReader.Directory.ExtractionStream = null;
                tarReader.Extract(tarReader.Directory, "");
                break;
            case 2:
                string gzipTargetPath = SBStrUtils.__Global.PathConcatenate(outputPath, files.b(0).dr());
                if (!IsPathInsideFolder(outputPath, gzipTargetPath)) Qe.y(1048579, "Invalid path");
                ExtractGZipEntry(files.b(0), gzipTargetPath);
                break;
            case 3:
                ExtractBZip2Entry(files.b(0), SBStrUtils.__Global.PathConcatenate(outputPath, files.b(0).dr()));
                break;
            }
        }
        /// <summary>
        /// Empties the entry list, releases the input and buffer streams, closes the reader and
        /// clears archive so another open can run. It expects archive to be non-null, which Reset
        /// and vo check before calling.
        /// </summary>
        [aJ("Close")]
        public void Close() {
            files.D = true;
            try {
                files.Clear();
            } finally {
                files.D = false;
            }
            object temp;
            if (inputBytesStream != null) {
                temp = inputBytesStream;
                Qe.G(ref temp);
                inputBytesStream = (System.IO.Stream)temp;
                inputBytesStream = null;
            }
            if (outputMemoryStream != null) {
                temp = outputMemoryStream;
                Qe.G(ref temp);
                outputMemoryStream = (System.IO.Stream)temp;
                outputMemoryStream = null;
            }
            archive.Close();
            temp = archive;
            Qe.G(ref temp);
            archive = (SBArcBase.TElBaseArchive)temp;
            archive = null;
        }
        /// <summary>
        /// Returns the metadata singleton, which Yi and q also use when reading and writing
        /// settings.
        /// </summary>
        public override QH.Xe vl() => ArchiveReaderCore.Meta.Instance;
        /// <summary>
        /// Type metadata for ArchiveReaderCore: vf reports the type, w builds a new instance from
        /// an owner and a context, and the static constructor creates the single Instance.
        /// </summary>
        public class Meta : zw.Xd {
            internal static readonly ArchiveReaderCore.Meta Instance;
            public Meta() {
            }
            public override System.Type vf() => typeof(ArchiveReaderCore);
            static Meta() => Instance = new ArchiveReaderCore.Meta();
            public override object w(object owner, object context) => new ArchiveReaderCore(owner, context);
            public override void vr() => base.vr();
            public override void vq() => base.vq();
        }
    }
}
