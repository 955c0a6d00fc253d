/*
 * Configures an enterprise Wi-Fi network from a WlanModel, CA certificates, a client certificate
 * and a request code, returning a bool; ProfileDownloaded matches ISCEPProfileService.
 */
using Secure.Auth.Suite.Mobile.Models;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Secure.Auth.Suite.Mobile.Services
{
    public interface IWifiProfileService
    {
        bool ConfigureEnterpriseWifi(string entityId, WlanModel wlanModel, List<X509Certificate2> caCerts, X509Certificate2 clientCert, int requestCode);

        void ProfileDownloaded();
    }
}
