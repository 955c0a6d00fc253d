using System;

namespace SBZipUtils
{
    /// <summary>
    /// The SBZipUtils unit's functions (absent from the first commit, written from their callers): little-endian field
    /// access for the zip records, the OEM name charset, the PKWARE hash ids, buffer reversal, the traditional cipher.
    /// </summary>
    public class __Global
    {
        public static uint BufferToUINT16(byte[] Buffer, int Index)
        {
            return (uint)(Buffer[Index] | (Buffer[Index + 1] << 8));
        }

        public static uint BufferToUINT32(byte[] Buffer, int Index)
        {
            return (uint)(Buffer[Index] | (Buffer[Index + 1] << 8) | (Buffer[Index + 2] << 16) | (Buffer[Index + 3] << 24));
        }

        public static ulong BufferToUINT64(byte[] Buffer, int Index)
        {
            return BufferToUINT32(Buffer, Index) | ((ulong)BufferToUINT32(Buffer, Index + 4) << 32);
        }

        /// <summary>The buffer grows when the field does not fit.</summary>
        static void Put(ref byte[] Buffer, int Index, ulong Value, int Size)
        {
            if (Buffer == null || Buffer.Length < Index + Size)
                Array.Resize(ref Buffer, Index + Size);
            for (int i = 0; i < Size; i++)
                Buffer[Index + i] = (byte)(Value >> (8 * i));
        }

        public static void UINT16ToBuffer(ref byte[] Buffer, int Index, uint Value) { Put(ref Buffer, Index, Value, 2); }

        public static void UINT32ToBuffer(ref byte[] Buffer, int Index, uint Value) { Put(ref Buffer, Index, Value, 4); }

        public static void UINT64ToBuffer(ref byte[] Buffer, int Index, ulong Value) { Put(ref Buffer, Index, Value, 8); }

        /// <summary>The bytes in reverse order (a new array).</summary>
        public static byte[] ReverseBuffer(byte[] Buffer)
        {
            byte[] R = Buffer == null ? new byte[0] : (byte[])Buffer.Clone();
            Array.Reverse(R);
            return R;
        }

        /// <summary>The charset of zip names without the UTF-8 flag: the IBM PC code page 437 (APPNOTE appendix D).</summary>
        public static string OEMEncodingName()
        {
            return "ibm437";
        }

        static int G_TickCounter;

        internal static void TickCounter()
        {
            G_TickCounter++;
        }

        /// <summary>PKWARE hash algorithm ids (APPNOTE 7.2.5) to the SB digest codes; unknown ids give SB_ALGORITHM_UNKNOWN.</summary>
        public static int ZipHashAlgorithmToSBB(int Algorithm)
        {
            switch (Algorithm)
            {
                case 0x8003: return SBConstants.__Global.SB_ALGORITHM_DGST_MD5;
                case 0x8004: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
                case 0x800C: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
                case 0x800D: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
                case 0x800E: return SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
                default: return SBConstants.__Global.SB_ALGORITHM_UNKNOWN;
            }
        }

        /// <summary>Traditional PKWARE encryption (APPNOTE 6.1): the three keys start from fixed values and are updated with each plain byte.</summary>
        public static void ZipInitializeEncryption(ref TSBZIPEncryptionContext Ctx)
        {
            Ctx.K0 = 0x12345678;
            Ctx.K1 = 0x23456789;
            Ctx.K2 = 0x34567890;
        }

        static void ZipUpdateKey(ref TSBZIPEncryptionContext Ctx, byte B)
        {
            Ctx.K0 = ~SBCRC.__Global.CRC32(new byte[] { B }, 0, 1, ~Ctx.K0);
            Ctx.K1 = (Ctx.K1 + (Ctx.K0 & 0xff)) * 134775813 + 1;
            Ctx.K2 = ~SBCRC.__Global.CRC32(new byte[] { (byte)(Ctx.K1 >> 24) }, 0, 1, ~Ctx.K2);
        }

        public static void ZipUpdateKeys(ref TSBZIPEncryptionContext Ctx, byte[] Buffer, int Index, int Size)
        {
            for (int i = Index; i < Index + Size; i++)
                ZipUpdateKey(ref Ctx, Buffer[i]);
        }

        static void ZipCrypt(ref TSBZIPEncryptionContext Ctx, byte[] InBuffer, int InIndex, int Size, byte[] OutBuffer, int OutIndex, bool Decrypt)
        {
            for (int i = 0; i < Size; i++)
            {
                uint T = Ctx.K2 | 2;
                byte B = InBuffer[InIndex + i], C = (byte)(B ^ (byte)((T * (T ^ 1)) >> 8));
                OutBuffer[OutIndex + i] = C;
                ZipUpdateKey(ref Ctx, Decrypt ? C : B);
            }
        }

        public static void ZipEncrypt(ref TSBZIPEncryptionContext Ctx, byte[] InBuffer, int InIndex, int Size, ref byte[] OutBuffer, int OutIndex)
        {
            ZipCrypt(ref Ctx, InBuffer, InIndex, Size, OutBuffer, OutIndex, false);
        }

        public static void ZipDecrypt(ref TSBZIPEncryptionContext Ctx, byte[] InBuffer, int InIndex, int Size, byte[] OutBuffer, int OutIndex)
        {
            ZipCrypt(ref Ctx, InBuffer, InIndex, Size, OutBuffer, OutIndex, true);
        }

        /// <summary>The IV size of a strong-encryption cipher id (APPNOTE 7.2.3.2): 16 for the AES ids, 8 for the others.</summary>
        public static int ZipCipherIVSize(int Algorithm)
        {
            return Algorithm >= 0x660E && Algorithm <= 0x6610 ? 16 : 8;
        }
    }
}
