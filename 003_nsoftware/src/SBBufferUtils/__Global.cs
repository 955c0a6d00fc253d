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
	}
}
