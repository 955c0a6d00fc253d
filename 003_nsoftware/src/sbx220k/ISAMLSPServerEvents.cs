/*
 * Callback interface that shares the accept, connection, session, metadata, assertion and
 * external-sign members of ISAMLIdPServerEvents with the same signatures. It drops the credential
 * check and adds resource request, open, read and close callbacks plus a session stage change.
 * Array parameters such as the int[] of FireResourceRead let a handler pass values back.
 */
namespace sbx220k
{
	public interface ISAMLSPServerEvents
	{
		void FireError(int p0, string p1);
		void FireAccept(string p0, int p1, bool[] p2);
		void FireConnect(long p0, string p1, int p2);
		void FireDisconnect(long p0);
		void FireSessionClosed(long p0);
		void FireSessionEstablished(long p0, string p1);
		void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);
		void FireMetadataRequest(long p0, string[] p1);
		void FireResourceRequest(long p0, string p1, bool[] p2, bool[] p3, int[] p4);
		void FireResourceOpen(long p0, string p1, int[] p2);
		void FireResourceRead(long p0, int p1, int[] p2);
		void FireResourceClose(long p0);
		void FireAssertionReceived(long p0, int p1, string[] p2);
		void FireAssertionCreated(long p0, int p1, string p2, string[] p3);
		void FireSessionStageChanged(long p0, string p1, string p2);
		void FireNotification(string p0, string p1);
	}
}
