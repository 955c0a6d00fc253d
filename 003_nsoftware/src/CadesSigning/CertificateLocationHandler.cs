/*
 * A notification carrying a certificate, its CA certificate and a location string.
 */
namespace CadesSigning
{
    public delegate void CertificateLocationHandler(object Sender, string Cert, string CACert, string Location);
}
