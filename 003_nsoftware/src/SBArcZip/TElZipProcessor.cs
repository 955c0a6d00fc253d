using System;
using System.IO;
using SBTypes;
using SBZipEntities;
using SBZipUtils;

namespace SBArcZip
{
    /// <summary>
    /// The central-directory digital signature record (0x05054B50: a 16-bit size and the signature bytes), absent from the
    /// first commit, written for TElZipProcessor.CentralDirectorySignature.
    /// </summary>
    public class TElZipCentralDirectorySignature : TElZipEntity
    {
        protected internal byte[] FCentralSignature;

        protected internal override void BodyLoaded()
        {
            int Size = (int)SBZipUtils.__Global.BufferToUINT16(FInputSpool, 0);
            FCentralSignature = new byte[Size];
            System.Buffer.BlockCopy(FInputSpool, 2, FCentralSignature, 0, Size);
            base.BodyLoaded();
        }

        public override void Load(object UserData)
        {
            base.Load(UserData);
            FBytesNeeded = 2;
        }

        public override void DataAvailable()
        {
            base.DataAvailable();
            if (FDataInSpool == FBytesNeeded)
            {
                if (FBytesNeeded == 2)
                    FBytesNeeded += SBZipUtils.__Global.BufferToUINT16(FInputSpool, 0);
                if (FBytesNeeded == FDataInSpool)
                    BodyLoaded();
            }
        }

        public byte[] CentralSignature { get { return FCentralSignature; } }
    }

    /// <summary>
    /// Walks a zip archive's structure for TElZipReader (absent from the first commit, written from the reader's calls):
    /// with UseCentralDirectory it finds the end-of-central-directory record at the end of the stream and reports each
    /// central file header (the reader then reads a local header on demand through ProcessLocalHeader); without it, it walks
    /// the local headers from the start, skipping each entry's data. Process does the whole walk; Processed is then true.
    /// Zip64 archives, split archives and compressed or encrypted central directories are not read ("not supported").
    /// </summary>
    public class TElZipProcessor : SBBaseClasses.TSBDisposableBase
    {
        const uint SigLocal = 0x04034B50;
        const uint SigCentral = 0x02014B50;
        const uint SigEnd = 0x06054B50;
        const uint SigDigital = 0x05054B50;

        protected internal Stream FStream;
        protected internal bool FProcessed;
        protected internal bool FUseCentralDirectory;
        protected internal TElZipEndOfCentralDirectory FEndOfCentralDir;
        protected internal TElZipArchiveExtraData FArchiveExtraData;
        protected internal TElZipCentralDirectorySignature FCentralDirectorySignature;

        public event TSBZipLocalFileHeaderLoadedEvent OnLocalFileHeaderLoaded;
        public event TSBZipCentralFileHeaderLoadedEvent OnCentralFileHeaderLoaded;
        public event TSBZipDataDescriptorLoadedEvent OnDataDescriptorLoaded;
        public event TSBZipFileDataEvent OnFileData;
        public event TNotifyEvent OnFileHeadersLoaded;
        public event TNotifyEvent OnCentralDirectoryFound;
        public event TSBZipCentralDirectoryProcessEvent OnProcessCentralDirectory;
        public event TNotifyEvent OnCentralDirectoryProcessed;
        public event TSBZipArchiveErrorEvent OnArchiveError;

        public override void Destroy()
        {
            object Tmp = FEndOfCentralDir;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            Tmp = FCentralDirectorySignature;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FEndOfCentralDir = null;
            FCentralDirectorySignature = null;
            FStream = null;
            base.Destroy();
        }

        /// <summary>Fills the entity's spool from the stream; the last chunk is marked when the stream ends.</summary>
        protected internal void ReadFromStream(object Sender, object UserData, ref byte[] Buffer, int Index, int NeededSize, ref int Written, ref bool Last)
        {
            Written = 0;
            while (Written < NeededSize)
            {
                int R = FStream.Read(Buffer, Index + Written, NeededSize - Written);
                if (R <= 0)
                    break;
                Written += R;
            }
            Last = Written < NeededSize;
        }

        protected internal void LoadEntity(TElZipEntity Entity)
        {
            Entity.OnRead = ReadFromStream;
            Entity.Load(null);
            while (!Entity.Loaded)
                Entity.DataAvailable();
        }

        protected internal bool ReadSignature(out uint Signature)
        {
            byte[] B = new byte[4];
            int Written = 0;
            bool Last = false;
            ReadFromStream(this, null, ref B, 0, 4, ref Written, ref Last);
            Signature = Written == 4 ? SBZipUtils.__Global.BufferToUINT32(B, 0) : 0;
            return Written == 4;
        }

        protected internal void RaiseStructureError(string Message)
        {
            bool TryContinue = false;
            if (OnArchiveError != null)
                OnArchiveError(this, 124934, Message, ref TryContinue);
            throw new EElZipFatalError(124934, Message);
        }

        /// <summary>The position of the end-of-central-directory record (searched back over the largest comment), or -1.</summary>
        protected internal long FindEndOfCentralDirectory()
        {
            long Len = FStream.Length;
            if (Len < 22)
                return -1;
            int Window = (int)Math.Min(Len, 22 + 65535);
            byte[] Tail = new byte[Window];
            FStream.Seek(Len - Window, SeekOrigin.Begin);
            int Got = 0;
            while (Got < Window)
            {
                int R = FStream.Read(Tail, Got, Window - Got);
                if (R <= 0)
                    break;
                Got += R;
            }
            for (int i = Got - 22; i >= 0; i--)
                if (SBZipUtils.__Global.BufferToUINT32(Tail, i) == SigEnd && i + 22 + SBZipUtils.__Global.BufferToUINT16(Tail, i + 20) <= Got)
                    return Len - Window + i;
            return -1;
        }

        public void Process(Stream Stream)
        {
            FStream = Stream;
            FProcessed = false;
            if (FUseCentralDirectory)
                ProcessCentralDirectory();
            else
                ProcessLocalHeaders();
            FProcessed = true;
        }

        protected internal void ProcessCentralDirectory()
        {
            long EndPos = FindEndOfCentralDirectory();
            if (EndPos < 0)
                RaiseStructureError("End of central directory not found");
            FStream.Seek(EndPos + 4, SeekOrigin.Begin);
            FEndOfCentralDir = new TElZipEndOfCentralDirectory();
            LoadEntity(FEndOfCentralDir);
            if (FEndOfCentralDir.EntriesCount == 0xFFFF || FEndOfCentralDir.CentralDirOffset == 0xFFFFFFFF
                || FEndOfCentralDir.DiskNumber != FEndOfCentralDir.CentralDirStartDisk)
                throw new EElZipFatalError(124932, "Zip64 and split archives are not supported");
            if ((long)FEndOfCentralDir.CentralDirOffset + FEndOfCentralDir.CentralDirSize > EndPos)
                RaiseStructureError("Invalid central directory offset");
            if (OnCentralDirectoryFound != null)
                OnCentralDirectoryFound(this);
            FStream.Seek(FEndOfCentralDir.CentralDirOffset, SeekOrigin.Begin);
            uint Sig;
            for (uint i = 0; i < FEndOfCentralDir.EntriesCount; i++)
            {
                if (!ReadSignature(out Sig) || Sig != SigCentral)
                    RaiseStructureError("Invalid central file header");
                TElZipCentralFileHeader Header = new TElZipCentralFileHeader();
                try
                {
                    LoadEntity(Header);
                    if (OnCentralFileHeaderLoaded != null)
                        OnCentralFileHeaderLoaded(this, Header);
                }
                finally
                {
                    Header.Dispose();
                }
            }
            if (ReadSignature(out Sig) && Sig == SigDigital)
            {
                FCentralDirectorySignature = new TElZipCentralDirectorySignature();
                LoadEntity(FCentralDirectorySignature);
            }
            if (OnCentralDirectoryProcessed != null)
                OnCentralDirectoryProcessed(this);
            if (OnFileHeadersLoaded != null)
                OnFileHeadersLoaded(this);
        }

        protected internal void ProcessLocalHeaders()
        {
            FStream.Seek(0, SeekOrigin.Begin);
            uint Sig;
            while (ReadSignature(out Sig) && Sig == SigLocal)
            {
                TElZipLocalFileHeader Header = new TElZipLocalFileHeader();
                try
                {
                    LoadEntity(Header);
                    Header.FDataOffset = (ulong)FStream.Position;
                    if (OnLocalFileHeaderLoaded != null)
                        OnLocalFileHeaderLoaded(this, Header);
                    if ((Header.GeneralBitFlag & 8) != 0)
                        throw new EElZipFatalError(124932, "Data descriptors are not supported without the central directory");
                    FStream.Seek((long)Header.FDataOffset + Header.CompressedSize, SeekOrigin.Begin);
                }
                finally
                {
                    Header.Dispose();
                }
            }
            if (OnFileHeadersLoaded != null)
                OnFileHeadersLoaded(this);
        }

        /// <summary>Nothing is left to read once Process has returned.</summary>
        public void DataAvailable()
        {
        }

        /// <summary>Reads the local header at the stream's position into Header; false when no local header is there.</summary>
        public bool ProcessLocalHeader(Stream Stream, ref TElZipLocalFileHeader Header)
        {
            Stream Saved = FStream;
            FStream = Stream;
            try
            {
                uint Sig;
                if (!ReadSignature(out Sig) || Sig != SigLocal)
                    return false;
                LoadEntity(Header);
                Header.FDataOffset = (ulong)Stream.Position;
                return true;
            }
            finally
            {
                FStream = Saved;
            }
        }

        public bool Processed { get { return FProcessed; } }
        public bool UseCentralDirectory { get { return FUseCentralDirectory; } set { FUseCentralDirectory = value; } }
        public TElZipEndOfCentralDirectory EndOfCentralDir { get { return FEndOfCentralDir; } }
        /// <summary>The Zip64 end-of-central-directory record: Zip64 archives are not read, so there is none.</summary>
        public TElZip64EndOfCentralDirectory Zip64EndOfCentralDir { get { return null; } }
        public TElZipArchiveExtraData ArchiveExtraData { get { return FArchiveExtraData; } }
        public TElZipCentralDirectorySignature CentralDirectorySignature { get { return FCentralDirectorySignature; } }
        public bool CentralDirectoryCompressed { get { return false; } }
        public bool CentralDirectoryEncrypted { get { return false; } }
    }
}
