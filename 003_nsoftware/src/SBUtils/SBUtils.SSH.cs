// Written from its callers: SBUtils members the SSH key storage calls, absent from the first commit.
namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>The bytes of a byte constant (the SSH key storage's PuTTY names): the constant itself.</summary>
		public static byte[] BytesOfString(byte[] S)
		{
			return S;
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6)
		{
			ReleaseArrays(ref A1, ref A2, ref A3);
			ReleaseArrays(ref A4, ref A5, ref A6);
		}

		public static void ReleaseArrays(ref byte[] A1, ref byte[] A2, ref byte[] A3, ref byte[] A4, ref byte[] A5, ref byte[] A6, ref byte[] A7, ref byte[] A8)
		{
			ReleaseArrays(ref A1, ref A2, ref A3, ref A4);
			ReleaseArrays(ref A5, ref A6, ref A7, ref A8);
		}
	}
}
