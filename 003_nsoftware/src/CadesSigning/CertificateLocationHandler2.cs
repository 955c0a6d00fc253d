/*
 * Third delegate with the Cert, CACert, Location shape; none of the three derives from or converts
 * to another.
 */
namespace CadesSigning
{
public delegate void CertificateLocationHandler2(object Sender, string Cert, string CACert, string Location);
}
