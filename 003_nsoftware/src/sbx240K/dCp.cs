/*
 * Creates, opens and rewrites archives of seven type codes (ZIP, self-extracting ZIP, plain or
 * gzip/bzip2-compressed TAR, GZip and BZip2), each through one writer object that is held in
 * archive and configured from the stored settings when it is built. CreateNew, Open, OpenStream or
 * OpenBytes must run first: they build the writer, hook its events and fill files with one item
 * per entry. The Add, Update and Remove methods only change those items, setting the source (local
 * file, the shared fileStream, or the shared fileData) and the action. Save, SaveStream and
 * SaveBytes apply ZIP encryption, replay the items into the writer through UpdateArchive,
 * compress, and then reload the list. While compressing, the writer's callbacks look the items up
 * again by path to supply stream or byte content and to relay progress and prompts to the events
 * owner.
 */
using System;

namespace sbx240K
{
    /// <summary>
    /// Creates and modifies ZIP, TAR, GZip and BZip2 archives.
    /// </summary>
    [an("ArchiveWriter", 8706, "")]
    public class dCp : zw
    {
        /// <summary>
        /// Archive type codes taken by CreateArchiveObject and the create/open methods. Type 7
        /// builds the same ZIP writer as type 1 but turns on a self-extracting console stub. Types
        /// 2 and 3 are single-file formats: the open methods reject them, and they can only be
        /// created new and hold one item.
        /// </summary>
        private const int ArchiveZip = 1;
        private const int ArchiveGZip = 2;
        private const int ArchiveBZip2 = 3;
        private const int ArchiveTar = 4;
        private const int ArchiveTarGZip = 5;
        private const int ArchiveTarBZip2 = 6;
        private const int ArchiveZipSfx = 7;

        /// <summary>
        /// Values stored in an item's q_ to pick its content source at save time. Every item marked
        /// SourceStream reads the one shared fileStream, and every item marked SourceBytes reads
        /// the one shared fileData, so all such items in an archive get the same content.
        /// </summary>
        private const int SourceFile = 0;
        private const int SourceStream = 1;
        private const int SourceBytes = 2;

        /// <summary>
        /// Values stored in an item's f. Entries loaded from an archive start as Keep. Update and
        /// Delete act only on loaded entries. A new item is written unless it is marked Ignore or
        /// Delete. No constant is declared for the value 4.
        /// </summary>
        private const int ActionAdd = 0;
        private const int ActionKeep = 1;
        private const int ActionUpdate = 2;
        private const int ActionDelete = 3;
        private const int ActionIgnore = 5;

        /// <summary>
        /// FileType values from the disk enumeration that AddFiles and UpdateFiles accept; every
        /// other entry type is skipped.
        /// </summary>
        private const int VfsFileTypeFile = 1;
        private const int VfsFileTypeDirectory = 2;

        /// <summary>
        /// Set only when the constructor's owner is a dCn. While it is null, every writer callback
        /// returns at once and UpdateArchive skips the prepare, before and after notifications.
        /// </summary>
        protected dCn events;
        /// <summary>
        /// The one open writer. It is null between Close and the next create/open call, and it is
        /// the guard that most public methods check first.
        /// </summary>
        protected SBArcBase.TElBaseArchive archive;
        /// <summary>
        /// Zero means no writer exists. CreateArchiveObject writes the requested code here only
        /// after the matching writer has been built, and the save paths branch on it.
        /// </summary>
        protected int archiveType;
        /// <summary>
        /// compressionLevel and compressionAlgorithm are copied into a writer only when it is
        /// built, so a change made through O or jH after opening does not reach the current writer.
        /// </summary>
        protected uint compressionLevel;
        protected uint compressionAlgorithm;
        protected int encryptionType;
        protected string encryptionAlgorithm;
        protected uint encryptionKeyLength;
        protected string encryptionPassword;
        protected string customText;
        protected ddf certificate;
        /// <summary>
        /// Passed to item.G when an update is applied. The update branch in UpdateArchive runs only
        /// when G returns true.
        /// </summary>
        protected bool ignoreOlderFiles;
        protected string archiveFileName;
        protected System.IO.Stream fileStream;
        /// <summary>
        /// The byte content for every SourceBytes item. The ZIP and TAR compression-start handlers
        /// and the GZip/BZip2 branch of UpdateArchive read it.
        /// </summary>
        protected byte[] fileData;
        protected ddf signingCertificate;
        /// <summary>
        /// The storage objects are created once in the constructor and kept for the life of the
        /// instance. encryptionCerts and decryptionCerts either point at their storage or are null,
        /// as set by jY and jR.
        /// </summary>
        protected ddH encryptionCertStorage;
        protected ddH encryptionCerts;
        protected string password;
        protected ddH decryptionCertStorage;
        protected ddH decryptionCerts;
        /// <summary>
        /// Holds the stream that OpenBytes builds from the caller's array, for as long as the
        /// writer is open. Close releases it and sets it to null.
        /// </summary>
        protected System.IO.Stream bytesStream;
        /// <summary>
        /// The item list that mirrors the archive plus pending changes. Clears are wrapped in D =
        /// true / D = false, with the reset in a finally block so a failing Clear still restores
        /// it.
        /// </summary>
        protected dCw files;
        protected bool usePax;
        protected bool useUStar;
        protected bool forceUStar;
        protected bool overwrite;
        protected string tempPath;
        protected string filenamesCharset;

        /// <summary>
        /// Both plain and self-extracting ZIP use the ZIP writer, so every ZIP-specific branch goes
        /// through this test instead of comparing with ArchiveZip alone.
        /// </summary>
        private bool IsZipArchive()
        {
            return archiveType == ArchiveZip || archiveType == ArchiveZipSfx;
        }

        private bool IsTarArchive()
        {
            return archiveType == ArchiveTar || archiveType == ArchiveTarGZip || archiveType == ArchiveTarBZip2;
        }

        /// <summary>
        /// GZip and BZip2 hold a single file. The open methods, UpdateFile, UpdateVirtual and
        /// UpdateFiles reject these types, and the add methods allow them only one item.
        /// </summary>
        private static bool IsSingleFileType(int type)
        {
            return type == ArchiveGZip || type == ArchiveBZip2;
        }

        /// <summary>
        /// Linear scan that returns the first item whose dr() matches path when true is passed to
        /// StringEquals, or null. The TAR callbacks use it, and so does the ZIP start callback for
        /// entries that have no InputPath, to map a writer entry back to its list item.
        /// AddParentDirs uses it as well.
        /// </summary>
        private dCB FindFileIgnoreCase(string path)
        {
            for (int i = 0; i < files.get_Count(); i++)
            {
                if (SBStrUtils.__Global.StringEquals(files.b(i).dr(), path, true))
                    return files.b(i);
            }

            return null;
        }

        /// <summary>
        /// Returns the instance to its defaults: any open archive is closed through DY, the signing
        /// certificate is released through ji(null), the shared stream and both certificate
        /// storages are cleared, and algorithm 8, level 6, no encryption, PAX and UStar on, and
        /// ignoring older files are restored. The constructor and ve call it.
        /// </summary>
        private void ResetState()
        {
            if (archive != null)
                DY();
            jj(null);
            ji(null);
            fileStream = null;
            encryptionCertStorage.Clear();
            decryptionCertStorage.Clear();
            archiveType = 0;
            encryptionType = 0;
            compressionAlgorithm = 8;
            compressionLevel = 6;
            encryptionKeyLength = 0U;
            archiveFileName = "";
            encryptionAlgorithm = "";
            customText = "";
            encryptionPassword = "";
            password = "";
            overwrite = false;
            tempPath = "";
            fileData = SBUtils.__Global.EmptyArray();
            usePax = true;
            useUStar = true;
            forceUStar = false;
            filenamesCharset = "";
            ignoreOlderFiles = true;
        }

        /// <summary>
        /// Builds the writer for type and copies the current settings and event handlers into it.
        /// archiveType is zeroed first and set to type only at the end, after a writer has been
        /// built. Settings changed later through the setters or the configuration method reach only
        /// writers built afterwards, except encryption, which ApplyEncryptionSettings applies at
        /// save time.
        /// </summary>
        protected void CreateArchiveObject(int type)
        {
            archiveType = 0;
            switch (type)
            {
                case ArchiveZip:
                case ArchiveZipSfx:
                    {
                        SBArcZip.TElZipWriter zip = new SBArcZip.TElZipWriter((SBBaseClasses.TSBComponentBase)null);
                        archive = zip;
                        // Type 7 shares the ZIP writer setup and only adds the self-extracting
                        // stub, taken from the resource named CONSOLE.
                        if (type == ArchiveZipSfx)
                        {
                            zip.SFXEnabled = true;
                            zip.StubSource = SBArcZip.TSBZIPStubSource.ssResource;
                            zip.StubName = "CONSOLE";
                        }

                        zip.CompressionLevel = compressionLevel;
                        zip.CompressionAlgorithm = compressionAlgorithm;
                        // This password is set at build time. For encryption types 2 to 4,
                        // ApplyEncryptionSettings later replaces it with encryptionPassword before
                        // saving.
                        zip.Password = password;
                        zip.OnCompressionStart += new SBArcZip.TSBZipCompressionStartEvent(HandleZipCompressionStart);
                        zip.OnCompressionFinished += new SBArcZip.TSBZipCompressionFinishedEvent(HandleZipCompressionFinished);
                        zip.OnProgress += new SBArcZip.TSBZipProgressEvent(HandleZipProgress);
                        zip.OnPasswordNeeded += new SBArcZip.TSBZipPasswordNeededEvent(HandleZipPasswordNeeded);
                        zip.OnPrivateKeyNeeded += new SBArcZip.TSBZipPrivateKeyNeededEvent(HandleZipPrivateKeyNeeded);
                        zip.OnUserActionNeeded += new SBArcZip.TSBZipUserActionNeededEvent(HandleZipUserActionNeeded);
                        // The charset is passed on only when one was configured, so an empty
                        // setting leaves the writer's own default in place. The BZip2 branch below
                        // never sets one.
                        if (!string.IsNullOrEmpty(filenamesCharset))
                            zip.FilenamesCharset = filenamesCharset;
                        break;
                    }

                case ArchiveTar:
                case ArchiveTarGZip:
                case ArchiveTarBZip2:
                    {
                        SBArcTar.TElTarWriter tar = new SBArcTar.TElTarWriter((SBBaseClasses.TSBComponentBase)null);
                        archive = tar;
                        // One TAR writer serves three type codes; only its CompressionMethod
                        // differs. For example, type 5 gives cmGZip and type 4 gives cmNone.
                        if (type == ArchiveTarGZip)
                            tar.CompressionMethod = SBArcTar.TSBTarCompressMethod.cmGZip;
                        else if (type == ArchiveTarBZip2)
                            tar.CompressionMethod = SBArcTar.TSBTarCompressMethod.cmBZip2;
                        else
                            tar.CompressionMethod = SBArcTar.TSBTarCompressMethod.cmNone;
                        tar.CompressionLevel = compressionLevel;
                        tar.UsePax = usePax;
                        tar.UseUStar = useUStar;
                        tar.ForceUStar = forceUStar;
                        tar.OnCompressionStart += new SBArcTar.TSBTarCompressionStartEvent(HandleTarCompressionStart);
                        tar.OnCompressionFinished += new SBArcTar.TSBTarCompressionFinishedEvent(HandleTarCompressionFinished);
                        tar.OnProgress += new SBArcTar.TSBTarProgressEvent(HandleTarProgress);
                        tar.OnUserActionNeeded += new SBArcTar.TSBTarUserActionNeededEvent(HandleTarUserActionNeeded);
                        if (!string.IsNullOrEmpty(filenamesCharset))
                            tar.FilenamesCharset = filenamesCharset;
                        break;
                    }

                case ArchiveGZip:
                    {
                        SBArcGZip.TElGZipWriter gzip = new SBArcGZip.TElGZipWriter((SBBaseClasses.TSBComponentBase)null);
                        archive = gzip;
                        gzip.CompressionLevel = compressionLevel;
                        gzip.OnProgress += new SBArcGZip.TSBGZipProgressEvent(HandleGZipProgress);
                        gzip.OnUserActionNeeded += new SBArcGZip.TSBGZipUserActionNeededEvent(HandleGZipUserActionNeeded);
                        if (!string.IsNullOrEmpty(filenamesCharset))
                            gzip.FilenamesCharset = filenamesCharset;
                        break;
                    }

                case ArchiveBZip2:
                    {
                        SBArcBZip2.TElBZip2Writer bzip2 = new SBArcBZip2.TElBZip2Writer((SBBaseClasses.TSBComponentBase)null);
                        archive = bzip2;
                        bzip2.CompressionLevel = compressionLevel;
                        bzip2.OnProgress += new SBArcBZip2.TSBBzip2ProgressEvent(HandleBZip2Progress);
                        bzip2.OnUserActionNeeded += new SBArcBZip2.TSBBzip2UserActionNeededEvent(HandleBZip2UserActionNeeded);
                        break;
                    }

                default:
                    {
                        // Any code outside 1 to 7 reaches this call with code 40894467.
                        Qe.y(40894467, "Unsupported archive type");
                        break;
                    }
            }

            archiveType = type;
        }

        /// <summary>
        /// Rebuilds the item list from the writer's current contents. Open, OpenStream and
        /// OpenBytes call it after loading, and Save and SaveStream call it after compressing, so
        /// afterwards every item comes from the writer and is marked Keep.
        /// </summary>
        protected void RefreshFileList()
        {
            files.D = true;
            try
            {
                files.Clear();
            }
            finally
            {
                files.D = false;
            }

            switch (archiveType)
            {
                case ArchiveZip:
                case ArchiveZipSfx:
                    {
                        ListZipEntries(((SBArcZip.TElZipWriter)archive).Directory);
                        break;
                    }

                case ArchiveTar:
                case ArchiveTarGZip:
                case ArchiveTarBZip2:
                    {
                        ListTarEntries(((SBArcTar.TElTarWriter)archive).Directory);
                        break;
                    }

                case ArchiveGZip:
                    {
                        ListGZipEntry((SBArcGZip.TElGZipWriter)archive);
                        break;
                    }

                case ArchiveBZip2:
                    {
                        // A BZip2 stream stores no entry name, so the single item's name comes
                        // from the last component of archiveFileName.
                        ListBZip2Entry((SBArcBZip2.TElBZip2Writer)archive, archiveFileName);
                        break;
                    }
            }
        }

        /// <summary>
        /// Adds directory items for path and then, recursively, for each ancestor, stopping at an
        /// empty path or at the first path already in the list (FindFileIgnoreCase). Callers pass
        /// the parent of the target path. For example, adding "docs/img/a.png" to an empty list
        /// first adds "docs/img" and then "docs". Because the walk stops at the first existing
        /// path, an ancestor missing above an existing directory item is not added.
        /// </summary>
        protected void AddParentDirs(string path)
        {
            if (SBStrUtils.__Global.StringIsEmpty(path))
                return;
            if (FindFileIgnoreCase(path) != null)
                return;

            // A directory placeholder: SourceFile with no local path, ActionAdd, and C and y set.
            dCB dir = new dCB();
            try
            {
                dir.q = path;
                dir.q_ = SourceFile;
                dir.f = ActionAdd;
                dir.C = true;
                dir.y = true;
                files.Add(dir);
            }
            finally
            {
                object toFree = dir;
                Qe.G(ref toFree);
                dir = (dCB)toFree;
            }

            AddParentDirs(SBStrUtils.__Global.PathCutLastComponent(path));
        }

        /// <summary>
        /// The same scan as FindFileIgnoreCase but without the true argument to StringEquals.
        /// UpdateFile, UpdateVirtual and UpdateFiles use it to find the item to change.
        /// </summary>
        protected dCB FindFile(string path)
        {
            for (int i = 0; i < files.get_Count(); i++)
            {
                if (SBStrUtils.__Global.StringEquals(files.b(i).dr(), path))
                    return files.b(i);
            }

            return null;
        }

        /// <summary>
        /// Depth-first walk of the ZIP directory tree. Each entry's item is added before the
        /// entries under it, so a directory always comes before its contents in the list. Every
        /// item is marked Keep and has y set.
        /// </summary>
        protected void ListZipEntries(SBArcZip.TElZipArchiveDirectoryEntry dir)
        {
            int count = dir.EntriesCount;
            for (int i = 0; i < count; i++)
            {
                dCB item = new dCB();
                try
                {
                    item.X(dir[i]);
                    item.f = ActionKeep;
                    item.y = true;
                    files.Add(item);
                }
                finally
                {
                    object toFree = item;
                    Qe.G(ref toFree);
                    item = (dCB)toFree;
                }

                if (dir[i].IsDirectory)
                    ListZipEntries(dir[i]);
            }
        }

        /// <summary>
        /// The same depth-first walk as ListZipEntries, but it fills each item through M from TAR
        /// directory entries.
        /// </summary>
        protected void ListTarEntries(SBArcTar.TElTarArchiveDirectoryEntry dir)
        {
            int count = dir.EntriesCount;
            for (int i = 0; i < count; i++)
            {
                dCB item = new dCB();
                try
                {
                    item.M(dir[i]);
                    item.f = ActionKeep;
                    item.y = true;
                    files.Add(item);
                }
                finally
                {
                    object toFree = item;
                    Qe.G(ref toFree);
                    item = (dCB)toFree;
                }

                if (dir[i].IsDirectory)
                    ListTarEntries(dir[i]);
            }
        }

        /// <summary>
        /// A GZip writer exposes one entry through Attributes. When Attributes is null, no item is
        /// added and the call with code 40894477 ("Invalid archive") is made instead.
        /// </summary>
        protected void ListGZipEntry(SBArcGZip.TElGZipWriter gzip)
        {
            if (gzip.Attributes != null)
            {
                dCB item = new dCB();
                try
                {
                    item.N(gzip.Attributes);
                    item.f = ActionKeep;
                    item.y = true;
                    files.Add(item);
                }
                finally
                {
                    object toFree = item;
                    Qe.G(ref toFree);
                    item = (dCB)toFree;
                }
            }
            else
                Qe.y(40894477, "Invalid archive");
        }

        /// <summary>
        /// BZip2 has no entry metadata, so the item is built from the writer and the last path
        /// component of fileName.
        /// </summary>
        protected void ListBZip2Entry(SBArcBZip2.TElBZip2Writer bzip2, string fileName)
        {
            dCB item = new dCB();
            try
            {
                item.V(bzip2, SBStrUtils.__Global.PathLastComponent(fileName));
                item.f = ActionKeep;
                item.y = true;
                files.Add(item);
            }
            finally
            {
                object toFree = item;
                Qe.G(ref toFree);
                item = (dCB)toFree;
            }
        }

        /// <summary>
        /// Maps encryptionType onto the ZIP writer just before a save. Type 0 or 1 turns encryption
        /// off. Type 2 uses password encryption with neither WinZip nor strong mode. Type 3 uses
        /// WinZip AES. Type 4 uses strong encryption, with the algorithm taken from
        /// dCi.gD(encryptionAlgorithm). Types 2 to 4 replace the writer's Password with
        /// encryptionPassword. Non-ZIP writers are left untouched; Save rejects encryption types 2
        /// to 4 for them before this runs.
        /// </summary>
        protected void ApplyEncryptionSettings()
        {
            if (!IsZipArchive())
                return;

            SBArcZip.TElZipWriter zip = (SBArcZip.TElZipWriter)archive;
            switch (encryptionType)
            {
                case 0:
                case 1:
                    {
                        zip.Encrypt = false;
                        break;
                    }

                case 2:
                    {
                        zip.Encrypt = true;
                        zip.WinZipEncryption = false;
                        zip.StrongEncryption = false;
                        zip.Password = encryptionPassword;
                        break;
                    }

                case 3:
                    {
                        zip.Encrypt = true;
                        zip.WinZipEncryption = true;
                        zip.StrongEncryption = false;
                        // An explicit key length wins. When it is 0, the AES key size is derived
                        // from the algorithm name through dCi.gD and dCi.gH.
                        if (encryptionKeyLength != 0)
                            zip.WinZipAesKeySize = encryptionKeyLength;
                        else
                            zip.WinZipAesKeySize = dCi.gH(dCi.gD(encryptionAlgorithm));
                        zip.Password = encryptionPassword;
                        break;
                    }

                case 4:
                    {
                        zip.Encrypt = true;
                        zip.WinZipEncryption = false;
                        zip.StrongEncryption = true;
                        zip.StrongEncryptionInfo.EncryptionAlgorithm = dCi.gD(encryptionAlgorithm);
                        // For strong encryption the key length is set only when it is positive;
                        // otherwise the writer keeps its own value.
                        if (encryptionKeyLength > 0)
                            zip.StrongEncryptionInfo.KeyLength = encryptionKeyLength;
                        zip.Password = encryptionPassword;
                        break;
                    }
            }
        }

        /// <summary>
        /// Replays the item list into the writer before it compresses. For ZIP and TAR this only
        /// changes the writer's directory, and the caller compresses afterwards. For GZip and BZip2
        /// this method compresses the single item itself, to fileName when it is non-empty and to
        /// stream otherwise.
        /// </summary>
        protected void UpdateArchive(string fileName, System.IO.Stream stream)
        {
            if (archive == null)
                Qe.y(1048579, "The archive is not opened");
            if (files.get_Count() == 0)
                Qe.y(40894472, "Not set files for archive");
            // The items are copied into a separate list and sorted with dCJ, so processing follows
            // that order while files keeps its own order.
            System.Collections.ArrayList sorted = new System.Collections.ArrayList();
            object toFree;
            try
            {
                int count = files.get_Count();
                for (int i = 0; i < count; i++)
                    sorted.Add(files.b(i));

                sorted.Sort(new dCJ());
                count = sorted.Count;
                for (int i = 0; i < count; i++)
                {
                    dCB item = sorted[i] as dCB;
                    // The prepare event receives arrays built from the item's source, local path
                    // and action. The item's q_, local path (through vM) and f are then reassigned
                    // from those arrays, so what the event leaves in them decides how the item is
                    // processed below.
                    if (events != null)
                    {
                        int[] source = Qe.vX(item.q_);
                        string[] localPath = Qe.vN(item.dp());
                        int[] action = Qe.vX(item.f);
                        events.FirePrepareFile(item.dr(), item.di(), source, localPath, action);
                        item.q_ = Qe.vt(source);
                        item.vM(Qe.va(localPath));
                        item.f = Qe.vt(action);
                    }

                    // Items with o set are handled as entries already in the writer: only Delete
                    // and Update act on them, and Keep leaves them as they are. Items without o
                    // are added unless their action is Ignore or Delete.
                    if (item.o)
                    {
                        if (item.f == ActionDelete)
                        {
                            // A file entry is removed outright. A directory entry is removed only
                            // when the writer's entry for that path has no children left, so a
                            // directory that still holds entries stays in the archive.
                            if (IsZipArchive())
                            {
                                SBArcZip.TElZipWriter zip = (SBArcZip.TElZipWriter)archive;
                                if (item.dw())
                                {
                                    SBArcZip.TElZipArchiveDirectoryEntry dir = zip.Directory.EntryWithPath(item.dr());
                                    if (dir != null && dir.EntriesCount == 0)
                                        zip.Remove(item.dr());
                                }
                                else
                                    zip.Remove(item.dr());
                            }
                            else if (IsTarArchive())
                            {
                                SBArcTar.TElTarWriter tar = (SBArcTar.TElTarWriter)archive;
                                if (item.dw())
                                {
                                    SBArcTar.TElTarArchiveDirectoryEntry dir = tar.Directory.EntryWithPath(item.dr());
                                    if (dir != null && dir.EntriesCount == 0)
                                        tar.Remove(item.dr());
                                }
                                else
                                    tar.Remove(item.dr());
                            }
                        }
                        else if (item.f == ActionUpdate && !item.dw() && item.G(ignoreOlderFiles))
                        {
                            if (IsZipArchive())
                            {
                                SBArcZip.TElZipWriter zip = (SBArcZip.TElZipWriter)archive;
                                zip.Remove(item.dr());
                                SBArcZip.TElZipArchiveDirectoryEntry parent;
                                if (SBStrUtils.__Global.StringIsEmpty(item.du()))
                                    parent = zip.Directory;
                                else
                                    parent = zip.MakeDir(item.du());
                                SBArcZip.TElZipArchiveDirectoryEntry added;
                                switch (item.q_)
                                {
                                    // For stream and byte sources an empty placeholder is added
                                    // here. The actual content is attached later, when the writer
                                    // raises its compression-start event and
                                    // HandleZipCompressionStart finds this item by path.
                                    case SourceStream:
                                        {
                                            System.IO.Stream empty = new System.IO.MemoryStream();
                                            try
                                            {
                                                added = zip.Add(parent, empty, item.dX());
                                            }
                                            finally
                                            {
                                                toFree = empty;
                                                Qe.G(ref toFree);
                                                empty = (System.IO.Stream)toFree;
                                            }

                                            break;
                                        }

                                    case SourceBytes:
                                        {
                                            added = zip.Add(parent, SBUtils.__Global.EmptyArray(), 0, 0, item.dX());
                                            break;
                                        }

                                    // A file-sourced entry is renamed to the last component of its
                                    // archive path, so for example a local "report_v2.txt"
                                    // updating "docs/report.txt" is stored as "report.txt".
                                    default:
                                        {
                                            added = zip.Add(parent, item.dp());
                                            added.FileName = SBStrUtils.__Global.ZipPathLastComponent(item.dr());
                                            break;
                                        }
                                }

                                // The new writer entry is handed to item.F only when Add returned
                                // one.
                                if (added != null)
                                    item.F(added);
                            }
                            else if (IsTarArchive())
                            {
                                SBArcTar.TElTarWriter tar = (SBArcTar.TElTarWriter)archive;
                                tar.Remove(item.dr());
                                SBArcTar.TElTarArchiveDirectoryEntry parent;
                                if (SBStrUtils.__Global.StringIsEmpty(item.du()))
                                    parent = tar.Directory;
                                else
                                    parent = tar.MakeDir(item.du());
                                switch (item.q_)
                                {
                                    case SourceStream:
                                        {
                                            System.IO.Stream empty = new System.IO.MemoryStream();
                                            try
                                            {
                                                tar.Add(parent, empty, item.dX(), 0, (SBTarEntities.TElUStarTarHeader)null);
                                            }
                                            finally
                                            {
                                                toFree = empty;
                                                Qe.G(ref toFree);
                                                empty = (System.IO.Stream)toFree;
                                            }

                                            break;
                                        }

                                    case SourceBytes:
                                        {
                                            tar.Add(parent, SBUtils.__Global.EmptyArray(), 0, 0, item.dX(), 0, (SBTarEntities.TElUStarTarHeader)null);
                                            break;
                                        }

                                    default:
                                        {
                                            tar.Add(parent, item.dp(), 0, (SBTarEntities.TElUStarTarHeader)null);
                                            break;
                                        }
                                }
                            }
                        }
                    }
                    else if (item.f != ActionIgnore && item.f != ActionDelete)
                    {
                        // New directories are created with MakeDir. For ZIP the entry's
                        // modification time is taken from fip when dt() is not empty, and the
                        // entry is linked to the item through F. For TAR only the directory is
                        // created.
                        if (item.dw())
                        {
                            if (IsZipArchive())
                            {
                                SBArcZip.TElZipArchiveDirectoryEntry dir = ((SBArcZip.TElZipWriter)archive).MakeDir(item.dr());
                                if (!SBStrUtils.__Global.StringIsEmpty(item.dt()))
                                    dir.FileDateModified = item.fip;
                                if (dir != null)
                                    item.F(dir);
                            }
                            else if (IsTarArchive())
                                ((SBArcTar.TElTarWriter)archive).MakeDir(item.dr());
                        }
                        else
                        {
                            switch (archiveType)
                            {
                                case ArchiveZip:
                                case ArchiveZipSfx:
                                    {
                                        SBArcZip.TElZipWriter zip = (SBArcZip.TElZipWriter)archive;
                                        SBArcZip.TElZipArchiveDirectoryEntry parent;
                                        // The parent directory is created with MakeDir when du()
                                        // is not empty; otherwise the file goes at the root. For
                                        // example, an item whose du() is "a/b" ends up under a
                                        // newly made "a/b".
                                        if (SBStrUtils.__Global.StringIsEmpty(item.du()))
                                            parent = zip.Directory;
                                        else
                                            parent = zip.MakeDir(item.du());
                                        SBArcZip.TElZipArchiveDirectoryEntry added;
                                        switch (item.q_)
                                        {
                                            case SourceStream:
                                                {
                                                    System.IO.Stream empty = new System.IO.MemoryStream();
                                                    try
                                                    {
                                                        added = zip.Add(parent, empty, item.dX());
                                                    }
                                                    finally
                                                    {
                                                        toFree = empty;
                                                        Qe.G(ref toFree);
                                                        empty = (System.IO.Stream)toFree;
                                                    }

                                                    break;
                                                }

                                            case SourceBytes:
                                                {
                                                    added = zip.Add(parent, SBUtils.__Global.EmptyArray(), 0, 0, item.dX());
                                                    break;
                                                }

                                            default:
                                                {
                                                    added = zip.Add(parent, item.dp());
                                                    break;
                                                }
                                        }

                                        // The modification time is taken from fip only when dt()
                                        // is not empty; otherwise the writer's own time is kept.
                                        if (!SBStrUtils.__Global.StringIsEmpty(item.dt()))
                                            added.FileDateModified = item.fip;
                                        if (added != null)
                                            item.F(added);
                                        break;
                                    }

                                case ArchiveTar:
                                case ArchiveTarGZip:
                                case ArchiveTarBZip2:
                                    {
                                        SBArcTar.TElTarWriter tar = (SBArcTar.TElTarWriter)archive;
                                        SBArcTar.TElTarArchiveDirectoryEntry entry;
                                        if (SBStrUtils.__Global.StringIsEmpty(item.du()))
                                            entry = tar.Directory;
                                        else
                                            entry = tar.MakeDir(item.du());
                                        switch (item.q_)
                                        {
                                            case SourceStream:
                                                {
                                                    System.IO.Stream empty = new System.IO.MemoryStream();
                                                    try
                                                    {
                                                        entry = tar.Add(entry, empty, item.dX(), 0, (SBTarEntities.TElUStarTarHeader)null);
                                                    }
                                                    finally
                                                    {
                                                        toFree = empty;
                                                        Qe.G(ref toFree);
                                                        empty = (System.IO.Stream)toFree;
                                                    }

                                                    break;
                                                }

                                            case SourceBytes:
                                                {
                                                    entry = tar.Add(entry, SBUtils.__Global.EmptyArray(), 0, 0, item.dX(), 0, (SBTarEntities.TElUStarTarHeader)null);
                                                    break;
                                                }

                                            default:
                                                {
                                                    entry = tar.Add(entry, item.dp(), 0, (SBTarEntities.TElUStarTarHeader)null);
                                                    break;
                                                }
                                        }

                                        if (!SBStrUtils.__Global.StringIsEmpty(item.dt()))
                                            entry.FileDateModified = item.fip;
                                        break;
                                    }

                                // GZip writers get no compression-start or finish callbacks from
                                // CreateArchiveObject, so the before and after notifications are
                                // raised here around the add and compress calls.
                                case ArchiveGZip:
                                    {
                                        SBArcGZip.TElGZipWriter gzip = (SBArcGZip.TElGZipWriter)archive;
                                        if (events != null)
                                            events.FireBeforeCompressFile(item.dr(), item.di(), item.q_);
                                        switch (item.q_)
                                        {
                                            case SourceStream:
                                                {
                                                    // The stream source requires fileStream, which
                                                    // AddVirtual or jx must have set; when it is null,
                                                    // the call with code 1048577 is made.
                                                    if (fileStream == null)
                                                        Qe.y(1048577, "No file stream provided");
                                                    gzip.Add(fileStream, item.dr());
                                                    break;
                                                }

                                            case SourceBytes:
                                                {
                                                    // fileData is copied into a memory buffer and
                                                    // rewound to position 0, so the writer reads the
                                                    // whole array from its start.
                                                    System.IO.Stream buffer = new System.IO.MemoryStream();
                                                    try
                                                    {
                                                        SBStreams.__Global.StreamWrite(buffer, fileData);
                                                        SBStreams.__Global.SetStreamPosition(buffer, 0);
                                                        gzip.Add(buffer, item.dr());
                                                    }
                                                    finally
                                                    {
                                                        toFree = buffer;
                                                        Qe.G(ref toFree);
                                                        buffer = (System.IO.Stream)toFree;
                                                    }

                                                    break;
                                                }

                                            default:
                                                {
                                                    gzip.Add(item.dp());
                                                    break;
                                                }
                                        }

                                        if (!SBStrUtils.__Global.StringIsEmpty(item.dt()))
                                            gzip.Attributes.ModifyTime = item.fip;
                                        // The output target is chosen from the arguments. A file
                                        // name equal to archiveFileName (compared with the true
                                        // argument) calls Compress(); any other name calls
                                        // Compress(fileName); an empty name, as SaveStream passes,
                                        // writes to stream. For example, after CreateNew
                                        // archiveFileName is empty, so Save("out.gz") takes
                                        // Compress("out.gz").
                                        if (!SBStrUtils.__Global.StringIsEmpty(fileName))
                                        {
                                            if (SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true))
                                                gzip.Compress();
                                            else
                                                gzip.Compress(fileName);
                                        }
                                        else
                                            gzip.Compress(stream);
                                        if (events != null)
                                            events.FireAfterCompressFile(item.dr(), item.di(), item.q_);
                                        break;
                                    }

                                // The same flow as the GZip branch, except that BZip2 takes no
                                // entry name and gets no modification time.
                                case ArchiveBZip2:
                                    {
                                        SBArcBZip2.TElBZip2Writer bzip2 = (SBArcBZip2.TElBZip2Writer)archive;
                                        if (events != null)
                                            events.FireBeforeCompressFile(item.dr(), item.di(), item.q_);
                                        switch (item.q_)
                                        {
                                            case SourceStream:
                                                {
                                                    if (fileStream == null)
                                                        Qe.y(1048577, "No file stream provided");
                                                    bzip2.Add(fileStream);
                                                    break;
                                                }

                                            case SourceBytes:
                                                {
                                                    System.IO.Stream buffer = new System.IO.MemoryStream();
                                                    try
                                                    {
                                                        SBStreams.__Global.StreamWrite(buffer, fileData);
                                                        SBStreams.__Global.SetStreamPosition(buffer, 0);
                                                        bzip2.Add(buffer);
                                                    }
                                                    finally
                                                    {
                                                        toFree = buffer;
                                                        Qe.G(ref toFree);
                                                        buffer = (System.IO.Stream)toFree;
                                                    }

                                                    break;
                                                }

                                            default:
                                                {
                                                    bzip2.Add(item.dp());
                                                    break;
                                                }
                                        }

                                        if (!SBStrUtils.__Global.StringIsEmpty(fileName))
                                        {
                                            if (SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true))
                                                bzip2.Compress();
                                            else
                                                bzip2.Compress(fileName);
                                        }
                                        else
                                            bzip2.Compress(stream);
                                        if (events != null)
                                            events.FireAfterCompressFile(item.dr(), item.di(), item.q_);
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            finally
            {
                toFree = sorted;
                Qe.G(ref toFree);
                sorted = (System.Collections.ArrayList)toFree;
            }
        }

        /// <summary>
        /// Supplies the content for each ZIP entry as it is compressed. Directories are skipped. An
        /// entry with an InputPath counts as file-sourced. Any other entry must match a list item
        /// (FindFileIgnoreCase); if none matches, compress is set to false and the entry is not
        /// compressed. Stream sources attach the shared fileStream and bytes sources attach
        /// fileData, and FileSize is set to match.
        /// </summary>
        protected void HandleZipCompressionStart(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool compress)
        {
            if (entry.IsDirectory)
                return;
            int source;
            if (SBStrUtils.__Global.StringIsEmpty(entry.InputPath))
            {
                dCB item = FindFileIgnoreCase(entry.Path);
                if (item == null)
                {
                    compress = false;
                    return;
                }

                source = item.q_;
            }
            else
                source = SourceFile;
            if (events != null)
                events.FireBeforeCompressFile(entry.Path, (long)entry.FileSize, source);
            switch (source)
            {
                case SourceStream:
                    {
                        if (fileStream == null)
                            Qe.y(1048578, "Neither output filename nor output stream have been provided");
                        entry.InputStream = fileStream;
                        // The size is taken from the stream's full Length, so for example a
                        // 4096-byte stream sets FileSize 4096 whatever its current position is.
                        entry.FileSize = (ulong)entry.InputStream.Length;
                        break;
                    }

                case SourceBytes:
                    {
                        entry.InputData = fileData;
                        // A null fileData counts as length 0, so the entry is given size 0;
                        // otherwise, for example, a 1024-byte array gives FileSize 1024.
                        int length = fileData != null ? fileData.Length : 0;
                        entry.FileSize = (ulong)(long)length;
                        break;
                    }
            }
        }

        /// <summary>
        /// The list is not consulted here. The source passed to FireAfterCompressFile is inferred
        /// from the entry: an InputPath means file, an InputStream means stream, and anything else
        /// means bytes.
        /// </summary>
        protected void HandleZipCompressionFinished(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry)
        {
            if (entry.IsDirectory)
                return;
            if (events != null)
            {
                int source;
                if (!SBStrUtils.__Global.StringIsEmpty(entry.InputPath))
                    source = SourceFile;
                else if (entry.InputStream != null)
                    source = SourceStream;
                else
                    source = SourceBytes;
                events.FireAfterCompressFile(entry.Path, (long)entry.FileSize, source);
            }
        }

        /// <summary>
        /// The cancel flag goes to FireProgress inside an array, and cancel is reassigned from that
        /// array afterwards, so the event's answer reaches the writer.
        /// </summary>
        protected void HandleZipProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel)
        {
            if (events != null)
            {
                bool[] cancelFlag = Qe.vq(cancel);
                events.FireProgress(processed, total, overallProcessed, overallTotal, cancelFlag);
                cancel = Qe.vj(cancelFlag);
            }
        }

        /// <summary>
        /// The answer is always the stored password. The handler sends back the cancel flag as the
        /// event set it.
        /// </summary>
        protected void HandleZipPasswordNeeded(object sender, object entry, ref string newPassword, ref bool proceed)
        {
            if (events != null)
            {
                string path;
                // Entries that are not ZIP directory entries are reported with an empty path. When
                // events is null, newPassword and proceed are left unchanged.
                if (entry is SBArcZip.TElZipArchiveDirectoryEntry)
                    path = (entry as SBArcZip.TElZipArchiveDirectoryEntry).Path;
                else
                    path = "";
                bool[] cancelFlag = Qe.vq(proceed);
                events.FireDecryptionPasswordNeeded(path, cancelFlag);
                newPassword = password;
                proceed = Qe.vj(cancelFlag);
            }
        }

        /// <summary>
        /// Supplies the private-key certificate for ZIP decryption. Recipients are checked in
        /// order. For each one, FireRecipientFound reports whether any decryption certificate's ZIP
        /// identifier matches it, and the first match is cloned into targetCertificate, which ends
        /// the method. For recipients [A, B] with a stored certificate matching B: A is reported
        /// with false, B with true, and the certificate for B is cloned. When events is null, no
        /// certificate is supplied.
        /// </summary>
        protected void HandleZipPrivateKeyNeeded(object sender, object entry, SBLists.TElByteArrayList recipients, SBX509.TElX509Certificate targetCertificate)
        {
            if (events == null)
                return;

            int recipientCount = recipients.Count;
            for (int i = 0; i < recipientCount; i++)
            {
                bool found = false;
                int certCount = decryptionCertStorage.get_Count();
                for (int k = 0; k < certCount; k++)
                {
                    if (SBBufferUtils.__Global.CompareMem(decryptionCertStorage.A(k).fL().GetZIPCertIdentifier(), recipients[i]))
                    {
                        found = true;
                        break;
                    }
                }

                events.FireRecipientFound(SBBufferUtils.__Global.BinaryToString(recipients[i]), found);
                certCount = decryptionCertStorage.get_Count();
                for (int k = 0; k < certCount; k++)
                {
                    if (SBBufferUtils.__Global.CompareMem(decryptionCertStorage.A(k).fL().GetZIPCertIdentifier(), recipients[i]))
                    {
                        decryptionCertStorage.A(k).fL().Clone(targetCertificate, true);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The default response is derived from overwrite through dCi.gS. The event may change it,
        /// and it is converted back with dCi.go. The TAR, GZip and BZip2 handlers use gm, gU and gn
        /// for that conversion.
        /// </summary>
        protected void HandleZipUserActionNeeded(object sender, int forWhat, string description, SBArcZip.TElZipArchiveDirectoryEntry entry, string extra, ref int userAction)
        {
            if (events != null)
            {
                int[] response = Qe.vX(dCi.gS(overwrite));
                string path;
                if (entry != null)
                    path = entry.Path;
                else
                    path = "";
                events.FireActionNeeded(forWhat, path, extra, description, response);
                userAction = dCi.go(Qe.vt(response));
            }
        }

        /// <summary>
        /// Unlike the ZIP handler, every non-directory TAR entry must match a list item by path; if
        /// none matches, compress is set to false. For a stream source the whole of fileStream is
        /// copied into a new memory stream that belongs to the entry and is rewound to position 0,
        /// and FileSize is set from its length.
        /// </summary>
        protected void HandleTarCompressionStart(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry, ref bool compress)
        {
            if (entry.IsDirectory)
                return;
            dCB item = FindFileIgnoreCase(entry.Path);
            if (item == null)
            {
                compress = false;
                return;
            }

            if (events != null)
                events.FireBeforeCompressFile(entry.Path, (long)entry.FileSize, item.q_);
            switch (item.q_)
            {
                case SourceStream:
                    {
                        if (fileStream == null)
                            Qe.y(1048578, "Neither output filename nor output stream have been provided");
                        entry.InputStream = new System.IO.MemoryStream();
                        SBStreams.__Global.CopyStream(fileStream, entry.InputStream, 0, fileStream.Length, true);
                        entry.InputStream.Position = 0;
                        entry.FileSize = (ulong)entry.InputStream.Length;
                        break;
                    }

                case SourceBytes:
                    {
                        int length = fileData != null ? fileData.Length : 0;
                        entry.InputStream.Write(fileData, 0, length);
                        entry.FileSize = (ulong)(long)length;
                        break;
                    }
            }
        }

        /// <summary>
        /// The size reported after compression comes from the list item's di(), not from the entry,
        /// and nothing is reported when no item matches the path.
        /// </summary>
        protected void HandleTarCompressionFinished(object sender, SBArcTar.TElTarArchiveDirectoryEntry entry)
        {
            if (entry.IsDirectory)
                return;
            if (events != null)
            {
                dCB item = FindFileIgnoreCase(entry.Path);
                if (item != null)
                    events.FireAfterCompressFile(entry.Path, item.di(), item.q_);
            }
        }

        protected void HandleTarProgress(object sender, long processed, long total, long overallProcessed, long overallTotal, ref bool cancel)
        {
            if (events != null)
            {
                bool[] cancelFlag = Qe.vq(cancel);
                events.FireProgress(processed, total, overallProcessed, overallTotal, cancelFlag);
                cancel = Qe.vj(cancelFlag);
            }
        }

        protected void HandleTarUserActionNeeded(object sender, int forWhat, string description, object entry, string extra, ref int userAction)
        {
            if (events != null)
            {
                int[] response = Qe.vX(dCi.gS(overwrite));
                string path;
                if (entry is SBArcTar.TElTarArchiveDirectoryEntry)
                    path = (entry as SBArcTar.TElTarArchiveDirectoryEntry).Path;
                else
                    path = "";
                events.FireActionNeeded(forWhat, path, extra, description, response);
                userAction = dCi.gm(Qe.vt(response));
            }
        }

        /// <summary>
        /// A GZip stream has one file, so its per-file counts are also passed as the overall
        /// counts.
        /// </summary>
        protected void HandleGZipProgress(object sender, long processed, long total, ref bool cancel)
        {
            if (events != null)
            {
                bool[] cancelFlag = Qe.vq(cancel);
                events.FireProgress(processed, total, processed, total, cancelFlag);
                cancel = Qe.vj(cancelFlag);
            }
        }

        protected void HandleGZipUserActionNeeded(object sender, int forWhat, string description, string extra, ref int userAction)
        {
            if (events != null)
            {
                int[] response = Qe.vX(dCi.gS(overwrite));
                events.FireActionNeeded(forWhat, "", extra, description, response);
                userAction = dCi.gU(Qe.vt(response));
            }
        }

        protected void HandleBZip2Progress(object sender, long processed, long total, ref bool cancel)
        {
            if (events != null)
            {
                bool[] cancelFlag = Qe.vq(cancel);
                events.FireProgress(processed, total, processed, total, cancelFlag);
                cancel = Qe.vj(cancelFlag);
            }
        }

        protected void HandleBZip2UserActionNeeded(object sender, int forWhat, string description, string extra, ref int userAction)
        {
            if (events != null)
            {
                int[] response = Qe.vX(dCi.gS(overwrite));
                events.FireActionNeeded(forWhat, "", extra, description, response);
                userAction = dCi.gn(Qe.vt(response));
            }
        }

        public int pH()
        {
            return archiveType;
        }

        /// <summary>
        /// The level is kept as uint and cast back here. For example, O(9) makes pS return 9, but
        /// only writers built after the call use it.
        /// </summary>
        public int pS()
        {
            return (int)compressionLevel;
        }

        public void O(int value)
        {
            compressionLevel = (uint)value;
        }

        public int po()
        {
            return encryptionType;
        }

        /// <summary>
        /// Only encryption types 0 to 4 pass this check; other values reach the call with code
        /// 40894479. Save separately rejects types 2 to 4 for archives that are not ZIP.
        /// </summary>
        public void A([az("ArchiveEncryptionType")] int value)
        {
            if (value < 0 || value > 4)
                Qe.y(40894479, "Unsupported encryption type");
            encryptionType = value;
        }

        public string pn()
        {
            return encryptionAlgorithm;
        }

        public void Z(string value)
        {
            encryptionAlgorithm = value;
        }

        public string pU()
        {
            return encryptionPassword;
        }

        public void jv(string value)
        {
            encryptionPassword = value;
        }

        public ddf pm()
        {
            return certificate;
        }

        public void jj(ddf value)
        {
        }

        public System.IO.Stream pe()
        {
            return fileStream;
        }

        /// <summary>
        /// The stream is read when an item with SourceStream is saved, so it has to stay open and
        /// readable until Save, SaveStream or SaveBytes returns.
        /// </summary>
        public void jx(System.IO.Stream value)
        {
            fileStream = value;
        }

        public byte[] pl()
        {
            return fileData;
        }

        /// <summary>
        /// The stored copy is made through CloneArray, and every SourceBytes item reads it at save
        /// time.
        /// </summary>
        public void jq(byte[] value)
        {
            fileData = SBBufferUtils.__Global.CloneArray(value);
        }

        public ddf pf()
        {
            return signingCertificate;
        }

        /// <summary>
        /// The current certificate goes through Qe.G and the field is reassigned from it. When
        /// zs.dB(value) holds, a new ddf is created and value's certificate is cloned into it;
        /// otherwise the field keeps whatever Qe.G left.
        /// </summary>
        public void ji(ddf value)
        {
            object toFree = signingCertificate;
            Qe.G(ref toFree);
            signingCertificate = (ddf)toFree;
            if (zs.dB(value))
            {
                signingCertificate = new ddf();
                value.fL().Clone((SBX509.TElX509Certificate)signingCertificate.fL(), true);
            }
        }

        public ddH pr()
        {
            return encryptionCerts;
        }

        /// <summary>
        /// Setting the same reference does nothing. Otherwise value is passed to
        /// encryptionCertStorage.Ya and encryptionCerts is pointed at the storage, or, when
        /// zs.dB(value) does not hold, the storage is cleared and encryptionCerts set to null.
        /// </summary>
        public void jY(ddH value)
        {
            if ((object)value != (object)encryptionCerts)
            {
                if (zs.dB(value))
                {
                    encryptionCertStorage.Ya((QC)value);
                    encryptionCerts = encryptionCertStorage;
                }
                else
                {
                    encryptionCertStorage.Clear();
                    encryptionCerts = null;
                }
            }
        }

        public string pq()
        {
            return password;
        }

        public void jL(string value)
        {
            password = value;
        }

        public ddH pw()
        {
            return decryptionCerts;
        }

        /// <summary>
        /// Besides the same-reference test, passing the storage object itself also does nothing, so
        /// the storage is never handed to its own Ya. HandleZipPrivateKeyNeeded searches this
        /// storage.
        /// </summary>
        public void jR(ddH value)
        {
            if ((object)value != (object)decryptionCerts && (object)value != (object)decryptionCertStorage)
            {
                if (zs.dB(value))
                {
                    decryptionCertStorage.Ya((QC)value);
                    decryptionCerts = decryptionCertStorage;
                }
                else
                {
                    decryptionCertStorage.Clear();
                    decryptionCerts = null;
                }
            }
        }

        /// <summary>
        /// The writer is tested by its runtime type. With no archive open the result is false.
        /// </summary>
        public bool pB()
        {
            bool isNew = false;
            if (archive != null)
            {
                if (archive is SBArcZip.TElZipWriter)
                    isNew = ((SBArcZip.TElZipWriter)archive).NewArchive;
                else if (archive is SBArcTar.TElTarWriter)
                    isNew = ((SBArcTar.TElTarWriter)archive).NewArchive;
                else if (archive is SBArcBZip2.TElBZip2Writer)
                    isNew = ((SBArcBZip2.TElBZip2Writer)archive).NewArchive;
                else if (archive is SBArcGZip.TElGZipWriter)
                    isNew = ((SBArcGZip.TElGZipWriter)archive).NewArchive;
            }

            return isNew;
        }

        public bool pa()
        {
            bool opened = false;
            if (archive != null)
            {
                if (archive is SBArcZip.TElZipWriter)
                    opened = ((SBArcZip.TElZipWriter)archive).Opened;
                else if (archive is SBArcTar.TElTarWriter)
                    opened = ((SBArcTar.TElTarWriter)archive).Opened;
                else if (archive is SBArcBZip2.TElBZip2Writer)
                    opened = ((SBArcBZip2.TElBZip2Writer)archive).Opened;
                else if (archive is SBArcGZip.TElGZipWriter)
                    opened = ((SBArcGZip.TElGZipWriter)archive).Opened;
            }

            return opened;
        }

        public dCw pj()
        {
            return files;
        }

        public int pi()
        {
            return (int)compressionAlgorithm;
        }

        public void jH(int value)
        {
            compressionAlgorithm = (uint)value;
        }

        public int px()
        {
            return (int)encryptionKeyLength;
        }

        public void jb(int value)
        {
            encryptionKeyLength = (uint)value;
        }

        public string pt()
        {
            return customText;
        }

        public void jc(string value)
        {
            customText = value;
        }

        public bool pz()
        {
            return overwrite;
        }

        public void jT(bool value)
        {
            overwrite = value;
        }

        /// <summary>
        /// Reads configuration values by name. Most come from fields and are formatted through
        /// vl().vo. FilenamesCharset is returned from the archive object when it is a ZIP, TAR or
        /// GZip reader, and from the stored field otherwise. Any other name goes to the base class.
        /// </summary>
        protected override string Yi(string name)
        {
            if (Qe.d(name, "EncryptionKeyLength"))
                return vl().vo((long)px());
            if (Qe.d(name, "UsePax"))
                return vl().vo(usePax);
            if (Qe.d(name, "UseUStar"))
                return vl().vo(useUStar);
            if (Qe.d(name, "ForceUStar"))
                return vl().vo(forceUStar);
            if (Qe.d(name, "TempPath"))
                return vl().vo(tempPath);
            if (Qe.d(name, "FilenamesCharset"))
            {
                if (archive is SBArcZip.TElZipReader)
                    return ((SBArcZip.TElZipReader)archive).FilenamesCharset;
                if (archive is SBArcTar.TElTarReader)
                    return ((SBArcTar.TElTarReader)archive).FilenamesCharset;
                if (archive is SBArcGZip.TElGZipReader)
                    return ((SBArcGZip.TElGZipReader)archive).FilenamesCharset;
                return vl().vo(filenamesCharset);
            }

            if (Qe.d(name, "IgnoreOlderFilesWhenUpdating"))
                return vl().vo(ignoreOlderFiles);
            return base.Yi(name);
        }

        /// <summary>
        /// The counterpart of Yi. EncryptionKeyLength goes through jb. The other values are only
        /// stored and take effect when CreateArchiveObject next builds a writer, so for example
        /// setting UsePax while a TAR archive is open does not change that writer. FilenamesCharset
        /// is also pushed into the current archive object when it is a reader.
        /// </summary>
        protected override void q(string name, string value)
        {
            if (Qe.d(name, "EncryptionKeyLength"))
                jb(vl().W(value));
            else if (Qe.d(name, "UsePax"))
                usePax = vl().V(value);
            else if (Qe.d(name, "UseUStar"))
                useUStar = vl().V(value);
            else if (Qe.d(name, "ForceUStar"))
                forceUStar = vl().V(value);
            else if (Qe.d(name, "TempPath"))
                tempPath = vl().E(value);
            else if (Qe.d(name, "FilenamesCharset"))
            {
                filenamesCharset = vl().E(value);
                if (archive is SBArcZip.TElZipReader)
                    ((SBArcZip.TElZipReader)archive).FilenamesCharset = filenamesCharset;
                else if (archive is SBArcTar.TElTarReader)
                    ((SBArcTar.TElTarReader)archive).FilenamesCharset = filenamesCharset;
                else if (archive is SBArcGZip.TElGZipReader)
                    ((SBArcGZip.TElGZipReader)archive).FilenamesCharset = filenamesCharset;
            }
            else if (Qe.d(name, "IgnoreOlderFilesWhenUpdating"))
                ignoreOlderFiles = vl().V(value);
            else
                base.q(name, value);
        }

        /// <summary>
        /// The base reset runs first, then ResetState closes any open archive and restores this
        /// class's defaults.
        /// </summary>
        protected override void ve()
        {
            base.ve();
            ResetState();
        }

        /// <summary>
        /// The certificate storages and the list are created before ResetState runs, because
        /// ResetState clears both storages. The encryption and decryption references start pointing
        /// at their storages.
        /// </summary>
        public dCp(object owner, object parameter) : base(owner, parameter)
        {
            if (owner is dCn)
                events = (dCn)owner;
            archive = null;
            bytesStream = null;
            files = new dCw();
            files.E = false;
            certificate = null;
            signingCertificate = null;
            encryptionCertStorage = new ddH();
            encryptionCerts = encryptionCertStorage;
            decryptionCertStorage = new ddH();
            decryptionCerts = decryptionCertStorage;
            ResetState();
        }

        /// <summary>
        /// Any open archive is closed through DY first, because DY still needs files and archive.
        /// Then the certificates, storages and list are passed through Qe.G, and the base call
        /// comes last.
        /// </summary>
        public override void vo()
        {
            if (archive != null)
                DY();
            object toFree = signingCertificate;
            Qe.G(ref toFree);
            signingCertificate = (ddf)toFree;
            toFree = encryptionCertStorage;
            Qe.G(ref toFree);
            encryptionCertStorage = (ddH)toFree;
            toFree = decryptionCertStorage;
            Qe.G(ref toFree);
            decryptionCertStorage = (ddH)toFree;
            toFree = certificate;
            Qe.G(ref toFree);
            certificate = (ddf)toFree;
            toFree = files;
            Qe.G(ref toFree);
            files = (dCw)toFree;
            base.vo();
        }

        #region public
        /// <summary>
        /// Starts an empty archive of the given type: fails with code 1048579 when one is already
        /// open, builds the writer, clears the list, and calls the type's CreateArchive. If
        /// anything inside the try throws, DY closes it and zs.u receives the exception with
        /// "Failed to create the archive".
        /// </summary>
        [aJ("CreateNew")]
        public void jK(int type)
        {
            if (archive != null)
                Qe.y(1048579, "The archive is already open");
            CreateArchiveObject(type);
            files.D = true;
            try
            {
                files.Clear();
            }
            finally
            {
                files.D = false;
            }

            try
            {
                // Each writer class has its own CreateArchive, so the call is dispatched on
                // archiveType.
                switch (archiveType)
                {
                    case ArchiveZip:
                    case ArchiveZipSfx:
                        {
                            ((SBArcZip.TElZipWriter)archive).CreateArchive();
                            break;
                        }

                    case ArchiveTar:
                    case ArchiveTarGZip:
                    case ArchiveTarBZip2:
                        {
                            ((SBArcTar.TElTarWriter)archive).CreateArchive();
                            break;
                        }

                    case ArchiveGZip:
                        {
                            ((SBArcGZip.TElGZipWriter)archive).CreateArchive();
                            break;
                        }

                    case ArchiveBZip2:
                        {
                            ((SBArcBZip2.TElBZip2Writer)archive).CreateArchive();
                            break;
                        }
                }

                // An empty file name means a later Save to any non-empty name writes to that name
                // instead of compressing in place.
                archiveFileName = "";
            }
            catch (System.Exception ex)
            {
                DY();
                zs.u(ex, "Failed to create the archive");
            }
        }

        /// <summary>
        /// Opens an existing ZIP or TAR file for changes. GZip and BZip2 are rejected, as are an
        /// empty name and a missing file, before any writer is built. The name is kept in
        /// archiveFileName, so a later Save to the same name compresses in place. A failure during
        /// open or listing closes the writer through DY.
        /// </summary>
        [aJ("Open")]
        public void d(int type, string fileName)
        {
            if (archive != null)
                Qe.y(1048579, "The archive is already open");
            if (IsSingleFileType(type))
                Qe.y(40894473, "This type of archive is not modifying");
            if (Qe.W(fileName))
                Qe.y(1048577, "The filename is not set");
            if (!System.IO.File.Exists(fileName))
                Qe.y(40894465, "The archive file does not exist");
            CreateArchiveObject(type);
            try
            {
                archive.Open(fileName, false);
                archiveFileName = fileName;
                RefreshFileList();
            }
            catch (System.Exception ex)
            {
                DY();
                zs.u(ex, "Failed to open the archive");
            }
        }

        /// <summary>
        /// The same as Open but from a caller's stream. archiveFileName is emptied, so Save always
        /// writes to the name it is given.
        /// </summary>
        [aJ("OpenStream")]
        public void L(int type, System.IO.Stream stream)
        {
            if (archive != null)
                Qe.y(1048579, "The archive is already open");
            if (IsSingleFileType(type))
                Qe.y(40894473, "This type of archive is not modifying");
            if (stream == null)
                Qe.y(1048577, "No input stream provided");
            CreateArchiveObject(type);
            try
            {
                archive.Open(stream);
                archiveFileName = "";
                RefreshFileList();
            }
            catch (System.Exception ex)
            {
                DY();
                zs.u(ex, "Failed to open the archive");
            }
        }

        /// <summary>
        /// Null or empty data reaches the same error call as a missing stream. The stream built by
        /// zs.X is kept in bytesStream while the writer is open, and Close releases it.
        /// </summary>
        [aJ("OpenBytes")]
        public void P(int type, byte[] data)
        {
            if (archive != null)
                Qe.y(1048579, "The archive is already open");
            if (IsSingleFileType(type))
                Qe.y(40894473, "This type of archive is not modifying");
            int length = data != null ? data.Length : 0;
            if (length == 0)
                Qe.y(1048577, "No input stream provided");
            CreateArchiveObject(type);
            bytesStream = zs.X(data);
            try
            {
                archive.Open(bytesStream);
                archiveFileName = "";
                RefreshFileList();
            }
            catch (System.Exception ex)
            {
                DY();
                zs.u(ex, "Failed to open the archive");
            }
        }

        /// <summary>
        /// Queues a local file under an archive path and returns the index from files.df. A
        /// single-file archive accepts only one item. For other types the missing parent
        /// directories are added first, so for example "a/b/c.txt" queues "a/b" and "a" before the
        /// file item.
        /// </summary>
        [aJ("AddFile")]
        public int b(string path, string localFile)
        {
            if (archive == null)
                Qe.y(1048579, "The archive is not opened");
            if (!System.IO.File.Exists(localFile))
                Qe.y(40894465, "The source file does not exist");
            if (IsSingleFileType(archiveType) && files.get_Count() > 0)
                Qe.y(40894474, "This type of archive can contain only one file");
            if (!IsSingleFileType(archiveType))
                AddParentDirs(SBStrUtils.__Global.ZipPathCutLastComponent(path));
            dCB item = new dCB();
            try
            {
                item.q = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
                item.vM(localFile);
                item.q_ = SourceFile;
                item.f = ActionAdd;
                item.y = true;
            }
            catch (System.Exception)
            {
                object toFree = item;
                Qe.G(ref toFree);
                item = (dCB)toFree;
                throw;
            }

            return files.df(item);
        }

        /// <summary>
        /// Queues an entry whose content is read at save time from the shared fileStream, which
        /// must be set through jx before saving. It follows the same single-file and
        /// parent-directory rules as AddFile.
        /// </summary>
        [aJ("AddVirtual")]
        public int jS(string path)
        {
            if (archive == null)
                Qe.y(1048579, "The archive is not opened");
            if (Qe.W(path))
                Qe.y(1048578, "The source filename is empty");
            if (IsSingleFileType(archiveType) && files.get_Count() > 0)
                Qe.y(40894474, "This type of archive can contain only one file");
            if (!IsSingleFileType(archiveType))
                AddParentDirs(SBStrUtils.__Global.ZipPathCutLastComponent(path));
            dCB item = new dCB();
            try
            {
                item.q = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
                item.q_ = SourceStream;
                item.f = ActionAdd;
                item.y = true;
            }
            catch (System.Exception)
            {
                object toFree = item;
                Qe.G(ref toFree);
                item = (dCB)toFree;
                throw;
            }

            return files.df(item);
        }

        /// <summary>
        /// Queues files from the disk. A localPath containing '*' or '?' is split at its last
        /// separator (zs.gl()) into a source directory, which keeps the separator, and a mask, so
        /// "dir&lt;sep&gt;*.txt" gives "dir&lt;sep&gt;" and "*.txt". A path without a separator is
        /// used whole as the mask, with an empty directory. Any other localPath is enumerated with
        /// "*".
        /// </summary>
        [aJ("AddFiles")]
        public void b(string path, string localPath, bool recursive)
        {
            SBCustomFSAdapter.TElVFSEntryInformationList entries = default;
            string sourceDir = null;
            if (archive == null)
                Qe.y(1048579, "The archive is not opened");
            bool singleFile = IsSingleFileType(archiveType);
            if (singleFile && files.get_Count() > 0)
                Qe.y(40894474, "This type of archive can contain only one file");
            string targetDir = SBStrUtils.__Global.ZipTrimLeadingSlash(path);
            SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            string mask;
            object toFree;
            try
            {
                if (SBStrUtils.__Global.StringIndexOf(localPath, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(localPath, '?') >= 0)
                {
                    int separator = SBStrUtils.__Global.StringLastIndexOf(localPath, zs.gl());
                    if (separator >= 0)
                    {
                        sourceDir = SBStrUtils.__Global.StringSubstring(localPath, 0, separator + 1);
                        mask = SBStrUtils.__Global.StringSubstring(localPath, separator + 1);
                    }
                    else
                    {
                        sourceDir = "";
                        mask = localPath;
                    }
                }
                else
                {
                    // When localPath names an existing directory, a directory item named after its
                    // last component is queued under path, and targetDir becomes that item's path.
                    // For example, path "backup" with ".../photos" puts every entry under
                    // "backup/photos".
                    if (!singleFile && adapter.DirectoryExists(localPath))
                    {
                        dCB dirItem = new dCB();
                        try
                        {
                            targetDir = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(path), SBStrUtils.__Global.PathLastComponent(localPath));
                            dirItem.q = targetDir;
                            dirItem.vM(sourceDir);
                            dirItem.q_ = SourceFile;
                            dirItem.f = ActionAdd;
                            dirItem.C = true;
                            dirItem.y = true;
                            files.Add(dirItem);
                        }
                        finally
                        {
                            toFree = dirItem;
                            Qe.G(ref toFree);
                            dirItem = (dCB)toFree;
                        }
                    }

                    sourceDir = localPath;
                    mask = "*";
                }

                // A non-zero enumeration result is passed on as the error code.
                int error = adapter.EnumDirectoryEntries(sourceDir, mask, recursive, out entries);
                if (error != 0)
                    Qe.y(error, "Failed to enumerate directory");
                // With a narrower mask than "*" or "*.*", the archive directories above each
                // matched entry are added through AddParentDirs before the entry itself.
                bool allFiles = mask == "*" || mask == "*.*";
                int count = entries.Count;
                for (int i = 0; i < count; i++)
                {
                    int fileType = (int)entries[i].FileType;
                    // Single-file archives accept only files. Directories are taken only in
                    // recursive mode.
                    bool accepted = fileType == VfsFileTypeFile || (fileType == VfsFileTypeDirectory && !singleFile);
                    if (!accepted)
                        continue;
                    if (!recursive && fileType == VfsFileTypeDirectory)
                        continue;
                    if (!allFiles && !singleFile)
                        AddParentDirs(SBStrUtils.__Global.ZipPathConcatenate(targetDir, SBStrUtils.__Global.PathCutLastComponent(entries[i].FullName)));
                    dCB item = new dCB();
                    try
                    {
                        item.q = SBStrUtils.__Global.ZipPathConcatenate(targetDir, entries[i].FullName);
                        item.vM(SBStrUtils.__Global.PathConcatenate(sourceDir, entries[i].FullName));
                        item.q_ = SourceFile;
                        item.f = ActionAdd;
                        item.y = true;
                        if (fileType == VfsFileTypeDirectory)
                            item.C = true;
                        files.Add(item);
                        // For a single-file archive the first accepted file ends the method; the
                        // return passes through both finally blocks, so the item and the
                        // enumeration objects still go through Qe.G.
                        if (singleFile)
                            return;
                    }
                    finally
                    {
                        toFree = item;
                        Qe.G(ref toFree);
                        item = (dCB)toFree;
                    }
                }
            }
            finally
            {
                toFree = entries;
                Qe.G(ref toFree);
                entries = (SBCustomFSAdapter.TElVFSEntryInformationList)toFree;
                toFree = adapter;
                Qe.G(ref toFree);
                adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)toFree;
            }
        }

        /// <summary>
        /// Queues an empty directory and returns its index. GZip and BZip2 are rejected with code
        /// 40894480, and missing parent directories are queued first.
        /// </summary>
        [aJ("AddEmptyDir")]
        public int jf(string path)
        {
            if (archive == null)
                Qe.y(1048579, "The archive is not opened");
            if (Qe.W(path))
                Qe.y(1048578, "The source folder name is empty");
            if (IsSingleFileType(archiveType))
                Qe.y(40894480, "This type of archive cannot contain folders");
            if (!IsSingleFileType(archiveType))
                AddParentDirs(SBStrUtils.__Global.ZipPathCutLastComponent(path));
            dCB item = new dCB();
            try
            {
                item.q = SBStrUtils.__Global.ZipPathNormalizeSlashes(path);
                item.q_ = SourceFile;
                item.f = ActionAdd;
                item.C = true;
                item.y = true;
            }
            catch (System.Exception)
            {
                object toFree = item;
                Qe.G(ref toFree);
                item = (dCB)toFree;
                throw;
            }

            return files.df(item);
        }

        /// <summary>
        /// Points an entry loaded from the archive at a new local file and marks it for update. The
        /// path is normalized and matched through FindFile. An item without o (one added in this
        /// session) fails with code 40894476, and a missing path with code 40894475.
        /// </summary>
        [aJ("UpdateFile")]
        public void s(string path, string localFile)
        {
            if (archive == null)
                Qe.y(1048579, "The archive is not opened");
            if (!System.IO.File.Exists(localFile))
                Qe.y(40894465, "The source file does not exist");
            if (IsSingleFileType(archiveType))
                Qe.y(40894473, "This type of archive is not modifying");
            dCB item = FindFile(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));
            if (item != null)
            {
                if (!item.o)
                    Qe.y(40894476, "Cannot update new file in archive");
                item.vM(localFile);
                item.q_ = SourceFile;
                item.f = ActionUpdate;
            }
            else
                Qe.y(40894475, "The specified file was not found in archive");
        }

        /// <summary>
        /// The same rules as UpdateFile, but the new content will come from the shared fileStream
        /// at save time.
        /// </summary>
        [aJ("UpdateVirtual")]
        public void jm(string path)
        {
            if (archive == null)
                Qe.y(1048579, "The archive is not opened");
            if (IsSingleFileType(archiveType))
                Qe.y(40894473, "This type of archive is not modifying");
            dCB item = FindFile(SBStrUtils.__Global.ZipPathNormalizeSlashes(path));
            if (item != null)
            {
                if (!item.o)
                    Qe.y(40894476, "Cannot update new file in archive");
                item.q_ = SourceStream;
                item.f = ActionUpdate;
            }
            else
                Qe.y(40894475, "The specified file was not found in archive");
        }

        /// <summary>
        /// Synchronizes an archive directory with a disk location. Loaded entries found on disk are
        /// marked for update with their local path and fiv set from the disk date. Entries not in
        /// the list are added only when addNew is set. With removeMissing, loaded entries still
        /// marked Keep after the scan are marked Delete when they lie under targetDir. localPath is
        /// split into directory and mask the same way as in AddFiles.
        /// </summary>
        [aJ("UpdateFiles")]
        public void x(string path, string localPath, bool addNew, bool removeMissing, bool recursive)
        {
            SBCustomFSAdapter.TElVFSEntryInformationList entries = default;
            if (archive == null)
                Qe.y(1048579, "The archive is not opened");
            if (IsSingleFileType(archiveType))
                Qe.y(40894473, "This type of archive is not modifying");
            string targetDir = SBStrUtils.__Global.ZipTrimLeadingSlash(path);
            SBDiskFSAdapter.TElDiskFileSystemAdapter adapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            string sourceDir, mask;
            object toFree;
            try
            {
                if (SBStrUtils.__Global.StringIndexOf(localPath, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(localPath, '?') >= 0)
                {
                    int separator = SBStrUtils.__Global.StringLastIndexOf(localPath, zs.gl());
                    if (separator >= 0)
                    {
                        sourceDir = SBStrUtils.__Global.StringSubstring(localPath, 0, separator + 1);
                        mask = SBStrUtils.__Global.StringSubstring(localPath, separator + 1);
                    }
                    else
                    {
                        sourceDir = "";
                        mask = localPath;
                    }
                }
                else
                {
                    // As in AddFiles, an existing directory moves targetDir one level down, but no
                    // directory item is queued here.
                    if (!IsSingleFileType(archiveType) && adapter.DirectoryExists(localPath))
                        targetDir = SBStrUtils.__Global.ZipPathConcatenate(SBStrUtils.__Global.ZipTrimLeadingSlash(path), SBStrUtils.__Global.PathLastComponent(localPath));
                    sourceDir = localPath;
                    mask = "*";
                }

                int error = adapter.EnumDirectoryEntries(sourceDir, mask, recursive, out entries);
                if (error != 0)
                    Qe.y(error, "Failed to enumerate directory");
                int count = entries.Count;
                for (int i = 0; i < count; i++)
                {
                    int fileType = (int)entries[i].FileType;
                    if (fileType != VfsFileTypeFile && fileType != VfsFileTypeDirectory)
                        continue;
                    if (!recursive && fileType == VfsFileTypeDirectory)
                        continue;
                    dCB item = FindFile(SBStrUtils.__Global.ZipPathConcatenate(targetDir, entries[i].FullName));
                    if (item != null)
                    {
                        // Only entries loaded from the archive are changed; matching items added
                        // in this session are left as they are.
                        if (item.o)
                        {
                            item.vM(SBStrUtils.__Global.PathConcatenate(sourceDir, entries[i].FullName));
                            item.q_ = SourceFile;
                            item.f = ActionUpdate;
                            item.fiv = entries[i].DateModified;
                        }
                    }
                    else if (addNew)
                    {
                        if (!(mask == "*" || mask == "*.*"))
                            AddParentDirs(SBStrUtils.__Global.ZipPathConcatenate(targetDir, SBStrUtils.__Global.PathCutLastComponent(entries[i].FullName)));
                        item = new dCB();
                        try
                        {
                            item.q = SBStrUtils.__Global.ZipPathConcatenate(targetDir, entries[i].FullName);
                            item.vM(SBStrUtils.__Global.PathConcatenate(sourceDir, entries[i].FullName));
                            item.q_ = SourceFile;
                            item.f = ActionAdd;
                            item.y = true;
                            files.Add(item);
                        }
                        finally
                        {
                            toFree = item;
                            Qe.G(ref toFree);
                            item = (dCB)toFree;
                        }
                    }
                }
            }
            finally
            {
                toFree = entries;
                Qe.G(ref toFree);
                entries = (SBCustomFSAdapter.TElVFSEntryInformationList)toFree;
                toFree = adapter;
                Qe.G(ref toFree);
                adapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)toFree;
            }

            // Items the scan marked for update are no longer Keep, so only entries not found on
            // disk can be marked Delete here. Without recursion, a file is marked when its parent
            // equals targetDir, so "docs/a.txt" is marked for targetDir "docs" when a.txt was not
            // found. With recursion, a file's parent must start with dirPrefix and its name must
            // match the mask.
            if (removeMissing)
            {
                files.D = true;
                try
                {
                    // The separator appended to targetDir keeps a sibling such as "docs2/x" from
                    // matching the prefix of "docs".
                    string dirPrefix = SBStrUtils.__Global.ZipPathNormalizeSlashes(targetDir + "\\");
                    int count = files.get_Count();
                    for (int i = 0; i < count; i++)
                    {
                        dCB item = files.b(i);
                        if (item.f != ActionKeep)
                            continue;
                        if (item.dw())
                        {
                            if ((!recursive && SBStrUtils.__Global.StringEquals(item.dr(), targetDir, true))
                                || (recursive && SBStrUtils.__Global.StringStartsWith(item.dr(), dirPrefix, true)))
                                item.f = ActionDelete;
                        }
                        else
                        {
                            string parent = SBStrUtils.__Global.ZipPathCutLastComponent(item.dr());
                            if ((!recursive && SBStrUtils.__Global.StringEquals(parent, targetDir, false))
                                || (recursive && SBStrUtils.__Global.StringStartsWith(parent, dirPrefix, false)
                                    && SBStrUtils.__Global.ZipPathMatchesMask(SBStrUtils.__Global.ZipPathLastComponent(item.dr()), mask, false)))
                                item.f = ActionDelete;
                        }
                    }
                }
                finally
                {
                    files.D = false;
                }
            }
        }

        /// <summary>
        /// Each item whose path matches mask is either dropped from the list, when dB() is true, or
        /// marked Delete so the save removes it from the archive. The index advances only when no
        /// item is dropped. For example, with [x, y, z] where x and y match and x.dB() is true: x
        /// is removed, y then sits at index 0 and is marked, and z is skipped.
        /// </summary>
        [aJ("Remove")]
        public void jG(string mask)
        {
            if (archive == null)
                Qe.y(1048579, "The archive is not opened");
            if (Qe.W(mask))
                Qe.y(1048578, "The source filename is empty");
            int i = 0;
            while (i < files.get_Count())
            {
                if (SBStrUtils.__Global.PathMatchesMask(files.b(i).dr(), mask, false))
                {
                    if (files.b(i).dB())
                        files.RemoveAt(i);
                    else
                    {
                        files.b(i).f = ActionDelete;
                        i++;
                    }
                }
                else
                    i++;
            }
        }

        /// <summary>
        /// Saves to a file. Encryption types 2 to 4 are accepted only for ZIP. The encryption
        /// settings are applied, the items are replayed through UpdateArchive, the archive is
        /// compressed in place when fileName equals archiveFileName and to fileName otherwise, and
        /// the list is reloaded. GZip and BZip2 take neither Compress branch, because UpdateArchive
        /// already wrote them. archiveFileName is not changed by saving.
        /// </summary>
        [aJ("Save")]
        public void je(string fileName)
        {
            if (signingCertificate != null)
                throw new Qr("Archive signing not yet implemented");
            if (Qe.W(fileName))
                Qe.y(1048577, "The filename is not set");
            if (!IsZipArchive() && encryptionType != 0 && encryptionType != 1)
                Qe.y(1048577, "Unsupported encryption type");
            ApplyEncryptionSettings();
            UpdateArchive(fileName, null);
            if (SBStrUtils.__Global.StringEquals(fileName, archiveFileName, true))
            {
                if (IsZipArchive())
                    ((SBArcZip.TElZipWriter)archive).Compress();
                else if (IsTarArchive())
                    ((SBArcTar.TElTarWriter)archive).Compress();
            }
            else
            {
                if (IsZipArchive())
                    ((SBArcZip.TElZipWriter)archive).Compress(fileName);
                else if (IsTarArchive())
                    ((SBArcTar.TElTarWriter)archive).Compress(fileName);
            }

            RefreshFileList();
        }

        /// <summary>
        /// The stream form of Save. It passes an empty name to UpdateArchive, so GZip and BZip2
        /// also write to stream there.
        /// </summary>
        [aJ("SaveStream")]
        public void jU(System.IO.Stream stream)
        {
            if (signingCertificate != null)
                throw new Qr("Archive signing not yet implemented");
            if (!IsZipArchive() && encryptionType != 0 && encryptionType != 1)
                Qe.y(1048577, "Unsupported encryption type");
            ApplyEncryptionSettings();
            UpdateArchive("", stream);
            if (IsZipArchive())
                ((SBArcZip.TElZipWriter)archive).Compress(stream);
            else if (IsTarArchive())
                ((SBArcTar.TElTarWriter)archive).Compress(stream);
            RefreshFileList();
        }

        /// <summary>
        /// Runs SaveStream into a memory stream and returns the bytes that zs.J produces from it.
        /// </summary>
        [aJ("SaveBytes")]
        public byte[] DC()
        {
            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
            try
            {
                jU(buffer);
                return zs.J(buffer);
            }
            finally
            {
                object toFree = buffer;
                Qe.G(ref toFree);
                buffer = (System.IO.MemoryStream)toFree;
            }
        }

        /// <summary>
        /// Empties the list, releases bytesStream, closes the writer and sets archive to null.
        /// archive.Close() needs a writer, and the callers in this class reach this method only
        /// after archive has been set.
        /// </summary>
        [aJ("Close")]
        public void DY()
        {
            files.D = true;
            try
            {
                files.Clear();
            }
            finally
            {
                files.D = false;
            }

            object toFree;
            if (bytesStream != null)
            {
                toFree = bytesStream;
                Qe.G(ref toFree);
                bytesStream = (System.IO.Stream)toFree;
                bytesStream = null;
            }

            archive.Close();
            toFree = archive;
            Qe.G(ref toFree);
            archive = (SBArcBase.TElBaseArchive)toFree;
            archive = null;
        }
        #endregion public

        /// <summary>
        /// Every instance returns the one static id object, which the configuration methods use
        /// through vl().
        /// </summary>
        public override QH.Xe vl()
        {
            return id.Instance;
        }

        /// <summary>
        /// The type object for dCp: vf reports typeof(dCp), and w constructs a new dCp with the
        /// given owner and parameter.
        /// </summary>
        public class id : zw.Xd
        {
            internal static readonly dCp.id Instance;

            public id()
            {
            }

            public override System.Type vf()
            {
                return typeof(dCp);
            }

            /// <summary>
            /// The static constructor creates the single Instance before any member of id is used.
            /// </summary>
            static id()
            {
                Instance = new dCp.id();
            }

            public override object w(object owner, object parameter)
            {
                return new dCp(owner, parameter);
            }

            /// <summary>
            /// vr and vq only call the base implementations.
            /// </summary>
            public override void vr()
            {
                base.vr();
            }

            public override void vq()
            {
                base.vq();
            }
        }
    }
}
