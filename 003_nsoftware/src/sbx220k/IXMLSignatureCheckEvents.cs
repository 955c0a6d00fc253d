/*
 * Four callbacks; unlike in IXMLVerifierEvents, the signature members here have no leading int and
 * start with a string.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{	
	public interface IXMLSignatureCheckEvents
	{
		void FireError(int p0, string p1);
		void FireNotification(string p0, string p1);
		void FireSignatureFound(string p0, byte[] p1, byte[] p2, bool p3, bool[] p4, bool[] p5);
		void FireSignatureValidated(string p0, byte[] p1, byte[] p2, [jX("XMLSignatureValidity")] int p3);
	}
}
