/*
 * Cert and CACert notification with the same signature as CertificateNeededHandler, though C#
 * won't convert between the two delegate types.
 */
namespace CadesSigning
{
public delegate void CertificateAuthorityHandler(object Sender, string Cert, string CACert);
}
