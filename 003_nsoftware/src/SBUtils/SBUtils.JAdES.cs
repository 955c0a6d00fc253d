// Written from the JAdES units' callers.
namespace SBUtils
{
	public partial class __Global
	{
		public static void SetLength(ref System.DateTime[] Arr, int NewLength)
		{
			System.Array.Resize(ref Arr, NewLength);
		}
	}
}
