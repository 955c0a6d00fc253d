// Absent from the first commit: the bool-array SetLength/ReleaseArray SBPKCS12's empty-password workaround list uses,
// written from that caller.
namespace SBUtils
{
	public partial class __Global
	{
		public static void SetLength(ref bool[] A, int Length)
		{
			System.Array.Resize(ref A, Length);
		}

		public static void ReleaseArray(ref bool[] A)
		{
			A = null;
		}
	}
}
