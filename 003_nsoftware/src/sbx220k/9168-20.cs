/*
 * Declares two callback interfaces of void methods. bfI carries the error, notification and
 * external-sign calls. bfL builds on bfb with reference, chain, TLS, message, signature and
 * timestamp calls, and it does not inherit bfI. Array parameters are passed as references, so a
 * handler can set their elements and the caller reads the changed values after the call returns.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
namespace sbx220k
{
	public interface bfI
	{
		void FireError(int p0, string p1);
		void FireNotification(string p0, string p1);
		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
	}

	public interface bfL : bfb
	{
		void FireReferenceValidated(int p0, string p1, string p2, string p3, bool p4);
		void FireChainElementStore(int p0, byte[] p1, string[] p2);
		void FireChainElementNeeded(int p0, string p1, string p2);
		void FireChainElementDownload(int p0, string p1, string p2, string p3, int[] p4);
		void FireChainValidated(int p0, string p1, int p2, int p3);
		void FireChainValidationProgress(string p0, string p1, string p2, int[] p3);
		/// <summary>
		/// A bool array is the only parameter, so its elements are all that this call passes either
		/// way.
		/// </summary>
		void FireMessageLoaded(bool[] p0);
		void FireTLSCertValidate(string p0, string p1, bool[] p2);
		void FireTLSHandshake(string p0, bool[] p1);
		void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
		void FireTLSShutdown(string p0);
		void FireTLSCertNeeded(string p0, string p1);
		void FireSignatureFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireSignatureValidated(int p0, string p1, byte[] p2, byte[] p3, [jX("SignatureValidity")] int p4);
		void FireTimestampFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireTimestampValidated(int p0, string p1, byte[] p2, byte[] p3, string p4, [jX("SignatureValidity")] int p5, [jX("ChainValidity")] int p6, int p7);
		void FireTimestampRequest(string p0, string p1, string[] p2, bool[] p3);
	}
}
