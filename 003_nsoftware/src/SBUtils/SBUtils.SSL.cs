// Absent from the first commit: the int-array SetLength the TLS extension units call, written from those callers.
namespace SBUtils
{
	public partial class __Global
	{
		public static void SetLength(ref int[] A, int Length)
		{
			System.Array.Resize(ref A, Length);
		}

		public static void ReleaseArray(ref int[] A)
		{
			A = null;
		}
	}
}
