/*
 * Wraps a TLS listener (a TElSimpleSSLServer held in fbq) and relays its events to an
 * ITLSServerEvents sink that the owner supplies. The constructor builds the helper objects and
 * then calls ResetServer, which creates a fresh server and wires every event to a handler here. kC
 * copies the stored settings, certificates and extension string onto the server and activates it;
 * ky deactivates it. Per-connection calls take a connection id. VT pins one connection into fbz,
 * which redirects the TLSExtensions property to that connection and enables the pinned-only
 * properties. Properties are read and written by name through EQ and S, and the nested si class
 * constructs instances.
 */
using System;
using System.Collections.Generic;
namespace velsaNo
{
	/// <summary>
	/// Listener component built on za; instances are created through the nested si.p factory.
	/// </summary>
	public class Jfq : za
	{
		/// <summary>
		/// The live server object; ResetServer replaces it, and every handler, property and send
		/// call reads it.
		/// </summary>
		protected SBSSLServer.TElSimpleSSLServer fbq;
		/// <summary>
		/// Session pool that kC attaches to the server only when fbw.kL() is true; otherwise the
		/// server runs with no pool.
		/// </summary>
		protected SBSessionPool.TElSessionPool fbr;
		/// <summary>
		/// Event sink taken from the owner in Em; while it is null, every handler returns without
		/// reporting anything.
		/// </summary>
		protected ITLSServerEvents fbs;
		/// <summary>
		/// Certificate list that kC loads into fbv at start; it is owned here and cleared by
		/// ResetServer.
		/// </summary>
		protected JJN fbt;
		/// <summary>
		/// Value reported by Y(); f only ever sets it to fbt or to null, never to the caller's
		/// object.
		/// </summary>
		protected JJN fbu;
		/// <summary>
		/// Certificate storage filled from fbt when the server starts, then cleared by ky and by
		/// ResetServer.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage fbv;
		/// <summary>
		/// Its sr() result serves as the configured extension string in El, JE and kC, and its kL()
		/// result decides whether the session pool is attached.
		/// </summary>
		protected Xl fbw;
		protected Xq A;
		/// <summary>
		/// Its fad value chooses the external crypto mode in kC: 2 wires remote sign and decrypt,
		/// while 3 and 4 are rejected.
		/// </summary>
		protected Jfe fbx;
		/// <summary>
		/// DualStack flag, copied to the socket settings only when kC starts the server.
		/// </summary>
		protected bool fby;
		/// <summary>
		/// Pinned connection entry set by VT. When it is non-null, JE and Vx act on that
		/// connection, and Jk, JF, VR, Jl and VJ depend on it.
		/// </summary>
		protected JUH fbz;
		/// <summary>
		/// PEM-encoded peer certificates of the pinned connection, rebuilt by VT and cleared when
		/// the pin is dropped.
		/// </summary>
		protected JJN fca;
		/// <summary>
		/// Builds a new server: the old one goes through aT.j, and kA supplies the replacement. The
		/// replacement gets its default name, forced chain and all handlers. The pinned entry,
		/// certificate stores and DualStack flag are then reset, so nothing refers to the previous
		/// server's connections.
		/// </summary>
		private void ResetServer()
		{
			object instance;
			if (fbq != null)
			{
				instance = fbq;
				aT.j(ref instance);
				fbq = (SBSSLServer.TElSimpleSSLServer)instance;
			}
			// kA is virtual, so a subclass can supply a different server instance; the handlers
			// below are attached to whatever it returns.
			fbq = kA();
			fbq.CommonName = "SecureBlackbox";
			fbq.ForceCertificateChain = true;
			// The overloaded names H, d, L and S are told apart by delegate type. For example,
			// OnListeningStarted binds L(object, string, int), while kC later binds OnRemoteSign
			// to the six-parameter L.
			fbq.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(T);
			fbq.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(H);
			fbq.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(xi);
			fbq.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(xF);
			fbq.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(EH);
			fbq.OnSSLError += new SBUtils.TSBErrorEvent(H);
			fbq.OnDataFromClient += new SBSSLServer.TSBSimpleSSLServerDataEvent(d);
			fbq.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(d);
			fbq.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(EQ);
			fbq.OnKeyNeeded += new SBSSLServer.TSBServerKeyNeededEvent(K);
			fbq.OnExtensionsPrepared += new SBSSLCommon.TSBExtensionsPreparedEvent(El);
			fbq.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(EF);
			fbq.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(L);
			fbq.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(S);
			fbw.ki();
			A.ki();
			// The pin is discarded because its connection id belonged to the server that was just
			// replaced.
			if (fbz != null)
			{
				instance = fbz;
				aT.j(ref instance);
				fbz = (JUH)instance;
				fbz = null;
			}
			fbt.Clear();
			fbv.Clear();
			fca.Clear();
			fbx.I();
			fby = false;
		}
		/// <summary>
		/// Reports a completed handshake; R turns the sender into its connection id, or -1 when the
		/// sender is not a client thread.
		/// </summary>
		protected virtual void xF(object sender)
		{
			Jfq self = this;
			if (fbs != null)
			{
				fbs.FireTLSEstablished(self.R(sender));
			}
		}
		protected virtual void EH(object sender, SBUtils.TSBCloseReason reason)
		{
			Jfq self = this;
			if (fbs != null)
			{
				fbs.FireTLSShutdown(self.R(sender));
			}
		}
		/// <summary>
		/// The sink receives accept inside a one-element array so that it can overturn the
		/// decision; the value is copied back afterwards. With no sink, the server's own value
		/// stands.
		/// </summary>
		protected virtual void T(object sender, SBSocket.TElSocket socket, ref bool accept)
		{
			if (fbs != null)
			{
				bool[] acceptRef = { accept };
				fbs.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = acceptRef[0];
			}
		}
		/// <summary>
		/// The server passes the connection id directly here, so R is not needed.
		/// </summary>
		protected virtual void H(object sender, long connectionId, SBSocket.TElSocket socket)
		{
			if (fbs != null)
			{
				fbs.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
			}
		}
		protected virtual void xi(object sender)
		{
			Jfq self = this;
			if (fbs != null)
			{
				fbs.FireDisconnect(self.R(sender));
			}
		}
		/// <summary>
		/// Builds the sink's message from the error code, given twice (through aT.qC and as eight
		/// digits through aT.xE), and both flags; the connection id comes from R.
		/// </summary>
		protected virtual void H(object sender, int errorCode, bool fatal, bool remote)
		{
			Jfq self = this;
			if (fbs != null)
			{
				fbs.FireError(self.R(sender), errorCode, fatal, remote, "TLS connection error " + aT.qC(errorCode) + " (0x" + aT.xE(errorCode, 8) + ") (fatal: " + aT.qX(fatal) + ", remote: " + aT.qX(remote) + ")");
			}
		}
		/// <summary>
		/// Forwards received bytes together with the id the server supplies.
		/// </summary>
		protected virtual void d(object sender, long connectionId, byte[] data)
		{
			if (fbs != null)
			{
				fbs.FireData(connectionId, data);
			}
		}
		/// <summary>
		/// Only the end certificate is put to the sink: one with no chain, or the first entry of
		/// its own chain. The accept slot starts false, so with no sink, or a sink that leaves it
		/// unset, the certificate is marked invalid. Every other certificate in the chain is marked
		/// valid without a callback.
		/// </summary>
		protected virtual void d(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
		{
			Jfq self = this;
			if (certificate.Chain != null ? certificate.Chain[0].Equals(certificate) : true)
			{
				bool[] accept = { false };
				if (fbs != null)
				{
					fbs.FireTLSCertValidate(self.R(sender), accept);
				}
				if (accept[0])
				{
					validity = SBX509.TSBCertificateValidity.cvOk;
				}
				else
				{
					validity = SBX509.TSBCertificateValidity.cvInvalid;
				}
			}
			else
			{
				validity = SBX509.TSBCertificateValidity.cvOk;
			}
		}
		/// <summary>
		/// The sink sees the error through xB before zq.f is called with the listener-error code.
		/// </summary>
		protected void EQ(object sender, Exception error)
		{
			this.xB(error);
			zq.f(error, 425721857, "Server listener error");
		}
		/// <summary>
		/// PSK lookup. The identity is decoded as UTF-8, and the current key and cipher suite are
		/// handed to the sink as string slots it may overwrite. The slots are then converted back;
		/// if either conversion throws, the key becomes empty and the suite 0. With no sink, both
		/// ref values stay as the server set them.
		/// </summary>
		protected virtual void K(object sender, byte[] identity, ref byte[] key, ref int cipherSuite)
		{
			Jfq self = this;
			if (fbs != null)
			{
				String[] keyRef = aT.qF(aT.W(key, 0, key != null ? key.Length : 0));
				String[] cipherSuiteRef = aT.qF(Jfc.w(cipherSuite));
				fbs.FireTLSPSK(self.R(sender), SBStrUtils.__Global.UTF8ToStr(identity), keyRef, cipherSuiteRef);
				try
				{
					key = aT.qs(aT.qR(keyRef));
					cipherSuite = Jfc.X(aT.qR(cipherSuiteRef));
				}
				catch (Exception)
				{
					key = SBUtils.__Global.EmptyArray();
					cipherSuite = 0;
				}
			}
		}
		/// <summary>
		/// Runs per connection while outgoing extensions are prepared. A non-empty configured
		/// extension string is applied to that connection's server through EB first. The resulting
		/// state, formatted by Y, is then reported as a TLSExtensionsPrepared notification.
		/// </summary>
		protected void El(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
		{
			Jfq self = this;
			if (!(sender is SBSSLServer.TElSimpleSSLServerThread))
			{
				return;
			}
			SBSSLServer.TElSSLServer server = ((SBSSLServer.TElSimpleSSLServerThread)sender).SSLServer;
			if (server == null)
			{
				return;
			}
			string extensions = fbw.sr();
			if (extensions != null ? extensions.Length > 0 : false)
			{
				self.EB(server, fbw.sr());
			}
			self.q(self.R(sender), "TLSExtensionsPrepared", self.Y(server));
		}
		/// <summary>
		/// Only disposition 0 is acted on. It gathers the client's SNI host names, with each later
		/// name appended after a single space.
		/// </summary>
		protected void EF(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
		{
			Jfq self = this;
			if (!(sender is SBSSLServer.TElSimpleSSLServerThread))
			{
				return;
			}
			SBSSLServer.TElSSLServer server = ((SBSSLServer.TElSimpleSSLServerThread)sender).SSLServer;
			if (server == null)
			{
				return;
			}
			switch (((int)disposition))
			{
				case 0:
				{
					string names = aT.e();
					if (server.PeerExtensions.ServerName.Enabled)
					{
						for (int index = 0; index <= (server.PeerExtensions.ServerName.Count - 1); index++)
						{
							if (aT.a(names))
							{
								names = server.PeerExtensions.ServerName.GetName(index).Name;
							}
							else
							{
								names = names + " " + server.PeerExtensions.ServerName.GetName(index).Name;
							}
						}
					}
					// Ei runs even when no names were received, so the sink can abort any
					// handshake. The ServerName notification is sent only for a non-empty list.
					self.Ei(self.R(sender), names);
					if (!aT.a(names))
					{
						self.q(self.R(sender), "TLSExtensions.ServerName", names);
					}
					break;
				}
				default:
				{
					break;
				}
			}
		}
		/// <summary>
		/// Remote signing. The data goes to the sink through FireExternalSign with an empty
		/// operation, the hash algorithm name and a parameter string, and the signature slot is
		/// read back into result. Any exception yields an empty result; with no sink, result is
		/// untouched.
		/// </summary>
		protected virtual void L(object sender, long connectionId, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] data, ref byte[] result)
		{
			if (fbs != null)
			{
				try
				{
					string encodedData = aT.W(data, 0, data != null ? data.Length : 0);
					string parameters = "";
					string hashAlgorithm;
					if (crypto != null)
					{
						hashAlgorithm = JfV.kU(crypto.HashAlgorithm);
						if (crypto.InputIsHash)
						{
							parameters = "InputIsHash=1";
						}
						else
						{
							parameters = "InputIsHash=0";
						}
						if (crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
						{
							SBPublicKeyCrypto.TElRSAPublicKeyCrypto rsaCrypto = crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto;
							if (rsaCrypto.CryptoType == SBPublicKeyCrypto.TSBPKCSCryptoType.ctPKCS1_SSL3)
							{
								parameters += ";Scheme=SSL3";
							}
							else if (rsaCrypto.CryptoType == SBPublicKeyCrypto.TSBPKCSCryptoType.ctPKCS1_PSS)
							{
								// For example, an RSA PSS signer that hashes internally yields
								// "InputIsHash=0;Scheme=PSS;SaltSize=...;TrailerField=...;MGFAlgorithm=...;StrLabel=...".
								parameters = parameters + ";Scheme=PSS;SaltSize=" + aT.qC(rsaCrypto.SaltSize) + ";TrailerField=" + aT.qC(rsaCrypto.TrailerField) + ";MGFAlgorithm=" + aT.qC(rsaCrypto.MGFAlgorithm) + ";StrLabel=" + rsaCrypto.StrLabel;
							}
							else
							{
								parameters += ";Scheme=PKCS1";
							}
						}
					}
					else
					{
						// With no crypto object, both the hash algorithm and the parameters stay
						// empty.
						hashAlgorithm = "";
					}
					String[] signature = aT.qF("");
					fbs.FireExternalSign(connectionId, "", hashAlgorithm, parameters, encodedData, signature);
					result = aT.qs(aT.qR(signature));
				}
				catch (Exception)
				{
					result = SBUtils.__Global.EmptyArray();
				}
			}
		}
		/// <summary>
		/// Remote decryption goes through the same sink call with the operation "decrypt" and no
		/// hash algorithm; RSA keys add "Scheme=PKCS1". The decrypted value is read back from the
		/// slot, and a failure empties it.
		/// </summary>
		protected virtual void S(object sender, long connectionId, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] data, ref byte[] result)
		{
			if (fbs != null)
			{
				try
				{
					string encodedData = aT.W(data, 0, data != null ? data.Length : 0);
					string parameters;
					if (crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
					{
						parameters = "Scheme=PKCS1";
					}
					else
					{
						parameters = "";
					}
					String[] decrypted = aT.qF("");
					fbs.FireExternalSign(connectionId, "decrypt", "", parameters, encodedData, decrypted);
					result = aT.qs(aT.qR(decrypted));
				}
				catch (Exception)
				{
					result = SBUtils.__Global.EmptyArray();
				}
			}
		}
		/// <summary>
		/// Forwards listening start to the virtual Ed, so subclasses can override the notification.
		/// </summary>
		protected void L(object sender, string host, int port)
		{
			this.Ed(host, port);
		}
		protected void S(object sender, string host, int port)
		{
			this.ES(host, port);
		}
		/// <summary>
		/// Client-thread senders map to their connection id; anything else, such as the listener
		/// itself, gives -1.
		/// </summary>
		protected long R(object sender)
		{
			if (sender is SBTCPServer.TElTCPServerClientThread)
			{
				return ((SBTCPServer.TElTCPServerClientThread)sender).ConnectionId;
			}
			else
			{
				return -1L;
			}
		}
		/// <summary>
		/// Precondition check used by every per-connection send, pin and close call: it calls aT.Ed
		/// with code 1048579 while the server is inactive.
		/// </summary>
		protected void o()
		{
			if (!fbq.Active)
			{
				aT.Ed(1048579, "The server is not active");
			}
		}
		/// <summary>
		/// Lets the sink abort a handshake through a flag slot; if the flag is set, the connection
		/// is closed with the force argument true. The id is narrowed to int for the server call.
		/// </summary>
		protected void Ei(long connectionId, string serverNames)
		{
			if (fbs != null)
			{
				bool[] abort = { false };
				fbs.FireTLSHandshake(connectionId, serverNames, abort);
				if (abort[0])
				{
					fbq.CloseClient((int)connectionId, true);
				}
			}
		}
		/// <summary>
		/// The notification text is the connection id formatted by aT.qj, then "|", then the
		/// details.
		/// </summary>
		protected void q(long connectionId, string eventId, string details)
		{
			if (fbs != null)
			{
				string message = aT.qj(connectionId) + "|" + details;
				fbs.FireNotification(eventId, message);
			}
		}
		/// <summary>
		/// The text is host and port joined by a colon, the port formatted through aT.qC.
		/// </summary>
		protected virtual void Ed(string host, int port)
		{
			if (fbs != null)
			{
				fbs.FireNotification("ListeningStarted", host + ":" + aT.qC(port));
			}
		}
		protected virtual void ES(string host, int port)
		{
			if (fbs != null)
			{
				fbs.FireNotification("ListeningStopped", host + ":" + aT.qC(port));
			}
		}
		/// <summary>
		/// Takes the error code from a TCP server error or a base library error, and otherwise uses
		/// 425721857. It always reports connection -1, fatal true, remote false, and the exception
		/// message.
		/// </summary>
		protected virtual void xB(Exception error)
		{
			if (fbs != null)
			{
				int errorCode;
				if (error is SBTCPServer.EElTCPServerError)
				{
					errorCode = ((SBTCPServer.EElTCPServerError)error).ErrorCode;
				}
				else if (error is SBBaseClasses.ESecureBlackboxError)
				{
					errorCode = ((SBBaseClasses.ESecureBlackboxError)error).ErrorCode;
				}
				else
				{
					errorCode = 425721857;
				}
				fbs.FireError(-1L, errorCode, true, false, error.Message);
			}
		}
		protected virtual SBSSLServer.TElSimpleSSLServer kA()
		{
			return new SBSSLServer.TElSimpleSSLServer();
		}
		/// <summary>
		/// Sets the sink only if the owner implements ITLSServerEvents; otherwise fbs stays null
		/// and events are dropped.
		/// </summary>
		protected virtual void Em(object owner, object context)
		{
			if (owner is ITLSServerEvents)
			{
				fbs = (ITLSServerEvents)owner;
			}
		}
		/// <summary>
		/// Applies an extension string to one server. Entries are separated by ';', and each begins
		/// with a marker: '+' sets mode 1, '-' sets -1 and '*' sets 0. Entries with any other first
		/// character are skipped. For most names, mode 0 changes nothing. Unknown names are
		/// ignored, and names are compared in lower case.
		/// </summary>
		protected void EB(SBSSLServer.TElSSLServer server, string extensions)
		{
			string[] entries = SBStrUtils.__Global.StringSplit(extensions, ';', true);
			int entryCount = entries != null ? entries.Length : 0;
			for (int index = 0; index <= (entryCount - 1); index++)
			{
				string name = entries[index];
				int mode;
				if (name[aT.f()] == '-')
				{
					mode = -1;
				}
				else if (name[aT.f()] == '+')
				{
					mode = 1;
				}
				else if (name[aT.f()] == '*')
				{
					mode = 0;
				}
				else
				{
					continue;
				}
				// Drops the marker character, then splits off an optional parenthesised argument.
				// For example, "cas(CN=A|CN=B)" gives the name "cas" and the argument "CN=A|CN=B";
				// the brackets are trimmed only where present.
				name = SBStrUtils.__Global.StringSubstring(name, 1);
				int position = SBStrUtils.__Global.StringIndexOf(name, '(');
				string argument;
				if (position >= 0)
				{
					argument = SBStrUtils.__Global.StringSubstring(name, position);
					if (SBStrUtils.__Global.StringStartsWith(argument, "("))
					{
						argument = SBStrUtils.__Global.StringSubstring(argument, 1);
					}
					if (SBStrUtils.__Global.StringEndsWith(argument, ")"))
					{
						argument = SBStrUtils.__Global.StringSubstring(argument, 0, (argument != null ? argument.Length : 0) - 1);
					}
					name = SBStrUtils.__Global.StringSubstring(name, 0, position);
				}
				else
				{
					argument = "";
				}
				name = SBStrUtils.__Global.StringToLower(name);
				if (SBStrUtils.__Global.StringEquals(name, "ecpoints"))
				{
					if (mode == 1)
					{
						server.Extensions.ECPoints.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.ECPoints.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "reninfo"))
				{
					if (mode == 1)
					{
						server.Extensions.RenegotiationInfo.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.RenegotiationInfo.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "mfl"))
				{
					// MaxFragmentLength is switched off whenever the peer did not offer it,
					// whatever the marker says.
					if (!server.PeerExtensions.MaxFragmentLength.Enabled)
					{
						server.Extensions.MaxFragmentLength.Enabled = false;
					}
					else if (mode == 1)
					{
						server.Extensions.MaxFragmentLength.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.MaxFragmentLength.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "strictcert"))
				{
					if (mode == 1)
					{
						server.Extensions.StrictCertRequest = true;
					}
					else if (mode == -1)
					{
						server.Extensions.StrictCertRequest = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "psk"))
				{
					if (mode == 1)
					{
						server.Extensions.PreSharedKey.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.PreSharedKey.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "keyshare"))
				{
					if (mode == 1)
					{
						server.Extensions.KeyShare.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.KeyShare.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "cas"))
				{
					// A non-empty argument replaces the authority list with '|'-separated
					// distinguished names. An item that is a base16 sequence is decoded to UTF-8
					// text first, and the original text is kept if that decoding throws. A slot is
					// added before each DN is parsed and removed again if parsing fails.
					if (mode == 1)
					{
						server.Extensions.CertificateAuthorities.Enabled = true;
						if (argument != null ? argument.Length > 0 : false)
						{
							server.Extensions.CertificateAuthorities.Clear();
							string[] authorities = SBStrUtils.__Global.StringSplit(argument, '|', false);
							int authorityCount = authorities != null ? authorities.Length : 0;
							for (int authorityIndex = 0; authorityIndex <= (authorityCount - 1); authorityIndex++)
							{
								byte[] authorityBytes = SBStrUtils.__Global.StrToUTF8(authorities[authorityIndex]);
								if (SBEncoding.__Global.IsBase16Sequence(authorityBytes, 0, authorityBytes != null ? authorityBytes.Length : 0))
								{
									authorityBytes = SBEncoding.__Global.Base16DecodeString(authorities[authorityIndex]);
									try
									{
										authorities[authorityIndex] = SBStrUtils.__Global.UTF8ToStr(authorityBytes);
									}
									catch (Exception)
									{
									}
								}
								int added = server.Extensions.CertificateAuthorities.Add();
								try
								{
									server.Extensions.CertificateAuthorities[added].LoadFromDNString(authorities[authorityIndex], true);
								}
								catch (Exception)
								{
									server.Extensions.CertificateAuthorities.Remove(added);
								}
							}
						}
					}
					else if (mode == -1)
					{
						server.Extensions.CertificateAuthorities.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "certstatus"))
				{
					// The argument holds ':'-separated OCSP responses, each converted through
					// aT.qs; they replace the existing responses and the extension is enabled.
					// Unlike the other names, both '-' and '*' disable it.
					if (mode == 1)
					{
						string[] responses = SBStrUtils.__Global.StringSplit(argument, ':', false);
						int responseCount = responses != null ? responses.Length : 0;
						if (responseCount < 1)
						{
							// With no responses, this return leaves EB altogether, so entries
							// after this one are never applied.
							return;
						}
						server.Extensions.CertificateStatus.Clear();
						server.Extensions.CertificateStatus.OCSPResponseCount = responseCount;
						for (int responseIndex = 0; responseIndex <= (responseCount - 1); responseIndex++)
						{
							server.Extensions.CertificateStatus.set_OCSPResponses(responseIndex, aT.qs(responses[responseIndex]));
						}
						server.Extensions.CertificateStatus.Enabled = true;
					}
					else
					{
						server.Extensions.CertificateStatus.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "trunchmac"))
				{
					if (mode == 1)
					{
						server.Extensions.TruncatedHMAC.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.TruncatedHMAC.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "eccurves"))
				{
					if (mode == 1)
					{
						server.Extensions.ECCurves.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.ECCurves.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "stateless"))
				{
					if (mode == 1)
					{
						server.Extensions.StatelessTLS = true;
					}
					else if (mode == -1)
					{
						server.Extensions.StatelessTLS = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "hashtypes"))
				{
					if (mode == 1)
					{
						server.Extensions.CertHashTypes.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.CertHashTypes.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "heartbeat"))
				{
					if (mode == 1)
					{
						server.Extensions.Heartbeat.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.Heartbeat.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "sigalgs"))
				{
					if (mode == 1)
					{
						server.Extensions.SignatureAlgorithms.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.SignatureAlgorithms.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "srp"))
				{
					if (mode == 1)
					{
						server.Extensions.SRP.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.SRP.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "ems"))
				{
					if (mode == 1)
					{
						server.Extensions.ExtendedMasterSecret.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.ExtendedMasterSecret.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "versions"))
				{
					if (mode == 1)
					{
						server.Extensions.SupportedVersions.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.SupportedVersions.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "cookie"))
				{
					if (mode == 1)
					{
						server.Extensions.Cookie.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.Cookie.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "appproto"))
				{
					if (mode == 1)
					{
						server.Extensions.AppLayerProtocolNegotiation.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.AppLayerProtocolNegotiation.Enabled = false;
					}
				}
				else if (SBStrUtils.__Global.StringEquals(name, "oidfilters"))
				{
					if (mode == 1)
					{
						server.Extensions.OIDFilters.Enabled = true;
					}
					else if (mode == -1)
					{
						server.Extensions.OIDFilters.Enabled = false;
					}
				}
			}
		}
		/// <summary>
		/// Reports the enabled extensions of a server as ';'-joined names in a fixed order, with
		/// the trailing ';' removed; for example, only ecpoints and ems enabled gives
		/// "ecpoints;ems". The entries carry no '+', '-' or '*' marker, so passing this string to
		/// EB changes nothing.
		/// </summary>
		protected string Y(SBSSLServer.TElSSLServer server)
		{
			string value = null;
			string result = "";
			if (server.Extensions.ECPoints.Enabled)
			{
				result += "ecpoints;";
			}
			if (server.Extensions.RenegotiationInfo.Enabled)
			{
				result += "reninfo;";
			}
			if (server.Extensions.MaxFragmentLength.Enabled)
			{
				// The size reported comes from the peer's requested MaxLength: codes 0 to 3 map to
				// 512 to 4096, and any other code gives "UNK".
				switch (((int)server.PeerExtensions.MaxFragmentLength.MaxLength))
				{
					case 0:
						value = "512";
						break;
					case 1:
						value = "1024";
						break;
					case 2:
						value = "2048";
						break;
					case 3:
						value = "4096";
						break;
					default:
						value = "UNK";
						break;
				}
				result = result + "mfl(" + value + ");";
			}
			if (server.Extensions.StrictCertRequest)
			{
				result += "strictcert;";
			}
			if (server.Extensions.PreSharedKey.Enabled)
			{
				result += "psk;";
			}
			if (server.Extensions.KeyShare.Enabled)
			{
				result += "keyshare;";
			}
			if (server.Extensions.CertificateAuthorities.Enabled)
			{
				value = "";
				for (int index = 0; index <= (server.Extensions.CertificateAuthorities.Count - 1); index++)
				{
					value += server.Extensions.CertificateAuthorities[index].SaveToDNString();
					if (index != server.Extensions.CertificateAuthorities.Count - 1)
					{
						value += "|";
					}
				}
				result = result + "cas(" + value + ");";
			}
			if (server.Extensions.CertificateStatus.Enabled)
			{
				value = "";
				for (int index = 0; index <= (server.Extensions.CertificateStatus.OCSPResponseCount - 1); index++)
				{
					// Each OCSP response is turned into text by BinaryToString, and the responses
					// are joined with ':' inside certstatus(...).
					value += SBBufferUtils.__Global.BinaryToString(server.Extensions.CertificateStatus.get_OCSPResponses(index));
					if (index != server.Extensions.CertificateStatus.OCSPResponseCount - 1)
					{
						value += ":";
					}
				}
				result = result + "certstatus(" + value + ");";
			}
			if (server.Extensions.TruncatedHMAC.Enabled)
			{
				result += "trunchmac;";
			}
			if (server.Extensions.ECCurves.Enabled)
			{
				result += "eccurves;";
			}
			if (server.Extensions.StatelessTLS)
			{
				result += "stateless;";
			}
			if (server.Extensions.CertHashTypes.Enabled)
			{
				result += "hashtypes;";
			}
			if (server.Extensions.Heartbeat.Enabled)
			{
				result += "heartbeat;";
			}
			if (server.Extensions.SignatureAlgorithms.Enabled)
			{
				result += "sigalgs;";
			}
			if (server.Extensions.SRP.Enabled)
			{
				result += "srp;";
			}
			if (server.Extensions.ExtendedMasterSecret.Enabled)
			{
				result += "ems;";
			}
			if (server.Extensions.SupportedVersions.Enabled)
			{
				result += "versions;";
			}
			if (server.Extensions.Cookie.Enabled)
			{
				result += "cookie;";
			}
			if (server.Extensions.AppLayerProtocolNegotiation.Enabled)
			{
				result += "appproto;";
			}
			if (server.Extensions.OIDFilters.Enabled)
			{
				result += "oidfilters;";
			}
			if (result.Length > 0)
			{
				result = SBStrUtils.__Global.StringSubstring(result, 0, result.Length - 1);
			}
			return result;
		}
		/// <summary>
		/// Whether the underlying server is currently listening.
		/// </summary>
		public bool b()
		{
			return fbq.Active;
		}
		public string P()
		{
			return fbq.Host;
		}
		public void L(string value)
		{
			fbq.Host = value;
		}
		public string n()
		{
			return fbq.CommonName;
		}
		public void P(string value)
		{
			fbq.CommonName = value;
		}
		public int X()
		{
			return fbq.Port;
		}
		public void e(int value)
		{
			fbq.Port = value;
		}
		public int R()
		{
			return fbq.BoundPort;
		}
		public JJN Y()
		{
			return fbu;
		}
		/// <summary>
		/// Assigning fbu or fbt itself does nothing. A value that zq.ka accepts is passed to
		/// fbt.Ep, and fbu then points at fbt. Any other value clears fbt and sets fbu to null.
		/// </summary>
		public void f(JJN value)
		{
			if (value != fbu ? value != fbt : false)
			{
				if (zq.ka(value))
				{
					fbt.Ep((ac)value);
					fbu = fbt;
				}
				else
				{
					fbt.Clear();
					fbu = null;
				}
			}
		}
		/// <summary>
		/// The port range limits are passed straight to the server; nothing here checks that From
		/// is not above To.
		/// </summary>
		public int v()
		{
			return fbq.PortRangeFrom;
		}
		public void M(int value)
		{
			fbq.PortRangeFrom = value;
		}
		public int h()
		{
			return fbq.PortRangeTo;
		}
		public void w(int value)
		{
			fbq.PortRangeTo = value;
		}
		/// <summary>
		/// The session and handshake timeouts are passed through unchanged; their units are the
		/// server's own.
		/// </summary>
		public int G()
		{
			return fbq.SessionTimeout;
		}
		public void U(int value)
		{
			fbq.SessionTimeout = value;
		}
		public int z()
		{
			return fbq.HandshakeTimeout;
		}
		public void VS(int value)
		{
			fbq.HandshakeTimeout = value;
		}
		public Xa JC()
		{
			return fbw;
		}
		public Xq JJ()
		{
			return A;
		}
		public JUH JW()
		{
			return fbz;
		}
		public JJN JM()
		{
			return fca;
		}
		public Jfe Jo()
		{
			return fbx;
		}
		public bool Ji()
		{
			return fby;
		}
		public void VV(bool value)
		{
			fby = value;
		}
		/// <summary>
		/// With nothing pinned, returns the configured string. With a pin, returns the live state
		/// of that connection through Y, or "" if its thread is gone.
		/// </summary>
		public string JE()
		{
			Jfq self = this;
			if (fbz == null)
			{
				return fbw.sr();
			}
			else
			{
				SBSSLServer.TElSimpleSSLServerThread thread = fbq.GetClientThreadByID((int)fbz.lM()) as SBSSLServer.TElSimpleSSLServerThread;
				if (thread != null)
				{
					return self.Y(thread.Server);
				}
				else
				{
					return "";
				}
			}
		}
		/// <summary>
		/// With nothing pinned, stores the string for later starts. With a pin, applies it at once
		/// to that connection through EB; the value is dropped if the thread no longer exists.
		/// </summary>
		public void Vx(string value)
		{
			Jfq self = this;
			if (fbz == null)
			{
				fbw.Jn(value);
			}
			else
			{
				SBSSLServer.TElSimpleSSLServerThread thread = fbq.GetClientThreadByID((int)fbz.lM()) as SBSSLServer.TElSimpleSSLServerThread;
				if (thread != null)
				{
					self.EB(thread.Server, value);
				}
			}
		}
		/// <summary>
		/// Summarises the extensions the pinned peer sent, for example
		/// "cas(CN=A);mfl(1024);ems;srvname(a b)". It returns null when the connection has no TLS
		/// state. Inside srtp(...), each profile name is followed by ':' and then the MKI bytes as
		/// formatted by aT.W.
		/// </summary>
		public string Jk()
		{
			if (fbz == null)
			{
				aT.Ed(1048579, "This operation requires a client entry to be pinned");
			}
			SBSSLServer.TElSimpleSSLServerThread thread = fbq.GetClientThreadByID((int)fbz.lM()) as SBSSLServer.TElSimpleSSLServerThread;
			if (thread == null)
			{
				aT.Ed(1048577, "Cannot find a connection with the specified connectionID");
			}
			string result;
			string list;
			if (thread.SSLServer != null ? thread.SSLServer.PeerExtensions != null : false)
			{
				result = aT.e();
				if (thread.SSLServer.PeerExtensions.CertificateAuthorities.Enabled)
				{
					list = aT.e();
					for (int index = 0; index <= (thread.SSLServer.PeerExtensions.CertificateAuthorities.Count - 1); index++)
					{
						list += thread.SSLServer.PeerExtensions.CertificateAuthorities[index].SaveToDNString();
						if (index != thread.SSLServer.PeerExtensions.CertificateAuthorities.Count - 1)
						{
							list += "|";
						}
					}
					result = result + "cas(" + list + ");";
				}
				if (thread.SSLServer.PeerExtensions.MaxFragmentLength.Enabled)
				{
					switch (((int)thread.SSLServer.PeerExtensions.MaxFragmentLength.MaxLength))
					{
						case 0:
							list = "512";
							break;
						case 1:
							list = "1024";
							break;
						case 2:
							list = "2048";
							break;
						case 3:
							list = "4096";
							break;
						default:
							list = "UNK";
							break;
					}
					result = result + "mfl(" + list + ");";
				}
				if (thread.SSLServer.PeerExtensions.StatelessTLS)
				{
					result += "stateless;";
				}
				if (thread.SSLServer.PeerExtensions.ExtendedMasterSecret.Enabled)
				{
					result += "ems;";
				}
				if (thread.SSLServer.PeerExtensions.PSKExchangeModes.Enabled)
				{
					list = "";
					if (thread.SSLServer.PeerExtensions.PSKExchangeModes.PSKOnly)
					{
						list += "pskonly";
					}
					// Both PSK modes give "pskonly:pskwithdhe"; the separator is added only when a
					// mode precedes.
					if (thread.SSLServer.PeerExtensions.PSKExchangeModes.PSKWithDHE)
					{
						if (list.Length > 0)
						{
							list += ":";
						}
						list += "pskwithdhe";
					}
					result = result + "pskmodes(" + list + ");";
				}
				if (thread.SSLServer.PeerExtensions.UseSRTP.Enabled)
				{
					list = "";
					int[] profiles = thread.SSLServer.PeerExtensions.UseSRTP.SrtpProtectionProfiles;
					int profileCount = profiles != null ? profiles.Length : 0;
					for (int index = 0; index <= (profileCount - 1); index++)
					{
						list += SBSSLCommon.__Global.GetSRTPProfileNameByID(thread.SSLServer.PeerExtensions.UseSRTP.SrtpProtectionProfiles[index]) + ":";
					}
					byte[] mki = thread.SSLServer.PeerExtensions.UseSRTP.SrtpMKI;
					if ((mki != null ? mki.Length : 0) > 0)
					{
						byte[] mkiData = thread.SSLServer.PeerExtensions.UseSRTP.SrtpMKI;
						list += aT.W(mkiData, 0, mkiData != null ? mkiData.Length : 0);
					}
					result = result + "srtp(" + list + ");";
				}
				if (thread.SSLServer.PeerExtensions.AppLayerProtocolNegotiation.Enabled)
				{
					list = "";
					for (int index = 0; index <= (thread.SSLServer.PeerExtensions.AppLayerProtocolNegotiation.ProtocolList.Count - 1); index++)
					{
						// A protocol name that fails UTF-8 decoding is left out, but its ':'
						// separator is still added.
						try
						{
							list += SBStrUtils.__Global.UTF8ToStr(thread.SSLServer.PeerExtensions.AppLayerProtocolNegotiation.ProtocolList[index]);
						}
						catch (Exception)
						{
						}
						if (index != thread.SSLServer.PeerExtensions.AppLayerProtocolNegotiation.ProtocolList.Count - 1)
						{
							list += ":";
						}
					}
					result = result + "appproto(" + list + ");";
				}
				if (thread.SSLServer.PeerExtensions.CertificateStatus.Enabled)
				{
					result += "certstatus;";
				}
				list = aT.e();
				if (thread.SSLServer.PeerExtensions.ServerName.Enabled)
				{
					for (int index = 0; index <= (thread.SSLServer.PeerExtensions.ServerName.Count - 1); index++)
					{
						if (aT.a(list))
						{
							list = thread.SSLServer.PeerExtensions.ServerName.GetName(index).Name;
						}
						else
						{
							list = list + " " + thread.SSLServer.PeerExtensions.ServerName.GetName(index).Name;
						}
					}
					result = result + "srvname(" + list + ");";
				}
				if (result != null ? result.Length > 0 : false)
				{
					result = SBStrUtils.__Global.StringSubstring(result, 0, result.Length - 1);
				}
			}
			else
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Reads the certificate index chosen for the pinned connection, or -1 when it has no TLS
		/// state.
		/// </summary>
		public int JF()
		{
			if (fbz == null)
			{
				aT.Ed(1048579, "This operation requires a client entry to be pinned");
			}
			SBSSLServer.TElSimpleSSLServerThread thread = fbq.GetClientThreadByID((int)fbz.lM()) as SBSSLServer.TElSimpleSSLServerThread;
			if (thread == null)
			{
				aT.Ed(1048577, "Cannot find a connection with the specified connectionID");
			}
			if (thread.SSLServer != null)
			{
				return thread.SSLServer.ServerCertIndex;
			}
			else
			{
				return -1;
			}
		}
		/// <summary>
		/// Changes the certificate index only on the pinned connection's TLS state; the
		/// listener-wide settings stay as they are.
		/// </summary>
		public void VR(int value)
		{
			if (fbz == null)
			{
				aT.Ed(1048579, "This operation requires a client entry to be pinned");
			}
			SBSSLServer.TElSimpleSSLServerThread thread = fbq.GetClientThreadByID((int)fbz.lM()) as SBSSLServer.TElSimpleSSLServerThread;
			if (thread == null)
			{
				aT.Ed(1048577, "Cannot find a connection with the specified connectionID");
			}
			if (thread.SSLServer != null)
			{
				thread.SSLServer.ServerCertIndex = value;
			}
		}
		/// <summary>
		/// Reads the pinned connection's PSK identity hint; the aT.e() result is returned when
		/// there are no extensions.
		/// </summary>
		public string Jl()
		{
			string result = aT.e();
			if (fbz == null)
			{
				aT.Ed(1048579, "This operation requires a client entry to be pinned");
			}
			SBSSLServer.TElSimpleSSLServerThread thread = fbq.GetClientThreadByID((int)fbz.lM()) as SBSSLServer.TElSimpleSSLServerThread;
			if (thread == null)
			{
				aT.Ed(1048577, "Cannot find a connection with the specified connectionID");
			}
			if (thread.SSLServer != null ? thread.SSLServer.Extensions != null : false)
			{
				result = thread.SSLServer.Extensions.PSKIdentityHint;
			}
			return result;
		}
		public void VJ(string value)
		{
			if (fbz == null)
			{
				aT.Ed(1048579, "This operation requires a client entry to be pinned");
			}
			SBSSLServer.TElSimpleSSLServerThread thread = fbq.GetClientThreadByID((int)fbz.lM()) as SBSSLServer.TElSimpleSSLServerThread;
			if (thread == null)
			{
				aT.Ed(1048577, "Cannot find a connection with the specified connectionID");
			}
			if (thread.SSLServer != null ? thread.SSLServer.Extensions != null : false)
			{
				thread.SSLServer.Extensions.PSKIdentityHint = value;
			}
		}
		/// <summary>
		/// Property getter by name; each value is converted through xT().xA. "WebsiteName" maps to
		/// the server's CommonName. TLSPeerExtensions, TLSServerCertIndex and PreSharedIdentityHint
		/// depend on a pinned connection, and unmatched names go to the base class.
		/// </summary>
		protected override string EQ(string name)
		{
			Jfq self = this;
			if (aT.EW(name, "Host"))
			{
				return xT().xA(self.P());
			}
			else if (aT.EW(name, "WebsiteName"))
			{
				return xT().xA(self.n());
			}
			else if (aT.EW(name, "Port"))
			{
				return xT().xA((long)self.X());
			}
			else if (aT.EW(name, "PortRangeFrom"))
			{
				return xT().xA((long)self.v());
			}
			else if (aT.EW(name, "PortRangeTo"))
			{
				return xT().xA((long)self.h());
			}
			else if (aT.EW(name, "SessionTimeout"))
			{
				return xT().xA((long)self.G());
			}
			else if (aT.EW(name, "HandshakeTimeout"))
			{
				return xT().xA((long)self.z());
			}
			else if (aT.EW(name, "TLSExtensions"))
			{
				return xT().xA(self.JE());
			}
			else if (aT.EW(name, "TLSPeerExtensions"))
			{
				return xT().xA(self.Jk());
			}
			else if (aT.EW(name, "TLSServerCertIndex"))
			{
				return xT().xA((long)self.JF());
			}
			else if (aT.EW(name, "DualStack"))
			{
				return xT().xA(self.Ji());
			}
			else if (aT.EW(name, "SleepLen"))
			{
				return xT().xA((long)fbq.SleepLen);
			}
			else if (aT.EW(name, "PreSharedIdentityHint"))
			{
				return xT().xA(self.Jl());
			}
			else if (aT.EW(name, "BoundPort"))
			{
				return xT().xA((long)self.R());
			}
			else if (aT.EW(name, "BoundAddress"))
			{
				return xT().xA(fbq.BoundAddress);
			}
			else
			{
				return base.EQ(name);
			}
		}
		/// <summary>
		/// Property setter by name. Port goes through xT().q with 443 as an extra argument, while
		/// the other integers use K. TLSPeerExtensions, BoundPort and BoundAddress have no case
		/// here, so writes to them reach base.S.
		/// </summary>
		protected override void S(string name, string value)
		{
			Jfq self = this;
			if (aT.EW(name, "Host"))
			{
				self.L(xT().L(value));
			}
			else if (aT.EW(name, "WebsiteName"))
			{
				self.P(xT().L(value));
			}
			else if (aT.EW(name, "Port"))
			{
				self.e(xT().q(value, 443));
			}
			else if (aT.EW(name, "PortRangeFrom"))
			{
				self.M(xT().K(value));
			}
			else if (aT.EW(name, "PortRangeTo"))
			{
				self.w(xT().K(value));
			}
			else if (aT.EW(name, "SessionTimeout"))
			{
				self.U(xT().K(value));
			}
			else if (aT.EW(name, "HandshakeTimeout"))
			{
				self.VS(xT().K(value));
			}
			else if (aT.EW(name, "TLSExtensions"))
			{
				self.Vx(xT().L(value));
			}
			else if (aT.EW(name, "TLSServerCertIndex"))
			{
				self.VR(xT().K(value));
			}
			else if (aT.EW(name, "DualStack"))
			{
				self.VV(xT().q(value));
			}
			else if (aT.EW(name, "SleepLen"))
			{
				fbq.SleepLen = xT().K(value);
			}
			else if (aT.EW(name, "PreSharedIdentityHint"))
			{
				self.VJ(xT().L(value));
			}
			else
			{
				base.S(name, value);
			}
		}
		/// <summary>
		/// The base reset runs first, then the server is rebuilt, which also drops the pin and the
		/// certificate lists.
		/// </summary>
		protected override void xN()
		{
			Jfq self = this;
			base.xN();
			self.ResetServer();
		}
		public Jfq(object owner, object context) : base(owner, context)
		{
			Jfq self = this;
			Em(owner, context);
			fbq = null;
			fbr = new SBSessionPool.TElSessionPool();
			fbt = new JJN();
			fbu = fbt;
			fca = new JJN();
			fbv = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			fbx = new Jfe();
			fbw = new Xl();
			A = new Xq();
			fbz = null;
			self.ResetServer();
			Jfd.e().X();
		}
		/// <summary>
		/// Each owned object is passed through aT.j before the base class runs. fbu is left out
		/// because it only aliases fbt, and fbs belongs to the owner.
		/// </summary>
		public override void xC()
		{
			object instance = fbq;
			aT.j(ref instance);
			fbq = (SBSSLServer.TElSimpleSSLServer)instance;
			instance = fbr;
			aT.j(ref instance);
			fbr = (SBSessionPool.TElSessionPool)instance;
			instance = fbw;
			aT.j(ref instance);
			fbw = (Xl)instance;
			instance = A;
			aT.j(ref instance);
			A = (Xq)instance;
			instance = fbv;
			aT.j(ref instance);
			fbv = (SBCustomCertStorage.TElMemoryCertStorage)instance;
			instance = fbt;
			aT.j(ref instance);
			fbt = (JJN)instance;
			instance = fbz;
			aT.j(ref instance);
			fbz = (JUH)instance;
			instance = fca;
			aT.j(ref instance);
			fca = (JJN)instance;
			instance = fbx;
			aT.j(ref instance);
			fbx = (Jfe)instance;
			base.xC();
		}
		/// <summary>
		/// Starts listening. When fbt holds entries, they are loaded into fbv, which becomes the
		/// server's certificate store. fbw's settings and A's network settings are then applied,
		/// and A's host replaces the configured host only when it is non-empty.
		/// </summary>
		public virtual void kC()
		{
			Jfq self = this;
			if (fbq.Active)
			{
				aT.Ed(1048579, "The server is already in active state");
			}
			if (fbt != null ? fbt.M() > 0 : false)
			{
				JfM.f(fbt, (SBCustomCertStorage.TElCustomCertStorage)fbv, true);
				fbq.CertStorage = fbv;
			}
			fbw.f(fbq);
			fbq.UseIPv6 = A.uk();
			fbq.SocketSettings.DualStack = fby;
			fbq.IncomingSpeedLimit = A.uE();
			fbq.OutgoingSpeedLimit = A.ux();
			string host = A.kZ();
			if (host != null ? host.Length > 0 : false)
			{
				fbq.Host = A.kZ();
			}
			if (fbw.kL())
			{
				fbq.SessionPool = fbr;
			}
			else
			{
				fbq.SessionPool = null;
			}
			// This is a plain substring test, so "-ems;+mfl" also enables MaxFragmentLength on the
			// listener before any connection exists.
			if (SBStrUtils.__Global.StringIndexOf(fbw.sr(), "+mfl") >= 0)
			{
				fbq.Extensions.MaxFragmentLength.Enabled = true;
			}
			if (self.Jo().fad == 2)
			{
				fbq.RemoteSigningParams.CertificateIndex = 0;
				fbq.OnRemoteSign += new SBSSLServer.TSBSimpleSSLServerRemoteSignEvent(L);
				fbq.OnRemoteDecrypt += new SBSSLServer.TSBSimpleSSLServerRemoteDecryptEvent(S);
			}
			else if (self.Jo().fad == 3 || self.Jo().fad == 4)
			{
				aT.Ed(1048577, "Unsupported external crypto mode");
			}
			// The named hook U receives the server just before activation, and any failure in
			// either step goes to zq.Ep.
			try
			{
				self.U(0, "CTLSServer.BeforeStartServer.TLSServer", (object)fbq);
				fbq.Active = true;
			}
			catch (Exception error)
			{
				zq.Ep(error, "Failed to start the server");
			}
		}
		/// <summary>
		/// The stop hook runs before deactivation. The certificate store is cleared in finally,
		/// whether or not the server was active or stopping failed.
		/// </summary>
		public virtual void ky()
		{
			Jfq self = this;
			try
			{
				if (fbq.Active)
				{
					try
					{
						self.U(0, "CTLSServer.BeforeStopServer.TLSServer", (object)fbq);
						fbq.Active = false;
					}
					catch (Exception error)
					{
						zq.Ep(error, "Failed to stop the server");
					}
				}
			}
			finally
			{
				fbv.Clear();
			}
		}
		public virtual void Jb()
		{
		}
		/// <summary>
		/// Returns one line per client from ListClients, each ending in CRLF, or "" when there are
		/// none; the temporary list is passed through aT.j afterwards.
		/// </summary>
		public string JP()
		{
			string result = "";
			SBStringList.TElStringList clients = new SBStringList.TElStringList();
			try
			{
				fbq.ListClients(clients);
				for (int index = 0; index <= (clients.Count - 1); index++)
				{
					result = result + clients[index] + "\r\n";
				}
			}
			finally
			{
				object instance = clients;
				aT.j(ref instance);
				clients = (SBStringList.TElStringList)instance;
			}
			return result;
		}
		/// <summary>
		/// Pins a connection for the pinned-only properties; id 0 unpins and clears the peer
		/// certificate list. The old pin is replaced only after GetConnectionInfo returns, so a
		/// failed lookup keeps it. Each peer certificate is then stored in PEM form in fca.
		/// </summary>
		public void VT(long connectionId)
		{
			Jfq self = this;
			self.o();
			object instance;
			if (connectionId == 0)
			{
				if (fbz != null)
				{
					instance = fbz;
					aT.j(ref instance);
					fbz = (JUH)instance;
				}
				fca.Clear();
				return;
			}
			SBSSLServer.TElSimpleSSLServerConnectionInfo info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
			SBCustomCertStorage.TElMemoryCertStorage certificates = new SBCustomCertStorage.TElMemoryCertStorage();
			try
			{
				fbq.GetConnectionInfo((int)connectionId, info, certificates);
				if (fbz != null)
				{
					instance = fbz;
					aT.j(ref instance);
					fbz = (JUH)instance;
				}
				fbz = new JUH(connectionId, info.Address, info.Port);
				fbz.kN(info.ConnectionInfo);
				fca.Clear();
				for (int index = 0; index <= (certificates.Count - 1); index++)
				{
					SBX509.TElX509Certificate certificate = certificates[index];
					byte[] encoded = certificate.SaveToBuffer("", SBX509.TSBCertificateSaveType.cstPEM);
					JJP entry = new JJP(encoded, 0, encoded != null ? encoded.Length : 0);
					fca.h(entry);
				}
			}
			finally
			{
				instance = certificates;
				aT.j(ref instance);
				certificates = (SBCustomCertStorage.TElMemoryCertStorage)instance;
				instance = info;
				aT.j(ref instance);
				info = (SBSSLServer.TElSimpleSSLServerConnectionInfo)instance;
			}
		}
		/// <summary>
		/// Sends to one connection; the long id is narrowed to int, and any failure is passed to
		/// zq.Ep.
		/// </summary>
		public virtual void Ep(long connectionId, string text)
		{
			Jfq self = this;
			self.o();
			try
			{
				fbq.SendText((int)connectionId, text);
			}
			catch (Exception error)
			{
				zq.Ep(error, "Failed to send data");
			}
		}
		public virtual void EW(long connectionId, byte[] data)
		{
			Jfq self = this;
			self.o();
			try
			{
				fbq.SendData((int)connectionId, data);
			}
			catch (Exception error)
			{
				zq.Ep(error, "Failed to send data");
			}
		}
		/// <summary>
		/// Broadcasts to every client except excludedConnectionId. Each send has its own try, so
		/// one failing client does not skip the rest as long as zq.Ep returns.
		/// </summary>
		public virtual void EZ(long excludedConnectionId, byte[] data)
		{
			Jfq self = this;
			self.o();
			for (int index = 0; index <= (fbq.ThreadCount - 1); index++)
			{
				SBTCPServer.TElTCPServerClientThread thread = fbq[index];
				if (thread.ConnectionId != excludedConnectionId)
				{
					try
					{
						fbq.SendData((int)thread.ConnectionId, data);
					}
					catch (Exception error)
					{
						zq.Ep(error, "Failed to send data");
					}
				}
			}
		}
		public virtual void xJ(long excludedConnectionId, string text)
		{
			Jfq self = this;
			self.o();
			for (int index = 0; index <= (fbq.ThreadCount - 1); index++)
			{
				SBTCPServer.TElTCPServerClientThread thread = fbq[index];
				if (thread.ConnectionId != excludedConnectionId)
				{
					try
					{
						fbq.SendText((int)thread.ConnectionId, text);
					}
					catch (Exception error)
					{
						zq.Ep(error, "Failed to send data");
					}
				}
			}
		}
		/// <summary>
		/// Returns the server's keep-alive result, or false after passing a failure to zq.Ep.
		/// </summary>
		public virtual bool xZ(long connectionId)
		{
			Jfq self = this;
			self.o();
			bool result;
			try
			{
				result = fbq.SendKeepAlive((int)connectionId);
			}
			catch (Exception error)
			{
				result = false;
				zq.Ep(error, "Failed to send data");
			}
			return result;
		}
		/// <summary>
		/// The forced flag is passed to CloseClient; the result is false when the call throws.
		/// </summary>
		public virtual bool xE(long connectionId, bool forced)
		{
			Jfq self = this;
			self.o();
			bool result;
			try
			{
				result = fbq.CloseClient((int)connectionId, forced);
			}
			catch (Exception error)
			{
				result = false;
				zq.Ep(error, "Disconnect failed");
			}
			return result;
		}
		/// <summary>
		/// Derives exporter keying material from the matching connection's TLS state, with the
		/// label encoded as UTF-8. If no TLS thread has that id, the aT.P() result is returned.
		/// </summary>
		public byte[] F(long connectionId, string label, byte[] context, int length)
		{
			Jfq self = this;
			self.o();
			byte[] result = aT.P();
			for (int index = 0; index <= (fbq.ThreadCount - 1); index++)
			{
				SBTCPServer.TElTCPServerClientThread thread = fbq[index];
				if (thread is SBSSLServer.TElSimpleSSLServerThread ? thread.ConnectionId == connectionId : false)
				{
					result = (thread as SBSSLServer.TElSimpleSSLServerThread).Server.GenerateExporter(SBStrUtils.__Global.StrToUTF8(label), context, length);
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Every instance returns the single shared descriptor held in si.f.
		/// </summary>
		public override aN.sd xT() => Jfq.si.f;
		public JJN Jn()
		{
			Jfq self = this;
			return self.Y();
		}
		public JUH Ju()
		{
			Jfq self = this;
			return self.JW();
		}
		public JJN JX()
		{
			Jfq self = this;
			return self.JM();
		}
		public Xa JR()
		{
			Jfq self = this;
			return self.JC();
		}
		public Xq JS()
		{
			Jfq self = this;
			return self.JJ();
		}
		/// <summary>
		/// Descriptor and factory: xH reports the Jfq type, p builds a new Jfq for an owner and
		/// context, and the static constructor creates the one shared instance.
		/// </summary>
		public class si : za.se
		{
			internal static readonly Jfq.si f;
			public si()
			{
			}
			public override Type xH() => typeof(Jfq);
			static si()
			{
				Jfq.si.f = new Jfq.si();
			}
			public override object p(object owner, object context) => new Jfq(owner, context);
			public override void xd() => base.xd();
			public override void xS() => base.xS();
		}
	}
}
