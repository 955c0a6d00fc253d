/*
 * Sixteen callbacks for errors, notifications, signature and timestamp discovery and results,
 * chain results, and chain element store, lookup, download and progress. They also cover TLS
 * session steps. ISOAPVerifierEvents repeats every member with identical signatures and jX
 * attributes and adds two reference callbacks. FireChainValidated here tags p2 with jX, which bfH
 * and bfL do not.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface bfZ
	{
		void FireError(int p0, string p1);
		void FireNotification(string p0, string p1);
		void FireSignatureFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireSignatureValidated(int p0, string p1, byte[] p2, byte[] p3, [jX("SignatureValidity")] int p4);
		void FireTimestampFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireTimestampValidated(int p0, string p1, byte[] p2, byte[] p3, string p4, [jX("SignatureValidity")] int p5, [jX("ChainValidity")] int p6, int p7);
		void FireChainValidated(int p0, string p1, [jX("ChainValidity")] int p2, int p3);
		void FireChainElementStore(int p0, byte[] p1, string[] p2);
		void FireChainElementNeeded(int p0, string p1, string p2);
		void FireChainElementDownload(int p0, string p1, string p2, string p3, int[] p4);
		void FireChainValidationProgress(string p0, string p1, string p2, int[] p3);
		void FireTLSCertValidate(string p0, string p1, bool[] p2);
		void FireTLSHandshake(string p0, bool[] p1);
		void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
		void FireTLSShutdown(string p0);
		void FireTLSCertNeeded(string p0, string p1);
	}
}
