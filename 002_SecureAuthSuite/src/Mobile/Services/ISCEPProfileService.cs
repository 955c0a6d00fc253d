/*
 * DownloadSCEPProfile takes a device ID, enrollment URL, token, domain and product, and is paired
 * with a separate ProfileDownloaded call.
 */
namespace Secure.Auth.Suite.Mobile.Services
{
    public interface ISCEPProfileService
    {
        void DownloadSCEPProfile( string deviceId, string scepEnrollUrl, string deviceToken, string deviceDomain, string product);

        void ProfileDownloaded();
    }
}
