using System.IO;

namespace SBMessages
{
	public partial class TElMessageSigner
	{
		// Held for the MessageSigner engine (issue 21): MAC signing, timestamping and countersigning are not written; they
		// return 8200 (unsupported) like the other unsupported modes. Remote (async) signing: TElMessageSigner.Async.cs.
		public SBCustomCertStorage.TElCustomCertStorage RecipientCerts { get; set; }
		public SBTSPClient.TElCustomTSPClient TSPClient { get; set; }
		public int MacAlgorithm { get; set; }
		public int Timestamp(Stream InStream, Stream OutStream, long InCount = 0) { return 8200; }
		public int Countersign(Stream InStream, Stream OutStream, long InCount = 0) { return 8200; }
	}
}
