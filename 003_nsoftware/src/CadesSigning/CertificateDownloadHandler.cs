/*
 * Same parameters as CertificateChainHandler, but a separate delegate type, so instances of one
 * don't convert to the other.
 */
namespace CadesSigning
{
public delegate void CertificateDownloadHandler(object Sender, string Cert, string CACert, string Location);
}
