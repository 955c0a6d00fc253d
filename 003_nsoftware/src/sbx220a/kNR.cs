/*
 * Runs a TLS server on top of a TElSimpleSSLServer in U and reports its events to an owning kNy
 * (eqr) as Fire* calls. Settings gather in the fields and in eqv and eqw, and rP copies them onto
 * U before it sets Active. Callers can also get and set them by name through vI and z. Operations
 * on a single connection take a connection id, and every one of them first calls the O() guard, so
 * the server must be started before they are used. Co pins one client into erc and erd, and the
 * pre-shared identity hint accessors need that pin.
 */
using System;

namespace sbx220a
{

	public class kNR : kEp
	{
		#region Protected Instance Fields
		/// <summary>
		/// The wrapped server. The constructor builds it through rm() and subscribes every event
		/// handler to it, and rP and rJ start and stop it.
		/// </summary>
		protected SBSSLServer.TElSimpleSSLServer U;

		/// <summary>
		/// Session pool. rP gives it to U only when eqv.Fc() holds; otherwise U gets no pool.
		/// </summary>
		protected SBSessionPool.TElSessionPool eqq;

		/// <summary>
		/// Event sink. vq sets it only when the owner is a kNy, and every handler checks it for
		/// null, so with any other owner events are dropped.
		/// </summary>
		protected kNy eqr;

		/// <summary>
		/// Collection owned by this object. eqt points at it or is null; p() copies new values into
		/// it rather than storing the caller's object.
		/// </summary>
		protected kka eqs;

		/// <summary>
		/// Value that x() returns: either eqs itself or null.
		/// </summary>
		protected kka eqt;

		/// <summary>
		/// Store that rP fills from eqs before it hands it to U as CertStorage. rJ always clears
		/// it.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage equ;

		protected xN eqv;

		protected qz eqw;

		protected kNi eqx;

		/// <summary>
		/// Passed to U.SocketSettings.DualStack when the server starts.
		/// </summary>
		protected bool eqy;

		/// <summary>
		/// Client-auth mode read by rP: 0 turns client authentication off, 1 requests a
		/// certificate, and any other value requires one.
		/// </summary>
		protected int eqz;

		/// <summary>
		/// Set by I(): 1 when the last TLS error came from the remote side, otherwise 0.
		/// </summary>
		protected int era;

		/// <summary>
		/// Set by I(): 2 after a fatal TLS error and 1 after a non-fatal one. The constructor
		/// starts it at 1.
		/// </summary>
		protected int erb;

		/// <summary>
		/// Client pinned by Co(), or null. tQ and CX refuse to run while it is null.
		/// </summary>
		protected kNW erc;

		/// <summary>
		/// Filled by Co() with one kkG per certificate of the pinned client. It is cleared on every
		/// pin.
		/// </summary>
		protected kka erd;
		#endregion

		#region Protected Instance Methods
		protected virtual void ol(object sender)
		{
			if (eqr != null)
				eqr.FireTLSEstablished(R(sender));
		}

		protected virtual void vf(object sender, SBUtils.TSBCloseReason reason)
		{
			if (eqr != null)
				eqr.FireTLSShutdown(R(sender));
		}

		/// <summary>
		/// The accept decision goes out to the sink wrapped by xx.gi, and xx.gn reads it back, so
		/// the sink can reject the socket. With no sink, accept keeps the value the server passed
		/// in.
		/// </summary>
		protected virtual void w(object sender, SBSocket.TElSocket socket, ref bool accept)
		{
			if (eqr != null)
			{
				bool[] acceptRef = xx.gi(accept);
				eqr.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = xx.gn(acceptRef);
			}
		}

		protected virtual void q(object sender, long connectionId, SBSocket.TElSocket socket)
		{
			if (eqr != null)
				eqr.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
		}

		protected virtual void of(object sender)
		{
			if (eqr != null)
				eqr.FireDisconnect(R(sender));
		}

		/// <summary>
		/// Records severity in erb and origin in era before the error is reported, so Z() and i()
		/// show the most recent TLS error.
		/// </summary>
		protected virtual void I(object sender, int errorCode, bool fatal, bool remote)
		{
			if (fatal)
				erb = 2;
			else
				erb = 1;
			if (remote)
				era = 1;
			else
				era = 0;
			if (eqr != null)
				eqr.FireError(R(sender), errorCode, "TLS connection error " + xx.gr(errorCode) + " (0x" + xx.TL(errorCode, 8) + ") (fatal: " + xx.gJ(fatal) + ", remote: " + xx.gJ(remote) + ")");
		}

		protected virtual void D(object sender, long connectionId, byte[] data)
		{
			if (eqr != null)
				eqr.FireData(connectionId, data);
		}

		/// <summary>
		/// Only a certificate with no chain, or the first certificate of its chain, goes to the
		/// sink. It starts as not accepted and is marked cvInvalid unless the sink flips the flag.
		/// Other certificates in a chain are marked cvOk here, and reason is never changed.
		/// </summary>
		protected virtual void c(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
		{
			if (certificate.Chain == null || certificate.Chain[0].Equals(certificate))
			{
				bool[] accepted = xx.gi(false);
				if (eqr != null)
					eqr.FireTLSCertValidate(R(sender), accepted);
				if (xx.gn(accepted))
					validity = SBX509.TSBCertificateValidity.cvOk;
				else
					validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
			else
				validity = SBX509.TSBCertificateValidity.cvOk;
		}

		/// <summary>
		/// Listener exceptions are reported through on() first, which gives an ErrorCode-based
		/// event, and then handed to zH.w with a fixed code.
		/// </summary>
		protected void B(object sender, System.Exception error)
		{
			on(error);
			zH.w(error, 425721857, "Server listener error");
		}

		/// <summary>
		/// The pre-shared key lookup is delegated to the sink. The key bytes go through xx.A and
		/// the suite through kNc.of into by-reference string holders, and the returned strings are
		/// turned back into bytes and a suite id. If that conversion throws, an empty key and suite
		/// 0 are returned. With no sink, both ref values stay unchanged.
		/// </summary>
		protected virtual void i(object sender, byte[] identity, ref byte[] key, ref int cipherSuite)
		{
			if (eqr != null)
			{
				string[] keyRef = xx.gv(xx.A(key, 0, key != null ? key.Length : 0));
				string[] cipherSuitesRef = xx.gv(kNc.of(cipherSuite));
				eqr.FireTLSPSK(R(sender), SBStrUtils.__Global.UTF8ToStr(identity), keyRef, cipherSuitesRef);
				try
				{
					key = xx.gO(xx.gw(keyRef));
					cipherSuite = kNc.ol(xx.gw(cipherSuitesRef));
				}
				catch (System.Exception)
				{
					key = SBUtils.__Global.EmptyArray();
					cipherSuite = 0;
				}
			}
		}

		/// <summary>
		/// Applies the eqv.FJ() extension string to each connection's TLSServer as its extensions
		/// are prepared. Commas count as semicolons. Each entry starts with +, - or *, followed by
		/// a case-insensitive name and an optional parenthesised parameter. Example:
		/// "+certstatus(AA:BB),-heartbeat" becomes action 1 for certstatus with parameter "AA:BB",
		/// then action -1 for heartbeat. Entries with any other first character, and unknown names,
		/// are ignored.
		/// </summary>
		protected void h(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
		{
			if (!(sender is SBSSLServer.TElSimpleSSLServerThread))
				return;
			string extensionSettings = eqv.FJ();
			if (string.IsNullOrEmpty(extensionSettings))
				return;
			SBSSLServer.TElSSLServer server = (sender as SBSSLServer.TElSimpleSSLServerThread).SSLServer;
			if (server == null)
				return;
			string settings = SBStrUtils.__Global.StringReplace(eqv.FJ(), ",", ";");
			string[] entries = SBStrUtils.__Global.StringSplit(settings, ';', true);
			int entryCount = entries != null ? entries.Length : 0;
			for (int index = 0; index < entryCount; index++)
			{
				string entry = entries[index];
				int action;
				// Action codes: -1 disables, 1 enables, and 0 ('*') leaves most extensions
				// untouched; for certstatus, 0 disables.
				if (entry[xx.h()] == '-')
					action = -1;
				else if (entry[xx.h()] == '+')
					action = 1;
				else if (entry[xx.h()] == '*')
					action = 0;
				else
					continue;
				entry = SBStrUtils.__Global.StringSubstring(entry, 1);
				// Everything from the first '(' is split off as the parameter. One leading '(' and
				// one trailing ')' are removed from it, so "name(x)" gives "x", and an unclosed
				// "name(x" also gives "x".
				int parameterStart = SBStrUtils.__Global.StringIndexOf(entry, '(');
				string parameter;
				if (parameterStart >= 0)
				{
					parameter = SBStrUtils.__Global.StringSubstring(entry, parameterStart);
					if (SBStrUtils.__Global.StringStartsWith(parameter, "("))
						parameter = SBStrUtils.__Global.StringSubstring(parameter, 1);
					if (SBStrUtils.__Global.StringEndsWith(parameter, ")"))
						parameter = SBStrUtils.__Global.StringSubstring(parameter, 0, (parameter != null ? parameter.Length : 0) - 1);
					entry = SBStrUtils.__Global.StringSubstring(entry, 0, parameterStart);
				}
				else
					parameter = "";
				entry = SBStrUtils.__Global.StringToLower(entry);
				if (SBStrUtils.__Global.StringEquals(entry, "ecpoints"))
				{
					if (action == 1)
						server.Extensions.ECPoints.Enabled = true;
					else if (action == -1)
						server.Extensions.ECPoints.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "reninfo"))
				{
					if (action == 1)
						server.Extensions.RenegotiationInfo.Enabled = true;
					else if (action == -1)
						server.Extensions.RenegotiationInfo.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "mfl"))
				{
					// The max-fragment-length extension is kept off whenever the peer did not
					// offer it, whatever the action says.
					if (!server.PeerExtensions.MaxFragmentLength.Enabled)
						server.Extensions.MaxFragmentLength.Enabled = false;
					else if (action == 1)
						server.Extensions.MaxFragmentLength.Enabled = true;
					else if (action == -1)
						server.Extensions.MaxFragmentLength.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "strictcert"))
				{
					if (action == 1)
						server.Extensions.StrictCertRequest = true;
					else if (action == -1)
						server.Extensions.StrictCertRequest = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "psk"))
				{
					if (action == 1)
						server.Extensions.PreSharedKey.Enabled = true;
					else if (action == -1)
						server.Extensions.PreSharedKey.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "keyshare"))
				{
					if (action == 1)
						server.Extensions.KeyShare.Enabled = true;
					else if (action == -1)
						server.Extensions.KeyShare.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "cas"))
				{
					if (action == 1)
						server.Extensions.CertificateAuthorities.Enabled = true;
					else if (action == -1)
						server.Extensions.CertificateAuthorities.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "certstatus"))
				{
					if (action == 1)
					{
						// The parameter is split on ':' and each part becomes one OCSP response,
						// by index. If there are no parts the whole method returns here, so
						// entries after this one are not applied.
						string[] responses = SBStrUtils.__Global.StringSplit(parameter, ':', false);
						int responseCount = responses != null ? responses.Length : 0;
						if (responseCount < 1)
							return;
						server.Extensions.CertificateStatus.Clear();
						server.Extensions.CertificateStatus.OCSPResponseCount = responseCount;
						for (int responseIndex = 0; responseIndex < responseCount; responseIndex++)
							server.Extensions.CertificateStatus.set_OCSPResponses(responseIndex, xx.gO(responses[responseIndex]));
						server.Extensions.CertificateStatus.Enabled = true;
					}
					else
						server.Extensions.CertificateStatus.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "trunchmac"))
				{
					if (action == 1)
						server.Extensions.TruncatedHMAC.Enabled = true;
					else if (action == -1)
						server.Extensions.TruncatedHMAC.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "eccurves"))
				{
					if (action == 1)
						server.Extensions.ECCurves.Enabled = true;
					else if (action == -1)
						server.Extensions.ECCurves.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "stateless"))
				{
					if (action == 1)
						server.Extensions.StatelessTLS = true;
					else if (action == -1)
						server.Extensions.StatelessTLS = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "hashtypes"))
				{
					if (action == 1)
						server.Extensions.CertHashTypes.Enabled = true;
					else if (action == -1)
						server.Extensions.CertHashTypes.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "heartbeat"))
				{
					if (action == 1)
						server.Extensions.Heartbeat.Enabled = true;
					else if (action == -1)
						server.Extensions.Heartbeat.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "sigalgs"))
				{
					if (action == 1)
						server.Extensions.SignatureAlgorithms.Enabled = true;
					else if (action == -1)
						server.Extensions.SignatureAlgorithms.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "srp"))
				{
					if (action == 1)
						server.Extensions.SRP.Enabled = true;
					else if (action == -1)
						server.Extensions.SRP.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "ems"))
				{
					if (action == 1)
						server.Extensions.ExtendedMasterSecret.Enabled = true;
					else if (action == -1)
						server.Extensions.ExtendedMasterSecret.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "versions"))
				{
					if (action == 1)
						server.Extensions.SupportedVersions.Enabled = true;
					else if (action == -1)
						server.Extensions.SupportedVersions.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "cookie"))
				{
					if (action == 1)
						server.Extensions.Cookie.Enabled = true;
					else if (action == -1)
						server.Extensions.Cookie.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "appproto"))
				{
					if (action == 1)
						server.Extensions.AppLayerProtocolNegotiation.Enabled = true;
					else if (action == -1)
						server.Extensions.AppLayerProtocolNegotiation.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(entry, "oidfilters"))
				{
					if (action == 1)
						server.Extensions.OIDFilters.Enabled = true;
					else if (action == -1)
						server.Extensions.OIDFilters.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Runs when peer extensions arrive, but only for the default disposition. The peer's SNI
		/// names are joined with spaces: while xx.K holds for the running value, the name replaces
		/// it; otherwise the name is appended after a space. The handshake event then fires with
		/// the joined value, and the ServerName notification is sent only when xx.K does not hold
		/// for it.
		/// </summary>
		protected void y(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
		{
			if (!(sender is SBSSLServer.TElSimpleSSLServerThread))
				return;
			SBSSLServer.TElSSLServer server = (sender as SBSSLServer.TElSimpleSSLServerThread).SSLServer;
			if (server == null)
				return;
			if (disposition == default(SBSSLCommon.TSBSSLExtensionDisposition))
			{
				string serverNames = xx.L();
				if (server.PeerExtensions.ServerName.Enabled)
				{
					int nameCount = server.PeerExtensions.ServerName.Count;
					for (int index = 0; index < nameCount; index++)
					{
						if (xx.K(serverNames))
							serverNames = server.PeerExtensions.ServerName.GetName(index).Name;
						else
							serverNames = serverNames + " " + server.PeerExtensions.ServerName.GetName(index).Name;
					}
				}
				T(R(sender), serverNames);
				if (!xx.K(serverNames))
					p(R(sender), "TLSExtensions.ServerName", serverNames);
			}
		}

		/// <summary>
		/// Remote signing for the external crypto mode, set up in rP. It builds a parameter string,
		/// for example
		/// "InputIsHash=1;Scheme=PSS;SaltSize=…;TrailerField=…;MGFAlgorithm=…;StrLabel=…", sends it
		/// with the data through FireExternalSign with an empty operation, and converts the
		/// returned string into the signature. Any exception gives an empty signature.
		/// </summary>
		protected virtual void f(object sender, long connectionId, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] data, ref byte[] signature)
		{
			if (eqr != null)
			{
				try
				{
					string dataHex = xx.A(data, 0, data != null ? data.Length : 0);
					string parameters = "";
					string hashAlgorithm;
					if (crypto != null)
					{
						hashAlgorithm = kNJ.ka(crypto.HashAlgorithm);
						if (crypto.InputIsHash)
							parameters = "InputIsHash=1";
						else
							parameters = "InputIsHash=0";
						SBPublicKeyCrypto.TElRSAPublicKeyCrypto rsaCrypto = crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto;
						if (rsaCrypto != null)
						{
							if (rsaCrypto.CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3)
								parameters = parameters + ";Scheme=SSL3";
							else if (rsaCrypto.CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS)
								parameters = parameters + ";Scheme=PSS;SaltSize=" + xx.gr(rsaCrypto.SaltSize) + ";TrailerField=" + xx.gr(rsaCrypto.TrailerField) + ";MGFAlgorithm=" + xx.gr(rsaCrypto.MGFAlgorithm) + ";StrLabel=" + rsaCrypto.StrLabel;
							else
								parameters = parameters + ";Scheme=PKCS1";
						}
					}
					else
						hashAlgorithm = "";
					string[] signatureRef = xx.gv("");
					eqr.FireExternalSign(connectionId, "", hashAlgorithm, parameters, dataHex, signatureRef);
					signature = xx.gO(xx.gw(signatureRef));
				}
				catch (System.Exception)
				{
					signature = SBUtils.__Global.EmptyArray();
				}
			}
		}

		/// <summary>
		/// Remote decryption, which uses the same FireExternalSign event with the operation
		/// "decrypt". Only RSA keys get "Scheme=PKCS1", and a failure leaves result empty.
		/// </summary>
		protected virtual void h(object sender, long connectionId, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] data, ref byte[] result)
		{
			if (eqr != null)
			{
				try
				{
					string dataHex = xx.A(data, 0, data != null ? data.Length : 0);
					string parameters;
					if (crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
						parameters = "Scheme=PKCS1";
					else
						parameters = "";
					string[] resultRef = xx.gv("");
					eqr.FireExternalSign(connectionId, "decrypt", "", parameters, dataHex, resultRef);
					result = xx.gO(xx.gw(resultRef));
				}
				catch (System.Exception)
				{
					result = SBUtils.__Global.EmptyArray();
				}
			}
		}

		protected void E(object sender, string address, int port)
		{
			vn(address, port);
		}

		protected void N(object sender, string address, int port)
		{
			vY(address, port);
		}

		/// <summary>
		/// Gives the connection id of a client-thread sender and -1 for any other sender, such as
		/// the listener itself. The -1 is what events without a connection carry.
		/// </summary>
		protected long R(object sender)
		{
			if (sender is SBTCPServer.TElTCPServerClientThread)
				return (sender as SBTCPServer.TElTCPServerClientThread).ConnectionId;
			else
				return -1L;
		}

		/// <summary>
		/// Guard that every per-connection operation calls first. While U is inactive it calls xx.T
		/// with the code and message.
		/// </summary>
		protected void O()
		{
			if (!this.U.Active)
				xx.T(0x00100003, "The server is not active");
		}

		/// <summary>
		/// The handled flag is created but never read back, so the sink cannot change the handshake
		/// outcome here.
		/// </summary>
		protected void T(long connectionId, string serverName)
		{
			if (eqr != null)
			{
				bool[] handled = xx.gi(false);
				eqr.FireTLSHandshake(connectionId, serverName, handled);
			}
		}

		/// <summary>
		/// Notification payload has the form "&lt;connectionId&gt;|&lt;value&gt;", built with xx.gY
		/// for the id.
		/// </summary>
		protected void p(long connectionId, string eventId, string value)
		{
			if (eqr != null)
			{
				string parameters = xx.gY(connectionId) + "|" + value;
				eqr.FireNotification(eventId, parameters);
			}
		}

		protected virtual void vn(string address, int port)
		{
			if (eqr != null)
				eqr.FireNotification("ListeningStarted", address + ":" + xx.gr(port));
		}

		protected virtual void vY(string address, int port)
		{
			if (eqr != null)
				eqr.FireNotification("ListeningStopped", address + ":" + xx.gr(port));
		}

		/// <summary>
		/// The reported code comes from the exception when it is one of the two known error types,
		/// and is the fixed code otherwise. The connection id is always -1.
		/// </summary>
		protected virtual void on(System.Exception error)
		{
			if (eqr != null)
			{
				int errorCode;
				if (error is SBTCPServer.EElTCPServerError)
					errorCode = (error as SBTCPServer.EElTCPServerError).ErrorCode;
				else if (error is SBBaseClasses.ESecureBlackboxError)
					errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
				else
					errorCode = 425721857;
				eqr.FireError(-1L, errorCode, error.Message);
			}
		}

		/// <summary>
		/// Factory for U, called once from the constructor, so an override can supply a subclass.
		/// </summary>
		protected virtual SBSSLServer.TElSimpleSSLServer rm()
		{
			return new SBSSLServer.TElSimpleSSLServer();
		}

		protected virtual void vq(object owner, object settings)
		{
			if (owner is kNy)
				eqr = (kNy)(owner);
		}
		#endregion

		#region Public Instance Methods
		public bool G()
		{
			return this.U.Active;
		}

		public string Q()
		{
			return this.U.Host;
		}

		public void C(string value)
		{
			this.U.Host = value;
		}

		public string A()
		{
			return this.U.CommonName;
		}

		public void T(string value)
		{
			this.U.CommonName = value;
		}

		public int F()
		{
			return this.U.Port;
		}

		public void i(int value)
		{
			this.U.Port = value;
		}

		public int R()
		{
			return this.U.BoundPort;
		}

		public kka x()
		{
			return eqt;
		}

		/// <summary>
		/// Assigning the current value, or eqs itself, does nothing. Any other non-null value is
		/// copied into eqs through vl, and eqt then points at eqs; null clears eqs and sets eqt to
		/// null. So once eqt is null, passing eqs back cannot restore it, because of the first
		/// check.
		/// </summary>
		public void p(kka value)
		{
			if (value != eqt && value != eqs)
			{
				if (value != null)
				{
					eqs.vl((xq)(value));
					eqt = eqs;
				}
				else
				{
					eqs.Clear();
					eqt = null;
				}
			}
		}

		public int h()
		{
			return this.U.PortRangeFrom;
		}

		public void F(int value)
		{
			this.U.PortRangeFrom = value;
		}

		public int y()
		{
			return this.U.PortRangeTo;
		}

		public void Q(int value)
		{
			this.U.PortRangeTo = value;
		}

		public int V()
		{
			return this.U.SessionTimeout;
		}

		public void u(int value)
		{
			this.U.SessionTimeout = value;
		}

		public int W()
		{
			return this.U.HandshakeTimeout;
		}

		public void L(int value)
		{
			this.U.HandshakeTimeout = value;
		}

		public xi M()
		{
			return eqv;
		}

		public qz B()
		{
			return eqw;
		}

		public int i()
		{
			return era;
		}

		public void G(int value)
		{
			era = value;
		}

		public int Z()
		{
			return erb;
		}

		public void Z(int value)
		{
			erb = value;
		}

		public kNW tO()
		{
			return erc;
		}

		public kka tt()
		{
			return erd;
		}

		public kNi tG()
		{
			return eqx;
		}

		public bool tk()
		{
			return eqy;
		}

		public void CR(bool value)
		{
			eqy = value;
		}

		public string tU()
		{
			return eqv.FJ();
		}

		public void CC(string value)
		{
			eqv.ou(value);
		}

		public int tn()
		{
			return eqz;
		}

		public void CJ(int value)
		{
			eqz = value;
		}

		/// <summary>
		/// Reads the identity hint from the pinned client's TLS server. The pinned id is narrowed
		/// to int for the lookup. If the thread has no TLSServer or no Extensions, the value from
		/// xx.L() is returned.
		/// </summary>
		public string tQ()
		{
			string hint = xx.L();
			if (erc == null)
				xx.T(0x00100003, "This operation requires a client entry to be pinned");
			SBSSLServer.TElSimpleSSLServerThread thread = this.U.GetClientThreadByID((int)(erc.N())) as SBSSLServer.TElSimpleSSLServerThread;
			if (thread == null)
				xx.T(0x00100001, "Cannot find a connection with the specified connectionID");
			if (thread.SSLServer != null && thread.SSLServer.Extensions != null)
				hint = thread.SSLServer.Extensions.PSKIdentityHint;
			return hint;
		}

		/// <summary>
		/// Sets the identity hint only on the pinned connection, so it affects that client alone
		/// and not later connections.
		/// </summary>
		public void CX(string value)
		{
			if (erc == null)
				xx.T(0x00100003, "This operation requires a client entry to be pinned");
			SBSSLServer.TElSimpleSSLServerThread thread = this.U.GetClientThreadByID((int)(erc.N())) as SBSSLServer.TElSimpleSSLServerThread;
			if (thread == null)
				xx.T(0x00100001, "Cannot find a connection with the specified connectionID");
			if (thread.SSLServer != null && thread.SSLServer.Extensions != null)
				thread.SSLServer.Extensions.PSKIdentityHint = value;
		}

		/// <summary>
		/// Property read by name, each value formatted through oc().oa. BoundPort and BoundAddress
		/// can be read here but have no branch in z, and unknown names fall through to the base
		/// class.
		/// </summary>
		protected override string vI(string name)
		{
			if (xx.B(name, "Host"))
				return this.oc().oa(Q());
			else if (xx.B(name, "WebsiteName"))
				return this.oc().oa(A());
			else if (xx.B(name, "Port"))
				return this.oc().oa(F());
			else if (xx.B(name, "PortRangeFrom"))
				return this.oc().oa(h());
			else if (xx.B(name, "PortRangeTo"))
				return this.oc().oa(y());
			else if (xx.B(name, "SessionTimeout"))
				return this.oc().oa(V());
			else if (xx.B(name, "HandshakeTimeout"))
				return this.oc().oa(W());
			else if (xx.B(name, "TLSExtensions"))
				return this.oc().oa(tU());
			else if (xx.B(name, "ClientAuth"))
				return this.oc().oa(tn());
			else if (xx.B(name, "DualStack"))
				return this.oc().oa(tk());
			else if (xx.B(name, "SleepLen"))
				return this.oc().oa(this.U.SleepLen);
			else if (xx.B(name, "PreSharedIdentityHint"))
				return this.oc().oa(tQ());
			else if (xx.B(name, "BoundPort"))
				return this.oc().oa(R());
			else if (xx.B(name, "BoundAddress"))
				return this.oc().oa(this.U.BoundAddress);
			else
				return base.vI(name);
		}

		/// <summary>
		/// Property write by name, each value parsed through oc(). Port passes 443 as the second
		/// argument to W. PreSharedIdentityHint needs a pinned client, just like CX.
		/// </summary>
		protected override void z(string name, string value)
		{
			if (xx.B(name, "Host"))
				C(this.oc().B(value));
			else if (xx.B(name, "WebsiteName"))
				T(this.oc().B(value));
			else if (xx.B(name, "Port"))
				i(this.oc().W(value, 443));
			else if (xx.B(name, "PortRangeFrom"))
				F(this.oc().R(value));
			else if (xx.B(name, "PortRangeTo"))
				Q(this.oc().R(value));
			else if (xx.B(name, "SessionTimeout"))
				u(this.oc().R(value));
			else if (xx.B(name, "HandshakeTimeout"))
				L(this.oc().R(value));
			else if (xx.B(name, "TLSExtensions"))
				CC(this.oc().B(value));
			else if (xx.B(name, "ClientAuth"))
				CJ(this.oc().R(value));
			else if (xx.B(name, "DualStack"))
				CR(this.oc().h(value));
			else if (xx.B(name, "SleepLen"))
				this.U.SleepLen = this.oc().R(value);
			else if (xx.B(name, "PreSharedIdentityHint"))
				CX(this.oc().B(value));
			else
				base.z(name, value);
		}

		/// <summary>
		/// vq must run first so that eqr is set before anything fires. eqt starts as an alias of
		/// eqs, erb starts at 1, and every server event is wired to its handler before kNf.L().N()
		/// is called at the end.
		/// </summary>
		public kNR(object owner, object settings) : base(owner, settings)
		{
			this.vq(owner, settings);
			this.U = rm();
			eqq = new SBSessionPool.TElSessionPool();
			eqs = new kka();
			eqt = eqs;
			equ = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)(null));
			eqv = new xN();
			eqw = new qz();
			erd = new kka();
			erc = null;
			eqy = false;
			eqz = 0;
			erb = 1;
			this.U.CommonName = "SecureBlackbox";
			this.U.ForceCertificateChain = true;
			eqx = new kNi();
			this.U.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(w);
			this.U.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(q);
			this.U.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(of);
			this.U.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(ol);
			this.U.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(vf);
			this.U.OnSSLError += new SBUtils.TSBErrorEvent(I);
			this.U.OnDataFromClient += new SBSSLServer.TSBSimpleSSLServerDataEvent(D);
			this.U.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(c);
			this.U.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(B);
			this.U.OnKeyNeeded += new SBSSLServer.TSBServerKeyNeededEvent(i);
			this.U.OnExtensionsPrepared += new SBSSLCommon.TSBExtensionsPreparedEvent(h);
			this.U.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(y);
			this.U.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(E);
			this.U.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(N);
			kNf.L().N();
		}

		/// <summary>
		/// Each owned object is passed by reference through xx.C and the result is written back
		/// into its field. Only then is base.oI() called. eqt is not passed separately because it
		/// is either eqs or null.
		/// </summary>
		public override void oI()
		{
			object obj = this.U;
			xx.C(ref obj);
			this.U = ((SBSSLServer.TElSimpleSSLServer)(obj));
			obj = eqq;
			xx.C(ref obj);
			eqq = ((SBSessionPool.TElSessionPool)(obj));
			obj = eqv;
			xx.C(ref obj);
			eqv = ((xN)(obj));
			obj = eqw;
			xx.C(ref obj);
			eqw = ((qz)(obj));
			obj = equ;
			xx.C(ref obj);
			equ = ((SBCustomCertStorage.TElMemoryCertStorage)(obj));
			obj = eqs;
			xx.C(ref obj);
			eqs = ((kka)(obj));
			obj = erc;
			xx.C(ref obj);
			erc = ((kNW)(obj));
			obj = erd;
			xx.C(ref obj);
			erd = ((kka)(obj));
			obj = eqx;
			xx.C(ref obj);
			eqx = ((kNi)(obj));
			base.oI();
		}

		/// <summary>
		/// Start sequence. It fails through xx.T if U is already active, copies eqs into equ only
		/// when it has entries, then applies the eqv and eqw settings, client auth, the session
		/// pool and external crypto. Last, it announces the start and sets Active. An exception
		/// from activation goes to zH.vn.
		/// </summary>
		public virtual void rP()
		{
			if (this.U.Active)
				xx.T(0x00100003, "The server is already in active state");
			if (eqs != null && eqs.B() > 0)
			{
				kNS.i(eqs, ((SBCustomCertStorage.TElCustomCertStorage)(equ)), true);
				this.U.CertStorage = equ;
			}
			eqv.O(this.U);
			this.U.UseIPv6 = eqw.ou();
			this.U.SocketSettings.DualStack = eqy;
			this.U.IncomingSpeedLimit = eqw.oV();
			this.U.OutgoingSpeedLimit = eqw.oR();
			if (!string.IsNullOrEmpty(eqw.oN()))
				this.U.Host = eqw.oN();
			if (eqz == 0)
				this.U.ClientAuthentication = false;
			else
			{
				this.U.ClientAuthentication = true;
				if (eqz == 1)
					this.U.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
				else
					this.U.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
			}
			if (eqv.Fc())
				this.U.SessionPool = eqq;
			else
				this.U.SessionPool = null;
			// A "+mfl" anywhere in the extension string turns MFL on at startup, in addition to
			// the per-connection handling in h().
			if (SBStrUtils.__Global.StringIndexOf(eqv.FJ(), "+mfl") >= 0)
				this.U.Extensions.MaxFragmentLength.Enabled = true;
			// Mode 2 routes signing and decryption through the sink. The handlers are removed
			// before they are added, so restarting does not subscribe them twice. Modes 3 and 4
			// are rejected before the server starts.
			if (tG().S == 2)
			{
				this.U.RemoteSigningParams.CertificateIndex = 0;
				this.U.OnRemoteSign -= new SBSSLServer.TSBSimpleSSLServerRemoteSignEvent(f);
				this.U.OnRemoteSign += new SBSSLServer.TSBSimpleSSLServerRemoteSignEvent(f);
				this.U.OnRemoteDecrypt -= new SBSSLServer.TSBSimpleSSLServerRemoteDecryptEvent(h);
				this.U.OnRemoteDecrypt += new SBSSLServer.TSBSimpleSSLServerRemoteDecryptEvent(h);
			}
			else if (tG().S == 3 || tG().S == 4)
				xx.T(0x00100001, "Unsupported external crypto mode");
			try
			{
				h(0, "CTLSServer.BeforeStartServer.TLSServer", this.U);
				this.U.Active = true;
			}
			catch (System.Exception ex)
			{
				zH.vn(ex, "Failed to start the server");
			}
		}

		/// <summary>
		/// Stop sequence. equ is cleared in finally, so it is emptied even when the server was not
		/// active or deactivation failed. rP rebuilds it on the next start.
		/// </summary>
		public virtual void rJ()
		{
			try
			{
				if (this.U.Active)
				{
					try
					{
						h(0, "CTLSServer.BeforeStopServer.TLSServer", this.U);
						this.U.Active = false;
					}
					catch (System.Exception ex)
					{
						zH.vn(ex, "Failed to stop the server");
					}
				}
			}
			finally
			{
				equ.Clear();
			}
		}

		/// <summary>
		/// Lists the clients, each one followed by CRLF; with no clients the result is "". The
		/// temporary list always goes through xx.C, even on failure.
		/// </summary>
		public string tA()
		{
			string result = "";
			SBStringList.TElStringList clients = new SBStringList.TElStringList();
			try
			{
				this.U.ListClients(clients);
				int clientCount = clients.Count;
				for (int index = 0; index < clientCount; index++)
					result = result + clients[index] + "\r\n";
			}
			finally
			{
				object list = clients;
				xx.C(ref list);
				clients = (SBStringList.TElStringList)(list);
			}
			return result;
		}

		/// <summary>
		/// Pins a connection. After the info and certificates are fetched, the previous erc goes
		/// through xx.C and is replaced, and erd is refilled from each certificate's
		/// SaveToBuffer("", 1) bytes. If GetConnectionInfo throws, erc and erd keep their old
		/// values.
		/// </summary>
		public void Co(long connectionId)
		{
			O();
			SBSSLServer.TElSimpleSSLServerConnectionInfo info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
			SBCustomCertStorage.TElMemoryCertStorage certificates = new SBCustomCertStorage.TElMemoryCertStorage();
			object obj;
			try
			{
				this.U.GetConnectionInfo((int)(connectionId), info, certificates);
				if (erc != null)
				{
					obj = erc;
					xx.C(ref obj);
					erc = ((kNW)(obj));
				}
				erc = new kNW(connectionId, info.Address, info.Port);
				erc.B(info);
				erd.Clear();
				int certificateCount = certificates.Count;
				for (int index = 0; index < certificateCount; index++)
				{
					byte[] certificateData = certificates[index].SaveToBuffer("", 1);
					kkG certificateEntry = new kkG(certificateData, 0, certificateData != null ? certificateData.Length : 0);
					erd.i((object)certificateEntry);
				}
			}
			finally
			{
				obj = certificates;
				xx.C(ref obj);
				certificates = ((SBCustomCertStorage.TElMemoryCertStorage)(obj));
				obj = info;
				xx.C(ref obj);
				info = ((SBSSLServer.TElSimpleSSLServerConnectionInfo)(obj));
			}
		}

		public virtual void ve(long connectionId, string text)
		{
			O();
			try
			{
				this.U.SendText((int)(connectionId), text);
			}
			catch (System.Exception ex)
			{
				zH.vn(ex, "Failed to send data");
			}
		}

		public virtual void vt(long connectionId, byte[] data)
		{
			O();
			try
			{
				this.U.SendData((int)(connectionId), data);
			}
			catch (System.Exception ex)
			{
				zH.vn(ex, "Failed to send data");
			}
		}

		/// <summary>
		/// Sends the bytes to every connected client except the one with excludedConnectionId. A
		/// failure for one client is handed to zH.vn inside the loop.
		/// </summary>
		public virtual void W(long excludedConnectionId, byte[] data)
		{
			O();
			int threadCount = this.U.ThreadCount;
			for (int index = 0; index < threadCount; index++)
			{
				SBTCPServer.TElTCPServerClientThread thread = this.U[index];
				if (thread.ConnectionId != excludedConnectionId)
				{
					try
					{
						this.U.SendData((int)(thread.ConnectionId), data);
					}
					catch (System.Exception ex)
					{
						zH.vn(ex, "Failed to send data");
					}
				}
			}
		}

		/// <summary>
		/// Text version of the broadcast in W: every client except excludedConnectionId, each send
		/// wrapped on its own.
		/// </summary>
		public virtual void R(long excludedConnectionId, string text)
		{
			O();
			int threadCount = this.U.ThreadCount;
			for (int index = 0; index < threadCount; index++)
			{
				SBTCPServer.TElTCPServerClientThread thread = this.U[index];
				if (thread.ConnectionId != excludedConnectionId)
				{
					try
					{
						this.U.SendText((int)(thread.ConnectionId), text);
					}
					catch (System.Exception ex)
					{
						zH.vn(ex, "Failed to send data");
					}
				}
			}
		}

		/// <summary>
		/// Returns the server's result. When the call throws, sent is set to false before the
		/// exception goes to zH.vn.
		/// </summary>
		public virtual bool oY(long connectionId)
		{
			O();
			bool sent;
			try
			{
				sent = this.U.SendKeepAlive((int)(connectionId));
			}
			catch (System.Exception ex)
			{
				sent = false;
				zH.vn(ex, "Failed to send data");
			}
			return sent;
		}

		/// <summary>
		/// Returns CloseClient's result, where forced is passed straight through. On an exception
		/// closed is false before zH.vn runs.
		/// </summary>
		public virtual bool O(long connectionId, bool forced)
		{
			O();
			bool closed;
			try
			{
				closed = this.U.CloseClient((int)(connectionId), forced);
			}
			catch (System.Exception ex)
			{
				closed = false;
				zH.vn(ex, "Disconnect failed");
			}
			return closed;
		}

		/// <summary>
		/// Derives keying material from the TLS session of the given connection; the label is
		/// encoded as UTF-8. Only the first thread whose id matches is used. If none matches, the
		/// xx.V() value is returned unchanged.
		/// </summary>
		public byte[] Y(long connectionId, string label, byte[] context, int length)
		{
			O();
			byte[] result = xx.V();
			int threadCount = this.U.ThreadCount;
			for (int index = 0; index < threadCount; index++)
			{
				SBTCPServer.TElTCPServerClientThread thread = this.U[index];
				if (thread is SBSSLServer.TElSimpleSSLServerThread && thread.ConnectionId == connectionId)
				{
					result = (thread as SBSSLServer.TElSimpleSSLServerThread).Server.GenerateExporter(SBStrUtils.__Global.StrToUTF8(label), context, length);
					break;
				}
			}
			return result;
		}

		public override xR.rz oc()
		{
			return kNR.Fr.E;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public kka tF()
		{
			return x();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public kNW tR()
		{
			return tO();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public kka tP()
		{
			return tt();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public xi tc()
		{
			return M();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public qz tx()
		{
			return B();
		}
		#endregion

		/// <summary>
		/// Descriptor used to create kNR instances. The single shared instance E is returned by
		/// oc(), and vX builds a new kNR with the given owner and settings.
		/// </summary>
		public class Fr : kEp.Fi
		{
			#region Internal Static Fields
			internal static readonly kNR.Fr E;
			#endregion

			#region Public Instance Constructors
			public Fr()
			{
			}
			#endregion

			#region Public Instance Methods
			[System.Runtime.CompilerServices.SpecialName]
			public override System.Type ol()
			{
				return typeof(kNR);
			}

			static Fr()
			{
				E = new kNR.Fr();
			}

			public override object vX(object owner, object settings)
			{
				return new kNR(owner, settings);
			}

			public override void oe()
			{
				base.oe();
			}

			public override void ot()
			{
				base.ot();
			}
			#endregion
		}
	}
}
