// Stands in for the device's own storage that the Android platform services write to (its keychain, installed
// certificates, Wi-Fi and enrolment profiles): a folder of this machine, under the user's local application data.
namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    internal static class DeviceFolder
    {
        /// <summary>The path of a file in the device folder (created when missing).</summary>
        public static string File(string name)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "secure_auth_device");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }
    }
}
