/*
 * Callback interface of twenty-one void methods covering errors and notifications, encryption and
 * document loading, and external signing and decryption. It also covers TLS steps, chain element
 * lookup and progress, signature, chain and timestamp results, timestamp requests and widget
 * pre-rendering. It is a superset of IPDFVerifierEvents with identical signatures for every shared
 * member, adding FireExternalSign, FireExternalDecrypt, FireTimestampRequest and
 * FirePreRenderWidget.
 */
namespace sbx220k
{	
	public interface IPDFSignerEvents
	{
		void FireError(int p0, string p1);
		void FireEncrypted(bool p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5);
		void FireDocumentLoaded(bool[] p0);
		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
		void FireExternalDecrypt(string p0, string p1, string p2, string p3, string[] p4);
		void FireNotification(string p0, string p1);
		void FireTLSCertValidate(string p0, string p1, bool[] p2);
		void FireTLSHandshake(string p0, bool[] p1);
		void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
		void FireTLSShutdown(string p0);
		void FireTLSCertNeeded(string p0, string p1);
		void FireChainElementNeeded(int p0, string p1, string p2);
		void FireChainElementDownload(int p0, string p1, string p2, string p3, int[] p4);
		void FireChainValidationProgress(string p0, string p1, string p2, int[] p3);
		void FireSignatureFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireSignatureValidated(int p0, string p1, byte[] p2, byte[] p3, int p4);
		void FireChainValidated(int p0, string p1, int p2, int p3);
		void FireTimestampFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireTimestampValidated(int p0, string p1, byte[] p2, byte[] p3, string p4, int p5, int p6, int p7);
		void FireTimestampRequest(string p0, string p1, string[] p2, bool[] p3);
		/// <summary>
		/// Both parameters are bool arrays, so a handler can answer only by setting their elements.
		/// </summary>
		void FirePreRenderWidget(bool[] p0, bool[] p1);
	}
}
