// Written from their callers (the KMIP TTLV encoder): members of the SBBufferUtils unit's absent __Global.
namespace SBBufferUtils
{
	public partial class __Global
	{
		/// <summary>Buffer with Count bytes of Value put after it.</summary>
		public static byte[] SuffixByteArray(byte[] Buffer, int Count, byte Value)
		{
			int Len = Buffer == null ? 0 : Buffer.Length;
			byte[] result = new byte[Len + Count];
			if (Len > 0)
				System.Array.Copy(Buffer, 0, result, 0, Len);
			for (int i = 0; i < Count; i++)
				result[Len + i] = Value;
			return result;
		}

		/// <summary>The 64-bit big-endian value at Index of Buffer.</summary>
		public static long GetInt64FromByteArrayBE(byte[] Buffer, int Index)
		{
			long result = 0;
			for (int i = 0; i < 8; i++)
				result = (result << 8) | Buffer[Index + i];
			return result;
		}

		public static byte[] SBConcatArrays(byte[] A, byte[] B, byte[] C, byte[] D)
		{
			return SBConcatArrays(SBConcatArrays(A, B), SBConcatArrays(C, D));
		}

		/// <summary>True when the Count bytes of Buffer from Index equal Other.</summary>
		public static bool CompareContent(byte[] Buffer, int Index, int Count, byte[] Other)
		{
			int OtherLen = Other == null ? 0 : Other.Length;
			if (Count != OtherLen || Buffer == null || Index < 0 || Index + Count > Buffer.Length)
				return false;
			for (int i = 0; i < Count; i++)
				if (Buffer[Index + i] != Other[i])
					return false;
			return true;
		}

		/// <summary>The length of Buffer (0 for null).</summary>
		public static int Length(byte[] Buffer)
		{
			return Buffer == null ? 0 : Buffer.Length;
		}
	}
}
