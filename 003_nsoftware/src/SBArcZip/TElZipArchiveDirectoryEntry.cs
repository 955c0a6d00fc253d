using System;
using System.IO;
using SBArcBase;
using SBZipEntities;

namespace SBArcZip
{
    /// <summary>
    /// An entry of a zip archive's directory tree (absent from the first commit, written from the callers: TElZipReader, the
    /// archive engines). A directory holds its children; a path is the names from the root joined with '/'. Entries the
    /// reader adds for the folders of a path that the archive does not list are "ephemeral".
    /// </summary>
    public class TElZipArchiveDirectoryEntry : TElArchiveDirectoryEntry
    {
        protected internal string FFileName = "";
        protected internal ulong FFileSize;
        protected internal ulong FCompressedSize;
        protected internal DateTime FFileDateCreated;
        protected internal DateTime FFileDateModified;
        protected internal DateTime FFileDateAccessed;
        protected internal uint FCompressionMethod;
        protected internal uint FWinZipAesVersion;
        protected internal byte FWinZipAesStrength;
        protected internal uint FCRC32;
        protected internal uint FGeneralBitFlag;
        protected internal uint FVersionToExtract = 20;
        protected internal uint FVersionMadeBy = 20;
        protected internal uint FExternalFileAttributes;
        protected internal ulong FLocalHeaderOffset;
        protected internal ulong FOrigLocalHeaderOffset = ulong.MaxValue;
        protected internal ulong FDataOffset;
        protected internal bool FLocalHeaderLoaded;
        protected internal bool FCentralHeaderLoaded;
        protected internal bool FAlreadyCompressed;
        protected internal bool FIsEphemeralDirectory;
        protected internal string FExtractionPath = "";
        protected internal Stream FExtractionStream;
        protected internal SBLists.ArrayList FSignatures = new SBLists.ArrayList();
        protected internal TElZipDosFileAttributes FAttributes = new TElZipDosFileAttributes();
        protected internal TElZipUnixFileAttributes FUnixAttributes = new TElZipUnixFileAttributes();
        protected internal TElZipStrongEncryptionInfo FStrongEncryptionInfo = new TElZipStrongEncryptionInfo();

        protected internal string FInputPath = "";
        protected internal Stream FInputStream;
        protected internal byte[] FInputData;

        public TElZipArchiveDirectoryEntry(TElBaseArchive Owner) : base(Owner)
        {
        }

        protected internal override ulong GetCompressedSize() { return FCompressedSize; }
        protected internal override DateTime GetFileDateCreated() { return FFileDateCreated; }
        protected internal override DateTime GetFileDateModified() { return FFileDateModified; }
        protected internal override DateTime GetFileDateAccessed() { return FFileDateAccessed; }
        protected internal override string GetFileName() { return FFileName; }
        protected internal override ulong GetFileSize() { return FFileSize; }
        protected internal override void SetCompressedSize(ulong Value) { FCompressedSize = Value; }
        protected internal override void SetFileDateCreated(DateTime Value) { FFileDateCreated = Value; }
        protected internal override void SetFileDateModified(DateTime Value)
        {
            FFileDateModified = Value;
            FAttributes.ModTime = Value;
        }
        protected internal override void SetFileDateAccessed(DateTime Value) { FFileDateAccessed = Value; }
        protected internal override void SetFileName(string Value) { FFileName = Value ?? ""; }
        protected internal override void SetFileSize(ulong Value) { FFileSize = Value; }

        public override void ClearEntries()
        {
            for (int i = 0; i < FEntries.Count; i++)
                (FEntries[i] as IDisposable)?.Dispose();
            base.ClearEntries();
        }

        public override void Destroy()
        {
            FSignatures.Clear();
            object Tmp = FAttributes;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            Tmp = FUnixAttributes;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            base.Destroy();
        }

        /// <summary>Removes every child entry.</summary>
        public void Clear()
        {
            ClearEntries();
        }

        public TElZipArchiveDirectoryEntry this[int Index]
        {
            get { return InternalGetEntries(Index) as TElZipArchiveDirectoryEntry; }
        }

        public TElZipArchiveDirectoryEntry Parent
        {
            get { return FParent as TElZipArchiveDirectoryEntry; }
        }

        /// <summary>The path from the root, names joined with '/'.</summary>
        public string Path
        {
            get
            {
                if (FParent == null)
                    return FFileName;
                string P = (FParent as TElZipArchiveDirectoryEntry).Path;
                return P.Length == 0 ? FFileName : P + "/" + FFileName;
            }
        }

        protected internal TElZipArchiveDirectoryEntry FindChild(string Name)
        {
            for (int i = 0; i < FEntries.Count; i++)
            {
                TElZipArchiveDirectoryEntry E = FEntries[i] as TElZipArchiveDirectoryEntry;
                if (string.Equals(E.FFileName, Name, StringComparison.Ordinal))
                    return E;
            }
            return null;
        }

        protected internal TElZipArchiveDirectoryEntry AddChild(string Name, bool Directory)
        {
            TElZipArchiveDirectoryEntry E = new TElZipArchiveDirectoryEntry(FOwner);
            E.FFileName = Name;
            E.FIsDirectory = Directory;
            E.FParent = this;
            AddEntry(E);
            return E;
        }

        static string[] SplitPath(string Path)
        {
            return (Path ?? "").Replace('\\', '/').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The entry at Path below this one, or null.</summary>
        public TElZipArchiveDirectoryEntry EntryWithPath(string Path)
        {
            TElZipArchiveDirectoryEntry E = this;
            foreach (string Part in SplitPath(Path))
            {
                E = E.FindChild(Part);
                if (E == null)
                    return null;
            }
            return E == this ? null : E;
        }

        /// <summary>
        /// Adds the entry named by an archive path ("a/b/c.txt"; a trailing '/' names a directory). Folders on the way that
        /// are not there yet are added as ephemeral directories; a folder already there that the archive lists again is
        /// taken over. Returns null for an empty path.
        /// </summary>
        public TElZipArchiveDirectoryEntry AddNewEntry(string Path)
        {
            string[] Parts = SplitPath(Path);
            if (Parts.Length == 0)
                return null;
            bool IsDir = Path.EndsWith("/") || Path.EndsWith("\\");
            TElZipArchiveDirectoryEntry E = this;
            for (int i = 0; i < Parts.Length - 1; i++)
            {
                TElZipArchiveDirectoryEntry Next = E.FindChild(Parts[i]);
                if (Next == null)
                {
                    Next = E.AddChild(Parts[i], true);
                    Next.FIsEphemeralDirectory = true;
                }
                E = Next;
            }
            string Last = Parts[Parts.Length - 1];
            TElZipArchiveDirectoryEntry Existing = E.FindChild(Last);
            if (Existing != null && Existing.FIsEphemeralDirectory && IsDir)
            {
                Existing.FIsEphemeralDirectory = false;
                return Existing;
            }
            return E.AddChild(Last, IsDir);
        }

        /// <summary>Adds the entry under this one with the whole path as its name (flat folders mode).</summary>
        public TElZipArchiveDirectoryEntry AddUnparsedEntry(string Path)
        {
            if (string.IsNullOrEmpty(Path))
                return null;
            return AddChild(Path, Path.EndsWith("/"));
        }

        void LoadCommon(uint Version, uint Flags, uint Method, uint ModTime, uint ModDate, uint Crc, ulong CSize, ulong OSize)
        {
            FVersionToExtract = Version;
            FGeneralBitFlag = Flags;
            FCompressionMethod = Method;
            FAttributes.RawLastModTime = ModTime;
            FAttributes.RawLastModDate = ModDate;
            FFileDateModified = FAttributes.ModTime;
            // Bit 3: the sizes and CRC follow the data; the local header holds zeros then.
            if ((Flags & 8) == 0 || !FCentralHeaderLoaded)
            {
                FCRC32 = Crc;
                FCompressedSize = CSize;
                FFileSize = OSize;
            }
        }

        /// <summary>A WinZip AES entry (method 99) takes its real method, version and key strength from the 0x9901 field.</summary>
        void LoadWinZipAes(SBZipEntities.TElZipEntityExtensions Extensions)
        {
            TElZipEntityWinZipAESExtension Aes = Extensions.WinZipAesInfo;
            FWinZipAesVersion = FCompressionMethod == 99 && Aes != null ? Aes.Version : 0;
            if (FWinZipAesVersion != 0)
            {
                FWinZipAesStrength = Aes.KeyStrength;
                FCompressionMethod = Aes.ActualCompressionMethod;
            }
        }

        /// <summary>Takes the fields of a local header; the data starts where the header ended (DataOffset).</summary>
        public void LoadFromLocalFileHeader(TElZipLocalFileHeader Header)
        {
            if (!FCentralHeaderLoaded)
                LoadCommon(Header.VersionToExtract, Header.GeneralBitFlag, Header.CompressionMethod, Header.LastModFileTime,
                    Header.LastModFileDate, Header.CRC32, Header.CompressedSize, Header.OriginalSize);
            if (!FCentralHeaderLoaded)
                LoadWinZipAes(Header.Extensions);
            FDataOffset = Header.FDataOffset;
            FLocalHeaderLoaded = true;
        }

        public void LoadFromCentralFileHeader(TElZipCentralFileHeader Header)
        {
            FVersionMadeBy = Header.VersionMadeBy;
            LoadCommon(Header.VersionToExtract, Header.GeneralBitFlag, Header.CompressionMethod, Header.LastModFileTime,
                Header.LastModFileDate, Header.CRC32, Header.CompressedSize, Header.OriginalSize);
            LoadWinZipAes(Header.Extensions);
            FExternalFileAttributes = Header.ExternalFileAttributes;
            FAttributes.RawAttributes = (byte)(Header.ExternalFileAttributes & 0xFF);
            FLocalHeaderOffset = Header.LocalHeaderOffset;
            if ((Header.ExternalFileAttributes & 0x10) != 0)
                FIsDirectory = true;
            FIsEphemeralDirectory = false;
            FCentralHeaderLoaded = true;
        }

        /// <summary>Whether the entry takes part in an operation over the tree (all entries do unless cleared).</summary>
        public bool Process { get; set; } = true;
        public uint CompressionMethod { get { return FCompressionMethod; } set { FCompressionMethod = value; } }
        public uint CRC32 { get { return FCRC32; } set { FCRC32 = value; } }
        public uint VersionToExtract { get { return FVersionToExtract; } set { FVersionToExtract = value; } }
        public uint GeneralBitFlag { get { return FGeneralBitFlag; } }
        public bool Encrypted { get { return (FGeneralBitFlag & 1) != 0; } }
        public bool StrongEncryption { get { return (FGeneralBitFlag & 0x40) != 0; } }
        public bool WinZipEncryption { get { return FWinZipAesVersion != 0; } }
        public int WinZipEncryptionVersion { get { return (int)FWinZipAesVersion; } }
        public bool Signed { get { return FSignatures.Count > 0; } }
        public int SignatureCount { get { return FSignatures.Count; } }
        public TElZipStrongEncryptionSignatureInfo[] Signatures
        {
            get
            {
                TElZipStrongEncryptionSignatureInfo[] R = new TElZipStrongEncryptionSignatureInfo[FSignatures.Count];
                for (int i = 0; i < R.Length; i++)
                    R[i] = FSignatures[i] as TElZipStrongEncryptionSignatureInfo;
                return R;
            }
        }
        /// <summary>The signature at Index (the indexed-property form the engines call).</summary>
        public TElZipStrongEncryptionSignatureInfo get_Signatures(int Index)
        {
            return FSignatures[Index] as TElZipStrongEncryptionSignatureInfo;
        }
        /// <summary>The AES key size in bits of a WinZip-encrypted entry (strength 1, 2, 3: 128, 192, 256).</summary>
        public uint WinZipAesKeySize { get { return WinZipEncryption ? 64u + 64u * FWinZipAesStrength : 0; } }
        /// <summary>The strong-encryption header is not read (strong encryption is not supported), so never loaded.</summary>
        public bool StrongEncryptionInfoLoaded { get { return false; } }
        public TElZipStrongEncryptionInfo StrongEncryptionInfo { get { return FStrongEncryptionInfo; } }
        public ulong LocalHeaderOffset { get { return FLocalHeaderOffset; } }
        public ulong OrigLocalHeaderOffset { get { return FOrigLocalHeaderOffset; } }
        public ulong DataOffset { get { return FDataOffset; } }
        public bool LocalHeaderLoaded { get { return FLocalHeaderLoaded; } }
        public bool CentralHeaderLoaded { get { return FCentralHeaderLoaded; } }
        public string ExtractionPath { get { return FExtractionPath; } set { FExtractionPath = value ?? ""; } }
        public Stream ExtractionStream { get { return FExtractionStream; } set { FExtractionStream = value; } }
        /// <summary>Where a writer takes the entry's data from: a disk file, a stream or a buffer (TElZipWriter.Add).</summary>
        public string InputPath { get { return FInputPath; } set { FInputPath = value ?? ""; } }
        public Stream InputStream { get { return FInputStream; } set { FInputStream = value; } }
        public byte[] InputData { get { return FInputData; } set { FInputData = value; } }
        public TElZipDosFileAttributes Attributes { get { return FAttributes; } }
        public TElZipUnixFileAttributes UnixAttributes { get { return FUnixAttributes; } }
        /// <summary>The host system of the "version made by" field: 0 MS-DOS, 3 Unix.</summary>
        public int FileAttributesCompatibility
        {
            get { return (int)(FVersionMadeBy >> 8); }
            set { FVersionMadeBy = (FVersionMadeBy & 0xFF) | ((uint)value << 8); }
        }
    }
}
