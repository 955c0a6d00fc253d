/*
 * Implements ICertExport on Android by passing the certificate and user id to the running
 * MainActivity instance, which installs it.
 */
using Secure.Auth.Suite.Mobile.Platforms.Android;
using Secure.Auth.Suite.Mobile.Services;
using System.Security.Cryptography.X509Certificates;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class CertExport : ICertExport
    {
        public void ExportCertificate(X509Certificate2 certificate, string userId)
        {
            MainActivity.Instance.InstallCertificate(certificate, userId);
        }
    }
}
