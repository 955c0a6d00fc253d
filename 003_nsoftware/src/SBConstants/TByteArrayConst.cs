// Written from its callers: SBConstants.TByteArrayConst (byte-string constants such as property names and encoded times) is
// absent from the first commit. Only what the callers use: made from a string (one byte per character) and read as byte[] (or Data).
namespace SBConstants
{
	public sealed class TByteArrayConst
	{
		readonly byte[] FData;

		public TByteArrayConst(byte[] Data)
		{
			FData = Data;
		}

		/// <summary>A constant over the given bytes (SBTSPCommon's OID constants are written as byte arrays).</summary>
		public static implicit operator TByteArrayConst(byte[] B)
		{
			return new TByteArrayConst(B);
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

		/// <summary>The constant's bytes followed by B (SBPKCS12's local key ID attribute value).</summary>
		public static byte[] operator +(TByteArrayConst C, byte[] B)
		{
			return SBBufferUtils.__Global.SBConcatArrays((byte[])C, B);
		}
	}
}
