/*
 * Two ZIP encrypting units that turn an entry's plain bytes into encrypted output through
 * DoOutputData. The strong-encryption unit sets up its ciphers and header lazily on the first
 * ProcessBlock and encrypts each block with FFileCrypto. On FinalizeProcessing it flushes the
 * cipher's last padded block and frees it. InitializeProcessing drops any earlier cipher so each
 * entry gets new keys. The old-style unit keys a context from the password in
 * InitializeProcessing, then sends a 12-byte encrypted header built from random bytes and the
 * entry CRC, then data encrypted at equal length. Both units force the header out in
 * FinalizeProcessing even when no data arrived.
 */
using System;
using System.Security.Cryptography;

using SBUtils;
using SBStrUtils;
using SBConstants;
using SBCRC;

using SBRandom;
using SBSHA2;
using SBZlib;
using SBASN1Tree;

namespace SBArcZip
{
    internal partial class TElZipStrongEncryptionEncryptingUnit : TElZipStrongEncryptionBaseUnit
    {
        /// <summary>
        /// Algorithm number passed to ZipCipherIVSize and ZipCipherInstance and written into the
        /// header.
        /// </summary>
        protected uint FEncryptionAlgorithm;

        protected uint FEncryptionKeySize;

        /// <summary>
        /// Password-encrypted random bytes made by SetUpEncryption; they are written into the
        /// header and wiped in Destroy.
        /// </summary>
        protected byte[] FRandomData;

        /// <summary>
        /// Entry IV, regenerated by every SetUpEncryption call.
        /// </summary>
        protected byte[] InitVector;

        protected bool FUseTripleDES;

        /// <summary>
        /// Cipher for the entry data; it exists from the first ProcessBlock until
        /// FinalizeProcessing frees it.
        /// </summary>
        protected SBSymmetricCrypto.TElSymmetricCrypto FFileCrypto;

        protected SBSymmetricCrypto.TElSymmetricKeyMaterial FFileKey;

        /// <summary>
        /// Set once SetUpEncryption and WriteLocalHeader have run for the current entry, and reset
        /// by InitializeProcessing.
        /// </summary>
        protected bool FHeadersSent;

        public TElZipStrongEncryptionEncryptingUnit() : base()
        {
            FEncryptionAlgorithm = 26126;
            FUseTripleDES = true;
            FHeadersSent = false;
            FFileCrypto = null;
            FFileKey = null;
        }

        public override void Destroy()
        {
            object Tmp;

            // An unfinished entry is finalized first so that its last cipher block is still
            // written.
            if (FProcessingInProgress)
                FinalizeProcessing();
            if (FFileCrypto != null)
            {
                Tmp = FFileCrypto;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                FFileCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)Tmp;
            }

            if (FFileKey != null)
            {
                Tmp = FFileKey;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                FFileKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)Tmp;
            }

            SBUtils.__Global.ReleaseArray(ref FRandomData, true);

            SBUtils.__Global.ReleaseArray(ref InitVector, true);

            base.Destroy();
        }

        public override void InitializeProcessing()
        {
            object Tmp;

            base.InitializeProcessing();
            FHeadersSent = false;
            // Freeing a cipher left from an earlier entry keeps keys from being reused; the next
            // ProcessBlock calls SetUpEncryption for a new IV, new random data and new keys.
            if (FFileCrypto != null)
            {
                Tmp = FFileCrypto;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                FFileCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)Tmp;
            }
            if (FFileKey != null)
            {
                Tmp = FFileKey;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                FFileKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)Tmp;
            }
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            int Cnt;
            byte[] Data = null;

            // The header and keys are made on the first call, even if Size is 0.
            if (!FHeadersSent)
            {
                SetUpEncryption();
                WriteLocalHeader();
                FHeadersSent = true;
            }

            if (Size > 0)
            {
                Cnt = 0;
                // This is the query-then-fill pattern again. When the input is shorter than what
                // the cipher must hold back, Cnt stays 0 and nothing is output yet.
                FFileCrypto.EncryptUpdate(Buffer, Index, Size, ref Data, 0, ref Cnt);
                if (Cnt > 0)
                {
                    SBUtils.__Global.SetLength(ref Data, Cnt);
                    FFileCrypto.EncryptUpdate(Buffer, Index, Size, ref Data, 0, ref Cnt);
                    DoOutputData(Data, 0, Cnt);
                    SBUtils.__Global.ReleaseArray(ref Data);
                }
            }
        }

        public override void FinalizeProcessing()
        {
            object Tmp;

            byte[] Data = null;
            int Len;

            // An entry with no data still gets its header and padding through an empty
            // ProcessBlock call.
            if (!FHeadersSent)
            {
                Len = 0;
                SBUtils.__Global.SetLength(ref Data, 0);
                ProcessBlock(Data, 0, ref Len);
            }

            if (FFileCrypto != null)
            {
                Len = 0;
                // FinalizeEncryption yields the last PKCS5-padded block, using the same
                // query-then-fill calls.
                FFileCrypto.FinalizeEncryption(ref Data, 0, ref Len);
                if (Len > 0)
                {
                    SBUtils.__Global.SetLength(ref Data, Len);
                    FFileCrypto.FinalizeEncryption(ref Data, 0, ref Len);
                    DoOutputData(Data, 0, Len);
                    SBUtils.__Global.ReleaseArray(ref Data);
                }

                Tmp = FFileCrypto;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                FFileCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)Tmp;
                Tmp = FFileKey;
                SBUtils.__Global.FreeAndNil(ref Tmp);
                FFileKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)Tmp;
            }

            base.FinalizeProcessing();
        }

        public uint EncryptionAlgorithm
        {
            get
            {
                return FEncryptionAlgorithm;
            }
            set
            {
                FEncryptionAlgorithm = value;
            }
        }

        public uint EncryptionKeySize
        {
            get
            {
                return FEncryptionKeySize;
            }
            set
            {
                FEncryptionKeySize = value;
            }
        }

        public string Password
        {
            get
            {
                return FPassword;
            }
            set
            {
                FPassword = value;
            }
        }

        public bool UseTripleDES
        {
            get
            {
                return FUseTripleDES;
            }
            set
            {
                FUseTripleDES = value;
            }
        }
    }
}

namespace SBArcZip
{
    internal class TElZipOldStyleEncryptingUnit : TElZipProcessingUnit
    {
        /// <summary>
        /// Key state, set from the password in InitializeProcessing and passed by ref to every
        /// ZipEncrypt call.
        /// </summary>
        protected SBZipUtils.TSBZIPEncryptionContext FCtx;

        protected string FPassword;

        protected bool FHeaderWritten;

        protected TSBZipPasswordNeededEvent FOnPasswordNeeded;
        public TElZipOldStyleEncryptingUnit() : base()
        {
            FPassword = "";
            FHeaderWritten = false;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FPassword);
            base.Destroy();
        }

        public override void InitializeProcessing()
        {
            byte[] KeyData = null;

            base.InitializeProcessing();
            // Traditional encryption is refused outright when the provider manager is
            // FIPS-compliant (checked by name: that manager rests on the Win32 provider, out of the build).
            if (FCryptoProviderManager != null && FCryptoProviderManager.GetType().Name == "TElFIPSCompliantCryptoProviderManager")
                throw new SBZipUtils.EElZipError(124956, "Old-style encryption is not available in FIPS mode");
            // The context is reset and keyed with the password bytes for each entry, and those
            // bytes are then wiped.
            SBZipUtils.__Global.ZipInitializeEncryption(ref FCtx);
            KeyData = SBUtils.__Global.BytesOfString(FPassword);
            SBZipUtils.__Global.ZipUpdateKeys(ref FCtx, KeyData, 0, KeyData == null ? 0 : ((System.Array)KeyData).Length);
            SBUtils.__Global.ReleaseArray(ref KeyData, true);
            FHeaderWritten = false;
        }

        public override void ProcessBlock(byte[] Buffer, int Index, ref int Size)
        {
            byte[] Data = null;
            byte[] HData = null;

            // The 12-byte header is random bytes with the top CRC32 byte at index 11. Entries
            // needing a version below 20 also get the next byte at index 10: CRC 0x12345678 puts
            // 0x34 at index 10 and 0x12 at index 11.
            if (!FHeaderWritten)
            {
                SBUtils.__Global.SetLength(ref Data, 12);
                SBUtils.__Global.SetLength(ref HData, 12);
                SBRandom.__Global.SBRndGenerate(Data, 0, 12);
                if ((int)ProcessingEntry.VersionToExtract >= 20)
                    Data[11] = (byte)(ProcessingEntry.CRC32 >> 24);
                else
                {
                    Data[10] = (byte)((ProcessingEntry.CRC32 >> 16) & 0xff);
                    Data[11] = (byte)(ProcessingEntry.CRC32 >> 24);
                }
                SBZipUtils.__Global.ZipEncrypt(ref FCtx, Data, 0, 12, ref HData, 0);
                DoOutputData(HData, 0, 12);
                FHeaderWritten = true;
                SBUtils.__Global.ReleaseArray(ref Data);
                SBUtils.__Global.ReleaseArray(ref HData);
            }

            // Data is encrypted to exactly Size bytes, so nothing is buffered and nothing remains
            // to flush at the end.
            if (Size > 0)
            {
                SBUtils.__Global.SetLength(ref HData, Size);
                SBZipUtils.__Global.ZipEncrypt(ref FCtx, Buffer, Index, Size, ref HData, 0);
                DoOutputData(HData, 0, Size);
                SBUtils.__Global.ReleaseArray(ref HData);
            }

        }

        public override void FinalizeProcessing()
        {
            byte[] Data = null;
            int Len;

            // An entry with no data still gets its 12-byte header through an empty ProcessBlock
            // call.
            if (!FHeaderWritten)
            {
                Len = 0;
                SBUtils.__Global.SetLength(ref Data, 0);
                ProcessBlock(Data, 0, ref Len);
            }

            base.FinalizeProcessing();
        }

        public string Password
        {
            get
            {
                return FPassword;
            }
            set
            {
                FPassword = value;
            }
        }

        public TSBZipPasswordNeededEvent OnPasswordNeeded
        {
            get
            {
                return FOnPasswordNeeded;
            }
            set
            {
                FOnPasswordNeeded = value;
            }
        }
    }
}
