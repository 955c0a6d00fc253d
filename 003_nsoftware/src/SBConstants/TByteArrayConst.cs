// Written from its callers: SBConstants.TByteArrayConst (byte-string constants such as property names and encoded times) is
// absent from the first commit. Only what the callers use: made from a string (one byte per character) and read as byte[] (or Data).
namespace SBConstants
{
	public sealed class TByteArrayConst
	{
		readonly byte[] FData;

		TByteArrayConst(byte[] Data)
		{
			FData = Data;
		}

		public static implicit operator TByteArrayConst(string S)
		{
			byte[] b = new byte[S == null ? 0 : S.Length];
			for (int i = 0; i < b.Length; i++)
				b[i] = (byte)S[i];
			return new TByteArrayConst(b);
		}

		public byte[] Data
		{
			get { return FData; }
		}

		public static implicit operator byte[](TByteArrayConst C)
		{
			return C == null ? null : C.FData;
		}
	}
}
