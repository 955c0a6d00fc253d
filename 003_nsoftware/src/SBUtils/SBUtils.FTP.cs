// Written from their callers (the FTPS client, SBSimpleFTPS): members of the SBUtils unit's absent __Global.
namespace SBUtils
{
	public partial class __Global
	{
		public static void SetLength(ref short[] A, int Length)
		{
			System.Array.Resize(ref A, Length);
		}
	}
}
