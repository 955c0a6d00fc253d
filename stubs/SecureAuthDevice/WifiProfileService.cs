// Stands in for Platforms/Services/WifiProfileService.cs (an EAP-TLS enterprise Wi-Fi network given to the Android Wi-Fi
// manager): the same network written as a profile file of the device folder: SSID, identity, EAP method, domain suffix,
// auto-join, the CA certificates (PEM) and the client certificate with its key (PKCS#12, base64). The configuration is
// accepted at once.
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Secure.Auth.Suite.Mobile.Models;
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class WifiProfileService : IWifiProfileService
    {
        public bool ConfigureEnterpriseWifi(string entityId, WlanModel wlanModel, List<X509Certificate2> caCerts, X509Certificate2 clientCert, int requestCode)
        {
            var profile = new
            {
                wlanModel.Ssid,
                Identity = entityId,
                EapMethod = "TLS",
                wlanModel.DomainSuffix,
                wlanModel.AutoJoin,
                CaCertificates = caCerts.Select(c => c.ExportCertificatePem()).ToList(),
                ClientCertificate = Convert.ToBase64String(clientCert.Export(X509ContentType.Pkcs12, "")),
            };
            File.WriteAllText(DeviceFolder.File("wifi-" + wlanModel.Ssid + ".json"), JsonSerializer.Serialize(profile, new JsonSerializerOptions { WriteIndented = true }));
            Console.WriteLine($"[wifi] enterprise network {wlanModel.Ssid} for {entityId}");
            return true;
        }

        public void ProfileDownloaded()
        {
        }
    }
}
