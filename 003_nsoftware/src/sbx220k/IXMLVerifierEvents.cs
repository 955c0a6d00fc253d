/*
 * Six callbacks for errors, notifications, reference resolution and validation, and signature
 * discovery and validation. FireSignatureValidated tags p4 with XMLSignatureValidity rather than
 * SignatureValidity.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface IXMLVerifierEvents
	{
		void FireError(int p0, string p1);
		void FireReferenceValidated(int p0, string p1, string p2, string p3, bool p4);
		void FireResolveReference(int p0, string p1);
		void FireSignatureFound(int p0, string p1, byte[] p2, byte[] p3, bool p4, bool[] p5, bool[] p6);
		void FireSignatureValidated(int p0, string p1, byte[] p2, byte[] p3, [jX("XMLSignatureValidity")] int p4);
		void FireNotification(string p0, string p1);
	}
}
