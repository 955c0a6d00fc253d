// Written from their callers (the POP3 client unit, Core/Pop3Session.cs): members of SBUtils' absent __Global.
namespace SBUtils
{
	public partial class __Global
	{
		public static void ReleaseArray<T>(ref T[] A)
		{
			A = null;
		}

		public static void ReleaseArray<T>(ref T[] A, bool Zero)
		{
			if (Zero && A != null)
				System.Array.Clear(A, 0, A.Length);
			A = null;
		}

		public static string GenerateGUID()
		{
			return System.Guid.NewGuid().ToString("B").ToUpperInvariant();
		}
	}
}
