/*
 * Callbacks for errors, notifications, external signing, reference resolution, and text and
 * element formatting; the formatting pair matches IXMLEncryptorEvents exactly.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface IXMLSignerEvents
	{
		void FireError(int p0, string p1);
		void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
		void FireResolveReference(int p0, string p1);
		void FireFormatText(string[] p0, int p1, int p2, string p3);
		void FireFormatElement(string[] p0, string[] p1, int p2, string p3, bool p4);
		void FireNotification(string p0, string p1);
	}
}
