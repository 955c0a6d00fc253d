/*
 * Applies the shared socket, proxy and TLS settings to an HTTPS client, then either copies the
 * HTTP proxy options onto it or clears them.
 */
using SBHTTPSClient;
using SBSimpleSSL;

namespace Core {

	public class HttpProxyConfigurator {
		public static void ApplySettings(TElHTTPSClient Client, SocketSettingsStore SocketSettings, ProxyOptions ProxySettings, TlsSettingsData TLSSettings) {
			TlsSettingsApplier.ApplySettings(Client, SocketSettings, ProxySettings, TLSSettings);
			// Only ProxyType 4 enables the HTTP proxy; a null ProxySettings or any other type
			// takes the reset branch.
			if (ProxySettings != null && ProxySettings.ProxyType == 4) {
				Client.UseHTTPProxy = true;
				Client.HTTPProxyUsername = ProxySettings.Username;
				Client.HTTPProxyPassword = ProxySettings.Password;
				Client.HTTPProxyHost = ProxySettings.Address;
				Client.HTTPProxyPort = ProxySettings.Port;
				Client.HTTPProxyRequestHeaders.Text = ProxySettings.RequestHeaders;
				Client.HTTPProxyAuthentication =  ProxySettings.AuthenticationMode;
			} else {
				// Clearing every field stops values from an earlier call lingering on a reused
				// client.
				Client.UseHTTPProxy = false;
				Client.HTTPProxyUsername = "";
				Client.HTTPProxyPassword = "";
				Client.HTTPProxyHost = "";
				Client.HTTPProxyPort = 0;
				Client.HTTPProxyRequestHeaders.Text = "";
				Client.HTTPProxyAuthentication = 0;
			}
		}
	}
}
