// Written from its callers: the array length the FTP server unit takes with SBUtils.SBLength.
namespace SBUtils
{
	public partial class __Global
	{
		public static int SBLength(System.Array A)
		{
			return A == null ? 0 : A.Length;
		}
	}
}
