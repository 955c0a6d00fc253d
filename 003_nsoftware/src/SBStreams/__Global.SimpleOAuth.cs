// Written from its caller (SBSimpleOAuth2 empties its HTTP output stream before each request).
namespace SBStreams
{
	public partial class __Global
	{
		public static void StreamClear(System.IO.Stream Stream)
		{
			Stream.SetLength(0);
			Stream.Position = 0;
		}
	}
}
