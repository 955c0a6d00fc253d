/*
 * A notification giving an issuer name, a serial number and whether a certificate was found.
 */
namespace CadesSigning
{
    public delegate void CertificateFoundHandler(object Sender, string IssuerRDN, byte[] SerialNumber, bool CertFound);
}
