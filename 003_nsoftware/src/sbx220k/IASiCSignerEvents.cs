/*
 * Callback interface of twenty void methods. They cover signature and timestamp discovery and
 * results, chain element lookup, download and storage, TLS session steps, container loading, file
 * extraction, external signing, timestamp requests, errors and notifications. Every member of
 * IASiCVerifierEvents appears here with the same signature, and only FireExternalSign and
 * FireTimestampRequest are added. A class implementing both interfaces therefore needs one body
 * per shared method name.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface IASiCSignerEvents
	{
		void FireSignatureFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireSignatureValidated(int p0, string p1, byte[] p2, byte[] p3, [jX("SignatureValidity")] int p4);
		void FireChainValidated(int p0, string p1, int p2, int p3);
		void FireTimestampFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireTimestampValidated(int p0, string p1, byte[] p2, byte[] p3, string p4, [jX("SignatureValidity")] int p5, [jX("ChainValidity")] int p6, int p7);
		void FireError(int p0, string p1);
		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
		void FireNotification(string p0, string p1);
		void FireChainElementNeeded(int p0, string p1, string p2);
		void FireChainElementDownload(int p0, string p1, string p2, string p3, int[] p4);
		void FireChainElementStore(int p0, byte[] p1, string[] p2);
		void FireChainValidationProgress(string p0, string p1, string p2, int[] p3);
		void FireTLSCertValidate(string p0, string p1, bool[] p2);
		void FireTLSHandshake(string p0, bool[] p1);
		void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
		void FireTLSShutdown(string p0);
		void FireTLSCertNeeded(string p0, string p1);
		void FireContainerLoaded(bool[] p0);
		/// <summary>
		/// p1 is the only long parameter in this interface, and the bool and string arrays after p2
		/// are elements the handler can fill for the caller to read.
		/// </summary>
		void FireFileExtractionStart(string p0, long p1, string p2, bool[] p3, string[] p4);
		void FireTimestampRequest(string p0, string p1, string[] p2, bool[] p3);
	}
}
