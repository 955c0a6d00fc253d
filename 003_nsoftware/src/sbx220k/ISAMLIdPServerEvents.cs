/*
 * Callback interface for accept, connect and disconnect, session open and close, external signing,
 * metadata requests, assertions received and created, credential checks, errors and notifications.
 * Most members take a long as their first parameter.
 */
namespace sbx220k
{
	public interface ISAMLIdPServerEvents
	{
		void FireError(int p0, string p1);
		void FireAccept(string p0, int p1, bool[] p2);
		void FireConnect(long p0, string p1, int p2);
		void FireDisconnect(long p0);
		void FireSessionClosed(long p0);
		void FireSessionEstablished(long p0, string p1);
		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);
		void FireMetadataRequest(long p0, string[] p1);
		void FireAssertionReceived(long p0, int p1, string[] p2);
		void FireAssertionCreated(long p0, int p1, string p2, string[] p3);
		void FireVerifyCredentials(long p0, string p1, string p2, string p3, bool[] p4);
		void FireNotification(string p0, string p1);
	}
}
