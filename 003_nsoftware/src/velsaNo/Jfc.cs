using System;

namespace velsaNo {
	public class Jfc {
		/// <summary>
		/// SRTP profile identifiers, used by c to look up each profile's display name through
		/// GetSRTPProfileNameByID.
		/// </summary>
		private const int SrtpAes128Sha1_80 = 1;
		private const int SrtpAes128Sha1_32 = 2;
		private const int SrtpNullSha1_80 = 5;
		private const int SrtpNullSha1_32 = 6;

		/// <summary>
		/// Reads a list of cipher suite names, each optionally prefixed with '-' to disable or '+'
		/// to enable, and switches each matched suite on the client; an unsigned item counts as
		/// enable.
		/// </summary>
		protected static void ApplyCipherSuites(SBSSLClient.TElSSLClient client,string suites) {
			// Enabled suites take descending priorities in list order. For "+A,-B,C", A gets 10000
			// and C gets 9999, and B, being disabled, uses up no priority value.
			int priority = 10000;

			// Commas become semicolons so that both separators work; "a,b;c" yields three items.
			string item = SBStrUtils.__Global.StringReplace(suites,",",";");
			string[] items = SBStrUtils.__Global.StringSplit(item,';',true);
			int last = (items!=null ? items.Length : 0)-1;
			for (int idx = 0; idx <= last; idx++) {
				item = items[idx];
				bool enable = true;
				// A '-' found at index aT.f() sets disable; a sign character then makes
				// StringRemove drop the character at position 0.
				if (item[aT.f()]=='-') enable = false;
				if (item[aT.f()]=='-' || item[aT.f()]=='+') item = SBStrUtils.__Global.StringRemove(item,0,1);

				// "all" sets every suite index from 0 to 241 to the requested state; the item
				// still goes through the name lookup below as well.
				if (item=="all") {
				
					short lastSuite = 241;
					for (short suite = 0; suite <= lastSuite; suite++) {
						client[suite] = enable;
					}
				}
				
				{
					// The case-insensitive name match stops at the first hit, so each item affects
					// at most one suite index.
					short lastSuite = 241;
					for (short suite = 0; suite <= lastSuite; suite++) {
						if (SBStrUtils.__Global.StringEquals(item,SBSSLConstants.__Global.SSLCipherSuiteNames[suite],true)) {
							client[suite] = enable;
							if (enable) {
								// Priority is assigned only to enabled suites, so the order of '+'
								// items alone decides preference.
								client.set_CipherSuitePriorities(suite,priority);
								priority -= 1;
							}

							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Parses the curve list with the same separator and sign rules as ApplyCipherSuites, but
		/// without priorities. Curve ids run from 1 to 30.
		/// </summary>
		protected static void ApplyEllipticCurves(SBSSLClient.TElSSLClient client,string curves) {
			string item = SBStrUtils.__Global.StringReplace(curves,",",";");
			string[] items = SBStrUtils.__Global.StringSplit(item,';',true);

			int last = (items!=null ? items.Length : 0)-1;
			for (int idx = 0; idx <= last; idx++) {
				item = items[idx];
				bool enable = true;
				if (item[aT.f()]=='-') enable = false;
				if (item[aT.f()]=='-' || item[aT.f()]=='+') item = SBStrUtils.__Global.StringRemove(item,0,1);

				if (item=="all") {
				
					// "all" switches curve ids 1 through 30 to the requested state.
					int lastCurve = 30;
					for (int curve = 1; curve <= lastCurve; curve++) {
						client.set_ECCurves(curve,enable);
					}
				}
				
				{
					int lastCurve = 30;
					for (int curve = 1; curve <= lastCurve; curve++) {
						// Curve ids are one-based while the names table is zero-based, so curve 1
						// is matched against SSLEllipticCurvesNames[0].
						if (SBStrUtils.__Global.StringEquals(item,SBSSLConstants.__Global.SSLEllipticCurvesNames[curve-1],true)) {
							client.set_ECCurves(curve,enable);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies one srvname item, where mode is c's action: 1 for '+', 0 for '*', -1 for '-'.
		/// </summary>
		protected static void ApplyServerName(SBSSLClient.TElSSLClient client,int mode,string serverName) {
			
			// When aT.a(serverName) holds, the server name list is emptied and only bit 16 of
			// Options changes: it is set for modes 0 and 1 and cleared for mode -1.
			if (aT.a(serverName)) {
				client.Extensions.ServerName.Clear();
				if (mode==0 || mode==1) client.Options = (short)(client.Options | 16);
				else client.Options = (short)(client.Options & ~16);
				
			} else {
				// A usable name always clears bit 16 and enables the ServerName extension before
				// the list is edited.
				client.Options = (short)(client.Options & ~16);
				client.Extensions.ServerName.Enabled = true;
				// Mode 0 replaces the list, because it clears the list before the add below; mode
				// 1 appends to it.
				if (mode==0) client.Extensions.ServerName.Clear();
				
				int index;
				
				// Adding only happens when FindServerName reports no case-insensitive match, so
				// the list never gains a duplicate name.
				if (mode==0 || mode==1) {
					index = FindServerName(client, serverName);
					if (index<0) {
						index = client.Extensions.ServerName.Add();
						client.Extensions.ServerName.GetName(index).Name = serverName;
					}
				} else {
					// Mode -1 removes the matching entry if one is present and otherwise does
					// nothing.
					index = FindServerName(client, serverName);
					if (index>=0) client.Extensions.ServerName.Remove(index);
				}
			}
		}

		/// <summary>
		/// Configures a simple TLS client: the socket and proxy part is done by P before any TLS
		/// setting, and a null tlsSettings leaves the TLS options as they are.
		/// </summary>
		public static void p(SBSimpleSSL.TElCustomSimpleSSLClient client,Xq socketSettings,XM proxySettings,Xa tlsSettings) {
			P((SBSocketClient.TElBaseSocketClient)client,socketSettings,proxySettings);

			if (tlsSettings!=null) {
				// Configure runs first, so the explicit properties set after it override whatever
				// it sets.
				client.Configure(tlsSettings.kP());
				
				client.Versions = tlsSettings.ka();
				client.UseSSLSessionResumption = tlsSettings.kL();
				client.ForceResumeIfDestinationChanges = tlsSettings.kX();
				client.UseExtendedMasterSecret = tlsSettings.kv();
				client.SSLOptions = tlsSettings.kg();
				client.RenegotiationAttackPreventionMode = tlsSettings.kU();
				client.AutoValidateCertificates = tlsSettings.ss();
				
				// The cipher and curve lists are applied to the inner TElSSLClient exposed by
				// client.Client.
				ApplyCipherSuites(client.Client, tlsSettings.kc());
				ApplyEllipticCurves(client.Client, tlsSettings.kT());
				
				// The extension string is parsed last, so items in it such as "ems" override
				// UseExtendedMasterSecret set above.
				if (!string.IsNullOrEmpty(tlsSettings.sr())) c(client.Client, tlsSettings.sr());
				
				client.TLSSessionGroup = tlsSettings.sN();
				client.TLSSessionLifetime = tlsSettings.sd();
			}
		}

		/// <summary>
		/// Configures a bare TLS client. It applies the same TLS settings as p, except resumption,
		/// the forced-resume flag and the session group and lifetime, and it does no socket or
		/// proxy setup.
		/// </summary>
		public static void X(SBSSLClient.TElSSLClient client,Xa tlsSettings) {
			if (tlsSettings!=null) {
				client.Configure(tlsSettings.kP());
				
				client.Versions = tlsSettings.ka();
				client.UseExtendedMasterSecret = tlsSettings.kv();
				// Here kg() goes into Options, whereas p assigns the same value to SSLOptions.
				client.Options = tlsSettings.kg();
				client.RenegotiationAttackPreventionMode = tlsSettings.kU();
				client.AutoValidateCertificates = tlsSettings.ss();
				
				ApplyCipherSuites(client,tlsSettings.kc());
				ApplyEllipticCurves(client,tlsSettings.kT());

				if (!string.IsNullOrEmpty(tlsSettings.sr())) c(client, tlsSettings.sr());
			}
		}

		/// <summary>
		/// Configures an FTPS client by running X on its inner SSL client, then sets session
		/// resumption on the outer FTPS object.
		/// </summary>
		public static void w(SBSimpleFTPS.TElSimpleFTPSClient client,Xa tlsSettings) {
			X(client.SSLClient, tlsSettings);
			
			if (tlsSettings!=null) client.UseSSLSessionResumption = tlsSettings.kL();
		}

		/// <summary>
		/// Applies DNS, socket, speed limit and proxy settings to a socket client. A null settings
		/// object skips its whole section.
		/// </summary>
		public static void P(SBSocketClient.TElBaseSocketClient client,Xq socketSettings,XM proxySettings) {
			if (socketSettings!=null) {
				// Socket
				socketSettings.a(client.DNS.Servers);
				client.DNS.Port = (ushort)socketSettings.uu();
				client.DNS.QueryTimeout = socketSettings.ur();
				client.DNS.TotalTimeout = socketSettings.uO();
				
				// J chooses the DNS mode: 1 turns the resolver off, 2 and 3 turn it on, and any
				// other value leaves Enabled unchanged.
				switch (socketSettings.J) {
					case 1: client.DNS.Enabled = false; break;
					case 2: {
						client.DNS.Enabled = true;
						// Mode 2 uses AllowStatuses 11 with UseSecurity off, and mode 3 uses 8
						// with UseSecurity on; apart from that the two branches match.
						client.DNS.AllowStatuses = 11;
						client.DNS.UseSecurity = false;
						
						// uV() chooses the static rules: 0 clears them, 1 takes the rules from
						// settings, 2 uses the global StaticDNSManager, and any other value keeps
						// the current rules.
						switch (socketSettings.uV()) {
							case 0: client.DNS.StaticRules = null; break;
							case 1: client.DNS.StaticRules = socketSettings.uC(); break;
							case 2: client.DNS.StaticRules = SBSocket.__Global.StaticDNSManager(); break;
						}
						break;
					}
					
					case 3: {
						client.DNS.Enabled = true;
						client.DNS.AllowStatuses = 8;
						client.DNS.UseSecurity = true;
						
						switch (socketSettings.uV()) {
							case 0: client.DNS.StaticRules = null; break;
							case 1: client.DNS.StaticRules = socketSettings.uC(); break;
							case 2: client.DNS.StaticRules = SBSocket.__Global.StaticDNSManager(); break;
						}
						break;
					}
				}
				
				client.SocketTimeout = socketSettings.kB();
				client.LocalAddress = socketSettings.kZ();
				client.LocalPort = socketSettings.uJ();
				
				client.IncomingSpeedLimit = socketSettings.uE();
				client.OutgoingSpeedLimit = socketSettings.ux();
				
				client.UseIPv6 = socketSettings.uk();
			}
			
			// Every SOCKS and web tunnel field is reset first, so a proxy set up by an earlier
			// call cannot remain active. Kind 0 or 4 then leaves the connection direct.
			if (proxySettings!=null) {
				client.UseSocks = false;
				client.SocksUserCode = "";
				client.SocksPassword = "";
				client.SocksServer = "";
				client.SocksPort = 0;
				client.SocksAuthentication = 0;
				client.SocksUseIPv6 = false;
				
				client.UseWebTunneling = false;
				client.WebTunnelUserId = "";
				client.WebTunnelPassword = "";
				client.WebTunnelAddress = "";
				client.WebTunnelPort = 0;
				client.WebTunnelRequestHeaders.Text = "";
				client.WebTunnelResponseHeaders.Text = "";
				client.WebTunnelAuthentication = 0;
				
				// Proxy kind k: 1 and 2 select SOCKS, 3 selects web tunneling, and 4 selects
				// nothing.
				if (proxySettings.k!=0) {
					switch (proxySettings.k) {
						case 1:
						case 2: {
							client.UseSocks = true;
							client.SocksUserCode = proxySettings.ki();
							client.SocksPassword = proxySettings.kB();
							client.SocksResolveAddress = false;
							client.SocksServer = proxySettings.kZ();
							client.SocksPort = proxySettings.uJ();
							client.SocksUseIPv6 = proxySettings.ur();
							
							// SOCKS supports only authentication types 0 and 1; any other value
							// goes to aT.R with an unsupported-type message.
							if (proxySettings.f==0) client.SocksAuthentication = 0;
							else if (proxySettings.f==1) client.SocksAuthentication = 1;
							else aT.R("The specified authentication type is not supported by SOCKS");
							
							// Kind 1 maps to SocksVersion 0 and kind 2 to SocksVersion 1.
							if (proxySettings.k==1) client.SocksVersion = 0;
							else client.SocksVersion = 1;
							
							break;
						}
						// Web tunneling copies address, credentials, port, request headers and
						// authentication, and blanks the response headers.
						case 3: {
							client.UseWebTunneling = true;
							
							client.WebTunnelAddress = proxySettings.kZ();
							client.WebTunnelPassword = proxySettings.kB();
							client.WebTunnelPort = proxySettings.uJ();
							client.WebTunnelUserId = proxySettings.ki();
							client.WebTunnelRequestHeaders.Text = proxySettings.uE();
							client.WebTunnelResponseHeaders.Text = "";
							client.WebTunnelAuthentication = proxySettings.ux();
							break;
						}
						case 4:
							break;
					}
				}
			}
		}

		/// <summary>
		/// Applies the same DNS rules as P to a bare socket. Local address and port go into
		/// OutgoingLocalBinding, and this method sets no timeout or proxy.
		/// </summary>
		public static void M(SBSocket.TElSocket socket,Xq socketSettings) {
			if (socketSettings!=null) {
				// Socket
				socketSettings.a(socket.DNS.Servers);
				socket.DNS.Port = (ushort)socketSettings.uu();
				socket.DNS.QueryTimeout = socketSettings.ur();
				socket.DNS.TotalTimeout = socketSettings.uO();
				
				switch (socketSettings.J) {
					case 1: socket.DNS.Enabled = false; break;
					case 2: {
						socket.DNS.Enabled = true;
						socket.DNS.AllowStatuses = 11;
						socket.DNS.UseSecurity = false;
						
						switch (socketSettings.uV()) {
							case 0: socket.DNS.StaticRules = null; break;
							case 1: socket.DNS.StaticRules = socketSettings.uC(); break;
							case 2: socket.DNS.StaticRules = SBSocket.__Global.StaticDNSManager(); break;
						}
						break;
					}
					
					case 3: {
						socket.DNS.Enabled = true;
						socket.DNS.AllowStatuses = 8;
						socket.DNS.UseSecurity = true;
						
						switch (socketSettings.uV()) {
							case 0: socket.DNS.StaticRules = null; break;
							case 1: socket.DNS.StaticRules = socketSettings.uC(); break;
							case 2: socket.DNS.StaticRules = SBSocket.__Global.StaticDNSManager(); break;
						}
						break;
					}
				}
				
				socket.OutgoingLocalBinding.LocalIntfAddress = socketSettings.kZ();
				socket.OutgoingLocalBinding.Port = socketSettings.uJ();
				
				socket.IncomingSpeedLimit = socketSettings.uE();
				socket.OutgoingSpeedLimit = socketSettings.ux();
				
				socket.UseIPv6 = socketSettings.uk();
			}
		}

		/// <summary>
		/// Parses an extension string such as "+mfl(2048);-stateless;*srvname(host)" and applies
		/// each item to the client's extensions.
		/// </summary>
		public static void c(SBSSLClient.TElSSLClient client,string extensions) {
			if (string.IsNullOrEmpty(extensions)) return;
			
			string[] items = SBStrUtils.__Global.StringSplit(extensions,';',true);
			// action is set anew for each item that has a sign: 1 for '+', -1 for '-', 0 for '*'.
			int action = 0;
			
			int last = (items!=null ? items.Length : 0)-1;
			for (int idx = 0; idx <= last; idx++) {
				string name = items[idx];
				
				// An item whose character at aT.f() is not one of the three signs is skipped
				// completely.
				if (name[aT.f()]=='-') action = -1;
				else if (name[aT.f()]=='+') action = 1;
				else if (name[aT.f()]=='*') action = 0;
				else continue;
				
				name = SBStrUtils.__Global.StringSubstring(name,1);
				
				// The text from '(' onward becomes the parameter without its brackets. For
				// "mfl(2048)", '(' is at index 3, so param is "2048" and name is "mfl".
				int index = SBStrUtils.__Global.StringIndexOf(name,'(');
				string param;
				if (index>=0) {
					param = SBStrUtils.__Global.StringSubstring(name,index);
					if (SBStrUtils.__Global.StringStartsWith(param,"(")) param = SBStrUtils.__Global.StringSubstring(param,1);
					if (SBStrUtils.__Global.StringEndsWith(param,")")) param = SBStrUtils.__Global.StringSubstring(param, 0, param.Length-1);
					name = SBStrUtils.__Global.StringSubstring(name, 0, index);
				} else param = "";
				
				// Only the name is lowercased; the parameter keeps its case for server names,
				// profiles and DNs.
				name = SBStrUtils.__Global.StringToLower(name);
				
				if (SBStrUtils.__Global.StringEquals(name,"mfl")) {
					if (action==1) client.Extensions.MaxFragmentLength.Enabled = true;
					else if (action==-1) client.Extensions.MaxFragmentLength.Enabled = false;
					
					// A parameter other than 512, 1024, 2048 or 4096 leaves MaxLength unchanged.
					// With '*', only the length is set and the enabled state stays as it was.
					if (param.Length>0)
					if (SBStrUtils.__Global.StringEquals(param,"512")) client.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl512;
					else if (SBStrUtils.__Global.StringEquals(param,"1024")) client.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl1024;
					else if (SBStrUtils.__Global.StringEquals(param,"2048")) client.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl2048;
					else if (SBStrUtils.__Global.StringEquals(param,"4096")) client.Extensions.MaxFragmentLength.MaxLength = SBSSLCommon.TSBSSLFragmentLength.fl4096;
				} else if (SBStrUtils.__Global.StringEquals(name,"srvname")) ApplyServerName(client, action,param);
				else if (SBStrUtils.__Global.StringEquals(name,"stateless")) {
					if (action==1) client.Extensions.StatelessTLS = true;
					else if (action==-1) client.Extensions.StatelessTLS = false;
				} else if (SBStrUtils.__Global.StringEquals(name,"ems")) {
					if (action==1) client.UseExtendedMasterSecret = true;
					else if (action==-1) client.UseExtendedMasterSecret = false;
				} else if (SBStrUtils.__Global.StringEquals(name,"pskmodes")) {
					// '*' enables PSK modes just as '+' does. With no parameter, the PSKOnly and
					// PSKWithDHE flags keep their earlier values.
					if (action==1 || action==0) {
						client.Extensions.PSKExchangeModes.Enabled = true;
						
						if (param.Length>0) {
							client.Extensions.PSKExchangeModes.PSKOnly = false;
							client.Extensions.PSKExchangeModes.PSKWithDHE = false;
							
							// Mode flags come from substring search, so "pskonly:pskwithdhe" sets
							// both flags.
							if (SBStrUtils.__Global.StringIndexOf(param, "pskonly")>=0) client.Extensions.PSKExchangeModes.PSKOnly = true;
							if (SBStrUtils.__Global.StringIndexOf(param, "pskwithdhe")>=0) client.Extensions.PSKExchangeModes.PSKWithDHE = true;
						}
					}
					else if (action==-1) client.Extensions.PSKExchangeModes.Enabled = false;
				} else if (SBStrUtils.__Global.StringEquals(name,"srtp"))
					if (action==1) {
						// For srtp, the last colon-separated part is the MKI and every earlier
						// part is a profile. With '*' or '-', the else branch disables SRTP.
						string[] parts = SBStrUtils.__Global.StringSplit(param,':',false);
						// Fewer than two parts returns from c at once, so later items in the
						// string are not applied.
						if (parts==null || parts.Length<2) return;
						
						client.Extensions.UseSRTP.Clear();
						// The profile list is cleared and rebuilt; the loop stops before the last
						// part, which is the MKI.
						int lastProfile = parts.Length-2;
						for (int part = 0; part <= lastProfile; part++) {
							int profile;
							
							// A part is first matched case-insensitively against the four known
							// profile names and otherwise read as an integer. For "1:5:m", the
							// parts 1 and 5 become profiles when neither matches a name.
							if (SBStrUtils.__Global.StringCompareIgnoreCase(parts[part],SBSSLCommon.__Global.GetSRTPProfileNameByID(SrtpAes128Sha1_80)) == 0) profile = SrtpAes128Sha1_80;
							else if (SBStrUtils.__Global.StringCompareIgnoreCase(parts[part],SBSSLCommon.__Global.GetSRTPProfileNameByID(SrtpAes128Sha1_32)) == 0) profile = SrtpAes128Sha1_32;
							else if (SBStrUtils.__Global.StringCompareIgnoreCase(parts[part],SBSSLCommon.__Global.GetSRTPProfileNameByID(SrtpNullSha1_80)) == 0) profile = SrtpNullSha1_80;
							else if (SBStrUtils.__Global.StringCompareIgnoreCase(parts[part],SBSSLCommon.__Global.GetSRTPProfileNameByID(SrtpNullSha1_32)) == 0) profile = SrtpNullSha1_32;
							else profile = SBStrUtils.__Global.StrToIntDef(parts[part],-1);
							
							// Text that is neither a known name nor an integer gives -1 and is
							// skipped.
							if (profile!=-1) client.Extensions.UseSRTP.AddProfile(profile);
						}
						
						// aT.qs converts the final part into the MKI bytes.
						client.Extensions.UseSRTP.SrtpMKI = aT.qs(parts[parts.Length-1]);
						client.Extensions.UseSRTP.Enabled = true;
					} else client.Extensions.UseSRTP.Enabled = false;
				else if (SBStrUtils.__Global.StringEquals(name,"appproto"))
					if (action==1) {
						// With '+', the colon-separated protocol names replace the ALPN list;
						// "h2:http/1.1" yields two entries, each stored as UTF-8 bytes.
						string[] parts = SBStrUtils.__Global.StringSplit(param,':',false);
						if (parts==null || parts.Length<1) return;
						
						client.Extensions.AppLayerProtocolNegotiation.Clear();
						int lastPart = parts.Length-1;
						for (int part = 0; part <= lastPart; part++) {
							client.Extensions.AppLayerProtocolNegotiation.ProtocolList.Add(SBStrUtils.__Global.StrToUTF8(parts[part]));
						}
						client.Extensions.AppLayerProtocolNegotiation.Enabled = true;
					} else client.Extensions.AppLayerProtocolNegotiation.Enabled = false;
				else if (SBStrUtils.__Global.StringEquals(name,"certstatus")) {
					if (action==1) client.Extensions.CertificateStatus.Enabled = true;
					else if (action==-1) client.Extensions.CertificateStatus.Enabled = false;
				} else if (SBStrUtils.__Global.StringEquals(name,"cas"))
					if (action==1) {
						// With '+', certificate authorities are enabled. Only a non-empty
						// parameter replaces the list; with no parameter, the existing entries
						// stay.
						client.Extensions.CertificateAuthorities.Enabled = true;
						
						if (param.Length>0) {
							client.Extensions.CertificateAuthorities.Clear();
							string[] parts = SBStrUtils.__Global.StringSplit(param,'|',false);
							int lastPart = (parts!=null ? parts.Length : 0)-1;
							for (int part = 0; part <= lastPart; part++) {
								byte[] raw = SBStrUtils.__Global.StrToUTF8(parts[part]);
								// A '|'-separated part made of base16 digits is decoded and read
								// as UTF-8. If that read fails, the part keeps its original text.
								if (SBEncoding.__Global.IsBase16Sequence(raw, 0, raw!=null ? raw.Length : 0))
								{
									raw = SBEncoding.__Global.Base16DecodeString(parts[part]);
									try {
										parts[part] = SBStrUtils.__Global.UTF8ToStr(raw);
									} catch (Exception) {}
								}
								
								// An entry is added before parsing, and it is removed again if
								// LoadFromDNString throws, so no unparsed entries remain.
								index = client.Extensions.CertificateAuthorities.Add();
								try {
									client.Extensions.CertificateAuthorities[index].LoadFromDNString(parts[part],true);
								} catch (Exception) {
									client.Extensions.CertificateAuthorities.Remove(index);
								}
							}
						}
					} else if (action==-1)
						client.Extensions.CertificateAuthorities.Enabled = false;
			}
		}

		/// <summary>
		/// Describes the client's own enabled extensions as text like "mfl(1024);stateless". A
		/// trailing ';' is trimmed and items carry no sign prefix.
		/// </summary>
		public static string I(SBSSLClient.TElSSLClient client) {
			string value = null;
			string result = "";

			// MaxLength ordinals 0 to 3 map to 512 through 4096; any other value is written as
			// "mfl(UNK)".
			if (client.Extensions.MaxFragmentLength.Enabled) {
				switch ((int)client.Extensions.MaxFragmentLength.MaxLength) {
					case 0: result += "mfl(512);"; break;
					case 1: result += "mfl(1024);"; break;
					case 2: result += "mfl(2048);"; break;
					case 3: result += "mfl(4096);"; break;
					default: result += "mfl(UNK);"; break;
				}
			}

			// Server names are joined with single spaces inside srvname(...).
			if (client.Extensions.ServerName.Enabled) {
				int last = client.Extensions.ServerName.Count-1;
				for (int idx = 0; idx <= last; idx++) {
					if (aT.a(value)) value = client.Extensions.ServerName.GetName(idx).Name;
					else value = value + " " + client.Extensions.ServerName.GetName(idx).Name;
				}
				result = result + "srvname(" + value + ");";
			}
			if (client.Extensions.StatelessTLS) result += "stateless;";
			if (client.Extensions.ExtendedMasterSecret.Enabled) result += "ems;";
			if (client.Extensions.PSKExchangeModes.Enabled) {
				value = "";
				if (client.Extensions.PSKExchangeModes.PSKOnly) value = value + "pskonly";
				if (client.Extensions.PSKExchangeModes.PSKWithDHE) {
					if (value.Length>0) value = value + ":";
					value = value + "pskwithdhe";
				}
				result = result + "pskmodes(" + value + ");";
			}
			// Each SRTP profile name is followed by ':', and the MKI text from aT.W comes last,
			// which matches the "profiles:mki" layout that c reads.
			if (client.Extensions.UseSRTP.Enabled) {
				value = "";
				int profileCount;
				if (client.Extensions.UseSRTP.SrtpProtectionProfiles!=null) profileCount = client.Extensions.UseSRTP.SrtpProtectionProfiles.Length;
				else profileCount = 0;
				int lastProfile = profileCount-1;
				for (int idx = 0; idx <= lastProfile; idx++) {
					value = value + SBSSLCommon.__Global.GetSRTPProfileNameByID(client.Extensions.UseSRTP.SrtpProtectionProfiles[idx]) + ":";
				}
				if (client.Extensions.UseSRTP.SrtpMKI!=null && client.Extensions.UseSRTP.SrtpMKI.Length>0) value = value + aT.W(client.Extensions.UseSRTP.SrtpMKI,0,client.Extensions.UseSRTP.SrtpMKI.Length);

				result = result + "srtp(" + value + ");";
			}
			if (client.Extensions.AppLayerProtocolNegotiation.Enabled) {
				value = "";
				// Protocols are joined with ':'. A protocol whose bytes fail UTF-8 conversion adds
				// nothing, but the separator is still written.
				int last = client.Extensions.AppLayerProtocolNegotiation.ProtocolList.Count-1;
				for (int idx = 0; idx <= last; idx++) {
					try {
						value = value + SBStrUtils.__Global.UTF8ToStr(client.Extensions.AppLayerProtocolNegotiation.ProtocolList[idx]);
					} catch (Exception) {}
					if (idx!=client.Extensions.AppLayerProtocolNegotiation.ProtocolList.Count-1) value = value + ":";
				}
				result = result + "appproto(" + value + ");";
			}
			if (client.Extensions.CertificateStatus.Enabled) result += "certstatus;";
			if (client.Extensions.CertificateAuthorities.Enabled) {
				// DN strings are joined with '|', the same separator that c splits on.
				value = aT.e();
				int last = client.Extensions.CertificateAuthorities.Count-1;
				for (int idx = 0; idx <= last; idx++) {
					value += client.Extensions.CertificateAuthorities[idx].SaveToDNString();
					if (idx!=client.Extensions.CertificateAuthorities.Count-1) value += "|";
				}
				result = result + "cas(" + value + ");";
			}

			// Removes the final ';' added by the last item; an empty result stays empty.
			if (result.Length>0) {
				result = SBStrUtils.__Global.StringSubstring(result, 0, result.Length-1);
			}
			return result;
		}

		/// <summary>
		/// Describes the extensions the peer sent, in the same semicolon format as I. Most of them
		/// appear as bare names, and mfl, cas and certstatus carry values.
		/// </summary>
		public static string a(SBSSLClient.TElSSLClient client) {
			string value = null;
			string result = "";
			
			if (client.PeerExtensions.ECPoints.Enabled) result += "ecpoints;";
			if (client.PeerExtensions.RenegotiationInfo.Enabled) result += "reninfo;";
			if (client.PeerExtensions.MaxFragmentLength.Enabled) {
				switch ((int)client.PeerExtensions.MaxFragmentLength.MaxLength) {
					case 0: value = "512"; break;
					case 1: value = "1024"; break;
					case 2: value = "2048"; break;
					case 3: value = "4096"; break;
					default: value = "UNK"; break;
				}
				result = result + "mfl(" + value + ");";
			}
			if (client.PeerExtensions.StrictCertRequest) result += "strictcert;";
			if (client.PeerExtensions.PreSharedKey.Enabled) result += "psk;";
			if (client.PeerExtensions.KeyShare.Enabled) result += "keyshare;";
			if (client.PeerExtensions.CertificateAuthorities.Enabled) {
				value = "";
				int last = client.PeerExtensions.CertificateAuthorities.Count-1;
				for (int idx = 0; idx <= last; idx++) {
					value += client.PeerExtensions.CertificateAuthorities[idx].SaveToDNString();
					if (idx!=client.PeerExtensions.CertificateAuthorities.Count-1) value += "|";
				}
				result = result + "cas(" + value + ");";
			}
			// Each OCSP response is converted to text with BinaryToString, and the results are
			// joined with ':'.
			if (client.PeerExtensions.CertificateStatus.Enabled) {
				value = "";
				int last = client.PeerExtensions.CertificateStatus.OCSPResponseCount-1;
				for (int idx = 0; idx <= last; idx++) {
					value += SBBufferUtils.__Global.BinaryToString(client.PeerExtensions.CertificateStatus.get_OCSPResponses(idx));
					if (idx!=client.PeerExtensions.CertificateStatus.OCSPResponseCount-1) value += ":";
				}
				result = result + "certstatus(" + value + ");";
			}
			if (client.PeerExtensions.TruncatedHMAC.Enabled) result += "trunchmac;";
			if (client.PeerExtensions.ECCurves.Enabled) result += "eccurves;";
			if (client.PeerExtensions.StatelessTLS) result += "stateless;";
			if (client.PeerExtensions.CertHashTypes.Enabled) result += "hashtypes;";
			if (client.PeerExtensions.Heartbeat.Enabled) result += "heartbeat;";
			if (client.PeerExtensions.SignatureAlgorithms.Enabled) result += "sigalgs;";
			if (client.PeerExtensions.SRP.Enabled) result += "srp;";
			if (client.PeerExtensions.ExtendedMasterSecret.Enabled) result += "ems;";
			if (client.PeerExtensions.SupportedVersions.Enabled) result += "versions;";
			if (client.PeerExtensions.Cookie.Enabled) result += "cookie;";
			if (client.PeerExtensions.AppLayerProtocolNegotiation.Enabled) result += "appproto;";
			if (client.PeerExtensions.OIDFilters.Enabled) result += "oidfilters;";

			if (result.Length>0) {
				result = SBStrUtils.__Global.StringSubstring(result, 0, result.Length-1);
			}
			return result;
		}

		/// <summary>
		/// Looks up a cipher suite index by case-insensitive name. A name that is not found returns
		/// 0, which is the same value suite 0 returns.
		/// </summary>
		public static int X(string name) {
			int result = 0;
			{
				int lastSuite = 241;
				for (int suite = 0; suite <= lastSuite; suite++) {
					if (SBStrUtils.__Global.StringEquals(name,SBSSLConstants.__Global.SSLCipherSuiteNames[suite],true)) {
						result = suite;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the cipher suite name for indices 0 to 241 and an empty string for any other
		/// index.
		/// </summary>
		public static string w(int index) {
			if (index>=0 && index<=241) return SBSSLConstants.__Global.SSLCipherSuiteNames[index];
			else return "";
		}
		
		/// <summary>
		/// Finds the index of a server name by case-insensitive comparison, or -1 if none matches;
		/// ApplyServerName uses it to avoid duplicates and to remove entries.
		/// </summary>
		private static int FindServerName(SBSSLClient.TElSSLClient client, string serverName) {
			int last = client.Extensions.ServerName.Count - 1;
			for (int idx = 0; idx <= last; idx++) {
				string current = client.Extensions.ServerName.GetName(idx).Name;
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(current, serverName)) {
					return idx;
				}
			}
			return -1;
		}
	}
}
