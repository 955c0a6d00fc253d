// Absent from the first commit: TElDataStream, written from its callers (TElHTTPSClient's queue of request data;
// SBXMLSAMLCommon names it the same way): a stream to send, the position it started at (a retry rewinds to it) and whether
// the stream is closed once sent. A byte array is wrapped in a memory stream that is closed once sent.
using System.IO;

namespace SBStreams
{
	public class TElDataStream : SBBaseClasses.TSBDisposableBase
	{
		public Stream Stream;
		public long Start;
		public bool FreeOnSent;

		public TElDataStream(Stream AStream, bool AFreeOnSent)
		{
			Stream = AStream;
			FreeOnSent = AFreeOnSent;
			Start = AStream != null && AStream.CanSeek ? AStream.Position : 0;
		}

		public TElDataStream(Stream AStream) : this(AStream, false)
		{
		}

		public TElDataStream(byte[] Data) : this(new MemoryStream(Data ?? new byte[0], false), true)
		{
		}
	}
}
