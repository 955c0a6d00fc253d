using System.IO;

namespace SBMessages
{
	public partial class TElMessageSigner
	{
		// Held for the MessageSigner engine (issue 21): MAC signing, timestamping, countersigning and remote (async) signing are
		// not written; they return 8200 (unsupported) like the other unsupported modes.
		public SBCustomCertStorage.TElCustomCertStorage RecipientCerts { get; set; }
		public SBTSPClient.TElCustomTSPClient TSPClient { get; set; }
		public int MacAlgorithm { get; set; }
		public int Timestamp(Stream InStream, Stream OutStream, long InCount = 0) { return 8200; }
		public int Countersign(Stream InStream, Stream OutStream, long InCount = 0) { return 8200; }
		public int InitiateAsyncSign(Stream InStream, Stream OutStream, bool IncludeContent, SBDCSec.TElDCParameters Pars, byte[] AdditionalData, ref Messaging.TElDCAsyncState State, long InCount = 0) { return 8200; }
		public int CompleteAsyncSign(Stream InStream, Stream OutStream, Messaging.TElDCAsyncState State, long InCount = 0) { return 8200; }
		public static byte[] ExtractAdditionalDataFromAsyncState(Messaging.TElDCAsyncState State) { throw new EElMessageError(8200, "Remote signing is not supported"); }
		// The form the XML signer engine passes (its state is typed SBDC.TElDCAsyncState).
		public static byte[] ExtractAdditionalDataFromAsyncState(SBDC.TElDCAsyncState State) { throw new EElMessageError(8200, "Remote signing is not supported"); }
	}
}
