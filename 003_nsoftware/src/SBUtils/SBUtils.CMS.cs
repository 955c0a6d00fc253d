// Written from its callers: the ReleaseArrays forms the PKCS#7 message units call, absent from the first commit.
namespace SBUtils
{
	public partial class __Global
	{
		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4);
			ReleaseArrays(ref A5, ref A6, ref A7);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7, ref byte[] A8, ref byte[] A9, ref byte[] A10)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4, ref A5);
			ReleaseArrays(ref A6, ref A7, ref A8, ref A9, ref A10);
		}
	}
}
