using System;

namespace Core
{
	// Moved unchanged out of the unbuilt TlsSettingsApplier.cs: the two members that apply socket, proxy and TLS
	// settings to the simple SSL client every HTTP request of Core.SecureHttpClient runs through (HttpProxyConfigurator).
	// The rest of the first-commit file sets the SSL engine's client (TElSSLClient), which is in no file of the repo.
	public partial class TlsSettingsApplier
	{
		/// <summary>
		/// Socket and proxy settings are applied even when TLSSettings is null; all TLS values are
		/// skipped then.
		/// </summary>
		public static void ApplySettings(SBSimpleSSL.TElCustomSimpleSSLClient Client, SocketSettingsStore SocketSettings, ProxyOptions ProxySettings, TlsSettingsData TLSSettings)
		{
			ApplySocketSettings(Client, SocketSettings, ProxySettings);
			if (TLSSettings != null)
			{
				// Configure runs first so the explicit values below override whatever it sets.
				Client.Configure(TLSSettings.GetBaseConfigurationValue());
				Client.Versions = TLSSettings.GetVersionFlags();
				Client.UseSSLSessionResumption = TLSSettings.UseSessionResumption;
				Client.ForceResumeIfDestinationChanges = TLSSettings.ForceResumeIfDestinationChanges;
				Client.UseExtendedMasterSecret = TLSSettings.UseExtendedMasterSecret;
				Client.SSLOptions = TLSSettings.GetSslOptionFlags();
				Client.RenegotiationAttackPreventionMode = TLSSettings.GetRenegotiationAttackPreventionModeValue();
				Client.AutoValidateCertificates = TLSSettings.AutoValidateCertificates;
				// Suites and curves are only changed by the list text, so suites or curves the
				// text does not name keep their current state.
				ApplyTLSCiphersuites(Client.Client, TLSSettings.CipherSuites);
				ApplyTLSECCurves(Client.Client, TLSSettings.ECCurves);
				// Extensions are applied after EMS is set, so an "ems" entry in the text overrides
				// UseExtendedMasterSecret.
				if (!string.IsNullOrEmpty(TLSSettings.Extensions))
				{
					ApplyTLSExtensions(Client.Client, TLSSettings.Extensions);
				}

				Client.TLSSessionGroup = TLSSettings.AuxiliaryText;
				Client.TLSSessionLifetime = TLSSettings.HandshakeTimeout;
			}
		}

		public static void ApplySocketSettings(SBSocketClient.TElBaseSocketClient SocketClient, SocketSettingsStore SocketSettings, ProxyOptions ProxySettings)
		{
			if (SocketSettings != null)
			{
				SocketClient.SocketTimeout = SocketSettings.Timeout;
				SocketClient.LocalAddress = SocketSettings.LocalAddress;
				SocketClient.LocalPort = SocketSettings.LocalPort;
				SocketClient.IncomingSpeedLimit = SocketSettings.IncomingSpeedLimit;
				SocketClient.OutgoingSpeedLimit = SocketSettings.OutgoingSpeedLimit;
				SocketClient.UseIPv6 = SocketSettings.UseIPv6;
			}

			// Every SOCKS and web tunnel field is reset first, so switching proxy type leaves
			// nothing from the last setup. ProxyType 0 and 4 both end with no proxy.
			if (ProxySettings != null)
			{
				SocketClient.UseSocks = false;
				SocketClient.SocksUserCode = "";
				SocketClient.SocksPassword = "";
				SocketClient.SocksServer = "";
				SocketClient.SocksPort = 0;
				SocketClient.SocksAuthentication = SBSocket.TElSocksAuthentication.saNoAuthentication;
				SocketClient.SocksUseIPv6 = false;
				SocketClient.UseWebTunneling = false;
				SocketClient.WebTunnelUserId = "";
				SocketClient.WebTunnelPassword = "";
				SocketClient.WebTunnelAddress = "";
				SocketClient.WebTunnelPort = 0;
				SocketClient.WebTunnelRequestHeaders.Text = "";
				SocketClient.WebTunnelResponseHeaders.Text = "";
				SocketClient.WebTunnelAuthentication = 0;
				if (ProxySettings.ProxyType != 0)
				{
					switch (ProxySettings.ProxyType)
					{
						// Types 1 and 2 are both SOCKS: 1 selects SOCKS4 and 2 SOCKS5.
						case 1:
						case 2:
							SocketClient.UseSocks = true;
							SocketClient.SocksUserCode = ProxySettings.Username;
							SocketClient.SocksPassword = ProxySettings.Password;
							SocketClient.SocksServer = ProxySettings.Address;
							SocketClient.SocksPort = ProxySettings.Port;
							SocketClient.SocksUseIPv6 = ProxySettings.UseIPv6;
							if (ProxySettings.Authentication == 0)
							{
								SocketClient.SocksAuthentication = SBSocket.TElSocksAuthentication.saNoAuthentication;
							}
							else if (ProxySettings.Authentication == 1)
							{
								SocketClient.SocksAuthentication = SBSocket.TElSocksAuthentication.saUsercode;
							}
							else
							{
								// Any authentication value other than 0 or 1 stops here with an
								// error; fields already set stay as they are.
								ValueUtilities.ThrowError("The specified authentication type is not supported by SOCKS");
							}

							if (ProxySettings.ProxyType == 1)
							{
								SocketClient.SocksVersion = SBSocket.TElSocksVersion.elSocks4;
							}
							else
							{
								SocketClient.SocksVersion = SBSocket.TElSocksVersion.elSocks5;
							}

							break;
						case 3:
							SocketClient.UseWebTunneling = true;
							SocketClient.WebTunnelAddress = ProxySettings.Address;
							SocketClient.WebTunnelPassword = ProxySettings.Password;
							SocketClient.WebTunnelPort = ProxySettings.Port;
							SocketClient.WebTunnelUserId = ProxySettings.Username;
							SocketClient.WebTunnelRequestHeaders.Text = ProxySettings.RequestHeaders;
							// Response headers are cleared because only request headers come from
							// the settings.
							SocketClient.WebTunnelResponseHeaders.Text = "";
							SocketClient.WebTunnelAuthentication = ProxySettings.AuthenticationMode;
							break;
						case 4:
							break;
					}
				}
			}
		}
	}
}
