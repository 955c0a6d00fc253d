// Written from SBAuthenticode's callers: swaps the bytes of each 16-bit word in place (big- to little-endian UTF-16).
namespace SBUtils
{
	public partial class __Global
	{
		public static void SwapBigEndianWords(ref byte[] Buffer)
		{
			if (Buffer == null)
				return;
			for (int i = 0; i + 1 < Buffer.Length; i += 2)
			{
				byte b = Buffer[i];
				Buffer[i] = Buffer[i + 1];
				Buffer[i + 1] = b;
			}
		}
	}
}
