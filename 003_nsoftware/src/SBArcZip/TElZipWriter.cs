using System;
using System.IO;
using SBArcBase;
using SBZipEntities;
using SBZipUtils;
using SBCustomFSAdapter;

namespace SBArcZip
{
    /// <summary>
    /// Writes zip archives (absent from the first commit, written from the archive engine's calls, Core/ArchiveWriter2.cs).
    /// Entries are added to the directory tree (from a disk file, a stream or a buffer, read only when the archive is
    /// written, after OnCompressionStart has had its say) and written by Compress: per entry a local header, the data
    /// (deflated through SBZlib as raw deflate, method 8, or stored, method 0) and a central header, then the
    /// end-of-central-directory record. Entries of an opened archive are kept and copied as they are. Encrypt gives
    /// traditional PKWARE encryption (TElZipOldStyleEncryptingUnit) or, with WinZipEncryption, WinZip AES (AE-2, method 99
    /// with the 0x9901 field); strong encryption raises "not supported", as do archives past the 4 GiB / 65535-entry limits.
    /// </summary>
    public class TElZipWriter : TElBaseArchive
    {
        protected internal uint FCompressionLevel = 6;
        protected internal uint FCompressionAlgorithm = 8;
        protected internal string FPassword = "";
        protected internal bool FEncrypt;
        protected internal bool FWinZipEncryption;
        protected internal bool FStrongEncryption;
        protected internal uint FWinZipAesKeySize;
        protected internal TElZipStrongEncryptionInfo FStrongEncryptionInfo = new TElZipStrongEncryptionInfo();
        protected internal string FFilenamesCharset = "";
        protected internal bool FNewArchive;
        protected internal string FFileName = "";
        protected internal TElZipProcessor FZipProcessor;
        protected internal TSBZipCompressionStartEvent FOnCompressionStart;
        protected internal TSBZipCompressionFinishedEvent FOnCompressionFinished;
        protected internal TSBZipProgressEvent FOnProgress;
        protected internal TSBZipPasswordNeededEvent FOnPasswordNeeded;
        protected internal TSBZipPrivateKeyNeededEvent FOnPrivateKeyNeeded;
        protected internal TSBZipUserActionNeededEvent FOnUserActionNeeded;

        public TElZipWriter(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
        {
            FDirectory = NewRoot();
        }

        public TElZipWriter() : this(null)
        {
        }

        TElZipArchiveDirectoryEntry NewRoot()
        {
            TElZipArchiveDirectoryEntry Root = new TElZipArchiveDirectoryEntry(this);
            Root.IsDirectory = true;
            return Root;
        }

        public override void Destroy()
        {
            Close();
            (FDirectory as IDisposable)?.Dispose();
            base.Destroy();
        }

        /// <summary>Starts an empty archive.</summary>
        public void CreateArchive()
        {
            Close();
            FNewArchive = true;
            FOpened = true;
        }

        /// <summary>Opens an archive to change: its entries are loaded from the central directory and kept.</summary>
        public override void Open(string FileName, bool ReadOnly)
        {
            Close();
            FWorkStream = new FileStream(FileName, FileMode.Open, ReadOnly ? FileAccess.Read : FileAccess.ReadWrite, FileShare.Read);
            FOwnStream = true;
            FFileName = FileName;
            FIsReadOnly = ReadOnly;
            LoadArchive();
        }

        public override void Open(Stream Stream)
        {
            Close();
            FWorkStream = Stream;
            FOwnStream = false;
            LoadArchive();
        }

        protected internal void LoadArchive()
        {
            FZipProcessor = new TElZipProcessor();
            FZipProcessor.UseCentralDirectory = true;
            FZipProcessor.OnCentralFileHeaderLoaded += delegate (object Sender, TElZipCentralFileHeader Header)
            {
                string Name = (Header.GeneralBitFlag & 0x800) != 0 ? System.Text.Encoding.UTF8.GetString(Header.FileName)
                    : SBChSConv.TPlConverter.GetCharsetEncoding(CharsetName()).GetString(Header.FileName);
                TElZipArchiveDirectoryEntry E = Directory.AddNewEntry(Name);
                if (E != null)
                {
                    E.LoadFromCentralFileHeader(Header);
                    E.FAlreadyCompressed = true;
                }
            };
            try
            {
                FZipProcessor.Process(FWorkStream);
            }
            catch (Exception)
            {
                Close();
                throw;
            }
            FNewArchive = false;
            FOpened = true;
        }

        string CharsetName()
        {
            return string.IsNullOrEmpty(FFilenamesCharset) ? SBZipUtils.__Global.OEMEncodingName() : FFilenamesCharset;
        }

        public override void Close()
        {
            Directory.Clear();
            object Tmp = FZipProcessor;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FZipProcessor = null;
            if (FOwnStream && FWorkStream != null)
                FWorkStream.Dispose();
            FWorkStream = null;
            FOwnStream = false;
            FOpened = false;
            FFileName = "";
        }

        /// <summary>The directory at Path (folders on the way are made too).</summary>
        public TElZipArchiveDirectoryEntry MakeDir(string Path)
        {
            TElZipArchiveDirectoryEntry E = Directory.EntryWithPath(Path);
            if (E != null)
            {
                if (!E.IsDirectory)
                    throw new EElZipError(124954, "Parent is not a directory");
                return E;
            }
            E = Directory.AddNewEntry(Path.TrimEnd('/', '\\') + "/");
            E.FIsEphemeralDirectory = false;
            E.FileDateModified = DateTime.Now;
            for (TElZipArchiveDirectoryEntry P = E.Parent; P != null && P.FIsEphemeralDirectory; P = P.Parent)
            {
                P.FIsEphemeralDirectory = false;
                P.FileDateModified = E.FileDateModified;
            }
            return E;
        }

        protected internal TElZipArchiveDirectoryEntry AddEntry(TElZipArchiveDirectoryEntry Dir, string Name)
        {
            if (Dir == null)
                Dir = Directory;
            TElZipArchiveDirectoryEntry Old = Dir.FindChild(Name);
            if (Old != null)
                throw new EElZipError(124953, "File already in archive");
            TElZipArchiveDirectoryEntry E = Dir.AddChild(Name, false);
            E.FCompressionMethod = FCompressionAlgorithm;
            E.FileDateModified = DateTime.Now;
            return E;
        }

        public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Dir, Stream Stream, string Name)
        {
            TElZipArchiveDirectoryEntry E = AddEntry(Dir, Name);
            E.InputStream = Stream;
            return E;
        }

        public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Dir, byte[] Buffer, int StartIndex, int Count, string Name)
        {
            TElZipArchiveDirectoryEntry E = AddEntry(Dir, Name);
            byte[] Data = new byte[Count];
            if (Count > 0)
                System.Buffer.BlockCopy(Buffer, StartIndex, Data, 0, Count);
            E.InputData = Data;
            E.FileSize = (ulong)Count;
            return E;
        }

        /// <summary>Adds the disk file under its own name.</summary>
        public TElZipArchiveDirectoryEntry Add(TElZipArchiveDirectoryEntry Dir, string FileName)
        {
            TElZipArchiveDirectoryEntry E = AddEntry(Dir, System.IO.Path.GetFileName(FileName));
            E.InputPath = FileName;
            FileInfo Info = new FileInfo(FileName);
            E.FileSize = (ulong)Info.Length;
            E.FileDateModified = Info.LastWriteTime;
            return E;
        }

        /// <summary>Removes the entry at Path (a directory with its contents).</summary>
        public void Remove(string Path)
        {
            TElZipArchiveDirectoryEntry E = Directory.EntryWithPath(Path);
            if (E == null)
                return;
            E.Parent.InternalRemoveEntry(E);
            E.Dispose();
        }

        /// <summary>Writes the archive back to the file it was opened from.</summary>
        public void Compress()
        {
            if (FFileName.Length == 0)
                throw new EElZipError(124930, "No output stream");
            MemoryStream Output = new MemoryStream();
            Compress(Output);
            string Name = FFileName;
            FWorkStream.Dispose();
            FWorkStream = null;
            File.WriteAllBytes(Name, Output.ToArray());
            FWorkStream = new FileStream(Name, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            FFileName = Name;
        }

        public void Compress(string FileName)
        {
            using (FileStream Output = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                Compress(Output);
        }

        public void Compress(Stream Output)
        {
            if (!FOpened)
                throw new EElZipError(124952, "Archive not opened");
            if (FEncrypt && FStrongEncryption)
                throw new EElZipFatalError(124932, "Strong encryption is not supported");
            SBLists.ArrayList Central = new SBLists.ArrayList();
            long Start = Output.CanSeek ? Output.Position : 0;
            PositionedWriter W = new PositionedWriter(Output);
            try
            {
                long OverallTotal = 0, Overall = 0;
                CountTotal(Directory, ref OverallTotal);
                WriteTree(Directory, W, Central, ref Overall, OverallTotal);
                long CentralStart = W.Position;
                for (int i = 0; i < Central.Count; i++)
                {
                    TElZipCentralFileHeader H = Central[i] as TElZipCentralFileHeader;
                    H.OnWrite = W.Write;
                    H.Save(null);
                }
                long CentralSize = W.Position - CentralStart;
                if (Central.Count > 0xFFFF || W.Position > 0xFFFFFFFFL)
                    throw new EElZipFatalError(124932, "Zip64 archives are not supported");
                using (TElZipEndOfCentralDirectory End = new TElZipEndOfCentralDirectory())
                {
                    End.EntriesOnDiskCount = (uint)Central.Count;
                    End.EntriesCount = (uint)Central.Count;
                    End.CentralDirSize = (uint)CentralSize;
                    End.CentralDirOffset = (uint)CentralStart;
                    End.OnWrite = W.Write;
                    End.Save(null);
                }
            }
            finally
            {
                for (int i = 0; i < Central.Count; i++)
                    (Central[i] as IDisposable).Dispose();
            }
        }

        /// <summary>Counts positions from where the output started, so offsets are right on streams that cannot seek.</summary>
        protected internal class PositionedWriter
        {
            readonly Stream FOutput;
            public long Position;

            public PositionedWriter(Stream Output) { FOutput = Output; }

            public void Write(object Sender, object UserData, byte[] Buffer, int Index, int Size)
            {
                FOutput.Write(Buffer, Index, Size);
                Position += Size;
            }
        }

        void CountTotal(TElZipArchiveDirectoryEntry Dir, ref long Total)
        {
            for (int i = 0; i < Dir.EntriesCount; i++)
            {
                TElZipArchiveDirectoryEntry E = Dir[i];
                if (E.IsDirectory)
                    CountTotal(E, ref Total);
                else
                    Total += (long)E.FileSize;
            }
        }

        void WriteTree(TElZipArchiveDirectoryEntry Dir, PositionedWriter W, SBLists.ArrayList Central, ref long Overall, long OverallTotal)
        {
            for (int i = 0; i < Dir.EntriesCount; i++)
            {
                TElZipArchiveDirectoryEntry E = Dir[i];
                if (!E.IsDirectory || !E.FIsEphemeralDirectory)
                    WriteEntry(E, W, Central, ref Overall, OverallTotal);
                if (E.IsDirectory)
                    WriteTree(E, W, Central, ref Overall, OverallTotal);
            }
        }

        byte[] NameBytes(TElZipArchiveDirectoryEntry E, out bool Utf8)
        {
            string Name = E.Path + (E.IsDirectory ? "/" : "");
            System.Text.Encoding Oem = SBChSConv.TPlConverter.GetCharsetEncoding(CharsetName());
            byte[] B = Oem.GetBytes(Name);
            Utf8 = Oem.GetString(B) != Name;
            return Utf8 ? System.Text.Encoding.UTF8.GetBytes(Name) : B;
        }

        /// <summary>The entry's uncompressed data: from the stream, the buffer or the disk file it was added from.</summary>
        byte[] ReadInput(TElZipArchiveDirectoryEntry E)
        {
            if (E.InputStream != null)
            {
                MemoryStream M = new MemoryStream();
                E.InputStream.CopyTo(M);
                return M.ToArray();
            }
            if (E.InputData != null)
                return E.InputData;
            if (!string.IsNullOrEmpty(E.InputPath))
                return File.ReadAllBytes(E.InputPath);
            return new byte[0];
        }

        byte[] Deflate(byte[] Data)
        {
            SBZlib.TZlibContext Ctx = new SBZlib.TZlibContext();
            SBZlib.__Global.InitializeCompressionEx(ref Ctx, (int)FCompressionLevel, -15);
            byte[] Buf = new byte[Data.Length + 64];
            uint Size = (uint)Buf.Length;
            MemoryStream M = new MemoryStream();
            SBZlib.__Global.CompressEx(ref Ctx, Data, (uint)Data.Length, ref Buf, ref Size, false);
            M.Write(Buf, 0, (int)Size);
            Size = (uint)Buf.Length;
            SBZlib.__Global.FinalizeCompressionEx(ref Ctx, ref Buf, ref Size);
            M.Write(Buf, 0, (int)Size);
            return M.ToArray();
        }

        /// <summary>The packed data encrypted: WinZip AES gives salt, verifier, data and MAC; traditional gives the 12-byte header and data.</summary>
        byte[] EncryptData(TElZipArchiveDirectoryEntry E, byte[] Packed)
        {
            if (FWinZipEncryption)
            {
                uint Bits = FWinZipAesKeySize == 0 ? 256 : FWinZipAesKeySize;
                if (Bits != 128 && Bits != 192 && Bits != 256)
                    throw new EElZipFatalError(124944, "Invalid encryption algorithm");
                E.FWinZipAesVersion = 2;
                E.FWinZipAesStrength = (byte)(Bits / 64 - 1);
                byte[] Salt = new byte[Bits / 16], Data = (byte[])Packed.Clone();
                SBRandom.__Global.SBRndGenerate(Salt, 0, Salt.Length);
                TElZipWinZipAesCipher Cipher = new TElZipWinZipAesCipher(FPassword, Salt);
                Cipher.Process(Data, 0, Data.Length, true);
                return SBBufferUtils.__Global.SBConcatArrays(Salt, Cipher.Verifier, Data, Cipher.Mac());
            }
            MemoryStream M = new MemoryStream();
            using (TElZipOldStyleEncryptingUnit Unit = new TElZipOldStyleEncryptingUnit())
            {
                Unit.Password = FPassword;
                Unit.ProcessingEntry = E;
                Unit.OutputStream = M;
                Unit.InitializeProcessing();
                int Size = Packed.Length;
                Unit.ProcessBlock(Packed, 0, ref Size);
                Unit.FinalizeProcessing();
            }
            return M.ToArray();
        }

        void AddWinZipAesField(TElZipEntityExtensions Extensions, TElZipArchiveDirectoryEntry E)
        {
            if (!E.WinZipEncryption)
                return;
            Extensions.AddExtension(0x9901);
            Extensions.WinZipAesInfo.Version = E.FWinZipAesVersion;
            Extensions.WinZipAesInfo.KeyStrength = E.FWinZipAesStrength;
            Extensions.WinZipAesInfo.ActualCompressionMethod = E.FCompressionMethod;
        }

        void WriteEntry(TElZipArchiveDirectoryEntry E, PositionedWriter W, SBLists.ArrayList Central, ref long Overall, long OverallTotal)
        {
            byte[] Packed;
            if (E.IsDirectory)
            {
                Packed = new byte[0];
                E.FCompressionMethod = 0;
                E.FCRC32 = 0;
                E.FileSize = 0;
            }
            else if (E.FAlreadyCompressed && FWorkStream != null)
            {
                FWorkStream.Seek((long)E.LocalHeaderOffset, SeekOrigin.Begin);
                TElZipLocalFileHeader Old = new TElZipLocalFileHeader();
                try
                {
                    if (!FZipProcessor.ProcessLocalHeader(FWorkStream, ref Old))
                        throw new EElZipFatalError(124934, "Invalid local file header");
                }
                finally
                {
                    FWorkStream.Seek((long)Old.FDataOffset, SeekOrigin.Begin);
                    Old.Dispose();
                }
                Packed = new byte[E.CompressedSize];
                int Got = 0;
                while (Got < Packed.Length)
                {
                    int R = FWorkStream.Read(Packed, Got, Packed.Length - Got);
                    if (R <= 0)
                        throw new EElZipFatalError(124934, "Unexpected end of archive");
                    Got += R;
                }
            }
            else
            {
                bool DoCompress = true;
                if (FOnCompressionStart != null)
                    FOnCompressionStart(this, E, ref DoCompress);
                if (!DoCompress)
                    return;
                byte[] Data = ReadInput(E);
                E.FileSize = (ulong)Data.Length;
                E.FCRC32 = SBCRC.__Global.CRC32(Data, 0, Data.Length, 0);
                if (FCompressionAlgorithm == 8 && FCompressionLevel > 0)
                {
                    Packed = Deflate(Data);
                    E.FCompressionMethod = 8;
                }
                else
                {
                    Packed = Data;
                    E.FCompressionMethod = 0;
                }
                E.FGeneralBitFlag = FEncrypt ? 1u : 0u;
                E.FWinZipAesVersion = 0;
                if (FEncrypt)
                    Packed = EncryptData(E, Packed);
            }
            if ((ulong)Packed.Length > 0xFFFFFFFFUL || E.FileSize > 0xFFFFFFFFUL || W.Position > 0xFFFFFFFFL)
                throw new EElZipFatalError(124932, "Zip64 archives are not supported");
            E.CompressedSize = (ulong)Packed.Length;
            bool Utf8;
            byte[] Name = NameBytes(E, out Utf8);
            uint Flags = (Utf8 ? 0x800u : 0u) | (E.IsDirectory ? 0 : E.FGeneralBitFlag & 1);
            uint Version = E.WinZipEncryption ? 51u : E.IsDirectory || E.FCompressionMethod == 0 && Flags % 2 == 0 ? 10u : 20u;
            uint Method = E.WinZipEncryption ? 99u : E.FCompressionMethod, Crc = E.WinZipEncryptionVersion > 1 ? 0 : E.FCRC32;
            long HeaderOffset = W.Position;
            using (TElZipLocalFileHeader L = new TElZipLocalFileHeader())
            {
                L.VersionToExtract = Version;
                L.GeneralBitFlag = Flags;
                L.CompressionMethod = Method;
                L.LastModFileTime = E.Attributes.RawLastModTime;
                L.LastModFileDate = E.Attributes.RawLastModDate;
                L.CRC32 = Crc;
                AddWinZipAesField(L.Extensions, E);
                L.CompressedSize = (uint)Packed.Length;
                L.OriginalSize = (uint)E.FileSize;
                L.FileName = Name;
                L.OnWrite = W.Write;
                L.Save(null);
            }
            W.Write(this, null, Packed, 0, Packed.Length);
            TElZipCentralFileHeader C = new TElZipCentralFileHeader();
            C.VersionMadeBy = E.FVersionMadeBy;
            C.VersionToExtract = Version;
            C.GeneralBitFlag = Flags;
            C.CompressionMethod = Method;
            C.LastModFileTime = E.Attributes.RawLastModTime;
            C.LastModFileDate = E.Attributes.RawLastModDate;
            C.CRC32 = Crc;
            AddWinZipAesField(C.Extensions, E);
            C.CompressedSize = (uint)Packed.Length;
            C.OriginalSize = (uint)E.FileSize;
            C.ExternalFileAttributes = (E.FileAttributesCompatibility == 3 ? E.UnixAttributes.RawAttributes & 0xFFFF0000u : 0u)
                | (E.IsDirectory ? 0x10u : 0u) | E.Attributes.RawAttributes;
            C.LocalHeaderOffset = (uint)HeaderOffset;
            C.FileName = Name;
            Central.Add(C);
            if (!E.IsDirectory)
            {
                Overall += (long)E.FileSize;
                bool Cancel = false;
                if (FOnProgress != null)
                    FOnProgress(this, (long)E.FileSize, (long)E.FileSize, Overall, OverallTotal, ref Cancel);
                if (Cancel)
                    throw new EElZipOperationCancelledError(124968, "Synchronous operation has been cancelled");
                if (FOnCompressionFinished != null)
                    FOnCompressionFinished(this, E);
            }
        }

        public new TElZipArchiveDirectoryEntry Directory { get { return FDirectory as TElZipArchiveDirectoryEntry; } }
        public uint CompressionLevel { get { return FCompressionLevel; } set { FCompressionLevel = value; } }
        public uint CompressionAlgorithm { get { return FCompressionAlgorithm; } set { FCompressionAlgorithm = value; } }
        public string Password { get { return FPassword; } set { FPassword = value ?? ""; } }
        public bool Encrypt { get { return FEncrypt; } set { FEncrypt = value; } }
        public bool WinZipEncryption { get { return FWinZipEncryption; } set { FWinZipEncryption = value; } }
        public bool StrongEncryption { get { return FStrongEncryption; } set { FStrongEncryption = value; } }
        public uint WinZipAesKeySize { get { return FWinZipAesKeySize; } set { FWinZipAesKeySize = value; } }
        public TElZipStrongEncryptionInfo StrongEncryptionInfo { get { return FStrongEncryptionInfo; } }
        public string FilenamesCharset { get { return FFilenamesCharset; } set { FFilenamesCharset = value ?? ""; } }
        /// <summary>Whether the archive was made by CreateArchive (not opened from a file or stream).</summary>
        public bool NewArchive { get { return FNewArchive; } }

        public event TSBZipCompressionStartEvent OnCompressionStart { add { FOnCompressionStart += value; } remove { FOnCompressionStart -= value; } }
        public event TSBZipCompressionFinishedEvent OnCompressionFinished { add { FOnCompressionFinished += value; } remove { FOnCompressionFinished -= value; } }
        public new event TSBZipProgressEvent OnProgress { add { FOnProgress += value; } remove { FOnProgress -= value; } }
        public event TSBZipPasswordNeededEvent OnPasswordNeeded { add { FOnPasswordNeeded += value; } remove { FOnPasswordNeeded -= value; } }
        public event TSBZipPrivateKeyNeededEvent OnPrivateKeyNeeded { add { FOnPrivateKeyNeeded += value; } remove { FOnPrivateKeyNeeded -= value; } }
        public event TSBZipUserActionNeededEvent OnUserActionNeeded { add { FOnUserActionNeeded += value; } remove { FOnUserActionNeeded -= value; } }
    }
}
