// Written from SBAuthenticode's callers: skips bytes of a seekable stream.
namespace SBStreams
{
	public partial class __Global
	{
		public static void StreamSkip(System.IO.Stream Stream, long Count)
		{
			Stream.Position += Count;
		}
	}
}
