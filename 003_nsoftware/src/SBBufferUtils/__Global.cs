// Written from its callers: the SBBufferUtils unit is absent from the first commit (only the members the built units call).
namespace SBBufferUtils
{
	public partial class __Global
	{
		/// <summary>True when both arrays hold the same bytes (null counts as empty).</summary>
		public static bool CompareContent(byte[] Buf1, byte[] Buf2)
		{
			int l1 = Buf1 == null ? 0 : Buf1.Length;
			int l2 = Buf2 == null ? 0 : Buf2.Length;
			if (l1 != l2)
				return false;
			for (int i = 0; i < l1; i++)
				if (Buf1[i] != Buf2[i])
					return false;
			return true;
		}
	
		/// <summary>Copies Count bytes from Src[SrcIndex] to Dst[DstIndex].</summary>
		public static void SBMove(byte[] Src, int SrcIndex, byte[] Dst, int DstIndex, int Count)
		{
			// As the unit's Move: nothing to move is no error, wherever the indexes point (an SSH key line without a comment).
			if (Count == 0)
				return;
			System.Array.Copy(Src, SrcIndex, Dst, DstIndex, Count);
		}

		/// <summary>A copy of the array (empty for null).</summary>
		public static byte[] CloneArray(byte[] Buffer)
		{
			return Buffer == null ? new byte[0] : (byte[])Buffer.Clone();
		}

		/// <summary>The array without its leading zero bytes.</summary>
		public static byte[] TrimLeadingZeros(byte[] V)
		{
			int i = 0;
			while (V != null && i < V.Length && V[i] == 0)
				i++;
			return V == null ? new byte[0] : CloneArray(V, i, V.Length - i);
		}

		/// <summary>A copy of Size bytes of Buffer from Index.</summary>
		public static byte[] CloneArray(byte[] Buffer, int Index, int Size)
		{
			byte[] result = new byte[Size];
			System.Array.Copy(Buffer, Index, result, 0, Size);
			return result;
		}
	
		/// <summary>Sets Count bytes of Buffer, from Start, to Value.</summary>
		public static void FillChar(byte[] Buffer, int Count, byte Value, int Start)
		{
			for (int i = 0; i < Count; i++)
				Buffer[Start + i] = Value;
		}

		/// <summary>Orders two arrays byte by byte, the shorter first on a common prefix (null counts as empty): 0 when equal.</summary>
		public static int CompareArrays(byte[] Buf1, byte[] Buf2)
		{
			int l1 = Buf1 == null ? 0 : Buf1.Length;
			int l2 = Buf2 == null ? 0 : Buf2.Length;
			for (int i = 0; i < l1 && i < l2; i++)
				if (Buf1[i] != Buf2[i])
					return Buf1[i] - Buf2[i];
			return l1 - l2;
		}
	
		/// <summary>True when Count bytes of A from AIndex equal those of B from BIndex (false when either runs short).</summary>
		public static bool CompareMem(byte[] A, int AIndex, byte[] B, int BIndex, int Count)
		{
			if (Count < 0 || (A == null ? 0 : A.Length) < AIndex + Count || (B == null ? 0 : B.Length) < BIndex + Count)
				return false;
			for (int i = 0; i < Count; i++)
				if (A[AIndex + i] != B[BIndex + i])
					return false;
			return true;
		}

		public static byte[] SBConcatArrays(byte[] A, byte[] B)
		{
			byte[] Result = new byte[(A == null ? 0 : A.Length) + (B == null ? 0 : B.Length)];
			if (A != null)
				System.Array.Copy(A, Result, A.Length);
			if (B != null)
				System.Array.Copy(B, 0, Result, Result.Length - B.Length, B.Length);
			return Result;
		}

		public static byte[] SBConcatArrays(byte A, byte[] B)
		{
			return SBConcatArrays(new byte[] { A }, B);
		}

		public static byte[] SBConcatArrays(byte[] A, byte B)
		{
			return SBConcatArrays(A, new byte[] { B });
		}

		public static byte[] GetByteArrayFromDWordBE(uint Value)
		{
			return new byte[] { (byte)(Value >> 24), (byte)(Value >> 16), (byte)(Value >> 8), (byte)Value };
		}

		public static byte[] DigestToBinary128(SBTypes.TMessageDigest128 Digest) { return CloneArray(Digest.Bytes); }

		public static byte[] GetByteArrayFromByte(byte Value)
		{
			return new byte[] { Value };
		}

		/// <summary>The number of significant bits of the big-endian number in Buffer[Index..Index+Size).</summary>
		public static int BufferBitCount(byte[] Buffer, int Index, int Size)
		{
			int i = Index;
			while (i < Index + Size && Buffer[i] == 0)
				i++;
			if (i == Index + Size)
				return 0;
			int bits = 8;
			for (byte b = Buffer[i]; (b & 0x80) == 0; b <<= 1)
				bits--;
			return (Index + Size - i - 1) * 8 + bits;
		}

		public static byte[] DigestToByteArray128(SBTypes.TMessageDigest128 Digest) { return CloneArray(Digest.Bytes); }
		public static byte[] DigestToByteArray160(SBTypes.TMessageDigest160 Digest) { return CloneArray(Digest.Bytes); }
		public static byte[] DigestToByteArray224(SBTypes.TMessageDigest224 Digest) { return CloneArray(Digest.Bytes); }
		public static byte[] DigestToByteArray256(SBTypes.TMessageDigest256 Digest) { return CloneArray(Digest.Bytes); }
		public static byte[] DigestToByteArray384(SBTypes.TMessageDigest384 Digest) { return CloneArray(Digest.Bytes); }
		public static byte[] DigestToByteArray512(SBTypes.TMessageDigest512 Digest) { return CloneArray(Digest.Bytes); }
}
}
