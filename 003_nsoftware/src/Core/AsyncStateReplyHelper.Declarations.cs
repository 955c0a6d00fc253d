namespace Core
{
	// Minimal declaration (issue 21): the lookup of a remote-signing reply's state Core.SignerComponent names
	// (CompleteAsyncSign, ExtractAsyncData). The distributed-cryptography units are not in the build, so it raises "unsupported".
	public partial class AsyncStateReplyHelper
	{
		public static Messaging.TElDCAsyncState FindStateByDocumentID(string AsyncReply, string DocumentID, bool Json)
		{
			ValueUtilities.ThrowNotSupported();
			return null;
		}
	}
}
