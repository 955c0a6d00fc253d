/*
 * Describes one entry of an archive listing: its path, time, sizes, encryption and signature
 * details as read from ZIP, TAR, GZip or BZip2 readers, plus a local file path, a data source and
 * a pending action. The LoadFrom methods fill the fields and set fromArchive, after which renaming
 * and retiming go to lj.H instead. SetAction checks action codes against extractionMode and
 * fromArchive when actionChecks is on, and setting 3 on a directory marks its children too.
 * Entries work with their owning ArchivedFileList through the owner field and its updating flag,
 * which lets an entry remove itself without the list's removal checks.
 */
using System;

namespace sbx200m
{
    /// <summary>
    /// The fields are protected internal so ArchivedFileList can read fromArchive and set owner and
    /// extractionMode directly; Mp and Wp let the base type create and copy entries.
    /// </summary>
    [lY("ArchivedFile", 8705, "")]
    public class ArchivedFile : le
    {
        /// <summary>
        /// Set in ArchivedFileList.WS; while it is null, MarkDeleted cannot remove a new entry and
        /// SetAction runs no directory cascade.
        /// </summary>
        protected internal ArchivedFileList owner;

        protected internal String path;

        protected internal System.DateTime modificationTime;

        protected internal long size;

        protected internal long compressedSize;

        protected internal bool isDirectory;

        /// <summary>
        /// 0 after construction; LoadFromZipEntry sets 1 when not encrypted, 3 for WinZip, 4 for
        /// strong encryption, 2 for any other encryption; the other loaders always set 1.
        /// </summary>
        protected internal int encryptionType;

        /// <summary>
        /// Empty unless a ZIP entry has strong-encryption info loaded, then the name from
        /// ArchiveAlgorithms.AlgorithmToName.
        /// </summary>
        protected internal String encryptionAlgorithm;

        protected internal UInt32 encryptionKeyBits;

        protected internal bool signed;

        protected internal int signatureCount;

        /// <summary>
        /// Local file standing for this entry; while it is empty and the data source is 0,
        /// NeedsUpdate returns false.
        /// </summary>
        protected internal String localPath;

        /// <summary>
        /// Filled lazily by NeedsUpdate from the disk; stays empty until then or if the read fails.
        /// </summary>
        protected internal System.DateTime localModificationTime;

        /// <summary>
        /// SetDataSource accepts 0, 1 and 2; any non-zero value makes NeedsUpdate return true
        /// without looking at the file.
        /// </summary>
        protected internal int dataSource;

        /// <summary>
        /// Defaults to 1; 3 is the value MarkDeleted and the directory cascade give entries that
        /// stay in the archive.
        /// </summary>
        protected internal int action;

        /// <summary>
        /// When true, SetAction limits codes by extractionMode and fromArchive; it starts false.
        /// </summary>
        protected internal bool actionChecks;

        protected internal bool extractionMode;

        /// <summary>
        /// True once a LoadFrom method ran; such entries cannot be renamed, retimed or taken out of
        /// the list, only given action 3.
        /// </summary>
        protected internal bool fromArchive;


        /// <summary>
        /// Encryption flags are tested in order: not encrypted gives 1, WinZip gives 3 with its AES
        /// key size, strong gives 4, anything else 2. For strong encryption the algorithm name and
        /// key length are filled only when the info was loaded; otherwise they stay empty and 0.
        /// </summary>
        protected internal void LoadFromZipEntry(SBArcZip.TElZipArchiveDirectoryEntry d)
        {
            this.path = d.Path;
            modificationTime = d.FileDateModified;
            size = (long)d.FileSize;
            compressedSize = (long)d.CompressedSize;
            isDirectory = d.IsDirectory;
            encryptionAlgorithm = "";
            encryptionKeyBits = 0;
            if (d.Encrypted) if (d.WinZipEncryption)
                {
                    encryptionType = 3;
                    encryptionKeyBits = d.WinZipAesKeySize;
                }
                else if (d.StrongEncryption)
                {
                    encryptionType = 4;
                    if (d.StrongEncryptionInfoLoaded)
                    {
                        encryptionAlgorithm = ArchiveAlgorithms.AlgorithmToName(d.StrongEncryptionInfo.EncryptionAlgorithm);
                        encryptionKeyBits = d.StrongEncryptionInfo.KeyLength;
                    }
                }
                else encryptionType = 2; else encryptionType = 1;
            signed = d.Signed;
            signatureCount = d.SignatureCount;
            fromArchive = true;
        }

        /// <summary>
        /// TAR entries are read with no encryption or signatures, so those fields are reset to
        /// their none values.
        /// </summary>
        protected internal void LoadFromTarEntry(SBArcTar.TElTarArchiveDirectoryEntry d)
        {
            this.path = d.Path;
            modificationTime = d.FileDateModified;
            size = (long)d.FileSize;
            compressedSize = (long)d.CompressedSize;
            isDirectory = d.IsDirectory;
            encryptionType = 1;
            encryptionAlgorithm = "";
            encryptionKeyBits = 0;
            signed = false;
            signatureCount = 0;
            fromArchive = true;
        }

        /// <summary>
        /// The GZip attributes give no compressed size, so it is set to 0.
        /// </summary>
        protected internal void LoadFromGZipAttributes(SBArcGZip.TElGZipFileAttributes d)
        {
            this.path = d.FileName;
            modificationTime = d.ModifyTime;
            size = d.FileSize;
            compressedSize = 0;
            isDirectory = false;
            encryptionType = 1;
            encryptionAlgorithm = "";
            encryptionKeyBits = 0;
            signed = false;
            signatureCount = 0;
            fromArchive = true;
        }

        /// <summary>
        /// The path comes from e: empty gives temp.extracted; otherwise the text is cut at the
        /// first .bz2 when that is not at index 0, and a result without extension gets .extracted.
        /// For example data.txt.bz2 becomes data.txt, while logs.bz2 becomes logs.extracted. Size
        /// and modification time are left as they were.
        /// </summary>
        protected internal void LoadFromBZip2(SBArcBZip2.TElBZip2Reader d, String e)
        {
            if (SBStrUtils.__Global.StringIsEmpty(e)) this.path = "temp.extracted"; else
            {
                int j = SBStrUtils.__Global.StringIndexOf(e, ".bz2");
                if (j > 0) this.path = SBStrUtils.__Global.StringRemove(e, j); else this.path = e;
                if (SBStrUtils.__Global.SBExtractFileExt(this.path) == "") this.path += ".extracted";
            }
            compressedSize = d.CompressedSize;
            isDirectory = false;
            encryptionType = 1;
            encryptionAlgorithm = "";
            encryptionKeyBits = 0;
            signed = false;
            signatureCount = 0;
            fromArchive = true;
        }

        /// <summary>
        /// Decides whether the entry must be written again from its source: a non-zero data source
        /// always counts, an empty local path never does, otherwise the local file must be newer
        /// than the stored time.
        /// </summary>
        protected internal bool NeedsUpdate()
        {
            System.DateTime d;
            d = new System.DateTime();
            System.DateTime e = d;
            d = new System.DateTime();
            System.DateTime j = d;
            d = new System.DateTime();
            System.DateTime n = d;
            bool t = true;
            if (this.dataSource != 0) return t;
            if (SBStrUtils.__Global.StringIsEmpty(localPath))
            {
                t = false;
                return t;
            }
            // The disk is read at most once per entry: the second of the three times FileGetTimes
            // gives is cached, and only when the call returns 0.
            if (SBUtils.__Global.IsEmptyDateTime(localModificationTime))
            {
                SBDiskFSAdapter.TElDiskFileSystemAdapter y = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
                try
                {
                    if (y.FileGetTimes(localPath, ref e, ref j, ref n) == 0) localModificationTime = j;
                }
                finally
                {
                    // lj.MY gets the adapter through an object variable inside finally, so it runs
                    // even if FileGetTimes throws.
                    Object da = y;
                    lj.MY(ref da);
                    y = (SBDiskFSAdapter.TElDiskFileSystemAdapter)da;
                }
            }
            // Equal times give false, so an unchanged local file is not counted.
            if (!SBUtils.__Global.DateTimeAfter(localModificationTime, modificationTime)) t = false;
            return t;
        }

        /// <summary>
        /// Archived entries get action 3 directly, skipping SetAction's checks and cascade. A new
        /// entry is removed from its owner instead, with updating set so the list's DS, MM and MD
        /// return early and run neither their archive checks nor child removal. An unowned new
        /// entry is left as it is.
        /// </summary>
        protected internal void MarkDeleted()
        {
            if (fromArchive) this.action = 3; else if (owner != null)
            {
                owner.updating = true;
                try
                {
                    owner.Remove(this);
                }
                finally
                {
                    owner.updating = false;
                }
            }
        }

        public override le Mp() => new ArchivedFile();
        /// <summary>
        /// Copies every field, the owner reference included; lj.L is called when d is another type.
        /// </summary>
        public override void Wp(le d)
        {
            if (!(d is ArchivedFile)) lj.L();
            owner = ((ArchivedFile)d).owner;
            this.path = ((ArchivedFile)d).path;
            modificationTime = ((ArchivedFile)d).modificationTime;
            size = ((ArchivedFile)d).size;
            compressedSize = ((ArchivedFile)d).compressedSize;
            isDirectory = ((ArchivedFile)d).isDirectory;
            encryptionType = ((ArchivedFile)d).encryptionType;
            encryptionAlgorithm = ((ArchivedFile)d).encryptionAlgorithm;
            encryptionKeyBits = ((ArchivedFile)d).encryptionKeyBits;
            signed = ((ArchivedFile)d).signed;
            signatureCount = ((ArchivedFile)d).signatureCount;
            localPath = ((ArchivedFile)d).localPath;
            localModificationTime = ((ArchivedFile)d).localModificationTime;
            this.dataSource = ((ArchivedFile)d).dataSource;
            this.action = ((ArchivedFile)d).action;
            actionChecks = ((ArchivedFile)d).actionChecks;
            extractionMode = ((ArchivedFile)d).extractionMode;
            fromArchive = ((ArchivedFile)d).fromArchive;
        }

        /// <summary>
        /// Folder and file name are worked out from path on every call, not stored.
        /// </summary>
        public String GetFolder() => SBStrUtils.__Global.ZipPathCutLastComponent(this.path);
        public String GetFileName() => SBStrUtils.__Global.ZipPathLastComponent(this.path);
        /// <summary>
        /// Only new entries can be renamed: the folder part is kept and the last component
        /// replaced. Passing the same name does nothing, even for an archived entry.
        /// </summary>
        public void SetFileName(String d)
        {
            ArchivedFile e = this;
            if (!SBStrUtils.__Global.StringEquals(d, e.GetFileName(), true)) if (fromArchive) lj.H(1048580, "Cannot modify file in archive"); else this.path = SBStrUtils.__Global.ZipPathConcatenate(e.GetFolder(), d);
        }

        public String GetPath() => this.path;
        /// <summary>
        /// The time is shown as text through lj.MG and read back through lj.MO.
        /// </summary>
        public String GetModificationTime() => lj.MG(modificationTime);
        public void SetModificationTime(String d)
        {
            if (fromArchive) lj.H(1048580, "Cannot modify file in archive"); else modificationTime = lj.MO(d);
        }

        public Int64 GetSize() => size;
        public Int64 GetCompressedSize() => compressedSize;
        public bool GetIsDirectory() => isDirectory;
        /// <summary>
        /// An entry counts as new exactly when no LoadFrom method filled it.
        /// </summary>
        public bool GetIsNew() => !fromArchive;
        public int GetEncryptionType() => encryptionType;
        public String GetEncryptionAlgorithm() => encryptionAlgorithm;
        public int GetEncryptionKeyBits() => (int)encryptionKeyBits;
        public bool GetSigned() => signed;
        public int GetSignatureCount() => signatureCount;
        public String GetLocalPath() => localPath;
        public void SetLocalPath(String d) => localPath = d;
        public int GetDataSource() => this.dataSource;
        /// <summary>
        /// Values outside 0 to 2 go to lj.H with code 40894468.
        /// </summary>
        public void SetDataSource([lk("FileDataSource")] int d)
        {
            bool supported = d == 0 || d == 1 || d == 2;
            if (!supported) lj.H(40894468, "Unsupported source");
            this.dataSource = d;
        }

        public int GetAction() => this.action;
        /// <summary>
        /// With actionChecks on, extraction mode lets only 4 and 5 pass; otherwise 4 and 5 are
        /// refused, and a new entry also refuses 1 to 3, leaving only 0. For example, a new entry
        /// outside extraction mode given 2 fails the third test.
        /// </summary>
        public void SetAction([lk("ArchiveActionType")] int d)
        {
            bool supported = d >= 0 && d <= 5;
            if (!supported) lj.H(40894469, "Unsupported action");
            if (actionChecks)
            {
                if (extractionMode && d >= 0 && d <= 3) lj.H(40894469, "Unsupported action");
                if (!extractionMode && (d == 4 || d == 5)) lj.H(40894469, "Unsupported action");
                if (!extractionMode && !fromArchive && d >= 1 && d <= 3) lj.H(40894469, "Unsupported action");
            }
            // Work is done only on a real change, so setting 3 twice does not run the cascade
            // twice.
            if (this.action != d)
            {
                this.action = d;
                // Setting 3 on an owned directory marks every entry whose path starts with the
                // directory path plus a separator, so dirX is not matched for dir. Nothing is
                // marked while the owner is updating.
                if ((d == 3) && (isDirectory) && (owner != null))
                {
                    if (owner.updating) return;
                    int j = 0;
                    while (true)
                    {
                        if (j >= owner.get_Count()) break;
                        if (SBStrUtils.__Global.StringStartsWith(owner.GetFile(j).PathName(), SBStrUtils.__Global.ZipPathNormalizeSlashes(this.path + "\\")))
                        {
                            // A new child is removed by MarkDeleted and later entries shift down,
                            // so the index steps back to visit the same slot again; an archived
                            // child stays. Example: for dir with archived dir/a and new dir/b,
                            // dir/a gets action 3 and dir/b leaves the list.
                            int n = j;
                            if (!owner.GetFile(j).fromArchive) n--;
                            owner.GetFile(j).MarkDeleted();
                            j = n;
                        }
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// Defaults describe an empty new entry: action 1, encryption type 0, empty times, not from
        /// an archive.
        /// </summary>
        public ArchivedFile()
        {
            owner = null;
            this.path = "";
            modificationTime = SBUtils.__Global.EmptyDateTime();
            size = 0;
            compressedSize = 0;
            isDirectory = false;
            encryptionType = 0;
            encryptionAlgorithm = "";
            encryptionKeyBits = 0;
            signed = false;
            signatureCount = 0;
            localPath = "";
            localModificationTime = SBUtils.__Global.EmptyDateTime();
            this.dataSource = 0;
            this.action = 1;
            actionChecks = false;
            extractionMode = false;
            fromArchive = false;
        }

        /// <summary>
        /// Adds nothing to the base MS.
        /// </summary>
        public override void MS()
        {
            base.MS();
        }

        /// <summary>
        /// These SpecialName members and the properties below only forward to the Get and Set
        /// methods, so all checks live there.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public string PathName()
        {
            ArchivedFile d = this;
            return d.GetPath();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string FolderName()
        {
            ArchivedFile d = this;
            return d.GetFolder();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string ShortName()
        {
            ArchivedFile d = this;
            return d.GetFileName();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string ModifiedText()
        {
            ArchivedFile d = this;
            return d.GetModificationTime();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public long SizeValue()
        {
            ArchivedFile d = this;
            return d.GetSize();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsDirectoryEntry()
        {
            ArchivedFile d = this;
            return d.GetIsDirectory();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool IsNewEntry()
        {
            ArchivedFile d = this;
            return d.GetIsNew();
        }

        /// <summary>
        /// Read-only; only the LoadFrom methods or Wp change it.
        /// </summary>
        [lk("ArchiveEncryptionType")]
        public int EncryptionType
        {
            get
            {
                ArchivedFile d = this;
                return d.GetEncryptionType();
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string LocalFileName()
        {
            ArchivedFile d = this;
            return d.GetLocalPath();
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void UseLocalFile(string d)
        {
            ArchivedFile e = this;
            e.SetLocalPath(d);
        }

        [lk("FileDataSource")]
        public int DataSource
        {
            get
            {
                ArchivedFile d = this;
                return d.GetDataSource();
            }
            set
            {
                ArchivedFile d = this;
                d.SetDataSource(value);
            }
        }

        /// <summary>
        /// Setting goes through SetAction, so its checks and the directory cascade apply.
        /// </summary>
        [lk("ArchiveActionType")]
        public int Action
        {
            get
            {
                ArchivedFile d = this;
                return d.GetAction();
            }
            set
            {
                ArchivedFile d = this;
                d.SetAction(value);
            }
        }
    }
}
