// Moved unchanged from Core/SocketBase.cs: the TLS servers' settings applier. The rest of that file (the DTLS
// server's packet queue and socket threads on Core/DtlsServer.cs) stays out of the build.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;

namespace Core
{
	using SBBaseClasses;
	using SBSocket;
	using SBThreading;
	using SBUtils;
	using SBStrUtils;
	using SBSSLServer;
	using SBSSLConstants;

	public class ServerConfigurator : TlsSettingsData
	{
		/// <summary>
		/// Value is a list split on ';' or ','. A leading '-' disables an entry, and a leading '+'
		/// or no sign enables it. Enabled matches get falling priorities in list order. For "A;B",
		/// A gets 10000 and B gets 9999, so earlier entries rank higher.
		/// </summary>
		public void ChangeCiphersuites(TElSimpleSSLServer Server, TElSSLServer LowerLevelServer, string Value)
		{
			int i;
			int count = 10000;
			short j;
			string[] strings;
			string s = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
			strings = SBStrUtils.__Global.StringSplit(s, ';', true);
			if (strings != null)
			{
				for (i = 0; i < strings.Length; i++)
				{
					s = strings[i];
					bool enabled = true;
					if (s[0] == '-')
						enabled = false;
					if ((s[0] == '-') || (s[0] == '+'))
						s = SBStrUtils.__Global.StringRemove(s, 0, 1);
					// "all" sets every suite id from 0 to 241. The name lookup below still runs
					// for it, so it never changes a priority unless a suite is named "all".
					if (s == "all")
						for (j = (short)0; j <= (short)241; j++)
						{
							if (Server != null)
								Server[j] = enabled;
							if (LowerLevelServer != null)
								LowerLevelServer[j] = enabled;
						}
					for (j = (short)0; j <= (short)241; j++)
					{
						// The name match ignores case, and only the first suite with a matching
						// name is changed.
						if (SBStrUtils.__Global.StringEquals(s, SBSSLConstants.__Global.SSLCipherSuiteNames[j], true))
						{
							if (Server != null)
								Server[j] = enabled;
							if (LowerLevelServer != null)
								LowerLevelServer[j] = enabled;
							if (enabled)
							{
								if (Server != null)
									Server.set_CipherSuitePriorities(j, count);
								if (LowerLevelServer != null)
									LowerLevelServer.set_CipherSuitePriorities(j, count);
								count--;
							}
							break;
						}
					}
				}
			}
		}


		/// <summary>
		/// Same list syntax as the cipher suites, but without priorities. Curve ids run from 1 to
		/// 30, and their names are stored at index id - 1.
		/// </summary>
		public void ChangeECCurves(TElSimpleSSLServer Server, TElSSLServer LowerLevelServer, string Value)
		{
			int i, j;
			string[] strings;
			string s = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
			strings = SBStrUtils.__Global.StringSplit(s, ';', true);
			if (strings != null)
			{
				for (i = 0; i < strings.Length; i++)
				{
					s = strings[i];
					bool enabled = true;
					if (s[0] == '-')
						enabled = false;
					if ((s[0] == '-') || (s[0] == '+'))
						s = SBStrUtils.__Global.StringRemove(s, 0, 1);
					if (s == "all")
						for (j = 1; j <= 30; j++)
						{
							if (Server != null)
								Server.set_ECCurves(j, enabled);
							if (LowerLevelServer != null)
								LowerLevelServer[j] = enabled;
						}
					for (j = 1; j <= 30; j++)
					{
						if (SBStrUtils.__Global.StringEquals(s, SBSSLConstants.__Global.SSLEllipticCurvesNames[j - 1], true))
						{
							if (Server != null)
								Server.set_ECCurves(j, enabled);
							if (LowerLevelServer != null)
								LowerLevelServer[j] = enabled;
							break;
						}
					}
				}
			}

		}


		public ServerConfigurator() : base()
		{
			SslOptionFlags = 512;
		}


		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}


		public void ApplyForServer(TElSimpleSSLServer Server)
		{
			ServerConfigurator __self = this;
			// Base configuration is applied first, so the explicit suite, curve, version and
			// option settings below override it.
			Server.Configure(__self.GetBaseConfigurationValue());
			__self.ChangeCiphersuites(Server, null, __self.CipherSuites);
			__self.ChangeECCurves(Server, null, __self.ECCurves);
			Server.Versions = __self.GetVersionFlags();
			Server.Options = __self.GetSslOptionFlags();
			Server.RenegotiationAttackPreventionMode = __self.GetRenegotiationAttackPreventionModeValue();
			Server.UseTLS = __self.IsModernTlsMode();
			// ClientAuthType 0 turns client certificates off and 1 only requests them. Any other
			// value requires them.
			if (ClientAuthType == 0)
				Server.ClientAuthentication = false;
			else
			{
				Server.ClientAuthentication = true;
				if (ClientAuthType == 1)
					Server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
				else
					Server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
			}
		}


		/// <summary>
		/// Same order as ApplyForServer, except that no client authentication or UseTLS setting is
		/// applied.
		/// </summary>
		public void ApplyForLowerLevelServer(TElSSLServer Server)
		{
			ServerConfigurator __self = this;
			Server.Configure(__self.GetBaseConfigurationValue());
			__self.ChangeCiphersuites(null, Server, __self.CipherSuites);
			__self.ChangeECCurves(null, Server, __self.ECCurves);
			Server.Versions = __self.GetVersionFlags();
			Server.Options = __self.GetSslOptionFlags();
			Server.RenegotiationAttackPreventionMode = __self.GetRenegotiationAttackPreventionModeValue();
		}
	}
}
