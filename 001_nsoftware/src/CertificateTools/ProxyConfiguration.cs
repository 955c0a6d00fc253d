using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Globalization;
using System.Security.Cryptography;
using System.Net.Security;

#if !MONODROID
using Microsoft.Win32;

#endif
namespace CertificateTools
{
	/// <summary>Authentication settings used when connecting through a proxy or to a server.</summary>
	internal class ProxyConfiguration : CloneableBase
	{
		public const int AuthBasic = 0;
		public const int AuthDigest = 1;
		public const int AuthProprietary = 2;
		public const int AuthNone = 3;
		public const int AuthNtlm = 4;
		public const int AuthNegotiate = 5;
		public const int AuthAutomatic = 6;
		public const string BasicName = "Basic";
		public const string DigestName = "Digest";
		public const string ProprietaryName = "Proprietary";
		public const string NoneName = "None";
		public const string NtlmName = "NTLM";
		public const string NegotiateName = "Negotiate";
		public const string AutomaticName = "Automatic";
		private int defaultScheme;
		private int scheme;
		private bool bypassOnLocal;
		public string AuthorizationHeader = "";
		private string password = "";
		private int port = 80;
		private string host = "";
		private string username = "";
		private string realm = "";
		private bool enabled = true;
		public ProxyConfiguration()
		{
		}

		public ProxyConfiguration(string host, int port) : this(host,port,"","",0,false)
		{
		}

		public ProxyConfiguration(string host, int port, string username, string password) : this(host,port,username,password,0,false)
		{
		}

		public ProxyConfiguration(string host, int port, string username, string password, int defaultScheme, bool bypassOnLocal)
		{
			this.SetHost(host);
			this.SetPassword(password);
			this.SetPort(port);
			this.SetDefaultScheme(defaultScheme);
			this.SetUsername(username);
			this.SetBypassOnLocal(bypassOnLocal);
		}

		/// <summary>Returns the authentication scheme as a string.</summary>
		/// <returns>Authentication scheme as a string.</returns>
		public string GetSchemeName()
		{
			return SchemeName(this.scheme);
		}

		/// <summary>Returns the authentication scheme as an integer. </summary>
		/// <returns>Authentication scheme as an integer.</returns>
		public int GetScheme()
		{
			return this.scheme;
		}

		/// <summary>Returns the value of the authorization header.</summary>
		public string GetAuthorizationHeader()
		{
			return AuthorizationHeader;
		}

		/// <summary>Returns the password used to authenticate.</summary>
		public string GetPassword()
		{
			return password;
		}

		/// <summary>Returns the port of the server.</summary>
		public int GetPort()
		{
			return port;
		}

		/// <summary>Returns the name (or IP address) of the server.</summary>
		public string GetHost()
		{
			return host;
		}

		/// <summary>Returns the default authentication scheme.</summary>
		public int GetDefaultScheme()
		{
			return defaultScheme;
		}

		public int GetEffectiveScheme(bool useNoneForBasic)
		{
			if (this.defaultScheme == 0 & useNoneForBasic)
			{
				return 3;
			}
			return this.defaultScheme;
		}

		/// <summary>Returns the user name used to authenticate.</summary>
		public string GetUsername()
		{
			return username;
		}

		public bool IsBypassOnLocal()
		{
			return bypassOnLocal;
		}

		/// <summary>Sets the authentication scheme.</summary>
		public void SetScheme(int value)
		{
			if ( this.scheme != value )
			{
				this.AuthorizationHeader = "";
				if ( value == 3 )
				{
					this.username = "";
					this.password = "";
				}
			}

			this.scheme = value;
		}

		/// <summary>Sets a ready-made authorization header and switches to the proprietary scheme.</summary>
		public void SetPreauthHeader(string value)
		{
			this.AuthorizationHeader = value == null ? "" : value;
			this.scheme = 2;
		}

		/// <summary>Sets the password used to authenticate.</summary>
		public void SetPassword(string value)
		{
			this.password = StringUtil._RQC(value);
			this.UpdateAuthorizationHeader();
		}

		/// <summary>Sets the port of the server.</summary>
		public void SetPort(int value)
		{
			this.port = value;
		}

		/// <summary>Sets the name (or IP address) of the server.</summary>
		public void SetHost(string value)
		{
			this.host = value != null ? value : "";
		}

		/// <summary>Sets the default authentication scheme.</summary>
		public void SetDefaultScheme(int value)
		{
			this.defaultScheme = value;
		}

		/// <summary>Sets the user name used to authenticate.</summary>
		public void SetUsername(string value)
		{
			this.username = StringUtil._RQC(value);
			this.UpdateAuthorizationHeader();
		}

		public void SetEnabled(bool value)
		{
			this.enabled = value;
		}

		public bool IsEnabled()
		{
			return this.enabled;
		}

		public void SetRealm(string value)
		{
			this.realm = value;
		}

		public string GetRealm()
		{
			return this.realm;
		}

		public void SetBypassOnLocal(bool value)
		{
			this.bypassOnLocal = value;
		}

		public static string SchemeName(int value)
		{
			switch (value)
			{
			case 0:
				return BasicName;
			case 1:
				return DigestName;
			case 2:
				return ProprietaryName;
			case 3:
				return NoneName;
			case 4:
				return NtlmName;
			case 5:
				return NegotiateName;
			case 6:
				return AutomaticName;
			default:
				return "";
			}
		}

		public static string ProtectValue(string value, TextBuffer buffer)
		{
			if (ByteConstants._bzf())
			{
				return WinHttpNative._t5C(value, buffer);
			}
			return "";
		}

		/// <summary>Reads from the registry whether the system proxy is enabled; errors are rethrown only if <paramref name="throwOnError"/> is true.</summary>
		public static bool IsProxyEnabled(bool throwOnError)
		{
			try
			{
				return RegistryHelper.ReadUserRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings","ProxyEnable").Equals("1");
			}
			catch (Exception ex)
			{
				if (throwOnError)
				{
					throw new NativeException(0,NativeException._9NG(ex));
				}
			}
			return false;
		}

		/// <summary>Reads the system proxy server from the registry; errors are rethrown only if <paramref name="throwOnError"/> is true.</summary>
		public static string GetProxyServer(bool throwOnError)
		{
			try
			{
				return RegistryHelper.ReadUserRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings","ProxyServer");
			}
			catch (Exception ex)
			{
				if (throwOnError)
				{
					throw new NativeException(0,NativeException._9NG(ex));
				}
			}
			return "";
		}

		/// <summary>Similar to <see cref="MatchesBypassEntry"/>, with the distinction being that it obtains the bypass list from the operating system registry.</summary>
		public static bool IsAddressBypassed(string destinationHost, int destinationPort, string destinationScheme)
		{
			try
			{
				return MatchesBypassEntry(RegistryHelper.ReadUserRegistryValue("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings","ProxyOverride"),destinationHost,destinationPort,destinationScheme);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>Informs the caller whether the proxy will be bypassed for the given destination based on the proxy bypass rules, destination scheme, destination host name, and destination port.</summary>
		public static bool MatchesBypassEntry(string bypassList, string destinationHost, int destinationPort, string destinationScheme)
		{
			try
			{
				if ( bypassList == null || bypassList.Trim().Length == 0 )
				{
					return false;
				}

				string[] entries = bypassList.Split(new char[]
				{
					';'
				}, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < entries.Length; i++)
				{
					entries[i] = entries[i].Trim().ToLower(CultureInfo.InvariantCulture);
				}

				if ( entries.Length == 0 )
				{
					return false;
				}

				if ( destinationScheme != null && destinationScheme.Trim().Length > 0 )
				{
					destinationScheme = destinationScheme.Trim().ToLower(CultureInfo.InvariantCulture);
					if ( !destinationScheme.EndsWith("://",StringComparison.OrdinalIgnoreCase) )
					{
						destinationScheme += "://";
					}

					for (int j = 0; j < entries.Length; j++)
					{
						if ( entries[j].Equals(destinationScheme) )
						{
							return true;
						}
					}
				}

				if ( destinationPort > 0 )
				{
					for (int k = 0; k < entries.Length; k++)
					{
						if ( entries[k].Equals(destinationPort.ToString() ?? "") )
						{
							return true;
						}
					}
				}

				if ( destinationHost != null && destinationHost.Trim().Length > 0 )
				{
					destinationHost = destinationHost.Trim().ToLower(CultureInfo.InvariantCulture);
					for (int l = 0; l < entries.Length; l++)
					{
						if ( entries[l].ToLower(CultureInfo.InvariantCulture).Equals(destinationHost) )
						{
							return true;
						}

						if ( entries[l].Contains("*") )
						{
							bool matched = false;
							string remainingHost = destinationHost;
							string remainingPattern = entries[l];
							while (remainingHost.Length > 0 && remainingPattern.Length > 0)
							{
								if ( remainingPattern.Equals("*") )
								{
									matched = true;
									break;
								}

								if (remainingPattern[0] == '*')
								{
									while (remainingPattern.Length > 0 && remainingPattern[0] == '*')
									{
										remainingPattern = StringUtil._Oob(remainingPattern,1);
									}

									if (remainingPattern.Length == 0)
									{
										matched = true;
										break;
									}

									int nextStarIndex = remainingPattern.IndexOf("*",StringComparison.OrdinalIgnoreCase);
									string segment = ( nextStarIndex < 0 ) ? remainingPattern : StringUtil._kUA(remainingPattern,0,nextStarIndex);
									int segmentIndex = remainingHost.IndexOf(segment,StringComparison.OrdinalIgnoreCase);
									if (segmentIndex < 0)
									{
										break;
									}

									remainingHost = StringUtil._Oob(remainingHost,segmentIndex);
								}
								else
								{
									int starIndex = remainingPattern.IndexOf("*",StringComparison.OrdinalIgnoreCase);
									if (starIndex < 0)
									{
										matched = remainingPattern.Equals(remainingHost);
										break;
									}

									if (remainingHost.Length < starIndex || !StringUtil._kUA(remainingHost,0,starIndex).Equals(StringUtil._kUA(remainingPattern,0,starIndex)))
									{
										break;
									}

									remainingHost = StringUtil._Oob(remainingHost,starIndex);
									remainingPattern = StringUtil._Oob(remainingPattern,starIndex);
								}
							}

							if ( matched )
							{
								return true;
							}
						}
					}
				}

				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void UpdateAuthorizationHeader()
		{
			if (this.username.Length == 0 && this.password.Length == 0)
			{
				this.AuthorizationHeader = "";
				return;
			}
			switch (this.scheme)
			{
			case 0:
				break;
			default:
				return;
			}
			this.AuthorizationHeader = "Basic " + StringUtil._lhH(1,this.username + ":" + this.password);
		}

		public override object Clone()
		{
			return base.MemberwiseClone();
		}
	}
}
