/*
 * A store holding one certificate. It can build a CSR string, import bytes with a passphrase that
 * defaults to empty, and export with a passphrase. It can also install the certificate under a
 * friendly name (non-exportable by default) and sign CMS data.
 */
using System.Security.Cryptography.X509Certificates;
using IRP.Common.Enumerator;

namespace Secure.Auth.Suite.Common.Interfaces
{
    public interface ICertStorage
    {
        X509Certificate2 Cert { get; }

        bool InMemory { get; set; }

        string GenerateCSR(X500DistinguishedName subjectName, int keyBits, string email, string upn, string generalName, X509NameType nameType, CertificateType certificateType);

        void Import(byte[] certBytes, string passphrase = "");

        byte[] Export(string passphrase);

        void Install(string friendlyName, bool exportable = false);

        string SignCms(string inputData, X509Certificate2 extraCert);
    }
}
