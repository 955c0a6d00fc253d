using System;
using SBArcBase;
using SBZipUtils;

namespace SBArcZip
{
    /// <summary>
    /// The zip processing units (absent from the first commit, written from TElZipReader's calls): a unit of the chain the
    /// reader builds per entry, knowing the entry it processes; CRC32 is the CRC-32 of what the unit handed on.
    /// </summary>
    public class TElZipProcessingUnit : TElArcProcessingUnit
    {
        protected internal TElZipArchiveDirectoryEntry FProcessingEntry;
        protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
        protected internal uint FCRC32;

        protected internal override void DoOutputData(byte[] Buffer, int Index, int Size)
        {
            FCRC32 = SBCRC.__Global.CRC32(Buffer, Index, Size, FCRC32);
            base.DoOutputData(Buffer, Index, Size);
        }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            FCRC32 = 0;
        }

        public TElZipArchiveDirectoryEntry ProcessingEntry
        {
            get { return FProcessingEntry; }
            set { FProcessingEntry = value; }
        }

        public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
        {
            get { return FCryptoProviderManager; }
            set { FCryptoProviderManager = value; }
        }

        public uint CRC32
        {
            get { return FCRC32; }
        }
    }

    /// <summary>Method 0: the data is handed on as it is.</summary>
    public class TElZipStoredProcessingUnit : TElZipProcessingUnit
    {
        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            FProcessedData += (ulong)Size;
            if (Size > 0)
                DoOutputData(Buffer, Index, Size);
        }
    }

    /// <summary>Methods 8 (deflate, inflated through SBZlib as raw deflate) and 9 (Deflate64: not supported).</summary>
    public class TElZipDeflateDecompressingUnit : TElZipProcessingUnit
    {
        protected internal bool FDeflate64;
        protected internal SBZlib.TZlibContext FCtx;
        protected internal bool FCtxActive;

        protected internal bool ZlibOutput(byte[] Buffer, int Size, object Param)
        {
            DoOutputData(Buffer, 0, Size);
            return true;
        }

        public override void InitializeProcessing()
        {
            if (FDeflate64)
                throw new EElZipFatalError(124933, "Compression algorithm is not supported");
            base.InitializeProcessing();
            SBZlib.__Global.InitializeDecompressionEx(ref FCtx, false);
            FCtxActive = true;
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            FProcessedData += (ulong)Size;
            if (Size <= 0)
                return;
            byte[] Data = Buffer;
            if (Index != 0)
            {
                Data = new byte[Size];
                System.Buffer.BlockCopy(Buffer, Index, Data, 0, Size);
            }
            SBZlib.__Global.DecompressEx(ref FCtx, Data, (uint)Size, ZlibOutput, null);
        }

        public override void FinalizeProcessing()
        {
            if (FCtxActive)
            {
                FCtxActive = false;
                SBZlib.__Global.FinalizeDecompressionEx(ref FCtx);
            }
            base.FinalizeProcessing();
        }

        public override void Destroy()
        {
            if (FCtxActive)
            {
                FCtxActive = false;
                SBZlib.__Global.FinalizeDecompressionEx(ref FCtx);
            }
            base.Destroy();
        }

        public bool Deflate64
        {
            get { return FDeflate64; }
            set { FDeflate64 = value; }
        }
    }

    /// <summary>
    /// Minimal declarations of the units whose algorithms are absent from the first commit (BZip2 and LZMA decompression,
    /// WinZip AES, strong encryption and traditional decryption, strong-encryption hashing): the settings the reader passes
    /// are held, and starting the unit raises "not supported".
    /// </summary>
    public class TElZipUnsupportedUnit : TElZipProcessingUnit
    {
        protected internal string FPassword = "";
        protected internal TSBZipPasswordNeededEvent FOnPasswordNeeded;

        protected internal virtual string UnitName() { return "This archive method"; }
        protected internal virtual int ErrorCode() { return 124932; }

        public override void InitializeProcessing()
        {
            throw new EElZipFatalError(ErrorCode(), UnitName() + " is not supported");
        }

        public string Password { get { return FPassword; } set { FPassword = value; } }
        public TSBZipPasswordNeededEvent OnPasswordNeeded { get { return FOnPasswordNeeded; } set { FOnPasswordNeeded = value; } }
    }

    public class TElZipBZip2DecompressingUnit : TElZipUnsupportedUnit
    {
        protected internal override string UnitName() { return "BZip2 compression"; }
        protected internal override int ErrorCode() { return 124933; }
    }

    public class TElZipLzmaDecompressingUnit : TElZipUnsupportedUnit
    {
        protected internal override string UnitName() { return "LZMA compression"; }
        protected internal override int ErrorCode() { return 124933; }
    }

    public class TElZipWinZipAesDecryptingUnit : TElZipUnsupportedUnit
    {
        protected internal override string UnitName() { return "WinZip AES encryption"; }
    }

    public class TElZipOldStyleDecryptingUnit : TElZipUnsupportedUnit
    {
        protected internal override string UnitName() { return "Traditional zip encryption"; }
        public bool IgnorePasswordCheck { get; set; }
        public bool TryAltPasswordEncoding { get; set; }
    }

    public class TElZipStrongEncryptionDecryptingUnit : TElZipUnsupportedUnit
    {
        protected internal override string UnitName() { return "Strong encryption"; }
        public uint FileCRC32 { get; set; }
        public long FileSize { get; set; }
        public TSBZipPrivateKeyNeededEvent OnPrivateKeyNeeded { get; set; }
    }

    public class TElZipStrongEncryptionHashingUnit : TElZipUnsupportedUnit
    {
        protected internal override string UnitName() { return "Signed entry hashing"; }
        public uint HashAlgorithm { get; set; }
    }
}
