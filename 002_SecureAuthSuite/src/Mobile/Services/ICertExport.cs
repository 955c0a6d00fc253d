/*
 * Exports an X509 certificate together with a given user ID.
 */
using System.Security.Cryptography.X509Certificates;

namespace Secure.Auth.Suite.Mobile.Services
{
    public interface ICertExport
    {
        public void ExportCertificate(X509Certificate2 certificate, string userId);
    }
}
