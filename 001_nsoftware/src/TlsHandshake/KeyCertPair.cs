/*
 * Binds a key to the certificate matched with it by PairKeysWithCertificates.
 */
namespace TlsHandshake
{
internal class KeyCertPair
{
public CertificateData Certificate;
public KeyMaterial2 Key;
}
}
