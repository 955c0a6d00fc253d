// Written from its callers (the built-in public-key keys and cryptos, SBCryptoProvBuiltInPKI): SBBufferUtils members absent
// from the first commit.
namespace SBBufferUtils
{
	public partial class __Global
	{
		/// <summary>A copy of Buffer from Index to its end.</summary>
		public static byte[] CloneArray(byte[] Buffer, int Index)
		{
			return CloneArray(Buffer, Index, (Buffer == null ? 0 : Buffer.Length) - Index);
		}

		/// <summary>Moves Count bytes between arrays of any primitive element type (byte offsets).</summary>
		public static void SBMove(System.Array Src, int SrcIndex, System.Array Dst, int DstIndex, int Count)
		{
			System.Buffer.BlockCopy(Src, SrcIndex, Dst, DstIndex, Count);
		}

		/// <summary>A copy of Size bytes of Buffer from StartIndex.</summary>
		public static byte[] CloneArrayPtr(byte[] Buffer, int StartIndex, int Size)
		{
			return CloneArray(Buffer, StartIndex, Size);
		}

		/// <summary>A copy of the array with its bytes in reverse order (empty for null).</summary>
		public static byte[] GetReverseByteArray(byte[] Buffer)
		{
			byte[] result = CloneArray(Buffer);
			System.Array.Reverse(result);
			return result;
		}

		/// <summary>True when both arrays have the same length and content.</summary>
		public static bool CompareMem(byte[] A, byte[] B)
		{
			int LA = A == null ? 0 : A.Length, LB = B == null ? 0 : B.Length;
			return LA == LB && (LA == 0 || CompareMem(A, 0, B, 0, LA));
		}

		/// <summary>Dest becomes Count bytes of Src from Index: copied into Dest when it is large enough, else a new copy.</summary>
		public static void CopyOrCloneArray(byte[] Src, int Index, int Count, ref byte[] Dest)
		{
			if (Dest != null && Dest.Length >= Count)
				System.Array.Copy(Src, Index, Dest, 0, Count);
			else
				Dest = CloneArray(Src, Index, Count);
		}

		/// <summary>Buffer with Count bytes of Value put in front of it.</summary>
		public static byte[] PrefixByteArray(byte[] Buffer, int Count, byte Value)
		{
			int Len = Buffer == null ? 0 : Buffer.Length;
			byte[] result = new byte[Count + Len];
			for (int i = 0; i < Count; i++)
				result[i] = Value;
			if (Len > 0)
				System.Array.Copy(Buffer, 0, result, Count, Len);
			return result;
		}
	}
}
