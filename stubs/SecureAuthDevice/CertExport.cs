// Stands in for Platforms/Services/CertExport.cs (MainActivity.InstallCertificate: the certificate handed to the Android
// keychain as PKCS#12 under the alias serial-user-DevAuth): the same PKCS#12 written to a file of that name in the
// device folder.
using System.Security.Cryptography.X509Certificates;
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class CertExport : ICertExport
    {
        readonly NLog.ILogger Log = NLog.LogManager.GetCurrentClassLogger();

        public void ExportCertificate(X509Certificate2 certificate, string userId)
        {
            Log.Info("Installing certificate " + certificate.SerialNumber + " for " + userId);
            string alias = certificate.SerialNumber + "-" + userId + "-DevAuth";
            File.WriteAllBytes(DeviceFolder.File(alias + ".p12"), certificate.Export(X509ContentType.Pfx, ""));
        }
    }
}
