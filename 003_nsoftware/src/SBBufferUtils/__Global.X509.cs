// Written from its callers (SBX509: PVK header, key comparison, PEM assembly, certificate equality; SBMSKeyBlob's CNG blob): SBBufferUtils members
// absent from the first commit.
using System;

namespace SBBufferUtils
{
	public partial class __Global
	{
		public static void WriteDWordToByteArrayLE(uint Value, byte[] Buffer, int Offset)
		{
			Buffer[Offset] = (byte)Value;
			Buffer[Offset + 1] = (byte)(Value >> 8);
			Buffer[Offset + 2] = (byte)(Value >> 16);
			Buffer[Offset + 3] = (byte)(Value >> 24);
		}

		public static void WriteDWordToByteArrayBE(uint Value, byte[] Buffer, int Offset)
		{
			Buffer[Offset] = (byte)(Value >> 24);
			Buffer[Offset + 1] = (byte)(Value >> 16);
			Buffer[Offset + 2] = (byte)(Value >> 8);
			Buffer[Offset + 3] = (byte)Value;
		}

		/// <summary>True when the rests of both buffers from the given offsets are the same length and equal.</summary>
		public static bool CompareMem(byte[] Buf1, int Offset1, byte[] Buf2, int Offset2)
		{
			int n1 = (Buf1 == null ? 0 : Buf1.Length) - Offset1, n2 = (Buf2 == null ? 0 : Buf2.Length) - Offset2;
			return n1 == n2 && (n1 == 0 || CompareMem(Buf1, Offset1, Buf2, Offset2, n1));
		}

		public static byte[] SBConcatMultipleArrays(byte[][] Arrays)
		{
			System.Collections.Generic.List<byte> r = new System.Collections.Generic.List<byte>();
			foreach (byte[] a in Arrays)
				if (a != null)
					r.AddRange(a);
			return r.ToArray();
		}

		/// <summary>Three arrays one after the other (SBMSKeyBlob).</summary>
		public static byte[] SBConcatArrays(byte[] A, byte[] B, byte[] C)
		{
			return SBConcatArrays(SBConcatArrays(A, B), C);
		}

		/// <summary>Value as 4 little-endian bytes.</summary>
		public static byte[] GetByteArrayFromDWordLE(uint Value)
		{
			return new byte[] { (byte)Value, (byte)(Value >> 8), (byte)(Value >> 16), (byte)(Value >> 24) };
		}

		/// <summary>A copy of A grown to Size with PadByte: added after the data when PadRight, else in front (big-endian numbers).</summary>
		public static byte[] PadByteArray(byte[] A, int Size, byte PadByte, bool PadRight)
		{
			int n = A == null ? 0 : A.Length;
			if (n >= Size)
				return CloneArray(A);
			byte[] r = new byte[Size];
			for (int i = 0; i < Size; i++)
				r[i] = PadByte;
			if (n > 0)
				Array.Copy(A, 0, r, PadRight ? 0 : Size - n, n);
			return r;
		}

		public static void ZeroBytes(byte[] Buffer, int Index, int Count)
		{
			Array.Clear(Buffer, Index, Count);
		}

		public static bool CompareMD160(SBTypes.TMessageDigest160 M1, SBTypes.TMessageDigest160 M2)
		{
			return CompareContent(M1.Bytes, M2.Bytes);
		}
	}
}
