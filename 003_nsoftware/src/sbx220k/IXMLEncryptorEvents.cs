/*
 * Error and notification callbacks plus text and element formatting callbacks. Their string arrays
 * let handlers write values back to the caller.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface IXMLEncryptorEvents
	{
		void FireError(int p0, string p1);
		void FireFormatText(string[] p0, int p1, int p2, string p3);
		void FireFormatElement(string[] p0, string[] p1, int p2, string p3, bool p4);
		void FireNotification(string p0, string p1);
	}
}
