/*
 * Checks an X509Certificate2 for validity, and checks a TElX509Certificate with its password for
 * revocation.
 */
using SBX509;
using System.Security.Cryptography.X509Certificates;

namespace Secure.Auth.Suite.Mobile.Services
{
    public interface ICertValidation
    {
        bool IsCertValid(X509Certificate2 cert);
        bool IsCertRevoked(TElX509Certificate telCert, string certPass);
    }
}
