/*
 * Callback interface of seventeen void methods for errors, notifications, document loading,
 * encryption details, and signature, timestamp and chain results. It also covers TLS session steps
 * and chain element lookup, download and progress. Every member matches one in IPDFSignerEvents.
 * Unlike the ASiC and SOAP verifier interfaces, it has no chain element store callback, and its
 * validity ints carry no jX attributes.
 */
namespace sbx220k
{
	public interface IPDFVerifierEvents
	{
		void FireError(int p0, string p1);
		void FireDocumentLoaded(bool[] p0);
		void FireEncrypted(bool p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5);
		void FireSignatureFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireSignatureValidated(int p0, string p1, byte[] p2, byte[] p3, int p4);
		void FireChainValidated(int p0, string p1, int p2, int p3);
		void FireTimestampFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireTimestampValidated(int p0, string p1, byte[] p2, byte[] p3, string p4, int p5, int p6, int p7);
		void FireNotification(string p0, string p1);
		void FireTLSCertValidate(string p0, string p1, bool[] p2);
		void FireTLSHandshake(string p0, bool[] p1);
		void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
		void FireTLSShutdown(string p0);
		void FireTLSCertNeeded(string p0, string p1);
		void FireChainElementNeeded(int p0, string p1, string p2);
		void FireChainElementDownload(int p0, string p1, string p2, string p3, int[] p4);
		void FireChainValidationProgress(string p0, string p1, string p2, int[] p3);
	}
}
