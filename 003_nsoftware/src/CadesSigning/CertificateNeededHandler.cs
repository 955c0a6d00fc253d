/*
 * Cert and CACert callback that gives the handler no way to send a value back.
 */
namespace CadesSigning
{
public delegate void CertificateNeededHandler(object Sender, string Cert, string CACert);
}
