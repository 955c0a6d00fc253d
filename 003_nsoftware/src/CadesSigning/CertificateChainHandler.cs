/*
 * Cert, CACert and Location callback; CertificateDownloadHandler and CertificateLocationHandler2
 * have exactly this parameter list.
 */
namespace CadesSigning
{
public delegate void CertificateChainHandler(object Sender, string Cert, string CACert, string Location);
}
