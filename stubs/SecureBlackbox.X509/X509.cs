// Stands in for SecureBlackbox's SBX509.TElX509Certificate, SBPKCS10.TElCertificateRequest and the licence check
// SBUtils.__Global.CheckLicenseKey (003's SB* units, not in 003's slice). The licence check refuses every key, so
// Generate fails with EElLicenseError as the library does on a bad key.
using System.Security.Cryptography.X509Certificates;

namespace SBBaseClasses
{
    public class EElLicenseError : Exception
    {
        public EElLicenseError(string message) : base(message) { }
    }
}

namespace SBUtils
{
    public static class __Global
    {
        /// <summary>No licence key is set here: always refuses.</summary>
        public static void CheckLicenseKey() =>
            throw new SBBaseClasses.EElLicenseError("SecureBlackbox license key is not set.");
    }
}

namespace SBX509
{
    public class TElX509Certificate
    {
        /// <summary>The DER of the certificate loaded.</summary>
        public byte[] CertificateBinary { get; private set; }

        /// <summary>Loads a DER, PEM or PKCS#12 certificate; 0 on success, else an error code.</summary>
        public int LoadFromBufferAuto(byte[] Buffer, int StartIndex, int Count, string Password)
        {
            try
            {
                byte[] data = Buffer.AsSpan(StartIndex, Count).ToArray();
                X509Certificate2 cert = X509Certificate2.GetCertContentType(data) == X509ContentType.Pkcs12
                    ? X509CertificateLoader.LoadPkcs12(data, Password)
                    : X509CertificateLoader.LoadCertificate(data);
                CertificateBinary = cert.RawData;
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }
    }
}

namespace SBPKCS10
{
    public class TElCertificateRequest
    {
        private byte[] _request;

        /// <summary>The private key generated with the request (none before Generate).</summary>
        public System.Security.Cryptography.AsymmetricAlgorithm PrivateKey { get; private set; }

        /// <summary>Generates the key pair and the signed request; checks the licence first.</summary>
        public virtual void Generate(int PublicKeyAlgorithm, int Bits, int SignatureAlgorithm)
        {
            SBUtils.__Global.CheckLicenseKey();
        }

        /// <summary>The request as PEM; false when none was generated.</summary>
        public bool SaveToBufferPEM(ref byte[] Buffer)
        {
            if (_request == null) return false;
            Buffer = _request;
            return true;
        }
    }
}
