// Written from its caller (Core.MultipartMessage: a part copied to a temporary file is rewound for its readers): a member of
// the SBStreams unit's absent __Global, additive to the other written parts.
namespace SBStreams
{
	public partial class __Global
	{
		public static void StreamRewind(System.IO.Stream Stream)
		{
			Stream.Position = 0;
		}
	}
}
