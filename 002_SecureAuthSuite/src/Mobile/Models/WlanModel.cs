/*
 * Plain settings record describing one Wi-Fi network profile: SSID, authentication and EAP
 * settings, the RADIUS server domain suffix and join behaviour. It only holds values; nothing here
 * validates them or applies them to the device.
 */
namespace Secure.Auth.Suite.Mobile.Models
{
    /// <summary>
    /// String properties stay null and both flags stay false until set.
    /// </summary>
    public class WlanModel
    {
        /// <summary>
        /// Wi-Fi network SSID
        /// </summary>
        public string Ssid { get; set; }

        /// <summary>
        /// Authentication Type e.g. WPA2 PEAP 
        /// </summary>
        public string AuthType { get; set; }

        /// <summary>
        /// Wi-Fi auto-join configuration
        /// </summary>
        public bool AutoJoin { get; set; }

        /// <summary>
        /// Whether Wi-Fi is a hidden network or not
        /// </summary>
        public bool HiddenNetwork { get; set; }

        /// <summary>
        /// EAP Protocol
        /// </summary>
        public string EAPProtocol { get; set; }

        /// <summary>
        /// EAP Domain suffix - Radius Server
        /// </summary>
        public string DomainSuffix { get; set; }

        /// <summary>
        /// EAP Authentication issuer
        /// </summary>
        public string AuthIssuer { get; set; }
    }
}
