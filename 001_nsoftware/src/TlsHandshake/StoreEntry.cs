/*
 * One loaded item; which of its slots is non-null decides how CertificateCollection reads its
 * certificate and key.
 */
namespace TlsHandshake
{
internal class StoreEntry
{
public KeyMaterial2 Key;
public CertificateData Certificate;
public Pkcs12Archive Archive;
public KeyCertPair Pair;
public Pkcs7Data CertificateBag;
public SecurityKeyData ShroudedKey;
public BcfksData EncryptedBag;
public byte[] RawData=LicenseChecker.Empty;
}
}
