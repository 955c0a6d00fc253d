// Absent from the first commit: the string-array SetLength Core.TlsClientSettingsBase calls for its
// [host, IP] endpoint pairs, written from that caller.
namespace SBUtils
{
	public partial class __Global
	{
		public static void SetLength(ref string[] A, int Length)
		{
			System.Array.Resize(ref A, Length);
		}
	}
}
