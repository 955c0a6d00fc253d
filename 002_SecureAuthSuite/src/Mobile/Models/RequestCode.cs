namespace Secure.Auth.Suite.Mobile.Models
{
    /// <summary>
    /// Absent from the first commit: the request codes the platform install flows report back with
    /// (SecureAuthViewModel.OnInstallationComplete), the values of Config's Android request codes.
    /// </summary>
    public enum RequestCode
    {
        INSTALL_CERTIFICATE = Utils.Config.ANDROID_INSTALL_CERT_TO_KEYCHAIN,
        INSTALL_WIFI_PROFILE = Utils.Config.ANDROID_INSTALL_WIFI_NETWORK,
        VERIFY_WIFI_PROFILE = Utils.Config.ANDROID_REINSTALL_WIFI_NETWORK
    }
}
