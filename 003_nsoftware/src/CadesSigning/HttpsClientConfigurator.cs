/*
 * Configures an HTTPS client in two steps: first it applies the shared socket, proxy and TLS
 * settings through SimpleSslConfigurator, then it sets or resets the client's own HTTP proxy
 * fields.
 */
using CadesSigning;
using SBHTTPSClient;

namespace CadesSigning
{
    public class HttpsClientConfigurator
    {
        public static void ApplySettings(SBHTTPSClient.TElHTTPSClient Client,
           LoggerInfo SocketSettings, ChainValidityResult ProxySettings, TlsOptions TLSSettings)
        {
            SimpleSslConfigurator.ApplySettings((SBSimpleSSL.TElCustomSimpleSSLClient)Client, SocketSettings, ProxySettings, TLSSettings);

            // The HTTP proxy is turned on only when ProxySettings is non-null, _KU is true and _yn
            // is ptHTTP_UserDefined. In every other case each proxy field is reset to empty or
            // zero, so values from an earlier configuration don't carry over.
            if (ProxySettings != null && ProxySettings._KU && ProxySettings._yn == SBSocket.ProxyType.ptHTTP_UserDefined)
            {
                Client.UseHTTPProxy = true;
                Client.HTTPProxyUsername = ProxySettings._aTA;
                Client.HTTPProxyPassword = ProxySettings._D9;
                Client.HTTPProxyHost = ProxySettings._95b;
                Client.HTTPProxyPort = ProxySettings._8BC;
                Client.HTTPProxyRequestHeaders.Text = ProxySettings._uhA;
                Client.HTTPProxyAuthentication = ProxySettings._dZB;
            }
            else
            {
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
