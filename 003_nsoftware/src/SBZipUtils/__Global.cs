using System;

namespace SBZipUtils
{
    /// <summary>
    /// The SBZipUtils unit's functions (absent from the first commit, written from their callers): little-endian field
    /// access for the zip records, the OEM name charset, the PKWARE hash ids, buffer reversal.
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
    }
}
