/*
 * Callback interface of eighteen void methods for errors, notifications, reference resolution and
 * validation, and signature and timestamp discovery and results. It also covers chain results,
 * chain element store, lookup, download and progress, and TLS session steps. Apart from
 * FireResolveReference and FireReferenceValidated, its members match bfZ with the same signatures
 * and jX attributes, so one class can implement both.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface ISOAPVerifierEvents
	{
		void FireError(int p0, string p1);
		void FireNotification(string p0, string p1);
		void FireResolveReference(int p0, string p1);
		void FireReferenceValidated(int p0, string p1, string p2, string p3, bool p4);
		void FireSignatureFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireSignatureValidated(int p0, string p1, byte[] p2, byte[] p3, [jX("SignatureValidity")] int p4);
		void FireTimestampFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireTimestampValidated(int p0, string p1, byte[] p2, byte[] p3, string p4, [jX("SignatureValidity")] int p5, [jX("ChainValidity")] int p6, int p7);
		/// <summary>
		/// p2 is tagged with jX here, as in bfZ, while the ASiC and PDF interfaces leave the same
		/// parameter untagged.
		/// </summary>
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
