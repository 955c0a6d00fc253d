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

    /// <summary>A unit that needs a password: FindPassword takes the one that Check accepts.</summary>
    public class TElZipPasswordUnit : TElZipProcessingUnit
    {
        protected internal string FPassword = "";
        protected internal TSBZipPasswordNeededEvent FOnPasswordNeeded;

        /// <summary>
        /// Asks OnPasswordNeeded (the reader offers its last good password, then Password, then its own handler) or, without
        /// a handler, takes Password; a cancelled or repeated answer raises "Invalid password".
        /// </summary>
        protected internal string FindPassword(Predicate<string> Check)
        {
            for (string P = null; ; )
            {
                string N = P ?? FPassword;
                bool Cancel = false;
                if (FOnPasswordNeeded != null)
                    FOnPasswordNeeded(this, FProcessingEntry, ref N, ref Cancel);
                if (Cancel || N == P)
                    throw new EElZipFatalError(124937, "Invalid password");
                if (Check(N))
                    return N;
                P = N;
            }
        }

        public string Password { get { return FPassword; } set { FPassword = value; } }
        public TSBZipPasswordNeededEvent OnPasswordNeeded { get { return FOnPasswordNeeded; } set { FOnPasswordNeeded = value; } }
    }

    /// <summary>
    /// Minimal declarations of the units whose algorithms are absent from the first commit (BZip2 and LZMA decompression,
    /// strong encryption and decryption, strong-encryption hashing): the settings the reader passes are held, and starting
    /// the unit raises "not supported".
    /// </summary>
    public class TElZipUnsupportedUnit : TElZipPasswordUnit
    {
        protected internal virtual string UnitName() { return "This archive method"; }
        protected internal virtual int ErrorCode() { return 124932; }

        public override void InitializeProcessing()
        {
            throw new EElZipFatalError(ErrorCode(), UnitName() + " is not supported");
        }
    }

    /// <summary>The base of the strong-encryption encrypting unit (SBElZipUnits.cs): its key derivation and ciphers raise "not supported".</summary>
    public class TElZipStrongEncryptionBaseUnit : TElZipPasswordUnit
    {
        protected internal byte[] DeriveKey(byte[] Data, int KeySize)
        {
            throw new EElZipFatalError(124932, "Strong encryption is not supported");
        }

        protected internal SBSymmetricCrypto.TElSymmetricCrypto ZipCipherInstance(uint Algorithm)
        {
            throw new EElZipFatalError(124932, "Strong encryption is not supported");
        }
    }

    /// <summary>
    /// WinZip AES (AE-1/AE-2): the keys come from PBKDF2-HMAC-SHA1 (1000 rounds) over the salt (8, 12 or 16 bytes for
    /// AES-128/192/256): the AES key, the HMAC key, then a 2-byte password verifier. Data is AES in CTR mode with a
    /// little-endian counter from 1; the MAC is the first 10 bytes of HMAC-SHA1 over the encrypted data.
    /// </summary>
    public class TElZipWinZipAesCipher
    {
        SBSymmetricCrypto.TElSymmetricCrypto FAes;
        SBHashFunction.TElHashFunction FMac;
        byte[] FCounter = new byte[16], FStream = new byte[16];
        int FPos = 16;
        public byte[] Verifier;

        public TElZipWinZipAesCipher(string Password, byte[] Salt)
        {
            int L = Salt.Length * 2;
            SBPKCS5.TElPKCS5PBE Kdf = new SBPKCS5.TElPKCS5PBE(SBConstants.__Global.SB_ALGORITHM_CNT_AES256, SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA1);
            Kdf.Salt = Salt;
            Kdf.IterationCount = 1000;
            byte[] K = Kdf.DeriveKey(SBUtils.__Global.BytesOfString(Password), (2 * L + 2) * 8);
            FAes = new SBSymmetricCrypto.TElSymmetricCrypto(SBConstants.__Global.SB_ALGORITHM_CNT_AES128 + L / 8 - 2, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmECB, null, null);
            FAes.KeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null) { Key = SBBufferUtils.__Global.CloneArray(K, 0, L) };
            FAes.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
            SBHashFunction.TElHMACKeyMaterial MacKey = new SBHashFunction.TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
            MacKey.Key = SBBufferUtils.__Global.CloneArray(K, L, L);
            FMac = new SBHashFunction.TElHashFunction(SBConstants.ConstantGroups.SB_ALGORITHM_MAC_HMAC_SHA1, MacKey);
            Verifier = SBBufferUtils.__Global.CloneArray(K, 2 * L, 2);
        }

        /// <summary>Encrypts or decrypts in place.</summary>
        public void Process(byte[] Buffer, int Index, int Size, bool Encrypt)
        {
            if (!Encrypt)
                FMac.Update(Buffer, Index, Size);
            for (int i = Index; i < Index + Size; i++)
            {
                if (FPos == 16)
                {
                    for (int j = 0; j < 16 && ++FCounter[j] == 0; j++) ;
                    int N = 16;
                    FAes.Encrypt(FCounter, 0, 16, ref FStream, 0, ref N);
                    FPos = 0;
                }
                Buffer[i] ^= FStream[FPos++];
            }
            if (Encrypt)
                FMac.Update(Buffer, Index, Size);
        }

        public byte[] Mac()
        {
            return SBBufferUtils.__Global.CloneArray(FMac.Finish(), 0, 10);
        }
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

    /// <summary>WinZip AES: salt and verifier, the encrypted data, then the 10-byte MAC, checked when the entry ends.</summary>
    public class TElZipWinZipAesDecryptingUnit : TElZipPasswordUnit
    {
        protected internal TElZipWinZipAesCipher FCipher;
        protected internal byte[] FPending;

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            FCipher = null;
            FPending = new byte[0];
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            FProcessedData += (ulong)Size;
            byte[] Data = SBBufferUtils.__Global.SBConcatArrays(FPending, SBBufferUtils.__Global.CloneArray(Buffer, Index, Size));
            int SaltLen = (int)FProcessingEntry.WinZipAesKeySize / 16, Start = 0;
            if (FCipher == null)
            {
                if (Data.Length < SaltLen + 2)
                {
                    FPending = Data;
                    return;
                }
                byte[] Salt = SBBufferUtils.__Global.CloneArray(Data, 0, SaltLen);
                FindPassword(P => { FCipher = new TElZipWinZipAesCipher(P, Salt); return FCipher.Verifier[0] == Data[SaltLen] && FCipher.Verifier[1] == Data[SaltLen + 1]; });
                Start = SaltLen + 2;
            }
            int Count = Math.Max(0, Data.Length - Start - 10);
            FPending = SBBufferUtils.__Global.CloneArray(Data, Start + Count, Data.Length - Start - Count);
            FCipher.Process(Data, Start, Count, false);
            if (Count > 0)
                DoOutputData(Data, Start, Count);
        }

        public override void FinalizeProcessing()
        {
            if (FCipher == null || !SBBufferUtils.__Global.CompareMem(FCipher.Mac(), FPending))
                throw new EElZipFatalError(124934, "WinZip AES authentication failed");
            base.FinalizeProcessing();
        }
    }

    /// <summary>Traditional PKWARE decryption: the 12-byte header decrypts to a last byte equal to the CRC's top byte (the time's with bit 3 set).</summary>
    public class TElZipOldStyleDecryptingUnit : TElZipPasswordUnit
    {
        protected internal TSBZIPEncryptionContext FCtx;
        protected internal byte[] FHeader;
        public bool IgnorePasswordCheck { get; set; }
        public bool TryAltPasswordEncoding { get; set; }

        public override void InitializeProcessing()
        {
            base.InitializeProcessing();
            FHeader = new byte[0];
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            FProcessedData += (ulong)Size;
            if (FHeader.Length < 12)
            {
                int N = Math.Min(12 - FHeader.Length, Size);
                FHeader = SBBufferUtils.__Global.SBConcatArrays(FHeader, SBBufferUtils.__Global.CloneArray(Buffer, Index, N));
                Index += N;
                Size -= N;
                if (FHeader.Length < 12)
                    return;
                byte Check = (byte)((FProcessingEntry.GeneralBitFlag & 8) != 0 ? FProcessingEntry.Attributes.RawLastModTime >> 8 : FProcessingEntry.CRC32 >> 24);
                byte[] H = new byte[12];
                Predicate<string> Try = P =>
                {
                    SBZipUtils.__Global.ZipInitializeEncryption(ref FCtx);
                    byte[] Key = SBUtils.__Global.BytesOfString(P);
                    SBZipUtils.__Global.ZipUpdateKeys(ref FCtx, Key, 0, Key.Length);
                    SBZipUtils.__Global.ZipDecrypt(ref FCtx, FHeader, 0, 12, H, 0);
                    return H[11] == Check;
                };
                if (IgnorePasswordCheck)
                    Try(FPassword);
                else
                    FindPassword(Try);
            }
            if (Size > 0)
            {
                byte[] Data = new byte[Size];
                SBZipUtils.__Global.ZipDecrypt(ref FCtx, Buffer, Index, Size, Data, 0);
                DoOutputData(Data, 0, Size);
            }
        }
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
