using System;

namespace SBZipEntities
{
    /// <summary>
    /// The local file header (absent from the first commit, written from the archive units' calls, in the pattern of the
    /// first-commit central header): signature 0x04034B50, 26 fixed bytes, the file name and the extra field.
    /// </summary>
    public class TElZipLocalFileHeader : TElZipEntity
    {
        protected internal uint FVersionToExtract;
        protected internal uint FGeneralBitFlag;
        protected internal uint FCompressionMethod;
        protected internal uint FLastModFileTime;
        protected internal uint FLastModFileDate;
        protected internal uint FCRC32;
        protected internal uint FCompressedSize;
        protected internal uint FOriginalSize;
        protected internal byte[] FFileName;
        protected internal byte[] FExtraField;
        protected internal TElZipEntityExtensions FExtensions;
        /// <summary>Where the entry's data starts: the archive position after the loaded header (set by the reader's processor).</summary>
        protected internal ulong FDataOffset;

        protected internal override uint GetBodySize()
        {
            FExtraField = FExtensions.Save();
            return (uint)(26 + SBUtils.__Global.Length(FFileName) + SBUtils.__Global.Length(FExtraField));
        }

        protected internal override void BodyLoaded()
        {
            FVersionToExtract = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 0);
            FGeneralBitFlag = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 2);
            FCompressionMethod = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 4);
            FLastModFileTime = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 6);
            FLastModFileDate = SBZipUtils.__Global.BufferToUINT16(FInputSpool, 8);
            FCRC32 = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 10);
            FCompressedSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 14);
            FOriginalSize = SBZipUtils.__Global.BufferToUINT32(FInputSpool, 18);
            int NameLen = (int)SBZipUtils.__Global.BufferToUINT16(FInputSpool, 22);
            int ExtraLen = (int)SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24);
            SBUtils.__Global.SetLength(ref FFileName, NameLen);
            SBUtils.__Global.SetLength(ref FExtraField, ExtraLen);
            SBBufferUtils.__Global.SBMove(FInputSpool, 26, FFileName, 0, NameLen);
            SBBufferUtils.__Global.SBMove(FInputSpool, 26 + NameLen, FExtraField, 0, ExtraLen);
            FExtensions.LoadFromBuffer(FExtraField, 0, ExtraLen);
            base.BodyLoaded();
        }

        public TElZipLocalFileHeader() : base()
        {
            FVersionToExtract = 20;
            FExtensions = new TElZipEntityExtensions();
            FExtensions.Owner = this;
        }

        public override void Destroy()
        {
            object Tmp = FExtensions;
            SBUtils.__Global.FreeAndNil(ref Tmp);
            FExtensions = null;
            SBUtils.__Global.ReleaseArrays(ref FFileName, ref FExtraField);
            base.Destroy();
        }

        public override void Assign(TElZipEntity Source)
        {
            base.Assign(Source);
            TElZipLocalFileHeader H = Source as TElZipLocalFileHeader;
            if (H == null)
                throw new SBZipUtils.EElZipError("Invalid type cast");
            FVersionToExtract = H.FVersionToExtract;
            FGeneralBitFlag = H.FGeneralBitFlag;
            FCompressionMethod = H.FCompressionMethod;
            FLastModFileTime = H.FLastModFileTime;
            FLastModFileDate = H.FLastModFileDate;
            FCRC32 = H.FCRC32;
            FCompressedSize = H.FCompressedSize;
            FOriginalSize = H.FOriginalSize;
            FFileName = SBBufferUtils.__Global.CloneArray(H.FFileName);
            FExtraField = SBBufferUtils.__Global.CloneArray(H.FExtraField);
            FExtensions.Assign(H.FExtensions);
        }

        public override void Load(object UserData)
        {
            base.Load(UserData);
            FBytesNeeded = 26;
        }

        public override void Save(object UserData)
        {
            FExtraField = FExtensions.Save();
            int NameLen = SBUtils.__Global.Length(FFileName);
            int ExtraLen = SBUtils.__Global.Length(FExtraField);
            SBUtils.__Global.SetLength(ref FInputSpool, 30 + NameLen + ExtraLen);
            SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 0, 0x04034B50);
            SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 4, FVersionToExtract);
            SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 6, FGeneralBitFlag);
            SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 8, FCompressionMethod);
            SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 10, FLastModFileTime);
            SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 12, FLastModFileDate);
            SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 14, FCRC32);
            SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 18, FCompressedSize);
            SBZipUtils.__Global.UINT32ToBuffer(ref FInputSpool, 22, FOriginalSize);
            SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 26, (uint)NameLen);
            SBZipUtils.__Global.UINT16ToBuffer(ref FInputSpool, 28, (uint)ExtraLen);
            SBBufferUtils.__Global.SBMove(FFileName, 0, FInputSpool, 30, NameLen);
            SBBufferUtils.__Global.SBMove(FExtraField, 0, FInputSpool, 30 + NameLen, ExtraLen);
            DoWrite(FInputSpool, 0, SBUtils.__Global.Length(FInputSpool));
            SBUtils.__Global.SetLength(ref FInputSpool, 0);
        }

        public override void DataAvailable()
        {
            base.DataAvailable();
            if (FDataInSpool == FBytesNeeded)
            {
                if (FBytesNeeded == 26)
                    FBytesNeeded += SBZipUtils.__Global.BufferToUINT16(FInputSpool, 22) + SBZipUtils.__Global.BufferToUINT16(FInputSpool, 24);
                if (FBytesNeeded == FDataInSpool)
                    BodyLoaded();
            }
        }

        public uint VersionToExtract { get { return FVersionToExtract; } set { FVersionToExtract = value; } }
        public uint GeneralBitFlag { get { return FGeneralBitFlag; } set { FGeneralBitFlag = value; } }
        public uint CompressionMethod { get { return FCompressionMethod; } set { FCompressionMethod = value; } }
        public uint LastModFileTime { get { return FLastModFileTime; } set { FLastModFileTime = value; } }
        public uint LastModFileDate { get { return FLastModFileDate; } set { FLastModFileDate = value; } }
        public uint CRC32 { get { return FCRC32; } set { FCRC32 = value; } }
        public uint CompressedSize { get { return FCompressedSize; } set { FCompressedSize = value; } }
        public uint OriginalSize { get { return FOriginalSize; } set { FOriginalSize = value; } }
        public byte[] FileName { get { return FFileName; } set { FFileName = SBBufferUtils.__Global.CloneArray(value); } }
        public TElZipEntityExtensions Extensions { get { return FExtensions; } }
    }
}
