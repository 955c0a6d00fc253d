/*
 * Four callbacks: error, external signing, notification and certificate validation, the last
 * answering through a bool array.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface bkV
	{
		void FireError(int p0, string p1);
		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
		void FireNotification(string p0, string p1);
		void FireTLSCertValidate(string p0, string p1, bool[] p2);
	}
}
