/*
 * Snake_case property keys for Wi-Fi settings: SSID, authentication and EAP type, auto-connect,
 * hidden network, domain suffix and issuer.
 */
namespace Secure.Auth.Suite.Common.Utils
{
    internal static class ExtensionPropertyConstants
    {
        internal const string WIFI_SSID        = "wifi_ssid";
        internal const string AUTH_TYPE        = "auth_type";
        internal const string AUTO_CONNECT     = "auto_connect";
        internal const string CONNECT_HIDDEN_NETWORK = "connect_hidden_network";
        internal const string EAP_TYPE         = "eap_type";
        internal const string DOMAIN_SUFFIX    = "domain_suffix";
        internal const string AUTH_ISSUER      = "auth_issuer";
    }
}
