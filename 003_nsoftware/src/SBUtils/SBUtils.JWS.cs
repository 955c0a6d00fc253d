// Absent from the first commit: the char-array SetLength SBStringList.TElStringTokenizer calls for its token
// buffer, written from that caller.
namespace SBUtils
{
	public partial class __Global
	{
		public static void SetLength(ref char[] A, int Length)
		{
			System.Array.Resize(ref A, Length);
		}
	}
}
