// Absent from the first commit: the SBBufferUtils forms the TLS extension units call, written from those callers.
namespace SBBufferUtils
{
	public partial class __Global
	{
		public static byte[] SBConcatArrays(byte A, byte B, byte[] C)
		{
			return SBConcatArrays(new byte[] { A, B }, C);
		}

		public static byte[] SBConcatArrays(byte[] A, byte B, byte C)
		{
			return SBConcatArrays(A, new byte[] { B, C });
		}

		public static byte[] SBConcatArrays(byte A, byte[] B, byte[] C)
		{
			return SBConcatArrays(new byte[] { A }, SBConcatArrays(B, C));
		}

		public static int[] CloneArray(int[] Buffer)
		{
			return Buffer == null ? null : (int[])Buffer.Clone();
		}

		public static byte[] GetByteArrayFromBytes(params byte[] Values)
		{
			return (byte[])Values.Clone();
		}
	}
}
