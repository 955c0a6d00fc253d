/*
 * Builds the encryption state for one strong-encryption ZIP entry and writes the header that goes
 * before its encrypted data. SetUpEncryption makes a random IV and 128 random bytes and derives
 * the file key from both. It encrypts the random bytes under a password-derived key into
 * FRandomData and leaves FFileCrypto ready to encrypt. WriteLocalHeader then writes the IV, the
 * algorithm settings and FRandomData, and pushes 16 bytes of CRC-checked padding through
 * FFileCrypto. It must therefore run after SetUpEncryption and before any file data is encrypted.
 */
using System;
using System.Security.Cryptography;

using SBUtils;
using SBStrUtils;
using SBConstants;
using SBZipUtils;
using SBRandom;
using SBSHA2;
using SBZlib;

namespace SBArcZip
{
    internal partial class TElZipStrongEncryptionEncryptingUnit : TElZipStrongEncryptionBaseUnit
    {
        internal void SetUpEncryption()
        {
            TElZipStrongEncryptionEncryptingUnit Self = this;

            byte[] Key, Key2 = null, Data = null, DataToEncr = null, PasswordData = null;
            // DataLen is the IV size the chosen algorithm needs, and it is also the offset at
            // which the random bytes start in DataToEncr.
            int I, DataLen = SBZipUtils.__Global.ZipCipherIVSize((int)FEncryptionAlgorithm);
            SBUtils.__Global.SetLength(ref InitVector, DataLen);
            SBRandom.__Global.SBRndGenerate(InitVector, 0, DataLen);
            SBUtils.__Global.SetLength(ref Data, 128);
            SBRandom.__Global.SBRndGenerate(Data, 0, Data == null ? 0 : ((System.Array)Data).Length);
            // DataToEncr holds the IV followed by the 128 random bytes, e.g. 16 + 128 = 144 bytes
            // for a 16-byte IV. The file key is derived from this whole buffer, so it differs for
            // every entry.
            SBUtils.__Global.SetLength(ref DataToEncr, DataLen + (Data == null ? 0 : ((System.Array)Data).Length));
            SBBufferUtils.__Global.SBMove(InitVector, 0, DataToEncr, 0, DataLen);
            SBBufferUtils.__Global.SBMove(Data, 0, DataToEncr, DataLen, Data == null ? 0 : ((System.Array)Data).Length);

            Key = Self.DeriveKey(DataToEncr, (int)FEncryptionKeySize);
            try
            {
                PasswordData = SBUtils.__Global.BytesOfString(FPassword);

                SBSymmetricCrypto.TElSymmetricCrypto Crypto;
                SBSymmetricCrypto.TElSymmetricKeyMaterial CKey;

                // The password key encrypts only the random bytes. With UseTripleDES it is always
                // 192 bits with a fixed cipher; otherwise it uses the file algorithm and key size.
                if (FUseTripleDES)
                {
                    Key2 = Self.DeriveKey(PasswordData, 192);
                    Crypto = Self.ZipCipherInstance(26115);
                }
                else
                {
                    Key2 = Self.DeriveKey(PasswordData, (int)FEncryptionKeySize);
                    Crypto = Self.ZipCipherInstance(FEncryptionAlgorithm);
                }
                // The password bytes are wiped as soon as Key2 has been derived.
                SBUtils.__Global.ReleaseArray(ref PasswordData, true);

                // ZipCipherInstance returns null for an algorithm it does not handle, and that is
                // reported before any key material is set.
                if (Crypto == null)
                    throw new SBZipUtils.EElZipError(124944, "Invalid encryption algorithm");
                CKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                CKey.Key = Key2;
                // The password cipher's IV is exactly one block: the entry IV is cut to the block
                // size if longer and zero-padded if shorter.
                SBUtils.__Global.SetLength(ref DataToEncr, Crypto.BlockSize);
                SBBufferUtils.__Global.FillChar(DataToEncr, DataToEncr == null ? 0 : ((System.Array)DataToEncr).Length, (byte)(0), 0);
                SBBufferUtils.__Global.SBMove(InitVector, 0, DataToEncr, 0, DataLen <= (DataToEncr == null ? 0 : ((System.Array)DataToEncr).Length) ? DataLen : (DataToEncr == null ? 0 : ((System.Array)DataToEncr).Length));
                CKey.IV = DataToEncr;
                try
                {
                    // The first Encrypt call starts with I = 0 to learn the output size,
                    // FRandomData is sized to I, and the second call fills it. With PKCS5 padding
                    // the 128 bytes grow to the next block multiple, e.g. 144 for a 16-byte block.
                    I = 0;
                    Crypto.KeyMaterial = CKey;
                    Crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
                    Crypto.Encrypt(Data, 0, Data == null ? 0 : ((System.Array)Data).Length, ref FRandomData, 0, ref I);
                    SBUtils.__Global.SetLength(ref FRandomData, I);
                    Crypto.Encrypt(Data, 0, Data == null ? 0 : ((System.Array)Data).Length, ref FRandomData, 0, ref I);
                }
                finally
                {
                    // The temporary cipher and key are freed even if encryption throws.
                    object TempObj = Crypto; SBUtils.__Global.FreeAndNil(ref TempObj); Crypto = (SBSymmetricCrypto.TElSymmetricCrypto)TempObj;
                    object TempObj2 = CKey; SBUtils.__Global.FreeAndNil(ref TempObj2); CKey = (SBSymmetricCrypto.TElSymmetricKeyMaterial)TempObj2;
                }

                // Initialize main file cipher and derive main key from FEncryptionKeySize
                FFileCrypto = Self.ZipCipherInstance(FEncryptionAlgorithm);

                if (FFileCrypto == null)
                    throw new SBZipUtils.EElZipError(124944, "Invalid encryption algorithm");
                FFileKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
                FFileKey.Key = Key;
                // The file cipher uses the full entry IV, not the block-sized copy used for the
                // random bytes.
                FFileKey.IV = InitVector;
                FFileCrypto.KeyMaterial = FFileKey;
                FFileCrypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
                // Once initialized, the cipher accepts EncryptUpdate calls from WriteLocalHeader
                // and ProcessBlock.
                FFileCrypto.InitializeEncryption();
            }
            finally
            {
                // Key and Key2 are released in every case, including after an exception.
                SBUtils.__Global.ReleaseArray(ref Key);
                SBUtils.__Global.ReleaseArray(ref Data);
                SBUtils.__Global.ReleaseArray(ref DataToEncr);
                SBUtils.__Global.ReleaseArray(ref Key2);
            }
        }

        internal void WriteLocalHeader()
        {
            // The clear header is built in Data, with C as the write position and the array grown
            // before each field.
            byte[] Data = null;
            byte[] DataToEncrypt = null;
            int C = 0;
            SBUtils.__Global.SetLength(ref Data, 2);
            // The header starts with a 16-bit IV length; a zero-length IV writes no IV bytes.
            SBZipUtils.__Global.UINT16ToBuffer(ref Data, C, (uint)(InitVector == null ? 0 : ((System.Array)InitVector).Length));

            C += 2;
            if ((InitVector == null ? 0 : ((System.Array)InitVector).Length) > 0)
            {
                SBUtils.__Global.SetLength(ref Data, C + (InitVector == null ? 0 : ((System.Array)InitVector).Length));
                SBBufferUtils.__Global.SBMove(InitVector, 0, Data, C, InitVector == null ? 0 : ((System.Array)InitVector).Length);
                C += (InitVector == null ? 0 : ((System.Array)InitVector).Length);
            }
            // Reserves 14 bytes: a 4-byte size field filled in at the end, then 16-bit fields for
            // format value 3, algorithm, key size, flags and random-data length.
            SBUtils.__Global.SetLength(ref Data, C + 14);
            C += 4;
            SBZipUtils.__Global.UINT16ToBuffer(ref Data, C, (uint)3);
            C += 2;
            SBZipUtils.__Global.UINT16ToBuffer(ref Data, C, (uint)FEncryptionAlgorithm);
            C += 2;
            SBZipUtils.__Global.UINT16ToBuffer(ref Data, C, (uint)FEncryptionKeySize);
            C += 2;
            //bitfield
            int PakMethod = 1;
            // Bit 0x4000 is added to the flags when the random data was encrypted with the triple
            // DES password key.
            if (FUseTripleDES)
                PakMethod |= 0x00004000;
            SBZipUtils.__Global.UINT16ToBuffer(ref Data, C, (uint)PakMethod);
            C += 2;
            SBZipUtils.__Global.UINT16ToBuffer(ref Data, C, (uint)(FRandomData == null ? 0 : ((System.Array)FRandomData).Length));
            C += 2;
            SBUtils.__Global.SetLength(ref Data, C + (FRandomData == null ? 0 : ((System.Array)FRandomData).Length));
            SBBufferUtils.__Global.SBMove(FRandomData, 0, Data, C, FRandomData == null ? 0 : ((System.Array)FRandomData).Length);
            C += (FRandomData == null ? 0 : ((System.Array)FRandomData).Length);

            SBUtils.__Global.SetLength(ref Data, C + 4); // reserved for validation data

            SBZipUtils.__Global.UINT32ToBuffer(ref Data, C, (uint)0); // no validation data
            C += 4;

            // L is the length of the encrypted padding that follows the clear header.
            int L = 16;

            // Pad header:
            SBUtils.__Global.SetLength(ref Data, C + 2);
            SBZipUtils.__Global.UINT16ToBuffer(ref Data, C, (uint)L);
            C += 2;
            // Z points at the reserved size field just after the IV, and its value counts the
            // header bytes after that field plus L. With a 16-byte IV and 144 random-data bytes, C
            // ends at 182, so 182 - 6 - 16 + 16 = 176.
            int Z = 2 + (InitVector == null ? 0 : ((System.Array)InitVector).Length);
            SBZipUtils.__Global.UINT32ToBuffer(ref Data, Z, (uint)(C - 6 - (InitVector == null ? 0 : ((System.Array)InitVector).Length) + L));

            // The clear header is sent before the padding, which is written encrypted.
            DoOutputData(Data, 0, C);

            SBUtils.__Global.SetLength(ref DataToEncrypt, L);
            // The padding is 12 random bytes followed by their CRC32 in the last 4, placing a
            // check value inside the encrypted stream.
            SBRandom.__Global.SBRndGenerate(DataToEncrypt, 0, L - 4);

            // This is the standard CRC32: it starts from 0xFFFFFFFF and the result is inverted.
            uint CRC = SBCRC.__Global.CRC32(DataToEncrypt, 0, L - 4, 0xffffffff) ^ 0xffffffff;
            SBZipUtils.__Global.UINT32ToBuffer(ref DataToEncrypt, L - 4, CRC);

            // Encrypt+write padding
            int Tmp = 0;
            // The same query-then-fill pattern applies: Tmp from the first call sizes Data and the
            // second call fills it. If the cipher holds all 16 bytes back, nothing is written here
            // and they go out with later output.
            FFileCrypto.EncryptUpdate(DataToEncrypt, 0, L, ref Data, 0, ref Tmp);

            if (Tmp > 0)
            {
                SBUtils.__Global.SetLength(ref Data, Tmp);
                FFileCrypto.EncryptUpdate(DataToEncrypt, 0, L, ref Data, 0, ref Tmp);
                DoOutputData(Data, 0, Tmp);
            }

            SBUtils.__Global.ReleaseArrays(ref Data, ref DataToEncrypt);
        }
    }
}
