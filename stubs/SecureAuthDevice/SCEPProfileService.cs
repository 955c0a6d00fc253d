// Stands in for the platform's SCEPProfileService (absent from the repo; on the phone it fetches the enrolment profile of
// the device from the server's SCEP address and hands it to the system to install): the enrolment request the profile is
// fetched with (address, device, token, domain, product) is written to a file of the device folder.
using System.Text.Json;
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class SCEPProfileService : ISCEPProfileService
    {
        public void DownloadSCEPProfile(string deviceId, string scepEnrollUrl, string deviceToken, string deviceDomain, string product)
        {
            var profile = new { ScepEnrollUrl = scepEnrollUrl, DeviceId = deviceId, DeviceToken = deviceToken, Domain = deviceDomain, Product = product };
            File.WriteAllText(DeviceFolder.File("scep-" + deviceId + ".json"), JsonSerializer.Serialize(profile, new JsonSerializerOptions { WriteIndented = true }));
            Console.WriteLine($"[scep] enrolment profile of device {deviceId} for {product} at {scepEnrollUrl}");
        }

        public void ProfileDownloaded()
        {
        }
    }
}
