/*
 * Delegate passing the sender along with a certificate string and a CA certificate string.
 */
namespace Core
{
	public delegate void CertificateEventHandler2(object Sender, string Cert, string CACert);
}
