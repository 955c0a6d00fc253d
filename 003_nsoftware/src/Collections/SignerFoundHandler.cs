/*
 * Reports the issuer, serial number and whether the certificate was found; nothing is passed by
 * ref.
 */
namespace Collections {
public delegate void SignerFoundHandler(object Sender, string IssuerRDN, byte[] SerialNumber, bool CertFound);

}
