// Written from their callers (the SBXML units): members of the SBStreams unit's absent __Global.
namespace SBStreams
{
	public partial class __Global
	{
		public static long StreamPosition(System.IO.Stream Stream)
		{
			return Stream.Position;
		}

		// Fills Buffer from the stream; the count read.
		public static int StreamRead(System.IO.Stream Stream, byte[] Buffer)
		{
			return StreamRead(Stream, Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}
	}
}
